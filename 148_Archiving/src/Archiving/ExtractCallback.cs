/*
 * Drives extraction of a ZipArchiver's entries to files. A flag list with one entry per item marks
 * which entries are selected, and ComputeTotalSize sums their sizes for progress. For each entry
 * GetStream resolves the target path, asks the archiver about overwriting and opens a FileWriter;
 * WriteData counts bytes and watches for aborts; SetOperationResult closes the file, checks the
 * CRC and restores date and attributes. The outputStream and outputFile fields carry the open file
 * from GetStream to the later calls for the same entry.
 */
using System;

namespace Archiving {
	internal sealed class ExtractCallback : IExtractCallback, IPasswordCallback {
		private ZipArchiver archiver;

		private ByteStore store = new ByteStore();

		private DataStream outputStream = null;

		private BoolList extractFlags = new BoolList();

		private FilePath outputFile = null;

		public ExtractCallback(ZipArchiver da) {
			archiver = da;
			for (int i = 0; i < da.GetItems().Count; i++) {
				extractFlags.Add(false);
			}
		}

		/// <summary>
		/// Selects every entry; the flags start false, so without this or SetNewDataFlag nothing is
		/// selected.
		/// </summary>
		public void ResetFlags() {
			for (int i = 0; i < archiver.GetItems().Count; i++) {
				extractFlags.Set(i, true);
			}
		}

		public void SetNewDataFlag(int index, bool extractMode) {
			extractFlags.Set(index, extractMode);
		}

		public bool IsNewData(int index) {
			return extractFlags.Get(index);
		}

		/// <summary>
		/// Example: sizes 100 and 200 with flags true and false give a total of 100, and processed
		/// bytes restart at 0.
		/// </summary>
		public void ComputeTotalSize() {
			archiver.SetTotalBytes(0L);
			archiver.SetProcessedBytes(0L);
			for (int i = 0; i < archiver.GetItems().Count; i++) {
				ArchiveFileEntry item = (ArchiveFileEntry) archiver.GetItems()[i];
				if (extractFlags.Get(i)) {
					archiver.SetTotalBytes(archiver.GetTotalBytes() + item.GetSize());
				}
			}
		}

