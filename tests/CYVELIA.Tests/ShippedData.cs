using System.IO;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The program's shipped data folder (_CommonAppData beside it in the portable layout), which
    /// the tests copy into a folder of their own before a run changes it.
    /// </summary>
    internal static class ShippedData
    {
        /// <summary>
        /// Copies the shipped data, or one folder of it (e.g. "Experiments"), to the same place
        /// under root.
        /// </summary>
        public static void CopyTo(string root, string folder = "")
        {
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData", folder);
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string dest = Path.Combine(root, folder, file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(file, dest);
            }
        }
    }
}
