using System.Collections.Generic;
using BitMiracle.LibTiff.Classic;

namespace CYVELIA.Imaging
{
    /// <summary>
    /// The open LibTIFF files (BitMiracle.LibTiff.NET) behind the uint handles that SVTIFFReader and
    /// SVTIFFWriter keep. Handles are small numbers, so they fit the uint on any platform.
    /// </summary>
    internal static class SVTIFFHandles
    {
        private static readonly Dictionary<uint, Tiff> s_Files = new Dictionary<uint, Tiff>();
        private static uint s_NextHandle = 1;

        /// <summary>Opens the file ("r" or "w"); 0 when it cannot be opened.</summary>
        public static uint Open(string fileName, string mode)
        {
            Tiff tif = Tiff.Open(fileName, mode);
            if (tif == null)
                return 0;
            lock (s_Files)
            {
                uint h = s_NextHandle++;
                s_Files.Add(h, tif);
                return h;
            }
        }

        public static Tiff Get(uint h)
        {
            lock (s_Files)
            {
                Tiff tif;
                return s_Files.TryGetValue(h, out tif) ? tif : null;
            }
        }

        public static void Close(uint h)
        {
            Tiff tif;
            lock (s_Files)
            {
                if (!s_Files.TryGetValue(h, out tif))
                    return;
                s_Files.Remove(h);
            }
            tif.Dispose();
        }

        /// <summary>Sets a tag; returns 1 on success, 0 on failure (as libtiff).</summary>
        public static int SetField(uint h, uint tag, object value)
        {
            Tiff tif = Get(h);
            return tif != null && tif.SetField((TiffTag)tag, value) ? 1 : 0;
        }
    }
}
