/*
 * Configures a TMC motion controller over a serial link. It can detect or change the baud rate,
 * read firmware and script versions, upload a script file, reset the device and program per-axis
 * EEPROM parameters. Each public operation calls Connect, which builds a fresh transport and
 * TmcController, then does its work and calls Disconnect in a finally block, so no link outlives a
 * call. ProgramEEPROM writes the per-axis resolution, reference offset, target position and
 * tray-open position. ReadDefaults loads these values from a versioned XML file and must run
 * first, or the arrays are still all zero. The device model chooses both the transport type and
 * the XML section that is read.
 */
using System;
using System.Collections.Generic;
using Valrarix.Devices.Components;
using Valrarix.Devices;
using System.IO;
using System.IO.Ports;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    public class TmcControllerSetup 
    {
        #region enum
        /// <summary>
        /// Indexes into the three per-axis arrays: X is 0, Y is 1, Z is 2.
        /// </summary>
        private enum eAxis
        {
            X,
            Y,
            Z,
        }
        #endregion

        #region members

        private Model m_DeviceModel;
        private string m_Port;
        /// <summary>
        /// Selects the "REV_n" subsection that ReadDefaults reads. It defaults to 1.
        /// </summary>
        private int m_Revision=1;
        /// <summary>
        /// The rate used by every operation that takes no baud parameter. It equals the rate that
        /// SetBaudrate programs into the controller.
        /// </summary>
        private ushort m_Baud = 57600;
        /// <summary>
        /// The per-axis arrays are filled by ReadDefaults or ReadEEProm and written to the
        /// controller by ProgramEEPROM.
        /// </summary>
        private double[] m_AxesResMmPerUStep = new double[3];
        private double[] m_RefOffset = new double[3];
        private double[] m_TargetPos = new double[3];
        /// <summary>
        /// The Z entry is only read or written for the Flair model. For other models it keeps
        /// whatever value it already had.
        /// </summary>
        private double[] m_TrayOpenPos = new double[3];

        /// <summary>
        /// Replaced on each Connect. Disconnect disposes it but leaves the field set.
        /// </summary>
        Valrarix.Devices.Components.TmcController m_Tmc;

        public int Revision
        {
            get { return m_Revision; }
            set { m_Revision = value; }
        }

        #endregion

        /// <summary>
        /// Only stores the port and model. No connection is opened until an operation calls
        /// Connect.
        /// </summary>
        public TmcControllerSetup(string Port, Model deviceModel)
        {
            m_Port = Port;
            this.m_DeviceModel = deviceModel;
        }

        public void Connect(ushort baud)
        {
            try
            {
                ITransportLayer transport=null;

                // Flair uses a plain ComPort at 8 data bits, no parity, one stop bit and no
                // handshake. Every other model uses SyriZa on the same port name.
                if (this.m_DeviceModel == Model.Flair)
                {
                    transport = new Valrarix.Devices.ComPort(m_Port, baud, Parity.None, 8, StopBits.One, Handshake.None);
                }
                else
                {
                    transport = new Valrarix.Devices.SyriZa(m_Port, baud);
                }

                // The previous m_Tmc is replaced here, not disposed. TryToGetBaud calls Disconnect
                // before each Connect.
                m_Tmc = new Valrarix.Devices.Components.TmcController( transport, 1);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #region set Baudrate

        /// <summary>
        /// Connects at the controller's current rate and tells it to switch to 57600. After that,
        /// the other operations can reach it with m_Baud.
        /// </summary>
        public void SetBaudrate(ushort baud)
        {
            try
            {
                Connect(baud);

                m_Tmc.SetBaudrate(TmcController.ParaBaudrate._57600);
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                // Runs even when the command fails, so the link is closed either way.
                Disconnect();
            }
 
        }

        /// <summary>
        /// Probes each ParaBaudrate value in turn and returns the first one at which the controller
        /// answers.
        /// </summary>
        public ushort TryToGetBaud()
        {
            // Reorders the candidates so that 57600, the rate the other operations use, is tried
            // second. The name at index 1 moves to index 5, overwriting what was there.
            string[] enumNames = Enum.GetNames(typeof(TmcController.ParaBaudrate));
            string tmp = enumNames[1];
            enumNames[1] = "_57600";
            enumNames[5] = tmp;
            foreach (string name in enumNames)
            {
                // Each name is an underscore followed by digits. For example, "_57600" becomes
                // "57600" and then 57600. A rate above 65535 would make Convert.ToUInt16 throw.
                string baudrateString = name.Remove(0, 1);
                ushort baudrate = Convert.ToUInt16(baudrateString);
                // Closes the link from the previous attempt before opening one at the next rate.
                Disconnect();
                Connect(baudrate);
                try
                {
                    // GAP serves as a probe. A TimeoutException means there was no answer at this
                    // rate, so the loop tries the next candidate. Any other exception ends the
                    // search.
                    m_Tmc.ExecuteInstruction(TmcController.eInstruction.GAP);
                }
                catch (TimeoutException exception)
                {
                    continue;
                }
                catch (Exception exception)
                {
                    throw;
                }

                Disconnect();
                // The link is closed before returning, so the caller receives only the rate.
                return baudrate;
            }
            // Reached only when every candidate timed out.
            throw new Exception("Couldn't find Baudrate");
        }

        #endregion

        //---------------------------------------------------------------
        public void Disconnect()
        {
            // Does nothing before the first Connect. After that, it disposes the most recently
            // created controller.
            if (m_Tmc != null)
                m_Tmc.Dispose();
        }

        #region GetFirmwareVersion

        public List<int> GetFirmwareVersion()
        {
            try
            {
                Connect(m_Baud);

                // Sends a VR instruction and takes the version from the reply telegram.
                SVTMCTelegram response = new SVTMCTelegram((byte)TmcController.eInstruction.VR, 1, 2);

                SVTMCTelegram tele = m_Tmc.Execute(response);

                List<int> tmp_Version = new List<int>(2);
                // Bytes 2 and 3 of the reply data become the two version numbers, in that order,
                // so the list always holds two entries.
                tmp_Version.Add(tele.Data[2]);
                tmp_Version.Add(tele.Data[3]);

                return tmp_Version;
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        #region Get TMC Script Version

        public int GetTMCScriptVersion()
        {
            int ScriptVersion = 0;

            try
            {
                Connect(m_Baud);

                ScriptVersion = m_Tmc.GetTMCScriptVersion();

                return ScriptVersion;
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        #region Download Script

        /// <summary>
        /// This overload does nothing and opens no connection.
        /// </summary>
        public void DownloadScript()
        {

        }

        /// <summary>
        /// Connects at m_Baud and hands the path to UploadTml. A failure propagates only after the
        /// finally block has closed the link.
        /// </summary>
        public void DownloadScript( string Path)
        {
            try
            {
                Connect(m_Baud);

                //Download Tml File
                m_Tmc.UploadTml( Path);

            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        /// <summary>
        /// Maps the model to a section: Flair to SVAR06, Clair to SVAR05, CAR to SVAR01. It then
        /// appends "REV_" and Revision, so Clair with Revision 2 gives "SVAR05/REV_2". The values
        /// are read from TMCEeprom.svcfg in the given directory, under "Defaults". Any other model
        /// throws.
        /// </summary>
        public void ReadDefaults(int tmcEepromVers, string path)
        {
            string xmlBasePath = "";

            if (this.m_DeviceModel == Model.Flair)
                xmlBasePath = "SVAR06/";
            else if (this.m_DeviceModel == Model.Clair)
                xmlBasePath = "SVAR05/";
            else if (this.m_DeviceModel == Model.CAR)
                xmlBasePath = "SVAR01/";
            else
                throw new Exception("Invalide System Type");

            xmlBasePath = xmlBasePath + "REV_" + Revision.ToString();

            ReadDefaults(tmcEepromVers, new SVLib.SVXMLConfigFile(Path.Combine(path, "TMCEeprom.svcfg"), "Defaults"), xmlBasePath);
        }

        /// <summary>
        /// Visits each child node of the root, reads its Version and loads the axis values from the
        /// children whose version equals tmcEepromVers.
        /// </summary>
        void ReadDefaults(int tmcEepromVers, SVLib.SVXMLConfigFile xmlFile, string xmlBasePath)
        {
            try
            {
                // The trailing slash is trimmed so that each concatenation below yields exactly
                // one separator.
                string xmlRootPath = xmlFile.XmlPath.TrimEnd(new char[] { '/' });
                bool tmcVersionMatched = false;

                foreach (string version in xmlFile.GetChildNodeNames())
                {
                    xmlFile.XmlPath = xmlRootPath + "/" + version;
                    int fileVers = xmlFile.Read<int>("Version");
                    // If several children share the requested version, each match overwrites the
                    // arrays, so the last match in node order wins.
                    if (fileVers == tmcEepromVers)
                    {
                        xmlFile.XmlPath = xmlRootPath + "/" + version + "/" + xmlBasePath;

                        // The resolutions are read without a fallback value, unlike the offsets
                        // and positions below.
                        m_AxesResMmPerUStep[(int)eAxis.X] = xmlFile.Read<double>("AxesResMmPerUStepX");
                        m_AxesResMmPerUStep[(int)eAxis.Y] = xmlFile.Read<double>("AxesResMmPerUStepY");
                        m_AxesResMmPerUStep[(int)eAxis.Z] = xmlFile.Read<double>("AxesResMmPerUStepZ");

                        // The offsets, test target positions and tray-open positions fall back to
                        // the given defaults when the file lacks them.
                        m_RefOffset[(int)eAxis.X] = xmlFile.Read<double>("RefOffsetX", -4.7);
                        m_RefOffset[(int)eAxis.Y] = xmlFile.Read<double>("RefOffsetY", -0.7);
                        m_RefOffset[(int)eAxis.Z] = xmlFile.Read<double>("RefOffsetZ", -0.5);

                        m_TargetPos[(int)eAxis.X] = xmlFile.Read<double>("TestTargetPosX", 3.5);
                        m_TargetPos[(int)eAxis.Y] = xmlFile.Read<double>("TestTargetPosY", 80);
                        m_TargetPos[(int)eAxis.Z] = xmlFile.Read<double>("TestTargetPosZ", 2);

                        m_TrayOpenPos[(int)eAxis.X] = xmlFile.Read<double>("TrayOpenPosX", 102.5);
                        m_TrayOpenPos[(int)eAxis.Y] = xmlFile.Read<double>("TrayOpenPosY", 195);

                        // Only Flair reads a Z tray-open position, matching ProgramEEPROM and
                        // ReadEEProm, which touch that axis only for Flair.
                        if (this.m_DeviceModel == Model.Flair)
                            m_TrayOpenPos[(int)eAxis.Z] = xmlFile.Read<double>("TrayOpenPosZ", 0);


                        tmcVersionMatched = true;
                    }
                }
                // When no child matches, the arrays keep their previous values and the call fails.
                if (tmcVersionMatched == false)
                {
                    throw new Exception("No valid EEPROM default values found");
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }


        #region ProgramEEPROM

        /// <summary>
        /// Builds one TmcAxis per axis, each sharing m_Tmc and receiving that axis's resolution. It
        /// then writes the reference offsets, then the target positions, then the tray-open
        /// positions.
        /// </summary>
        public void ProgramEEPROM()
        {
            try
            {
                Connect(m_Baud);

                TmcAxis axisX = new TmcAxis(AxesControl.eAxis.X, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.X]);
                TmcAxis axisY = new TmcAxis(AxesControl.eAxis.Y, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.Y]);
                TmcAxis axisZ = new TmcAxis(AxesControl.eAxis.Z, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.Z]);

                //set Ref offset
                axisX.SetParameter(TmcAxis.AxesParam.REF_OFFSET, m_RefOffset[(int)eAxis.X]);
                axisY.SetParameter(TmcAxis.AxesParam.REF_OFFSET, m_RefOffset[(int)eAxis.Y]);
                axisZ.SetParameter(TmcAxis.AxesParam.REF_OFFSET, m_RefOffset[(int)eAxis.Z]);

                //set the target pos
                axisX.SetParameter(TmcAxis.AxesParam.REF_TARGET_POS, m_TargetPos[(int)eAxis.X]);
                axisY.SetParameter(TmcAxis.AxesParam.REF_TARGET_POS, m_TargetPos[(int)eAxis.Y]);
                axisZ.SetParameter(TmcAxis.AxesParam.REF_TARGET_POS, m_TargetPos[(int)eAxis.Z]);

                //set the trayOpenPos
                axisX.SetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS, m_TrayOpenPos[(int)eAxis.X]);
                axisY.SetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS, m_TrayOpenPos[(int)eAxis.Y]);
                // The Z tray-open position is written only for Flair, mirroring ReadDefaults.
                if (this.m_DeviceModel == Model.Flair)
                    axisZ.SetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS, m_TrayOpenPos[(int)eAxis.Z]);
           
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        #region ReadEEProm

        /// <summary>
        /// Reads the same parameters back from the controller into the arrays. The resolutions must
        /// already be set, because they are passed to each TmcAxis.
        /// </summary>
        private void ReadEEProm()
        {
            try
            {
                Connect(m_Baud);

                TmcAxis axisX = new TmcAxis(AxesControl.eAxis.X, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.X]);
                TmcAxis axisY = new TmcAxis(AxesControl.eAxis.Y, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.Y]);
                TmcAxis axisZ = new TmcAxis(AxesControl.eAxis.Z, m_Tmc, m_AxesResMmPerUStep[(int)eAxis.Z]);

                //get Ref offset
                m_RefOffset[(int)eAxis.X] = axisX.GetParameter(TmcAxis.AxesParam.REF_OFFSET);
                m_RefOffset[(int)eAxis.Y] = axisY.GetParameter(TmcAxis.AxesParam.REF_OFFSET);
                m_RefOffset[(int)eAxis.Z] = axisZ.GetParameter(TmcAxis.AxesParam.REF_OFFSET);

                //get the target pos
                m_TargetPos[(int)eAxis.X] = axisX.GetParameter(TmcAxis.AxesParam.REF_TARGET_POS);
                m_TargetPos[(int)eAxis.Y] = axisY.GetParameter(TmcAxis.AxesParam.REF_TARGET_POS);
                m_TargetPos[(int)eAxis.Z] = axisZ.GetParameter(TmcAxis.AxesParam.REF_TARGET_POS);

                //get the trayOpenPos
                m_TrayOpenPos[(int)eAxis.X] = axisX.GetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS);
                m_TrayOpenPos[(int)eAxis.Y] = axisY.GetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS);
                if (this.m_DeviceModel == Model.Flair)
                    m_TrayOpenPos[(int)eAxis.Z] = axisZ.GetParameter(TmcAxis.AxesParam.TRAY_OPEN_POS);

            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        #region Perform Reset

        /// <summary>
        /// Takes the baud rate as a parameter instead of using m_Baud, so a controller still at
        /// another rate can be reset.
        /// </summary>
        public void PerformReset(ushort baud)
        {
            try
            {
                Connect(baud);
                //Perform TMC_Reset
                m_Tmc.ResetDevice();
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }
        #endregion

        /// <summary>
        /// Matching ignores case because of ToUpper. For example, "flair" gives Model.Flair, and
        /// any unlisted name throws.
        /// </summary>
        public static Model StringToSystemtype(string name)
        {
            name = name.ToUpper();

            switch (name)
            {
            case "FLAIR": return Model.Flair;
            case "CLAIR": return Model.Clair;
            case "CAR": return Model.CAR;
            default: throw new Exception("Unknown Name");
            }
        }
    }
}
