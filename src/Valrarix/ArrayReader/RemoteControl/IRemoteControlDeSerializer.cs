namespace Valrarix.ArrayReader.RemoteControl {
    /// <summary>
    /// Contract for reading typed values back; implementations are disposable.
    /// </summary>
    internal interface IRemoteControlDeserializer : System.IDisposable {

        T Deserialize<T>();

    }
}
