/*
 * Holds one channel's spot results as rows of features whose meaning comes by position from a
 * shared header list, and moves them between memory, the result XML and a CSV file. Analysis code
 * fills ItemsHeader and Items through the Add methods. ToXml writes each feature as an attribute
 * named by its header, and ReadFromXml rebuilds both lists from those attributes, giving each
 * value its type again through Parse. Format and Parse are the two halves of every text
 * conversion, and both use the invariant culture, so a value written on one machine locale reads
 * back on any other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// The result of one channel of an experiment (a well): one item per spot with the features
    /// named by ItemsHeader, the images stored for it and the transformation of the micro array
    /// into the image. In the result XML it is the element ChannelConfig&lt;ChannelID&gt; with one
    /// Item element per spot whose attributes are the features (the layout ScanJob.xsl reads).
    /// </summary>
    public class SVExperimentChannelResult : ExperimentChannelResult
    {
        /// <summary>
        /// Feature names used as XML attribute names and header entries, and as the keys that
        /// choose a value type in Parse; a name with no case there reads back as a string.
        /// </summary>
        public const string SPOT_ID = "SpotID";
        public const string SPOT_NAME = "Name";
        public const string FOUND = "Found";
        public const string POS_X = "PosX";
        public const string POS_Y = "PosY";
        public const string POS_NOM_X = "PosNomX";
        public const string POS_NOM_Y = "PosNomY";
        public const string RECT = "Rect";
        public const string CONTOUR = "Contour";
        public const string DIAMETER = "Diameter";
        public const string SPOT_AREA = "SpotArea";
        public const string SPOT_MEAN = "SpotMean";
        public const string SPOT_MEDIAN = "SpotMedian";
        public const string SPOT_STDDEV = "SpotStdDev";
        public const string SPOT_SUM = "SpotSum";
        public const string SPOT_SATURATED_PERCENTAGE = "SpotSaturatedPercentage";
        public const string BKG_AREA = "BkgArea";
        public const string BKG_MEAN = "BkgMean";
        public const string BKG_MEDIAN = "BkgMedian";
        public const string BKG_STDDEV = "BkgStdDev";
        public const string BKG_SUM = "BkgSum";

        /// <summary>
        /// Every number and date is written and parsed with this culture, so 0.5 is always "0.5"
        /// and never "0,5" on a machine set to a comma locale.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// All collections start empty and Transform stays null until it is set; while it is null,
        /// ToXml writes no Transform attribute.
        /// </summary>
        public SVExperimentChannelResult(string experimentId, string experimentName, string channelId)
        {
            m_ExperimentID = experimentId;
            m_ExperimentName = experimentName;
            ChannelID = channelId;
            ChannelDescription = "";
            Items = new List<SVExperimentResultItem>();
            ItemsHeader = new List<string>();
            StoredImageFileNames = new Dictionary<string, Dictionary<string, string>>();
        }

        public string ChannelID { get; private set; }
        public string ChannelDescription { get; set; }
        public double ImageResolutionPixPerMm { get; set; }
        public double SystemImageResolutionPixPerMm { get; set; }
        public SVMatrix2D Transform { get; set; }
        public List<SVExperimentResultItem> Items { get; private set; }
        public List<string> ItemsHeader { get; private set; }

        /// <summary>
        /// The stored images by image type, each by name (Image_1 ...) to its file name in the job
        /// folder.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> StoredImageFileNames { get; private set; }

        /// <summary>
        /// The item's Features list is matched to ItemsHeader by index, so its features must be in
        /// the same order as the headers.
        /// </summary>
        public void AddResultItem(SVExperimentResultItem item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// A feature column; a name given again (e.g. by a second analysis) is kept once.
        /// </summary>
        public void AddResultItemsHeader(string header)
        {
            // A repeated name keeps its first index, so feature positions already stored in items
            // stay valid.
            if (!ItemsHeader.Contains(header))
            {
                ItemsHeader.Add(header);
            }
        }

        public override void ToXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "Description", ChannelDescription);
            // The round-trip "o" format keeps the DateTimeKind, which ReadFromXml restores through
            // DateTimeStyles.RoundtripKind.
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "ProcessTime", ProcessTime.ToString("o", Invariant));
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "ErrorID", ErrorID);
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "ErrorMessage", ErrorMessage ?? "");
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "ImageResolutionPixPerMm", Format(ImageResolutionPixPerMm));
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "SystemImageResolutionPixPerMm", Format(SystemImageResolutionPixPerMm));
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "StoredImageFileName", StoredImageFileName ?? "");
            if (Transform != null)
            {
                // The six matrix values are separated by spaces in the order M00 M01 M02 M10 M11
                // M12, the order in which ReadFromXml assigns them back.
                XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "Transform", string.Join(" ",
                    new[] { Transform.M00, Transform.M01, Transform.M02, Transform.M10, Transform.M11, Transform.M12 }.Select(v => Format(v))));
            }

            // A StoredImages element is written even when no images are stored; each image type
            // becomes a child element whose attributes map image names to file names, so both must
            // be valid XML names.
            XmlElement images = xmlDoc.CreateElement("StoredImages");
            foreach (var type in StoredImageFileNames)
            {
                XmlElement typeNode = xmlDoc.CreateElement(type.Key);
                foreach (var image in type.Value)
                {
                    typeNode.SetAttribute(image.Key, image.Value);
                }
                images.AppendChild(typeNode);
            }
            xmlNode.AppendChild(images);

            foreach (SVExperimentResultItem item in Items)
            {
                XmlElement itemNode = xmlDoc.CreateElement("Item");
                itemNode.SetAttribute("ID", item.ID);
                // Bounded by both counts: an item with fewer features than headers has no
                // attributes for the missing ones, and features beyond the header count are not
                // written.
                for (int i = 0; i < ItemsHeader.Count && i < item.Features.Count; i++)
                {
                    itemNode.SetAttribute(ItemsHeader[i], Format(item.Features[i]));
                }
                xmlNode.AppendChild(itemNode);
            }
        }

        public void ReadFromXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            // An unparsable ProcessTime keeps the old value and ErrorID falls back to 0. A missing
            // resolution reads as 0, because GetAttribute returns an empty string and ParseDouble
            // turns that into 0.
            XmlElement node = (XmlElement)xmlNode;
            ChannelDescription = node.GetAttribute("Description");
            DateTime time;
            if (DateTime.TryParse(node.GetAttribute("ProcessTime"), Invariant, DateTimeStyles.RoundtripKind, out time))
            {
                ProcessTime = time;
            }
            int errorId;
            int.TryParse(node.GetAttribute("ErrorID"), NumberStyles.Integer, Invariant, out errorId);
            ErrorID = errorId;
            if (node.HasAttribute("ErrorMessage"))
            {
                ErrorMessage = node.GetAttribute("ErrorMessage");
            }
            ImageResolutionPixPerMm = ParseDouble(node.GetAttribute("ImageResolutionPixPerMm"));
            SystemImageResolutionPixPerMm = ParseDouble(node.GetAttribute("SystemImageResolutionPixPerMm"));
            StoredImageFileName = node.GetAttribute("StoredImageFileName");
            // Expects at least six numbers separated by spaces; any value that does not parse
            // becomes 0.
            if (node.HasAttribute("Transform"))
            {
                double[] m = node.GetAttribute("Transform").Split(' ').Select(ParseDouble).ToArray();
                Transform = new SVMatrix2D { M00 = m[0], M01 = m[1], M02 = m[2], M10 = m[3], M11 = m[4], M12 = m[5] };
            }

            // The scalars above are already set; clearing the lists makes a repeated read replace
            // their contents rather than append to them.
            Items.Clear();
            ItemsHeader.Clear();
            StoredImageFileNames.Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "StoredImages")
                {
                    foreach (XmlNode type in child.ChildNodes)
                    {
                        // The attributes of each type element become its name-to-file map; a later
                        // element with the same name replaces an earlier one.
                        StoredImageFileNames[type.Name] = type.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value);
                    }
                }
                else if (child.Name == "Item")
                {
                    var item = new SVExperimentResultItem(((XmlElement)child).GetAttribute("ID"));
                    // Headers are taken from the attributes in document order and each value is
                    // appended to Features in the same order, so positions line up when every item
                    // has the same attributes in the same order, as ToXml writes them. The ID
                    // attribute is skipped because the item holds it.
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        if (attribute.Name == "ID") continue;
                        AddResultItemsHeader(attribute.Name);
                        item.Features.Add(Parse(attribute.Name, attribute.Value));
                    }
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Writes &lt;folder&gt;/&lt;name&gt;_ChannelConfig&lt;ChannelID&gt;.csv: the item id and
        /// the features (without rectangle and contour), separated by ';'.
        /// </summary>
        public void SaveToCSVFile(string folder, string name)
        {
            // Rect and Contour are left out; Format writes a rectangle with ';', which would split
            // its cell in this ';'-separated file.
            var columns = ItemsHeader.Where(h => h != RECT && h != CONTOUR).ToList();
            var text = new StringBuilder();
            text.AppendLine("ID;" + string.Join(";", columns));
            foreach (SVExperimentResultItem item in Items)
            {
                text.Append(item.ID);
                foreach (string column in columns)
                {
                    // The index is looked up in the full header because features are aligned to
                    // it, not to the filtered list. With headers [SpotID, Rect, SpotMean],
                    // SpotMean is CSV column 1 but feature index 2. An item with too few features
                    // gets an empty cell.
                    int index = ItemsHeader.IndexOf(column);
                    text.Append(';').Append(index < item.Features.Count ? Format(item.Features[index]) : "");
                }
                text.AppendLine();
            }
            // WriteAllText replaces any existing file of that name.
            File.WriteAllText(Path.Combine(folder, name + "_ChannelConfig" + ChannelID + ".csv"), text.ToString());
        }

        /// <summary>
        /// Numbers in the invariant culture without exponent (read as numbers by ScanJob.xsl),
        /// a rectangle as "x;y;w;h", a contour as "x,y x,y ...".
        /// </summary>
        private static string Format(object value)
        {
            // "0.##########" allows at most ten decimals and never an exponent: 1.5E-05 becomes
            // "0.000015", 2.0 becomes "2", and magnitudes below 5E-11 round to "0".
            if (value is double || value is float)
            {
                return Convert.ToDouble(value).ToString("0.##########", Invariant);
            }
            if (value is Rectangle)
            {
                var r = (Rectangle)value;
                return string.Format(Invariant, "{0};{1};{2};{3}", r.X, r.Y, r.Width, r.Height);
            }
            // A contour is an ArrayList whose entries must all be Point; each becomes "x,y" and
            // they are joined by spaces, e.g. "3,4 5,6".
            if (value is ArrayList)
            {
                return string.Join(" ", ((ArrayList)value).Cast<object>().Select(p => string.Format(Invariant, "{0},{1}", ((Point)p).X, ((Point)p).Y)));
            }
            // Ints, uints, bools and strings use their invariant text; a bool becomes "True" or
            // "False", which bool.Parse reads back.
            return Convert.ToString(value, Invariant);
        }

        /// <summary>
        /// A feature read back in the type the analysis gives it.
        /// </summary>
        private static object Parse(string header, string text)
        {
            // Each type mirrors what Format writes; for example, Rectangle(1,2,3,4) goes to
            // "1;2;3;4" and back. Non-numeric text under an int or uint header makes Parse throw,
            // while the double headers fall back to 0.
            switch (header)
            {
                case FOUND:
                    return bool.Parse(text);
                case POS_X:
                case POS_Y:
                case POS_NOM_X:
                case POS_NOM_Y:
                case DIAMETER:
                    return int.Parse(text, Invariant);
                case SPOT_AREA:
                case SPOT_SUM:
                case BKG_AREA:
                case BKG_SUM:
                case SPOT_SATURATED_PERCENTAGE:
                    return uint.Parse(text, Invariant);
                case SPOT_MEAN:
                case SPOT_MEDIAN:
                case SPOT_STDDEV:
                case BKG_MEAN:
                case BKG_MEDIAN:
                case BKG_STDDEV:
                    return ParseDouble(text);
                case RECT:
                    int[] r = text.Split(';').Select(s => int.Parse(s, Invariant)).ToArray();
                    return new Rectangle(r[0], r[1], r[2], r[3]);
                case CONTOUR:
                    var contour = new ArrayList();
                    // Empty entries are dropped, so a doubled or trailing space adds no point and
                    // an empty string gives an empty contour.
                    foreach (string p in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] xy = p.Split(',');
                        contour.Add(new Point(int.Parse(xy[0], Invariant), int.Parse(xy[1], Invariant)));
                    }
                    return contour;
                // Headers without a case, such as SpotID or Name, stay strings.
                default:
                    return text;
            }
        }

        /// <summary>
        /// Returns 0 for empty or non-numeric text, because TryParse sets its out value to 0 when
        /// it fails.
        /// </summary>
        private static double ParseDouble(string text)
        {
            double value;
            double.TryParse(text, NumberStyles.Float, Invariant, out value);
            return value;
        }
    }
}
