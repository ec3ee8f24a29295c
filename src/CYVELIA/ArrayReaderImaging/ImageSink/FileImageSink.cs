/*
 * Writes each tile image to its own TIFF file in one directory, named by a prefix and the tile's
 * grid column and row, which are derived from the tile id and the grid width. The constructor can
 * first delete the prefix's earlier TIFFs, and it ensures that the directory exists.
 * CreateResultImage does nothing, since no combined image is built here.
 */
using System.Drawing;
using System.IO;
using CYVELIA.ArrayReaderImaging.Stitching;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.ImageSink
{
    /// <summary>
    /// Stores each tile as a TIFF file named by prefix and two-digit tile coordinates, the names
    /// FileImageSource reads back.
    /// </summary>
    public class FileImageSink : IImageSink
    {
        private readonly string m_filePath;
        private readonly string m_filePrefix;

        public FileImageSink(string filePath, string filePrefix, bool clearPath)
        {
            m_filePath = filePath;
            m_filePrefix = filePrefix;
            // Only files matching prefix*.tif are removed; other files in the directory stay.
            if (clearPath && Directory.Exists(filePath))
            {
                foreach (string file in Directory.GetFiles(filePath, filePrefix + "*.tif"))
                    File.Delete(file);
            }
            Directory.CreateDirectory(filePath);
        }

        public void CreateResultImage(Size sizeAfterStitching, Size userDefinedROIsize, int bitsPerChannel)
        {
        }

        public void AddImage(int id, CSVImage image, Point pos, int tileWidth)
        {
            string file;
            AddImage(id, image, pos, tileWidth, out file);
        }

        public void AddImage(int id, CSVImage image, Point pos, int tileWidth, out string file)
        {
            int x, y;
            Tile.TileXYFromId(id, tileWidth, out x, out y);
            // Example: id 7 with tileWidth 3 gives x 1 and y 2, hence prefix01_02.tif. D2 pads to
            // at least two digits, so column 12 stays 12.
            file = Path.Combine(m_filePath, m_filePrefix + string.Format("{0,0:D2}_{1,0:D2}.tif", x, y));
            image.SaveToFile(file, eSVImageFileFormat.TIFF);
        }
    }
}
