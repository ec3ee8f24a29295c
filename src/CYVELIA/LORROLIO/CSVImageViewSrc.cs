/*
 * Renders a CSVImage for an image view. Update recomputes the whole-image minimum and maximum when
 * they are needed and raises SourceUpdated. ToBitmap maps a zoomed region to a 32-bit bitmap,
 * using nearest-neighbour sampling, grey limits chosen by the optimisation mode and optional false
 * colours. DrawGOOs replays the image's overlays, and GetPixelValue reads raw channel values.
 * GetHeader returns null for a missing, empty or disposed image, and the entry points then return
 * empty results. The cached m_imageMin and m_imageMax are only current after Update.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CYVELIA.Lib.Imaging;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// A CSVImage as the source of an SVImageView: 8/16-bit (also 12 bits in 16) and 32-bit float
	/// mono or colour pixels mapped to 8 bits between two limits (the optimisation mode), optional
	/// false colours, and the image's GOOs.
	/// </summary>
	internal class CSVImageViewSrc : ISVImageViewSrc
	{
		private CSVImage m_image;
		private SVImageDisplayControl.eOptimizationMode m_optimizationMode = SVImageDisplayControl.eOptimizationMode.NONE;
		private SVImageDisplayControl.eFalseColorMode m_falseColorMode = SVImageDisplayControl.eFalseColorMode.NONE;
		private double m_userLimitMin;
		private double m_userLimitMax = 255;
		// min/max of the whole image (LINEAR), found again on each update
		private double m_imageMin;
		private double m_imageMax;

		public event EventHandler<SVImageViewSrcUpdatedEventArgs> SourceUpdated;

		public CSVImage Image
		{
			get { return m_image; }
			set { m_image = value; }
		}

		public SVImageDisplayControl.eOptimizationMode OptimizationMode
		{
			get { return m_optimizationMode; }
			set { m_optimizationMode = value; }
		}

		public SVImageDisplayControl.eFalseColorMode FalseColorMode
		{
			get { return m_falseColorMode; }
			set { m_falseColorMode = value; }
		}

		public double UserLimitMin
		{
			get { return m_userLimitMin; }
			set { m_userLimitMin = value; }
		}

		public double UserLimitMax
		{
			get { return m_userLimitMax; }
			set { m_userLimitMax = value; }
		}

		/// <summary>
		/// The image or a setting has changed: the view fetches the image again.
		/// </summary>
		public void Update()
		{
			CSVImageHeader hdr = GetHeader();
			// The full-image scan is made for LINEAR and for 32-bit data, since the default limits
			// of float images also come from these cached values.
			if (hdr != null && (m_optimizationMode == SVImageDisplayControl.eOptimizationMode.LINEAR || hdr.NofBitsPerChannel >= 32))
			{
				FindMinMax(hdr, new Rectangle(0, 0, (int)hdr.WidthPix, (int)hdr.HeightPix), out m_imageMin, out m_imageMax);
			}
			if (SourceUpdated != null)
			{
				SourceUpdated(this, new SVImageViewSrcUpdatedEventArgs());
			}
		}

		private CSVImageHeader GetHeader()
		{
			try
			{
				if (m_image == null || m_image.IsEmpty())
				{
					return null;
				}
				return m_image.GetImageHeader();
			}
			catch (CSVException)
			{
				// disposed image
				return null;
			}
		}

		#region ISVImageViewSrc Members

		public SVImageHeader AccessSource()
		{
			CSVImageHeader hdr = GetHeader();
			if (hdr == null)
			{
				return null;
			}
			return new SVImageHeader((int)hdr.WidthPix, (int)hdr.HeightPix, (int)hdr.NofChannels, (int)hdr.NofBitsPerChannel);
		}

		public unsafe Bitmap ToBitmap(Rectangle roiPix, double zoom, int layer, eSVIPInterpolationMode interpMode)
		{
			CSVImageHeader hdr = GetHeader();
			// Clipping the request to the image keeps every read inside the pixel buffer; with no
			// image the rectangle becomes empty.
			roiPix.Intersect(new Rectangle(0, 0, hdr == null ? 0 : (int)hdr.WidthPix, hdr == null ? 0 : (int)hdr.HeightPix));
			// The output size is the rounded zoomed size, at least 1 pixel. For example, 101
			// pixels at zoom 0.5 give 50.5 + 0.5, which becomes 51.
			int outW = Math.Max(1, (int)(roiPix.Width * zoom + 0.5));
			int outH = Math.Max(1, (int)(roiPix.Height * zoom + 0.5));
			Bitmap bmp = new Bitmap(outW, outH, PixelFormat.Format32bppRgb);
			if (hdr == null || roiPix.Width <= 0 || roiPix.Height <= 0)
			{
				return bmp;
			}

			double lo, hi;
			GetLimits(hdr, roiPix, out lo, out hi);
			// This maps lo to 0 and hi to 255. For example, 12-bit limits of 0 and 4095 give a
			// scale of 255/4095, so 2048 becomes about 127.5 and is truncated to 127. Equal or
			// inverted limits fall back to 255 per unit.
			double scale = hi > lo ? 255.0 / (hi - lo) : 255.0;
			// Saturation is the largest value the bit depth holds, for example 255 for 8 bits. For
			// float data only infinity reaches double.MaxValue.
			double saturation = hdr.NofBitsPerChannel >= 32 ? double.MaxValue : (1 << (int)hdr.NofBitsPerChannel) - 1;
			int nofChannels = (int)Math.Min(hdr.NofChannels, 3);

			// nearest neighbour: the source column and line of each output pixel
			int[] aSrcX = new int[outW];
			// Source columns are computed once per output column and reused for every line, and
			// Math.Min keeps the last columns inside the region.
			for (int x = 0; x < outW; x++)
				aSrcX[x] = roiPix.X + Math.Min(roiPix.Width - 1, (int)(x / zoom));

			byte* pImg = m_image.AccessImageData();
			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, outW, outH), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
			try
			{
				for (int y = 0; y < outH; y++)
				{
					int srcY = roiPix.Y + Math.Min(roiPix.Height - 1, (int)(y / zoom));
					byte* pLine = pImg + (long)srcY * hdr.NextLineBytes;
					byte* pOut = (byte*)bd.Scan0.ToPointer() + (long)y * bd.Stride;
					for (int x = 0; x < outW; x++, pOut += 4)
					{
						byte* pPix = pLine + (long)aSrcX[x] * hdr.NextPixelBytes;
						bool saturated = false;
						// Three channel reads make up each output pixel, and saturation in any of
						// them marks the whole pixel.
						for (int c = 0; c < 3; c++)
						{
							// mono: the one channel in all three; colour: BGR as in the bitmap
							double v = ReadChannel(pPix + (nofChannels == 1 ? 0 : c) * hdr.NofBytesPerChannel, hdr.NofBytesPerChannel);
							saturated |= v >= saturation;
							double g = (v - lo) * scale;
							// Values outside the limits are clipped before the byte cast, so a
							// value below lo turns black and one above hi white.
							pOut[c] = (byte)(g < 0 ? 0 : (g > 255 ? 255 : g));
						}
						pOut[3] = 255;
						if (m_falseColorMode == SVImageDisplayControl.eFalseColorMode.SATURATION && saturated)
						{
							// Saturated pixels become pure red (bytes in BGR order) in both mono
							// and colour images.
							pOut[0] = 0; pOut[1] = 0; pOut[2] = 255;
						}
						else if (m_falseColorMode == SVImageDisplayControl.eFalseColorMode.STRETCHED_IMAGE && nofChannels == 1)
						{
							// Stretched false colour applies only to mono images and uses the grey
							// value already scaled into the first byte.
							Color col = FalseColor(pOut[0]);
							pOut[0] = col.B; pOut[1] = col.G; pOut[2] = col.R;
						}
					}
				}
			}
			finally
			{
				bmp.UnlockBits(bd);
			}
			return bmp;
		}

		public void DrawGOOs(SVGDIPlusOverlayRendering ds)
		{
			if (m_image == null)
			{
				return;
			}
			SVGooItem[] aGoos;
			if (Module1.SVIMG_GetGOOs(m_image.GetHandle(), out aGoos) != Module1.SV_OK)
			{
				return;
			}
			foreach (SVGooItem goo in aGoos)
			{
				switch (goo.Kind)
				{
					case SVGooItem.eKind.Line:
						ds.Line(goo.P1, goo.P2, new SVGOORenderingProperties(goo.LineColor, Color.Transparent, goo.LineWidth));
						break;
					case SVGooItem.eKind.Circle:
						ds.Ellipse(goo.P1, new SizeF(goo.Radius, goo.Radius), new SVGOORenderingProperties(goo.LineColor, goo.FillColor, goo.LineWidth));
						break;
					case SVGooItem.eKind.Rect:
						ds.Rectangle(goo.Rect.Location, new PointF(goo.Rect.Right, goo.Rect.Bottom),
							new SVGOORenderingProperties(goo.LineColor, goo.FillColor, goo.LineWidth));
						break;
					case SVGooItem.eKind.Text:
						// the text size is in image pixels, so it follows the zoom
						using (Font font = new Font(string.IsNullOrEmpty(goo.Font) ? "Arial" : goo.Font, goo.Size > 0 ? goo.Size : 8, GraphicsUnit.Pixel))
						{
							ds.Text(goo.P1, goo.Text, font, true, new SVGOORenderingProperties(goo.LineColor, goo.FillColor, 0));
						}
						break;
				}
			}
		}

		public unsafe object[] GetPixelValue(int xPix, int yPix)
		{
			CSVImageHeader hdr = GetHeader();
			// No image, or coordinates outside it, give null instead of reading outside the
			// buffer.
			if (hdr == null || xPix < 0 || yPix < 0 || xPix >= hdr.WidthPix || yPix >= hdr.HeightPix)
			{
				return null;
			}
			byte* pPix = m_image.AccessImageData() + (long)yPix * hdr.NextLineBytes + (long)xPix * hdr.NextPixelBytes;
			object[] aValues = new object[hdr.NofChannels];
			for (int c = 0; c < aValues.Length; c++)
			{
				aValues[c] = ReadChannel(pPix + c * hdr.NofBytesPerChannel, hdr.NofBytesPerChannel);
			}
			return aValues;
		}

		#endregion

		/// <summary>
		/// The channel width selects the type: 1 byte unsigned, 2 bytes unsigned 16-bit, anything
		/// else a 32-bit float. Every value comes back as a double.
		/// </summary>
		private static unsafe double ReadChannel(byte* p, uint nofBytes)
		{
			switch (nofBytes)
			{
				case 1: return *p;
				case 2: return *(ushort*)p;
				default: return *(float*)p;
			}
		}

		/// <summary>
		/// Grey value to the display limits of the optimisation mode: NONE the full range of the
		/// bit depth (float: its min/max), LINEAR min/max of the image, AREA_OF_INTEREST min/max of
		/// the visible part, MANUAL the user limits.
		/// </summary>
		private void GetLimits(CSVImageHeader hdr, Rectangle roiPix, out double lo, out double hi)
		{
			switch (m_optimizationMode)
			{
				case SVImageDisplayControl.eOptimizationMode.LINEAR:
					lo = m_imageMin; hi = m_imageMax;
					break;
				case SVImageDisplayControl.eOptimizationMode.AREA_OF_INTEREST:
					FindMinMax(hdr, roiPix, out lo, out hi);
					break;
				case SVImageDisplayControl.eOptimizationMode.MANUAL:
					lo = m_userLimitMin; hi = m_userLimitMax;
					break;
				default:
					if (hdr.NofBitsPerChannel >= 32)
					{
						// Float data has no fixed range, so the full-image extremes cached by
						// Update are used. They are 0 before the first Update and stay as they
						// were until the next one.
						lo = m_imageMin; hi = m_imageMax;
					}
					else
					{
						lo = 0; hi = (1 << (int)hdr.NofBitsPerChannel) - 1;
					}
					break;
			}
		}

		/// <summary>
		/// Scans every channel of every pixel in the rectangle, which therefore has to lie inside
		/// the image.
		/// </summary>
		private unsafe void FindMinMax(CSVImageHeader hdr, Rectangle roiPix, out double min, out double max)
		{
			min = double.MaxValue;
			max = double.MinValue;
			byte* pImg = m_image.AccessImageData();
			for (int y = roiPix.Top; y < roiPix.Bottom; y++)
			{
				byte* pPix = pImg + (long)y * hdr.NextLineBytes + (long)roiPix.Left * hdr.NextPixelBytes;
				for (int x = roiPix.Left; x < roiPix.Right; x++, pPix += hdr.NextPixelBytes)
				{
					for (int c = 0; c < hdr.NofChannels; c++)
					{
						double v = ReadChannel(pPix + c * hdr.NofBytesPerChannel, hdr.NofBytesPerChannel);
						if (v < min) min = v;
						if (v > max) max = v;
					}
				}
			}
			// An empty rectangle leaves min above max, so both are set to 0; ToBitmap then falls
			// back to a scale of 255.
			if (min > max)
			{
				min = max = 0;
			}
		}

		/// <summary>
		/// False colours of the stretched grey value: blue (0) over green to red (255).
		/// </summary>
		private static Color FalseColor(byte g)
		{
			// Grey 0 maps to pure blue (0,0,255) and 127 to (0,254,1). At 128 the red half starts
			// with (1,255,0), and 255 ends at (255,1,0).
			if (g < 128)
			{
				return Color.FromArgb(0, g * 2, 255 - g * 2);
			}
			return Color.FromArgb((g - 128) * 2 + 1, 255 - (g - 128) * 2, 0);
		}
	}
}
