namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// Exports the Y or No value used for channel and scan area activation entries.
    /// </summary>
    public enum eActive
    {
        ///<summary>
        /// The Yes value.
        ///</summary>
        Yes=0,
        ///<summary>
        /// The No value.
        ///</summary>
        No
    }
}
