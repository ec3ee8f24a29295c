using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Valrarix.ArrayReader.RemoteControl;
using CYVELIA.Lib.Core;
using CYVELIA.Misc;

namespace ArrayReaderRemoteControl
{
    internal class Protocol
    {
        public enum Error
        {
            NoError = 0,
            UnknownError = 1,
        }


        public enum CmdId : byte
        {
            // control cmd id's
            ACK = 0xFD,
            NAK = 0xFE,
            ERROR = 0xFF,

            // host events
            SampleLoaded = 0x01,
            SampleUnloaded = 0x02,
            MethodDone = 0x03,
            MethodAborted = 0x04,
            MicroarrayDone = 0x05,
            InitDone = 0x06,
            ShutdownDownDone = 0x07,

            // the names RemoteConnection raises the host events under
            OnTrayClosed = SampleLoaded,
            OnTrayOpened = SampleUnloaded,
            OnScanDone = MethodDone,
            OnScanAborted = MethodAborted,
            OnExperimentDone = MicroarrayDone,
            ShutdownDone = ShutdownDownDone,
            
            Error = 0x63,

            // client cmd
            ProtocolVersion = 0x64,
            UnloadSample = 0x65,
            LoadSample = 0x66,
            RequestControl = 0x67,
            ReleaseControl = 0x68,
            StartMethod = 0x69,
            AbortMethod = 0x6A,
            GetResult = 0x6B,
            UploadMethod = 0x6C,
            GetImageInfo = 0x6D,
            GetImageData = 0x6E,
            GetVersionInfo = 0x6F,

            GetInstrumentId = 0x70,
            GetInstrumentState = 0x71,
            StartInit = 0x72,
            StartShutdown = 0x73,
        }

        /// <summary>
        /// Client request response classes
        /// </summary>
        #region class RequestItem

        private class RequestItem
        {
            public RequestItem(Telegram query, int timeoutMs)
            {
                Query = query;
                Response = null;
                Error = null;
                TimeoutMs = timeoutMs;
                EvWait = new ManualResetEvent(false);
            }

            public Telegram Query { get; private set; }
            public Telegram Response { get; set; }
            public ManualResetEvent EvWait { get; private set; }
            public Exception Error { get; set; }
            public int TimeoutMs { get; private set; }
        }
        #endregion

        #region class ProtocolErrorEventArgs
        

        public class ProtocolErrorEventArgs : EventArgs
        {
            public ProtocolErrorEventArgs(Exception err)
            {
                Error = err;
            }

            public Exception Error { get; private set; }
            
        }
        #endregion class ProtocolErrorEventArgs

        /// <summary>
        /// request handler delegate declaration used to process received requests
        /// </summary>
        /// <param name="telegram">command to execute</param>
        /// <param name="telegramAction">callback that sends the response telegram</param>
        public delegate void RequestHandler(Telegram telegram, Action<Telegram> telegramAction);

        private const int m_protocolVersionMajor = 1;
        private const int m_protocolVersionMinor = 0;

        private string m_name = null;
        
        /// <summary>
        /// delegate function to handle received request
        /// </summary>
        private RequestHandler m_requestHandler = null;

        /// <summary>
        /// min value of telegram Id's used by the client for request objects
        /// </summary>
        private int m_minSendTelegramID = 0;
        
        /// <summary>
        /// max value of telegram Id's used by the client for request objects
        /// </summary>
        private int m_maxSendTelegramID = 100;
        
        /// <summary>
        /// specifies whether the rx thread is currently waiting for a response
        /// containing additional commands 
        /// </summary>
        private bool m_recvRequestInWork = false;
        
        /// <summary>
        /// sender and receive thread
        /// </summary>
        private Thread m_sendThread = null;
        private Thread m_recvThread = null;
        
        /// <summary>
        /// datastructures to store request items to be send to the client
        /// and items to store received responses
        /// </summary>
        private readonly Queue<Telegram> m_responseQueue;
        private ManualResetEvent m_evSendResponse;
        private readonly Queue<RequestItem> m_requestQueue;
        private ManualResetEvent m_evNewRequest;
        private ManualResetEvent m_evResponseRecvd;
        private ManualResetEvent m_evDispose;

        private RequestItem m_curRequest = null;
        private Mutex m_syncResponse = null;
        
