/*
 * Groups the rack settings: holder type, rack layout, flip and sharpness settings. All four are
 * read from one shared XML config file object in the constructor and saved back in the same order.
 * The attributes control how a property grid shows them: holder type and sharpness are hidden, and
 * layout and flip appear as expandable groups. Each part reads or writes through the same file
 * object, so any XmlPath one part sets is still in place when the next part starts.
 */
using System;
using System.ComponentModel;
using CYVELIA.SVReader.PlateHolderClasses;

namespace CYVELIA.SVReader.RackClasses
{
    public class RackConfiguration
    {
        private PlateHolderConfiguration m_PlateHolderConfiguration;
        private RackLayout m_rackLayout;
        private readonly AlgoFlipConfig m_flipConfig;
        private AlgoSharpnessConfig m_sharpnessConfig;

        public RackConfiguration(CYVELIA.SVLib.SVXMLConfigFile xmlFile)        
        {
            m_PlateHolderConfiguration = new PlateHolderConfiguration(xmlFile);
            m_rackLayout = new RackLayout(xmlFile);
            m_flipConfig = new AlgoFlipConfig(xmlFile);
            m_sharpnessConfig = new AlgoSharpnessConfig(xmlFile);
        }

        public void Save(CYVELIA.SVLib.SVXMLConfigFile xmlFile)
        {
            m_PlateHolderConfiguration.Save(xmlFile);
            m_rackLayout.Save(xmlFile);
            m_flipConfig.Save(xmlFile);
            m_sharpnessConfig.Save(xmlFile);
        }

        [Browsable(false)]
        public PlateHolderConfiguration PlateHolderConfiguration
        {
            // Creates a default configuration on first access if the field is null, so the getter
            // does not return null.
            get => m_PlateHolderConfiguration ?? (m_PlateHolderConfiguration = new PlateHolderConfiguration());
        }

        [DisplayName("Micro Plate Layout")]
        [Category("Micro Plate Configuration")]
        [TypeConverter(typeof(RackConfigTypeConverter))]
        public RackLayout RackLayout
        {
            // Like PlateHolderConfiguration, creates a default layout if the field is null.
            get => m_rackLayout ?? (m_rackLayout = new RackLayout());
        }

        [DisplayName("Flip Configuration")]
        [TypeConverter(typeof(RackConfigTypeConverter))]
        [Category("Flip Configuration")]
        public AlgoFlipConfig FlipConfig
        {
            get => m_flipConfig;
            
        }

        [Browsable(false)]
        public AlgoSharpnessConfig SharpnessConfig
        {
            get => m_sharpnessConfig; 
        }

        /// <summary>
        /// Expandable converter that shows an empty string as the collapsed summary text of a
        /// grouped property; conversions to other types go to the base converter.
        /// </summary>
        internal class RackConfigTypeConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {

                if (destType == typeof(String))
                {
                    return "";
                }
                return base.ConvertTo(context, culture, value, destType);
            }
        }
    }
}
