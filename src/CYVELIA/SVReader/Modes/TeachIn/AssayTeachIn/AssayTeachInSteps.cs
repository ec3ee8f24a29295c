namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    /// <summary>
    /// Steps for setting up an assay, listed in declaration order. NONE comes first and is the
    /// default value of this enum, so an unset step reads as NONE. Inserting a value shifts the
    /// numbers of every value after it.
    /// </summary>
    public enum AssayTeachInSteps
    {
        /// <summary>
        /// no step
        /// </summary>
        NONE,

        /// <summary>
        /// assay file creation
        /// </summary>
        ASSAY_FILE,

        /// <summary>
        /// analysis of the workbook
        /// </summary>
        WORKBOOK_ANALYSIS,

        /// <summary>
        /// channel configuration
        /// </summary>
        CHANNELS,

        /// <summary>
        /// reference pattern creation
        /// </summary>
        REFERENCE_PATTERN,

        /// <summary>
        /// spot analysis
        /// </summary>
        SPOT_ANALYSIS,
    }
}
