/*
 * Rotates single-channel 8- or 16-bit images by 90 degrees into a newly created image with width
 * and height swapped. Process checks the header, creates dstImg, and dispatches on bits per
 * channel. Depths 9 to 15 pass the first check but reach the inner else and throw. Each
 * ProcessGrey routine sends source pixel (x, y) to destination column height - 1 - y and row x.
 * Example: in a 3-row source the top-left pixel lands at destination column 2, row 0, which is the
 * top right, so the rotation is clockwise.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
	public class SVNewRotated90 : IDisposable
	{

		/// <summary>
		/// With a private constructor and only static Process, no instance is created here, and the
		/// Dispose members have nothing to release.
		/// </summary>
		private SVNewRotated90 () {}
		private void disposeResources () { }
        public static void Process( CSVImage srcImg, out CSVImage dstImg  )
        {
            // NOTE: Currently only mono images are supported!
            // Dest image is expected 90 degrees rotated in accordance with source image
            if( srcImg.GetImageHeader().NofChannels == 1 && srcImg.GetImageHeader().NofBitsPerChannel >= 8 && srcImg.GetImageHeader().NofBitsPerChannel <= 16 )
            {
				dstImg = new CSVImage();
				
				// The destination width is the source height and the destination height is the
				// source width, which the column-per-row copy below depends on.
				dstImg.Create( srcImg.GetHeight(), srcImg.GetWidth(), srcImg.GetImageHeader().NofBitsPerChannel, 1, false);

              if( srcImg.GetImageHeader().NofBitsPerChannel == 8 )
              {
                    ProcessGrey8( srcImg.GetROI(), dstImg.GetROI() );
              }
              else if( srcImg.GetImageHeader().NofBitsPerChannel == 16 )
              {
                    ProcessGrey16( srcImg.GetROI(), dstImg.GetROI() );
              }
              else
              {
                  throw new CSVImagingException( -1, "Unsupported source image format" );
              }
            }
            else
            {
                throw new CSVImagingException( -1, "Unsupported source image format" );
            }
        }
        
        unsafe private static void ProcessGrey8( CSVImageROI srcRoi, CSVImageROI dstRoi )
        {
            uint lXmax = srcRoi.GetWidth();
            uint lYmax = srcRoi.GetHeight();
            int lSrcLineOffs = (int)srcRoi.GetNextLineBytes();
            int lDstLineOffs = (int)dstRoi.GetNextLineBytes();
            int lDstPixelOffs = (int)dstRoi.GetNextPixelBytes();
            byte* lpSrcPixelCoordinate;
            byte* lpDstPixelCoordinate;
            
            uint ly = 0;
            while ( ly < lYmax )
            {
                // Source row ly becomes destination column lYmax - 1 - ly. Example: with 4 source
                // rows, row 0 goes to column 3 and row 3 goes to column 0. The values set before
                // the loop are replaced here on each row.
                lDstPixelOffs = (int)dstRoi.GetNextPixelBytes() * (int)(lYmax - 1 - ly);
                lSrcLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
                lDstLineOffs = (int)dstRoi.GetNextLineBytes();
                lpDstPixelCoordinate = (dstRoi.GetWriteAccess() + lDstPixelOffs);
               lpSrcPixelCoordinate = (srcRoi.GetReadAccess() + lSrcLineOffs);
                
                uint lx = 0;
                while ( lx < lXmax )
                {
                    *lpDstPixelCoordinate = lpSrcPixelCoordinate[lx];

					++lx;
					// Each step along a source row moves one destination row down, so the row is
					// written as a column.
					lpDstPixelCoordinate = (lpDstPixelCoordinate + lDstLineOffs);
                }
                ++ly;
            }
        }
        
        unsafe private static void ProcessGrey16( CSVImageROI srcRoi, CSVImageROI dstRoi )
        {
            uint lXmax = srcRoi.GetWidth();
            uint lYmax = srcRoi.GetHeight();
            int lSrcLineOffs = (int)srcRoi.GetNextLineBytes();
            byte* lpDstPixelCoordinate;
            ushort* lpSrcPixelCoordinate;

            uint ly = 0;
            while ( ly < lYmax )
            {
                // The same column mapping as the 8-bit routine. The offset is in bytes because the
                // destination pointer is a byte pointer.
                int lDstPixelOffs = (int)dstRoi.GetNextPixelBytes() * (int)(lYmax - 1 - ly);
                lSrcLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
                int lDstLineOffs = (int)dstRoi.GetNextLineBytes();
                lpDstPixelCoordinate = (dstRoi.GetWriteAccess() + lDstPixelOffs);
                lpSrcPixelCoordinate = (ushort*)(srcRoi.GetReadAccess() + lSrcLineOffs);

                uint lx = 0;
                while ( lx < lXmax )
                {
                    *(ushort*)lpDstPixelCoordinate = lpSrcPixelCoordinate[lx];
						
					++lx;
					lpDstPixelCoordinate = (lpDstPixelCoordinate + lDstLineOffs);
                }
                ++ly;
            }
        }

		protected	virtual	void	Dispose ( [MarshalAs(UnmanagedType.U1)] bool isAlive ) { if ( isAlive ) disposeResources () ; }
        public			void	Dispose ( ) { this.Dispose ( true ) ; GC.SuppressFinalize ( this ) ; }
	}
}
