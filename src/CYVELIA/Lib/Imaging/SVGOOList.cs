/*
 * Composite overlay object that holds child SVGOO objects. It forwards Move and Draw to each child
 * in list order, so later children are drawn after earlier ones.
 */
using System.Collections.Generic;

namespace CYVELIA.Lib.Imaging
{
    public class SVGOOList : SVGOO
    {
        // member variables:
        protected List<SVGOO> m_GOOList = new List<SVGOO>();

        // constructors:
        public SVGOOList()
        {
        }
        
        public override void Move(float xOffset, float yOffset)
        {
            for (int i = 0; i < m_GOOList.Count; i++)
            {
                m_GOOList[i].Move(xOffset, yOffset);
            }
        }
        public override void Draw(ISVGOORendering ds)
        {
            for (int i = 0; i < m_GOOList.Count; i++)
            {
                m_GOOList[i].Draw(ds);
            }
        }
        
                // member functions:
        private int Add(SVGOO newGOO)
        {
            m_GOOList.Add(newGOO);
            // Returns the added object's own GOOID. Duplicates are not checked, so the same object
            // can be listed twice.
            return newGOO.GOOID;
        }
        /// <summary>
        /// Removes only the first child whose GOOID matches and then stops. Nothing changes when no
        /// child matches.
        /// </summary>
        private void Remove(int GOOID)
        {
            for (int i = 0; i < m_GOOList.Count; i++)
            {
                if (m_GOOList[i].GOOID == GOOID)
                {
                    m_GOOList.RemoveAt(i);
                    return;
                }
            }
        }
        private void Clear()
        {
            m_GOOList.Clear();
        }
    }
}
