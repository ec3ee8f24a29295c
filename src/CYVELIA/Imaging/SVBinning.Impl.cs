/*
 * Sums each binningXY by binningXY block of a source ROI into one 16-bit destination pixel. The
 * destination size drives the loops, so the source needs at least binningXY times as many rows and
 * columns; any remainder is ignored.
 */
using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging {
  public partial class SVBinning {
    /// <summary>
    /// Pixelbinning by the factor XxX for a 8bit binary image; sums saturate at 0xFFFF.
    /// </summary>
    unsafe private static void Binning_XxX_8Bit(CSVImageROI srcRoi, CSVImageROI dstRoi, uint binningXY) {
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();
      for (uint y = 0; y < ny; y++) {
        // Both variants write 16-bit words, so dstRoi must be a 16-bit image.
        ushort* resw = (ushort*)(dstRoi.GetWriteAccess() + dstRoi.GetNextLineBytes() * y);
        for (uint x = 0; x < nx; x++) {
          uint val = 0;
          for (uint by = 0; by < binningXY; by++) {
            byte* row = srcRoi.GetReadAccess() + srcRoi.GetNextLineBytes() * (y * binningXY + by) + x * binningXY;
            for (uint bx = 0; bx < binningXY; bx++) {
              val += row[bx];
            }
          }
          // A 2x2 block of 255 gives 1020; all-255 blocks reach the cap only from binningXY 17,
          // which sums to 73695.
          resw[x] = (ushort)Math.Min(val, 0xFFFFu);
        }
      }
    }

    /// <summary>
    /// Pixelbinning by the factor XxX for a 16bit binary image; sums saturate at 0xFFFF.
    /// </summary>
    unsafe private static void Binning_XxX_16Bit(CSVImageROI srcRoi, CSVImageROI dstRoi, uint binningXY) {
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();
      for (uint y = 0; y < ny; y++) {
        ushort* resw = (ushort*)(dstRoi.GetWriteAccess() + dstRoi.GetNextLineBytes() * y);
        for (uint x = 0; x < nx; x++) {
          // A ulong is used because one 2x2 block of 65535 already sums to 262140, well past the
          // cap it is clamped to.
          ulong val = 0;
          for (uint by = 0; by < binningXY; by++) {
            ushort* row = (ushort*)(srcRoi.GetReadAccess() + srcRoi.GetNextLineBytes() * (y * binningXY + by)) + x * binningXY;
            for (uint bx = 0; bx < binningXY; bx++) {
              val += row[bx];
            }
          }
          resw[x] = (ushort)Math.Min(val, 0xFFFFul);
        }
      }
    }
  }
}
