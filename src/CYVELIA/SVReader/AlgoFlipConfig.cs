/*
 * Holds the flip direction used when reading a subject. It is loaded from and saved to the
 * Flip/Settings section of an XML config file, and .NET serialization carries it under the key
 * Direction. Both saves write through the stored file object, so the parameterless Save needs that
 * object set first, either by the XML constructor or by the Save overload that takes a file.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// stores params for Flipping an object during reading subject
  /// </summary>
  [Serializable]
  public class AlgoFlipConfig : ISerializable
  {
    #region Member

    private const string m_xmlBasePath = "Flip/Settings";
    private SVXMLConfigFile m_xmlFile = null;
    private eFlipMode m_direction;
    #endregion

    #region constructors

    public AlgoFlipConfig()
    {
      m_direction = eFlipMode.FLIP_NONE;
    }

    public AlgoFlipConfig(SVXMLConfigFile xmlFile)
      : this()
    {
      m_xmlFile = xmlFile;

      m_xmlFile.XmlPath = m_xmlBasePath;

      string direction;
      // The current value, FLIP_NONE, is the default when the key is absent.
      m_xmlFile.Read("Direction", out direction, this.m_direction.ToString());
      switch (direction)
      {
        // The name FLIP_X is read as FLIP_HORIZONTAL; any other text goes to Enum.Parse, which
        // ignores case and throws ArgumentException for unknown names.
        case ("FLIP_X"):
          m_direction = eFlipMode.FLIP_HORIZONTAL;
          break;

        default:
          m_direction = (eFlipMode)
            Enum.Parse(typeof(eFlipMode), direction, true);
          break;
      }
    }

    protected AlgoFlipConfig(SerializationInfo info, StreamingContext context)
      : this()
    {
      m_direction = (eFlipMode)info.GetValue("Direction", typeof(eFlipMode));
    }

    #endregion constructors

    #region class methods

    /// <summary>
    /// saves all parameter with value to the xmlfile using current xmlpath
    /// </summary>
    public void Save()
    {
      // XmlPath is reset on each save so the value lands under Flip/Settings, whatever path the
      // file object was given in the meantime.
      m_xmlFile.XmlPath = m_xmlBasePath;

      m_xmlFile.Write("Direction", m_direction);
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

    [DisplayName(" ")]
    [Description(" ")]
    [TypeConverter(typeof(EnumPropertyConverter))]
    public eFlipMode Direction
    {
      set
      {
        m_direction = value;
      }
      get
      {
        return m_direction;
      }
    }


    #endregion properties

    #region typedefs

    public enum eFlipMode
    {
      [Description("Face up")]
      FLIP_NONE = 0,

      [Description("Face down")]
      FLIP_HORIZONTAL = 4, // 0000 0100
    };

    #endregion typedefs

    #region ISerializable Members

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Direction", Direction);
    }

    #endregion
  }
}
