/*
 * Inherits all logging unchanged, leaving TraceTool's static output settings untouched.
 */
namespace CYVELIA.Lib.Logging.TraceTool
{
    public class SVTraceToolWndLogger : SVTraceToolLogger
    {
        public SVTraceToolWndLogger()
        {
        }
    }
}
