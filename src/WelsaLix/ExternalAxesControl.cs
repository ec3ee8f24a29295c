/*
 * Implements an axes-control device whose commands go through an IProtocol, either a virtual one
 * or the binary protocol over a serial or TCP transport chosen by configuration. Open must run
 * before most calls. It builds the per-axis coordinate transforms, opens the protocol, maps the
 * controller's reported status into the shared Status object and creates the task runner that
 * carries out movements. Move requests convert millimetre positions into controller steps and hand
 * a task to the runner, optionally waiting for it. Relative moves and per-axis busy queries throw
 * NotSupportedException.
 */
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WelsaLix;
using HI = CYVELIA.Hal.Interfaces;

namespace WelsaLix
{
	public class ExternalAxesControl : HI.AxesControl
	{		
		#region IDispose implementation
		private bool _disposed;

		~ExternalAxesControl()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Reached from both the finalizer and Dispose; Close disposes the task runner before the
		/// protocol it uses.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			_disposed = true;

			Close();
		}
		#endregion

		#region Construction / Destruction
		/// <summary>
		/// Construction
		/// </summary>
		public ExternalAxesControl()
		{
			// Maps READY and TRAY_OPEN to the move-done and tray-opened events. Status is built
			// once here, so the same object survives repeated Open and Close calls.
			Dictionary<HI.AxesControl.eMotorControlStatus, EventHandler> flagToEvent = new Dictionary<HI.AxesControl.eMotorControlStatus, EventHandler>
			{
				{ eMotorControlStatus.READY, EventMoveDone },
				{ eMotorControlStatus.TRAY_OPEN, EventTrayOpened },
			};
			_status = new Status(flagToEvent);
		}
		#endregion

		#region Open / Close
		public override void Open(ITransportLayer tranportLayer, AxesControlCalibration calibData, AxesControlConfig axisConfig)
		{
			// Disposes any previous runner and protocol before they are replaced.
			Close();
			// The cast throws if the configuration is another AxesControlConfig type.
			_config = (ExternalAxesControlConfig)axisConfig;
			_coordTransforms = new Dictionary<eAxis, AxisCoordTransform>
			{
				{ eAxis.X, new AxisCoordTransform(_config.Axes[eAxis.X]) },
				{ eAxis.Y, new AxisCoordTransform(_config.Axes[eAxis.Y]) },
				{ eAxis.Z, new AxisCoordTransform(_config.Axes[eAxis.Z]) },
			};
			// A virtual configuration ignores the transport argument; otherwise a passed-in
			// transport is used, and one is built from the configuration only when it is null.
			if (_config.ComInterface.ActiveTransportLayer == ExternalAxesControlConfig.eTransportLayerType.Virtual)
				_protocol = new VirtualProtocol();
			else
				_protocol = new BinaryVarLenProtocol(tranportLayer ?? CreateTransportLayer(_config.ComInterface), _config.ComInterface.ComTimeoutMs, _config.ComInterface.NofRetries);
			
			// Check the current status and sync it if there is a difference
			eAxesStatus curStatus = _protocol.GetCurStatus();
			// Only the three ready states are accepted at start. Any other reported status aborts
			// Open with an exception after the protocol has already been created.
			switch (curStatus)
			{
				case eAxesStatus.Ready:
					_status.Current = eMotorControlStatus.READY;
					break;
				case eAxesStatus.ReadyTrayOpen:
					_status.Current = eMotorControlStatus.TRAY_OPEN;
					break;
				case eAxesStatus.ReadyRefTarget:
					_status.Current = eMotorControlStatus.REF_TARGET_POS;
					break;
				default:
					throw new SVException(string.Format("Error initializing the axes system, axesStatus={0}", curStatus));
			}

			// The runner shares the protocol and _status and reports failures through EventError.
			_taskRunner = new AxesTaskRunner(_protocol, _config.MovementTimeoutMs, EventError, _status);
		}


		/// <summary>
		/// Repeated calls do nothing once both fields are null.
		/// </summary>
		public override void Close()
		{
			if (_taskRunner != null)
			{
				_taskRunner.Dispose();
				_taskRunner = null;
			}
			if (_protocol != null)
			{
				_protocol.Dispose();
				_protocol = null;
			}
		}
		#endregion

		#region IAxesControl Members
		/// <summary>
		/// An axis counts as available when its numeric enum value is below NofAxes.
		/// </summary>
		public override bool IsAxisAvailable(eAxis axis)
		{
			// Checks
			CheckIfConnected();

			// Do 
			return (int)axis < _config.NofAxes;
		}

