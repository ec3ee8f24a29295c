using System;
using System.Collections.Generic;
using System.Threading;
using Valrarix.BeldaRo;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;
using CYVELIA.Lib.Logging;
using Valrarix.Devices.Components;
using System.Diagnostics;
using System.Linq;
using SVTMCAxesControl;

namespace CYVELIA.Hal.ArrayReader
{
  public class SVTMCAxesControl : AxesControl
  {
    private Thread m_PollThread;
    private SVTMCAxesControlConfig m_Cfg;
    private AxesControlCalibration m_Calib;
    private eFSM m_FSM;
    private TmcController m_TmcController;
    private bool m_bDoReferenceOnClose;
    private bool[] m_aControlledLightBarriers;
    private readonly bool m_disableLightbarrierZ2;
    private double[] m_nextPosXYZInStageCoordMm;
    private readonly CallBlocker m_CallBlocker = new CallBlocker();
    private readonly byte m_TargetAddress = 1;
    private readonly object m_sync = new object();

    public SVTMCAxesControl(bool disableLightbarrierZ2)
    {
      m_disableLightbarrierZ2 = disableLightbarrierZ2;
      m_aControlledLightBarriers = new bool[] { true, true, true, true, false, false};
    }

    public SVTMCAxesControl()
      : this(disableLightbarrierZ2: false)
    {

    }

    private ISVAxesPosCorrection m_axesPosCorrection = null;

    public override void Open(ITransportLayer tranportLayer, AxesControlCalibration calibData, AxesControlConfig axisConfig)
    {
      int versionTmcController;
      try
      {
        // Close first, so a second Open stops the old poll thread and frees the old controller
        // before new ones are made.
        Close();
        if (axisConfig == null)
        {
          // With no config given, the config file is found next to the assembly, with the .dll
          // extension replaced by .svacf.
          String filename = System.Reflection.Assembly.GetAssembly(GetType()).Location;
          String file = filename.Replace(".dll", ".svacf");
          m_Cfg = new SVTMCAxesControlConfig(file);
        }
        else
          m_Cfg = axisConfig as SVTMCAxesControlConfig;

        // Without calibration data, step factors and reference offsets come from the axis config,
        // and the position correction is a plain offset with zero rotation.
        m_Calib = calibData; // may be null

        if (calibData != null)
        {
          if (calibData.UseAdvancedXyPosCorrection)
            m_axesPosCorrection = new SVAdvancedAxesPosCorrection(calibData.XYPosCorrMatrix, calibData.RefOffsetMm, calibData.FocusPlaneCorrection);
          else
            m_axesPosCorrection = new SVSimpleAxesPosCorrection(calibData.XYAxesRotationDeg, calibData.RefOffsetMm);
        }
        else
          m_axesPosCorrection = new SVSimpleAxesPosCorrection(0, m_Cfg.Axis.ToList().Select(item => item.ReferenceOffsetMm).ToArray());

        m_TmcController = new TmcController(tranportLayer, m_TargetAddress);

        // Tray-open and reference-target positions are written to the controller EEPROM only when
        // calibration data is given.
        if (calibData != null)  // only for reinitialize
        {
          ConfigureTrayOpenPos(calibData.TrayOpenPosMm);
          ConfigureRefTargetPos(calibData.RefTargetPosMm);
        }
        SystemState = eFSM.INIT;
        // Z barriers are watched only when the Z axis is active; the poll thread clears this in
        // INIT anyway.
        m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, true, true, true } : new bool[] { true, true, true, true, false, false };
        m_bDoReferenceOnClose = false;
        m_CallBlocker.IsBlocking = true;
        m_PollThread = new Thread(PollThreadProc);
        m_PollThread.Start();
        // Open waits until the poll thread has finished the first referencing run or reported a
        // failure through the blocker.
        m_CallBlocker.Block();

        // A controller version of zero is treated as no working TMCL application, and Open fails
        // even though referencing finished.
        versionTmcController = Version;
      }
      catch (Exception ex)
      {
        // The blocker is reset so a later call does not think a synchronous command is still
        // waiting.
        m_CallBlocker.IsBlocking = false;
        throw new TmcAxisControlException("Initialize failed: " + ex.Message, TmcAxisControlException.ErrorCodes.InitializeFailed);
      }

      if (versionTmcController == 0)
      {
        m_CallBlocker.IsBlocking = false;
        throw new TmcAxisControlException("Invalid version", TmcAxisControlException.ErrorCodes.InvalidVersion);
      }
    }

    public override void Close()
    {
      // Setting SHUTDOWN makes the poll loop exit on its next pass; Join then waits up to ten
      // seconds.
      SystemState = eFSM.SHUTDOWN;
      if (m_PollThread != null && m_PollThread.IsAlive)
      {
        if (!m_PollThread.Join(10000))
          m_PollThread.Abort();
      }
      m_PollThread = null;

      if (m_TmcController != null)
        m_TmcController.Dispose();
      m_TmcController = null;
      m_Cfg = null;
      // Ends in INIT so that a following Open begins from the initial state.
      SystemState = eFSM.INIT;
    }

    /// <remarks>
    /// <para>We are using the original version of step factor for 2D array, 
    /// however it may be necessary to add a correction matrix and a correction 
    /// term to compensate for linear errors in conversion to XY coordinates.</para>
    /// </remarks>
    public override double GetMmPerStepsFactor(eAxis axis)
    {
      if (!IsAxisAvailable(axis))
        throw new System.Exception("Axis not available");

      // Calibration factors take precedence over config factors, the same rule used by MmToUSteps
      // and UStepsToMm.
      if (m_Calib != null)
        return m_Calib.MmToFullStepFactor[(uint)axis];

      return m_Cfg.Axis[(uint)axis].Mm2FullStepFactor;
    }

