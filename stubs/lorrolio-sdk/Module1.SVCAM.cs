// Stand-in for the camera part (SVCAM_*) of the maker's native SDK. Only virtual cameras can be
// opened (there is no camera hardware here). A virtual camera computes its frames from the image
// file, or the folder of image files (taken in turn), set as the UsedScanAddress of the virtual
// device in the device registry; without one it computes a spot pattern. Frames are 16-bit mono
// with 12-bit data, served at the camera ROI size, and their brightness follows exposure time and
// gain (at 10 ms and gain 1 the source is served as it is). Acquisition runs on a thread that calls
// the registered frame callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

internal sealed class SVCamObj
{
	public SSVDeviceInfo Device;
	public string PropertyFile;
	public string[] SourceFiles = new string[0];
	public int NextSourceIdx;
	public string CachedFile;
	public ushort[] CachedPixels;
	public int CachedW, CachedH;
	public uint SensorW = 1392, SensorH = 1040;
	public double ExposureMs = Module1.SVCAM_REF_EXPOSURE_MS;
	public double Gain = 1.0;
	public SSVRect Roi;
	public int TriggerMode = (int)eSVTriggerModes.SV_FREERUN;
	public readonly Dictionary<int, double> ModelCaps = new Dictionary<int, double>();
	public int Status = 1;
	public int Generation;
	public int PendingTriggers;
	public SVCAM_FrameCallbackV1 Callback;
	public readonly Dictionary<long, SVImgObj> Frames = new Dictionary<long, SVImgObj>();
	public readonly Queue<long> FrameOrder = new Queue<long>();
	public long NextFrameID = 1;
	public ulong GrabCounter;
	public uint LostFrames;
	public double FPS;
	public DateTime LastFrameTime;
	public int LastError = Module1.SV_OK;
}

internal partial class Module1
{
	internal const double SVCAM_REF_EXPOSURE_MS = 10.0;
	private const int SVCAM_NOF_BUFFERED_FRAMES = 16;
	private const int SVCAM_MAX_VALUE = 4095;
	private static readonly string[] s_trigModeNames = { "Free running", "External trigger", "Software trigger" };
	private static readonly string[] s_imageExtensions = { ".tif", ".tiff", ".png", ".bmp", ".jpg", ".jpeg" };
	private static int s_camRefCount;

	internal static int SVCAM_InitLibrary()
	{
		Interlocked.Increment(ref s_camRefCount);
		return SV_OK;
	}

	internal static int SVCAM_DeInitLibrary()
	{
		return Interlocked.Decrement(ref s_camRefCount) >= 0 ? SV_OK : SVERR_NOT_INITIALIZED;
	}

	internal static int SVCAM_Open(SSVDeviceInfo device, string strPropertyFile, out long hCamera)
	{
		hCamera = 0;
		SSVDeviceInfo registered = device;
		bool isRegistered = !string.IsNullOrEmpty(device.DeviceID) && SVDEV_FindDevice(device.DeviceID, out registered);
		if (isRegistered)
			device = registered;
		// A device listed in the device config stands in for a camera of its type; any other
		// opens only if it is virtual.
		if (device.TypeByName != "VIRTUAL" && !isRegistered)
			return SVERR_DEVICE_NOT_FOUND;

		SVCamObj cam = new SVCamObj { Device = device, PropertyFile = strPropertyFile };
		string source = device.UsedScanAddress;
		if (!string.IsNullOrEmpty(source))
		{
			if (Directory.Exists(source))
				cam.SourceFiles = Directory.GetFiles(source)
					.Where(f => s_imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
					.OrderBy(f => f, StringComparer.Ordinal).ToArray();
			else if (File.Exists(source))
				cam.SourceFiles = new[] { source };
			if (cam.SourceFiles.Length == 0)
				return SVERR_FILE_IO;
			int res = LoadSource(cam, cam.SourceFiles[0]);
			if (res != SV_OK)
				return res;
			cam.SensorW = (uint)cam.CachedW;
			cam.SensorH = (uint)cam.CachedH;
		}
		cam.Roi = new SSVRect(0, 0, cam.SensorW, cam.SensorH);
		hCamera = NewHandle(cam);
		return SV_OK;
	}

	internal static int SVCAM_Close(long hCamera)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		SVCAM_Freeze(hCamera);
		lock (cam)
		{
			foreach (SVImgObj frame in cam.Frames.Values)
				FreePixels(frame);
			cam.Frames.Clear();
			cam.FrameOrder.Clear();
			cam.Status = 0;
			cam.Callback = null;
		}
		DropHandle(hCamera);
		return SV_OK;
	}