		/// <summary>
		/// Returns 1.0 for every axis; the millimetre-to-step conversion is done by the coordinate
		/// transforms instead.
		/// </summary>
		public override double GetMmPerStepsFactor(eAxis axis)
		{
			// Checks
			CheckIfConnected();

			// Do
			return 1.0;
		}

		public override double GetMaxPos(eAxis axis)
		{
			// Checks
			CheckIfConnected();
			CheckIfAxisIsAvailable(axis);

			// Do
			return _config.Axes[axis].MaxPosition;
		}

		/// <summary>
		/// Does no connection check and returns the last known status even after Close.
		/// </summary>
		public override eMotorControlStatus GetStatus()
		{
			return _status.Current;
		}

		/// <summary>
		/// Sent straight through the protocol, bypassing the task runner and any status check.
		/// </summary>
		public override void Abort()
		{
			// Checks
			CheckIfConnected();

			// Do
			_protocol.AbortMovement();
		}
		#endregion

		#region IMotorControl Members
		/// <summary>
		/// Fetches all axis positions, picks this axis by its byte value and converts the steps
		/// back to millimetres.
		/// </summary>
		public override double GetCurPos(eAxis axis)
		{	// Checks
			CheckIfAxisIsAvailable(axis);
			CheckIfInValidStatus(eMotorControlStatus.READY, eMotorControlStatus.REF_TARGET_POS);

			// Do
			return _coordTransforms[axis].InvTransform(_protocol.GetCurPos()[(byte)axis], true);
		}

		public override void OpenTray()
		{
			// Checks
			CheckIfInValidStatus(eMotorControlStatus.READY);

			// Do
			BeginOpenTray(false);

		}

		/// <summary>
		/// Allowed from READY or TRAY_OPEN; it starts the home-move task without waiting for it.
		/// </summary>
		public override void CloseTray(bool bDoReference)
		{
			// Checks
			CheckIfInValidStatus(eMotorControlStatus.READY, eMotorControlStatus.TRAY_OPEN);

			// Do
			BeginMoveToHome(false);
		}

		public override void StartMoveRef() 
		{
			// Checks
			CheckIfInValidStatus(eMotorControlStatus.READY);

			// Do
			BeginMoveToRefTarget(false);
		}

		/// <summary>
		/// Same as StartMoveRef, but waits for the reference move to finish.
		/// </summary>
		public override void MoveRef() 
		{
			// Checks
			CheckIfInValidStatus(eMotorControlStatus.READY);

			// Do
			BeginMoveToRefTarget(true);
		}

		/// <summary>
		/// Start variants return once the task is started; the plain variants block until the
		/// task's wait handle is signalled.
		/// </summary>
		public override void StartMovePosAbs(eAxis axis, double newPosMm) 
		{
			BeginMoveToPos(new Dictionary<int, double> { { (int)axis, newPosMm } }, false);
		}

		public override void MovePosAbs(eAxis axis, double newPosMm) 
		{
			BeginMoveToPos(new Dictionary<int, double> { { (int)axis, newPosMm } }, true);
		}

		/// <summary>
		/// The array index is taken as the axis number.
		/// </summary>
		public override void StartMovePosAbs(double[] aPosMm) 
		{
			BeginMoveToPos(ConvertPosList(aPosMm), false);
		}

		public override void MovePosAbs(double[] aPosMm) 
		{
			BeginMoveToPos(ConvertPosList(aPosMm), true);
		}

		public override bool IsBusy(eAxis axis)
		{
			throw new NotSupportedException();
		}

		public override void StartMovePosRel(eAxis axis, double distanceMm)
		{
			throw new NotSupportedException();
		}

		public override void MovePosRel(eAxis axis, double distanceMm)
		{
			throw new NotSupportedException();
		}

		public override void StartMovePosRel(double[] aDistanceMm)
		{
			throw new NotSupportedException();
		}

		public override void MovePosRel(double[] aDistanceMm)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Methods
		/// <summary>
		/// Holds the READY check for all four absolute-move entry points. Only X, Y and Z have
		/// transforms, so a key of 3 or more throws when looked up.
		/// </summary>
		private void BeginMoveToPos(Dictionary<int, double> axisAndPosMms, bool blocking)
		{
			SVLogger.Debug(string.Format("ExternalAxesControl.BeginMoveToPos() inPoses=({0})", string.Join("; ", axisAndPosMms.Select(item => string.Format("{0}={1:F3}", item.Key, item.Value)))));

			// Checks
			CheckIfInValidStatus(eMotorControlStatus.READY);

			// Convert to steps
			Dictionary<byte, int> axesAndSteps = new Dictionary<byte, int>();
			foreach (var obj in axisAndPosMms)
				axesAndSteps.Add((byte)obj.Key, _coordTransforms[(eAxis)obj.Key].Transform(obj.Value, true));

			SVLogger.Debug(string.Format("ExternalAxesControl.BeginMoveToPos() outPoses=({0})", string.Join("; ", axesAndSteps.Select(item => string.Format("{0}={1}", item.Key, item.Value)))));

			// Begin async
			AsyncWait handle = _taskRunner.Start(new MoveToPosAxesTask(axesAndSteps));
			// Waiting int.MaxValue milliseconds is an unbounded wait; the movement timeout belongs
			// to the task runner.
			if (blocking)
				handle.Wait(int.MaxValue);
		}

