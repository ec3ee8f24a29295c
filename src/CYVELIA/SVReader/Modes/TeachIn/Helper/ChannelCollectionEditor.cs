using System.ComponentModel;
using System.Drawing.Design;

namespace CYVELIA.SVReader.Modes.TeachIn.Helper
{
    /// <summary>
    /// Edit style None: the property grid offers no dialog or drop-down for the channel
    /// collection; its channels are edited as expanded rows. (The older copy of this class sits
    /// in AssayTeachIn/AcquisitionSettings.cs, which is left out of the build with the older
    /// generation it belongs to.)
    /// </summary>
    internal class ChannelCollectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }
}
