/*
 * Defines three selectable options for fitting a reference pattern: Classic, ICP and Advanced.
 */
namespace CYVELIA.ArrayReaderImaging
{
    public enum ReferencePatternFittingMethod
    {
        Classic,
        ICP,
        Advanced
    }
}
