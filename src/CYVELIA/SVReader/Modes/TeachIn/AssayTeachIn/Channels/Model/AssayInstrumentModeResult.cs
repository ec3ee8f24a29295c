using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model
{
    /// <summary>
    /// Plain data holder. No property is validated or defaulted, so ChannelCollection, RackName and
    /// ScanAreaId stay null and PlateHolderMount stays 0 until a caller assigns them.
    /// </summary>
    class AssayInstrumentModeResult : IModeResult
    {
        #region Properties
        /// <summary>
        /// Gets or sets all acquisition channels.
        /// </summary>
        /// <value> All acquisition channels. </value>
        public ChannelCollection ChannelCollection
        { get; set; }

        /// <summary>
        /// Gets or sets the name of the currently loaded rack.
        /// </summary>
        /// <value> The name of the rack. </value>
        public string RackName
        { get; set; }

        /// <summary>
        /// Gets or sets the mount position of the currently loaded plate holder.
        /// </summary>
        /// <value> The plate holder mount position. </value>
        public int PlateHolderMount
        { get; set; }

        /// <summary>
        /// Gets or sets the currently loaded scan area id.
        /// </summary>
        /// <value> The scan area id. </value>
        public string ScanAreaId
        { get; set; }
        #endregion
    }
}
