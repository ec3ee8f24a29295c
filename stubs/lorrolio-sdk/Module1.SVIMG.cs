// Stand-in for the image part (SVIMG_*) of the maker's native SDK: image objects whose pixel buffers
// live in unmanaged memory (so that ROIs can hand out raw pointers) with their overlay (GOO) lists,
// and image file load/save (TIFF through BitMiracle.LibTiff.NET, BMP/PNG through System.Drawing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using BitMiracle.LibTiff.Classic;

/// <summary>One graphic overlay object of an image (drawn by a display, not burnt into the pixels).</summary>
internal sealed class SVGooItem
{
	public enum eKind { Line, Circle, Rect, Text }
	public long ID;
	public eKind Kind;
	public Point P1, P2;
	public Rectangle Rect;
	public uint Radius;
	public Color LineColor, FillColor;
	public int LineWidth;
	public string Text, Font;
	public int Size;

	public SVGooItem Clone()
	{
		return (SVGooItem)MemberwiseClone();
	}
}

/// <summary>An image object: header, unmanaged pixel buffer and the GOO list.</summary>
internal sealed class SVImgObj
{
	public SSVImageHeader Header;
	public IntPtr Data;
	public readonly List<SVGooItem> Goos = new List<SVGooItem>();
	public long NextGooID = 1;
	public bool WriteSharing;
}

internal partial class Module1
{
	internal const int SVIMG_FILE_BMP = 0;
	internal const int SVIMG_FILE_RAW = 1;
	internal const int SVIMG_FILE_TIFF = 2;
	internal const int SVIMG_FILE_CSV = 3;

	internal static int SVIMG_CreateImageObj(out long hImage)
	{
		hImage = NewHandle(new SVImgObj());
		return SV_OK;
	}

