using System;
using System.Collections.Generic;
using System.Linq;

namespace CYVELIA.AR.Remote.Base
{
    /// <summary>
    /// The choices and ranges of the setup mode after its Init.
    /// </summary>
    [Serializable]
    public class SetupModeParameter
    {
        private List<int> _availableMountIds;

        /// <summary>
        /// Stored as a list, so that any sequence that is set crosses the wire.
        /// </summary>
        public IEnumerable<int> AvailableMountIds
        {
            get { return _availableMountIds; }
            set { _availableMountIds = value == null ? null : value.ToList(); }
        }

        public List<string> AvailableScanAreas { get; set; }
        public float ZRangeMinMm { get; set; }
        public float ZRangeMaxMm { get; set; }
        public float ExposureTimeRangeMinMs { get; set; }
        public float ExposureTimeRangeMaxMs { get; set; }
        public List<string> AvailableIlluminations { get; set; }
    }

    /// <summary>
    /// State of the instrument as a remote client sees it; the same members in the same order as
    /// the reader's own state, so that a cast maps one to the other.
    /// </summary>
    public enum InstrumentStatus
    {
        NotInitialized,
        Initializing,
        Idle,
        Scanning,
        ShuttingDown,
        Error
    }
}
