using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// What the view mode reads: the standard data layer, the data layer of the scan job's stored
    /// parameters (its Parameters folder) and the number of CPU cores. All are fixed at
    /// construction.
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
