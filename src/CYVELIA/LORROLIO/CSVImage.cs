/*
 * Owns one native image handle, m_hImage, which every native image call here acts on. Create
 * copies another image or allocates new pixels, Empty and Clear change the contents, the GOO
 * methods remove entries by ID, and GetROI builds CSVImageROI views that refer back to this image.
 * Every native status other than 1 throws a CSVException.
 */
using System.Drawing;

using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace CYVELIA.LORROLIO
{
	public partial class CSVImage : System.IDisposable
	{
		private const int SVSTATUS_NO_ERROR = 1;

		protected long m_hImage;

		public long GetHandle()
		{
			return this.m_hImage;
		}

		public void  Create(CSVImage SrcImage)
		{
			int lErrorRes;
			
			// Only SrcImage's handle is read here; the native call does the copying into this
			// image.
			long SrcHandle = SrcImage.m_hImage;
		
			lErrorRes = Module1.SVIMG_CopyImage( this.m_hImage, SrcHandle);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		public void  Create(uint uiWidth, uint uiHeight, uint uiBitsPerChannel, uint uiNofChannels, [MarshalAs(UnmanagedType.U1)] bool bClear)
		{
			int lErrorRes;
			
			lErrorRes = Module1.SVIMG_Create( this.m_hImage, uiWidth, uiHeight, uiBitsPerChannel, uiNofChannels, 
				bClear);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		public CSVImageROI GetROI(uint dwXOffset, uint dwYOffset, uint dwWidth, uint dwHeight)
		{
			Point Offset = new Point((int)dwXOffset, (int)dwYOffset);
			return new CSVImageROI(Offset, dwWidth, dwHeight, this);
		}
		/// <summary>
		/// Region from the offset to the bottom-right corner: a 640x480 image with offset (100, 50)
		/// gives a 540x430 region.
		/// </summary>
		public CSVImageROI GetROI(uint dwXOffset, 
									uint dwYOffset)
		{
			CSVImageHeader ImgHdr = this.GetImageHeader();
			uint dwHeight = ImgHdr.HeightPix - dwYOffset;
            uint dwWidth = ImgHdr.WidthPix - dwXOffset;
			
			Point Offset = new Point((int)dwXOffset, (int)dwYOffset); 
			return new CSVImageROI(Offset, dwWidth, dwHeight, this);
		}

		/// <summary>
		/// Region covering the whole image, starting at (0, 0).
		/// </summary>
		public CSVImageROI GetROI()
		{
			CSVImageHeader ImgHdr = this.GetImageHeader();
			uint dwHeight = ImgHdr.HeightPix;
			uint dwWidth = ImgHdr.WidthPix;

			Point Offset = new Point(0, 0);
			return new CSVImageROI(Offset, dwWidth, dwHeight, this);
		}

        public byte[] GetImageData()
		{
			byte[] pData = null;
			this.GetImageData(out pData);
			return pData;
		}
		public void  Empty()
		{
			int lErrorRes;
			lErrorRes = Module1.SVIMG_Empty( this.m_hImage);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		public void  Clear()
		{
			int lErrorRes;
			lErrorRes = Module1.SVIMG_Clear( this.m_hImage);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		public void  RemoveGOO(long llGOOID)
		{
			int lErrorRes;
			lErrorRes = Module1.SVIMG_RemoveGOO( this.m_hImage, llGOOID);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		public void  RemoveAllGOOs()
		{
			int lErrorRes;
			lErrorRes = Module1.SVIMG_RemoveAllGOOs( this.m_hImage);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		[HandleProcessCorruptedStateExceptionsAttribute()]
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
		{
			// Both branches free the handle the same way.
			if (disposeManagedResources)
			{
				this.ImageObj_Destroy();
			}
			else
			{
				this.ImageObj_Destroy_Finalize();
			}
		}
		
		public void  Dispose()
		{
			this.Dispose( true);
			System.GC.SuppressFinalize(this);
		}
		
		private void  ImageObj_Destroy()
		{
			long hImage = this.m_hImage;
			if (hImage != 0)
			{
				Module1.SVIMG_FreeImageObj( hImage);
				// Zeroing the handle means a second Dispose finds 0 and does not free it again.
				this.m_hImage = 0;
			}
		}
		
		private void  ImageObj_Destroy_Finalize()
		{
			long hImage = this.m_hImage;
			if (hImage != 0)
			{
				Module1.SVIMG_FreeImageObj( hImage);
				this.m_hImage = 0;
			}
		}
	}
}
