/*
 * Owns a pointer to a _CrtMemState block and frees it with Module1.delete on every disposal path:
 * directly in Dispose(true), and through Cleanup from the finalizer. Dump does nothing.
 */
using System;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;


namespace SVImagingOpenCV
{
    public class MemoryState :  IDisposable
    {
        private  unsafe _CrtMemState*  _state;

        unsafe private void Release()
        {
            Module1.delete(_state);
        }

		unsafe private void Cleanup()
		{
            Module1.delete(_state);
		}
		
        unsafe ~MemoryState ()
		{
            Cleanup();
		}

	public void Dump()
		{ ; }

        [HandleProcessCorruptedStateExceptions]
        protected virtual // : IDisposableの実装は基本的全てこれ
            unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The pointer is set to null after freeing so the field keeps no freed address.
                // SuppressFinalize in Dispose() then stops the finalizer from freeing it again.
                Module1.delete(_state);
                _state = null;
            }                
            else
            {
                Cleanup();
            }
        }
        /// <summary>  
        /// リソースを破棄します。
        /// </summary>
        public  void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
