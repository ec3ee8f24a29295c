using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;

namespace Pc
{
	/// <summary>
	/// The peer of a TCP transport layer (see TransportLayerTcp).
	/// </summary>
	public class TransportLayerTcpConfig : ITransportLayerConfig
	{
		/// <summary>
		/// Reads HostName and Port from the current node of the config file.
		/// </summary>
		public TransportLayerTcpConfig(SVXMLConfigFile configFile)
		{
			HostName = configFile.Read<string>("HostName");
			Port = configFile.Read<int>("Port");
		}

		public string HostName { get; private set; }

		public int Port { get; private set; }
	}
}
