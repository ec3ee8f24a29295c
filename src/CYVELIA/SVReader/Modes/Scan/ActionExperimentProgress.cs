/*
 * SVAction that carries one progress value; the private setter keeps Progress fixed after
 * construction.
 */
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Modes.Scan
{
    internal class ActionExperimentProgress : SVAction
    {
        public double Progress { get; private set; }

        public ActionExperimentProgress(double progress) : base()
        {
            Progress = progress;
        }
    }
}
