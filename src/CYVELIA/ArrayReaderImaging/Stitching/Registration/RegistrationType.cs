namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
    /// <summary>
    /// Registration method of the stitching (TileParameter.RegistrationType). The factory gives
    /// LaVisionFFT/Fft its own controller and TMWeightEdges its template matching; every other value
    /// uses template matching with Sobel and dust filter. The imager (037) names the values Worker,
    /// Model and Fft.
    /// </summary>
    public enum RegistrationType
    {
        Worker,
        Model,
        TMWeightEdges,
        LaVisionFFT,
        Fft = LaVisionFFT
    }
}
