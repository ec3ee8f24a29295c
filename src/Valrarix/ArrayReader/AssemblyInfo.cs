using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
#pragma warning disable 1591

namespace Valrarix.ArrayReader
{
    public class ProductInfo
    {
        public enum eType
        {
            SVAR01,
            SVAR03,
            SVAR05,
            SVAR06_MB0001,
            SVAR06_MB0002,
            SVAR06_MB0004,
            SVAR07,

        }
        public enum eRevision
        {
            REV_1 = 1,
            REV_2 = 2,
            REV_3 = 3,
            REV_4 = 4,
            REV_5 = 5,
        }
        private int[] m_FPGAVersion = new int[2];
        public int[] FPGAVersion
        {
            get { return m_FPGAVersion; }
            set { m_FPGAVersion = value; }
        }
        private string m_Tester = "XXX"; // until set...
        public string Tester
        {
            get { return m_Tester; }
            set { m_Tester = value; }
        }
        private eRevision m_Revision = eRevision.REV_5;
        public eRevision Revision
        {
            get { return m_Revision; }
            set { m_Revision = value; }
        }
        private eType m_Type = eType.SVAR05;
        public eType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        public static Dictionary<eType, string> TypeNames
        {
            get
            {
                Dictionary<eType, string> Names = new Dictionary<eType, string>();
                Names.Add(eType.SVAR01, "CAR");
                Names.Add(eType.SVAR05, "SensoSpot CL");
                Names.Add(eType.SVAR06_MB0001, "SensoSpot FL blue/red");
                Names.Add(eType.SVAR06_MB0002, "SensoSpot FL green/red");
                Names.Add(eType.SVAR06_MB0004, "SensoSpot FL green/red/blue");
                Names.Add(eType.SVAR07, "SensoSpot CL reflex");
                return Names;
            }
            
        }
        public string BaseType
        {
            get
            {
                string typeName = Type.ToString();
                if (Type == eType.SVAR06_MB0001 || Type == eType.SVAR06_MB0002 || Type == eType.SVAR06_MB0004)
                {
                    typeName = "SVAR06";
                }
                return typeName;
            }
        }
        private string m_SerialNumber = "100001"; // until set...
        public string SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }

    }

    public static class ImagerInfo
    {
        private static Dictionary<string, double> m_ImagerResolution = new Dictionary<string, double>()
        {{"Clair", 172.0},
         {"Flair", 154.0}};
        public static Dictionary<string, double> Resolutions
        {
            get { return m_ImagerResolution; }
        }
    }
    public static class ChannelInfo
    {
        private static Dictionary<string, string> m_ChannelInfo = new Dictionary<string, string>()
        {{"0", "Standard"},
        {"1", "Alexa Red"},
        {"2", "Alexa Blue"},
        {"3", "Cy3/Cy5 Red"},
        {"4", "Cy3/Cy5 Green"},
        {"5", "FITC Red"},
        {"6", "FITC True Green"},
        {"7", "FITC Blue"},
        {"8", "Clair Reflex"},
        };
        public static Dictionary<string, string> Channels
        {
            get { return m_ChannelInfo; }
        }
    }
    public static class ModelInfo
    {
        private static Dictionary<int, string> m_Models = new Dictionary<int, string>()
        {{0, "Clair"},
         {1, "Flair"}};


        public static Dictionary<int, string> Models
        {
            get { return m_Models; }
        }
                
        public static string GetModelId(int illuminationID)
        {
            string modelId = "";
            m_Models.TryGetValue(0, out modelId);
            if(illuminationID > 0)
            {
                m_Models.TryGetValue(1, out modelId);
            }
            return modelId;
        }
    }
}
