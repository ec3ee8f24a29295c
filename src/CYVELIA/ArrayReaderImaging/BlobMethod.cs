/*
 * Defines two named options, Classic and HoughCircle, for how blobs are found.
 */
namespace CYVELIA.ArrayReaderImaging
{
    public enum BlobMethod
    {
        Classic,
        HoughCircle
    }
}
