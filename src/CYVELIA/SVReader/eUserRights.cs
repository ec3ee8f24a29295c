namespace CYVELIA.SVReader
{
    /// <summary>
    /// Enum describing the rights of a user.
    /// </summary>
    public enum eUserRights
    {
        /// <summary>
        /// normal user
        /// </summary>
        NORMAL_USER = 0,

        /// <summary>
        /// administrator
        /// </summary>
        ADMIN
    }
}