    ///<summary>
    ///Aborts all logic and movements. This function does not abort some timers in the hardware and therefore the system may come to an emergency stop by hardware.
    ///</summary>
    public override void Abort()
    {
      m_TmcController.ExecuteInstruction(TmcController.eInstruction.InstructionTerminate);	// abort TMCL app
      m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.X));
      m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.Y));
      if (m_Cfg.ZAxisActive)
        m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.Z));
    }

    ///<summary>
    ///Gets the current axis position in mm.
    ///</summary>
    ///<param name="axis">Axis to read.</param>
    public override double GetCurPos(eAxis axis)
    {
      SVVec2D curXyPosInStage = GetCurXyPosInStageCoordMm();
      double curZPosInStage = m_Cfg.ZAxisActive ? GetCurZPosInStageCoordMm() : 0;

      // Motor positions are in stage coordinates, so the inverse correction turns them back into
      // the caller's coordinates; Z is zero when there is no Z axis.
      double[] curPosInArray = new double[] { curXyPosInStage.X, curXyPosInStage.Y, curZPosInStage };
      // invert position correction:
      var posToRequest = m_axesPosCorrection.InvTransformXyz(curPosInArray);
      return posToRequest[(int)axis];
    }

    private SVVec2D GetCurXyPosInStageCoordMm()
    {
      // TMCL-CMD: GetAxisParameter(eTypeAxisParameter.GetActualPosition)
      return new SVVec2D(UStepsToMm(eAxis.X, GetAxisPositionInternal(eAxis.X)),
                         UStepsToMm(eAxis.Y, GetAxisPositionInternal(eAxis.Y)));
    }

    private double GetCurZPosInStageCoordMm()
    {
      // TMCL-CMD: GetAxisParameter(eTypeAxisParameter.GetActualPosition)
      return UStepsToMm(eAxis.Z, GetAxisPositionInternal(eAxis.Z));
    }


    ///<summary>
    ///Gets the upper limit of the axis position in mm in respect to the reference position.
    ///</summary>
    ///<param name="axis">Axis to read.</param>
    public override double GetMaxPos(eAxis axis)
    {
      return m_Cfg.Axis[(uint)axis].MaxPositionMm - ReferenceOffsetMm(axis);
    }

    ///<summary>
    ///Determines whether the specified axis is available and active.
    ///</summary>
    ///<param name="axis">Axis to check.</param>
    public override bool IsAxisAvailable(eAxis axis)
    {
      if (axis == eAxis.X || axis == eAxis.Y || (axis == eAxis.Z && m_Cfg.ZAxisActive))
        return true;
      else
        return false;
    }

    ///<summary>
    ///Determines whether the axes controller is busy.
    ///</summary>
    ///<param name="axis">Axis to check.</param>
    ///<returns>true if axis is busy</returns>
    public override bool IsBusy(eAxis axis)
    {
      // The axis argument is ignored; the controller's single busy word covers all axes.
      return StatusBusy != eBusyStatus.Ready;
    }

    ///<summary>
    ///Determines the internal status of the motor controller.
    ///</summary>
    ///<value><b>eMotorControlStatus.Undefined:</b> The controller is not initialized or is shut down.
    ///<br /><b>eMotorControlStatus.READY:</b> The controller is connected and works fine.
    ///<br /><b>eMotorControlStatus.MOVING:</b> The controller is moving or referencing the axes. Movements are prohibited.
    ///<br /><b>eMotorControlStatus.AXES_ERROR:</b> A motor error occurred.
    ///<br /><b>eMotorControlStatus.TRAY_OPEN:</b> The tray is open, the array is accessible. Range of motion is restricted.
    ///<br /><b>eMotorControlStatus.TRAY_OPENING:</b> Controller is performing tray open.
    ///<br /><b>eMotorControlStatus.TRAY_CLOSING:</b> Controller is performing tray close.
    ///<br /><b>eMotorControlStatus.REF_TARGET_POS:</b> The array is at the reference target position.</value>
    public override eMotorControlStatus GetStatus()
    {
      switch (SystemState)
      {
        case eFSM.READY:
          return eMotorControlStatus.READY;
        case eFSM.REF_TARGET_POS:
          return eMotorControlStatus.REF_TARGET_POS;
        case eFSM.TRAY_CLOSING:
        case eFSM.START_CLOSE_TRAY:
          return eMotorControlStatus.TRAY_CLOSING;
        case eFSM.TRAY_OPEN:
          return eMotorControlStatus.TRAY_OPEN;
        case eFSM.START_OPEN_TRAY:
        case eFSM.TRAY_OPENING:
          return eMotorControlStatus.TRAY_OPENING;
        case eFSM.INIT:
        case eFSM.SHUTDOWN:
          return eMotorControlStatus.Undefined;
        case eFSM.MOTORERROR:
          return eMotorControlStatus.AXES_ERROR;
        default:
          // Every moving or referencing state reports Busy.
          return eMotorControlStatus.MOVING;
      }
    }

    ///<summary>
    ///<para>Moves the array to the tray extending position for handling the carrier.</para>
    ///<para>This is a asnychron command. If it returns without an error the command is accepted and the execution of command starts.</para>
    ///<para>If the tray is opened the event AxesControl.EventTrayOpened is called.</para>
    ///</summary>
    ///<exception cref="System.Exception">Throws an exception if the array is not in ready state.</exception>
    public override void OpenTray()
    {
      if (SystemState != eFSM.READY)
        throw new System.Exception("The current state of AxesControl does not permit this command");
      SystemState = eFSM.START_OPEN_TRAY;
    }

    ///<summary>
    ///<para>Moves the array to the working position. The tray may be removed or placed on the working position.</para>
    ///<para>This is a asnychron command. If it returns without an error the command is accepted and the execution of command starts.</para>
    ///<para>If the parameter bDoReference is true the array is referenced after the tray has reached the the working position. For the optimal working
    ///accuracy it is recommended to reference the array. But additional time is needed for referencing. If the parameter bDoReference is false the
    ///event AxesControl.EventTrayClosed is called if the tray has reached the the working position.</para>
    ///</summary>
    ///<param name="bDoReference">If it true the array is referenced. If it is false no referencing is done.</param>
    ///<exception cref="System.Exception">Throws an exception if the array is not in tray open state.</exception>
    public override void CloseTray(bool bDoReference)
    {
      if (SystemState != eFSM.TRAY_OPEN)
        throw new System.Exception("The current state of AxesControl does not permit this command");
      m_bDoReferenceOnClose = bDoReference;
      SystemState = eFSM.START_CLOSE_TRAY;
    }

    ///<summary>
    ///<para>Moves the array to the reference target position. The tray position is the same.</para>
    ///<para>This is a synchron command. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///</summary>
    ///<exception cref="System.Exception">Throws an exception if the array is not in ready state.</exception>
    public override void MoveRefTarget()
    {
      SVLogger.Debug(string.Format("{0}.MoveRefTarget()", GetType().FullName));
      if (SystemState != eFSM.READY)
        throw new System.Exception("The current state of AxesControl does not permit this command");

      try
      {
        m_CallBlocker.IsBlocking = true;
        SystemState = eFSM.START_REF_TARGET;
        m_CallBlocker.Block();
      }
      catch (System.Exception)
      {
        m_CallBlocker.IsBlocking = false;
        throw;
      }
    }

    ///<summary>
    ///<para>References the array. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///<para>The array can only be referenced in ready, referenece target or open tray state. 
    ///If the array is in open tray state it changes to reference target position afterwards. 
    ///To achieve the working position the tray can be moved with CloseTray().</para>
    ///<para>This is a synchron command. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///</summary>
    ///<exception cref="System.Exception">Throws an exception if the array is not in the premissible state.</exception>
    public override void MoveRef()
    {
      SVLogger.Debug(string.Format("{0}.MoveRef()", GetType().FullName));
      try
      {
        m_CallBlocker.IsBlocking = true;
        StartMoveRef();
        m_CallBlocker.Block();
      }
      catch (System.Exception)
      {
        m_CallBlocker.IsBlocking = false;
        throw;
      }
    }

    ///<summary>
    ///<para>References the array and returns immediately for asynchronous execution. Writes log data.</para>
    ///<para>The array can only be referenced in ready, referenece target or open tray state. 
    ///If the array is in open tray state it changes to reference target position afterwards. 
    ///To achieve the working position the tray can be moved with CloseTray().</para>
    ///</summary>
    ///<exception cref="System.Exception">Throws an exception if the array is not in the premissible state.</exception>
    public override void StartMoveRef()
    {
      SVLogger.Debug(string.Format("{0}.StartMoveRef()", GetType().FullName));
      // Referencing is also allowed from MOTORERROR, and it is the way to clear an error.
      if (SystemState != eFSM.READY && SystemState != eFSM.REF_TARGET_POS &&
        SystemState != eFSM.MOTORERROR && SystemState != eFSM.TRAY_OPEN)
        throw new System.Exception("The current state of AxesControl does not permit this command");
      SystemState = eFSM.START_REFERENCE;
    }

    ///<summary>
    ///<para>Moves an axes (multiple) to the passed absolut position in mm.</para>
    ///<para>You can provide missing 2nd and 3rd axis positions. In this case no
    ///movement will be performed fur these axis.</para>
    ///<para>This is a synchron command. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///</summary>
    ///<param name="aPosMm">The new axes positions in mm. If parameter count is 2 we assume an array with width and height, if 3 we assume an array where Z (Height) can be set.</param>
    public override void MovePosAbs(double[] aPosMm)
    {
      if (SystemState != eFSM.READY)
        throw new System.Exception("The current state of AxesControl does not permit this command");

      try
      {
        m_CallBlocker.IsBlocking = true;

        StartMovePosAbs(aPosMm);

        m_CallBlocker.Block();
      }
      catch
      {
        m_CallBlocker.IsBlocking = false;
        throw;
      }
    }

    ///<summary>
    ///<para>Moves a single axis to the passed absolut position in mm.</para>
    ///<para>This is a synchron command. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///</summary>
    ///<param name="axis">The axis to set the new position</param>
    ///<param name="newPosMm">The new axis position in mm</param>
    public override void MovePosAbs(eAxis axis, double newPosMm)
    {
      // The other axes keep their present positions.
      double[] newPos = new double[] { GetCurPos(eAxis.X), GetCurPos(eAxis.Y), GetCurPos(eAxis.Z) };
      newPos[(int)axis] = newPosMm;
      MovePosAbs(newPos);
    }

    public override void StartMovePosAbs(double[] aPosMm)
    {
      if (SystemState != eFSM.READY)
        throw new System.Exception("axes not in ready state");

      StartMovePosAbsInternal(aPosMm);
    }

    public override void StartMovePosAbs(eAxis axis, double newPosMm)
    {
      // Only Z can be moved alone through this call; X and Y keep their present corrected
      // positions.
      if (axis != eAxis.Z)
        throw new Exception("Not allowed. Bug");
      StartMovePosAbsInternalZ(newPosMm);
    }

    public override void MovePosRel(double[] aDistanceMm)
    {
      if (SystemState != eFSM.READY)
        throw new System.Exception("The current state of AxesControl does not permit this command");

      try
      {
        m_CallBlocker.IsBlocking = true;

        StartMovePosRel(aDistanceMm);

        m_CallBlocker.Block();
      }
      catch
      {
        m_CallBlocker.IsBlocking = false;
        throw;
      }
    }

    ///<summary>
    ///<para>Moves a single axis to relative distance in mm.</para>
    ///<para>This is a synchron command. After the execution is done it returns. During this time the next execution is blocked.</para>
    ///</summary>
    ///<param name="axis">The axis to move</param>
    ///<param name="distanceMm">The relative distance in mm</param> 
    public override void MovePosRel(eAxis axis, double distanceMm)
    {
      // Unlike the absolute form, the zero entries here mean no distance, so the other axes keep
      // their positions.
      double[] distance = new double[3];
      distance[(int)axis] = distanceMm;
      MovePosRel(distance);
    }

    public override void StartMovePosRel(double[] aDistanceMm)
    {
      if (SystemState != eFSM.READY)
        throw new System.Exception("The current state of AxesControl does not permit this command");

      double[] newPos = new double[aDistanceMm.Length]; ;
      for (int axis = 0; axis < aDistanceMm.Length; axis++)
      {
        SVLogger.Debug(string.Format("{0}.StartMovePosRel(): axis={2} aDistanceMm={1}", GetType().FullName, aDistanceMm[axis], (eAxis)axis));

        // Each target is the current position in caller coordinates plus the distance, so the
        // correction is applied only once, in StartMovePosAbsInternal.
        newPos[axis] = GetCurPos((eAxis)axis) + aDistanceMm[axis];
      }

      StartMovePosAbsInternal(newPos);
    }

    public override void StartMovePosRel(eAxis axis, double distanceMm)
    {
      double[] distance = new double[3];
      distance[(int)axis] = distanceMm;
      StartMovePosRel(distance);
    }
    #region Setup TMC Controller

    void ConfigureTrayOpenPos(double[] aPosAbsMm) // in mm
    {
      // 95 .. 110 mm
      if (aPosAbsMm[0] < 95 || aPosAbsMm[0] > 110)
        throw new System.Exception("Invalid tray open X position");

      WriteDataToEEProm(TmcEepromMap.EepromReg.RR_TrayOpenPos_X, (int)MmToUSteps(eAxis.X, aPosAbsMm[0]));

      if (aPosAbsMm.Length > 1) // y position is available
      {
        // max 205 mm
        if (aPosAbsMm[1] > 205)
          throw new System.Exception("Invalid tray open Y position");

        WriteDataToEEProm(TmcEepromMap.EepromReg.RR_TrayOpenPos_Y, (int)MmToUSteps(eAxis.Y, aPosAbsMm[1]));
      }

      if (aPosAbsMm.Length > 2) // z position is available
      {
        // max 10 mm
        if (aPosAbsMm[2] > 10)
          throw new System.Exception("Invalid tray open Z position");

        WriteDataToEEProm(TmcEepromMap.EepromReg.RR_TrayOpenPos_Z, (int)MmToUSteps(eAxis.Z, aPosAbsMm[2]));
      }
    }

    void ConfigureRefTargetPos(double[] aPosAbsMm) // in mm
    {
      // apply pos correction to reference pos:
      double[] cornerRefPos = m_axesPosCorrection.TransformXyz(aPosAbsMm);
      // max 105 mm
      if (cornerRefPos[0] > 105)
        throw new System.Exception("Invalid ref target position");

      WriteDataToEEProm(TmcEepromMap.EepromReg.RR_RefTargetPos_X_Low, (int)MmToUSteps(eAxis.X, cornerRefPos[0]));

      if (cornerRefPos.Length > 1) // y coordinate available
      {
        // max 95 mm
        if (cornerRefPos[1] > 95)
          throw new System.Exception("Invalid ref target position");

        WriteDataToEEProm(TmcEepromMap.EepromReg.RR_RefTargetPos_Y_Low, (int)MmToUSteps(eAxis.Y, cornerRefPos[1]));
      }

      if (cornerRefPos.Length > 2) // z coordinate available
        WriteDataToEEProm(TmcEepromMap.EepromReg.RR_RefTargetPos_Z, (int)MmToUSteps(eAxis.Z, cornerRefPos[2]));
    }

    int ReadDataFromEEProm(TmcEepromMap.EepromReg addr)
    {
      return (int)m_TmcController.ReadDataFromEEProm((byte)addr);
    }

    void WriteDataToEEProm(TmcEepromMap.EepromReg addr, int value)
    {
      // Writes only when the value differs, to spare EEPROM write cycles on every Open.
      if (value != ReadDataFromEEProm(addr))
        m_TmcController.WriteDataToEEProm((byte)addr, value);
    }

    #endregion

    #region TMCL Commands

    private void StartMovePosAbsInternalZ(double newZPosMm)
    {
      // X and Y are read back in caller coordinates, so that correcting all three together gives
      // the Z value that fits the present XY position.
      var axesPos = new double[] { GetCurPos(eAxis.X),
                                   GetCurPos(eAxis.Y),
                                   newZPosMm};
      var correctedAxesPos = m_axesPosCorrection.TransformXyz(axesPos);
      double backlashZPos = 0;
      bool backlashMvmt = false;

      if (m_Calib != null && m_Calib.UseBacklashkompensation)
      {
        backlashMvmt = CalculateZBacklashPos(GetCurZPosInStageCoordMm(), correctedAxesPos[2], out backlashZPos);
        // The corrected target is saved only for a backlash move, where the MOVING_BACKLASH state
        // uses it for the second leg.
        m_nextPosXYZInStageCoordMm = new double[] { correctedAxesPos[0], correctedAxesPos[1], correctedAxesPos[2] };
      }

      SVLogger.Debug(String.Format("SVTMCAxesControl.StartMovePosAbsInternalZ(): newZPosMm={0:F3}; corrZPosMm={1:F3}; backLashZPosMm={2:F3}", 
        newZPosMm, correctedAxesPos[2], backlashZPos));
      ExecMoveAbsCmd(eAxis.Z, backlashMvmt ? backlashZPos : correctedAxesPos[2]);

      SystemState = backlashMvmt ? eFSM.MOVING_BACKLASH : eFSM.MOVING;
    }

    private void StartMovePosAbsInternal(double[] newPosMm)
    {
      if (newPosMm.Length < 1 || newPosMm.Length > 3)
        throw new System.Exception("Invalid number of axis positions");


      // Missing Y or Z entries are filled in with the current positions, so those axes stay where
      // they are after correction.
      double[] newPos = new double[]
        {  newPosMm[0], newPosMm.Length < 2 ? GetCurPos(eAxis.Y) : newPosMm[1],
          newPosMm.Length < 3 ? GetCurPos(eAxis.Z) : newPosMm[2] };

      var correctedAxesPos = m_axesPosCorrection.TransformXyz(newPos);

      bool backlashMvmt = false;
      SVVec2D xyPosWithBacklash = new SVVec2D(correctedAxesPos[0], correctedAxesPos[1]);
      // calculate a position for the XY axes with backlash kompensation 
      if (m_Calib != null && m_Calib.UseBacklashkompensation)
        backlashMvmt = CalculateXYBacklashPos(GetCurXyPosInStageCoordMm(), new SVVec2D(correctedAxesPos[0], correctedAxesPos[1]), out xyPosWithBacklash);

      double backlashZPos = 0;
      bool zBacklashMvmt = false;

      // Z backlash is worked out only with an active Z axis; otherwise ExecMoveAbsCmd ignores the
      // Z command.
      if (m_Cfg.ZAxisActive && m_Calib != null && m_Calib.UseBacklashkompensation)
        zBacklashMvmt = CalculateZBacklashPos(GetCurZPosInStageCoordMm(), correctedAxesPos[2], out backlashZPos);

      SVLogger.Debug(String.Format("SVTMCAxesControl.StartMovePosAbsInternal(): newPosMm={0}", string.Join(";", newPosMm.Select(p => p.ToString("F3")).ToArray())));
      SVLogger.Debug(String.Format("SVTMCAxesControl.StartMovePosAbsInternal(): corrPosMm={0}", string.Join(";", correctedAxesPos.Select(p => p.ToString("F3")).ToArray())));

      lock (m_sync)
      {
        m_nextPosXYZInStageCoordMm = new double[] { correctedAxesPos[0], correctedAxesPos[1], correctedAxesPos[2] };
        ExecMoveAbsCmd(eAxis.X, backlashMvmt ? xyPosWithBacklash.X : correctedAxesPos[0]);
        ExecMoveAbsCmd(eAxis.Y, backlashMvmt ? xyPosWithBacklash.Y : correctedAxesPos[1]);
        ExecMoveAbsCmd(eAxis.Z, zBacklashMvmt ? backlashZPos : correctedAxesPos[2]);


        // One axis needing backlash sends all axes through MOVING_BACKLASH; the second leg sends
        // every axis to its target again.
        SystemState = backlashMvmt || zBacklashMvmt ? eFSM.MOVING_BACKLASH : eFSM.MOVING;
      }
    }

    /// <summary>
    /// Calculates the position offset for compensating the XY backlash in the XY axes of the CA stage 
    /// </summary>
    /// <param name="curXyPos">the current position in mm</param>
    /// <param name="nextXyPos">the next position in mm</param>
    /// <param name="backlashXyPos">if the function returns true this variable holds the position of XY backlash compensation</param>
    /// <returns>true if a backlash position is needed</returns>
    private bool CalculateXYBacklashPos(SVVec2D curXyPos, SVVec2D nextXyPos, out SVVec2D backlashXyPos)
    {
      bool moveWithBacklash = false;

      backlashXyPos = new SVVec2D(nextXyPos);

      // calculate the backlash position only if the next position is lower then the current one
      if (nextXyPos.X < (curXyPos.X - 0.01))
      {
        // Example: target 20.0 mm with 0.3 mm backlash gives 19.7 mm first; the 0.1 mm floor keeps
        // the overshoot from going below the reference point.
        backlashXyPos.X = Math.Max(0.1, nextXyPos.X - m_Calib.BacklashMm[0]);
        moveWithBacklash = true;
      }

      if (nextXyPos.Y < (curXyPos.Y - 0.01))
      {
        backlashXyPos.Y = Math.Max(0.1, nextXyPos.Y - m_Calib.BacklashMm[1]);
        moveWithBacklash = true;
      }

      return moveWithBacklash;
    }

    private bool CalculateZBacklashPos(double curZPos, double nextZPos, out double backlashZPos)
    {
      backlashZPos = 0;
      double backlash = m_Calib.BacklashMm[2];
      // Z backlash zero turns compensation off for Z; otherwise the same 0.01 mm threshold and 0.1
      // mm floor as XY apply.
      if (Math.Abs(backlash) > 0 && nextZPos < (curZPos - 0.01))
      {
        backlashZPos = Math.Max(0.1, nextZPos - backlash);
        return true;
      }
      return false;
    }

    private void ExecMoveAbsCmd(eAxis axisId, double posMm)
    {
      // NaN entries mean no motion for that axis, and Z commands are ignored when Z is not active.
      if (double.IsNaN(posMm) || (axisId == eAxis.Z && !m_Cfg.ZAxisActive))
        return;
      SVLogger.Debug(String.Format("SVTMCAxesControl.ExecMoveCmd(): Axis={0}; posMm={1}", axisId, posMm));
      m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MVP, (byte)eTypeMoveToPosition.Absolute, (byte)axisId, (int)MmToUSteps(axisId, posMm)));
    }

    #endregion 
    #region Calib Data


    private double ReferenceOffsetMm(eAxis a)
    {
      if (m_Calib != null)
        return m_Calib.RefOffsetMm[(uint)a];
      return m_Cfg.Axis[(uint)a].ReferenceOffsetMm;
    }

    private long MmToUSteps(eAxis a, double Mm)
    {
      if (m_Calib != null)
        return (long)(Mm / m_Calib.MmToFullStepFactor[(uint)a] + 0.5);
      return (long)(Mm / m_Cfg.Axis[(uint)a].Mm2FullStepFactor + 0.5);
    }

    private double UStepsToMm(eAxis a, long USteps)
    {
      if (m_Calib != null)
        return USteps * m_Calib.MmToFullStepFactor[(uint)a];
      return (USteps * m_Cfg.Axis[(uint)a].Mm2FullStepFactor);
    }

    private long GetAxisPositionInternal(eAxis axis)
    {
      // Update of current were we are:
      SVTMCTelegram positionResult;
      if (axis == eAxis.X)
        positionResult = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.GetActualPosition, (byte)eMotorId.X));
      else if (axis == eAxis.Y)
        positionResult = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.GetActualPosition, (byte)eMotorId.Y));
      else if (axis == eAxis.Z && m_Cfg.ZAxisActive)
        positionResult = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.GetActualPosition, (byte)eMotorId.Z));
      else
        throw new System.Exception("invalid axis: " + axis);
      return positionResult.DecodedData;
    }

    #endregion

    #region SetOutput Cmd

    public enum eTypeOutputBank2 : byte
    {
      Dout0 = 0,
      Dout1 = 1,
      Dout2 = 2,
      Dout3 = 3,
      Dout4 = 4,
      Dout5 = 5,
      Dout6 = 6,
      Dout7 = 7,
    };

    public void SetOutput(eTypeOutputBank2 line, bool on)
    {
      m_TmcController.Execute(new SVTMCTelegram((byte)eTypeSetDigitalOutput.SIO, (byte)line, (byte)eBankId.Bank2, on ? 1 : 0));
    }

    public bool GetInput(eTypeOutputBank2 line)
    {
      SVTMCTelegram result = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetDigitalInput.GIO, (byte)line, (byte)eBankId.Bank2));
      return result.DecodedData != 0;
    }

    #endregion

    #region TMCL Application

    private SVTMCTelegram ExecCmd(eTMCLAppAddr cmd)
    {
      return m_TmcController.Execute(new SVTMCTelegram((byte)TmcController.eInstruction.RunRoutine, (byte)eTypeRunTMCLApp.FromAddress, 0, (byte)cmd));
    }

    #endregion

    private void LightbarrierZ2Enable(bool enable)
    {
      if (m_Cfg.ZAxisActive)
        SetAxisParameter(eMotorId.Z, eTypeAxisParameter.RightLimitSwitchDisable, enable ? 0 : 1);	// Enable or disable lightbarrier
    }

    private void PollThreadProc()
    {
      int waittime = 100;
      bool calibTrayClose = false;
      Stopwatch sw = new Stopwatch();
      while (true)
      {
        try
        {
          eFSM FSMState;
          // get the current state
          lock (m_sync)
          {
            // The state is read under m_sync so it is not read halfway through
            // StartMovePosAbsInternal, which sets the next target, sends the move commands and
            // changes the state as one step.
            FSMState = SystemState;
          }
          // shutdown thread
          if (FSMState == eFSM.SHUTDOWN)
          {
            break;
          }

          switch (FSMState)
          {
            case eFSM.INIT:
              // All light barrier monitoring is off during referencing, because the reference run
              // drives each axis into its limit switches.
              m_aControlledLightBarriers = new bool[6];
              // The Z2 switch is turned on for the reference run unless it was turned off in the
              // constructor.
              LightbarrierZ2Enable(enable: !m_disableLightbarrierZ2);	// 0=Enable   1=Disable
              SystemState = eFSM.START_REFERENCE;
              break;
            case eFSM.START_REFERENCE:
              m_aControlledLightBarriers = new bool[6];
              calibTrayClose = false;
              sw.Reset();
              sw.Start();
              ExecCmd(eTMCLAppAddr.Reference);
              SystemState = eFSM.REFERENCING_A;
              break;
            case eFSM.REFERENCING_A:
              {
                waittime = 25;
                if (StatusBusy == eBusyStatus.Ready) // if reference move ready
                {
                  if (m_Cfg.DoFineReferencing)
                  {
                    ExecCmd(eTMCLAppAddr.Reference);
                    waittime = m_Cfg.FineReferencingWaitMs;
                    SystemState = eFSM.REFERENCING_B;
                  }
                  else
                  {
                    m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, true, true, true } : new bool[] { true, true, true, true, false, false };
                    SystemState = eFSM.READY;
                    // A waiting MoveRef or Open call is released first; without one, an event is
                    // raised, and a reference started from CloseTray is reported as
                    // EventTrayClosed, not EventRefDone.
                    if (m_CallBlocker.IsBlocking)
                      m_CallBlocker.Unblock();
                    else if (!calibTrayClose)
                      EventRefDone(this, null);
                    else
                      EventTrayClosed(this, null);
                    // With Z2 monitoring turned off, the Z right limit switch is turned off again
                    // after referencing, which needed it on.
                    if (m_disableLightbarrierZ2)
                      LightbarrierZ2Enable(enable: false);	// 0=Enable   1=Disable
                  }
                }
                else
                {
                  // The coarse referencing run may last up to CoarseReferencingTimeoutMs, measured
                  // from when the reference routine was started.
                  if (sw.ElapsedMilliseconds > m_Cfg.CoarseReferencingTimeoutMs)
                  {
                    m_TmcController.ExecuteInstruction(TmcController.eInstruction.InstructionTerminate);	// abort TMCL app
                    SVLogger.Warning("REFERENCING_A time out; setting SystemState = eFSM.MOTORERROR");
                    SystemState = eFSM.MOTORERROR;
                    if (m_CallBlocker.IsBlocking)
                      m_CallBlocker.Unblock(new Exception("AxesControl: Timeout during referencing"));
                    else
                      EventError(new Exception("AxesControl: Timeout during referencing"));
                  }
                }
              }
              break;
            case eFSM.REFERENCING_B:
              {
                waittime = 100;
                if (StatusBusy == eBusyStatus.Ready) // if reference move ready
                {
                  m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, true, true, true } : new bool[] { true, true, true, true, false, false };
                  SystemState = eFSM.READY;
                  if (m_CallBlocker.IsBlocking)
                    m_CallBlocker.Unblock();
                  else if (!calibTrayClose)
                    EventRefDone(this, null);
                  else
                    EventTrayClosed(this, null);
                  if (m_disableLightbarrierZ2)
                    LightbarrierZ2Enable(enable: false);	// 0=Enable   1=Disable
                }
                else
                {
                  // Any poll in which the controller is still busy counts as a fine-referencing
                  // failure; the only wait allowed is FineReferencingWaitMs, the sleep before this
                  // state is checked.
                  SVLogger.Warning("REFERENCING_B time out; setting SystemState = eFSM.MOTORERROR");
                  SystemState = eFSM.MOTORERROR;
                  if (m_CallBlocker.IsBlocking)
                    m_CallBlocker.Unblock(new Exception("AxesControl: Timeout during fine reference"));
                  else
                    EventError(new Exception("AxesControl: Timeout fine reference"));
                }
              }
              break;
            case eFSM.MOVING_BACKLASH:
              {
                waittime = 25;
                if (IsStatusPositionReached())
                {
                  if (SVLogger.IsDebugEnabled)
                    SVLogger.Debug("SVTMCAxesControl.PollThreadProc: MOVING_BACKLASH");

                  // get the next target position to configure the controller
                  double[] posToSet;
                  // The stored target is taken and cleared under the same lock that
                  // StartMovePosAbsInternal uses to set it, so a new move cannot mix its target
                  // with this one.
                  lock (m_sync)
                  {
                    posToSet = m_nextPosXYZInStageCoordMm;
                    m_nextPosXYZInStageCoordMm = null;
                  }
                  // go to next position without backlash
                  for (int i = 0; i < posToSet.Length; i++)
                  {
                    ExecMoveAbsCmd((eAxis)i, posToSet[i]);
                  }
                  SystemState = eFSM.MOVING;
                }
              }
              break;
            case eFSM.MOVING:
              {
                waittime = 25;
                if (IsStatusPositionReached())
                {
                  SystemState = eFSM.READY;
                  if (m_CallBlocker.IsBlocking)
                    m_CallBlocker.Unblock();
                  else
                    EventMoveDone(this, null);
                }
              }
              break;
            case eFSM.START_REF_TARGET:
              waittime = 25;
              // The fourth barrier (Y2) is not watched during moves to the reference target, tray
              // open and tray close, because those moves go up to that switch.
              m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, false, true, true } : new bool[] { true, true, true, false, false, false };
              ExecCmd(eTMCLAppAddr.RefTarget);
              SystemState = eFSM.REF_TARGET_MOVING;
              break;
            case eFSM.REF_TARGET_MOVING:
              if (StatusBusy == eBusyStatus.RefTargetPosReached)
              {
                SystemState = eFSM.REF_TARGET_POS;
                if (m_CallBlocker.IsBlocking)
                  m_CallBlocker.Unblock();
              }
              break;
            case eFSM.START_OPEN_TRAY:
              waittime = 25;		// deceleration phase may be faster now
              m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, false, true, true } : new bool[] { true, true, true, false, false, false };	// disable monitoring around loading position
              ExecCmd(eTMCLAppAddr.TrayOpen);
              SystemState = eFSM.TRAY_OPENING;
              break;
            case eFSM.TRAY_OPENING:
              if (StatusBusy == eBusyStatus.TrayIsOpen)
              {
                SystemState = eFSM.TRAY_OPEN;
                if (m_CallBlocker.IsBlocking)
                  m_CallBlocker.Unblock();
                else
                  EventTrayOpened(this, null);
              }
              break;
            case eFSM.START_CLOSE_TRAY:
              waittime = 25;		// deceleration phase may be faster now
              m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, false, true, true } : new bool[] { true, true, true, false, false, false };	// disable monitoring around loading position
              ExecCmd(eTMCLAppAddr.TrayClose);
              SystemState = eFSM.TRAY_CLOSING;
              break;
            case eFSM.TRAY_CLOSING:
              {
                if (IsStatusPositionReached())
                {
                  // With referencing requested, a closed tray goes straight into coarse
                  // referencing; calibTrayClose makes its end report EventTrayClosed.
                  if (m_bDoReferenceOnClose)
                  {
                    waittime = 25;
                    calibTrayClose = true;
                    m_aControlledLightBarriers = new bool[6];
                    sw.Reset();
                    sw.Start();
                    ExecCmd(eTMCLAppAddr.Reference);
                    SystemState = eFSM.REFERENCING_A;
                  }
                  else
                  {
                    if (m_disableLightbarrierZ2)
                      LightbarrierZ2Enable(enable: false);    // 0=Enable   1=Disable
                    // The closed tray is back in the working range, where Y2 is watched again.
                    m_aControlledLightBarriers = m_Cfg.ZAxisActive ? new bool[] { true, true, true, true, true, true } : new bool[] { true, true, true, true, false, false };
                    SystemState = eFSM.READY;
                    if (m_CallBlocker.IsBlocking)
                      m_CallBlocker.Unblock();
                    else
                      EventTrayClosed(this, null);
                  }
                }
              }
              break;
            // Idle states only sleep; a new command changes the state from the caller's thread.
            case eFSM.READY:
            case eFSM.TRAY_OPEN:
            case eFSM.MOTORERROR:
            case eFSM.SHUTDOWN:
            case eFSM.REF_TARGET_POS:
              waittime = 100;
              break;
            default:
              throw new Exception("AxesControl: Not allowed system status");
          }	// end of switch

          // Light barriers are not checked in MOTORERROR, so an error already raised is not raised
          // again on every poll, and not in REFERENCING_B, where fine referencing may touch the
          // switches.
          if (SystemState != eFSM.MOTORERROR && SystemState != eFSM.REFERENCING_B)
          {
            // look for lightbarriers
            var tripped = AreAnyLightBarriersTripped();
            // A tripped barrier stops the TMCL application and every motor, then reports through
            // the blocker or EventError, so exactly one path sees the failure.
            if (tripped.Length > 0) // yes, found a lightbarrier which is tripped, while controlled
            {
              SVLogger.Warning("Lightbarrier tripped; setting SystemState = eFSM.MOTORERROR");
              SystemState = eFSM.MOTORERROR;
              try
              {
                m_TmcController.ExecuteInstruction(TmcController.eInstruction.InstructionTerminate);	// abort TMCL app
                m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.X));
                m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.Y));
                if (m_Cfg.ZAxisActive)
                  m_TmcController.Execute(new SVTMCTelegram((byte)eTypeMotor.MST, 0, (byte)eMotorId.Z));
              }
              finally
              {
                if (m_CallBlocker.IsBlocking)
                  m_CallBlocker.Unblock(new Exception("AxesControl: Lightbarrier Tripped: " + tripped[0]));
                else
                  EventError(new Exception("AxesControl: Lightbarrier Tripped: " + tripped[0]));
              }
            }
          }

          Thread.Sleep(waittime);
        }
        catch (ThreadAbortException ex)
        {
          SVLogger.Warning(ex.ToString());
          break;
        }
        catch (Exception ex)
        {
          if (m_CallBlocker.IsBlocking)
            m_CallBlocker.Unblock(ex);
          else
            EventError(ex);

          Thread.Sleep(2000);
        }
      }
    }


    private class CallBlocker
    {
      public CallBlocker()
      {
        IsBlocking = false;
      }

      public void Block()
      {
        // Auto-reset wait: one Unblock releases one Block; an exception set by Unblock is thrown
        // once on the waiting thread and then cleared.
        m_ewh.WaitOne();
        if (m_ex != null)
        {
          Exception ex = m_ex;
          m_ex = null;
          throw ex;
        }
      }

      public void Unblock()
      {
        // IsBlocking is cleared before the handle is set, so the poll thread reports later
        // completions as events.
        IsBlocking = false;
        m_ewh.Set();
      }

      public void Unblock(Exception e)
      {
        m_ex = e;
        Unblock();
      }

      public bool IsBlocking { get; set; }

      private Exception m_ex = null;
      private EventWaitHandle m_ewh = new EventWaitHandle(false, EventResetMode.AutoReset);
    }

    #region finite state machine

    private eFSM SystemState
    {
      get { return m_FSM; }
      set { m_FSM = value; }
    }
    #endregion

    #region TMCL Axis Parameter

    bool IsStatusPositionReached()
    {
      bool bAtPos = false;
      bool axisX = GetAxisParameter(eMotorId.X, eTypeAxisParameter.PositionReached) == 1;
      bool axisY = GetAxisParameter(eMotorId.Y, eTypeAxisParameter.PositionReached) == 1;
      bool axisZ = GetAxisParameter(eMotorId.Z, eTypeAxisParameter.PositionReached) == 1;
      if (axisX)
      {
        if (axisY)
        {
          // Z's reached flag is read every time but counts only when the Z axis is active.
          if (axisZ || !m_Cfg.ZAxisActive)
          {
            bAtPos = true;
          }
        }
      }
      return bAtPos;
    }

    int GetAxisParameter(eMotorId motor, eTypeAxisParameter param)
    {
      SVTMCTelegram ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)param, (byte)motor, null));
      return ret.DecodedData;
    }

    void SetAxisParameter(eMotorId motor, eTypeAxisParameter param, int data)
    {
      m_TmcController.Execute(new SVTMCTelegram((byte)eTypeSetProc.AP, (byte)param, (byte)motor, data));
    }

    #endregion

    #region TMCL Global Parameter
    eBusyStatus StatusBusy
    {
      get
      {
        SVTMCTelegram ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.GP, (byte)eTypeGetGlobalParamBank2.BusyBits, (byte)eBankId.Bank2, null));
        int ret_int = ret.DecodedData;
        // The busy word is cast straight to the enum; a mix of bits matches no named value and so
        // does not count as Ready.
        return (eBusyStatus)ret_int;
      }
    }

    int Version
    {
      get
      {
        SVTMCTelegram ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.GP, (byte)eTypeGetGlobalParamBank2.Version, (byte)eBankId.Bank2, null));
        int ret_int = ret.DecodedData;
        return ret_int;
      }
    }

    eLightBarrier[] AreAnyLightBarriersTripped()
    {
      List<eLightBarrier> tripped = new List<eLightBarrier>();
      foreach (eLightBarrier lb in Enum.GetValues(typeof(eLightBarrier)))
      {
        // Only barriers flagged in m_aControlledLightBarriers are polled; the index is the
        // eLightBarrier value, so the array must hold six entries in X1, X2, Y1, Y2, Z1, Z2 order.
        if (m_aControlledLightBarriers[(int)lb])
        {
          if (IsLightBarrierTripped(lb))
          {
            // a disabled Z2 lightbarrier allows further referencing while the stage is open
            if (lb != eLightBarrier.Z2 || !m_disableLightbarrierZ2)
              tripped.Add(lb);
          }
        }
      }
      return tripped.ToArray();
    }

    bool IsLightBarrierTripped(eLightBarrier LBId)
    {
      SVTMCTelegram ret;
      if (LBId == eLightBarrier.X1)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.LeftLimitSwitch, (byte)eMotorId.X));
      }
      else if (LBId == eLightBarrier.X2)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.RightLimitSwitch, (byte)eMotorId.X));
      }
      else if (LBId == eLightBarrier.Y1)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.LeftLimitSwitch, (byte)eMotorId.Y));
      }
      else if (LBId == eLightBarrier.Y2)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.RightLimitSwitch, (byte)eMotorId.Y));
      }
      else if (LBId == eLightBarrier.Z1)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.LeftLimitSwitch, (byte)eMotorId.Z));
      }
      else if (LBId == eLightBarrier.Z2)
      {
        ret = m_TmcController.Execute(new SVTMCTelegram((byte)eTypeGetProc.AP, (byte)eTypeAxisParameter.RightLimitSwitch, (byte)eMotorId.Z));
      }
      else
      {
        throw new System.Exception("invalid light barrier id: " + LBId);
      }
      return ret.DecodedData == 1;
    }

    #endregion

    #region PrivateTypedef

    private enum eBankId : byte
    {
      Bank2 = 2
    }

    private enum eBusyStatus
    {
      Ready = 0,
      Referencing = 1,
      TrayOpening = 2,
      TrayClosing = 4,
      TrayIsOpen = 8,
      RefTargetBusy = 0x10,
      RefTargetPosReached = 0x20,
    }

    enum eFSM : ulong
    {
      INIT = 0,				// initialisation of controller
      START_REFERENCE,
      REFERENCING_A,
      REFERENCING_B,
      MOVING,
      READY,
      START_OPEN_TRAY,
      TRAY_OPENING,
      TRAY_CLOSING,
      TRAY_OPEN,
      START_CLOSE_TRAY,
      MOTORERROR,
      SHUTDOWN,
      START_REF_TARGET,
      REF_TARGET_MOVING,
      REF_TARGET_POS,
      MOVING_BACKLASH,
    }

    private enum eLightBarrier
    {
      X1 = 0,
      X2 = 1,
      Y1 = 2,
      Y2 = 3,
      Z1 = 4,
      Z2 = 5
    }

    private enum eMotorId : byte
    {
      X = 0,
      Y = 1,
      Z = 2
    }

    private enum eTMCLAppAddr : byte
    {
      Reference = 0,
      TrayOpen = 1,
      TrayClose = 2,
      RefTarget = 3
    }

    private enum eTypeAxisParameter : byte
    {
      GetActualPosition = 1,
      ActualSpeed = 3,
      PositionReached = 8,
      RightLimitSwitch = 10,
      LeftLimitSwitch = 11,
      RightLimitSwitchDisable = 12,
      LeftLimitSwitchDisable = 13,
    }

    private enum eTypeGetGlobalParamBank2
    {
      BusyBits = 0,
      TimeoutBits = 1,
      Version = 3
    }

    private enum eTypeMoveToPosition : byte
    {
      Absolute = 0
    }

    private enum eTypeRunTMCLApp : byte
    {
      FromAddress = 1
    }
    #endregion
  }
}
