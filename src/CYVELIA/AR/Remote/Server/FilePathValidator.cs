using System;
using System.IO;
using System.Linq;

namespace CYVELIA.AR.Remote.Server
{
    /// <summary>
    /// A class for simple validation of relative or full file path strings
    /// </summary>
    static class FilePathValidator
    {
        /// <summary>
        /// Check if a path string is valid
        /// </summary>
        /// <param name="filePath">the relative or full path to be checked</param>
        /// <returns>True if it contains invalid chars</returns>
        public static bool ContainsInvalidChars(string filePath)
        {
            if (ContainsInvalidChars(filePath, Path.GetInvalidPathChars()) ||
                ContainsInvalidChars(filePath, Path.GetInvalidFileNameChars()))
                return true;
            return false;
        }
        // simple mechanism to check each character
        private static bool ContainsInvalidChars(string str, char[] invalidChars)
        {
            // Builds the lookup string once per character; fine for short paths.
            return str.Any(c => new string(invalidChars).Contains(c));
        }
    }
}