        /// <summary>
        /// comunication interface and flag indicating whether the locical layer
        /// was already diposed
        /// </summary>
        private readonly ITransportLayer m_commLayer;
        private bool m_disposed = false;

        /// <summary>
        /// protocol error event
        /// </summary>
        public event EventHandler<ProtocolErrorEventArgs> OnError;

        /// <summary>
        /// event that is fired when the underlying transport layer was closed
        /// </summary>
        public event EventHandler OnClosed;

        #region public interfaces

        /// <summary>
        /// constructor tof class protocol
        /// </summary>
        public Protocol(ITransportLayer commLayer, RequestHandler requestHandler,
                        int minTelegramID, int maxTelegramID, string name)
        {
            m_name = name;
            
            // clear receive buffer
            m_commLayer = commLayer;
            m_commLayer.Flush();

            m_requestHandler = requestHandler;
            m_minSendTelegramID = minTelegramID;
            m_maxSendTelegramID = maxTelegramID;

            // create interprocess communication datastructures
            m_syncResponse = new Mutex();
            m_responseQueue = new Queue<Telegram>();
            m_evSendResponse = new ManualResetEvent(false);
            m_requestQueue = new Queue<RequestItem>();
            m_evNewRequest = new ManualResetEvent(false);
            m_evResponseRecvd = new ManualResetEvent(false);
            m_evDispose = new ManualResetEvent(false);

            // start received request worker thread
            m_recvRequestInWork = false;

            // default timeout 10 sec
            ExecuteTimeoutMs = 10000;

            // receive and send threads
            m_sendThread = new Thread(SendWorkerThread) { IsBackground=true, Priority=ThreadPriority.Highest };
            m_sendThread.Start();
            m_recvThread = new Thread(RecvWorkerThread) { IsBackground = true, Priority = ThreadPriority.Highest };
            m_recvThread.Start();
        }


        /// <summary>
        /// destructor of the protocol class
        /// ensure that all resources will be released
        /// </summary>
        ~Protocol()
        {
            Dispose(false);
        }


        /// <summary>
        /// releases all resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// IsDispose implementation
        /// </summary>
        /// <param name="disposing">if set calld by the decesstructor, otherwise via the user</param>
        private void Dispose(bool disposing)
        {
            // did we call the dispose methode already?
            if (m_disposed)
                return;

            // set dispose flag
            m_disposed = true;

            // signal dispose event
            m_evDispose.Set();
            
            // ensure to dispose communicating interface
            m_commLayer.Dispose();

            // join recv thread
            if (m_recvThread != null && m_recvThread.IsAlive && !m_recvThread.Join(500))
                m_recvThread.Abort();

            // release thread
            m_recvThread = null;

            // join send thread
            if (m_sendThread != null && m_sendThread.IsAlive && !m_sendThread.Join(500))
                m_sendThread.Abort();

            // release thread
            m_sendThread = null;

            // stop all waiting requests
            try
            {
                Monitor.Enter(m_requestQueue);
                var curRequest = m_curRequest;
                m_curRequest = null;
                if (curRequest != null)
                {
                    curRequest.Error = new Exception("COM layer closed");
                    curRequest.EvWait.Set();
                }
                while (m_requestQueue.Count > 0)
                {
                    var request = m_requestQueue.Dequeue();
                    request.Error = new Exception("COM layer closed");
                    request.EvWait.Set();
                }
            }
            finally
            {
                Monitor.Exit(m_requestQueue);
            }

            // if dispose is not called by the destructor
            // release all resources
            if (disposing)
            {
                m_syncResponse.Close();
                m_syncResponse = null;

                m_evSendResponse.Close();
                m_evSendResponse = null;

                m_evNewRequest.Close();
                m_evNewRequest = null;

                m_evResponseRecvd.Close();
                m_evResponseRecvd = null;

                m_evDispose.Close();
                m_evDispose = null;
            }
        }


        /// <summary>
        /// returnd the protocol version
        /// </summary>
        /// <returns></returns>
        public int GetVersion()
        {
            Execute(CmdId.ProtocolVersion);
            return 0;
        }


