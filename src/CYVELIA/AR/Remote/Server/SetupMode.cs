/*
 * Gives remote clients control of a setup controller that moves to scan areas, moves in XY and Z,
 * runs the camera, and sets exposure and illumination. Most public members forward to a
 * SetupController that the constructor creates, and turn any exception into a ServerSideException.
 * Private handlers relay the controller's move, image and error events to the remote interface's
 * AsyncStatus events. The Aborted handler does nothing. CameraSnapImage briefly swaps the
 * ImageAcquired subscription for a blocking wait. Dispose removes all six handlers and disposes
 * the controller, and runs only once.
 */
#region Using Directives

using System;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using CYVELIA.AR.Remote.Base;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using static CYVELIA.SVReader.Globals;
using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.SVReader.Controller;

#endregion

namespace CYVELIA.AR.Remote.Server
{
    internal partial class SetupMode : ISetupModeRemote, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Guards Dispose(bool), so unsubscribing and disposing the controller happen at most once.
        /// </summary>
        private bool _disposed;
        private readonly SystemConfig _systemConfig;
        /// <summary>
        /// Owned by this instance: it is created in the constructor and disposed in Dispose(true).
        /// </summary>
        private readonly SetupController _setupController;

        #endregion

        #region Public Methods

        /// <summary>
        /// Subscribes six handlers, and Dispose(true) removes the same six, so any new subscription
        /// here needs a matching removal there.
        /// </summary>
        public SetupMode(SystemConfig systemConfig)
        {
            _systemConfig = systemConfig;
            _setupController = new SetupController(_systemConfig);
            _setupController.MovedXY += OnMovedXY;
            _setupController.MovedZ += OnMovedZ;
            _setupController.MovedWell += OnMovedWell;
            _setupController.ImageAcquired += OnImageAcquired;
            _setupController.Aborted += OnAborted;
            _setupController.Error += OnError;
        }

