/*
 * Imager parameters naming the folder that FromFileImager loads saved images from, plus a base
 * name that defaults to BaseName.
 */
using System;
using System.Runtime.Serialization;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Imager
{
  [Serializable]
  public class FromFileImagerParams : IImagerParams, ISerializable
  {
    /// <summary>
    /// Always FromFileImager, whatever the constructor arguments.
    /// </summary>
    public ImagerType Type {
      get
      {
        return ImagerType.FromFileImager;
      }
    }

    public string PathToImageFolder { get; private set; }

    public string BaseName { get; set; }

    #region ctor

    public FromFileImagerParams(string pathToFolderForSavingScans, string baseName)
    {

      PathToImageFolder = pathToFolderForSavingScans;
      BaseName = baseName;
    }

    public FromFileImagerParams(string pathToFolderForSavingScans)
      : this(pathToFolderForSavingScans, "BaseName")
    {
      this.PathToImageFolder = pathToFolderForSavingScans;
    }

    #endregion

    #region ISerializable Members

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Only the folder is written; BaseName is not part of the serialized data.
      info.AddValue("PathToImageFolder", this.PathToImageFolder);
    }

    #endregion

  }
}