        /// <summary>
        /// used by the client to send the query and wait for a response
        /// </summary>
        /// <param name="commandId">command to execute</param>
        /// <returns>command output</returns>
        public Telegram SendRequest(Telegram query, int timeoutMs, out long processTimeMs)
        {
            // enqueue request and fire request waiting event
            var request = new RequestItem(query, timeoutMs);
            try
            {
                Monitor.Enter(m_requestQueue);
                m_requestQueue.Enqueue(request);
                m_evNewRequest.Set();
            }
            finally
            {
                Monitor.Exit(m_requestQueue);
            }

            // wait until result ais available
            request.EvWait.WaitOne();


            // check wait result
            if (request.Error != null)
                throw request.Error;

            // return result
            processTimeMs = (request.Response.Timestamp.Ticks - request.Query.Timestamp.Ticks) / TimeSpan.TicksPerMillisecond;
            return request.Response;
        }


        /// <summary>
        /// set timout for request/response in ms
        /// 0: deactivate timeout
        /// </summary>
        public int ExecuteTimeoutMs
        {
            get { return m_executeTimeoutMs; }
            set
            {
                if (value < 0) value = int.MaxValue;
                m_executeTimeoutMs = value;
            }
        }
        private int m_executeTimeoutMs;

        
        /// <summary>
        /// simple execution of command without arguments
        /// returns command output on success, throws an exception otherwise
        /// </summary>
        /// <param name="cmdId"></param>
        /// <returns></returns>
        public Telegram Execute(CmdId cmdId)
        {
            return Execute(cmdId, null);
        }

        /// <summary>
        /// send request and wait for response returns the response exeption otherwise
        /// The execution time the client POV is returned in elapsedTimeMs
        /// </summary>
        /// <param name="cmdId">command id and input data</param>
        /// <param name="elapsedTimeMs">return elapsed time in client domain</param>
        /// <returns>command output</returns>
        public Telegram Execute(CmdId cmdId, out long elapsedTimeMs)
        {
            return Execute(cmdId, null, out elapsedTimeMs);
        }


        /// <summary>
        /// execute command with arguments
        /// returns command output on success, throws an exception otherwise
        /// </summary>
        /// <param name="cmdId"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public Telegram Execute(CmdId cmdId, byte[] aData)
        {
            long processTimeMs;
            return Execute(cmdId, aData, out processTimeMs);
        }


        /// <summary>
        /// send request and wait for reponse
        /// returns command response object.
        /// NAK throws a exception.
        /// protocol and transportation layer erros are anounced by a protocol and transport layer
        /// exception.
        /// The execution time the client poit of view is given back in the parameter elapsedTimeMs.
        /// </summary>
        /// <param name="cmdId"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public Telegram Execute(CmdId cmdId, byte[] aData, out long elapsedTimeMs)
        {
            // perform command
            var response = SendRequest(new Telegram((byte)cmdId, aData), ExecuteTimeoutMs, out elapsedTimeMs);

            // check telegram id
            if (response.CmdID == (byte)CmdId.NAK)
                throw new Exception("NAK");

            // return response
            return response;
        }

        #endregion public interfaces

        #region worker threads

        //-----------------------------------------------------------------
        // ................. internal object and methods .................

