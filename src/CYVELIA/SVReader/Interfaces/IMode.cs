/*
 * Defines a disposable mode that starts with parameters and a GUI control, can be aborted, reports
 * abort, finish or error through events, and exposes GUIType.
 */
using System;
using System.Windows.Forms;

using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Interfaces
{
    public interface IMode : IDisposable
    {
        event EventHandler<ModeAbortedEventArgs> OnAborted;
        event EventHandler<ModeFinishedEventArgs> OnFinished;
        event EventHandler<ModeErrorEventArgs> OnError;

        void Start(ModeParams modeParams, Control GUI);

        void Abort();

        Type GUIType  { get; }
    }
}
