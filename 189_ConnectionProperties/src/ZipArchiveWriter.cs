/*
 * Writes zip archives and also reads existing ones back into an editable entry list, with most
 * settings kept in fields reached through paired setter and getter methods and through the
 * string-keyed GetProperty dispatcher. Prepare opens an archive from an input stream, in-memory
 * bytes or a file, copies each entry's metadata into Entries and closes the reader again. Execute
 * builds a compressor from CompressionType, chooses an output channel, then calls SaveEntry for
 * every entry whose Skipped flag is set, and SaveEntry hands the data to CreateEntry, which fills
 * a ZipEntry header and streams the bytes. WriterState lets Execute span several calls while
 * CloseAfterCompress is false, keeping ActiveWriter open between them. Extraction runs through
 * Initialize, PrepareEntry, ProcessEntry and Finish on the shared Archive reader.
 */
using System;
using System.IO;
using ConnectionProperties;

namespace ConnectionProperties {
	internal class ZipArchiveWriter : ExtractorBase, IArchiveWriter {
		/// <summary>
		/// Reader shared by Prepare, VerifyPassword and the extraction hooks; Prepare releases any
		/// earlier one and builds a new one.
		/// </summary>
		protected internal ForwardingBase Archive;

		/// <summary>
		/// Passes buffer and count to RaiseProgress together with the archive name and the running
		/// BytesProcessed total; the offset argument is not passed on.
		/// </summary>
		public void WriteData(byte[] buffer, int offset, int count) {
			this.RaiseProgress(buffer, count, ArchiveFile, BytesProcessed);
		}

		public void StartingOffset(long offset) {
			StartOffset = offset;
		}

		/// <summary>
		/// Returns the starting offset; Execute positions each new writer at this value, and the
		/// StartingOffset query reports it.
		/// </summary>
		public long ResetEntries() {
			return StartOffset;
		}

		/// <summary>
		/// A null password becomes empty, and the value is copied into each entry already in
		/// Entries; CreateEntry also prefers this archive-wide password over an entry's own
		/// whenever it is non-empty.
		/// </summary>
		public virtual void SetPassword2(string password) {
			this.Password = password == null ? "" : password;
			for (int i = 0; i < Entries.Count; i++) {
				((ArchiveEntry)Entries[i]).SetPassword(this.Password);
			}
		}

		/// <summary>
		/// Returns CloseAfterCompress, which Execute checks to decide whether to finish and close
		/// the writer at the end of the call.
		/// </summary>
		public bool GetAttributeString() {
			return CloseAfterCompress;
		}

		public void CloseArchiveAfterCompress(bool value) {
			CloseAfterCompress = value;
		}

		/// <summary>
		/// Returns CompressionType, which CreateCompressor and CreateEntry switch on.
		/// </summary>
		public int IsOverwrite() {
			return CompressionType;
		}

		public void CompressionMethod(int method) {
			CompressionType = method;
		}

		/// <summary>
		/// Returns SubAllocationSize, passed to DeflateCompressor when CompressionType is 1.
		/// </summary>
		public int GetMessage() {
			return SubAllocationSize;
		}

		public void SubAllocSize(int size) {
			SubAllocationSize = size;
		}

		/// <summary>
		/// Returns ModelOrder, the other DeflateCompressor argument.
		/// </summary>
		public int ComputeSizes() {
			return ModelOrder;
		}

		public void MaximumModelOrder(int order) {
			ModelOrder = order;
		}

		/// <summary>
		/// Stored as EncryptionLevel, which CreateEntry uses in place of the per-entry AES strength
		/// whenever the archive-wide password is set.
		/// </summary>
		public void EncryptionStrength(int strength) {
			EncryptionLevel = strength;
		}

		/// <summary>
		/// Sets the archive comment, with null turned into empty; Execute writes it to the writer
		/// through WriteText.
		/// </summary>
		public void FileExists(string comment) {
			if (comment == null) {
				comment = "";
			}
			Comment = comment;
		}

		public override NodeList GetEntries() {
			return Entries;
		}

		/// <summary>
		/// Entries are added as CopyableSettings; GetProperty casts them to CopyableSettings and
		/// SaveEntry to ArchiveEntry.
		/// </summary>
		protected internal override void AddNewEntry() {
			Entries.Add(new CopyableSettings());
		}

