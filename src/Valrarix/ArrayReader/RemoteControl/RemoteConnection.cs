/*
 * Serves one TCP client that remote-controls the reader. The constructor agrees on a protocol
 * version over the transport and, only for V1, creates a queued worker and a Protocol whose
 * request callback queues each incoming Telegram onto that worker. DoRCProtocolRequests dispatches
 * on the command id, calls the reader or the current RemoteJob, and replies with an ACK carrying
 * serialized results or a NAK built from the exception. Reader events are forwarded to the client
 * as outgoing commands only after a successful RequestControl, until ReleaseControl unsubscribes
 * them. Dispose releases control, then stops the worker and closes the transport.
 */
using System;
using System.Net.Sockets;

using System.Collections.Generic;

using CYVELIA.Misc;
using ArrayReaderRemoteControl;
using CYVELIA.Lib.Core;
using System.Xml;
using System.Threading;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.DataLayer;
using VersionInfo = CYVELIA.Hal.Interfaces.VersionInfo;

namespace Valrarix.ArrayReader.RemoteControl
{
	internal class RemoteConnection : IDisposable
	{
		#region private fields
		private bool m_disposed = false;
		private CYVELIA.SVReader.Utils.SystemConfig m_systemConfig = null;
		private CYVELIA.SVReader.IReader m_reader = null;
		private ITransportLayer m_transportLayer = null;
		private ArrayReaderRemoteControl.Protocol m_protocol = null;
		private SVQueuedThread m_rcProtocolRequestWorker = null;
		/// <summary>
		/// Set by StartMethod. The result and image queries throw "no remote job" while it is null,
		/// and ReleaseControl clears it only when RemoteControlDeleteScanJobs is set.
		/// </summary>
		private CYVELIA.SVReader.RemoteJob m_remoteJob = null;
		/// <summary>
		/// Owner callbacks, invoked from the protocol's OnClosed and OnError events.
		/// </summary>
		private Action m_disconnected;
		private Action m_error;
		#endregion

		#region public fields
		public RemoteConnection(CYVELIA.SVReader.Utils.SystemConfig systemConfig, CYVELIA.SVReader.IReader reader,
		                        TcpClient tcpClient, int executionTimeOutMs, Action disconnected, Action error)
		{
			m_systemConfig = systemConfig;
			m_reader = reader;
			m_disconnected = disconnected;
			m_error = error;

			m_transportLayer = new TransportLayerTcp(tcpClient);

			// The version exchange runs before anything else uses the transport. Any version other
			// than V1 closes the transport and throws, so the caller receives no object to
			// dispose.
			ProtocolBootstrap.ProtocolVersion protVer = ProtocolBootstrap.Server(m_transportLayer, executionTimeOutMs);
			if (protVer == ProtocolBootstrap.ProtocolVersion.V1)
			{
				// The worker is created before the Protocol, whose request callback OnRcRequest
				// triggers this worker.
				m_rcProtocolRequestWorker = new SVQueuedThread(ThreadPriority.Normal, DoRCProtocolRequests, "RemoteConnection.DoRCProtocolRequests");
				m_protocol = new ArrayReaderRemoteControl.Protocol(m_transportLayer, OnRcRequest, 1, 99, "server");
				m_protocol.ExecuteTimeoutMs = executionTimeOutMs;
			}
			else
			{
				m_transportLayer.Dispose();
				throw new Exception("unknown protocol version: " + protVer);
			}
			
			m_disposed = false;

			// These handlers are attached only after the protocol is fully set up.
			m_protocol.OnError += new EventHandler<Protocol.ProtocolErrorEventArgs>(m_protocol_OnError);
			m_protocol.OnClosed += new EventHandler(m_protocol_OnClosed);
		}
		#endregion

		void m_protocol_OnClosed(object sender, EventArgs e)
		{
			if (m_disconnected != null)
			{
				m_disconnected();
			}
		}

		void m_protocol_OnError(object sender, Protocol.ProtocolErrorEventArgs e)
		{
			if (m_error != null)
			{
				m_error();
			}
			else
			{
				CYVELIA.Lib.Logging.SVLogger.Debug("error", null);
			}
		}

		/// <summary>
		/// Dispose(bool) does not branch on its flag, so the finalizer runs the same release steps
		/// as Dispose().
		/// </summary>
		~RemoteConnection()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Repeated calls return at once. Each of the three release stages has its own try, so a
		/// failure in one stage still lets the later stages run. Every exception is swallowed.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (m_disposed)
				return;

