using System.Collections.Generic;
using System.Globalization;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.SpotSegmentation
{
    /// <summary>
    /// The named spots of the micro array, read from and written back to the "Spots" section as
    /// &lt;Spot Id Name Number&gt; nodes.
    /// </summary>
    public class SpotsLayout
    {
        private const string SectionName = "Spots";
        private readonly SVXMLConfigFile m_xmlFile;

        public SpotsLayout(SVXMLConfigFile xmlFile)
        {
            m_xmlFile = xmlFile;
            List = new List<Spot>();
            foreach (var attributes in xmlFile.ReadSubnodes("MicroArray/" + SectionName + "/" + Spot.Nodename))
            {
                string id, name, number;
                attributes.TryGetValue("Id", out id);
                attributes.TryGetValue("Name", out name);
                attributes.TryGetValue("Number", out number);
                List.Add(new Spot { Id = id, Name = name, Number = number == null ? 0 : int.Parse(number, CultureInfo.InvariantCulture) });
            }
        }

        public List<Spot> List { get; private set; }

        /// <summary>
        /// Replaces the stored spots by the list.
        /// </summary>
        public void Save()
        {
            m_xmlFile.XmlPath = SectionName;
            // Write creates the section when it is missing; ClearNode then empties it.
            m_xmlFile.Write("Count", List.Count);
            m_xmlFile.ClearNode();
            var nodes = new List<SVXMLNode>();
            foreach (var spot in List)
            {
                nodes.Add(new SVXMLNode
                {
                    Node = Spot.Nodename,
                    Attributes = new Dictionary<string, string>
                    {
                        { "Id", spot.Id ?? "" },
                        { "Name", spot.Name ?? "" },
                        { "Number", spot.Number.ToString(CultureInfo.InvariantCulture) }
                    }
                });
            }
            m_xmlFile.Add(nodes);
        }
    }
}
