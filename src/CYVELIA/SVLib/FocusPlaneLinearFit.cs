/*
 * Models focus height as a plane over XY: GetZ returns x·coeffX + y·coeffY + offset, and Contains
 * accepts every point.
 */
namespace CYVELIA.SVLib {
	public class FocusPlaneLinearFit {
		private readonly double _coeffX;
		private readonly double _coeffY;
		private readonly double _offset;

		public FocusPlaneLinearFit(double coeffX, double coeffY, double offset) {
			_coeffX = coeffX;
			_coeffY = coeffY;
			_offset = offset;
		}

		public bool Contains(SVVec2D xy) { return true; }

		public double GetZ(SVVec2D xy) { return xy.X * _coeffX + xy.Y * _coeffY + _offset; }
	}
}
