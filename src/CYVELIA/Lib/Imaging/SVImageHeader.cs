/*
 * Immutable image dimensions and pixel format, from which the bits per pixel are derived.
 */
namespace CYVELIA.Lib.Imaging
{
    public class SVImageHeader
    {
        int m_width;
        int m_height;
        int m_colorChannels;
        int m_bitsPerChannel;

        public SVImageHeader(int width, int height, int colorChannels, int bitsPerChannel)
        {
            m_width = width;
            m_height = height;
            m_colorChannels = colorChannels;
            m_bitsPerChannel = bitsPerChannel;
        }

        public int Width { get { return m_width; } }
        public int Height { get { return m_height; } }

        /// <summary>
        /// Computed on each read as channels times bits per channel, so 3 channels of 8 bits give
        /// 24.
        /// </summary>
        public int BitsPerPixel { get { return m_bitsPerChannel * m_colorChannels; } }
    }
}
