/*
 * Holds one immutable set of camera calibration values: pixels per millimetre, light intensity
 * correction, region of interest and exposure time correction. The constructor takes the ROI third
 * and the exposure correction fourth, and the values cannot change after construction.
 */
using CYVELIA.LORROLIO;

namespace CYVELIA.Hal.ArrayReader
{
	public class CameraCalibration
	{
		private readonly double _sysResPixPerMm;
		private readonly double _lightIntensityCorr;
		private readonly double _exposureTimeCorr;
        private readonly SSVRect _roi;

		public CameraCalibration(double SysResPixPerMm, double LightIntensityCorr, SSVRect ROI, double ExposureTimeCorr)
		{
			_sysResPixPerMm = SysResPixPerMm;
			_lightIntensityCorr = LightIntensityCorr;
			_exposureTimeCorr = ExposureTimeCorr;
			_roi = ROI;
		}

		public double SysResPixPerMm
		{
			get { return _sysResPixPerMm; }
		}
		public double LightIntensityCorr
		{
			get { return _lightIntensityCorr; }
		}
		public double ExposureTimeCorr
		{
			get { return _exposureTimeCorr; }
		}
        public SSVRect ROI
        {
            get { return _roi; }
        }
	}
}
