#region Using Directives

using System.IO.Ports;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;

#endregion

namespace Valrarix.Devices
{
	/// <summary>
	/// The settings of a serial port (see ComPort).
	/// </summary>
	public class ComPortConfig : ITransportLayerConfig
	{
		public ComPortConfig(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
		{
			PortName = portName;
			BaudRate = baudRate;
			Parity = parity;
			DataBits = dataBits;
			StopBits = stopBits;
			Handshake = handshake;
		}

		/// <summary>
		/// Reads the settings from the current node of the config file; missing values default to
		/// 8N1 without handshake.
		/// </summary>
		public ComPortConfig(SVXMLConfigFile configFile)
			: this(configFile.Read<string>("PortName"), configFile.Read<int>("BaudRate"),
				configFile.Read("Parity", Parity.None), configFile.Read("DataBits", 8),
				configFile.Read("StopBits", StopBits.One), configFile.Read("Handshake", Handshake.None))
		{
		}

		public string PortName { get; private set; }

		public int BaudRate { get; private set; }

		public Parity Parity { get; private set; }

		public int DataBits { get; private set; }

		public StopBits StopBits { get; private set; }

		public Handshake Handshake { get; private set; }
	}
}
