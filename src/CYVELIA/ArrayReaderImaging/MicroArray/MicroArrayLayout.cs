/*
 * Holds the spot-grid geometry: column and row counts plus centre-to-centre pitch in mm, taken
 * either from fixed defaults or from the "Layout" node of a config file, and written back by Save.
 * The four editable properties carry property-grid editor attributes with up/down ranges. The
 * non-browsable members compute positions, sizes and grids from the current fields on every
 * access, so edits take effect at once.
 */
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.MicroArray
{
    public class MicroArrayLayout
    {
        /// <summary>
        /// Null when built by the parameterless constructor, so Save only works on instances
        /// created from a config file.
        /// </summary>
        private readonly SVXMLConfigFile m_xmlFile;

        private int m_NofSpotsX;
        private int m_NofSpotsY;
        private double m_SpotDistMmX;
        private double m_SpotDistMmY;

        public MicroArrayLayout()
        {
            m_NofSpotsX = 12;
            m_NofSpotsY = 10;
            m_SpotDistMmX = 0.2;
            m_SpotDistMmY = 0.2;
        }

        public MicroArrayLayout(SVXMLConfigFile xmlFile)
        {
            m_xmlFile = xmlFile;

            // XmlPath is a setting on the shared file object, so it must be set before the reads
            // and stays "Layout" afterwards.
            m_xmlFile.XmlPath = "Layout";
            m_xmlFile.Read("NofSpotsX", out m_NofSpotsX);
            m_xmlFile.Read("NofSpotsY", out m_NofSpotsY);
            m_xmlFile.Read("SpotDistMmX", out m_SpotDistMmX);
            m_xmlFile.Read("SpotDistMmY", out m_SpotDistMmY);
        }

        public void Save()
        {
            // Set again rather than relying on the constructor, because the same file object is
            // shared and its path may have been changed since.
            m_xmlFile.XmlPath = "Layout";
            m_xmlFile.Write("NofSpotsX", m_NofSpotsX);
            m_xmlFile.Write("NofSpotsY", m_NofSpotsY);
            m_xmlFile.Write("SpotDistMmX", m_SpotDistMmX);
            m_xmlFile.Write("SpotDistMmY", m_SpotDistMmY);
        }

        [Editor(typeof (SVUpDownEditor), typeof (UITypeEditor))]
        [DisplayName("Number of columns")]
        [Description("The number of spot columns")]
        [SVUpDownUserControl("0", "50", "1")]
        public int NofSpotsX
        {
            get { return m_NofSpotsX; }
            set { m_NofSpotsX = value; }
        }

        [Browsable(false)]
        public SVVec2D SpotDistMm
        {
            get { return new SVVec2D(m_SpotDistMmX, m_SpotDistMmY); }
        }

        [Editor(typeof (SVUpDownEditor), typeof (UITypeEditor))]
        [SVUpDownUserControl("0", "50", "1")]
        [DisplayName("Number of rows")]
        [Description("The number of spot rows")]
        public int NofSpotsY
        {
            get { return m_NofSpotsY; }
            set { m_NofSpotsY = value; }
        }


        [Description("Distance (mm) between a spot-center and its neighbor’s center in horizontal direction")]
        [Editor(typeof (SVUpDownEditor), typeof (UITypeEditor))]
        [SVUpDownUserControl("0", "2", "0.05")]
        [DisplayName("Spot Distance-X (mm)")]
        public double SpotDistMmX
        {
            get { return m_SpotDistMmX; }
            set { m_SpotDistMmX = value; }
        }

        [DisplayName("Spot Distance-Y (mm)")]
        [Description("Distance (mm) between a spot-center and its neighbor’s center in vertical direction")]
        [SVUpDownUserControl("0", "2", "0.05")]
        [Editor(typeof (SVUpDownEditor), typeof (UITypeEditor))]
        public double SpotDistMmY
        {
            get { return m_SpotDistMmY; }
            set { m_SpotDistMmY = value; }
        }
        
        [Browsable(false)]
        [Description("Margin (mm) around the microarray for cropping")]
        public SVVec2D EdgeSizeMm
        {
            // Returns the pitch itself, so the crop margin is one spot distance per axis, the same
            // margin built into BoundRectSizeMm and GetSpotPosMm.
            get { return new SVVec2D(m_SpotDistMmX, m_SpotDistMmY); }
        }

        [Browsable(false)]
        public SVVec2D BoundRectSizeMm
        {
            get
            {
                // Span between the outer centres plus one pitch of margin on each side; the
                // defaults give 11*0.2+0.4 = 2.6 mm by 9*0.2+0.4 = 2.2 mm.
                return new SVVec2D((m_NofSpotsX - 1)*m_SpotDistMmX + 2.0*m_SpotDistMmX,
                                   (m_NofSpotsY - 1)*m_SpotDistMmY + 2.0*m_SpotDistMmY);
            }
        }

        [Browsable(false)]
        public SVVec2D GetSpotPosMm(int id)
        {
            int col, row;
            GetSpotColRow(id, out col, out row);

            var pnt = new SVVec2D(SpotDistMmX, SpotDistMmY);
            // Positions are offset by one pitch from the origin: with the defaults, id 13 is
            // column 1, row 1, at (0.4, 0.4) mm.
            pnt.Scale(col + 1, row + 1);

            return pnt;
        }

        [Browsable(false)]
        public IGridView SpotGrid
        {
            get { return new Grid(NofSpotsX, NofSpotsY, SpotDistMmX, SpotDistMmY); }
        }

        [Browsable(false)]
        public IGridView BoxGrid
        {
            get
            {
                // One more line than spots on each axis, wrapped in a TransformedGrid whose matrix
                // is built from grid.D scaled by -0.5.
                var grid = new Grid(NofSpotsX + 1, NofSpotsY + 1, SpotDistMmX, SpotDistMmY);

                return new TransformedGrid(grid, new SVMatrix2D(grid.D*-0.5));
            }
        }

        private void GetSpotColRow(int id, out int col, out int row)
        {
            // Row-major split of the id; a NofSpotsX of zero, which the editor range permits,
            // throws DivideByZeroException, and ids past the last spot yield a row beyond
            // NofSpotsY without any check.
            col = id%m_NofSpotsX;
            row = id/m_NofSpotsX;
        }
    }
}
