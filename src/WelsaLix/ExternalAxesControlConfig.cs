/*
 * Loads the external axes settings from an XML file under SystemConfig/ExternalAxesConfig: the
 * movement timeout, whether a Z axis exists, the limits and scaling for X, Y and Z, and the
 * communication settings. The base class is built with no axes, and the constructor fills this
 * class's own Axes dictionary. ComInterfaceConfig picks the transport named in the file and reads
 * that transport's settings from a child node named after it.
 */
using Valrarix.Devices;
using CYVELIA.SVLib;
using CYVELIA.Hal.Interfaces;
using Pc;
using System;
using System.Collections.Generic;

namespace WelsaLix
{
    public class ExternalAxesControlConfig : AxesControlConfig
    {
        private const string XmlRootPath = "SystemConfig/ExternalAxesConfig";

        public ExternalAxesControlConfig(string xmlFile)
            : base(new AxesControlConfig.AxisConfig[0])
        {
            ReadAxesConfig(xmlFile);
        }

        public bool IsZAxisAvailable { get; private set; }

        public int MovementTimeoutMs { get; private set; }

        /// <summary>
        /// Any failure while reading, whether from the file or from a nested config class, is
        /// rethrown as an SVException that names the file, with the original as the inner
        /// exception.
        /// </summary>
        private void ReadAxesConfig(string xmlFilePath)
        {
            try
            {
                SVXMLConfigFile cfgFile = new SVXMLConfigFile(xmlFilePath, XmlRootPath);

                // After this, the timeout and the Z flag are read under the AxesConfig node. The
                // axis and interface readers below use full paths of their own.
                cfgFile.XmlPath = "AxesConfig";

                MovementTimeoutMs = cfgFile.Read<int>("MovementTimeoutMs");

                IsZAxisAvailable = cfgFile.Read<bool>("IsZAxisAvailable");

                Axes = new Dictionary<AxesControl.eAxis, AxisConfig>();

                // All three axes are read even when IsZAxisAvailable is false. In that case
                // NofAxes is what reports 2.
                Axes.Add(AxesControl.eAxis.X, new AxisConfig(new SVXMLConfigFile(xmlFilePath, "SystemConfig/ExternalAxesConfig/AxesConfig/XAxis")));
                Axes.Add(AxesControl.eAxis.Y, new AxisConfig(new SVXMLConfigFile(xmlFilePath, "SystemConfig/ExternalAxesConfig/AxesConfig/YAxis")));
                Axes.Add(AxesControl.eAxis.Z, new AxisConfig(new SVXMLConfigFile(xmlFilePath, "SystemConfig/ExternalAxesConfig/AxesConfig/ZAxis")));

                ComInterface = new ComInterfaceConfig(new SVXMLConfigFile(xmlFilePath, "SystemConfig/ExternalAxesConfig/ComInterface"));

            }
            catch (Exception ex)
            {
                throw new SVException($"Error reading ExternalAxesControlConfig from {xmlFilePath}", ex);
            }
        }

        public Dictionary<AxesControl.eAxis, AxisConfig> Axes { get; private set; }

        public int NofAxes { get { return IsZAxisAvailable ? 3 : 2; } }

        public ComInterfaceConfig ComInterface { get; private set; }

        /// <summary>
        /// The chosen value's name, such as TCP, is also the XML node its transport settings are
        /// read from.
        /// </summary>
        public enum eTransportLayerType
        {
            RS232, TCP,
            /// <summary>
            /// No link: the axes are simulated in-process (VirtualProtocol).
            /// </summary>
            Virtual
        }

        public class AxisConfig
        {
            public AxisConfig(SVXMLConfigFile configFile)
            {
                MinPosition = configFile.Read<int>("MinPosition");

                MaxPosition = configFile.Read<int>("MaxPosition");

                Offset = configFile.Read<int>("Offset");

                Scaling = configFile.Read<double>("Scaling");
            }

            public int MinPosition { get; private set; }

            public int MaxPosition { get; private set; }

            public int Offset { get; private set; }

            public double Scaling { get; private set; }
        }

        public class ComInterfaceConfig
        {
            public ComInterfaceConfig(SVXMLConfigFile configFile)
            {
                ComTimeoutMs = configFile.Read<int>("ComTimeoutMs");

                NofRetries = configFile.Read<int>("NofRetries");

                ActiveTransportLayer = configFile.Read<eTransportLayerType>("ActiveTransportLayer");

                // Switches the reader to the node named after the transport, so RS232 builds
                // ComPortConfig from an RS232 node. Virtual reads nothing more and leaves
                // TransportLayerConfig null. The final throw only catches values outside the three
                // names.
                configFile.XmlPath = ActiveTransportLayer.ToString();

                if (ActiveTransportLayer == eTransportLayerType.RS232)
                    TransportLayerConfig = new ComPortConfig(configFile);
                else if (ActiveTransportLayer == eTransportLayerType.TCP)
                    TransportLayerConfig = new TransportLayerTcpConfig(configFile);
                else if (ActiveTransportLayer != eTransportLayerType.Virtual)
                    throw new SVException($"Unknown Transportlayer = {ActiveTransportLayer}");
            }

            public int ComTimeoutMs { get; private set; }

            public int NofRetries { get; private set; }

            public eTransportLayerType ActiveTransportLayer { get; private set; }

            public ITransportLayerConfig TransportLayerConfig { get; private set; }
        }
    }
}
