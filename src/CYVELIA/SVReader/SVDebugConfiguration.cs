using System.Collections.Generic;
using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// Class for storing file- and foldernames for images to be saved.
  /// The values are set once at construction.
  /// </summary>
  public class DebugFileNameTemplate
  {
    #region constructors

    /// <summary>
    /// All three values are fixed here and cannot change afterwards.
    /// </summary>
    public DebugFileNameTemplate(string filePath,
                                  string fileNamePrefix,
                                  bool clearPath)
    {
      FilePath = filePath;
      FileNamePrefix = fileNamePrefix;
      ClearPath = clearPath;
    }

    #endregion

    #region studio api

    public string FilePath { get; private set; }
    public string FileNamePrefix { get; private set; }
    /// <summary>
    /// The flag is stored as given; this class does not act on it.
    /// </summary>
    public bool ClearPath { get; private set; }

    #endregion
  }

  public class DebugImagePathTemplate
  {
    #region properties

    // If the value is not present for an image (overlay) type / number then
    // the image won't be saved.
    public Dictionary<eImageType, Dictionary<int, DebugFileNameTemplate>> FileNames { get; private set; }

    #endregion

    #region constructors

    public DebugImagePathTemplate()
    {
      // Starts empty, so no image is saved until entries are added for its type and number.
      FileNames = new Dictionary<eImageType, Dictionary<int, DebugFileNameTemplate>>();
    }
    #endregion
  }
}
