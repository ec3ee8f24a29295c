/*
 * Interpolation codes, each a distinct power of two, whose values eSVIPInterpolationMode reuses.
 */
namespace Ipp
{
    public enum eSVIPInterpolationModeIpp
    {
        IPPI_INTER_NN = 1,
        IPPI_INTER_LINEAR = 2,
        IPPI_INTER_CUBIC = 4,
        IPPI_INTER_SUPER = 8,
        IPPI_INTER_LANCZOS = 16
    }
}
