/*
 * Wraps the native camera API. The constructor initialises the library and creates one managed
 * frame-capture delegate. Open obtains a native camera handle, registers that delegate for frames
 * and stores the device data, and later calls go through the handle in m_hCamera, where 0 means
 * closed. Native results other than SVSTATUS_NO_ERROR become a CSVException in Check. Capabilities
 * pass through CSVCameraCapFactory, which turns native structs into managed objects and back and
 * releases the structs afterwards.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// Camera members over the native camera calls: open/close with the frame callback, capabilities,
	/// status and device info.
	/// </summary>
	public partial class CSVCamera
	{
		public unsafe CSVCamera()
		{
			Check(Module1.SVCAM_InitLibrary());
			this.m_capCurrentDictionary = new Dictionary<int, Object>();
			this.m_APIVersion = 1;
			// One delegate instance is created per object and reused by every later Open.
			this.m_FrameCapturedCBHandlerV1 = new SVAPICapturedCBHandlerV1(this.OnNextFrameCapured);
		}

		~CSVCamera()
		{
			this.Dispose(false);
		}

		private static void Check(int lErrorRes)
		{
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}

		private void CheckOpen()
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
		}

		/// <summary>
		/// Opens the device (closing a camera opened before) and raises EvOpened. The property file
		/// may be empty.
		/// </summary>
		public virtual unsafe void Open(CSVDeviceInfo DevInfo, string strPropertyFile)
		{
			if (this.IsOpen())
			{
				this.Close();
			}
			// The dictionary is replaced before the native open, so it starts empty for each
			// device opened.
			this.m_capCurrentDictionary = new Dictionary<int, Object>();
			long hCamera;
			Check(Module1.SVCAM_Open(DevInfo.ToNative(), strPropertyFile, out hCamera));
			SVAPICapturedCBHandlerV1 handler = this.m_FrameCapturedCBHandlerV1;
			// The lambda captures a local copy of the handler, so the callback keeps the delegate
			// that was current at open time.
			int lErrorRes = Module1.SVCAM_RegisterFrameCallbackV1(hCamera, (s, info, p) => handler(s, info, p));
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				// If registration fails, the camera just opened is closed before Check throws, and
				// its handle is never stored.
				Module1.SVCAM_Close(hCamera);
				Check(lErrorRes);
			}
			// The handle and device data are stored only after both native calls succeeded; the
			// trigger mode starts as free running for each open.
			this.m_hCamera = hCamera;
			this.m_DevInfo = DevInfo;
			this.m_strPropertyFile = strPropertyFile;
			this.m_lastTriggerMode = eSVTriggerMode.TRIGGER_FREE_RUNNING;
			this.TriggerEvOpened();
		}

		/// <summary>Raises EvClosing and closes the camera; does nothing when it is not open.</summary>
		public virtual void Close()
		{
			if (this.m_hCamera == 0)
			{
				return;
			}
			this.TriggerEvClosing();
			Module1.SVCAM_Close(this.m_hCamera);
			this.m_hCamera = 0;
		}

		public virtual unsafe CSVCameraCap GetCap(int CapId)
		{
			this.CheckOpen();
			SSVCapBase* pCap;
			Check(Module1.SVCAM_GetCap(this.m_hCamera, CapId, out pCap));
			try
			{
				return CSVCameraCapFactory.CreateCapObject(pCap);
			}
			finally
			{
				// The native struct is released whether or not creating the managed object throws.
				CSVCameraCapFactory.ReleaseCapStruct(&pCap);
			}
		}

		public virtual unsafe void SetCap(CSVCameraCap Cap)
		{
			this.CheckOpen();
			SSVCapBase* pCap = CSVCameraCapFactory.CreateCapStruct(Cap);
			try
			{
				Check(Module1.SVCAM_SetCap(this.m_hCamera, pCap));
			}
			finally
			{
				CSVCameraCapFactory.ReleaseCapStruct(&pCap);
			}
		}

		public virtual bool IsCapSupported(int CapId)
		{
			this.CheckOpen();
			bool bSupported;
			Check(Module1.SVCAM_IsCapSupported(this.m_hCamera, CapId, out bSupported));
			return bSupported;
		}

		/// <summary>The status of a camera that is not open is NOT_OPEN.</summary>
		public virtual CSVCameraStatus GetStatus()
		{
			if (!this.IsOpen())
			{
				return new CSVCameraStatus((int)eSVCameraStatus.NOT_OPEN, 0, 0, 0, 0.0, SVSTATUS_NO_ERROR);
			}
			int status, lastError;
			uint pending, lost;
			ulong counter;
			double fps;
			Check(Module1.SVCAM_GetStatus(this.m_hCamera, out status, out pending, out lost, out counter, out fps, out lastError));
			return new CSVCameraStatus(status, pending, lost, counter, fps, lastError);
		}

		public virtual CSVDeviceInfo GetDeviceInfo()
		{
			this.CheckOpen();
			SSVDeviceInfo info;
			Check(Module1.SVCAM_GetDeviceInfo(this.m_hCamera, out info));
			return new CSVDeviceInfo(info);
		}

		/// <summary>Current exposure time in ms (capability BASE_EXPOSURE).</summary>
		public virtual double ExposureTime
		{
			get
			{
				return Convert.ToDouble(this.GetCapCurrent((int)eSVCameraCapID.BASE_EXPOSURE));
			}
		}

		public virtual void GetExposureTimeRange(out double dMin, out double dMax, out double dStep)
		{
			// The cast expects BASE_EXPOSURE to come back as a range capability; any other kind
			// throws InvalidCastException.
			CSVCameraCapRange cap = (CSVCameraCapRange)this.GetCap((int)eSVCameraCapID.BASE_EXPOSURE);
			dMin = Convert.ToDouble(cap.Min);
			dMax = Convert.ToDouble(cap.Max);
			dStep = Convert.ToDouble(cap.Step);
		}
	}
}
