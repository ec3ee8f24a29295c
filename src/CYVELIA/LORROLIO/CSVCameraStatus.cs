/*
 * Immutable snapshot of camera state and grab counters: the constructor fills every field once and
 * the properties only read them. Dispose releases nothing, so the type can sit in a using block at
 * no cost.
 */
using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO
{
	public class CSVCameraStatus : System.IDisposable
	{
		public CSVCameraStatus(int dwCameraStatus, uint dwGrabNofPendingImages, uint dwGrabNofLostImages, ulong llGrabCounter, double dFPS, int lLastError)
		{
			// The int is cast to eSVCameraStatus without validation, so an undefined code is kept
			// as its numeric value.
			this.m_CameraStatus = (eSVCameraStatus) dwCameraStatus;
			this.m_uiGrabNofPendingImages = dwGrabNofPendingImages;
			this.m_uiGrabNofLostImages = dwGrabNofLostImages;
			this.m_ullGrabCounter = llGrabCounter;
			this.m_dFPS = dFPS;
			this.m_iLastError = lLastError;
		}

		private eSVCameraStatus m_CameraStatus;
		private uint m_uiGrabNofPendingImages;
		private uint m_uiGrabNofLostImages;
		private ulong m_ullGrabCounter;
		private double m_dFPS;
		private int m_iLastError;
		
		public eSVCameraStatus Status
		{
			get
			{
				return this.m_CameraStatus;
			}
		}

		public uint GrabNofPendingImages
		{
			get
			{
				return this.m_uiGrabNofPendingImages;
			}
		}

		public uint GrabNofLostImages
		{
			get
			{
				return this.m_uiGrabNofLostImages;
			}
		}

		public ulong GrabCounter
		{
			get
			{
				return this.m_ullGrabCounter;
			}
		}

		public double FPS
		{
			get
			{
				return this.m_dFPS;
			}
		}

        public int LastError
		{
			get
			{
				return this.m_iLastError;
			}
		}
		
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
		}
		
		public void  Dispose()
		{
			this.Dispose( true);
			System.GC.SuppressFinalize(this);
		}
		
		private void  DisposeManaged()
		{
		}
	}
}
