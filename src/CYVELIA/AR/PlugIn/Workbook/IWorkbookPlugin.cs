using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.AR.PlugIn.Workbook
{
    /// <summary>
    /// InheritedExport lets each implementing class be discovered and imported by the composer.
    /// </summary>
    [System.ComponentModel.Composition.InheritedExport]
    public interface IWorkbookPlugin : IPlugin
    {
        /// <summary>
        /// Gets a short user friendly text that describes the plugin.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets the plugin icon.
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// Gets the user friendly text that describes the plugin.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether the plugin is loaded and able to work.
        /// </summary>
        bool Loaded { get; }

        /// <summary>
        /// Loads the plugin with the given collection of plugin configurations.
        /// </summary>
        /// <param name="configs">The plugin configurations.</param>
        bool Load(IEnumerable<IPluginConfig> configs);

        /// <summary>
        /// Unloads the plugin; the plugin can't work in this state.
        /// </summary>
        /// <returns></returns>
        bool Unload();

        /// <summary>
        /// Create a workbook.
        /// </summary>
        /// <param name="context"></param>
        void CreateWorkbook(IWorkbookContext context);
    }
}
