/*
 * Adapts an IReader device and its SystemConfig to the remote arrayreader interface. The
 * constructor subscribes to the reader's init-done and tray events. StartInit, StartLoadSample and
 * StartUnloadSample only trigger the device and return; their outcome reaches callers later
 * through the matching Start...Done events, raised by the handlers. Those handlers also update the
 * initialized flag and IsSampleLoaded. StartShutdown instead raises its done event right after
 * DeInit returns. Dispose detaches the handlers, aborts any scan and closes the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;

using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.AR.Remote.Base;

using CYVELIA.SVReader;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.AR.Remote.Server
{
    sealed class ArrayreaderRemote : IArrayreaderRemote, IDisposable
    {
        /// <summary>
        /// Guards Dispose so that detaching, aborting and closing run at most once.
        /// </summary>
        private bool _disposed;
        private readonly IReader _reader;
        private readonly SystemConfig _readerConfig;
        /// <summary>
        /// Set by the init-done handler rather than by StartInit, so VersionInfo works only after
        /// the reader reports that init is done.
        /// </summary>
        private bool _isInitialized;

        public event Action<AsyncStatus> StartUnloadSampleDone;
        public event Action<AsyncStatus> StartLoadSampleDone;
        public event Action<AsyncStatus> StartInitDone;
        public event Action<AsyncStatus> StartShutdownDone;

        public ArrayreaderRemote(IReader reader, SystemConfig readerConfig)
        {
            _reader = reader;
            _readerConfig = readerConfig;
            _reader.OnInitDoneEx += ReaderOnOnInitDone;
            _reader.OnTrayOpened += ReaderOnTrayOpened;
            _reader.OnTrayClosed += ReaderOnTrayClosed;
        }

        ~ArrayreaderRemote()
        {
            // From the finalizer only the flag is set; the reader is not touched.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                // Handlers are detached before the reader is aborted and closed, so later reader
                // events no longer reach this object.
                _reader.OnInitDoneEx -= ReaderOnOnInitDone;
                _reader.OnTrayOpened -= ReaderOnTrayOpened;
                _reader.OnTrayClosed -= ReaderOnTrayClosed;
                _reader.AbortScan();
                _reader.Close();
            }

            _disposed = true;
        }

        public InstrumentStatus CurInstrumentStatus
        {
            get
            {
                try
                {
                    // The reader state is cast directly, so its numeric values have to line up
                    // with InstrumentStatus.
                    return (InstrumentStatus)_reader.GetInstrumentState();
                }
                catch (Exception e)
                {
                    throw new ServerSideException(e.Message, e.StackTrace);
                }
            }
        }

        public Dictionary<string, string> VersionInfo
        {
            get
            {
                if (!_isInitialized)
                    throw new Exception("Reader not initialized. Call StartInit() first.");

                var versions = new Dictionary<string, string>();
                var readerVersions = _reader.GetVersionInfo();
                // HAL versions are included only when the reader returns versions. A component
                // that both lists name (the reader core also lists the HAL's) is listed once.
                if (readerVersions != null)
                {
                    // HAL entries are written first and reader entries after, so for a shared
                    // component name the reader's version overwrites the HAL's.
                    foreach (var halVersion in _reader.HalDeviceControl.ReaderHal.VersionInfo)
                        versions[halVersion.Component] = halVersion.Version;

                    foreach (var readerVersion in readerVersions)
                        versions[readerVersion.Component] = readerVersion.Version;
                }

                return versions;
            }
        }

        public Dictionary<string, string> SystemFolders
        {
            get
            {
                // Each key is the last folder name of its path, so a path ending in "Results" gets
                // the key "Results"; two paths with the same last folder name make the initializer
                // throw ArgumentException.
                var folders = new Dictionary<string, string>
                                  {
                                      {new DirectoryInfo(_readerConfig.PlateHolderPath).Name, _readerConfig.PlateHolderPath},
                                      {new DirectoryInfo(_readerConfig.RackPath).Name, _readerConfig.RackPath},
                                      {new DirectoryInfo(_readerConfig.ExperimentPath).Name, _readerConfig.ExperimentPath},
                                      {new DirectoryInfo(_readerConfig.ResultsDestPath).Name, _readerConfig.ResultsDestPath}
                                  };
                return folders;
            }
        }

        public string InstrumentId
        {
            get { return _reader.GetSerialNo(); }
        }

        public void StartInit()
        {
            try
            {
                // DeInit runs before Start, so calling StartInit again re-initializes the reader;
                // completion arrives through ReaderOnOnInitDone.
                _reader.DeInit(true);
                _reader.Start(false);
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }
        }

        public void StartShutdown()
        {
            // The done event is raised synchronously, on the caller's thread, with a default
            // AsyncStatus.
            _reader.DeInit(true);
            if (StartShutdownDone != null)
                StartShutdownDone(new AsyncStatus());
        }

        public void StartUnloadSample()
        {
            _reader.OpenTray();
        }

        public void StartLoadSample()
        {
            _reader.CloseTray();
        }

        /// <summary>
        /// Changed only by the tray handlers; it stays false until the first tray-closed event.
        /// </summary>
        public bool IsSampleLoaded { get; private set; }

        private void ReaderOnOnInitDone(Exception err)
        {
            // Set even when err carries a failure, because the flag records that init has
            // finished.
            _isInitialized = true;
            if (StartInitDone != null)
            {
                // A null error or one with an empty message counts as success; any other message
                // is passed on as a ServerSideException in the status.
                Exception error = err == null || err.Message == ""
                                      ? null
                                      : new ServerSideException(err.Message, err.StackTrace);
                StartInitDone(new AsyncStatus(error));
            }
        }

        private void ReaderOnTrayOpened()
        {
            IsSampleLoaded = false;
            if (StartUnloadSampleDone != null)
                StartUnloadSampleDone(new AsyncStatus());
        }

        private void ReaderOnTrayClosed()
        {
            IsSampleLoaded = true;
            if (StartLoadSampleDone != null)
                StartLoadSampleDone(new AsyncStatus());
        }
    }
}
