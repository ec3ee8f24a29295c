using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// The choice of a scan job to view; the view mode comes with issue 13.
    /// </summary>
    public class SVViewConfigRun : ModeNotAvailable
    {
        public SVViewConfigRun() : base("The view mode", false)
        {
        }
    }

    /// <summary>
    /// The view of one scan job's results; it comes with issue 13.
    /// </summary>
    public class SVViewMode : ModeNotAvailable
    {
        public SVViewMode() : base("The view mode", false)
        {
        }

        public void Init(string scanJobId, ViewModeEnvironment environment)
        {
        }

        public void DeInit()
        {
        }
    }

    /// <summary>
    /// What the view mode reads: the standard data, the scan job's stored parameters, CPU cores.
    /// </summary>
    public class ViewModeEnvironment
    {
        public ViewModeEnvironment(DataLayer2 stdDataLayer, DataLayer2 resultsDataLayer, int nofCpuCores)
        {
            StdDataLayer = stdDataLayer;
            ResultsDataLayer = resultsDataLayer;
            NofCpuCores = nofCpuCores;
        }

        public DataLayer2 StdDataLayer { get; private set; }
        public DataLayer2 ResultsDataLayer { get; private set; }
        public int NofCpuCores { get; private set; }
    }
}
