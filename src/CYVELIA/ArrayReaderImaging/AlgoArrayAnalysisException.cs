using System;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging
{
    /// <summary>
    /// Throw this exception if the ArrayAnalysis finds some error that can't be handled without user action
    /// </summary>
    public class AlgoArrayAnalysisException : SVException
    {
        /// <summary>
        /// Passes the error number and message to SVException as given.
        /// </summary>
        public AlgoArrayAnalysisException(int errorID, String errorMsg)
            : base(errorID, errorMsg)
        { }
    }

    /// <summary>
    /// Throw this exception if the camere or array analysis isn't active yet
    /// </summary>
    public class AlgoArrayAnalysisNotActive : SVException
    {
        /// <summary>
        /// Derives from SVException, not AlgoArrayAnalysisException, so catching
        /// AlgoArrayAnalysisException won't catch this.
        /// </summary>
        public AlgoArrayAnalysisNotActive(int errorID, String errorMsg)
            : base(errorID, errorMsg)
        { }
    }
}
