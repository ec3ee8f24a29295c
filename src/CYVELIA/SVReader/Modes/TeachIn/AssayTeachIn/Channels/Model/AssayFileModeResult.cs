/*
 * Mode result carrying only a folder path, set by its producer.
 */
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model
{
    class AssayFileModeResult : IModeResult
    {
        public string FolderPath { get; set; }
    }
}
