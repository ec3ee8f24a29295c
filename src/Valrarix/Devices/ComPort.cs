/*
 * Wraps a serial port behind the same transport interface. It is built either from explicit line
 * settings, where the short constructor defaults to 8 data bits, no parity, one stop bit and no
 * handshake, or from a config object. Open closes any existing port and then opens a new one.
 * Reads and writes use the port directly, so they need Open to have run first. Each read loops
 * until the requested count has arrived.
 */
#region Using Directives

using System;
using System.IO.Ports;
using CYVELIA.Hal.Interfaces;

#endregion

namespace Valrarix.Devices
{
	public class ComPort : ITransportLayer, IDisposable  
	{
		private bool _disposed;

		private SerialPort _port;
		
		private readonly ComPortConfig _config;

		public ComPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
		{
			_config = new ComPortConfig(portName, baudRate, parity, dataBits, stopBits, handshake);
		}

		public ComPort(string portName, int baudRate)
			: this(portName, baudRate, Parity.None, 8, StopBits.One, Handshake.None)
		{
		}

		public ComPort(ITransportLayerConfig config)
		{
			// The cast throws if the config is not a ComPortConfig.
			_config = (ComPortConfig)config;
		}

		~ComPort()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (_disposed) return;

			Close();

			_disposed = true;
		}

		public void Open()
		{
			Close();
			_port = new SerialPort(_config.PortName, _config.BaudRate, _config.Parity, _config.DataBits, _config.StopBits);
			_port.Handshake = _config.Handshake;
			_port.Open();
		}

		public void Close()
		{
			if (IsOpen)
				_port.Close();
		}

		public void Flush()
		{
			// Discards any buffered input by reading and dropping it. Pending output is not
			// flushed.
			_port.ReadExisting();
		}

		public void Write(byte[] Data, int TimeoutMs)
		{
			_port.WriteTimeout = TimeoutMs; // Milliseconds. Infinite timeout is set with the value -1
			_port.Write(Data, 0, Data.Length);
		}

		public void Write(byte[] Data)
		{
			_port.WriteTimeout = -1; // Milliseconds. Infinite timeout is set with the value -1
			_port.Write(Data, 0, Data.Length);
		}

		public void Read(byte[] Data, int Offset, int BytesToRead, int TimeoutMs)
		{
			int BytesRead = 0;

			_port.ReadTimeout = TimeoutMs; // Milliseconds, Infinite timeout is set with the value -1
			do
			{
				// The timeout applies to each underlying read, not to the whole loop. For example,
				// 8 bytes arriving as 3 then 5 are stored at Offset and then at Offset+3.
				BytesRead += _port.Read(Data,Offset + BytesRead, BytesToRead - BytesRead);
			} while(BytesRead < BytesToRead);
		}

		public void Read(byte[] Data, int Offset, int BytesToRead)
		{
			int BytesRead = 0;

			_port.ReadTimeout = -1; // Milliseconds, Infinite timeout is set with the value -1
			do
			{
				BytesRead += _port.Read(Data,Offset + BytesRead, BytesToRead - BytesRead);
			} while(BytesRead < BytesToRead);
		}

		public void Abort()
		{
			// Abort always throws for serial ports.
			throw new Exception("Abort not implemented");
		}

		public bool IsOpen
		{
			get
			{
				return ((_port != null) && _port.IsOpen);
			}
		}
	}
}
