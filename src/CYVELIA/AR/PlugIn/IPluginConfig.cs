namespace CYVELIA.AR.PlugIn
{
    /// <summary>
    /// InheritedExport makes every implementing class an exported part without its own attribute.
    /// </summary>
    [System.ComponentModel.Composition.InheritedExport]
    public interface IPluginConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether the plugin configuration is active and should be used for
        /// scanning.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Store the configuration according to the given config and selection.
        /// </summary>
        /// <param name="xmlFile"></param>
        void Save(CYVELIA.SVLib.SVXMLConfigFile xmlFile);
    }
}
