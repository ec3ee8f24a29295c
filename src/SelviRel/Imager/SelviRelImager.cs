/*
 * Runs one area scan on a reader. It takes a warm-up snap and optional dark images, builds a scan
 * route, then moves the stage to each tile and snaps one image per channel. Each image goes as a
 * ticket to a background preprocessing worker, whose callback collects tickets until every channel
 * of a tile is in. It then hands the tile to the stitcher or, with no route, delivers it as the
 * result. DoScanArea waits for stitching, an abort or a preprocessing error, waits for the worker
 * to go idle, releases the algorithms and dark images, and returns the stitched images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.ArrayReaderImaging.Stitching;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.RackClasses;
using SelviRel.Imager.Imaging;
using CYVELIA.SVReader;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using Registration = CYVELIA.ArrayReaderImaging.Stitching.Registration;

namespace SelviRel.Imager
{
    /// <summary>
    /// The scan thread blocks on events while camera, stage, worker and stitcher callbacks fill the
    /// shared fields _srcImage, _procTickets and _stitchedImages.
    /// </summary>
    public class SelviRelImager : IImager
    {

        #region Enums

        /// <summary>
        /// In Init and DeInit, Handler_OnError logs the error and keeps it in _error; in Off the
        /// error only goes to the error handler.
        /// </summary>
        private enum eStatus
        {
            Off = 0,
            Init = 1,
            DeInit = 2
        } ;

        #endregion


        #region Variables

        private eStatus _curStatus = eStatus.Off;

        /// <summary>
        /// Limit for each wait on a camera image, one minute; when it expires an SVException is
        /// thrown.
        /// </summary>
        private const int AcqWaitTimeoutMs = 60000;
        /// <summary>
        /// Zero-based index of the tile being acquired; it is stamped into every processing ticket,
        /// and AddTile compares it with the route length.
        /// </summary>
        private int _curTileId;
        private RackScanArea _scanArea;
        /// <summary>
        /// Auto-reset, signalled only by OnAxesXyzMoveDone.
        /// </summary>
        private readonly AutoResetEvent _evWaitForXyzStage;
        /// <summary>
        /// Signalled by the camera callback or by AbortScan; auto-reset, so each signal releases
        /// one wait.
        /// </summary>
        private readonly AutoResetEvent _evWaitForImgAcq;
        /// <summary>
        /// Manual-reset, so it stays set once stitching finishes, a scan is aborted or
        /// preprocessing fails; DoScanArea resets it at the start.
        /// </summary>
        private readonly ManualResetEvent _evAllTilesScanned;
        /// <summary>
        /// Latest camera image; OnCameraImageAcqDone disposes the old one before storing the next.
        /// </summary>
        private CSVImage _srcImage;
        private List<CSVImage> _darkImages;

        /// <summary>
        /// Preprocessed tickets of the tile being collected; cleared once their count reaches the
        /// channel count.
        /// </summary>
        private List<ProcessingTicket> _procTickets;

        private List<Illumination> _curIlluminations;

        private SVScanRoute _scanRoute;
        WorkerPreprocessing _workerPreprocessing;
        private ScanIPStitching _algoStitching;
        private Exception _error;
        private DebugImagePathTemplate _debugImagePathTemplate;
        private Dictionary<int, List<String>> _debugTilesFileNames;
        private List<CSVImage> _stitchedImages;
        private Action<Exception> _onError;

        public event EventHandler<TileScanEventArgs> OnTileScanned;
        public event ImagerAcquisitionFinishedHandler OnImagerImageAcqFinished;

        /// <summary>
        /// Checked between the scan steps and before each tile; DoScanArea never resets it.
        /// </summary>
        private bool _abortScan;
        #endregion

        #region Construction

        /// <summary>
        /// Checks the parameters and creates the three events; no hardware is touched until
        /// DoScanArea. imagerParams is used as SelviRelImagerParams and must carry an ArrayReader.
        /// </summary>
        public SelviRelImager(IImagerParams imagerParams, Action<Exception> errorHandler)
        {
            if (imagerParams == null)
            {
                throw new ImagerException("SelviRelImager: imagerParams is null!");
            }

            if ((imagerParams as SelviRelImagerParams).ArrayReader == null)
            {
                throw new ImagerException("SelviRelImager: ArrayReader is null!");
            }

            if (errorHandler == null)
            {
                throw new ImagerException("SelviRelImager: errorHandler is null!");
            }
            ImagerParams = imagerParams;
            _curStatus = eStatus.Off;
            _onError = errorHandler;
            _evWaitForXyzStage = new AutoResetEvent(false);
            _evWaitForImgAcq = new AutoResetEvent(false);
            _evAllTilesScanned = new ManualResetEvent(false);
        }
        #endregion

        #region Properties

        public IImagerParams ImagerParams { get; private set; }

        /// <summary>
        /// After an abort, setting this to false is the only way to let another DoScanArea run its
        /// steps.
        /// </summary>
        public bool ScanAborted
        {
            get { return _abortScan; }
            set { _abortScan = value; }
        }

        public Action<Exception> OnError
        {
            get { return _onError; }
            set { _onError = value; }
        }
        #endregion

        #region IImagePreprocessor

        /// <summary>
        /// Sets the abort flag, stops preprocessing and releases the waits the scan thread may
        /// block on, so DoScanArea can reach its cleanup. A pending stage move is not released; it
        /// still ends by completion or timeout.
        /// </summary>
        public void AbortScan()
        {
            SVLogger.Debug("SelviRelImage.AbortScan", null);
            _abortScan = true;
            if (_workerPreprocessing != null)
            {
                _workerPreprocessing.Abort();
            }

            // Frees a scan thread blocked on a camera image, so it does not have to wait out the
            // timeout.
            _evWaitForImgAcq.Set();
            // The aborted preprocessing delivers no further tiles, so the wait for the last one
            // ends here.
            _evAllTilesScanned.Set();

        }

        /// <summary>
        /// Runs warm-up snap, dark images, route, algorithms and tiles in that order, skipping
        /// every step once _abortScan is set. Exceptions go to Handler_OnError rather than to the
        /// caller, and the result is built anyway: its ScannedImages is whatever _stitchedImages
        /// holds, which is null if no stitching has completed yet.
        /// </summary>
        public ImagerScanResult DoScanArea(DebugImagePathTemplate debugImagePathTemplate = null)
        {
            _curTileId = 0;
            // Set by the previous scan's stitching; a second scan must wait for its own.
            _evAllTilesScanned.Reset();

            var imagerParams = ImagerParams as SelviRelImagerParams;
            _scanArea = imagerParams.ScanArea;
            _debugImagePathTemplate = debugImagePathTemplate;
            try
            {
                if (!_abortScan)
                    DoDummyScan(imagerParams);
                if (!_abortScan)
                    DoAcqDarkImage();
                if (!_abortScan)
                    _scanRoute = ScanRouteFactory.Create(_scanArea, imagerParams.ArrayReader, imagerParams.AlgoRegistrationParams);
                // InitAlgos needs the route and the dark images, so it runs after both.
                if (!_abortScan)
                    InitAlgos();
                if (!_abortScan)
                    DoScanTiles();
            }
            catch (Exception ex)
            {
                // Forwarded instead of rethrown, so the cleanup below and the result still run.
                Handler_OnError(ex);
            }
            finally
            {
                SVLogger.Debug("SelviRelImager.DoScanArea done.", null);
                // Polls every 100 ms while the worker reports itself active, so its callbacks no
                // longer use objects that DeInitAlgos disposes.
                while (_workerPreprocessing != null && _workerPreprocessing.IsActive)
                {
                    SVLogger.Debug("Waiting for WorkerPreprocessing to finish...", null);
                    Thread.Sleep(100);
                }
                DeInitAlgos();
                if (_darkImages != null)
                {
                    foreach (var darkImage in _darkImages)
                    {
                        DisposeUtils.DisposeIfNotNull(darkImage);
                    }
                    _darkImages.Clear();
                }
            }

            // An empty list is only logged; a null list is not.
            if (_stitchedImages != null && !_stitchedImages.Any())
            {
                SVLogger.Warn("SelviRelImager.DoScanArea: no stitched images in result.", null);
            }

            var res = new ImagerScanResult() { ScannedImages = _stitchedImages };
            // The stitcher supplies these names; they are null after a single-position scan, which
            // passes none.
            if (_debugTilesFileNames != null)
            {
                res.DebugImagesFileNames.Add(eImageType.Tiles, _debugTilesFileNames);
            }

            return res;
        }

        #endregion

        #region Private Member

        /// <summary>
        /// Takes one raw snap with exposure argument 10 and no illumination list, then aborts the
        /// acquisition. The image lands in _srcImage through OnCameraImageAcqDone but is not used
        /// further.
        /// </summary>
        private void DoDummyScan(SelviRelImagerParams imagerParams)
        {
            imagerParams.ArrayReader.ImageSensors[0].StartSnap(10, null, ImageQuality.Raw,
                null, OnCameraImageAcqDone);
            if (!_evWaitForImgAcq.WaitOne(AcqWaitTimeoutMs))
            {
                throw new SVException("SelviRelImager: Image acq. timeout");
            }
            imagerParams.ArrayReader.ImageSensors[0].AbortAcquisition();
        }

        /// <summary>
        /// Sets the status to Init, so errors raised from here on are stored. It builds the
        /// preprocessing worker with one slot per configured channel, each with the area's flip and
        /// rotate settings, and configures the stitcher only when a route exists.
        /// </summary>
        private void InitAlgos()
        {
            var imagerParams = ImagerParams as SelviRelImagerParams;
            if (imagerParams != null)
            {
                _scanArea = imagerParams.ScanArea;
                _curStatus = eStatus.Init;
                _error = null;

                SVLogger.Debug(this.GetType().FullName + ".InitAlgos", null);

                if (_stitchedImages != null)
                {
                    // Stitched images of the previous scan are disposed here, so a caller must be
                    // done with a returned list before starting the next scan.
                    foreach (var stitchedImage in _stitchedImages)
                    {
                        DisposeUtils.DisposeIfNotNull(stitchedImage);
                    }
                    _stitchedImages.Clear();
                }

                if (imagerParams.Channels != null)
                {
                    _workerPreprocessing =
                        new WorkerPreprocessing(imagerParams.Channels.Count, OnPreprocessingDone, OnPreprocessingError);
                    for (int i = 0; i < imagerParams.Channels.Count; i++)
                    {
                        _workerPreprocessing.AddChannel(i, _scanArea.FlipConfig, _scanArea.RotateConfig);
                    }

                    // The stitcher is created only when there is a route.
                    if (_scanRoute != null)
                        _algoStitching = new ScanIPStitching();
                }

                // The worker receives the dark images, which stay null when dark correction is
                // off.
                _workerPreprocessing.Init(imagerParams, _darkImages);

                // Init stitcher algo:
                if (_algoStitching != null && _scanRoute != null && imagerParams.Channels != null)
                {
                    // Inverts the first available sensor resolution; 0.002 gives 500, which scales
                    // the millimetre limits below to pixels.
                    double pixPerMm = 1 / imagerParams.ArrayReader.ImageSensors[0].AvailableResolutions[0];

                    // Rounded to the nearest pixel, while the match and cutter sizes below are
                    // truncated: at 500, a limit of 0.0132 mm gives 6.6, which rounds to 7 but
                    // truncates to 6.
                    var maximumDisplacement = new Size((int)Math.Round(pixPerMm * imagerParams.AlgoRegistrationParams.XmaxDisplacementMm),
                                                                 (int)Math.Round(pixPerMm * imagerParams.AlgoRegistrationParams.XmaxDisplacementMm));
                    var matchRegion = new Size((int)(pixPerMm * imagerParams.AlgoRegistrationParams.MinWithForStitchingMm),
                                                         (int)(pixPerMm * imagerParams.AlgoRegistrationParams.MinHeightForStitchingMm));
                    var cutterArea = new Size((int)(pixPerMm * imagerParams.AlgoRegistrationParams.XcutterAreaSizeMm),
                                                        (int)(pixPerMm * imagerParams.AlgoRegistrationParams.YcutterAreaSizeMm));

                    SelviRelImagerParams arImagerParams = ImagerParams as SelviRelImagerParams;

                    // Worker registration for all models except Micro. Micro uses Fft when the
                    // setting reads "fft" in any letter case, and Model otherwise.
                    Registration.RegistrationType registrationType = Registration.RegistrationType.Worker;
                    if (arImagerParams.ArrayReader.Model == Model.Micro)
                    {
                        registrationType =
                            arImagerParams.AlgoRegistrationParams.RegistrationTypeFlair.ToLower() == "fft"
                                ? Registration.RegistrationType.Fft
                                : Registration.RegistrationType.Model;
                    }

                    // Tile pitch is tile size minus overlap: a 2048-pixel tile with 200 pixels of
                    // overlap puts the tiles 1848 pixels apart. Micro readers are stitched with a
                    // dark background.
                    var tileParameter = new TileParameter
                        {
                            Channels = imagerParams.Channels.Count,
                            CountX = _scanRoute.NofTilesX,
                            CountY = _scanRoute.NofTilesY,
                            DistX = _scanRoute.TileImgSizePix.Width - _scanRoute.TileOverlapPix.Width,
                            DistY = _scanRoute.TileImgSizePix.Height - _scanRoute.TileOverlapPix.Height,
                            UserImageSize =
                                new Size(_scanRoute.UserDefScanAreaPix.Width, _scanRoute.UserDefScanAreaPix.Height),
                            BackgroundIsDark = imagerParams.ArrayReader.Model == Model.Micro,
                            MaxDisplacement = maximumDisplacement,
                            MatchRegion = matchRegion,
                            CutterAreaSize = cutterArea,
                            RegistrationType = registrationType
                        };

                    Dictionary<int, DebugFileNameTemplate> debugStitchedFileNames = null;
                    // Stitcher debug output reuses the Tiles entry of the template; without that
                    // entry the stitcher gets null.
                    if (_debugImagePathTemplate != null && _debugImagePathTemplate.FileNames.ContainsKey(eImageType.Tiles))
                    {
                        debugStitchedFileNames = _debugImagePathTemplate.FileNames[eImageType.Tiles];
                    }

                    _algoStitching.StartInitAlgos(tileParameter, debugStitchedFileNames);
                    // The area ID is passed on as the stitcher's well.
                    _algoStitching.Well = _scanArea.AreaId;
                }
            }
        }

        /// <summary>
        /// Sets DeInit, so errors raised meanwhile are still stored, then releases the worker, the
        /// stitcher and any tickets left over. DoScanArea calls this only after the worker has gone
        /// idle.
        /// </summary>
        private void DeInitAlgos()
        {
            _curStatus = eStatus.DeInit;
            _error = null;

            DisposeUtils.DisposeIfNotNull(_workerPreprocessing);
            DisposeUtils.DisposeIfNotNull(_algoStitching);
            if (_procTickets != null)
            {
                foreach (var procTicket in _procTickets)
                {
                    DisposeUtils.DisposeIfNotNull(procTicket);
                }
                _procTickets.Clear();
            }

            if (_error != null)
            {
                throw _error;
            }
        }

        /// <summary>
        /// Builds one dark image per channel when dark correction is on. A virtual reader loads the
        /// same file once per channel. A real reader moves to the area centre at the focus offset
        /// and snaps each channel with its exposure time at intensity 0.
        /// </summary>
        private void DoAcqDarkImage()
        {
            var imagerParams = ImagerParams as SelviRelImagerParams;
            if (imagerParams != null)
            {
                if (imagerParams.DarkImgCorrActive)
                {
                    if (imagerParams.ArrayReader.IsVirtual)
                    {
                        // For virtual, we need a dark image file
                        String vDarkImgFile =
                            imagerParams.ArrayReader.ArrayReaderCapabilities.VirtualDarkImageFilename;
                        // Without a file name or a channel list, no dark images are created here.
                        if (!string.IsNullOrWhiteSpace(vDarkImgFile) && imagerParams.Channels != null)
                        {
                            _darkImages = new List<CSVImage>();
                            for (int i = 0; i < imagerParams.Channels.Count; i++)
                            {
                                var darkImage = CSVImageFactory.Create();
                                darkImage.Create(vDarkImgFile);
                                _darkImages.Add(darkImage);
                            }
                        }
                    }
                    else
                    {
                        SVLogger.Debug(this.GetType().FullName + ".DoAcqDarkImage", null);
                        try
                        {
                            // Tile id 0 only shows up in the log; the move goes to the area
                            // centre, not to a route position.
                            DoAxesMoveToTileAndWait(0, new PointF(_scanArea.CenterPosMm.X, _scanArea.CenterPosMm.Y),
                                                    (float)_scanArea.FocusOffsetMm);
                            _darkImages = new List<CSVImage>();

                            if (imagerParams.Channels != null)
                                foreach (var channel in imagerParams.Channels)
                                {
                                    var illuminations = new List<Illumination>();
                                    // The light id is taken from the sensor's first channel for
                                    // every channel, with intensity 0.
                                    var illumination = new Illumination()
                                    {
                                        Id = imagerParams.ArrayReader.ImageSensors[0].Channels[0].ID,
                                        Intensity = 0
                                    };
                                    illuminations.Add(illumination);

                                    imagerParams.ArrayReader.ImageSensors[0].StartSnap(channel.ExposureTimeMs,
                                                                                       illuminations, ImageQuality.Raw,
                                                                                       null, OnCameraImageAcqDone);
                                    if (!_evWaitForImgAcq.WaitOne(AcqWaitTimeoutMs))
                                    {
                                        throw new SVException("SelviRelImager: Image acq. timeout");
                                    }
                                    // AbortScan also sets the event, so this check keeps a stale
                                    // image from being stored after an abort.
                                    if (_abortScan)
                                    {
                                        return;
                                    }
                                    if (_srcImage != null)
                                    {
                                        // A new image is made from _srcImage, which the next
                                        // camera callback disposes and replaces.
                                        _darkImages.Add(CSVImageFactory.Create(_srcImage));
                                    }
                                }
                        }
                        catch (Exception ex)
                        {
                            // Logged and rethrown; DoScanArea then passes it to Handler_OnError.
                            SVLogger.Debug(ex.Message, null);
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a route, one tile is taken at the centre of the area rectangle at the focus
        /// offset; an area at X 10 with width 20 gives X 20. With a route, each position is visited
        /// in list order at its own Z. The final wait has no timeout and ends only through
        /// stitching, AbortScan or a preprocessing error.
        /// </summary>
        private void DoScanTiles()
        {
            SVLogger.Debug(this.GetType().FullName + ".DoScanTiles", null);

            if (_scanRoute == null)
            {
                _curTileId = 0;
                RectangleF slidePositionMm = _scanArea.AreaMm;

                PointF xyPosToMove = new PointF(slidePositionMm.X + _scanArea.AreaMm.Width / 2,
                                                _scanArea.AreaMm.Y + _scanArea.AreaMm.Height / 2);
                DoAxesMoveToTileAndWait(_curTileId, xyPosToMove, (float)_scanArea.FocusOffsetMm);
                TileAquisition();
            }
            else
            {
                foreach (var scanPos in _scanRoute.ScanPosList)
                {
                    if (_abortScan)
                    {
                        break;
                    }
                    // Route IDs are taken as one-based here; AddTile starts stitching when a tile
                    // id reaches the route length minus one.
                    _curTileId = scanPos.ID - 1;

                    DoAxesMoveToTileAndWait(_curTileId, scanPos.XYPosInSlideCoordsMm, (float)scanPos.ZPosUm);
                    TileAquisition();
                }
            }

            // Wait for last Preprocessing Result
            if (!_abortScan)
                _evAllTilesScanned.WaitOne();
        }

        /// <summary>
        /// Snaps one image per channel at the current position, using that channel's illumination
        /// and intensity. Each image is enqueued as a ticket carrying the tile id, the channel
        /// index and the preprocessing switches. The loop stops at the first channel without a
        /// usable image.
        /// </summary>
        private void TileAquisition()
        {
            var imagerParams = ImagerParams as SelviRelImagerParams;
            if (imagerParams != null)
            {
                if (!_abortScan && imagerParams.Channels != null)
                {
                    // for each setting in the channel list, do one acq
                    int channelIdx = 0;
                    foreach (var channel in imagerParams.Channels)
                    {
                        _curIlluminations = new List<Illumination>();
                        var illumination = new Illumination()
                        {
                            Id = ChannelHelpers.HalId2IllumId(channel.IlluminationId),
                            Intensity = channel.Intensity
                        };
                        _curIlluminations.Add(illumination);
                        imagerParams.ArrayReader.ImageSensors[0].StartSnap(channel.ExposureTimeMs, _curIlluminations,
                                                                           ImageQuality.Raw, null, OnCameraImageAcqDone);
                        if (!_evWaitForImgAcq.WaitOne(AcqWaitTimeoutMs))
                        {
                            // Acquisition is aborted after each snap, timed out or not.
                            imagerParams.ArrayReader.ImageSensors[0].AbortAcquisition();
                            throw new SVException("SelviRelImager: Image acq. timeout");
                        }
                        
                        imagerParams.ArrayReader.ImageSensors[0].AbortAcquisition();

                        try
                        {
                            // GetHandle or IsEmpty can throw on a handle that is no longer valid;
                            // either way the tile is given up below.
                            if (_srcImage == null || _srcImage.GetHandle() == 0 || _srcImage.IsEmpty())
                            {
                                SVLogger.Debug("SelviRelImager.TileAquisition, srcImage is empty", null);
                                break;
                            }
                        }
                        catch
                        {
                            SVLogger.Warn("SelviRelImager.TileAquisition, srcImage has invalid object handle",
                                          null);
                            break;
                        }

                        // The ticket gets its own image made from _srcImage, because _srcImage is
                        // disposed right after enqueueing.
                        var procTicket = new ProcessingTicket(_curTileId, channelIdx, channel.IlluminationId,
                                                              CSVImageFactory.Create(_srcImage), null)
                            {
                                DoFullRangeAdaption = imagerParams.DoFullRangeAdaption,
                                RestoreSaturation = imagerParams.RestoreSaturation,
                                DoRemap = imagerParams.DoRemap,
                                DoShadingCorrection = imagerParams.DoShadingCorrection
                            };
                        SVLogger.Debug(
                            String.Format("SelviRelImager.TileAquisition: tile={0}; channel={1}; illumination={2}",
                                          procTicket.TileID,
                                          procTicket.ChannelIdx, procTicket.IlluminationID), null);
                        _workerPreprocessing.PreprocessEnqueue(procTicket);
                        DisposeUtils.DisposeIfNotNull(_srcImage);
                        // Counts only enqueued channels; the check after the loop compares this
                        // with the channel count.
                        channelIdx++;
                    }
                    // A channel without an image leaves its tile incomplete, and the scan would
                    // wait for that tile's preprocessing forever.
                    if (channelIdx < imagerParams.Channels.Count && !_abortScan)
                        throw new SVException(String.Format("SelviRelImager: no image for tile {0}", _curTileId));
                }
            }
        }

        /// <summary>
        /// Converts the slide position into a mount position using the sensor size, starts the XYZ
        /// move and waits up to 15 s for it.
        /// </summary>
        private void DoAxesMoveToTileAndWait(int tileId, PointF xyPosMm, float zPosMm)
        {
            const int moveTimeoutMs = 15000;

            SVLogger.Debug(
                String.Format(
                    "SelviRelImager, DoAxesMoveToTileAndWait: Tile={0}, xyPosMm={1}; zPosMm={2}",
                    tileId, xyPosMm, zPosMm), null);

            var imagerParams = ImagerParams as SelviRelImagerParams;
            PointF realMountPos = _scanArea.GetRealMountPos(xyPosMm, imagerParams.ArrayReader.ImageSensors[0].Size_mm);
            imagerParams.ArrayReader.MovementControl.StartMoveXYZ(realMountPos, zPosMm, OnAxesXyzMoveDone);

            WaitHandle[] waitandles = new WaitHandle[] { _evWaitForXyzStage };
            // WaitAll over this one handle acts like WaitOne on it.
            if (!WaitHandle.WaitAll(waitandles, moveTimeoutMs))
            {
                throw new SVException("DoAxesMoveToTileAndWait: Stage movement timeout");
            }
        }

        /// <summary>
        /// A result that is not Ok sets nothing, so a failed move shows up as the 15 s timeout in
        /// DoAxesMoveToTileAndWait.
        /// </summary>
        private void OnAxesXyzMoveDone(OperationResult result)
        {
            if (result.Ok)
            {
                _evWaitForXyzStage.Set();
            }
        }

        /// <summary>
        /// On success, disposes the previous image, fetches the new one by id and releases the
        /// waiting scan thread. On failure the error is reported and the event stays unset, so the
        /// waiting snap ends with the acquisition timeout.
        /// </summary>
        public void OnCameraImageAcqDone(long imageId, OperationResult result)
        {
            if (result.Ok)
            {
                DisposeUtils.DisposeIfNotNull(_srcImage);
                var imagerParams = ImagerParams as SelviRelImagerParams;
                _srcImage = imagerParams.ArrayReader.ImageSensors[0].GetImage(imageId);

                _evWaitForImgAcq.Set();
            }
            else
            {
                Handler_OnError(new SVException(result.Message, result.Exception));
            }
        }

        /// <summary>
        /// Logs and stores the error only in Init or DeInit, and in every status passes it to the
        /// error handler asynchronously, so the caller does not wait for the handler.
        /// </summary>
        public void Handler_OnError(Exception ex)
        {
            if (_curStatus == eStatus.Init || _curStatus == eStatus.DeInit)
            {
                SVLogger.Error(ex.Message, ex);
                _error = ex;
            }

            if (_onError != null)
                _onError.BeginInvoke(ex, null, null);

        }

        /// <summary>
        /// Runs as the worker's completion callback and gathers tickets until their count equals
        /// the channel count; with three channels, the third ticket completes the tile. Images are
        /// made from each ticket's processed image before the tickets are disposed. Without a route
        /// the tile goes straight to OnStitchingDone; with a route it goes to the stitcher.
        /// </summary>
        private void OnPreprocessingDone(ProcessingTicket procTicket)
        {
            if (_procTickets == null)
            {
                _procTickets = new List<ProcessingTicket>();
            }
            SVLogger.Debug(String.Format("SelviRelImager, OnPreprocessingDone: added preprocessed ticket tile={0}; channel={1}; illumination={2}", procTicket.TileID, procTicket.ChannelIdx, procTicket.IlluminationID), null);
            _procTickets.Add(procTicket);

            if (_procTickets.Count == _workerPreprocessing.ChannelCount) // alle Channels fertig!
            {
                var preProcImages = new List<CSVImage>();
                foreach (var procTicket1 in _procTickets)
                {
                    preProcImages.Add(CSVImageFactory.Create(procTicket1.ProcImg));
                }

                SVLogger.Debug(String.Format("SelviRelImager, OnPreprocessingDone: -> preProcImage bitsPerPix{0}; width={1}; height={2}", preProcImages[0].GetImageHeader().NofBitsPerPixel, preProcImages[0].GetImageHeader().WidthPix, preProcImages[0].GetImageHeader().HeightPix), null);

                //  create stitched image only if there are multiple scan positions
                if (_scanRoute == null)
                {
                    OnStitchingDone(preProcImages, null);

                    if (this.OnImagerImageAcqFinished != null)
                        this.OnImagerImageAcqFinished();
                }
                else
                {
                    // The tile id is taken from the first collected ticket.
                    AddTile(preProcImages, _procTickets[0].TileID);
                }

                foreach (var ticket in _procTickets)
                {
                    DisposeUtils.DisposeIfNotNull(ticket);
                }
                _procTickets.Clear();
            }
        }

        private void OnPreprocessingError(Exception ex)
        {
            // The failed tile is never stitched, so the scan ends with the error instead of
            // waiting for its last tile.
            Handler_OnError(ex);
            _evAllTilesScanned.Set();
        }

        /// <summary>
        /// Passes the tile to the stitcher and reports progress as the tile id and the route
        /// length. When the id equals the length minus one, such as 11 of 12, it requests the
        /// stitched image with OnStitchingDone as callback and raises OnImagerImageAcqFinished.
        /// </summary>
        private void AddTile(List<CSVImage> preProcImages, int tileId)
        {
            int count = _scanRoute.ScanPosList.Count();

            // Logged one-based, so tile 0 of 12 reads as 1 of 12.
            SVLogger.Debug(String.Format("SelviRelImager, OnPreprocessingDone: -> Add tile id {0} of {1}", _procTickets[0].TileID + 1, count), null);

            _algoStitching.AddTile(preProcImages, _procTickets[0].TileID);
            if (OnTileScanned != null)
                OnTileScanned(this, new TileScanEventArgs(tileId, count));
            if (tileId == count - 1) // Last Tile?
            {
                SVLogger.Debug("SelviRelImager, AddTile: -> create stitched image", null);
                _algoStitching.DoCreateStitchedImage(OnStitchingDone);

                if (this.OnImagerImageAcqFinished != null)
                    this.OnImagerImageAcqFinished();

            }
        }

        /// <summary>
        /// Stores the images and debug names for DoScanArea to return and sets the event that ends
        /// the wait in DoScanTiles. The stored images are disposed by the next InitAlgos.
        /// </summary>
        private void OnStitchingDone(List<CSVImage> stitchedImages,
                                     Dictionary<int, List<String>> debugTilesFileNames)
        {

            SVLogger.Debug("SelviRelImager, OnScanStitchingDone", null);
            _stitchedImages = stitchedImages;
            _debugTilesFileNames = debugTilesFileNames;
            _evAllTilesScanned.Set();
        }

        #endregion
    }
}
