/*
 * Reads values back from a byte array held in a memory stream, one BinaryFormatter object per
 * Deserialize call. Each call continues at the position the previous one left. Callers must
 * therefore request types in the order they were written, and a wrong type makes the cast throw.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Valrarix.ArrayReader.RemoteControl
{
    internal class RemoteControlDeserializer : IRemoteControlDeserializer, IDisposable
    {
        private MemoryStream m_memoryStream;
        private readonly BinaryFormatter m_bf = new BinaryFormatter(); 

        public RemoteControlDeserializer(byte[] data)
        {
            m_memoryStream = new MemoryStream(data);
        }
        ~RemoteControlDeserializer() { Dispose(false); }

        public T Deserialize<T>()
        {
            return (T) m_bf.Deserialize(m_memoryStream);
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        private void Dispose(bool disposing)
        {
            m_memoryStream.Dispose();
        }


        #endregion
    }
}
