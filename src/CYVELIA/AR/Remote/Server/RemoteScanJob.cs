/*
 * Gives remote access to one scan job's files under the results folder. The constructor fixes
 * DestFolder and rejects job IDs that leave the results root, and later lookups are checked
 * against DestFolder. GetResult turns a result XML into a map from experiment ID to channel ID to
 * stored image names and also returns the raw XML. At most one image is held open in _image, and
 * opening another one disposes the previous one.
 */
using System;
using System.IO;
using CYVELIA.AR.Remote.Base;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;


namespace CYVELIA.AR.Remote.Server
{
    partial class RemoteScanJob : IDisposable
    {
        private readonly string _jobId;
        private CSVImage _image;
        private bool _disposed;

        /// <summary>
        /// Path.Combine returns jobId alone when it is rooted, and ".." segments can climb out of
        /// the root. The check below catches both.
        /// </summary>
        public RemoteScanJob(string jobId, SystemConfig systemConfig)
        {
            _jobId = jobId;
            DestFolder = Path.Combine(systemConfig.ResultsDestPath, _jobId);
            if (!IsWithinFolder(systemConfig.ResultsDestPath, DestFolder))
                throw new ArgumentException("Invalid jobId", "jobId");
        }

        private static bool IsWithinFolder(string baseFolder, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_image != null)
                    _image.Dispose();

                _disposed = true;
            }
        }

        public string ScanJobName { get { return "Remote"; } }
        public string DestFolder { get; private set; }
        public string ScanJobId { get { return _jobId; } }

        /// <summary>
        /// The XmlDocument is loaded with external resolution off and kept for OuterXml and for the
        /// fallback. SVScanJobResult parses the same file separately.
        /// </summary>
        public ScanResult GetResult(string resultId)
        {
            var file = DestFolder;
            file = Path.Combine(file, resultId + ".xml");
            if (!IsWithinFolder(DestFolder, file))
                throw new Exception("Invalid resultId");
            var result = new System.Xml.XmlDocument();
            result.XmlResolver = null;
            result.Load(file);

            var sjResult = new SVScanJobResult("", "", DateTime.Now);
            sjResult.ReadHeaderFromXML(file);
            sjResult.ReadExperimentsFromXML(file);
            var expResults = sjResult.ExperimentResults;
            // A file that lists no experiments is read as a single experiment taken from the
            // document's root element.
            if (expResults.Count == 0)
            {
                using (var reader = new System.Xml.XmlTextReader(file))
                {
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                    reader.MoveToContent();
                    var expResult = new SVExperimentResult("","");
                    expResult.ReadFromXml(result, result.DocumentElement);
                    expResults.Add(expResult);
                }
            }
            var data = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string,
                                                                  System.Collections.Generic.Dictionary<string,
                                                                  System.Collections.Generic.Dictionary<string, string>>>>();

            // Dictionary.Add throws on a repeated experiment ID, or on a repeated channel ID
            // within one experiment. Example: experiment "E1" with channels "C1" and "C2" yields
            // data["E1"]["C1"] and data["E1"]["C2"].
            foreach (var res in expResults)
            {
                var r = res as SVExperimentResult;
                var dict = new System.Collections.Generic.Dictionary<string,
                                              System.Collections.Generic.Dictionary<string,
                                              System.Collections.Generic.Dictionary<string, string>>>();
                for (var i = 0; i < r.Count(); i++)
                    dict.Add(r[i].ChannelID, r[i].StoredImageFileNames);
                data.Add(r.ExperimentID, dict);
            }

            return new ScanResult(sjResult.ScanJobID, data, result.OuterXml);
        }


        /// <summary>
        /// imageID is relative to DestFolder. A path outside it and a missing file raise the same
        /// exception.
        /// </summary>
        public ImageInfo OpenImage(string imageID)
        {
            var folder = DestFolder;
            var file = Path.Combine(folder, imageID);
            if (!IsWithinFolder(folder, file))
                throw new Exception("Invalid imageID");
            if (!File.Exists(file))
                throw new Exception("Invalid imageID");
            if (_image != null) // image already opened
                _image.Dispose();

            _image = CSVImageFactory.Create();
            _image.Create(file);

            CSVImageHeader header = _image.GetImageHeader();
            return new ImageInfo(header.WidthPix, header.HeightPix, header.NofBitsPerPixel, 0d);
        }

        public void CloseImage()
        {
            if (_image != null)
                _image.Dispose();
        }

        /// <summary>
        /// Reads the whole image by passing origin 0,0 and the full width and height to the region
        /// overload.
        /// </summary>
        public byte[] GetImageData()
        {
            if (_image==null)
                throw new Exception("Image is null");
            var header = _image.GetImageHeader();
            return GetImageData(0,0, header.WidthPix, header.HeightPix);

        }

        /// <summary>
        /// Disposes the open image before DestFolder is processed, so this object no longer holds
        /// it.
        /// </summary>
        public void Cleanup()
        {
            if (_image != null)
                _image.Dispose();

            DataLayer2.SetupEmptyDirectory(DestFolder);
            DataLayer2.RemoveDirectoryRecursive(DestFolder, "tiles");
        }

    }
}
