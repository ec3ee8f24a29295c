/*
 * Holds two background-plate settings, a create/use flag and a Black or White color, and loads
 * them from or saves them to an XML config file under the "DigitalPlate" path. Save writes the
 * same two keys that the XML constructor reads. The flag is exposed both as a plain bool and as a
 * Yes/No value for display.
 */
namespace CYVELIA.SVReader
{
    /// <summary>
    /// Plate for backgnd illumination.
    /// </summary>
    public class DigitalPlate
    {
        /// <summary>
        /// Indicages: Create and use it or not.
        /// </summary>
        private bool         m_Create;
        public DigitalPlate()
        {
            m_Create = true;
            m_BkgndColor = BkgndColorEnum.Black;
        }

        public DigitalPlate(SVLib.SVXMLConfigFile xmlFile)
            :this()
        {
            // The chained default constructor set the flag to true, so this line resets it to
            // false before Read, making false the value passed as Read's last argument here.
            m_Create = false;
            m_BkgndColor = BkgndColorEnum.Black;
            // Setting XmlPath changes the caller's file object, and it must happen before the keys
            // below are read.
            xmlFile.XmlPath = "DigitalPlate";
            xmlFile.Read<bool>("Create", out m_Create, m_Create);
            xmlFile.Read<BkgndColorEnum>("BkgndColor", out m_BkgndColor, m_BkgndColor);
        }

        public void Save(SVLib.SVXMLConfigFile xmlFile)
        {
            xmlFile.XmlPath = "DigitalPlate";
            xmlFile.Write<bool>("Create", m_Create);
            xmlFile.Write<BkgndColorEnum>("BkgndColor", m_BkgndColor);
        }

        /// <summary>
        /// The attribute hides this bool from property grids, which show CreateDisplay in its
        /// place.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        /// <summary>
        /// State: Create and use it or not.
        /// </summary>
        public bool Create
        {
            set { m_Create = value; }
            get { return m_Create; }
        }

        [System.ComponentModel.DisplayName("Create")]
        /// <summary>
        /// State: Create and use it or not.
        /// </summary>
        public SVCARCommon.eActive CreateDisplay
        {
            // Only eActive.Yes turns the flag on; any other value turns it off.
            set { m_Create = (value == SVCARCommon.eActive.Yes) ? true : false; }
            get
            {
                if (m_Create == false)
                {
                    return SVCARCommon.eActive.No;
                }
                else
                {
                    return SVCARCommon.eActive.Yes;
                }
            }
        }

        public enum BkgndColorEnum
        {
            Black,
            White,
        }
        private BkgndColorEnum m_BkgndColor;
        public BkgndColorEnum BkgndColor
        {
            set { m_BkgndColor = value; }
            get { return m_BkgndColor; }
        }
    }
}
