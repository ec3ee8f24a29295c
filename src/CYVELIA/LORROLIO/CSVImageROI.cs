using System;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO.LORROLIOManaged;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Drawing;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	///  This class allows to access the underlying pixel data buffer directly.
	/// Class CSVImageROI is only valid as long as its corresponding CSVImage is valid.
	/// </summary>
	public class CSVImageROI : IDisposable
	{
		/// <summary>
		/// Nothing is set here. The pointer stays null, width and height stay zero, and m_Image
		/// stays null.
		/// </summary>
		public CSVImageROI()
		{

		}

		/// <summary>
		/// A view of the region of Image that starts at PtUpperLeft. The region must lie inside the
		/// image; the pointer is the image's buffer at that pixel.
		/// </summary>
		public unsafe CSVImageROI(Point PtUpperLeft, uint dwWidth, uint dwHeight, CSVImage Image)
		{
			CSVImageHeader header = Image.GetImageHeader();
			if (PtUpperLeft.X < 0 || PtUpperLeft.Y < 0 ||
				(ulong)PtUpperLeft.X + dwWidth > header.WidthPix || (ulong)PtUpperLeft.Y + dwHeight > header.HeightPix)
			{
				throw new CSVException(E_INVALID_ROI, CSVUtils.FormatErrorString(E_INVALID_ROI));
			}
			m_Image = Image;
			m_ImageHeader = header;
			m_PtUpperLeftPixel = PtUpperLeft;
			m_dwROIWidthPixel = dwWidth;
			m_dwROIHeightPixel = dwHeight;
			byte* pBase = Image.AccessImageData();
			m_Data = pBase == null ? null : pBase + (long)PtUpperLeft.Y * header.NextLineBytes + (long)PtUpperLeft.X * header.NextPixelBytes;
		}

		private const int E_INVALID_ROI = -100008;

		/// <summary>
		/// Copies the pixels of Src into Dst; both must have the same size and pixel layout.
		/// </summary>
		public static unsafe void Copy(CSVImageROI Dst, CSVImageROI Src)
		{
			if (Dst.GetWidth() != Src.GetWidth() || Dst.GetHeight() != Src.GetHeight() ||
				Dst.GetNofBitsPerChannel() != Src.GetNofBitsPerChannel() || Dst.GetNofChannels() != Src.GetNofChannels() ||
				Dst.GetNextPixelBytes() != Src.GetNextPixelBytes())
			{
				throw new CSVException(E_INVALID_ROI, CSVUtils.FormatErrorString(E_INVALID_ROI));
			}
			long lineBytes = (long)Src.GetWidth() * Src.GetNextPixelBytes();
			byte* pSrc = Src.GetReadAccess();
			byte* pDst = Dst.GetWriteAccess();
			for (uint y = 0; y < Src.GetHeight(); y++)
			{
				Buffer.MemoryCopy(pSrc + (long)y * Src.GetNextLineBytes(), pDst + (long)y * Dst.GetNextLineBytes(), lineBytes, lineBytes);
			}
		}

		/// <summary>
		/// Adds a rectangle GOO to the owning image; Rect is in coordinates of this region.
		/// </summary>
		public long AddGOORect(Rectangle Rect, Color LineColor, int iLineWidth, Color FillColor)
		{
			Rect.Offset(m_PtUpperLeftPixel);
			return m_Image.AddGOORect(Rect, LineColor, iLineWidth, FillColor);
		}

		~CSVImageROI()
		{
			Dispose(false);
		}

		/// <summary>
		/// This only drops the references and frees nothing. After Dispose, GetReadAccess and
		/// GetWriteAccess return null, and the GOO calls throw NullReferenceException.
		/// </summary>
		private unsafe void Destructor()
		{
			m_Image = null;
			m_Data = null;

		}

		private unsafe void Finalizer()
		{
			m_Image = null;
			m_Data = null;
		}

		/// <summary>
		/// The ROI position and size are kept apart from the header. The header describes the pixel
		/// and line layout that the byte offsets depend on.
		/// </summary>
		protected Point m_PtUpperLeftPixel;
		protected uint m_dwROIWidthPixel;
		protected uint m_dwROIHeightPixel;
		protected unsafe byte* m_Data;

		/// <summary>
		/// Corresponding CSVImage object contains the image data of the region of interest
		/// </summary>
		protected CSVImage m_Image;
		protected CSVImageHeader m_ImageHeader;
		#region Public Methods
		/// <summary>
		/// Get upper left coordinates of the region of interest (ROI)
		/// </summary>
		/// <returns>Upper left point of the ROI</returns>
		public Point GetPointUpperLeft()
		{
			return m_PtUpperLeftPixel;
		}

		/// <summary>
		/// Get width of the region of interest 
		/// </summary>
		/// <returns>Width of the ROI in pixel</returns>
		public uint GetWidth()
		{
			return m_dwROIWidthPixel;
		}

		/// <summary>
		/// Get height of the region of interest 
		/// </summary>
		/// <returns>height of the ROI in pixel</returns>
		public uint GetHeight()
		{
			return m_dwROIHeightPixel;
		}

		/// <summary>
		/// Retrieve the number of bits per color channel in the pixel of the image.
		/// </summary>
		/// <returns>Number of bits per channel</returns>
		public uint GetNofBitsPerChannel()
		{
			return m_ImageHeader.NofBitsPerChannel;
		}

		/// <summary>
		/// Retrieve the number of color channels in the pixel of the image.
		/// </summary>
		/// <returns>Number of channels</returns>
		public uint GetNofChannels()
		{
			return m_ImageHeader.NofChannels;
		}


		/// <summary>
		///Retrieve the byte offset to the beginning of the next line. This number may be equal to the number of bytes of
		///one line of the images or bigger.
		/// </summary>
		/// <returns>bytes for the beginning of the next line</returns>
		public uint GetNextLineBytes()
		{
			return m_ImageHeader.NextLineBytes;
		}

		/// <summary>
		/// Retrieve the byte offset to the beginning of the next pixel.
		/// </summary>
		/// <remarks>
		/// Note that this number is always greater or equal to int (GetNofBitsPerChannel()/8.0) and also is greater or equal to
		/// GetNofChannels(). I.e., if an image is loaded with three channels (red, green and blue), the offset to one pixel 
		/// to the next pixel may be bigger than int (GetNofBitsPerChannel()/8.0) in case additional padding is present to satisfy
		/// hardware specific memory access restrictions. The same is true if the number of color channels does not represent an 
		/// integral number of bytes. In this case the high bits of the next higher bytes will be left unused and not further 
		/// specified to allow fast access to the pixel data.
		/// For example, an 12 bit per channel monochrome image (MONO_PACKED12) uses 0xFFF as the maximum pixel value. The alignment 
		/// between individual pixels might or might not be byte aligned. In case a 2 byte alignment is implemented, the next 
		/// pixel will be encoded in the lower 4 bits of the next two bytes. A new line may start again with byte alignment. 
		/// The user therefore has to take care about unused bytes or high-bits at the end of each line of data.
		/// </remarks>
		/// 
		/// <returns>The byte offset to the beginning of the next pixel</returns>
		public uint GetNextPixelBytes()
		{
			return m_ImageHeader.NextPixelBytes;
		}

		/// <summary>
		/// This function returns the total number of bits per pixel that the image contains (in all color channels). The 
		/// value may be different from the normally expected value because of image alignment requirements.
		/// </summary>
		/// <returns>Number of bits per pixel</returns>
		public uint GetNofBitsPerPixel()
		{
			CSVImageHeader header = m_ImageHeader;
			// This is the channel width times the channel count, for example 8 × 3 = 24. A 12-bit
			// mono pixel gives 12, even when it takes two bytes (NextPixelBytes 2, so 16 bits).
			// This value is therefore not always NextPixelBytes * 8.
			return header.NofBitsPerChannel * header.NofChannels;
		}

		/// <summary>
		/// Retrieve read access to the raw pixel data buffer
		/// </summary>
		/// <remarks>
		/// You can access the raw pixel data buffer (in read-only mode), e.g. to blit it to the display. The buffer is allocated 
		/// by the object so do not try to free it (use calls of the class for this). The first bytes in the buffer contains the 
		/// data for upper-left pixel, then the pixels in the first line from left to right following the pixels of the second
		///  line, and so on. The positions of the pixels in the buffer can be calculated according to the following 
		/// algorithm: <code> (uint)(nPosX*nBitsPerChannel*nChannels/8.0+nPosY*nLineBytes);</code>
		///
		/// Please notice that colored images will be encoded in BGR (instead of RGB) format, as this is the native Windows memory
		/// layout. The colored images will also be encoded upside down, thus the first pixel will be the lower left. This 
		/// encoding correctly shows images on any Windows graphics card (e.g. with BitBlt() functions). Please refer to this
		/// encoding when directly accessing the pixel data buffer that contains colored images. In Linux colored images are
		/// stored in the same way as in Windows, though no native Linux functions (such as QT GUI toolkit) profit. Thus please
		/// remember for image manipulation in Linux, that the image X and Y axis are flipped
		/// </remarks>
		/// 
		/// <returns>Pointer to the pixel data for reading</returns>
		public unsafe byte* GetReadAccess()
		{
			// This is the same pointer that GetWriteAccess returns, so read-only is only a
			// convention. As an example of the offset formula, take X = 10 and Y = 2 with 8 bits
			// and 3 channels, and NextLineBytes of 1920. That gives 10*8*3/8 + 2*1920 = 30 + 3840
			// = 3870. Line steps use NextLineBytes, not width × pixel size, because lines may be
			// padded.
			return m_Data;
		}

		/// <summary>
		/// Retrieve write access to the raw pixel data buffer.
		/// </summary>
		/// <remarks>
		/// You can access the raw pixel data buffer (in read-write mode). The buffer is allocated by the object so do not
		//  try to free it (use calls of the class for this). The first bytes in the buffer contains the data for upper-left
		//  pixel, then the pixels in the first line from left to right following the pixels of the second line, and so on. 
		/// The  positions of the pixels in the buffer can be calculated according to the following algorithm:
		/// <code>(uint)(nPosX*nBitsPerChannel*nChannels/8.0+nPosY*nLineBytes);</code>
		///
		/// Please notice that colored images will be encoded in BGR (instead of RGB) format, as this is the native Windows memory
		/// layout. The colored images will also be encoded upside down, thus the first pixel will be the lower left. This 
		/// encoding correctly shows images on any Windows graphics card (e.g. with BitBlt() functions). Please refer to this
		/// encoding when directly accessing the pixel data buffer that contains colored images. In Linux colored images are
		/// stored in the same way as in Windows, though no native Linux functions (such as QT GUI toolkit) profit. Thus please
		/// remember for image manipulation in Linux, that the image X and Y axis are flipped
		/// </remarks>
		/// <returns>Pointer to the pixel data for writing</returns>
		public unsafe byte* GetWriteAccess()
		{
			// The pointer is only valid while the owning CSVImage is valid. Writes go straight
			// into that image's buffer.
			return m_Data;
		}

		/// <summary>
		/// Remove the GOO with the given ID from the display list of GOOs
		/// </summary>
		/// <param name="llGOOID">ID of the GOO to remove</param>
		public void RemoveGOO(long llGOOID)
		{
			// This call forwards to the owning image. It throws NullReferenceException once
			// m_Image is null, for example after Dispose.
			m_Image.RemoveGOO(llGOOID);
		}

		/// <summary>
		/// Remove all GOOs in the GOO display list of the image
		/// </summary>
		public void RemoveAllGOOs()
		{
			m_Image.RemoveAllGOOs();
		}

		#endregion

		#region IDisposable-Pattern for destructors

		/// <summary>
		/// Release resources within this class
		/// </summary>
		/// <param name="disposing">def boolean from Dispose function</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// Both paths only clear fields. No native resource is held directly by this class.
			if (disposing)
			{
				Destructor();
			}
			else
			{
				Finalizer();
			}
		}

		/// <summary>
		/// Release resources within this class
		/// </summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			// The fields are already cleared, so the finalizer would only repeat that work.
			GC.SuppressFinalize(this);
		}

		#endregion


	}
}
