using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.AR.Remote.Server
{
    partial class RemoteScanJob
    {
        /// <summary>
        /// The region (x, y, width, height) of the open image as raw pixels, row after row: one
        /// byte per pixel up to 8 bits, else two bytes, little endian (the client's ImageTools).
        /// </summary>
        public byte[] GetImageData(uint x, uint y, uint width, uint height)
        {
            if (_image == null)
                throw new Exception("Image is null");
            return GetRawData(_image, x, y, width, height);
        }

        internal static byte[] GetRawData(CSVImage image, uint x, uint y, uint width, uint height)
        {
            using (CSVImageROI roi = image.GetROI(x, y, width, height))
            {
                int pixelBytes = (int)roi.GetNextPixelBytes();
                int lineBytes = (int)roi.GetNextLineBytes();
                int rowBytes = (int)roi.GetWidth() * pixelBytes;
                var data = new byte[rowBytes * (int)roi.GetHeight()];
                unsafe
                {
                    byte* src = roi.GetReadAccess();
                    for (int row = 0; row < (int)roi.GetHeight(); row++)
                        System.Runtime.InteropServices.Marshal.Copy((IntPtr)(src + (long)row * lineBytes), data, row * rowBytes, rowBytes);
                }
                return data;
            }
        }
    }
}