		/// <summary>
		/// An empty password yields an empty array; otherwise the bytes come from the default
		/// encoding when Charset is empty, or from the named Charset.
		/// </summary>
		private byte[] EncodePassword(string password) {
			if (password.Equals("")) {
				return new byte[0];
			}
			if (Charset.Equals("")) {
				return StringUtil.GetDefaultBytes(password);
			}
			return StringUtil.GetBytes(password, Charset);
		}

		/// <summary>
		/// TextMode, read back through IsCaseInsensitiveOs, is what CreateEntry passes to SetUtf8
		/// for each new entry.
		/// </summary>
		public void MarkAsText(bool value) {
			TextMode = value;
		}

		public bool IsCaseInsensitiveOs() {
			return TextMode;
		}

		public void StreamingEncryption(bool value) {
			StreamingEncryptionOn = value;
		}

		public bool StreamingEncryption() {
			return StreamingEncryptionOn;
		}

		/// <summary>
		/// Same pattern as SetPassword2: the flag is kept archive-wide and copied into each
		/// existing entry.
		/// </summary>
		public void AesGenerateUniqueKeys(bool value) {
			this.AesUniqueKeys = value;
			for (int i = 0; i < Entries.Count; i++) {
				((ArchiveEntry)Entries[i]).SetAesUniqueKeys(value);
			}
		}

		public bool AesGenerateUniqueKeys() {
			return this.AesUniqueKeys;
		}

		/// <summary>
		/// Clearing ArchiveData afterwards means a later Prepare opens InputStream or ArchiveFile
		/// rather than these bytes.
		/// </summary>
		public override void Extract(string path) {
			base.Extract(path);
			ArchiveData = null;
		}

		/// <summary>
		/// Each matched name either answers a query, formatted by string.Concat so a bool gives
		/// "True" or "False", or applies a set and falls through to the final empty return;
		/// unmatched names go to the base class.
		/// </summary>
		protected internal override string GetProperty(ChannelRequest request) {
			if (request.Matches("StartingOffset")) {
				if (request.IsQuery()) {
					return string.Concat(ResetEntries());
				}
				StartingOffset(request.GetLong());
			} else if (request.Matches("markastext")) {
				if (request.IsQuery()) {
					return string.Concat(this.IsCaseInsensitiveOs());
				}
				MarkAsText(request.GetBool());
			} else if (request.Matches("writetoprogressevent")) {
				if (request.IsQuery()) {
					return string.Concat(this.WriteToProgressEvent());
				}
				SetWriteToProgressEvent(request.GetBool());
			} else if (request.Matches("enablestreamingencryption")) {
				if (request.IsQuery()) {
					return string.Concat(StreamingEncryption());
				}
				StreamingEncryption(request.GetBool());
			} else if (request.Matches("aesgenerateuniquekeys")) {
				if (request.IsQuery()) {
					return string.Concat(AesGenerateUniqueKeys());
				}
				AesGenerateUniqueKeys(request.GetBool());
			} else if (request.Matches("ignoreversion")) {
				if (request.IsQuery()) {
					return string.Concat(IgnoreVersion);
				}
				IgnoreVersion = request.GetBool();
			} else if (request.Matches("Files.CompressionLevel")) {
				if (request.IsQuery() && request.GetIndex() < Entries.Count) {
					return string.Concat(((CopyableSettings)Entries[request.GetIndex()]).GetCompressionLevel());
				}
				((CopyableSettings)Entries[request.GetIndex()]).SetCompressionLevel(request.GetInt());
			} else if (request.Matches("Files.Salt")) {
				byte[] salt;
				// A query returns the entry's salt cut to its first 8 bytes, as hex.
				if (request.IsQuery() && request.GetIndex() < Entries.Count) {
					salt = ((CopyableSettings)Entries[request.GetIndex()]).GetSalt();
					return StringUtil.ToHex(StringUtil.CopyPrefix(8, salt));
				}
				// A set parses the hex string and brings it to 8 bytes through PadToLength before
				// storing it.
				salt = StringUtil.PadToLength(8, StringUtil.FromHex(request.GetString()));
				((CopyableSettings)Entries[request.GetIndex()]).SetSalt(salt);
			} else if (request.Matches("UseFileModifiedByte")) {
				if (request.IsQuery()) {
					return string.Concat(UseFileModifiedByte);
				}
				UseFileModifiedByte = request.GetBool();
			} else if (request.Matches("InheritPermissions")) {
				if (request.IsQuery()) {
					return string.Concat(InheritPermissions);
				}
				InheritPermissions = request.GetBool();
			} else if (request.Matches("CompressionMethod")) {
				if (request.IsQuery()) {
					return string.Concat(IsOverwrite());
				}
				CompressionMethod(request.GetInt());
			} else if (request.Matches("SubAllocSize")) {
				if (request.IsQuery()) {
					return string.Concat(GetMessage());
				}
				SubAllocSize(request.GetInt());
			} else if (request.Matches("MaximumModelOrder")) {
				if (request.IsQuery()) {
					return string.Concat(ComputeSizes());
				}
				MaximumModelOrder(request.GetInt());
			} else if (request.Matches("BlockSize")) {
				if (request.IsQuery()) {
					return string.Concat(BlockSize);
				}
				BlockSize = request.GetInt();
			} else if (request.Matches("CloseArchiveAfterCompress")) {
				if (request.IsQuery()) {
					return string.Concat(GetAttributeString());
				}
				CloseArchiveAfterCompress(request.GetBool());
			} else if (request.Matches("Files.FileHash")) {
				if (request.IsQuery() && request.GetIndex() < Entries.Count) {
					return ((CopyableSettings)Entries[request.GetIndex()]).GetFileHash();
				}
			} else if (request.Matches("forceZip64Format")) {
				if (request.IsQuery()) {
					return string.Concat(ForceZip64);
				}
				ForceZip64 = request.GetBool();
			} else if (request.Matches("usePlatformCompressionApi")) {
				if (request.IsQuery()) {
					return string.Concat(UsePlatformCompressionApi);
				}
				UsePlatformCompressionApi = request.GetBool();
			} else if (request.Matches("EnableDeleteFileEvents")) {
				if (request.IsQuery()) {
					return string.Concat(EnableDeleteFileEvents);
				}
				EnableDeleteFileEvents = request.GetBool();
			} else if (request.Matches("VerifyPassword")) {
				// The request index selects the entry; a negative index checks every entry.
				if (request.IsQuery()) {
					int index = request.GetIndex();
					return string.Concat(this.VerifyPassword(index));
				}
			} else if (request.Matches("UseIBM437AsDefaultEncoding")) {
				if (request.IsQuery()) {
					return string.Concat(UseIbm437);
				}
				UseIbm437 = request.GetBool();
			} else {
				return base.GetProperty(request);
			}
			// Reached after every set and after matched names whose query branch did not return.
			return "";
		}

