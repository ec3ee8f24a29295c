namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// A point of a diagram with double coordinates.
	/// </summary>
	public struct SVPointD
	{
		public double X;
		public double Y;

		public SVPointD(double x, double y)
		{
			X = x;
			Y = y;
		}
	}
}
