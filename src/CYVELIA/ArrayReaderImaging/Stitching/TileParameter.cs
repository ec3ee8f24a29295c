using System.Drawing;

using CYVELIA.ArrayReaderImaging.Stitching.Registration;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Parameters for tile loading.
    /// </summary>
    public class TileParameter
    {
        #region Members

        /// <summary>
        /// Gets or sets the number of channels.
        /// </summary>
        public int Channels { get; set; }

        /// <summary>
        /// Number of tiles in x.
        /// </summary>
        /// <returns>Tiles in x.</returns>
        public int CountX { get; set; }

        /// <summary>
        /// Number of tiles in y.
        /// </summary>
        /// <returns>Tiles in y.</returns>
        public int CountY { get; set; }

        /// <summary>
        /// Overlapping distance in micro-meter <b>x</b>.
        /// </summary>
        public int DistX { get; set; }

        /// <summary>
        /// Overlapping distance in micro-meter <b>y</b>.
        /// </summary>
        public int DistY { get; set; }

        /// <summary>
        /// The resulting image size.
        /// </summary>
        public Size UserImageSize { get; set; }

        // max displacement for look up area
        public Size MaxDisplacement { get; set; }

        // match region for subpixel match in each tile
        public Size MatchRegion { get; set; }

        // size in pixel that squared area is cutted to save memory
        public Size CutterAreaSize { get; set; }

        // bright object types use negative (light spots on dark background)
        public bool BackgroundIsDark { get; set; }

        /// <summary>
        /// Chooses which registration method matches the tiles.
        /// </summary>
        public RegistrationType RegistrationType { get; set; }
        #endregion
    }
}
