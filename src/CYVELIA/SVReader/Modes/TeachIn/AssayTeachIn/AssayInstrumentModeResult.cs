/*
 * Mode result bundling a channel collection with a rack name, a plate holder mount number and a
 * scan area ID, all freely settable and unchecked.
 */
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    class AssayInstrumentModeResult : IModeResult
    {
        public ChannelCollection ChannelCollection { get; set; }

        public string RackName { get; set; }

        public int PlateHolderMount { get; set; }

        public string ScanAreaId { get; set; }
    }
}