	internal static int SVCAM_RegisterFrameCallbackV1(long hCamera, SVCAM_FrameCallbackV1 callback)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		cam.Callback = callback;
		return SV_OK;
	}

	#region Acquisition

	internal static int SVCAM_StartGrab(long hCamera)
	{
		return StartAcquisition(hCamera, -1);
	}

	/// <summary>One frame: at once in free run, else on the next trigger.</summary>
	internal static int SVCAM_StartSnap(long hCamera)
	{
		return StartAcquisition(hCamera, 1);
	}

	private static int StartAcquisition(long hCamera, int nofFrames)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		int gen;
		lock (cam)
		{
			if (cam.Status == 2)
				return SVERR_CAM_BUSY;
			cam.Status = 2;
			cam.PendingTriggers = 0;
			gen = ++cam.Generation;
		}
		Thread t = new Thread(() => AcquisitionLoop(cam, gen, nofFrames));
		t.IsBackground = true;
		t.Name = "Virtual camera " + cam.Device.Label;
		t.Start();
		return SV_OK;
	}

	/// <summary>Stops the acquisition; may be called from the frame callback.</summary>
	internal static int SVCAM_Freeze(long hCamera)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		lock (cam)
		{
			cam.Generation++;
			if (cam.Status == 2)
				cam.Status = 1;
			Monitor.PulseAll(cam);
		}
		return SV_OK;
	}

	internal static int SVCAM_SetTriggerMode(long hCamera, eSVTriggerModes mode)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		if (!Enum.IsDefined(typeof(eSVTriggerModes), mode))
			return SVERR_INVALID_PARAMETER;
		lock (cam)
		{
			cam.TriggerMode = (int)mode;
			Monitor.PulseAll(cam);
		}
		return SV_OK;
	}

	internal static int SVCAM_GetTriggerMode(long hCamera, out eSVTriggerModes mode)
	{
		mode = eSVTriggerModes.SV_FREERUN;
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		mode = (eSVTriggerModes)cam.TriggerMode;
		return SV_OK;
	}

	/// <summary>A trigger counts in software and external trigger mode (there is no trigger input here).</summary>
	internal static int SVCAM_DoTrigger(long hCamera)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		lock (cam)
		{
			if (cam.Status == 2 && cam.TriggerMode != (int)eSVTriggerModes.SV_FREERUN)
			{
				cam.PendingTriggers++;
				Monitor.PulseAll(cam);
			}
		}
		return SV_OK;
	}

	private static unsafe void AcquisitionLoop(SVCamObj cam, int gen, int nofFrames)
	{
		int done = 0;
		try
		{
			while (nofFrames < 0 || done < nofFrames)
			{
				lock (cam)
				{
					if (cam.TriggerMode == (int)eSVTriggerModes.SV_FREERUN)
					{
						if (gen == cam.Generation)
							Monitor.Wait(cam, (int)Math.Max(5, Math.Min(cam.ExposureMs, 60000)));
					}
					else
					{
						while (cam.PendingTriggers == 0 && gen == cam.Generation && cam.TriggerMode != (int)eSVTriggerModes.SV_FREERUN)
							Monitor.Wait(cam, 100);
						if (cam.PendingTriggers > 0)
							cam.PendingTriggers--;
					}
					if (gen != cam.Generation)
						return;
				}

				SVImgObj frame;
				int res = ComputeFrame(cam, out frame);
				SVCAM_FrameCallbackV1 cb = cam.Callback;
				SSVIAMAcquiredFrameInfoV1 info = new SSVIAMAcquiredFrameInfoV1();
				if (res == SV_OK)
				{
					lock (cam)
					{
						if (gen != cam.Generation)
						{
							// frozen or closed while the frame was computed
							FreePixels(frame);
							return;
						}
						info.llFrameID = cam.NextFrameID++;
						info.ullTimeStamp = (ulong)DateTime.UtcNow.Ticks;
						info.Header = frame.Header;
						cam.Frames[info.llFrameID] = frame;
						cam.FrameOrder.Enqueue(info.llFrameID);
						while (cam.FrameOrder.Count > SVCAM_NOF_BUFFERED_FRAMES)
						{
							long old = cam.FrameOrder.Dequeue();
							FreePixels(cam.Frames[old]);
							cam.Frames.Remove(old);
						}
						DateTime now = DateTime.UtcNow;
						if (cam.GrabCounter > 0)
							cam.FPS = 1000.0 / Math.Max(1.0, (now - cam.LastFrameTime).TotalMilliseconds);
						cam.LastFrameTime = now;
						cam.GrabCounter++;
					}
				}
				cam.LastError = res;
				if (nofFrames > 0 && done + 1 == nofFrames)
				{
					// the snap is complete once its frame is handed on: the camera may be started again from the callback
					lock (cam)
					{
						if (gen == cam.Generation && cam.Status == 2)
							cam.Status = 1;
					}
				}
				if (cb != null)
				{
					try
					{
						cb(res, info, null);
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.WriteLine("Virtual camera: frame callback failed: " + ex);
					}
				}
				done++;
			}
		}
		finally
		{
			lock (cam)
			{
				if (gen == cam.Generation && cam.Status == 2)
					cam.Status = 1;
			}
		}
	}

	/// <summary>Loads a source image as 12-bit mono values (colour: channel mean).</summary>
	private static unsafe int LoadSource(SVCamObj cam, string file)
	{
		if (cam.CachedFile == file)
			return SV_OK;
		SVImgObj img = new SVImgObj();
		long h = NewHandle(img);
		try
		{
			int res = SVIMG_LoadFromFile(h, file);
			if (res != SV_OK)
				return res;
			SSVImageHeader hdr = img.Header;
			int w = (int)hdr.uiWidthPix, hgt = (int)hdr.uiHeightPix;
			ushort[] pix = new ushort[w * hgt];
			for (int y = 0; y < hgt; y++)
			{
				byte* row = (byte*)img.Data.ToPointer() + (long)y * hdr.uiNextLineBytes;
				for (int x = 0; x < w; x++)
				{
					double sum = 0;
					for (int c = 0; c < hdr.uiNofChannels; c++)
					{
						byte* p = row + x * hdr.uiNextPixelBytes + c * hdr.uiNofBytesPerChannel;
						switch (hdr.uiNofBytesPerChannel)
						{
							case 1: sum += *p << 4; break;
							case 2: sum += hdr.uiNofBitsPerChannel > 12 ? *(ushort*)p >> 4 : *(ushort*)p; break;
							default: sum += *(float*)p; break;
						}
					}
					pix[y * w + x] = (ushort)Math.Max(0, Math.Min(SVCAM_MAX_VALUE, sum / hdr.uiNofChannels));
				}
			}
			cam.CachedFile = file;
			cam.CachedPixels = pix;
			cam.CachedW = w;
			cam.CachedH = hgt;
			return SV_OK;
		}
		finally
		{
			SVIMG_FreeImageObj(h);
		}
	}

	/// <summary>Spot grid on a dark, slightly graded background (values at the reference exposure).</summary>
	private static int PatternValue(uint x, uint y, uint w)
	{
		const int pitch = 64, radius = 12;
		int dx = (int)(x % pitch) - pitch / 2, dy = (int)(y % pitch) - pitch / 2;
		int value = 300 + (int)(200L * x / Math.Max(1, w));
		if (dx * dx + dy * dy <= radius * radius)
			value += 2100;
		return value;
	}

	private static unsafe int ComputeFrame(SVCamObj cam, out SVImgObj frame)
	{
		frame = null;
		SSVRect roi;
		double scale;
		lock (cam)
		{
			roi = cam.Roi;
			scale = cam.ExposureMs / SVCAM_REF_EXPOSURE_MS * cam.Gain;
			if (cam.SourceFiles.Length > 0)
			{
				int res = LoadSource(cam, cam.SourceFiles[cam.NextSourceIdx]);
				cam.NextSourceIdx = (cam.NextSourceIdx + 1) % cam.SourceFiles.Length;
				if (res != SV_OK)
					return res;
			}
		}
		frame = new SVImgObj();
		int r = Allocate(frame, MakeHeader(roi.Width, roi.Height, 16, 1), false);
		if (r != SV_OK)
			return r;
		ushort[] src = cam.SourceFiles.Length > 0 ? cam.CachedPixels : null;
		int srcW = cam.CachedW, srcH = cam.CachedH;
		for (uint y = 0; y < roi.Height; y++)
		{
			ushort* row = (ushort*)((byte*)frame.Data.ToPointer() + (long)y * frame.Header.uiNextLineBytes);
			uint sy = roi.StartY + y;
			for (uint x = 0; x < roi.Width; x++)
			{
				uint sx = roi.StartX + x;
				int value = src != null ? src[(sy % srcH) * srcW + (sx % srcW)] : PatternValue(sx, sy, cam.SensorW);
				row[x] = (ushort)Math.Min(SVCAM_MAX_VALUE, (int)(value * scale + 0.5));
			}
		}
		return SV_OK;
	}

	/// <summary>Copies a buffered frame (pixels and layout) into the image object hImage.</summary>
	internal static int SVCAM_GetSVImage(long hCamera, long llFrameID, long hImage)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		SVImgObj img = Lookup<SVImgObj>(hImage);
		if (cam == null || img == null)
			return SVERR_INVALID_HANDLE;
		lock (cam)
		{
			SVImgObj frame;
			if (!cam.Frames.TryGetValue(llFrameID, out frame))
				return SVERR_FRAME_NOT_AVAILABLE;
			return CopyImgObj(img, frame);
		}
	}

	internal static int SVCAM_GetStatus(long hCamera, out int lStatus, out uint uiPending, out uint uiLost, out ulong ullCounter, out double dFPS, out int lLastError)
	{
		lStatus = 0; uiPending = 0; uiLost = 0; ullCounter = 0; dFPS = 0; lLastError = SV_OK;
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		lock (cam)
		{
			lStatus = cam.Status;
			uiPending = (uint)cam.PendingTriggers;
			uiLost = cam.LostFrames;
			ullCounter = cam.GrabCounter;
			dFPS = cam.FPS;
			lLastError = cam.LastError;
		}
		return SV_OK;
	}

	internal static int SVCAM_GetDeviceInfo(long hCamera, out SSVDeviceInfo info)
	{
		info = new SSVDeviceInfo();
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		info = cam.Device;
		return SV_OK;
	}

	#endregion

	#region Capabilities

	private static readonly int[] s_camCaps = { 10, 11, 12, 50 };   // BASE_GAIN, BASE_EXPOSURE, BASE_ROI, TRIGGER_MODE
	// Single-value caps of the camera models (a listed device that is not virtual): 2000 LED
	// select and 2001 LED current (ints), 2002 ADC conversion time in us (double).
	private static readonly int[] s_modelCaps = { 2000, 2001, 2002 };

	private static bool IsModelCap(SVCamObj cam, int lCapID)
	{
		return cam.Device.TypeByName != "VIRTUAL" && s_modelCaps.Contains(lCapID);
	}

	internal static int SVCAM_IsCapSupported(long hCamera, int lCapID, out bool bSupported)
	{
		bSupported = false;
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		bSupported = s_camCaps.Contains(lCapID) || IsModelCap(cam, lCapID);
		return SV_OK;
	}

	private static unsafe void FillCapBase(SSVCapBase* cap, int type, int id, int itemType, string name)
	{
		cap->lType = type;
		cap->lID = id;
		cap->lAttribs = 0;
		cap->lItemType = itemType;
		byte[] n = Encoding.ASCII.GetBytes(name);
		for (int i = 0; i < 64 && i < n.Length; i++)
			cap->szName[i] = (sbyte)n[i];
	}

	private static unsafe void WriteDouble(SSVCapItem* item, double v)
	{
		*(double*)item->Data = v;
	}

	private static unsafe double ReadNumber(SSVCapItem* item, int itemType)
	{
		return itemType == 1 ? *(int*)item->Data : *(double*)item->Data;
	}

	private static unsafe T* AllocCap<T>(int extraBytes) where T : unmanaged
	{
		int size = sizeof(T) + extraBytes;
		byte* p = (byte*)Marshal.AllocHGlobal(size).ToPointer();
		for (int i = 0; i < size; i++)
			p[i] = 0;
		return (T*)p;
	}

	/// <summary>Hands out a newly allocated capability struct; the caller frees it with free().</summary>
	internal static unsafe int SVCAM_GetCap(long hCamera, int lCapID, out SSVCapBase* pCap)
	{
		pCap = null;
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		lock (cam)
		{
			if (IsModelCap(cam, lCapID))
			{
				SSVCapOneValue* o = AllocCap<SSVCapOneValue>(0);
				double v;
				cam.ModelCaps.TryGetValue(lCapID, out v);
				FillCapBase(&o->Base, 0, lCapID, lCapID == 2002 ? 0 : 1, lCapID == 2000 ? "LED select" : lCapID == 2001 ? "LED current" : "ADC conversion time [us]");
				if (lCapID == 2002)
					WriteDouble(&o->Value, v);
				else
					*(int*)o->Value.Data = (int)v;
				pCap = &o->Base;
				return SV_OK;
			}
			switch (lCapID)
			{
				case 10:
				case 11:
					{
						SSVCapRange* r = AllocCap<SSVCapRange>(0);
						bool gain = lCapID == 10;
						FillCapBase(&r->Base, 2, lCapID, 0, gain ? "Gain" : "Exposure time [ms]");
						WriteDouble(&r->Min, gain ? 1.0 : 0.1);
						WriteDouble(&r->Max, gain ? 16.0 : 10000.0);
						WriteDouble(&r->Step, 0.1);
						WriteDouble(&r->Default, gain ? 1.0 : SVCAM_REF_EXPOSURE_MS);
						WriteDouble(&r->Current, gain ? cam.Gain : cam.ExposureMs);
						pCap = &r->Base;
						break;
					}
				case 12:
					{
						SSVCapROI* r = AllocCap<SSVCapROI>(0);
						FillCapBase(&r->Base, 4, lCapID, 1, "ROI");
						r->Current = cam.Roi;
						r->Max = new SSVRect(0, 0, cam.SensorW, cam.SensorH);
						pCap = &r->Base;
						break;
					}
				case 50:
					{
						const int itemSize = 65;
						SSVCapEnum* e = AllocCap<SSVCapEnum>(itemSize * s_trigModeNames.Length);
						FillCapBase(&e->Base, 3, lCapID, 2, "Trigger mode");
						e->uiNofItems = (uint)s_trigModeNames.Length;
						e->uiDefaultIdx = 0;
						e->uiCurrentIdx = (uint)cam.TriggerMode;
						e->pItems = (byte*)(e + 1);
						for (int i = 0; i < s_trigModeNames.Length; i++)
						{
							byte[] s = Encoding.ASCII.GetBytes(s_trigModeNames[i]);
							Marshal.Copy(s, 0, new IntPtr(e->pItems + i * itemSize), Math.Min(s.Length, itemSize - 1));
						}
						pCap = &e->Base;
						break;
					}
				default:
					return SVERR_CAP_NOT_SUPPORTED;
			}
		}
		return SV_OK;
	}

	internal static unsafe int SVCAM_SetCap(long hCamera, SSVCapBase* pCap)
	{
		SVCamObj cam = Lookup<SVCamObj>(hCamera);
		if (cam == null)
			return SVERR_INVALID_HANDLE;
		if (pCap == null)
			return SVERR_INVALID_PARAMETER;
		lock (cam)
		{
			if (IsModelCap(cam, pCap->lID))
			{
				if (pCap->lType != 0)
					return SVERR_INVALID_PARAMETER;
				cam.ModelCaps[pCap->lID] = ReadNumber(&((SSVCapOneValue*)pCap)->Value, pCap->lItemType);
				return SV_OK;
			}
			switch (pCap->lID)
			{
				case 10:
				case 11:
					{
						if (pCap->lType != 2)
							return SVERR_INVALID_PARAMETER;
						double v = ReadNumber(&((SSVCapRange*)pCap)->Current, pCap->lItemType);
						bool gain = pCap->lID == 10;
						if (v < (gain ? 1.0 : 0.1) || v > (gain ? 16.0 : 10000.0))
							return SVERR_VALUE_OUT_OF_RANGE;
						if (gain) cam.Gain = v; else cam.ExposureMs = v;
						break;
					}
				case 12:
					{
						if (pCap->lType != 4)
							return SVERR_INVALID_PARAMETER;
						SSVRect r = ((SSVCapROI*)pCap)->Current;
						if (r.Width == 0 || r.Height == 0 || (ulong)r.StartX + r.Width > cam.SensorW || (ulong)r.StartY + r.Height > cam.SensorH)
							return SVERR_VALUE_OUT_OF_RANGE;
						cam.Roi = r;
						break;
					}
				case 50:
					{
						if (pCap->lType != 3)
							return SVERR_INVALID_PARAMETER;
						uint idx = ((SSVCapEnum*)pCap)->uiCurrentIdx;
						if (idx >= s_trigModeNames.Length)
							return SVERR_VALUE_NOT_IN_ENUM;
						cam.TriggerMode = (int)idx;
						Monitor.PulseAll(cam);
						break;
					}
				default:
					return SVERR_CAP_NOT_SUPPORTED;
			}
		}
		return SV_OK;
	}

	#endregion
}
