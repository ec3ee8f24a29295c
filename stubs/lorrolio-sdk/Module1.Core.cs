// Stand-in for the maker's native camera and image SDK (called by 036 CYVELIA.LORROLIO as Module1.*):
// handle table, error codes and the memory calls. Success is 1; other values are error codes that
// CSVUtils.FormatErrorString knows.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal const int SV_OK = 1;
	internal const int SVERR_INVALID_HANDLE = -100001;
	internal const int SVERR_INVALID_PARAMETER = -100002;
	internal const int SVERR_OUT_OF_MEMORY = -100003;
	internal const int SVERR_FILE_IO = -100004;
	internal const int SVERR_UNSUPPORTED_FORMAT = -100005;
	internal const int SVERR_IMAGE_EMPTY = -100007;
	internal const int SVERR_DEVICE_NOT_FOUND = -500001;
	internal const int SVERR_DEVICE_EXISTS = -500002;
	internal const int SVERR_CAM_BUSY = -500003;
	internal const int SVERR_FRAME_NOT_AVAILABLE = -500004;
	internal const int SVERR_NOT_INITIALIZED = -500005;
	internal const int SVERR_CAP_NOT_SUPPORTED = -520002;
	internal const int SVERR_VALUE_OUT_OF_RANGE = -520003;
	internal const int SVERR_VALUE_NOT_IN_ENUM = -520007;

	private static readonly object s_handleLock = new object();
	private static readonly Dictionary<long, object> s_handles = new Dictionary<long, object>();
	private static long s_nextHandle = 1;

	private static long NewHandle(object obj)
	{
		lock (s_handleLock)
		{
			long h = s_nextHandle++;
			s_handles.Add(h, obj);
			return h;
		}
	}

	private static T Lookup<T>(long h) where T : class
	{
		lock (s_handleLock)
		{
			object obj;
			return s_handles.TryGetValue(h, out obj) ? obj as T : null;
		}
	}

	private static void DropHandle(long h)
	{
		lock (s_handleLock)
		{
			s_handles.Remove(h);
		}
	}

	/// <summary>Frees memory handed out by the library (capability structs).</summary>
	internal static void free(long ptr)
	{
		if (ptr != 0)
			Marshal.FreeHGlobal(new IntPtr(ptr));
	}
}
