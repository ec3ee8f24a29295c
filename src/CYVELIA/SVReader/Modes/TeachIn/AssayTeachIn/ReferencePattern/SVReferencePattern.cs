/*
 * Teaches a microarray reference pattern from one scanned image. A worker thread either scans
 * through the imager or reuses the buffered preprocessed image. It then runs the brightness check,
 * orientation detection and spot-position detection, and rebuilds the previous reference shapes on
 * the newly found spots. Results go to the GUI on its own thread. Init must come before Start,
 * Abort and RefindSpots; DeInit aborts the worker and disposes the image buffer. The worker, GUI
 * clicks and RefindSpots all share _imgBuffer, _spotPosList and the experiment's reference
 * pattern, and _lock guards some of these changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using static CYVELIA.ArrayReaderImaging.MicroArray.MicroArrayRefPattern2;
using CYVELIA.Imaging;
using CYVELIA.SVLib;
using static CYVELIA.SVReader.DataLayer.DataLayer2;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.ImagingProxy;
using SVConversion = CYVELIA.SVReader.ImagingProxy.SVConversion;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Utils;
using System.Linq;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern
{
    // inside the namespace, so that 001's RefPatternResult wins over 041's empty CYVELIA.SVReader.RefPatternResult
    using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern.Model;

    internal class SVReferencePattern
    {
        // ------------------------------------------------------------------------
        // Fields
        // ------------------------------------------------------------------------

        ReferencePatternGUI _gui;
        /// <summary>
        /// Taken from the assay in Init; its MicroArray reference pattern and layout are edited in
        /// place here and written out by SaveReferencePattern.
        /// </summary>
        SVExperimentConfig _expConfig;

        AlgoBrightnessCheckConfig _algoBrightnessCheckConfig;
        AlgoOrientationDetectionConfig _algoOrientationDetectionConfig;
        /// <summary>
        /// Spot detector built once in Init from the sensor resolution, the experiment's reference
        /// pattern and the orientation config.
        /// </summary>
        AlgoSpotPositions _algoSpotPositions;
        /// <summary>
        /// Spot positions from the last detection run; null until DoImageProcessing has run, and
        /// AddReferenceMarkerInternal matches clicks only against these.
        /// </summary>
        List<ShapePosition> _spotPosList;

        /// <summary>
        /// Holds the PREPROCESSED and MARKER_DETECTION images keyed by their ImageTypes names;
        /// RefindSpots reprocesses the buffered PREPROCESSED image.
        /// </summary>
        SVImageBuffer _imgBuffer;

        // ------------------------------------------------------------------------
        // flags
        // ------------------------------------------------------------------------

        bool _wasInit;

        // ------------------------------------------------------------------------
        // acq thread
        // ------------------------------------------------------------------------
        /// <summary>
        /// Worker thread do acq
        /// </summary>
        Thread _workerThread;

        /// <summary>
        /// Imager given to Init; its tile event is subscribed only while AcquisitionWorker runs.
        /// </summary>
        IImager _localImager;
        /// <summary>
        /// Set from the GUI's cancel event; the worker checks it after scanning and again after
        /// processing, so a cancelled run produces no result notification.
        /// </summary>
        bool _scanAborted;
        /// <summary>
        /// Carries an already acquired image into AcquisitionWorker; a null argument instead makes
        /// the worker scan.
        /// </summary>
        protected class AcquisitionData
        {
            public CSVImage Image { get; set; }
        }
        /// <summary>
        /// Held by RefindSpots around a whole worker run and by DoImageProcessing while it edits
        /// the reference pattern.
        /// </summary>
        private readonly object _lock = new object();

        public void Init(Assay assay, ReferencePatternGUI gui, IImager imager)
        {
            // Re-initialising first aborts any running worker and disposes the previous image
            // buffer.
            DeInit();

            _gui = gui;
            _expConfig = assay.GetExperimentConfig();

            _algoBrightnessCheckConfig = _expConfig.AlgoBrightnessCheckConfig;
            _algoOrientationDetectionConfig = _expConfig.AlgoOrientationDetectionConfig;
            _algoSpotPositions = new AlgoSpotPositions(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern, _algoOrientationDetectionConfig);

            _imgBuffer = new SVImageBuffer();
            _localImager = imager;
            _wasInit = true;

        }

        public void DeInit()
        {
            // Returns early when not initialised, so Abort's "Uninitialized" exception is never
            // raised from here.
            if (!_wasInit)
                return;

            Abort();

            if (_imgBuffer != null)
                _imgBuffer.Dispose();
            _imgBuffer = null;

            _expConfig = null;
            _workerThread = null;

            _localImager = null;

            _wasInit = false;
        }

        public AlgoOrientationDetectionConfig OrientationDetectionConfig
        {
            get { return _algoOrientationDetectionConfig; }
        }

        public MicroArrayLayout MicroArrayLayout
        {
            // Copies only the spot counts and spot distances into the existing layout; nothing
            // happens while the config, MicroArray or Layout is null.
            set
            {
                if (_expConfig != null
                    && _expConfig.MicroArray != null
                    && _expConfig.MicroArray.Layout != null)
                {
                    _expConfig.MicroArray.Layout.NofSpotsX = value.NofSpotsX;
                    _expConfig.MicroArray.Layout.NofSpotsY = value.NofSpotsY;
                    _expConfig.MicroArray.Layout.SpotDistMmX = value.SpotDistMmX;
                    _expConfig.MicroArray.Layout.SpotDistMmY = value.SpotDistMmY;
                }
            }
        }

        public void Start(RackScanArea scanArea)
        {
            if (!_wasInit)
                throw new SVException("Uninitialized");

            // The thread starts without an argument, so AcquisitionWorker receives null and
            // acquires a new image through the imager.
            _workerThread = new Thread(AcquisitionWorker);
            _workerThread.Start();
        }

        public void Abort()
        {
            if (!_wasInit)
                throw new SVException("Uninitialized");

            // Thread.Abort raises ThreadAbortException in the worker, whose finally block removes
            // the event subscriptions; Join waits for that to finish before the field is cleared.
            if (_workerThread != null && _workerThread.IsAlive)
            {
                _workerThread.Abort();
                _workerThread.Join();
            }
            _workerThread = null;
        }

        public void RefindSpots()
        {
            // Does nothing until a preprocessed image exists. Otherwise the full worker runs
            // synchronously on the caller's thread, with a new image created from the buffered
            // one, because DoImageProcessing empties _imgBuffer before it adds its input.
            if (_imgBuffer.Contains(ImageTypes.PREPROCESSED.ToString()))
            {
                CSVImage ext_img;
                ext_img = CSVImageFactory.Create(_imgBuffer[ImageTypes.PREPROCESSED.ToString()]);
                lock (_lock)
                {
                    // worker thread do not consume ext Image, but make a copy of it!
                    AcquisitionWorker(new AcquisitionData { Image = ext_img });
                }
            }
        }

        public void SaveReferencePattern()
        {
            // Writes the orientation config, reference pattern and layout, the three objects this
            // class changes.
            _algoOrientationDetectionConfig.Save();
            _expConfig.MicroArray.ReferencePattern.Save();
            _expConfig.MicroArray.Layout.Save();
        }

        // ------------------------------------------------------------------------
        // Helper
        // ------------------------------------------------------------------------

        private static double GetSysResMmPix()
        {
            // Returns the reciprocal of the first resolution of the first image sensor; for a
            // resolution of 200 that gives 0.005. Callers use this value as the factor between
            // millimetres and pixels.
            return 1.0 / Globals.HalArrayReader.ImageSensors[0].AvailableResolutions[0];
        }

        private static Rectangle SpotBoundingRectPix(ShapePosition spotPos, double sysResPixPerMm)
        {
            // Turns a spot centre and size in millimetres into a pixel rectangle, truncating each
            // value. For centre (10, 5) mm, size 2 x 1 mm and factor 100, the result is top-left
            // (900, 450) and size (200, 100).
            Point pos;
            Size size;

            SVVec2D position = spotPos.Position;
            pos = new Point(
                (int)((position.X - spotPos.WidthMm / 2.0) * sysResPixPerMm),
                (int)((spotPos.Position.Y - spotPos.HeightMm / 2.0) * sysResPixPerMm));
            size = new Size(
                (int)(spotPos.WidthMm * sysResPixPerMm),
                (int)(spotPos.HeightMm * sysResPixPerMm));

            return new Rectangle(pos, size);
        }

        public void AddReferenceMarker(Point point)
        {
            // The GUI is notified only when a click hit at least one spot; patternFound is then
            // true whenever the pattern holds any shapes.
            if (AddReferenceMarkerInternal(point))
                GuiNotify(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern.NOfShapes > 0);
        }
        private bool AddReferenceMarkerInternal(Point point)
        {
            // A click is ignored until spot detection has produced positions.
            if (_spotPosList == null || _spotPosList.Count <= 0)
                return false;

            double sysResPixPerMm;
            bool added;

            sysResPixPerMm = GetSysResMmPix();
            added = false;
            // Every spot whose rectangle contains the point is added, so overlapping rectangles
            // can add several shapes for one click.
            foreach (ShapePosition spotPos in _spotPosList)
            {
                if (SpotBoundingRectPix(spotPos, sysResPixPerMm).Contains(point))
                {
                    _expConfig.MicroArray.ReferencePattern.AddShape(spotPos);
                    added = true;
                }
            }
            return added;
        }

        private void GuiNotify(double sysResPixPerMm, bool patternFound)
        {
            RefPatternResult result;

            // The result is built on the calling thread and then marshalled to the GUI together
            // with an image display refresh.
            result = new RefPatternResult(_expConfig.MicroArray.ReferencePattern, _expConfig.MicroArray.Layout,
                sysResPixPerMm, patternFound);

            _gui.InvokeIfRequired(() =>
            {
                _gui.OnRefPatternResult(result);
                _gui.OnRefPatternUpdateImageDisplay(_imgBuffer);
            });
        }

        // ------------------------------------------------------------------------
        // Event triggers
        // ------------------------------------------------------------------------
        internal delegate void RefPatternImageAcqFinishedHandler();
        /// <summary>
        /// Declared, but not raised anywhere in this class.
        /// </summary>
        public event RefPatternImageAcqFinishedHandler OnImageAcqFinished;

        internal delegate void RefPatternFinishedHandler();
        public event RefPatternFinishedHandler OnFinished;
        internal delegate void RefPatternError(Exception err);
        public event RefPatternError OnError;

        // ------------------------------------------------------------------------
        // execution func
        // ------------------------------------------------------------------------
        protected void AcquisitionWorker(object data)
        {
            // Subscriptions made here are removed in the finally block, so each run, including an
            // aborted one, leaves the GUI and imager events as it found them.
            _scanAborted = false;
            _gui.ScanCanceled += OnScanCanceled;
            _localImager.OnTileScanned += ImagerOnTileScanned;
            // Startup the progress dialog.
            UpdateProgressDlg(true);
            try
            {
                CSVImage srcImage = null;
                if (data == null)
                {
                    ImagerScanResult imgScanRes = _localImager.DoScanArea();
                    if (imgScanRes.ScannedImages != null)
                    {
                        // Only the first scanned image is processed.
                        List<CSVImage> imgs = imgScanRes.ScannedImages.ToList();
                        // should only be one
                        if (imgs.Any())
                        {
                            srcImage = imgs[0];
                        }
                        // Extra images are disposed unless they share the chosen image's handle.
                        if (imgs.Count > 1)
                        {
                            // other should be disposed, if they are not the same as srcImage
                            foreach (var cSvImage in imgs)
                            {
                                if (srcImage != null && cSvImage.GetHandle() != srcImage.GetHandle())
                                {
                                    cSvImage.Dispose();
                                }
                            }
                        }
                    }
                }
                else
                    srcImage = ((AcquisitionData)data).Image;

                // Processing is skipped when the scan was cancelled, nothing was acquired, or the
                // image has no valid handle.
                if (!_scanAborted && srcImage != null && srcImage.GetHandle() > 0)
                {
                    AlgoOrientationDetectionFoundPattern foundPattern;
                    if (DoImageProcessing(srcImage, out foundPattern))
                    {
                        // A cancel during processing suppresses the result, but OnFinished below
                        // still fires.
                        if (!_scanAborted)
                        {
                            GuiNotify(GetSysResMmPix(), foundPattern != null);
                            UpdateProgressDlg(true, 100.0);
                        }
                    }

                    // trigger OnFinished-Event
                    if (OnFinished != null)
                        OnFinished();
                }
            }
            catch (ThreadAbortException e)
            {
                // The abort requested by Abort is expected and only logged.
                SVLogger.Info("Assay/ReferencePattern/AquisitionWorker", e); // ignore
            }
            catch (Exception e)
            {
                SVLogger.Warning("Assay/ReferencePattern/AquisitionWorker", e);
                // Any other failure is logged and passed to OnError, or shown in a message box
                // when no handler is attached.
                TriggerOnError(e); 
            }
            finally
            {
                _gui.ScanCanceled -= OnScanCanceled;
                _localImager.OnTileScanned -= ImagerOnTileScanned;
                UpdateProgressDlg(false);
            }
        }

        private void ImagerOnTileScanned(object sender, TileScanEventArgs e)
        {
            // The count is one more than the tile count, which leaves room for the detection step
            // after scanning. With TileCount 4, tile index 3 gives 4/5 = 80% and the detection
            // hint.
            var totalImgCount = e.TileCount + 1;
            var currImgNum = e.CurrentTileNumber + 1;
            var percent = Convert.ToDouble(currImgNum) / totalImgCount * 100;
            string hint = null;
            if (e.CurrentTileNumber + 1 == e.TileCount)
            {
                hint = "Reference pattern detection";
            }
            UpdateProgressDlg(true, percent, hint);
        }

        private void OnScanCanceled(object sender, EventArgs e)
        {
            if (_localImager != null)
            {
                // The flag is set before aborting the scan, so the worker sees it once DoScanArea
                // returns.
                _scanAborted = true;
                _localImager.AbortScan();
            }
        }

        private void UpdateProgressDlg(bool show, double progressInpercent = 0, string hint = null)
        {
            try
            {
                // Calls made off the GUI thread re-post themselves asynchronously, so the worker
                // never blocks on the GUI.
                if (_gui.InvokeRequired)
                {
                    _gui.BeginInvoke((MethodInvoker)(() => UpdateProgressDlg(show, progressInpercent, hint)));
                }
                else
                    _gui.UpdateProgressDlg(show, progressInpercent, hint);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                SVLogger.Warn("SVReferencePattern.UpdateProgressDlg", e);
            }
        }

        private bool DoImageProcessing(CSVImage image, out AlgoOrientationDetectionFoundPattern foundPattern)
        {
            SVImageBuffer dbgImgBuffer;
            dbgImgBuffer = new SVImageBuffer();
            // Every run starts with an empty buffer; the input image becomes PREPROCESSED, with a
            // new empty MARKER_DETECTION image for the spot detector to draw on.
            _imgBuffer.RemoveAll();
            _imgBuffer.Add(ImageTypes.PREPROCESSED.ToString(), image, true);
            _imgBuffer.Add(ImageTypes.MARKER_DETECTION.ToString(), CSVImageFactory.Create(), true);

            foundPattern = null;

            Dictionary<string, long> dbgTimestamps;
            Stopwatch stopwatch;
            dbgTimestamps = new Dictionary<string, long>();
            stopwatch = new Stopwatch();
            stopwatch.Start();

            // With image processing disabled, the brightness check and orientation detection are
            // skipped and foundPattern stays null; spot detection below still runs.
            if (_expConfig.DoImageProcessing)
            {
                try
                {
                    if (_algoBrightnessCheckConfig.Active)
                    {
                        AlgoBrightnessCheck.Analyze(
                            _imgBuffer[ImageTypes.PREPROCESSED.ToString()],
                            _algoBrightnessCheckConfig);
                    }

                    // orientation detection and correction
                    stopwatch.Restart();

                    foundPattern = DoOrientationDetection(
                        _imgBuffer[ImageTypes.PREPROCESSED.ToString()],
                        dbgImgBuffer);

                    dbgTimestamps.Add("Orientation detection", stopwatch.ElapsedMilliseconds);
                }
                catch (AlgoBrightnessCheckException err)
                {
                    SVLogger.Info("Error in image processing", err);
                    // A brightness failure cancels the GUI and shows the message. It returns
                    // before the reference pattern is touched, so the existing shapes remain.
                    _gui.InvokeIfRequired(() =>
                    {
                        _gui.Cancel();
                        MessageBox.Show(_gui,
                                        "Error in image processing: " + err.Message,
                                        "Error in image processing",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1);
                    });

                    return false;
                }
            }

            // store current reference pattern
            Shape[] currRefObjs = new Shape[_expConfig.MicroArray.ReferencePattern.NOfShapes];
            // The current shapes are cloned before RemoveShapes so they can be placed again on the
            // newly detected spots.
            for (int i = 0; i < _expConfig.MicroArray.ReferencePattern.NOfShapes; i++)
            {
                currRefObjs[i] = _expConfig.MicroArray.ReferencePattern.GetShape(i).Clone();
            }

            lock (_lock)
            {
                // remove old reference pattern
                _expConfig.MicroArray.ReferencePattern.RemoveShapes();
            }

            // grid detection
            stopwatch.Restart();
            try
            {
                // Fills _spotPosList and draws markers into the MARKER_DETECTION image.
                _spotPosList = _algoSpotPositions.Analyze(
                    _imgBuffer[ImageTypes.PREPROCESSED.ToString()],
                    _imgBuffer[ImageTypes.MARKER_DETECTION.ToString()],
                    dbgImgBuffer);

                dbgTimestamps.Add("Microarray spot detection", stopwatch.ElapsedMilliseconds);
                // Timing text is drawn onto the marker image only for ADMIN rights.
                if (Globals.SysConfig.UserRights == eUserRights.ADMIN)
                {
                    GOOHelper.AddTimestampsToImg(
                        _imgBuffer[ImageTypes.MARKER_DETECTION.ToString()],
                        dbgTimestamps);
                }

                double sysResPixPerMm;
                SVVec2D positionTL;

                sysResPixPerMm = GetSysResMmPix();
                positionTL = default(SVVec2D);
                // Without a found pattern the offset stays at the default vector, so the old
                // positions are used unshifted.
                if (foundPattern != null)
                    positionTL = foundPattern.PositionTL;

                // apply old reference pattern
                foreach (Shape currRefObj in currRefObjs)
                {
                    SVVec2D xy;
                    Point p;

                    // Each old shape's position is scaled to pixels and shifted by the pattern's
                    // top-left corner. For example, (1.5, 2.0) mm times 100 plus (40, 30) gives
                    // click point (190, 230). A shape whose point hits no new spot is dropped.
                    xy = currRefObj.ReferencePositionMm * sysResPixPerMm + positionTL;
                    p = new Point((int)xy.X, (int)xy.Y);
 
                    lock (_lock)
                    {
                        AddReferenceMarkerInternal(p);
                    }
                }
            }
            finally
            {
                // The debug images are disposed whether detection succeeds or throws.
                dbgImgBuffer.Dispose();
            }
            return true;
        }


        private AlgoOrientationDetectionFoundPattern DoOrientationDetection(CSVImage srcImage, SVImageBuffer aDbgImages)
        {
            bool delImages;
            CSVImage image8bit;
            AlgoOrientationDetection algo;
            AlgoOrientationDetectionResult result;

            delImages = false;
            image8bit = null;

            // Images deeper than 8 bits per pixel are converted to 8 bits, and only such a
            // converted image is marked for disposal here.
            if (srcImage.GetImageHeader().NofBitsPerPixel > 8)
            {
                // convert to 8 bit
                SVConversion.Grey16To8(srcImage, out image8bit);
                delImages = true;
            }
            else
                image8bit = CSVImageFactory.Create(srcImage);

            // A new detector is built for each call, so it uses the reference pattern as it stands
            // at this moment.
            algo = new AlgoOrientationDetection(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern, _algoOrientationDetectionConfig);

            result = algo.Analyze(
                image8bit,
                aDbgImages,
                true);

            if (delImages)
            {
                // The converted image is kept when the detector stored that same instance in the
                // debug buffer as "DebugAODResult".
                if (!aDbgImages.Contains("DebugAODResult")
                    || aDbgImages["DebugAODResult"] != image8bit)
                {
                    image8bit.Dispose();
                }
            }

            // Only the first found pattern is used; null means no orientation was found.
            if (result.NOfFoundPatterns == 0)
                return null;

            return result.GetFoundPattern(0);
        }

        private void TriggerOnError(Exception err)
        {
            // A subscribed OnError handler takes over the error completely; without one, the
            // message is shown on the GUI thread.
            if (OnError != null)
            {
                OnError(err);
                return;
            }
            _gui.InvokeIfRequired(() => MessageBox.Show(_gui, "Unhandled error: " + err.Message, "Unhandled error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1));
        }
    }
}