        /// <summary>
        /// worker thread that sends new requests and pending responses
        /// over the communication layer and supervises the request timeout
        /// </summary>
        /// <param name="data"></param>
        private void SendWorkerThread(object data)
        {
            int teleID = 0;
            var sendBuffer = new byte[GetTelegramHeaderSize() + 4096];

            // 0: DisposeEvent
            // 1: send request available
            // 2: new request available
            var handleListIdle = new WaitHandle[] { m_evDispose, m_evSendResponse, m_evNewRequest };
            var handleListBusy = new WaitHandle[] { m_evDispose, m_evSendResponse, m_evResponseRecvd };

            while (!m_evDispose.WaitOne(0))
            {
                try
                {
                    int waitTimeMs;
                    if (IsRequestInWork)
                    {
                        var elapsedMs = SVHighPerfCounter.Now.ToTicksMs() - m_curRequest.Query.Timestamp.ToTicksMs();
                        waitTimeMs = (int) Math.Max(0, m_curRequest.TimeoutMs - elapsedMs);
                    }
                    else
                        waitTimeMs = Timeout.Infinite;

                    // wait for event
                    var handleList = IsRequestInWork ? handleListBusy : handleListIdle;
                    int waitResult = WaitHandle.WaitAny(handleList, waitTimeMs);
                    if (waitResult == WaitHandle.WaitTimeout)
                        throw new Exception(string.Format("RX timeout cmdID={0}", m_curRequest.Query.CmdID));
                    if (waitResult == 0) // DisposeEvent
                        continue;

                    // send response Telegram
                    if (waitResult == 1)
                        SendResponseTelegram(ref sendBuffer);

                    // send new request
                    else if (waitResult == 2 && !IsRequestInWork)
                    {
                        var request = DequeueNextRequest();

                        // setup next free ID in terms of the allowed range
                        request.Query.TelegramID = (byte) (m_minSendTelegramID + (++teleID)%(m_maxSendTelegramID - m_minSendTelegramID));

                        // send request to comm layer
                        SendNewRequest(request, ref sendBuffer);
                    }

                    // a response for the request in work was received
                    else if (waitResult == 2 && IsRequestInWork)
                    {
                        RequestItem request;
                        try
                        {
                            Monitor.Enter(m_syncResponse);
                            m_evResponseRecvd.Reset();
                            request = m_curRequest;
                            m_curRequest = null;
                        }
                        finally
                        {
                            Monitor.Exit(m_syncResponse);
                        }

                        // signal to the request issue client that we have received an answer
                        request.EvWait.Set();
                    }
                    else
                        throw new Exception("Invalid param");
                }
                catch (ThreadAbortException)
                {
                    // seems that the thread was aborted by the protocol instance
                    // itself, therefor we can return the thread without any problems
                    Trace.WriteLine("!! SendWorkerThread: ThreadAbortException received");
                }
                catch (Exception ex)
                {
                    RequestItem request = null;
                    try
                    {
                        Monitor.Enter(m_syncResponse);
                        request = m_curRequest;
                        m_evResponseRecvd.Reset();
                        m_curRequest = null;
                    }
                    finally
                    {
                        Monitor.Exit(m_syncResponse);
                    }
                    if (request != null)
                    {
                        request.Error = ex;
                        request.EvWait.Set();
                    }
                    else
                        FireOnError(ex);
                }
            }

            Trace.WriteLine("!! SendWorkerThread: terminated: " + m_name);
        }
        
