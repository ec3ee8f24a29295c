/*
 * Runs the teach-in of a microarray reference pattern. A worker thread either scans through the
 * imager or reprocesses the buffered preprocessed image. Brightness check and orientation
 * detection run next, then spot detection, and the previously chosen reference shapes are placed
 * back onto the newly found spots. Init must come before Start, Abort or RefindSpots, and DeInit
 * tears down the worker, the image buffer and the GUI link. Results and progress reach the GUI
 * through invokes onto its thread. The reference pattern and _spotPosList are shared between the
 * worker and GUI calls, with lock(this) around some accesses.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.AR.PlugIn;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.Lib;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer.DataLayer2;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.LORROLIO;

#endregion

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
  using System.Diagnostics;

  class SVReferencePattern
    {
    #region Fields

    SVAssayReferencePatternGUI          _gui;
    SVExperimentConfig                  _expConfig;
    AlgoBrightnessCheckConfig           _algoBrightnessCheckConfig;
    AlgoOrientationDetectionConfig      _algoOrientationDetectionConfig;
    AlgoSpotPositions                   _algoSpotPositions;
    /// <summary>
    /// Spot positions from the last spot analysis; null until DoImageProcessing has run, and
    /// AddReferenceMarkerInternal refuses to add while it is null or empty.
    /// </summary>
    List<MicroArrayRefPattern2.ShapePosition> _spotPosList;

    SVImageBuffer                           _imgBuffer;
    bool                                    _wasInit                        = false;
    private Thread _workerThread;

    private IImager _localImager;
    /// <summary>
    /// Set by the GUI cancel handler; checked after the scan and after processing so no results are
    /// shown after a cancel.
    /// </summary>
    private bool    _scanAborted;

    #endregion Fields

    /// <summary>
    /// The finalizer stops a running worker and disposes the buffer if the object is collected
    /// while still initialized.
    /// </summary>
    ~SVReferencePattern()
    {
      this.DeInit();
    }

    #region Constructor

    /// <summary>
    /// DeInit runs first, so re-initializing aborts a running worker and disposes the previous
    /// buffer before new state is built.
    /// </summary>
    public void Init ( Assay assay, SVAssayReferencePatternGUI gui, IImager imager)
    {
      this.DeInit();

      _gui                            = gui;
      _expConfig                      = assay.GetExperimentConfig();
      _algoBrightnessCheckConfig      = _expConfig.AlgoBrightnessCheckConfig;
      _algoOrientationDetectionConfig = _expConfig.AlgoOrientationDetectionConfig;
      _algoSpotPositions              = new AlgoSpotPositions(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern, _algoOrientationDetectionConfig);
      _imgBuffer                      = new SVImageBuffer();
      _localImager = imager;
      _wasInit                        = true;
    }

    /// <summary>
    /// Does nothing when not initialized. Abort comes before disposing the buffer so the worker
    /// cannot touch a disposed buffer.
    /// </summary>
    public void DeInit()
    {
      if(_wasInit == false)
        return;

      this.Abort();

      if (_imgBuffer != null)
      _imgBuffer.Dispose();
      _imgBuffer                      = null;
      _gui                            = null;
      _expConfig                      = null;
      _workerThread = null;
      _localImager = null;
      _wasInit                        = false;
    }

    #endregion Constructor

    #region Functions

    /// <summary>
    /// Thread.Start without an argument passes null to DoWork, which selects the scan path.
    /// </summary>
    public void Start(RackScanArea scanArea)
    {
      if (_wasInit == false)
        throw new SVException("Uninitialized");

      _workerThread = new Thread(DoWork) { Priority = ThreadPriority.Normal };
      _workerThread.Start();
    }

    /// <summary>
    /// Thread.Abort raises ThreadAbortException in DoWork, which resets it. Join then waits until
    /// DoWork has unsubscribed and hidden the progress dialog.
    /// </summary>
    public void Abort()
    {
      if (_wasInit == false)
        throw new SVException("Uninitialized");

      if (_workerThread != null && _workerThread.IsAlive)
      {
        _workerThread.Abort();
        _workerThread.Join();
      }
      _workerThread = null;
    }

    #endregion Functions

    #region Properties

    public AlgoOrientationDetectionConfig OrientationDetectionConfig
    {
      get { return _algoOrientationDetectionConfig; }
    }

    public MicroArrayLayout MicroArrayLayout
    {
      // The four layout values are copied only when the whole config chain exists; otherwise the
      // value is ignored. They are persisted only by SaveReferencePattern.
      set
      {
        if(_expConfig      != null &&
           _expConfig.MicroArray   != null &&
           _expConfig.MicroArray.Layout  != null)
        {
          _expConfig.MicroArray.Layout.NofSpotsX   = value.NofSpotsX;
          _expConfig.MicroArray.Layout.NofSpotsY   = value.NofSpotsY;
          _expConfig.MicroArray.Layout.SpotDistMmX = value.SpotDistMmX;
          _expConfig.MicroArray.Layout.SpotDistMmY = value.SpotDistMmY;
        }
      }
    }

    /// <summary>
    /// Reprocesses the last acquired image synchronously on the calling thread. Nothing happens
    /// before the first acquisition, since the buffer then lacks a preprocessed image.
    /// </summary>
    public void RefindSpots()
    {
      if (_imgBuffer.Contains(ImageTypes.PREPROCESSED.ToString()) == true)
      {
        // A new CSVImage is wrapped here because DoImageProcessing empties _imgBuffer before
        // re-adding the image.
        var data = new CSVImage(_imgBuffer[ImageTypes.PREPROCESSED.ToString()]);

        lock (this)
        {
          this.DoWork(new AcquisitionData { Image = data });
        }
      }
    }

    public void SaveReferencePattern()
    {
      _algoOrientationDetectionConfig.Save();
      _expConfig.MicroArray.ReferencePattern.Save();
      _expConfig.MicroArray.Layout.Save();
    }

    #endregion Properties

    #region Changing reference pattern

    /// <summary>
    /// Reciprocal of the first resolution of the first image sensor; callers use it as the
    /// pixels-per-mm factor, e.g. a resolution of 0.005 gives 200.
    /// </summary>
    private static double GetSysResMmPix()
    {
      return (1.0 / Globals.HalArrayReader.ImageSensors[0].AvailableResolutions[0]);
    }

    /// <summary>
    /// Converts a centre-based spot in mm into a pixel rectangle with truncation. Example: centre
    /// (10,5), size 0.4 x 0.2, factor 200 gives top-left (1960,980) and size 80 x 40.
    /// </summary>
    private static Rectangle SpotBoundingRectPix(MicroArrayRefPattern2.ShapePosition spotPos, double sysResPixPerMm)
    {
      var point = new Point((int)((spotPos.Position.X - spotPos.WidthMm/2)*sysResPixPerMm), (int)((spotPos.Position.Y - spotPos.HeightMm/2)*sysResPixPerMm));
      var size  = new Size((int) (spotPos.WidthMm * sysResPixPerMm), (int) (spotPos.HeightMm * sysResPixPerMm));
      return new Rectangle(point, size);
    }

    /// <summary>
    /// The GUI is notified only when a shape was added; patternFound means the pattern now holds at
    /// least one shape.
    /// </summary>
    public void AddReferenceMarker(Point point)
    {
      if (AddReferenceMarkerInternal(point))
      {
        GuiNotify(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern.NOfShapes > 0);
      }
    }

    private bool AddReferenceMarkerInternal(Point point)
    {
      if(_spotPosList == null || _spotPosList.Count <= 0)
        return false;

      var sysResPixPerMm = GetSysResMmPix();
      var rv = false;

      // Every spot whose rectangle contains the point is added, so overlapping rectangles add
      // several shapes for one click.
      foreach (var spotPos in _spotPosList)
      {
        var rect = SpotBoundingRectPix(spotPos, sysResPixPerMm);
        if (rect.Contains(point))
        {
          _expConfig.MicroArray.ReferencePattern.AddShape(spotPos);
          rv = true;
        }
      }

      return rv;
    }

    /// <summary>
    /// The result is built on the calling thread; both GUI updates then run on the GUI's thread in
    /// this order.
    /// </summary>
    private void GuiNotify(double sysResPixPerMm, bool patternFound)
    {
      var result = new SVRefPatternResult(_expConfig.MicroArray.ReferencePattern, _expConfig.MicroArray.Layout, sysResPixPerMm, patternFound);

      ViewHelper.InvokeIfRequired(_gui, () =>
                                        {
                                          _gui.OnRefPatternResult(result);
                                          _gui.OnRefPatternUpdateImageDisplay(_imgBuffer);
                                        });
    }

    internal delegate void RefPatternImageAcqFinishedHandler();

    public event RefPatternImageAcqFinishedHandler OnImageAcqFinished;

    internal delegate void RefPatternFinishedHandler();

    public event RefPatternFinishedHandler OnFinished;

    internal delegate void RefPatternError(Exception err);

    public event RefPatternError OnError;

    /// <summary>
    /// A non-null AcquisitionData tells DoWork to process the given image instead of scanning.
    /// </summary>
    protected class AcquisitionData
    {
      public CSVImage Image { get; set; }
    }

    /// <summary>
    /// Runs on the worker thread for a scan, or on the caller's thread via RefindSpots. OnFinished
    /// fires whenever not aborted and images exist, even if processing returned false.
    /// </summary>
    protected void DoWork(object data)
    {
      _scanAborted = false;
      _gui.ScanCanceled += OnScanCanceled;
      _localImager.OnTileScanned += ImagerOnTileScanned;
      // Show the progress bar - no need for hints since it is static as well
      UpdateProgressDlg(true, 0.0);
      try
      {
        List<CSVImage> images = null;

        if (data == null)
        {
          // Blocks until the scan ends; OnScanCanceled may abort it from another thread.
          var result = _localImager.DoScanArea();

          if (result.ScannedImages != null)
          {
            images = result.ScannedImages.ToList();
          }
        }
        else
        {
          images = new List<CSVImage>()
                   {
                     ((AcquisitionData)data).Image
                   };
        }

        if (_scanAborted == false && images != null)
        {
          AlgoOrientationDetectionFoundPattern foundPattern;
          // Results and 100 % progress are shown only if processing succeeded and no cancel
          // arrived meanwhile.
          if (DoImageProcessing(images, out foundPattern) == true && _scanAborted == false)
          {
            GuiNotify(GetSysResMmPix(), foundPattern != null);
            UpdateProgressDlg(true, 100);
          }
          if (OnFinished != null)
          {
            OnFinished();
          }
        }
      }
      catch (ThreadAbortException taex)
      {
        SVLogger.Info(taex.ToString());
        // ResetAbort stops the exception from re-raising at the end of the catch, so the
        // unsubscribe and progress hiding below still run.
        Thread.ResetAbort();
      }
      catch (Exception ex)
      {
        SVLogger.Warning(ex.ToString());
        // Other failures, including those rethrown by DoImageProcessing, are routed to OnError or
        // a message box.
        TriggerOnError(ex);
      }
      _localImager.OnTileScanned -= ImagerOnTileScanned;
      UpdateProgressDlg(false);
    }

    /// <summary>
    /// The divisor is one more than the tile count, which leaves a share for detection. Example:
    /// with 4 tiles, the first tile gives 20 % and the last gives 80 % and shows the hint.
    /// </summary>
    private void ImagerOnTileScanned(object sender, TileScanEventArgs e)
    {
      var tileCount = e.TileCount + 1;
      var progress = Convert.ToDouble(e.CurrentTileNumber + 1)/tileCount*100;
      string hint = null;
      if (e.CurrentTileNumber + 1 == e.TileCount)
      {
        hint = "Reference pattern detection";
      }
      UpdateProgressDlg(true, progress, hint);
    }

    private void OnScanCanceled( object sender, EventArgs e)
    {
      // Without an imager the cancel is ignored and _scanAborted stays false.
      if (_localImager != null)
      {
        _scanAborted = true;
        _localImager.AbortScan();
      }
    }

    private void UpdateProgressDlg(bool show, double progressInpercent = 0, string hint = null)
    {
      // The call is moved to the form's thread, because the progress dialog can only be updated
      // there and tile events arrive on other threads. It is posted, not awaited: Abort joins
      // the worker, maybe on the form's thread, and DeInit then clears _gui.
      if (_gui.InvokeRequired)
      {
        // The local copy keeps the posted delegate working after DeInit sets _gui to null.
        var gui = _gui;
        gui.BeginInvoke((MethodInvoker) delegate { gui.UpdateProgressDlg(show, progressInpercent, hint); });
        return;
      }

      _gui.UpdateProgressDlg(show, progressInpercent, hint);
    }

    /// <summary>
    /// Only the first channel image is used. A brightness failure cancels the GUI, shows a message
    /// and returns false. Shapes whose mapped position hits no newly detected spot are dropped from
    /// the pattern.
    /// </summary>
    private bool DoImageProcessing(List<CSVImage> chanImages, out AlgoOrientationDetectionFoundPattern foundPattern)
    {
      var img = new SVImageBuffer();

      _imgBuffer.RemoveAll();
      _imgBuffer.Add(ImageTypes.PREPROCESSED.ToString(), chanImages[0], true);
      _imgBuffer.Add(ImageTypes.MARKER_DETECTION.ToString(), new CSVImage(), true);

      foundPattern = null;
      var timeStamps = new Dictionary<string, long>();
      var sw = new Stopwatch();
      sw.Start();

      // When image processing is off, foundPattern stays null and re-added shapes are placed
      // relative to the origin (0,0).
      if (_expConfig.DoImageProcessing)
      {
        try
        {
          if (_algoBrightnessCheckConfig.Active)
          {
            AlgoBrightnessCheck.Analyze(_imgBuffer[ImageTypes.PREPROCESSED.ToString()], _algoBrightnessCheckConfig);
          }
          // Restarted so the timing covers only orientation detection.
          sw.Restart();
          foundPattern = DoOrientationDetection(_imgBuffer[ImageTypes.PREPROCESSED.ToString()], img);
          timeStamps.Add("Orientation detection", sw.ElapsedMilliseconds);
        }
        catch (AlgoBrightnessCheckException err)
        {
          SVLogger.Info("Error in image processing", err);
          ViewHelper.InvokeIfRequired(_gui, () =>
                                            {
                                              _gui.Cancel();
                                              MessageBox.Show(_gui, "Error in image processing: " + err.Message, "Error in image processing", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                                            });
          return false;
        }
      }
      // The current shapes are cloned before RemoveShapes clears them, so they can be re-added on
      // the new spot positions.
      var corrections = new MicroArrayRefPattern2.Shape[_expConfig.MicroArray.ReferencePattern.NOfShapes];

      for (var i = 0; i < _expConfig.MicroArray.ReferencePattern.NOfShapes; i++)
      {
        corrections[i] = _expConfig.MicroArray.ReferencePattern.GetShape(i).Clone();
      }
      lock (this)
      {
        _expConfig.MicroArray.ReferencePattern.RemoveShapes();
      }

      sw.Restart();

      try
      {
        _spotPosList = _algoSpotPositions.Analyze(_imgBuffer[ImageTypes.PREPROCESSED.ToString()], _imgBuffer[ImageTypes.MARKER_DETECTION.ToString()], img);
        timeStamps.Add("Microarray spot detection", sw.ElapsedMilliseconds);

        // Timing stamps are drawn into the marker image only for service users.
        if (Globals.SysConfig.UserRights == eUserRights.SERVICE)
        {
          GOOHelper.AddTimestampsToImg(_imgBuffer[ImageTypes.MARKER_DETECTION.ToString()], timeStamps);
        }

        var resolution = GetSysResMmPix();
        var origin = new SVVec2D();

        if (foundPattern != null)
        {
          origin = foundPattern.PositionTL;
        }
        foreach (var shape in corrections)
        {
          // mm offset scaled to pixels plus the pattern's top-left. Example: (2,3) mm, factor 200,
          // origin (100,50) gives pixel (500,650).
          var pos = shape.ReferencePositionMm*resolution + origin;
          var point = new Point((int)pos.X, (int)pos.Y);
          lock (this)
          {
            AddReferenceMarkerInternal(point);
          }
        }
      }
      catch (Exception ex)
      {
        SVLogger.Warning("DoImageProcessing", ex);
        // Rethrown to DoWork after logging; finally still disposes the debug image buffer.
        throw;
      }
      finally
      {
        img.Dispose();
      }
      return true;
    }

    /// <summary>
    /// A new algorithm is built each call, so it sees the reference shapes as they stand before
    /// DoImageProcessing clears them. Returns the first found pattern, or null if none.
    /// </summary>
    private AlgoOrientationDetectionFoundPattern DoOrientationDetection(CSVImage srcImg, SVImageBuffer aDbgImages)
    {
      var algo   = new AlgoOrientationDetection(GetSysResMmPix(), _expConfig.MicroArray.ReferencePattern, _algoOrientationDetectionConfig);
      var result = algo.Analyze(srcImg, aDbgImages, true);

      if (result.NOfFoundPatterns == 0)
        return null;
      return result.GetFoundPattern(0);
    }

    /// <summary>
    /// Subscribers to OnError take over error handling; only without them is a message box shown on
    /// the GUI thread.
    /// </summary>
    private void TriggerOnError(Exception err)
    {
      if (OnError != null)
      {
        OnError(err);
        return;
      }
      ViewHelper.InvokeIfRequired(_gui, () =>
                                        {
                                          MessageBox.Show(_gui, "Unhandled error: " + err.Message, "Unhandled error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                                        });
    }
    #endregion Changing reference pattern
    }
}
