/*
 * Wraps a native enumeration capability: a list of fixed-size allowed values plus the indexes of
 * the default and current choices. The constructor copies the items and both indexes out of the
 * native struct. CreateCapStruct writes them back into a single block, with the items placed right
 * after the header. The current choice is held as an index, so the Current setter finds it by
 * value while CurrentIdx sets it by position.
 */
using System;

namespace CYVELIA.LORROLIO
{
    public class CSVCameraCapEnum : CSVCameraCap
    {
        protected UInt32 m_uiDefaultIdx;
        protected UInt32 m_uiCurrentIdx;

        protected Object[] m_aItems;

        public unsafe CSVCameraCapEnum(SSVCapEnum* pCap) : base(&pCap->Base)
        {
            uint itemSize = GetItemSizeBytes();
            m_aItems = new Object[pCap->uiNofItems];
            for (uint i = 0; i < pCap->uiNofItems; i++)
                m_aItems[i] = Cast(pCap->pItems + i * itemSize);
            m_uiDefaultIdx = pCap->uiDefaultIdx;
            m_uiCurrentIdx = pCap->uiCurrentIdx;
        }

        public override unsafe SSVCapBase* CreateCapStruct()
        {
            uint itemSize = GetItemSizeBytes();
            // The block size is the header plus one itemSize slot per item; three 2-byte items
            // need sizeof(SSVCapEnum) + 6 bytes.
            SSVCapEnum* pCap = (SSVCapEnum*)AllocCapStruct(sizeof(SSVCapEnum) + (int)itemSize * m_aItems.Length);
            pCap->uiNofItems = (uint)m_aItems.Length;
            pCap->uiDefaultIdx = m_uiDefaultIdx;
            pCap->uiCurrentIdx = m_uiCurrentIdx;
            pCap->pItems = (byte*)(pCap + 1);
            for (int i = 0; i < m_aItems.Length; i++)
                WriteItem(pCap->pItems + i * itemSize, m_aItems[i]);
            return &pCap->Base;
        }

        private void Free()
        {
               m_aItems = null;
               base.Free(); 
        }

        public override Object Current 
        { 
            get { return m_aItems[m_uiCurrentIdx]; }
            set  
            {
                // Each stored item is compared with Equals, and the loop keeps going after a
                // match, so when several items equal value the last index wins; with no match the
                // index stays unchanged and the error is thrown.
                Boolean bFound = false;
                for (int i = 0; i < m_aItems.Length; i++)
                {
                    if (m_aItems[i].Equals(value))
                    {
                        m_uiCurrentIdx = (UInt32)i;
                        bFound = true;
                    }
                }

                if (!bFound)
                    throw new CSVException(-520007, CSVUtils.FormatErrorString(-520007));
            }
        }

        public Object Default { get { return m_aItems[m_uiDefaultIdx]; } }
        public UInt32 DefaultIdx { get { return m_uiDefaultIdx; } }
        public UInt32 CurrentIdx 
        { 
            get { return m_uiCurrentIdx; }
            set 
            {
                // Only positions 0 to Length - 1 are accepted; with four items, 4 is rejected.
                if (value >= m_aItems.Length)
                    throw new CSVException(-520007, CSVUtils.FormatErrorString(-520007));
                
                m_uiCurrentIdx = value;
            }
        }

        public Object[] Items { get { return m_aItems; } }

        public override String ToString()
        {
            String s = base.ToString();
            s += String.Format("CurValue: {0}\nDefaultValue: {1}\n", Current, m_aItems[m_uiDefaultIdx]);
            s += "Items:";
            foreach(Object o in m_aItems)
                s += String.Format(" {0};",o.ToString());

            return s +"\n";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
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
