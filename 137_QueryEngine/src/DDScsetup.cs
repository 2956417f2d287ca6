/*
 * Writes and reads zip archives through a component that keeps its entries in the list cjk and its
 * settings in fields, exposed by getter/setter pairs and by the string-keyed GetSetting
 * dispatcher. Save chooses an IArchiveOutput, writes each selected entry through WriteEntry and
 * WriteEntryHeader, then finishes the output unless closeArchiveAfterCompress is false, in which
 * case writeState stays open and a later Save reuses Output. Open builds an ArchiveReader from
 * base.G, in-memory archiveBytes or the filename cjd and loads one entry per header; extraction
 * and TestEntry then use that Reader. ManifestZipWriter adds META-INF/ and META-INF/MANIFEST.MF
 * entries at the front when missing and writes a default manifest when that entry's j() is empty.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Microsoft.Win32;

namespace QueryEngine {
/// <summary>
/// Entries are cast to ZipEntry or FileEntry at each use, so the concrete type made by CreateEntry
/// must satisfy every cast applied to cjk.
/// </summary>
class ZipWriter : ZipComponent, IProgressSink {
	/// <summary>
	/// Open assigns it, disposing any earlier one first; ExtractEntry, WriteEntryName and the
	/// reader overrides dereference it without a null check, so Open has to run before them.
	/// </summary>
	protected internal ArchiveReader Reader;
	public void WriteChunk(byte[] buffer, int offset, int count) {
		// Forwards to R with cjd, the archive path that Save and Open use, and cja, the running
		// byte count that WriteEntryHeader increases.
		R(buffer, count, cjd, cja);
	}
	public void SetStartingOffset(long value) {
		startingOffset = value;
	}
	public long GetStartingOffset() {
		long value = startingOffset;
		return value;
	}
	public virtual void SetPassword(string value) {
		// Null becomes empty so the Equals("") tests in WriteEntryHeader and Save never meet null;
		// the value is pushed to every entry already in cjk, and LoadEntries passes it to entries
		// it creates.
		password = value == null ? "" : value;
		for (int index = 0; index < cjk.Count; index++)
			((ZipEntry)cjk[index]).fE(password);
	}
	public bool GetCloseArchiveAfterCompress() {
		bool value = closeArchiveAfterCompress;
		return value;
	}
	public void SetCloseArchiveAfterCompress(bool value) {
		closeArchiveAfterCompress = value;
	}
	public int GetCompressionMethod() {
		int value = compressionMethod;
		return value;
	}
	public void SetCompressionMethod(int value) {
		compressionMethod = value;
	}
	public int GetSubAllocSize() {
		int value = subAllocSize;
		return value;
	}
	public void SetSubAllocSize(int value) {
		subAllocSize = value;
	}
	public int GetMaximumModelOrder() {
		int value = maximumModelOrder;
		return value;
	}
	public void SetMaximumModelOrder(int value) {
		maximumModelOrder = value;
	}
	public void SetComment(string value) {
		if (value == null)
			value = "";
		Comment = value;
	}
	/// <summary>
	/// Hands out the live list, so callers' changes act directly on what Save writes.
	/// </summary>
	public override ExtensionList GetEntries() {
		return cjk;
	}
	/// <summary>
	/// LoadEntries calls this once per archive header and then addresses the new entry by its
	/// index, so an override must append exactly one entry.
	/// </summary>
	protected internal override void CreateEntry() {
		cjk.Add(new FileEntry());
	}
	/// <summary>
	/// An empty password yields an empty array; otherwise the text is encoded with AJ when cib is
	/// empty, or with CB using cib, the same field GetEncodingName reads.
	/// </summary>
	private byte[] EncodePassword(string value) {
		if (value.Equals(""))
			return new byte[0];
		if (cib.Equals(""))
			return ByteStringHelper.AJ(value);
		return ByteStringHelper.CB(value, cib);
	}
	public void SetMarkedAsText(bool value) {
		MarkedAsText = value;
	}
	public bool GetMarkedAsText() {
		bool value = MarkedAsText;
		return value;
	}
	public void SetEnableStreamingEncryption(bool value) {
		enableStreamingEncryption = value;
	}
	public bool GetEnableStreamingEncryption() {
		bool value = enableStreamingEncryption;
		return value;
	}
	public void SetAesGenerateUniqueKeys(bool value) {
		AesGenerateUniqueKeys = value;
		// Pushes the flag to every existing entry; WriteEntryHeader uses this archive-wide flag
		// instead of the entry's own whenever the archive password is non-empty.
		for (int index = 0; index < cjk.Count; index++)
			((ZipEntry)cjk[index]).R(value);
	}
	public bool GetAesGenerateUniqueKeys() {
		bool value = AesGenerateUniqueKeys;
		return value;
	}
	public override void SetFileName(string value) {
		base.SetFileName(value);
		// Dropping archiveBytes makes the next Open read from the new filename rather than from
		// bytes held in memory, unless base.G is set.
		archiveBytes = null;
	}
	/// <summary>
	/// Each branch matches one key through setting.A; when setting.I() is true the current value is
	/// returned as text, otherwise a value is taken from the setting and stored and the method ends
	/// by returning an empty string. Keys not listed go to the base class.
	/// </summary>
	protected internal override string GetSetting(AttributeSource setting) {
		if (setting.A("StartingOffset")) {
			if (setting.I())
				return "" + GetStartingOffset();
			else
				SetStartingOffset(setting.Y());
		}
		else if (setting.A("markastext")) {
			if (setting.I())
				return "" + GetMarkedAsText();
			else
				SetMarkedAsText(setting.g());
		}
		else if (setting.A("writetoprogressevent")) {
			if (setting.I())
				return "" + n();
			else
				x(setting.g());
		}
		else if (setting.A("enablestreamingencryption")) {
			if (setting.I())
				return "" + GetEnableStreamingEncryption();
			else
				SetEnableStreamingEncryption(setting.g());
		}
		else if (setting.A("aesgenerateuniquekeys")) {
			if (setting.I())
				return "" + GetAesGenerateUniqueKeys();
			else
				SetAesGenerateUniqueKeys(setting.g());
		}
		else if (setting.A("ignoreversion")) {
			if (setting.I())
				return "" + ignoreVersion;
			else
				ignoreVersion = setting.g();
		}
		else if (setting.A("Files.CompressionLevel")) {
			// Per-entry keys use setting.F() as the index into cjk, and the read path requires it
			// to be below cjk.Count.
			if (setting.I() && setting.F() < cjk.Count)
				return "" + ((FileEntry)cjk[setting.F()]).T();
			else
				((FileEntry)cjk[setting.F()]).C(setting.U());
		}
		else if (setting.A("Files.Salt")) {
			// The salt is turned into text and back through ByteStringHelper, with a length
			// argument of 8 in both directions.
			if (setting.I() && setting.F() < cjk.Count) {
				byte[] salt = ((FileEntry)cjk[setting.F()]).O();
				return ByteStringHelper.Aw(ByteStringHelper.k(8, salt));
			}
			else {
				byte[] salt = ByteStringHelper.U(8, ByteStringHelper.Ae(setting.H()));
				((FileEntry)cjk[setting.F()]).fG(salt);
			}
		}
		else if (setting.A("UseFileModifiedByte")) {
			if (setting.I())
				return "" + useFileModifiedByte;
			else
				useFileModifiedByte = setting.g();
		}
		else if (setting.A("InheritPermissions")) {
			if (setting.I())
				return "" + inheritPermissions;
			else
				inheritPermissions = setting.g();
		}
		else if (setting.A("CompressionMethod")) {
			if (setting.I())
				return "" + GetCompressionMethod();
			else
				SetCompressionMethod(setting.U());
		}
		else if (setting.A("SubAllocSize")) {
			if (setting.I())
				return "" + GetSubAllocSize();
			else
				SetSubAllocSize(setting.U());
		}
		else if (setting.A("MaximumModelOrder")) {
			if (setting.I())
				return "" + GetMaximumModelOrder();
			else
				SetMaximumModelOrder(setting.U());
		}
		else if (setting.A("BlockSize")) {
			if (setting.I())
				return "" + blockSize;
			else
				blockSize = setting.U();
		}
		else if (setting.A("CloseArchiveAfterCompress")) {
			if (setting.I())
				return "" + GetCloseArchiveAfterCompress();
			else
				SetCloseArchiveAfterCompress(setting.g());
		}
		else if (setting.A("Files.FileHash")) {
			// Read-only: a write request changes nothing and returns an empty string.
			if (setting.I() && setting.F() < cjk.Count)
				return ((FileEntry)cjk[setting.F()]).AG();
		}
		else if (setting.A("forceZip64Format")) {
			if (setting.I())
				return "" + forceZip64Format;
			else
				forceZip64Format = setting.g();
		}
		else if (setting.A("usePlatformCompressionApi")) {
			if (setting.I())
				return "" + usePlatformCompressionApi;
			else
				usePlatformCompressionApi = setting.g();
		}
		else if (setting.A("EnableDeleteFileEvents")) {
			if (setting.I())
				return "" + enableDeleteFileEvents;
			else
				enableDeleteFileEvents = setting.g();
		}
		else if (setting.A("VerifyPassword")) {
			// Read-only; F() is passed to TestEntry, so a negative value tests every entry and the
			// result is the text of a bool.
			if (setting.I()) {
				int index = setting.F();
				return "" + TestEntry(index);
			}
		}
		else if (setting.A("UseIBM437AsDefaultEncoding")) {
			if (setting.I())
				return "" + useIbm437AsDefaultEncoding;
			else
				useIbm437AsDefaultEncoding = setting.g();
		}
		else
		return base.GetSetting(setting);
		return "";
	}
	/// <summary>
	/// Open prefers base.G, then these bytes when non-empty, then the file named by cjd.
	/// </summary>
	byte[] archiveBytes = null;
	protected internal string Comment = "";
	internal bool MarkedAsText = false;
	internal bool enableStreamingEncryption = false;
	internal bool AesGenerateUniqueKeys = false;
	private bool ignoreVersion = false;
	private bool useFileModifiedByte = false;
	private bool inheritPermissions = false;
	/// <summary>
	/// When non-empty this archive-wide password overrides each entry's password, unique-keys flag
	/// and encryption algorithm in WriteEntryHeader.
	/// </summary>
	private string password = "";
	/// <summary>
	/// Read only when the archive password is set; 0 selects the CRC path in WriteEntryHeader.
	/// </summary>
	private int defaultEncryptionAlgorithm = 0;
	private long startingOffset = 0;
	private int compressionMethod = 0;
	/// <summary>
	/// Together with maximumModelOrder this is used only by CreateCompressor for method 1;
	/// blockSize serves method 2.
	/// </summary>
	private int subAllocSize = 64;
	private int maximumModelOrder = 16;
	private int blockSize = 9;
	/// <summary>
	/// When false, Save leaves Output unfinished and sets writeState to WriteStateOpen so the next
	/// Save skips the setup.
	/// </summary>
	private bool closeArchiveAfterCompress = true;
	/// <summary>
	/// WriteStateIdle makes Save build a new Output; WriteStateOpen makes it call base.F() and
	/// reuse the existing one.
	/// </summary>
	private int writeState = WriteStateIdle;
	private bool forceZip64Format = false;
	private bool useIbm437AsDefaultEncoding = true;

	/// <summary>
	/// Set by LoadEntries and cleared by Reset; TestEntry calls Open when it is false.
	/// </summary>
	private bool entriesLoaded = false;

	private bool enableDeleteFileEvents = false;
	private bool usePlatformCompressionApi = false;

	/// <summary>
	/// Created by Save and set to null once the archive is finished or the save ends with the
	/// archive closed.
	/// </summary>
	internal IArchiveOutput Output = null;
	/// <summary>
	/// The handler is kept in cip only when it implements IEventHandler; NotifyEntryEvent checks
	/// for the same type.
	/// </summary>
	public ZipWriter(object handler, object owner) : base(owner) {
		if (handler is IEventHandler)
			cip = (IEventHandler)handler;
	}

	/// <summary>
	/// Without a stream the file is read in chunks of ComponentBase.E until b returns -1. With a
	/// stream the bytes are counted and la receives the negated count, e.g. 10 bytes read gives
	/// la(-10); the error raised when lw() is false names seeking, so the stream has to be
	/// seekable.
	/// </summary>
	private long ComputeCrc(string fileName, DataStream stream) {
		if (stream == null) {
			FileChunkReader reader = new FileChunkReader(fileName);
			byte[] buffer = new byte[ComponentBase.E];
			int read;
			Crc32 crc = new Crc32();
			while ((read = reader.b(buffer, 0, ComponentBase.E)) != -1)
				crc.G(buffer, 0, read);
			reader.lf();
			return crc.yw();
		}
		else {
			long total = 0;
			byte[] buffer = new byte[ComponentBase.E];
			int read;
			Crc32 crc = new Crc32();
			while ((read = stream.b(buffer, 0, ComponentBase.E)) != -1) {
				total += read;
				crc.G(buffer, 0, read);
			}
			stream.la(-total);
			if (stream.lw() == false)
				throw new CertificateException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
			return crc.yw();
		}
	}

	/* This function will create a header for the zip entry, as well as compress it and AES Encrypt it. It 
	   will then return the entry header that was written */
	public EntryWriter WriteEntryHeader(string entryName, string fileName, int attributes, string entryExtra, DataStream stream, long modifiedTime, IArchiveOutput output, int encryptionAlgorithm, string entryPassword, bool uniqueKeys, int compressionLevel, bool fromFile, byte[] salt) {
		// Per-chunk progress is sent through R only for these two output types.
		bool reportProgress = output is FileArchiveOutput || output is WrappingOutputWriter;
		EntryWriter entry = new EntryWriter(entryName);
		// The given modifiedTime is used when a stream is supplied or the data is not from a file;
		// otherwise the time comes from the file on disk.
		if (stream != null || !fromFile)
			entry.GK(modifiedTime);
		else
			entry.GK(new LocalFileUtil(fileName).H());
		entry.Ge(attributes);
		entry.Gf(entryExtra);
		entry.Gr(GetMarkedAsText());
		// Directory entries, found by JG on the path or attribute bit 16, get method 0 and no
		// data, and return without output.hc() being called.
		if (JG(fileName) || (attributes & 16) == 16) {
			entry.A(0);
			entry.Gj(10);
			entry.W(0);
			entry.Y(0);
			output.SetTarget(entry);
		}
		else {
			// A negative level selects the component default in l.
			if (compressionLevel < 0) compressionLevel = l;
			entry.e(compressionLevel);
			// Level 0 stores the data with method 0, the same values a directory gets, and skips
			// the compressionMethod switch.
			if (compressionLevel == 0) {
				entry.A(0);
				entry.Gj(10);
			}
			else {
				// compressionMethod 0 writes header method 8 and passes the level to the output, 1
				// writes 98 and 2 writes 12; any other value leaves the method unset here.
				// CreateCompressor maps the same three values to its compressors.
				switch (compressionMethod) {
				case 0:
					entry.A(8);
					output.hc(compressionLevel);
					break;
				case 1:
					entry.A(98);
					break;
				case 2:
					entry.A(12);
					break;
				}
			}
			// Encryption applies when either password is set, and the archive password wins: with
			// password "" and entryPassword "x", the entry uses "x", the passed uniqueKeys and the
			// passed algorithm.
			if (!password.Equals("") || !entryPassword.Equals("")) {
				entry.Gc(cib);
				entry.Gi(password.Equals("") ? entryPassword : password);
				entry.z(true);
				entry.Gm(password.Equals("") ? uniqueKeys : AesGenerateUniqueKeys);
				entry.Gu(salt);
				encryptionAlgorithm = password.Equals("") ? encryptionAlgorithm : defaultEncryptionAlgorithm;
				// Algorithm 0 needs the CRC before writing, which reads the whole source once more
				// through ComputeCrc, unless useFileModifiedByte is set, which calls B(true)
				// instead.
				if (encryptionAlgorithm == 0) {
					if (useFileModifiedByte == false)
						entry.O(ComputeCrc(fileName, stream));
					else
						entry.B(true);
				}
				else
					entry.GG(encryptionAlgorithm);
			}
			// Sizes above 4,200,000,000 bytes turn on Zip64 for the entry; e.g. a
			// 4,300,000,000-byte file calls Q(true), as does forceZip64Format.
			if (stream != null) {
				if (stream.q.Length > 4200000000L)
					entry.Q(true);
			}
			else if (new LocalFileUtil(fileName).W() > 4200000000L)
				entry.Q(true);
			if (forceZip64Format) entry.Q(true);
			output.SetTarget(entry);

			// A file is opened only when fromFile is true; with neither a stream nor fromFile no
			// data is written.
			if (stream == null && fromFile)
				stream = new FileChunkReader(fileName);
			if (stream != null) {
				System.Security.Cryptography.HashAlgorithm hash = null;
				// A hash is computed only when T() names an algorithm; a name CryptoHelper cannot
				// create raises error 300.
				if (!ByteStringHelper.AN(T())) {
					try {
						hash = CryptoHelper.CreateHashAlgorithm(T());
					} catch (System.Security.Cryptography.CryptographicException) {
						throw new CertificateException(300, "Not supported hash algorithm:" + T());
					}
				}
				int read;
				byte[] buffer = new byte[ComponentBase.E];
				try {
					byte[] hashOutput = new byte[ComponentBase.E];
					// Stops at end of data or as soon as cid is true; cja is only added to here,
					// so it keeps counting across entries.
					while ((read = stream.b(buffer, 0, ComponentBase.E)) != -1 && cid == false) {
						cja += read;
						if (reportProgress)
							R(null, 0, cjd, cja);
						if (read > 0 && hash != null) {
							try {
								hash.TransformBlock(buffer, 0, read, hashOutput, 0);
							} catch(System.Security.Cryptography.CryptographicException ex) {
								throw new CertificateException(301, "Error computing hash:" + CertificateException.T(ex));
							}
						}
						// Every chunk is written even when read is 0, while the hash only takes
						// chunks with data.
						output.Write(buffer, 0, read);
						t(0);
					}
					if (hash != null) {
						try {
							// The final empty block completes the hash so hash.Hash can be stored
							// on the entry.
							hash.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
						} catch (System.Security.Cryptography.CryptographicException ex) {
							throw new CertificateException(301, "Error computing hash:" + CertificateException.T(ex));
						}
						entry.j(hash.Hash);
					}
				}
				finally {
					// The stream is closed even when the caller supplied it, and also when writing
					// or hashing throws.
					stream.lf();
				}
			}
			// On cancel, null is returned before hc(), and WriteEntry checks cid before touching
			// the result.
			if (cid)
				return null;
			output.hc();
		}
		return entry;
	}

	protected internal virtual void WriteEntry(int index, IArchiveOutput output) {
		// The skip flag starts from C and travels in a one-element array so M can change it; true
		// leaves the entry unwritten.
		bool[] skip = new bool[1] { C(((ZipEntry)cjk[index]).j(), index) };
		M(index, skip);
		if (skip[0])
			return;
		// Entries without a stream that point at a directory take their attributes from disk
		// before the header is built.
		if (((ZipEntry)cjk[index]).AA() == null && JG(((ZipEntry)cjk[index]).j())) {
			int fileAttributes = U(new LocalFileUtil(((ZipEntry)cjk[index]).j()), true);
			((ZipEntry)cjk[index]).I(fileAttributes);
		}
		int attributes = ((ZipEntry)cjk[index]).n();
		string entryPassword = ((ZipEntry)cjk[index]).R();
		if (entryPassword == null) entryPassword = "";
		// The one-element array lets the event handler replace the password; the replacement is
		// used for this write only and is not stored on the entry.
		string[] passwordArgs = new string[1] { entryPassword };
		NotifyEntryEvent(index, passwordArgs);
		if (!entryPassword.Equals(passwordArgs[0])) entryPassword = passwordArgs[0];
		EntryWriter entry = WriteEntryHeader(((ZipEntry)cjk[index]).W(), ((ZipEntry)cjk[index]).j(), attributes, ((ZipEntry)cjk[index]).B(), ((ZipEntry)cjk[index]).AA(), DateTimeConverter.A(((ZipEntry)cjk.e(index)).V()), output, ((ZipEntry)cjk[index]).C(), entryPassword, ((ZipEntry)cjk[index]).L(), ((ZipEntry)cjk[index]).T(), ((ZipEntry)cjk[index]).A(), ((ZipEntry)cjk[index]).O());
		// After a cancel the entry keeps its old values and R is not called.
		if (cid)
			return;
		((ZipEntry)cjk[index]).A(entry.I());
		((ZipEntry)cjk[index]).V(entry.d());
		((ZipEntry)cjk[index]).H(entry.L());
		((ZipEntry)cjk[index]).M(true);
		((ZipEntry)cjk[index]).fK(entry.A());

		R(index);
	}

	/// <summary>
	/// Unknown method values fall back to NoCompression, the same as 0.
	/// </summary>
	public ICompressor CreateCompressor() {
		ICompressor compressor;
		switch (compressionMethod) {
		case 0:
			compressor = new NoCompression();
			break;
		case 1:
			compressor = new DeflateCompressor(GetMaximumModelOrder(), GetSubAllocSize());
			break;
		case 2:
			compressor = new BlockCompressor(blockSize);
			break;
		default:
			compressor = new NoCompression();
			break;
		}
		return compressor;
	}

	public override void Save() {
		try {
			// Setup runs only when idle; in the open state base.F() runs and the Output left by
			// the previous Save is reused.
			if (writeState == WriteStateIdle) {
				if (sv() == false)
					return;
				// cia is 2 while saving, 1 after Open, and 0 when Save ends; SetManifestComment
				// refuses changes while it is 2.
				cia = 2;
				LocalFileUtil file = cjd.Equals("") ? null : new LocalFileUtil(cjd);
				ICompressor compressor = CreateCompressor();
				// Streaming output is chosen when ciy is set or a stream s exists; this component
				// is the progress sink only when ciy is set. With neither, the archive file is
				// opened for read-write.
				if (ciy && s != null)
					Output = new StreamArchiveOutput(s, compressor, cib, this);
				else if (s != null)
					Output = new StreamArchiveOutput(s, compressor, cib, (IProgressSink)null);
				else if (ciy && file == null)
					Output = new StreamArchiveOutput((DataStream)null, compressor, cib, this);
				else if (ciy) {
					Output = new StreamArchiveOutput((DataStream)new FileChunkWriter(file), compressor, cib, this);
				}
				else
					Output = new FileArchiveOutput(new FileHandle(file, "rw"), compressor, cib);
				// Offset, auto-flush and comment are set before any entry is written, and Zip64 is
				// switched on for totals in cjb above 4,200,000,000, when forced, or for 65534 or
				// more entries.
				Output.WriteLong(GetStartingOffset());
				Output.SetAutoFlush(true);
				Output.WriteString(Comment);
				if (cjb > 4200000000L || forceZip64Format)
					Output.hf(true);
				if (cjk.Count >= 65534)
					Output.hf(true);
				// An archive password with streaming output raises error 106 unless
				// enableStreamingEncryption is true.
				if (!password.Equals("") && (ciy || s != null)) {
					if (enableStreamingEncryption == false)
						W(106, "Streaming not supported while encrypting zip files.");
				}
				if (GetCloseArchiveAfterCompress() == false)
					writeState = WriteStateOpen;
			}
			else base.F();
			// Only entries whose cjn flag is set are written, and the loop stops writing once cid
			// becomes true.
			for (int index = 0; index < cjk.Count; index++) {
				if (cjn[index] && !cid)
					WriteEntry(index, Output);
			}
			if (GetCloseArchiveAfterCompress() == true) {
				if (!cid)
					Output.hf();
				// A caller-supplied stream is finished only when cik is set; otherwise it is left
				// open for the caller.
				if (s == null || cik)
					Output.Finish();
				Output = null;
				writeState = WriteStateIdle;
			}
		}
		catch (System.Exception ex) {
			// After a failure the state returns to idle and the output is finished when Save owns
			// it, ignoring errors there. IO errors go to n, CertificateException is rethrown as
			// is, and any other type becomes error 700 naming it, e.g. "Unknown exception type
			// (ArgumentException): ...".
			writeState = WriteStateIdle;
			try {
				if ((s == null || cik) && Output != null) {
					Output.Finish();
				}
			}
			catch (System.Exception) { }
			cia = 0;
			if (ex is System.IO.IOException)
				n(ex);
			else if (ex is CertificateException)
				throw (CertificateException)ex;
			else {
				string typeName = ex.GetType().Name;
				string message = "Unknown exception type (" + typeName + "): " + CertificateException.T(ex);
				throw new CertificateException(700, message);
			}
		}
		cia = 0;
		// A cancelled save deletes the file at cjd, ignoring errors, and then resets the
		// component.
		if (cid) {
			try {
				new LocalFileUtil(cjd).d();
			}
			catch (System.Exception) { }
			Reset();
		}
	}

	private string GetEncodingName() {
		string encoding;
		// A non-empty cib always wins; otherwise IBM437 is used when the flag is set, and cib as
		// it is when not.
		if (!ByteStringHelper.AN(cib))
			encoding = cib;
		else if (useIbm437AsDefaultEncoding)
			encoding = "IBM437";
		else
			encoding = cib;
		return encoding;
	}

	/// <summary>
	/// Rebuilds cjk from the reader's headers in order, so entry index i matches header i; both
	/// name values pass JG or p and then the same character replacement.
	/// </summary>
	private void LoadEntries(ArchiveReader reader) {
		cjk.Clear();
		for (int index = 0; index < reader.cxh; index++) {
			EntryWriter header = reader.O(index);
			CreateEntry();
			((ZipEntry)cjk.e(index)).W(DateTimeConverter.C(header.RN()));
			((ZipEntry)cjk[index]).d(JG(header.p()).Replace((char)160, (char)225));
			((ZipEntry)cjk[index]).n(p(header.p()).Replace((char)160, (char)225));
			((ZipEntry)cjk[index]).V(header.d());
			((ZipEntry)cjk[index]).H(header.L());
			((ZipEntry)cjk[index]).I(header.Rw());
			((ZipEntry)cjk[index]).S(header.Rq());
			((ZipEntry)cjk[index]).fE(password);
			((ZipEntry)cjk[index]).ff(header.S());
			((ZipEntry)cjk[index]).A(header.I());
			((ZipEntry)cjk[index]).p(header.Rp() ? header.RY() : 0);
			((ZipEntry)cjk[index]).M(true);
		}
		Comment = reader.cxf;
		entriesLoaded = true;
	}

	public override void Open() {
		// Opening while busy raises error 125; any failure later clears the entries, calls j() and
		// passes the exception to n.
		if (p())
			W(125, "Component is busy.");
		cia = 1;
		try {
			if (Reader != null)
				DisposeReader();
			if (base.G != null)
				Reader = new ArchiveReader(base.G, GetEncodingName(), cip, ignoreVersion);
			else if (archiveBytes == null || archiveBytes.Length == 0)
			{
				if (cjd.Equals(""))
					W(119, "A valid archive filename must be specified.");
				Reader = new ArchiveReader(cjd, GetEncodingName(), cip, ignoreVersion);
			}
			else
				Reader = new ArchiveReader(archiveBytes, GetEncodingName(), cip, ignoreVersion);
			Reader.W(usePlatformCompressionApi);
			LoadEntries(Reader);
			// U() runs after loading, so later reads go through WriteCentralDirectory or
			// TestEntry, which call Reader.C() again.
			Reader.U();
		}
		catch (System.Exception ex) {
			cjk.Clear();
			j();
			n(ex);
		}
	}

	/// <summary>
	/// Only a non-empty per-entry password is applied to Reader; otherwise the reader keeps its
	/// current password.
	/// </summary>
	protected internal override void WriteEntryName(int index) {
		string entryPassword = ((ZipEntry)cjk[index]).R();
		if (!entryPassword.Equals("")) {
			Reader.C(EncodePassword(entryPassword));
		}
	}

	protected internal override void WriteCentralDirectory() {
		Reader.C();
	}

	protected internal override void CloseReader() {
		Reader.U();
	}

	protected internal void DisposeReader() {
		if (Reader != null)
			Reader.d();
	}

	protected internal override void ExtractEntry(int index) {
		try {
			EntryWriter header = Reader.O(index);
			// Directory entries are created under cjg only when the name is non-empty, cin is true
			// and AL() is null; a failed create raises error 113.
			if ((header.Rw() & 16) != 0) {
				if (((ZipEntry)cjk[index]).j().Length > 0 && cin && ((ZipEntry)cjk[index]).AL() == null) {
					string path = cjg + ((ZipEntry)cjk[index]).j();
					if (!new LocalFileUtil(path).T()) {
						bool created = new LocalFileUtil(path).z();
						if (created == false)
							W(113, "Failed to create necessary directories.");
					}
				}
			}
			else {
				// After a successful extraction to disk, not cancelled and with cin set, O applies
				// the stored attributes to the written file.
				bool extracted = C(((ZipEntry)cjk[index]).j(), ((ZipEntry)cjk[index]).W(), Reader.B(index), Reader.O(index).RN(), index, ((ZipEntry)cjk[index]).AL());
				if ((((ZipEntry)cjk[index]).AL() == null) && extracted == true && cid == false && cin == true && (!((ZipEntry)cjk[index]).j().Equals(""))) {
					O(new LocalFileUtil(cjg + ((ZipEntry)cjk[index]).j()), ((ZipEntry)cjk[index]).n());
				}
			}
		}
		catch (System.IO.IOException ex) {
			n(ex);
		}
		catch (CertificateException error) {
			// Error 105 asks the event handler for a password; an empty reply rethrows, otherwise
			// the password is stored and the extraction retried, which repeats as long as the
			// handler keeps supplying passwords and 105 recurs.
			if (error.e() == 105) {
				string[] passwordArgs = new string[1] { "" };
				NotifyEntryEvent(index, passwordArgs);
				if (passwordArgs[0].Length == 0)
					throw error;
				((ZipEntry)cjk[index]).fE(passwordArgs[0]);
				WriteEntryName(index);
				ExtractEntry(index);
			}
			else
				throw error;
		}
	}

	protected internal override void ReleaseReader() {
		if (Reader != null)
			DisposeReader();
	}

	/// <summary>
	/// Compression method, sizes, block size, closeArchiveAfterCompress, ignoreVersion and the
	/// remaining flags keep their values across a Reset.
	/// </summary>
	public override void Reset() {
		base.Reset();
		SetPassword("");
		SetComment("");
		SetMarkedAsText(false);
		startingOffset = 0;
		entriesLoaded = false;
		usePlatformCompressionApi = false;
		forceZip64Format = false;
		enableDeleteFileEvents = false;
		writeState = WriteStateIdle;
	}

	/// <summary>
	/// A negative index tests every entry. Otherwise only that entry is tested. An entry is valid
	/// when its data stream opens; an error outside the open also gives false.
	/// </summary>
	public bool TestEntry(int index) {
		// Opens the archive first when no entries are loaded, then walks Reader.cxd rather than
		// cjk and opens only headers where S() is true; the first failure stops the loop, and
		// Reader.U() runs in every case.
		bool valid = true;
		if (entriesLoaded == false)
			Open();
		try {
			Reader.C();
			for (int current = 0; current < Reader.cxd.Length; current++) {
				if (!(index < 0 || index == current))
					continue;
				EntryWriter header = Reader.cxd[current];
				WriteEntryName(current);
				if (header.S()) {
					DataStream stream = null;
					try {
						stream = Reader.B(current);
					}
					catch (System.Exception) {
						valid = false;
						break;
					}
					finally {
						if (stream != null) {
							try {
								stream.lf();
							}
							catch (System.Exception) {}
						}
					}
				}
			}
		}
		catch (System.Exception) {
			valid = false;
		}
		finally {
			try {
				Reader.U();
			}
			catch (System.Exception) {}
		}
		bool result = valid;
		return result;
	}
	/// <summary>
	/// args is in and out: a handler may overwrite args[0], which WriteEntry and ExtractEntry read
	/// back.
	/// </summary>
	public void NotifyEntryEvent(int index, string[] args) {
		if (cip != null && cip is IEventHandler)
			((IEventHandler)cip).s(index, args);
	}
	/// <summary>
	/// The two values writeState takes.
	/// </summary>
	static int WriteStateIdle = 0, WriteStateOpen = 1;
}
/// <summary>
/// Keeps the manifest text in its own field and puts the META-INF directory and manifest entries at
/// the front of cjk before the base Save runs.
/// </summary>
sealed class ManifestZipWriter : ZipWriter {
		/// <summary>
		/// These four bytes go into the extra field of the META-INF/ directory entry written by
		/// WriteEntry.
		/// </summary>
		private void InitDirectoryExtra() {
			directoryExtra = new byte[4];
			directoryExtra[0] = (byte)0xfe;
			directoryExtra[1] = (byte)0xca;
			directoryExtra[2] = (byte)0;
			directoryExtra[3] = (byte)0;
		}
	private byte[] directoryExtra;
	/// <summary>
	/// Set by Save and cleared by WriteEntry after its first use, so each special entry is written
	/// this way at most once per Save.
	/// </summary>
	private bool writeDirectoryEntry;
	private bool writeDefaultManifest;
	/// <summary>
	/// Filled by Open from an existing manifest entry or by SetManifestComment; when non-empty Save
	/// copies it into the manifest entry.
	/// </summary>
	string manifest = "";
	public ManifestZipWriter(object handler, object owner): base(handler, owner) {
		InitDirectoryExtra();
		// Reset repeats this call so the setting survives a reset.
		d("UTF-8");
		if (handler is ZipEventHandler)
			cip = (ZipEventHandler)handler;
	}