		private void BeginMoveToHome(bool blocking)
		{
			SVLogger.Debug("ExternalAxesControl.BeginMoveToHome()");

			// Home, reference and tray moves do no status check of their own; their public callers
			// do it.
			AsyncWait handle = _taskRunner.Start(new MoveToHomeAxesTask());
			if (blocking)
				handle.Wait(int.MaxValue);
		}

		private void BeginMoveToRefTarget(bool blocking)
		{
			SVLogger.Debug("ExternalAxesControl.BeginMoveToRefTarget()");

			AsyncWait handle = _taskRunner.Start(new MoveToRefTargetAxesTask());
			if (blocking)
				handle.Wait(int.MaxValue);
		}

		private void BeginOpenTray(bool blocking)
		{
			SVLogger.Debug("ExternalAxesControl.BeginOpenTray()");

			AsyncWait handle = _taskRunner.Start(new OpenTrayAxesTask());
			if (blocking)
				handle.Wait(int.MaxValue);
		}

		/// <summary>
		/// Example: with NofAxes 3, {1.0, 2.0} becomes {0: 1.0, 1: 2.0}; an empty array or four
		/// entries throws.
		/// </summary>
		private Dictionary<int, double> ConvertPosList(double[] aPosMm)
		{
			if (aPosMm.Length < 1 || aPosMm.Length > _config.NofAxes)
				throw new SVException("Invalid number of axis positions");

			Dictionary<int,double> outPoses = new Dictionary<int,double>();
			for (int i = 0; i < aPosMm.Length; i++)
				outPoses.Add(i, aPosMm[i]);

			return outPoses;
		}
		#endregion

		#region Utils
		/// <summary>
		/// RS232 builds a ComPort and TCP a TCP transport; any other type leaves the variable null
		/// and throws.
		/// </summary>
		private ITransportLayer CreateTransportLayer(ExternalAxesControlConfig.ComInterfaceConfig comConfig)
		{
			ITransportLayer transportLayer = null;
			if (comConfig.ActiveTransportLayer == ExternalAxesControlConfig.eTransportLayerType.RS232)
				transportLayer = new Valrarix.Devices.ComPort(_config.ComInterface.TransportLayerConfig);
			else if (comConfig.ActiveTransportLayer == ExternalAxesControlConfig.eTransportLayerType.TCP)
				transportLayer = new Pc.TransportLayerTcp(_config.ComInterface.TransportLayerConfig);

			if (transportLayer == null)
				throw new SVException("ExternalAxesControl: Error creating transport layer");

			return transportLayer;
		}

		/// <summary>
		/// Throws when the current status matches none of the given values; connection is checked
		/// first.
		/// </summary>
		private void CheckIfInValidStatus(params eMotorControlStatus[] validStatuses)
		{
			// Checks
			CheckIfConnected();

			// Do
			eMotorControlStatus curStatus = _status.Current;
			if (validStatuses.All(item => item != curStatus))
				throw new SVException(string.Format("ExternalAxesControl: Axes not in valid status {0}", curStatus));
		}

		/// <summary>
		/// Also fails after Close, since _protocol is then null.
		/// </summary>
		private void CheckIfConnected()
		{
			if (_protocol == null || !_protocol.IsAlive)
				throw new SVException("ExternalAxesControl: Not connected");
		}

		private void CheckIfAxisIsAvailable(eAxis axis)
		{
			// Checks
			CheckIfConnected();

			// Do
			if ((int)axis >= _config.NofAxes)
				throw new SVException("ExternalAxesControl: Axis not available");
		}
		#endregion

		#region Data Members
		private ExternalAxesControlConfig _config;
		private IProtocol _protocol;
		private Dictionary<eAxis, AxisCoordTransform> _coordTransforms;
		/// <summary>
		/// Created once in the constructor and shared with every task runner that Open creates.
		/// </summary>
		private readonly Status _status;
		private AxesTaskRunner _taskRunner;
		#endregion
	}
}
