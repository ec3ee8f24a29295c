/*
 * Writes a TIFF file through the shared handle table. The constructor creates the file and stores
 * the handle and compression, tags are set with the TIFFSetField overloads, and WriteImageData
 * appends ROI lines from m_LastWrittenScanLine on. That counter grows with every line, so
 * successive calls continue the same image. The static helpers return 0 instead of throwing when
 * the handle is unknown.
 */
using System;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class SVTIFFWriter
    {
        /// <summary>
        /// Creates the file; WriteTIFFHeader must follow before image lines are written.
        /// </summary>
        public SVTIFFWriter(string fileName, SVTIFFWriter.eCompression compression)
        {
            this.m_Compression = compression;
            this.m_LastWrittenScanLine = 0;
            this.m_hTIFF = SVTIFFHandles.Open(fileName, "w");
            if (this.m_hTIFF == 0)
            {
                throw new SVTIFFWriterException(-21, "TIFF: File could not be created");
            }
        }

        /// <summary>
        /// Appends the lines of the ROI after the lines written so far.
        /// </summary>
        public unsafe void WriteImageData(CSVImageROI roi)
        {
            Tiff tif = SVTIFFHandles.Get(this.m_hTIFF);
            if (tif == null)
            {
                throw new SVTIFFWriterException(-23, "TIFF: File not open");
            }
            int lineBytes = (int)(roi.GetWidth() * roi.GetNextPixelBytes());
            // The buffer is at least one file scan line long, so WriteScanline always gets a full
            // line. When the ROI line is shorter, the bytes past it are never written and stay
            // zero.
            byte[] line = new byte[Math.Max(lineBytes, tif.ScanlineSize())];
            for (uint iy = 0; iy < roi.GetHeight(); iy++)
            {
                Marshal.Copy(new IntPtr(roi.GetReadAccess() + roi.GetNextLineBytes() * iy), line, 0, lineBytes);
                if (!tif.WriteScanline(line, this.m_LastWrittenScanLine))
                {
                    throw new SVTIFFWriterException(-24, "TIFF: Write error");
                }
                // The counter moves on only after a successful write, so the next call continues
                // right after the last line written.
                this.m_LastWrittenScanLine++;
            }
        }

        private static int TIFFSetField(uint hTIFF, uint tag, int value)
        {
            return SVTIFFHandles.SetField(hTIFF, tag, value);
        }

        private static int TIFFSetField(uint hTIFF, uint tag, uint value)
        {
            // The value is passed on to SetField as a boxed int rather than a uint.
            return SVTIFFHandles.SetField(hTIFF, tag, (int)value);
        }

        private static int TIFFSetField(uint hTIFF, uint tag, float value)
        {
            return SVTIFFHandles.SetField(hTIFF, tag, value);
        }

        private static uint TIFFDefaultStripSize(uint hTIFF, uint request)
        {
            Tiff tif = SVTIFFHandles.Get(hTIFF);
            // An unknown handle gives 0, the same value the set helpers return on failure.
            return tif == null ? 0 : (uint)tif.DefaultStripSize((int)request);
        }

        private static void TIFFClose(uint hTIFF)
        {
            SVTIFFHandles.Close(hTIFF);
        }
    }
}
