/*
 * Loads the reader application's settings from an App.svcfg file in a Config folder under the
 * common application data path, falling back to defaults for missing keys. Window, model and
 * remote-control settings are read once in the constructor and stay read-only. Only the license
 * auto-close flag can be changed, and its setter writes the new value straight back to the file.
 * The shared config file object carries a current XML path, so reads and writes depend on which
 * section it points at.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Valrarix.AppStd;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
    public class AppConfig
    {
        private readonly Paths _paths;
        private readonly FormBorderStyle _borderStyle;
        private readonly FormWindowState _windowState;

        #region variables to be saved and restored

        private readonly string _readerModel;
        private readonly RemoteControlConfig _remoteControlConfig;
        private readonly SVXMLConfigFile _xmlConfigFile;
        private bool _autoCloseLicense;

        #endregion variables

        public AppConfig()
        {
            // This must be assigned before the next line, because ConfigPath reads _paths.
            _paths = new Paths("ArrayReader", false);
            _xmlConfigFile = new SVXMLConfigFile(Path.Combine(ConfigPath, "App.svcfg"), "AppConfig");

            _xmlConfigFile.Read("BorderStyle", out _borderStyle, FormBorderStyle.None);
            _xmlConfigFile.Read("WindowState", out _windowState, FormWindowState.Minimized);
            _xmlConfigFile.Read("Name", out _readerModel, "Generic");

            // The fallback is the field's own value, false for an unset bool. This read must come
            // before XmlPath changes below so it is taken from the top level.
            _xmlConfigFile.Read("AutoCloseLicense", out _autoCloseLicense, _autoCloseLicense);

            // Changing XmlPath scopes the reads inside RemoteControlConfig to the RemoteControl
            // section. The file object keeps this path after construction.
            _xmlConfigFile.XmlPath = "RemoteControl";
            _remoteControlConfig = new RemoteControlConfig(_xmlConfigFile);
        }

        /// <summary>
        /// Browsable(false) hides these properties from a PropertyGrid.
        /// </summary>
        [Browsable(false)]
        public string ConfigPath
        {
            get { return Path.Combine(_paths.CommonAppDataPath, "Config"); }
        }

        [Browsable(false)]
        public FormBorderStyle BorderStyle
        {
            get { return _borderStyle; }
        }
        
        [Browsable(false)]
        public FormWindowState WindowState
        {
            get { return _windowState; }
        }
        
        [Browsable(false)]
        public string ReaderModel
        {
            get { return _readerModel; }
        }

        [Browsable(false)]
        public RemoteControlConfig RemoteControl
        {
            get { return _remoteControlConfig; }
        }

        [Browsable(false)]
        public bool AutoCloseLicense
        {
            get { return _autoCloseLicense; }
            set
            {
                _autoCloseLicense = value;
                // Resets the path the constructor left at RemoteControl, so the value is written
                // at the level it was read from.
                _xmlConfigFile.XmlPath = "";
                _xmlConfigFile.Write("AutoCloseLicense", _autoCloseLicense);
            }
        }

        public class RemoteControlConfig
        {
            private readonly string _interface;
            private readonly int _port;
            private readonly int _executionTimeoutMs;

            public string Interface
            {
                get { return _interface; }
            }

            public int Port
            {
                get { return _port; }
            }

            public int ExecutionTimeoutMs
            {
                get { return _executionTimeoutMs; }
            }

            public RemoteControlConfig()
            {
                _interface = "127.0.0.1";
                _port = 33001;
                _executionTimeoutMs = 10000;
            }

            public RemoteControlConfig(SVXMLConfigFile configFile)
                : this()
            {
                configFile.Read("Interface", out _interface, _interface);
                configFile.Read("Port", out _port, _port);
                configFile.Read("ExecutionTimeoutMs", out _executionTimeoutMs, _executionTimeoutMs);
            }
        }
    }
}