			try
			{
				if (m_protocol != null)
				{
					// Removing a new delegate instance works because delegates compare equal by
					// target and method. Unhooking first keeps any OnClosed or OnError raised
					// during Protocol.Dispose from reaching the owner callbacks.
					m_protocol.OnError -= new EventHandler<Protocol.ProtocolErrorEventArgs>(m_protocol_OnError);
					m_protocol.OnClosed -= new EventHandler(m_protocol_OnClosed);

					// Runs even if control was never requested; removing handlers that were never
					// added has no effect. An exception here skips the rest of this block.
					ReleaseControl();
					m_protocol.Dispose();
				}

				m_protocol = null;
			}
			catch (Exception)
			{
			}

			try
			{
				if (m_rcProtocolRequestWorker != null)
					m_rcProtocolRequestWorker.Stop(500);

				m_rcProtocolRequestWorker = null;
			}
			catch (Exception)
			{
			}

			try
			{
				// The transport is closed last, after the protocol and the worker that use it.
				if (m_transportLayer != null)
					m_transportLayer.Dispose();
				m_transportLayer = null;
			}
			catch (Exception)
			{
			}

			m_disposed = true;

			m_disposed = true;
		}

		private IRemoteControlSerializer GetSerializer()
		{
			return new RemoteControlSerializer();
		}
		private IRemoteControlDeserializer GetDeserializer(byte[] data)
		{
			return new RemoteControlDeserializer(data);
		}

