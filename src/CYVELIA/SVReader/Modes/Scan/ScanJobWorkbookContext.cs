using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// A finished scan job as the workbook plug-ins (*Workbook*.dll) see it, for the wells of one
    /// assay: the job's result folder with &lt;job&gt;.xml and &lt;job&gt;.xsl, the template
    /// folder, the assay's plug-in configs, per well its channel results (sheet
    /// &lt;well&gt;_ChannelConfig&lt;channel&gt; of the data workbook: a header row, one row per
    /// spot, one column per item attribute) and as parameters the settings of each channel.
    /// </summary>
    public class ScanJobWorkbookContext : IWorkbookContext
    {
        [ImportMany(typeof(IWorkbookPlugin))]
        private List<IWorkbookPlugin> _plugins = null;

        private readonly string _assay;
        private readonly SVExperimentConfig _config;
        private readonly Dictionary<string, IEnumerable<WorkbookDataItem>> _data;

        public ScanJobWorkbookContext(string jobId, string resultPath, string assay, SVExperimentConfig config, IEnumerable<SVExperimentResult> results)
        {
            ScanJobId = jobId;
            ResultWorkbookPath = resultPath;
            _assay = assay;
            _config = config;
            // the item's ID and its features make the sheet's columns, its spots the rows below the header
            _data = results.ToDictionary(r => r.ExperimentID, r => (IEnumerable<WorkbookDataItem>)Enumerable.Range(0, r.Count())
                .Select(i => new WorkbookDataItem(r[i].ChannelID, r.ExperimentID, r[i].ItemsHeader.Count + 1, r[i].Items.Count)).ToList());
        }

        public string ScanJobId { get; private set; }
        public string WorkbooksPath { get { return Globals.SysConfig.WorkbooksPath; } }
        public string ResultWorkbookPath { get; private set; }
        public IEnumerable<IPluginConfig> PluginConfigs { get { return _config.PluginConfigs; } }

        public Dictionary<string, IEnumerable<WorkbookDataItem>> GetWorkbookData()
        {
            return _data;
        }

        /// <summary>
        /// The assay's settings of channel &lt;configId&gt; (Channels/ChannelConfig&lt;configId&gt;).
        /// </summary>
        public Dictionary<string, string> GetParameters(string configId, int id)
        {
            IChannelConfig channel = _config.Channels[int.Parse(configId, CultureInfo.InvariantCulture) - 1];
            return new Dictionary<string, string>
            {
                { "ScanJobId", ScanJobId }, { "Assay", _assay }, { "Channel", configId }, { "Description", channel.Description },
                { "IlluminationId", channel.IlluminationId.ToString() }, { "Intensity", channel.Intensity.ToString(CultureInfo.InvariantCulture) },
                { "ExposureTimeMs", channel.ExposureTimeMs.ToString(CultureInfo.InvariantCulture) }
            };
        }

        /// <summary>
        /// Runs the workbook plug-ins on a finished scan job whose &lt;job&gt;.xml and .xsl lie in
        /// resultPath: for the wells of each assay, the plug-in that the assay's active config
        /// loads (the one of its UseSingleWorkbook mode) creates its workbook there. An error is
        /// logged and the next assay goes on.
        /// </summary>
        public static void CreateWorkbooks(string jobId, string resultPath, IEnumerable<ExperimentResult> results, DataLayer2 dataLayer)
        {
            foreach (var wells in results.OfType<SVExperimentResult>().GroupBy(r => r.ExperimentName))
            {
                try
                {
                    var context = new ScanJobWorkbookContext(jobId, resultPath, wells.Key, dataLayer.AssayGet(wells.Key).GetExperimentConfig(), wells);
                    if (context.PluginConfigs == null) continue;
                    PluginComposer.ComposePlugins(AppDomain.CurrentDomain.BaseDirectory, "*Workbook*.dll", context);
                    foreach (IWorkbookPlugin plugin in context._plugins.Where(p => p.Load(context.PluginConfigs)))
                    {
                        plugin.CreateWorkbook(context);
                    }
                }
                catch (Exception ex)
                {
                    SVLogger.Error("Scan job " + jobId + ", assay " + wells.Key + ": workbook not created. " +
                                   string.Join(" ", ex.Data.Values.OfType<string>()), ex);
                }
            }
        }
    }
}
