/*
 * Wraps one native camera handle. Most operations check that the handle is nonzero, call the
 * matching Module1 function and turn any status other than 1 into a CSVException. Frames reported
 * by native code arrive in OnNextFrameCapured, pass the OnImageAcquired hook and are then raised
 * as EvFrameCaptured, while failed frames raise EvFrameCaptureError. SetCapCurrent and the
 * TriggerMode setter record each value they apply, so ReOpen can open the same device and property
 * file again and replay those settings in order. Disposing closes the camera and releases the
 * native library.
 */
#define TRACE

using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;

using System.Collections.Generic;

namespace CYVELIA.LORROLIO
{
	public partial class CSVCamera : System.IDisposable
	{
		/// <summary>
		/// Native calls report success with 1, not 0; every other result, including 0, is treated
		/// as an error.
		/// </summary>
		private const int SVSTATUS_NO_ERROR = 1;
		/// <summary>
		/// Error code used when an operation is attempted while m_hCamera is 0.
		/// </summary>
		private const int E_CAM_NOT_OPENED = -500012;

    	/// <summary>
    	/// Native callback signatures for the two frame info layouts; OnNextFrameCapured matches
    	/// the V1 form.
    	/// </summary>
    	private unsafe delegate void SVAPICapturedCBHandler(int iStatus, SSVIAMAcquiredFrameInfo FrameInfo, void* pPrivate);
    	private unsafe delegate void SVAPICapturedCBHandlerV1(int iStatus, SSVIAMAcquiredFrameInfoV1 FrameInfo, void* pPrivate);

		public delegate void FrameCapturedDelegate(CSVCamera sender, CSVEventFrameCaptured e);
		public delegate void FrameCaptureErrorDelegate(CSVCamera sender, CSVException e);
		
		[HandleProcessCorruptedStateExceptionsAttribute()]
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
		{
			// On the Dispose() path the camera is closed and the library released directly; the
			// other branch reaches the same two calls through Destruct_Finalize.
			if (disposeManagedResources)
			{
				this.Close();
				Module1.SVCAM_DeInitLibrary();
			}
			else
			{
				this.Destruct_Finalize();
			}
		}
		public void  Dispose()
		{
			this.Dispose( true);
			// Called after cleanup so the runtime does not finalize an instance whose camera is
			// already closed.
			System.GC.SuppressFinalize( this);
		}
		
		/// <summary>
		/// Returns the raw native handle; 0 means no camera is open, which is the test IsOpen uses.
		/// </summary>
		public long GetHandle()
		{
			return this.m_hCamera;
		}
		public event EventHandler EvOpened
		{
			// Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls on
			// any of these events cannot lose a handler while the delegate is being combined or
			// removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.EvOpenedEvent = (EventHandler)Delegate.Combine(this.EvOpenedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.EvOpenedEvent = (EventHandler)Delegate.Remove(this.EvOpenedEvent, value);
			}
		}
		
