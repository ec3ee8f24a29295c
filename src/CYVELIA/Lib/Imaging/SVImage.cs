/*
 * Image holder that exposes its overlay object list for reading and replacement.
 */
namespace CYVELIA.Lib.Imaging
{
    public class SVImage
    {
        private SVGOOList m_GOOs;
        public SVGOOList GOOs { get { return m_GOOs; } set { m_GOOs = value; } }
    }
}
