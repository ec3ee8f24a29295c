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
        Microarray
    }
}
