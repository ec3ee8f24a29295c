/*
 * Holds no image operations of its own. The private constructor keeps code outside the class from
 * creating instances, and Cleanup and both Dispose methods do no work.
 */
using System;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV {
    /// <summary> <!-- SVFrequency -->
    /// Frequencyのラッピングのクラスです。
    /// </summary> <!-- SVFrequency -->
    public class SVFrequency : IDisposable
    {
        private SVFrequency() /*外から生成できなくしている*/
        {
        }
        private void Cleanup()
        {
        }

protected virtual //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
{
}

        /// <summary> <!-- Dispose -->
        /// リソースを破棄します。
        /// <remarks> 
        /// IDisposableの実装は基本的全てこれ
        /// </remarks>
        /// </summary> <!-- Dispose -->
public void Dispose()
{
    // Dispose(true) does nothing here, so SuppressFinalize only removes the object from
    // finalization.
    Dispose(true);
    GC.SuppressFinalize(this);
}
}
}
