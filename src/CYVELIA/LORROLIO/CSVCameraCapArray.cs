/*
 * Wraps a native capability that holds a counted array of fixed-size items. The constructor copies
 * each item into a managed object array, and CreateCapStruct serializes that array back into one
 * freshly allocated block. Both directions step through memory with the same item size taken from
 * the base class.
 */
using System;

namespace CYVELIA.LORROLIO
{
    public class CSVCameraCapArray : CSVCameraCap
    {
        private Object[] m_aItems;

        private void Free()
        {

            m_aItems = null;
            base.Free();
        }

        public unsafe CSVCameraCapArray(SSVCapArray* pCap) : base(&pCap->Base)
        {
            uint itemSize = GetItemSizeBytes();
            m_aItems = new Object[pCap->uiNofItems];
            // Items sit next to each other, so item i starts i * itemSize bytes after pItems; for
            // itemSize 4, item 2 is read at offset 8.
            for (uint i = 0; i < pCap->uiNofItems; i++)
                m_aItems[i] = Cast(pCap->pItems + i * itemSize);
        }

        public override unsafe SSVCapBase* CreateCapStruct()
        {
            uint itemSize = GetItemSizeBytes();
            // A null item array produces a block with a count of zero and no item space.
            int nofItems = m_aItems == null ? 0 : m_aItems.Length;
            SSVCapArray* pCap = (SSVCapArray*)AllocCapStruct(sizeof(SSVCapArray) + (int)itemSize * nofItems);
            pCap->uiNofItems = (uint)nofItems;
            // Items are stored directly after the header in the same allocation, so pCap + 1 is
            // the first byte past the header.
            pCap->pItems = (byte*)(pCap + 1);
            for (int i = 0; i < nofItems; i++)
                WriteItem(pCap->pItems + i * itemSize, m_aItems[i]);
            return &pCap->Base;
        }

        public Object[] Items { get { return m_aItems; } }

        public override Object Current 
        {
            get { return m_aItems; }
            set { m_aItems = (Object[])value; }
        }

        public override String ToString()
        {
            String s = base.ToString() + "Items:";
            foreach (Object o in m_aItems)
                s += String.Format(" {0};", o.ToString());

            return s + "\n";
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
            else  base.Dispose(false);
        }
    }
    
}
