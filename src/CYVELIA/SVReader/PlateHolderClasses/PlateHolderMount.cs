/*
 * Holds one mount slot of a plate holder: its 1-based ID, its rectangle in millimetres and the
 * rotate config passed in by the holder. Scan areas read the rectangle and rotate mode from it to
 * place positions.
 */
using System.Drawing;

namespace CYVELIA.SVReader.PlateHolderClasses
{
    public class PlateHolderMount
    {
        private int m_id;
        private RectangleF m_mountRegion;
        private readonly AlgoRotateConfig m_rotateConfig;

        public PlateHolderMount(int id, RectangleF mountArea, AlgoRotateConfig rotateConfig)
        {
            m_id = id;
            m_mountRegion = mountArea;
            m_rotateConfig = rotateConfig;
        }

        public int ID => m_id;
        public RectangleF Region => m_mountRegion;
        public AlgoRotateConfig RotateConfig => m_rotateConfig;
    }
}
