using System.Windows.Forms;
using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader.Utils
{
    /// <summary>
    /// Helpers the GUIs share.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Shows the company logo as the panel's background.
        /// </summary>
        public static void SetCompanyLogo(Panel panel)
        {
            panel.BackgroundImage = Properties.Resources.Valrarix_logo_CMYK_5063;
            panel.BackgroundImageLayout = ImageLayout.Zoom;
        }

        /// <summary>
        /// The display settings the image pages share, after their designer settings: the grey
        /// values shown black..white are the image's min..max (the cameras' 12-bit data in 16-bit
        /// images would look dark over the full range).
        /// </summary>
        public static void SetupImageDisplay(SVImageDisplayControl display)
        {
            display.OptimizationMode = SVImageDisplayControl.eOptimizationMode.LINEAR;
        }
    }
}
