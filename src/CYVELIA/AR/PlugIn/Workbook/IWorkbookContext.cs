using System.Collections.Generic;

namespace CYVELIA.AR.PlugIn.Workbook
{
    /// <summary>
    /// The workbook context contains all information needed for workbook generation.
    /// </summary>
    public interface IWorkbookContext
    {
        string ScanJobId { get; }
        string WorkbooksPath { get; }
        string ResultWorkbookPath { get; }
        System.Collections.Generic.IEnumerable<IPluginConfig> PluginConfigs { get; }
        /// <summary>
        /// Keys are strings and each value is a sequence of data items; the key meaning is set by
        /// the implementation.
        /// </summary>
        Dictionary<string, System.Collections.Generic.IEnumerable<WorkbookDataItem>> GetWorkbookData();
        
        /// <summary>
        /// Gets the parameters for a given scan job and configuration (ROI).
        /// </summary>
        /// <param name="configId"></param>
        /// <param name="id"></param>
        /// <returns>Dictonary of the parameters in the form [name, value].</returns>
        System.Collections.Generic.Dictionary<string, string> GetParameters(string configId, int id);
    }
}
