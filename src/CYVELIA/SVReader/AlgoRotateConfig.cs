/*
 * Holds the rotation mode used when reading a subject, read from and saved to the Rotate/Settings
 * section of an XML config file; the parameterless Save needs the file object set by the XML
 * constructor or by Save with a file.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// stores params for Rotating an object during reading subject
  /// </summary>
  [Serializable]
  public class AlgoRotateConfig : ISerializable
  {
    #region Member

    private const eRotateMode DEFAULT_ROTATE_MODE = eRotateMode.ROTATE_NONE;

    private const string m_xmlBasePath = "Rotate/Settings";
    private SVXMLConfigFile m_xmlFile = null;

    private eRotateMode m_rotateMode;
    #endregion

    #region constructors

    public AlgoRotateConfig()
    {
      m_rotateMode = eRotateMode.ROTATE_NONE;
    }

    public AlgoRotateConfig(SVXMLConfigFile xmlFile)
      : this()
    {
      m_xmlFile = xmlFile;

      m_xmlFile.XmlPath = m_xmlBasePath;
      string direction;
      // ROTATE_NONE is used when the key is absent; the text is parsed case-insensitively, so
      // rotate_none is accepted, and a name outside eRotateMode makes Enum.Parse throw
      // ArgumentException.
      m_xmlFile.Read("Direction", out direction, eRotateMode.ROTATE_NONE.ToString());
      m_rotateMode = (eRotateMode)
            Enum.Parse(typeof(eRotateMode), direction, true);
    }

    #endregion constructors

    #region class methods

    /// <summary>
    /// saves all parameter with value to the xmlfile using current xmlpath
    /// </summary>
    public void Save()
    {
      m_xmlFile.XmlPath = m_xmlBasePath;

      m_xmlFile.Write("Direction", m_rotateMode);
    }

    /// <summary>
    /// saves all parameter with value to the xmlfile using new xmlpath
    /// </summary>
    /// <param name="xmlFile">new xmlconfigfile</param>
    public void Save(SVXMLConfigFile xmlFile)
    {
      m_xmlFile = xmlFile;
      Save();
    }

    #endregion class methods

    #region properties

    [Description("Rotate Mode")]
    [DisplayName("Rotate Mode")]
    [TypeConverter(typeof(EnumPropertyConverter))]
    public eRotateMode RotateMode
    {
      set
      {
        m_rotateMode = value;
      }
      get
      {
        return m_rotateMode;
      }
    }


    #endregion properties

    #region typedefs

    /// <summary>
    /// ROTATE_NONE is the only named member; a numeric string such as "1" still passes Enum.Parse
    /// and yields an unnamed value.
    /// </summary>
    public enum eRotateMode
    {
      [Description("No rotation")]
      ROTATE_NONE = 0, // 00
    };

    #endregion typedefs

    #region ISerializable Members

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Written under the key RotateMode, which differs from the Direction key used in the XML
      // file.
      info.AddValue("RotateMode", RotateMode);
    }

    #endregion
  }
}
