using System;

namespace CYVELIA.AR.Remote.Base
{
    /// <summary>
    /// Size and depth of a raw image. The raw data that goes with it is row-major, one byte per
    /// pixel up to 8 bits and two bytes (little endian) above.
    /// </summary>
    [Serializable]
    public class ImageInfo
    {
        public ImageInfo(uint width, uint height, uint bitdepth, double resolutionPixelPerMm)
        {
            Width = width;
            Height = height;
            Bitdepth = bitdepth;
            ResolutionPixelPerMm = resolutionPixelPerMm;
        }

        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public uint Bitdepth { get; private set; }
        public double ResolutionPixelPerMm { get; private set; }
    }

    /// <summary>
    /// One image with its raw data, as the setup mode delivers camera frames.
    /// </summary>
    [Serializable]
    public class ImageResult
    {
        public ImageInfo ImageInfo { get; set; }
        public byte[] ImageData { get; set; }
    }
}
