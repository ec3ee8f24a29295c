/*
 * Holds a range capability as boxed values. The constructor turns each native item into an object
 * via Cast. CreateCapStruct allocates a native SSVCapRange, writes all five values back via
 * WriteItem and returns a pointer to its base part. Only Current can be changed from outside.
 */
using System;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// Capability with a numeric value inside a range (minimum, maximum, step) and a default.
    /// </summary>
    public class CSVCameraCapRange : CSVCameraCap
    {
        private Object m_Min;
        private Object m_Max;
        private Object m_Step;
        private Object m_Default;
        private Object m_Current;

        public unsafe CSVCameraCapRange(SSVCapRange* pCap) : base(&pCap->Base)
        {
            m_Min = Cast(pCap->Min.Data);
            m_Max = Cast(pCap->Max.Data);
            m_Step = Cast(pCap->Step.Data);
            m_Default = Cast(pCap->Default.Data);
            m_Current = Cast(pCap->Current.Data);
        }

        public Object Min { get { return m_Min; } }
        public Object Max { get { return m_Max; } }
        public Object Step { get { return m_Step; } }
        public Object Default { get { return m_Default; } }

        public override Object Current
        {
            get { return m_Current; }
            // There is no type or range check here; the object is handed unchanged to WriteItem
            // when the struct is built.
            set { m_Current = value; }
        }

        public override unsafe SSVCapBase* CreateCapStruct()
        {
            SSVCapRange* pCap = (SSVCapRange*)AllocCapStruct(sizeof(SSVCapRange));
            WriteItem(pCap->Min.Data, m_Min);
            WriteItem(pCap->Max.Data, m_Max);
            WriteItem(pCap->Step.Data, m_Step);
            WriteItem(pCap->Default.Data, m_Default);
            WriteItem(pCap->Current.Data, m_Current);
            return &pCap->Base;
        }

        public override String ToString()
        {
            return base.ToString() + String.Format("CurValue: {0}\nMin: {1}\nMax: {2}\nStep: {3}\nDefault: {4}\n",
                m_Current, m_Min, m_Max, m_Step, m_Default);
        }
    }
}
