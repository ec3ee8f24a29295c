using System;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// Capability holding the sensor region of interest; Current is an SSVRect, Max the full sensor.
    /// </summary>
    public class CSVCameraCapROI : CSVCameraCap
    {
        private SSVRect m_Current;
        private SSVRect m_Max;

        public unsafe CSVCameraCapROI(SSVCapROI* pCap) : base(&pCap->Base)
        {
            m_Current = pCap->Current;
            m_Max = pCap->Max;
        }

        public SSVRect Max { get { return m_Max; } }

        public override Object Current
        {
            get { return m_Current; }
            // The cast throws InvalidCastException unless the value is an SSVRect.
            set { m_Current = (SSVRect)value; }
        }

        public override unsafe SSVCapBase* CreateCapStruct()
        {
            SSVCapROI* pCap = (SSVCapROI*)AllocCapStruct(sizeof(SSVCapROI));
            pCap->Current = m_Current;
            pCap->Max = m_Max;
            return &pCap->Base;
        }

        public override String ToString()
        {
            return base.ToString() + String.Format("CurValue: {0}\nMax: {1}\n", m_Current, m_Max);
        }
    }
}
