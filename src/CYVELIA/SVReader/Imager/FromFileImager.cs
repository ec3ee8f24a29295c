/*
 * Stands in for a scanning imager by loading saved multi-channel images from the folder named in
 * FromFileImagerParams. DoScanArea ends the same way whether or not loading worked: it raises
 * OnImagerImageAcqFinished and returns a result. That result is empty when the params are of
 * another type, when the folder check fails or when loading throws. Load errors go to the error
 * handler instead of the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYVELIA.Lib.Logging;
using SelviRel.Imager;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.ImagingProxy;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Imager
{
  /// <summary>
  /// Imager that loads previously saved images from a folder instead of scanning.
  /// </summary>
  public class FromFileImager : IImager
  {
    #region events
    public event ImagerAcquisitionFinishedHandler OnImagerImageAcqFinished;
    public event EventHandler<TileScanEventArgs> OnTileScanned;
    #endregion

    #region fields

    private Action<Exception> _onError;
    private bool _scanAborted;

    #endregion

    #region properties

    #region IImager Members

    public IImagerParams ImagerParams { get; private set; }

    #endregion


    #endregion

    #region ctor

    public FromFileImager(IImagerParams imagerParams, Action<Exception> errorHandler)
    {
      // Both arguments are required, because DoScanArea reads ImagerParams and calls the error
      // handler without checking either for null.
      if (imagerParams == null)
      {
        throw new ImagerException("FromFileImager: imagerParams is null!");
      }

      if (errorHandler == null)
      {
        throw new ImagerException("FromFileImager: errorHandler is null!");
      }

      ImagerParams = imagerParams;
      _onError = errorHandler;
    }

    #endregion


    #region IImager Members

    public ImagerScanResult DoScanArea(DebugImagePathTemplate debugImagePathTemplate = null)
    {
      _scanAborted = false;
      // Starts as an empty list so the result holds no images, rather than null, when nothing is
      // loaded.
      IEnumerable<CSVImage> raw16BitImages = new List<CSVImage>();
      try
      {
        // Params of any other IImagerParams type leave the list empty, with no warning logged.
        var fileImagerParams = ImagerParams as FromFileImagerParams;
        if (fileImagerParams != null)
        {
          var imageFromDisk = new MultiChannelImageFromDisk(fileImagerParams.PathToImageFolder);
          if (imageFromDisk.Check())
          {
            raw16BitImages = imageFromDisk.Load();
          }
          else
          {
            SVLogger.Warn("FromFileImager/DoScanArea: no images found in folder: " + fileImagerParams.PathToImageFolder, null);
          }
        }
      }
      catch (Exception ex)
      {
        // The exception goes to the handler and is not rethrown, so the finished event still fires
        // and the empty list is returned.
        _onError(ex);
      }

      if (OnImagerImageAcqFinished != null)
      {
        OnImagerImageAcqFinished();
      }
      return new ImagerScanResult {ScannedImages = raw16BitImages};
    }

    public void AbortScan()
    {
      _scanAborted = true;
    }

    public bool ScanAborted
    {
      get { return _scanAborted; }
      set { _scanAborted = value; }
    }

    public Action<Exception> OnError
    {
      get { return _onError; }
      set { _onError = value; }
    }

    #endregion


  }
}
