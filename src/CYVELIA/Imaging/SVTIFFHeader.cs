/*
 * Holds an image's width, height, bits per channel and channel count. The values are set once in
 * the constructor and exposed through read-only properties. The fields are protected, so only
 * derived classes can change them after construction.
 */
using System;
using System.Drawing.Imaging;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging
{
	public class SVTIFFHeader
	{
        protected UInt32 m_ImageWidthPix;
        protected UInt32 m_ImageHeightPix;
        protected UInt32 m_BitsPerChannel;
        protected UInt32 m_NofChannels;
		
        /// <summary>
        /// Values are stored as given, with no range checks.
        /// </summary>
        public SVTIFFHeader(UInt32 ImageWidthPix, UInt32 ImageHeightPix, UInt32 BitsPerChannel, UInt32 NofChannels)
        {
            m_ImageWidthPix = ImageWidthPix;
            m_ImageHeightPix = ImageHeightPix;
            m_BitsPerChannel = BitsPerChannel;
            m_NofChannels = NofChannels;
        }
        
        public UInt32 ImageWidthPix
        {
	       get { return m_ImageWidthPix ; }
        }
        
        public UInt32 ImageHeightPix
        {
            get { return m_ImageHeightPix ; }
        }
        
        public UInt32 BitsPerChannel
        {
            get { return m_BitsPerChannel ; }
        }
        
        public UInt32 NofChannels
        {
            get { return m_NofChannels ; }
        }
	}
}
