using System;
using System.Runtime.InteropServices;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;
namespace CYVELIA.Imaging.OpenCV
{
    /// <summary>
    /// Only a private constructor and Dispose are here, so no instance can be created outside the
    /// class.
    /// </summary>
    public class SVStatistics : IDisposable
    {
        #region Constructors

        private SVStatistics()
        {
        }

        #endregion

        #region Deconstructor

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods



        #endregion

    }

}
