/*
 * Wraps an AxesControl with asynchronous and blocking XY, Z and XYZ moves plus special positions.
 * Each asynchronous start waits for readiness, stores the callback in _moveDone, sets _evMoving
 * and starts the motion. The axes' move-done, error and tray events clear _evMoving and invoke
 * _moveDone. WaitReady gates most commands by polling until the axes report READY and no started
 * move is still flagged, or until 15 s pass. Ranges and positions are read directly from the axes,
 * in stage coordinates.
 */
using System;
using CYVELIA.Hal.Interfaces;
using System.Drawing;
using System.Threading;
using CYVELIA.SVLib;
using System.Diagnostics;
using CYVELIA.Lib.Logging;
using Valrarix.BeldaRo;

namespace CYVELIA.Hal.ArrayReader
{
    public class XYZStage : IXYZStage
    {
        #region constructor/destructor

        public XYZStage(AxesControl axesControl)
        {
            _evMoving = new ManualResetEvent(false);
            _axesControl = axesControl;
            RegisterAxesEventHandlers();
        }
        #endregion constructor/destructor



        #region methods
        public void StartMoveXY(PointF xyPosMm, MoveDone done)
        {
            // Waiting first means _moveDone is replaced only after the previous start's completion
            // event has cleared _evMoving.
            this.WaitReady(15000);
            _moveDone = done;
            SVLogger.Debug(String.Format("{0}.StartMove(): X={1}; Y={2};", GetType().FullName, xyPosMm.X, xyPosMm.Y));
            // The flag is set before the motion starts. If the completion event fired during
            // StartMovePosAbs, its reset still comes after this set, so the flag does not stay
            // set.
            _evMoving.Set();
            _axesControl.StartMovePosAbs(new SVVec2D(xyPosMm.X, xyPosMm.Y));
        }

        public void StartMoveZ(float zPosMm, MoveDone done)
        {
            this.WaitReady(15000);
            _moveDone = done;
            SVLogger.Debug(String.Format("{0}.StartMove(): Z={1};", GetType().FullName, zPosMm));
            _evMoving.Set();
            _axesControl.StartMovePosAbs(AxesControl.eAxis.Z, zPosMm);
        }

        public void StartMoveXYZ(PointF xyPosMm, float zPosMm, MoveDone done)
        {
            this.WaitReady(15000);
            _moveDone = done;
            SVLogger.Debug(String.Format("{0}.StartMove(): X={1}; Y={2}; Z={3};", 
                GetType().FullName, xyPosMm.X, xyPosMm.Y, zPosMm));
            _evMoving.Set();
            _axesControl.StartMovePosAbs(new double[] { xyPosMm.X, xyPosMm.Y, zPosMm });
        }


        /// <summary>
        /// The blocking variants neither set _evMoving nor replace _moveDone.
        /// </summary>
        public void MoveXY(PointF xyPosMm)
        {
            this.WaitReady(15000);
            SVLogger.Debug(String.Format("{0}.Move(): X={1}; Y={2};", GetType().FullName, xyPosMm.X, xyPosMm.Y));
            _axesControl.MovePosAbs(new SVVec2D(xyPosMm.X, xyPosMm.Y));
        }

        public void MoveZ(float zPosMm)
        {
            this.WaitReady(15000);
            SVLogger.Debug(String.Format("{0}.Move(): Z={1};", GetType().FullName, zPosMm));
            _axesControl.MovePosAbs(AxesControl.eAxis.Z, zPosMm);
        }

        public void MoveXYZ(PointF xyPosMm, float zPosMm)
        {
            this.WaitReady(15000);
            SVLogger.Debug(String.Format("{0}.Move(): X={1}; Y={2}; Z={3};", 
                GetType().FullName, xyPosMm.X, xyPosMm.Y, zPosMm));
            _axesControl.MovePosAbs(new double[] { xyPosMm.X, xyPosMm.Y, zPosMm });

        }

        /// <summary>
        /// Aborts immediately, without WaitReady.
        /// </summary>
        public void AbortMove()
        {
            _axesControl.Abort();
        }

        public void StartMoveSpecialPosition(StageSpecialPosition posId, MoveDone done)
        {
            switch (posId)
            {
                // No WaitReady here, so referencing can also run from AXES_ERROR, which WaitReady
                // rejects with code 501.
                case StageSpecialPosition.Referencing:
                    _axesControl.Abort();
                    // MoveRef blocks and raises no move-done event, so done is reported here.
                    _axesControl.MoveRef();
                    if (done != null)
                        done(new OperationResult());
                    break;
                case StageSpecialPosition.ReferenceTarget:
                    this.WaitReady(15000);
                    _axesControl.MoveRefTarget();
                    if (done != null)
                        done(new OperationResult());
                    break;
                // Neither waits nor sets _evMoving. The callback comes from OnAxesTrayClosed.
                case StageSpecialPosition.TrayClose:
                    _moveDone = done;
                    _axesControl.CloseTray(true);
                    break;
                // The callback comes from OnAxesTrayOpened after the tray opens.
                case StageSpecialPosition.TrayOpen:
                    this.WaitReady(15000);
                    _moveDone = done;
                    _axesControl.OpenTray();
                    break;
                default:
                    throw new MovementControlException("Unknown special position", -1);
            }
        }

