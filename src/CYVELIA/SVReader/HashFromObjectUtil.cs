/*
 * Produces hashes of objects, through their binary serialization, and of streams, using the
 * algorithm chosen by the type parameter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace CYVELIA.SVReader
{
  public static class HashFromObjectUtil
  {
    /// <summary>
    /// Creates a hash value based on the current state of <paramref name="instance"/>.
    /// </summary>
    /// <returns></returns>
    public static string GetHash<T>(object instance)
      where T : HashAlgorithm, new()
    {
      T cryptoServiceProvider = new T();
      return ComputeHash(instance, cryptoServiceProvider);
    }


    public static byte[] GetHash<T>(Stream stream)
      where T : HashAlgorithm, new()
    {
      var sha1 = new T();
      // Hashes from the stream's current position to its end and returns the raw digest bytes, not
      // Base64.
      sha1.ComputeHash(stream);
      return sha1.Hash;
    }

    private static string ComputeHash<T>(object instance, T cryptoServiceProvider)
      where T : HashAlgorithm, new()
    {
      var serializer = new BinaryFormatter();
      string hash;
      using (var ms = new MemoryStream())
      {
        // The instance must be serializable by BinaryFormatter or SerializationException escapes;
        // equal state gives equal hashes only as far as the serialized bytes are equal.
        serializer.Serialize(ms, instance);

        cryptoServiceProvider.ComputeHash(ms.ToArray());
        hash = System.Convert.ToBase64String(cryptoServiceProvider.Hash);

      }
      return hash;
    }
  }
}
