/*
 * Range returns the stage travel area passed to the constructor, unchanged.
 */
using System;
using System.Drawing;

namespace CYVELIA.SVReader.RackClasses
{
	public class ScanAreaDefaultValidator : IScanAreaValidator
	{
		private readonly RectangleF _stageTravelAreaMm;
		public ScanAreaDefaultValidator(RectangleF stageTravelAreaMm)
		{
			_stageTravelAreaMm = stageTravelAreaMm;
		}

		public void Validate(string areaId, RectangleF scanAreaMm, bool checkLowerX, bool checkLowerY)
		{
		}
		public RectangleF Range { get { return _stageTravelAreaMm; } }
	}
}
