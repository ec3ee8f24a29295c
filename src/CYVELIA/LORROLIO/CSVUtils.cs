/*
 * Protected constructor and no-op dispose; the class is reached through static calls such as
 * CSVUtils.FormatErrorString.
 */
using System.Runtime.InteropServices;
using System;

namespace CYVELIA.LORROLIO
{
	public partial class CSVUtils : System.IDisposable
	{
		protected CSVUtils()
		{
		}
		#region Disposing

		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		
		public void  Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
}
