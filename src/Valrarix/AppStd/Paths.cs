/*
 * Works out a set of per-application folder paths once, in the constructor, and exposes them as
 * read-only properties. It chooses between folders beside the running assembly and the operating
 * system's special folders. The app counts as installed only when a marker file is absent from the
 * assembly's directory. forceLocal skips that check and uses the assembly directory itself.
 * ReplaceSpecialFolder then expands one placeholder token in a path string, using a constructed
 * instance's properties.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Valrarix.AppStd
{
  /// <summary>
  /// Handles standard Paths for Valrarix Apps.
  /// </summary>
  public class Paths
  {
    /// <summary>
    /// The placeholders are matched against a lowercased copy of the path, so they must stay
    /// lowercase to be found.
    /// </summary>
    public static readonly string COMMON_APP_DATA_PLACEHOLDER = "%commonappdata%";
    public static readonly string COMMON_DOCUMENTS_PLACEHOLDER = "%commondocuments%";
    /// <summary>
    /// %Home% expands to the user's data directory path.
    /// </summary>
    public static readonly String HOME_PLACEHOLDER = "%home%";
    /// <summary>
    /// %Temp% expands to os temporary file path.
    /// </summary>
    public static readonly String TEMP_PLACEHOLDER = "%temp%";

    public String CommonAppDataPath { get; private set; }
    public String LocalAppDataPath { get; private set; }
    public String CommonDocumentsPath { get; private set; }
    public String ResultDataPath { get; private set; }
    public String CompanyName { get; private set; }
    public String AppName { get; private set; }
    private String MainAssemblyPath { get; set; }
    public bool Installed { get; private set; }

    public Paths(String appName, bool forceLocal)
      : this("Valrarix", appName, forceLocal)
    {
    }

    public Paths(String companyName, String appName, bool forceLocal)
    {
      CompanyName = companyName;
      AppName = appName;
      // This is the directory of the assembly that defines the runtime type of this instance,
      // which is not necessarily the entry assembly.
      MainAssemblyPath = new FileInfo(Assembly.GetAssembly(GetType()).Location).DirectoryName;

      // Combining a single element returns it unchanged, so the marker is a file with exactly this
      // name in the assembly directory.
      String installMark = Path.Combine(new string[] { "APP NOT INSTALLED" });
      String installMarkInH = Path.Combine( MainAssemblyPath, installMark);

      if(forceLocal)
      {
        CommonAppDataPath = MainAssemblyPath;
        LocalAppDataPath = MainAssemblyPath;
        CommonDocumentsPath = MainAssemblyPath;
      }
      else
      {
        // If the marker file is present, the app is not installed; if it is absent, the app counts
        // as installed.
        Installed = !File.Exists(installMarkInH);
        String appNameFolder;

        if(!Installed)
        {
          CommonAppDataPath = MainAssemblyPath; 
          CommonAppDataPath = Path.Combine(CommonAppDataPath, "_CommonAppData");
                 
          LocalAppDataPath = MainAssemblyPath;
          LocalAppDataPath = Path.Combine(LocalAppDataPath, "_LocalAppData");

          CommonDocumentsPath = MainAssemblyPath; 
          CommonDocumentsPath = Path.Combine(CommonDocumentsPath, "_CommonAppData");
        }
        else
        {
          CommonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
          // Installed folders are always under "Valrarix", whatever companyName was passed.
          appNameFolder = Path.Combine(CommonAppDataPath, "Valrarix");
          CommonAppDataPath = Path.Combine(appNameFolder, AppName);

          LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
          appNameFolder = Path.Combine(LocalAppDataPath, "Valrarix");
          LocalAppDataPath = Path.Combine(appNameFolder, AppName);

          CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
          appNameFolder = Path.Combine(CommonDocumentsPath, "Valrarix");
          CommonDocumentsPath = Path.Combine(appNameFolder, AppName);
        }
      }

      // When forceLocal is set, Installed keeps its default of false, so ResultDataPath still goes
      // to _MyDocuments beside the assembly.
      if (!Installed)
      {
        ResultDataPath = MainAssemblyPath;
        ResultDataPath = Path.Combine(ResultDataPath, "_MyDocuments");
      }
      else
      {
        // Unlike the other installed paths, this one has no company folder: it is the user's
        // Personal folder followed by AppName.
        ResultDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        ResultDataPath = Path.Combine(ResultDataPath, AppName);
      }

    }

    /// <summary>
    /// Replace any special folder placeholders in the path strings.
    /// </summary>
    public static String ReplaceSpecialFolder(Paths paths, String path)
    {
      String retVal = path;

      // Matching is case-insensitive, but the replacement is applied to the lowercased copy, so
      // text outside the placeholder comes back lowercased. For example, "%Home%\Logs" becomes
      // ResultDataPath followed by "\logs".
      String pathLower = path.ToLower();

      // Only the first placeholder found, checked in this order, is replaced; any other
      // placeholders stay in the result.
      if (pathLower.Contains(COMMON_APP_DATA_PLACEHOLDER))
      {
        retVal = pathLower.Replace(COMMON_APP_DATA_PLACEHOLDER, paths.CommonAppDataPath);

      }
      else if (pathLower.Contains(HOME_PLACEHOLDER))
      {
        retVal = pathLower.Replace(HOME_PLACEHOLDER, paths.ResultDataPath);
      }

      else if (pathLower.Contains(TEMP_PLACEHOLDER))
      {
        String tempDir = Path.GetTempPath();
        retVal = pathLower.Replace(TEMP_PLACEHOLDER, tempDir);
      }
      else if (pathLower.Contains(COMMON_DOCUMENTS_PLACEHOLDER))
      {
        retVal = pathLower.Replace(COMMON_DOCUMENTS_PLACEHOLDER, paths.CommonDocumentsPath);
      }
     
      // If no placeholder matched, the original path is returned with its case unchanged.
      return retVal;
    }
  }
}
