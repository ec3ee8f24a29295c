/*
 * Collects values into one in-memory buffer by writing each of them with BinaryFormatter, one
 * object after another, for a reader that decodes them in the same order. Only the overloaded
 * types can be written. GetData ends the sequence: it closes the stream and returns a copy of
 * everything written. MemoryStream.ToArray still works after closing, but a later Serialize call
 * would throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Valrarix.ArrayReader.RemoteControl
{
    internal class RemoteControlSerializer : IRemoteControlSerializer, IDisposable
    {
        private readonly MemoryStream m_memoryStream = new MemoryStream();
        private readonly BinaryFormatter m_bf = new BinaryFormatter(); 

        ~RemoteControlSerializer() { Dispose(false); }

        public byte[] GetData()
        {
            m_memoryStream.Close();
            return m_memoryStream.ToArray();
        }

        public void Serialize(string s)
        {
            m_bf.Serialize(m_memoryStream, s);
        }
        public void Serialize(bool b)
        {
            m_bf.Serialize(m_memoryStream, b);
        }
        public void Serialize(int i)
        {
            m_bf.Serialize(m_memoryStream, i);
        }
        public void Serialize(double d)
        {
            m_bf.Serialize(m_memoryStream, d);
        }
        public void Serialize(byte[] ab)
        {
            m_bf.Serialize(m_memoryStream, ab);
        }
        public void Serialize(List<string[]> vi)
        {
            m_bf.Serialize(m_memoryStream, vi);
        }
        /// <summary>
        /// Exceptions go through the same formatter, so the receiver gets back the exception object
        /// itself and not only its message.
        /// </summary>
        public void Serialize(Exception exc)
        {
            m_bf.Serialize(m_memoryStream, exc);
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
