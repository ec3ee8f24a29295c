/*
 * Holds the two border percentages of the sharpness settings. They are loaded from and saved to an
 * XML config file under the "Sharpness" path, and binary serialization writes them under the same
 * key names.
 */
using System;
using System.Runtime.Serialization;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
	[Serializable()]
	public class AlgoSharpnessConfig : ISerializable
	{
		private const string m_xmlBasePath = "Sharpness";

		// For XML stuff
		private SVXMLConfigFile m_xmlFile;
		private float m_xBorderPercent = 0.33333334f;
		private float m_yBorderPercent = 0.33333334f;

		public AlgoSharpnessConfig()
		{
		}

		public AlgoSharpnessConfig(SVXMLConfigFile xmlFile) : this()
		{
			m_xmlFile = xmlFile;
			// Selects the section before reading. Save sets it again, so writes land in this
			// section whatever path the shared file object was last given.
			m_xmlFile.XmlPath = m_xmlBasePath;

			// The field initializers are passed as the third argument alongside each key.
			m_xmlFile.Read<float>("XBorderPercent", out m_xBorderPercent, m_xBorderPercent);
			m_xmlFile.Read<float>("YBorderPercent", out m_yBorderPercent, m_yBorderPercent);
		}

		/// <summary>
		/// Needs m_xmlFile, which only the XML constructor or Save(SVXMLConfigFile) sets; after the
		/// parameterless constructor, only the overload works.
		/// </summary>
		public void Save()
		{
			m_xmlFile.XmlPath = m_xmlBasePath;
			m_xmlFile.Write<float>("XBorderPercent", m_xBorderPercent);
			m_xmlFile.Write<float>("YBorderPercent", m_yBorderPercent);
		}

		public void Save(SVXMLConfigFile xmlFile)
		{
			m_xmlFile = xmlFile;
			Save();
		}

		public float XBorderPercent
		{
			get { return m_xBorderPercent; }
			set { m_xBorderPercent = value; }
		}

		public float YBorderPercent
		{
			get { return m_yBorderPercent; }
			set { m_yBorderPercent = value; }
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("XBorderPercent", XBorderPercent);
			info.AddValue("YBorderPercent", YBorderPercent);
		}
	}
}
