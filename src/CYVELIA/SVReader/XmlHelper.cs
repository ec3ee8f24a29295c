/*
 * Reads and writes typed values as XML element text and attributes through TypeConverters with a
 * fixed en-US culture, so numbers read back the same on any machine locale. The write helpers
 * create a node on the given XmlDocument and append it. The read helpers find a child element by
 * XPath, or an attribute, and convert its text back through a cached converter. ArrayLists are
 * flattened to pipe-separated text plus a type name, and ConvertStringToArrayList resolves that
 * name back through a cached Type lookup. Both caches are static dictionaries shared by all
 * callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace CYVELIA.SVReader
{
    public static class DisposeUtils
    {
        /// <summary>
        /// As an extension method, this lets callers write x.DisposeIfNotNull() on a reference that
        /// may be null.
        /// </summary>
        public static void DisposeIfNotNull(this IDisposable disposable)
        {
            if (disposable != null)
                disposable.Dispose();
        }
    }

    /// <summary>
    /// Contains Xml helper functions
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// The false argument disables user overrides, so '.' is always the decimal separator: 1.5
        /// is written as "1.5".
        /// </summary>
        public static CultureInfo cultureInfo = new CultureInfo("en-US", false);
        /// <summary>
        /// Lazily filled by GetTypeConverter and keyed by Type.
        /// </summary>
        private static Dictionary<Type, TypeConverter> typeConverterDictionary = new Dictionary<Type, TypeConverter>();
        /// <summary>
        /// Maps a type name to the resolved Type, storing null results as well; it is filled by
        /// GetTypeFromString.
        /// </summary>
        private static Dictionary<string, Type> typeDictionary = new Dictionary<string, Type>();

        public static void AddElementToNode<T>(XmlDocument xmlDoc, XmlNode xmlNode, string name, T value)
        {
            XmlElement element = xmlDoc.CreateElement(name);
            // The converter is looked up directly here, not through the GetTypeConverter cache.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));

            // Example: a double 0.25 becomes the text "0.25".
            element.InnerText = converter.ConvertToString(null, cultureInfo, value);

            xmlNode.AppendChild(element);
        }

        public static void AddElementToNode(XmlDocument xmlDoc, XmlNode xmlNode, string name, string value)
        {
            AddElementToNode<string>(xmlDoc, xmlNode, name, value);
        }

        public static void AddAttributeToNode<T>(XmlDocument xmlDoc, XmlNode xmlNode, string name, T value)
        {
            XmlAttribute attribute = xmlDoc.CreateAttribute(name);
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            attribute.Value = converter.ConvertToString(null, cultureInfo, value);

            // Append removes any existing attribute with the same name before adding this one.
            xmlNode.Attributes.Append(attribute);
        }

        public static void AddAttributeToNode(XmlDocument xmlDoc, XmlNode xmlNode, string name, string value)
        {
            AddAttributeToNode<string>(xmlDoc, xmlNode, name, value);
        }

        public static void GetElementFromNode<T>(XmlNode xmlNode, string name, out T value)
        {
            // The name is an XPath expression, so a relative path like "a/b" also works. A missing
            // node makes this line throw NullReferenceException.
            value = ConvertFromStringToT<T>(xmlNode.SelectSingleNode(name).InnerText);
        }

        public static void GetElementFromNode<T>(XmlNode xmlNode, string name, out T value, T defaultVal)
        {
            // The default is used only when the node is missing and defaultVal is non-null; with a
            // null default, a missing node still throws. For value types, defaultVal is never
            // null.
            if (xmlNode.SelectSingleNode(name) == null && defaultVal != null)
            {
                value = defaultVal;
                return;
            }
            value = ConvertFromStringToT<T>(xmlNode.SelectSingleNode(name).InnerText);
        }

        public static void GetElementFromNode(XmlNode xmlNode, string name, out string value)
        {
            GetElementFromNode<string>(xmlNode, name, out value);
        }

        public static void GetElementFromNode(XmlNode xmlNode, string name, out string value, string defaultVal)
        {
            GetElementFromNode<string>(xmlNode, name, out value, defaultVal);
        }

        /// <summary>
        /// Converts an attribute of the given xmlNode to the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlNode">xml node whose attribute should be retreived</param>
        /// <param name="name">name of the attribute to get from the xml node</param>
        /// <param name="value">retrieved value</param>
        public static void GetAttributeFromNode<T>(XmlNode xmlNode, string name, out T value)
        {
            XmlElement element = xmlNode as XmlElement;
            // GetAttribute returns "" for an absent attribute. For string that gives "", while
            // numeric converters reject it with an exception.
            value = ConvertFromStringToT<T>(element.GetAttribute(name));
        }

        public static void GetAttributeFromNode(XmlNode xmlNode, string name, out string value)
        {
            GetAttributeFromNode<string>(xmlNode, name, out value);
        }


        /// <summary>
        /// uses a hash dictionary to cache typeconverters, fixing performance issues with TypeDescriptor.GetConvert...........
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static TypeConverter GetTypeConverter(Type type)
        {
            TypeConverter rval = null;
            // Only the first request for a type queries TypeDescriptor; later requests return the
            // stored instance.
            if (!typeConverterDictionary.TryGetValue(type, out rval))
            {
                rval = TypeDescriptor.GetConverter(type);
                typeConverterDictionary[type] = rval;
            }
            return rval;
        }

        private static T ConvertFromStringToT<T>(string value)
        {
            Type t = typeof(T);
            TypeConverter converter = GetTypeConverter(t);
            // The cast needs the converter to return exactly T; with en-US, "1.5" parses to 1.5
            // for double.
            return (T)converter.ConvertFrom(null, cultureInfo, value);
        }

        public static string ConvertArrayListToString(ArrayList list, out string contentType)
        {
            string returnValue = "";
            contentType = "";
            Type type = null;
            if (list.Count > 0)
            {
                // The element type is taken only from the first item, and every item is converted
                // with that converter. contentType holds the full type name, such as
                // "System.Int32".
                type = list[0].GetType();
                contentType = type.ToString();
            }
            if (type != null)
            {
                TypeConverter converter = GetTypeConverter(type);
                if (converter != null)
                {
                    foreach (object v in list)
                    {
                        // Each item is followed by "|", so [1, 2] becomes "1|2|". An empty list
                        // returns "" with contentType "".
                        returnValue += converter.ConvertToString(null, cultureInfo, v) + "|";
                    }
                }
            }
            return returnValue;
        }

        public static ArrayList ConvertStringToArrayList(string valueString, string contentType)
        {
            ArrayList rval = new ArrayList();
            // The trailing "|" would produce an empty last entry, so it is removed before splitting.
            if (valueString.EndsWith("|"))
                valueString = valueString.Substring(0, valueString.Length - 1);
            // Example: "1|2|" is trimmed to "1|2" and split into "1" and "2".
            string[] valueStringArray = valueString.Split('|');
            // A plain name such as "System.Int32" resolves through Type.GetType, and
            // System.Drawing types rely on the fallback in GetTypeFromString.
            Type type = GetTypeFromString(contentType);
            if (type != null)
            {
                TypeConverter converter = GetTypeConverter(type);
                if (converter != null)
                {
                    foreach (string value in valueStringArray)
                    {
                        // Null conversion results are dropped, so the list can be shorter than the
                        // number of pieces.
                        object o = converter.ConvertFromString(null, cultureInfo, value);
                        if (o != null) rval.Add(o);
                    }
                }
            }
            return rval;
        }

        public static Type GetTypeFromString(string typeString)
        {
            Type rval = null;
            // Because null results are cached too, an unresolvable name reaches Type.GetType only
            // once.
            if (!typeDictionary.TryGetValue(typeString, out rval))
            {
                rval = Type.GetType(typeString);
                typeDictionary[typeString] = rval;
            }
            if (rval == null)
            {
                object type = null;
                // Point and Rectangle are resolved by boxing a default value and taking its type.
                // That result is not written back to the cache, and any other unresolved name
                // returns null.
                if (typeString == "System.Drawing.Point")
                {
                    type = new Point();
                }
                else if (typeString == "System.Drawing.Rectangle")
                {
                    type = new Rectangle();
                }
                if (type != null)
                {
                    rval = type.GetType();
                }
            }
            return rval;
        }
    }
}
