using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Utils.Mode
{
    /// <summary>
    /// The run a start page chose.
    /// </summary>
    public class StartPageResult : IModeResult
    {
        public StartPageResult(eRuns runMode)
        {
            RunMode = runMode;
        }

        public eRuns RunMode { get; private set; }
    }
}
