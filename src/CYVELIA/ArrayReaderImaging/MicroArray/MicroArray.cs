/*
 * Builds one microarray description from a single XML config file opened with root "MicroArray",
 * passing that one config object to the layout, reference-pattern and spots readers in turn; all
 * three are read once in the constructor and exposed read-only.
 */
using CYVELIA.ArrayReaderImaging.SpotSegmentation;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.MicroArray
{
    public class MicroArray
    {
        private readonly MicroArrayRefPattern2 _referencePattern;
        private readonly MicroArrayLayout _layout;
        private readonly SpotsLayout _spots;

        public MicroArray(string xmlFile)
        {
            var xmlconfigfile = new SVXMLConfigFile(xmlFile, "MicroArray");
            // Layout reading sets XmlPath to "Layout" on the shared config object before the next
            // reader receives it.
            _layout = new MicroArrayLayout(xmlconfigfile);
            _referencePattern = new MicroArrayRefPattern2(xmlconfigfile);
            _spots = new SpotsLayout(xmlconfigfile);
        }

        public MicroArrayRefPattern2 ReferencePattern
        {
            get { return _referencePattern; }
        }

        public MicroArrayLayout Layout
        {
            get { return _layout; }
        }

        public SpotsLayout Spots
        {
            get { return _spots; }
        }
    }
}