	private byte[] GetDefaultManifest() {
		// The default manifest is a version line followed by an empty line.
		string text = "Manifest-Version: 1.0" + "\n\n";
		byte[] data = ByteStringHelper.AJ(text);
		return data;
	}
	/// <summary>
	/// Hides the base boolean getter: calls through this type return the manifest text, while calls
	/// through ZipWriter still return the flag.
	/// </summary>
	public new string GetMarkedAsText() {
		string value = manifest;
		return value;
	}
	public void SetManifestComment(string value) {
		// Refused with error 125 while Save runs, i.e. while cia is 2.
		if (cia == 2)
			W(125, "Component is busy.");
		manifest = JG(value);
	}
	protected internal override void CreateEntry() {
		cjk.Add(new ManifestEntry());
	}
	public override void Save() {
		if (p())
			W(125, "Component is busy.");
		int directoryIndex = -1, manifestIndex = -1;
		// Names match in upper case with or without a leading slash, and the search stops once
		// both entries are found.
		for (int index = 0; index < cjk.Count && (directoryIndex == -1 || manifestIndex == -1); index++) {
			string name = ((ManifestEntry)cjk[index]).W();
			if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/"))
				directoryIndex = index;
			else if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/"))
				directoryIndex = index;
			else if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
				manifestIndex = index;
		}
		// The manifest is inserted first so that a directory inserted afterwards lands before it;
		// e.g. [a.txt] becomes [META-INF/, META-INF/MANIFEST.MF, a.txt], and manifestIndex moves
		// from 0 to 1.
		if (manifestIndex == -1) {
			cjk.Insert(0, new ManifestEntry());
			((ManifestEntry)cjk[0]).d("META-INF/MANIFEST.MF");
			((ManifestEntry)cjk[0]).n(manifest);
			((ManifestEntry)cjk[0]).I(32);
			((ManifestEntry)cjk[0]).S("");
			manifestIndex = 0;
		}
		if (directoryIndex == -1) {
			cjk.Insert(0, new ManifestEntry());
			((ManifestEntry)cjk[0]).d("META-INF/");
			((ManifestEntry)cjk[0]).n("");
			((ManifestEntry)cjk[0]).I(16);
			((ManifestEntry)cjk[0]).S("");
			manifestIndex++;
		}
		if (!manifest.Equals(""))
			((ManifestEntry)cjk[manifestIndex]).n(manifest);
		writeDirectoryEntry = true;
		// A manifest entry whose j() is empty is written from GetDefaultManifest instead of
		// through the base path.
		writeDefaultManifest = ((ManifestEntry)cjk[manifestIndex]).j().Equals("");
		base.Save();
	}
	public override void Open() {
		// Takes the manifest text from the first entry named META-INF/MANIFEST.MF, with or without
		// a leading slash; it stays empty when none exists.
		base.Open();
		manifest = "";
		for (int index = 0; index < cjk.Count; index++) {
			string name = ((ManifestEntry)cjk[index]).W().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
				manifest = ((ManifestEntry)cjk[index]).j();
				break;
			}
		}
	}
	protected internal override void WriteEntry(int index, IArchiveOutput output) {
		string name = ((ManifestEntry)cjk[index]).W().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		// Only names equal to META-INF/ or META-INF/MANIFEST.MF without a leading slash are
		// written here; anything else, including slash-prefixed names, goes to the base
		// WriteEntry.
		if (writeDirectoryEntry) {
			if (name.Equals("META-INF/")) {
				bool[] skip = new bool[1] { false };
				M(index, skip);
				writeDirectoryEntry = false;
				// The directory entry gets the extra bytes, method 8 and attribute 16, and is
				// closed with hc() without any data.
				EntryWriter entry = new EntryWriter("META-INF/");
				entry.GA(directoryExtra);
				entry.A(8);
				entry.Rj();
				entry.Ge(16);
				output.SetTarget(entry);
				output.hc();
				R(index);
				return;
			}
		}
		if (writeDefaultManifest) {
			if (name.Equals("META-INF/MANIFEST.MF")) {
				bool[] skip = new bool[1] { false };
				M(index, skip);
				writeDefaultManifest = false;
				EntryWriter entry = new EntryWriter("META-INF/MANIFEST.MF");
				entry.A(8);
				entry.Rj();
				output.SetTarget(entry);
				byte[] data = GetDefaultManifest();
				output.Write(data, 0, data.Length);
				output.hc();
				R(index);
				return;
			}
		}
		base.WriteEntry(index, output);
	}
	/// <summary>
	/// For the manifest entry, when manifest text is set and no cancel is pending, the text is
	/// passed where the base passes the entry's W() value; IO errors go to n and other entries use
	/// the base extraction.
	/// </summary>
	protected internal override void ExtractEntry(int index) {
		string name = ((ManifestEntry)cjk[index]).W().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !(manifest.Equals("") || cid)) {
			try {
				string path = ((ManifestEntry)cjk[index]).j();
				C(path, manifest, Reader.B(index), Reader.O(index).RN(), index, ((ManifestEntry)cjk[index]).AL());
			}
			catch (System.IO.IOException ex) {
				n(ex);
			}
		}
		else
			base.ExtractEntry(index);
	}
	public override void Reset() {
		// SetManifestComment raises error 125 when cia is 2, so a Reset during Save fails at this
		// call.
		base.Reset();
		SetManifestComment("");
		d("UTF-8");
	}
}
/// <summary>
/// Adds no members; CreateEntry and Save create it so that the casts to ManifestEntry in this
/// writer hold.
/// </summary>
sealed class ManifestEntry : ZipEntry {
	public ManifestEntry(): base() { }
}
}
