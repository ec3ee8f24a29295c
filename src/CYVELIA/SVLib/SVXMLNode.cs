using System;
using System.Collections.Generic;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// An element to append with SVXMLConfigFile.Add: its name and attributes.
    /// </summary>
    public class SVXMLNode
    {
        public string Node { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
    }

    public class SVXMLConfigFileException : Exception
    {
        public SVXMLConfigFileException(string message)
            : base(message)
        {
        }
    }
}
