namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// Enum describing whether a file is created or edited.
    /// </summary>
    public enum eFileEditMode
    {
        /// <summary>
        /// used when creating new files
        /// </summary>
        CREATE_FILE,

        /// <summary>
        /// used when editing existing files
        /// </summary>
        EDIT_FILE
    }
}
