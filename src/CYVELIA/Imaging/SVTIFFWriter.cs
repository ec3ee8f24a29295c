/*
 * Writes a TIFF header through a handle kept in m_hTIFF and releases the handle the same way the
 * reader does. WriteTIFFHeader needs a non-zero handle and sets its tags one at a time through
 * TIFFSetField. It produces single-sample grayscale images of 8 or 16 bits, and m_Compression
 * chooses between LZW and no compression. Each failure is raised as an SVTIFFWriterException with
 * a negative code: -23 for no handle, -22 for an unsupported bit depth, and -25 for any tag that
 * fails to set.
 */
using CYVELIA;
using CYVELIA.LORROLIO;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace CYVELIA.Imaging
{
    public partial class SVTIFFWriter : IDisposable
    {
        /// <summary>
        /// The zero value, and so the default of an unset field, is NONE.
        /// </summary>
        public enum eCompression
        {
            LZW = 1,
            NONE = 0
        }

        protected uint m_hTIFF;

        protected SVTIFFWriter.eCompression m_Compression;

        protected int m_LastWrittenScanLine;

        /// <summary>
        /// Runs Dispose(false), which closes the handle if it is still open.
        /// </summary>
        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        ~SVTIFFWriter()
        {
            this.Dispose(false);
        }

        private unsafe void DisposeHandle()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFWriter.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        private unsafe void FinalizeHandle()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFWriter.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        /// <summary>
        /// Tags are set in order, and a failure throws at once, leaving the tags already set in
        /// place. The open-handle check comes before the bit-depth check, so a closed handle always
        /// reports -23.
        /// </summary>
        public unsafe void WriteTIFFHeader(uint imgWidth, uint imgHeight, uint bitsPerPixel, float xResolution, float yResolution)
        {
            uint num = this.m_hTIFF;
            if (num == 0)
            {
                throw new SVTIFFWriterException(-23, "TIFF: File not open");
            }
            // The unsigned subtraction wraps below 8, so only 8 to 16 pass. Example: 7 gives
            // 4294967295, which is rejected; 16 gives 8, which is accepted; 17 gives 9, which is
            // rejected.
            if (bitsPerPixel - 8u <= 8u)
            {
                // Rounds up to a whole byte: 8 stays 8, and 9 to 16 become 16 (12: (12+7)>>3<<3 =
                // 19>>3<<3 = 16).
                ushort num2 = (ushort)(bitsPerPixel + 7u >> 3 << 3);
                // TIFF tags 256 and 257 are the image width and length.
                if (SVTIFFWriter.TIFFSetField(num, 256u, imgWidth) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 257u, imgHeight) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                // One sample per pixel (tag 277) and black-is-zero photometric interpretation (tag
                // 262, value 1) describe a grayscale image.
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 277u, 1) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 258u, num2) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 262u, 1) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                // Planar configuration 1 (contiguous) and orientation 1 (top-left origin).
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 284u, 1) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 274u, 1) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                // A request of uint.MaxValue asks libtiff for its default rows per strip, which is
                // then written as tag 278.
                uint num3 = SVTIFFWriter.TIFFDefaultStripSize(this.m_hTIFF, uint.MaxValue);
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 278u, num3) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                // Resolution unit 3 is centimeters, so the X and Y resolutions are in pixels per
                // centimeter.
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 296u, 3) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 282u, xResolution) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 283u, yResolution) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 254u, 0) == 0)
                {
                    throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                }
                // Compression tag 259 gets 5 (LZW) only for eCompression.LZW; any other value
                // writes 1, uncompressed.
                if (this.m_Compression == SVTIFFWriter.eCompression.LZW)
                {
                    if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 259u, 5) == 0)
                    {
                        throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                    }
                }
                else
                {
                    if (SVTIFFWriter.TIFFSetField(this.m_hTIFF, 259u, 1) == 0)
                    {
                        throw new SVTIFFWriterException(-25, "TIFF: Header access error");
                    }
                }
                return;
            }
            throw new SVTIFFWriterException(-22, "TIFF: Image format not supported");
        }

        /// <summary>
        /// Uses a default of 100 pixels per centimeter on both axes.
        /// </summary>
        public void WriteTIFFHeader(uint imgWidth, uint imgHeight, uint bitsPerPixel)
        {
            this.WriteTIFFHeader(imgWidth, imgHeight, bitsPerPixel, 100f, 100f);
        }

        /// <summary>
        /// Lets a caller finish the file before disposal; a later Dispose then finds 0 and does
        /// nothing.
        /// </summary>
        public unsafe void Close()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFWriter.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        /// <summary>
        /// Both branches close the handle the same way, so the finalizer and Dispose() give the
        /// same result.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (!bDisposing)
            {
                this.FinalizeHandle();
            }
            else
            {
                uint num2 = this.m_hTIFF;
                if (num2 != 0)
                {
                    SVTIFFWriter.TIFFClose(num2);
                }
                this.m_hTIFF = 0;
            }
        }

        [SecuritySafeCritical]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
