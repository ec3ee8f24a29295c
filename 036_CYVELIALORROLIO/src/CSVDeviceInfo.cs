using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// Read-only description of one camera device. It holds no unmanaged resources, so Dispose does
	/// nothing beyond suppressing finalization. ReOpen passes this object back to Open to reopen
	/// the same device.
	/// </summary>
	public class CSVDeviceInfo : System.IDisposable
	{
		private string m_strDeviceLabel;
		private string m_strDeviceDesc;
		private string m_strDeviceTypeByName;
		private string m_strDeviceID;
		private string m_strUsedScanner;
		private string m_strUsedScanAddress;
		private string m_strCCM;
		private string m_strCCMAddress;
		private string m_strIAM;
		private string m_strIAMAddress;
		private string m_strFirmwareVersion;

		public string DeviceLabel
		{
			get
			{
				return this.m_strDeviceLabel;
			}
		}

		public string DeviceDesc
		{
			get
			{
				return this.m_strDeviceDesc;
			}
		}

		public string DeviceTypeByName
		{
			get
			{
				return this.m_strDeviceTypeByName;
			}
		}

		public string DeviceID
		{
			get
			{
				return this.m_strDeviceID;
			}
		}

		public string UsedScanner
		{
			get
			{
				return this.m_strUsedScanner;
			}
		}

		public string UsedScanAddress
		{
			get
			{
				return this.m_strUsedScanAddress;
			}
		}

		public string CCM
		{
			get
			{
				return this.m_strCCM;
			}
		}

		public string CCMAddress
		{
			get
			{
				return this.m_strCCMAddress;
			}
		}

		public string IAM
		{
			get
			{
				return this.m_strIAM;
			}
		}

		public string IAMAddress
		{
			get
			{
				return this.m_strIAMAddress;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return this.m_strFirmwareVersion;
			}
		}

		/// <summary>
		/// There is no finalizer in this class, so the disposing flag is true whenever Dispose() is
		/// the caller.
		/// </summary>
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