		/// <summary>
		/// In-memory archive bytes that Prepare reads when no InputStream is given and the array is
		/// non-empty.
		/// </summary>
		private byte[] ArchiveData = null;
		protected internal string Comment = "";
		internal bool TextMode = false;
		internal bool StreamingEncryptionOn = false;
		internal bool AesUniqueKeys = false;
		private bool IgnoreVersion = false;
		private bool UseFileModifiedByte = false;
		private bool InheritPermissions = false;
		private string Password = "";
		private int EncryptionLevel = 0;
		private long StartOffset = 0L;
		private int CompressionType = 0;
		private int SubAllocationSize = 64;
		private int ModelOrder = 16;
		private int BlockSize = 9;
		private bool CloseAfterCompress = true;
		/// <summary>
		/// StateIdle makes the next Execute build a fresh writer; StateOpen makes it reuse
		/// ActiveWriter from the previous call.
		/// </summary>
		private int WriterState = StateIdle;
		private bool ForceZip64 = false;
		private bool UseIbm437 = true;
		private bool EntriesLoaded = false;
		private bool EnableDeleteFileEvents = false;
		private bool UsePlatformCompressionApi = false;
		/// <summary>
		/// Output channel kept across Execute calls while CloseAfterCompress is false.
		/// </summary>
		internal IChannel ActiveWriter = null;

		/// <summary>
		/// EventSink is assigned only when the callback implements IProgressCallback; any other
		/// object is ignored here.
		/// </summary>
		public ZipArchiveWriter(object callback, object owner) : base(owner) {
			if (callback is IProgressCallback) {
				EventSink = (IProgressCallback)callback;
			}
		}

