/*
 * Connects to a configured host and port over TCP and offers blocking byte reads and writes with
 * per-call timeouts. Open drops any earlier connection, demands connect permission, then connects
 * and keeps the network stream that Flush, Write and Read use. Those throw if the client is
 * missing or not connected. Close releases the stream before the client, and disposal runs Close
 * at most once, whether from Dispose or the finalizer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;

namespace Pc
{
	public class TransportLayerTcp : ITransportLayer, IDisposable
	{
		private   bool                _disposed;
		private   TcpClient           _tcpClient;
		private   NetworkStream       _netStream;
		private readonly TransportLayerTcpConfig _config;
	
		////////////////////////////////////////////////////////////////////////
		// construction
		////////////////////////////////////////////////////////////////////////

		public TransportLayerTcp( ITransportLayerConfig config )
		{
			// The cast throws if the config is another transport type. A null config passes here
			// and only fails in Open when HostName is read.
			_config = (TransportLayerTcpConfig)config;
		}

		////////////////////////////////////////////////////////////////////////
		// destruction
		////////////////////////////////////////////////////////////////////////

		~TransportLayerTcp()
		{
			Dispose( false);
		}
		
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			// The flag is set before Close, so a second call returns early even if the first Close
			// threw.
			_disposed = true;
			Close();
		}

		////////////////////////////////////////////////////////////////////////
		// ITransportLayer Implementation
		////////////////////////////////////////////////////////////////////////

		public void Open()
		{
			// Closing first means reopening replaces the previous connection instead of leaving it
			// open.
			Close();
			SocketPermission permission = new SocketPermission(PermissionState.None);
			permission.AddPermission(NetworkAccess.Connect, TransportType.Tcp, _config.HostName, _config.Port);
			// Demand throws if the permission is not granted, so in that case no client is
			// created.
			permission.Demand();
			_tcpClient = new TcpClient();
			_tcpClient.Connect(_config.HostName, _config.Port);
			_netStream = _tcpClient.GetStream();
		}

		public void Close()
		{
			if (_tcpClient == null)
				return;
			if (_netStream != null)
			{
				_netStream.Close();
				_netStream.Dispose();
			}
			_netStream = null;
			_tcpClient.Close();
			_tcpClient = null;
		}

		public bool IsOpen
		{
			// Connected reflects the last socket operation, so this can stay true after the peer
			// has gone until a read or write notices.
			get { return (_tcpClient != null) && _tcpClient.Connected; }
		}

		public void Flush()
		{
			if (!IsOpen)
				throw new Exception("transport not open");
			_netStream.Flush();
		}

		public void Write( byte[] data )
		{
			// Int32.MaxValue milliseconds is about 24.8 days, used here as an effectively
			// unbounded wait.
			Write(data, Int32.MaxValue);
		}

		public void Write(byte[] data, int timeoutMs )
		{
			if (!IsOpen)
				throw new Exception("transport not open");
			// Both the socket and the stream get the timeout. Any IOException from the write is
			// reported as a timeout, whatever its cause.
			_tcpClient.SendTimeout = timeoutMs;
			_netStream.WriteTimeout = timeoutMs;
			try
			{
				_netStream.Write(data, 0, data.Length);
			}
			catch (System.IO.IOException)
			{
				throw new TimeoutException("transport write timeout");
			}
		}

		public byte[] Read(int bytesToRead, int timeoutMs)
		{
			if (!IsOpen)
				throw new Exception("transport not open");
			var data = new byte[bytesToRead];
			// The four-argument overload does the work. A request for 0 bytes yields an empty
			// array.
			Read(data, 0, bytesToRead, timeoutMs);
			return data;
		}

		public void Read(byte[] data, int offset, int bytesToRead)
		{
			Read(data, offset, bytesToRead, Int32.MaxValue);
		}

		////////////////////////////////////////////////////////////////////////
		// methods
		////////////////////////////////////////////////////////////////////////
	
		public void Read(byte[] data, int offset, int bytesToRead, int timeoutMs)
		{
			if (!IsOpen)
				throw new Exception("transport not open");
			if (bytesToRead == 0)
				return;
			_tcpClient.ReceiveTimeout = timeoutMs;
			_netStream.ReadTimeout = timeoutMs;
			var bytesRead = 0;
			do
			{
				try
				{
					// Reads may return fewer bytes than asked. For example, 10 requested may
					// arrive as 6 then 4, with the second read writing at offset+6.
					var read = _netStream.Read( data, bytesRead + offset, bytesToRead - bytesRead);
					// A zero-byte read means the peer closed the connection, which would otherwise
					// loop forever.
					if (read == 0)
						throw new SVException(); // socket has closed
					bytesRead += read;
				}
				catch (SocketException)
				{
					throw new SVException(); // socket has closed
				}
				catch (System.IO.IOException e)
				{
					// Any IOException is reported as a read timeout, with the original kept as the
					// inner exception.
					throw new TimeoutException("transport read timeout", e);
				}
			} while (bytesRead < bytesToRead);
		}

		public void Abort()
		{
			// no equivalent function for Tcp
		}
	}
}
