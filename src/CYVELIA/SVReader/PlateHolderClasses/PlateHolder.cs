/*
 * Describes a plate holder as a grid of rectangular mounts on the stage, read from and written to
 * the "Layout" section of a "PlateHolder" XML config file. The named constructor first applies the
 * default constructor's values, then reads offset, mount count, spacing and size, loads a rotate
 * config from the same file and builds the mount list from those numbers. Only the named
 * constructor builds mounts, so the parameterless constructor leaves Mounts null. Save writes the
 * layout numbers and rotate config back but not the name.
 */
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.SVLib;
using CYVELIA.SVReader;

namespace CYVELIA.SVReader.PlateHolderClasses
{
    public class PlateHolder
    {
        #region Member Variables
        private readonly string m_name;
        private double m_OffsetXMm;
        private double m_OffsetYMm;
        private int m_NofMountsX;
        private int m_NofMountsY;
        private double m_MountDistXMm;
        private double m_MountDistYMm;
        private double m_MountSizeXMm;
        private double m_MountSizeYMm;

        private AlgoRotateConfig m_rotateConfig;

        private IEnumerable<PlateHolderMount> m_mounts;
        #endregion
        #region Constructors
        public PlateHolder()
        {
            m_OffsetXMm = 0.0;
            m_OffsetYMm = 0.0;
            m_NofMountsX = 1;
            m_NofMountsY = 1;
            m_MountDistXMm = 1.0;
            m_MountDistYMm = 1.0;
            m_MountSizeXMm = 1.0;
            m_MountSizeYMm = 1.0;
            m_rotateConfig = new AlgoRotateConfig();

        }

        /// <summary>
        /// Chains to the default constructor so the rotate config and layout numbers have values
        /// before the file is read.
        /// </summary>
        public PlateHolder(string plateHolderName, string configFilePath)  : this()
        {
            m_name = plateHolderName;

            SVXMLConfigFile xmlFile = new SVXMLConfigFile(configFilePath, "PlateHolder");
            xmlFile.XmlPath = "Layout";

            xmlFile.Read("OffsetXMm",  out m_OffsetXMm);
            xmlFile.Read("OffsetYMm", out m_OffsetYMm);
            xmlFile.Read("NofMountsX", out m_NofMountsX);
            xmlFile.Read("NofMountsY", out m_NofMountsY);
            xmlFile.Read("MountDistXMm", out m_MountDistXMm);
            xmlFile.Read("MountDistYMm", out m_MountDistYMm);
            xmlFile.Read("MountSizeXMm", out m_MountSizeXMm);
            xmlFile.Read("MountSizeYMm", out m_MountSizeYMm);

            // Builds the rotate config from the same file object after the layout reads, so mounts
            // created next carry it.
            m_rotateConfig = new AlgoRotateConfig(xmlFile);
            CreateMounts();
        }

        public void Save(string configFilePath)
        {
            SVXMLConfigFile xmlFile = new SVXMLConfigFile(configFilePath, "PlateHolder", true);
            xmlFile.XmlPath = "Layout";

            xmlFile.Write("OffsetXMm", m_OffsetXMm);
            xmlFile.Write("OffsetYMm", m_OffsetYMm);
            xmlFile.Write("NofMountsX", m_NofMountsX);
            xmlFile.Write("NofMountsY", m_NofMountsY);
            xmlFile.Write("MountDistXMm", m_MountDistXMm);
            xmlFile.Write("MountDistYMm", m_MountDistYMm);
            xmlFile.Write("MountSizeXMm", m_MountSizeXMm);
            xmlFile.Write("MountSizeYMm", m_MountSizeYMm);

            m_rotateConfig.Save(xmlFile);

        }

        /// <summary>
        /// Builds mounts row by row, with X varying fastest inside each row, and numbers them from
        /// 1. With 2×2 mounts, a spacing of 30 mm and an offset of 5 mm, mount 1 is at (5,5), 2 at
        /// (35,5), 3 at (5,35) and 4 at (35,35), each sized MountSizeXMm by MountSizeYMm. Every
        /// mount gets the holder's rotate config.
        /// </summary>
        private void CreateMounts()
        {
            m_mounts = null;

            var list = new List<PlateHolderMount>();
            var mountSize = new SizeF((float)m_MountSizeXMm, (float)m_MountSizeYMm);

            var id = 1;
            for (int row = 0; row < m_NofMountsY; row++)
            {
                for (int col = 0; col < m_NofMountsX; col++)
                {
                    var mountPos = new PointF((float)(col * m_MountDistXMm + m_OffsetXMm), (float)(row * m_MountDistYMm + m_OffsetYMm));
                    var mountArea = new RectangleF(mountPos,mountSize);
                    list.Add(new PlateHolderMount(id++, mountArea, m_rotateConfig));
                }
            }
            m_mounts = list;
        }
        #endregion

        #region Properties
        public string Name => m_name;
        /// <summary>
        /// The mount counts are stored as int but exposed as double.
        /// </summary>
        public double NofMountsX => m_NofMountsX;
        public double NofMountsY => m_NofMountsY;
        public double MountDistXMm => m_MountDistXMm;

        public double MountDistYMm => m_MountDistYMm;

        public double MountSizeXMm => m_MountSizeXMm;
        public double MountSizeYMm => m_MountSizeYMm;
        /// <summary>
        /// Fixed outer size of 129 × 85 mm, not read from the config file.
        /// </summary>
        public double PlateholderSizeXMm => 129.0;
        public double PlateholderSizeYMm => 85.0;

        public IEnumerable<PlateHolderMount> Mounts => m_mounts;
        public AlgoRotateConfig RotateConfig => m_rotateConfig;
        #endregion
    }
}
