namespace CYVELIA.SVReader.Interfaces
{
    public interface IImagerParams
    {
        //using this instead of GetType() makes it easier to test, because interfaces can be exchanged by mock objects, but types cannot be easily exchanged.
        ImagerType Type { get; }
    }

    public enum ImagerType
    {
        UnknownImager,
        SelviRelImager,
        FromFileImager,
        FromFileOrOtherImager,
    }
}
