/*
 * Wraps a TIFF handle kept in m_hTIFF as a uint, where 0 means no handle. The handle is released
 * through TIFFClose from Close, Dispose or the finalizer. Each of these checks for 0, closes the
 * handle and then resets it to 0, so once the handle has been closed, a later call on the same
 * thread does nothing.
 */
using CYVELIA;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace CYVELIA.Imaging
{
    public partial class SVTIFFReader : IDisposable
    {
        /// <summary>
        /// Non-zero only while a TIFF handle is held; every close path resets it to 0.
        /// </summary>
        protected uint m_hTIFF;

        protected int m_LastReadScanLine;

        ~SVTIFFReader()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Does the same check, close and reset as Close.
        /// </summary>
        private unsafe void DisposeHandle()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFReader.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        private unsafe void FinalizeHandle()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFReader.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        /// <summary>
        /// Lets a caller release the file before disposal; a later Dispose then sees 0 and skips
        /// TIFFClose.
        /// </summary>
        public unsafe void Close()
        {
            uint num = this.m_hTIFF;
            if (num != 0)
            {
                SVTIFFReader.TIFFClose(num);
            }
            this.m_hTIFF = 0;
        }

        /// <summary>
        /// The finalizer path goes through FinalizeHandle, and the explicit path inlines the same
        /// steps, so both do the same thing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (!bDisposing)
            {
                this.FinalizeHandle();
            }
            else
            {
                uint num2 = this.m_hTIFF;
                if (num2 != 0)
                {
                    SVTIFFReader.TIFFClose(num2);
                }
                this.m_hTIFF = 0;
            }
        }

        [SecuritySafeCritical]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
