/*
 * Loads a shading reference image from a file and derives a correction coefficient image from it.
 */
using System.IO;
using System.Xml.Serialization;

using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.ArrayReaderImaging
{
    public class ShadingCorrectionCoeffs
    {
        public static CSVImage ReadShadingCoeffs(string shadingRefFileName)
        {
            CSVImage coeffImage = null;
            using (var refImage = SVReader.CSVImageFactory.Create())
            {
                refImage.Create(shadingRefFileName);
                // The using block disposes the reference image once coefficients exist; the caller
                // owns the returned coefficient image.
                coeffImage = CYVELIA.Imaging.OpenCV.SVShadingCorrection.CalcCoeffsFromRefImage(
                    refImage,
                    1);
            }
            return coeffImage;
        }
    }
}
