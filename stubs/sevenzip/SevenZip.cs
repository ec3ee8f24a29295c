// Stand-in for SevenZipSharp (namespace SevenZip): no registry serves it under that name (its fork
// SharpSevenZip has another namespace), and both need the native 7z library, which is not here. It holds only the members that 035 SVZipFile and 001 BackupScanjob call
// and hands the work to SharpZipLib: zip archives only, optional password (ZipCrypto), create and
// append mode.
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace SevenZip
{
    /// <summary>Archive formats; the values follow SVZipFile.EArchiveFormat, which is cast to it.</summary>
    public enum OutArchiveFormat
    {
        SevenZip,
        Zip
    }

    /// <summary>Whether CompressDirectory makes a new archive or adds to an existing one.</summary>
    public enum CompressionMode
    {
        Create,
        Append
    }

    /// <summary>Progress of compressing or extracting, raised once per file.</summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone, byte percentDelta)
        {
            PercentDone = percentDone;
            PercentDelta = percentDelta;
        }

        public byte PercentDone { get; private set; }
        public byte PercentDelta { get; private set; }

        internal static ProgressEventArgs Of(int done, int total, ref byte last)
        {
            byte percent = (byte)(total == 0 ? 100 : done * 100 / total);
            var args = new ProgressEventArgs(percent, (byte)(percent - last));
            last = percent;
            return args;
        }
    }

    public class SevenZipCompressor
    {
        /// <summary>No native engine is loaded: the path is not used.</summary>
        public static void SetLibraryPath(string libraryPath)
        {
        }

        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.SevenZip;
        public CompressionMode CompressionMode { get; set; } = CompressionMode.Create;
        public bool PreserveDirectoryRoot { get; set; }

        public event EventHandler<ProgressEventArgs> Compressing;

        public void CompressDirectory(string directory, string archiveName, bool recursion, string password)
        {
            CompressDirectory(directory, archiveName, password, "*", recursion);
        }

        /// <summary>
        /// Packs the files of directory that match searchPattern; entry names are relative to
        /// directory, or start with its name when PreserveDirectoryRoot is set. Throws when no
        /// file matches.
        /// </summary>
        public void CompressDirectory(string directory, string archiveName, string password,
            string searchPattern, bool recursion)
        {
            if (ArchiveFormat != OutArchiveFormat.Zip)
                throw new NotSupportedException("Only the zip format is supported: " + ArchiveFormat);

            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar);
            string[] files = Directory.GetFiles(root, searchPattern,
                recursion ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            if (files.Length == 0)
                throw new ArgumentException("No files to compress in " + directory, nameof(directory));

            string prefix = PreserveDirectoryRoot ? Path.GetFileName(root) + "/" : "";
            bool append = CompressionMode == CompressionMode.Append && File.Exists(archiveName);
            using (ZipFile zip = append ? new ZipFile(archiveName) : ZipFile.Create(archiveName))
            {
                bool crypted = !string.IsNullOrEmpty(password);
                if (crypted)
                    zip.Password = password;
                zip.BeginUpdate();
                byte last = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    string name = prefix + files[i].Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    ZipEntry entry = zip.EntryFactory.MakeFileEntry(files[i], name, true);
                    entry.IsCrypted = crypted;
                    zip.Add(new StaticDiskDataSource(files[i]), entry);
                    Compressing?.Invoke(this, ProgressEventArgs.Of(i + 1, files.Length, ref last));
                }
                zip.CommitUpdate();
            }
        }
    }

    public class SevenZipExtractor : IDisposable
    {
        private readonly ZipFile m_zip;

        public SevenZipExtractor(Stream archiveStream, string password)
        {
            m_zip = new ZipFile(archiveStream, true);
            if (!string.IsNullOrEmpty(password))
                m_zip.Password = password;
        }

        public event EventHandler<ProgressEventArgs> Extracting;

        /// <summary>Unpacks every entry below directory; a wrong password throws.</summary>
        public void ExtractArchive(string directory)
        {
            string root = Path.GetFullPath(directory);
            Directory.CreateDirectory(root);
            ZipEntry[] entries = m_zip.Cast<ZipEntry>().ToArray();
            byte last = 0;
            for (int i = 0; i < entries.Length; i++)
            {
                string target = Path.Combine(root, entries[i].Name);
                if (entries[i].IsDirectory)
                {
                    Directory.CreateDirectory(target);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream input = m_zip.GetInputStream(entries[i]))
                    using (Stream output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                }
                Extracting?.Invoke(this, ProgressEventArgs.Of(i + 1, entries.Length, ref last));
            }
        }

        public void Dispose()
        {
            m_zip.Close();
        }
    }
}
