/*
 * Reads a TIFF file through the shared handle table. The constructor opens the file and keeps only
 * the numeric handle, and each call looks the LibTiff object up again from that handle. The header
 * comes from four tags, with defaults for any that are missing. Image data is copied line by line
 * into a CSVImageROI, and m_LastReadScanLine persists between calls, so consecutive ReadImgData
 * calls continue where the last one stopped. Failures throw SVTIFFReaderException with a negative
 * code.
 */
using System;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class SVTIFFReader
    {
        public SVTIFFReader(string fileName)
        {
            this.m_LastReadScanLine = 0;
            this.m_hTIFF = SVTIFFHandles.Open(fileName, "r");
            if (this.m_hTIFF == 0)
            {
                throw new SVTIFFReaderException(-21, "TIFF: File could not be opened");
            }
        }

        private Tiff OpenFile()
        {
            Tiff tif = SVTIFFHandles.Get(this.m_hTIFF);
            if (tif == null)
            {
                throw new SVTIFFReaderException(-23, "TIFF: File not open");
            }
            return tif;
        }

        /// <summary>
        /// A missing tag yields the default; otherwise only the first value of the field is used.
        /// </summary>
        private static int GetInt(Tiff tif, TiffTag tag, int defaultValue)
        {
            FieldValue[] value = tif.GetField(tag);
            return value == null ? defaultValue : value[0].ToInt();
        }

        public SVTIFFHeader ReadTIFFHeader()
        {
            Tiff tif = this.OpenFile();
            return new SVTIFFHeader((uint)GetInt(tif, TiffTag.IMAGEWIDTH, 0), (uint)GetInt(tif, TiffTag.IMAGELENGTH, 0),
                (uint)GetInt(tif, TiffTag.BITSPERSAMPLE, 1), (uint)GetInt(tif, TiffTag.SAMPLESPERPIXEL, 1));
        }

        /// <summary>
        /// Reads the next lines of the file into the ROI (as many as it is high).
        /// </summary>
        public unsafe void ReadImgData(CSVImageROI roi)
        {
            Tiff tif = this.OpenFile();
            int lineBytes = (int)(roi.GetWidth() * roi.GetNextPixelBytes());
            // An ROI line may be shorter than a file line but not longer. For example, width 100
            // at 3 bytes per pixel needs 300 bytes, so a 200-byte scan line fails here.
            if (lineBytes > tif.ScanlineSize())
            {
                throw new SVTIFFReaderException(-22, "TIFF: Image format does not match");
            }
            byte[] line = new byte[tif.ScanlineSize()];
            for (uint iy = 0; iy < roi.GetHeight(); iy++)
            {
                if (!tif.ReadScanline(line, this.m_LastReadScanLine))
                {
                    throw new SVTIFFReaderException(-24, "TIFF: Read error");
                }
                Marshal.Copy(line, 0, new IntPtr(roi.GetWriteAccess() + roi.GetNextLineBytes() * iy), lineBytes);
                // The counter advances only after a successful copy, so a failed call leaves it on
                // the line that failed.
                this.m_LastReadScanLine++;
            }
        }

        private static void TIFFClose(uint hTIFF)
        {
            SVTIFFHandles.Close(hTIFF);
        }
    }
}
