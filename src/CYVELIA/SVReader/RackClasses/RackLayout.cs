/*
 * Describes the grid that scan areas are laid out on: the count per axis, the center-to-center
 * spacing, the X, Y and Z offsets, the area shape and its size (a diameter for circles, X and Y
 * sizes otherwise). It is filled from the "Layout" node of a config file, whose keys use "Well"
 * names, and Save writes the same keys back, so a file round-trips. The properties carry editor
 * attributes for a property grid, and setting AreaType uses reflection to switch which size
 * properties are browsable. No setter checks its value; Rack enforces the counts and the overlap
 * when it validates.
 */
using System.ComponentModel;
using System.Reflection;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.RackClasses
{
    public class RackLayout
    {
        #region fields

        private int m_NofAreasX;
        private int m_NofAreasY;

        private double m_AreaDistXMm; // center to center
        private double m_AreaDistYMm;

        private double m_AreaDiameterMm;

        private double m_OffsetXMm;
        private double m_OffsetYMm;

        private double m_OffsetZMm;

        private AreaTypeEnum m_AreaType;

        private double m_AreaSizeXMm;
        private double m_AreaSizeYMm;

        #endregion fields

        #region constructors

        /// <summary>
        /// Defaults are no areas, 1 mm spacing and sizes, a 5 mm circle and zero offsets. With zero
        /// areas, Rack's check throws until the counts are set.
        /// </summary>
        public RackLayout()
        {
            m_NofAreasX = 0;
            m_NofAreasY = 0;
            m_AreaDistXMm = 1.0;
            m_AreaDistYMm = 1.0;
            m_AreaDiameterMm = 5.0;
            m_OffsetXMm = 0.0;
            m_OffsetYMm = 0.0;
            m_OffsetZMm = 0.0;

            m_AreaType = AreaTypeEnum.Circle;

            m_AreaSizeXMm = 1.0;
            m_AreaSizeYMm = 1.0;
        }

        /// <summary>
        /// Starts from the defaults, then reads the Layout node; the size reads and the type read
        /// pass the current default values along.
        /// </summary>
        public RackLayout(SVXMLConfigFile xmlFile) : this()
        {
            xmlFile.XmlPath = "Layout";
            xmlFile.Read("OffsetXMm", out m_OffsetXMm);
            xmlFile.Read("OffsetYMm", out m_OffsetYMm);
            xmlFile.Read("OffsetZMm", out m_OffsetZMm, 0.0);
            xmlFile.Read("NofWellsX", out m_NofAreasX);
            xmlFile.Read("NofWellsY", out m_NofAreasY);
            xmlFile.Read("WellDistXMm", out m_AreaDistXMm);
            xmlFile.Read("WellDistYMm", out m_AreaDistYMm);
            xmlFile.Read("WellDiameterMm", out m_AreaDiameterMm);
            xmlFile.Read("WellSizeXMm", out m_AreaSizeXMm, m_AreaSizeXMm);
            xmlFile.Read("WellSizeYMm", out m_AreaSizeYMm, m_AreaSizeYMm);

            xmlFile.Read("WellType", out m_AreaType, m_AreaType);
            // Assigning through the property rather than the field runs the setter, so the
            // browsable flags match the loaded area type.
            AreaType = m_AreaType;
        }

        #endregion constructors

        #region members

        public void Save(SVXMLConfigFile xmlFile)
        {
            xmlFile.XmlPath = "Layout";
            xmlFile.Write("OffsetXMm", m_OffsetXMm);
            xmlFile.Write("OffsetYMm", m_OffsetYMm);
            xmlFile.Write("OffsetZMm", m_OffsetZMm);
            xmlFile.Write("NofWellsX", m_NofAreasX);
            xmlFile.Write("NofWellsY", m_NofAreasY);
            xmlFile.Write("WellDistXMm", m_AreaDistXMm);
            xmlFile.Write("WellDistYMm", m_AreaDistYMm);
            xmlFile.Write("WellDiameterMm", m_AreaDiameterMm);
            xmlFile.Write("WellSizeXMm", m_AreaSizeXMm);
            xmlFile.Write("WellSizeYMm", m_AreaSizeYMm);

            xmlFile.Write("WellType", m_AreaType);
        }

        #endregion members

        #region properties

        /// <summary>
        /// Rack rejects fewer than 1 or more than 100 areas per axis when it validates.
        /// </summary>
        [SVUpDownUserControl("0", "1000", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int NofAreasX
        {
            get { return m_NofAreasX; }
            set { m_NofAreasX = value; }
        }

        [SVUpDownUserControl("0", "1000", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int NofAreasY
        {
            get { return m_NofAreasY; }
            set { m_NofAreasY = value; }
        }

        [SVUpDownUserControl("0", "100", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double OffsetXMm
        {
            get { return m_OffsetXMm; }
            set { m_OffsetXMm = value; }
        }

        [SVUpDownUserControl("0", "100", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double OffsetYMm
        {
            get { return m_OffsetYMm; }
            set { m_OffsetYMm = value; }
        }
        
        [Browsable(true)]
        [SVUpDownUserControl("0", "20", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double OffsetZMm
        {
            get { return m_OffsetZMm; }
            set { m_OffsetZMm = value; }
        }

        /// <summary>
        /// Center-to-center distance; Rack reports an overlap when it is smaller than the area size
        /// and the axis has more than one area.
        /// </summary>
        [SVUpDownUserControl("0", "50", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double AreaDistXMm
        {
            get { return m_AreaDistXMm; }
            set { m_AreaDistXMm = value; }
        }

        [SVUpDownUserControl("0", "50", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double AreaDistYMm
        {
            get { return m_AreaDistYMm; }
            set { m_AreaDistYMm = value; }
        }

        /// <summary>
        /// Read-only in the editor; whether it is shown at all is switched by AreaType.
        /// </summary>
        [SVUpDownUserControl("5", "5", "1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double AreaDiameterMm
        {
            get { return m_AreaDiameterMm; }
            set { m_AreaDiameterMm = value; }
        }
        
        [Browsable(true)]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [SVUpDownUserControl("0", "110", "1")]
        public double AreaSizeXMm
        {
            get { return m_AreaSizeXMm; }
            set { m_AreaSizeXMm = value; }
        }

        [Browsable(true)]
        [SVUpDownUserControl("0", "70", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double AreaSizeYMm
        {
            get { return m_AreaSizeYMm; }
            set { m_AreaSizeYMm = value; }
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid reload every property after a change, so the
        /// visibility switch below shows at once.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public AreaTypeEnum AreaType
        {
            get { return m_AreaType; }
            set
            {
                m_AreaType = value;

                // The flag is changed on the attribute from the type's property descriptors, not
                // on this instance. The diameter is shown for every type except Rectangle.
                var p = TypeDescriptor.GetProperties(GetType())["AreaDiameterMm"];
                var attrib = (BrowsableAttribute) p.Attributes[typeof (BrowsableAttribute)];
                var bField = BrowsableField(attrib);
                bField.SetValue(attrib, !(m_AreaType == AreaTypeEnum.Rectangle));

                // The X and Y sizes are shown for every type except Circle, so Pose shows the
                // diameter and both sizes.
                p = TypeDescriptor.GetProperties(GetType())["AreaSizeXMm"];
                attrib = (BrowsableAttribute) p.Attributes[typeof (BrowsableAttribute)];
                bField = BrowsableField(attrib);
                bField.SetValue(attrib, !(m_AreaType == AreaTypeEnum.Circle));

                p = TypeDescriptor.GetProperties(GetType())["AreaSizeYMm"];
                attrib = (BrowsableAttribute) p.Attributes[typeof (BrowsableAttribute)];
                bField = BrowsableField(attrib);
                bField.SetValue(attrib, !(m_AreaType == AreaTypeEnum.Circle));
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// The attribute's value field: "browsable" in .NET, the auto-property's backing field in Mono.
        /// </summary>
        private static FieldInfo BrowsableField(BrowsableAttribute attrib)
        {
            // Returns null when the attribute type has neither field.
            return attrib.GetType().GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance)
                ?? attrib.GetType().GetField("<Browsable>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>
        /// Row letter counted from 'A', e.g. 2 gives "C".
        /// </summary>
        public string GetRowName(int row)
        {
            return ((char) ('A' + row)).ToString();
        }

        /// <summary>
        /// 1-based and unpadded, e.g. 0 gives "1", while Rack's area IDs pad the column to its
        /// digit count.
        /// </summary>
        public string GetColumnName(int col)
        {
            return (col + 1).ToString();
        }

        #endregion methods

        #region enums

        /// <summary>
        /// Rack only treats Circle specially; Rectangle and Pose both use the X and Y sizes.
        /// </summary>
        public enum AreaTypeEnum
        {
            Circle,
            Rectangle,
            Pose
        };

        #endregion enums
    }
}
