namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// Enum describing the image file format of images captured by the CLAIR.
    /// </summary>
    public enum eCLAIRImageFileFormats
    {
        /// <summary>
        /// BMP format
        /// </summary>
        BMP,

        /// <summary>
        /// TIFF format
        /// </summary>
        TIFF = 2
    }
}
