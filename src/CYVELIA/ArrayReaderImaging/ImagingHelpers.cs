/*
 * Static helpers for thresholding, morphological opening and building single-channel images from
 * row-major pixel lists. The percentage overload of Binarize turns the percentage into a pixel
 * threshold and hands off to the pixel overload. That overload sets passing pixels to the maximum
 * value for the image's bit depth.
 */
namespace CYVELIA.ArrayReaderImaging
{
    using CYVELIA.Imaging.OpenCV;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVReader;
    using ImagingProxy = CYVELIA.SVReader.ImagingProxy;
    using System;
    using System.Collections.Generic;

    public class ImagingHelpers
    {
        public static void Binarize(CSVImage ImageIn, out CSVImage ImageOut, int ThresholdPercent, bool DoInvert)
        {
            // Full-scale value from the channel bit depth: 8 bits gives 255 and 16 bits gives
            // 65535.
            double num = Math.Pow(2.0, (double)ImageIn.GetImageHeader().NofBitsPerChannel) - 1.0;
            if (DoInvert)
            {
                // For inverted output the percentage is measured from the top; e.g. 40% on an
                // 8-bit image gives 255 x 0.6 = 153 inverted, but 102 when not inverted.
                double thresholdPx = num * ((100 - ThresholdPercent) / 100.0);
                Binarize(ImageIn, out ImageOut, thresholdPx, DoInvert);
            }
            else
            {
                double num3 = num * (((double)ThresholdPercent) / 100.0);
                Binarize(ImageIn, out ImageOut, num3, DoInvert);
            }
        }

        /// <summary>
        /// Pixels passing ThresholdPx become the bit-depth maximum and all others become zero;
        /// DoInvert swaps the two.
        /// </summary>
        public static void Binarize(CSVImage ImageIn, out CSVImage ImageOut, double ThresholdPx, bool DoInvert)
        {
            double maxValue = Math.Pow(2.0, (double)ImageIn.GetImageHeader().NofBitsPerChannel) - 1.0;
            if (DoInvert)
            {
                ImagingProxy.SVBinarize.Threshold(ImageIn, out ImageOut, ThresholdPx, maxValue, SVBinarize.eThresholdMode.V_BINARY_INVERT);
            }
            else
            {
                ImagingProxy.SVBinarize.Threshold(ImageIn, out ImageOut, ThresholdPx, maxValue, SVBinarize.eThresholdMode.V_BINARY);
            }
        }

        public static void Opening(CSVImage ImageIn, out CSVImage ImageOut, uint MaskSizeXY)
        {
            CSVImage img;
            // Both mask dimensions use MaskSizeXY, with an elliptical structuring element.
            SVMorphology.Open(ImageIn, out img, MaskSizeXY, MaskSizeXY, SVMorphology.eShape.ELLIPSE);
            ImageOut = img;
        }

        /// <summary>
        /// Builds a 16-bit, one-channel image; pixels must hold at least width x height values in
        /// row-major order, each cast to ushort.
        /// </summary>
        public static unsafe CSVImage CreateImageUshort(uint width, uint height, List<double> pixels)
        {
            CSVImage img = CSVImageFactory.Create();
            img.Create(width, height, 0x10, 1, false);
            CSVImageROI imgRoi = img.GetROI();
            for (int i = 0; i < height; i++)
            {
                // Each row pointer is offset by the line stride from GetNextLineBytes rather than
                // by width x 2, so rows with padding are still written in the right place.
                ushort* numPtr = (ushort*)((byte*)(void*)imgRoi.GetWriteAccess() + (i * (long)imgRoi.GetNextLineBytes()));
                for (int j = 0; j < width; j++)
                {
                    numPtr[j] = (ushort)pixels[i * (int)width + j];
                }
            }
            return img;
        }

        /// <summary>
        /// 8-bit counterpart of CreateImageUshort, with the same row-major layout and stride
        /// handling.
        /// </summary>
        public static unsafe CSVImage CreateImageByte(uint width, uint height, List<double> pixels)
        {
            CSVImage img = CSVImageFactory.Create();
            img.Create(width, height, 8, 1, false);
            CSVImageROI imgRoi = img.GetROI();
            for (int i = 0; i < height; i++)
            {
                byte* numPtr = (byte*)(void*)imgRoi.GetWriteAccess() + (i * (long)imgRoi.GetNextLineBytes());
                for (int j = 0; j < width; j++)
                {
                    numPtr[j] = (byte)pixels[i * (int)width + j];
                }
            }
            return img;
        }
    }
}
