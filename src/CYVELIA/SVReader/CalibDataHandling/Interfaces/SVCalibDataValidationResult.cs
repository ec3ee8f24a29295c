using System;

namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
    /// <summary>
    /// result if Data is not found.
    /// </summary>
    public class ValidationResultDataNotFound : ValidationResultFailedBase
    {
        /// <summary>
        /// init
        /// </summary>
        public ValidationResultDataNotFound(string hash, Exception err)
            : base(hash, err)
            { 
            
                }
    }

    /// <summary>
    /// result if the checksum check failed.
    /// </summary>
    public class ValidationResultChecksumFailed : ValidationResultFailedBase
    {
        /// <summary>
        /// init
        /// </summary>
        public ValidationResultChecksumFailed(string hash, Exception err)
            : base(hash, err)
        {

        }
    }

}