		/// <summary>
		/// The skip flag starts as the inverse of selection and FireBeforeEntry can change it
		/// through the array. When a selected entry is skipped its size is still added to processed
		/// bytes, so progress can reach the total from ComputeTotalSize.
		/// </summary>
		public DataStream GetStream(int index, bool isDirectory) {
			ArchiveFileEntry item = (ArchiveFileEntry) archiver.GetItems()[index];
			bool flag = !extractFlags.Get(index);
			bool[] skipMode = new bool[]{ flag };
			archiver.FireBeforeEntry(index, skipMode);
			if (skipMode[0]) {
				if (!flag) {
					archiver.SetProcessedBytes(archiver.GetProcessedBytes() + item.GetSize());
				}
				return null;
			}
			if (flag) {
				archiver.SetProcessedBytes(archiver.GetProcessedBytes() + item.GetSize());
			}
			if (archiver.GetMapFileNames()) {
				item.SetFileName(((ComponentBase) archiver).TransformFileName(item.GetFileName()));
			}
			// Directories are only created on disk; no stream is returned for them.
			if (isDirectory) {
				if ((item.GetFileName().Length > 0) && archiver.HasExtractFolder()) {
					string text = ResolveInExtractFolder(item.GetFileName());
					if (!new FilePath(text).Exists()) {
						bool flag2 = new FilePath(text).CreateDirectories();
						if (!flag2) {
							archiver.FireError(113, "Failed to create necessary directories.");
						}
					}
				}
			}
			else if (!archiver.GetStreamOutput()) {
				// Files are written to disk only when stream output is off; a null from
				// PrepareFile, when overwriting is declined, makes this return null.
				if ((outputFile = PrepareFile(index)) != null) {
					try {
						outputStream = new FileWriter(outputFile);
						archiver.WriteEntryData(index, null, 0, 0);
						return outputStream;
					}
					catch (System.IO.FileNotFoundException ex) {
						throw new ProtocolException(ex);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the target path under the extract folder, records it as the current file and lets
		/// ConfirmOverwrite veto the write or replace the path through the one-element array.
		/// </summary>
		private FilePath PrepareFile(int index) {
			ArchiveFileEntry item = (ArchiveFileEntry) archiver.GetItems()[index];
			string text = item.GetFileName();
			if (!text.Equals("") && archiver.HasExtractFolder()) {
				text = ResolveInExtractFolder(text);
			}
			((ComponentBase) archiver).SetCurrentFile(text);
			string[] array = new string[]{ text };
			try {
				if (!archiver.ConfirmOverwrite(array, index, false)) {
					return null;
				}
			}
			catch (System.IO.IOException ex) {
				throw new ProtocolException(ex);
			}
			text = array[0];
			return new FilePath(text);
		}

		/// <summary>
		/// Folder and name are joined without a separator, so a folder "out" and name "a.txt" give
		/// "outa.txt". The resolved path must start with the folder's full path plus a separator,
		/// or equal it; for example folder "out/" and name "../x" resolve outside and throw
		/// ProtocolException.
		/// </summary>
		private string ResolveInExtractFolder(string name) {
			string folder = archiver.GetExtractFolder();
			string text = folder + name;
			string root = System.IO.Path.GetFullPath(folder.Length == 0 ? "." : folder);
			if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal)) {
				root += System.IO.Path.DirectorySeparatorChar;
			}
			string full = System.IO.Path.GetFullPath(text);
			if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && !(full + System.IO.Path.DirectorySeparatorChar).Equals(root, StringComparison.OrdinalIgnoreCase)) {
				throw new ProtocolException("Entry path is outside the extract folder: " + name);
			}
			return text;
		}

		/// <summary>
		/// Processed bytes grow only while a file is open or in stream-output mode. On abort the
		/// partial file is flushed, closed and deleted before EntryFailedException is thrown.
		/// </summary>
		public void WriteData(int index, byte[] data, int pos, int size) {
			if (archiver != null) {
				if ((outputStream != null) || archiver.GetStreamOutput()) {
					archiver.SetProcessedBytes(archiver.GetProcessedBytes() + size);
				}
				if (extractFlags.Get(index)) {
					if (archiver.GetStreamOutput()) {
						archiver.WriteEntryData(index, data, pos, size);
					}
					else {
						archiver.WriteEntryData(index, null, 0, 0);
					}
				}
				archiver.FireProgress(0);
				if (archiver.IsAborted()) {
					if (outputStream != null) {
						try {
							outputStream.FlushBuffer();
							outputStream.CloseStream();
						}
						catch (System.IO.IOException ex) {
							throw new ProtocolException(ex);
						}
					}
					if (this.outputFile != null) {
						this.outputFile.Delete();
					}
					throw new EntryFailedException("User aborted.");
				}
			}
		}

		/// <summary>
		/// The file is closed first so that the date and attributes are applied to the finished
		/// file.
		/// </summary>
		public void SetOperationResult(int index, int crc) {
			if (outputStream != null) {
				try {
					outputStream.FlushBuffer();
					outputStream.CloseStream();
					outputStream = null;
				}
				catch (System.IO.IOException ex) {
					throw new ProtocolException(ex);
				}
			}
			ArchiveFileEntry item = (ArchiveFileEntry) archiver.GetItems()[index];
			if (this.outputFile != null) {
				if (!archiver.IsAborted()) {
					// Compares the low 32 bits of the stored CRC as an int, and a stored CRC of 0
					// skips the check; for example a stored 4294967295 becomes -1 and must match a
					// crc of -1.
					int expectedCrc = (int) (item.GetCrc() & 4294967295L);
					if (expectedCrc != 0 && expectedCrc != crc) {
						throw new ProtocolException("The CRC check is incorrect.");
					}
					// A failed or throwing date update only raises warning 128, and extraction
					// continues.
					if (archiver.GetRestoreDates()) {
						try {
							long num = item.GetModifiedTime();
							if (num != 0) {
								num = TimeConverter.Convert(num);
								bool flag = this.outputFile.SetLastModified(num);
								if (!flag) {
									archiver.FireWarning("Unable to set file date.", 128, index, item.GetFileName());
								}
							}
						}
						catch (Exception) {
							archiver.FireWarning("Unable to set file date.", 128, index, item.GetFileName());
						}
					}
					try {
						archiver.ApplyAttributes(this.outputFile, item.GetAttributes());
					}
					catch (System.IO.IOException ex) {
						throw new ProtocolException(ex);
					}
					this.outputFile = null;
				}
			}
			archiver.FireEndEntry(index);
		}

		/// <summary>
		/// Returns the archiver's temp folder value for every index.
		/// </summary>
		public string GetItemName(int index) {
			string text = archiver.GetTempFolder();
			return text;
		}

		public void SaveProperty(string str, byte[] hash) {
			store.Add(str, hash);
		}

		public byte[] LoadProperty(string str) {
			return store.Get(str);
		}
	}
}
