/*
 * Runs a single-image self-test on a background thread. Init sets the job id and destination
 * folder; Start hooks the view's Finished event and starts Run. Run snaps one image on the primary
 * sensor, writes a TIFF and an XML result and hands both to the view. Abort and DeInit both cancel
 * a running acquisition through the shared sensor field. DeInit also sets the stopping flag and
 * signals the snap event, so Run ends quietly instead of reporting an error. With a view,
 * OnFinished is raised only when the view reports Finished, carrying the stored result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.SelfTest
{
    /// <summary>
    /// The self-test run: acquires one image on the reader as the self-test config says, stores
    /// the image and its result under the destination folder and shows both on SelfTestViewGUI.
    /// The user ends it with the GUI's cancel button; without a GUI it ends when stored.
    /// </summary>
    public class SelfTest : IMode
    {
        private string _jobId;
        private string _destFolder;
        private SelfTestViewGUI _gui;
        private Thread _thread;
        /// <summary>
        /// Set by Run once the sensor is picked; read by Abort and DeInit from other threads to
        /// cancel the acquisition.
        /// </summary>
        private IImageSensor _sensor;
        private SelfTestResult _result;
        /// <summary>
        /// Set only by DeInit; tells Run and Snap that a woken wait or an exception comes from
        /// stopping.
        /// </summary>
        private volatile bool _stopping;
        /// <summary>
        /// Signalled by the snap callback or by DeInit; nothing resets it, so it serves one
        /// acquisition.
        /// </summary>
        private readonly ManualResetEvent _snapDone = new ManualResetEvent(false);

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(SelfTestViewGUI); }
        }

        /// <summary>
        /// Must be called before Start: Run names the files after the job id and writes into this
        /// folder.
        /// </summary>
        public void Init(string jobId, string destFolder)
        {
            _jobId = jobId;
            _destFolder = destFolder;
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _gui = gui as SelfTestViewGUI;
            if (_gui != null)
            {
                _gui.Finished += Gui_Finished;
            }
            _thread = new Thread(Run) { Name = "SelfTest", IsBackground = true };
            _thread.Start();
        }

        public void Abort()
        {
            IImageSensor sensor = _sensor;
            if (sensor != null)
            {
                // Cancels any acquisition in progress before reporting the abort.
                sensor.AbortAcquisition();
            }
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        /// <summary>
        /// Stops an acquisition still running and waits for the run to end.
        /// </summary>
        public void DeInit()
        {
            if (_gui != null)
            {
                _gui.Finished -= Gui_Finished;
            }
            if (_thread != null && _thread.IsAlive)
            {
                // The flag is set before the abort and the signal, so Snap and Run see it when
                // they wake.
                _stopping = true;
                IImageSensor sensor = _sensor;
                if (sensor != null)
                {
                    sensor.AbortAcquisition();
                }
                _snapDone.Set();
                // Waits at most five seconds; the thread reference is dropped afterwards even if
                // the thread is still running.
                _thread.Join(5000);
            }
            _thread = null;
        }

        public void Dispose()
        {
        }

        private void Gui_Finished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            // _result is null when Run has not stored a result.
            if (handler != null) handler(this, new ModeFinishedEventArgs(_result, e.NextStep));
        }

        private void Run()
        {
            CSVImage image = null;
            try
            {
                var config = Globals.SelfTestConfig;
                IArrayReader reader = Globals.HalArrayReader;
                if (config == null || reader == null)
                {
                    throw new SVException("The self-test needs the reader and its self-test config.");
                }
                // First throws when no primary sensor exists; that exception takes the error path
                // like any other.
                _sensor = reader.ImageSensors.First(s => s.Type == ImageSensorType.Primary);
                // An empty channel in the config means the sensor's first channel.
                string channel = string.IsNullOrEmpty(config.Channel) ? _sensor.Channels[0].ID : config.Channel;

                var result = new SelfTestResult(_jobId, DateTime.Now)
                {
                    Channel = channel,
                    Intensity = config.Intensity,
                    ExposureMs = config.ExposureMs,
                    ImageFileName = _jobId + ".tif"
                };
                image = Snap(channel, config);
                // Snap returns null when stopped; nothing is stored then and no event is raised.
                if (_stopping)
                {
                    return;
                }

                Directory.CreateDirectory(_destFolder);
                // Files are named after the job id: job ST1 gives ST1.tif and ST1.xml in the
                // destination folder.
                image.SaveToFile(Path.Combine(_destFolder, result.ImageFileName), eSVImageFileFormat.TIFF);
                result.SaveToXmlFile(Path.Combine(_destFolder, _jobId + ".xml"));
                _result = result;
                SVLogger.Info("SelfTest: stored in " + _destFolder);

                // With a view, finishing waits for the user; Gui_Finished later raises OnFinished
                // with the stored result.
                if (_gui != null)
                {
                    _gui.OnViewModeRefresh(result, image);
                    _gui.OnViewModeFinished(_jobId, result);
                }
                else
                {
                    var handler = OnFinished;
                    if (handler != null) handler(this, new ModeFinishedEventArgs(result, eModeNextStep.FINISHED));
                }
            }
            catch (Exception ex)
            {
                // An exception caused by DeInit's abort is logged as info and not reported.
                if (_stopping)
                {
                    SVLogger.Info("SelfTest: ended while acquiring");
                    return;
                }
                if (Globals.Reader != null)
                {
                    // The reader's error event gets code -1, in addition to the mode's OnError.
                    Globals.Reader.EventError(-1, "Self-test failed: " + ex.Message, ex);
                }
                var handler = OnError;
                if (handler != null) handler(this, new ModeErrorEventArgs(ex));
            }
            finally
            {
                // The image is disposed when Run ends, after the view calls above have returned.
                if (image != null) image.Dispose();
            }
        }

        private CSVImage Snap(string channel, SelfTestConfig config)
        {
            // The callback signals this event, the same one DeInit sets, so either can wake the
            // wait below.
            ManualResetEvent done = _snapDone;
            long imageId = 0;
            OperationResult snapResult = null;
            _sensor.StartSnap(config.ExposureMs, new List<Illumination> { new Illumination { Id = channel, Intensity = config.Intensity } },
                ImageQuality.Standard, null, (id, r) => { imageId = id; snapResult = r; done.Set(); });
            // the acquisition takes the exposure time and the readout; a minute is far beyond both
            if (!done.WaitOne(60000) && !_stopping)
            {
                // A timeout aborts the acquisition and fails the self-test; a wake caused by
                // stopping is not treated as a timeout.
                _sensor.AbortAcquisition();
                throw new SVException("The self-test acquisition did not end.");
            }
            if (_stopping)
            {
                return null;
            }
            // A callback that delivered no result counts as a failure, with an empty message.
            if (snapResult == null || !snapResult.Ok)
            {
                throw new SVException("The self-test acquisition failed: " + (snapResult != null ? snapResult.Message : ""));
            }
            // The image is fetched by the id the callback delivered.
            return _sensor.GetImage(imageId);
        }
    }
}
