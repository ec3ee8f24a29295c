/*
 * Reads server pixels one or two bytes at a time (low byte first), depending on whether the bit
 * depth is above 8. It maps them linearly onto a 256-entry grey palette in an 8-bit indexed
 * bitmap. The one-argument overload derives the window from the bit depth. GetMinMaxPixValue finds
 * a data-driven window to pass in instead.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using CYVELIA.AR.Remote.Base;

namespace CYVELIA.AR.Remote.Client.Helper
{
    /// <summary>
    /// Turns the raw images of the server (row-major; 1 byte per pixel up to 8 bits, else 2 bytes
    /// little endian) into 8-bit grey bitmaps for display.
    /// </summary>
    public static class ImageTools
    {
        /// <summary>
        /// Shows the full range of the bit depth: a 12-bit image is shifted right by 4.
        /// </summary>
        public static Bitmap ConvertRawImg2Bitmap8Bpp(ImageInfo info, byte[] data)
        {
            // Depths below 8 count as 8 and depths above 16 as 16, so maxPix fits a ushort: 12
            // bits gives (1 << 12) - 1 = 4095, and 20 bits gives 65535.
            var bitdepth = (int) Math.Max(8, info.Bitdepth);
            var maxPix = (1 << Math.Min(16, bitdepth)) - 1;
            return ConvertRawImg2Bitmap8Bpp(info, data, 0, (ushort) maxPix);
        }

        /// <summary>
        /// Stretches minPix..maxPix onto 0..255; values outside are clipped.
        /// </summary>
        public static Bitmap ConvertRawImg2Bitmap8Bpp(ImageInfo info, byte[] data, ushort minPix, ushort maxPix)
        {
            int width = (int) info.Width, height = (int) info.Height;
            var bytesPerPixel = BytesPerPixel(info);
            // Example: a 100x50 image at 12 bits needs at least 100*50*2 = 10000 bytes.
            if (data == null || data.Length < width * height * bytesPerPixel)
                throw new ArgumentException("Image data is shorter than its size and depth.");
            // At least 1, so a window with minPix == maxPix, or one with maxPix below minPix,
            // never divides by zero.
            var range = Math.Max(1, maxPix - minPix);
            var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var palette = bitmap.Palette;
            // Bitmap.Palette returns a copy, so the ramp is filled into that copy and assigned
            // back; index i then shows grey level i.
            for (var i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);
            bitmap.Palette = palette;

            var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            try
            {
                // One buffer the length of the stride is reused for every row; padding bytes past
                // width stay 0.
                var row = new byte[bits.Stride];
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var value = Pixel(data, (y * width + x) * bytesPerPixel, bytesPerPixel);
                        // Integer arithmetic: with window 100..1100 (range 1000), value 600 gives
                        // 500*255/1000 = 127, and value 50 goes negative and is clipped to 0.
                        var scaled = (value - minPix) * 255 / range;
                        row[x] = (byte) Math.Max(0, Math.Min(255, scaled));
                    }
                    Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, bits.Stride);
                }
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
            return bitmap;
        }

        /// <summary>
        /// Smallest and largest pixel value, looking at every step-th pixel.
        /// </summary>
        public static void GetMinMaxPixValue(ImageInfo info, byte[] data, out ushort minPix, out ushort maxPix, int step)
        {
            var bytesPerPixel = BytesPerPixel(info);
            var count = (int) (info.Width * info.Height);
            // Starting values are the extremes of ushort, so the first sampled pixel replaces
            // both.
            int min = ushort.MaxValue, max = 0;
            // A step of zero or less counts as 1; step 4 samples pixels 0, 4, 8 and so on.
            for (var i = 0; i < count; i += Math.Max(1, step))
            {
                var value = Pixel(data, i * bytesPerPixel, bytesPerPixel);
                if (value < min) min = value;
                if (value > max) max = value;
            }
            // With no pixels, min stays 65535 and max 0; taking the smaller gives 0..0 instead of
            // an inverted window.
            minPix = (ushort) Math.Min(min, max);
            maxPix = (ushort) max;
        }

        private static int BytesPerPixel(ImageInfo info)
        {
            return info.Bitdepth > 8 ? 2 : 1;
        }

        private static int Pixel(byte[] data, int offset, int bytesPerPixel)
        {
            // Low byte first: bytes 0x34, 0x12 give 0x1234 = 4660.
            return bytesPerPixel == 1 ? data[offset] : data[offset] | (data[offset + 1] << 8);
        }
    }
}
