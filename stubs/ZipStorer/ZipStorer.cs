// Stand-in for ZipStorer: only the members QRCodeScanner calls (open, list, extract, close),
// built on System.IO.Compression.ZipArchive. Not the real library.
using System.Collections.Generic;
using System.IO;

namespace System.IO.Compression
{
	public class ZipStorer
	{
		public class ZipFileEntry
		{
			public string FilenameInZip;
			internal ZipArchiveEntry Entry;
		}

		private ZipArchive _archive;

		public static ZipStorer Open(string path, FileAccess access)
		{
			ZipArchiveMode mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
			FileMode fileMode = access == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate;
			var stream = new FileStream(path, fileMode, access);
			try
			{
				return new ZipStorer { _archive = new ZipArchive(stream, mode) };
			}
			catch
			{
				stream.Dispose();
				throw;
			}
		}

		/// <summary>The archive's entries, in central-directory order.</summary>
		public List<ZipFileEntry> ReadCentralDir()
		{
			var list = new List<ZipFileEntry>();
			foreach (ZipArchiveEntry e in _archive.Entries)
				list.Add(new ZipFileEntry { FilenameInZip = e.FullName, Entry = e });
			return list;
		}

		/// <summary>Writes the entry to destinationPath (overwriting); false if that fails.</summary>
		public bool ExtractFile(ZipFileEntry entry, string destinationPath)
		{
			try
			{
				entry.Entry.ExtractToFile(destinationPath, true);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Close()
		{
			_archive?.Dispose();
			_archive = null;
		}
	}
}
