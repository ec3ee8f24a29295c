/*
 * Loads a chip reference pattern of circle and rectangle markers from an XML configuration file,
 * checks image blobs against each marker, and writes the pattern back. The main constructor reads
 * several groups in turn: the array-to-pattern relation (offset, scale, rotation), the reference
 * point offset, the marker type, the per-shape-type tolerances and then one node per shape. The
 * shapes are then reordered greedily so that each next one has the largest summed distance to
 * those already placed. The configuration file's current XmlPath is state shared by every read and
 * write, so each step sets it first. The ordered shapes are kept both in a plain list and in a
 * ShapeCollection, which presents them to a property grid through a custom type descriptor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Xml;
using CYVELIA.Imaging;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging.MicroArray
{
    /// <summary>
    /// This class holds the definition of the MicroArray reference pattern.
    /// A pattern is a collection of rectangles and/or circles. 
    /// The pattern is defined in units of mm for the chip.
    /// 
    /// The references are ordered so that each next one has the largest combined distance
    /// to the ones placed before it.
    /// </summary>

    [TypeDescriptionProvider(typeof(MicroArrayRefPatternTypeDescriptionProvider))]
    public class MicroArrayRefPattern2
    {

        /// <summary>
        /// Marker type read from the Features node in the constructor, with DARK as the default
        /// when the value is absent.
        /// </summary>
        public enum Markers { DARK, BRIGHT, Pattern2 };

        #region Public Types

        /// <summary>
        /// The enum names also serve as XML node names: tolerance sections are found under
        /// "&lt;tolerances path&gt;/OUTLINE", "/CIRCLE" and "/RECT" through the enum's string form,
        /// so renaming a member changes which node is read.
        /// </summary>
        public enum ShapeType
        {
            OUTLINE,
            CIRCLE,
            /// <summary>
            /// An EnumConverter leaves members marked non-browsable out of its standard values, so
            /// RECT is not offered in a property grid drop-down, although rectangles are still
            /// created and loaded.
            /// </summary>
            [Browsable(false)]
            RECT
        }

        /// <summary>
        /// Converter for the member shape object ('Reference position X' and 'Reference position Y' and / or 
        /// 'Reference position DX' and 'Reference position DY', ect...)
        /// </summary>
        internal class ShapeConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Gives each shape an empty summary string in the property grid; its values appear
            /// only when the row is expanded. Other conversions go to the expandable base
            /// converter.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                if (destType == typeof(string) && value is Shape)
                {
                    var shapeObj = (Shape)value;
                    var propDescr = (ShapeCollection.ShapeCollectionPropertyDescriptor)context.PropertyDescriptor;
                    return "";
                }
                else
                    return base.ConvertTo(context, culture, value, destType);
            }
        }

        /// <summary>
        /// Converter for the Shape collection object (i.e. the background node of 'Reference position X' and 'Reference position Y' and / or 
        /// 'Reference position DX' and 'Reference position DY', ect...)
        /// </summary>
        internal class ShapeCollectionConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                if (destType == typeof(string) && value is ShapeCollection)
                {
                    // Fixed caption shown on the collapsed "Reference Pattern" row instead of a
                    // type name.
                    return "Reference Pattern Shapes";
                }
                else
                    return base.ConvertTo(context, culture, value, destType);
            }
        }

        /// <summary>
        /// Typed wrapper over CollectionBase that also acts as its own type descriptor, so a
        /// property grid shows one expandable sub-row per shape instead of the collection's real
        /// properties. The outer class fills it in the same order as the ordered shape list.
        /// </summary>
        public class ShapeCollection : CollectionBase, ICustomTypeDescriptor
        {
            public void Add(Shape shape)
            {
                List.Add(shape);
            }
            public void Remove(Shape shape)
            {
                List.Remove(shape);
            }
            public void Clear()
            {
                List.Clear();
            }

            /// <summary>
            /// Read-only typed indexer; items are added only through Add, and the collection is
            /// refilled by the outer class whenever the order is rebuilt.
            /// </summary>
            public Shape this[int index]
            {
                get
                {
                    return (Shape)List[index];
                }
            }

            #region ICustomTypeDescriptor impl

            public String GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            public AttributeCollection GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }

            public String GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            public TypeConverter GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            public EventDescriptor GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            public PropertyDescriptor GetDefaultProperty()
            {
                return TypeDescriptor.GetDefaultProperty(this, true);
            }

            public object GetEditor(Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            public EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            public EventDescriptorCollection GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            /// <summary>
            /// Every synthetic per-item descriptor belongs to this collection, so the collection
            /// itself is the owner handed back to the grid.
            /// </summary>
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }

            /// <summary>
            /// The attribute filter is ignored, so the grid always gets one entry per item,
            /// whatever attributes it asks for.
            /// </summary>
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }

            /// <summary>
            /// Builds a fresh descriptor set on each call, one per current item, named "#0", "#1"
            /// and so on. Because it is rebuilt every time, adding or removing shapes shows up the
            /// next time the grid asks for properties.
            /// </summary>
            public PropertyDescriptorCollection GetProperties()
            {
                // Create a collection object to hold property descriptors
                PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);


                for (int i = 0; i < List.Count; i++)
                {
                    // Create a property descriptor for the item and add to the property descriptor collection
                    ShapeCollectionPropertyDescriptor pd = new ShapeCollectionPropertyDescriptor(this,
                                                                                                 i);
                    pdc.Add(pd);
                }
                // return the property descriptor collection
                return pdc;

            }

            /// <summary>
            /// Descriptor for one slot of the collection, addressed by position rather than by a
            /// reference to the shape. After a reorder the same index can therefore point at a
            /// different shape.
            /// </summary>
            public class ShapeCollectionPropertyDescriptor : PropertyDescriptor
            {

                private ShapeCollection collection;
                /// <summary>
                /// Position in the collection; each member reading the item checks it against the
                /// current count first.
                /// </summary>
                private int index = -1;

                /// <summary>
                /// The base name "#&lt;index&gt;" matches Name, so the grid sees a stable, unique
                /// key per slot.
                /// </summary>
                public ShapeCollectionPropertyDescriptor(ShapeCollection coll, int idx)
                    : base("#" + idx.ToString(), null)
                {
                    collection = coll;
                    index = idx;
                }

                public override AttributeCollection Attributes
                {
                    get
                    {
                        return new AttributeCollection(null);
                    }
                }

                public override bool CanResetValue(object component) {
                    return true;
                }
                public override Type ComponentType
                {
                    get
                    {
                        return this.collection.GetType();
                    }
                }
                public override string DisplayName
                {
                    get
                    {
                        
                        // Gives "Reference Marker-<index>" while the index is still inside the
                        // collection, e.g. "Reference Marker-2" for the third shape, and an empty
                        // string once the collection has shrunk below it.
                        if (collection.Count > 0 && index < collection.Count)
                            {
                                var x = collection[index];
                                return "Reference Marker-" + index.ToString();
                            }
                        else
                            return "";
                    }
                }

                public override string Description
                {
                    get
                    {   
                 
                    if (collection.Count > 0 && index < collection.Count)
                            {
                                var x = collection[index];
                                return "Reference Marker-" + index.ToString();
                            }
                        else
                            return "";
                    }
                }

                /// <summary>
                /// Returns the shape object itself. The casts by Type do not change what is
                /// returned, and an index past the end yields null.
                /// </summary>
                public override object GetValue(object component)
                {
                    if (collection.Count > 0 && index < collection.Count)
                    {
                        var shape = collection[index];
                        if (shape.Type == ShapeType.CIRCLE)
                            return shape as ShapeCircle;
                        else if (shape.Type == ShapeType.RECT)
                            return shape as ShapeRect;
                        else
                            return shape;
                    }
                    else
                        return null;

                }

                public override bool IsReadOnly
                {
                    get { return false; }
                }

                public int Index
                {
                    get { return index; }
                }

                public override string Name
                {
                    get { return "#" + index.ToString(); }
                }

                /// <summary>
                /// Reports the runtime type of the shape, ShapeCircle or ShapeRect, so the grid
                /// uses that class's converter and editor attributes. It is null once the index is
                /// out of range.
                /// </summary>
                public override Type PropertyType
                {
                    get
                    {
                        if (collection.Count > 0 && index < collection.Count)
                            return collection[index].GetType();
                        else
                            return null;
                    }
                }

                public override void ResetValue(object component) { }

                public override bool ShouldSerializeValue(object component)
                {
                    return true;
                }

                /// <summary>
                /// Assigning a whole new value through this descriptor changes nothing; edits reach
                /// the shape only through its own properties on the object returned by GetValue.
                /// </summary>
                public override void SetValue(object component, object value)
                {
                    return;
                }

            }
            #endregion
        }

        /// <summary>
        /// Edit style None means the grid shows no drop-down or dialog button for the shape
        /// collection, so it can only be expanded.
        /// </summary>
        public class ShapeCollectionEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.None;
            }
        }

        /// <summary> helper class for the transformation from the array to the reference pattern.
        /// </summary>
        public class Array2RefPattern
        {
            #region Properties

            /// <summary>
            /// Offset between the array and the reference pattern, in mm. The outer class exposes
            /// its components read-only to the grid and lets the whole vector be set through
            /// Array2RefPatternMm.
            /// </summary>
            public SVVec2D OffsetMm
            {
                get;
                set;
            }

            public double ScalingFactor
            {
                get { return m_scalingFactor; }
                set { m_scalingFactor = value; }
            }

            public double RotationAngleDeg
            {
                get { return m_rotationAngleDeg; }
                set { m_rotationAngleDeg = value; }
            }

            #endregion

            #region CTORs
            public Array2RefPattern()
            {
            }

            /// <summary>
            /// Expects the caller to have set configFile.XmlPath to the relation node first.
            /// Missing values fall back to offset (0, 0), scale 1 and rotation 0 degrees.
            /// </summary>
            public Array2RefPattern(SVXMLConfigFile configFile)
            {
                double x;
                configFile.Read("OffsetMm.X", out x, 0);
                double y;
                configFile.Read("OffsetMm.Y", out y, 0);
                OffsetMm = new SVVec2D(x, y);
                configFile.Read("ScalingFactor", out m_scalingFactor, 1);
                configFile.Read("RotationAngleDeg", out m_rotationAngleDeg, 0);
            }
            #endregion

            #region Public methods

            /// <summary>
            /// Writes the same four keys the configuration constructor reads, into whatever node
            /// the caller has made current.
            /// </summary>
            public void Save(SVXMLConfigFile configFile)
            {
                configFile.Write("OffsetMm.X", OffsetMm.X);
                configFile.Write("OffsetMm.Y", OffsetMm.Y);
                configFile.Write("ScalingFactor", m_scalingFactor);
                configFile.Write("RotationAngleDeg", m_rotationAngleDeg);
            }

            /// <summary>
            /// Stores the four values as attributes of a new "RelationArrayToRefPattern" element;
            /// the caller still has to append the element to a document.
            /// </summary>
            public XmlElement ToXml(XmlDocument xmlDoc)
            {
                XmlElement pattern = xmlDoc.CreateElement("RelationArrayToRefPattern");
                XMLHelper.AddAttributeToNode(xmlDoc, pattern, "OffsetMm.X", OffsetMm.X);
                XMLHelper.AddAttributeToNode(xmlDoc, pattern, "OffsetMm.Y", OffsetMm.Y);
                XMLHelper.AddAttributeToNode(xmlDoc, pattern, "ScalingFactor", ScalingFactor);
                XMLHelper.AddAttributeToNode(xmlDoc, pattern, "RotationAngleDeg", RotationAngleDeg);
                return pattern;
            }

            /// <summary>
            /// Looks for a "RelationArrayToRefPattern" child directly below xmlNode, the element
            /// ToXml produces, and reads the same four attributes back into the properties.
            /// </summary>
            public void ReadFromXml(XmlDocument xmlDoc, XmlNode xmlNode)
            {
                XmlNode arrayConnectionNode = xmlNode.SelectSingleNode("RelationArrayToRefPattern");
                double x;
                XMLHelper.GetAttributeFromNode(arrayConnectionNode, "OffsetMm.X", out x);
                double y;
                XMLHelper.GetAttributeFromNode(arrayConnectionNode, "OffsetMm.Y", out y);
                OffsetMm = new SVVec2D(x, y);
                XMLHelper.GetAttributeFromNode(arrayConnectionNode, "ScalingFactor", out m_scalingFactor);
                XMLHelper.GetAttributeFromNode(arrayConnectionNode, "RotationAngleDeg", out m_rotationAngleDeg);

            }
            #endregion

            /// <summary>
            /// Starts at 1, so a default-constructed relation applies no scaling.
            /// </summary>
            private double m_scalingFactor = 1;
            private double m_rotationAngleDeg;
        }

        /// <summary>
        /// Upper bounds on compactness and eccentricity for a blob to count as an outline. Only
        /// DetermineShape uses them.
        /// </summary>
        public class ShapeOutlineTolerances
        {
            #region Properties
            public Double TolCompactnessMax
            {
                get { return m_TolCompactnessMax; }
            }

            public Double TolEccentricityMax
            {
                get { return m_TolEccentricityMax; }
            }
            #endregion

            #region CTORs

            /// <summary>
            /// Reads from "&lt;pathTolerances&gt;/OUTLINE". If either read throws, for example
            /// because the node is missing, both bounds fall back together to compactness 100.0 and
            /// eccentricity 0.5, and one loaded value is never mixed with one default.
            /// </summary>
            public ShapeOutlineTolerances(SVXMLConfigFile configFile, String pathTolerances)
            {
                // Trailing slashes are stripped and exactly one is added back, e.g.
                // "ReferencePattern/Tolerances//" becomes "ReferencePattern/Tolerances/", so
                // appending the enum name always yields a single separator.
                pathTolerances = pathTolerances.TrimEnd('/') + '/';

                try
                {
                    configFile.XmlPath = pathTolerances + MicroArrayRefPattern2.ShapeType.OUTLINE;
                    m_TolCompactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                    m_TolEccentricityMax = configFile.Read<double>("EccentricityMax");
                }
                catch
                {
                    m_TolCompactnessMax = 100.0;
                    m_TolEccentricityMax = 0.5;
                }
            }
            #endregion

            #region Fields

            private double m_TolCompactnessMax;
            private double m_TolEccentricityMax;

            #endregion
        }

        /// <summary>
        /// Position, size, compactness and eccentricity tolerances for rectangles, read from
        /// "&lt;pathTolerances&gt;/RECT". Unlike the outline tolerances there is no fallback: any
        /// failed read throws out of the constructor, and with it out of the pattern constructor.
        /// </summary>
        public class ShapeRectTolerances
        {
            #region Properties

            public Double TolPositionWidthMm
            {
                get { return m_TolPositionWidthMm; }
            }


            public Double TolSizePercent
            {
                get { return m_TolSizePercent; }
            }


            public Double TolCompactnessMin
            {
                get { return m_TolCompactnessMin; }
            }

            public Double TolCompactnessMax
            {
                get { return m_TolCompactnessMax; }
            }

            public Double TolEccentricityMin
            {
                get { return m_TolEccentricityMin; }
            }

            public Double TolEccentricityMax
            {
                get { return m_TolEccentricityMax; }
            }

            #endregion

            #region CTORs

            /// <summary>
            /// Leaves configFile.XmlPath pointing at the RECT tolerance node, so callers set the
            /// path again before their next read.
            /// </summary>
            public ShapeRectTolerances(SVXMLConfigFile configFile, String pathTolerances)
            {
                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                configFile.XmlPath = pathTolerances + MicroArrayRefPattern2.ShapeType.RECT;

                m_TolPositionWidthMm = configFile.Read<double>("PositionMm");
                m_TolSizePercent = configFile.Read<double>("SizePercent");
                m_TolCompactnessMin = configFile.Read<double>("SimpleCompactnessMin");
                m_TolCompactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                m_TolEccentricityMin = configFile.Read<double>("EccentricityMin");
                m_TolEccentricityMax = configFile.Read<double>("EccentricityMax");
            }
            #endregion

            #region Fields

            private double m_TolPositionWidthMm;
            private double m_TolSizePercent;
            private double m_TolCompactnessMin;
            private double m_TolCompactnessMax;
            private double m_TolEccentricityMin;
            private double m_TolEccentricityMax;

            #endregion

        }

        /// <summary>
        /// Circle tolerances, which hold only upper bounds for compactness and eccentricity. The
        /// fields are read-only, so one instance can be handed to several ShapeCircle constructors.
        /// </summary>
        public class ShapeCircleTolerances
        {
            #region fields
            private readonly double m_TolPositionWidthMm;
            private readonly double m_TolSizePercent;
            private readonly double m_TolCompactnessMax;
            private readonly double m_TolEccentricityMax;

            #endregion

            #region Properties
            public Double TolPositionWidthMm
            {
                get { return m_TolPositionWidthMm; }
            }

            public Double TolSizePercent
            {
                get { return m_TolSizePercent; }
            }

            public Double TolCompactnessMax
            {
                get { return m_TolCompactnessMax; }
            }

            public Double TolEccentricityMax
            {
                get { return m_TolEccentricityMax; }
            }
            #endregion

            #region CTORs

            /// <summary>
            /// Builds the tolerances from values the caller already has, with no configuration
            /// access and no range checks.
            /// </summary>
            public ShapeCircleTolerances(double TolPositionWidthMm, double TolSizePercent, double TolCompactnessMax, double TolEccentricityMax)
            {
                m_TolPositionWidthMm = TolPositionWidthMm;
                m_TolSizePercent = TolSizePercent;
                m_TolCompactnessMax = TolCompactnessMax;
                m_TolEccentricityMax = TolEccentricityMax;
            }

            /// <summary>
            /// Reads from "&lt;pathTolerances&gt;/CIRCLE" and leaves XmlPath there. A failed read
            /// throws, with no defaults.
            /// </summary>
            public ShapeCircleTolerances(SVXMLConfigFile configFile, String pathTolerances)
            {
                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                configFile.XmlPath = pathTolerances + MicroArrayRefPattern2.ShapeType.CIRCLE;

                m_TolPositionWidthMm = configFile.Read<double>("PositionMm");
                m_TolSizePercent = configFile.Read<double>("SizePercent");
                m_TolCompactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                m_TolEccentricityMax = configFile.Read<double>("EccentricityMax");
            }
            #endregion
        }

        /// <summary>
        /// Detected marker candidate: centre position in mm, size, the blob index it came from and
        /// the shape type. It is a struct, so AddShape changes its own copy's Position without
        /// affecting the caller's value.
        /// </summary>
        public struct ShapePosition
        {
            #region Fields

            private readonly MicroArrayRefPattern2.ShapeType m_Type;
            private SVVec2D m_Position;
            private readonly int m_blobIdx;
            private readonly double m_WidthMm;
            private readonly double m_HeightMm;
            #endregion


            #region Properties
            /// <summary>
            /// The only mutable member; AddShape uses it to shift the position so it is relative to
            /// the reference point.
            /// </summary>
            public SVVec2D Position
            {
                get { return m_Position; }
                set { m_Position = value; }
            }

            [Browsable(false)]
            public MicroArrayRefPattern2.ShapeType Type
            {
                get { return m_Type; }
            }

            public double WidthMm
            {
                get { return m_WidthMm; }
            }

            public double HeightMm
            {
                get { return m_HeightMm; }
            }

            public int BlobIdx
            {
                get { return m_blobIdx; }
            }
            #endregion

            #region CTORs
            /// <summary>
            /// x and y are packed into Position. Width and height are kept as given and checked
            /// only later by the ShapeRect or ShapeCircle constructor.
            /// </summary>
            public ShapePosition(int blobIdx, double x, double y, double widthMm, double heightMm, MicroArrayRefPattern2.ShapeType type)
            {
                m_blobIdx = blobIdx;
                m_Type = type;
                m_WidthMm = widthMm;
                m_HeightMm = heightMm;

                m_Position = new SVVec2D(x, y);
            }
            #endregion
        }

        /// <summary>
        /// A shape is a generic base for the polymorphic types that
        /// can occur in reference patterns, currently rectangle or circle.
        /// </summary>
        [TypeConverter(typeof(ShapeConverter))]
        [Browsable(true)]
        public abstract class Shape : ICloneable
        {
            #region Fields

            /// <summary>
            /// Fixed by the subclass constructor, CIRCLE or RECT, and used both to choose the
            /// tolerance node name and as the value written under "ShapeType".
            /// </summary>
            private MicroArrayRefPattern2.ShapeType m_shapeType;
            /// <summary>
            /// Centre of the shape relative to the pattern's reference point, not absolute chip
            /// coordinates; GetAbsPositionMm adds the offset back.
            /// </summary>
            private SVVec2D m_refPositionMm;
            /// <summary>
            /// Radius in mm within which a found marker may lie around the nominal centre. It comes
            /// from the "PositionMm" tolerance and is used by MinDistanceMm and MaxDistanceMm.
            /// </summary>
            private Double m_positionToleranceRadiusMm;
            #endregion

            #region Properties
            [Browsable(false)]
            public SVVec2D ReferencePositionMm
            {
                get { return m_refPositionMm; }
            }

            [DisplayName("Position-X (mm)")]
            [SVUpDownUserControl("0", "5", "0.005")]
            [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
            public double ReferencePositionX
            {
                // The getter rounds to 3 decimals while the setter keeps full precision. Save
                // writes the rounded value and IsShapeInList compares rounded values, so positions
                // 0.5001 and 0.5004 count as the same.
                get { return Math.Round(m_refPositionMm.X, 3); }
                set { m_refPositionMm.X = value; }
            }

            [DisplayName("Position-Y (mm)")]
            [SVUpDownUserControl("0", "5", "0.005")]
            [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
            public double ReferencePositionY
            {
                get { return Math.Round(m_refPositionMm.Y, 3); }
                set { m_refPositionMm.Y = value; }
            }

            [Browsable(false)]
            public Double PositionToleranceRadiusMm
            {
                get { return m_positionToleranceRadiusMm; }
            }

            [Browsable(false)]
            public MicroArrayRefPattern2.ShapeType Type
            {
                get { return m_shapeType; }
                set { m_shapeType = value; }
            }
            #endregion

            #region CTORs

            /// <summary>
            /// Only sets the type; subclass constructors must call Init afterwards to set position
            /// and tolerance radius.
            /// </summary>
            protected Shape(MicroArrayRefPattern2.ShapeType shapeType)
            {
                m_shapeType = shapeType;
            }

            /// <summary>
            /// Called last by each subclass constructor, after its range checks have passed, so a
            /// shape whose checks fail never gets a position.
            /// </summary>
            protected void Init(SVVec2D refPositionMm, Double positionToleranceRadiusMm)
            {
                m_refPositionMm = refPositionMm;
                m_positionToleranceRadiusMm = positionToleranceRadiusMm;
            }

            #endregion

            #region Public methods

            object System.ICloneable.Clone()
            {
                return Clone();
            }

            /// <summary>
            /// Shallow copy of all fields, giving a new Shape of the same runtime subclass.
            /// </summary>
            public Shape Clone()
            {
                return (Shape)MemberwiseClone();
            }

            /// <summary>
            /// Plain centre-to-centre distance, ignoring tolerances.
            /// </summary>
            public static double MeanDistanceMm(Shape a, Shape b)
            {
                return a.ReferencePositionMm.EuclideanDistance(b.ReferencePositionMm);
            }

            /// <summary>
            /// Largest distance the two markers can be apart if each deviates by its full tolerance
            /// radius. For centres 3.0 mm apart with radii 0.1 and 0.2 this gives 3.3 mm.
            /// </summary>
            public static double MaxDistanceMm(Shape a, Shape b)
            {
                return MeanDistanceMm(a, b) + a.m_positionToleranceRadiusMm + b.m_positionToleranceRadiusMm;
            }

            /// <summary>
            /// Smallest possible separation under the same tolerances: the same example gives 2.7
            /// mm. The value is clamped to 0 when the radii together exceed the centre distance,
            /// e.g. 0.2 mm apart with radii 0.1 and 0.2.
            /// </summary>
            public static double MinDistanceMm(Shape a, Shape b)
            {
                return Math.Max(0, MeanDistanceMm(a, b) - a.m_positionToleranceRadiusMm - b.m_positionToleranceRadiusMm);
            }

            /// <summary>
            /// Writes only the position node under xPathShapePosition. The feature and tolerance
            /// paths are accepted by the signature.
            /// </summary>
            public abstract void Save(SVXMLConfigFile configFile,
                                        String xPathShapePosition,
                                        String xPathFeatures,
                                        String xPathTolerances);

            /// <summary>
            /// Decides whether a detected blob, measured in pixels, matches this nominal shape. The
            /// camera resolution converts pixels to mm, so it must be above zero.
            /// </summary>
            public abstract bool FitsShape(CSVBlob blob, double cameraResolutionPxPerMm);

            [Browsable(false)]
            public abstract SizeF FerretSizeMm { get; }


            #endregion
        }

        /// <summary>
        /// Describes a rectangle located at a certain position on the chip surface with a certain
        /// width and height in mm. Tolerances are the maximum deviation from the "ideal" properties
        /// </summary>
        public class ShapeRect : Shape
        {
            #region Fields
            protected double m_widthMm;
            protected double m_heightMm;
            /// <summary>
            /// Absolute size tolerances in mm, derived once in the constructor as a percentage of
            /// the nominal width and height.
            /// </summary>
            protected double m_widthMmTol;
            protected double m_heightMmTol;
            /// <summary>
            /// Both compactness and eccentricity bounds form closed-open or closed ranges in
            /// FitsShape, which is why rectangles read minimums that circles do not.
            /// </summary>
            protected double m_simpleCompactnessMin;
            protected double m_simpleCompactnessMax;
            protected Double m_eccentricityMax;
            protected Double m_eccentricityMin;
            #endregion

            #region Properties

            [DisplayName("Width (mm)")]
            [SVUpDownUserControl("0", "1", "0.005")]
            [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
            public double Width
            {
                get { return m_widthMm; }
                set { m_widthMm = value; }
            }

            [DisplayName("Height (mm)")]
            [SVUpDownUserControl("0", "1", "0.005")]
            [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
            public double Height
            {
                get { return m_heightMm; }
                set { m_heightMm = value; }
            }

            [Browsable(false)]
            public override System.Drawing.SizeF FerretSizeMm
            {
                get
                {
                    // Nominal width and height in mm as single-precision values, for drawing or
                    // comparing with a blob's Ferret box.
                    return new SizeF((float)m_widthMm, (float)m_heightMm);
                }
            }

            #endregion

            #region CTORs
            /// <summary>
            /// Builds a rectangle from a detected position, whose Position is already relative to
            /// the reference point when it comes from AddShape, and from the RECT tolerances in the
            /// configuration. It throws before Init if any value is out of range, so a rejected
            /// shape never gets a position.
            /// </summary>
            public ShapeRect(SVXMLConfigFile configFile,
                             String pathTolerances,
                             MicroArrayRefPattern2.ShapePosition shapePos)
                : base(ShapeType.RECT)
            {
                var x = shapePos.Position.X;
                var y = shapePos.Position.Y;
                m_widthMm = shapePos.WidthMm;
                m_heightMm = shapePos.HeightMm;

                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                // Type is already RECT here because the base constructor ran first, so this
                // resolves to "<tolerances>/RECT".
                configFile.XmlPath = pathTolerances + Type;

                double posTol = configFile.Read<double>("PositionMm");
                double sizeTol = configFile.Read<double>("SizePercent");
                double compactnessMin = configFile.Read<double>("SimpleCompactnessMin");
                double compactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                double eccentricityMax = configFile.Read<double>("EccentricityMax");
                double eccentricityMin = configFile.Read<double>("EccentricityMin");

                // Validation order: positive size, size tolerance at most 100 percent,
                // non-negative compactness bounds with min not above max, and eccentricity bounds
                // within [0, 1] with min not above max.
                if ((m_heightMm <= 0) || (m_widthMm <= 0))
                    throw new Exception("HeightMm and WidthMm must both be > 0");

                if (sizeTol > 100)
                    throw new Exception("SizeTolerancePercent must be within [0, 100]");

                if (compactnessMin < 0)
                    throw new Exception("SimpleCompactnessMin must be within [0.0, inf]");

                if (compactnessMax < 0)
                    throw new Exception("SimpleCompactnessMax must be within [0.0, int]");

                if (compactnessMin > compactnessMax)
                    throw new Exception("SimpleCompactnessMin must be smaller than CompactnessMax");

                if ((eccentricityMax < 0) || (eccentricityMax > 1))
                    throw new Exception("EccentricityMax must be within [0.0, 1.0]");

                if ((eccentricityMin < 0) || (eccentricityMin > 1))
                    throw new Exception("EccentricityMin must be within [0.0, 1.0]");

                if (eccentricityMin > eccentricityMax)
                    throw new Exception("EccentricityMin must be smaller than EccentricityMax");

                Init(new SVVec2D(x, y), posTol);
                m_simpleCompactnessMin = compactnessMin;
                m_simpleCompactnessMax = compactnessMax;
                m_eccentricityMax = eccentricityMax;
                m_eccentricityMin = eccentricityMin;
                // Turns the percentage into mm per dimension: a 0.5 mm high, 1.0 mm wide marker
                // with 10 percent gives 0.05 mm and 0.1 mm.
                m_heightMmTol = m_heightMm * sizeTol / 100d;
                m_widthMmTol = m_widthMm * sizeTol / 100d;
            }

            /// <summary>
            /// Loads a stored rectangle: position and size from the shape's own node ("PosMm.X",
            /// "PosMm.Y", "WidthMm", "HeightMm"), then tolerances from the shared RECT tolerance
            /// node, with the same checks as the other constructor.
            /// </summary>
            public ShapeRect(SVXMLConfigFile configFile,
                             String pathPosition,
                             String pathFeatures,
                             String pathTolerances) : base(ShapeType.RECT)
            {
                // The position path loses its trailing slash because it is used as a node path on
                // its own, while the tolerance path keeps one so that "RECT" can be appended to
                // it.
                pathPosition = pathPosition.TrimEnd('/');
                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                configFile.XmlPath = pathPosition;

                double x = configFile.Read<double>("PosMm.X");
                double y = configFile.Read<double>("PosMm.Y");
                m_widthMm = configFile.Read<double>("WidthMm");
                m_heightMm = configFile.Read<double>("HeightMm");

                configFile.XmlPath = pathTolerances + Type;

                double posTol = configFile.Read<double>("PositionMm");
                double sizeTol = configFile.Read<double>("SizePercent");
                double compactnessMin = configFile.Read<double>("SimpleCompactnessMin");
                double compactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                double eccentricityMax = configFile.Read<double>("EccentricityMax");
                double eccentricityMin = configFile.Read<double>("EccentricityMin");

                if (m_heightMm <= 0 || m_widthMm <= 0)
                    throw new Exception("HeightMm and WidthMm must both be > 0");

                if (sizeTol > 100)
                    throw new Exception("SizeTolerancePercent must be within [0, 100]");

                if (compactnessMin < 0)
                    throw new Exception("SimpleCompactnessMin must be within [0.0, inf]");

                if (compactnessMax < 0)
                    throw new Exception("SimpleCompactnessMax must be within [0.0, int]");

                if (compactnessMin > compactnessMax)
                    throw new Exception("SimpleCompactnessMin must be smaller than CompactnessMax");

                if ((eccentricityMax < 0) || (eccentricityMax > 1))
                    throw new Exception("ExzentricityMax must be within [0.0, 1.0]");

                if ((eccentricityMin < 0) || (eccentricityMin > 1))
                    throw new Exception("EccentricityMin must be within [0.0, 1.0]");

                if (eccentricityMin > eccentricityMax)
                    throw new Exception("EccentricityMin must be smaller than EccentricityMax");

                Init(new SVVec2D(x, y), posTol);
                m_simpleCompactnessMin = compactnessMin;
                m_simpleCompactnessMax = compactnessMax;
                m_eccentricityMax = eccentricityMax;
                m_eccentricityMin = eccentricityMin;
                m_heightMmTol = m_heightMm * sizeTol / 100d;
                m_widthMmTol = m_widthMm * sizeTol / 100d;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Writes the type and the nominal geometry into the shape's node. The position goes
            /// through the rounded ReferencePositionX and ReferencePositionY, so saving and
            /// reloading keeps 3 decimals.
            /// </summary>
            public override void Save(SVXMLConfigFile ConfigFile,
                                        String xPathShapePosition,
                                        String xPathFeatures,
                                        String xPathTolerances)
            {
                xPathShapePosition = xPathShapePosition.TrimEnd('/');
                xPathTolerances = xPathTolerances.TrimEnd('/') + '/';
                ConfigFile.XmlPath = xPathShapePosition;
                ConfigFile.Write("ShapeType", Type);
                ConfigFile.Write("PosMm.X", ReferencePositionX);
                ConfigFile.Write("PosMm.Y", ReferencePositionY);
                ConfigFile.Write("WidthMm", m_widthMm);
                ConfigFile.Write("HeightMm", m_heightMm);
            }

            /// <summary>
            /// Matches on blob area, compactness and eccentricity only. The area in pixels is
            /// converted to mm² and must fall inside the product of the tolerance-widened
            /// dimensions.
            /// </summary>
            public override bool FitsShape(CSVBlob blob, double CameraResolutionPxPerMm)
            {
                Rectangle ferretRect = (Rectangle)blob.Ferret;

                // Pixels per mm squared gives pixels per mm²; e.g. 8000 px at 100 px/mm is 0.8
                // mm².
                double areaMm = blob.Area / (CameraResolutionPxPerMm * CameraResolutionPxPerMm);

                double minWidthMm = m_heightMm - m_heightMmTol;
                double maxWidthMm = m_heightMm + m_heightMmTol;
                double minHeightMm = m_widthMm - m_widthMmTol;
                double maxHeightMm = m_widthMm + m_widthMmTol;

                // The bounds are products of the shrunk and grown sides. For 1.0 by 0.5 mm with 10
                // percent this is 0.9 × 0.45 = 0.405 mm² up to 1.1 × 0.55 = 0.605 mm², so 0.5 mm²
                // fits by area.
                double minAreaMm = minHeightMm * minWidthMm;
                double maxAreaMm = maxHeightMm * maxWidthMm;

                // Area and compactness ranges are closed below and open above, while both
                // eccentricity bounds are inclusive.
                bool fitsShape =
                    (areaMm >= minAreaMm) && (areaMm < maxAreaMm) &&
                    (blob.Compactness >= m_simpleCompactnessMin) &&
                    (blob.Compactness < m_simpleCompactnessMax) &&
                    (blob.Eccentricity <= m_eccentricityMax) &&
                    (blob.Eccentricity >= m_eccentricityMin);
                return fitsShape;
            }

            #endregion
        }

        /// <summary>
        /// Describes a circle located at a certain position on the chip surface with a certain
        /// diameter in mm. Tolerances are the maximum deviation from the "ideal" properties
        /// </summary>
        [TypeConverter(typeof(ShapeConverter))]
        public class ShapeCircle : Shape
        {
            #region Fields
            /// <summary>
            /// Nominal diameter and its absolute tolerance in mm; circles have only upper
            /// compactness and eccentricity bounds.
            /// </summary>
            protected double m_diameterMm;
            protected double m_diameterMmTol;
            protected double m_CompactnessMax;
            protected Double m_EccentricityMax;
            #endregion

            #region Properties
            [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
            [SVUpDownUserControl("0", "1", "0.005")]
            [DisplayName("Diameter (mm)")]
            public double Diameter
            {
                // The getter rounds to 3 decimals, and Save writes this rounded value.
                get { return Math.Round(m_diameterMm, 3); }
                set
                {
                    m_diameterMm = value;
                }
            }

            [Browsable(false)]
            public override System.Drawing.SizeF FerretSizeMm
            {
                get
                {
                    return new SizeF((float)m_diameterMm, (float)m_diameterMm);
                }
            }
            #endregion

            #region CTORs
            /// <summary>
            /// Builds a circle from a detected position and tolerances that are already loaded,
            /// without reading the configuration file and without range checks.
            /// </summary>
            public ShapeCircle(ShapePosition shapePos, ShapeCircleTolerances tolerances)
                : base(ShapeType.CIRCLE)
            {
                var x = shapePos.Position.X;
                var y = shapePos.Position.Y;
                // A circle's diameter is the mean of the measured width and height, e.g. 0.9 and
                // 1.1 mm give 1.0 mm.
                m_diameterMm = (shapePos.WidthMm + shapePos.HeightMm) / 2;

                var posTol = tolerances.TolPositionWidthMm;
                var sizeTol = tolerances.TolSizePercent;
                var compactnessMax = tolerances.TolCompactnessMax;
                var eccentricityMax = tolerances.TolEccentricityMax;

                Init(new SVVec2D(x, y), posTol);
                m_CompactnessMax = compactnessMax;
                m_EccentricityMax = eccentricityMax;
                m_diameterMmTol = m_diameterMm * sizeTol / 100d;
            }

            /// <summary>
            /// Like the ShapeRect counterpart: the diameter comes from the position's size and the
            /// tolerances from "&lt;tolerances&gt;/CIRCLE". It throws before Init on a zero
            /// diameter, a size tolerance over 100 percent, negative compactness or eccentricity
            /// outside [0, 1].
            /// </summary>
            public ShapeCircle(SVXMLConfigFile configFile,
                               String pathTolerances,
                               MicroArrayRefPattern2.ShapePosition shapePos)
                : base(ShapeType.CIRCLE)
            {
                var x = shapePos.Position.X;
                var y = shapePos.Position.Y;
                m_diameterMm = (shapePos.WidthMm + shapePos.HeightMm) / 2;

                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                configFile.XmlPath = pathTolerances + Type;
                var posTol = configFile.Read<double>("PositionMm");
                var sizeTol = configFile.Read<double>("SizePercent");
                double compactnessmax = configFile.Read<double>("SimpleCompactnessMax");
                double eccentricitymax = configFile.Read<double>("EccentricityMax");

                // Only exactly zero is rejected here; a negative mean size passes this check.
                if (m_diameterMm == 0)
                    throw new Exception("DiameterMm must be > 0");

                if (sizeTol > 100)
                    throw new Exception("SizeTolerancePercent must be within [0, 100]");

                if (compactnessmax < 0)
                    throw new Exception("SimpleCompactnessMin must be within [0.0, inf]");

                if ((eccentricitymax < 0) || (eccentricitymax > 1))
                    throw new Exception("ExzentricityMax must be within [0.0, 1.0]");

                Init(new SVVec2D(x, y), posTol);
                m_CompactnessMax = compactnessmax;
                m_EccentricityMax = eccentricitymax;
                m_diameterMmTol = m_diameterMm * sizeTol / 100d;
            }

            /// <summary>
            /// Loads a stored circle: "PosMm.X", "PosMm.Y" and "DiameterMm" from the shape's node,
            /// then the CIRCLE tolerances, with the same checks as the other configuration
            /// constructor.
            /// </summary>
            public ShapeCircle(SVXMLConfigFile configFile,
                               String pathPosition,
                               String pathFeatures,
                               String pathTolerances) : base(ShapeType.CIRCLE)
            {
                pathPosition = pathPosition.TrimEnd('/');
                pathTolerances = pathTolerances.TrimEnd('/') + '/';
                configFile.XmlPath = pathPosition;

                var x = configFile.Read<double>("PosMm.X");
                var y = configFile.Read<double>("PosMm.Y");
                m_diameterMm = configFile.Read<double>("DiameterMm");

                configFile.XmlPath = pathTolerances + Type;
                var posTol = configFile.Read<double>("PositionMm");
                var sizeTol = configFile.Read<double>("SizePercent");
                double compactnessMax = 0.0;
                // If the first read of the compactness bound throws, the same key is read once
                // more, and a second failure propagates out of the constructor.
                try
                {
                    compactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                }
                 catch (Exception)
                 {
                     compactnessMax = configFile.Read<double>("SimpleCompactnessMax");
                 }
                
                double eccentricityMax = configFile.Read<double>("EccentricityMax");

                if (m_diameterMm == 0)
                    throw new Exception("DiameterMm must be > 0");

                if (sizeTol > 100)
                    throw new Exception("SizeTolerancePercent must be within [0, 100]");

                if (compactnessMax < 0)
                    throw new Exception("SimpleCompactnessMin must be within [0.0, inf]");

                if ((eccentricityMax < 0) || (eccentricityMax > 1))
                    throw new Exception("ExzentricityMax must be within [0.0, 1.0]");

                Init(new SVVec2D(x, y), posTol);
                m_CompactnessMax = compactnessMax;
                m_EccentricityMax = eccentricityMax;
                m_diameterMmTol = m_diameterMm * sizeTol / 100d;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Writes the type, the rounded position and the rounded diameter into the shape's
            /// node; the tolerances are not written.
            /// </summary>
            public override void Save(SVXMLConfigFile ConfigFile,
                                      String xPathShapePosition,
                                      String xPathFeatures,
                                      String xPathTolerances)
            {
                xPathShapePosition = xPathShapePosition.TrimEnd('/');
                xPathTolerances = xPathTolerances.TrimEnd('/') + '/';
                ConfigFile.XmlPath = xPathShapePosition;
                ConfigFile.Write("ShapeType", Type);
                ConfigFile.Write("PosMm.X", ReferencePositionX);
                ConfigFile.Write("PosMm.Y", ReferencePositionY);
                ConfigFile.Write("DiameterMm", Diameter);
            }

            public override bool FitsShape(CSVBlob blob, double CameraResolutionPxPerMm)
            {
                Rectangle ferretRect = (Rectangle)blob.Ferret;
                // mean of width & height (2 instead of 4 values) should do fine
                var diameterMm = (ferretRect.Width + ferretRect.Height) / 2.0 / CameraResolutionPxPerMm;
                // Blob area converted from pixels to mm², as in the rectangle test.
                var areaMm = blob.Area / (CameraResolutionPxPerMm * CameraResolutionPxPerMm);
                var minDiameterMm = m_diameterMm - m_diameterMmTol;
                var maxDiameterMm = m_diameterMm + m_diameterMmTol;
                // Area bounds of circles with the shrunk and grown diameters. For 2.0 mm with 10
                // percent: 1.8 to 2.2 mm, about 2.545 to 3.801 mm². A blob with a 40 × 44 px
                // Ferret box at 20 px/mm measures 2.1 mm, and with 1385 px it has 3.46 mm², so it
                // passes both checks.
                var minAreaMm = minDiameterMm / 2 * minDiameterMm / 2 * Math.PI;
                var maxAreaMm = maxDiameterMm / 2 * maxDiameterMm / 2 * Math.PI;

                bool fitsShape =
                    (areaMm >= minAreaMm) && (areaMm < maxAreaMm) &&
                    (diameterMm >= minDiameterMm) && (diameterMm <= maxDiameterMm);
                // Blobs of type CSVBlobCircle skip the compactness and eccentricity bounds and are
                // judged on size alone; other blob types must also meet both upper bounds.
                if (!(blob is CSVBlobCircle))
                {
                    fitsShape = fitsShape && (blob.Compactness <= m_CompactnessMax) && (blob.Eccentricity <= m_EccentricityMax);
                }
                return fitsShape;
            }
            #endregion
        }

        #endregion

        #region CTORs
        /// <summary>
        /// Reading order matters because each group sets XmlPath before reading: the relation node,
        /// the reference point offset, the marker type, the global scale and rotation tolerances,
        /// the three per-type tolerance sets, and finally every child of "ReferencePattern/Shapes".
        /// A missing RECT or CIRCLE tolerance or a bad shape node makes the whole constructor
        /// throw.
        /// </summary>
        public MicroArrayRefPattern2(SVXMLConfigFile configFile)
        {
            m_configFile = configFile;
            // Array2RefPattern reads relative to the current path, so it must be set to the
            // relation node before that constructor runs.
            configFile.XmlPath = "RelationArrayToRefPattern";
            m_array2RefPattern = new Array2RefPattern(m_configFile);

            // The Tolerances and Features paths are built from this base and reused later by
            // AddShape and Save.
            m_xPathBase = "ReferencePattern/";
            m_xPathTolerances = m_xPathBase + "Tolerances";
            m_xPathFeatures = m_xPathBase + "Features";

            m_orderedReferenceShapes = new List<Shape>();
            m_shapeCollection = new ShapeCollection();

            configFile.XmlPath = "ReferencePattern";
            double x;
            configFile.Read("ReferencePointOffsetMm.X", out x, 0);
            double y;
            configFile.Read("ReferencePointOffsetMm.Y", out y, 0);
            m_referencePointOffsetMm = new SVVec2D(x, y);
            configFile.XmlPath = m_xPathFeatures;
            configFile.Read("MarkerType", out m_markerType, Markers.DARK);

            configFile.XmlPath = m_xPathTolerances;
            // Scale and rotation tolerances in percent, each defaulting to 5 when missing.
            configFile.Read("ScalePercent", out m_tolScalePerc, 5d);
            configFile.Read("RotationPercent", out m_tolRotPerc, 5d);

            m_shapeTolOutline = new ShapeOutlineTolerances(configFile, m_xPathTolerances);
            m_shapeTolRect = new ShapeRectTolerances(configFile, m_xPathTolerances);
            m_shapeTolCircle = new ShapeCircleTolerances(configFile, m_xPathTolerances);

            // Every child node is treated as a shape whatever its name; the loaded order is then
            // replaced by the distance-based order.
            configFile.XmlPath = m_xPathBase + "Shapes";
            var shapeNames = configFile.GetChildNodeNames();
            var listOfReferenceShapes = new List<Shape>();

            for (int i = 0; i < shapeNames.Length; ++i)
            {
                var shapePosNode = m_xPathBase + "Shapes/" + shapeNames[i];
                configFile.XmlPath = shapePosNode;
                var shape = FactorizeShape(configFile, shapePosNode, m_xPathFeatures, m_xPathTolerances);
                listOfReferenceShapes.Add(shape);
            }
            // Fills both m_orderedReferenceShapes and m_shapeCollection from the loaded list.
            CreateOrderedReferenceMarkerList(listOfReferenceShapes);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads "ShapeType" from the shape's node and hands the same paths to the matching class's
        /// loading constructor.
        /// </summary>
        public static Shape FactorizeShape(SVXMLConfigFile configFile,
                                           String xPathShapePosition,
                                           String xPathFeatures,
                                           String xPathTolerances)
        {
            MicroArrayRefPattern2.Shape ret = null;
            configFile.XmlPath = xPathShapePosition;
            MicroArrayRefPattern2.ShapeType shapeType = configFile.Read<MicroArrayRefPattern2.ShapeType>("ShapeType");

            switch (shapeType)
            {
                case ShapeType.CIRCLE:
                {
                    ret = new ShapeCircle(configFile, xPathShapePosition, xPathFeatures, xPathTolerances);
                    break;
                }
                case ShapeType.RECT:
                {
                    ret = new ShapeRect(configFile, xPathShapePosition, xPathFeatures, xPathTolerances);
                    break;
                }
                // OUTLINE is a valid ShapeType but cannot be stored as a pattern shape, so it
                // lands here together with unknown values.
                default:
                    throw new Exception("unsupported shape name: " + shapeType);
            }
            return ret;
        }

        /// <summary>
        /// Polymorphic dispatch to the shape's own Save; kept static to mirror FactorizeShape.
        /// </summary>
        public static void SaveShape(Shape shape,
                                     SVXMLConfigFile configFile,
                                     String xPathShapePosition,
                                     String xPathFeatures,
                                     String xPathTolerances)
        {
            shape.Save(configFile, xPathShapePosition, xPathFeatures, xPathTolerances);
        }

        /// <summary>
        /// Creates a shape from a detected position using the tolerances in the configuration.
        /// Unlike FactorizeShape it has no default case, so an OUTLINE position returns null rather
        /// than throwing.
        /// </summary>
        public static Shape CreateShape(SVXMLConfigFile configFile,
                                        String xPathTolerances,
                                        ShapePosition shapePos)
        {
            Shape ret = null;
            var shapeType = shapePos.Type;
            switch (shapeType)
            {
                case ShapeType.CIRCLE:
                {
                        ret = new ShapeCircle(configFile, xPathTolerances, shapePos);
                        break;
                }
                case ShapeType.RECT:
                {
                        ret = new ShapeRect(configFile, xPathTolerances, shapePos);
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the relation, the reference point offset and every shape. The marker type and the
        /// tolerances are not written here.
        /// </summary>
        public void Save()
        {
            m_configFile.XmlPath = "RelationArrayToRefPattern";
            m_array2RefPattern.Save(m_configFile);

            //save reference pattern
            m_configFile.XmlPath = "ReferencePattern";
            m_configFile.Write("ReferencePointOffsetMm.X", ReferencePointOffsetMm.X);
            m_configFile.Write("ReferencePointOffsetMm.Y", ReferencePointOffsetMm.Y);

            //delete shapes
            m_configFile.XmlPath = m_xPathBase + "Shapes";
            // Old shape nodes are removed first so no stale nodes remain when the pattern now has
            // fewer shapes. A failure to clear, for example when the node does not exist yet, is
            // ignored.
            try
            {
                m_configFile.XmlPath = m_xPathBase + "Shapes";
                m_configFile.ClearNode();
            }
            catch { }


            //save shapes
            for (int i = 0; i < m_shapeCollection.Count; ++i)
            {
                // Shapes are saved as Shape0, Shape1, … in the ordered collection's sequence, so
                // reloading sees them already in distance order.
                var shapePosNode = string.Format("{0}Shapes/Shape{1}", m_xPathBase, i);
                m_configFile.XmlPath = shapePosNode;
                SaveShape(m_shapeCollection[i], m_configFile, shapePosNode, m_xPathFeatures, m_xPathTolerances);
            }
        }

        /// <summary>
        /// Position relative to the reference point, of the i-th shape in distance order.
        /// </summary>
        public SVVec2D GetPositionMm(int i)
        {
            var shape = GetShape(i);
            return (shape.ReferencePositionMm);
        }

        /// <summary>
        /// Undoes the shift done in AddShape: with offset (2.0, 3.0), a stored (0.5, 0) gives (2.5,
        /// 3.0).
        /// </summary>
        public SVVec2D GetAbsPositionMm(int i)
        {
            return (GetShape(i).ReferencePositionMm + ReferencePointOffsetMm);
        }

        /// <summary>
        /// The index is into the distance-ordered list, not the load or insertion order; List
        /// indexing throws for an index out of range.
        /// </summary>
        public Shape GetShape(int i)
        {
            return m_orderedReferenceShapes[i];
        }

        /// <summary>
        /// Adds a detected marker. The first marker of an empty pattern becomes the reference
        /// point, so its stored position is (0, 0). Later markers are stored relative to it: offset
        /// (2.0, 3.0) turns a marker at (2.5, 3.0) into (0.5, 0).
        /// </summary>
        public void AddShape(ShapePosition spotPos)
        {
            if (NOfShapes == 0)
            {
                // The offset changes only while the pattern is empty; later additions never move
                // the reference point.
                m_referencePointOffsetMm = spotPos.Position;
            }
            spotPos.Position = spotPos.Position - m_referencePointOffsetMm;
            var shape = CreateShape(m_configFile, m_xPathTolerances, spotPos);
            if (shape != null)
            {
                // A marker whose rounded relative position matches an existing shape is ignored,
                // and so is an OUTLINE position, for which CreateShape returned null.
                if (!IsShapeInList(shape))
                {
                    // A copy is passed because CreateOrderedReferenceMarkerList clears
                    // m_orderedReferenceShapes before consuming its argument. Passing the field
                    // itself would empty it first and lose every shape.
                    var listOfReferenceMarkers = m_orderedReferenceShapes.ToList();
                    listOfReferenceMarkers.Add(shape);
                    CreateOrderedReferenceMarkerList(listOfReferenceMarkers);
                }
            }
        }

        /// <summary>
        /// Removes by reference, then rebuilds the order from the remaining shapes, which can
        /// change the positions of all others. The reference point offset is kept even if the
        /// removed shape defined it.
        /// </summary>
        public void RemoveShape(Shape shape)
        {
            m_orderedReferenceShapes.Remove(shape);
            var listOfReferenceMarkers = m_orderedReferenceShapes.ToList();

            CreateOrderedReferenceMarkerList(listOfReferenceMarkers);
        }

        /// <summary>
        /// Empties both views together. With NOfShapes back at 0, the next AddShape sets a new
        /// reference point.
        /// </summary>
        public void RemoveShapes()
        {
            m_orderedReferenceShapes.Clear();
            m_shapeCollection.Clear();
        }

        /// <summary>
        /// Determines a list of shapes for a given blob
        /// </summary>
        /// <param name="blob"></param>
        /// <returns>list of found shapes, returns empty list if no shape was found</returns>
        public List<ShapeType> DetermineShape(CSVBlob blob)
        {
            // The three tests are independent, so one blob can yield several types in the fixed
            // order OUTLINE, RECT, CIRCLE. Only the upper bounds are checked here, not the
            // minimums or sizes used by FitsShape, and the rectangle compactness test is strict.
            List<ShapeType> foundShapeTypes = new List<ShapeType>();
           
            bool fitsShapeOutline = (blob.Compactness <= m_shapeTolOutline.TolCompactnessMax) && (blob.Eccentricity <= m_shapeTolOutline.TolEccentricityMax);
            if (fitsShapeOutline)
                foundShapeTypes.Add(ShapeType.OUTLINE);

            bool fitsShapeRect =
                (blob.Compactness < m_shapeTolRect.TolCompactnessMax) &&
                (blob.Eccentricity <= m_shapeTolRect.TolEccentricityMax);
            if (fitsShapeRect)
                foundShapeTypes.Add(ShapeType.RECT);

            bool fitsShapeCircle =
                (blob.Compactness <= m_shapeTolCircle.TolCompactnessMax) &&
                (blob.Eccentricity <= m_shapeTolCircle.TolEccentricityMax);
            if (fitsShapeCircle)
                foundShapeTypes.Add(ShapeType.CIRCLE);

            return foundShapeTypes;
        }

        /// <summary>
        /// Duplicates are found by position alone, compared at 3-decimal precision; type and size
        /// are ignored.
        /// </summary>
        private bool IsShapeInList(Shape shape)
        {
            return m_orderedReferenceShapes.Any(tmpShape => ((shape.ReferencePositionX == tmpShape.ReferencePositionX) &&
                                                          (shape.ReferencePositionY == tmpShape.ReferencePositionY)));
        }

        /// <summary>
        /// Consumes and empties the list passed in. Each round appends the remaining shape farthest
        /// in total from those already placed, to both the list and the collection, so both end in
        /// the same order.
        /// </summary>
        private void CreateOrderedReferenceMarkerList(List<Shape> listOfReferenceShapes)
        {
            m_orderedReferenceShapes.Clear();
            m_shapeCollection.Clear();
            while (listOfReferenceShapes.Count > 0)
            {
                //find the largest combined distance
                var shape = FindShapeWithLargestCombindedDistance(listOfReferenceShapes);

                //put the marker to the list
                m_orderedReferenceShapes.Add(shape);
                m_shapeCollection.Add(shape);

                //after we put it into the list, remove it here
                listOfReferenceShapes.Remove(shape);
            }
        }

        /// <summary>
        /// Sums each candidate's distances to all shapes already placed and returns the first one
        /// with the largest sum. With nothing placed every sum is 0, none beats the start value,
        /// and index 0 wins. Example: A(0,0), B(1,0), C(5,0) give A first, then C (5 beats 1), then
        /// B.
        /// </summary>
        private Shape FindShapeWithLargestCombindedDistance(List<Shape> listOfReferenceShapes)
        {
            if (listOfReferenceShapes.Count == 1)
                return listOfReferenceShapes[0];

            if (listOfReferenceShapes.Count == 0)
                throw new Exception("can't find a shape in an empty list. duh.");

            // Starting at 0 with a strict comparison means that on ties the earliest candidate
            // wins, and candidates at zero total distance fall back to index 0.
            var largestCombinedEuclideanDistance = 0.0;
            var largestIndex = 0;
            for (int i = 0; i < listOfReferenceShapes.Count; ++i)
            {
                var combinedEuclideanDistance = 0.0;
                foreach (var shape in m_orderedReferenceShapes)
                {
                    combinedEuclideanDistance += shape.ReferencePositionMm.EuclideanDistance(listOfReferenceShapes[i].ReferencePositionMm);
                }

                if (combinedEuclideanDistance > largestCombinedEuclideanDistance)
                {
                    largestCombinedEuclideanDistance = combinedEuclideanDistance;
                    largestIndex = i;
                }
            }

            return listOfReferenceShapes[largestIndex];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Counts the ordered list; AddShape uses it to tell whether the pattern is empty.
        /// </summary>
        [Browsable(true)]
        [Category("Reference Pattern")]
        [DisplayName("Number of shapes")]
        public int NOfShapes
        {
            get { return m_orderedReferenceShapes.Count; }
        }

        [Browsable(false)]
        [DisplayName("Type of marker")]
        [Category("Reference Pattern")]

        public Markers MarkerType
        {
            get { return m_markerType; }
            set { m_markerType = value; }
        }
        /// <summary>
        /// Loaded once in the constructor, default 5; there is no setter.
        /// </summary>
        [Browsable(false)]
        public Double ToleranceScalePercent
        {
            get { return m_tolScalePerc; }
        }
        [Browsable(false)]
        public double ToleranceRotationPercent
        {
            get { return m_tolRotPerc; }
        }

        /// <summary>
        /// Absolute position of the first added marker, or the stored value, which all shape
        /// positions are relative to.
        /// </summary>
        [Browsable(false)]
        public SVVec2D ReferencePointOffsetMm
        {
            get { return m_referencePointOffsetMm; }
        }

        /// <summary>
        /// Grid entry for the shapes. The converter supplies the caption, the collection's
        /// descriptor supplies one row per shape, and the None-style editor shows no edit button.
        /// </summary>
        [Browsable(true)]
        [Category("Reference Pattern")]
        [TypeConverter(typeof(ShapeCollectionConverter))]
        [Editor(typeof(ShapeCollectionEditor), typeof(UITypeEditor))]
        [DisplayName("Reference Pattern")]
        public ShapeCollection Shapes
        {
            get { return m_shapeCollection; }
        }

        /// <summary>
        /// The relation object itself, so callers can use its Save, ToXml and ReadFromXml methods.
        /// </summary>
        public Array2RefPattern Array2RefPat { get { return m_array2RefPattern; } }

        [Browsable(false)]
        public SVVec2D Array2RefPatternMm
        {
            get { return m_array2RefPattern.OffsetMm; }
            set { m_array2RefPattern.OffsetMm = value; }
        }

        /// <summary>
        /// The X, Y, scale and rotation values are shown read-only in the grid. They are changed
        /// through Array2RefPatternMm and the write-only *Set properties below.
        /// </summary>
        [Category("Reference Pattern")]
        [DisplayName("Microarray X-Offset")]
        [Browsable(true)]
        public double Array2RefPatternMmX
        {
            get { return m_array2RefPattern.OffsetMm.X; }
        }

        [Category("Reference Pattern")]
        [DisplayName("Microarray Y-Offset")]
        [Browsable(true)]
        public double Array2RefPatternMmY
        {
            get { return m_array2RefPattern.OffsetMm.Y; }
        }

        [Category("Reference Pattern")]
        [DisplayName("Microarray Scaling Factor")]
        [Browsable(true)]
        public Double Array2RefPatternScalingFactor
        {
            get { return m_array2RefPattern.ScalingFactor; }
        }

        [Category("Reference Pattern")]
        [DisplayName("Microarray Rotation Angle")]
        [Browsable(true)]
        public double Array2RefPatternRotationAngle
        {
            get { return m_array2RefPattern.RotationAngleDeg; }
        }

        /// <summary>
        /// Write-only counterparts of the read-only grid properties, so the grid cannot edit scale
        /// and rotation while code still can.
        /// </summary>
        public Double Array2RefPatternScalingFactorSet
        {
            set { m_array2RefPattern.ScalingFactor = value; }
        }

        public double Array2RefPatternRotationAngleSet
        {
            set { m_array2RefPattern.RotationAngleDeg = value; }
        }



        #endregion

        #region Fields
        /// <summary>
        /// Holds the same shapes in the same order as m_orderedReferenceShapes, and is rebuilt
        /// together with it.
        /// </summary>
        private readonly MicroArrayRefPattern2.ShapeCollection m_shapeCollection;
        /// <summary>
        /// Source of truth for indices used by GetShape, GetPositionMm and GetAbsPositionMm, and
        /// for the distance ordering.
        /// </summary>
        private readonly List<Shape> m_orderedReferenceShapes;
        private MicroArrayRefPattern2.Markers m_markerType;
        private readonly double m_tolScalePerc;
        private readonly double m_tolRotPerc;
        /// <summary>
        /// The constructor replaces this default instance with one read from the configuration.
        /// </summary>
        private readonly Array2RefPattern m_array2RefPattern = new Array2RefPattern();
        /// <summary>
        /// Kept for Save and AddShape. Its XmlPath is changed by nearly every method here, so no
        /// caller can rely on a path set before calling into this class.
        /// </summary>
        private SVXMLConfigFile m_configFile;
        private readonly String m_xPathBase;
        private readonly String m_xPathTolerances;
        private readonly String m_xPathFeatures;
        /// <summary>
        /// Shape positions are stored relative to this point; it is set from the configuration or
        /// by the first AddShape on an empty pattern.
        /// </summary>
        private SVVec2D m_referencePointOffsetMm;
        /// <summary>
        /// Used only by DetermineShape. Shapes created by AddShape read their tolerances from the
        /// configuration again instead of from these fields.
        /// </summary>
        private readonly ShapeOutlineTolerances m_shapeTolOutline;
        private readonly ShapeRectTolerances m_shapeTolRect;
        private readonly ShapeCircleTolerances m_shapeTolCircle;
        #endregion
    }
}
