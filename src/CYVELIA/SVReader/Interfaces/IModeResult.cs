namespace CYVELIA.SVReader.Interfaces
{
    /// <summary>
    /// The result a mode hands on when it finishes (ModeFinishedEventArgs.Result).
    /// </summary>
    public interface IModeResult
    {
    }
}
