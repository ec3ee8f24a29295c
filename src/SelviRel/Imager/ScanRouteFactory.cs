using System;
using System.Drawing;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.RackClasses;
using SelviRel.Imager.Focusing;

namespace SelviRel.Imager
{
    /// <summary>
    /// Use to create instances of SVScanRoute.
    /// </summary>
    public static class ScanRouteFactory
    {
        /// <summary>
        /// The maximum width or height of a scan area to make stitching for that area.
        /// </summary>
        public static readonly float SCAN_AREA_STITCHING_LIMIT_MM = 6.0f;
        public static readonly float AXES_ORIGIN_MM = 2.5f;

        /// <summary>
        /// Creates the specified scan area.
        /// </summary>
        /// <param name="scanArea">The scan area.</param>
        /// <param name="arrayReader">Array reader</param>
        /// <param name="stitchingParams">stitching params</param>
        /// <returns>
        /// an instance of SVScanRoute 
        /// </returns>
        public static SVScanRoute Create(RackScanArea scanArea, IArrayReader arrayReader, AlgoRegistrationConfig stitchingParams)
        {
            SVScanRoute scanRoute = null;

            // A route is only built for areas wider or higher than 6 mm that are not Pose areas.
            // Otherwise null is returned, and the caller has to handle it.
            if (scanArea.AreaMm.Width > SCAN_AREA_STITCHING_LIMIT_MM || scanArea.AreaMm.Height > SCAN_AREA_STITCHING_LIMIT_MM)
            {
                if (scanArea.Type != RackLayout.AreaTypeEnum.Pose)
                {
                    // The focus is fixed for the whole route with no autofocus, and every tile
                    // uses the same value.
                    IFocusAlgoForScanning focusAlgo = new ManualFixFocusAlgoForScanning(scanArea.FocusOffsetMm);

                    var halfWidthMm = arrayReader.ImageSensors[0].Size_mm.Width / 2;
                    var halfHeightMm = arrayReader.ImageSensors[0].Size_mm.Height / 2;
                    // Example: a sensor 4 mm wide on a 100 mm X range gives X from 2 to 100 mm,
                    // with a width of 98 mm.
                    var activeVpWidthMm = arrayReader.MovementControl.RangeXYMm.Width - halfWidthMm;
                    var activeVpHeightMm = arrayReader.MovementControl.RangeXYMm.Height - halfHeightMm;

                    // the active move area is reduced at border by half width/height
                    var moveArea = new RectangleF(halfWidthMm, halfHeightMm, activeVpWidthMm, activeVpHeightMm);

                    // Only the first sensor is used, and its first available resolution serves as
                    // the pixel size in mm.
                    scanRoute = SVScanRouteGenerator.Create(scanArea.AreaMm, SVScanRouteGenerator.eRouting.ZigZagX,
                        focusAlgo, arrayReader.ImageSensors[0].Size_mm,
                        (float)arrayReader.ImageSensors[0].AvailableResolutions[0] /*pixelSizeMm*/,
                        new SizeF((float)stitchingParams.MinWithForStitchingMm, (float)stitchingParams.MinHeightForStitchingMm),
                        new SizeF((float)stitchingParams.XmaxDisplacementMm, (float)stitchingParams.YmaxDisplacementMm),
                        new SizeF((float)stitchingParams.ROIMarginWidth, (float)stitchingParams.ROIMarginHeight),
                        moveArea
                        );
                }
            }
            return scanRoute;
        }

    }
}
