/*
 * Declares a run GUI whose only member is DeInit.
 */
namespace CYVELIA.SVReader.Interfaces
{
    public interface IRunGui
    {
        void DeInit();
    }
}
