using System;
using System.Collections.Generic;

namespace CYVELIA.AR.Remote.Base.Interfaces
{
    /// <summary>
    /// The instrument as the server offers it to remote clients. The Start* calls return at once;
    /// completion comes through the matching *Done event.
    /// </summary>
    public interface IArrayreaderRemote : IDisposable
    {
        event Action<AsyncStatus> StartUnloadSampleDone;
        event Action<AsyncStatus> StartLoadSampleDone;
        event Action<AsyncStatus> StartInitDone;
        event Action<AsyncStatus> StartShutdownDone;

        InstrumentStatus CurInstrumentStatus { get; }
        Dictionary<string, string> VersionInfo { get; }
        Dictionary<string, string> SystemFolders { get; }
        string InstrumentId { get; }
        bool IsSampleLoaded { get; }

        void StartInit();
        void StartShutdown();
        void StartUnloadSample();
        void StartLoadSample();
    }

    /// <summary>
    /// A mode of the server; one runs at a time, between Start and Stop.
    /// </summary>
    public interface IModeRemote : IDisposable
    {
        void Start();
        void Stop();
    }
}
