namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// Enum describing the "Target Resolution Type" param of the "ImageQualityORCalib" channels
    /// </summary>
    public enum eTargetResolutionTypes
    {
        /// <summary>
        /// FINE
        /// </summary>
        FINE = 0,

        /// <summary>
        /// MEAN
        /// </summary>
        MEAN,

        /// <summary>
        /// COARSE
        /// </summary>
        COARSE
    }
}
