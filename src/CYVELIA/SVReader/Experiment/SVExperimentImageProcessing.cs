/*
 * Runs a raw image through four steps in a fixed order: shading correction, remap, flip and
 * rotation. Each step reads the previous step's output and writes a new temporary image. A step
 * that is switched off by its argument (null coefficients, null remap properties, eOff or
 * ROTATE_NONE) copies its input on unchanged, so dstImg gets the result of whichever steps are on.
 * The three temporaries are disposed in the finally block, whether a step throws or not.
 */
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.ImagingProxy;

namespace CYVELIA.SVReader.Experiment
{
    public static class SVExperimentImageProcessing
    {
        public static void DoImagePreProcessing(CSVImage srcImg, CSVImage dstImg, CSVImage shadingCoeffs, SVRemap.Properties remapProperty,
                                              CYVELIA.Imaging.OpenCV.SVGeometry.eFlipMode flipMode,
                                              AlgoRotateConfig.eRotateMode rotateMode)
        {
            CSVImage shadingCorrectionImg = CSVImageFactory.Create();
            CSVImage remapImg = CSVImageFactory.Create();
            CSVImage flipDstImg = CSVImageFactory.Create();

            try
            {
                // Do shading correction
                if (shadingCoeffs != null)
                {
                    // The out argument replaces the reference to the image created above, so the
                    // finally block disposes the corrected image that DoCorrection returns.
                    SVShadingCorrection.DoCorrection(srcImg, shadingCoeffs, out shadingCorrectionImg);
                }
                else
                {
                    shadingCorrectionImg.Create(srcImg);
                }

                if (remapProperty != null)
                {
                    using (var remap = new SVRemap(remapProperty, shadingCorrectionImg))
                        remap.Run(shadingCorrectionImg, remapImg);
                }
                else
                {
                    remapImg.Create(shadingCorrectionImg);
                }


                if (flipMode != CYVELIA.Imaging.OpenCV.SVGeometry.eFlipMode.eOff)
                {
                    ImagingProxy.SVGeometry.Flip(remapImg, out flipDstImg, flipMode);
                }
                else
                {
                    flipDstImg.Create(remapImg);
                }

                if (rotateMode != AlgoRotateConfig.eRotateMode.ROTATE_NONE)
                {
                    CSVImage rotateImg;
                    // The numeric value of rotateMode is passed as the rotation argument, and
                    // nearest-neighbour interpolation is used.
                    ImagingProxy.SVGeometry.RotateCenter(flipDstImg, out rotateImg, (double)rotateMode, CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode.eNN);
                    try
                    {
                        dstImg.Create(rotateImg);
                    }
                    finally
                    {
                        // rotateImg exists only in this branch, so it is disposed here once dstImg
                        // has been filled from it, even if that fill throws.
                        rotateImg.Dispose();
                    }
                }
                else
                {
                    // With no rotation dstImg is filled in place, as it is from the rotated copy
                    // when rotating.
                    dstImg.Create(flipDstImg);
                }
            }
            finally
            {
                shadingCorrectionImg.Dispose();
                remapImg.Dispose();
                flipDstImg.Dispose();
            }
        }
    }
}
