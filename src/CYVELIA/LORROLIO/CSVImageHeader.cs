/*
 * Immutable description of an image layout: size in pixels, channel and plane counts, bit and byte
 * depth, byte steps to the next pixel and the next line, format and total size in bytes. The
 * internal constructor copies a native SSVImageHeader field by field, and one property is derived
 * rather than stored.
 */
using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO
{
	
	public class CSVImageHeader : System.IDisposable
	{
		private uint m_uiWidthPix;
		private uint m_uiHeightPix;
		private uint m_uiNofChannels;
		private uint m_uiNofPlanes;
		private uint m_uiNofBitsPerChannel;
		private uint m_uiNofBytesPerChannel;
		private uint m_uiNextPixelBytes;
		private uint m_uiNextLineBytes;
		private eSVImageFormat m_ImgFormat;
		private ulong m_uiImageSizeBytes;

		public CSVImageHeader(uint uiWidthPix, uint uiHeightPix, uint uiNofChannels, uint uiNofPlanes, uint uiNofBitsPerChannel,
			uint uiNofBytesPerChannel, uint uiNextPixelBytes, uint uiNextLineBytes, eSVImageFormat ImgFormat, ulong uiImageSizeBytes)
		{
			this.m_uiWidthPix = uiWidthPix;
			this.m_uiHeightPix = uiHeightPix;
			this.m_uiNofChannels = uiNofChannels;
			this.m_uiNofPlanes = uiNofPlanes;
			this.m_uiNofBitsPerChannel = uiNofBitsPerChannel;
			this.m_uiNofBytesPerChannel = uiNofBytesPerChannel;
			this.m_uiNextPixelBytes = uiNextPixelBytes;
			this.m_uiNextLineBytes = uiNextLineBytes;
			this.m_ImgFormat = ImgFormat;
			this.m_uiImageSizeBytes = uiImageSizeBytes;
		}

		/// <summary>
		/// lImgFormat is cast to eSVImageFormat without validation. Arguments must follow the
		/// public constructor's order; most are uint, so a swap would compile and silently mislabel
		/// fields.
		/// </summary>
		internal CSVImageHeader(SSVImageHeader Hdr)
			: this(Hdr.uiWidthPix, Hdr.uiHeightPix, Hdr.uiNofChannels, Hdr.uiNofPlanes, Hdr.uiNofBitsPerChannel,
				Hdr.uiNofBytesPerChannel, Hdr.uiNextPixelBytes, Hdr.uiNextLineBytes, (eSVImageFormat)Hdr.lImgFormat, Hdr.ullImageSizeBytes)
		{
		}

		public uint WidthPix
		{
			get
			{
				return this.m_uiWidthPix;
			}
		}

		public uint HeightPix
		{
			get
			{
				return this.m_uiHeightPix;
			}
		}

		public uint NofChannels
		{
			get
			{
				return this.m_uiNofChannels;
			}
		}

		public uint NofPlanes
		{
			get
			{
				return this.m_uiNofPlanes;
			}
		}

		public uint NofBitsPerChannel
		{
			get
			{
				return this.m_uiNofBitsPerChannel;
			}
		}

		/// <summary>
		/// Computed on each read: 3 channels of 8 bits give 24 bits per pixel.
		/// </summary>
		public uint NofBitsPerPixel
		{
			get
			{
				return this.m_uiNofChannels * this.m_uiNofBitsPerChannel;
			}
		}

		public uint NofBytesPerChannel
		{
			get
			{
				return this.m_uiNofBytesPerChannel;
			}
		}

		public uint NextPixelBytes
		{
			get
			{
				return this.m_uiNextPixelBytes;
			}
		}

		public uint NextLineBytes
		{
			get
			{
				return this.m_uiNextLineBytes;
			}
		}

		public eSVImageFormat ImgFormat
		{
			get
			{
				return this.m_ImgFormat;
			}
		}

		public ulong ImageSizeBytes
		{
			get
			{
				return this.m_uiImageSizeBytes;
			}
		}

		/// <summary>
		/// Dispose releases nothing; every field is a plain value.
		/// </summary>
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
		}
		public void  Dispose()
		{
			this.Dispose( true);
			System.GC.SuppressFinalize(this);
		}
		private void  DisposeManaged()
		{
		}
	}
}
