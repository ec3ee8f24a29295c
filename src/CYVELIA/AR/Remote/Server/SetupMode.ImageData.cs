using System;
using CYVELIA.AR.Remote.Base;

namespace CYVELIA.AR.Remote.Server
{
    internal partial class SetupMode
    {
        /// <summary>
        /// One of the controller's last images (live or single) as raw pixels with its size, bit
        /// depth and resolution.
        /// </summary>
        public ImageResult GetImageData(long imageId)
        {
            try
            {
                using (var image = _setupController.GetImage(imageId))
                {
                    var header = image.GetImageHeader();
                    var resolutions = CYVELIA.SVReader.Globals.HalArrayReader.ImageSensors[0].AvailableResolutions;
                    return new ImageResult
                    {
                        ImageInfo = new ImageInfo(header.WidthPix, header.HeightPix, header.NofBitsPerChannel, 1.0 / resolutions[0]),
                        ImageData = RemoteScanJob.GetRawData(image, 0, 0, header.WidthPix, header.HeightPix)
                    };
                }
            }
            catch (Exception ex)
            {
                throw new ServerSideException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Controller errors reach the client as ServerSideException (a type it can load).
        /// </summary>
        private static Exception Wrap(Exception error)
        {
            return error == null || error is ServerSideException ? error : new ServerSideException(error.Message, error.StackTrace);
        }
    }
}