		/// <summary>
		/// Reads the data in ChunkSize pieces until Read returns -1. With no stream the file at
		/// path is read and closed; with a stream the bytes are counted and the stream is moved
		/// back by that total, so CreateEntry can read the same data again when writing it.
		/// </summary>
		private long ComputeCrc(string path, ByteStream stream) {
			byte[] buffer = new byte[ArchiveBase.ChunkSize];
			int read;
			Crc32Calculator crc = new Crc32Calculator();
			if (stream == null) {
				FileInputSource input = new FileInputSource(path);
				while ((read = input.Read(buffer, 0, ArchiveBase.ChunkSize)) != -1) {
					crc.Update(buffer, 0, read);
				}
				input.Close();
				return crc.GetValue();
			}
			long total = 0L;
			while ((read = stream.Read(buffer, 0, ArchiveBase.ChunkSize)) != -1) {
				total += read;
				crc.Update(buffer, 0, read);
			}
			stream.Seek(-total);
			// Error 106 is raised when the stream reports that it cannot seek.
			if (!stream.CanSeek()) {
				throw new EdiException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
			}
			return crc.GetValue();
		}

		/// <summary>
		/// Builds the entry header, sends it to the writer, then streams and optionally hashes the
		/// data; it returns null when the run was aborted.
		/// </summary>
		public ZipEntry CreateEntry(string archivedName, string localFile, int attributes, string comment, ByteStream input, long modifiedTicks, IChannel writer, int aesStrength, string password, bool uniqueKeys, int level, bool readFromFile, byte[] salt) {
			// Progress is raised per chunk only for DiskArchiveWriter and ForwardingStream
			// channels.
			bool reportsProgress = writer is DiskArchiveWriter || writer is ForwardingStream;
			ZipEntry entry = new ZipEntry(archivedName);
			// The file's own modification time is used only when there is no stream and the entry
			// is read from disk; otherwise the caller's ticks are kept.
			if (input == null && readFromFile) {
				entry.SetLastModifiedTicks(new FileLocator(localFile).LastModified());
			} else {
				entry.SetLastModifiedTicks(modifiedTicks);
			}
			entry.SetCompressionMethod(attributes);
			entry.SetComment(comment);
			entry.SetUtf8(this.IsCaseInsensitiveOs());
			// When base.FileExists is true for localFile or bit 16 of attributes is set, only a
			// header with zero offsets is sent and no data follows.
			if (base.FileExists(localFile) || (attributes & 16) == 16) {
				entry.SetExtractVersion(0);
				entry.SetZipVersion(10);
				entry.SetLocalHeaderOffset(0L);
				entry.SetDataOffset(0L);
				writer.Send(entry);
				return entry;
			}
			// A negative level means DefaultCompressionLevel. Level 0 gets extract version 0 and
			// zip version 10; otherwise the extract version follows CompressionType, and values
			// outside 0 to 2 leave it unset.
			if (level < 0) {
				level = DefaultCompressionLevel;
			}
			entry.SetVersionMadeBy(level);
			if (level == 0) {
				entry.SetExtractVersion(0);
				entry.SetZipVersion(10);
			} else {
				switch (CompressionType) {
				case 0:
					entry.SetExtractVersion(8);
					writer.SetTimeout(level);
					break;
				case 1:
					entry.SetExtractVersion(98);
					break;
				case 2:
					entry.SetExtractVersion(12);
					break;
				}
			}
			// Runs when either password is non-empty, and the archive-wide one wins. Example:
			// this.Password "" and password "abc" give the entry "abc" with uniqueKeys and
			// aesStrength from the arguments; this.Password "x" gives "x" with AesUniqueKeys and
			// EncryptionLevel.
			if (!(this.Password.Equals("") && password.Equals(""))) {
				entry.SetPasswordSalt(Charset);
				entry.SetPassword(this.Password.Equals("") ? password : this.Password);
				entry.SetUsesDataDescriptor(true);
				entry.SetDirectory(this.Password.Equals("") ? uniqueKeys : this.AesUniqueKeys);
				entry.SetPasswordVerifier(salt);
				aesStrength = this.Password.Equals("") ? aesStrength : EncryptionLevel;
				// A nonzero strength selects AES; otherwise UseFileModifiedByte calls
				// SetEncrypted, and failing that the CRC of the data is computed before writing
				// and stored through SetUncompressedSize.
				if (aesStrength != 0) {
					entry.SetAesStrength(aesStrength);
				} else if (UseFileModifiedByte) {
					entry.SetEncrypted(true);
				} else {
					entry.SetUncompressedSize(ComputeCrc(localFile, input));
				}
			}
			// Zip64 is turned on when the source is longer than 4,200,000,000 bytes, or always
			// when ForceZip64 is set.
			if (input != null) {
				if (input.BaseStream.Length > 4200000000L) {
					entry.SetZip64(true);
				}
			} else if (new FileLocator(localFile).Length() > 4200000000L) {
				entry.SetZip64(true);
			}
			if (ForceZip64) {
				entry.SetZip64(true);
			}
			// The header is sent before any data, so every header choice above must be settled by
			// this point.
			writer.Send(entry);
			// The file is opened only after the header is sent, and the finally block closes
			// whichever input was used.
			if (input == null && readFromFile) {
				input = new FileInputSource(localFile);
			}
			if (input != null) {
				System.Security.Cryptography.HashAlgorithm hash = null;
				// An unsupported hash name is reported as error 300, and a failure while hashing
				// as error 301.
				if (!StringUtil.IsNullOrEmpty(GetHashAlgorithm())) {
					try {
						hash = CipherFactory.CreateHash(GetHashAlgorithm());
					} catch (System.Security.Cryptography.CryptographicException) {
						throw new EdiException(300, string.Concat("Not supported hash algorithm:", GetHashAlgorithm()));
					}
				}
				byte[] buffer = new byte[ArchiveBase.ChunkSize];
				try {
					byte[] hashOutput = new byte[ArchiveBase.ChunkSize];
					int read;
					// Each chunk is counted, reported, hashed, written and followed by
					// CheckEvents; the loop stops at -1 or once Aborted is set.
					while ((read = input.Read(buffer, 0, ArchiveBase.ChunkSize)) != -1 && !Aborted) {
						BytesProcessed += read;
						if (reportsProgress) {
							this.RaiseProgress((byte[])null, 0, ArchiveFile, BytesProcessed);
						}
						if (read > 0 && hash != null) {
							try {
								hash.TransformBlock(buffer, 0, read, hashOutput, 0);
							} catch (System.Security.Cryptography.CryptographicException ex) {
								throw new EdiException(301, string.Concat("Error computing hash:", EdiException.Describe(ex)));
							}
						}
						writer.Write(buffer, 0, read);
						CheckEvents(0);
					}
					if (hash != null) {
						try {
							// An empty final block completes the digest, which is stored through
							// SetAesVendorId and read back by SaveEntry as the file hash.
							hash.TransformFinalBlock(EmptyBytes.Value, 0, 0);
						} catch (System.Security.Cryptography.CryptographicException ex) {
							throw new EdiException(301, string.Concat("Error computing hash:", EdiException.Describe(ex)));
						}
						entry.SetAesVendorId(hash.Hash);
					}
				} finally {
					input.Close();
				}
			}
			// An aborted entry returns null without a flush; SaveEntry checks Aborted before
			// touching the result.
			if (Aborted) {
				return null;
			}
			writer.Flush();
			return entry;
		}

