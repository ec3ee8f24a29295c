using System.ComponentModel;
using System.Linq;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// What the reference position page edits: the live image's acquisition and the rack layout
    /// (the offsets of the first area, taught by moving to it).
    /// </summary>
    internal class RackReferencePosConfig
    {
        public RackReferencePosConfig(Rack rack, IlluminationId illumination)
        {
            AcquisitionConfig = new RackAcquisitionConfig(rack, illumination);
            LayoutConfig = rack.Config.RackLayout;
        }

        [DisplayName("Acquisition")]
        [Category("Acquisition")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RackAcquisitionConfig AcquisitionConfig { get; private set; }

        [DisplayName("Micro Plate Layout")]
        [Category("Micro Plate Configuration")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RackLayout LayoutConfig { get; private set; }
    }

    /// <summary>
    /// Illumination, intensity and exposure time of the live image. Exposure and intensity are
    /// the rack's channel setting of the chosen illumination (added to the rack when it has none),
    /// so they are stored with the rack.
    /// </summary>
    internal class RackAcquisitionConfig
    {
        private readonly Rack _rack;
        private IlluminationId _illumination;

        public RackAcquisitionConfig(Rack rack, IlluminationId illumination)
        {
            _rack = rack;
            Illumination = illumination;
        }

        [RefreshProperties(RefreshProperties.All)]
        public IlluminationId Illumination
        {
            get { return _illumination; }
            set
            {
                _illumination = value;
                string halId = ChannelHelpers.HalId2IllumId(value);
                if (Setting == null)
                {
                    var settings = (_rack.RackChannelSettings ?? new RackChannelSetting[0]).ToList();
                    settings.Add(new RackChannelSetting(halId, 50, 100));
                    _rack.RackChannelSettings = settings.ToArray();
                }
            }
        }

        [Browsable(true)]
        [SVUpDownUserControl("0", "100", "1")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double Intensity
        {
            get { return Setting.Intensity; }
            set { Setting.Intensity = value; }
        }

        [SVUpDownUserControl("1", "10000", "10")]
        [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double ExposureTimeMs
        {
            get { return Setting.ExposureTimeMs; }
            set { Setting.ExposureTimeMs = value; }
        }

        public override string ToString()
        {
            return Illumination.ToString();
        }

        private RackChannelSetting Setting
        {
            get
            {
                string halId = ChannelHelpers.HalId2IllumId(_illumination);
                return _rack.RackChannelSettings == null ? null
                    : _rack.RackChannelSettings.FirstOrDefault(s => s != null && s.IlluminationId == halId);
            }
        }
    }
}