        /// <summary>
        /// Passes false, so the finalizer only sets the disposed flag and never touches the
        /// controller or its events.
        /// </summary>
        ~SetupMode()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Loads the microplate given as a string and returns the ranges and options that
        /// GetModeParameter reads back from the controller.
        /// </summary>
        public SetupModeParameter Init(string microPlate)
        {
            try
            {
                _setupController.Init(microPlate);
                return GetModeParameter();
            }
            catch (Exception ex)
            {
                // Every member wraps errors this way: only the message and stack trace text reach
                // the client, not the original exception type.
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as the string overload, but the microplate is supplied as bytes.
        /// </summary>
        public SetupModeParameter Init(byte[] microPlate)
        {
            try
            {
                _setupController.Init(microPlate);
                return GetModeParameter();
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        public void StartMoveToScanArea(int mountId, string scanAreaId)
        {
            try
            {
                _setupController.StartMoveToScanArea(mountId, scanAreaId);
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Has no try/catch, unlike its neighbours; with no current scan area it returns an empty
        /// rectangle with all fields zero.
        /// </summary>
        public RectangleF ScanViewAreaMm
        {
            get
            {
                if (_setupController.CurrentScanArea != null)
                    return _setupController.CurrentScanArea.AreaMm;
                return new RectangleF();
            }
        }

        /// <summary>
        /// Shrinks the current area by one sensor image per axis and shifts it by half a sensor.
        /// The result holds the points around which a sensor-sized image fits inside the area. For
        /// example, area X=10, Y=20, W=30, H=40 with a 5 by 4 mm sensor gives X=12.5, Y=22, W=25,
        /// H=36.
        /// </summary>
        public RectangleF ScanAreaMm
        {
            get
            {
                try
                {
                    if (_setupController.CurrentScanArea == null) return new RectangleF();
                    // Uses only the first image sensor; any failure to read it surfaces as
                    // ServerSideException.
                    var width = HalArrayReader.ImageSensors[0].Size_mm.Width;
                    var height = HalArrayReader.ImageSensors[0].Size_mm.Height;

                    // Clamping keeps the size from going negative: if the sensor is wider than the
                    // area, the width becomes 0 and X lands on the area's centre.
                    width = Math.Min(width, ScanViewAreaMm.Width);
                    height = Math.Min(height, ScanViewAreaMm.Height);

                    var area = new RectangleF(
                        _setupController.CurrentScanArea.AreaMm.X + width / 2,
                        _setupController.CurrentScanArea.AreaMm.Y + height / 2,
                        _setupController.CurrentScanArea.AreaMm.Width - width,
                        _setupController.CurrentScanArea.AreaMm.Height - height);
                    return area;
                }
                catch (Exception ex)
                {
                    throw new ServerSideException(ex.Message, ex.StackTrace);
                }
            }
        }

        public void StartMoveWithinScanArea(PointF newPosMm)
        {
            try
            {
                _setupController.StartMoveWithinScanArea(newPosMm);
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        public PointF CurPosInScanAreaMm
        {
            get
            {
                try
                {
                    return _setupController.CurPosInScanAreaMm();
                }
                catch (Exception ex)
                {
                    throw new ServerSideException(ex.Message, ex.StackTrace);
                }
            }
        }

        public float CurZPosMm
        {
            get
            {
                try
                {
                    return _setupController.CurZPosMm;
                }
                catch (Exception ex)
                {
                    throw new ServerSideException(ex.Message, ex.StackTrace);
                }
            }
        }

        public void StartMoveZ(float newZPosMm)
        {
            try
            {
                _setupController.StartMoveZ(newZPosMm);
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        public ImageResult CameraSnapImage(TimeSpan timeout)
        {
            // Declared outside the try so that finally can unsubscribe it after a timeout or an
            // exception.
            EventHandler<SetupController.ImageAcquiredEvArgs> handler = null;
            try
            {
                // Stops the live camera before snapping. Removing OnImageAcquired keeps the
                // snapped image from also raising CameraImageAquiredDone.
                _setupController.StopCamera();
                _setupController.ImageAcquired -= OnImageAcquired;
                var evImageAcq = new AutoResetEvent(false);
                // Stays -1 unless the handler runs; it is read only after the event is signalled.
                var imageId = -1L;

                handler = (sender, args) =>
                                                                            {
                                                                                Trace.WriteLine("CameraSnapImage: "+args.ImageId);
                                                                                imageId = args.ImageId;
                                                                                evImageAcq.Set();
                                                                            };

                _setupController.ImageAcquired += handler;
                _setupController.StartSnapCamera();
                // Waits for the exposure time plus the caller's timeout: 200 ms exposure and a 2 s
                // timeout wait up to 2.2 s. On expiry the TimeoutException is rewrapped by the
                // catch below.
                if (evImageAcq.WaitOne(TimeSpan.FromMilliseconds(CurExposureTimeMs) + timeout))
                {
                    return GetImageData(imageId);
                }
                throw new TimeoutException();
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
            finally
            {
                // Restores normal forwarding, so later live images raise CameraImageAquiredDone
                // again.
                if (handler != null)
                    _setupController.ImageAcquired -= handler;
                _setupController.ImageAcquired += OnImageAcquired;
            }
        }

        public void StartCamera()
        {
            try
            {
                _setupController.StartCamera();
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Freezing maps to stopping the camera.
        /// </summary>
        public void FreezeCamera()
        {
            try
            {
                _setupController.StopCamera();
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        public float CurExposureTimeMs
        {
            get
            {
                try
                {
                    return _setupController.CurExposureTimeMs;
                }
                catch (Exception ex)
                {
                    throw new ServerSideException(ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Forwards the new exposure time; CameraSnapImage reads CurExposureTimeMs to lengthen its
        /// wait.
        /// </summary>
        public void SetExposureTime(float newExposureTimeMs)
        {
            try
            {
                _setupController.SetExposureTime(newExposureTimeMs);
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        public string CurSelectedIllumination
        {
            get
            {
                try
                {
                    return _setupController.CurSelectedIllumination;
                }
                catch (Exception ex)
                {
                    throw new ServerSideException(ex.Message, ex.StackTrace);
                }
            }
        }

        public void SelectIlluminiation(string newIlluminationId)
        {
            try
            {
                _setupController.SelectIlluminiation(newIlluminationId);
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Like the other relay handlers, it fires only when a client is subscribed and passes the
        /// controller's error through Wrap into an AsyncStatus.
        /// </summary>
        private void OnImageAcquired(object sender, SetupController.ImageAcquiredEvArgs e)
        {
            if (CameraImageAquiredDone != null)
                    CameraImageAquiredDone(new AsyncStatus(Wrap(e.Error)), e.ImageId);
        }
        private void OnError(object sender, ModeErrorEventArgs e)
        {
            if (Error != null)
                Error(new AsyncStatus(Wrap(e.Error)));
        }
        /// <summary>
        /// Has no matching remote event, so controller aborts are not reported to clients.
        /// </summary>
        private void OnAborted(object sender, ModeAbortedEventArgs e)
        {
        }
        private void OnMovedXY(object sender, SetupController.MoveDoneEvArgs args)
        {
            if (StartMoveWithinScanAreaDone != null)
                StartMoveWithinScanAreaDone(new AsyncStatus(Wrap(args.Error)));
        }
        private void OnMovedZ(object sender, SetupController.MoveDoneEvArgs args)
        {
            if (StartMoveZDone != null)
                StartMoveZDone(new AsyncStatus(Wrap(args.Error)));
        }
        /// <summary>
        /// Completion of a well move is reported as StartMoveToScanAreaDone.
        /// </summary>
        private void OnMovedWell(object sender, SetupController.MoveDoneEvArgs args)
        {
            if (StartMoveToScanAreaDone != null)
                StartMoveToScanAreaDone(new AsyncStatus(Wrap(args.Error)));
        }

        /// <summary>
        /// Lists scan areas only for the first mount id. If there are no mounts, First throws, and
        /// Init reports that as ServerSideException.
        /// </summary>
        private SetupModeParameter GetModeParameter()
        {
            return new SetupModeParameter
                   {
                       AvailableMountIds = _setupController.GetMountIds(),
                       AvailableScanAreas = _setupController.GetScanAreas(_setupController.GetMountIds().First()).Keys.ToList(),
                       ZRangeMinMm = _setupController.ZRangeMinMm,
                       ZRangeMaxMm = _setupController.ZRangeMaxMm,
                       ExposureTimeRangeMinMs = _setupController.ExposureTimeRangeMinMs,
                       ExposureTimeRangeMaxMs = _setupController.ExposureTimeRangeMaxMs,
                       AvailableIlluminations = _setupController.AvailableIlluminations
                   };
        }

        #endregion

        #region ISetupModeRemote Members

        /// <summary>
        /// Raised by the private relay handlers, each for one kind of controller completion event.
        /// </summary>
        public event Action<AsyncStatus> StartMoveToScanAreaDone;
        public event Action<AsyncStatus> StartMoveWithinScanAreaDone;
        public event Action<AsyncStatus> StartMoveZDone;
        public event Action<AsyncStatus, long> CameraImageAquiredDone;
        public event Action<AsyncStatus> Error;

        #endregion

        #region IModeRemote Members

        /// <summary>
        /// Does nothing; all activity starts through Init and the Start… methods.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Stops, stops the camera, then aborts, in that order; if one call throws, the later ones
        /// do not run.
        /// </summary>
        public void Stop()
        {
            try
            {
                _setupController.Stop();
                _setupController.StopCamera();
                _setupController.Abort();
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The disposed flag is set whether or not disposing is true, so a later call returns at
        /// once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(_disposed)return;
            if(disposing && _setupController != null)
            {
                _setupController.MovedXY -= OnMovedXY;
                _setupController.MovedZ -= OnMovedZ;
                _setupController.MovedWell -= OnMovedWell;
                _setupController.ImageAcquired -= OnImageAcquired;
                _setupController.Aborted -= OnAborted;
                _setupController.Error -= OnError;
                _setupController.Dispose();
            }
            _disposed = true;
        }
        #endregion
    }
}
