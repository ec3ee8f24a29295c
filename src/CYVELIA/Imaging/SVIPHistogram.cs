/*
 * Builds grey-level histograms from 8-bit, 9- to 16-bit and 24-bit RGB image ROIs, optionally
 * subsampled or limited by a mask, and answers area, sum, mean, median, standard deviation and
 * percentile queries over a bin range. The static Create overloads construct the instance with its
 * bin count and dispatch on bits per pixel to a CreateFrom helper. That helper fills either the
 * dense m_aValues array or, for 9- to 16-bit ROIs with few pixels, the sorted m_aSparseValues
 * list, and sets m_bUseSparseValues. The statistics branch on that flag. In sparse mode they rely
 * on SortedList enumerating keys in ascending order, so they can stop once a key passes the upper
 * bound. m_HistoArea is set either by counting inside a helper or by Create after the helper
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging
{
	public class SVIPHistogram : IDisposable
	{
	    /// <summary>
	    /// Dense per-bin counts indexed by grey value. In sparse mode this stays null until the
	    /// Values getter builds it.
	    /// </summary>
	    private int[] m_aValues;
		private SortedList<int, int> m_aSparseValues; // Sparse color values list. Used if bUseSparseValues is true.
	    /// <summary>
	    /// Set only by the 16-bit helpers, and only when the pixel count is under their threshold.
	    /// </summary>
	    private bool m_bUseSparseValues;
		// Zero means no pixel value (e.g. in case of mask image)
		private uint m_HistoArea;
		/// <summary>
		/// The bin count. MaxColor and the parameterless statistics use m_Length - 1 as their upper
		/// bound. For a 12-bit source this is 4096, even though the dense array built by
		/// CreateFromGrey16 holds 65536 entries.
		/// </summary>
		private uint m_Length;

		// HELPERS ///////////////////////////////////////////////////////////////////////////////////
        public SVIPHistogram ( uint nofValues )
        {
		    // Only the bin count is recorded here. The count storage is allocated by the
		    // CreateFrom helpers.
		    m_bUseSparseValues = false; // Standard values as arrays
		    m_HistoArea = 0;
		    m_Length = nofValues;
        }
		private void disposeResources () { }
		// End Of HELPERS ///////////////////////////////////////////////////////////////////////////////
		
        // STATIC CREATORS ///////////////////////////////////////////////////////////////////////////////
        static public SVIPHistogram Create ( 
              CSVImageROI srcRoi
			, uint colorChannel // 0 -> R, 1 -> G, etc. (in RGB mode)
			, uint subsampleX // 1 -> read every pixel in the row, 2 -> read only every second pixel in the row
			, uint subsampleY // 1 -> read every row, 2 -> read only every second row
        )
        {
            SVIPHistogram dstHisto;
            if ( srcRoi.GetNofBitsPerPixel() == 8 )
            {
				dstHisto = new SVIPHistogram(256);
                CreateFromGrey8 ( srcRoi, subsampleX, subsampleY, ref dstHisto );
            }
            else if (srcRoi.GetNofBitsPerPixel() > 8 && srcRoi.GetNofBitsPerPixel() <= 16 )
            {
            // The bin count follows the bit depth, for example 12 bits gives 1 << 12 = 4096 bins
            // and 16 bits gives 65536.
            dstHisto = new SVIPHistogram(((uint)1 << (int)(srcRoi.GetNofBitsPerPixel())));
			CreateFromGrey16 ( srcRoi, subsampleX, subsampleY, ref dstHisto );
            }
            else if ( srcRoi.GetNofBitsPerPixel() == 24 )
            {
				dstHisto = new SVIPHistogram(256); // 3 channels with 8 bits each means 24 bits images
	            CreateFromRGB24 ( srcRoi, colorChannel, subsampleX, subsampleY, ref dstHisto );
            }
            else
            {
                throw new ArgumentException("Invalid image format");
            }
			uint x = (srcRoi.GetWidth() / subsampleX);
			// This replaces any area counted by the helper. It is needed because the unmasked
			// 16-bit helper and the RGB helper never set the area. Example: width 100, height 50,
			// subsample 2 and 2 gives x = 50 and an area of 50 * 50 / 2 = 1250.
			dstHisto.m_HistoArea = (srcRoi.GetHeight() * x / subsampleY); // That's the witdh/height of the ROI from which we have read the pixel values.
            return dstHisto;
        }

        static public SVIPHistogram Create (
              CSVImageROI srcRoi
            , uint subsampleX // 1 -> read every pixel in the row, 2 -> read only every second pixel in the row
            , uint subsampleY // 1 -> read every row, 2 -> read only every second row
        )
        {
                // Channel 0 is passed, which only matters for 24-bit sources.
                return Create ( srcRoi, 0, subsampleX, subsampleY );
        }

        /// <summary>
        /// This overload has no subsampling. A null mask selects the unmasked helpers. Only exactly
        /// 8 or 16 bits are accepted here, and other depths raise SVException rather than
        /// ArgumentException.
        /// </summary>
        static public SVIPHistogram Create( CSVImageROI srcRoi, CSVImageROI maskRoi)
        {
            SVIPHistogram dstHisto;

            if( srcRoi.GetNofBitsPerPixel() == 8 )
            {
                dstHisto = new SVIPHistogram( 256 );

                if( maskRoi == null )
                {
                    CreateFromGrey8( srcRoi, 1, 1, ref dstHisto );
                }
                else
                {
                    CreateFromGrey8(srcRoi, maskRoi, 1, 1, ref dstHisto);
                }
            }
            else if( srcRoi.GetNofBitsPerPixel() == 16 )
            {
                dstHisto = new SVIPHistogram( 65536 );

                if( maskRoi == null )
                {
                    CreateFromGrey16( srcRoi, 1, 1, ref dstHisto );
                    // The unmasked 16-bit helper does not count pixels, so the full ROI size is
                    // stored here. The masked helpers count only pixels that pass the mask.
                    dstHisto.m_HistoArea = srcRoi.GetWidth() * srcRoi.GetHeight();
                }
                else
                {
                    CreateFromGrey16(srcRoi, maskRoi, 1, 1, ref dstHisto);
                }
            }
            else
            {
                throw new SVException( -1, "Unsupported color depth" );
            }
            return dstHisto;
        }
		// End Of STATIC CREATORS /////////////////////////////////////////////////////////////////////////////////////
		
		// PUBLIC ACCESS PROPERTIES ///////////////////////////////////////////////////////////////////////////////////
		public int MaxColor
		{
		    get { return (int)m_Length - 1 ; }
		}
		public int[] Values // In case of sparse histo create a non-sparse array !!!
		{
			get
			{
				if(m_bUseSparseValues)
				{
					// In sparse mode a fresh dense array is rebuilt from the list on every read
					// and stored in m_aValues. In dense mode the stored array itself is returned.
					m_aValues = new int[m_Length];
					foreach(KeyValuePair<int, int > item in m_aSparseValues)
						m_aValues[item.Key] = item.Value;
				}
				return m_aValues;
			}
		}
		public uint Area
		{
		    get { return m_HistoArea ; }
		}

	    /// <summary>
	    /// Sums the counts of bins darkestColor through brightestColor, both inclusive. The dense
	    /// path indexes the array directly, so both bounds must lie inside it. The sparse path
	    /// skips keys below the range and stops at the first key above it.
	    /// </summary>
	    public uint GetArea ( int darkestColor, int brightestColor )
	    {
			uint lArea = 0 ;
      		if(m_bUseSparseValues)
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
				int i = item.Key ;
					if(i > brightestColor)
						break ;
				    
					if(i >= darkestColor)
						lArea += (uint)item.Value;
				}
			else
			    for ( int i = darkestColor; i <= brightestColor; i++ )
				    lArea += (uint)m_aValues [ i ];

		    return lArea ;
	    }
	    
	    /// <summary>
	    /// Returns the sum of count times grey value over the inclusive range. Example: 3 pixels at
	    /// 10 and 2 at 20 give 30 + 40 = 70.
	    /// </summary>
	    public uint GetPixValueSum ( int darkestColor, int brightestColor )
	    {
		    uint sum = 0;
      		if(m_bUseSparseValues)
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
				int i = item.Key ;
					if(i > brightestColor)
						break ;
				    
					if(i >= darkestColor)
						sum += (uint)(item.Value * i) ;
				}
			else
			    for ( int i = darkestColor; i <= brightestColor; i++ )
				    sum += (uint)(m_aValues [ i ] * i);

		    return sum;
	    }
	    
	    /// <summary>
	    /// Returns the count-weighted average grey value over the inclusive range, or 0 when the
	    /// range holds no pixels. The sparse and small dense cases sum in uint. The dense case
	    /// switches to Int64 when the stored area times the upper bound exceeds 32 bits.
	    /// </summary>
	    public double GetMean ( int darkestColor, int brightestColor)
	    {
		    double dResult;

      if (m_bUseSparseValues)
      {
		    uint pixColorSum = 0;
        uint areaSum = 0;
        foreach(KeyValuePair<int, int > item in m_aSparseValues)
        {
          int i = item.Key ;
          if(i > brightestColor)
            break ;
				    
          if(i >= darkestColor)
          {
            uint pv = (uint)item.Value;
            pixColorSum = pv * (uint)i + pixColorSum;
            areaSum = pv + areaSum;
          }
        }
		
			  if (areaSum == 0)
			    dResult = 0;
      	else
				  dResult = (double)pixColorSum / (double)areaSum ;
      }
      else if( (long)m_HistoArea * brightestColor > 0xFFFFFFFF )
      {
		    Int64 lPixColorSum = 0;
		    Int64 lAreaSum = 0;
		    int i;
		    for ( i = darkestColor; i <= brightestColor; i++ )
		    {
          Int64 pv = m_aValues[i];
			    lPixColorSum += i * pv;
			    lAreaSum += pv;
		    }
      	if (lAreaSum == 0)
      		dResult = 0;
      	else
		        dResult = (double)lPixColorSum / (double)lAreaSum ;
    		}
    		else
    		{
		    uint pixColorSum = 0;
		    uint areaSum = 0;
		    int i;
		    for ( i = darkestColor; i <= brightestColor; i++ )
		    {
			    uint pv = (uint)m_aValues [ i ];
			    pixColorSum = pv * (uint)i + pixColorSum;
			    areaSum = pv + areaSum;
		    }
      	if (areaSum == 0)
      		dResult = 0;
      	else
		        dResult = (double)pixColorSum / (double)areaSum ;
        }

	    return dResult;
	    }

	    public double GetMean ( )
	    {
		    int MaxIdx = (int)m_Length-1 ;
		    return GetMean (0, MaxIdx) ;
	    }

    	/// <summary>
    	/// Returns, as a double, the first bin at which the running count reaches half the range's
    	/// area, where half is taken by shift. Example: counts 2 at 5, 3 at 6 and 2 at 7 give area
    	/// 7 and half 3. The running sums are 2 and then 5, so the result is 6. In the dense path
    	/// an empty range yields darkestColor, because 0 &gt;= 0. In the sparse path an empty range
    	/// leaves the result at 0.
    	/// </summary>
    	public double GetMedian (int darkestColor, int brightestColor)
	    {
		    double dResult = 0;
		    uint halfArea = GetArea (darkestColor, brightestColor) >> 1 ;
		    uint HistoSum = 0 ;
		    if(m_bUseSparseValues)
		    {
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
				int i = item.Key ;
					if(i > brightestColor)
						break ;
				    
					if(i >= darkestColor)
					{
						HistoSum += (uint)item.Value;
						if(HistoSum >= halfArea)
						{
							dResult = i ;
							break;
						}
					}
				}		    
		    }
		    else
		    {
				int i = darkestColor;	
		    while ( i <= brightestColor )
		    {
			    HistoSum += (uint)m_aValues [ i ] ;
			    if ( HistoSum >= halfArea )
    				{ 
    				    dResult = i ;
    				    break ;
    				}
			    i = i + 1;
		    }
			}

		    return dResult;
	    }

	    public double GetMedian ()
	    {
		    int MaxIdx = (int)m_Length-1 ;
		    return GetMedian( 0, MaxIdx ) ;
	    }

	    /// <summary>
	    /// Population standard deviation around GetMean over the same range: the square root of the
	    /// sum of count times (value - mean) squared, divided by the area. Example: one pixel at 2
	    /// and one at 4 give mean 3, a sum of 2, area 2 and a result of 1.
	    /// </summary>
	    public double GetStdDev ( int darkestColor, int brightestColor )
	    {
		    double mean = GetMean( darkestColor, brightestColor );
		    double HistoSum = 0 ;
		    uint area = 0 ;
		    if(m_bUseSparseValues)
		    {
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
				int i = item.Key ;
					if(i > brightestColor)
						break ;
				    
					if(i >= darkestColor)
					{
						double d;
                        int nItemvalue = item.Value;
						d = (double)(i - mean);
						HistoSum += (d*d) * nItemvalue ;
						area += (uint)nItemvalue;
					}
				}
		    }
		    else
		    {
				for ( int i = darkestColor; i <= brightestColor; i++ )
			    {
                    int nValue = m_aValues[i];
				    double d = (double)(i - mean);
				    HistoSum += (d*d) * nValue ;
    				area += (uint)nValue ;
			    }			
		    }
		    
   		    // An empty range returns 0 instead of dividing by zero.
   		    if ( area == 0 )
			    return 0 ;
		    double dResult = Math.Sqrt(HistoSum/area);
		    return dResult ;
	    }
	    
	    public double GetStdDev ( )
	    {
		    int MaxIdx = (int)m_Length-1 ;
		    return GetStdDev( 0, MaxIdx );
	    }

	    /// <summary>
	    /// Returns the highest grey value with a nonzero count. Sparse lists only hold keys that
	    /// were counted at least once, so their last key is the answer, and an empty list gives 0.
	    /// The dense path scans down from the top of the array, not from m_Length.
	    /// </summary>
	    public int GetBrightestColor()
	    {
		    if(m_bUseSparseValues)
		    {
		    int idx = 0;
				foreach(int item in m_aSparseValues.Keys)
					idx = item;
				return idx ;
	
	
		    }
		    else
		    {
			    int MaxColor = m_aValues.Length - 1;
			    int i = MaxColor;
			    while ( i >= 0 )
			    {
				    if ( m_aValues[i] != 0 )
					    break;
				    i = i - 1;
			    }

			    if(i < 0)
				    i = 0;	//Avoid nonreal color return when histo is all black
			    return i;
			}
	    }

	    /// <summary>
	    /// Returns the lowest grey value with a nonzero count. In sparse mode this is the first
	    /// key. Both paths return 0 when nothing was counted.
	    /// </summary>
	    public int GetDarkestColor()
	    {
		    if(m_bUseSparseValues)
		    {
				IEnumerator<int> lenum = m_aSparseValues.Keys.GetEnumerator();
				if(lenum.MoveNext())
					return lenum.Current;
		    }
		    else
		    {
			    int MaxColor = m_aValues.Length - 1;
			    int i = 0;
			    while ( i <= MaxColor  )
			    {
				    if ( m_aValues[i] != 0 )
					    break;
				    i = i + 1;
			    }

			    if(i > MaxColor)
				    i = 0; //Avoid nonreal color return when histo is all black
			    return i;
		    }
		    return 0;
	    }
	    
	    /// <summary>
	    /// Returns the first bin in the inclusive range where the running count reaches the given
	    /// percentage of the range's area. If the target is never reached it falls back to
	    /// darkestColor.
	    /// </summary>
	    public int GetColorIdxOfArea ( int darkestColor, int brightestColor, double dAreaPercent )
	    {
		    // The target count is rounded to the nearest integer. Example: a range area of 200 at
		    // 25 percent gives 50.5, which becomes 50.
		    uint area = (uint)( GetArea( darkestColor, brightestColor ) * dAreaPercent / 100.0 + 0.5 );
		    uint HistoSum = 0 ;
		    if(m_bUseSparseValues)
		    {
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
				int i = item.Key ;
					if(i > brightestColor)
						break ;
				    
					if(i >= darkestColor)
					{
						HistoSum += (uint)item.Value;
						if( HistoSum >= area )	
							return i;
					}
				}		    
		    }
		    else
		    {
				int i = darkestColor;
			    while ( i <= brightestColor )
			    {
				    HistoSum += (uint)m_aValues [ i ];
				    if ( HistoSum >= area )
					    return i;

				    i = i + 1;
			    }
			}
			return darkestColor;
	    }

	    public int GetColorIdxOfArea ( double dAreaPercent )
	    {
			int i;
		    // Unlike the ranged overload, this uses the stored m_HistoArea and truncates. Example:
		    // an area of 1250 at 10 percent gives 125.
		    uint area = (uint)(m_HistoArea * dAreaPercent / 100) ;
		    uint HistoSum = 0;
		    if(m_bUseSparseValues)
		    {
				foreach(KeyValuePair<int, int > item in m_aSparseValues)
				{
					HistoSum += (uint)item.Value;
					if( HistoSum >= area )
						return item.Key;
				}		    
		    }
		    else
		    {
				// The dense scan only covers the span between the darkest and brightest nonempty
				// bins. When the target is not reached it falls back to GetDarkestColor.
				i = GetDarkestColor();
				int brightest = GetBrightestColor();
				while ( i <= brightest )
				{
					HistoSum += (uint)m_aValues [ i ];
					if ( HistoSum >= area )
						return i;

					i = i + 1;
				}
			}
		    return GetDarkestColor();
	    }
		// End Of PUBLIC ACCESS PROPERTIES /////////////////////////////////////////////////////////////////////////////
		
		// STATIC (stand alone) CREATOR HELPERS ///////////////////////////////////////////////////////////////////////////////
        static unsafe private void CreateFromGrey8 ( CSVImageROI srcRoi, CSVImageROI maskRoi, uint subsampleX, uint subsampleY, ref SVIPHistogram DstHisto)
        {
			DstHisto.m_aValues = new int[256];
            int lXmax = (int)(srcRoi.GetWidth());
            int lYmax = (int)(srcRoi.GetHeight());
            int srcLineOffs;
            int maskLineOffs;
            int mask;
            int src;
            byte* srcPtr;
            byte* maskPtr;
            
            int ly = 0 ;
            while ( ly < lYmax )
            {
                // Rows are addressed by line pitch.
                srcLineOffs = (int)srcRoi.GetNextLineBytes() * ly;
                maskLineOffs = (int)maskRoi.GetNextLineBytes() * ly;
                srcPtr = (srcRoi.GetReadAccess() + srcLineOffs);
                maskPtr = (maskRoi.GetReadAccess() + maskLineOffs);
                
               int lx = 0 ;
               while ( lx < lXmax )
                {
                   src = (int)srcPtr[lx];
                   mask = (int)maskPtr[lx];
                   if(mask != 0)
                   {
					    DstHisto.m_aValues[src]++ ;
                       ++(DstHisto.m_HistoArea);
                   }
                       
					lx+= (int)subsampleX;
                }
				ly += (int)subsampleY;
            }
        }

        /// <summary>
        /// Every sampled pixel is counted and also adds one to m_HistoArea. Create with subsampling
        /// then overwrites that area.
        /// </summary>
        static unsafe private void CreateFromGrey8(CSVImageROI srcRoi, uint subsampleX, uint subsampleY, ref SVIPHistogram DstHisto)
        {
			DstHisto.m_aValues = new int[256];
            uint lXmax = srcRoi.GetWidth();
            uint lYmax = srcRoi.GetHeight();
            int lLineOffs;
            byte* lpPixelCoordinate;

			int src;
			int[] aHisto;
            uint ly = 0;
            while (ly < lYmax)
            {
                lLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
                lpPixelCoordinate = (srcRoi.GetReadAccess() + lLineOffs);
                uint lx = 0;
                while (lx < lXmax)
                {
                    src = (int)lpPixelCoordinate[lx]; 
					aHisto = DstHisto.m_aValues;
					aHisto[src]++ ;
                    ++(DstHisto.m_HistoArea);
					lx+=subsampleX;
                }
				ly += subsampleY;
            }
        }


        /// <summary>
        /// When the ROI has more than 16384 pixels a dense 65536-entry array is used, otherwise a
        /// sparse list. Example: 200 by 100 = 20000 pixels gives dense, and 100 by 100 = 10000
        /// gives sparse. Raw values index the array with no clamping. The masked pixel count is
        /// kept locally and stored after either path.
        /// </summary>
        static unsafe private void CreateFromGrey16 ( CSVImageROI srcRoi, CSVImageROI maskRoi, uint subsampleX, uint subsampleY, ref SVIPHistogram DstHisto)
        {
            uint lXmax = srcRoi.GetWidth();
            uint lYmax = srcRoi.GetHeight();
            int srcLineOffs;
            int maskLineOffs;
            int mask;
            int lSrc;
            byte* maskPtr;
            ushort* srcPtr;
			uint HistoArea = 0;
			
      	if((long)lXmax * lYmax > (65536 / 4))
      	{
			  int[] aValues = new int[65536];
			  uint ly = 0;
			  while (ly < lYmax)
			  {
				  srcLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
				  maskLineOffs = (int)maskRoi.GetNextLineBytes() * (int)ly;
				  srcPtr = (ushort*)(srcRoi.GetReadAccess() + srcLineOffs);
				  maskPtr = (maskRoi.GetReadAccess() + maskLineOffs);
				  
				  uint lx = 0;
				  while (lx < lXmax)
				  {
					  lSrc = (int)srcPtr[lx];
					  mask = (int)maskPtr[lx];
					  if( mask != 0)
					  {
						  aValues [ lSrc ]++;
						  ++HistoArea;
					  }
					  
					  lx+=subsampleX;
				  }
					  ly += subsampleY;
			  }
			  DstHisto.m_aValues = aValues;
      	}
      	else
      	{
      		SortedList<int, int> aSparseValues = new SortedList<int, int>();

				  uint ly = 0;
				  while (ly < lYmax)
				  {
					  srcLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
					  maskLineOffs = (int)maskRoi.GetNextLineBytes() * (int)ly;
					  srcPtr = (ushort*)(srcRoi.GetReadAccess() + srcLineOffs);
					  maskPtr = (maskRoi.GetReadAccess() + maskLineOffs);
					  
					  uint lx = 0;
					  while (lx < lXmax)
					  {
						  lSrc = (int)srcPtr[lx];
						  mask = (int)maskPtr[lx];
						  if( mask != 0)
						  {
							  int x;
							  // Existing keys are incremented and new keys start at 1, so the list
							  // never holds zero counts.
							  if(aSparseValues.TryGetValue(lSrc, out x))
								aSparseValues[lSrc] = x+1 ;
							  else
								aSparseValues[lSrc] = 1 ;

							  ++HistoArea;
						  }
						  
						  lx+=subsampleX;
					  }
						  ly += subsampleY;
				  }

				DstHisto.m_aSparseValues = aSparseValues;
				DstHisto.m_bUseSparseValues = true; // Histogram is sparse - use sparse array (contains color indexes and their frequency) instead of a complete 65536 pixel color array
      		}
      		      	
            DstHisto.m_HistoArea = HistoArea;
        }

		//Create histogram from the given src ROI (using subsample adjustement)
        static unsafe private void CreateFromGrey16 ( CSVImageROI srcRoi, uint SubsampleX, uint SubsampleY, ref SVIPHistogram DstHisto)
        {
            uint lx;
			uint ly;
            uint x;
            uint y;
            ushort lGreyVal;
            int[] aHisto;
			ushort grayValSaturate = (ushort)((1 << (int)(srcRoi.GetNofBitsPerPixel())) - 1) ;
            x = srcRoi.GetWidth();
            y = srcRoi.GetHeight();
          if(y * x > (grayValSaturate >> 2))
          {
				aHisto = new int[65536] ;
				uint lYmax = y;
				uint lXmax = x;
				int lLineOffs;
				ushort* lpPixelCoordinate;
				ly = 0;
				int greyVal;
				while ( ly < lYmax )
				{
					lLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
					lpPixelCoordinate = (ushort*)(srcRoi.GetWriteAccess() + lLineOffs);
					lx = 0;
					while (lx < lXmax)
					{
						lGreyVal = Math.Min(lpPixelCoordinate[lx], grayValSaturate) ;
						greyVal = lGreyVal ;
						aHisto [ greyVal ] = aHisto [ greyVal ] + 1 ;
						lx+=SubsampleX;
					}
					ly += SubsampleY;
				}

				DstHisto.m_aValues = aHisto;
				return;
           }
          else
          {
          		SortedList<int, int> aSparseValues = new SortedList<int, int>();

				uint lYmax = y;
				uint lXmax = x;
				int lLineOffs;
				ushort* lpPixelCoordinate;
				ly = 0;
				while ( ly < lYmax )
				{
					lLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
					lpPixelCoordinate = (ushort*)(srcRoi.GetWriteAccess() + lLineOffs);
					lx = 0;
					while (lx < lXmax)
					{
						lGreyVal = Math.Min(lpPixelCoordinate[lx], grayValSaturate) ;
						int x1;
						// See if we already have a value entered, if so, just increment the counter.
						if(aSparseValues.TryGetValue(lGreyVal, out x1))
							aSparseValues[lGreyVal] = x1 + 1 ;
						else
							aSparseValues[lGreyVal] = 1 ;
						lx+=SubsampleX;
					}
					ly += SubsampleY;
				}

				DstHisto.m_aSparseValues = aSparseValues;
				DstHisto.m_bUseSparseValues = true; // Histogram is sparse - use sparse array (contains color indexes and their frequency) instead of a complete 65536 pixel color array
          }
        }

        // Create a histogram from a 24 bit RGB image
        static unsafe private void CreateFromRGB24 ( CSVImageROI srcRoi, uint ColorChannel, uint SubsampleX, uint SubsampleY, ref SVIPHistogram DstHisto)
        {
			DstHisto.m_aValues = new int[256];
            uint lx;
            uint ly;
            uint x;
            uint y;
            int lColorValue;
            int[] aHisto;
		
			int lRestoreJump =  (int)(srcRoi.GetNextPixelBytes() * SubsampleX);
			
            x = srcRoi.GetWidth();
            y = srcRoi.GetHeight();
            byte* lpPixelCoordinate = null;
            int lLineOffs;
            ly = 0;
            while (ly < y)
            {
                lLineOffs = (int)srcRoi.GetNextLineBytes() * (int)ly;
                lpPixelCoordinate = (srcRoi.GetWriteAccess() + lLineOffs + (int)ColorChannel);
                lx = 0;
                while (lx < x)
                {
                    lColorValue = (int)*lpPixelCoordinate; 
					aHisto = DstHisto.m_aValues;
					aHisto[lColorValue]++ ;
					lpPixelCoordinate += lRestoreJump;
					lx += SubsampleX;
                }
				ly += SubsampleY;
            }
        }
		
				// DISPOSING RESOURCES /////////////////////////////////
		protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool isAlive)
		{
		    // Only the explicit Dispose path passes true, and disposeResources holds nothing to
		    // release.
		    if ( isAlive )
				disposeResources () ;
		}
		// Use to dispose an object completely (same as destructor)
		public void Dispose ()
		{
		    this.Dispose (true); // Internal dispose function
	        GC.SuppressFinalize ( this ); // No need for the garbage collector to call the finalizer, because we already destructed the object complete.
    // It's prevents that Finalize is called later
		}
    }
}
