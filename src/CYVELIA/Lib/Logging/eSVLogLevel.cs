namespace CYVELIA.Lib.Logging
{
    /// <summary>
    /// Levels of SVLogger.Log.
    /// </summary>
    public enum eSVLogLevel
    {
        Message,
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
