/*
 * Maps the illumination enum names to the labels that channel lists show.
 */
using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// Names of the illuminations (a channel's Description) as the GUIs show them.
    /// </summary>
    public static class IlluminationIdConverter
    {
        /// <summary>
        /// Keys are the enum names from ToString, so lookups must use IlluminationId.ToString().
        /// Illuminations not listed here have no entry, and a plain indexer lookup of one throws.
        /// </summary>
        public static readonly Dictionary<string, string> FilterToDisplayName = new Dictionary<string, string>
        {
            { IlluminationId.ClairRed.ToString(), "Red" },
            { IlluminationId.AlexaRed.ToString(), "Alexa red" },
            { IlluminationId.AlexaBlue.ToString(), "Alexa blue" },
            { IlluminationId.Cy3Cy5Red.ToString(), "Cy5 (red)" },
            { IlluminationId.Cy3Cy5Green.ToString(), "Cy3 (green)" },
            { IlluminationId.FITCRed.ToString(), "FITC red" },
            { IlluminationId.FITCTrueGreen.ToString(), "FITC (true green)" },
            { IlluminationId.FITCBlue.ToString(), "FITC blue" },
            { IlluminationId.ClairReflex.ToString(), "Reflex" }
        };
    }
}
