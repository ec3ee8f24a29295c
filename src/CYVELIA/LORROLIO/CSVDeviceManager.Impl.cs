/*
 * Lists, finds, adds and removes devices through the native device calls; any native result other
 * than 1 throws a CSVException with the matching text.
 */
using System;

namespace CYVELIA.LORROLIO
{
	public sealed partial class CSVDeviceManager
	{
		private static void Check(int retVal)
		{
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		public CSVDeviceInfo[] GetDeviceInfos()
		{
			SSVDeviceInfo[] infos;
			Check(Module1.SVDEV_GetDeviceInfos(out infos));
			return Array.ConvertAll(infos, i => new CSVDeviceInfo(i));
		}

		/// <summary>The device with this label, or null.</summary>
		public CSVDeviceInfo GetDeviceInfo(string strDeviceLabel)
		{
			// Labels are compared exactly, and with duplicate labels the first device in the
			// native list wins.
			return Array.Find(GetDeviceInfos(), i => i.DeviceLabel == strDeviceLabel);
		}

		public void AddDevice(CSVDeviceInfo DeviceInfo)
		{
			Check(Module1.SVDEV_AddDevice(DeviceInfo.ToNative()));
		}

		public void RemoveDevice(string strDeviceID)
		{
			Check(Module1.SVDEV_RemoveDevice(strDeviceID));
		}
	}
}
