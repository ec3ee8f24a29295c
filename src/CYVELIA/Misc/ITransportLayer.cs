using System;

namespace CYVELIA.Misc {
    /// <summary>
    /// Reads take a timeout but writes do not.
    /// </summary>
    public interface ITransportLayer : IDisposable {

        // Close the Transport Layer CLOSE flow
        void Close();

        //Stats the Tranpost layer is open and ready for data transfer
        bool IsOpen {
            get;
        }

        // flushes all buffers
        void Flush();

        // Callse for trasfer of a all data to the peer
        void Write(byte[] data);

        // Calls for sending a part of the data to the peer
        void Write(byte[] data, int offset, int length);

        // Calls for reading data from the peer
        void Read(byte[] data, int offset, int bytesToRead, int timeoutMs);

        // Calls for reading a block of data from the peer
        byte[] Read(int bytesToRead, int timeoutMs);
        void Abort ();
    }
}
