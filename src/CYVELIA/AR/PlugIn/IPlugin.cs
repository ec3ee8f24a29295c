namespace CYVELIA.AR.PlugIn
{
    /// <summary>
    /// Base of every plug-in contract; the members live in the derived contracts (IWorkbookPlugin).
    /// </summary>
    public interface IPlugin
    {
    }
}
