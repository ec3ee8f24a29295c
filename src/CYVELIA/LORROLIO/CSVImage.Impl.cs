using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// Image object members over the native image calls: allocation of the native object, header and
	/// pixel access, file load/save and the overlay (GOO) list.
	/// </summary>
	public partial class CSVImage
	{
		public CSVImage()
		{
			int lErrorRes = Module1.SVIMG_CreateImageObj(out this.m_hImage);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		public CSVImage(CSVImage SrcImage) : this()
		{
			this.Create(SrcImage);
		}

		~CSVImage()
		{
			this.Dispose(false);
		}

		private static void Check(int lErrorRes)
		{
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		public CSVImageHeader GetImageHeader()
		{
			SSVImageHeader hdr;
			Check(Module1.SVIMG_GetHeader(this.m_hImage, out hdr));
			return new CSVImageHeader(hdr);
		}

		public uint GetWidth()
		{
			return this.GetImageHeader().WidthPix;
		}

		public uint GetHeight()
		{
			return this.GetImageHeader().HeightPix;
		}

		/// <summary>True when the image holds no pixels (never created, or emptied).</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEmpty()
		{
			IntPtr pData;
			Check(Module1.SVIMG_GetData(this.m_hImage, out pData));
			return pData == IntPtr.Zero;
		}

		/// <summary>Pointer to the first pixel; valid until the image is created anew, emptied or disposed.</summary>
		public unsafe byte* AccessImageData()
		{
			IntPtr pData;
			Check(Module1.SVIMG_GetData(this.m_hImage, out pData));
			return (byte*)pData.ToPointer();
		}

		/// <summary>A copy of all pixel bytes (lines at NextLineBytes).</summary>
		public void GetImageData(out byte[] aImageData)
		{
			IntPtr pData;
			Check(Module1.SVIMG_GetData(this.m_hImage, out pData));
			aImageData = new byte[pData == IntPtr.Zero ? 0 : (long)this.GetImageHeader().ImageSizeBytes];
			if (aImageData.Length > 0)
				Marshal.Copy(pData, aImageData, 0, aImageData.Length);
		}

		public void Create(CSVImageHeader Header, [MarshalAs(UnmanagedType.U1)] bool bClear)
		{
			this.Create(Header.WidthPix, Header.HeightPix, Header.NofBitsPerChannel, Header.NofChannels, bClear);
		}

		/// <summary>Creates this image as a copy of the region's pixels.</summary>
		public void Create(CSVImageROI SrcRoi)
		{
			this.Create(SrcRoi.GetWidth(), SrcRoi.GetHeight(), SrcRoi.GetNofBitsPerChannel(), SrcRoi.GetNofChannels(), false);
			CSVImageROI.Copy(this.GetROI(), SrcRoi);
		}

		/// <summary>Loads an image file (TIFF 8/16/32 bit mono or RGB; BMP, PNG, JPEG as 8 bit).</summary>
		public void Create(string strFileName)
		{
			Check(Module1.SVIMG_LoadFromFile(this.m_hImage, strFileName));
		}

		/// <summary>The format follows the file extension (.tif/.tiff, .raw, .csv, else BMP).</summary>
		public void SaveToFile(string strFileName)
		{
			string ext = Path.GetExtension(strFileName).ToLowerInvariant();
			eSVImageFileFormat format = eSVImageFileFormat.BMP;
			if (ext == ".tif" || ext == ".tiff")
				format = eSVImageFileFormat.TIFF;
			else if (ext == ".raw")
				format = eSVImageFileFormat.RAW;
			else if (ext == ".csv")
				format = eSVImageFileFormat.CSV;
			this.SaveToFile(strFileName, format);
		}

		public void SaveToFile(string strFileName, eSVImageFileFormat Format)
		{
			Check(Module1.SVIMG_SaveToFile(this.m_hImage, strFileName, (int)Format));
		}

		public VariantBool GetWriteSharingFlag()
		{
			bool bShared;
			Check(Module1.SVIMG_GetWriteSharingFlag(this.m_hImage, out bShared));
			return bShared ? VariantBool.VariantTrue : VariantBool.VariantFalse;
		}

		/// <summary>Tells the library that nobody writes into the image any more, so it may be destroyed.</summary>
		public void CanDestroy()
		{
			Check(Module1.SVIMG_SetWriteSharingFlag(this.m_hImage, false));
		}

		#region GOOs

		public long AddGOOLine(Point Pt1, Point Pt2, Color LineColor, int iLineWidth)
		{
			long llGOOID;
			Check(Module1.SVIMG_AddGOOLine(this.m_hImage, Pt1, Pt2, LineColor, iLineWidth, out llGOOID));
			return llGOOID;
		}

		public long AddGOOCircle(Point Center, uint uiRadius, Color LineColor, int iLineWidth, Color FillColor)
		{
			long llGOOID;
			Check(Module1.SVIMG_AddGOOCircle(this.m_hImage, Center, uiRadius, LineColor, iLineWidth, FillColor, out llGOOID));
			return llGOOID;
		}

		public long AddGOORect(Rectangle Rect, Color LineColor)
		{
			return this.AddGOORect(Rect, LineColor, 1, Color.Transparent);
		}

		public long AddGOORect(Rectangle Rect, Color LineColor, int iLineWidth, Color FillColor)
		{
			long llGOOID;
			Check(Module1.SVIMG_AddGOORect(this.m_hImage, Rect, LineColor, iLineWidth, FillColor, out llGOOID));
			return llGOOID;
		}

		public long AddGOOText(PointF Pos, string strText, int iSize, string strFont, Color ForeColor, Color BackColor)
		{
			long llGOOID;
			Check(Module1.SVIMG_AddGOOText(this.m_hImage, Point.Round(Pos), strText, iSize, strFont, ForeColor, BackColor, out llGOOID));
			return llGOOID;
		}

		#endregion
	}
}
