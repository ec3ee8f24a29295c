/*
 * Builds the full paths of the data layer's rack, plate holder, scan job and teach-in files by
 * joining a folder with a name and a fixed extension for each kind, and reports whether each file
 * exists. Paths are fixed at construction, while existence is checked on disk each time Exists is
 * read.
 */
using System.IO;
using System.Linq;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// This class contains helper classes for managing different files
  /// for the teach-in and the data layer.
  /// 
  /// The helper classes provide the FilePath, which is the full path
  /// of the file built from a folder and a name, and whether the file exists.
  /// </summary>
  public class DataLayerFiles
  {
    #region rack file

    public class RackFile
    {
      #region constructors

      public RackFile(string folderPath, string name, bool backup=false)
      {
        // The extension follows the name directly, so folder racks and name r1 give racks\r1.svmpd
        // on Windows; a null folderPath makes Path.Combine throw ArgumentNullException.
        FilePath = Path.Combine(folderPath, name + Extension);
        if(backup)
        {
          // The backup suffix comes after the extension, giving r1.svmpd.backup, so a backup path
          // never ends in .svmpd.
          FilePath += ".backup";
        }
      }

      #endregion

      #region constants

      public const string Extension = ".svmpd";

      #endregion

      #region studio api

      public string FilePath { get; private set; }
      public bool Exists
      {
        get
        {
          // File.Exists returns false rather than throwing for a missing file or an inaccessible
          // path, and the result is not cached.
          return File.Exists(FilePath);
        }
      }

      #endregion
    }

    #endregion

    #region plateholder file

    public class PlateHolderFile
    {
      #region constructors

      public PlateHolderFile(string folderPath, string name)
      {
        FilePath = Path.Combine(folderPath, name + Extension);
      }

      #endregion

      #region constants

      public const string Extension = ".svph";

      #endregion

      #region studio api

      public string FilePath { get; private set; }
      public bool Exists
      {
        get
        {
          return File.Exists(FilePath);
        }
      }

      #endregion
    }
    #endregion

    #region scan job configuration file

    public class ScanJobConfigFile
    {
      #region constructors

      public ScanJobConfigFile(string folderPath, string name)
      {
        // Directory keeps the folder as given, separate from the combined FilePath, for callers
        // that need the folder itself.
        Directory = folderPath;
        FilePath = Path.Combine(folderPath, name + Extension);
      }

      #endregion

      #region constants

      public const string Extension = ".svsjd";

      #endregion

      #region studio api

      public string FilePath { get; private set; }
      public bool Exists
      {
        get
        {
          return File.Exists(FilePath);
        }
      }

      public string Directory { get; private set; }

      #endregion
    }

    #endregion

    #region teach-in configuration file

    public class TeachInConfigFile
    {
      #region constructors

      public TeachInConfigFile(string folderPath, string name)
      {
        Directory = folderPath;
        // Same layout as ScanJobConfigFile, with the .ticfg extension.
        FilePath = Path.Combine(folderPath, name + Extension);
      }

      #endregion

      #region constants

      public const string Extension = ".ticfg";

      #endregion

      #region studio api

      public string FilePath { get; private set; }
      public bool Exists
      {
        get
        {
          return File.Exists(FilePath);
        }
      }

      public string Directory { get; private set; }
      #endregion
    }
    #endregion

  }
}
