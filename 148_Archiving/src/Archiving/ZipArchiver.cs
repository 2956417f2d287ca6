/*
 * Reads, extracts, builds and updates an archive whose source is, in order of preference, an input
 * stream, an in-memory byte array or a named file. OpenArchive opens an ArchiveIndex over the
 * cached archiveStream and rebuilds the entries list from it. Extract, AddFiles, DeleteEntries and
 * RemoveEntries work from that list and pass per-entry flag arrays to an ExtractCallback or
 * UpdateCallback. CommitChanges writes the pending entries through an ArchiveBuilder. The state
 * field is set to 1 after an open, 2 while an operation runs and 0 when finished, and
 * GetArchiveStream keeps returning its cached stream until CloseStreams clears it.
 */
using System;
using System.IO;

namespace Archiving {

	internal sealed class ZipArchiver : ArchiveComponent, IArchiveCallback {
		/// <summary>
		/// Index of the open archive; it is null when nothing is open or after CloseStreams.
		/// </summary>
		private ArchiveIndex archiveIndex;
		/// <summary>
		/// Gives the progress listener its own copy of exactly count bytes, so later reuse of the
		/// caller's buffer can't change it; a null buffer stays null and a non-positive count gives
		/// an empty array.
		/// </summary>
		public void WriteStreamData(byte[] buffer, int offset, int count) {
			if (buffer != null) {
				if (count > 0) {
					byte[] data = new byte[count];
					ArrayUtil.Copy(buffer, offset, data, 0, count);
					buffer = data;
				} else {
					buffer = ByteConstants.Empty;
				}
			}
			FireProgress(buffer, count, archiveFileName, bytesProcessed);
		}
		/// <summary>
		/// Same copying as WriteStreamData, except that a non-positive count passes the original
		/// buffer on; the reported name is the entry's GroupName, or empty when entryIndex is out
		/// of range.
		/// </summary>
		public void WriteEntryData(int entryIndex, byte[] buffer, int offset, int count) {
			if (buffer != null && count > 0) {
				byte[] data = new byte[count];
				ArrayUtil.Copy(buffer, offset, data, 0, count);
				buffer = data;
			}
			string name = "";
			if (entryIndex >= 0 && entryIndex < entries.Count) {
				name = ((TarEntry)entries[entryIndex]).GroupName();
			}
			FireProgress(buffer, count, name, bytesProcessed);
		}
		public string GetTempFolder() {
			return tempFolder;
		}
		public void SetTempFolder(string folder) {
			// Null is stored as an empty string, so later code never sees null.
			tempFolder = folder == null ? "" : folder;
		}
		public int GetBufferSize() {
			return bufferSize;
		}
		public void SetBufferSize(int size) {
			bufferSize = size;
		}
		public override void SetDefaultMethod(int method) {
			defaultMethod = method;
		}
		public override ObjectList GetItems() {
			return entries;
		}
		protected internal override void AddNewEntry() {
			entries.Add(new ArchiveFileEntry());
		}
		public override void SetArchiveFileName(string fileName) {
			base.SetArchiveFileName(fileName);
			// Dropping in-memory data lets GetArchiveStream fall through to the new file name; an
			// input stream still takes precedence.
			archiveData = null;
		}
		public void LoadFromBytes(byte[] data) {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			try {
				// The current archive is closed and entry state reset first; clearing the file
				// name then makes the byte array the source.
				CloseArchive();
				ResetEntryState();
				archiveData = data;
				archiveFileName = "";
			} catch (IOException ex) {
				HandleException(ex);
			}
		}
		/// <summary>
		/// Each known name returns its current value as text on a get, or applies the value on a
		/// set and returns an empty string; unknown names go to the base class.
		/// </summary>
		protected internal override string GetSettingValue(SettingsReader setting) {
			if (setting.IsNamed("EnableFilter")) {
				if (setting.IsGet()) {
					return "" + GetEnableFilter();
				}
				SetEnableFilter(setting.BoolValue());
			} else if (setting.IsNamed("writetoprogressevent")) {
				if (setting.IsGet()) {
					return "" + GetWriteToProgressEvent();
				}
				SetWriteToProgressEvent(setting.BoolValue());
			} else if (setting.IsNamed("EnableHeaderCompression")) {
				if (setting.IsGet()) {
					return "" + GetHeaderCompression();
				}
				SetHeaderCompression(setting.BoolValue());
			} else if (setting.IsNamed("EnableHeaderEncryption")) {
				if (setting.IsGet()) {
					return "" + GetHeaderEncryption();
				}
				SetHeaderEncryption(setting.BoolValue());
			} else if (setting.IsNamed("TempPath")) {
				if (setting.IsGet()) {
					return GetTempPath() ?? "";
				}
				SetTempPath(setting.StringValue());
			} else if (setting.IsNamed("Files.CompressionLevel")) {
				// The per-entry value is kept through LinkIndex on the entry at the setting's
				// index.
				if (setting.IsGet() && setting.Index() < entries.Count) {
					return "" + ((TarEntry)entries[setting.Index()]).LinkIndex();
				}
				((TarEntry)entries[setting.Index()]).SetLinkIndex(setting.IntValue());
			} else if (setting.IsNamed("InheritPermissions")) {
				if (setting.IsGet()) {
					return "" + inheritPermissions;
				}
				inheritPermissions = setting.BoolValue();
			} else if (setting.IsNamed("IsEncrypted")) {
				// Read-only: a set is ignored and returns an empty string.
				if (setting.IsGet()) {
					return "" + HasEncryptedEntries();
				}
			} else if (setting.IsNamed("BeginFileOnUpdate")) {
				if (setting.IsGet()) {
					return "" + beginFileOnUpdate;
				}
				beginFileOnUpdate = setting.BoolValue();
			} else {
				return base.GetSettingValue(setting);
			}
			return "";
		}
		protected internal override void ValidateEntry(int index) {}
		/// <summary>
		/// The encrypted flag from loading or writing is stored through SetSparse, so IsSparse
		/// reports it here.
		/// </summary>
		private bool HasEncryptedEntries() {
			for (int i = 0; i < entries.Count; i++) {
				ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
				if (entry.IsSparse()) {
					return true;
				}
			}
			return false;
		}
		private bool enableFilter = true;
		private bool headerCompression = true;
		private bool headerEncryption = false;
		private string tempPath = "";
		private byte[] archiveData = null;
		private int bufferSize = 0;
		private ArchiveStream archiveStream = null;
		private bool inheritPermissions = false;
		private string tempFolder = "";
		private bool beginFileOnUpdate = true;
		public ZipArchiver(object owner, object context) : base(context) {
			if (owner is SettingsBase) {
				settings = (SettingsBase)owner;
			}
		}
		/// <summary>
		/// Exact, case-sensitive comparison on GroupName.
		/// </summary>
		public bool ContainsEntry(string name) {
			for (int i = 0; i < entries.Count; i++) {
				if (((TarEntry)entries[i]).GroupName().Equals(name)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Adds the listed files to the existing archive in up to two update passes: one for items
		/// the caller chose to overwrite, then one that appends every accepted entry.
		/// </summary>
		public void AddFiles() {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			if (!new FilePath(archiveFileName).IsValidPath()) {
				ThrowError(119, "A valid archive filename must be specified.");
			}
			bool completed = false;
			try {
				try {
					// A second archiver with the same options loads the archive's current
					// contents, so this instance's entries remain the files to add.
					ZipArchiver existing = new ZipArchiver(settings, new object());
					existing.ApplyOptions(GetOptions());
					existing.SetArchiveFileName(GetArchiveFileName());
					if (IsBusy()) {
						ThrowError(125, "Component is busy.");
					}
					if (archiveIndex != null) {
						CloseStreams();
						archiveIndex = null;
					}
					archiveIndex = new ArchiveIndex();
					archiveIndex.Open(GetArchiveStream(), GetTempFolder());
					existing.LoadEntries(archiveIndex);
					// addFlags is indexed by this instance's entries and replaceFlags by the items
					// in the archive index.
					bool[] addFlags = new bool[entries.Count];
					bool[] replaceFlags = new bool[archiveIndex.Count()];
					bool replaceExisting = false;
					int addCount = 0;
					for (int i = 0; i < entries.Count; i++) {
						addFlags[i] = false;
						// Excluded or skipped files are neither added nor reported.
						if (IsExcluded(i)) {
							continue;
						}
						TarEntry entry = (TarEntry)entries[i];
						if (ShouldSkipFile(entry.FileName(), i)) {
							continue;
						}
						bool add = false;
						if (!existing.ContainsEntry(entry.GroupName())) {
							add = true;
						} else {
							string name = entry.GroupName();
							string[] newName = new string[] { name };
							bool[] overwriteFlag = new bool[] { overwrite };
							// The handler can change newName[0] to store the file under another
							// name, or change overwriteFlag[0] (which starts from the overwrite
							// option) to replace the stored item; the single-element arrays carry
							// its answers back.
							FireOverwrite(newName, overwriteFlag);
							bool renamed = !name.Equals(newName[0]);
							bool overwriteFile = overwriteFlag[0];
							// A rename takes priority over overwrite; with neither, the file is
							// reported as a duplicate with code 133.
							if (renamed) {
								add = true;
								entry.SetGroupName(newName[0]);
							} else if (overwriteFile) {
								add = true;
								// Only the first archive item with the same name is marked for
								// replacement.
								for (int j = 0; j < archiveIndex.Count(); j++) {
									if (name.Equals(archiveIndex.GetItem(j).Name)) {
										replaceFlags[j] = true;
										break;
									}
								}
								replaceExisting = true;
							}
						}
						if (add) {
							addFlags[i] = true;
							addCount++;
						} else {
							ReportEntryError("File already exists in the archive.", 133, i, entry.GroupName());
						}
					}
					// Both archivers release their streams before the update session opens a fresh
					// one.
					existing.CloseStreams();
					CloseStreams();
					UpdateSession session = new UpdateSession(GetArchiveStream(), GetTempFolder());
					UpdateCallback callback = new UpdateCallback(existing);
					callback.SetNewDataFlags(replaceFlags);
					// The replacement pass runs through a callback over the existing archiver,
					// with the marked items as its data flags.
					if (replaceExisting) {
						state = 2;
						bytesProcessed = 0L;
						totalBytes = 0L;
						session.Run(callback, GetTempPath());
						CloseStreams();
						state = 1;
					}
					if (addCount > 0) {
						state = 2;
						CloseStreams();
						bytesProcessed = 0L;
						totalBytes = 0L;
						// A new session over a reopened stream appends the accepted entries
						// through a callback over this instance.
						session = new UpdateSession(GetArchiveStream(), GetTempFolder());
						callback = new UpdateCallback(this);
						session.Prepare(callback, GetTempPath());
						for (int i = 0; i < entries.Count && !cancelled; i++) {
							if (!addFlags[i]) {
								continue;
							}
							bool[] skip = new bool[1];
							ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
							// Compressed size and checksum are reset to -1 before the file info is
							// reread.
							entry.IsDirty();
							bool isFolder = RefreshFileInfo(entry);
							// An entry outside the root folder is reported with code 136 and
							// pre-marked as skipped; the BeginFile handler can also set skip[0].
							if (!IsInsideRoot(i)) {
								skip[0] = true;
								ReportEntryError("File has relative path outside the root folder.", 136, i, ((TarEntry)entries[i]).GroupName(), true);
							}
							FireBeginFile(i, skip);
							if (skip[0]) {
								continue;
							}
							try {
								session.CreateItemInfo(isFolder, i, entry.GroupName(), entry.UserId(), entry.GetDataStream(), entry.EntrySize(), entry.FileSize(), entry.LinkIndex());
								FireEndFile(i);
							} catch (EntryFailedException) {
								break;
							}
						}
						if (!cancelled) {
							session.FinishUpdate();
						}
					}
					CloseStreams();
					completed = true;
					state = 0;
					if (!cancelled) {
						// A successful run reopens the archive so that entries reflect its new
						// contents; cancelled is cleared either way.
						OpenArchive();
					}
					cancelled = false;
				} catch (IOException ex) {
					HandleException(ex);
				}
			} finally {
				// State 1 is kept only when the run left the archive open; any other state returns
				// to 0, and streams are closed if the run didn't complete.
				if (state != 1) {
					state = 0;
				}
				if (!completed) {
					try {
						CloseStreams();
					} catch (IOException ex) {
						HandleException(ex);
					}
				}
			}
		}
		/// <summary>
		/// For an entry without a data stream, reads folder status, attributes and last-modified
		/// time from the file named by FileName, then stores the attributes through SetUserId and
		/// the time through SetFileSize; stream-backed entries keep their values and count as
		/// non-folders.
		/// </summary>
		private bool RefreshFileInfo(ArchiveFileEntry entry) {
			bool isFolder = false;
			long time = entry.FileSize();
			int attributes = entry.UserId();
			if (entry.GetDataStream() == null) {
				isFolder = IsFolder(entry.FileName());
				attributes = GetFileAttributes(new FilePath(entry.FileName()), isFolder);
				time = TimeConverter.ToEntryTime(new FilePath(entry.FileName()).LastModified());
			}
			entry.SetUserId(attributes);
			entry.SetFileSize(time);
			return isFolder;
		}
		public void DeleteEntries(string pattern) {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			// Deletion works only on archives backed by a file or stream, not on bytes given to
			// LoadFromBytes.
			if (archiveData != null && archiveData.Length != 0) {
				ThrowError(122, "Delete not supported for in-memory archives.");
			}
			try {
				if (archiveIndex != null) {
					CloseStreams();
				}
				if (state != 1) {
					OpenArchive();
				}
				UpdateSession session = new UpdateSession(GetArchiveStream(), GetTempFolder());
				state = 2;
				bytesProcessed = 0L;
				totalBytes = 0L;
				bool[] deleteFlags = new bool[entries.Count];
				for (int i = 0; i < entries.Count; i++) {
					string name = ((TarEntry)entries[i]).GroupName();
					// An entry is flagged when its name matches the pattern and matches no
					// excluded-file pattern.
					deleteFlags[i] = MatchesPattern(name, pattern, false) && !MatchesPattern(name, excludedFiles, false);
				}
				UpdateCallback callback = new UpdateCallback(this);
				callback.SetNewDataFlags(deleteFlags);
				session.Run(callback, GetTempPath());
				state = 1;
				if (!cancelled) {
					CloseStreams();
					OpenArchive();
				}
				cancelled = false;
			} catch (IOException ex) {
				HandleException(ex);
			}
		}
		public void RemoveEntries(string pattern) {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			if (archiveData != null && archiveData.Length != 0) {
				ThrowError(122, "Delete not supported for in-memory archives.");
			}
			// Copies of the caller's entries are taken before OpenArchive replaces the list with
			// the archive's contents; an entry whose Clone throws is kept as the same object.
			ObjectList copies = new ObjectList();
			for (int i = 0; i < entries.Count; i++) {
				try {
					copies.Add(((TarEntry)entries[i]).Clone());
				} catch (Exception) {
					copies.Add(entries[i]);
				}
			}
			OpenArchive();
			try {
				CloseStreams();
			} catch (IOException ex) {
				throw new ProtocolException(ex);
			}
			state = 2;
			bool[] updateFlags = new bool[entries.Count];
			// After the swap, loaded holds the items read from the archive and entries holds the
			// caller's copies. The two are paired by index: matching uses the loaded names, while
			// file info is refreshed on the copies.
			ObjectList loaded = entries;
			entries = copies;
			for (int i = 0; i < loaded.Count; i++) {
				ArchiveFileEntry loadedEntry = (ArchiveFileEntry)loaded[i];
				updateFlags[i] = MatchesPattern(loadedEntry.GroupName(), pattern, false) && !MatchesPattern(loadedEntry.GroupName(), excludedFiles, false);
				if (!updateFlags[i]) {
					continue;
				}
				ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
				entry.IsDirty();
				RefreshFileInfo(entry);
				// With beginFileOnUpdate set, the BeginFile handler can veto each matched entry;
				// otherwise every matched entry is updated.
				if (beginFileOnUpdate) {
					bool[] skip = new bool[1];
					if (!IsInsideRoot(i)) {
						skip[0] = true;
						ReportEntryError("File has relative path outside the root folder.", 136, i, ((TarEntry)entries[i]).GroupName(), true);
					}
					FireBeginFile(i, skip);
					updateFlags[i] = !skip[0];
				}
			}
			bytesProcessed = 0L;
			totalBytes = 0L;
			UpdateSession session = new UpdateSession(GetArchiveStream(), GetTempFolder());
			UpdateCallback callback = new UpdateCallback(this);
			// Unlike AddFiles and DeleteEntries, the flags go in as existing-data flags and the
			// session runs UpdateArchive.
			callback.SetExistingDataFlags(updateFlags);
			session.UpdateArchive(callback, GetTempPath());
			// A failure to close is wrapped in a ProtocolException rather than passed to
			// HandleException.
			try {
				CloseStreams();
			} catch (IOException ex) {
				throw new ProtocolException(ex);
			}
			state = 1;
			if (!cancelled) {
				OpenArchive();
			}
			cancelled = false;
		}
		public override void ExtractAll() {
			Extract(false, null);
		}
		public override void ExtractFile(string pattern) {
			Extract(true, pattern);
		}
		public override void CommitChanges() {
			// Writes every entry flagged in pendingEntries to a new archive through an
			// ArchiveBuilder; when BeginCompress returns false, the call ends with nothing
			// written.
			ArchiveBuilder builder = null;
			try {
				if (!BeginCompress()) {
					return;
				}
				state = 2;
				ArchiveCallbackAdapter callback = new ArchiveCallbackAdapter(this);
				builder = CreateWriter(callback);
				builder.Begin();
				for (int i = 0; i < entries.Count; i++) {
					// Once cancelled, the remaining entries are skipped and Finish isn't called.
					if (pendingEntries[i] && !cancelled) {
						WriteArchiveEntry(i, builder, callback);
					}
				}
				if (!cancelled) {
					builder.Finish();
				}
				// The builder is closed only when it owns its target, meaning there is no caller
				// stream or closeStream asks for it.
				if (outputStream == null || closeStream) {
					builder.Close();
				}
			} catch (Exception ex) {
				try {
					if ((outputStream == null || closeStream) && builder != null) {
						builder.Close();
					}
				} catch (Exception) {
				}
				state = 0;
				// An IOException goes to HandleException, a ProtocolException is rethrown
				// unchanged, and any other exception is wrapped with code 700 and its type name.
				if (ex is IOException) {
					HandleException((IOException)ex);
				} else {
					if (ex is ProtocolException) {
						throw (ProtocolException)ex;
					}
					string typeName = ex.GetType().Name;
					string message = "Unknown exception type (" + typeName + "): " + ProtocolException.GetMessage(ex);
					throw new ProtocolException(700, message);
				}
			}
			state = 0;
			// A cancelled commit deletes the partly written archive file, ignoring any failure,
			// and resets the component.
			if (cancelled) {
				try {
					new FilePath(archiveFileName).Delete();
				} catch (Exception) {
				}
				ResetState();
			}
		}
		/// <summary>
		/// On failure the entries list is emptied and entry state reset before the exception is
		/// handled, so no half-loaded list remains.
		/// </summary>
		public override void OpenArchive() {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			state = 1;
			try {
				if (archiveIndex != null) {
					CloseStreams();
				}
				archiveIndex = new ArchiveIndex();
				archiveIndex.Open(GetArchiveStream(), GetTempFolder());
				LoadEntries(archiveIndex);
				// The index and stream are closed right after loading; Extract reopens them
				// through ResetStreams.
				FinalizeStreams();
			} catch (Exception ex) {
				entries.Clear();
				ResetEntryState();
				HandleException(ex);
			}
		}
		/// <summary>
		/// Without an index, any leftover stream is closed and a new index is opened; otherwise the
		/// existing index is reopened over the current stream.
		/// </summary>
		protected internal override void ResetStreams() {
			if (archiveIndex == null) {
				if (archiveStream != null) {
					archiveStream.Close();
					archiveStream = null;
				}
				archiveIndex = new ArchiveIndex();
				archiveIndex.Open(GetArchiveStream(), GetTempFolder());
			} else {
				archiveIndex.Reopen(GetArchiveStream());
			}
		}
		protected internal override void FinalizeStreams() {
			if (archiveStream != null) {
				// archiveIndex must be non-null here; the stream is rewound, closed and dropped
				// before the index is closed.
				archiveStream.Seek(0L);
				archiveStream.Close();
				archiveStream = null;
			}
			archiveIndex.Close();
		}
		protected internal override void FlushIfOpen() {
			if (archiveIndex != null) {
				CloseStreams();
			}
		}
		public override void ResetState() {
			base.ResetState();
			SetTempFolder("");
		}
		/// <summary>
		/// Returns the cached stream when one is open. Otherwise it opens one from inputStream,
		/// then a non-empty archiveData, then the archive file read-only, in that order, and
		/// rewinds it to the start; an empty file name with no other source raises code 119.
		/// </summary>
		public ArchiveStream GetArchiveStream() {
			if (archiveStream != null) {
				return archiveStream;
			}
			try {
				if (inputStream != null) {
					archiveStream = new ArchiveStream(inputStream);
				} else if (archiveData != null && archiveData.Length != 0) {
					archiveStream = new ArchiveStream(archiveData);
				} else {
					if (archiveFileName.Equals("")) {
						ThrowError(119, "A valid archive filename must be specified.");
					}
					archiveStream = new ArchiveStream(archiveFileName, "r");
				}
				archiveStream.Seek(0L);
			} catch (IOException ex) {
				throw new ProtocolException(ex);
			}
			return archiveStream;
		}
		public void SetEnableFilter(bool value) {
			enableFilter = value;
		}
		public bool GetEnableFilter() {
			return enableFilter;
		}
		public bool GetHeaderCompression() {
			return headerCompression;
		}
		public void SetHeaderCompression(bool value) {
			headerCompression = value;
		}
		public bool GetHeaderEncryption() {
			return headerEncryption;
		}
		public void SetHeaderEncryption(bool value) {
			headerEncryption = value;
		}
		public string GetTempPath() {
			return tempPath;
		}
		public void SetTempPath(string path) {
			tempPath = path;
		}
		/// <summary>
		/// The target is the caller's output stream if set, then the named file opened read-write,
		/// and otherwise a builder created without a target.
		/// </summary>
		public ArchiveBuilder CreateWriter(WriteCallback callback) {
			FilePath file = archiveFileName.Equals("") ? null : new FilePath(archiveFileName);
			if (outputStream != null) {
				return new ArchiveBuilder(outputStream, callback, GetTempPath());
			}
			if (file != null) {
				try {
					return new ArchiveBuilder(new TempFileStream(file, "rw"), callback, GetTempPath());
				} catch (IOException ex) {
					throw new ProtocolException(ex);
				}
			}
			return new ArchiveBuilder(callback, GetTempPath());
		}
		/// <summary>
		/// Opens the local file named by the entry's FileName, not data inside the archive; a
		/// missing file becomes a ProtocolException.
		/// </summary>
		public FileReader OpenEntryStream(int entryIndex) {
			ArchiveFileEntry entry = (ArchiveFileEntry)entries[entryIndex];
			try {
				return new FileReader(entry.FileName());
			} catch (FileNotFoundException ex) {
				throw new ProtocolException(ex);
			}
		}
		/// <summary>
		/// Rebuilds entries from the index, one ArchiveFileEntry per item at the same position. A
		/// zero ModifiedTime leaves the entry's default time, U+00A0 in names is replaced with 'á',
		/// attributes go to UserId and the encrypted flag goes to Sparse.
		/// </summary>
		private void LoadEntries(ArchiveIndex source) {
			entries.Clear();
			int count = source.Count();
			for (int i = 0; i < count; i++) {
				ArchiveItemInfo item = source.GetItem(i);
				AddNewEntry();
				ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
				if (item.ModifiedTime != 0L) {
					entry.SetFileSize(TimeConverter.ToEntryTime(item.ModifiedTime));
				}
				entry.SetGroupName(NormalizeText(item.Name).Replace('\u00A0', 'á'));
				entry.SetFileName(GetLocalPath(item.Name).Replace('\u00A0', 'á'));
				entry.SetCompressedSize(item.PackedSize);
				entry.SetChecksum(item.Crc);
				entry.SetUserId(item.Attributes);
				entry.SetTempFolder(tempFolder);
				entry.SetSparse(item.IsEncrypted);
				entry.SetEntrySize((long)item.Size);
			}
		}
		/// <summary>
		/// Extracts every entry, or only those matching pattern and no excluded-file pattern, using
		/// a freshly reopened index.
		/// </summary>
		private void Extract(bool matchPattern, string pattern) {
			try {
				cancelled = false;
				if (IsBusy()) {
					ThrowError(125, "Component is busy.");
				}
				if (state != 1) {
					OpenArchive();
				}
				ResetStreams();
				bytesProcessed = 0L;
				totalBytes = 0L;
				ExtractCallback callback = new ExtractCallback(this);
				IndexList emptyItems = new IndexList();
				// With a pattern, each entry gets an explicit flag and only matching zero-size
				// entries are collected; without one, the flags are reset through ResetFlags and
				// every zero-size entry is collected.
				if (matchPattern) {
					for (int i = 0; i < entries.Count; i++) {
						ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
						bool match = MatchesPattern(entry.GroupName(), pattern, false) && !MatchesPattern(entry.GroupName(), excludedFiles, false);
						callback.SetExtractFlag(i, match);
						if (match && entry.EntrySize() == 0L) {
							emptyItems.Add(i);
						}
					}
				} else {
					callback.ResetFlags();
					for (int i = 0; i < entries.Count; i++) {
						ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
						if (entry.EntrySize() == 0L) {
							emptyItems.Add(i);
						}
					}
				}
				// Entries whose attributes share any bit with excludedAttributes are unflagged,
				// whichever branch ran.
				if (excludedAttributes != 0) {
					for (int i = 0; i < entries.Count; i++) {
						ArchiveFileEntry entry = (ArchiveFileEntry)entries[i];
						if ((entry.UserId() & excludedAttributes) != 0) {
							callback.SetExtractFlag(i, false);
						}
					}
				}
				callback.ComputeTotalSize();
				try {
					// Zero-size entries go one by one to ExtractEmptyItem before the main
					// extraction. When HasEntryEvents is true, those whose attribute value has bit
					// 16 set are left out of this step, and after a cancel the rest are passed
					// over.
					if (!emptyItems.IsEmpty()) {
						for (int i = 0; i < emptyItems.Count(); i++) {
							if (cancelled) {
								continue;
							}
							if (HasEntryEvents()) {
								ArchiveFileEntry entry = (ArchiveFileEntry)entries[emptyItems.Get(i)];
								if ((entry.UserId() & 16) == 16) {
									continue;
								}
							}
							archiveIndex.ExtractEmptyItem(callback, emptyItems.Get(i));
						}
					}
					archiveIndex.ExtractAll(callback, GetTempPath(), GetArchiveStream());
				} catch (EntryFailedException) {
				}
				// Also reached after an EntryFailedException, which ends extraction early without
				// raising an error.
				FinalizeStreams();
			} catch (Exception ex) {
				// Any other failure empties the entries list before it is handled, so the archive
				// has to be opened again.
				entries.Clear();
				ResetEntryState();
				HandleException(ex);
			}
		}
		/// <summary>
		/// Refreshes file info and lets ShouldSkipFile, the root check and the BeginFile handler
		/// skip the entry, then adds it and copies the resulting size, packed size, CRC and
		/// encrypted flag back to it. An EntryFailedException skips only this entry, and
		/// CommitChanges goes on with the next one.
		/// </summary>
		private void WriteArchiveEntry(int entryIndex, ArchiveBuilder builder, WriteCallback callback) {
			ArchiveFileEntry entry = (ArchiveFileEntry)entries[entryIndex];
			bool isFolder = RefreshFileInfo(entry);
			bool[] skip = new bool[] { ShouldSkipFile(entry.FileName(), entryIndex) };
			if (!IsInsideRoot(entryIndex)) {
				skip[0] = true;
				ReportEntryError("File has relative path outside the root folder.", 136, entryIndex, ((TarEntry)entries[entryIndex]).GroupName(), true);
			}
			FireBeginFile(entryIndex, skip);
			if (skip[0]) {
				return;
			}
			try {
				ArchiveItemInfo info = builder.AddItem(callback, isFolder, entryIndex, entry.GroupName(), entry.UserId(), entry.GetDataStream(), entry.EntrySize(), entry.FileSize());
				if (!cancelled) {
					entry.SetEntrySize((long)info.Size);
					entry.SetCompressedSize(info.PackedSize);
					entry.SetChecksum(info.Crc);
					entry.SetSparse(info.IsEncrypted);
					FireEndFile(entryIndex);
				}
			} catch (EntryFailedException) {
			}
		}
		/// <summary>
		/// Drops the index reference without calling Close on it, then closes and clears the cached
		/// stream so the next GetArchiveStream opens a new one.
		/// </summary>
		private void CloseStreams() {
			archiveIndex = null;
			if (archiveStream != null) {
				archiveStream.Close();
				archiveStream = null;
			}
		}
	}
}
