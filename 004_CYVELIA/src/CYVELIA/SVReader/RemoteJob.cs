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
            destFolder = Path.Combine(destFolder, m_jobId + ".xml");
            xmlDoc.Load(destFolder);
            return xmlDoc;
        }

        public void GetImageInfo(string imageID, out int width, out int height, out int bitdepth)
        {
            var destFolder = DestFolder;
            var filename = Path.Combine(destFolder, imageID);
            if (!File.Exists(filename))
                throw new Exception("Invalid imageID");
            var img = new CSVImage();
            img.Create(filename);
            var hdr = img.GetImageHeader();
            width = (int)hdr.WidthPix;
            height = (int)hdr.HeightPix;
            bitdepth = (int)hdr.NofBitsPerPixel;
        }

        public void Cleanup()
        {
            DataLayer2.SetupEmptyDirectory(DestFolder);
            DataLayer2.RemoveDirectoryRecursive(DestFolder);
        }
    }
}
