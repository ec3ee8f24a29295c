using System.Windows.Forms;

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
    }
}