		public event EventHandler EvClosing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.EvClosingEvent = (EventHandler)Delegate.Combine(this.EvClosingEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.EvClosingEvent = (EventHandler)Delegate.Remove(this.EvClosingEvent, value);
			}
		}
		
		public event FrameCapturedDelegate EvFrameCaptured
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.EvFrameCapturedEvent = (FrameCapturedDelegate)Delegate.Combine(this.EvFrameCapturedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.EvFrameCapturedEvent = (FrameCapturedDelegate)Delegate.Remove(this.EvFrameCapturedEvent, value);
			}
		}
		
		public event FrameCaptureErrorDelegate EvFrameCaptureError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.EvFrameCaptureErrorEvent = (FrameCaptureErrorDelegate)Delegate.Combine(this.EvFrameCaptureErrorEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.EvFrameCaptureErrorEvent = (FrameCaptureErrorDelegate)Delegate.Remove(this.EvFrameCaptureErrorEvent, value);
			}
		}
		/// <summary>
		/// The raise_ methods let the caller choose sender and arguments, while the Trigger methods
		/// below always pass this as sender.
		/// </summary>
		protected void  raise_EvOpened(object value0, System.EventArgs value1)
		{
			if (EvOpenedEvent != null)
				EvOpenedEvent(value0, value1);
		}
		protected void  raise_EvClosing(object value0, System.EventArgs value1)
		{
			if (EvClosingEvent != null)
				EvClosingEvent(value0, value1);
		}
		protected void  raise_EvFrameCaptured(CSVCamera value0, CSVEventFrameCaptured value1)
		{
			if (EvFrameCapturedEvent != null)
				EvFrameCapturedEvent(value0, value1);
		}
		protected void  raise_EvFrameCaptureError(CSVCamera value0, CSVException value1)
		{
			if (EvFrameCaptureErrorEvent != null)
				EvFrameCaptureErrorEvent(value0, value1);
		}
		
		/// <summary>
		/// Native camera handle; 0 means closed, and most operations check it before calling native
		/// code.
		/// </summary>
		protected long m_hCamera;
		private EventHandler EvOpenedEvent;
		private EventHandler EvClosingEvent;
		private FrameCapturedDelegate EvFrameCapturedEvent;
		private FrameCaptureErrorDelegate EvFrameCaptureErrorEvent;
		/// <summary>
		/// If one of these delegates is handed to native code as a callback, it must stay
		/// referenced for as long as native code can call it, or the garbage collector may collect
		/// it.
		/// </summary>
		private SVAPICapturedCBHandler m_FrameCapturedCBHandler;
		private SVAPICapturedCBHandlerV1 m_FrameCapturedCBHandlerV1;
		private int m_APIVersion;
		/// <summary>
		/// Maps CapId to the last value applied through SetCapCurrent; ReOpen replays it after Open
		/// reinitializes the live dictionary.
		/// </summary>
		private Dictionary<int, Object> m_capCurrentDictionary;
		/// <summary>
		/// Last trigger mode the setter applied without error; ReOpen restores it.
		/// </summary>
		private eSVTriggerMode m_lastTriggerMode;
		/// <summary>
		/// Device and property file that ReOpen passes back to Open.
		/// </summary>
		private CSVDeviceInfo m_DevInfo;
		private string m_strPropertyFile;
		
		/// <summary>
		/// Caps are restored before the trigger mode, in the enumeration order of the copied
		/// dictionary. The loop walks the copy, not m_capCurrentDictionary, because SetCapCurrent
		/// writes into m_capCurrentDictionary and changing a dictionary during its own enumeration
		/// throws. If one SetCapCurrent throws, the remaining caps and the trigger mode are not
		/// restored.
		/// </summary>
		public virtual void  ReOpen()
		{
			int capId;			
			// Create temporary dictionary to save current camera cap configuration
            Dictionary<int, Object> tempCapCurrentDictionary = new Dictionary<int,Object>(m_capCurrentDictionary);

            // Open camera (initializes the current cam cap dictionary, so we need to restore the config afterwards)
            Open(m_DevInfo, m_strPropertyFile);
				
            // iterate tmp dictionary
			foreach (int tempCapId in tempCapCurrentDictionary.Keys)
			{
				capId = tempCapId;
				Trace.Write(String.Format("CSVCamera::ReOpen(): Setting current cap; ID: {0}; Value: {1}", capId, tempCapCurrentDictionary[tempCapId]));
                SetCapCurrent(capId, tempCapCurrentDictionary[tempCapId]);
			}
			Trace.Write(String.Format("CSVCamera::ReOpen(): Setting trigger mode: {0}", m_lastTriggerMode));
			// Set last; the setter calls native SetTriggerMode and records the mode in
			// m_lastTriggerMode again.
			TriggerMode = m_lastTriggerMode;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsOpen()
		{
			int result;
			// Only a zero handle counts as closed; the native device is not queried.
			if (this.m_hCamera == 0)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result != 0;
		}
		
		/// <summary>
		/// Same pattern as StartSnap, Freeze and DoTrigger: fail with E_CAM_NOT_OPENED before
		/// touching native code, then throw the native status if it is not 1.
		/// </summary>
		public virtual void  StartGrab()
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			int lErrorRes = Module1.SVCAM_StartGrab( this.m_hCamera);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		public virtual void  StartSnap()
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			int lErrorRes = Module1.SVCAM_StartSnap( this.m_hCamera);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		public virtual void  Freeze()
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			int lErrorRes = Module1.SVCAM_Freeze( this.m_hCamera);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		/// <summary>
		/// Copies the pixels of a captured frame into a new byte array; the temporary CSVImage is
		/// disposed in finally, so its native image is freed even if the copy throws.
		/// </summary>
		protected virtual void  GetImage([In] ref CSVEventFrameCaptured FrameInfo, out byte[] aImageData)
		{
			CSVImage DstImage = null;
			this.GetImage(ref FrameInfo, out DstImage);
			try
			{
				DstImage.GetImageData(out aImageData);
			}
			finally
			{
				DstImage.Dispose();
			}
		}
		
		/// <summary>
		/// Allocates a new CSVImage and fills it from the frame identified by FrameInfo.FrameID;
		/// the caller owns the result and must Dispose it.
		/// </summary>
		public virtual void  GetImage([In] ref CSVEventFrameCaptured FrameInfo, out CSVImage DstImage)
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			DstImage = new CSVImage();
			int lErrorRes = Module1.SVCAM_GetSVImage( this.m_hCamera, FrameInfo.FrameID, DstImage.GetHandle());
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		/// <summary>
		/// Like GetImage, but fills an image the caller supplies and keeps owning, so one CSVImage
		/// can be reused across frames.
		/// </summary>
		public virtual void GetImage2(System.Int32 FrameID, CSVImage DstImage)
		{
			if (!IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			int lErrorRes = Module1.SVCAM_GetSVImage(m_hCamera, FrameID, DstImage.GetHandle());
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		
		/// <summary>
		/// GetCap and SetCap do the native read and write. The dictionary is updated only after
		/// SetCap returns, so a failed write is never replayed by ReOpen; repeated calls for one
		/// CapId keep only the newest value.
		/// </summary>
		public virtual void  SetCapCurrent(int CapId, object NewValue)
		{
            // get cam cap (to be set)
            CSVCameraCap TempCap = GetCap(CapId);
            TempCap.Current = NewValue;
            SetCap(TempCap);
            
            // update current cap configuration dictionary
            if (!m_capCurrentDictionary.ContainsKey(CapId))
                m_capCurrentDictionary.Add(CapId, NewValue);
            else
                m_capCurrentDictionary[CapId] = NewValue;
        }
        
        /// <summary>
        /// Reads the live value from the camera, not from the saved dictionary.
        /// </summary>
        public virtual object GetCapCurrent(int CapId)
        {
            return GetCap(CapId).Current;
        }
		
		/// <summary>
		/// Any value other than EXTERN or SOFTWARE selects free run.
		/// </summary>
		public virtual eSVTriggerMode TriggerMode
		{
            // Maps native modes to three values: SV_EXTERN to TRIGGER_EXTERN, SV_SOFTWARE to
            // TRIGGER_SOFTWARE, and any other native mode to TRIGGER_FREE_RUNNING.
            get
            {
                CheckOpen();
                eSVTriggerModes mode;
                Check(Module1.SVCAM_GetTriggerMode(m_hCamera, out mode));
                switch (mode)
                {
                    case eSVTriggerModes.SV_EXTERN:
                        return eSVTriggerMode.TRIGGER_EXTERN;
                    case eSVTriggerModes.SV_SOFTWARE:
                        return eSVTriggerMode.TRIGGER_SOFTWARE;
                    default:
                        return eSVTriggerMode.TRIGGER_FREE_RUNNING;
                }
            }
            set
            {
                if (!IsOpen())
                {
                    throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
                }
                switch (value)
                {
                    case eSVTriggerMode.TRIGGER_EXTERN:
                        int lErrorRes0 = Module1.SVCAM_SetTriggerMode(m_hCamera, eSVTriggerModes.SV_EXTERN);
                        if (lErrorRes0 != SVSTATUS_NO_ERROR)
                        {
                            throw new CSVException(lErrorRes0, CSVUtils.FormatErrorString(lErrorRes0));
                        }
                        break;
                    case eSVTriggerMode.TRIGGER_SOFTWARE:
                        int lErrorRes1 = Module1.SVCAM_SetTriggerMode(m_hCamera, eSVTriggerModes.SV_SOFTWARE);
                        if (lErrorRes1 != SVSTATUS_NO_ERROR)
                        {
                            throw new CSVException(lErrorRes1, CSVUtils.FormatErrorString(lErrorRes1));
                        }
                        break;
                    default:
                        int lErrorRes2 = Module1.SVCAM_SetTriggerMode(m_hCamera, eSVTriggerModes.SV_FREERUN);
                        if (lErrorRes2 != SVSTATUS_NO_ERROR)
                        {
                            throw new CSVException(lErrorRes2, CSVUtils.FormatErrorString(lErrorRes2));
                        }
                        break;
                }
                // Reached only after the native call succeeds, since each failing branch throws
                // first. The requested value is stored as given, so a value other than EXTERN or
                // SOFTWARE is stored unchanged even though SV_FREERUN was applied.
                this.m_lastTriggerMode = value;
            }
		}
		public virtual void  DoTrigger()
		{
			if (!this.IsOpen())
			{
				throw new CSVException(E_CAM_NOT_OPENED, CSVUtils.FormatErrorString(E_CAM_NOT_OPENED));
			}
			int lErrorRes = Module1.SVCAM_DoTrigger( this.m_hCamera);
			if (lErrorRes != SVSTATUS_NO_ERROR)
			{
				throw new CSVException(lErrorRes, CSVUtils.FormatErrorString(lErrorRes));
			}
		}
		/// <summary>
		/// Raise events from outside the class with this as sender; the opened and closing events
		/// pass null instead of EventArgs.Empty, so handlers must not dereference their argument.
		/// </summary>
		public void  TriggerEvOpened()
		{
			if (this.EvOpenedEvent != null)
			{
				this.EvOpenedEvent( this, null);
			}
		}
		public void  TriggerEvClosing()
		{
			if (this.EvClosingEvent != null)
			{
				this.EvClosingEvent( this, null);
			}
		}
		public void  TriggerEvFrameCaptured(CSVEventFrameCaptured e)
		{
			if (this.EvFrameCapturedEvent != null)
			{
				this.EvFrameCapturedEvent( this, e);
			}
		}
		public void  TriggerEvFrameCaptureError(CSVException e)
		{
			if (this.EvFrameCaptureErrorEvent != null)
			{
				this.EvFrameCaptureErrorEvent( this, e);
			}
		}
		
		private void  Destruct_Finalize()
		{
			this.Close();
			Module1.SVCAM_DeInitLibrary();
		}

		/// <summary>
		/// Called for each successful frame before EvFrameCaptured; returning false drops the event
		/// for that frame. The argument is a separate object from the one handlers later receive.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected virtual bool OnImageAcquired([In] ref CSVEventFrameCaptured FrameInfo)
		{
			return true;
		}

		/// <summary>
		/// Empty hook for subclasses to override.
		/// </summary>
		protected virtual void OnAcqFreezed()
		{
		}

		/// <summary>
		/// Handler matching the V1 native callback. Status 1 builds event arguments from FrameInfo;
		/// any other status becomes a CSVException that is passed to EvFrameCaptureError handlers
		/// rather than thrown.
		/// </summary>
		unsafe private void OnNextFrameCapured(int iStatus, SSVIAMAcquiredFrameInfoV1 FrameInfo, void* pPrivate)
		{
			FrameCaptureErrorDelegate pErrDelegate;
			FrameCapturedDelegate pFrmCapDelegate;
			CSVException e;
			
			if (iStatus == SVSTATUS_NO_ERROR)
			{
				CSVEventFrameCaptured eFrameCaptured;
                CSVEventFrameCaptured tFrameCaptured = new CSVEventFrameCaptured(FrameInfo);
				if (this.OnImageAcquired(ref tFrameCaptured))
				{
					eFrameCaptured = new CSVEventFrameCaptured(FrameInfo);
					// Copying the delegate to a local before the null test means a handler removed
					// on another thread after the test cannot cause a null invocation.
					pFrmCapDelegate = EvFrameCapturedEvent;
					if (pFrmCapDelegate != null)
                        pFrmCapDelegate(this, eFrameCaptured);
				}
			}
			else
			{
				e = new CSVException(iStatus, CSVUtils.FormatErrorString(iStatus));
				pErrDelegate = EvFrameCaptureErrorEvent;
				if (pErrDelegate != null)
					pErrDelegate(this, e);
			}
		}
	}
}
