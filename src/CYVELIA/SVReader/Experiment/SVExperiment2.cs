/*
 * Runs one scan-job experiment on a background thread. Init must come before Start. The run scans
 * the area through the imager and builds one ChannelData and one channel result per image. It
 * optionally runs the assay's image processing, then saves images and result files. Progress and
 * acquisition-end events come from the imager's callbacks; the finished event hands the images to
 * its handler. Abort sets a volatile flag that the worker checks after the scan and after
 * processing. Once it is set, no finished or error events are raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// One experiment of a scan job: the imager scans the area (one image per channel), the
    /// images are analysed with the assay's configuration (ExperimentExecution) and saved with the
    /// results in the job's result folder. Start runs it on its own thread; the events report
    /// the acquisition's progress and end, the result, or the error.
    /// </summary>
    public class SVExperiment2 : IExperiment
    {
        public enum eImages
        {
            PREPROCESSED,
            PREPROCESSED_8BIT,
            MICROARRAY
        }

        private SVExperimentConfig _config;
        private string _name;
        private string _jobId;
        private string _resultPath;
        private IImager _imager;
        private Thread _thread;
        /// <summary>
        /// Abort sets this flag from the caller's thread while Run reads it on the worker, which is
        /// why it is volatile.
        /// </summary>
        private volatile bool _aborted;
        private int _experimentCounter;

        public event ExperimentTileScannedHandler OnProgress;
        public event ExperimentImageAcqFinishedHandler OnImageAcqFinished;
        public event ExperimentFinishedHandler OnFinished;
        public event ExperimentError OnError;

        public string ID { get; private set; }

        public void Init(SVExperimentConfig config, string name, string experimentId, string jobId, string resultPath, IImager imager)
        {
            _config = config;
            _name = name;
            ID = experimentId;
            _jobId = jobId;
            _resultPath = resultPath;
            _imager = imager;
            _aborted = false;
        }

        public void DeInit()
        {
            Abort();
        }

        /// <summary>
        /// Clears any earlier abort so the object can run again after Init. Each call starts a new
        /// background thread, so the process can exit while a scan is still running.
        /// </summary>
        public void Start(int experimentCounter)
        {
            _experimentCounter = experimentCounter;
            _aborted = false;
            _thread = new Thread(Run) { IsBackground = true, Name = "Experiment " + ID };
            _thread.Start();
        }

        /// <summary>
        /// Stops the acquisition; no finished event follows.
        /// </summary>
        public void Abort()
        {
            // Repeat calls do nothing, so DeInit after Abort does not abort the imager twice.
            if (_aborted)
            {
                return;
            }
            _aborted = true;
            // The imager is told to stop only while a run is active; before Start, or after the
            // thread ends, only the flag is set.
            if (_imager != null && _thread != null && _thread.IsAlive)
            {
                _imager.AbortScan();
            }
        }

        public override string ToString()
        {
            return ID;
        }

        private void Run()
        {
            // Tile numbers are zero-based, so tile 4 of 10 reports (4+1)/10 = 0.5. A TileCount of
            // 0 sends no event, which avoids dividing by zero.
            EventHandler<TileScanEventArgs> tileScanned = (s, e) =>
            {
                var h = OnProgress;
                if (h != null && e.TileCount > 0) h(_experimentCounter, (e.CurrentTileNumber + 1) / (double)e.TileCount);
            };
            ImagerAcquisitionFinishedHandler acqFinished = () =>
            {
                var h = OnImageAcqFinished;
                if (h != null && !_aborted) h(ID);
            };
            // These handlers are removed in finally, so the next run's handlers do not pile up on
            // the same imager.
            _imager.OnTileScanned += tileScanned;
            _imager.OnImagerImageAcqFinished += acqFinished;
            List<ChannelData> channelDatas = null;
            bool handedOn = false;
            try
            {
                ImagerScanResult scan = _imager.DoScanArea();
                // Returns without any event; the finally block still unhooks the imager handlers.
                if (_aborted || scan == null || scan.ScannedImages == null)
                {
                    // aborted, or the imager reported its error
                    return;
                }
                List<CSVImage> images = scan.ScannedImages.ToList();
                var progress = OnProgress;
                // Reports the acquisition as complete (1.0) before analysis starts.
                if (progress != null) progress(_experimentCounter, 1.0);

                // Pixels per mm is the inverse of the first sensor's first resolution: a
                // resolution of 0.005 gives 200. The value is 0 when no hardware is present.
                double resPixPerMm = Globals.HalArrayReader != null ? 1.0 / Globals.HalArrayReader.ImageSensors[0].AvailableResolutions[0] : 0;
                var result = new SVExperimentResult(ID, _name);
                channelDatas = ChannelDataFactory.Create(images, _config.Channels, resPixPerMm);
                for (int ch = 0; ch < channelDatas.Count; ch++)
                {
                    // Channel ids are 1-based strings ("1", "2", ...), and result[ch] lines up
                    // with channelDatas[ch].
                    result.Add(new SVExperimentChannelResult(ID, _name, (ch + 1).ToString())
                    {
                        ProcessTime = DateTime.Now,
                        ChannelDescription = _config.Channels[ch].Description,
                        SystemImageResolutionPixPerMm = resPixPerMm,
                        ImageResolutionPixPerMm = resPixPerMm
                    });
                }
                if (_config.DoImageProcessing)
                {
                    new ExperimentExecution(_config).ProcessChannels(channelDatas, result, resPixPerMm);
                }
                // An abort during processing ends the run before anything is saved.
                if (_aborted)
                {
                    return;
                }
                SaveImages(channelDatas, result);
                SaveResults(result);

                var finished = OnFinished;
                if (finished != null)
                {
                    // Setting this hands ownership of the image buffers to the finished handler;
                    // otherwise finally disposes them.
                    handedOn = true;
                    finished(ID, result, channelDatas.Select(cd => cd.PreProcImg).ToList(), channelDatas.Select(cd => cd.Images).ToList());
                }
            }
            catch (Exception ex)
            {
                SVLogger.Error("SVExperiment2 " + ID, ex);
                var h = OnError;
                // Errors are logged always but reported only if the run was not aborted.
                if (h != null && !_aborted) h(ID, ex);
            }
            finally
            {
                if (!handedOn && channelDatas != null)
                {
                    // Frees the buffers on return, abort or exception whenever no handler took
                    // them.
                    DisposeImages(channelDatas.Select(cd => cd.Images));
                }
                _imager.OnTileScanned -= tileScanned;
                _imager.OnImagerImageAcqFinished -= acqFinished;
            }
        }

        /// <summary>
        /// Frees the images of image buffers (while they are valid: the buffers' finalizer must
        /// not meet images the GC has freed before).
        /// </summary>
        public static void DisposeImages(IEnumerable<SVImageBuffer> buffers)
        {
            // Null buffers are skipped.
            foreach (SVImageBuffer buffer in buffers.Where(b => b != null))
            {
                try
                {
                    buffer.Dispose();
                }
                catch (Exception ex)
                {
                    // If Dispose throws, the finalizer is suppressed so it cannot touch the images
                    // again later.
                    GC.SuppressFinalize(buffer);
                    SVLogger.Warn("SVExperiment2: image buffer", ex);
                }
            }
        }

        /// <summary>
        /// Each channel's pre-processed image as &lt;job&gt;_&lt;experiment&gt;_ChannelConfig&lt;n&gt;
        /// in the assay's image format; the file name goes into the channel's result.
        /// </summary>
        private void SaveImages(List<ChannelData> channelDatas, SVExperimentResult result)
        {
            eSVImageFileFormat format = _config.ImageFileFormat;
            // TIFF gives ".tif"; any other format uses its lower-case enum name as the extension.
            string extension = format == eSVImageFileFormat.TIFF ? ".tif" : "." + format.ToString().ToLowerInvariant();
            for (int ch = 0; ch < channelDatas.Count; ch++)
            {
                SVExperimentChannelResult channelResult = result[ch];
                // For job "J1", experiment "E2", channel "1" and TIFF, the name is
                // J1_E2_ChannelConfig1.tif.
                string fileName = _jobId + "_" + ID + "_ChannelConfig" + channelResult.ChannelID + extension;
                // Expects each channel's buffer to hold an image under the key "PREPROCESSED".
                channelDatas[ch].Images[eImages.PREPROCESSED.ToString()].SaveToFile(Path.Combine(_resultPath, fileName), format);
                channelResult.StoredImageFileName = fileName;
                // Records the file under the "Original" group as Image_1, next to
                // StoredImageFileName.
                channelResult.StoredImageFileNames["Original"] = new Dictionary<string, string> { { "Image_1", fileName } };
            }
        }

        /// <summary>
        /// Writes the experiment's result files (CSV and XML as the assay asks) into the result folder.
        /// </summary>
        public void SaveResults(SVExperimentResult result)
        {
            // CSV and XML files are written independently; an assay may ask for both or neither.
            if (_config.SaveResultAsCSVFile)
            {
                result.SaveToCSVFile(_jobId, _resultPath);
            }
            if (_config.SaveResultAsXmlFile)
            {
                result.SaveToXmlFile(_jobId, _resultPath);
            }
        }

        /// <summary>
        /// Analyses stored images again with the given assay configuration.
        /// </summary>
        public SVExperimentResult ReAnalyzeAll(List<ImagePlus> images, double resPixPerMm, SVExperimentConfig config)
        {
            // Builds a fresh result with this experiment's id and name. No images are saved and no
            // events are raised.
            var result = new SVExperimentResult(ID, _name);
            new ExperimentExecution(config).ReAnalyzeAll(images, resPixPerMm, config.Channels, result);
            return result;
        }
    }
}
