/*
 * Event arguments for one captured frame: its ID, timestamp and image header, set when CSVCamera
 * builds the object from native frame info and read only afterwards. The ID is what
 * CSVCamera.GetImage uses to fetch the pixels.
 */
using System.Runtime.InteropServices;
using System;

namespace CYVELIA.LORROLIO
{
	public partial class CSVEventFrameCaptured : System.EventArgs, System.IDisposable
	{
		private long m_llFrameID;
		private ulong m_ullTimeStamp;
        private CSVImageHeader m_ImageHeader;
		
		public long FrameID
		{
			get
			{
				return this.m_llFrameID;
			}
		}

		public ulong TimeStamp
		{
			get
			{
				return this.m_ullTimeStamp;
			}
		}
		
		public CSVImageHeader ImageHeader
		{
			get
			{
				return this.m_ImageHeader;
			}
		}
		
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
		{
			if (disposeManagedResources)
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
	}
}