		protected internal virtual void SaveEntry(int index, IChannel writer) {
			ArchiveEntry entry = (ArchiveEntry)Entries[index];
			// The one-element array lets OnBeginFile handlers change the skip decision; it starts
			// from VerifyEntry and is forced true, with error 136, when IsNameSafe fails.
			bool[] skip = new bool[] { VerifyEntry(entry.GetLocalFile(), index) };
			if (!IsNameSafe(index)) {
				skip[0] = true;
				FireError("File has relative path outside the root folder.", 136, index, entry.GetArchivedName(), true);
			}
			this.OnBeginFile(index, skip);
			if (skip[0]) {
				return;
			}
			// Attributes are refreshed from disk only for file-backed entries without an input
			// stream.
			if (entry.GetInputStream() == null && base.FileExists(entry.GetLocalFile())) {
				entry.SetAttributes(GetFileAttributes(new FileLocator(entry.GetLocalFile()), true));
			}
			int attributes = entry.GetAttributes();
			string password = entry.GetPassword();
			if (password == null) {
				password = "";
			}
			// The current password goes to the handler in a one-element array, and whatever the
			// handler leaves there is used.
			string[] prompt = new string[] { password };
			RaisePasswordRequired(index, prompt);
			if (!password.Equals(prompt[0])) {
				password = prompt[0];
			}
			ZipEntry written = CreateEntry(entry.GetArchivedName(), entry.GetLocalFile(), attributes, entry.GetComment(), entry.GetInputStream(), DateTimeConverter.ToTicks(((ArchiveEntry)Entries.GetItem(index)).GetModifiedTime()), writer, entry.GetAesStrength(), password, entry.GetAesUniqueKeys(), entry.GetCompressionLevel(), entry.ReadsFromDisk(), entry.GetSalt());
			// On success the sizes, offsets and file hash are copied back into the entry before
			// CompleteEntry is called.
			if (!Aborted) {
				entry.SetUncompressedSize(written.GetUncompressedSize());
				entry.SetHeaderOffset(written.GetLocalHeaderOffset());
				entry.SetDataOffset(written.GetDataOffset());
				entry.SetWritten(true);
				entry.SetFileHash(written.GetAesVendorId());
				this.CompleteEntry(index);
			}
		}

