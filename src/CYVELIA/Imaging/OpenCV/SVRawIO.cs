/*
 * Converts single-channel 32-bit float images to and from a text format that has one line per
 * image row and a ';' after each value, and loads a second raw format by passing the path to
 * CSVImage.Create. Write steps through rows using the header's line pitch. Read rebuilds an image
 * sized from the parsed text.
 */
using System;
using System.IO;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
	public class SVRawIO
	{
		public unsafe void Write(string fileName, CSVImage Img)
		{
			byte* data1 = Img.AccessImageData();
			// The line pitch can be larger than width times 4, so each row start is found from
			// this byte stride and not from the pixel count.
			int nofBytes=(int)Img.GetImageHeader().NextLineBytes;
			StreamWriter sw = new StreamWriter(fileName);
			try 
			{	
				unsafe
				{
					for (int i =0; i<(int)Img.GetHeight(); ++i)
					{
						// Each row is reinterpreted as floats starting at row i's byte offset. The
						// long cast keeps i * pitch from overflowing int on tall images.
						float* data = (float*)(data1 + (long)i * nofBytes);
						for(int j= 0;j<(int)Img.GetWidth();j++)
						{
							// Values are formatted with the current culture and Read parses with
							// float.Parse in the current culture, so the two agree only under the
							// same culture.
							sw.Write(((float)*(data+j)).ToString()+";");
						}
						sw.Write('\n');
					}
				}
			}
			catch (Exception) 
			{
				// Any failure while writing, including formatting or I/O, is reported as this
				// single error. The finally block still closes the writer first.
				throw new CSVImagingException(-1, "RAW file Write Error");
			}
			finally
			{
				sw.Close();
			}

		}

		/// <summary>
		/// Reads a file that Write made: a 32-bit float image with one line per row and the pixel
		/// values separated by ';'.
		/// </summary>
		public unsafe void Read(string fileName, out CSVImage dstImg)
		{
			string[] lines;
			try
			{
				// Blank or whitespace-only lines are dropped, so trailing newlines add no rows.
				lines = Array.FindAll(File.ReadAllLines(fileName), l => l.Trim().Length > 0);
			}
			catch (Exception)
			{
				throw new CSVImagingException(-1, "RAW file Read Error");
			}
			string[][] values = Array.ConvertAll(lines, l => l.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			// The width comes from the first row. An empty file gives a 0 by 0 image, and the row
			// loop below does not run.
			uint width = values.Length == 0 ? 0 : (uint)values[0].Length;
			dstImg = new CSVImage();
			dstImg.Create(width, (uint)values.Length, 32, 1, true);
			byte* data1 = dstImg.AccessImageData();
			int nofBytes = (int)dstImg.GetImageHeader().NextLineBytes;
			for (int i = 0; i < values.Length; ++i)
			{
				// Every row must have the same number of values as the first. A short or long row
				// aborts the read after the image has already been created.
				if (values[i].Length != width)
					throw new CSVImagingException(-1, "RAW file Read Error");
				float* data = (float*)(data1 + (long)i * nofBytes);
				for (int j = 0; j < width; j++)
					data[j] = float.Parse(values[i][j]);
			}
		}

		public void ReadSviRaw(string fileName, out CSVImage dstImg)
		{
			dstImg = new CSVImage();
			dstImg.Create(fileName);
		}
	}
}
