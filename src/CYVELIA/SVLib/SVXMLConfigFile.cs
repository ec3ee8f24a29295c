using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Linq;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// Keeps one XmlDocument in memory; only writes of an attribute and Add save it back to the
    /// file, while ClearAttribute and ClearNode change memory alone until a later save.
    /// </summary>
    public sealed class SVXMLConfigFile
    {
        /// <summary>
        /// The xml document which contains the configuration
        /// </summary>
        readonly XmlDocument m_xmlDocument;

        /// <summary>
        /// file path of xml configuration file
        /// </summary>
        readonly string m_filePath;

        /// <summary>
        /// Name of the root node
        /// </summary>
        readonly string m_rootNodeName;

        /// <summary>
        /// Path to the last added/read node.
        /// Used to group a set of attribute calls from a common node
        /// </summary>
        string m_xmlPath;

        /// <summary>
        /// Create or load an xml configuration file
        /// </summary>
        /// <param name="filePath">path to the xml configuration file which is loaded or created</param>
        /// <param name="rootNodeName">name of the root node of the config. The root node must already exist or must be created with <see cref="create"/></param>
        public SVXMLConfigFile(string filePath, string rootNodeName)
            : this(filePath, rootNodeName, false)
        { }

        /// <summary>
        /// Create or load an xml configuration file
        /// </summary>
        /// <param name="filePath">path to the xml configuration file which is loaded or created</param>
        /// <param name="rootNodeName">name of the root node of the config. The root node must already exist or must be created with <see cref="create"/></param>
        /// <param name="create">if true, the new root node is created to store the new configurations</param>
        public SVXMLConfigFile(string filePath, string rootNodeName, bool create)
        {
            m_xmlDocument = new XmlDocument();
            m_filePath = filePath;
            m_rootNodeName = rootNodeName;
            // A trailing slash is dropped so that appending the separated XmlPath yields
            // "root/sub" rather than "root//sub".
            m_rootNodeName = m_rootNodeName.TrimEnd('/');
            m_xmlPath = "";

            if (create)
            {
                // The root name is pasted into markup unescaped, so it must be a valid XML element
                // name or LoadXml throws.
                m_xmlDocument.LoadXml("<" + m_rootNodeName + "></" + m_rootNodeName + ">");
                XmlDeclaration declaration = m_xmlDocument.CreateXmlDeclaration("1.0", null, null);
                m_xmlDocument.InsertBefore(declaration, m_xmlDocument.DocumentElement);
            }
            else
            {
                try
                {
                    // Any load failure (missing file, bad XML) falls through to an empty root, so
                    // existing content of an unreadable file is overwritten on the next save.
                    m_xmlDocument.Load(m_filePath);
                }
                catch
                {
                    m_xmlDocument.LoadXml("<" + m_rootNodeName + "></" + m_rootNodeName + ">");
                    XmlDeclaration declaration = m_xmlDocument.CreateXmlDeclaration("1.0", null, null);
                    m_xmlDocument.InsertBefore(declaration, m_xmlDocument.DocumentElement);
                }
            }
        }

        /// <summary>
        /// Advanced usage.
        /// Set the path to the last added/read node.
        /// Used to group a set of attribute calls from a common node
        /// Also wrap the <see cref="Write(string,string)"/> and <see cref="Read(string,out string)"/> to auto-append path information to the attribute names. Relative path navigation on the attribute names is not possible!
        /// </summary>
        public string XmlPath
        {
            get { return m_xmlPath; }
            set
            {
                m_xmlPath = value;
            }
        }

        /// <summary>
        /// Write an attribute to the configuration file
        /// </summary>
        /// <param name="attribName">Node name\Attribute Name</param>
        public void Write(string attribName, string value)
        {

            // The XPath is the root name plus XmlPath, e.g. root "Cfg" and XmlPath "Cam/Lens" give
            // "Cfg/Cam/Lens".
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            // A missing node chain is created on demand, so Write never fails on an unknown path.
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath) ?? InsertMissingNode(xPath);

            WriteAttribute(node, attribName, value);
        }
        public void Write<T>(string attribName, T value)
        {
            // Values go through the invariant-style conversion so they read back the same
            // regardless of the machine culture.
            Write(attribName, ConvertFromTToString(value));
        }

        public void Add(List<SVXMLNode> nodes)
        {

            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath) ?? InsertMissingNode(xPath);

            foreach (var svXMLNode in nodes)
            {
                Add(node, svXMLNode.Node, svXMLNode.Attributes);
            }

            // Saved once after all nodes are appended, not per node.
            m_xmlDocument.Save(m_filePath);
        }

        /// <summary>
        /// Always appends a new element, so calling Add twice with the same names produces
        /// duplicate sibling nodes.
        /// </summary>
        void Add(XmlNode uppernode, string subnodesName, Dictionary<string, string> attributes)
        {
            XmlElement node;

            node = m_xmlDocument.CreateElement(subnodesName);
            uppernode.AppendChild(node);

            foreach (KeyValuePair<string,string> kv in attributes)
            {
                // The element is freshly created, so FindAttribute only matches a key repeated
                // within the same dictionary.
                XmlAttribute attrib = FindAttribute(node,kv.Key) ?? m_xmlDocument.CreateAttribute(kv.Key);
                attrib.Value = kv.Value;
                node.Attributes.Append(attrib);
            }
        }

        /// <summary>
        /// Read the configuration value to a configuration attribute.
        /// Wraps the <see cref="Read(string,out string,string)"/> function with default to null
        /// </summary>
        /// <param name="attribName">Node name/Attribute Name</param>
        /// <param name="value">holds the read configuration value if the attribute could be found</param>
        public void Read(string attribName, out string value)
        {
            Read(attribName, out value, null);
        }

        public List<Dictionary<string,string>> ReadSubnodes(string subnodesPath)
        {
            var ret = new List<Dictionary<string, string>>();
            // The path is used as given, not prefixed with the root name or XmlPath, so it must be
            // a full XPath.
            var subnodes = m_xmlDocument.SelectNodes(subnodesPath);
            if (subnodes != null)
                for (int i = 0; i < subnodes.Count; i++)
                {
                    XmlNode n = subnodes[i];
                    // Nodes without an attribute collection, such as text nodes, are skipped; an
                    // element with no attributes still gives an empty dictionary.
                    if (n.Attributes != null)
                    {
                        var dict = new Dictionary<string, string>();
                        ret.Add(dict);

                        for (int j = 0; j < n.Attributes.Count; j++)
                        {
                            // Attribute names are unique per element, so Dictionary.Add cannot hit
                            // a duplicate key here.
                            dict.Add(n.Attributes[j].Name, n.Attributes[j].Value);
                        }
                    }
                }
            return ret;
        }

        /// <summary>
        /// Read a configuration value from the configuration file.
        /// </summary>
        /// <param name="attribName">Node name/Attribute Name</param>
        /// <param name="value">holds the read configuration value</param>
        /// <param name="defaultValue">if the attribute and/or node does not exist, a new attribute or node is created with the specified attribute-value and is returned</param>
        public void Read(string attribName, out string value, string defaultValue)
        {
            // Build XML path
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);

            string retvalue;
            // A null default means the value is required: a missing node or attribute throws
            // instead of being created.
            if (node == null)
            {
                if (defaultValue != null)
                {
                    // Write creates the whole missing path and saves the file, so reading with a
                    // default also persists it.
                    Write(attribName, defaultValue);
                    retvalue = defaultValue;
                }
                else
                {
                    throw new SVXMLConfigFileException(string.Format("XML file " + m_filePath + ": path not valid('{0}')", xPath));
                }                
            }
            else
            {
                XmlAttribute attrib = FindAttribute(node, attribName);

                if (attrib == null)
                {
                    if (defaultValue != null)
                    {
                        WriteAttribute(node, attribName, defaultValue);
                        retvalue = defaultValue;
                    }
                    else
                    {
                        throw new SVXMLConfigFileException(string.Format("XML file " + m_filePath + ": attribute not valid ('{0}')", xPath + "->" + attribName));
                    }     
                }
                else
                {
                    retvalue = attrib.Value;
                }
            }

            value = retvalue;
        }

        public void Read<T>(string attribName, out T value)
        {
            string vstring;
            // No default, so a missing entry throws; conversion errors from a malformed value also
            // surface as exceptions.
            Read(attribName, out vstring, null);
            value = ConvertFromStringToT<T>(vstring);
        }
        public void Read<T>(string attribName, out T value, T defaultValue)
        {
            string vstring;
            Read(attribName, out vstring, ConvertFromTToString(defaultValue));
            value = ConvertFromStringToT<T>(vstring);
        }
        public T Read<T>(string attribName)
        {
            string vstring;
            Read(attribName, out vstring, null);
            return ConvertFromStringToT<T>(vstring);
        }
        public T Read<T>(string attribName, T defaultValue)
        {
            string vstring;
            Read(attribName, out vstring, ConvertFromTToString(defaultValue));
            return ConvertFromStringToT<T>(vstring);
        }

        /// <summary>
        /// Clear the content of a configuration attribute
        /// </summary>
        /// <param name="attribName">Node name/Attribute Name</param>
        public void ClearAttribute(string attribName)
        {
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                throw new SVXMLConfigFileException(string.Format("XML file " + m_filePath + ": node not valid('{0}')", xPath + "->" + attribName));
            }
            XmlAttribute attrib = FindAttribute(node, attribName);
            if (attrib != null)
            {
                // Only empties the value; the attribute itself stays, so ContainsAttrib still
                // returns true.
                attrib.RemoveAll();
            } 
        }

        /// <summary>
        /// Clear all configurations in a node
        /// </summary>
        public void ClearNode()
        {
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                throw new SVXMLConfigFileException(string.Format("XML file " + m_filePath + ": node not valid('{0}')", xPath));
            }
            // Removes child nodes and attributes alike; the change is not saved until a later
            // write.
            node.RemoveAll();
        }

        /// <summary>
        /// Return all attribute names in the current configuration node
        /// </summary>
        public string[] GetAtributeNames()
        {
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                throw new SVXMLConfigFileException(string.Format("XML file " + m_filePath + ": path not valid('{0}')", xPath));
            }

            string[] names = new string[node.Attributes.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = node.Attributes[i].Name;
            }
            return names;
        }
        public string[] GetChildNodeNames()
        {
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);
            // Unlike the other accessors, a missing node gives an empty array rather than an
            // exception.
            string[] names = new string[0];
            if (node != null)
            {
                var childNodes = node.ChildNodes;
                names = new string[childNodes.Count];

                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = childNodes[i].Name;
                }
            }
            return names;
        }

        public bool ContainsAttrib(string attribName)
        {
            bool attribFound = false;
            string xPath = m_rootNodeName + AddPathSeparator(m_xmlPath);
            XmlNode node = m_xmlDocument.SelectSingleNode(xPath);
            if (node != null)
            {
                XmlAttribute attrib = FindAttribute(node, attribName);
                if (attrib != null)
                {
                    attribFound = true;
                }
            }

            return attribFound;
        }

        XmlNode InsertMissingNode(string xPath)
        {

            // The path includes the root name as first segment, e.g. "Cfg/Cam/Lens" gives "Cfg",
            // "Cfg/Cam", "Cfg/Cam/Lens" as successive lookups.
            string[] path = xPath.Split('/');
            string currNodePath = "";
            XmlNode prevNode = m_xmlDocument.SelectSingleNode(m_rootNodeName);

            foreach (string s in path)
	        {
                currNodePath += s;
                XmlNode n = m_xmlDocument.SelectSingleNode(currNodePath);
                if (n == null)
                {
                    // Each segment is appended as markup under the previous node, so segment names
                    // must be valid element names without predicates.
                    prevNode.InnerXml += "<" + s + "></" + s + ">";
                }
                // Reselected after insertion because assigning InnerXml replaces the child nodes.
                prevNode = m_xmlDocument.SelectSingleNode(currNodePath);
                currNodePath += "/";
            }

            return prevNode;
        }

        XmlAttribute FindAttribute(XmlNode xmlNode, string attribName)
        {
            return xmlNode.Attributes.Cast<XmlAttribute>().FirstOrDefault(attrib => attrib.Name == attribName);
        }


        void WriteAttribute(XmlNode node, string attribName,string value)
        {
            // An existing attribute keeps its place and is updated; otherwise a new one is
            // appended.
            XmlAttribute attrib = FindAttribute(node,attribName) ?? m_xmlDocument.CreateAttribute(attribName);
            attrib.Value = value;
            node.Attributes.Append(attrib);

            m_xmlDocument.Save(m_filePath);
        }



        T ConvertFromStringToT<T>(string value)
        {
            // en-US with user overrides off gives a fixed '.' decimal separator, so files are
            // portable between cultures.
            CultureInfo invariantCulture = new CultureInfo("en-US", false);
            T retv;

            if (typeof(T) == typeof(System.Drawing.RectangleF))
            {
                // Values are split on ';' and each part parsed as a float, e.g. "1.5; 2; 10; 20"
                // gives X=1.5, Y=2, Width=10, Height=20; surrounding spaces are tolerated by
                // float.Parse.
                string[] vstrings = value.Split(';');
                if (vstrings.Length != 4)
                    throw new System.ArgumentException("No RectangleF");
                retv = (T)(object)new System.Drawing.RectangleF(float.Parse(vstrings[0], invariantCulture), float.Parse(vstrings[1], invariantCulture), float.Parse(vstrings[2], invariantCulture), float.Parse(vstrings[3], invariantCulture));
            }
            else if (typeof(T) == typeof(System.Drawing.PointF))
            {
                string[] vstrings = value.Split(';');
                if (vstrings.Length != 2)
                    throw new System.ArgumentException("No PointF");
                retv = (T)(object)new System.Drawing.PointF(float.Parse(vstrings[0], invariantCulture), float.Parse(vstrings[1], invariantCulture));
            }
            else if (typeof(T) == typeof(System.Drawing.SizeF))
            {
                string[] vstrings = value.Split(';');
                if (vstrings.Length != 2)
                    throw new System.ArgumentException("No SizeF");
                retv = (T)(object)new System.Drawing.SizeF(float.Parse(vstrings[0], invariantCulture), float.Parse(vstrings[1], invariantCulture));
            }
            else if (typeof(T) == typeof(System.Drawing.Color))
            {
                string[] vstrings = value.Split(';');
                if (vstrings.Length != 4)
                    throw new System.ArgumentException("No Color");
                retv = (T)(object)System.Drawing.Color.FromArgb(int.Parse(vstrings[0], invariantCulture), int.Parse(vstrings[1], invariantCulture), int.Parse(vstrings[2], invariantCulture), int.Parse(vstrings[3], invariantCulture));
            }
            else if (typeof(T) == typeof(byte[]))
            {
                string[] vstrings = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                retv = (T)(object)vstrings.Select(s => byte.Parse(s, invariantCulture)).ToArray();
            }
            else
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                // Other types are parsed by their type converter from string.
                retv = (T)converter.ConvertFrom(null, invariantCulture, value);
            }
            return retv;
        }
        string ConvertFromTToString<T>(T value)
        {
            string retv;

            CultureInfo invariantCulture = new CultureInfo("en-US", false);
            if (typeof(T) == typeof(System.Drawing.RectangleF))
            {
                System.Drawing.RectangleF rect = (System.Drawing.RectangleF)(object)value;
                // Stored as "Left; Top; Width; Height", the order the reader expects.
                retv = rect.Left.ToString(invariantCulture) + "; " + rect.Top.ToString(invariantCulture) + "; " + rect.Width.ToString(invariantCulture) + "; " + rect.Height.ToString(invariantCulture);
            }
            else if (typeof(T) == typeof(System.Drawing.PointF))
            {
                System.Drawing.PointF p = (System.Drawing.PointF)(object)value;
                retv = p.X.ToString(invariantCulture) + "; " + p.Y.ToString(invariantCulture);
            }
            else if (typeof(T) == typeof(System.Drawing.SizeF))
            {
                System.Drawing.SizeF s = (System.Drawing.SizeF)(object)value;
                retv = s.Width.ToString(invariantCulture) + "; " + s.Height.ToString(invariantCulture);
            }
            else if (typeof(T) == typeof(System.Drawing.Color))
            {
                System.Drawing.Color col = (System.Drawing.Color)(object)value;
                // Color is written as "A; R; G; B", e.g. opaque red gives "255; 255; 0; 0".
                retv = string.Format("{0}; {1}; {2}; {3}", col.A, col.R, col.G, col.B);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                string s = "";
                foreach (byte b in (byte[])(object)value)
                {
                    s += b.ToString() + "; ";
                }
                // Removes the final "; " separator, e.g. {1, 2} gives "1; 2"; an empty array gives
                // "".
                s = s.TrimEnd(';', ' ');
                retv = s;
            }
            else
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                retv = converter.ConvertToString(null, invariantCulture, value);
            }
            return retv;
        }
        string AddPathSeparator(string xmlPath) {
            string res = xmlPath;
            // Adds a leading '/' only to a non-empty path, so an empty XmlPath addresses the root
            // node itself.
            if (xmlPath.Length > 0 && !xmlPath.StartsWith("/"))
            {
                res = "/" + xmlPath;
            }
            return res;
        }
    }
}
