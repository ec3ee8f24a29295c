/*
 * Serializable types that carry scan results to remote clients: the stored ScanResult fetched by
 * id, and the payloads of the events of a running scan or reanalysis. Each event payload holds an
 * AsyncStatus whose Exception is null on success, so a client tests that before it reads the rest.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.AR.Remote.Base
{
    /// <summary>
    /// The stored result of a scan job: image ids by experiment, channel, image type and name,
    /// and the result XML.
    /// </summary>
    [Serializable]
    public class ScanResult
    {
        public ScanResult(string scanJobId,
            Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>> scanImageIds,
            string resultXml)
        {
            ScanJobId = scanJobId;
            ScanImageIds = scanImageIds;
            ResultXml = resultXml;
        }

        public string ScanJobId { get; private set; }
        public Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>> ScanImageIds { get; private set; }
        public string ResultXml { get; private set; }
    }

    /// <summary>
    /// Payload of ScanFinished, raised once per scan; WasAborted tells a scan ended by AbortScan
    /// from one that ran to its end.
    /// </summary>
    [Serializable]
    public class ScanFinishedResult
    {
        public AsyncStatus Status { get; set; }
        public bool WasAborted { get; set; }
        public string ResultId { get; set; }
    }

    /// <summary>
    /// Payload of ScanPositionFinished, one per scan position as it completes.
    /// </summary>
    [Serializable]
    public class ScanPositionResult
    {
        public string ScanPosId { get; set; }
        public AsyncStatus Status { get; set; }
        public string ResultId { get; set; }
        /// <summary>
        /// 0..100.
        /// </summary>
        public int Progress { get; set; }
    }

    /// <summary>
    /// Payload of the reanalysis progress callback, which LibraryModeFacade delivers to the client
    /// on the relay thread.
    /// </summary>
    [Serializable]
    public class ReanalyzeResult
    {
        public string WellId { get; set; }
        public int Progress { get; set; }
        public AsyncStatus Status { get; set; }
    }
}
