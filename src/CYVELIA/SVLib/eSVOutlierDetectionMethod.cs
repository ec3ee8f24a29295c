namespace CYVELIA.SVLib
{
    /// <summary>
    /// Selects how outliers are detected; only the interquartile range is offered.
    /// </summary>
    public enum eSVOutlierDetectionMethod
    {
        /// <summary>
        /// Inter quartile range
        /// </summary>
        InterQuartileRange,
    }
}
