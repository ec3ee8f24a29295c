using System.Drawing;
using CYVELIA.Hal.Interfaces;

namespace SelviRel.Imager.Focusing
{
    /// <summary>
    /// Class for using an offset from standard focus positioning,
    /// it will not use any cache evaluation time etc. as the offset
    /// </summary>
    internal class ManualFixFocusAlgoForScanning : IFocusAlgoForScanning
    {
        private double m_focusPosUm;

        public ManualFixFocusAlgoForScanning(double focusPosUm)
        {
            m_focusPosUm = focusPosUm;
        }

        public string LogDirPath { get; set; }

        public double FocusOffsetUm { get; set; }

        public bool UseAutofocus
        {
            get { return false; }
        }

        /// <summary>
        /// The slide position is ignored, so every tile gets the absolute focus passed to the
        /// constructor. FocusOffsetUm is not applied here.
        /// </summary>
        public double GetFocusPosAbsUm(PointF xyPosOnSlideMm)
        {
            return m_focusPosUm;
        }
    }
}
