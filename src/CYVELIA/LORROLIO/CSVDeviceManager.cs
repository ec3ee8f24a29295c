/*
 * Wraps the native device library in a disposable object: constructing it initialises the library,
 * and disposing or finalising it de-initialises it, so the instance's lifetime brackets the other
 * calls. Scanning, saving and loading the device configuration each forward to one native function
 * that returns 1 on success; any other code becomes a CSVException carrying the formatted error
 * text.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO.LORROLIOManaged;

namespace CYVELIA.LORROLIO
{
	public sealed partial class CSVDeviceManager : IDisposable
	{
		public CSVDeviceManager()
		{
			int retVal = Module1.SVDEV_InitLibrary();
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		~CSVDeviceManager()
		{
			Dispose(false);
		}

		private void Destructor()
		{
			Module1.SVDEV_DeInitLibrary();
		}

		private void Finalizer()
		{
			Module1.SVDEV_DeInitLibrary();
		}

		public CSVDeviceInfo[] GetDeviceInfos(string strDeviceType)
		{
			CSVDeviceInfo[] infos = GetDeviceInfos();
			ArrayList infosList = new ArrayList();

			for (int i = 0; i < infos.Length; i++)
			{
				// string.Compare here is case- and culture-sensitive, so only exact
				// DeviceTypeByName matches are kept; with no match the result is an empty array,
				// not null.
				if (string.Compare(strDeviceType, infos[i].DeviceTypeByName) == 0)
				{
					infosList.Add(infos[i]);
				}
			}
			return (CSVDeviceInfo[])infosList.ToArray(typeof(CSVDeviceInfo));
		}

		public void Scan(eSVDeviceScannerID Scanner)
		{
			// The managed scanner ID is cast straight to the native enum, so both must keep the
			// same numeric values.
			int retVal = Module1.SVDEV_ScanForDevicesWithScanner((eScanner)Scanner);
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		public void Scan()
		{
			int retVal = Module1.SVDEV_ScanForDevices();
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		public void SaveDeviceConfig()
		{
			int retVal = Module1.SVDEV_SaveDeviceConfig();
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		public void LoadDeviceConfig()
		{
			int retVal = Module1.SVDEV_LoadDeviceConfig();
			if (retVal != 1)
			{
				throw new CSVException(retVal, CSVUtils.FormatErrorString(retVal));
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				Module1.SVDEV_DeInitLibrary();
			}
			else
			{
				Finalizer();
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			// After the explicit de-init, suppressing finalisation stops the finalizer from
			// de-initialising the library a second time.
			GC.SuppressFinalize(this);
		}
	}
}
