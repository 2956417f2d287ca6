/*
 * Answers per-entry questions while an archive is written. Each answer comes from the entry when
 * it sets a usable value, and otherwise from archive-wide settings; FolderEncoder passes
 * entry.Flags as the index. The class also relays data and progress to the archive, throws
 * ArchiveEntryException once i() is true, and caches key bytes by password.
 */
using System;

namespace ConnectionProperties
{
internal sealed class UpdateCallback: IArchiveCallback, IKeyStore {
	private ArchiveFile archive = null;
	private ByteArrayMap keys = new ByteArrayMap();

	public UpdateCallback(ArchiveFile file) {
		archive = file;
	}

	public int GetAttributes(int index) {
		if (index >= 0 && index < archive.GetEntries().Count) {
			ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
			int value = entry.GetEntryIndex();
			// A value of -1, or an index outside the entry list, falls back to
			// GetAttributeString().
			if (value != -1) {
				return value;
			}
		}
		return archive.GetAttributeString();
	}

	public int GetCompressionLevel(int index) {
		if (index >= 0 && index < archive.GetEntries().Count) {
			ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
			if (entry != null) {
				int level = entry.o();
				// Only levels 1 to 5 count as an entry override; for example, 0 or 9 falls back to
				// archive.a().
				if (level > 0 && level <= 5) {
					return level;
				}
			}
		}
		return archive.a();
	}

	public bool UsesExecutableFilter() {
		bool result = archive.ComputeSizes();

		return result;
	}

	public bool IsDirectory() {
		bool result = archive.IsCaseInsensitiveOs();

		return result;
	}

	public bool IsAnti() {
		bool result = archive.GetHeaderEncryption();

		return result;
	}

	public void WriteData(byte[] data, int offset, int count) {
		if (archive != null) {
			if (archive.N()) {
				archive.Write(data, offset, count);
			}
			else {
				archive.Write(null, 0, 0);
			}

			archive.nO(0);
			if (((ArchiveBase)archive).i()) {
				throw new ArchiveEntryException("User aborted.");
			}
		}
	}

	public void ReportProgress(byte[] data, int offset, int count) {
		if (archive != null) {
			// Unlike WriteData, the abort check runs before the progress count is raised, so an
			// aborted chunk is not counted.
			if (((ArchiveBase)archive).i()) {
				throw new ArchiveEntryException("User aborted.");
			}
			archive.a(archive.u() + count);
		}
	}

	public ByteStream GetStream(int index) {
		if (archive != null) {
			return archive.OpenEntryStream(index);
		}
		return null;
	}

	public bool HasName(int index) {
		// True when either the entry or the archive-wide fallback supplies a non-empty name.
		string str = GetName(index);

		bool result = (str != null && str.Length > 0);

		return result;
	}

	public string GetName(int index) {
		if (index >= 0 && index < archive.GetEntries().Count) {
			ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
			if (entry != null) {
				string name = entry.QN();

				if (name != null && name.Length > 0) {
					return name;
				}
			}
		}
		return archive.ResetEntries();
	}

	public void StoreKey(string name, byte[] key) {
		keys.Add(name, key);
	}

	public byte[] LoadKey(string name) {
		byte[] key = keys.Get(name);
		return key;
	}
}
}
