/*
 * Subclass of SVException that passes its error number and message unchanged to the base
 * constructor.
 */
using System.Drawing.Imaging;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging
{
	public class SVTIFFReaderException : SVException
	{
		public SVTIFFReaderException(int ErrNo, string ErrMsg) : base(ErrNo, ErrMsg)
		{
		}
	}
}
