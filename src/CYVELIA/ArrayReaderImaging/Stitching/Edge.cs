/*
 * Holds one tile's link to a neighbour for stitching: the neighbour's image id and position, an
 * optional image and the registration result against it. Dispose releases the image only once. The
 * cutline getters read RegistrationResult, so it must be set before they are called.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching
{
    using CYVELIA.ArrayReaderImaging.Stitching.Registration;
    using CYVELIA.Imaging;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVReader;
    using System;
    using System.Drawing;

    public class Edge : IDisposable
    {
        private bool _disposed;

        public Edge(int imageId, Point position)
        {
            this.ImageId = imageId;
            this.Position = position;
        }

        public void Dispose()
        {
            if (!this._disposed)
            {
                // Only the image is released here; repeat calls do nothing because _disposed is
                // already set.
                DisposeUtils.DisposeIfNotNull(this.Image);
                this.Image = null;
                this._disposed = true;
            }
        }

        /// <summary>
        /// Adds the registered recommended cut to a tile offset; e.g. offset width 5 and cut width
        /// 40 give 45.
        /// </summary>
        public int GetRecommendedCutlineX(Size Offset)
        {
            return (Offset.Width + RegistrationResult.RecommendedCut.Width);
        }

        public int GetRecommendedCutlineY(Size Offset)
        {
            return (Offset.Height + RegistrationResult.RecommendedCut.Height);
        }

        public CSVImage Image { get; set; }

        public int ImageId { get; private set; }

        public bool IsImageAvailable
        {
            get
            {
                return (this.Image != null);
            }
        }

        public Point Position { get; private set; }

        public RegistrationResult RegistrationResult { get; set; }
    }
}
