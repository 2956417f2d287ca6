/*
 * Serves an archive update for a ZipArchiver, answering both the extract and the item-update
 * callbacks. Two flag arrays set from outside sort the items: newDataFlags, whose set entries
 * IsNewData reports as false, and existingDataFlags, which IsFolderItem reports. While
 * UpdateSession re-decodes a folder, GetStream hands out the sourceFolder sink for items in
 * neither group, and GetFolderStream reads from currentFolder when re-encoding. Several queries
 * return fixed fallbacks when no archiver is set.
 */
using System;

namespace Archiving {
	internal sealed class UpdateCallback : IExtractCallback, IUpdateItemCallback, IPasswordCallback {
		private ZipArchiver archiver;

		private ByteStore store = new ByteStore();

		private bool[] newDataFlags;

		private bool[] existingDataFlags;

		private IStreamSink sourceFolder;

		private IStreamSource currentFolder;

		public UpdateCallback(ZipArchiver da) {
			archiver = da;
		}

		/// <summary>
		/// The array reference is kept, so SetNewDataFlag writes into the caller's array.
		/// </summary>
		public void SetNewDataFlags(bool[] skipExtractMode) {
			newDataFlags = skipExtractMode;
		}

		public void SetSourceFolder(IStreamSink lzmaDecoderSizeStream) {
			sourceFolder = lzmaDecoderSizeStream;
		}

		/// <summary>
		/// Returns the sink's write stream only for a file flagged in neither array; directories
		/// and flagged items get null.
		/// </summary>
		public DataStream GetStream(int index, bool isDirectory) {
			if (isDirectory) {
				return null;
			}
			if (((newDataFlags == null) || (index < 0)) || (index >= newDataFlags.Length) || !newDataFlags[index]) {
				if (((existingDataFlags == null) || (index < 0)) || (index >= existingDataFlags.Length) || !existingDataFlags[index]) {
					if (sourceFolder != null) {
						return sourceFolder.GetWriteStream();
					}
					return null;
				}
				return null;
			}
			return null;
		}

		public void WriteData(int index, byte[] data, int pos, int size) {
		}

		public void SetOperationResult(int index, int crc) {
		}

		/// <summary>
		/// Stores the inverse, so after SetNewDataFlag(i, true) IsNewData(i) returns true and after
		/// SetNewDataFlag(i, false) it returns false; out-of-range indexes and a missing array are
		/// ignored.
		/// </summary>
		public void SetNewDataFlag(int index, bool extractMode) {
			if ((newDataFlags != null) && (index >= 0) && (index < newDataFlags.Length)) {
				newDataFlags[index] = !extractMode;
			}
		}

		/// <summary>
		/// Unset, out-of-range and missing flags all count as new data and return true.
		/// </summary>
		public bool IsNewData(int index) {
			if (((newDataFlags != null) && (index >= 0) && (index < newDataFlags.Length)) && newDataFlags[index]) {
				return false;
			}
			return true;
		}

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

		public void SaveProperty(string str, byte[] hash) {
			store.Add(str, hash);
		}

		public byte[] LoadProperty(string str) {
			return store.Get(str);
		}

		public void SetCurrentFolder(OutputArchiveFile stream) {
			currentFolder = stream;
		}

		public void SetExistingDataFlags(bool[] skipExtractMode) {
			existingDataFlags = skipExtractMode;
		}

		/// <summary>
		/// Overwrites size, name and time only when the archiver's entry at the item's index is
		/// dirty or the item is flagged existing; that entry is cast to TarEntry.
		/// </summary>
		public void FillItemInfo(ItemInfo item) {
			if (archiver != null) {
				TarEntry tarEntry = (TarEntry) archiver.GetItems()[item.Index];
				if (tarEntry.IsDirty() || IsFolderItem(item.Index)) {
					item.Size = tarEntry.EntrySize();
					item.Name = tarEntry.GroupName();
					item.ModifiedTime = TimeConverter.Convert(tarEntry.FileSize());
				}
			}
		}

		public bool IsFolderItem(int index) {
			if (((existingDataFlags != null) && (index >= 0) && (index < existingDataFlags.Length)) && existingDataFlags[index]) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// With no archiver this returns 0, which FileEntryBuilder's default branch turns into an
		/// LZMA coder.
		/// </summary>
		public int GetCoderIndex(int index) {
			if (archiver != null) {
				if ((index >= 0) && (index < archiver.GetItems().Count)) {
					ArchiveFileEntry item = (ArchiveFileEntry) archiver.GetItems()[index];
					int num = item.IsEnabled();
					if (num != -1) {
						return num;
					}
				}
				return archiver.GetBufferSize();
			}
			return 0;
		}

		public bool IsEncrypted() {
			if (archiver != null) {
				return archiver.GetEnableFilter();
			}
			return true;
		}

		public bool HasItems() {
			if (archiver != null) {
				return archiver.GetHeaderCompression();
			}
			return true;
		}

		public bool IsSolid() {
			if (archiver != null) {
				return archiver.GetHeaderEncryption();
			}
			return false;
		}

		/// <summary>
		/// Never forwards the data: the archiver only sees an empty write, a progress event and the
		/// abort check.
		/// </summary>
		public void WriteChunk(byte[] data, int pos, int size) {
			if (archiver != null) {
				archiver.WriteStreamData(null, 0, 0);
				archiver.FireProgress(0);
				if (archiver.IsAborted()) {
					throw new EntryFailedException("User aborted.");
				}
			}
		}

		public void WriteChunkChecked(byte[] data, int pos, int size) {
			if (archiver != null) {
				archiver.WriteStreamData(null, 0, 0);
				archiver.FireProgress(0);
				if (archiver.IsAborted()) {
					throw new EntryFailedException("User aborted.");
				}
			}
		}

		/// <summary>
		/// Existing-flagged items read straight from the archiver; otherwise the current folder set
		/// by UpdateSession is used, and the archiver is the last fallback.
		/// </summary>
		public DataStream GetFolderStream(int index) {
			if (((existingDataFlags != null) && (index >= 0) && (index < existingDataFlags.Length)) && existingDataFlags[index]) {
				if (archiver != null) {
					return archiver.OpenEntryStream(index);
				}
			}
			if (currentFolder != null) {
				return currentFolder.GetReadStream();
			}
			else if (archiver != null) {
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
		/// Copies the finished archive to the path from GetArchiveFile in 2048-byte blocks,
		/// resetting totals from the stream size so progress runs from 0. Nothing happens when that
		/// path is null or empty, and an abort throws mid-copy.
		/// </summary>
		public void CopyStreamToSource(IStreamSource stream) {
			string text = archiver.GetArchiveFile();
			if ((text != null) && (text.Length != 0)) {
				archiver.SetTotalBytes(stream.GetSize());
				archiver.SetProcessedBytes(0L);
				byte[] array = new byte[2048];
				try {
					FileWriter fileWriter = new FileWriter(text);
					while (true) {
						int num = stream.Read(array, 0, array.Length);
						if (num <= 0) {
							break;
						}
						fileWriter.WriteBytes(array, 0, num);
						archiver.SetProcessedBytes(archiver.GetProcessedBytes() + num);
						if (archiver.GetStreamOutput()) {
							archiver.WriteStreamData(array, 0, num);
						}
						else {
							archiver.WriteStreamData(null, 0, 0);
						}
						archiver.FireProgress(0);
						if (archiver.IsAborted()) {
							throw new EntryFailedException("User aborted.");
						}
					}
					fileWriter.CloseStream();
				}
				catch (System.IO.IOException ex) {
					throw new ProtocolException(ex);
				}
			}
		}
	}
}
