using System;
using System.Collections.Generic;

namespace CYVELIA.SVCAReader.Remote
{
   #region SVCAReaderVersion structure


   /// <summary>
   /// Structure for responding to <c>ISVCARRemote.GetVersions</c>.
   /// </summary>
   public struct SVCAReaderVersion
   {
      /// <summary>
      /// Constructor for the <c>SVCAReaderVersion</c> structure.
      /// </summary>
      /// <param name="productVersion">SVCAReader product version</param>
      /// <param name="SWVersion">SVCAReader SoftWare version</param>
      /// <param name="FPGAVersion">SVCAReader FPGA version</param>
      public SVCAReaderVersion(string productVersion, string SWVersion, string FPGAVersion)
      {
         // A struct constructor must assign every field before it returns, so dropping any of
         // these three assignments stops the constructor from compiling. No argument is checked,
         // so null or empty strings are stored exactly as given.
         m_ProductVersion = productVersion;
         m_SWVersion = SWVersion;
         m_FPGAVersion = FPGAVersion;
      }

      /// <summary>
      /// These fields have no setters, so a value cannot change after construction. A default
      /// instance, from default(SVCAReaderVersion) or the parameterless new SVCAReaderVersion(),
      /// leaves all three strings null. Callers reading the properties must therefore allow for
      /// null.
      /// </summary>
      private String m_ProductVersion;
      private String m_SWVersion;
      private String m_FPGAVersion;

      /// <summary>
      /// SVCAReader product version.
      /// </summary>
      public String ProductVersion { get { return m_ProductVersion; } }

      /// <summary>
      /// SVCAReader SoftWare version.
      /// </summary>
      public String SWVersion { get { return m_SWVersion; } }

      /// <summary>
      /// SVCAReader FPGA version.
      /// </summary>
      public String FPGAVersion { get { return m_FPGAVersion; } }
   }
   #endregion
   #region Delegates
   /// <summary>
   /// Delegate for responding to <c>OnError</c> events.
   /// </summary>
   /// <param name="errorID">The error id.</param>
   /// <param name="errorText">Text with clear description of the error.</param>
   public delegate void ErrorHandler(Int32 errorID, String errorText);

   /// <summary>
   /// Delegate for responding to <c>OnTrayOpened</c> and <c>OnTrayClosed</c> events.
   /// </summary>
   public delegate void TrayActionHandler();

   /// <summary>
   /// Delegate for responding to <c>OnScanDone</c> events.
   /// </summary>
   /// <param name="scanResultXML">The xml that is the result of the scan as a string</param>
   public delegate void ScanDoneHandler(String scanResultXML);

   /// <summary>
   /// Delegate for responding to <c>OnSelfTestDone</c> events.
   /// </summary>
   /// <param name="resultXML">The xml that is the result of the self-test as a string</param>
   public delegate void SelfTestDoneHandler(String resultXML);

   /// <summary>
   /// Deletate for responding to <c>OnExperimentDone</c> events.
   /// </summary>
   /// <param name="experimentID">The id of the microplate plus experimn name</param>
   /// <param name="experimentResultXML">The xml that is the result of the experiment as a string</param>
   /// <param name="progress">A float indicating progress</param>
   public delegate void ExperimentDoneHandler(String experimentID, String experimentResultXML, Double progress);
   #endregion

   #region ISVCRRemote

   /// <summary>
   /// Delegate for responding to <c>OnScanAborted</c> events.
   /// </summary>
   public delegate void ScanAbortedHandler();

   /// <summary>
   /// Every StartScan overload, StartSelfTest, OpenTray, CloseTray and AbortScan returns void.
   /// Their outcomes reach the caller through the events below: scan results as an XML string in
   /// OnScanDone, per-experiment results in OnExperimentDone, and self-test results in
   /// OnSelfTestDone. Handlers should therefore be attached before these calls are made. ReAnalyze
   /// is the one operation that returns its result as a string. The four StartScan overloads differ
   /// in two ways: whether they take a plate holder mount, and whether they take an experiments
   /// dictionary plus a microplate name or a scan job name instead. Adding an overload with the
   /// same parameter types in the same order as an existing one would not compile, even if the
   /// parameter names differ. Every member here must be implemented by each implementer, so adding
   /// a member breaks all existing implementations.
   /// </summary>
   public interface ISVCARRemote
   {
      #region Public lifecycle

      /// <summary>
      /// Initializes the remote communications and underlaying hardware.
      /// </summary>
      void Init();

      /// <summary>
      /// Cleans up the underlaying hardware and closes communication.
      /// </summary>
      void DeInit();

      /// <summary>
      /// Performs a new scan with a microplate.
      /// </summary>
      void StartScan(String jobID, String microPlate, String[] aScanPositions, Int32 aPlateHolderMount, Dictionary<String, String> aExperiments, String destFolder);

      /// <summary>
      /// Performs a new scan with a microplate.
      /// </summary>
      void StartScan(String jobID, String scanJobName, String[] aScanPositions, Int32 aPlateHolderMount, String destFolder);

      /// <summary>
      /// Performs a new scan with a microplate.
      /// </summary>
      void StartScan(String jobID, String microPlate, String[] aScanPositions, Dictionary<String, String> aExperiments, String destFolder);

      /// <summary>
      /// Performs a new scan with a microplate.
      /// </summary>
      void StartScan(String jobID, String scanJobName, String[] aScanPositions, String destFolder);

      /// <summary>
      /// Abort current scan if something is wrong.
      /// </summary>
      void AbortScan();

      /// <summary>
      /// Analyze an existing image.
      /// </summary>
      String ReAnalyze(String imageFile, String id, String experimentName, String destFolder, String[] aLanguageSet);

      /// <summary>
      /// Asks the hardware to open the tray.
      /// </summary>
      void OpenTray();

      /// <summary>
      /// Asks the hardware to close the tray.
      /// </summary>
      void CloseTray();

      /// <summary>
      /// Gets the status of the scanner.
      /// </summary>
      String GetStatus();

      /// <summary>
      /// Format a logged or communicated error.
      /// </summary>
      String FormatError(Int32 errorID);

      /// <summary>
      /// Get versions from various components.
      /// </summary>
      SVCAReaderVersion GetVersions();

      /// <summary>
      /// Performs a SelfTest
      /// </summary>
      void StartSelfTest(String jobID, String destFolder);

      #endregion

      #region Events

      /// <summary>
      /// Event fired when the tray is opened.
      /// </summary>
      event TrayActionHandler OnTrayOpened;

      /// <summary>
      /// Event fired when the tray is closed.
      /// </summary>
      event TrayActionHandler OnTrayClosed;

      /// <summary>
      /// Event fired when an error occurs.
      /// </summary>
      event ErrorHandler OnError;

      /// <summary>
      /// Event fired when scan's done.
      /// </summary>
      event ScanDoneHandler OnScanDone;
      
      /// <summary>
      /// Event fired when an experiment is done.
      /// </summary>
      event ExperimentDoneHandler OnExperimentDone;

      /// <summary>
      /// Event fired when scan's aborted.
      /// </summary>
      event ScanAbortedHandler OnScanAborted;

      /// <summary>
      /// Event fired when self test's done.
      /// </summary>
      event SelfTestDoneHandler OnSelfTestDone;

      #endregion
   }
   #endregion

}
