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
        /// The settings every image display of the program shares after its designer settings:
        /// grey values from the image's minimum to its maximum (the camera gives 12-bit data in
        /// 16-bit images, which look dark over the whole 16-bit range).
        /// </summary>
        public static void SetupImageDisplay(SVImageDisplayControl display)
        {
            display.OptimizationMode = SVImageDisplayControl.eOptimizationMode.LINEAR;
        }
    }
}
