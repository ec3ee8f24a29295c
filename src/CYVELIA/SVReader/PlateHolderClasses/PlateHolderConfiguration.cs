/*
 * Holds the selected holder type and reads and writes it under the "PlateHolder" path of a shared
 * XML config file. Both Read and Save change XmlPath on the file object passed in, and the path
 * stays set after the call.
 */
using CYVELIA.SVLib;
using CYVELIA.SVReader;
namespace CYVELIA.SVReader.PlateHolderClasses
{
    public class PlateHolderConfiguration
    {
        public enum HolderTypeEnum { SinglePlateHolder = 0, FourSlideHolder = 1,  SingleSlideHolder = 2 }
        private PlateHolderConfiguration.HolderTypeEnum m_HolderType;
        public PlateHolderConfiguration() { }
        public PlateHolderConfiguration(SVXMLConfigFile xmlFile) : this()
        {
            m_HolderType = HolderTypeEnum.SinglePlateHolder;
          
            xmlFile.XmlPath = "PlateHolder";
            // Passes SinglePlateHolder, assigned just before, as the third argument of the read.
            xmlFile.Read<HolderTypeEnum>("HolderType", out m_HolderType, m_HolderType);
           

        }
        public void Save(SVXMLConfigFile xmlFile)
        {
            xmlFile.XmlPath = "PlateHolder";
            xmlFile.Write<HolderTypeEnum>("HolderType", m_HolderType);
           
        }
        public HolderTypeEnum HolderType { 
            get => m_HolderType; 
            set => m_HolderType = value; }
    }
}
