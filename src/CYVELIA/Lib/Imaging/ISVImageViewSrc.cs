using System;
using System.Linq;
using System.Drawing;
using Ipp;

namespace CYVELIA.Lib.Imaging
{
    /// <summary>
    /// Interface used by a SVImageView object to obtain a bitmap for displaying
    /// </summary>
    public interface ISVImageViewSrc
    {
        // source updated event
        event EventHandler<SVImageViewSrcUpdatedEventArgs> SourceUpdated;
        
        // Gets the image source image header
        SVImageHeader AccessSource();
        // Creates a bitmap from roi in the image.  It will clip the roi to fit in the image, but
        // will scale the clipped region to the requested zoom size.
        Bitmap ToBitmap(Rectangle roiPix, double zoom, int layer, eSVIPInterpolationMode interpMode);
        // Draws the written GOOs into the source.  Can be called many times after writting.
        // After the GOOs are drawn, the source still needs to be rerendered.
        void DrawGOOs(SVGDIPlusOverlayRendering ds);

        // Gets the pixel values under the cursor
        object[] GetPixelValue(int xPix, int yPix);
    }
}
