/*
 * Holds a native distortion-correction handle in m_hAlgo and applies it to a source and
 * destination image through Run. Explicit disposal and the finalizer both release the handle
 * through Destroy.
 */
using System;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO.LORROLIOManaged;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;

namespace CYVELIA.LORROLIO
{
	public class CSVIPDistortionCorr : IDisposable
	{
		public unsafe CSVIPDistortionCorr()
		{
			m_hAlgo = null;
		}

		~CSVIPDistortionCorr()
		{
			Dispose(false);
		}

		private void Destructor()
		{
			Destroy();
		}

		unsafe private void Destroy()
		{
			int retVal;
			var hAlgo = m_hAlgo;
			if (hAlgo != null)
			{
				retVal = Module1.SVIP_DeInitDistortionCorr(hAlgo);
				if (retVal != 1)
				{
					throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
				}
				// The handle is cleared only after a successful release, so a repeat Destroy does
				// nothing; a failed release throws and leaves the handle set.
				m_hAlgo = null;
			}
		}

		unsafe public void Run(CSVImage srcImg, CSVImage dstImage)
		{
			int retVal = Module1.SVIP_DoDistortionCorr(m_hAlgo, srcImg.GetHandle(), dstImage.GetHandle());
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		unsafe private void* m_hAlgo;

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// Both branches call Destroy, so cleanup is the same whether disposal is explicit or
			// comes from the finalizer.
			if (disposing)
			{
				Destroy();
			}
			else
			{
				Destroy();
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