        #endregion methods

        #region properties
        /// <summary>
        /// The origin is fixed at 0,0, and the size is the maximum X and Y position reported by the
        /// axes.
        /// </summary>
        public RectangleF RangeXYMm
        {
            get
            {
                return new RectangleF(0, 0, (float)_axesControl.GetMaxPos(AxesControl.eAxis.X),
                    (float)_axesControl.GetMaxPos(AxesControl.eAxis.Y));
            }
        }

        /// <summary>
        /// Width -1 is a fixed minimum and Height is the axes' maximum Z.
        /// </summary>
        public SizeF RangeZMm
        {
            get
            {
                return new SizeF(-1f, (float)_axesControl.GetMaxPos(AxesControl.eAxis.Z));
            }
        }

        public PointF PositionXYMm
        {
            get
            {
                float x = (float)_axesControl.GetCurPos(AxesControl.eAxis.X);
                float y = (float)_axesControl.GetCurPos(AxesControl.eAxis.Y);
                return new PointF(x, y);
            }
        }

        public float PositionZMm
        {
            get
            {
                float z = (float)_axesControl.GetCurPos(AxesControl.eAxis.Z);
                return z;
            }
        }
        #endregion properties

        #region private methods
        /// <summary>
        /// The lock makes concurrent callers wait one at a time. The stopwatch starts before the
        /// possible MoveRef, so referencing time counts toward the timeout.
        /// </summary>
        private void WaitReady(int timeout)
        {
            lock (this)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Error state fails at once with code 501, without polling.
                if (_axesControl.GetStatus() ==AxesControl.eMotorControlStatus.AXES_ERROR)
                    throw new MovementControlException("Axis not in ready state", 501);

                if (_axesControl.GetStatus() == AxesControl.eMotorControlStatus.Undefined)
                    _axesControl.MoveRef();

                
                // WaitOne(0) tests the flag without blocking. Example: the status is READY but a
                // started move never raised its event, so the loop sleeps in 50 ms steps until
                // 15000 ms have passed.
                while (_axesControl.GetStatus() != AxesControl.eMotorControlStatus.READY || 
                    _evMoving.WaitOne(0))
                {
                    if(sw.ElapsedMilliseconds >= timeout)
                    {
                        // The flag is cleared before throwing code 500, so a stale flag does not
                        // also hold up the next call.
                        _evMoving.Reset();
                        throw new MovementControlException("Axis not in ready state", 500);
                    }
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Detaching first prevents double attachment. The tray handlers are method groups, and
        /// removing an equal delegate detaches them, so no field holds them.
        /// </summary>
        private void RegisterAxesEventHandlers()
        {
            UnregisterAxesEventHandlers();
            _pfAxesMoveDone = OnAxesMoveDone;
            _axesControl.OnMoveDone += _pfAxesMoveDone;

            _pfAxesError = OnAxesError;
            _axesControl.OnError += _pfAxesError;
            _axesControl.OnTrayOpened += OnAxesTrayOpened;
            _axesControl.OnTrayClosed += OnAxesTrayClosed;
        }

        private void UnregisterAxesEventHandlers()
        {
            if (_pfAxesMoveDone != null)
                _axesControl.OnMoveDone -= _pfAxesMoveDone;
            _pfAxesMoveDone = null;

            if (_pfAxesError != null)
                _axesControl.OnError -= _pfAxesError;
            _pfAxesError = null;
            _axesControl.OnTrayOpened -= OnAxesTrayOpened;
            _axesControl.OnTrayClosed -= OnAxesTrayClosed;

        }

        /// <summary>
        /// The reset comes before the callback, so a move started from inside the callback is not
        /// held up by its own stale flag.
        /// </summary>
        private void OnAxesMoveDone(object sender, System.EventArgs e)
        {
            _evMoving.Reset();
            if (_moveDone != null)
                _moveDone(new OperationResult());
        }

        /// <summary>
        /// The error is logged, and the pending callback receives a failed OperationResult that
        /// carries the exception.
        /// </summary>
        private void OnAxesError(System.Exception err)
        {
            SVLogger.Error("Axes error: " + err, err);
            _evMoving.Reset();
            if (_moveDone != null)
                _moveDone(new OperationResult(false, "error", err));
            
        }

        private void OnAxesTrayOpened(object sender, System.EventArgs e)
        {
            _evMoving.Reset();
            if (_moveDone != null)
                _moveDone(new OperationResult());
            
        }

        private void OnAxesTrayClosed(object sender, System.EventArgs e)
        {
            _evMoving.Reset();
            if (_moveDone != null)
                _moveDone(new OperationResult());
            
        }
        #endregion private methods


        #region private members
        private AxesControl _axesControl;

        private AxesControl.ErrorHandler _pfAxesError;
        private EventHandler _pfAxesMoveDone;
        private MoveDone _moveDone;
        /// <summary>
        /// Set while an asynchronous move started here is in progress and cleared by any axes
        /// completion or error event.
        /// </summary>
        private ManualResetEvent _evMoving;

        #endregion private members
    }
}
