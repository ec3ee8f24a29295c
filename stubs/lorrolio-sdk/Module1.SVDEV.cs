// Stand-in for the device registry (SVDEV_*) of the maker's native SDK. No camera hardware can be
// reached here: the registry holds the devices of its config file and the ones added at run time
// (virtual cameras). The config file is LorrolioDevices.xml beside the program, or the file that the
// environment variable LORROLIO_DEVICE_CONFIG names. For a virtual device, UsedScanAddress is the
// image file or folder that its frames are computed from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CYVELIA.LORROLIO.LORROLIOManaged;

internal partial class Module1
{
	private static readonly object s_devLock = new object();
	private static readonly List<SSVDeviceInfo> s_devices = new List<SSVDeviceInfo>();
	private static int s_devRefCount;
	private static bool s_devLoaded;

	internal static string SVDEV_ConfigFile
	{
		get
		{
			string file = Environment.GetEnvironmentVariable("LORROLIO_DEVICE_CONFIG");
			if (string.IsNullOrEmpty(file))
				file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LorrolioDevices.xml");
			return file;
		}
	}

	internal static int SVDEV_InitLibrary()
	{
		lock (s_devLock)
		{
			if (s_devRefCount++ == 0)
			{
				int res = SVDEV_LoadDeviceConfig();
				if (res != SV_OK)
				{
					s_devRefCount--;
					return res;
				}
			}
		}
		return SV_OK;
	}

	internal static int SVDEV_DeInitLibrary()
	{
		lock (s_devLock)
		{
			if (s_devRefCount == 0)
				return SVERR_NOT_INITIALIZED;
			s_devRefCount--;
		}
		return SV_OK;
	}

	/// <summary>There is no hardware to find: the configured and added devices stay.</summary>
	internal static int SVDEV_ScanForDevices()
	{
		return s_devRefCount > 0 ? SV_OK : SVERR_NOT_INITIALIZED;
	}

	internal static int SVDEV_ScanForDevicesWithScanner(eScanner scanner)
	{
		if (!Enum.IsDefined(typeof(eScanner), scanner))
			return SVERR_INVALID_PARAMETER;
		return SVDEV_ScanForDevices();
	}

	internal static int SVDEV_GetDeviceInfos(out SSVDeviceInfo[] infos)
	{
		lock (s_devLock)
		{
			infos = s_devices.ToArray();
		}
		return SV_OK;
	}

	/// <summary>Looks a device up in the registry (loading the config file when nothing has loaded it yet).</summary>
	internal static bool SVDEV_FindDevice(string strDeviceID, out SSVDeviceInfo info)
	{
		lock (s_devLock)
		{
			if (!s_devLoaded)
				SVDEV_LoadDeviceConfig();
			int idx = s_devices.FindIndex(d => d.DeviceID == strDeviceID);
			info = idx >= 0 ? s_devices[idx] : new SSVDeviceInfo();
			return idx >= 0;
		}
	}

	internal static int SVDEV_AddDevice(SSVDeviceInfo info)
	{
		if (string.IsNullOrEmpty(info.DeviceID))
			return SVERR_INVALID_PARAMETER;
		lock (s_devLock)
		{
			if (s_devices.Any(d => d.DeviceID == info.DeviceID))
				return SVERR_DEVICE_EXISTS;
			s_devices.Add(info);
		}
		return SV_OK;
	}

	internal static int SVDEV_RemoveDevice(string strDeviceID)
	{
		lock (s_devLock)
		{
			return s_devices.RemoveAll(d => d.DeviceID == strDeviceID) > 0 ? SV_OK : SVERR_DEVICE_NOT_FOUND;
		}
	}

	private static readonly string[] s_devAttribs = { "Label", "Desc", "Type", "ID", "Scanner", "ScanAddress", "CCM", "CCMAddress", "IAM", "IAMAddress", "FirmwareVersion" };

	internal static int SVDEV_SaveDeviceConfig()
	{
		try
		{
			XElement root = new XElement("Devices");
			lock (s_devLock)
			{
				foreach (SSVDeviceInfo d in s_devices)
				{
					string[] values = { d.Label, d.Desc, d.TypeByName, d.DeviceID, d.UsedScanner, d.UsedScanAddress, d.CCM, d.CCMAddress, d.IAM, d.IAMAddress, d.FirmwareVersion };
					XElement e = new XElement("Device");
					for (int i = 0; i < values.Length; i++)
						e.SetAttributeValue(s_devAttribs[i], values[i] ?? "");
					root.Add(e);
				}
			}
			new XDocument(root).Save(SVDEV_ConfigFile);
			return SV_OK;
		}
		catch (Exception)
		{
			return SVERR_FILE_IO;
		}
	}

	/// <summary>A missing config file is an empty registry.</summary>
	internal static int SVDEV_LoadDeviceConfig()
	{
		string file = SVDEV_ConfigFile;
		List<SSVDeviceInfo> list = new List<SSVDeviceInfo>();
		if (File.Exists(file))
		{
			try
			{
				foreach (XElement e in XDocument.Load(file).Root.Elements("Device"))
				{
					string[] v = s_devAttribs.Select(a => (string)e.Attribute(a) ?? "").ToArray();
					list.Add(new SSVDeviceInfo
					{
						Label = v[0], Desc = v[1], TypeByName = v[2], DeviceID = v[3], UsedScanner = v[4], UsedScanAddress = v[5],
						CCM = v[6], CCMAddress = v[7], IAM = v[8], IAMAddress = v[9], FirmwareVersion = v[10]
					});
				}
			}
			catch (Exception)
			{
				return SVERR_FILE_IO;
			}
		}
		lock (s_devLock)
		{
			s_devices.Clear();
			s_devices.AddRange(list);
			s_devLoaded = true;
		}
		return SV_OK;
	}
}
