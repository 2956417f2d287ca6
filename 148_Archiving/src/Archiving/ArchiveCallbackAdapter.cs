/*
 * Adapts a ZipArchiver to the item-update and password callbacks used while building an archive.
 * Per-item queries read the ArchiveFileEntry at the given index and fall back to the archiver-wide
 * setting when the index is out of range or the entry gives no usable value. Write callbacks
 * report progress through the archiver and turn an abort into EntryFailedException. Keys are
 * cached per name in a ByteStore, so later items with the same name reuse them.
 */
using System;

namespace Archiving {
	internal sealed class ArchiveCallbackAdapter : IUpdateItemCallback, IPasswordCallback {
		private ZipArchiver archiver;

		/// <summary>
		/// Holds keys saved during this adapter's lifetime, keyed by the string GetItemName
		/// returns.
		/// </summary>
		private ByteStore store = new ByteStore();

		public ArchiveCallbackAdapter(ZipArchiver da) {
			archiver = da;
		}

		/// <summary>
		/// Returns the entry's IsEnabled value unless it is -1, in which case the archiver's
		/// GetBufferSize value is used; FileEntryBuilder switches on this number to pick the coder.
		/// </summary>
		public int GetCoderIndex(int index) {
			ArchiveFileEntry item;
			if ((index >= 0) && (index < archiver.GetItems().Count)) {
				item = (ArchiveFileEntry) archiver.GetItems()[index];
				int num = item.IsEnabled();
				if (num != -1) {
					return num;
				}
			}
			return archiver.GetBufferSize();
		}

		/// <summary>
		/// Only levels 1 through 5 from the entry are accepted; for example an entry level of 0 or
		/// 7 falls back to archiver.GetCompressionLevel().
		/// </summary>
		public int GetAttributes(int index) {
			ArchiveFileEntry item;
			if ((index >= 0) && (index < archiver.GetItems().Count)) {
				item = (ArchiveFileEntry) archiver.GetItems()[index];
				if (item != null) {
					int num = item.GetCompressionLevel();
					if ((num > 0) && (num <= 5)) {
						return num;
					}
				}
			}
			return archiver.GetCompressionLevel();
		}

		/// <summary>
		/// Reports archiver.GetEnableFilter(), which FileEntryBuilder uses to decide whether
		/// executable-looking names get the extra filter.
		/// </summary>
		public bool IsEncrypted() {
			return archiver.GetEnableFilter();
		}

		public bool HasItems() {
			return archiver.GetHeaderCompression();
		}

		public bool IsSolid() {
			return archiver.GetHeaderEncryption();
		}

		/// <summary>
		/// Forwards the chunk only in stream-output mode, otherwise an empty write is made instead;
		/// the abort check runs after progress is fired.
		/// </summary>
		public void WriteChunk(byte[] data, int pos, int size) {
			if (archiver != null) {
				if (archiver.GetStreamOutput()) {
					archiver.WriteStreamData(data, pos, size);
				}
				else {
					archiver.WriteStreamData(null, 0, 0);
				}
				archiver.FireProgress(0);
				if (archiver.IsAborted()) {
					throw new EntryFailedException("User aborted.");
				}
			}
		}

		/// <summary>
		/// Checks for abort before counting, so an aborted run does not add this chunk's size to
		/// the processed bytes.
		/// </summary>
		public void WriteChunkChecked(byte[] data, int pos, int size) {
			if (archiver != null) {
				if (archiver.IsAborted()) {
					throw new EntryFailedException("User aborted.");
				}
				archiver.SetProcessedBytes(archiver.GetProcessedBytes() + size);
			}
		}

		public DataStream GetFolderStream(int index) {
			if (archiver != null) {
				return archiver.OpenEntryStream(index);
			}
			return null;
		}

		public bool HasName(int index) {
			string text = GetItemName(index);
			if ((text != null) && (text.Length > 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the entry's password text when non-empty, else archiver.GetTempFolder(); HasName
		/// depends on this, so a non-empty fallback makes HasName true for any index.
		/// </summary>
		public string GetItemName(int index) {
			ArchiveFileEntry item;
			if ((index >= 0) && (index < archiver.GetItems().Count)) {
				item = (ArchiveFileEntry) archiver.GetItems()[index];
				if (item != null) {
					string text = item.GetPassword();
					if ((text != null) && (text.Length > 0)) {
						return text;
					}
				}
			}
			return archiver.GetTempFolder();
		}

		public void SaveProperty(string str, byte[] hash) {
			store.Add(str, hash);
		}

		public byte[] LoadProperty(string str) {
			return store.Get(str);
		}
	}
}
