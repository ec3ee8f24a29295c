/*
 * Defines a scan job and the delegates for its events. The job can be started, stopped, aborted
 * and deinitialised, and DestFolder exposes its folder.
 */
using System;
using System.Collections.Generic;


namespace CYVELIA.SVReader.Interfaces
{
    public delegate void ScanJobProgress(double progress);
    public delegate void ScanJobAbortedHandler(string jobID);
    public delegate void ScanJobIntermediateResultHandler(string jobID, double progress, ExperimentResult experimentResult, List<Imaging.SVImageBuffer> imageBuffers);
    public delegate void ScanJobErrorHandler(string jobID, Exception err);
    public delegate void ScanJobFinishedHandler(string jobID, Modes.Scan.SVScanJobResult scanJobResult);

    public interface IScanJob
    {
        /// <summary>
        /// Every overload takes a data layer, job ID and destination folder. This one takes only
        /// the scan job name besides these.
        /// </summary>
        void Init(DataLayer.DataLayer2 datalayer, string jobID, string scanJobName, String destFolder);
        /// <summary>
        /// Adds scan positions and a plate holder mount id to the scan job name.
        /// </summary>
        void Init(DataLayer.DataLayer2 datalayer, string jobID, string scanJobName, string[] scanPositions, int plateHolderMountId, String destFolder);
        /// <summary>
        /// Takes a rack in place of the scan job name, plus scan positions, a plate holder mount id
        /// and a string-to-string map of experiments.
        /// </summary>
        void Init(DataLayer.DataLayer2 datalayer, string jobID, string rack, string[] scanPositions, int plateHolderMountId, Dictionary<string, string> aExperiments, String destFolder);

        void DeInit();

        void Start();
        void Abort();
        void Stop();

        /// <summary>
        /// Abort, intermediate result, error and finish events carry the job ID. Plain progress
        /// carries only a value.
        /// </summary>
        event ScanJobAbortedHandler OnScanJobAborted;
        event ScanJobProgress OnScanJobProgress;
        event ScanJobIntermediateResultHandler OnScanJobIntermediateResult;
        event ScanJobErrorHandler OnScanJobError;
        event ScanJobFinishedHandler OnScanJobFinished;        

        String DestFolder {get; }
    }
}