		public CoderBase CreateCompressor() {
			// 1 gives DeflateCompressor from model order and sub-allocation size, 2 gives
			// BlockEncoder from BlockSize, and any other value gives Deflater2.
			switch (CompressionType) {
			case 1:
				return new DeflateCompressor(ComputeSizes(), GetMessage());
			case 2:
				return new BlockEncoder(BlockSize);
			default:
				return new Deflater2();
			}
		}

		public override void Execute() {
			try {
				if (WriterState == StateIdle) {
					// A failed Validate ends the call without touching the writer state.
					if (!Validate()) {
						return;
					}
					ActiveOperation = 2;
					FileLocator file = !ArchiveFile.Equals("") ? new FileLocator(ArchiveFile) : null;
					CoderBase compressor = CreateCompressor();
					// A caller's stream with streaming gets this object as callback, without
					// streaming it gets none; streaming with no file name uses a null stream,
					// streaming with a file uses FileOutputStream, and otherwise DiskArchiveWriter
					// opens the file read-write.
					if (UseStreaming && OutputStream != null) {
						ActiveWriter = new ArchiveWriter(OutputStream, compressor, Charset, this);
					} else if (OutputStream != null) {
						ActiveWriter = new ArchiveWriter(OutputStream, compressor, Charset, (IArchiveWriter)null);
					} else if (UseStreaming && file == null) {
						ActiveWriter = new ArchiveWriter((ByteStream)null, compressor, Charset, this);
					} else if (UseStreaming) {
						ActiveWriter = new ArchiveWriter(new FileOutputStream(file), compressor, Charset, this);
					} else {
						ActiveWriter = new DiskArchiveWriter(new ArchiveFileStream(file, "rw"), compressor, Charset);
					}
					ActiveWriter.SetPosition(ResetEntries());
					ActiveWriter.SetAutoFlush(true);
					ActiveWriter.WriteText(Comment);
					// SetLeaveOpen(true) is applied when TotalSize is past the Zip64 threshold,
					// ForceZip64 is set or there are 65534 or more entries.
					if (TotalSize > 4200000000L || ForceZip64) {
						ActiveWriter.SetLeaveOpen(true);
					}
					if (Entries.Count >= 65534) {
						ActiveWriter.SetLeaveOpen(true);
					}
					// Error 106 is raised when an archive-wide password is combined with streaming
					// or stream output and StreamingEncryptionOn is false.
					if (!this.Password.Equals("") && (UseStreaming || OutputStream != null) && !StreamingEncryptionOn) {
						RaiseError(106, "Streaming not supported while encrypting zip files.");
					}
					// With CloseAfterCompress false the writer stays open, and the next call skips
					// setup and runs base.ComputeSizes instead.
					if (!GetAttributeString()) {
						WriterState = StateOpen;
					}
				} else {
					base.ComputeSizes();
				}
				for (int i = 0; i < Entries.Count; i++) {
					if (Skipped[i] && !Aborted) {
						this.SaveEntry(i, ActiveWriter);
					}
				}
				// Finishing resets the writer unless aborted, closes it unless a caller's stream
				// must stay open, and returns to StateIdle.
				if (GetAttributeString()) {
					if (!Aborted) {
						ActiveWriter.Reset();
					}
					if (OutputStream == null || this.CloseOutputStream) {
						ActiveWriter.Close();
					}
					ActiveWriter = null;
					WriterState = StateIdle;
				}
			} catch (System.Exception ex) {
				// Any failure returns the state to StateIdle and closes the writer, ignoring close
				// errors; IOException is reported, EdiException is rethrown, and anything else
				// becomes error 700 with its type name.
				WriterState = StateIdle;
				try {
					if ((OutputStream == null || this.CloseOutputStream) && ActiveWriter != null) {
						ActiveWriter.Close();
					}
				} catch (System.Exception) {
				}
				ActiveOperation = 0;
				if (ex is System.IO.IOException) {
					ReportError((System.IO.IOException)ex);
				} else if (ex is EdiException) {
					throw;
				} else {
					string typeName = ex.GetType().Name;
					string message = "Unknown exception type (" + typeName + "): " + EdiException.Describe(ex);
					throw new EdiException(700, message);
				}
			}
			ActiveOperation = 0;
			// After an abort the archive file is deleted, ignoring failure, and Reset returns the
			// settings to their defaults.
			if (Aborted) {
				try {
					new FileLocator(ArchiveFile).Delete();
				} catch (System.Exception) {
				}
				Reset();
			}
		}

