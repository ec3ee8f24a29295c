/*
 * Exception for imager errors, carrying only a message.
 */
using System;

namespace SelviRel.Imager
{
	public class ImagerException : Exception
	{
		public ImagerException(string errorMsg) : base(errorMsg)
		{
		}
	}
}
