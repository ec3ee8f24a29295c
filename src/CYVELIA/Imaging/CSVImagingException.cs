/*
 * Exception type for imaging errors that carries an error number and message through its
 * SVException base and adds an IDisposable pattern whose release steps do no work.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging {
  public class CSVImagingException : SVException, IDisposable {
    public CSVImagingException(int ErrNo, string ErrMsg) : base(ErrNo, ErrMsg) { }

    public CSVImagingException() : base() { }


    #region IDisposable Members
    private void ReleaseManaged() {
    }

    private void ReleaseUnmanaged() {
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        ReleaseManaged();
      }
      else {
        ReleaseUnmanaged();
      }
    }

    /// <summary>
    /// Dispose(true) runs the empty ReleaseManaged step, then SuppressFinalize keeps the runtime
    /// from finalizing this object.
    /// </summary>
    public sealed override void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members
  }
}
