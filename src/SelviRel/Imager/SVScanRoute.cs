using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using CYVELIA.SVReader;

namespace SelviRel.Imager
{
  /// <summary>The scan route and algorithm to create it</summary>
  public class SVScanRoute
  {
    /// <summary>Constructor</summary>
    /// <param name="scanPosList">Temporary exception: List of all XYZ positions to scan</param>
    /// <param name="nofTilesX">Number of columns</param>
    /// <param name="nofTilesY">Number of rows</param>
    /// <param name="userDefScanAreaInSlideCoordsMm">Area marked by the user to scan, as XY coords per 0/0 = slide center.</param>
    /// <param name="tileSizeMm">Size of a tile as used in SelviRel.Reader</param>
    /// <param name="tileImgResolutionMmPerPix">resolution of a scan image in mm/pix as used in SelviRel.Reader</param>
    /// <param name="tileOverlapMm">Min allowed overlap as used in SelviRel.Reader</param>
    /// <param name="maxXYDisplacementMm">Max allowed displacement from the expected position of a found subimage within the scan image in X- and Y-axis.</param>
    public SVScanRoute(IEnumerable<SVScanRouteItem> scanPosList, int nofTilesX, int nofTilesY, RectangleF userDefScanAreaInSlideCoordsMm,
                                          SizeF tileSizeMm, float tileImgResolutionMmPerPix, SizeF tileOverlapMm, SizeF maxXYDisplacementMm)
    {
      // The sequence is stored as given. GetXYPos and GetMatrixPos enumerate it again on every
      // call, so a lazy sequence is re-evaluated each time.
      ScanPosList              = scanPosList;
      NofTilesX                = nofTilesX;       
      NofTilesY                = nofTilesY;       
      UserDefScanAreaMm        = userDefScanAreaInSlideCoordsMm;
      TileSizeMm               = tileSizeMm;              
      // Every Pix property divides its mm value by this resolution and rounds with Math.Round,
      // which rounds halves to even. Example: a 0.5 mm tile at 0.001 mm/pix gives 500 px.
      TileImgResolutionMmPerPix= tileImgResolutionMmPerPix;
      TileOverlapMm            = tileOverlapMm;           
      MaxXYDisplacementMm      = maxXYDisplacementMm;     
    }

    /// <summary>"Sorted" list of positions</summary>
    public IEnumerable<SVScanRouteItem> ScanPosList      { get; private set; }

    /// <summary>Get the XY position for a given ID</summary>
    /// <param name="ID">ID to query</param>
    public ArrayReaderXYZPos GetXYPos(int ID) 
    {
      // IDs are compared for equality. If an ID appears more than once, only the first match in
      // list order is used.
      IEnumerable<SVScanRouteItem> query = ScanPosList.Where(item => item.ID == ID);

      // An ID that is not in the route throws instead of returning a default position.
      if (query.Count() == 0) { throw new SVException("eSVLibErrorCodes.INVALID_PARAM"); }

      SVScanRouteItem obj = query.First();

      // The ID is narrowed to ushort, and the last argument is always false here.
      return new ArrayReaderXYZPos((ushort)obj.ID, query.First().XYPosInSlideCoordsMm, query.First().ZPosUm, false);
    }

    /// <summary>Get the row/col position of a tile on the scan pos matrix</summary>
    /// <param name="ID">ID to query</param>
    public Point GetMatrixPos(int ID) {
      // Same lookup rule as GetXYPos: the first match wins and an unknown ID throws.
      IEnumerable<SVScanRouteItem> query = ScanPosList.Where(item => item.ID == ID);

      if (query.Count() == 0) throw new SVException("eSVLibErrorCodes.INVALID_PARAM");

      return query.First().MatrixPos;
    }

   /// <summary>Number of tiles in x-direction</summary>
    public int NofTilesX { get; private set; }
    /// <summary>Number of tiles in y-direction</summary>
    public int NofTilesY { get; private set; }

    /// <summary>Area marked by the user to scan, as XY coords per 0/0 = slide center. </summary>
    public RectangleF UserDefScanAreaMm {get; set; }
    /// <summary>Area marked by the user in pixels </summary>
    public Rectangle UserDefScanAreaPix { get { return new Rectangle((int)Math.Round(UserDefScanAreaMm.X / TileImgResolutionMmPerPix),
                                                                     (int)Math.Round(UserDefScanAreaMm.Y / TileImgResolutionMmPerPix),
                                                                     (int)Math.Round(UserDefScanAreaMm.Width / TileImgResolutionMmPerPix),
                                                                     (int)Math.Round(UserDefScanAreaMm.Height / TileImgResolutionMmPerPix)); } } 
    /// <summary>Size of a tile as used in SelviRel.Reader </summary>
    public SizeF TileSizeMm { get; private set; }

    /// <summary>resolution of a scan image in mm/pix as used in SelviRel.Reader  </summary>
    public double TileImgResolutionMmPerPix { get; private set; }
    /// <summary>extent of a scan image in pix </summary>
    public Size TileImgSizePix { get { return new Size((int)Math.Round(TileSizeMm.Width / TileImgResolutionMmPerPix),
                                                        (int)Math.Round(TileSizeMm.Height / TileImgResolutionMmPerPix)); } }
    /// <summary>Max allowed displacement from the expected position of a found subimage within the scan image in X- and Y-axis. </summary>
    public SizeF MaxXYDisplacementMm { get; private set; }

    /// <summary>Max allowed displacement from the expected position of a found subimage within the scan image in X- and Y-axis. </summary>
    public Size MaxXYDisplacementPix { get { return new Size((int)Math.Round(MaxXYDisplacementMm.Width / TileImgResolutionMmPerPix),
                                                             (int)Math.Round(MaxXYDisplacementMm.Height / TileImgResolutionMmPerPix)); } }

    /// <summary>Min allowed overlap as used in SelviRel.Reader </summary>
    public SizeF TileOverlapMm { get; private set; }

    /// <summary>Min allowed overlap in pixels</summary>
    public Size TileOverlapPix {get { return new Size((int)Math.Round(TileOverlapMm.Width / TileImgResolutionMmPerPix),
                                                      (int)Math.Round(TileOverlapMm.Height / TileImgResolutionMmPerPix)); } }

  }

}
