/*
 * Holds registration settings, read once from the Registration/Settings group of an XML
 * configuration file and exposed read-only. The parameterless constructor fills in built-in
 * defaults. The file constructor runs it first, so each Read gets the current field value as its
 * fallback; an entry missing from the file keeps its default, e.g. XmaxDisplacementMm stays 0.2.
 * There are no setters, so the values change only in that constructor.
 */
using System.ComponentModel;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Algo
{
	[Browsable(false)]
	public class AlgoRegistrationConfig
	{
		private const string m_xmlBasePath = "Registration/Settings";
		private readonly SVXMLConfigFile m_xmlFile;

		private double m_XmaxDisplacementMm;
		private double m_YmaxDisplacementMm;

		private double m_MinWithForStitchingMm;
		private double m_MinHeightForStitchingMm;
		private double m_XcutterAreaSizeMm;
		private double m_YcutterAreaSizeMm;

		private string m_RegistrationTypeFlair;
		private string m_RegistrationTypeClair;

		private double m_ROIMarginHeight;
		private double m_ROIMarginWidth;

		/// <summary>
		/// Create the registration configuration object.
		/// </summary>
		public AlgoRegistrationConfig()
		{
			m_XmaxDisplacementMm = 0.2;
			m_YmaxDisplacementMm = 0.2;

			m_MinWithForStitchingMm = 0.5;
			m_MinHeightForStitchingMm = 0.5;
			m_XcutterAreaSizeMm = 0.4;
			m_YcutterAreaSizeMm = 0.4;

			// The two registration types are plain strings; nothing here checks them against known
			// names.
			m_RegistrationTypeFlair = "TMWithSobelAndDustFilter";
			m_RegistrationTypeClair = "TMWeightEdges";

			m_ROIMarginHeight = 0.5;
			m_ROIMarginWidth = 0.5;
		}

		public AlgoRegistrationConfig(SVXMLConfigFile xmlFile) : this()
		{
			m_xmlFile = xmlFile;
			// Set before reading because every Read resolves its name relative to XmlPath on the
			// file object.
			m_xmlFile.XmlPath = m_xmlBasePath;

			m_xmlFile.Read("XmaxDisplacementMm", out m_XmaxDisplacementMm, m_XmaxDisplacementMm);
			m_xmlFile.Read("YmaxDisplacementMm", out m_YmaxDisplacementMm, m_YmaxDisplacementMm);

			m_xmlFile.Read("MinWithForStitchingMm", out m_MinWithForStitchingMm, m_MinWithForStitchingMm);
			m_xmlFile.Read("MinHeightForStitchingMm", out m_MinHeightForStitchingMm, m_MinHeightForStitchingMm);
			m_xmlFile.Read("XcutterAreaSizeMm", out m_XcutterAreaSizeMm, m_XcutterAreaSizeMm);
			m_xmlFile.Read("YcutterAreaSizeMm", out m_YcutterAreaSizeMm, m_YcutterAreaSizeMm);

			m_xmlFile.Read("RegistrationTypeFlair", out m_RegistrationTypeFlair, m_RegistrationTypeFlair);
			m_xmlFile.Read("RegistrationTypeClair", out m_RegistrationTypeClair, m_RegistrationTypeClair);

			m_xmlFile.Read("ROIMarginHeight", out m_ROIMarginHeight, m_ROIMarginHeight);
			m_xmlFile.Read("ROIMarginWidth", out m_ROIMarginWidth, m_ROIMarginWidth);
		}

		public void Save() {
		}

		[Browsable(false)]
		public double XmaxDisplacementMm
		{
			get
			{
				return m_XmaxDisplacementMm;
			}
		}
		
		[Browsable(false)]
		public double YmaxDisplacementMm
		{
			get
			{
				return m_YmaxDisplacementMm;
			}
		}
		
		[Browsable(false)]
		public double MinWithForStitchingMm
		{
			get
			{
				return m_MinWithForStitchingMm;
			}
		}
		
		[Browsable(false)]
		public double MinHeightForStitchingMm
		{
			get
			{
				return m_MinHeightForStitchingMm;
			}
		}

		[Browsable(false)]
		public double XcutterAreaSizeMm
		{
			get
			{
				return m_XcutterAreaSizeMm;
			}
		}

		[Browsable(false)]
		public double YcutterAreaSizeMm
		{
			get
			{
				return m_YcutterAreaSizeMm;
			}
		}

		[Browsable(false)]
		public string RegistrationTypeFlair
		{
			get
			{
				return m_RegistrationTypeFlair;
			}
		}
		
		[Browsable(false)]
		public string RegistrationTypeClair
		{
			get
			{
				return m_RegistrationTypeClair;
			}
		}

		[Browsable(false)]
		public double ROIMarginHeight
		{
			get
			{
				return m_ROIMarginHeight;
			}
		}
		
		[Browsable(false)]
		public double ROIMarginWidth
		{
			get
			{
				return m_ROIMarginWidth;
			}
		}
	}
}
