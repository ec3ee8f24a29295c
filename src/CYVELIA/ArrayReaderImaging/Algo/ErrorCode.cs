namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Error ids of the analysis exceptions (the values the older algorithms threw).
    /// </summary>
    public enum ErrorCode
    {
        ANALYSIS_NOT_ACTIVE = 0,
        BRIGHTNESS_CHECK_FAILED = -3,
        INVALID_ANALYSIS_SHAPE = -4
    }
}