        /// <summary>
        /// worker thread to receive command response and inreoptred commands from the client
        /// </summary>
        /// <param name="data"></param>
        private void RecvWorkerThread(object data)
        {
            int ackId = -1;

            var aRecvBuffer = new byte[GetTelegramHeaderSize()];

            try
            {
                while (!m_evDispose.WaitOne(0, false))
                {
                    try
                    {
                        // receive header information
                        var header = RecvTelegramHeader(int.MaxValue, aRecvBuffer);

                        // latch time stamp
                        var timestamp = SVHighPerfCounter.Now;

                        // read binary result data
                        byte[] telegramData = new byte[header.DataLen];
                        m_commLayer.Read(telegramData, 0, header.DataLen, int.MaxValue);

                        // setup received call telegram
                        var recvTelegram = new Telegram()
                        {
                            TelegramID = header.TelegramID,
                            CmdID = header.CmdID,
                            Timestamp = timestamp,
                            Data = telegramData,
                        };

                        // try to assign te response to a command request
                        if (recvTelegram.TelegramID >= m_minSendTelegramID &&
                            recvTelegram.TelegramID <= m_maxSendTelegramID)
                        {
                            bool responseAssigned = false;
                            try
                            {
                                Monitor.Enter(m_syncResponse);
                                if (m_curRequest != null &&
                                    m_curRequest.Query.TelegramID == recvTelegram.TelegramID)
                                {
                                    m_curRequest.Response = recvTelegram;
                                    recvTelegram = null;
                                    m_evResponseRecvd.Set();
                                    responseAssigned = true;
                                }
                            }
                            finally
                            {
                                Monitor.Exit(m_syncResponse);
                            }

                            if (!responseAssigned)
                                Trace.WriteLine(string.Format("!! Not assignable response telegramID={0} cmdID={1}",
                                    recvTelegram.TelegramID, recvTelegram.CmdID));
                        }

                        // otherwise we through the command request handler methode
                        // that has to emit a response
                        else
                        {
                            // check for multiple received telegrams
                            if (ackId != recvTelegram.TelegramID)
                            {
                                // setup new ack id
                                ackId = recvTelegram.TelegramID;

                                // check for single buffered requests
                                if (m_recvRequestInWork)
                                    Trace.WriteLine("!! Received requests pipe is full");

                                // set receive worker to busy
                                m_recvRequestInWork = true;
                                try
                                {
                                    // execute reqeust
                                    m_requestHandler(recvTelegram, SendRecvdRequestResponse);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine("ProcessRecvdRequestWorkerThread: Exception within callback methode:" + ex);
                                    FireOnError(ex);
                                    SendRecvdRequestResponse(new Telegram((byte)CmdId.NAK, null) { TelegramID = recvTelegram.TelegramID });
                                }
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("!! Multiple telegrams with same ID received tID={0} cmdID={1}",
                                    recvTelegram.TelegramID, recvTelegram.CmdID));
                            }
                        }
                    }

                    catch (TransportLayerClosedException)
                    {
                        FireOnClosed();
                        break;
                    }
                    catch (TimeoutException)
                    {
                        // a timeout of the communication layer is treated like a closed connection
                        FireOnClosed();
                        break;
                    }
                    catch (Exception ex)
                    {

                        FireOnError(ex);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // seems that the thread was aborted by the hostley instance
                // itself, therefor we can return the thread without any problems
                Trace.WriteLine("RecvWorkerThread: ThreadAbortException received");
            }

            Trace.WriteLine("!! RecvWorkerThread: terminated: " + m_name);
        }


        /// <summary>
        /// callback methode to invoke the transmission of a command response
        /// to the client
        /// </summary>
        /// <param name="response"></param>
        private void SendRecvdRequestResponse(Telegram response)
        {
            // clear work flag
            m_recvRequestInWork = false;

            // ensure to free the resopnse entry in the dest packet buffer
            try
            {
                Monitor.Enter(m_responseQueue);
                m_responseQueue.Enqueue(response);
                m_evSendResponse.Set();
            }
            finally
            {
                Monitor.Exit(m_responseQueue);
            }
        }


        /// <summary>
        /// internal function to invoke evCloseip via bg thread
        /// </summary>
        private void FireOnClosed()
        {
            var onClosed = OnClosed;
            if (onClosed == null)
                return;

            foreach (EventHandler handler in onClosed.GetInvocationList())
                handler.BeginInvoke(this, null, null, null);
        }


        /// <summary>
        /// helper function to protect the caller from fireEvent stalling
        /// </summary>
        /// <param name="err"></param>
        private void FireOnError(Exception err)
        {
            var onError = OnError;
            if (onError != null)
            {
                foreach (EventHandler<ProtocolErrorEventArgs> handler in onError.GetInvocationList())
                    handler.BeginInvoke(this, new ProtocolErrorEventArgs(err), null, null);
            }
            else
            {
                Trace.WriteLine("!! FireOnError: " + err);
            }
        }


        /// <summary>
        /// helper function to dequeue the first command request item from
        /// the request queue
        /// </summary>
        /// <returns></returns>
        private RequestItem DequeueNextRequest()
        {
            RequestItem request;
            try
            {
                Monitor.Enter(m_requestQueue);
                request = m_requestQueue.Dequeue();
                if (m_requestQueue.Count == 0)
                {
                    m_evNewRequest.Reset();
                }
            }
            finally
            {
                Monitor.Exit(m_requestQueue);
            }
            return request;
        }


        private void SendNewRequest(RequestItem request, ref byte[] aSendBuffer)
        {
            // serialize telegram 
            int tBytes;
            try
            {
                tBytes = SerializeTelegram(request.Query, ref aSendBuffer);
            }
            catch (Exception ex)
            {
                request.Error = ex;
                request.EvWait.Set();
                return;
            }

            // set first date of proposal
            request.Query.Timestamp = SVHighPerfCounter.Now;

            // set new response wait flag and setup current request job
            try
            {
                Monitor.Enter(m_syncResponse);
                if (m_curRequest != null)
                {
                    Trace.WriteLine("!!! m_curRequest not null");
                }
                m_evResponseRecvd.Reset();
                m_curRequest = request;
            }
            finally
            {
                Monitor.Exit(m_syncResponse);
            }

            // send it 
            m_commLayer.Write(aSendBuffer, 0, tBytes);       
        }


        /// <summary>
        /// helper function to send out response packages
        /// </summary>
        private void SendResponseTelegram(ref byte[] aSendBuffer)
        {
            Telegram response;
            try
            {
                Monitor.Enter(m_responseQueue);
                
                // dequeue response item
                response = m_responseQueue.Dequeue();

                // if no response items is left reset flag
                if (m_responseQueue.Count == 0)
                {
                    m_evSendResponse.Reset();
                }
            }
            finally
            {
                Monitor.Exit(m_responseQueue);
            }

            // determ max size of packet buffer neeed to hold this telegram
            var teleHeaderSize = GetTelegramHeaderSize();
            if (aSendBuffer.Length < response.DataSize + teleHeaderSize)
                aSendBuffer = new byte[response.DataSize + teleHeaderSize];

            // serialize telegram data
            var telegramSize = SerializeTelegram(response, ref aSendBuffer);

            // setup request timestamp
            response.Timestamp = SVHighPerfCounter.Now;

            // send telegram blocking over transmission layer
            m_commLayer.Write(aSendBuffer, 0, telegramSize);
        }

        /// <summary>
        /// returns true if a request is already in work
        /// </summary>
        private bool IsRequestInWork
        {
            get { return m_curRequest != null; }
        }

        #endregion

        #region protocol serializer and deserializer

        private int SerializeTelegram(Telegram telegram, ref byte[] aSendBuffer)
        {
            var headerLen = GetTelegramHeaderSize();
            var dataLen = (telegram.Data != null) ? telegram.Data.Length : 0;

            // determ max size of packet buffer neede to hold this telegram
            if (aSendBuffer.Length < dataLen + headerLen)
                aSendBuffer = new byte[dataLen + headerLen];

            // serialize telegram data
            using (var memStream = new MemoryStream(aSendBuffer, headerLen, aSendBuffer.Length - headerLen, true))
            {
                long s1 = memStream.Position;
                telegram.DataToByteStream(memStream);
                if ((int) (memStream.Position - s1) != dataLen)
                    throw new Exception("inconsistent data size");
            }

            // build header object from telegram
            var header = new TelegramHeader()
            {
                CmdID = telegram.CmdID,
                DataLen = dataLen,
                TelegramID = telegram.TelegramID,
            };

            // copy telgram header to statically pinned memory
            // and copy it to the transmit memory block
            TelegramHeaderToByteArray(header, aSendBuffer, 0);

            // return overall telegram size
            return headerLen + dataLen;
        }

        /// <summary>
        /// helper function to receive a data telgram header
        /// </summary>
        private TelegramHeader RecvTelegramHeader(int timeoutMs, byte[] aRecvBuffer, int offset = 0)
        {
            int headerLen = GetTelegramHeaderSize();

            // read header bytes over interface
            m_commLayer.Read(aRecvBuffer, offset, headerLen, timeoutMs);

            // convert byte stream to telegram header
            return TelegramHeaderFromByteArray(aRecvBuffer, 0);
        }
        #endregion
                
        #region telegram header marshaloing

        /// <summary>
        /// helper function to get the telegram header overall size
        /// </summary>
        /// <returns></returns>
        static private unsafe int GetTelegramHeaderSize()
        {
            return sizeof (TelegramHeader);
        }


        /// <summary>
        /// helper function to convert the header packet from the received byte stream
        /// into the header-structure from which the header information can be read out
        /// by low level functions
        /// </summary>
        private unsafe TelegramHeader TelegramHeaderFromByteArray(Byte[] aBuffer, int offset = 0)
        {
            var header = new TelegramHeader();
            Marshal.Copy(aBuffer, offset, (IntPtr) (&header), GetTelegramHeaderSize());
            return header;
        }


        /// <summary>
        /// helper function to convert the header-packet from the header structure
        /// into the byte-stream that can be send over communication layer
        /// </summary>
        private unsafe void TelegramHeaderToByteArray(TelegramHeader header, Byte[] aBuffer, int offset)
        {
            Marshal.Copy((IntPtr) (&header), aBuffer, offset, GetTelegramHeaderSize());
        }


        /// <summary>
        /// C-Structure type that defines the telegram header layout in unmanaged memory
        /// </summary>
        struct TelegramHeader
        {
            public Byte TelegramID; //!< id incremented for each executed/send command
            public Byte CmdID; //!< command Id defining the telegram type
            public Int32 DataLen; //!< data length in bytes
        }

        #endregion
    }
}
