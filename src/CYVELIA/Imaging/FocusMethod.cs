/*
 * Enumerates two choices, Variance and SquaredGradient, numbered 0 and 1 by default.
 */
namespace CYVELIA.Imaging
{
    public enum FocusMethod
    {
        Variance,
        SquaredGradient
    }
}
