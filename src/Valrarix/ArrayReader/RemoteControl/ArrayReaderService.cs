/*
 * Accepts TCP clients for remote control of an IReader and drops all earlier connections whenever
 * a new client arrives. Start stores the configuration, reader and timeout in static fields, opens
 * the listener and begins one asynchronous accept. Each accept callback disposes the old
 * RemoteConnection objects, raises Connected, builds a new connection from the stored fields and
 * then starts the next accept. A connection's own disconnect and error callbacks are routed into
 * the static Disconnected and Error events.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using CYVELIA.Misc;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader;
using CYVELIA.Lib.Logging;
using Valrarix.ArrayReader.RemoteControl;

namespace Valrarix.ArrayReader.RemoteControl
{
	public class ArrayReaderService
	{
		#region private fields
		/// <summary>
		/// Cleared before each add, so after an accept it holds at most one connection.
		/// </summary>
		static List<RemoteConnection> m_remoteConnections = new List<RemoteConnection>();
		static IReader m_reader = null;
		static SystemConfig m_systemConfig = null;
		static TcpListener m_tcpServer = null;
		/// <summary>
		/// Replaced by Start and handed to every RemoteConnection built afterwards.
		/// </summary>
		static int m_execTimeOutMs = 5000;
		#endregion

		#region public events
		public static event Action Connected;
		public static event Action Disconnected;
		public static event Action Error;
		#endregion

		#region public methods
		/// <summary>
		/// Call this before any client can connect, because the accept callback reads the fields
		/// set here. Errors from parsing, the permission demand or listening are logged and not
		/// rethrown.
		/// </summary>
		public static void Start(SystemConfig systemConfig, IReader reader, string hostName, int port, int execTimeOutMs)
		{
			m_systemConfig = systemConfig;
			m_reader = reader;
			m_execTimeOutMs = execTimeOutMs;

			try
			{
				// hostName must be an IP literal, because IPAddress.Parse does no DNS lookup. A
				// name such as "localhost" therefore throws here and is only logged.
				IPAddress address = GetIpAddress(hostName);
				SocketPermission socketPerm = new SocketPermission(
					System.Security.Permissions.PermissionState.None);
				socketPerm.AddPermission(NetworkAccess.Accept, TransportType.Tcp, hostName, port);
				socketPerm.Demand();

				m_tcpServer = new TcpListener(address, port);
				m_tcpServer.Start();
				
				OnAddNewLogString("Wait for incoming TCP/IP connection ...");

				// The listener travels as AsyncState so the callback can end the accept on it.
				m_tcpServer.BeginAcceptTcpClient(new AsyncCallback(DoAcceptTcpClientCallback), m_tcpServer);
			}
			catch (Exception exc)
			{
				SVLogger.Error("Exception", exc);
			}
		}

		static IPAddress GetIpAddress(string hostName)
		{
			IPAddress ipAddr = IPAddress.Parse(hostName);
			return ipAddr;
		}

		/// <summary>
		/// Prints every address that DNS returns for hostName. A resolve failure is printed rather
		/// than thrown.
		/// </summary>
		static void DumpIpAddressList(string hostName)
		{
			try
			{
				IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
				
				foreach (IPAddress address in hostEntry.AddressList)
				{
					Console.WriteLine("AddressFamily: " + address.AddressFamily.ToString());
					if (address.AddressFamily.ToString() == ProtocolFamily.InterNetworkV6.ToString())
					{
						Console.WriteLine("Scope Id: " + address.ScopeId.ToString());
					}
					
					Console.WriteLine("Address: " + address.ToString());
					Console.Write("AddressBytes: ");
					
					byte [] addressBytes = address.GetAddressBytes ();
					
					foreach (byte b in addressBytes)
					{
						Console.Write(b);
					}
					
					Console.WriteLine("\r\n");
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("[DoResolve] Exception: " + ex.ToString());
			}
		}

		static void DoAcceptTcpClientCallback(IAsyncResult ar)
		{
			// Get the listener that handles the client request.
			try
			{
				TcpListener listener = (TcpListener)ar.AsyncState;

				// End the operation.
				TcpClient client = listener.EndAcceptTcpClient(ar);

				// The finally restarts the accept even when disposing an old connection or
				// building the new one throws. That exception then reaches the outer catch and is
				// logged.
				try
				{
					// close all old connections
					foreach (RemoteConnection con in m_remoteConnections)
					{
						con.Dispose();
					}
					m_remoteConnections.Clear();

					// Raised before the RemoteConnection is constructed, so Connected fires even
					// if the protocol bootstrap then fails.
					OnConnected();
					// add connection
					m_remoteConnections.Add(
							new RemoteConnection(m_systemConfig,
								m_reader, client, m_execTimeOutMs, 
								OnDisconnected, OnError));
				}
				finally
				{
					// wait for the next connection
					m_tcpServer.BeginAcceptTcpClient(new AsyncCallback(DoAcceptTcpClientCallback), m_tcpServer);
				}
			}
			catch (Exception exc)
			{
				SVLogger.Error("Exception", exc);
			}
		}

		protected static void OnConnected()
		{
			OnAddNewLogString(String.Format("New connection established"));
			if (Connected != null)
			{
				Connected();
			}
		}
		protected static void OnDisconnected()
		{
			OnAddNewLogString(String.Format("Disconnected"));
			if (Disconnected != null)
			{
				Disconnected();
			}
		}
		protected static void OnError()
		{
			OnAddNewLogString(String.Format("Error"));
			if (Error != null)
			{
				Error();
			}
		}
		static void OnAddNewLogString(string log)
		{
		}
		#endregion
	}
}
