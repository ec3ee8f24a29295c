/*
 * Stores a non-volatile memory image in a file of Size bytes; each Read and Write first runs Init,
 * then opens the file, seeks to the address and copies the bytes.
 */
using System;
using System.IO;
using CYVELIA.Hal.Interfaces;

namespace Valrarix.Devices
{
	public class EepromFile : INonVolatileMemory
	{
		String path_;
		int size_;

		public EepromFile (String path, int size)
		{
			path_ = path;
			size_ = size;
		}

		#region INonVolatileMemory implementation

		public int Size {
			get {
				return size_;
			}
		}

		public void Read (int address, byte[] data, int offset, int count)
		{
			Init ();
			using (FileStream fs = File.OpenRead(path_)) {
				fs.Seek (address, SeekOrigin.Begin);
				fs.Read (data, offset, count);
			}
		}

		public void Write (int address, byte[] data, int offset, int count)
		{
			Init ();
			using (FileStream fs = File.OpenWrite(path_)) {
				fs.Seek (address, SeekOrigin.Begin);
				fs.Write (data, offset, count);
			}
		}

		void Init ()
		{
			// A missing file or one of another length, e.g. 100 bytes when Size is 256, is
			// recreated as 256 zero bytes, losing its old contents.
			if (File.Exists (path_) && new FileInfo (path_).Length == Size)
				return;

			using (FileStream fs = File.Create (path_)) {
				for (int i = 0; i < Size; i++) {
					fs.WriteByte (0);
				}
			}
		}

		public void Save ()
		{
		}

		#endregion
	}
}
