using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;

namespace CYVELIA.Misc {
    public class TransportLayerTcpConfig {
        public string HostName {
            get;
            set;
        }

        public int Port {
            get;
            set;
        }

        public TransportLayerTcpConfig() { }
    }

    public class TransportLayerTcp : ITransportLayer, IDisposable {

        private TcpClient m_tcpClient;
        private NetworkStream m_netStream;
        // Track whether Dispose has been called.
        private bool m_disposed;

        // The default constructor.
        public TransportLayerTcp() { }

        //An alternative constructor is to receive a tcpClient
        //To be used when server listens for incomming connections
        public TransportLayerTcp(TcpClient tcpClient) {
            m_tcpClient = tcpClient;

            // Open a stream for sheeding data
            m_netStream = m_tcpClient.GetStream();
        }

        // Use C# destructor syntax for finalization code.
        ~TransportLayerTcp() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose() {
            Dispose(true);
            // Take yourself off of the finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        private void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!m_disposed) {
                Close();
                m_disposed = true;
            }
        }

        public void Open(TransportLayerTcpConfig tcpConfig) {
            Close();
            SocketPermission permission = new SocketPermission(PermissionState.None);
            permission.AddPermission(NetworkAccess.Connect, TransportType.Tcp, tcpConfig.HostName, tcpConfig.Port);
            permission.Demand();

            m_tcpClient = new TcpClient();
            m_tcpClient.Connect(tcpConfig.HostName, tcpConfig.Port);

            // Open a stream for sheeding data
            m_netStream = m_tcpClient.GetStream();
        }

        public void Close() {
            if (m_tcpClient == null) return;
            if (m_netStream != null) {
                m_netStream.Close();
                m_netStream.Dispose();
                m_netStream = null;
            }

            m_tcpClient.Close();
            m_tcpClient = null;
        }

        public bool IsOpen {
            get { return m_tcpClient != null && m_tcpClient.Connected; }
        }

        public void Flush() {
            if (IsOpen == false) throw new Exception("transport not open");
            m_netStream.Flush();
        }

        public void Write(byte[] data) {
            Write(data, 0, data.Length);
        }

        public void Write(byte[] data, int offset, int length) {
            if (IsOpen == false) throw new Exception("transport not open");


            // Sets The timeout
            m_tcpClient.SendTimeout = Int32.MaxValue;
            m_netStream.WriteTimeout = Int32.MaxValue;

            try {
                m_netStream.Write(data, offset, length);

            } catch (System.IO.IOException) {
                throw new TimeoutException("transport write timeout");
            }
        }

        public void Read(byte[] data, int offset, int bytesToRead, int timeoutMs) {
            if (IsOpen == false) throw new Exception("transport not open");

            if (bytesToRead == 0) return;
            // Sets The timeout
            m_tcpClient.ReceiveTimeout = timeoutMs;
            m_netStream.ReadTimeout = timeoutMs;

            int bytesAlreadyRead = 0;
            do {
                try {
                    int bytesRead = m_netStream.Read(data, bytesAlreadyRead + offset, bytesToRead - bytesAlreadyRead);
                    if (bytesRead == 0) { // Catches wrongly formated messages, which will hang on the next iteration
                        throw new TransportLayerClosedException();
                    }
                    bytesAlreadyRead += bytesRead;
                } catch (SocketException) {
                    throw new TransportLayerClosedException();
                } catch (System.IO.IOException) {
                    throw new TimeoutException("transport read timeout");
                }
            } while (bytesAlreadyRead < bytesToRead);
        }

        public byte[] Read(int bytesToRead, int timeoutMs) {
            if (IsOpen == false) throw new Exception("transport not open");
            byte[] output = new byte[bytesToRead];
            Read(output, 0, bytesToRead, timeoutMs);
            return output;
        }

        public void Abort() {
            if (IsOpen) {

            }
        }
    }
}
