/*
 * Thresholds images through static methods only. A single-channel 16-bit source goes to a managed
 * loop that writes an 8-bit result. Every other source goes to the native svcv_threshold call,
 * with a destination of the same format. On the 16-bit path only BINARIZE and BINARIZE_INV work.
 * The CSVImageROI overload writes into a destination the caller prepared, while the CSVImage
 * overload creates that destination itself.
 */
using System;
using SVAPI = CYVELIA.LORROLIO;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV {
    /// <summary> <!-- SVBinarize -->
    /// Binarizeのラッピングのクラスです。
    /// </summary> <!-- SVBinarize -->
    public partial class SVBinarize : IDisposable
    {
        public enum eThresholdMode
        {
            BINARIZE = 0,		// value = value > threshold ? max_value : 0
            BINARIZE_INV = 1,	// value = value > threshold ? 0 : max_value
            TRUNCATE = 2,		// value = value > threshold ? threshold : value
            TO_ZERO = 3,		// value = value > threshold ? value : 0
            TO_ZERO_INV = 4,	// value = value > threshold ? 0 : value
            // Names the callers use for the same modes.
            CV_THRESH_BINARY = BINARIZE,
            /// <summary>
            /// Like CV_THRESH_BINARY, these aliases share the base values, so MapThresholdMode and
            /// Threshold16To8 treat them exactly as BINARIZE or BINARIZE_INV.
            /// </summary>
            Binary = BINARIZE,
            ThreshBinary = BINARIZE,
            V_BINARY = BINARIZE,
            V_BINARY_INVERT = BINARIZE_INV
        }

        /// <summary> <!-- Threshold -->
        /// SV.SV.SVAPI.CSVImageからSV.SV.SVAPI.CSVImageのスレッショルド処理
        /// </summary> <!-- Threshold -->
        unsafe static public void Threshold(CYVELIA.LORROLIO.CSVImage ImgSrc, out CYVELIA.LORROLIO.CSVImage ImgDst, double dThreshold, double dMaxValue, eThresholdMode Mode)
        {
            ImgDst = new SVAPI.CSVImage();
            // Only this exact format takes the managed path. A 16-bit three-channel source falls
            // through to the native call with a 16-bit destination.
            if (ImgSrc.GetImageHeader().NofChannels == 1
                && ImgSrc.GetImageHeader().NofBitsPerChannel == 16)
            {
                // Create 8 bit image
                SVAPI.CSVImageHeader header = ImgSrc.GetImageHeader();
                // The destination keeps the source width, height and single channel but uses 8
                // bits per channel.
                ImgDst.Create(
                    header.WidthPix,
                    header.HeightPix,
                    8/*BitsPerChannel*/,
                    header.NofChannels,
                    false/*bClear*/);

                Threshold16To8(ImgSrc.GetROI(), ImgDst.GetROI(), dThreshold, dMaxValue, Mode);
            }
            else
            {
                // Create same bit depth as source
                ImgDst.Create(ImgSrc.GetImageHeader(), false);

                Threshold(ImgSrc.GetROI(), ImgDst.GetROI(), dThreshold, dMaxValue, Mode);
            }
        }

        /// <summary> <!-- Threshold -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのスレッショルド処理 (cvThreshold; same depth and channels)
        /// </summary> <!-- Threshold -->
        public static void Threshold(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, double dThreshold, double dMaxValue, eThresholdMode Mode)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_threshold(ref src, ref dst, dThreshold, dMaxValue, MapThresholdMode(Mode)));
        }

        /// <summary>
        /// Converts the enum to the integer the shim expects, and the five codes equal the enum
        /// values. Any other value, such as an integer 7 cast to the enum, throws COCVException
        /// with number -1.
        /// </summary>
        private static Int32 MapThresholdMode(SVBinarize.eThresholdMode Mode)
        {
            switch (Mode)
            {
                case SVBinarize.eThresholdMode.BINARIZE:
                    return 0;
                case SVBinarize.eThresholdMode.BINARIZE_INV:
                    return 1;
                case SVBinarize.eThresholdMode.TRUNCATE:
                    return 2;
                case SVBinarize.eThresholdMode.TO_ZERO:
                    return 3;
                case SVBinarize.eThresholdMode.TO_ZERO_INV:
                    return 4;
                default:
                    throw new COCVException(-1, "Unsupported threshold mode");
            }
        }

        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private SVBinarize() /*外から生成できなくしている*/
        {
        }
        private void Cleanup()
        {
        }

        unsafe static void Threshold16To8(SVAPI.CSVImageROI SrcRoi, SVAPI.CSVImageROI DstRoi, double dThreshold, double dMaxValue, SVBinarize.eThresholdMode Mode)
{
	int x, y;
	int w = (int)DstRoi.GetWidth();
	int h = (int)DstRoi.GetHeight();
	// Each double is truncated to uint and then masked. dMaxValue 255 gives 255, 256 gives 0 and
	// 300 gives 44, and dThreshold 1000.7 gives 1000.
	byte maxValue = (byte)((uint)dMaxValue & 0xFF);
	UInt16 threshold = (UInt16)((uint)dThreshold & 0xFFFF);

	// Only BINARIZE and BINARIZE_INV have a branch in this routine; the other modes are refused.
	if (Mode == eThresholdMode.BINARIZE)
	{
        // Each row starts at the base pointer plus the line pitch times y, so any padding at a row
        // end is skipped. Width and height come from the destination ROI.
        for (y = 0; y < h; y++)
		{
            UInt16* pSrcData = (UInt16*)(SrcRoi.GetReadAccess() + (SrcRoi.GetNextLineBytes() * y));
            byte* pDstData = DstRoi.GetWriteAccess() + (DstRoi.GetNextLineBytes() * y);
			// The comparison is strict: with threshold 1000, a pixel of 1000 becomes 0 and a pixel
			// of 1001 becomes maxValue.
			for (x = 0; x < w; x++)
			{
                *pDstData++ = (*pSrcData++ > threshold) ? maxValue : (byte)0;
            }
		}
	}
	else if (Mode == eThresholdMode.BINARIZE_INV)
	{
        for (y = 0; y < h; y++)
		{
            UInt16* pSrcData = (UInt16*)(SrcRoi.GetReadAccess() + (SrcRoi.GetNextLineBytes() * y));
            byte* pDstData = DstRoi.GetWriteAccess() + (DstRoi.GetNextLineBytes() * y);

			// Pixels above the threshold get 0 and all others get maxValue.
			for (x = 0; x < w; x++)
			{
                *pDstData++ = (*pSrcData++ > threshold) ? (byte)0 : maxValue;
            }
		}
	}
	else
	{
		// Reached for TRUNCATE, TO_ZERO and TO_ZERO_INV before any pixel is written.
		throw new COCVException(-1, "Unsupported threshold mode");
	}
}

/// <summary>
/// Holds no native resource, so both disposal paths do nothing.
/// </summary>
protected virtual //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
{
}

        /// <summary> <!-- Dispose -->
        /// リソースを破棄します。
        /// <remarks> 
        /// IDisposableの実装は基本的全てこれ
        /// </remarks>
        /// </summary> <!-- Dispose -->
public void Dispose()
{
    Dispose(true);
    GC.SuppressFinalize(this);
}
   }
}
