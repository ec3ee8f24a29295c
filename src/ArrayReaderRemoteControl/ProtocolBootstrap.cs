/*
 * Runs a short ASCII handshake over a transport layer before the telegram protocol starts, with
 * one static method for each side. The client writes "V\n", reads a four-byte reply, writes "V
 * 1.0\n" and then expects "V\n" back. The server mirrors this and compares each string it reads
 * byte for byte. Every Read asks for exactly the length of the expected string, so a longer or
 * shorter peer message spills into the next read and fails that comparison. Either side reports
 * failure by returning None instead of throwing.
 */
using System;
using System.Text;
using CYVELIA.Misc;

namespace ArrayReaderRemoteControl
{
    internal class ProtocolBootstrap
    {
        public enum ProtocolVersion
        {
            None = 0,
            V1 = 1
        }

        private const string bootstrapVersionQuery = "V\n";
        private const string bootstrapperVersionResponse = "V 1\n";
        private const string requestProtocolVersionResponse = "V\n";

        /// <summary>
        /// Returns V1 only when both client messages match; a read timeout, a transport exception
        /// or a mismatch is caught and yields None.
        /// </summary>
        public static ProtocolVersion Server(ITransportLayer transportLayer, int timeOutMs)
        {
            try
            {
                // wait to receive operational client version request
                var queryBytes = new Byte[bootstrapVersionQuery.Length];
                transportLayer.Read(queryBytes, 0, queryBytes.Length, timeOutMs);
                var queryStr = Encoding.ASCII.GetString(queryBytes);
                // The comparison is exact: a peer sending "V\r\n" is read as "V\r" and rejected.
                if (queryStr != bootstrapVersionQuery)
                    throw new Exception("invalid query: "+queryStr);
                
                // send bootstrapper version response
                var responseBytes = Encoding.ASCII.GetBytes(bootstrapperVersionResponse);
                transportLayer.Write(responseBytes);
                
                // wait to receive bootstrapper version request
                var expectResponseStr = "V 1.0\n";
                queryBytes = new Byte[expectResponseStr.Length];
                transportLayer.Read(queryBytes, 0, queryBytes.Length, timeOutMs);
                queryStr = Encoding.ASCII.GetString(queryBytes);
                if (expectResponseStr != queryStr)
                {
                    // Before failing, the server sends "!\n", so the client's final two-byte read
                    // gets an answer and fails its comparison instead of waiting out its timeout.
                    responseBytes = Encoding.ASCII.GetBytes("!\n");
                    transportLayer.Write(responseBytes);
                    throw new Exception("invalid query");
                }

                // send protocol version response
                responseBytes = Encoding.ASCII.GetBytes(requestProtocolVersionResponse);
                transportLayer.Write(responseBytes);
            }
            catch
            {
                return ProtocolVersion.None;
            }
            return ProtocolVersion.V1;
        }
            
        public static ProtocolVersion Client(ITransportLayer transportLayer, int timeOutMs)
        {
            try
            {
                // send operational client version request
                var requestBytes = Encoding.ASCII.GetBytes(bootstrapVersionQuery);
                transportLayer.Write(requestBytes);

                // wait to receive bootstrapper version response
                var responseBytes = new Byte[bootstrapperVersionResponse.Length];
                // This reply is read but not compared; only the last exchange decides the client's
                // result.
                transportLayer.Read(responseBytes, 0, responseBytes.Length, timeOutMs);
                var reponse = Encoding.ASCII.GetString(responseBytes);
                
                // send bootstrapper version request
                var transmitStr = "V 1.0\n";
                requestBytes = Encoding.ASCII.GetBytes(transmitStr);
                transportLayer.Write(requestBytes);

                // wait to receive client version response
                var expectedResponse = "V\n";
                responseBytes = new Byte[expectedResponse.Length];
                transportLayer.Read(responseBytes, 0, responseBytes.Length, timeOutMs);
                reponse = Encoding.ASCII.GetString(responseBytes);
                if (reponse != expectedResponse) throw new Exception("invalid repsonse");
                
                return ProtocolVersion.V1;
            }
            catch {}
            return ProtocolVersion.None;
        }
    }
}