		/// <summary>
		/// IBM437 is used only when Charset is empty and UseIbm437 is true.
		/// </summary>
		private string GetEffectiveCharset() {
			if (StringUtil.IsNullOrEmpty(Charset) && UseIbm437) {
				return "IBM437";
			}
			return Charset;
		}

		private void LoadEntries(ForwardingBase reader) {
			Entries.Clear();
			for (int i = 0; i < reader.EntryCount; i++) {
				ZipEntry source = reader.GetEntry(i);
				AddNewEntry();
				ArchiveEntry entry = (ArchiveEntry)Entries.GetItem(i);
				entry.SetModifiedTime(DateTimeConverter.FromTicks(source.GetLastModifiedTicks()));
				// The same replacement of U+00A0 with 'á' is applied to both the local and the
				// archived path.
				entry.SetLocalFile(GetLocalPath(source.GetFileName()).Replace('\u00A0', 'á'));
				entry.SetArchivedName(GetArchivedPath(source.GetFileName()).Replace('\u00A0', 'á'));
				entry.SetHeaderOffset(source.GetLocalHeaderOffset());
				entry.SetDataOffset(source.GetDataOffset());
				entry.SetAttributes(source.GetCompressionMethod());
				entry.SetComment(source.GetComment());
				entry.SetPassword(this.Password);
				entry.SetDataDescriptorFlag(source.UsesDataDescriptor());
				entry.SetUncompressedSize(source.GetUncompressedSize());
				entry.SetAesStrength(source.IsAnyEncrypted() ? source.GetAesStrength() : 0);
				// Loaded entries are marked as written, since their data already sits in the
				// archive.
				entry.SetWritten(true);
			}
			Comment = reader.Comment;
			EntriesLoaded = true;
		}

		/// <summary>
		/// Sources are tried in order: InputStream, then non-empty ArchiveData, then ArchiveFile,
		/// which raises error 119 when empty. The reader is closed after loading, and Initialize or
		/// VerifyPassword reopens it; on failure Entries and the selection are cleared.
		/// </summary>
		public override void Prepare() {
			if (IsBusy()) {
				RaiseError(125, "Component is busy.");
			}
			ActiveOperation = 1;
			try {
				if (Archive != null) {
					ReleaseArchive();
				}
				if (InputStream != null) {
					Archive = new ForwardingBase(InputStream, GetEffectiveCharset(), EventSink, IgnoreVersion);
				} else if (ArchiveData != null && ArchiveData.Length != 0) {
					Archive = new ForwardingBase(ArchiveData, GetEffectiveCharset(), EventSink, IgnoreVersion);
				} else {
					if (ArchiveFile.Equals("")) {
						RaiseError(119, "A valid archive filename must be specified.");
					}
					Archive = new ForwardingBase(ArchiveFile, GetEffectiveCharset(), EventSink, IgnoreVersion);
				}
				Archive.UsePlatformCompression(UsePlatformCompressionApi);
				LoadEntries(Archive);
				Archive.Close();
			} catch (System.Exception ex) {
				Entries.Clear();
				ResetSelection();
				ReportError(ex);
			}
		}

		protected internal override void PrepareEntry(int index) {
			string password = ((ArchiveEntry)Entries[index]).GetPassword();
			// With an empty entry password the reader keeps whatever password was set before.
			if (!password.Equals("")) {
				Archive.SetPassword(EncodePassword(password));
			}
		}

		protected internal override void Initialize() {
			Archive.Open();
		}

		protected internal override void Finish() {
			Archive.Close();
		}

