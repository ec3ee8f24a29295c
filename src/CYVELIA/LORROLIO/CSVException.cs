/*
 * Exception carrying a native status code and its text; the text also goes to the base class, so
 * Message and GetErrorText return the same string. Dispose releases nothing.
 */
using System.Runtime.InteropServices;
using System;

namespace CYVELIA.LORROLIO
{
	public class CSVException : System.Exception, System.IDisposable
	{
		protected int m_lErrorCode;
		protected string m_strError;

		public CSVException(int lErrorCode, string strError) : base (strError)
		{
			this.m_lErrorCode = lErrorCode;
			this.m_strError = strError;
		}

		public int GetErrorCode()
		{
			return this.m_lErrorCode;
		}

		public string GetErrorText()
		{
			return this.m_strError;
		}

		#region Disposing
		
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
		}
		
		public void  Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		private void  DisposeManaged()
		{
		}
		#endregion
	}
}
