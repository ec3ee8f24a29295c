/*
 * Mode result carrying an assay name and its eFileEditMode. Both are set once in the constructor
 * and have private setters, so other code can only read them.
 */
using System;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVCARCommon;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    class AssayFileResult : IModeResult
    {
        public AssayFileResult(String fileName, eFileEditMode editMode)
        {
            AssayName = fileName;
            AssayEditMode = editMode;
        }

        public String AssayName { get; private set; }
        public eFileEditMode AssayEditMode { get; private set; }
    }
}
