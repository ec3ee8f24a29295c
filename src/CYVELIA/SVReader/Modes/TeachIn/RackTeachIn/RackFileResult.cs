using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// Result of the rack file step: the rack to edit and whether it is a new one.
    /// </summary>
    internal class RackFileResult : IModeResult
    {
        public RackFileResult(string rackName, eFileEditMode editMode)
        {
            RackName = rackName;
            RackEditMode = editMode;
        }

        public string RackName { get; private set; }
        public eFileEditMode RackEditMode { get; private set; }
    }
}
