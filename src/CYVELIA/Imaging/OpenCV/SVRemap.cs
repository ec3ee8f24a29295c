/*
 * Corrects image geometry with per-pixel lookup maps loaded from files. Properties carries the
 * configuration and is read from and written to an XML config file. SetProperties reads the X and
 * Y map thumbnails and resizes them bicubically to the source size, or to RealMapSize when no
 * source is given. It then turns their per-pixel offsets into absolute, clamped source
 * coordinates. Run remaps each frame through these maps and crops the configured border, or only
 * crops when remapping is inactive. The instance owns the map images and a temporary image, and
 * Dispose releases them.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    public class SVRemap : IDisposable
    {
        #region Properties

        /// <summary>
        /// Plain settings holder. SVRemap keeps the instance it is given, so later changes to it
        /// reach Run, while the maps are rebuilt only by SetProperties.
        /// </summary>
        public class Properties : ICloneable
        {
            private bool m_active;
            private int m_borderClippingXPix;
            private int m_borderClippingYPix;
            /// <summary>
            /// Size the maps are resized to when SetProperties gets no source image. It is stored
            /// unsigned but exposed as int, so a negative value set through RealMapSizeX becomes a
            /// large unsigned size.
            /// </summary>
            private uint m_realMapSizeX;
            private uint m_realMapSizeY;
            private string m_mapThumbFileNameX;
            private string m_mapThumbFileNameY;
            private SVGeometry.eInterpolationMode m_interpMode;

            #region Constructors

            /// <summary>
            /// All eight fields are set by Load, so none of the parameterless constructor's
            /// defaults apply.
            /// </summary>
            public Properties(SVXMLConfigFile xmlFile)
            {
                Load(xmlFile);
            }

            /// <summary>
            /// Defaults: active, 16-pixel clipping on each axis, empty map file names, map size 0
            /// and linear interpolation.
            /// </summary>
            public Properties()
            {
                m_active = true;
                m_borderClippingXPix = 16;
                m_borderClippingYPix = 16;
                m_realMapSizeX = 0;
                m_realMapSizeY = 0;
                m_mapThumbFileNameX =
                m_mapThumbFileNameY = "";
                m_interpMode = SVGeometry.eInterpolationMode.LINEAR;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Field-by-field copy; the strings are immutable, so sharing them keeps the clone
            /// independent.
            /// </summary>
            public virtual object Clone()
            {
                Properties newObj = new Properties();

                newObj.m_active = m_active;
                newObj.m_borderClippingXPix = m_borderClippingXPix;
                newObj.m_borderClippingYPix = m_borderClippingYPix;
                newObj.m_realMapSizeX = m_realMapSizeX;
                newObj.m_realMapSizeY = m_realMapSizeY;
                newObj.m_mapThumbFileNameX = m_mapThumbFileNameX;
                newObj.m_mapThumbFileNameY = m_mapThumbFileNameY;
                newObj.m_interpMode = m_interpMode;

                return newObj;
            }

            /// <summary>
            /// Uses the same key names and value types as Save.
            /// </summary>
            public void Load(
                SVXMLConfigFile xmlFile)
            {
                m_active = xmlFile.Read<bool>("Active");
                m_mapThumbFileNameX = xmlFile.Read<string>("XMapImageFileName");
                m_mapThumbFileNameY = xmlFile.Read<string>("YMapImageFileName");
                // The file holds the sizes as int; this cast mirrors the one in Save.
                m_realMapSizeX = (uint)xmlFile.Read<int>("XMapRealSize");
                m_realMapSizeY = (uint)xmlFile.Read<int>("YMapRealSize");
                m_borderClippingXPix = xmlFile.Read<int>("XBorderClippingPix");
                m_borderClippingYPix = xmlFile.Read<int>("YBorderClippingPix");
                m_interpMode = xmlFile.Read<SVGeometry.eInterpolationMode>("InterpolationMode");
            }

            public void Save(
                SVXMLConfigFile xmlFile)
            {
                xmlFile.Write<bool>("Active", m_active);
                xmlFile.Write<string>("XMapImageFileName", m_mapThumbFileNameX);
                xmlFile.Write<string>("YMapImageFileName", m_mapThumbFileNameY);
                xmlFile.Write<int>("XMapRealSize", (int)m_realMapSizeX);
                xmlFile.Write<int>("YMapRealSize", (int)m_realMapSizeY);
                xmlFile.Write<int>("XBorderClippingPix", m_borderClippingXPix);
                xmlFile.Write<int>("YBorderClippingPix", m_borderClippingYPix);
                xmlFile.Write<SVGeometry.eInterpolationMode>("InterpolationMode", m_interpMode);
            }
            #endregion

            #region Accessors

            public bool Active
            {
                set { m_active = value; }
                get { return m_active; }
            }

            public int BorderClippingXPix
            {
                set { m_borderClippingXPix = value; }
                get { return m_borderClippingXPix; }
            }

            public int BorderClippingYPix
            {
                set { m_borderClippingYPix = value; }
                get { return m_borderClippingYPix; }
            }

            public int RealMapSizeX
            {
                set { m_realMapSizeX = (uint)value; }
                get { return (int)m_realMapSizeX; }
            }


            public int RealMapSizeY
            {
                set { m_realMapSizeY = (uint)value; }
                get { return (int)m_realMapSizeY; }
            }

            public string MapThumbFileNameX
            {
                set { m_mapThumbFileNameX = value; }
                get { return m_mapThumbFileNameX; }
            }

            public string MapThumbFileNameY
            {
                set { m_mapThumbFileNameY = value; }
                get { return m_mapThumbFileNameY; }
            }

            public SVGeometry.eInterpolationMode InterpolationMode
            {
                set { m_interpMode = value; }
                get { return m_interpMode; }
            }

            #endregion

        }
        #endregion

        #region Members

        private Properties m_properties = null;

        private CSVImage m_mapImgX;
        private CSVImage m_mapImgY;

        private CSVImage m_tempImg;

        private bool m_noRemapNeeded;

        #endregion

        #region Constructors

        /// <summary>
        /// The three images are created empty because SetProperties first empties them and then
        /// fills the maps.
        /// </summary>
        public SVRemap(
            Properties properties,
            CSVImage SrcImg)
        {
            m_properties = null;
            m_noRemapNeeded = false;
            m_mapImgX = new CSVImage();
            m_mapImgY = new CSVImage();
            m_tempImg = new CSVImage();

            SetProperties(
                properties,
                SrcImg);
        }

        #endregion

        #region Deconstructor

        ~SVRemap()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            DisposeData();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        private void DisposeData()
        {
            if (m_mapImgX != null)
                m_mapImgX.Dispose();
            m_mapImgX = null;

            if (m_mapImgY != null)
                m_mapImgY.Dispose();
            m_mapImgY = null;

            if (m_tempImg != null)
                m_tempImg.Dispose();
            m_tempImg = null;
        }

        /// <summary>
        /// Rebuilds the maps from properties. When SrcImg is given, the maps get its size, so Run
        /// later accepts only frames of that size; with null they get RealMapSizeX by RealMapSizeY.
        /// The current maps are emptied before the files are read, so an exception from reading or
        /// resizing leaves them empty with the previous m_properties still set.
        /// </summary>
        public void SetProperties(
            Properties properties,
            CSVImage SrcImg)
        {
            CSVImage tmpMapImgX = null, tmpMapImgY = null;
            tmpMapImgX = new CSVImage();
            tmpMapImgY = new CSVImage();
            SVRawIO m_rawIO = new SVRawIO();

            try
            {
                m_mapImgX.Empty();
                m_mapImgY.Empty();
                m_tempImg.Empty();

                // With Active false the maps stay empty and Run only crops.
                if (properties.Active)
                {
                    // File names ending in "raw" are read with Read and all others with
                    // ReadSviRaw. The Y file is read the same way as the X file, chosen by the X
                    // name alone.
                    if (properties.MapThumbFileNameX.EndsWith("raw"))
                    {
                        m_rawIO.Read(properties.MapThumbFileNameX, out tmpMapImgX);
                        m_rawIO.Read(properties.MapThumbFileNameY, out tmpMapImgY);
                    }
                    else
                    {
                        m_rawIO.ReadSviRaw(properties.MapThumbFileNameX, out tmpMapImgX);
                        m_rawIO.ReadSviRaw(properties.MapThumbFileNameY, out tmpMapImgY);
                    }
                    // Both branches give single-channel 32-bit maps, the layout
                    // TransformToAbsoluteCoordsX and TransformToAbsoluteCoordsY read as floats.
                    if (SrcImg == null)
                    {
                        m_mapImgX.Create(
                                (uint)properties.RealMapSizeX,
                                (uint)properties.RealMapSizeY,
                                32, 1, false);
                        // The thumbnail can be of any size; bicubic resizing interpolates its
                        // offsets to one value per target pixel.
                        SVGeometry.Resize(tmpMapImgX.GetROI(),
                            m_mapImgX.GetROI(),
                            SVGeometry.eInterpolationMode.BICUBIC);

                        m_mapImgY.Create(
                                (uint)properties.RealMapSizeX,
                                (uint)properties.RealMapSizeY,
                                32, 1, false);
                        SVGeometry.Resize(tmpMapImgY.GetROI(),
                            m_mapImgY.GetROI(),
                            SVGeometry.eInterpolationMode.BICUBIC);


                    }
                    else
                    {
                        m_mapImgX.Create(
                                SrcImg.GetWidth(),
                                SrcImg.GetHeight(),
                                32, 1, false);

                        SVGeometry.Resize(
                            tmpMapImgX.GetROI(),
                            m_mapImgX.GetROI(),
                            SVGeometry.eInterpolationMode.BICUBIC);

                        m_mapImgY.Create(
                                SrcImg.GetWidth(),
                                SrcImg.GetHeight(),
                                32, 1, false);

                        SVGeometry.Resize(
                            tmpMapImgY.GetROI(),
                            m_mapImgY.GetROI(),
                            SVGeometry.eInterpolationMode.BICUBIC);

                    }

                    // Must come after the resize, because the column and row indices added to the
                    // offsets are those of the full-size map.
                    TransformToAbsoluteCoordsX(m_mapImgX);
                    TransformToAbsoluteCoordsY(m_mapImgY);

                }

                // Stored by reference, not cloned.
                m_properties = properties;
            }
            finally
            {
                // The temporary thumbnails are released whether or not reading succeeded.
                if (tmpMapImgX != null)
                    tmpMapImgX.Dispose();
                tmpMapImgX = null;

                if (tmpMapImgY != null)
                    tmpMapImgY.Dispose();
                tmpMapImgY = null;
            }


        }

        /// <summary>
        /// Writes the corrected frame into dstImg, which must already exist as an object.
        /// </summary>
        public void Run(
            CSVImage srcImg,
            CSVImage dstImg)
        {
            if (dstImg == null)
                throw new COCVException(
                    -333,
                    "Destination image is not referenced to an object");

            // Pass-through branch with no remapping, only the border crop. E.g. a 640x480 source
            // with 16-pixel clipping on both axes gives a 608x448 dstImg built from the region
            // starting at (16,16).
            if (m_noRemapNeeded || m_properties.Active == false)
            {
                int width = ((int)srcImg.GetWidth() - m_properties.BorderClippingXPix * 2);
                int height = ((int)srcImg.GetHeight() - m_properties.BorderClippingYPix * 2);
                CSVImageROI crop = new CSVImageROI(new System.Drawing.Point(m_properties.BorderClippingXPix, m_properties.BorderClippingYPix), (uint)width, (uint)height, srcImg);

                dstImg.Create(crop);

            }
            else
            {
                // The maps got their size in SetProperties; a frame of any other size is rejected,
                // as are all frames when the maps were built from a differing RealMapSize.
                if (srcImg.GetWidth() != m_mapImgX.GetWidth() ||
                    srcImg.GetWidth() != m_mapImgY.GetWidth() ||
                    srcImg.GetHeight() != m_mapImgX.GetHeight() ||
                    srcImg.GetHeight() != m_mapImgY.GetHeight())
                    throw new COCVException(
                        -333,
                        "The Image size differs from the map size");

                bool needsClipping;
                CSVImage pDstRemapperImg;

                // Clipping is skipped only when neither axis asks for it; then the remap goes
                // straight into dstImg without the temporary image.
                if (m_properties.BorderClippingXPix <= 0 &&
                    m_properties.BorderClippingYPix <= 0)
                {
                    needsClipping = false;

                    dstImg.Create(srcImg.GetImageHeader(), false);
                    pDstRemapperImg = dstImg;
                }
                else
                {
                    needsClipping = true;

                    // With clipping, the full-size remap result goes to m_tempImg first, because
                    // the crop is taken from the whole remapped frame.
                    m_tempImg.Create(srcImg.GetImageHeader(), false);
                    pDstRemapperImg = m_tempImg;
                }

                // Reads the absolute coordinates prepared by TransformToAbsoluteCoordsX and
                // TransformToAbsoluteCoordsY.
                SVGeometry.Remap(srcImg, pDstRemapperImg, m_mapImgX, m_mapImgY, m_properties.InterpolationMode, 0);

                if (needsClipping)
                {
                    // Same crop as in the pass-through branch, but taken from the remapped image
                    // instead of the source.
                    int width = (int) srcImg.GetWidth() - (m_properties.BorderClippingXPix*2);
                    int height = (int) srcImg.GetHeight() - (m_properties.BorderClippingYPix*2);
                    CSVImageROI crop = new CSVImageROI(new System.Drawing.Point(m_properties.BorderClippingXPix, m_properties.BorderClippingYPix), (uint)width, (uint)height, m_tempImg);
                    dstImg.Create(crop);
                }

            }
        }

        /// <summary>
        /// Turns per-pixel X offsets into absolute column coordinates in place: each value becomes
        /// column index plus offset, clamped to 0..width-1. For width 640, column 10 with -3.5
        /// gives 6.5, column 638 with 5 gives 639, and column 0 with -2 gives 0. Every pixel is
        /// read as a 4-byte float, so the image must be single-channel 32-bit.
        /// </summary>
        private unsafe void TransformToAbsoluteCoordsX(
            CSVImage srcDstImg)
        {
            

            byte* pSrcDstImgData = srcDstImg.AccessImageData();

            // Rows can be padded, so each row start is advanced by the stride rather than by width
            // * 4.
            int rowBytes =
                (int)srcDstImg.GetImageHeader().NextLineBytes;

            float maxDistToCol =
                (float)(srcDstImg.GetWidth() - 1);
                

            unsafe
            {
                for (int l = 0;
                    l < (int)srcDstImg.GetHeight();
                    ++l)
                {
                    for (int p = 0;
                        p < (int)srcDstImg.GetWidth();
                        ++p)
                    {
                        float tmp =
                            (float)(p + *((float*)(pSrcDstImgData + p * 4)));

                        // A NaN sum fails this test as well and becomes 0, as does a sum of
                        // exactly 0.
                        if (tmp > 0)
                        {
                            *((float*)(pSrcDstImgData + p * 4)) =
                                (float)(tmp < maxDistToCol ? tmp : maxDistToCol);
                        }
                        else
                            *((float*)(pSrcDstImgData + p * 4)) = 0;
                    }

                    pSrcDstImgData += rowBytes;
                }
            }
        }
        /// <summary>
        /// Same conversion for the Y map: the row index l is added and values are clamped to
        /// 0..height-1. For height 480, row 479 with offset 3 gives 479 and row 5 with -1.25 gives
        /// 3.75.
        /// </summary>
        private unsafe void TransformToAbsoluteCoordsY(
            CSVImage srcDstImg)
        {
            byte* pSrcDstImgData = srcDstImg.AccessImageData();

            int rowBytes =
                (int)srcDstImg.GetImageHeader().NextLineBytes;

            float maxDistToCol =
                (float)(srcDstImg.GetHeight() - 1);

              

            unsafe
            {
                for (int l = 0;
                    l < (int)srcDstImg.GetHeight();
                    ++l)
                {
                    for (int p = 0;
                        p < (int)srcDstImg.GetWidth();
                        ++p)
                    {
                        float tmp =
                            *((float*)(pSrcDstImgData + p * 4)) + l;


                        if (tmp > 0)
                        {
                            *((float*)(pSrcDstImgData + p * 4)) =
                                (tmp < maxDistToCol ? tmp : maxDistToCol);
                        }
                        else
                            *((float*)(pSrcDstImgData + p * 4)) = 0;
                    }

                    pSrcDstImgData += rowBytes;
                }
            }
        }

        #endregion

    }
}
