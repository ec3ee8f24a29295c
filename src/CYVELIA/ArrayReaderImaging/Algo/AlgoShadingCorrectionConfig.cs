using CYVELIA.Imaging;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Algo
{
	/// <summary>
	/// Contains all shading correction configuration settings.
	/// </summary>
	public class AlgoShadingCorrectionConfig
	{
		private const string m_xmlBasePath = "Shading/Settings";

		/// <summary>
		/// XML Reader
		/// </summary>
		private readonly SVXMLConfigFile m_xmlFile;

		/// <summary>
		/// Indicates whether the algorithm is selected and to be executed or not.
		/// </summary>
		private bool m_active;

		/// <summary>
		/// Private constructor: it sets the default for a missing entry, and instances are made
		/// only through the XML constructor.
		/// </summary>
		private AlgoShadingCorrectionConfig()
		{
			m_active = false;
		}

		public AlgoShadingCorrectionConfig(SVXMLConfigFile xmlFile) : this()
		{
			m_xmlFile = xmlFile;
			m_xmlFile.XmlPath = m_xmlBasePath;

			m_xmlFile.Read("Active", out m_active, m_active);
		}

		public void Save()
		{
			// The path is reset because another config may have moved the shared XML file cursor
			// since load.
			m_xmlFile.XmlPath = m_xmlBasePath;

			m_xmlFile.Write("Active", m_active);
		}

		#region Properties
		public bool Active
		{
			get {
				return m_active;
			}
			set {
				m_active = value;
			}
		}
		#endregion
	}
}