		/// <summary>
		/// The text is wrapped around the original exception as its inner exception and sent as an
		/// Error command. errorID and title are not sent.
		/// </summary>
		void m_reader_OnError(int errorID, string errorText, Exception error = null, string title = null)
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				Exception exc = new Exception(errorText, error);
				rcs.Serialize(exc);
				m_protocol.Execute(Protocol.CmdId.Error, rcs.GetData());
			}
		}
		/// <summary>
		/// A null exc means success and is sent as an empty Exception, so the payload always holds
		/// one serialized exception.
		/// </summary>
		void m_reader_OnInitDone(Exception exc)
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				if (exc == null)
					exc = new Exception();
				rcs.Serialize(exc);
				m_protocol.Execute(Protocol.CmdId.InitDone, rcs.GetData());
			}
		}
		void m_reader_OnShutdownDone(Exception exc)
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				if (exc == null)
					exc = new Exception();

				rcs.Serialize(exc);
				m_protocol.Execute(Protocol.CmdId.ShutdownDone, rcs.GetData());
			}
		}
		/// <summary>
		/// On success the command carries no payload, and on failure it carries the serialized
		/// exception. The client tells the two cases apart by whether data is present.
		/// </summary>
		void m_reader_OnTrayClosed(Exception exc)
		{
			if (exc == null)
				m_protocol.Execute(Protocol.CmdId.OnTrayClosed);
			else
			{
				using (IRemoteControlSerializer rcs = GetSerializer())
				{
					rcs.Serialize(exc);
					m_protocol.Execute(Protocol.CmdId.OnTrayClosed, rcs.GetData());
				}
			}
		}
		void m_reader_OnTrayOpened(Exception exc)
		{
			if (exc == null)
				m_protocol.Execute(Protocol.CmdId.OnTrayOpened);
			else
			{
				using (IRemoteControlSerializer rcs = GetSerializer())
				{
					rcs.Serialize(exc);
					m_protocol.Execute(Protocol.CmdId.OnTrayOpened, rcs.GetData());
				}
			}
		}

		/// <summary>
		/// The fields are written in the order the client must read them: id, success flag, result
		/// XML, progress.
		/// </summary>
		void m_reader_OnExperimentDone(string experimentID, bool succeeded, string experimentResultXML, double progress)
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				// BinaryFormatter cannot serialize null: an empty text stands for none.
				rcs.Serialize(experimentID ?? "");
				rcs.Serialize(succeeded);
				rcs.Serialize(experimentResultXML ?? "");
				rcs.Serialize(progress);
				m_protocol.Execute(Protocol.CmdId.OnExperimentDone, rcs.GetData());
			}
		}
		void m_reader_OnScanDone(Exception exc, string scanResultXML)
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				// BinaryFormatter cannot serialize null: success is an exception with an empty message.
				rcs.Serialize(exc ?? new Exception(""));
				rcs.Serialize(scanResultXML ?? "");
				m_protocol.Execute(Protocol.CmdId.OnScanDone, rcs.GetData());
			}
		}
		/// <summary>
		/// An abort is sent with the same empty-message exception that marks success in OnScanDone.
		/// </summary>
		void m_reader_OnScanAborted()
		{
			using (IRemoteControlSerializer rcs = GetSerializer())
			{
				rcs.Serialize(new Exception(""));
				m_protocol.Execute(Protocol.CmdId.OnScanAborted, rcs.GetData());
			}
		}

		/// <summary>
		/// The item is packed as [query, sender], which DoRCProtocolRequests unpacks by index.
		/// </summary>
		private void OnRcRequest(Telegram query, Action<Telegram> fSendResponse)
		{
			// the net effect of this callback is to start the DoRCProtocolRequests
			// in anormal .Net thread
			m_rcProtocolRequestWorker.Trigger(new object[] { query, fSendResponse });
		}

		/// <summary>
		/// Runs on the worker for each queued item. The stop marker returns at once and sends
		/// nothing. Otherwise it sends the ACK, or, when anything in the try throws (including an
		/// unknown command id), a NAK built from that exception. A ThreadAbortException is logged
		/// and rethrown without a NAK.
		/// </summary>
		private object DoRCProtocolRequests(object data)
		{
			if (data is SVQueuedThread.ActionThreadStop)
			{
				return null;
			}

			Telegram query = (Telegram)((object[])data)[0];
			Action<Telegram> fSendResponse = (Action<Telegram>)((object[])data)[1];

			try
			{
				// The ACK is built before the switch, so commands with no result reply with it
				// unchanged.
				Telegram response = Telegram.GetACQ(query);
				
				switch ((Protocol.CmdId)query.CmdID)
				{
					// These four commands are acknowledged at once. Their outcome reaches the
					// client later through reader events, which are forwarded only while control
					// is held.
					case Protocol.CmdId.StartInit:
					{
						// if requested, always OK, 
						// errors are communicated by events
						m_reader.Start(false);
					}
					break;

					case Protocol.CmdId.StartShutdown:
					{
						// always OK, 
						// errors are communicated by events
						m_reader.DeInit(false);
					}
					break;

					case Protocol.CmdId.UnloadSample:
					{

						// always OK, 
						// errors are communicated by events
						m_reader.OpenTray();
					}
					break;

					case Protocol.CmdId.LoadSample:
					{

						// always OK, 
						// errors are communicated by events
						m_reader.CloseTray();
					}
					break;

					// The granted flag is the only payload. When it is true, the reader's event
					// handlers have now been attached.
					case Protocol.CmdId.RequestControl:
					{
						bool result = RequestControl();
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(result);
							response.Data = rcs.GetData();
						}
					}
					break;

					case Protocol.CmdId.ReleaseControl:
					{
						ReleaseControl();
					}
					break;

					// An exception with an empty message means success. Failures, including "no
					// remote job" when StartMethod was never called, are returned inside the ACK
					// as (Exception("no remote job"), "") rather than as a NAK.
					case Protocol.CmdId.GetResult:
					{
						Exception exc = new Exception("");
						string result = "";

						{
							try
							{
								XmlDocument resultDoc = GetResult();
								result = resultDoc.OuterXml;
							}
							catch (Exception exc2)
							{
								exc = TranslateException(exc2);
							}
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(result);
							response.Data = rcs.GetData();
						}
					}
					break;

					// The payload is read as method id, then flag. A malformed payload or a
					// failure in StartMethod produces a NAK rather than an ACK payload.
					case Protocol.CmdId.StartMethod:
					{
						IRemoteControlDeserializer rcd = GetDeserializer(query.Data);
						
						string methodID = rcd.Deserialize<string>();
						bool fireMicroarrayEvent = rcd.Deserialize<bool>();

						StartMethod(methodID, fireMicroarrayEvent);
					}
					break;

					case Protocol.CmdId.AbortMethod:
					{
						// will always work, aborting will be signalled with OnScanAborted
						m_reader.AbortScan();
					}
					break;

					// A failure is returned as the raw, untranslated exception in the ACK data. On
					// success Data stays unset.
					case Protocol.CmdId.UploadMethod:
					{
						try
						{
							UploadMethod(query.Data);
						}
						catch(Exception exc2)
						{
							using (IRemoteControlSerializer rcs = GetSerializer())
							{
								rcs.Serialize(exc2);
								response.Data = rcs.GetData();
							}
						}
					}
					break;

					case Protocol.CmdId.GetImageInfo:
					{
						IRemoteControlDeserializer rcd = GetDeserializer(query.Data);
						string imgId = rcd.Deserialize<string>();

						Exception exc = new Exception("");
						int width = 0;
						int height = 0;
						int bitdepth = 0;
						{
							try
							{
								GetImageInfo(imgId, out width, out height, out bitdepth);
							}
							catch (Exception exc2)
							{
								exc = TranslateException(exc2);
							}
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(width);
							rcs.Serialize(height);
							rcs.Serialize(bitdepth);
							response.Data = rcs.GetData();
						}
					}
					break;

					// The request order is image id, offsetX, offsetY, width, height, releaseData.
					// A null image is sent as an empty array.
					case Protocol.CmdId.GetImageData:
					{
						IRemoteControlDeserializer rcd = GetDeserializer(query.Data);
						string imgId = rcd.Deserialize<string>();
						int offsetX = rcd.Deserialize<int>();
						int offsetY = rcd.Deserialize<int>();
						int width = rcd.Deserialize<int>();
						int height = rcd.Deserialize<int>();
						bool releaseData = rcd.Deserialize<bool>();
						Exception exc = new Exception("");
						byte[] img = null;

						{
							try
							{
								img = GetImageData(imgId, offsetX, offsetY, width, height, releaseData);
							}
							catch (Exception exc2)
							{
								exc = TranslateException(exc2);
							}
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(img ?? new byte[0]);
							response.Data = rcs.GetData();
						}
					}
					break;

					// Each VersionInfo is flattened to a [Component, Version] pair. If the reader
					// throws partway through the loop, the pairs added so far are still sent.
					case Protocol.CmdId.GetVersionInfo:
					{
						Exception exc = new Exception("");
						List<string[]> list = new List<string[]>();
						try
						{
							List<VersionInfo> tmpList = m_reader.GetVersionInfo();
							foreach (VersionInfo item in tmpList)
							{
								list.Add(new string[] { item.Component, item.Version });
							}
						}
						catch (Exception exc2)
						{
							exc = TranslateException(exc2);
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(list);
							response.Data = rcs.GetData();
						}
					}
					break;

					case Protocol.CmdId.GetInstrumentId:
					{
						Exception exc = new Exception("");
						string instrumentId = "";
						try
						{
							instrumentId = m_reader.GetSerialNo();
						}
						catch (Exception exc2)
						{
							exc = TranslateException(exc2);
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(instrumentId);
							response.Data = rcs.GetData();
						}
					}
					break;

					// The state is sent as the integer value of the reader's enum, and as 0 on
					// failure.
					case Protocol.CmdId.GetInstrumentState:
					{
						Exception exc = new Exception("");
						int state = 0;
						try
						{
							state = (int)m_reader.GetInstrumentState();
						}
						catch (Exception exc2)
						{
							exc = TranslateException(exc2);
						}
						using (IRemoteControlSerializer rcs = GetSerializer())
						{
							rcs.Serialize(exc);
							rcs.Serialize(state);
							response.Data = rcs.GetData();
						}
					}
					break;

					// Falls through to the general catch, so the client receives a NAK.
					default:
						throw new Exception("unknown command");
				}

				fSendResponse(response);
			}
			catch (ThreadAbortException exc)
			{
				CYVELIA.Lib.Logging.SVLogger.Info(exc.ToString());
				throw;
			}
			catch (Exception exc)
			{
				CYVELIA.Lib.Logging.SVLogger.Warning("!!Exception: (RC::DoRCProtocolRequests)" + exc, null);
				Telegram nak = Telegram.GetNAK(query, exc);
				fSendResponse(nak);
			}

			return null;
		}

		/// <summary>
		/// Any derived exception is replaced by a plain Exception that keeps only the message. For
		/// example, ArgumentException("bad id") becomes Exception("bad id"), losing its type, inner
		/// exception and stack. A plain Exception is returned unchanged.
		/// </summary>
		private Exception TranslateException (Exception exc)
		{
			if (exc.GetType() != typeof (Exception))
			{
				// if the exception is of a derived type..
				return new Exception (exc.Message);
			}
			else
			{
				return exc;
			}
		}

		#region CommandHander
		/// <summary>
		/// The remote method under ExperimentPath is cleaned up before the uploaded data is
		/// imported.
		/// </summary>
		private void UploadMethod(byte[] data)
		{
			DataLayer2 dataLayer = new DataLayer2(m_systemConfig.ExperimentPath,
													m_systemConfig.RackPath,
													m_systemConfig.PlateHolderPath,
													m_systemConfig.ScanJobPath,
													m_systemConfig.TeachInPath,
													m_systemConfig.ResultsDestPath);

			dataLayer.CleanupRemoteMethod(m_systemConfig.ExperimentPath);

			dataLayer.ImportRemoteMethod(m_systemConfig.RackPath, m_systemConfig.ExperimentPath, data);
		}

		/// <summary>
		/// Any earlier job is cleaned up first. The new job's destination folder is then deleted
		/// recursively before the scan starts writing into it.
		/// </summary>
		public void StartMethod(string methodID, bool fireMicroarrayEvent)
		{
			// if we are still busy with the old job -> well, sorry...
			if (m_remoteJob != null)
			{
				m_remoteJob.Cleanup();
			}

			// prepare remote job
			m_remoteJob = new RemoteJob(m_systemConfig);
			DataLayer2.RemoveDirectoryRecursive(m_remoteJob.DestFolder, null);

			m_reader.StartScan(m_remoteJob.ScanJobId, m_remoteJob.ScanJobName, m_remoteJob.DestFolder);
		}

		/// <summary>
		/// Handlers are attached only when the reader grants control. Each successful call adds
		/// another set, so repeating it would forward every event once per call.
		/// </summary>
		private bool RequestControl()
		{
			bool result = m_reader.RequestControl();
			if (result)
			{
				m_reader.OnTrayOpenedEx += new TrayActionHandlerEx(m_reader_OnTrayOpened);
				m_reader.OnTrayClosedEx += new TrayActionHandlerEx(m_reader_OnTrayClosed);
				m_reader.OnScanDoneEx += new ScanDoneHandlerEx(m_reader_OnScanDone);
				m_reader.OnExperimentDone += new ExperimentDoneHandler(m_reader_OnExperimentDone);
				m_reader.OnScanAborted += new ScanAbortedHandler(m_reader_OnScanAborted);
				m_reader.OnShutdownCompletedEx += new ShutdownCompletedHandlerEx(m_reader_OnShutdownDone);
				m_reader.OnInitDoneEx += new StartupFinishedHandlerEx(m_reader_OnInitDone);
				m_reader.OnError += new ErrorHandler(m_reader_OnError);
			}
			return result;
		}
		/// <summary>
		/// Called by the ReleaseControl command and by Dispose. It detaches all eight handlers,
		/// optionally discards the remote job, always cleans up the remote method, and only then
		/// releases the reader.
		/// </summary>
		public void ReleaseControl()
		{
			m_reader.OnError -= new ErrorHandler(m_reader_OnError);
			m_reader.OnInitDoneEx -= new StartupFinishedHandlerEx(m_reader_OnInitDone);
			m_reader.OnShutdownCompletedEx -= new ShutdownCompletedHandlerEx(m_reader_OnShutdownDone);
			m_reader.OnExperimentDone -= new ExperimentDoneHandler(m_reader_OnExperimentDone);
			m_reader.OnScanDoneEx -= new ScanDoneHandlerEx(m_reader_OnScanDone);
			m_reader.OnScanAborted -= new ScanAbortedHandler(m_reader_OnScanAborted);
			m_reader.OnTrayClosedEx -= new TrayActionHandlerEx(m_reader_OnTrayClosed);
			m_reader.OnTrayOpenedEx -= new TrayActionHandlerEx(m_reader_OnTrayOpened);

			if (m_systemConfig.RemoteControlDeleteScanJobs && m_remoteJob != null)
			{
				m_remoteJob.Cleanup();
				m_remoteJob = null;
			}

			DataLayer2 dataLayer = new DataLayer2(m_systemConfig.ExperimentPath,
													m_systemConfig.RackPath,
													m_systemConfig.PlateHolderPath,
													m_systemConfig.ScanJobPath,
													m_systemConfig.TeachInPath,
													m_systemConfig.ResultsDestPath);
			dataLayer.CleanupRemoteMethod(m_systemConfig.ExperimentPath);

			m_reader.ReleaseControl();
		}

		/// <summary>
		/// Used by the GetResult command, which turns this exception into an ACK payload.
		/// </summary>
		public XmlDocument GetResult()
		{
			if (m_remoteJob == null)
			{
				throw new Exception("no remote job");
			}

			return m_remoteJob.GetResult();
		}
		public void GetImageInfo(string imageID, out int width, out int height, out int bitdepth)
		{
			if (m_remoteJob == null)
			{
				throw new Exception("no remote job");
			}

			m_remoteJob.GetImageInfo(imageID, out width, out height, out bitdepth);
		}
		public byte[] GetImageData(string imageID, int offsetX, int offsetY, int width, int height, bool releaseData)
		{
			if (m_remoteJob == null)
			{
				throw new Exception("no remote job");
			}

			return m_remoteJob.GetImageData(imageID, offsetX, offsetY, width, height, releaseData);
		}
		#endregion

	}


}
