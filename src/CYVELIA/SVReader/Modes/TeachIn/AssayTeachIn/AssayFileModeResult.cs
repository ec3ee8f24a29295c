/*
 * Mode result holding only a settable folder path, with no validation.
 */
using System;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    class AssayFileModeResult : IModeResult
    {
        public String FolderPath { get; set; }
    }
}
