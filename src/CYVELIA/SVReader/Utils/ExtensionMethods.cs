namespace CYVELIA.SVReader.Utils
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Runs the action on the thread that owns synchronizeInvoke, blocking until it has
        /// finished.
        /// </summary>
        public static void InvokeIfRequired(this System.ComponentModel.ISynchronizeInvoke synchronizeInvoke, System.Windows.Forms.MethodInvoker action)
        {
            if (synchronizeInvoke.InvokeRequired)
            {
                // Invoke is synchronous, so exceptions thrown by the action surface in the calling
                // thread.
                synchronizeInvoke.Invoke(action, null);
            }
            else
            {
                // if the invoke is not required, then invoke here and get out.
                action();
            }
        }
    }
}
