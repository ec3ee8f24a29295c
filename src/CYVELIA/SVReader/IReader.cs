/*
 * Declares what the rest of the program uses of the reader: calls that start init, shutdown, tray
 * moves and scans, and events that report their end. Most events come in a plain form and an Ex
 * form whose delegate carries an Exception.
 */
using System;
using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.HalPipeInterface.Arrayreader;
using CYVELIA.SVReader.Modes.Scan;

namespace CYVELIA.SVReader
{
    public delegate void StartupFinishedHandlerEx(Exception error);
    public delegate void ShutdownCompletedHandler();
    public delegate void ShutdownCompletedHandlerEx(Exception error);
    public delegate void TrayActionHandler();
    public delegate void TrayActionHandlerEx(Exception error);
    /// <summary>
    /// A finished scan is reported either as an error plus the result XML text, or as an
    /// SVScanJobResult object.
    /// </summary>
    public delegate void ScanDoneHandlerEx(Exception error, string scanResultXml);
    public delegate void ScanDoneResultHandler(SVScanJobResult result);
    public delegate void ExperimentDoneHandler(string experimentId, bool succeeded, string experimentResultXml, double progress);
    public delegate void ScanAbortedHandler();
    /// <summary>
    /// Callers may leave out the exception and the title; both default to null.
    /// </summary>
    public delegate void ErrorHandler(int errorId, string errorText, Exception error = null, string title = null);

    /// <summary>
    /// The reader as the main window, the application controller and the remote control see it.
    /// Init, shutdown, tray moves and scans start here and end with their events.
    /// </summary>
    public interface IReader
    {
        event StartupFinishedHandlerEx OnInitDoneEx;
        event ShutdownCompletedHandler OnShutdownCompleted;
        event ShutdownCompletedHandlerEx OnShutdownCompletedEx;
        event TrayActionHandler OnTrayOpened;
        event TrayActionHandler OnTrayClosed;
        event TrayActionHandlerEx OnTrayOpenedEx;
        event TrayActionHandlerEx OnTrayClosedEx;
        event ScanDoneHandlerEx OnScanDoneEx;
        event ScanDoneResultHandler OnScanDoneResult;
        event ExperimentDoneHandler OnExperimentDone;
        event ScanAbortedHandler OnScanAborted;
        event ErrorHandler OnError;

        void Start(bool wait);
        void DeInit(bool wait);
        void Close();
        void OpenTray();
        void CloseTray();
        void AbortScan();
        /// <summary>
        /// One overload starts a named scan job; the other builds the scan from a rack, its
        /// positions, a mount id and a map of experiments.
        /// </summary>
        void StartScan(string jobId, string scanJobName, string destFolder);
        void StartScan(string jobId, string rack, string[] positions, int mountId, Dictionary<string, string> experiments, string destFolder);
        List<VersionInfo> GetVersionInfo();
        string GetSerialNo();
        Controller.SVReader.InstrumentState GetInstrumentState();
        bool RequestControl();
        void ReleaseControl();
        /// <summary>
        /// Exposes the concrete HAL device control type, not IDeviceControl.
        /// </summary>
        HalDeviceControl HalDeviceControl { get; }
    }
}
