/*
 * Registers a grid of tile images with TileRegistrationAlgo and turns the found positions into
 * per-tile crop rectangles, from which one stitched image per channel is composed. AddTile must be
 * called for each tile first. It fills the shared tile matrices, writes each channel image to a
 * per-channel FileImageSink and records the file names. CreateResultImages then reads those files
 * back, registers them and calls Cut to place every tile in global coordinates. It hands the crops
 * to the composer, which writes into result sinks from CreateImageSinks, and disposes tiles and
 * loaded images at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LaVision.Stitching;
using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.Stitching.Composer;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.LORROLIO;


namespace CYVELIA.ArrayReaderImaging.Stitching.Controller
{
    public class StitchingFFTController : StitchingControllerBase
    {
        #region Private Fields
        static Action<CSVImage> ap;
        #endregion Private Fields

        #region Constructor + Destructor

        public StitchingFFTController(TileParameter tileParams, Dictionary<int, SVReader.DebugFileNameTemplate> tilesFilePath = null)
            : base(tileParams, tilesFilePath)
        {
            _composer = new DefaultComposer();
        }

        /// <summary>
        /// Only sets the flag; tiles are released through DisposeTiles at the end of
        /// CreateResultImages.
        /// </summary>
        public override void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        #endregion Constructor + Destructor

        #region Public Methods
        public override void AddTile(List<CSVImage> tileChannelImages, int id)
        {
            // The bit depth comes from the first channel image only and is kept for sizing the
            // result images later; an empty list throws here.
            _bitsPerChannel = (int) tileChannelImages.ElementAt(0).GetImageHeader().NofBitsPerChannel;

            // The channel index addresses _tileMatrix, the _tilesFilePath dictionary and the
            // position in tileChannelImages alike, so the list needs one image per tile matrix and
            // the dictionary a key per channel.
            for (var channel = 0; channel < _tileMatrix.Count; channel++)
            {
                var tile = GetTile(id, channel);
                tile.SetChannelImages(tileChannelImages, channel, false);

                // A channel's sink is created on the first AddTile call and reused afterwards, so
                // the sink list grows in channel order.
                if (_imageSinks.Count <= channel)
                {
                    _imageSinks.Add(new FileImageSink(_tilesFilePath[channel].FilePath, _tilesFilePath[channel].FileNamePrefix, _tilesFilePath[channel].ClearPath));
                }

                string file;
                // The matrix width (first dimension) is passed with the tile id; the written file
                // name comes back through file and is kept for the caller of CreateResultImages.
                _imageSinks[channel].AddImage(id, tileChannelImages.ElementAt(channel), new Point(),  _tileMatrix[channel].GetLength(0), out file);
                _tileFileNames[channel].Add(file);
            }
        }
        
        public override List<CSVImageSink> CreateResultImages(out Dictionary<int, List<string>> fullTileFileNames, string well)
        {
            var result = CreateImageSinks();
            var fullTiles = new List<CSVImage>();
            // One pass per channel sink: read the tiles back, register them, cut and compose that
            // channel.
            for (var index = 0; index < _imageSinks.Count; index++)
            {
                int countX = _tileMatrix[index].GetLength(0);
                int countY = _tileMatrix[index].GetLength(1);
                var tileMatrix = _tileMatrix[index];
                var imageSource = new FileImageSource(_tilesFilePath[index].FilePath, _tilesFilePath[index].FileNamePrefix);

                var inputTiles = new List<InputTile>();
                // Here x runs over the second matrix dimension and y over the first, so tiles are
                // queued row by row through tileMatrix[y, x].
                for (var x = 0; x < countY; x++)
                {
                    for (var y = 0; y < countX; y++)
                    {
                        var tile = tileMatrix[y, x];
                        // Each image is kept in fullTiles rather than disposed now, because its
                        // ROI goes into the InputTile; all of them are disposed only after every
                        // channel is composed.
                        var image = imageSource.GetImage(tile.ImageId, new Point(), countX);
                        fullTiles.Add(image);
                        // The initial position is the grid position shifted by MaxDisplacement
                        // plus 50 pixels; e.g. MaxDisplacement 20 x 20 and Position (900, 0) give
                        // InitTilePos (970, 70).
                        var inputTile = new InputTile
                        {
                            Id = tile.ImageId.ToString(),
                            InitTilePos = new PointF(_tileParams.MaxDisplacement.Width + 50 + tile.Position.X,
                                                     _tileParams.MaxDisplacement.Height + 50 + tile.Position.Y),
                            ImageRoi = image.GetROI()
                        };

                        inputTiles.Add(inputTile);
                    }
                }

                var stitchingParams = new StitchingParams
                {
                    DebugFoundPosSameAsInit = false,
                    MaxDisplacementXY = _tileParams.MaxDisplacement.Width,
                    NumOfThreads = 0
                };

                // The registration output holds a found position per tile id string, which Cut
                // looks up with the same id.
                var tileResults = TileRegistrationAlgo.RegisterTiles(inputTiles, stitchingParams);
                var globalStitchingImageSize = new Size();
                // Cut receives the first channel's matrix on every pass, together with this
                // channel's registration results, and returns the global image size through its
                // out argument.
                var cutterResult =  Cut(_tileMatrix[0], tileResults, out globalStitchingImageSize);
                
                CSVImageSink imageSink = result.ElementAt(index);
                // The result image is sized from the registered extent, the user image size and
                // the bit depth read in AddTile.
                imageSink.CreateResultImage(globalStitchingImageSize, _tileParams.UserImageSize, _bitsPerChannel);
                _composer.Compose(cutterResult, _tileMatrix[index], new FileImageSource(_tilesFilePath[index].FilePath,
                                                                        _tilesFilePath[index].FileNamePrefix), imageSink);
            }
            // The recorded file name lists are handed out by reference.
            fullTileFileNames = _tileFileNames;
            DisposeTiles();
            fullTiles.ForEach(x => x.Dispose());

            return result;
        }
        

        /// <summary>
        /// Turns registered positions into crop rectangles: each tile loses MaxDisplacement on
        /// every side, and its global position is its found position relative to the first tile
        /// visited, tileMatrix[0, 0]. Example: a 1000 x 800 tile with MaxDisplacement 20 x 20,
        /// found at (950, 72) while tile [0, 0] was found at (70, 70), gives Roi (20, 20, 960, 760)
        /// and GlobalRoi (880, 2, 960, 760). resultImageSize ends as the largest right and bottom
        /// edge over all GlobalRois.
        /// </summary>
        public CutterResult[,] Cut(Tile[,] tileMatrix, List<TileResult> lstResult, out System.Drawing.Size resultImageSize)
        {
            var cutterResults = new CutterResult[tileMatrix.GetLength(0), tileMatrix.GetLength(1)];

            resultImageSize = new Size();
            int maxX = tileMatrix.GetLength(0);
            int maxY = tileMatrix.GetLength(1);
            // store the x,y coordinate of the top left image in the result image
            PointF? offsetTopLeftImagePos = null;

            for (int y = 0; y < maxY; y++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    Tile tile = tileMatrix[x, y];
                    int iRow, iCol;
                    Tile.TileXYFromId(tile.ImageId, tileMatrix.GetLength(0), out iRow, out iCol);

                    // A tile whose id is missing from the registration output stops the whole cut
                    // with an exception.
                    TileResult greedyStitchResult =
                        lstResult.FirstOrDefault(p => p.Id == tile.ImageId.ToString());
                    if (greedyStitchResult == null)
                    {
                        throw new Exception("StitchingFFTController: no stitching results found.");
                    }
                    // The first tile visited fixes the origin, so it lands at (0, 0) in the result
                    // image.
                    if (!offsetTopLeftImagePos.HasValue)
                    {
                        offsetTopLeftImagePos = greedyStitchResult.FoundTilePos;
                    }
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // value.
                    var roiGlobalImage = new Point(Convert.ToInt32(greedyStitchResult.FoundTilePos.X - offsetTopLeftImagePos.Value.X),
                                                    Convert.ToInt32(greedyStitchResult.FoundTilePos.Y - offsetTopLeftImagePos.Value.Y));

                    // global ROI of this tile cutting only the maximal displacement and adding the roi      
                    var roi = new Point(_tileParams.MaxDisplacement.Width, _tileParams.MaxDisplacement.Height);
                    var roiSize = new Size(tile.Size.Width - (2 * _tileParams.MaxDisplacement.Width),
                                                                tile.Size.Height - (2 * _tileParams.MaxDisplacement.Height));
                    var result = new CutterResult
                        {
                            Roi = new Rectangle(roi, roiSize),
                            GlobalRoi = new Rectangle(roiGlobalImage, roiSize),
                        };
                    
                    cutterResults[x, y] = result;
                    resultImageSize.Width = Math.Max(resultImageSize.Width, result.GlobalRoi.Right);
                    resultImageSize.Height = Math.Max(resultImageSize.Height, result.GlobalRoi.Bottom);
                }
            }
            return cutterResults;
        }
        #endregion Public Methods
    }
}
