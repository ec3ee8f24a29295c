/*
 * Fills the import members of a given object with parts exported by add-in assemblies that match a
 * file pattern in one directory, using MEF. A directory catalog scans the folder and a container
 * built on it composes the object; both are disposed right after composing. Failures are logged
 * and swallowed, so the caller continues with its imports unfilled.
 */
using System.ComponentModel.Composition;

namespace CYVELIA.AR.PlugIn
{
    public static class PluginComposer
    {
        public static void ComposePlugins(string path, string searchPattern, object parent)
        {
            try
            {
                using (var catalog = new System.ComponentModel.Composition.Hosting.DirectoryCatalog(path, searchPattern))
                using (var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(catalog))
                {
                    // Assigns matching exports to the parent's import-attributed members; the
                    // catalog is read only during this call.
                    container.ComposeParts(parent);
                }
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                // Collects every loader message when an add-in assembly's types cannot be loaded;
                // the text is logged with the original exception, and the imports stay unfilled.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                foreach (System.Exception exSub in e.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        // Fusion details are added only when present.
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                CYVELIA.Lib.Logging.SVLogger.Error("Add-ins in " + path + " not loaded: " + sb, e);
            }
            catch (System.Exception e)
            {
                // Any other failure, such as a missing directory or a composition error, is logged
                // without detail.
                CYVELIA.Lib.Logging.SVLogger.Error("Add-ins in " + path + " not composed", e);
            }
        }
    }
}
