/*
 * Loads tile images from TIFF files in one folder, building each file name from the tile's grid
 * column and row. A missing file yields null rather than an exception.
 */
namespace CYVELIA.ArrayReaderImaging.ImageSource
{
    using CYVELIA.ArrayReaderImaging.Stitching;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVReader;
    using System.Drawing;
    using System.IO;

    public class FileImageSource : IImageSource
    {
        private readonly string m_filePath;
        private readonly string m_filePrefix;

        public FileImageSource(string filePath, string filePrefix)
        {
            this.m_filePath = filePath;
            this.m_filePrefix = filePrefix;
        }

        public CSVImage GetImage(int id, Point pos, int TileWidth)
        {
            int num;
            int num2;
            // Converts the tile id into grid coordinates using the tile-grid width passed in.
            Tile.TileXYFromId(id, TileWidth, out num, out num2);
            // Indices are zero-padded to two digits, so tile (3, 12) with prefix "scan" reads
            // "scan03_12.tif".
            string path = Path.Combine(this.m_filePath, this.m_filePrefix + string.Format("{0,0:D2}_{1,0:D2}.tif", num, num2));
            CSVImage img = null;
            if (File.Exists(path))
            {
                img = CSVImageFactory.Create();
                img.Create(path);
            }
            return img;
        }
    }
}
