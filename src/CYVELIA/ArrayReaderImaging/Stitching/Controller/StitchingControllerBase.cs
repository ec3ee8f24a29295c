/*
 * Abstract base for stitching controllers that lays tiles out as a grid for each channel and links
 * each tile to its grid neighbours. The constructor stores the tile parameters and picks
 * per-channel tile file name templates, using the system temp folder when none are given. It then
 * builds the matrix, so derived classes start with every tile and edge in place. Derived classes
 * supply AddTile and CreateResultImages, and use the protected helpers to look up tiles by id,
 * create empty per-channel result sinks, dispose tiles and write edge registration results to CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;

using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.Stitching.Composer;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging.Stitching.Controller
{
    public abstract class StitchingControllerBase : IDisposable
    {
        /// <summary>
        /// The base Dispose only sets this flag; overriding classes decide what to release.
        /// </summary>
        protected bool _disposed = false;
        protected List<FileImageSink> _imageSinks = new List<FileImageSink>();

        /// <summary>
        /// [channels][x,y]
        /// </summary>
        protected List<Tile[,]> _tileMatrix = null;
        
        /// <summary>
        /// [channel] tile file names
        /// </summary>
        protected Dictionary<int, List<string>> _tileFileNames = null;
        protected Dictionary<int, DebugFileNameTemplate> _tilesFilePath = null;
        protected TileParameter _tileParams = null;

        protected IComposer _composer;
        protected int _bitsPerChannel = 16;

        #region constructor
        protected StitchingControllerBase(TileParameter tileParams,
                                          Dictionary<int, DebugFileNameTemplate> tilesFilePath = null)
        {
            _tileParams = tileParams;
            // A null dictionary falls back to one generated template per channel.
            _tilesFilePath = tilesFilePath == null ? GetTempTileFilesPath(tileParams.Channels) : tilesFilePath;

            CreateTileMatrix(_tileParams);
        }
        #endregion

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        #region properties
        public List<Tile[,]> TileMatrix
        {
            get
            {
                return _tileMatrix;
            }
        }

        #endregion



        public abstract void AddTile(List<CSVImage> tileChannelImages, int id);

        public abstract List<CSVImageSink> CreateResultImages(out Dictionary<int, List<string>> fullTileFileNames, string well);

        /// <summary>
        /// Walks the full grid for every channel, so every slot must hold a tile, which
        /// CreateTileMatrix ensures.
        /// </summary>
        protected void DisposeTiles()
        {
            for (int y = 0; y < _tileParams.CountY; ++y)
            {
                for (int x = 0; x < _tileParams.CountX; ++x)
                {
                    for (int ch = 0; ch < _tileParams.Channels; ++ch)
                    {
                        _tileMatrix[ch][x, y].Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates one empty image per channel, in channel order, each wrapped in its own sink; the
        /// images are reachable only through the sinks.
        /// </summary>
        protected List<CSVImageSink> CreateImageSinks()
        {
            var imageSinks = new List<CSVImageSink>();
            var images = new List<CSVImage>();
            for (int ch = 0; ch < _tileParams.Channels; ++ch)
            {
                images.Add(CSVImageFactory.Create());
                imageSinks.Add(new CSVImageSink(images[ch]));
            }
            return imageSinks;
        }


        /// <summary>
        /// Converts the id to grid coordinates using the first dimension of channel 0's matrix,
        /// which is CountX, then picks that channel's tile; all channels share one layout.
        /// </summary>
        protected Tile GetTile(int id, int ch)
        {
            int x, y;
            Tile.TileXYFromId(id, _tileMatrix[0].GetLength(0), out x, out y);
            return _tileMatrix[ch][x, y];
        }

        /// <summary>
        /// Gives each channel its own Tile objects at nominal positions x * DistX and y * DistY,
        /// and adds an edge for each neighbour that exists, holding that neighbour's id and nominal
        /// position. Corner tiles get two edges, border tiles three and inner tiles four; a 1×1
        /// grid gets none. With CountX 3 and DistX 100, tile (1,0) sits at (100,0), with a Left
        /// edge at (0,0), a Right edge at (200,0) and, when CountY &gt; 1, a Bottom edge.
        /// </summary>
        private void CreateTileMatrix(TileParameter tileParams)
        {
            _tileMatrix = new List<Tile[,]>();
            _tileFileNames = new Dictionary<int, List<string>>();
            for (var ch = 0; ch < tileParams.Channels; ++ch)
            {
                _tileMatrix.Add(new Tile[tileParams.CountX, tileParams.CountY]);
                _tileFileNames.Add(ch, new List<string>());
            }
            for (int y = 0; y < tileParams.CountY; ++y)
            {
                for (int x = 0; x < tileParams.CountX; ++x)
                {
                    for (var ch = 0; ch < tileParams.Channels; ++ch)
                    {
                        // Ids use the channel-0 width, which equals CountX, so the same cell has
                        // the same id in every channel.
                        var tileId = Tile.IdFromXY(x, y, _tileMatrix[0].GetLength(0));
                        Tile tile = new Tile(tileId, new System.Drawing.Point(x * tileParams.DistX, y * tileParams.DistY));
                        // left neighbour exists?
                        if (x > 0)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Left,
                                      new Edge(Tile.IdFromXY(x - 1, y, _tileMatrix[0].GetLength(0)),
                                               new System.Drawing.Point((x - 1) * tileParams.DistX, y * tileParams.DistY)));
                        }
                        // right neighbour exists?
                        if (x < tileParams.CountX - 1)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Right,
                                      new Edge(Tile.IdFromXY(x + 1, y, _tileMatrix[0].GetLength(0)),
                                               new System.Drawing.Point((x + 1) * tileParams.DistX, y * tileParams.DistY)));
                        }
                        // top neighbour exists?
                        if (y > 0)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Top,
                                      new Edge(Tile.IdFromXY(x, y - 1, _tileMatrix[0].GetLength(0)),
                                               new System.Drawing.Point(x * tileParams.DistX, (y - 1) * tileParams.DistY)));
                        }
                        // bottom neighbour exists?
                        if (y < tileParams.CountY - 1)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Bottom,
                                      new Edge(Tile.IdFromXY(x, y + 1, _tileMatrix[0].GetLength(0)),
                                               new System.Drawing.Point(x * tileParams.DistX, (y + 1) * tileParams.DistY)));
                        }
                        _tileMatrix[ch][x, y] = tile;
                    }
                }
            }
        }

        /// <summary>
        /// Temporary tile file name templates, one per channel
        /// </summary>
        /// <param name="nofChannels"></param>
        /// <returns></returns>
        Dictionary<int, DebugFileNameTemplate> GetTempTileFilesPath(int nofChannels)
        {
            Dictionary<int, DebugFileNameTemplate> filesPath = new Dictionary<int, DebugFileNameTemplate>();

            var filesFolder = Path.Combine(Path.GetTempPath(), "ArrayReader.Stitching");

            // Channel i gets folder ArrayReader.Stitching/i under the temp path with prefix
            // Tile_(i+1)_; channel 0 gets folder 0 and prefix Tile_1_.
            for (int i = 0; i < nofChannels; ++i)
                filesPath.Add(i, new DebugFileNameTemplate(Path.Combine(filesFolder, i.ToString()), "Tile_" + (i + 1) + "_", true));
            return filesPath;
        }

        /// <summary>
        /// Overwrites filename with a header and then one semicolon-separated row per edge, per
        /// tile and per channel, ordered by channel, then row, then column. channelWithBestReg only
        /// sets the boolean column, and quality is written with no decimals. Every edge is expected
        /// to carry a RegistrationResult.
        /// </summary>
        protected void SaveEdgesToCSV(int channelWithBestReg, string well, string filename)
        {
            using (var sw = new StreamWriter(filename))
            {
                sw.WriteLine("Well;Channel;IsChannelWithBestReg;TileY;TileX;TilePosition;TileOffset;TileSize;EdgeType;EdgeOffset;EdgeQuality");

                for (int ch = 0; ch < _tileParams.Channels; ++ch)
                for (int ty = 0; ty < _tileParams.CountY; ++ty)
                    for (int tx = 0; tx < _tileParams.CountX; ++tx)
                    {
                        var tile = _tileMatrix[ch][tx, ty];
                        foreach (var edgeType in tile.Edges.Keys)
                        {
                            var edge = tile.Edges[edgeType];
                            sw.WriteLine("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10:0}",
                                         well,
                                         ch,
                                         channelWithBestReg == ch,
                                         ty,
                                         tx,
                                         tile.Position,
                                         tile.Offset,
                                         tile.Size,
                                         edgeType,
                                         edge.RegistrationResult.Offset,
                                         edge.RegistrationResult.Quality);
                        }
                    }
            }

        }
    }
}
