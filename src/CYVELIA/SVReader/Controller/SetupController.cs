/*
 * Gives hardware setup direct control of the stage and camera, reaching the HAL through Globals on
 * each use and throwing while the reader is not initialised. A rack must be loaded with Init
 * before scan areas can be listed or moved to. A successful move to a scan area makes that area
 * current, and moves within the area and position reads are made relative to it. Exposure time and
 * illumination are kept here and passed to the sensor with each acquisition, or at once while live
 * images run. Acquired images are stored under increasing ids in a bounded, locked dictionary; the
 * oldest are disposed and GetImage returns copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// Hardware setup over the reader's HAL (Globals.HalArrayReader): a microplate (rack) is loaded,
    /// the stage moves to its scan areas, within an area and in Z, the camera runs live or takes
    /// single images with the selected illumination and exposure time. Moves and images end with
    /// their events; the last images are kept under their ids for GetImage.
    /// </summary>
    public class SetupController : IDisposable
    {
        public class MoveDoneEvArgs : EventArgs
        {
            public Exception Error { get; set; }
        }

        /// <summary>
        /// ImageId stays -1 when the acquisition failed, and Error then holds the reason.
        /// </summary>
        public class ImageAcquiredEvArgs : EventArgs
        {
            public long ImageId { get; set; }
            public Exception Error { get; set; }
        }

        /// <summary>
        /// Storing image 17 disposes image 1 (17 - 16 = 1), so ids 2 to 17 remain.
        /// </summary>
        private const int NofKeptImages = 16;
        /// <summary>
        /// Name under which an uploaded microplate is written into and read back from its temporary
        /// rack folder.
        /// </summary>
        private const string UploadedRackName = "Uploaded";

        private readonly SystemConfig _systemConfig;
        private readonly object _imageLock = new object();
        private readonly Dictionary<long, CSVImage> _images = new Dictionary<long, CSVImage>();
        private long _lastImageId;
        private Rack _rack;
        /// <summary>
        /// True only between StartCamera and StopCamera; a single snap leaves it false, so settings
        /// changes during a snap are not sent to the sensor.
        /// </summary>
        private bool _cameraRunning;
        /// <summary>
        /// Starts at 0 and is moved into the sensor's range by the first InitRack whenever 0 lies
        /// outside it.
        /// </summary>
        private float _exposureTimeMs;
        private string _illumination;

        public event EventHandler<MoveDoneEvArgs> MovedXY;
        public event EventHandler<MoveDoneEvArgs> MovedZ;
        public event EventHandler<MoveDoneEvArgs> MovedWell;
        public event EventHandler<ImageAcquiredEvArgs> ImageAcquired;
        public event EventHandler<ModeAbortedEventArgs> Aborted;
        public event EventHandler<ModeErrorEventArgs> Error;

        public SetupController(SystemConfig systemConfig)
        {
            _systemConfig = systemConfig;
        }

        /// <summary>
        /// Read from Globals on each use, so the controller follows a reader initialised or
        /// released after it was created.
        /// </summary>
        private static IArrayReader Hal
        {
            get
            {
                if (Globals.HalArrayReader == null)
                    throw new Exception("The reader is not initialized.");
                return Globals.HalArrayReader;
            }
        }

        private static IImageSensor Sensor
        {
            // Only the first image sensor is used.
            get { return Hal.ImageSensors[0]; }
        }

        /// <summary>
        /// Loads the microplate of the reader's rack folder.
        /// </summary>
        public void Init(string microPlate)
        {
            var dataLayer = new DataLayer2(_systemConfig.ExperimentPath, _systemConfig.RackPath,
                _systemConfig.PlateHolderPath, _systemConfig.ScanJobPath, _systemConfig.TeachInPath,
                _systemConfig.ResultsDestPath);
            InitRack(dataLayer.RackGet(microPlate, true));
        }

        /// <summary>
        /// Loads an uploaded microplate file (.svmpd); its plate holder comes from the reader's folder.
        /// </summary>
        public void Init(byte[] microPlate)
        {
            // Each call gets its own folder; the finally below deletes it even when loading or
            // validation throws.
            var folder = Path.Combine(Path.GetTempPath(), "SetupController_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // RackFile yields the path the data layer uses for this rack name, so RackGet
                // below finds the uploaded bytes.
                File.WriteAllBytes(new DataLayerFiles.RackFile(folder, UploadedRackName).FilePath, microPlate);
                var dataLayer = new DataLayer2(_systemConfig.ExperimentPath, folder, _systemConfig.PlateHolderPath,
                    _systemConfig.ScanJobPath, _systemConfig.TeachInPath, _systemConfig.ResultsDestPath);
                InitRack(dataLayer.RackGet(UploadedRackName, true));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private void InitRack(Rack rack)
        {
            // Validation runs before the rack is stored, so if it throws, the previously loaded
            // rack stays in place.
            rack.Validate();
            _rack = rack;
            // A new rack clears the selected area, so area-relative calls throw until
            // StartMoveToScanArea succeeds.
            CurrentScanArea = null;
            double min, max, step;
            Sensor.GetExposureTimeMsRange(out min, out max, out step);
            // A time already set is kept while it fits the sensor; otherwise the first channel's
            // time is clamped: range 1 to 500 with a channel time of 800 gives 500.
            if (_exposureTimeMs < min || _exposureTimeMs > max)
                _exposureTimeMs = (float)Math.Max(min, Math.Min(max, Sensor.Channels[0].ExposureTimeMs));
            // The first channel is the default; an illumination chosen earlier survives a rack
            // change.
            if (_illumination == null)
                _illumination = Sensor.Channels[0].ID;
        }

        private Rack CurRack
        {
            get
            {
                if (_rack == null)
                    throw new Exception("No microplate loaded.");
                return _rack;
            }
        }

        public RackScanArea CurrentScanArea { get; private set; }

        public IEnumerable<int> GetMountIds()
        {
            // Mount ids count from 1: NofMounts 3 gives 1, 2, 3.
            return Enumerable.Range(1, CurRack.NofMounts);
        }

        public Dictionary<string, RackScanArea> GetScanAreas(int mountId)
        {
            // Each area id on the mount maps to its scan area; ToDictionary throws on a duplicate
            // id.
            return CurRack.GetAreaIds("*", mountId).ToDictionary(id => id, id => CurRack.GetScanArea(id, mountId));
        }

        /// <summary>
        /// Moves the centre of the scan area under the camera.
        /// </summary>
        public void StartMoveToScanArea(int mountId, string scanAreaId)
        {
            var area = CurRack.GetScanArea(scanAreaId, mountId);
            var pos = area.GetRealMountPos(area.CenterPosMm, Sensor.Size_mm);
            Hal.MovementControl.StartMoveXY(pos, result =>
            {
                // The area becomes current only after a successful move; after a failure the
                // previous area stays selected.
                if (result.Ok)
                    CurrentScanArea = area;
                Raise(MovedWell, result);
            });
        }

        /// <summary>
        /// A position of the current scan area's coordinates (those of its AreaMm).
        /// </summary>
        public void StartMoveWithinScanArea(PointF posMm)
        {
            var area = CurScanArea;
            Hal.MovementControl.StartMoveXY(area.GetRealMountPos(posMm, Sensor.Size_mm), result => Raise(MovedXY, result));
        }

        /// <summary>
        /// The stage position in the current scan area's coordinates (GetRealMountPos reversed; it
        /// maps each axis linearly).
        /// </summary>
        public PointF CurPosInScanAreaMm()
        {
            var area = CurScanArea;
            var fov = Sensor.Size_mm;
            var origin = area.GetRealMountPos(new PointF(0, 0), fov);
            var unit = area.GetRealMountPos(new PointF(1, 1), fov);
            var stage = Hal.MovementControl.PositionXYMm;
            // Two probe points give each axis's offset and scale: if (0,0) maps to (10,20) and
            // (1,1) to (12,23), a stage at (14,26) gives (2,2).
            return new PointF((stage.X - origin.X) / (unit.X - origin.X), (stage.Y - origin.Y) / (unit.Y - origin.Y));
        }

        private RackScanArea CurScanArea
        {
            get
            {
                if (CurrentScanArea == null)
                    throw new Exception("No scan area selected.");
                return CurrentScanArea;
            }
        }

        public float CurZPosMm
        {
            get { return Hal.MovementControl.PositionZMm; }
        }

        public void StartMoveZ(float zPosMm)
        {
            Hal.MovementControl.StartMoveZ(zPosMm, result => Raise(MovedZ, result));
        }

        public float ZRangeMinMm
        {
            // RangeZMm holds the Z limits as a size: Width is the minimum and Height the maximum.
            get { return Hal.MovementControl.RangeZMm.Width; }
        }

        public float ZRangeMaxMm
        {
            get { return Hal.MovementControl.RangeZMm.Height; }
        }

        public float ExposureTimeRangeMinMs
        {
            get
            {
                double min, max, step;
                Sensor.GetExposureTimeMsRange(out min, out max, out step);
                return (float)min;
            }
        }

        public float ExposureTimeRangeMaxMs
        {
            get
            {
                double min, max, step;
                Sensor.GetExposureTimeMsRange(out min, out max, out step);
                return (float)max;
            }
        }

        public List<string> AvailableIlluminations
        {
            get { return Sensor.Channels.Select(c => c.ID).ToList(); }
        }

        public float CurExposureTimeMs
        {
            get { return _exposureTimeMs; }
        }

        /// <summary>
        /// Takes effect at once on a running live camera; a time outside the camera's range takes
        /// the nearest limit.
        /// </summary>
        public void SetExposureTime(float exposureTimeMs)
        {
            // Each range getter queries the sensor; with a range of 0.1 to 1000, a request for
            // 5000 gives 1000.
            _exposureTimeMs = Math.Max(ExposureTimeRangeMinMs, Math.Min(ExposureTimeRangeMaxMs, exposureTimeMs));
            if (_cameraRunning)
                Sensor.SetIllumination(_exposureTimeMs, Illuminations());
        }

        public string CurSelectedIllumination
        {
            get { return _illumination; }
        }

        public void SelectIlluminiation(string illuminationId)
        {
            // Unknown ids are rejected here, so the First call in Illuminations finds the selected
            // channel.
            if (!Sensor.Channels.Any(c => c.ID == illuminationId))
                throw new ArgumentException("Unknown illumination: " + illuminationId, "illuminationId");
            _illumination = illuminationId;
            if (_cameraRunning)
                Sensor.SetIllumination(_exposureTimeMs, Illuminations());
        }

        private List<Illumination> Illuminations()
        {
            var channel = Sensor.Channels.First(c => c.ID == _illumination);
            // Exactly one channel is lit, at that channel's own intensity.
            return new List<Illumination> { new Illumination { Id = channel.ID, Intensity = channel.Intensity } };
        }

        /// <summary>
        /// Live camera: every frame ends with ImageAcquired.
        /// </summary>
        public void StartCamera()
        {
            // Any running acquisition is aborted first so the sensor is free for the new grab.
            StopCamera();
            _cameraRunning = true;
            Sensor.StartGrab(_exposureTimeMs, Illuminations(), ImageQuality.Standard, null, OnAcquisitionDone);
        }

        /// <summary>
        /// Ends live images, and releases the camera after a single image (it stays busy until then).
        /// </summary>
        public void StopCamera()
        {
            _cameraRunning = false;
            Sensor.AbortAcquisition();
        }

        /// <summary>
        /// One image, ends with ImageAcquired.
        /// </summary>
        public void StartSnapCamera()
        {
            StopCamera();
            Sensor.StartSnap(_exposureTimeMs, Illuminations(), ImageQuality.Standard, null, OnAcquisitionDone);
        }

        /// <summary>
        /// Runs as the sensor's completion callback, once per frame in live mode; failures go into
        /// the event args and are not thrown back to the sensor.
        /// </summary>
        private void OnAcquisitionDone(long halImageId, OperationResult result)
        {
            var args = new ImageAcquiredEvArgs { ImageId = -1 };
            try
            {
                if (!result.Ok)
                    throw new SVException(result.ToString(), result.Exception);
                // The HAL image is converted into a CSVImage owned by this controller, which
                // listeners then fetch by id through GetImage.
                args.ImageId = StoreImage(CSVImageFactory.Create(Sensor.GetImage(halImageId)));
            }
            catch (Exception ex)
            {
                args.Error = ex;
            }
            var handler = ImageAcquired;
            if (handler != null)
                handler(this, args);
        }

        private long StoreImage(CSVImage image)
        {
            lock (_imageLock)
            {
                // Ids only increase within one controller, so an evicted id makes GetImage throw
                // instead of returning a newer image.
                var id = ++_lastImageId;
                _images.Add(id, image);
                // ToList takes a snapshot of the keys so the dictionary can be changed inside the
                // loop.
                foreach (var old in _images.Keys.Where(k => k <= id - NofKeptImages).ToList())
                {
                    _images[old].Dispose();
                    _images.Remove(old);
                }
                return id;
            }
        }

        /// <summary>
        /// One of the last images acquired (an own copy for the caller to dispose).
        /// </summary>
        public CSVImage GetImage(long imageId)
        {
            lock (_imageLock)
            {
                CSVImage image;
                if (!_images.TryGetValue(imageId, out image))
                    throw new Exception("Image " + imageId + " is no longer available.");
                // The copy is made inside the lock, so an eviction on another thread cannot
                // dispose the image while it is being copied.
                return CSVImageFactory.Create(image);
            }
        }

        private void Raise(EventHandler<MoveDoneEvArgs> handler, OperationResult result)
        {
            if (handler != null)
                handler(this, new MoveDoneEvArgs { Error = result.Ok ? null : new SVException(result.ToString(), result.Exception) });
        }

        public void Stop()
        {
            StopCamera();
        }

        /// <summary>
        /// Unlike Stop, this also raises Aborted.
        /// </summary>
        public void Abort()
        {
            StopCamera();
            var handler = Aborted;
            if (handler != null)
                handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            try
            {
                // The camera is skipped when no HAL exists, since Sensor would throw; if stopping
                // it fails, Error is raised and the stored images are still disposed.
                if (Globals.HalArrayReader != null)
                    StopCamera();
            }
            catch (Exception ex)
            {
                var handler = Error;
                if (handler != null)
                    handler(this, new ModeErrorEventArgs(ex));
            }
            lock (_imageLock)
            {
                foreach (var image in _images.Values)
                    image.Dispose();
                _images.Clear();
            }
        }
    }
}
