/*
 * Immutable description of one camera device, held as eleven strings from the public constructor.
 * The internal constructor and ToNative copy field by field between this class and the native
 * SSVDeviceInfo, and CreateVirtualDevice builds a whole description from a label alone.
 */
using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO
{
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

		/// <summary>
		/// Strings are stored as given; null is accepted and kept.
		/// </summary>
		public CSVDeviceInfo(string strDeviceLabel, string strDeviceDesc, string strDeviceTypeByName, string strDeviceID,
			string strUsedScanner, string strUsedScanAddress, string strCCM, string strCCMAddress, string strIAM,
			string strIAMAddress, string strFirmwareVersion)
		{
			this.m_strDeviceLabel = strDeviceLabel;
			this.m_strDeviceDesc = strDeviceDesc;
			this.m_strDeviceTypeByName = strDeviceTypeByName;
			this.m_strDeviceID = strDeviceID;
			this.m_strUsedScanner = strUsedScanner;
			this.m_strUsedScanAddress = strUsedScanAddress;
			this.m_strCCM = strCCM;
			this.m_strCCMAddress = strCCMAddress;
			this.m_strIAM = strIAM;
			this.m_strIAMAddress = strIAMAddress;
			this.m_strFirmwareVersion = strFirmwareVersion;
		}

		/// <summary>
		/// Arguments must follow the public constructor's parameter order; since all are strings, a
		/// swapped pair would still compile and silently mislabel two fields.
		/// </summary>
		internal CSVDeviceInfo(SSVDeviceInfo Info)
			: this(Info.Label, Info.Desc, Info.TypeByName, Info.DeviceID, Info.UsedScanner, Info.UsedScanAddress,
				Info.CCM, Info.CCMAddress, Info.IAM, Info.IAMAddress, Info.FirmwareVersion)
		{
		}

		/// <summary>
		/// Inverse of the internal constructor; a round trip returns the same eleven strings.
		/// </summary>
		internal SSVDeviceInfo ToNative()
		{
			return new SSVDeviceInfo
			{
				Label = m_strDeviceLabel, Desc = m_strDeviceDesc, TypeByName = m_strDeviceTypeByName, DeviceID = m_strDeviceID,
				UsedScanner = m_strUsedScanner, UsedScanAddress = m_strUsedScanAddress, CCM = m_strCCM,
				CCMAddress = m_strCCMAddress, IAM = m_strIAM, IAMAddress = m_strIAMAddress, FirmwareVersion = m_strFirmwareVersion
			};
		}

		/// <summary>
		/// A virtual camera device of type "VIRTUAL". Its frames come from the image file or folder set
		/// as the scan address of the device with the same ID in the device configuration, else from a
		/// generated pattern.
		/// </summary>
		public static CSVDeviceInfo CreateVirtualDevice(string strDeviceLabel)
		{
			// Example: label "Cam1" gives device ID "VIRTUAL_Cam1", CCM and IAM addresses "Cam1",
			// an empty scan address and firmware "1.0.0".
			return new CSVDeviceInfo(strDeviceLabel, "Virtual camera", "VIRTUAL", "VIRTUAL_" + strDeviceLabel,
				"VIRTUAL", "", "VIRTUAL", strDeviceLabel, "VIRTUAL", strDeviceLabel, "1.0.0");
		}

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
		/// Dispose releases nothing; every field is a managed string.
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
