using System;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;

namespace SelviRel.Imager
{
    /// <summary>
    /// Factory for imagers
    /// </summary>
    public static class ImagerFactory
    {
        /// <summary>
        /// Creates the specified imager.
        /// </summary>
        /// <param name="imagerParams">The imager parameters.</param>
        /// <param name="onError">The action to perform on occurring errors.</param>
        /// <returns>instance of IImager or SelviRelImager</returns>
        public static IImager Create(IImagerParams imagerParams, Action<Exception> onError)
        {
            // A null argument throws right away and is never reported through onError. onError is
            // only handed to the created imager.
            if (imagerParams == null)
            {
                throw new ImagerException("ImagerFactory: imagerParams is null!");
            }

            switch (imagerParams.Type)
            {
                case ImagerType.SelviRelImager:
                    return new SelviRelImager(imagerParams, onError);

                case ImagerType.FromFileImager:
                    return new FromFileImager(imagerParams, onError);

                case ImagerType.FromFileOrOtherImager:
                    return new FromFileOrOtherImager(imagerParams, onError);

                // Any ImagerType without a case here throws, so a new imager type has to be added
                // to this switch before it can be created.
                default:
                    throw new ImagerException("ImagerFactory: Unknown imager type!");
            }
        }
    }
}
