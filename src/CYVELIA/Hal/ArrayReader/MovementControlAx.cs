/*
 * Converts caller coordinates in mm to stage coordinates through a ReaderCoordTransformation and
 * passes each move to an XYZStage that wraps the given AxesControl. The constructor stores the XY
 * and Z ranges, installs a default per-axis transformation config, and then creates the stage. Z
 * targets are checked against RangeZMm in caller coordinates before conversion. Position getters
 * apply the inverse transforms, so callers only see caller coordinates. Special positions accepted
 * here are limited to ReferenceTarget. Load and unload send the stage to the tray-close and
 * tray-open positions.
 */
using System;
using CYVELIA.Hal.Interfaces;
using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.Hal.ArrayReader
{
    public class MovementControlAx : IMovementControl
    {
        #region constructor/destructor

        public MovementControlAx(AxesControl axesControl, RectangleF xyScanRange, SizeF zRange)
        {
            _axesControl = axesControl;
            _xyScanRange = xyScanRange;
            _zScanRange = zRange;
            // Default reference position and inversion flag per axis. The three-argument
            // SetupAxesCoordTransformer later replaces only the reference positions and keeps
            // these inversion flags.
            ReaderCoordTransformationConfig cfg = new ReaderCoordTransformationConfig
            {
                AxisX = new AxisTransformationConfig(0, true),
                AxisY = new AxisTransformationConfig(0, true),
                AxisZ = new AxisTransformationConfig(3.8, false)
            };
            SetupAxesCoordTransformer(cfg);
            // XYZStage attaches its handlers to the axes events when constructed.
            _xyzStage = new XYZStage(_axesControl);
        }
        #endregion constructor/destructor

        #region methods

        /// <summary>
        /// Returns nothing and throws ArgumentOutOfRangeException on failure. RectangleF.Contains
        /// excludes the right and bottom edges: with range (0,0,100,80), the point (100,10) is
        /// rejected while (99.9,10) passes.
        /// </summary>
        public void IsValidPosXY(PointF xyPosMm)
        {
            if(RangeXYMm.Contains(xyPosMm) == false)
                throw new System.ArgumentOutOfRangeException(
                    String.Format("XY-Stage position:{0} position out of range: {1}", xyPosMm, RangeXYMm));
        }

        public void IsValidPosZ(float zPosMm)
        {
            // Width is read as the minimum and Height as the maximum, and both ends are inclusive.
            // With (-1,11), the value 11 passes and 11.5 throws.
            if ((zPosMm < RangeZMm.Width) || (zPosMm > RangeZMm.Height))
                throw new System.ArgumentOutOfRangeException(
                    String.Format("Z-Stage position out of range: {0} min: {1} max: {2}", zPosMm, RangeZMm.Width, RangeZMm.Height));
        }

        /// <summary>
        /// Unlike the Z moves, no range check runs here. Each coordinate is converted separately
        /// and passed on.
        /// </summary>
        public void StartMoveXY(PointF xyPosMm, MoveDone done)
        {
            PointF realPosMm = new PointF((float)_coordTransf.X(xyPosMm.X), (float)_coordTransf.Y(xyPosMm.Y));
            _xyzStage.StartMoveXY(realPosMm, done);
        }

        public void StartMoveZ(float zPosMm, MoveDone done)
        {
            // The check uses the caller's Z before conversion, so the range is expressed in caller
            // coordinates.
            IsValidPosZ(zPosMm);
            float realPos = (float)_coordTransf.Z(zPosMm);
            _xyzStage.StartMoveZ(realPos, done);
        }

        public void StartMoveXYZ(PointF xyPosMm, float zPosMm, MoveDone done)
        {
            IsValidPosZ(zPosMm);
            PointF xyPosReal = new PointF((float)_coordTransf.X(xyPosMm.X), (float)_coordTransf.Y(xyPosMm.Y));
            float zPosReal = (float)_coordTransf.Z(zPosMm);
            _xyzStage.StartMoveXYZ(xyPosReal, zPosReal, done);
        }

        /// <summary>
        /// The config must be a ReaderCoordTransformationConfig, otherwise the cast throws. It is
        /// kept so the overload below can edit it.
        /// </summary>
        public void SetupAxesCoordTransformer(IReaderCoordTransformationConfig config)
        {
            _coordTransfConfig = (ReaderCoordTransformationConfig)config;
            _coordTransf = new ReaderCoordTransformation((ReaderCoordTransformationConfig)config);
        }

        /// <summary>
        /// Edits the stored config object in place, which is the same instance that was passed in
        /// earlier, and then rebuilds the transformer from it. The constructor's call guarantees
        /// that a config exists.
        /// </summary>
        public void SetupAxesCoordTransformer(double refPosXMm, double refPosYMm, double refPosZMm)
        {
            _coordTransfConfig.AxisX.ReferencePosMm = refPosXMm;
            _coordTransfConfig.AxisY.ReferencePosMm = refPosYMm;
            _coordTransfConfig.AxisZ.ReferencePosMm = refPosZMm;
            _coordTransf = new ReaderCoordTransformation(_coordTransfConfig);
        }

        /// <summary>
        /// Blocking move to the stage Z that corresponds to caller Z 0.
        /// </summary>
        public void MoveIntoRange()
        {
            float pos = (float) _coordTransf.Z(0.0);
            _xyzStage.MoveZ(pos);
        }

        /// <summary>
        /// A new list is built on each read and holds only ReferenceTarget.
        /// </summary>
        public List<StageSpecialPosition> SpecialPositions { 
            get
            {
                return new List<StageSpecialPosition>{ StageSpecialPosition.ReferenceTarget};
            }
        }

        /// <summary>
        /// Referencing, TrayOpen and TrayClose are rejected here even though XYZStage handles them.
        /// </summary>
        public void StartMoveSpecialPosition(StageSpecialPosition posId, MoveDone done)
        {
            if (SpecialPositions.Contains(posId) == false)
                throw new Valrarix.BeldaRo.MovementControlException("Invalid position", -1);
            _xyzStage.StartMoveSpecialPosition(posId, done);
            
        }

        public void StartLoad(MoveDone loadDone)
        {
            _xyzStage.StartMoveSpecialPosition(StageSpecialPosition.TrayClose, loadDone);
        }

        public void StartUnload(MoveDone unloadDone)
        {
            _xyzStage.StartMoveSpecialPosition(StageSpecialPosition.TrayOpen, unloadDone);
        }
       


        #endregion methods

        #region properties

        public IReaderCoordTransformation CoordTransformer
        {
            get { return _coordTransf; }
        }

        public RectangleF RangeXYMm
        {
            get { return _xyScanRange; }
        }

        public SizeF RangeZMm
        {
            get { return _zScanRange; }
        }

        /// <summary>
        /// The current stage position is mapped back through the inverse X and Y transforms.
        /// </summary>
        public PointF PositionXYMm
        {
            get
            {
                PointF realPos = _xyzStage.PositionXYMm;
                return new PointF((float)_coordTransf.XInv(realPos.X), (float)_coordTransf.YInv(realPos.Y));
            }
        }

        public float PositionZMm
        {
            get
            {
                float realPos = _xyzStage.PositionZMm;
                float pos = (float)_coordTransf.ZInv(realPos);
                return pos;
            }
        }
        #endregion properties

        #region private members
        private AxesControl _axesControl;
        private XYZStage _xyzStage;
        RectangleF _xyScanRange;
        SizeF _zScanRange;

        private ReaderCoordTransformationConfig _coordTransfConfig;
        private IReaderCoordTransformation _coordTransf;

        #endregion private members
    }
}
