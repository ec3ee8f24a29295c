/*
 * Reads and writes three per-axis settings stored in the TMC controller EEPROM, converting between
 * millimetres and motor microsteps. The constructor binds each logical parameter to the EEPROM
 * register of its axis. GetParameter reads a raw microstep count and scales it to millimetres with
 * the axis resolution. SetParameter scales millimetres back to a rounded microstep count before
 * writing.
 */
using System.Collections.Generic;
using Valrarix.Devices.Components;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    public class TmcAxis
    {
        public enum AxesParam
        {
            TRAY_OPEN_POS = 0,
            REF_TARGET_POS = 1,
            REF_OFFSET = 2
        }
        /// <summary>
        /// Resolution in millimetres per microstep; every conversion in this class multiplies or
        /// divides by it.
        /// </summary>
        private AxesControl.eAxis m_Axis;
        private readonly TmcController m_TmcController;
        private readonly double m_ResMmPerUStep;
        private readonly Dictionary<AxesParam, TmcEepromMap.EepromReg> m_ParamMap = new Dictionary<AxesParam, TmcEepromMap.EepromReg>();

        public TmcAxis(AxesControl.eAxis Axis, TmcController TmcController, double ResMmPerUStep)
        {
            m_Axis = Axis;
            m_TmcController = TmcController;
            m_ResMmPerUStep = ResMmPerUStep;
            // An axis other than X, Y or Z leaves the map empty, so GetParameter and SetParameter
            // then throw KeyNotFoundException from the dictionary lookup.
            switch (Axis)
            {
                case AxesControl.eAxis.X:
                    m_ParamMap.Add(AxesParam.TRAY_OPEN_POS, TmcEepromMap.EepromReg.XOPEN);
                    m_ParamMap.Add(AxesParam.REF_OFFSET, TmcEepromMap.EepromReg.XTRIMMER);
                    m_ParamMap.Add(AxesParam.REF_TARGET_POS, TmcEepromMap.EepromReg.XMAGNET);
                    break;
                case AxesControl.eAxis.Y:
                    m_ParamMap.Add(AxesParam.TRAY_OPEN_POS, TmcEepromMap.EepromReg.YOPEN);
                    m_ParamMap.Add(AxesParam.REF_OFFSET, TmcEepromMap.EepromReg.YTRIMMER);
                    m_ParamMap.Add(AxesParam.REF_TARGET_POS, TmcEepromMap.EepromReg.YMAGNET);
                    break;
                case AxesControl.eAxis.Z:
                    m_ParamMap.Add(AxesParam.TRAY_OPEN_POS, TmcEepromMap.EepromReg.ZOPEN);
                    m_ParamMap.Add(AxesParam.REF_OFFSET, TmcEepromMap.EepromReg.ZTRIMMER);
                    m_ParamMap.Add(AxesParam.REF_TARGET_POS, TmcEepromMap.EepromReg.ZMAGNET);
                    break;
            }
        }

        public double GetParameter(AxesParam parameter)
        {
            // The register enum value, cast to byte, is passed as the EEPROM address.
            var val_usteps = m_TmcController.ReadDataFromEEProm((byte)m_ParamMap[parameter]);
            return val_usteps * m_ResMmPerUStep;
        }

        public void SetParameter(AxesParam parameter, double value_mm)
        {
            // Adding 0.5 before the truncating cast rounds positive values to the nearest step:
            // 0.5011 mm at 0.002 mm/µstep gives 250.55 + 0.5 = 251.05, which is written as 251.
            var val_usteps = (int)(value_mm / m_ResMmPerUStep + 0.5);
            m_TmcController.WriteDataToEEProm((byte)m_ParamMap[parameter], val_usteps);
        }
    }
}
