using System.ComponentModel;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// What the rack layout page edits: the rack's layout and flip configuration (the rack itself
    /// is changed); the page draws the rack from Rack.
    /// </summary>
    internal class RackLayoutConfig
    {
        public RackLayoutConfig(Rack rack)
        {
            Rack = rack;
        }

        [Browsable(false)]
        public Rack Rack { get; private set; }

        [DisplayName("Micro Plate Layout")]
        [Category("Micro Plate Configuration")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RackLayout RackLayout
        {
            get { return Rack.Config.RackLayout; }
        }

        [DisplayName("Flip Configuration")]
        [Category("Flip Configuration")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AlgoFlipConfig FlipConfig
        {
            get { return Rack.Config.FlipConfig; }
        }
    }
}
