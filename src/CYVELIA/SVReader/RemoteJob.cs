/*
 * Gives access to the result files of one remotely started scan job. All of them live in a folder
 * named after a job ID, generated with the "Remote_" prefix inside the configured results path.
 * The result XML and the images are looked up by file name inside that folder. Between
 * GetImageData calls one image at a time stays open, tracked by the pair m_image and m_imageId, so
 * reading an image tile by tile does not reopen it. ReleaseImage and Cleanup close it again.
 */
using System;
using System.IO;
using System.Xml;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader
{
    internal class RemoteJob
    {
        private readonly string m_jobId;

        // setup scan results for this scan job
        public RemoteJob(SystemConfig systemConfig)
        {
            // build job direcotry name
            m_jobId = systemConfig.GenerateScanJobId("Remote_");
                
            // build destination directory-name
            DestFolder = Path.Combine(systemConfig.ResultsDestPath, m_jobId);
        }

        public string ScanJobName { get { return "Remote"; } }
        public string DestFolder { get; private set; }
        public string ScanJobId { get { return m_jobId; } }

        public XmlDocument GetResult()
        {
            var xmlDoc = new XmlDocument();
            var destFolder = DestFolder;
            // The result document is named after the job ID itself, directly inside the job
            // folder.
            destFolder = Path.Combine(destFolder, m_jobId + ".xml");
            xmlDoc.Load(destFolder);
            return xmlDoc;
        }

        public void GetImageInfo(string imageID, out int width, out int height, out int bitdepth)
        {
            var destFolder = DestFolder;
            var filename = Path.Combine(destFolder, imageID);
            // imageID is joined to the folder as a relative name, and a missing file throws before
            // any image is created.
            if (!File.Exists(filename))
                throw new Exception("Invalid imageID");
            var img = new CSVImage();
            img.Create(filename);
            var hdr = img.GetImageHeader();
            width = (int)hdr.WidthPix;
            height = (int)hdr.HeightPix;
            bitdepth = (int)hdr.NofBitsPerPixel;
        }

        /// <summary>
        /// The pixels of a rectangle of a result image, row after row (NofBitsPerPixel/8 bytes a
        /// pixel). The image stays open for further calls until one asks to release it.
        /// </summary>
        public byte[] GetImageData(string imageID, int offsetX, int offsetY, int width, int height, bool releaseData)
        {
            try
            {
                // Opens a file only when nothing is open or a different ID is requested; the
                // previous image is released first, so at most one stays open.
                if (m_image == null || m_imageId != imageID)
                {
                    ReleaseImage();
                    var filename = Path.Combine(DestFolder, imageID);
                    if (!File.Exists(filename))
                        throw new Exception("Invalid imageID");
                    m_image = new CSVImage();
                    m_image.Create(filename);
                    m_imageId = imageID;
                }
                return CYVELIA.AR.Remote.Server.RemoteScanJob.GetRawData(m_image, (uint)offsetX, (uint)offsetY, (uint)width, (uint)height);
            }
            finally
            {
                // Runs after a successful read and after a failure alike, so releaseData=true
                // closes the image either way.
                if (releaseData)
                    ReleaseImage();
            }
        }

        private void ReleaseImage()
        {
            if (m_image != null)
                m_image.Dispose();
            m_image = null;
            m_imageId = null;
        }

        private CSVImage m_image;
        private string m_imageId;

        public void Cleanup()
        {
            // Any open image is released first; then the job folder is emptied and removed.
            ReleaseImage();
            DataLayer2.SetupEmptyDirectory(DestFolder);
            DataLayer2.RemoveDirectoryRecursive(DestFolder);
        }
    }
}