		protected internal void ReleaseArchive() {
			if (Archive != null) {
				Archive.Release();
			}
		}

		protected internal override void ProcessEntry(int index) {
			try {
				ZipEntry source = Archive.GetEntry(index);
				ArchiveEntry entry = (ArchiveEntry)Entries[index];
				// Bit 16 of the stored compression-method value takes the directory path: missing
				// folders under RootFolder are created, or error 113 is raised.
				if ((source.GetCompressionMethod() & 16) != 0) {
					if (entry.GetLocalFile().Length > 0 && CreateFiles && entry.GetOutputStream() == null) {
						string path = RootFolder + entry.GetLocalFile();
						if (!new FileLocator(path).Exists()) {
							if (!new FileLocator(path).CreateDirectories()) {
								RaiseError(113, "Failed to create necessary directories.");
							}
						}
					}
				} else {
					bool written = WriteFile(entry.GetLocalFile(), entry.GetArchivedName(), Archive.OpenEntryStream(index), Archive.GetEntry(index).GetLastModifiedTicks(), index, entry.GetOutputStream());
					if (entry.GetOutputStream() == null && written && !Aborted && CreateFiles && !entry.GetLocalFile().Equals("")) {
						this.ApplyAttributes(new FileLocator(RootFolder + entry.GetLocalFile()), entry.GetAttributes());
					}
				}
			} catch (System.IO.IOException ex) {
				ReportError(ex);
			} catch (EdiException ex) {
				// On error 105 the handler is asked for a password; an empty answer rethrows, and
				// otherwise the entry is retried with it, repeating for as long as the handler
				// supplies one and the error recurs.
				if (ex.GetCode() != 105) {
					throw;
				}
				string[] prompt = new string[] { "" };
				RaisePasswordRequired(index, prompt);
				if (prompt[0].Length == 0) {
					throw;
				}
				((ArchiveEntry)Entries[index]).SetPassword(prompt[0]);
				PrepareEntry(index);
				ProcessEntry(index);
			}
		}

		protected internal override void ReleaseArchiveIfOpen() {
			if (Archive != null) {
				this.ReleaseArchive();
			}
		}

		public override void Reset() {
			// Clears the password, comment and text mode through their setters so each entry gets
			// the empty password, then returns the remaining flags and the writer state to their
			// defaults.
			base.Reset();
			SetPassword2("");
			FileExists("");
			MarkAsText(false);
			StartOffset = 0L;
			EntriesLoaded = false;
			UsePlatformCompressionApi = false;
			ForceZip64 = false;
			EnableDeleteFileEvents = false;
			WriterState = StateIdle;
		}

		/// <summary>
		/// A negative index checks every entry, while a non-negative one checks only that entry.
		/// Entries without the data-descriptor flag are skipped. Failing to open an entry stream
		/// returns false, and so does any other error during the check.
		/// </summary>
		public bool VerifyPassword(int index) {
			bool valid = true;
			// Entries are loaded first when Prepare has not yet run. Opening each entry's stream
			// is the test, the stream is closed at once, and errors from the final Close are
			// ignored.
			if (!EntriesLoaded) {
				Prepare();
			}
			try {
				try {
					Archive.Open();
					for (int i = 0; i < Archive.Entries.Length; i++) {
						if (index >= 0 && index != i) {
							continue;
						}
						ZipEntry entry = Archive.Entries[i];
						PrepareEntry(i);
						if (!entry.UsesDataDescriptor()) {
							continue;
						}
						ByteStream stream = null;
						try {
							stream = Archive.OpenEntryStream(i);
						} catch (System.Exception) {
							valid = false;
							break;
						} finally {
							if (stream != null) {
								try {
									stream.Close();
								} catch (System.Exception) {
								}
							}
						}
					}
				} catch (System.Exception) {
					valid = false;
				}
			} finally {
				try {
					Archive.Close();
				} catch (System.Exception) {
				}
			}
			return valid;
		}

		public void RaisePasswordRequired(int index, string[] password) {
			// Without an IProgressCallback sink the array is left unchanged, so callers keep their
			// current password.
			if (EventSink is IProgressCallback) {
				((IProgressCallback)EventSink).OnPasswordRequired(index, password);
			}
		}

		/// <summary>
		/// Writer states stored in WriterState.
		/// </summary>
		private static int StateIdle = 0;
		private static int StateOpen = 1;
	}
}
