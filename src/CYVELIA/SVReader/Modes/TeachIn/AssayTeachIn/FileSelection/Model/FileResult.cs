/*
 * Carries the assay picked in the file selection step and whether it is to be edited or created,
 * as the result passed with Finished.
 */
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection.Model
{
    internal class FileResult : IModeResult
    {
        #region Declarations
        #region Properties

        public string AssayName
        {
            get;
            private set;
        }

        public eFileEditMode AssayEditMode
        {
            get;
            private set;
        }

        #endregion


        #endregion
        #region Construction

        /// <summary>
        /// Both values are fixed here, since the properties have private setters.
        /// </summary>
        public FileResult(string fileName, eFileEditMode editMode)
        {
            AssayName = fileName;
            AssayEditMode = editMode;
        }

        #endregion
    }
}
