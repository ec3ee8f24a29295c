namespace CYVELIA.AR.PlugIn.Workbook
{
    /// <summary>
    /// Exported through inheritance like its base, so config implementations are discovered too.
    /// </summary>
    [System.ComponentModel.Composition.InheritedExport]
    public interface IWorkbookPluginConfig : IPluginConfig
    {
        /// <summary>
        /// Loads a configuration and workbook data.
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="workbooksPath"></param>
        void Load(CYVELIA.SVLib.SVXMLConfigFile xmlFile, string workbooksPath);
    }
}
