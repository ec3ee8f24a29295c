using System;
using System.IO;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
	/// <summary>
	/// Writes an image as text: one line per row, with each pixel printed as a float followed by
	/// ';'. The image data must be 32-bit float per pixel.
	/// </summary>
	public class SVRawIO
	{
		public unsafe void Write(string fileName, CSVImage Img)
		{
			byte* data1 = Img.AccessImageData();
			int nofBytes=(int)Img.GetImageHeader().NextLineBytes;
			StreamWriter sw = new StreamWriter(fileName);
			try 
			{	
				unsafe
				{
					for (int i =0; i<(int)Img.GetHeight(); ++i)
					{
						float* data = (float*)(i*nofBytes+(int)data1);
						for(int j= 0;j<(int)Img.GetWidth();j++)
						{
							sw.Write(((float)*(data+j)).ToString()+";");
						}
						sw.Write('\n');
					}
				}
			}
			catch (Exception) 
			{
				// Any failure during the write is reported as this single error, and the original
				// exception is not passed on.
				throw new CSVImagingException(-1, "RAW file Write Error");
			}
			finally
			{
				sw.Close();
			}

		}

		public void ReadSviRaw(string fileName, out CSVImage dstImg)
		{
			dstImg = new CSVImage();
			dstImg.Create(fileName);
		}
	}
}
