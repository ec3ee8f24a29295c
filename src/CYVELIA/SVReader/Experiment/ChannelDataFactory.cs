/*
 * Builds one ChannelData per channel, each holding an image buffer with the preprocessed image,
 * its 8-bit version and a microarray image. The first overload wraps existing ImagePlus images and
 * appends one SVExperimentChannelResult per image to the shared results. The second pairs
 * CSVImages with channel configs by index. Both overloads get the 8-bit image through
 * Get8BitImage.
 */
using System.Collections.Generic;
using System.Linq;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.ImagingProxy;
using CYVELIA.SVReader.Interfaces;
using SVConversion = CYVELIA.SVReader.ImagingProxy.SVConversion;

namespace CYVELIA.SVReader.Experiment
{
    internal static class ChannelDataFactory
    {
        public static List<ChannelData> Create(List<ImagePlus> srcImages, List<IChannelConfig> channelConfig, SVExperimentResult results, double resPerPixelMm)
        {
            var datas = new List<ChannelData>();
            // Starting at 1 leaves the first image out of this early DisposeIfLowOnMemory pass.
            for (var i = 1; i < srcImages.Count; i++)
            {
                srcImages[i].DisposeIfLowOnMemory();
            }

            foreach (var image in srcImages)
            {
                var images = new SVImageBuffer();
                images.Add(SVExperiment2.eImages.PREPROCESSED.ToString(), image.Image, true);
                images.AddNew(SVExperiment2.eImages.MICROARRAY.ToString(), true);
                var image8Bit = Get8BitImage(image.Image);
                // Called only after the 8-bit image exists, because Get8BitImage reads
                // image.Image.
                image.DisposeIfLowOnMemory();
                images.Add(SVExperiment2.eImages.PREPROCESSED_8BIT.ToString(), image8Bit, true);
                datas.Add(new ChannelData
                {
                    Images = images,
                    PreProcImg = image,
                    PreProcImg8 = image8Bit
                });
            }
            for (var ch = 0; ch < datas.Count; ch++)
            {
                // Channel names are 1-based, so ch 0 becomes "1".
                var channelResult = new SVExperimentChannelResult(results.ExperimentID, results.ExperimentName, (ch + 1).ToString());
                channelResult.ProcessTime = System.DateTime.Now;
                if (channelResult.ChannelDescription == "")
                {
                    // Clamps the index so that extra images reuse the last config. With 3 images
                    // and 2 configs, channel 2 takes config 1.
                    var channelIndex = System.Math.Min(ch, channelConfig.Count - 1);
                    channelResult.ChannelDescription = channelConfig[channelIndex].Description;
                }
                if (channelResult.SystemImageResolutionPixPerMm == 0)
                {
                    channelResult.SystemImageResolutionPixPerMm = resPerPixelMm;
                }
                results.Add(channelResult);
            }
            return datas;
        }

        public static List<ChannelData> Create(List<CSVImage> images, List<IChannelConfig> channelConfig, double resPerPixelMm)
        {
            var datas = new List<ChannelData>();
            //Channel Image conversion
            for (var ch = 0; ch < channelConfig.Count; ch++)
            {
                // The loop count comes from channelConfig, so images must hold at least as many
                // entries as there are configs. The cast requires each config to be a concrete
                // ChannelConfig.
                var channelData = new ChannelData
                {
                    ChannelConfig = (ChannelConfig) channelConfig[ch],
                    PreProcImg = new ImagePlus(images.ElementAt(ch), resPerPixelMm, null)
                };
                var image16 = channelData.PreProcImg.Image;
                // A zero handle is only logged as a disposed image, and processing continues.
                if (image16.GetHandle() == 0)
                {
                    SVLogger.Warn($"SVExperiment2.DoImageProcessing: Image16 of channel {ch} is disposed.", null);
                }
                channelData.PreProcImg8 = Get8BitImage(image16);
                channelData.Images.Add(SVExperiment2.eImages.PREPROCESSED.ToString(), image16, true);
                channelData.Images.Add(SVExperiment2.eImages.PREPROCESSED_8BIT.ToString(), channelData.PreProcImg8, true);
                channelData.Images.Add(SVExperiment2.eImages.MICROARRAY.ToString(), CSVImageFactory.Create(), true);

                datas.Add(channelData);
            }

            return datas;
        }

        private static CSVImage Get8BitImage(CSVImage image16)
        {
            CSVImage image8 = null;
            // Images deeper than 8 bits per pixel go through Grey16To8. Others are passed to
            // CSVImageFactory.Create.
            if (image16.GetImageHeader().NofBitsPerPixel > 8)
            {
                SVConversion.Grey16To8(image16, out image8);
            }
            else
            {
                image8 = CSVImageFactory.Create(image16);
            }
            return image8;
        }
    }
}
