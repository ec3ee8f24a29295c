using System;

using System.Drawing;

using CYVELIA.SVReader.RackClasses;
using CYVELIA.Hal.Interfaces;

using SelviRel.Imager.Stitching;
using SelviRel.Imager.Focusing;
#if FEATURE_SELVIREL_IMAGING_ROITYPE
using CYVELIA.ArrayReaderImaging.ROI;
#else
using CYVELIA.Imaging.Fov;
#endif

namespace SelviRel.Imager
{
    public static class SelviRelImagerHelper
    {
        public static readonly float SCAN_AREA_STITCHING_LIMIT_MM = 6.0f;
        public static readonly float AXES_ORIGIN_MM = 2.5f;
          
        public static SVScanRoute DoCreateScanRoute(RackScanArea scanArea, IArrayReader arrayReader, CYVELIA.ArrayReaderImaging.Algo.AlgoRegistrationConfig stitchingParams)
        {
            CYVELIA.Lib.Logging.SVLogger.Debug(".DoCreateScanRoute");

            SVScanRoute scanRoute = null;

            var areaMm = scanArea.AreaMm;
            if (areaMm.Width > SCAN_AREA_STITCHING_LIMIT_MM || areaMm.Height > SCAN_AREA_STITCHING_LIMIT_MM)
            {
                if (scanArea.Type != RackLayout.AreaTypeEnum.Calibration)
                {
                    //
                    // Achtung: Scanning must be done with correct calibration matrix
                    //
                    var focusFromCalAndZToUse = new ManualFixFocusAlgoForScanning( scanArea.FocusOffsetMm );

                    var imageSizeMm = arrayReader.ImageSensors[0].Size_mm;
                    float access_h_half_mm = imageSizeMm.Width / 2f;       // based on mm
                    float access_v_half_mm = arrayReader.ImageSensors[0].Size_mm.Height / 2f;       // based on mm

                    RectangleF scanROI;
                    {
                        float remainX = arrayReader.MovementControl.RangeXYMm.Width  - access_h_half_mm;
                        float remainY = arrayReader.MovementControl.RangeXYMm.Height - access_v_half_mm;

                        scanROI = new RectangleF(
                            access_h_half_mm,
                            access_v_half_mm,
                            remainX,
                            remainY
                        );
                    }

                    scanRoute = SVScanRouteGenerator.Create(
                        scanArea.AreaMm,
                        SVScanRouteGenerator.eRouting.ZigZagX,
                        focusFromCalAndZToUse,

                        arrayReader.ImageSensors[0].Size_mm,
                        (float)arrayReader.ImageSensors[0].AvailableResolutions[0],
                        new SizeF((float)stitchingParams.MinWithForStitchingMm, (float)stitchingParams.MinHeightForStitchingMm),
                        new SizeF((float)stitchingParams.XmaxDisplacementMm, (float)stitchingParams.YmaxDisplacementMm),
                        new SizeF((float)stitchingParams.ROIMarginWidth, (float)stitchingParams.ROIMarginHeight),
                        scanROI
                    );
                }
            }
            return scanRoute;
        }
    }
}
