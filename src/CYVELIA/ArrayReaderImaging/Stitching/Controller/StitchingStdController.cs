/*
 * Stitches a grid of multi-channel tiles by matching edge images between neighbouring tiles, then
 * optimising and cutting tile positions on the channel whose matches scored best. AddTile is
 * called once per tile. It stores the images in the shared tile matrices, registers every edge
 * pair that now has images on both sides, adds each match quality to a per-channel total and
 * writes the channel images to per-channel file sinks. CreateResultImages picks the channel with
 * the highest total and runs the injected optimizer and cutter on it only. It composes every
 * channel with that one cutter result, so all channels share the same geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.Stitching.Composer;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using ImageSource = CYVELIA.ArrayReaderImaging.ImageSource.FileImageSource;

namespace CYVELIA.ArrayReaderImaging.Stitching.Controller
{
    public class StitchingStdController : StitchingControllerBase
    {
        #region Private Fields
        private readonly IRegistration _registration;
        private readonly ITilePositionOptimization _optimization;
        private readonly RegistrationParameters _registrationParameters;
        private readonly ICutter _cutter;
        /// <summary>
        /// One running sum of edge match qualities per channel, indexed like _tileMatrix; it starts
        /// at zero and only grows in AddTile.
        /// </summary>
        private readonly List<double> _channelRegistrationQuality = new List<double>();
        #endregion Private Fields

        #region Public Properties
        public bool IsDebug { get; set; }
        #endregion Public Properties

        #region Constructor + Destructor
        public StitchingStdController(TileParameter tileParams, IRegistration registration, ITilePositionOptimization optimization,
                    ICutter cutter, IComposer composer, Dictionary<int, DebugFileNameTemplate> tilesFilePath = null) : base(tileParams, tilesFilePath)
        {
            _registration = registration;
            _optimization = optimization;
            // The optimizer bound is MaxDisplacement plus half the match region minus 4, truncated
            // to int; e.g. MaxDisplacement 20 x 20 and MatchRegion 100 x 60 give 66 x 46.
            _optimization.Init(new Size((int)(tileParams.MaxDisplacement.Width + tileParams.MatchRegion.Width / 2.0 - 4), 
                                        (int)(tileParams.MaxDisplacement.Height + tileParams.MatchRegion.Height / 2.0 - 4)));
            _cutter = cutter;
            _composer = composer;
            _registrationParameters = new RegistrationParameters
            {
                MaxDisplacementPix = tileParams.MaxDisplacement,
                MatchRegion = tileParams.MatchRegion
            };
            SVLogger.Debug(
                String.Format(
                    "StitchingController, TileParameters: UserImageSize={0}, DistX={1}, DistY={2}, CutterAreaSize={3}, MatchRegion={4}, MaxDisplacement={5}, BackgroundIsDark={6}",
                    tileParams.UserImageSize,
                    tileParams.DistX,
                    tileParams.DistY, 
                    tileParams.CutterAreaSize, 
                    tileParams.MatchRegion, 
                    tileParams.MaxDisplacement,
                    tileParams.BackgroundIsDark));

            // One zero entry per channel; AddTile indexes this list by tile matrix, so
            // tileParams.Channels has to cover every tile matrix.
            for (var channel = 0; channel < tileParams.Channels; channel++)
            {
                _channelRegistrationQuality.Add(0);
            }
        }


        public override void Dispose()
        {
            if (!_disposed)
            {
                // The flag is set before the null check, so a second call does nothing even when
                // the first one returned early.
                _disposed = true;
                if (_tileParams == null || _tileMatrix == null)
                {
                    return;
                }
                // Every tile of every channel is disposed, walking the grid by CountX and CountY,
                // which have to match the matrix dimensions.
                for (var y = 0; y < _tileParams.CountY; y++)
                {
                    for (var x = 0; x < _tileParams.CountX; x++)
                    {
                        for (var channel = 0; channel < _tileParams.Channels; channel++)
                        {
                            _tileMatrix[channel][x, y].Dispose();
                        }
                    }       
                }
            }
        }
        #endregion Constructor + Destructor

        #region Public Methods
        /// <summary>
        /// All channels are registered before any image is written to a sink.
        /// </summary>
        public override void AddTile(List<CSVImage> tileChannelImages, int id)
        {
            _bitsPerChannel = (int)tileChannelImages.ElementAt(0).GetImageHeader().NofBitsPerChannel;
            var validPairsForStitching = new List<Tuple<Edge, Edge>>();

            // Set for each channel the tile and holes in the image and register all edges of this tile to his neighbours
            for (var channel = 0; channel < _tileMatrix.Count; channel++)
            {
                var tile = GetTile(id, channel);
                tile.SetChannelImages(tileChannelImages, channel, true);
                
                var edgePairs = new List<Tuple<Edge, Edge>>();
                // find tiles at the TOP, LEFT borders of this tile
                // Edge calcaluted by the left tile and first tile is on top
                foreach (var tileNeighbor in tile.Edges.Keys)
                {
                    var currentEdge = tile.Edges[tileNeighbor];

                    if (!currentEdge.IsImageAvailable)
                    {
                        continue;
                    }

                    int tileCol, tileRow;
                    // The neighbour is found by decoding the edge's ImageId into a grid column and
                    // row with the matrix width.
                    Tile.TileXYFromId(currentEdge.ImageId, _tileMatrix[channel].GetLength(0), out tileCol, out tileRow);
                    var otherTile = _tileMatrix[channel][tileCol, tileRow];

                    // InverseNeighborTile maps this tile's side to the key of the neighbour's edge
                    // that is paired with it.
                    var otherEdge = otherTile.Edges[Tile.InverseNeighborTile(tileNeighbor)];

                    if (!otherEdge.IsImageAvailable)
                    {
                        continue;
                    }

                    edgePairs.Add(new Tuple<Edge, Edge>(currentEdge, otherEdge));
                }

                foreach (var tuple in edgePairs)
                {
                    int col1;
                    int row1;
                    int col2;
                    int row2;
                    Tile.TileXYFromId(tuple.Item1.ImageId, _tileMatrix[channel].GetLength(0), out col1, out row1);
                    Tile.TileXYFromId(tuple.Item2.ImageId, _tileMatrix[channel].GetLength(0), out col2, out row2);

                    // Both edges receive the same RegistrationResult object, so each pair is
                    // matched once and either tile can read the result.
                    tuple.Item1.RegistrationResult = _registration.Match(
                            _registrationParameters,
                            tuple.Item1.Image,
                            tuple.Item2.Image);
                    tuple.Item2.RegistrationResult = tuple.Item1.RegistrationResult;
                    var t = _channelRegistrationQuality;
                    // These totals decide in CreateResultImages which channel is optimised and
                    // cut.
                    t[channel] = t[channel] + tuple.Item1.RegistrationResult.Quality;
                }
            }

            // and now everything per channel
            for (var channel = 0; channel < _tileMatrix.Count; channel++)
            {
                // create sinks for each channel
                if (_imageSinks.Count <= channel)
                {
                    // Sinks are created lazily in channel order on the first AddTile call and are
                    // reused afterwards.
                    _imageSinks.Add(new FileImageSink(_tilesFilePath[channel].FilePath, _tilesFilePath[channel].FileNamePrefix, _tilesFilePath[channel].ClearPath));
                }
                string file;
                // The written file name comes back through file and is collected for the caller of
                // CreateResultImages.
                _imageSinks[channel].AddImage(id, tileChannelImages.ElementAt(channel), new Point(),  _tileMatrix[channel].GetLength(0), out file);
                _tileFileNames[channel].Add(file);

            }
        }

        public override List<CSVImageSink> CreateResultImages(out Dictionary<int, List<string>> fullTileFileNames, string well)
        {
            var result = CreateImageSinks();

            // Max followed by IndexOf picks the first channel with the highest total when several
            // tie; with no channels, Max throws.
            var maxQualityChannelIndex = _channelRegistrationQuality.IndexOf(_channelRegistrationQuality.Max());
            
            // Only the chosen channel's tile positions are optimised; the cutter result computed
            // from them is reused for every channel below.
            _optimization.Optimize(_tileMatrix[maxQualityChannelIndex]);
            System.Drawing.Size globalStitchingImageSize;
            // The cutter also returns the size of the global result image through
            // globalStitchingImageSize.
            var cutterResult = _cutter.Cut(_tileParams.CutterAreaSize, _tileMatrix[maxQualityChannelIndex],
                                           out globalStitchingImageSize,_tileParams.BackgroundIsDark);
            
            if (IsDebug)
            {
                // The debug dump goes to a fixed temp path named after the well.
                SaveEdgesToCSV(maxQualityChannelIndex,well,String.Format(@"c:\temp\edges_{0}.csv", well));
            }
            DisposeTiles();
            // Each channel is composed with the same cutterResult into its own result sink,
            // reading the tile images back from the files written in AddTile.
            for (var index = 0; index < _imageSinks.Count; index++)
            {
                CSVImageSink imageSink = result.ElementAt(index);
                imageSink.CreateResultImage(globalStitchingImageSize, _tileParams.UserImageSize, _bitsPerChannel);
                _composer.Compose(cutterResult, _tileMatrix[index], new ImageSource.FileImageSource(_tilesFilePath[index].FilePath,
                                                                        _tilesFilePath[index].FileNamePrefix), imageSink);
            }
            fullTileFileNames = _tileFileNames;
            return result;
        }
        #endregion Public Methods
    }
}
