/*
 * Builds one large TIFF image of a slide from separate area images laid out in a grid of rows and
 * columns. The file is written as horizontal strips, from top to bottom, as rows become ready. The
 * constructor converts the millimetre geometry to pixels, checks that the grid fits the slide,
 * writes the TIFF header and starts the queued worker thread. AddImages checks area IDs on the
 * caller's thread and queues a batch; DoWork then stores the images in VirtualRow slots and writes
 * each row once a later row has an image or the row is complete. Close queues a final action that
 * flushes the rows still pending, pads the image to full height and closes the file, then stops
 * the thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging
{
    /// <summary>
    ///  Class that represents the digital slide scan result
    /// </summary>
    public class DigitalSlide : SVQueuedThread
    {
        /// <summary>
        /// Receives every exception caught in DoWork, because failures on the worker thread cannot
        /// reach the caller as exceptions.
        /// </summary>
        public delegate void ErrorHandler(Exception err);

        /// <summary>
        /// Holds one entry per grid row and is indexed by SubImage.Row; each entry holds one slot
        /// per column.
        /// </summary>
        private List<VirtualRow> m_aVirtualRows;
        /// <summary>
        /// Holds the patterns "*1", "*2", … "*N". An incoming AreaID must match one of them through
        /// ScanAreaIDHelper.IsMatching.
        /// </summary>
        private string[] m_aColumns;
        /// <summary>
        /// Holds the pixel size of one scan area; the sizes and distances below are the millimetre
        /// values times the resolution, rounded.
        /// </summary>
        private uint m_WellSizePixX;
        private uint m_WellSizePixY;
        /// <summary>
        /// Holds the pitch from one area to the next. WriteVirtualRowToTIFF may lower the Y pitch
        /// to the number of lines still to write.
        /// </summary>
        private uint m_WellDistPixX;
        private uint m_WellDistPixY;
        /// <summary>
        /// Holds the position of the first area inside the slide; only the first strip includes the
        /// Y offset.
        /// </summary>
        private uint m_OffsetPixX;
        private uint m_OffsetPixY;
        /// <summary>
        /// Holds the full output size that was written to the TIFF header.
        /// </summary>
        private uint m_SlideSizePixX;
        private uint m_SlideSizePixY;
        private uint m_BitsPerPixel;
        /// <summary>
        /// Counts the lines still missing from the TIFF. It starts at the slide height, drops by
        /// each strip height, and any remainder is padded at close.
        /// </summary>
        private uint m_linesToComplete;
        /// <summary>
        /// Stays false until the first strip has been written; the first strip is laid out
        /// differently because it carries m_OffsetPixY.
        /// </summary>
        private bool m_bfirstRowWritten;
        private uint m_bkgndFillColor;
        /// <summary>
        /// Writes the strips in order; it is set to null once the file is closed.
        /// </summary>
        private SVTIFFWriter m_DstTIFF;
        public event ErrorHandler OnError;

        /// <summary>
        /// For example, scan areas of 9 × 9 mm at 100 pix/mm become 900 × 900 pixels.
        /// </summary>
        public DigitalSlide(string fileName,
                            int nofRows,
                            int nofCols,
                            SizeF digitalSlideSizeMm,
                            PointF offsetXYMm,
                            SizeF scanAreaSizeMm,
                            SizeF scanAreaDistMm,
                            int bitsPerPixel,
                            double resolutionPixPerMm,
                            bool useLZWCompression,
                            uint bkgndFillColor)
        {
            SVLogger.Debug(
                $"new DigitalSlide; fileName: {fileName}; nofRows: {nofRows}; nofCols: {nofCols}; resolutionPixPerMm: {resolutionPixPerMm}; digitalSlideSizeMm: {digitalSlideSizeMm}; offsetXYMm: {offsetXYMm}; scanAreaSizeMm: {scanAreaSizeMm}; scanAreaDistMm: {scanAreaDistMm}" +
                $"bitsPerPixel: {bitsPerPixel}; resolutionPixPerMm: {resolutionPixPerMm}; useLZWCompression: {useLZWCompression}; bkgndFillColor: {bkgndFillColor}");
            // join row and column
            m_aColumns = new string[nofCols];
            for (int col = 0; col < m_aColumns.Length; col++)
            {
                // Column patterns are one-based, so column index 0 matches "*1".
                m_aColumns[col] = "*" + (col+1);
            }
            m_aVirtualRows = new List<VirtualRow>(nofRows);
            for (int row = 0; row < nofRows; row++)
            {
                m_aVirtualRows.Add(new VirtualRow(nofCols));
            }
            m_BitsPerPixel                                       = (uint)bitsPerPixel;
            m_WellSizePixX                                       = (uint)Math.Round(scanAreaSizeMm.Width * resolutionPixPerMm);
            m_WellSizePixY                                       = (uint)Math.Round(scanAreaSizeMm.Height * resolutionPixPerMm);
            m_WellDistPixX                                       = (uint)Math.Round(scanAreaDistMm.Width * resolutionPixPerMm);
            m_WellDistPixY                                       = (uint)Math.Round(scanAreaDistMm.Height * resolutionPixPerMm);
            m_SlideSizePixX                                      = (uint)Math.Round(digitalSlideSizeMm.Width * resolutionPixPerMm);
            m_SlideSizePixY                                      = (uint)Math.Round(digitalSlideSizeMm.Height * resolutionPixPerMm);
            m_OffsetPixX                                         = (uint)Math.Round(offsetXYMm.X * resolutionPixPerMm);
            m_OffsetPixY                                         = (uint)Math.Round(offsetXYMm.Y * resolutionPixPerMm);
            m_bkgndFillColor                                     = bkgndFillColor;
            m_bfirstRowWritten                                   = false;
            // With a single column the pitch never spaces anything, so it is raised to at least
            // the area width; otherwise the width check in WriteVirtualRowToTIFF would reject a
            // full-size image.
            if (nofCols == 1)
            {
                m_WellDistPixX = m_WellDistPixX < m_WellSizePixX ? m_WellSizePixX : m_WellDistPixX;
            }
            if (nofRows == 1)
            {
                m_WellDistPixY = m_WellDistPixY < m_WellSizePixY ? m_WellSizePixY : m_WellDistPixY;
            }
            m_linesToComplete                                    = m_SlideSizePixY;
            SVLogger.Debug(
                $"DigitalSlide; m_BitsPerPixel: {m_BitsPerPixel}; m_WellSizePixX: {m_WellSizePixX}; m_WellSizePixY: {m_WellSizePixY}; m_WellDistPixX: {m_WellDistPixX}; m_WellDistPixX: {m_WellDistPixY}; m_SlideSizePixX: {m_SlideSizePixX}; m_SlideSizePixY: {m_SlideSizePixY}; m_OffsetPixX: {m_OffsetPixX}; m_OffsetPixY: {m_OffsetPixY}");
            // Checks that the start of the last column or row plus half an area fits inside the
            // slide. For example, 3 columns, a pitch of 1000, a size of 900 and an offset of 200
            // need a slide at least 2000 + 450 + 200 = 2650 wide.
            if (m_SlideSizePixX < m_WellDistPixX * (nofCols - 1) + m_WellSizePixX / 2 + m_OffsetPixX ||
                m_SlideSizePixY < m_WellDistPixY * (nofRows - 1) + m_WellSizePixY / 2 + m_OffsetPixY)
            {
                SVLogger.Warning("throw new DigitalSlideException(-12, Virtual Slide: Specified area image is out of virtual slide)");
                throw new DigitalSlideException(-12, "Virtual Slide: Specified area image is out of virtual slide");
            }
            // The header already states the full height, so the strips written later plus the
            // closing padding must add up to exactly m_SlideSizePixY lines.
            m_DstTIFF = new SVTIFFWriter(fileName, useLZWCompression ? SVTIFFWriter.eCompression.LZW : SVTIFFWriter.eCompression.NONE);
            m_DstTIFF.WriteTIFFHeader(m_SlideSizePixX, m_SlideSizePixY, (uint)bitsPerPixel, (float)resolutionPixPerMm,
                                      (float)resolutionPixPerMm);
            // The worker starts only after all fields and the header are ready, because DoWork
            // relies on them.
            base.Start(ThreadPriority.Normal);
        }

        /// <summary>
        /// Releases the writer if Close never ran; after a normal close the field is already null.
        /// </summary>
        ~DigitalSlide()
        {
            if (m_DstTIFF != null)
            {
                m_DstTIFF.Dispose();
            }
            m_DstTIFF = null;
        }

        public void AddImage(SubImage image)
        {
            AddImages(new SubImage[] { image });
        }

        /// <summary>
        /// A single image in the batch that matches no column rejects the whole batch before
        /// anything is queued. The matched index serves only for this check; placement later uses
        /// SubImage.Row and Col.
        /// </summary>
        public void AddImages(SubImage[] images)
        {
            foreach (SubImage image in images)
            {
                // look for spaces in the virtual slide specified in the given area image
                int nCol = -1;
                
                for (int j = 0; j < m_aColumns.Length; j++)
                {
                    if (ScanAreaIDHelper.IsMatching(image.AreaID, m_aColumns[j]))
                    {
                        nCol = j;
                        break;
                    }
                }
                if (nCol == -1)
                {
                    SVLogger.Warning("throw new DigitalSlideException(-12, Virtual Slide:  area image is not part of virtual slide)");
                    throw new DigitalSlideException(-12, "Virtual Slide:  area image is not part of virtual slide");
                }
            }
            // Storing and writing happen in DoWork, so errors from those steps are reported
            // through OnError rather than thrown from here.
            Trigger(new ActionAddImages(images));
        }
        
        public void Close(bool abort)
        {
             // Waits until the close action has flushed, padded and closed the file before the
             // worker is stopped.
             TriggerAndWait(new ActionClose(abort));
             base.Stop(3000);
        }

        /// <summary>
        /// Describes one acquired area image: its grid slot, its file, a pixel offset added to its
        /// computed position, and the rotation and scaling applied when it is pasted.
        /// </summary>
        public class SubImage
        {
            protected string m_areaId;
            protected int m_col;
            protected int m_row;
            protected string m_imageFileName;
            protected double m_imgRotation;
            protected double m_imgScaling;
            protected SVVec2D m_imgXYOffset;

            public SubImage(string areaID, int row, int col, string imageFileName, SVVec2D offsetXY, double imgRotation, double imgScaling)
            {
                m_areaId = areaID;
                m_row = row;
                m_col = col;
                m_imageFileName = imageFileName;
                m_imgXYOffset = offsetXY;
                m_imgRotation = imgRotation;
                m_imgScaling = imgScaling;
            }

            public string ImageFileName
            {
                get { return m_imageFileName; }
            }

            public string AreaID
            {
                get { return m_areaId; }
            }

            public int Row
            {
                get { return m_row; }
            }

            public int Col
            {
                get { return m_col; }
            }

            public SVVec2D XYOffset
            {
                get { return m_imgXYOffset; }
            }

            public double Rotation
            {
                get { return m_imgRotation; }
            }

            public double Scaling
            {
                get { return m_imgScaling; }
            }
        }

        /// <summary>
        /// Collects the images of one grid row until the row is written as a single strip.
        /// </summary>
        class VirtualRow
        {
            protected SubImage[] m_aSubImages;
            protected bool m_written;
            protected bool m_isEmpty;

            public VirtualRow(int nofCols)
            {
                m_aSubImages = new SubImage[nofCols];
                m_written = false;
                m_isEmpty = true;
            }

            public SubImage[] SubImages
            {
                get { return m_aSubImages; }
            }

            public bool Written
            {
                get { return m_written; }
                set { m_written = value; }
            }

            /// <summary>
            /// Returns true only when every slot holds an image with a non-null file name; a row
            /// with zero columns counts as complete.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    bool complete = true;
                    if (m_aSubImages != null)
                    {
                        foreach (SubImage img in m_aSubImages)
                        {
                            if (img == null || img.ImageFileName == null)
                            {
                                complete = false;
                                break;
                            }
                        }
                    }
                    return complete;
                }
            } 
            
             
            /// <summary>
            /// Becomes false as soon as DoWork stores any image in this row; Close skips rows that
            /// are still empty.
            /// </summary>
            public bool IsEmpty
            {
                get { return m_isEmpty; }
                set { m_isEmpty = value; }
            }
        }

        class ActionAddImages : SVAction
        {
            protected readonly SubImage[] m_aImages;

            public ActionAddImages(SubImage[] aImages)
            {
                m_aImages = aImages;
            }

            public SubImage[] Images
            {
                get { return m_aImages; }
            }
        }

        class ActionClose : SVAction
        {
            public ActionClose(bool abort)
            {
                m_Abort = abort;
            }

            protected readonly bool m_Abort;

            public bool Abort
            {
                get { return m_Abort; }
            }
        }

        /// <summary>
        /// A change affects only the strips and padding written after it.
        /// </summary>
        public uint BkgndFillColor
        {
            get { return m_bkgndFillColor; }
            set { m_bkgndFillColor = value; }
        }

        /// <summary>
        /// Runs on the worker thread for each queued action. The thread-stop action is ignored, and
        /// every exception is logged and passed to OnError.
        /// </summary>
        protected override void DoWork(SVAction action)
        {
            try
            {
                if (action is SVActionThreadStop)
                    return;
                if (action is ActionAddImages)
                {
                    SVLogger.Debug("DigitalSlide DoWork: ActionAddImages received");
                    ActionAddImages tAction = (ActionAddImages)action;
                    foreach (SubImage newImage in tAction.Images)
                    {
                        SVLogger.Debug(GetType().Name + string.Format(".ActionAddImages: areaID={0}; offsetXY={1}; Rotation={2}; Scaling{3}", 
                            newImage.AreaID, newImage.XYOffset, newImage.Rotation, newImage.Scaling));
                        // A later image for the same Row and Col replaces the earlier one as long
                        // as the row has not yet been written. A Row or Col outside the grid
                        // throws here, and the catch below reports it.
                        m_aVirtualRows[newImage.Row].SubImages[newImage.Col] = newImage;
                        if (newImage != null)
                        {
                            m_aVirtualRows[newImage.Row].IsEmpty = false;
                        }
                    }
                    // Strips must reach the file from top to bottom. For each row i, if row i + 1
                    // holds any image with a file name, every unwritten row above i + 1 is
                    // written, with missing slots left as background. This keeps the order: a
                    // complete row below the top one already has images, so the rows above it were
                    // written in the previous iteration.
                    for (int i = 0; i < m_aVirtualRows.Count(); i++)
                    {
                        // test if images form next row are ready          
                        int nIrowToComplete = -1;
                        if (i + 1 < m_aVirtualRows.Count())
                        {
                            for (int j = 0; j < m_aVirtualRows[i + 1].SubImages.Count(); j++)
                            {
                                if (m_aVirtualRows[i + 1].SubImages[j] != null && 
                                    m_aVirtualRows[i + 1].SubImages[j].ImageFileName != null)
                                {
                                    nIrowToComplete = i + 1;
                                    break;
                                }
                            }
                        }
                        // yes -> images of this row are transfered to tiff
                        if (nIrowToComplete > 0)
                        {
                            for (int j = 0; j < m_aVirtualRows.Count(); j++)
                            {
                                if (!m_aVirtualRows[j].Written && j < nIrowToComplete)
                                {
                                    SVLogger.Debug($"DigitalSlide Finish Action: write row to file {j}");
                                    WriteVirtualRowToTIFF(m_aVirtualRows[j]);
                                }
                            }
                        }
                        // test rows for complete -> write to tiff
                        if (false == m_aVirtualRows[i].IsComplete)
                        {
                            continue;
                        }
                        if (!m_aVirtualRows[i].Written)
                        {
                            WriteVirtualRowToTIFF(m_aVirtualRows[i]);
                        }
                    }
                }
                else if (action is ActionClose)
                {
                    // last unwritten rows are added 
                    SVLogger.Debug("DigitalSlide DoWork: ActionClose received");
                    // Rows that are still unwritten but not empty are flushed in order. Empty rows
                    // can only follow the last row that has images, so skipping them leaves their
                    // lines to the padding below.
                    for (int row = 0; row < m_aVirtualRows.Count(); row++)
                    {
                        if (!m_aVirtualRows[row].Written && !m_aVirtualRows[row].IsEmpty)
                        {
                            SVLogger.Log(eSVLogLevel.Information, $"DigitalSlide Finish Action: write row to file {row}");
                            WriteVirtualRowToTIFF(m_aVirtualRows[row]);
                        }
                    }
                    // image is completed to SlideSizePixY with empty lines
                    if (m_linesToComplete > 0)
                    {
                        CompleteEmptyLinesToTIFF(m_linesToComplete);
                    }
                    // cleanup                        
                    if (m_DstTIFF != null)
                    {
                        m_DstTIFF.Close();
                        m_DstTIFF.Dispose();
                    }
                    // Setting the field to null stops the finalizer from disposing the writer a
                    // second time.
                    m_DstTIFF = null;
                }
            }
            catch (Exception err)
            {
                SVLogger.Error(err.Message);
                if (OnError != null) OnError.Invoke(err);
            }
        }

        /// <summary>
        /// Builds one strip as wide as the whole slide and fills it with the background colour. It
        /// then pastes each image of the row at its column position and appends the strip to the
        /// TIFF. Finally it lowers m_linesToComplete by the strip height. On any failure it throws
        /// before the row is marked written, so the row may be tried again on a later add or at
        /// close.
        /// </summary>
        private void WriteVirtualRowToTIFF(VirtualRow virtualRow)
        {
           using (CSVImage virtualRowImage = new CSVImage())
           {
                // create an image with the initial height of the scan area.
                if (m_linesToComplete < m_WellDistPixY)
                {
                    m_WellDistPixY = m_linesToComplete;
                }
                uint nVirtualRowHeight = m_WellDistPixY < m_WellSizePixY ? m_WellSizePixY : m_WellDistPixY;
                // Later strips are max(pitch, size) lines high, capped at the remaining lines.
                if (m_bfirstRowWritten)
                {
                    virtualRowImage.Create(m_SlideSizePixX, Math.Min(nVirtualRowHeight, m_linesToComplete), m_BitsPerPixel, 1, false);
                }
                else
                {
                    // with consideration of m_OffsetPixY 
                    uint nExtraDist = m_WellDistPixY >= m_WellSizePixY ? m_WellDistPixY - m_WellSizePixY : 0;
                    nVirtualRowHeight = m_WellSizePixY + nExtraDist / 2;
                    virtualRowImage.Create(m_SlideSizePixX, Math.Min(m_OffsetPixY + nVirtualRowHeight, m_linesToComplete), m_BitsPerPixel, 1, false);
                }
                SVLogger.Debug($"virtualRowImage; Width: {virtualRowImage.GetWidth()}; Height: {virtualRowImage.GetHeight()}");
                // The background fill shows wherever no image lands, including empty slots.
                CSVImageROIHelper.FillROI(virtualRowImage.GetROI(), m_bkgndFillColor);
                uint nVirtualRowWidth = virtualRowImage.GetWidth();
                // From here on the strip height is the real one, including the offset in the first
                // strip, and it drives the size check, the centring and the line count.
                nVirtualRowHeight = virtualRowImage.GetHeight();
                
                for (int i = 0; i < virtualRow.SubImages.Length; i++)
                {
                    // Empty slots and images without a file name stay background.
                    if (virtualRow.SubImages[i] == null)
                    {
                        continue;
                    }
                    
                    // get the sub image file name;
                    string subImageFileName = virtualRow.SubImages[i].ImageFileName;
                    if (subImageFileName == null || subImageFileName.Length == 0)
                    {
                        continue;
                    }                                                       
                    
                    try
                    {
                        // read image data and check
                        using (SVTIFFReader subImageFile = new SVTIFFReader(subImageFileName))
                        {
                            // read and check header
                            SVTIFFHeader subImageHeader = subImageFile.ReadTIFFHeader();
                            // This exception and the one below are caught at the end of the loop
                            // and thrown again with code -1 and the same message.
                            if (subImageHeader.BitsPerChannel != m_BitsPerPixel)
                            {
                                SVLogger.Warning("throw new DigitalSlideException(-8, Sub image has invalid image format)");
                                throw new DigitalSlideException(-8, "Sub image has invalid image format");
                            }
                            // are image distances valid
                            if (m_WellDistPixX < subImageHeader.ImageWidthPix || nVirtualRowHeight < subImageHeader.ImageHeightPix)
                            {
                                string strMsg = $"Can't add sub image:\n AreaDistX={m_WellDistPixX} < ImageWidthPix={subImageHeader.ImageWidthPix}; " +
                                                $"AreaDistY={nVirtualRowHeight} < ImageHeightPix={subImageHeader.ImageHeightPix}";
                                SVLogger.Warning($"throw new DigitalSlideException(-9, {strMsg})");
                                throw new DigitalSlideException(-9, strMsg);
                            }
                            // where to put sub image to the virtual row image
                            int nInImagePosY = (int)((nVirtualRowHeight - subImageHeader.ImageHeightPix) / 2 + virtualRow.SubImages[i].XYOffset.Y);
                            // For example, column 2 with an offset of 200 and a pitch of 1000
                            // starts at 2200 + XYOffset.X.
                            int nInImagePosX = (int)(m_OffsetPixX + i * m_WellDistPixX + virtualRow.SubImages[i].XYOffset.X);                            
                            // in the first row m_OffsetPixY must be added
                            if (!m_bfirstRowWritten)
                            {
                                // In the first strip the image is placed at the slide offset
                                // instead of being centred.
                                nInImagePosY = (int)(m_OffsetPixY + virtualRow.SubImages[i].XYOffset.Y);
                            }
                            // is image put on valid position
                            if (nInImagePosX < 0)
                            {
                                string strMsg = $"Can't add sub image:\n ScanAreaOffsetX={nInImagePosX} out of range";
                                SVLogger.Log(eSVLogLevel.Warning, strMsg);
                                nInImagePosX = 0;
                            }

                            if (nInImagePosY < 0)
                            {
                                string strMsg = $"Can't add sub image:\n ScanAreaOffsetY={nInImagePosY} out of range";
                                SVLogger.Log(eSVLogLevel.Warning, strMsg);
                                nInImagePosY = 0;
                            }
                            // are header of area image (scan area) compatbile with slide image?
                            if (nInImagePosX + subImageHeader.ImageWidthPix > virtualRowImage.GetWidth())
                            {
                                string strMsg = $"Can't add sub image:\n ScanAreaOffsetX={nInImagePosX} out of range";
                                SVLogger.Log(eSVLogLevel.Warning, strMsg);
                                nInImagePosX = (int)(virtualRowImage.GetWidth() - subImageHeader.ImageWidthPix);
                            }

                            if (nInImagePosY + subImageHeader.ImageHeightPix > virtualRowImage.GetHeight())
                            {
                                string strMsg = $"Can't add sub image:\n ScanAreaOffsetY={nInImagePosY} out of range";
                                SVLogger.Log(eSVLogLevel.Warning, strMsg);
                                nInImagePosY = (int)(virtualRowImage.GetHeight() - subImageHeader.ImageHeightPix);
                            }
                            // read all image data
                            using (CSVImage srcImg = new CSVImage())
                            {
                                // Loads the whole area image into a buffer with the bit depth and
                                // size from its header.
                                srcImg.Create(subImageHeader.ImageWidthPix, subImageHeader.ImageHeightPix, m_BitsPerPixel, 1, false);
                                subImageFile.ReadImgData(srcImg.GetROI(0, 0, subImageHeader.ImageWidthPix, subImageHeader.ImageHeightPix));
                                // get image data
                                CSVImageROI virtualImageROI = virtualRowImage.GetROI((uint)nInImagePosX, (uint)nInImagePosY, subImageHeader.ImageWidthPix, subImageHeader.ImageHeightPix);
                                // rotate and scale image
                                PointF rotCenterPt = new PointF(virtualImageROI.GetWidth() / 2, virtualImageROI.GetHeight() / 2);
                                // rotate and scale image; move it to the virtual row image
                                SVGeometry.Rotate(srcImg.GetROI(),
                                                  virtualImageROI,
                                                  rotCenterPt,
                                                  virtualRow.SubImages[i].Rotation, 
                                                  virtualRow.SubImages[i].Scaling, 
                                                  SVGeometry.eInterpolationMode.Linear);
                            }
                        }
                    }
                    catch (AccessViolationException err)
                    {     
                        SVLogger.Warning($"throw new DigitalSlideException(-1, Virtual Slide:  + {err.Message})");
                        throw new DigitalSlideException(-1, "Virtual Slide: " + err.Message);
                    }
                    catch (Exception err)
                    {
                        SVLogger.Warning($"throw new DigitalSlideException(-1, Virtual Slide:  + {err.Message})");
                        throw new DigitalSlideException(-1, "Virtual Slide: " + err.Message);
                    }
                }
                SVLogger.Debug($"WriteImageData; virtualRowImage: Width: {virtualRowImage.GetWidth()}; Height: {virtualRowImage.GetHeight()}");
                // write the row image to file
                m_DstTIFF.WriteImageData(virtualRowImage.GetROI());
                if (!m_bfirstRowWritten)
                {
                    m_bfirstRowWritten = true;
                }
                // This never goes below zero, because the strip height was capped at
                // m_linesToComplete when the strip was created.
                m_linesToComplete = m_linesToComplete - nVirtualRowHeight;
            }
            virtualRow.Written = true;
        }

        /// <summary>
        /// Appends one block of lines, slide-wide and filled with the background colour. It is
        /// called only at close with the remaining count, so the file reaches the height stated in
        /// its header.
        /// </summary>
        private void CompleteEmptyLinesToTIFF(uint lines)
        {
            using (CSVImage multipleLinesImg = new CSVImage())
            {
                multipleLinesImg.Create(m_SlideSizePixX, lines, m_BitsPerPixel, 1, false);
                CSVImageROIHelper.FillROI(multipleLinesImg.GetROI(), m_bkgndFillColor);
                m_DstTIFF.WriteImageData(multipleLinesImg.GetROI());
            }
        }
    }
}
