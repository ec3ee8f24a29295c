using System;
using CYVELIA.LORROLIO;
using SVAPI = CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class SVConversion 
    {
        /// <summary>
        /// A single shared generator, so calls made close together do not get the same seed and the
        /// same noise pattern; System.Random is not thread-safe, so concurrent noise fills share
        /// this instance.
        /// </summary>
        private static readonly Random noiseGenerator = new Random();

        /// <summary>
        /// Private constructor: the class is only a holder for static conversion methods.
        /// </summary>
        private SVConversion()
        {
        }

        /// <summary>
        /// Converts 8 bit Pixels into 16 bit using shifting. No signal is lost, but maxPixelValue is just 255
        /// </summary>
        /// <param name="ImgSrc"> source image </param>
        /// <returns> resulting image </returns>
        public static CSVImage Grey8to16(CSVImage ImgSrc)
        {
            unsafe
            {
                CSVImageROI roi = ImgSrc.GetROI();

                if (roi.GetNofChannels() != 1 || roi.GetNofBitsPerChannel() != 8)
                {
                    throw new CSVImagingException(-1, "wrong image format");
                }

                CSVImage ImgDst;
                uint width = roi.GetWidth();
                uint height = roi.GetHeight();

                ImgDst = new SVAPI.CSVImage();
                ImgDst.Create(width, height, 16, 1, false);

                ushort* pDst;
                byte* pSrc;
                uint ix;

                CSVImageROI roiDst = ImgDst.GetROI();

                for (uint iy = 0; iy < height; iy++)
                {
                    // Each row is found from the base pointer plus the stride (GetNextLineBytes),
                    // never width times pixel size, because rows may be padded. The pointer is
                    // advanced as a pointer, so 64-bit addresses are kept.
                    pSrc = (roi.GetReadAccess() + roi.GetNextLineBytes() * iy);
                    pDst = (ushort*)(roiDst.GetWriteAccess() + roiDst.GetNextLineBytes() * iy);

                    for (ix = 0; ix < width; ix++)
                    {
                        // Shifting left by 8 puts the 8-bit value in the high byte: 255 becomes
                        // 65280, not 65535, so full white stays below the 16-bit maximum.
                        pDst[ix] = (ushort)(pSrc[ix] << 8);
                    }
                }

                return ImgDst;
            }
        }


        /// <summary>
        /// Converts a 16 bit (1 channel) ImageROI to a 8 bit CSVImage. The PixelValue range from 0 to the bit mask of the source is mapped to 0 - 255 (used e.g. by video adapters).
        /// </summary>
        /// <param name="SrcRoi">source ROI</param>
        /// <param name="ImgDst">result image</param>
        public static void Grey16To8(CSVImageROI SrcRoi, out CSVImage ImgDst)
        {
            // The default range is 0 up to the bit mask of the source depth, for example 12 bits
            // gives 0..4095.
            Grey16To8(SrcRoi, out ImgDst, 0, (uint)((1<<(int)SrcRoi.GetNofBitsPerChannel())-1));//uses PixelValue range from 0..BitsMask
        }

        /// <summary>
        /// Converts a 16 bit (1 channel) CSVImage to a 8 bit CSVImage. The PixelValue range from 0 to the bit mask of the source is mapped to 0 - 255 (used e.g. by video adapters).
        /// </summary>
        /// <param name="ImgSrc">source image</param>
        /// <param name="ImgDst">result image</param>
        public static void Grey16To8(CSVImage ImgSrc, out CSVImage ImgDst)
        {
            uint maxMaskValue;
            CSVImageHeader ihead = ImgSrc.GetImageHeader();
            maxMaskValue = (uint)((1 << (int)ihead.NofBitsPerChannel) - 1);
            Grey16To8(ImgSrc.GetROI(), out ImgDst, 0, maxMaskValue); //uses PixelValue range from 0..BitsMask
        }

        /// <summary>
        /// Converts a 16 bit (1 channel) ImageROI to a 8 bit CSVImage using a customized  pixelvalue range.Use this function for images with more than 8 valid bits.
        /// </summary>
        /// <param name="SrcRoi">source ROI</param>
        /// <param name="srcMinPixVal">Pixelvalue that is used as minimum (corresponding to 0)</param>
        /// <param name="srcMaxPixVal">Pixelvalue that is used as MAximum (corresponding to 255)</param>
        /// <returns>result image</returns>
        public static CSVImage Grey16To8(CSVImageROI SrcRoi, uint srcMinPixVal, uint srcMaxPixVal)
        {
            CSVImage dst = new CSVImage();
            Grey16To8(SrcRoi, out dst, srcMinPixVal, srcMaxPixVal);
            return dst;
        }

        /// <summary>
        /// Converts a 16 bit (1 channel) ImageROI to a 8 bit CSVImage using the pixelvalue range from 0 to the bit mask of the source.
        /// </summary>
        /// <param name="SrcRoi">source ROI</param>
        /// <returns>result image</returns>
        public static CSVImage Grey16To8(CSVImageROI SrcRoi )
        {
            CSVImage dst = new CSVImage();
            Grey16To8(SrcRoi, out dst, 0, (uint)((1<<(int)SrcRoi.GetNofBitsPerChannel())-1));//uses PixelValue range from 0..BitsMask
            return dst;
        }


        /// <summary>
        /// Converts a 16 bit CSVImage to a 8 bit CSVImage using a customized  pixelvalue range.Use this function for images with more than 8 valid bits.
        /// </summary>
        /// <param name="ImgSrc">source image</param>
        /// <param name="ImgDst">result image</param>
        /// <param name="srcMinPixVal">Pixelvalue that is used as minimum (corresponding to 0)</param>
        /// <param name="srcMaxPixVal">Pixelvalue that is used as MAximum (corresponding to 255)</param>
        public static void Grey16To8(CSVImage ImgSrc, out CSVImage ImgDst, uint srcMinPixVal, uint srcMaxPixVal)
        {
            Grey16To8(ImgSrc.GetROI(), out ImgDst, srcMinPixVal, srcMaxPixVal);
        }

		public static void Float32ToGrey16(CSVImage ImgSrc, out CSVImage ImgDst, double srcMinPixVal, double srcMaxPixVal)
		{
			unsafe
			{
				uint i, j;
				CSVImageROI SrcRoi;
				CSVImageROI DstRoi;

				if (ImgSrc.GetImageHeader().NofChannels != 1 ||
					ImgSrc.GetImageHeader().NofBitsPerChannel != 32)
				{
					throw new CSVImagingException(-1, "Invalid source image format");
				}
				//use formula (Pixel - minPixValue) * 65535 / (maxPixValue - minPixValue) => scale and shift pixels to 0..65535
				if (srcMinPixVal > srcMaxPixVal || srcMinPixVal == srcMaxPixVal || srcMinPixVal < 0 || srcMaxPixVal < 0)
				{
					throw new CSVImagingException(-1, "Invalid range for MinPxVal,MaxPxVal");
				}

				ImgDst = new CSVImage();
				ImgDst.Create(ImgSrc.GetWidth(), ImgSrc.GetHeight(), 16, 1, false);

				SrcRoi = ImgSrc.GetROI();
				DstRoi = ImgDst.GetROI();
				float pixtemp;

				float srcMinPixValf = (float)srcMinPixVal;
				// Example: with the range 0..1.0 the factor is 65535, so 0.5 maps to 32767.
				float scaleFactor = (float)(65535.0 / (float)(srcMaxPixVal - srcMinPixVal));

				uint width = DstRoi.GetWidth();
				uint height = DstRoi.GetHeight();
				for (i = 0; i < height; i++)
				{
					float* src = (float*)(SrcRoi.GetReadAccess() + SrcRoi.GetNextLineBytes() * i);
					ushort* dst = (ushort*)(DstRoi.GetWriteAccess() + DstRoi.GetNextLineBytes() * i);

					for (j = 0; j < width; j++)
					{
						pixtemp = ((float)src[j] - srcMinPixValf) * scaleFactor;
						// Out-of-range results are clamped before the cast, because casting a
						// negative or too-large float to uint is not a valid conversion.
						if (pixtemp < 0)
						{
							dst[j] = 0;
						}
						else if (pixtemp > 65535.0)
						{
							dst[j] = 65535;
						}
						else
						{
							dst[j] = (ushort)(((uint)pixtemp) & 65535);
						}
					}
				}
			}
		}

        /// <summary>
        /// Shifts pixels of 8 to 15 valid bits up so that their most significant bit becomes bit
        /// 15. Both ROIs must be single-channel with the same size, and the destination must be
        /// 16-bit.
        /// </summary>
        public static void Grey16AlignToLeft(CSVImageROI SrcRoi, CSVImageROI DstRoi, bool fillLowerBitsWithNoise)
        {
            unsafe
            {
                if (SrcRoi.GetNofChannels() == 1 &&
		            SrcRoi.GetNofBitsPerChannel() >= 8 &&
		            SrcRoi.GetNofBitsPerChannel() <= 16 &&
		            DstRoi.GetNofChannels() == 1 &&
		            DstRoi.GetNofBitsPerChannel() == 16 &&
		            SrcRoi.GetWidth() == DstRoi.GetWidth() && SrcRoi.GetHeight() == DstRoi.GetHeight())
	            {
                    if (SrcRoi.GetNofBitsPerChannel() == 16)
                    {
                        // At 16 bits there is nothing to shift, so a plain copy is used. Note the
                        // argument order: destination first.
                        CSVImageROI.Copy(DstRoi, SrcRoi);
                        return;
                    }
                    UInt32 uintValue;
                    // Example: 12-bit source gives bitOffset 4, so 4095 becomes 65520 and noiseMax
                    // is 16.
                    uint bitOffset = (uint)(16 - SrcRoi.GetNofBitsPerChannel());
                    Int32 noiseMax=1 << (int)bitOffset;
                    UInt32 width = DstRoi.GetWidth();
                    UInt32 height = DstRoi.GetHeight();
                    for (uint iy = 0; iy < height; iy++)
                    {
                        UInt16 value16;
                        UInt16* src = (UInt16*)(SrcRoi.GetReadAccess() + SrcRoi.GetNextLineBytes() * iy);
                        UInt16* dst = (UInt16*)(DstRoi.GetWriteAccess() + DstRoi.GetNextLineBytes() * iy);

                        if (fillLowerBitsWithNoise)
                        {
                            for (uint ix = 0; ix < width; ix++)
                            {
                                uintValue = (UInt32)(src[ix]) << (int)bitOffset;
                                // Source values with bits above their nominal depth would overflow
                                // the 16-bit result, so they are clamped to 0xffff.
                                if (uintValue < 0xffff)
                                {
                                    value16 = (UInt16)uintValue;
                                }
                                else
                                {
                                    value16 = 0xffff;
                                }
                                //value of current pixel plus a random noise 0.. 2^bitOffset-1
                                dst[ix] = (UInt16)(value16 + (UInt16)(noiseGenerator.Next(noiseMax)));
                            }
                        }
                        else
                        {
                            for (uint ix = 0; ix < width; ix++)
                            {
                                uintValue = (UInt32)(src[ix]) << (int)bitOffset;
                                if (uintValue < 0xffff)
                                {
                                    value16 = (UInt16)uintValue;
                                }
                                else
                                {
                                    value16 = 0xffff;
                                }
                                dst[ix] = value16;
                            }
                        }
                    }
                }
                else
                {
                    throw new CSVImagingException(-1, "Can't optimize images with less then 8 or more than 16 bits");
                }
            }

        }

        public static void Grey16AlignToLeft(CSVImage ImgSrc, out CSVImage ImgDst, bool fillLowerBitsWithNoise)
        {
            unsafe
            {
                if (ImgSrc.GetImageHeader().NofChannels == 1 && ImgSrc.GetImageHeader().NofBitsPerChannel >= 8 && ImgSrc.GetImageHeader().NofBitsPerChannel <= 16)
                {
                    ImgDst = new CSVImage();

                    if (ImgSrc.GetImageHeader().NofBitsPerChannel == 16)
                    {
                        // A 16-bit source is duplicated as it is, with no alignment applied.
                        ImgDst.Create(ImgSrc); //just copy
                    }
                    else
                    {
                        ImgDst.Create(ImgSrc.GetWidth(), ImgSrc.GetHeight(), 16, 1, false);
                        Grey16AlignToLeft(ImgSrc.GetROI(), ImgDst.GetROI(), fillLowerBitsWithNoise);
                    }
                }
                else //throw exception
                {
                    throw new CSVImagingException(-1, "Can't optimize images with less then 8 or more than 16 bits");
                }
            }
        }


        //lookup table using the formula: 255*((16bitValue-min)/(max-min))
        //saves the scaling of each pixel in the conversion loop

        #region lookup table overloads for Grey16To8 scaling

        unsafe private static void Grey16To8FromLookup8(byte* paLookupTable, CSVImageROI SrcRoi, CSVImageROI DstRoi)
        {
            UInt32 width = DstRoi.GetWidth();
            UInt32 iy, height = DstRoi.GetHeight();

            for (iy = 0; iy < height; iy++)
            {
                UInt16* pSrc = (UInt16*)(SrcRoi.GetReadAccess() + SrcRoi.GetNextLineBytes() * iy);
                byte* pDst = (DstRoi.GetWriteAccess() + DstRoi.GetNextLineBytes() * iy);

                //lookup table approach:
                if (width > 0)
                {
                    // This is the byte distance from the destination row to the source row. Adding
                    // it to pDst2 reads the source one byte per destination pixel: this table is
                    // for 8-bit sources.
                    long subtractValue = (byte*)pSrc - pDst;
                    byte* pDst2 = pDst;

                    for (UInt32 ix = width; ix > 0; ix--)
                    {
                        *pDst2 = paLookupTable[*(pDst2 + subtractValue)];
                        pDst2++;
                    }
                }
            }

        }

        unsafe private static void Grey16To8FromLookup16(byte* paLookupTable, CSVImageROI SrcRoi, CSVImageROI DstRoi)
        {
            uint ix;
            uint width = DstRoi.GetWidth();
            uint iy, height = DstRoi.GetHeight();

            for (iy = 0; iy < height; iy++)
            {
                UInt16* pSrc = (UInt16*)(SrcRoi.GetReadAccess() + SrcRoi.GetNextLineBytes() * iy);
                byte* pDst = (DstRoi.GetWriteAccess() + DstRoi.GetNextLineBytes() * iy);

                for (ix = 0; ix < width; ix++)
                {
                    //calculated ranges always give 0-255 range
                    pDst[ix] = paLookupTable[pSrc[ix]];
                }
            }
        }

        #endregion


    }
}
