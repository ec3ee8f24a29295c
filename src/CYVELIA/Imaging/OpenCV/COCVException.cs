/*
 * Exception type the OpenCV wrappers throw. It passes an error number and message to the
 * SVException base, and the wrappers here raise it with number -1 for unsupported modes. Release
 * and Cleanup do no work, so neither the finalizer nor Dispose frees anything.
 */
using System;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV
{
    public class COCVException : SVException, IDisposable
    {
        public COCVException(int ErrNo, String ErrMsg)
            : base(ErrNo, ErrMsg)
        {
        }
        public COCVException()
        {
        }
        private void Release()
        {
        }
        private void Cleanup()
        {
        }
        ~COCVException()
        {
            Cleanup();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Release();
            }
            else
            {
                Cleanup();
            }
        }

        /// <summary> <!-- Dispose -->
        /// リソースを破棄します。
        /// <remarks> 
        /// IDisposableの実装は基本的全てこれ
        /// </remarks>
        /// </summary> <!-- Dispose -->
        public sealed override void Dispose()
        {
            this.Dispose(true);
            // After Dispose(true), SuppressFinalize keeps the finalizer from calling Cleanup
            // again.
            GC.SuppressFinalize(this);
        }
    }
}