	internal static int SVIMG_FreeImageObj(long hImage)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			FreePixels(img);
		}
		DropHandle(hImage);
		return SV_OK;
	}

	private static void FreePixels(SVImgObj img)
	{
		if (img.Data != IntPtr.Zero)
			Marshal.FreeHGlobal(img.Data);
		img.Data = IntPtr.Zero;
		img.Header = new SSVImageHeader();
	}

	internal static SSVImageHeader MakeHeader(uint w, uint h, uint bitsPerChannel, uint nofChannels)
	{
		SSVImageHeader hdr = new SSVImageHeader();
		hdr.uiWidthPix = w;
		hdr.uiHeightPix = h;
		hdr.uiNofChannels = nofChannels;
		hdr.uiNofPlanes = 1;
		hdr.uiNofBitsPerChannel = bitsPerChannel;
		hdr.uiNofBytesPerChannel = (bitsPerChannel + 7) / 8;
		hdr.uiNextPixelBytes = hdr.uiNofBytesPerChannel * nofChannels;
		hdr.uiNextLineBytes = hdr.uiNextPixelBytes * w;
		hdr.lImgFormat = nofChannels == 1 ? 1 : (nofChannels == 3 ? 2 : 0);
		hdr.ullImageSizeBytes = (ulong)hdr.uiNextLineBytes * h;
		return hdr;
	}

	private static int Allocate(SVImgObj img, SSVImageHeader hdr, bool bClear)
	{
		IntPtr data;
		try
		{
			data = Marshal.AllocHGlobal(new IntPtr((long)Math.Max(hdr.ullImageSizeBytes, 1UL)));
		}
		catch (OutOfMemoryException)
		{
			return SVERR_OUT_OF_MEMORY;
		}
		FreePixels(img);
		img.Data = data;
		img.Header = hdr;
		if (bClear)
			ZeroMemory(data, hdr.ullImageSizeBytes);
		return SV_OK;
	}

	private static unsafe void ZeroMemory(IntPtr p, ulong bytes)
	{
		byte* b = (byte*)p.ToPointer();
		for (ulong i = 0; i < bytes; i++)
			b[i] = 0;
	}

	internal static int SVIMG_Create(long hImage, uint uiWidth, uint uiHeight, uint uiBitsPerChannel, uint uiNofChannels, bool bClear)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		if (uiBitsPerChannel == 0 || uiBitsPerChannel > 32 || uiNofChannels == 0)
			return SVERR_INVALID_PARAMETER;
		lock (img)
		{
			SSVImageHeader hdr = MakeHeader(uiWidth, uiHeight, uiBitsPerChannel, uiNofChannels);
			// The same format again keeps the buffer and, unless cleared, its pixels (048's
			// SVMorphology.Open/Close re-create their result with its own header between two steps).
			if (img.Data != IntPtr.Zero && img.Header.Equals(hdr))
			{
				if (bClear)
					ZeroMemory(img.Data, hdr.ullImageSizeBytes);
				return SV_OK;
			}
			return Allocate(img, hdr, bClear);
		}
	}

	internal static int SVIMG_CopyImage(long hDst, long hSrc)
	{
		SVImgObj dst = Lookup<SVImgObj>(hDst);
		SVImgObj src = Lookup<SVImgObj>(hSrc);
		if (dst == null || src == null)
			return SVERR_INVALID_HANDLE;
		return CopyImgObj(dst, src);
	}

	/// <summary>Deep copy: header, pixels and GOO list.</summary>
	private static unsafe int CopyImgObj(SVImgObj dst, SVImgObj src)
	{
		if (dst == src)
			return SV_OK;
		lock (src)
		{
			lock (dst)
			{
				if (src.Data == IntPtr.Zero)
				{
					FreePixels(dst);
				}
				else
				{
					int res = Allocate(dst, src.Header, false);
					if (res != SV_OK)
						return res;
					Buffer.MemoryCopy(src.Data.ToPointer(), dst.Data.ToPointer(), (long)src.Header.ullImageSizeBytes, (long)src.Header.ullImageSizeBytes);
				}
				dst.Goos.Clear();
				foreach (SVGooItem goo in src.Goos)
					dst.Goos.Add(goo.Clone());
				dst.NextGooID = src.NextGooID;
			}
		}
		return SV_OK;
	}

	internal static int SVIMG_Empty(long hImage)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			FreePixels(img);
			img.Goos.Clear();
		}
		return SV_OK;
	}

	internal static int SVIMG_Clear(long hImage)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			if (img.Data != IntPtr.Zero)
				ZeroMemory(img.Data, img.Header.ullImageSizeBytes);
		}
		return SV_OK;
	}

	internal static int SVIMG_GetHeader(long hImage, out SSVImageHeader header)
	{
		header = new SSVImageHeader();
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		header = img.Header;
		return SV_OK;
	}

	/// <summary>Pointer to the first pixel; it stays valid until the image is re-created, emptied or freed.</summary>
	internal static int SVIMG_GetData(long hImage, out IntPtr pData)
	{
		pData = IntPtr.Zero;
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		pData = img.Data;
		return SV_OK;
	}

	internal static int SVIMG_GetWriteSharingFlag(long hImage, out bool bShared)
	{
		bShared = false;
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		bShared = img.WriteSharing;
		return SV_OK;
	}

	internal static int SVIMG_SetWriteSharingFlag(long hImage, bool bShared)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		img.WriteSharing = bShared;
		return SV_OK;
	}

	#region GOOs

	private static int AddGOO(long hImage, SVGooItem goo, out long llGOOID)
	{
		llGOOID = 0;
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			goo.ID = img.NextGooID++;
			img.Goos.Add(goo);
		}
		llGOOID = goo.ID;
		return SV_OK;
	}

	internal static int SVIMG_AddGOOLine(long hImage, Point p1, Point p2, Color lineColor, int lineWidth, out long llGOOID)
	{
		return AddGOO(hImage, new SVGooItem { Kind = SVGooItem.eKind.Line, P1 = p1, P2 = p2, LineColor = lineColor, LineWidth = lineWidth }, out llGOOID);
	}

	internal static int SVIMG_AddGOOCircle(long hImage, Point center, uint radius, Color lineColor, int lineWidth, Color fillColor, out long llGOOID)
	{
		return AddGOO(hImage, new SVGooItem { Kind = SVGooItem.eKind.Circle, P1 = center, Radius = radius, LineColor = lineColor, LineWidth = lineWidth, FillColor = fillColor }, out llGOOID);
	}

	internal static int SVIMG_AddGOORect(long hImage, Rectangle rect, Color lineColor, int lineWidth, Color fillColor, out long llGOOID)
	{
		return AddGOO(hImage, new SVGooItem { Kind = SVGooItem.eKind.Rect, Rect = rect, LineColor = lineColor, LineWidth = lineWidth, FillColor = fillColor }, out llGOOID);
	}

	internal static int SVIMG_AddGOOText(long hImage, Point pos, string text, int size, string font, Color foreColor, Color backColor, out long llGOOID)
	{
		return AddGOO(hImage, new SVGooItem { Kind = SVGooItem.eKind.Text, P1 = pos, Text = text, Size = size, Font = font, LineColor = foreColor, FillColor = backColor }, out llGOOID);
	}

	internal static int SVIMG_RemoveGOO(long hImage, long llGOOID)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			return img.Goos.RemoveAll(g => g.ID == llGOOID) > 0 ? SV_OK : SVERR_INVALID_PARAMETER;
		}
	}

	/// <summary>A copy of the image's GOO list, for a display that draws it (the ActiveX display read it natively).</summary>
	internal static int SVIMG_GetGOOs(long hImage, out SVGooItem[] aGoos)
	{
		aGoos = new SVGooItem[0];
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			aGoos = img.Goos.ToArray();
		}
		return SV_OK;
	}

	internal static int SVIMG_RemoveAllGOOs(long hImage)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		lock (img)
		{
			img.Goos.Clear();
		}
		return SV_OK;
	}

	#endregion

	#region Files

	internal static int SVIMG_LoadFromFile(long hImage, string strFile)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
			return SVERR_FILE_IO;
		string ext = Path.GetExtension(strFile).ToLowerInvariant();
		try
		{
			lock (img)
			{
				img.Goos.Clear();
				if (ext == ".tif" || ext == ".tiff")
					return LoadTiff(img, strFile);
				return LoadBitmap(img, strFile);
			}
		}
		catch (Exception)
		{
			return SVERR_FILE_IO;
		}
	}

	private static unsafe int LoadTiff(SVImgObj img, string strFile)
	{
		using (Tiff tif = Tiff.Open(strFile, "r"))
		{
			if (tif == null)
				return SVERR_FILE_IO;
			int w = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
			int h = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
			FieldValue[] v = tif.GetField(TiffTag.BITSPERSAMPLE);
			int bps = v == null ? 1 : v[0].ToInt();
			v = tif.GetField(TiffTag.SAMPLESPERPIXEL);
			int spp = v == null ? 1 : v[0].ToInt();
			v = tif.GetField(TiffTag.PLANARCONFIG);
			if ((bps != 8 && bps != 16 && bps != 32) || (spp != 1 && spp != 3)
				|| (v != null && spp > 1 && (PlanarConfig)v[0].ToInt() != PlanarConfig.CONTIG))
				return SVERR_UNSUPPORTED_FORMAT;
			int res = Allocate(img, MakeHeader((uint)w, (uint)h, (uint)bps, (uint)spp), false);
			if (res != SV_OK)
				return res;
			byte[] line = new byte[Math.Max(tif.ScanlineSize(), (int)img.Header.uiNextLineBytes)];
			byte* dst = (byte*)img.Data.ToPointer();
			for (int y = 0; y < h; y++)
			{
				if (!tif.ReadScanline(line, y))
					return SVERR_FILE_IO;
				byte* row = dst + (long)y * img.Header.uiNextLineBytes;
				Marshal.Copy(line, 0, new IntPtr(row), (int)img.Header.uiNextLineBytes);
				if (spp == 3)
					SwapRB(row, w, (int)img.Header.uiNofBytesPerChannel);
			}
		}
		return SV_OK;
	}

	/// <summary>Colour images are held as BGR in memory; files hold RGB.</summary>
	private static unsafe void SwapRB(byte* row, int w, int bytesPerChannel)
	{
		for (int x = 0; x < w; x++)
		{
			byte* p = row + x * 3 * bytesPerChannel;
			for (int b = 0; b < bytesPerChannel; b++)
			{
				byte t = p[b];
				p[b] = p[2 * bytesPerChannel + b];
				p[2 * bytesPerChannel + b] = t;
			}
		}
	}

	private static unsafe int LoadBitmap(SVImgObj img, string strFile)
	{
		using (Bitmap bmp = new Bitmap(strFile))
		{
			int w = bmp.Width, h = bmp.Height;
			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try
			{
				bool grey = true;
				for (int y = 0; y < h && grey; y++)
				{
					byte* s = (byte*)bd.Scan0.ToPointer() + (long)y * bd.Stride;
					for (int x = 0; x < w; x++, s += 3)
						if (s[0] != s[1] || s[1] != s[2]) { grey = false; break; }
				}
				int res = Allocate(img, MakeHeader((uint)w, (uint)h, 8, grey ? 1u : 3u), false);
				if (res != SV_OK)
					return res;
				for (int y = 0; y < h; y++)
				{
					byte* s = (byte*)bd.Scan0.ToPointer() + (long)y * bd.Stride;
					byte* d = (byte*)img.Data.ToPointer() + (long)y * img.Header.uiNextLineBytes;
					if (grey)
						for (int x = 0; x < w; x++) d[x] = s[3 * x];
					else
						Buffer.MemoryCopy(s, d, 3L * w, 3L * w);
				}
			}
			finally
			{
				bmp.UnlockBits(bd);
			}
		}
		return SV_OK;
	}

	internal static int SVIMG_SaveToFile(long hImage, string strFile, int lFormat)
	{
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (img == null)
			return SVERR_INVALID_HANDLE;
		if (img.Data == IntPtr.Zero)
			return SVERR_IMAGE_EMPTY;
		try
		{
			lock (img)
			{
				switch (lFormat)
				{
					case SVIMG_FILE_TIFF: return SaveTiff(img, strFile);
					case SVIMG_FILE_BMP: return SaveBitmap(img, strFile);
					case SVIMG_FILE_RAW: return SaveRaw(img, strFile);
					case SVIMG_FILE_CSV: return SaveCsv(img, strFile);
					default: return SVERR_UNSUPPORTED_FORMAT;
				}
			}
		}
		catch (Exception)
		{
			return SVERR_FILE_IO;
		}
	}

	private static unsafe int SaveTiff(SVImgObj img, string strFile)
	{
		SSVImageHeader hdr = img.Header;
		if (hdr.uiNofChannels != 1 && hdr.uiNofChannels != 3)
			return SVERR_UNSUPPORTED_FORMAT;
		int bps = (int)hdr.uiNofBytesPerChannel * 8;
		using (Tiff tif = Tiff.Open(strFile, "w"))
		{
			if (tif == null)
				return SVERR_FILE_IO;
			tif.SetField(TiffTag.IMAGEWIDTH, (int)hdr.uiWidthPix);
			tif.SetField(TiffTag.IMAGELENGTH, (int)hdr.uiHeightPix);
			tif.SetField(TiffTag.BITSPERSAMPLE, bps);
			tif.SetField(TiffTag.SAMPLESPERPIXEL, (int)hdr.uiNofChannels);
			tif.SetField(TiffTag.PHOTOMETRIC, hdr.uiNofChannels == 3 ? Photometric.RGB : Photometric.MINISBLACK);
			tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
			tif.SetField(TiffTag.ROWSPERSTRIP, (int)hdr.uiHeightPix);
			if (bps == 32)
				tif.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
			int lineBytes = (int)(hdr.uiWidthPix * hdr.uiNextPixelBytes);
			byte[] line = new byte[lineBytes];
			for (int y = 0; y < hdr.uiHeightPix; y++)
			{
				byte* row = (byte*)img.Data.ToPointer() + (long)y * hdr.uiNextLineBytes;
				Marshal.Copy(new IntPtr(row), line, 0, lineBytes);
				if (hdr.uiNofChannels == 3)
					fixed (byte* l = line) SwapRB(l, (int)hdr.uiWidthPix, (int)hdr.uiNofBytesPerChannel);
				if (!tif.WriteScanline(line, y))
					return SVERR_FILE_IO;
			}
		}
		return SV_OK;
	}

	/// <summary>8-bit display copy: 16-bit data is shifted down by the bits above 8.</summary>
	private static unsafe int SaveBitmap(SVImgObj img, string strFile)
	{
		SSVImageHeader hdr = img.Header;
		if ((hdr.uiNofChannels != 1 && hdr.uiNofChannels != 3) || hdr.uiNofBytesPerChannel > 2)
			return SVERR_UNSUPPORTED_FORMAT;
		int w = (int)hdr.uiWidthPix, h = (int)hdr.uiHeightPix;
		int shift = (int)Math.Max(0, hdr.uiNofBitsPerChannel - 8);
		using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
		{
			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < h; y++)
			{
				byte* s = (byte*)img.Data.ToPointer() + (long)y * hdr.uiNextLineBytes;
				byte* d = (byte*)bd.Scan0.ToPointer() + (long)y * bd.Stride;
				for (int x = 0; x < w; x++)
					for (int c = 0; c < 3; c++)
					{
						byte* p = s + x * hdr.uiNextPixelBytes + (hdr.uiNofChannels == 3 ? c : 0) * hdr.uiNofBytesPerChannel;
						int val = hdr.uiNofBytesPerChannel == 2 ? (*(ushort*)p) >> shift : *p;
						d[3 * x + c] = (byte)Math.Min(255, val);
					}
			}
			bmp.UnlockBits(bd);
			ImageFormat fmt = Path.GetExtension(strFile).ToLowerInvariant() == ".png" ? ImageFormat.Png : ImageFormat.Bmp;
			bmp.Save(strFile, fmt);
		}
		return SV_OK;
	}

	private static unsafe int SaveRaw(SVImgObj img, string strFile)
	{
		byte[] data = new byte[img.Header.ullImageSizeBytes];
		Marshal.Copy(img.Data, data, 0, data.Length);
		File.WriteAllBytes(strFile, data);
		return SV_OK;
	}

	/// <summary>One text line per image line, channel values separated by ';'.</summary>
	private static unsafe int SaveCsv(SVImgObj img, string strFile)
	{
		SSVImageHeader hdr = img.Header;
		using (StreamWriter sw = new StreamWriter(strFile, false, Encoding.ASCII))
		{
			for (int y = 0; y < hdr.uiHeightPix; y++)
			{
				byte* row = (byte*)img.Data.ToPointer() + (long)y * hdr.uiNextLineBytes;
				StringBuilder sb = new StringBuilder();
				for (int x = 0; x < hdr.uiWidthPix; x++)
					for (int c = 0; c < hdr.uiNofChannels; c++)
					{
						byte* p = row + x * hdr.uiNextPixelBytes + c * hdr.uiNofBytesPerChannel;
						if (sb.Length > 0) sb.Append(';');
						switch (hdr.uiNofBytesPerChannel)
						{
							case 1: sb.Append(*p); break;
							case 2: sb.Append(*(ushort*)p); break;
							default: sb.Append((*(float*)p).ToString(CultureInfo.InvariantCulture)); break;
						}
					}
				sw.WriteLine(sb.ToString());
			}
		}
		return SV_OK;
	}

	#endregion
}
