namespace CYVELIA.SVReader
{
    /// <summary>
    /// Enum describing the kind of an image.
    /// </summary>
    public enum eImageType
    {
        /// <summary>
        /// single tiles
        /// </summary>
        Tiles = 0,

        /// <summary>
        /// microarray image
        /// </summary>
        Microarray,

        /// <summary>
        /// stored source image of a re-analysed result (032 ExperimentReAnalyzer)
        /// </summary>
        Original
    }
}
