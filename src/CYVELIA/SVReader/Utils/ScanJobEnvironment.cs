/*
 * Bundles the data layer and the CPU core count for a scan job; both are set in the constructor
 * and only read after that.
 */
using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader.Utils {
    public class ScanJobEnvironment {
        public ScanJobEnvironment(DataLayer2 dataLayer, int nofCPUCores) {
            DataLayer = dataLayer;
            m_nofCPUCores = nofCPUCores;
        }

        public DataLayer2 DataLayer { get; private set; }
        private readonly int m_nofCPUCores;
        public int NofCPUCores { get { return m_nofCPUCores; } }
    }
}
