using System.Collections.Generic;

namespace Valrarix.ArrayReader.RemoteControl {
    /// <summary>
    /// Contract for serializing strings, flags, numbers, byte arrays, string-array lists and
    /// exceptions; GetData returns the result as bytes.
    /// </summary>
    internal interface IRemoteControlSerializer : System.IDisposable {
        byte[] GetData();
        void Serialize(string s);
        void Serialize(bool b);
        void Serialize(int i);
        void Serialize(double d);
        void Serialize(byte[] ab);
        void Serialize(List<string[]> vi);
        void Serialize(System.Exception exc);
    }
}
