/*
 * Base for overlay objects that can be shifted by an offset and drawn onto a renderer.
 */
namespace CYVELIA.Lib.Imaging
{
    public abstract class SVGOO
    {
        private int m_GOOID;

        public abstract void Move(float xOffset, float yOffset);

        public abstract void Draw(ISVGOORendering ds);

        public int GOOID { get { return m_GOOID; } }

    }
}
