/*
 * Declares a class with only an empty parameterless constructor.
 */
namespace CYVELIA.SVReader
{
    public class RefPatternResult
    {
        public RefPatternResult()
        {
        }
    }
}
