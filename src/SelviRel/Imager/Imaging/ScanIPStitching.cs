/*
 * Wraps a stitching controller that collects tile images and builds the stitched result images for
 * one scan area. StartInitAlgos must run first, because it creates the controller that AddTile,
 * DoCreateStitchedImage and Dispose use. Set Well before the result is built, because it is passed
 * to the controller at that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.Stitching;
using CYVELIA.ArrayReaderImaging.Stitching.Controller;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace SelviRel.Imager.Imaging
{
    internal class ScanIPStitching : IDisposable
    {
        #region private data
        private StitchingControllerBase _stitchingCtrl;
        private TileParameter _tileParams;
        private bool _disposed;

        #endregion

        #region public methods
        public string Well { get; set; }

        public void StartInitAlgos(TileParameter tp, Dictionary<int, DebugFileNameTemplate> debugTileFileNames)
        {
            _tileParams = tp;
            _stitchingCtrl = StitchingControllerFactory.Create(tp, debugTileFileNames);

            SVLogger.Debug(String.Format(
                    "ScanIPStitching, TileParameter: BackgroundIsDark={0}; Channels={1}; DistX={2}; DistY={3}; UserImageSize={4}; RegType={5}",
                    tp.BackgroundIsDark, tp.Channels, tp.DistX, tp.DistY, tp.UserImageSize, tp.RegistrationType));
        }

        /// <summary>
        /// Repeat calls do nothing, and if StartInitAlgos never ran there is no controller to
        /// release.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_stitchingCtrl != null)
                {
                    _stitchingCtrl.Dispose();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Takes ownership of the channel images: they are disposed after the controller has
        /// received them, even if AddTile throws.
        /// </summary>
        public void AddTile(List<CSVImage> tileChannelImages, int id)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                _stitchingCtrl.AddTile(tileChannelImages, id);
            }
            finally
            {
                foreach (var img in tileChannelImages)
                {
                    DisposeUtils.DisposeIfNotNull(img);
                }
            }
            sw.Stop();
            SVLogger.Debug(String.Format("ScanIPStitching.AddTile: done in {0} ms", sw.ElapsedMilliseconds));
        }

        public void DoCreateStitchedImage(Action<List<CSVImage>, Dictionary<int, List<string>>> doneHandler)
        {
            Dictionary<int, List<string>> stitcherResult;

            // Well is handed to the controller here, and stitcherResult is passed on to
            // doneHandler unchanged.
            List<CSVImageSink> images = _stitchingCtrl.CreateResultImages(out stitcherResult, Well);

            var resultImgs = new List<CSVImage>();
            foreach (CSVImageSink img in images)
            {
                resultImgs.Add(img.ResultImage);
            }
            // Only the first result image is logged; an empty result list makes this indexing
            // throw before doneHandler runs.
            SVLogger.Debug(String.Format("ScanIPStitching.DoCreateStitchedImage: NofBitsPerPixel={0}; Width={1}; Height={2}",
                resultImgs[0].GetImageHeader().NofBitsPerPixel, resultImgs[0].GetWidth(), resultImgs[0].GetHeight()));
            // Clearing only empties the list of sinks; the result images already collected are
            // handed on to doneHandler.
            images.Clear();

            doneHandler(resultImgs, stitcherResult);
        }
        #endregion
    }
}
