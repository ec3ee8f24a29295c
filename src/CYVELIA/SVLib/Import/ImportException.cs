/*
 * Exception for invalid import data, with an optional inner exception as cause.
 */
using System;

namespace CYVELIA.SVLib.Import
{
    public class ImportException : Exception
    {
        public ImportException(String s) : base(s)
        {

        }

        public ImportException(String s, Exception ex) : base(s, ex)
        {
            
        }

    }
}
