/*
 * Builds, for each channel, a grid of tiles at nominal positions with edges linking each tile to
 * its neighbors. It then registers the overlaps of neighboring tiles as their images arrive and
 * sums the match quality per channel. AddTile is called once per tile position: it hands the
 * channel images to the tiles, matches each edge pair where both sides report an image, and writes
 * the raw images to one file sink per channel. CreateResultImages must follow the last AddTile: it
 * picks the channel with the highest quality sum, optimizes and cuts that channel's grid, frees
 * the edge images and composes every channel from the stored tile files. All per-channel lists,
 * matrices and dictionaries share the channel index as key.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching
{
    using CYVELIA.ArrayReaderImaging.ImageSink;
    using CYVELIA.ArrayReaderImaging.ImageSource;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVReader;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Quality sums, sinks and file-name lists only grow across AddTile calls and are never reset,
    /// so one instance serves one stitching run.
    /// </summary>
    public class StitchingController
    {
        /// <summary>
        /// Stitching tile parameters container.
        /// </summary>
        public class TileParameters
        {
            /// <summary>
            /// Values are stored as given without checks; the controller constructor derives the
            /// optimizer limit and the registration parameters from MaxDisplacement and
            /// AreaNeedForStitching.
            /// </summary>
            public TileParameters(int channels, int countX, int countY, int distX, int distY, Size userImageSize, bool backgroundIsDark, Size maxDisplacement, Size areaNeedForStitching, Size cutterAreaSize, string registrationTypeFlair, string registrationTypeClair)
            {
                Channels = channels;
                CountX = countX;
                CountY = countY;
                DistX = distX;
                DistY = distY;
                UserImageSize = userImageSize;
                BackgroundIsDark = backgroundIsDark;
                MaxDisplacement = maxDisplacement;
                AreaNeedForStitching = areaNeedForStitching;
                CutterAreaSize = cutterAreaSize;
                RegistrationTypeClair = registrationTypeClair;
                RegistrationTypeFlair = registrationTypeFlair;
            }

            public int Channels { get; private set; }

            public int CountX { get; private set; }

            public int CountY { get; private set; }

            public int DistX { get; private set; }

            public int DistY { get; private set; }

            public Size UserImageSize { get; private set; }

            public bool BackgroundIsDark { get; private set; }

            public Size MaxDisplacement { get; private set; }

            public Size AreaNeedForStitching { get; private set; }

            public Size CutterAreaSize { get; private set; }

            public string RegistrationTypeFlair { get; private set; }

            public string RegistrationTypeClair { get; private set; }
        }

        private IRegistration m_registration;

        private ITilePositionOptimization m_optimization;

        private ICutter m_cutter;

        private IComposer m_composer;

        private bool m_backgroundIsDark;

        /// <summary>
        /// The result image sink has the size of the userImageSize
        /// so we can paint it directly
        /// </summary>
        private Size m_userImageSize;

        /// <summary>
        /// One Tile[CountX, CountY] per channel, indexed [x, y]; each channel holds its own Tile
        /// and Edge objects, so offsets and results set on one channel's tiles live only there.
        /// </summary>
        List<Tile[,]> m_tileMatrix;

        private RegistrationParameters m_registrationParameters;

        /// <summary>
        /// Per-channel folder, prefix and clear flag, used to write tile files in AddTile and to
        /// read them back in CreateResultImages.
        /// </summary>
        private readonly Dictionary<int, DebugFileNameTemplate> m_tilesFilePath;

        /// <summary>
        /// Full file name of every written tile per channel, in the order AddTile was called.
        /// </summary>
        private Dictionary<int, List<string>> m_tileFileNames;

        public List<Tile[,]> TileMatrix
        {
            get { return m_tileMatrix; }
            set { m_tileMatrix = value; }
        }

        public TileParameters TileParams { get; private set; }

        public StitchingController(
            TileParameters tileParams, 
            Dictionary<int, DebugFileNameTemplate> tilesFilePath)
            : this(tileParams, new TMWithSobelAndDustFilter(), new MinimumSpanningTreeOptimization(),
                new DefaultCutter(), new DefaultComposer(), tilesFilePath)
        {
        }

        public StitchingController(
            TileParameters tileParams, 
            IRegistration registration, 
            ITilePositionOptimization optimization, 
            ICutter cutter, 
            IComposer composer,
            Dictionary<int, DebugFileNameTemplate> tilesFilePath = null)
        {
            m_registration = registration;
            m_optimization = optimization;
            // The optimizer limit is the maximum displacement plus half the match region minus 4,
            // truncated: with MaxDisplacement 20 x 20 and AreaNeedForStitching 60 x 60 it is 20 +
            // 30 - 4 = 46 in each direction.
            m_optimization.Init(
                new Size(
                    (int)(tileParams.MaxDisplacement.Width + tileParams.AreaNeedForStitching.Width/2d - 4),
                    (int)(tileParams.MaxDisplacement.Height + tileParams.AreaNeedForStitching.Height/2d - 4)));
            m_cutter = cutter;
            m_composer = composer;
            m_backgroundIsDark = tileParams.BackgroundIsDark;
            m_userImageSize = tileParams.UserImageSize;
            // Every edge of every channel is registered with this same displacement and match
            // region.
            m_registrationParameters = new RegistrationParameters
            {
                MaxDisplacementPix = tileParams.MaxDisplacement,
                MatchRegion = tileParams.AreaNeedForStitching
            };

            TileParams = tileParams;

            // for tests or custom file pathes
            m_tilesFilePath = tilesFilePath ?? GetTempTileFilesPath(tileParams.Channels);

            m_tileMatrix = new List<Tile[,]>();
            m_tileFileNames = new Dictionary<int, List<string>>();
            // Field initializers run before this body, so m_channelRegistrationQuality already
            // exists; this loop gives every channel a zero quality sum, an empty matrix and an
            // empty file-name list at the same index.
            for (int i = 0; i < tileParams.Channels; i++)
            {
                m_channelRegistrationQuality.Add(default(double));
                m_tileMatrix.Add(new Tile[tileParams.CountX, tileParams.CountY]);
                m_tileFileNames.Add(i, new List<string>());
            }

            for (int y = 0; y < tileParams.CountY; y++)
            {
                for (int x = 0; x < tileParams.CountX; x++)
                {
                    for (int ch = 0; ch < tileParams.Channels; ch++)
                    {
                        // The id is built from x, y and the grid width CountX and is the same in
                        // every channel, so AddTile can find a tile in any channel from one id.
                        int currentTileId = Tile.IdFromXY(x, y, m_tileMatrix[0].GetLength(0));
                        // The nominal position is grid index times pitch: with DistX and DistY of
                        // 200, tile (2, 1) starts at (400, 200).
                        Tile tile = new Tile(currentTileId, new Point(x * tileParams.DistX, y * tileParams.DistY));
                        // Each edge stores the neighbor's id and nominal position; in a 3 x 2 grid
                        // each corner tile gets two edges and each middle tile three.
                        if (x > 0)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Left,
                                new Edge(Tile.IdFromXY(x - 1, y, m_tileMatrix[0].GetLength(0)),
                                    new Point((x - 1) * tileParams.DistX, y * tileParams.DistY)));
                        }
                        if (x < tileParams.CountX - 1)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Right,
                                new Edge(Tile.IdFromXY(x + 1, y, m_tileMatrix[0].GetLength(0)),
                                    new Point((x + 1) * tileParams.DistX, y * tileParams.DistY)));
                        }
                        if (y > 0)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Top,
                                new Edge(Tile.IdFromXY(x, y - 1, m_tileMatrix[0].GetLength(0)),
                                    new Point(x * tileParams.DistX, (y - 1) * tileParams.DistY)));
                        }
                        if (y < tileParams.CountY - 1)
                        {
                            tile.AddEgde(Tile.eTileNeighbor.Bottom,
                                new Edge(Tile.IdFromXY(x, y + 1, m_tileMatrix[0].GetLength(0)),
                                    new Point(x * tileParams.DistX, (y + 1) * tileParams.DistY)));
                        }
                        m_tileMatrix[ch][x, y] = tile;
                    }
                }
            }
        }

        private List<FileImageSink> m_channelImageSinks = new List<FileImageSink>();

        /// <summary>
        /// Sum of the registration qualities of all matched edges per channel.
        /// The channel with the highest sum is used for the position optimization.
        /// </summary>
        List<double> m_channelRegistrationQuality = new List<double>();

        /// <summary>
        /// This is needed to create proper sized full images while composing.
        /// </summary>
        private int m_bitsPerChannel = 16;

        /// <summary>
        /// Sets the images of a tile position, matches the overlapping edges to its neighbors and stores the images.
        /// </summary>
        /// <param name="tileChannelImages">the images of a tile position for each channel.</param>
        /// <param name="id">the id of the tile position</param>
        public void AddTile(IEnumerable<CSVImage> tileChannelImages, int id)
        {
            // Bit depth is read from the first channel image on every call, so the last added tile
            // decides the depth used when composing.
            m_bitsPerChannel = (int)tileChannelImages.ElementAt(0).GetImageHeader().NofBitsPerChannel;
            // Channels are processed in parallel
            // Image access is split over threads
            // --> We can use the maximum number of cores for the edge matching.
            Parallel.For(
                0,
                m_tileMatrix.Count(),
                ch =>
                {
                    // Each iteration reads and writes only its own channel's matrix and its own
                    // quality entry.
                    int x,y;
                    Tile.TileXYFromId(id, m_tileMatrix[0].GetLength(0), out x,out y);
                    Tile currentTile = m_tileMatrix[ch][x, y];
                    currentTile.SetChannelImages(tileChannelImages, ch);

                    Tile tile = m_tileMatrix[ch][x, y];
                    List<Tuple<Edge, Edge>> sameImagePairs = new List<Tuple<Edge, Edge>>();

                    // A pair is queued only when this tile's edge and the neighbor's opposite edge
                    // both report an image; an edge whose partner has none is skipped in this
                    // call.
                    foreach (var edge in tile.Edges.Keys)
                    {
                        var current = tile.Edges[edge];
                        if (current.IsImageAvailable)
                        {
                            int ox, oy;
                            Tile.TileXYFromId(current.ImageId, m_tileMatrix[ch].GetLength(0), out ox, out oy);
                            Tile otherTile = m_tileMatrix[ch][ox, oy];
                            var other = otherTile.Edges[Tile.InverseNeighborTile(edge)];
                            if (other.IsImageAvailable)
                            {
                                sameImagePairs.Add(new Tuple<Edge, Edge>(current, other));
                            }
                        }
                    }
                    // process straight edge overlaps on every channel
                    foreach (var edge in sameImagePairs)
                    {
                        int tx1, ty1, tx2, ty2;
                        Tile.TileXYFromId(edge.Item1.ImageId, m_tileMatrix[ch].GetLength(0), out tx1, out ty1);   
                        Tile.TileXYFromId(edge.Item2.ImageId, m_tileMatrix[ch].GetLength(0), out tx2, out ty2);      
                        // This tile's edge image is passed first and the neighbor's second, and
                        // both edges receive the result so either side can read the offset.
                        edge.Item1.RegistrationResult = m_registration.Match(m_registrationParameters, edge.Item1.Image, edge.Item2.Image);
                        edge.Item2.RegistrationResult = edge.Item1.RegistrationResult;

                        // Quality adds up over all matched overlaps of the channel;
                        // CreateResultImages picks the channel by these sums.
                        m_channelRegistrationQuality[ch] += edge.Item1.RegistrationResult.Quality;
                    }                    
                });

            // Sinks are created on the first call, one per channel in channel order; each tile
            // image is written at (0, 0) with the grid width, and the resulting file name is
            // recorded.
            for (int ch = 0; ch < m_tileMatrix.Count(); ch++)
            {
                if (m_channelImageSinks.Count() <= ch)
                {
                    m_channelImageSinks.Add(new FileImageSink(m_tilesFilePath[ch].FilePath, m_tilesFilePath[ch].FileNamePrefix, m_tilesFilePath[ch].ClearPath));
                }
                string fullFileName = null;
                m_channelImageSinks[ch].AddImage(id, tileChannelImages.ElementAt(ch), new Point(), m_tileMatrix[ch].GetLength(0), out fullFileName);
                m_tileFileNames[ch].Add(fullFileName);
            }
            GC.Collect();
        }

        public void CreateResultImages(IEnumerable<IImageSink> resultImageSinks, out Dictionary<int, List<string>> fullTileFileNames)
        {
            // IndexOf returns the first maximum, so ties go to the lowest channel index; with zero
            // channels Max throws InvalidOperationException.
            int bestChannel = m_channelRegistrationQuality.IndexOf(m_channelRegistrationQuality.Max());
            // Only the best channel's tiles are optimized, and the cut computed from them below is
            // applied when composing every channel.
            m_optimization.Optimize(m_tileMatrix[bestChannel]);

            #region Cut Tiles
            CutterParameters parameters = new CutterParameters(TileParams.CutterAreaSize);
            Size resultOffset;
            // resultOffset comes back from the cutter and is passed to each result sink together
            // with the user image size and bit depth.
            CutterResult[,] cutterResult = m_cutter.Cut(parameters, m_tileMatrix[bestChannel], out resultOffset, m_backgroundIsDark);
            // dispose
            for(int y = 0; y < TileParams.CountY; y++)
            {
                for (int x = 0; x < TileParams.CountX; x++)
                {
                    for (int ch = 0; ch < TileParams.Channels; ch++)
                    {
                        var current = m_tileMatrix[ch][x, y];
                        // Every edge image of every channel is released once the cut exists;
                        // composing reads the tiles back from the files written in AddTile
                        // instead.
                        foreach (var edge in current.Edges.Keys)
                        {
                            var edgeChannel = current.Edges[edge];
                            edgeChannel.DisposeImage();
                        }
                    }
                }
            }
            
            #endregion

            #region Compose tiles
            int channel = 0;
            // Iterates the sinks created in AddTile, so nothing is composed if no tile was added;
            // resultImageSinks must hold at least one entry per channel, matched by position.
            foreach (var channelSink in m_channelImageSinks)
            {
                var resultImageSink = resultImageSinks.ElementAt(channel);
                resultImageSink.CreateResultImage(resultOffset, m_userImageSize, m_bitsPerChannel);

                // compose image
                var tileFilesPath = new FileImageSource(m_tilesFilePath[channel].FilePath,
                    m_tilesFilePath[channel].FileNamePrefix);
                m_composer.Compose(cutterResult, m_tileMatrix[channel], tileFilesPath, resultImageSink);
                channel++;
            }
            #endregion

            // The caller receives the controller's own dictionary, not a copy, so later AddTile
            // calls also appear in it.
            fullTileFileNames = m_tileFileNames;
        }

        private Dictionary<int, DebugFileNameTemplate> GetTempTileFilesPath(int nofChannels)
        {
            Dictionary<int, DebugFileNameTemplate> templateDic = new Dictionary<int, DebugFileNameTemplate>();
            string tempDir = Path.Combine(Path.GetTempPath(), "ArrayReader.Stitching");
            for (int ch = 0; ch < nofChannels; ch++)
            {
                // Channel 0 gets folder ArrayReader.Stitching\0 under the temp path and prefix
                // Tile_1_; the true flag is handed to the file sink as its ClearPath.
                templateDic.Add(ch, new DebugFileNameTemplate(Path.Combine(tempDir, ch.ToString()), "Tile_" + (ch + 1) + "_", true));
            }
            return templateDic;
        }
    }
}
