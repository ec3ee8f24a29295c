/*
 * Wraps a native capability holding a single value, reading it into one managed object on
 * construction and writing it back into a newly allocated struct on request.
 */
using System;

namespace CYVELIA.LORROLIO
{
    public class CSVCameraCapOneValue: CSVCameraCap
    {
        private void Free()
        {
            
            base.Free();
        }

        private Object m_Value;

        public unsafe CSVCameraCapOneValue(SSVCapOneValue* pCap) : base(&pCap->Base)
        {
            m_Value = Cast(pCap->Value.Data);
        }

        public override unsafe SSVCapBase* CreateCapStruct()
        {
            // No item space is added after the struct: the value is written into the Data field
            // inside the struct itself, unlike the array and enum forms.
            SSVCapOneValue* pCap = (SSVCapOneValue*)AllocCapStruct(sizeof(SSVCapOneValue));
            WriteItem(pCap->Value.Data, m_Value);
            return &pCap->Base;
        }
        
        public override Object Current 
        { 
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override String ToString()
        {
            return base.ToString() + String.Format("Value: {0}\n",m_Value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Free();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }
    }
}
