/*
 * Shrinks a single-channel image of 8 to 16 bits by summing each non-overlapping n x n pixel block
 * into one 16-bit output pixel. The image overload works out the output size and bit depth,
 * creates the destination and passes both ROIs to the ROI overload. That overload checks formats
 * and sizes, then picks a kernel by factor and source depth. The 2x2, 3x3 and 4x4 kernels walk the
 * destination rows and find the source rows of each block through the row stride. They add each
 * block in a uint and store the sum capped at 65535. The class keeps no state and its constructor
 * is private.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging {
  public partial class SVBinning : IDisposable {
    #region Public

    /// <summary>
    /// Pixelbinning by the factor binningXY x binningXY.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    /// <exception cref="CSVImagingException">Given image is not valid</exception>
    /// <exception cref="CSVImagingException">Images doesn't fit together</exception>    
    public static void Process(CSVImageROI srcRoi, CSVImageROI dstRoi, uint binningXY) {
      // binningXY is unsigned, so this test rejects only 0, which would otherwise cause a division
      // by zero when the output size is computed below.
      if (binningXY <= 0) {
        throw new CSVImagingException(-1, "Invalid binning factor");
      }

      // The kernels choose their element type by testing for exactly 8 bits, so any depth from 9
      // to 16 is read as ushort samples.
      if ((srcRoi.GetNofChannels() != 1) || (srcRoi.GetNofBitsPerChannel() < 8) || (srcRoi.GetNofBitsPerChannel() > 16)) {
        throw new CSVImagingException(-1, "Unsupported source image format");
      }

      // The destination needs at least 9 bits because every kernel writes ushort values, except for
      // factor 1, which copies; the upper
      // bound here tests the source again, so the destination's own maximum depth is not checked.
      if ((dstRoi.GetNofChannels() != 1) || ((dstRoi.GetNofBitsPerChannel() < 9) && (binningXY != 1)) || (srcRoi.GetNofBitsPerChannel() > 16)) {
        throw new CSVImagingException(-1, "Unsupported source image format");
      }

      // Integer division drops leftover rows and columns: a 101 x 75 source with factor 2 yields
      // 50 x 37, and source column 100 and row 74 are never read.
      uint outWidth = srcRoi.GetWidth() / binningXY;
      uint outHeight = srcRoi.GetHeight() / binningXY;

      // The kernels loop over the destination size and read factor x that many source rows and
      // columns, so the destination must match the reduced size exactly.
      if (dstRoi.GetWidth() != outWidth) {
        throw new CSVImagingException(-1, "Invalid dimensions of destination image");
      }
      if (dstRoi.GetHeight() != outHeight) {
        throw new CSVImagingException(-1, "Invalid dimensions of destination image");
      }

      // Factors 2, 3 and 4 use unrolled kernels; every other factor above 4 goes to the general
      // routines, which receive the factor.
      switch (binningXY) {
        case 1:
        // Factor 1 is a plain copy, which is why the destination check above accepts an 8-bit
        // destination only for this factor.
        CSVImageROI.Copy(dstRoi, srcRoi);
        break;
        case 2:
        if (srcRoi.GetNofBitsPerChannel() == 8) {
          Binning_2x2_8Bit(srcRoi, dstRoi);
        }
        else {
          Binning_2x2_16Bit(srcRoi, dstRoi);
        }
        break;
        case 3:
        if (srcRoi.GetNofBitsPerChannel() == 8) {
          Binning_3x3_8Bit(srcRoi, dstRoi);
        }
        else {
          Binning_3x3_16Bit(srcRoi, dstRoi);
        }
        break;
        case 4:
        if (srcRoi.GetNofBitsPerChannel() == 8) {
          Binning_4x4_8Bit(srcRoi, dstRoi);
        }
        else {
          Binning_4x4_16Bit(srcRoi, dstRoi);
        }
        break;
        default:
        if (srcRoi.GetNofBitsPerChannel() == 8) {
          Binning_XxX_8Bit(srcRoi, dstRoi, binningXY);
        }
        else {
          Binning_XxX_16Bit(srcRoi, dstRoi, binningXY);
        }
        break;
      }
    }


    /// <summary>
    /// Pixelbinning by the factor binningXY x binningXY.
    /// </summary>
    /// <param name="srcImg">Const. Input image.</param>
    /// <param name="dstImg">Output image.</param>
    /// <exception cref="CSVImagingException">Given image is not valid</exception>
    public static void Process(CSVImage srcImg, out CSVImage dstImg, uint binningXY) {
      // Only the source is checked here; the ROI overload repeats this check and also checks the
      // destination created below.
      if ((srcImg.GetImageHeader().NofChannels != 1) || (srcImg.GetImageHeader().NofBitsPerChannel < 8) || (srcImg.GetImageHeader().NofBitsPerChannel > 16)) {
        throw new CSVImagingException(-1, "Unsupported source image format");
      }

      dstImg = new CSVImage();
      // The sum of n*n pixels needs about log2(n*n) more bits, rounded up to a whole bit.
      // For example, 8 bit with 2x2 gives 8 + 2 = 10 bits, and 12 bit with 3x3 gives 12 +
      // ceil(3.17) = 16 bits.
      int bits = (int)srcImg.GetImageHeader().NofBitsPerChannel + (int)Math.Ceiling(Math.Log(binningXY * binningXY, 2));
      // A 16-bit source with 2x2 computes 18 bits and is capped to 16 here, so block sums above
      // 65535 are saturated by the kernels. With factor 1, log2(1) is 0 and the destination keeps
      // the source depth.
      bits = Math.Min(bits, 16);
      // The size uses the same integer division as the size check in the ROI overload.
      dstImg.Create((uint)(srcImg.GetWidth() / binningXY), (uint)(srcImg.GetHeight() / binningXY), (uint)bits, 1, false);

      // The ROIs of both images go to the overload above, which validates them and runs the
      // kernel.
      Process(srcImg.GetROI(), dstImg.GetROI(), binningXY);
    }
    #endregion Public

    #region Private
    /// <summary>
    /// Pixelbinning by the factor 2x2.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_2x2_8Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // Each output pixel (x, y) is the sum of source rows 2y and 2y+1 at byte columns 2x and
      // 2x+1. Four 8-bit values add up to at most 1020, so the 65535 cap never applies here.
      byte* row0, row1;
      ushort* resw;
      uint mod;
      uint x, y;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();
      for (y = 0; y < ny; y++) {
        uint y1 = y * 2;
        // Row addresses come from the byte stride, so padding at the end of each line is skipped.
        // For example, stride 1024 and y = 3 put row0 at byte 6144 and row1 at byte 7168.
        row0 = srcRoi.GetReadAccess() + ((int)(srcRoi.GetNextLineBytes() * y1));
        row1 = srcRoi.GetReadAccess() + ((int)(srcRoi.GetNextLineBytes() * (y1 + 1)));

        // The destination row is found in bytes and then cast, so its stride counts bytes while
        // the pixel index mod counts ushorts.
        resw = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * y)));

        mod = 0;
        for (x = 0; x < nx; x++) {
          // Lowest x pair
          uint xv0 = x * 2;
          uint xv1 = xv0 + 1;

          val = (uint)(*(row0 + xv0)) + (uint)(*(row0 + xv1)) + (uint)(*(row1 + xv0)) + (uint)(*(row1 + xv1));
          if (val < 0xFFFF) {
            valw = (ushort)val;
          }
          else {
            valw = 0xFFFF;
          }
          *(resw + mod) = valw;

          mod += 1;
        }
      }
    }



    /// <summary>
    /// Pixelbinning by the factor 2x2 for a 16bit binary image.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_2x2_16Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // This kernel uses the same block layout as the 8-bit version with ushort samples. d walks
      // the upper row and b the lower row, and each moves two samples per output pixel.
      ushort* d, b;
      uint mod, x, y;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();

      for (y = 0; y < ny; y++) {
        uint y1 = y * 2;

        // The offset is added to the byte pointer before the cast, because GetNextLineBytes is a
        // byte count.
        ushort* a = (ushort*)(srcRoi.GetReadAccess() + ((int)(srcRoi.GetNextLineBytes() * y1)));
        ushort* c = (ushort*)(srcRoi.GetReadAccess() + ((int)(srcRoi.GetNextLineBytes() * (y1 + 1))));

        ushort* buf = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * y)));

        d = a;
        b = c;
        mod = 0;

        for (x = 0; x < nx; x++) {
          // The uint cannot overflow, since the sum is at most 4 x 65535 = 262140. Any sum of
          // 65535 or more is stored as 65535: four pixels of 40000 give 160000, and 65535 is
          // stored.
          val = (uint)*(b + 1) + (uint)*d + (uint)*(d + 1) + (uint)*b;
          if (val < 0xFFFF) {
            valw = (ushort)val;
          }
          else {
            valw = 0xFFFF;
          }
          *(buf + mod) = valw;

          mod += 1;
          d += 2;
          b += 2;
        }
      }
    }


    /// <summary>
    /// Pixelbinning by the factor 3x3 for a 8bit binary image.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_3x3_8Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // cY marks the last source row of the current band of blocks. It starts at 2, so the bands
      // cover rows 0 to 2, then 3 to 5, and so on. Nine 8-bit values add up to at most 2295, so
      // the cap never applies.
      byte* d, a0, a1;
      byte* d1_0, d1_1, d1_2,
        aa0, aa1, aa2,
        ab0, ab1, ab2;
      uint mod, bx, by;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();

      int cY = 2;

      for (by = 0; by < ny; by++) {
        // a0, a1 and d point at rows cY-2, cY-1 and cY; for by = 1, cY is 5 and the rows are 3, 4
        // and 5.
        a1 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 1));
        a0 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 2));
        d = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * cY);

        ushort* res = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * by)));

        mod = 0;
        for (bx = 0; bx < nx; bx++) {
          // xN is the first source column of the block, counted in samples; output column 4 reads
          // source columns 12, 13 and 14.
          int xN = (int)bx * 3;

          d1_0 = d + xN;
          d1_1 = d + xN + 1;
          d1_2 = d + xN + 2;

          aa0 = a0 + xN;
          aa1 = a0 + xN + 1;
          aa2 = a0 + xN + 2;

          ab0 = a1 + xN;
          ab1 = a1 + xN + 1;
          ab2 = a1 + xN + 2;

          val =
            //bottom
            (uint)(*(d1_0)) + (uint)(*(d1_1)) + (uint)(*(d1_2)) +
            //top
            (uint)(*(aa0)) + (uint)(*(aa1)) + (uint)(*(aa2)) +
            //middle
            (uint)(*(ab0)) + (uint)(*(ab1)) + (uint)(*(ab2));

          if (val < 0xffff)
            valw = (ushort)val;
          else
            valw = 0xffff;

          *(res + mod) = valw;

          mod += 1;
        }
        // Steps of three keep the blocks from overlapping. The last row read is 3*ny - 1, which
        // lies inside the source because Process checks ny.
        cY += 3;
      }
    }


    /// <summary>
    /// Pixelbinning by the factor 3x3.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_3x3_16Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // This is the 16-bit form of the 3x3 kernel. Rows and columns are chosen the same way, but
      // xN now counts ushort samples while row offsets still count bytes. Nine samples can reach
      // 589815, so the cap matters here.
      ushort* d, a0, a1;
      ushort* d1_0, d1_1, d1_2,
        aa0, aa1, aa2,
        ab0, ab1, ab2;
      uint mod, bx, by;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();

      int cY = 2;

      for (by = 0; by < ny; by++) {
        a1 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 1)));
        a0 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 2)));
        d = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * cY));

        ushort* res = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * by)));

        mod = 0;
        for (bx = 0; bx < nx; bx++) {
          int xN = (int)bx * 3;

          d1_0 = d + xN;
          d1_1 = d + xN + 1;
          d1_2 = d + xN + 2;

          aa0 = a0 + xN;
          aa1 = a0 + xN + 1;
          aa2 = a0 + xN + 2;

          ab0 = a1 + xN;
          ab1 = a1 + xN + 1;
          ab2 = a1 + xN + 2;

          val =
            //bottom
            (uint)(*(d1_0)) + (uint)(*(d1_1)) + (uint)(*(d1_2)) +
            //top
            (uint)(*(aa0)) + (uint)(*(aa1)) + (uint)(*(aa2)) +
            //middle
            (uint)(*(ab0)) + (uint)(*(ab1)) + (uint)(*(ab2));


          // A sum of exactly 65535 takes the else branch but stores the same value, so the result
          // is min(sum, 65535).
          if (val < 0xffff)
            valw = (ushort)val;
          else
            valw = 0xffff;

          *(res + mod) = valw;

          mod += 1;
        }
        cY += 3;
      }
    }


    /// <summary>
    /// Pixelbinning by the factor 4x4.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_4x4_8Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // Here cY marks the third row of the band, so rows cY-2 to cY+1 are read: 0 to 3 for the
      // first output row, 4 to 7 for the next. Sixteen bytes add up to at most 4080, which fits in
      // the 12 bits the image overload gives an 8-bit source.
      byte* a00, a11, a22, a33;
      byte* aa00, aa01, aa02, aa03,
        aa10, aa11, aa12, aa13,
        aa20, aa21, aa22, aa23,
        aa30, aa31, aa32, aa33;
      uint mod, bx, by;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();

      int cY = 2;

      for (by = 0; by < ny; by++) {
        a33 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY + 1));
        a22 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY));
        a11 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 1));
        a00 = srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 2));

        ushort* res = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * by)));

        mod = 0;
        for (bx = 0; bx < nx; bx++) {
          int xN = (int)bx * 4;

          aa00 = a00 + xN;
          // Each block row is four adjacent samples from xN on, so aa00 to aa03 are source columns
          // 4bx to 4bx+3.
          aa01 = aa00 + 1;
          aa02 = aa01 + 1;
          aa03 = aa02 + 1;

          aa10 = a11 + xN;
          aa11 = aa10 + 1;
          aa12 = aa11 + 1;
          aa13 = aa12 + 1;

          aa20 = a22 + xN;
          aa21 = aa20 + 1;
          aa22 = aa21 + 1;
          aa23 = aa22 + 1;

          aa30 = a33 + xN;
          aa31 = aa30 + 1;
          aa32 = aa31 + 1;
          aa33 = aa32 + 1;

          val =
            (uint)(*(aa30)) + (uint)(*(aa31)) + (uint)(*(aa32)) + (uint)(*(aa33))
            + (uint)(*(aa20)) + (uint)(*(aa21)) + (uint)(*(aa22)) + (uint)(*(aa23))
            + (uint)(*(aa10)) + (uint)(*(aa11)) + (uint)(*(aa12)) + (uint)(*(aa13))
            + (uint)(*(aa00)) + (uint)(*(aa01)) + (uint)(*(aa02)) + (uint)(*(aa03));

          if (val < 0xffff)
            valw = (ushort)val;
          else
            valw = 0xffff;

          *(res + mod) = valw;

          mod += 1;
        }
        // The step of four matches the block height, so each output row reads its own four source
        // rows.
        cY += 4;
      }
    }


    /// <summary>
    /// Pixelbinning by the factor 4x4.
    /// </summary>
    /// <param name="srcRoi">Const. Input ROI.</param>
    /// <param name="dstRoi">Output ROI.</param>
    unsafe private static void Binning_4x4_16Bit(CSVImageROI srcRoi, CSVImageROI dstRoi) {
      // This is the 16-bit form of the 4x4 kernel. Sixteen samples can reach 1048560 in the uint,
      // and every sum of 65535 or more is stored as 65535.
      ushort* a00, a11, a22, a33;
      ushort* aa00, aa01, aa02, aa03,
        aa10, aa11, aa12, aa13,
        aa20, aa21, aa22, aa23,
        aa30, aa31, aa32, aa33;
      uint mod, bx, by;
      uint val;
      ushort valw;
      uint nx = dstRoi.GetWidth();
      uint ny = dstRoi.GetHeight();

      int cY = 2;

      for (by = 0; by < ny; by++) {
        a33 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY + 1)));
        a22 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY)));
        a11 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 1)));
        a00 = (ushort*)(srcRoi.GetReadAccess() + ((int)srcRoi.GetNextLineBytes() * (cY - 2)));

        ushort* res = (ushort*)(dstRoi.GetWriteAccess() + ((int)(dstRoi.GetNextLineBytes() * by)));

        mod = 0;
        for (bx = 0; bx < nx; bx++) {
          int xN = (int)bx * 4;

          aa00 = a00 + xN;
          aa01 = aa00 + 1;
          aa02 = aa01 + 1;
          aa03 = aa02 + 1;

          aa10 = a11 + xN;
          aa11 = aa10 + 1;
          aa12 = aa11 + 1;
          aa13 = aa12 + 1;

          aa20 = a22 + xN;
          aa21 = aa20 + 1;
          aa22 = aa21 + 1;
          aa23 = aa22 + 1;

          aa30 = a33 + xN;
          aa31 = aa30 + 1;
          aa32 = aa31 + 1;
          aa33 = aa32 + 1;

          val =
            (uint)(*(aa30)) + (uint)(*(aa31)) + (uint)(*(aa32)) + (uint)(*(aa33))
            + (uint)(*(aa20)) + (uint)(*(aa21)) + (uint)(*(aa22)) + (uint)(*(aa23))
            + (uint)(*(aa10)) + (uint)(*(aa11)) + (uint)(*(aa12)) + (uint)(*(aa13))
            + (uint)(*(aa00)) + (uint)(*(aa01)) + (uint)(*(aa02)) + (uint)(*(aa03));


          if (val < 0xffff)
            valw = (ushort)val;
          else
            valw = 0xffff;

          *(res + mod) = valw;

          mod += 1;
        }
        cY += 4;
      }
    }
    #endregion Private


    #region IDisposable Members
    /// <summary>
    /// With a private constructor no instance can be created outside the class, and all the work
    /// goes through the static Process overloads.
    /// </summary>
    private SVBinning() {
    }

    /// <summary>
    /// The class holds no resources, so disposing only suppresses finalization.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing) {
    }

    /// <summary>
    /// Disposes all resources
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members
  }
}
