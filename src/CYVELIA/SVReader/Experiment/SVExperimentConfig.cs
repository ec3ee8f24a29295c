using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.ComponentModel.Composition;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.ArrayReaderImaging.Algo;
using HalIF = CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.Interfaces;
using static CYVELIA.SVReader.DataLayer.DataLayer2;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// Toplevel class to configure an experiment
    /// All member need to be serializable (copyable).
    /// </summary>
    public class SVExperimentConfig
    {
        #region Member variables

        /// <summary>
        /// Reference to the available workbook plugins that were composed via MEF
        /// This declaration needs the ImportMany attribute.
        /// See MSDN: Managed Extensibility Framework Overview, section "Architecture of MEF"
        /// </summary>
        [ImportMany(typeof(IPluginConfig))]
        private List<IPluginConfig> _pluginConfigs = null;

        /// <summary>
        /// The microarray description as instance of class MicroArray
        /// </summary>
        private readonly MicroArray _microArray;

        /// <summary>
        /// Identifier of the math algorithm (name of the algorithm configuration file without extension)
        /// </summary>
        private string _algoConfig;

        /// <summary>
        /// Identifier of the microarray (name of the microarray description file without extension)
        /// </summary>
        private string _microArrayName;

        private readonly bool _doImageProcessing;
        private bool _doDarkImageCorrection = true;
        private bool _doFullRangeAdaption = true;
        private bool _doShadingCorrection = true;
        private bool _doRemap = true;
        private bool _restoreSaturation = true;
        private readonly bool _saveResultAsCsvFile;
        private readonly bool _saveResultAsXmlFile;
        private readonly eSVImageFileFormat _imageFileFormat;
        private string _refPatternChannel;

        /// <summary>
        /// list of available channels
        /// </summary>
        private List<IChannelConfig> _channels;

        /// <summary>
        /// Reference to the experiment
        /// </summary>
        private readonly Assay _assay;


        private AlgoOrientationDetectionConfig m_algoOrientationDetectionConfig;
        private AlgoBrightnessCheckConfig m_algoBrightnessCheckConfig;
        private AlgoArrayAnalysisConfig m_algoArrayAnalysisConfig;
        private AlgoSpotFindingConfig m_algoSpotFindingConfig;


        #endregion


        /// <summary>
        /// Constructor that uses an experiment settings file.
        /// </summary>
        /// <param name="assay">the instance of the class Assay holding the needed parameters</param>
        /// <param name="addDefaultChannel">Indicate if a default channel has to be added (only needed by workbooks)</param>
        public SVExperimentConfig(Assay assay, bool addDefaultChannel)
        {
            // MEF fills _pluginConfigs here, before anything else runs, from the program's folder;
            // if no workbook assembly matches the pattern, the list may stay null, so later code
            // checks it for null.
            PluginComposer.ComposePlugins(AppDomain.CurrentDomain.BaseDirectory, "*Workbook*.dll", this);

            _assay = assay;

            // The experiment file must hold an "Assay" root; every section below is read relative
            // to it through XmlPath.
            var xml = new SVXMLConfigFile(_assay.ExperimentFilePath, "Assay");

            xml.XmlPath = "Components";
            _microArrayName = xml.Read<string>("MicroArray");
            // The array name is pushed into the assay before ArrayFilePath is used, since that
            // path is taken from the assay right after.
            _assay.ArrayName = _microArrayName;

            _microArray = new MicroArray(_assay.ArrayFilePath);

            // Adapt the reference pattern to the instrument model: Drum and Tower
            if (null != Globals.HalArrayReader)
            {
                // Without a hardware abstraction (e.g. offline use) the marker type keeps whatever
                // the array file set.
                _microArray.ReferencePattern.MarkerType = Globals.HalArrayReader.Model == HalIF.Model.Drum
                                                              ? MicroArrayRefPattern2.Markers.DARK
                                                              : MicroArrayRefPattern2.Markers.BRIGHT;
            }


            // A missing AlgoConfig entry falls back to "Algorithm".
            xml.Read<string>("AlgoConfig", out _algoConfig, "Algorithm");

            xml.XmlPath = "DebugSwitches";
            // No default is passed here, so a missing DoImageProcessing entry leaves the read's
            // own default in place of a chosen value.
            xml.Read<bool>("DoImageProcessing", out _doImageProcessing);

            // Each switch passes its field initializer as default, so a missing entry keeps the
            // switch on (true).
            xml.Read<bool>("DoDarkImageCorrection", out _doDarkImageCorrection, _doDarkImageCorrection);
            xml.Read<bool>("DoFullRangeAdaption", out _doFullRangeAdaption, _doFullRangeAdaption);
            xml.Read<bool>("DoShadingCorrection", out _doShadingCorrection, _doShadingCorrection);
            xml.Read<bool>("DoRemap", out _doRemap, _doRemap);
            xml.Read<bool>("RestoreSaturation", out _restoreSaturation, _restoreSaturation);

            xml.Read<bool>("SaveResultAsCSVFile", out _saveResultAsCsvFile);
            xml.Read<bool>("SaveResultAsXmlFile", out _saveResultAsXmlFile);

            // TIF is used when no system config is loaded; otherwise the system-wide format wins
            // over anything in the experiment file.
            _imageFileFormat = eSVImageFileFormat.TIFF;
            if (null != Globals.SysConfig)
            {
                _imageFileFormat = Globals.SysConfig.ImageFileFormat;
            }

            xml.XmlPath = "RefPattern";
            // A missing entry falls back to "Channel1".
            xml.Read(
                "ChannelConfig", out _refPatternChannel, "Channel1");
            // end: read reference pattern channel


            xml.XmlPath = "Channels";
            // Child names are taken once up front, because XmlPath is moved into each child node
            // inside the loop.
            string[] chanNodes = xml.GetChildNodeNames();
            _channels = new List<IChannelConfig>();

            // Read out the channel config nodes.
            // Channel configs always follows the pattern ChannelConfig1, ChannelConfig2...ChannelConfigN
            foreach (string node in chanNodes)
            {
                // Only nodes named ChannelConfig… become channels; other children of "Channels"
                // are skipped. Channels keep document order, not the numeric suffix order.
                if (node.StartsWith("ChannelConfig"))
                {
                    xml.XmlPath = "Channels/" + node;
                    _channels.Add(new ChannelConfig(xml));
                }
            }

            // The default channel needs Globals.HalArrayReader with at least one sensor and one
            // channel; without a hardware abstraction no default channel is added.
            if (addDefaultChannel && _channels.Count < 1 && null != Globals.HalArrayReader)
            {
                _channels.Add(new ChannelConfig(Globals.HalArrayReader.ImageSensors[0].Channels[0].ID,
                                                Globals.HalArrayReader.ImageSensors[0].Channels[0].Intensity,
                                                Globals.HalArrayReader.ImageSensors[0].Channels[0].ExposureTimeMs));
            }

            // Ordering: AlgoConfig must already be read, and the Algo* properties later ask the
            // assay for their configs using this name.
            _assay.AlgoName = AlgoConfig;

            #region Workbook plugin configs
            // Workbook configs are loaded only when a system config provides the workbooks path;
            // otherwise they keep their defaults.
            if (_pluginConfigs != null)
            {
                foreach (IPluginConfig pConfig in _pluginConfigs)
                {
                    var workbookConfig = pConfig as IWorkbookPluginConfig;
                    if (workbookConfig != null)
                    {
                        if (Globals.SysConfig != null)
                            workbookConfig.Load(xml, Globals.SysConfig.WorkbooksPath);
                    }
                }
            }
            #endregion
        }

        #region Misc
        public void Save()
        {
            // Saves next to the assay under the assay name, i.e. <Folder>\<Name>.svexp.
            Save(_assay.Folder, _assay.Name);
        }

        /// <summary>
        /// Save the configuration
        /// </summary>
        /// <param name="path">the folder to save to</param>
        /// <param name="name">the name of the settings file without extension</param>
        public void Save(string path, string name)
        {
            string expConfigFileName = Path.Combine(path, name + ".svexp");
            // Every write saves the file, so the previous contents are kept to be put back.
            byte[] previousFile = File.Exists(expConfigFileName) ? File.ReadAllBytes(expConfigFileName) : null;

            try
            {
                // Opened with the extra flag true, so the file is created when it does not exist
                // yet.
                var xml = new SVXMLConfigFile(expConfigFileName, "Assay", true);

                // The XmlDocument needs a Tag "Channels" otherwise we not will be able to save
                // the workbook config AND the "SVExperimentConfig"!
                if (!Array.Exists(xml.GetChildNodeNames(), e => e == "Channels"))
                {
                    // A dummy entry forces the "Channels" node to exist; ClearNode then empties it
                    // so no dummy channel is persisted.
                    xml.XmlPath = "Channels";
                    xml.Write("Channel1", "dummy");
                    xml.ClearNode();
                }
                xml.XmlPath = "Components";
                xml.Write("MicroArray", _microArrayName);
                xml.Write("AlgoConfig", _algoConfig);

                xml.XmlPath = "DebugSwitches";
                xml.Write("DoImageProcessing", _doImageProcessing);

                // DoShadingCorrection and DoRemap are written too, so on reload they keep their
                // current values.
                xml.Write("DoDarkImageCorrection", _doDarkImageCorrection);
                xml.Write("DoFullRangeAdaption", _doFullRangeAdaption);
                xml.Write("DoShadingCorrection", _doShadingCorrection);
                xml.Write("DoRemap", _doRemap);
                xml.Write("RestoreSaturation", _restoreSaturation);

                xml.Write("SaveResultAsCSVFile", _saveResultAsCsvFile);
                xml.Write("SaveResultAsXmlFile", _saveResultAsXmlFile);


                xml.XmlPath = "RefPattern";
                // Reads rather than writes: the reference pattern channel is refreshed from the
                // file and any in-memory value is not saved.
                xml.Read("ChannelConfig", out _refPatternChannel, "Channel1");
                // end: read reference pattern channel

                // Write the config of the channels
                xml.XmlPath = "Channels";
                // Old ChannelConfig nodes are removed first so a shorter channel list leaves no
                // stale entries.
                xml.ClearNode();

                // Channels are renumbered from 1 in list order, matching the ChannelConfigN names
                // the constructor accepts.
                int i = 1;
                foreach (IChannelConfig cfg in _channels)
                {
                    xml.XmlPath = "Channels/ChannelConfig" + i;
                    cfg.Save(xml);
                    i++;
                }


                #region Workbook plugin configs
                if (_pluginConfigs != null)
                {
                    // Only workbook plug-in configs are saved; configs of another kind are skipped.
                    foreach (IPluginConfig pConfig in _pluginConfigs)
                    {
                        var workbookConfig = pConfig as IWorkbookPluginConfig;
                        if (workbookConfig != null)
                            workbookConfig.Save(xml);
                    }
                }


                #endregion
            }
            catch
            {
                // should not happen, but if an error occurs, put the previous file back, or
                // delete the partial file of a new one
                if (File.Exists(expConfigFileName))
                {
                    // A failing restore or delete is swallowed so the original exception is what
                    // gets rethrown.
                    try
                    {
                        if (previousFile != null) File.WriteAllBytes(expConfigFileName, previousFile);
                        else File.Delete(expConfigFileName);
                    }
                    catch { }
                }

                // After the partial file is restored or removed, the caller still sees the
                // original error.
                throw;
            }
        }


        /// <summary>
        /// Loaded lazily from the assay on first access and then cached; setting null forces a
        /// reload on the next get.
        /// </summary>
        public AlgoOrientationDetectionConfig AlgoOrientationDetectionConfig
        {
            get
            {
                if (m_algoOrientationDetectionConfig == null)
                {
                    m_algoOrientationDetectionConfig = _assay.GetAlgoOrientationDetectionConfig();
                }
                return m_algoOrientationDetectionConfig;
            }
            set
            {
                m_algoOrientationDetectionConfig = value;
            }
        }
    


        public AlgoShadingCorrectionConfig AlgoShadingCorrectionConfig
        {
            get
            {
                // Not cached: every get asks the assay again.
                return _assay.GetAlgoShadingCorrectionConfig();
            }
        }
  

        /// <summary>
        /// Cached like the orientation config; assigning null forces a reload from the assay.
        /// </summary>
        public AlgoBrightnessCheckConfig AlgoBrightnessCheckConfig
        {
            get
            {
                if (m_algoBrightnessCheckConfig == null)
                {
                    m_algoBrightnessCheckConfig = _assay.GetAlgoBrightnessCheckConfig();
                }
                return m_algoBrightnessCheckConfig;
            }
            set
            {
                m_algoBrightnessCheckConfig = value;
            }
        }

        public AlgoArrayAnalysisConfig AlgoArrayAnalysisConfig
        {
            get
            {
                if (m_algoArrayAnalysisConfig == null)
                {
                    m_algoArrayAnalysisConfig = _assay.GetAlgoArrayAnalysisConfig();
                }
                return m_algoArrayAnalysisConfig;
            }
            set
            {
                m_algoArrayAnalysisConfig = value;
            }
        }

        /// <summary>
        /// Not cached: every access asks the assay again.
        /// </summary>
        public AlgoFlipConfig AlgoFlipConfig { get { return _assay.GetAlgoFlipConfig(); } }


        public AlgoSpotFindingConfig AlgoSpotFindingConfig
        {
            get
            {
                if (m_algoSpotFindingConfig == null)
                {
                    m_algoSpotFindingConfig = _assay.GetAlgoSpotFindingConfig();
                }
                return m_algoSpotFindingConfig;
            }
            set
            {
                m_algoSpotFindingConfig = value;
            }
        }
        #endregion Misc


        #region Properties
        /// <summary>
        /// The name (ID) of the algorithm configuration
        /// </summary>
        [Browsable(false)]
        public string AlgoConfigName { get { return _algoConfig; } set { _algoConfig = value; } }

        /// <summary>
        /// The name (ID) of the microarray
        /// </summary>
        [Browsable(false)]
        public string MicroArrayName { get { return _microArrayName; } set { _microArrayName = value; } }

        /// <summary>
        /// Return the list of available workbook plugins for this assay
        /// </summary>
        [Browsable(false)]
        public IEnumerable<IPluginConfig> PluginConfigs { get { return _pluginConfigs; } }


        [Browsable(false)]
        public MicroArray MicroArray { get { return _microArray; } }

        [Browsable(false)]
        public string AlgoConfig { get { return _algoConfig; } }

        [Browsable(false)]
        public bool DoImageProcessing { get { return _doImageProcessing; } }

        [Browsable(false)]
        public bool DoDarkImageCorrection { get { return _doDarkImageCorrection; } set { _doDarkImageCorrection = value; } }

        [Browsable(false)]
        public bool DoFullRangeAdaption { get { return _doFullRangeAdaption; } set { _doFullRangeAdaption = value; } }

        [Browsable(false)]
        public bool RestoreSaturation { get { return _restoreSaturation; } set { _restoreSaturation = value; } }

        [Browsable(false)]
        public bool DoShadingCorrection { get { return _doShadingCorrection; } set { _doShadingCorrection = value; } }

        [Browsable(false)]
        public bool DoRemap { get { return _doRemap; } set { _doRemap = value; } }

        [Browsable(false)]
        public bool SaveResultAsCSVFile { get { return _saveResultAsCsvFile; } }

        [Browsable(false)]
        public bool SaveResultAsXmlFile { get { return _saveResultAsXmlFile; } }

        [Browsable(false)]
        public eSVImageFileFormat ImageFileFormat { get { return _imageFileFormat; } }

        /// <summary>
        /// The channel config used for the ref pattern.
        /// This entry must be config as first entry in the channel config list.
        /// </summary>
        [Browsable(false)]
        public IChannelConfig RefPatternChannelConfigAcquisitionConfig { get { return _channels[0]; } }

        /// <summary>
        /// The list of available channel configurations
        /// </summary>
        [Browsable(false)]
        public List<IChannelConfig> Channels { get { return _channels; } set { _channels = value; } }
        #endregion
    }
}
