namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// Enum describing the image bit depth of images captured by the CLAIR.
    /// </summary>
    public enum eCLAIRImageBitDepths
    {
        /// <summary>
        /// 8 bit
        /// </summary>
        GREY_8BIT,

        /// <summary>
        /// 16 bit
        /// </summary>
        GREY_16BIT
    }
}
