/*
 * Reads and writes tar archives. ReadEntries walks the 512-byte header blocks using ReadHeader and
 * NextHeaderOffset, and keeps each TarHeader in Entries with a matching TarEntry in the list a.
 * ExtractEntry later reads an entry's data from the offset recorded in its header. WriteArchive
 * goes the other way: BuildHeader packs each header, the entry data follows, padded to a 512-byte
 * boundary, and extraNullBytes zeros close the archive. When writeToStream or useBzip2 is set,
 * writing goes through an adapter or BlockWriter, and reading first unpacks into a temporary file
 * that is tracked in tempFiles.
 */
namespace BigQueryConnector {
	using System;
	using System.IO;
	using System.Collections;
	internal class TarArchive : ArchiveBase, IProgressSink, IArchiveCallback, IArchiveHandler {
		internal ArchiveStream ArchiveStream;
		internal EntryList Entries;

		/// <summary>
		/// Set to 0 by the constructor. ExtractEntry passes whether it is zero along with its
		/// symlink report.
		/// </summary>
		private int symlinkAction;
		private bool writeToStream = false;
		private bool useBzip2 = false;
		/// <summary>
		/// Passed to BlockWriter when useBzip2 is set; the default is 9.
		/// </summary>
		private int blockSize = 9;
		/// <summary>
		/// PrepareOpen sets this when writeToStream or useBzip2 is on, and OpenArchiveStream then
		/// returns without reopening anything. ReleaseStream clears it in its else branch.
		/// </summary>
		private bool keepStreamOpen = false;
		private bool setPermissions = false;
		/// <summary>
		/// An empty value makes ReplaceInvalidChars return names unchanged.
		/// </summary>
		private string invalidCharReplacement = "";
		/// <summary>
		/// Path of the temporary file that ExtractToTemp fills. OpenArchiveStream and ReadEntries
		/// read from it instead of f whenever writeToStream or useBzip2 is set.
		/// </summary>
		internal string tempArchivePath = "";
		private string tempPath = "";
		/// <summary>
		/// Set by PrepareOpen's file branch. ReleaseStream checks it together with keepStreamOpen
		/// to decide whether to call J() again.
		/// </summary>
		private bool streamClosed = false;
		/// <summary>
		/// The y() value of the archive file, captured by PrepareOpen. OpenArchiveStream re-reads
		/// the entries only when the file's current y() differs from it. ReleaseStream resets it to
		/// 0.
		/// </summary>
		private long archiveStamp = 0;

		/// <summary>
		/// Number of null bytes written at the end of the archive.
		/// </summary>
		private int extraNullBytes = 1024;
		/// <summary>
		/// Every file made by CreateTempFile is added here. DeleteTempFiles calls b() on each one
		/// and then empties the list.
		/// </summary>
		private ArrayList tempFiles = new ArrayList();
		/// <summary>
		/// The progress callbacks store ArchiveException here instead of throwing it. ExtractToTemp
		/// clears it before unpacking and rethrows it afterwards.
		/// </summary>
		internal ArchiveException lastError = null;
		/// <summary>
		/// Set only while ExtractToTemp runs, so that ReleaseWriters can reach the active writer;
		/// gzipWriter works the same way.
		/// </summary>
		internal TarWriter tarWriter = null;
		internal GzipWriter gzipWriter = null;

		/// <summary>
		/// The options are kept only when they are an ArchiveOptions; any other object leaves x as
		/// it was.
		/// </summary>
		public TarArchive(object options, object owner) : base(owner) {
			if (options is ArchiveOptions) {
				this.x = (ArchiveOptions) options;
			}
			this.d = true;
			this.symlinkAction = 0;
		}

		/// <summary>
		/// An exception from jBo is swallowed so that the registered temp files are still removed.
		/// </summary>
		public override void DeleteTempFiles(bool force) {
			try {
				this.jBo("");
			} catch (Exception) {
			}
			foreach (ArchivePath tempFile in this.tempFiles) {
				tempFile.b();
			}
			this.tempFiles.Clear();
		}

		public void WriteBuffer(byte[] buffer, int offset, int count) {
			base.O(buffer, count, ((TarArchiveCore) this).f, this.kqg);
		}

		/// <summary>
		/// Collects values from ArchiveStream.D() until a zero, a negative value, or 100 bytes,
		/// which is the size of the tar name field. A full 100-byte name with no terminator ends
		/// without error; only a final value of -1 throws.
		/// </summary>
		private string ReadCString() {
			ByteBuilder buffer = new ByteBuilder();
			int value = 0;
			int count = 0;
			while (count < 100 && (value = this.ArchiveStream.D()) > 0) {
				buffer.t((byte) (value & 0xFF));
				count++;
			}
			if (value == -1) {
				throw new IOException("Expected null character not found.");
			}
			return this.DecodeName(buffer.Q());
		}

		/// <summary>
		/// Accumulates the octal digits '0'–'7' and skips spaces and NULs wherever they appear. Any
		/// other byte throws code 103, with the entry start and field offset in the message.
		/// Example: "0000644 " gives 6*64+4*8+4 = 420.
		/// </summary>
		private long ParseOctal(long entryStart, long offset, int length) {
			long result = 0;
			this.ArchiveStream.O(entryStart + offset);
			for (int i = 0; i < length; i++) {
				byte digit = (byte) this.ArchiveStream.D();
				if ((digit >= 48) && (digit <= 55)) {
					result = (result * 8) + (digit - 48);
				} else if ((digit != 32) && (digit != 0)) {
					object[] parts = new object[4];
					parts[0] = "A numeric field in the header contains non-numeric data. The file entry starts at pos:";
					parts[1] = entryStart;
					parts[2] = ", off=";
					parts[3] = offset;
					throw new ArchiveException(103, string.Concat(parts));
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the digits by repeated division by 8, prepending each remainder. Example: 420
		/// gives 420%8=4, 52%8=4, 6, which reads as "644".
		/// </summary>
		private string ToOctalString(long value) {
			if (value == 0L) {
				return "0";
			}
			string digits = "";
			while (value != 0L) {
				long quotient = value / 8;
				digits = string.Concat(value - (quotient * 8), digits);
				value = quotient;
			}
			return digits;
		}

		/// <summary>
		/// Skips the 512-byte header plus the data, rounded up to a whole block. Example: offset 0
		/// with size 700 gives 1212; 1212%512=188, so the next header is at 1212+324 = 1536.
		/// Returns -1 when the result is not below ArchiveStream.G(). With size 0 it simply
		/// advances one block.
		/// </summary>
		private long NextHeaderOffset(long offset, long size) {
			long next = offset + 512 + size;
			long remainder = next % 512;
			if (remainder != 0L) {
				next = next + (512 - remainder);
			}
			if (next < this.ArchiveStream.G()) {
				return next;
			}
			return -1L;
		}

		/// <summary>
		/// Fills the field with spaces, puts '0' three bytes from the end and a NUL last. With
		/// length 8 this writes the octal zero used for the fields at 108 and 116.
		/// </summary>
		private byte[] CreateIdField(int length) {
			byte[] field = new byte[length];
			for (int i = 0; i < length; i++) {
				field[i] = 32;
			}
			field[length - 3] = 48;
			field[length - 1] = 0;
			return field;
		}

		/// <summary>
		/// Right-aligns the octal digits before a trailing space, with spaces in front. Example:
		/// 420 with length 12 gives eight spaces, "644", then a space. At most length-1 digits fit;
		/// for 12 bytes that is 11 digits, so values from 8^11 = 0x200000000 upward throw. That is
		/// why BuildHeader switches to base-256 at that bound.
		/// </summary>
		private byte[] FormatOctalField(long value, int length) {
			byte[] field = new byte[length];
			for (int i = 0; i < length - 1; i++) {
				field[i] = 32;
			}
			field[length - 1] = 32;
			string digits = this.ToOctalString(value);
			if (digits.Length > (length - 1)) {
				throw new IOException("Value too large");
			}
			ArrayUtil.t(TextUtil.Bz(digits), 0, field, (length - 1) - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Writes up to six octal digits ending at byte 5, then a NUL and a space. Example: 1234 is
		/// octal 2322, giving "  2322", NUL, space. More than six digits throws.
		/// </summary>
		private byte[] FormatChecksum(long checksum) {
			byte[] field = new byte[8];
			for (int i = 0; i < 8; i++) {
				field[i] = 32;
			}
			field[6] = 0;
			string digits = this.ToOctalString(checksum);
			if (digits.Length > 6) {
				throw new IOException("Checksum too large");
			}
			ArrayUtil.t(TextUtil.Bz(digits), 0, field, 6 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Called while the checksum field at 148 is still zero. The tar standard counts that field
		/// as eight spaces (8*32 = 256), hence the added 0x100.
		/// </summary>
		internal long ComputeChecksum(byte[] block) {
			long sum = 0;
			for (int i = 0; i < block.Length; i++) {
				sum += (block[i] & 0xFF);
			}
			return sum + 0x100;
		}

		/// <summary>
		/// Writes the marker 0x80, three zero bytes, then the value big-endian in bytes 4–11.
		/// IsBase256Field and ReadBase256 expect exactly this layout. Example: 0x200000000 puts
		/// 0x02 in byte 7 and zeros everywhere else.
		/// </summary>
		private byte[] EncodeBase256(long value) {
			byte[] field = new byte[12];
			field[0] = 0x80;
			field[1] = field[2] = field[3] = 0;
			for (int i = 0; i < 8; i++) {
				field[11 - i] = (byte) (value & 0xFF);
				value >>= 8;
			}
			return field;
		}

		/// <summary>
		/// Whether TextUtil.yl(H) holds decides the encoder; DecodeName makes the same choice when
		/// reading.
		/// </summary>
		private byte[] EncodeName(string name) {
			byte[] bytes = TextUtil.yl(this.H) ? TextUtil.Bz(name) : TextUtil.ch(name, this.H);
			return bytes;
		}

		/// <summary>
		/// Starts from a zeroed block. Names are limited to 99 bytes so that a zero byte still ends
		/// the 100-byte name field. The checksum is computed last because it covers every other
		/// byte of the block.
		/// </summary>
		private byte[] BuildHeader(TarHeader header) {
			byte[] block = new byte[512];
			for (int i = 0; i < 512; i++) {
				block[i] = 0;
			}
			byte[] name = this.EncodeName(header.G);
			if (name.Length > 99) {
				base.X(103, "Compressed name of file is too long for tar header.");
			}
			ArrayUtil.t(name, 0, block, 0, name.Length);
			ArrayUtil.t(header.h, 0, block, 100, 8);
			ArrayUtil.t(this.CreateIdField(8), 0, block, 108, 8);
			ArrayUtil.t(this.CreateIdField(8), 0, block, 116, 8);
			// Values below 8^11 fit the 11 octal digits FormatOctalField allows; larger ones use
			// base-256.
			if (header.y < 0x200000000L) {
				ArrayUtil.t(this.FormatOctalField(header.y, 12), 0, block, 124, 12);
			} else {
				ArrayUtil.t(this.EncodeBase256(header.y), 0, block, 124, 12);
			}
			long seconds = header.I / 1000;
			if (seconds < 0x200000000L) {
				ArrayUtil.t(this.FormatOctalField(seconds, 12), 0, block, 136, 12);
			} else {
				ArrayUtil.t(this.EncodeBase256(seconds), 0, block, 136, 12);
			}
			// Tar type flags are written at 156: '2' for a symlink, '1' for a hardlink, '5' when x
			// is set. Link targets go at 157 under the same 99-byte limit. A symlink takes
			// precedence over a hardlink.
			if (!header.E.Equals("")) {
				block[156] = (byte) '2';
				byte[] symlink = this.EncodeName(header.E);
				if (symlink.Length > 99) {
					base.X(103, "SymLink name of file is too long for tar header.");
				}
				ArrayUtil.t(symlink, 0, block, 157, symlink.Length);
			} else if (!header.n.Equals("")) {
				block[156] = (byte) '1';
				byte[] hardlink = this.EncodeName(header.n);
				if (hardlink.Length > 99) {
					base.X(103, "HardLink name of file is too long for tar header.");
				}
				ArrayUtil.t(hardlink, 0, block, 157, hardlink.Length);
			} else if (header.x) {
				block[156] = (byte) '5';
			}
			long checksum = this.ComputeChecksum(block);
			ArrayUtil.t(this.FormatChecksum(checksum), 0, block, 148, 8);
			return block;
		}

		public override EntryList GetEntryList() {
			EntryList list = this.a;
			return list;
		}

		/// <summary>
		/// With writeToStream or useBzip2 set, it only sets keepStreamOpen. Otherwise, when B is
		/// null, it calls J() on the stream, sets streamClosed and records archiveStamp from the
		/// archive file.
		/// </summary>
		protected internal override void PrepareOpen() {
			if (this.writeToStream || this.useBzip2) {
				this.keepStreamOpen = true;
			} else if (this.B == null) {
				this.ArchiveStream.J();
				this.streamClosed = true;
				this.archiveStamp = new ArchivePath(((TarArchiveCore) this).f).y();
			}
		}

		/// <summary>
		/// When PrepareOpen's file branch already ran, this only clears streamClosed. In every
		/// other case it calls J() and clears keepStreamOpen. archiveStamp is always reset, so the
		/// next OpenArchiveStream compares against 0.
		/// </summary>
		protected internal void ReleaseStream() {
			if (this.streamClosed && !this.keepStreamOpen) {
				this.streamClosed = false;
			} else {
				this.ArchiveStream.J();
				this.keepStreamOpen = false;
			}
			this.archiveStamp = 0;
		}

		/// <summary>
		/// Reuses the stream when keepStreamOpen is set, and moves to position 0 when a plain
		/// archive comes from B. Otherwise it opens the temp file or f. The entries are reread only
		/// when kpw is not 1 and the file's y() differs from archiveStamp. If that reread throws an
		/// IOException, J() is called before rethrowing.
		/// </summary>
		protected internal override void OpenArchiveStream() {
			this.streamClosed = false;
			if (this.keepStreamOpen) {
				return;
			}
			if (!this.writeToStream && !this.useBzip2 && this.B != null) {
				this.ArchiveStream.O(0);
			} else {
				ArchivePath file = new ArchivePath((this.writeToStream || this.useBzip2) ? this.tempArchivePath : ((TarArchiveCore) this).f);
				this.ArchiveStream = new ArchiveStream(file, "r");
				if ((this.kpw != 1) && (this.archiveStamp != file.y())) {
					try {
						this.ArchiveStream.J();
						this.ReadEntries();
					} catch (IOException ex) {
						this.ArchiveStream.J();
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Like SetUseBzip2Compression and SetBlockSize, this is refused with code 125 while the
		/// component reports busy.
		/// </summary>
		public void SetWriteToStream(bool value) {
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			this.writeToStream = value;
		}

		public bool GetUseBzip2Compression() {
			return this.useBzip2;
		}

		public void SetUseBzip2Compression(bool value) {
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			this.useBzip2 = value;
		}

		public int GetBlockSize() {
			return this.blockSize;
		}

		public void SetBlockSize(int value) {
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			this.blockSize = value;
		}

		public bool ArePermissionsSet() {
			return this.setPermissions;
		}

		/// <summary>
		/// A true value is rejected with code 131, so only false is ever stored.
		/// </summary>
		public void SetPermissionsEnabled(bool value) {
			if (value) {
				throw new ArchiveException(131, "Tar permissions not supported in .NET.");
			}
			this.setPermissions = value;
		}

		public string GetInvalidCharReplacement() {
			return this.invalidCharReplacement;
		}

		public void SetInvalidCharReplacement(string value) {
			this.invalidCharReplacement = value;
		}

		/// <summary>
		/// Entries with a symlink or hardlink target get a header only: size 0 and the current
		/// ArrayUtil.G() time. For other entries, E, W and m may set skip. W failing reports code
		/// 136 and always skips the entry.
		/// </summary>
		private void WriteEntry(int index, IArchiveStream output) {
			TarEntry entry = (TarEntry) this.a[index];
			string path = entry.t();
			TarHeader header = new TarHeader();
			header.G = base.v(entry.b());
			bool isRegular = entry.wX().Equals("") && entry.U().Equals("");
			if (!isRegular) {
				header.y = 0;
				header.I = ArrayUtil.G();
				header.E = entry.wX();
				header.n = entry.U();
				byte[] linkHeader = this.BuildHeader(header);
				if (output != null) {
					output.Zg(linkHeader);
				}
				if (this.kqf) {
					base.O(linkHeader, linkHeader.Length, ((TarArchiveCore) this).f, this.kqg);
				}
				return;
			}
			bool[] skip = new bool[1];
			skip[0] = this.E(path, index);
			if (!this.W(index)) {
				skip[0] = true;
				this.r("File has relative path outside the root folder.", 136, index, ((EntryPath) this.a[index]).b(), true);
			}
			this.m(index, skip);
			if (skip[0]) {
				return;
			}
			// The size comes from source.jjR() when a source stream is supplied, otherwise from
			// file.k(). When file.wO() holds, size is 0 and x is set, so BuildHeader writes type
			// '5' and no data follows.
			ArchivePath file = new ArchivePath(path);
			IArchiveStream source = entry.wF();
			byte[] mode = entry.wE();
			if (mode != null) {
				header.h = mode;
			}
			if (file.wO()) {
				header.y = 0;
				header.X();
				header.x = true;
				header.I = file.y();
			} else if (source != null) {
				header.y = source.jjR();
				header.I = TimeConverter.X(entry.m());
			} else {
				header.y = file.k();
				header.I = file.y();
			}
			// A negative time is clamped to 0 so the octal formatter never receives one.
			if (header.I < 0) {
				header.I = 0;
			}
			entry.y(header.y);
			entry.I(header.y);
			// Without a source stream the path must exist; a missing path throws code 111.
			bool exists = source != null ? true : file.m();
			if (!exists) {
				throw new ArchiveException(111, "File not found: " + path);
			}
			byte[] entryHeader = this.BuildHeader(header);
			if (output != null) {
				output.Zg(entryHeader);
			}
			if (!this.writeToStream && !this.useBzip2 && this.kqf) {
				base.O(entryHeader, entryHeader.Length, ((TarArchiveCore) this).f, this.kqg);
			}
			if (file.wO()) {
				return;
			}
			// Copies in chunks of TarArchiveCore.kqb until Sx returns -1 or the a flag is set,
			// counting bytes in kqg. base.O receives the bytes only for a plain tar with kqf set;
			// when kqf is clear it is called with null.
			byte[] buffer = new byte[TarArchiveCore.kqb];
			int read = 0;
			if (source == null) {
				source = new MemoryEntrySource(path);
			}
			int padding = 0;
			long total = 0;
			while ((read = source.Sx(buffer, 0, TarArchiveCore.kqb)) != -1 && !((TarArchiveCore) this).a) {
				this.kqg += read;
				if (!this.kqf) {
					base.O(null, 0, ((TarArchiveCore) this).f, this.kqg);
				} else if (!this.writeToStream && !this.useBzip2) {
					base.O(buffer, read, ((TarArchiveCore) this).f, this.kqg);
				}
				if (output != null) {
					output.SZ(buffer, 0, read);
				}
				total += read;
				padding = (int) (512 - (total % 512));
				this.VY(0);
			}
			source.jja();
			// Padding rounds the data to a whole block. Example: 700 bytes gives 512-188 = 324
			// zeros. An exact multiple such as 1024 gives 512, which is reset to 0. An empty
			// source never enters the loop, so padding stays 0.
			if (padding == 512) {
				padding = 0;
			}
			byte[] zeros = new byte[padding];
			for (int i = 0; i < padding; i++) {
				zeros[i] = 0;
			}
			if (output != null) {
				output.Zg(zeros);
			}
			if (!this.writeToStream && !this.useBzip2 && this.kqf) {
				base.O(zeros, padding, ((TarArchiveCore) this).f, this.kqg);
			}
			base.Q(index);
		}

		/// <summary>
		/// Examples, applied to the result of iW: "data.tar.gz" becomes "data.tar", "data.tgz"
		/// becomes "data.tar", "data.zip" becomes "data.zip.temp.tar", and an empty name becomes
		/// "temp.tar".
		/// </summary>
		private string GetTempTarName(string archiveName) {
			if (archiveName.Equals("")) {
				return "temp.tar";
			}
			archiveName = this.iW(archiveName);
			if (archiveName.EndsWith(".tar.gz", StringComparison.Ordinal)) {
				return TextUtil.CC(archiveName, 0, archiveName.Length - 3);
			}
			if (archiveName.EndsWith(".tgz", StringComparison.Ordinal)) {
				return TextUtil.CC(archiveName, 0, archiveName.Length - 4) + ".tar";
			}
			return archiveName + ".temp.tar";
		}

		/// <summary>
		/// kpw is 2 while writing and is reset in the finally block. The target is e when set;
		/// otherwise it is a FileEntrySource on f, or null when f is empty. Only entries whose kqj
		/// flag is true are written, and the loop stops once the a flag is set.
		/// </summary>
		public override void WriteArchive() {
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			IArchiveStream output = null;
			try {
				if (!this.jTn()) {
					return;
				}
				this.kpw = 2;
				IArchiveStream target;
				if (this.e != null) {
					target = this.e;
				} else {
					FileEntrySource fileTarget = (!((TarArchiveCore) this).f.Equals("")) ? (new FileEntrySource(((TarArchiveCore) this).f)) : null;
					target = fileTarget;
				}
				if (this.writeToStream) {
					TarWriterAdapter adapter = new TarWriterAdapter(target, this.H, this.kqf ? this : null);
					output = adapter;
					adapter.E(this.GetTempTarName(((TarArchiveCore) this).f));
					adapter.N(this.Q());
					adapter.h((this.e != null) ? this.kpx : true);
				} else if (this.useBzip2) {
					BlockWriter blockWriter = new BlockWriter(target, this.blockSize, this.kqf ? this : null);
					output = blockWriter;
					blockWriter.h((this.e != null) ? this.kpx : true);
				} else {
					output = target;
				}
				for (int i = 0; i < this.a.Count; i++) {
					if (this.kqj[i] && !((TarArchiveCore) this).a) {
						this.WriteEntry(i, output);
					}
				}
				if (this.extraNullBytes > 0) {
					byte[] trailer = new byte[this.extraNullBytes];
					for (int j = 0; j < this.extraNullBytes; j++) {
						trailer[j] = 0;
					}
					if (output != null) {
						output.SZ(trailer, 0, this.extraNullBytes);
					}
					if (!this.writeToStream && !this.useBzip2 && this.kqf) {
						base.O(trailer, this.extraNullBytes, this.c(), this.kqg);
					}
				}
				// jja() is called unless the target is e with kpx false in plain mode. The catch
				// block repeats this and ignores any second failure, so the first exception is
				// what reaches p.
				if ((this.writeToStream || this.useBzip2 || this.e == null || this.kpx) && output != null) {
					output.jja();
				}
			} catch (Exception ex) {
				try {
					if ((this.writeToStream || this.useBzip2 || this.e == null || this.kpx) && output != null) {
						output.jja();
					}
				} catch (Exception) {
				}
				this.p(ex);
			} finally {
				this.kpw = 0;
			}
			// When the a flag is set after writing, the file at f is passed to b() and jTg runs.
			if (((TarArchiveCore) this).a) {
				try {
					new ArchivePath(((TarArchiveCore) this).f).b();
				} catch (Exception) {
				}
				this.jTg();
			}
		}

		/// <summary>
		/// A failure from VY is stored in lastError rather than thrown, so the writer that calls
		/// back keeps running. NotifyProgressStep does the same.
		/// </summary>
		public void NotifyProgress(long position, int percent) {
			if (this.x != null) {
				this.x.TP(null, "", position, percent);
			}
			try {
				this.VY(0);
			} catch (ArchiveException ex) {
				this.lastError = ex;
			}
		}

		public void NotifyProgressStep(long position, int percent) {
			if (this.x != null) {
				this.x.TP(null, "", position, percent);
			}
			try {
				this.VY(0);
			} catch (ArchiveException ex) {
				this.lastError = ex;
			}
		}

		/// <summary>
		/// An empty temp path uses ArchivePath.O; otherwise ArchivePath.E places the file in that
		/// directory. Either way the file is registered for DeleteTempFiles.
		/// </summary>
		private ArchivePath CreateTempFile(string prefix, string suffix) {
			ArchivePath tempFile = null;
			if (TextUtil.yl(this.GetTempPath())) {
				tempFile = ArchivePath.O(prefix, suffix);
			} else {
				ArchivePath directory = new ArchivePath(this.GetTempPath());
				tempFile = ArchivePath.E(prefix, suffix, directory);
			}
			this.tempFiles.Add(tempFile);
			return tempFile;
		}

		protected internal override void AddNewEntry() {
			this.a.Add(new TarEntry());
		}

		/// <summary>
		/// Unpacks the input, B or a MemoryEntrySource over f, into tempArchivePath. The writer
		/// calls run in the order shown for each mode. With neither flag set, only the temp file is
		/// created. Any error the callbacks stored in lastError is thrown at the end.
		/// </summary>
		private void ExtractToTemp() {
			ArchivePath tempFile = this.CreateTempFile("tmp", ".tmp");
			this.tempArchivePath = tempFile.wR();
			this.lastError = null;
			IArchiveStream input = this.B;
			if (input == null) {
				input = new MemoryEntrySource(((TarArchiveCore) this).f);
			}
			if (this.writeToStream) {
				ArchiveWriterContext context = new ArchiveWriterContext(this);
				this.tarWriter = new TarWriter(context, this);
				this.tarWriter.jBT(input);
				this.tarWriter.b();
				this.tarWriter.X(this.tempArchivePath);
				this.tarWriter.m();
				this.tarWriter.jBo("");
				this.tarWriter = null;
			} else if (this.useBzip2) {
				GzipWriterContext context = new GzipWriterContext(this);
				this.gzipWriter = new GzipWriter(context, this);
				this.gzipWriter.jBT(input);
				this.gzipWriter.X();
				this.gzipWriter.f(this.tempArchivePath);
				this.gzipWriter.E();
				this.gzipWriter.jBo("");
				this.gzipWriter = null;
			}
			if (this.lastError != null) {
				throw this.lastError;
			}
		}

		/// <summary>
		/// Refused with code 125 while busy. f is cleared only after W(data) succeeds; an
		/// IOException goes to p.
		/// </summary>
		public void LoadFromBytes(byte[] data) {
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			try {
				base.X();
				base.G();
				this.W(data);
				((TarArchiveCore) this).f = "";
			} catch (IOException ex) {
				this.p(ex);
			}
		}

		public override void ReleaseWriters() {
			base.ReleaseWriters();
			if (this.tarWriter != null) {
				this.tarWriter.jTo();
			}
			if (this.gzipWriter != null) {
				this.gzipWriter.jTo();
			}
		}

		/// <summary>
		/// Picks its source in the same order as OpenArchiveStream: the unpacked temp file, then B,
		/// then f. An empty stream skips the loop.
		/// </summary>
		private void ReadEntries() {
			long offset = 0;
			string longName = null;
			TarHeader header;
			if (this.writeToStream || this.useBzip2) {
				this.ExtractToTemp();
				if (((TarArchiveCore) this).a) {
					return;
				}
				this.ArchiveStream = new ArchiveStream(this.tempArchivePath, "r");
			} else if (this.B != null) {
				this.ArchiveStream = new ArchiveStream(this.B);
			} else {
				this.ArchiveStream = new ArchiveStream(((TarArchiveCore) this).f, "r");
			}
			this.Entries = new EntryList();
			if (this.ArchiveStream.G() == 0) {
				offset = -1;
			}
			// A header that fails or has an empty name gets one retry at the next block; two
			// failures in a row end the scan. Read errors are reported with Entries.Count as the
			// entry index. A header with the e flag (type 'L') is not listed; its name replaces
			// the name of the next real header.
			while (offset != -1) {
				header = null;
				try {
					header = this.ReadHeader(offset);
				} catch (ArchiveException ex) {
					this.E(ex.O(), ex.E(), this.Entries.Count, "");
				}
				if (header == null && (offset = this.NextHeaderOffset(offset, 0)) != -1) {
					try {
						header = this.ReadHeader(offset);
					} catch (ArchiveException ex) {
						this.E(ex.O(), ex.E(), this.Entries.Count, "");
					}
				}
				if (header == null) {
					break;
				}
				if (header.e) {
					longName = header.G;
				} else {
					if (!TextUtil.yl(longName)) {
						header.G = longName;
						longName = null;
					}
					this.Entries.Add(header);
				}
				offset = this.NextHeaderOffset(offset, header.y);
			}
			// Rebuilds a so that a[i] always matches Entries[i]; ExtractEntry indexes both with
			// the same number. The header time is multiplied by 1000 here.
			this.a.Clear();
			for (int i = 0; i < this.Entries.Count; i++) {
				header = (TarHeader) this.Entries[i];
				this.a.Add(new TarEntry());
				((TarEntry) this.a.I(i)).b(TimeConverter.y(header.I * 1000));
				((TarEntry) this.a[i]).k(base.v(header.G));
				((TarEntry) this.a[i]).v(this.G(header.G));
				((TarEntry) this.a[i]).y(header.y);
				((TarEntry) this.a[i]).I(((TarEntry) this.a[i]).k());
				((TarEntry) this.a[i]).h(0);
				((TarEntry) this.a[i]).wE(header.h);
				((TarEntry) this.a[i]).wh(header.E);
				((TarEntry) this.a[i]).z(header.n);
			}
		}

		/// <summary>
		/// True only when the four bytes read are 0x80, 0, 0, 0, the marker EncodeBase256 writes;
		/// the checks stop at the first mismatch.
		/// </summary>
		private bool IsBase256Field(long position) {
			this.ArchiveStream.O(position);
			bool notBase256 = this.ArchiveStream.D() != 128 || ((byte) this.ArchiveStream.D()) != 0 || ((byte) this.ArchiveStream.D()) != 0 || ((byte) this.ArchiveStream.D()) != 0;
			return !notBase256;
		}

		/// <summary>
		/// Shifts in eight values big-endian. Example: 00 00 00 02 00 00 00 00 gives 0x200000000.
		/// </summary>
		private long ReadBase256(long position) {
			this.ArchiveStream.O(position);
			long value = 0;
			for (int i = 0; i < 8; i++) {
				value <<= 8;
				value |= this.ArchiveStream.D();
			}
			return value;
		}

		private string DecodeName(byte[] bytes) {
			string name = TextUtil.yl(this.H) ? TextUtil.BI(bytes) : TextUtil.cg(bytes, this.H);
			return name;
		}

		/// <summary>
		/// Replaces '*' and each of \ / : ? " &lt; &gt; | with the replacement. Example: "a:b*c"
		/// with "_" gives "a_b_c".
		/// </summary>
		private string ReplaceInvalidChars(string name) {
			if (TextUtil.yl(this.GetInvalidCharReplacement())) {
				return name;
			}
			name = name.Replace("*", this.GetInvalidCharReplacement());
			string invalidChars = "\\/:?\"<>|";
			for (int i = 0; i < invalidChars.Length; i++) {
				name = name.Replace(invalidChars[i].ToString(), this.GetInvalidCharReplacement());
			}
			return name;
		}

		/// <summary>
		/// C is where the data starts, right after the 512-byte header. An empty name returns null,
		/// which ReadEntries treats as a failed header. Size and time each use base-256 when the
		/// marker is present, and octal otherwise.
		/// </summary>
		private TarHeader ReadHeader(long offset) {
			this.ArchiveStream.O(offset);
			TarHeader header = new TarHeader();
			header.C = offset + 512;
			header.G = this.ReplaceInvalidChars(this.ReadCString());
			if (header.G.Equals("")) {
				return null;
			}
			if (this.IsBase256Field(offset + 124)) {
				header.y = this.ReadBase256(offset + 124 + 4);
			} else {
				header.y = this.ParseOctal(offset, 124, 12);
			}
			if (this.IsBase256Field(offset + 136)) {
				header.I = this.ReadBase256(offset + 136 + 4);
			} else {
				header.I = this.ParseOctal(offset, 136, 12);
			}
			header.K = this.ParseOctal(offset, 148, 8);
			this.ArchiveStream.O(offset + 156);
			byte type = this.ArchiveStream.v();
			// Type '2' reads a symlink target and '1' a hardlink target, both from 157 up to the
			// first zero byte; neither branch reads the mode field at 100.
			if (type == 50) {
				ByteBuilder link = new ByteBuilder();
				while ((type = this.ArchiveStream.v()) > 0) {
					link.k(type);
				}
				header.E = this.DecodeName(link.Q());
			} else if (type == 49) {
				ByteBuilder link = new ByteBuilder();
				while ((type = this.ArchiveStream.v()) > 0) {
					link.k(type);
				}
				header.n = this.DecodeName(link.Q());
			} else {
				header.x = (type == 53);
				header.e = (type == 76);

				this.ArchiveStream.O(offset + 100);
				if (this.ArchiveStream.f(header.h, 0, 8) < 8) {
					throw new ArchiveException(103, "Unable to read Tar headers.");
				}
				// For 'L', the data holds the long name. Its size must be between 1 and
				// int.MaxValue and fit within G()-C. The last byte is dropped, and the name is
				// used only if some bytes were read.
				if (type == 76) {
					if (header.y < 1 || header.y > int.MaxValue || header.y > this.ArchiveStream.G() - header.C) {
						throw new ArchiveException(103, "Unable to read Tar headers.");
					}
					this.ArchiveStream.O(header.C);
					byte[] nameBytes = new byte[(int) header.y - 1];
					int count = this.ArchiveStream.r(nameBytes);
					if (count > 0) {
						header.G = this.DecodeName(nameBytes);
					}
				}
			}
			return header;
		}

		/// <summary>
		/// Requires B or a non-empty f, and when using f the file must exist; failures report code
		/// 119. kpw is 1 while reading. On an IOException a is cleared and base.G() runs before p.
		/// </summary>
		public override void OpenArchive() {
			((TarArchiveCore) this).a = false;
			if (((TarArchiveCore) this).X()) {
				base.X(125, "Component is busy.");
			}
			if (!((this.B != null) || !((TarArchiveCore) this).f.Equals(""))) {
				base.X(119, "A valid archive filename must be specified.");
			}
			if (!((this.B != null) || new ArchivePath(((TarArchiveCore) this).f).m())) {
				base.X(119, "Archive does not exist. Please specify a valid archive filename.");
			}
			try {
				if (this.ArchiveStream != null) {
					this.ReleaseStream();
				}
				this.kpw = 1;
				((TarArchiveCore) this).a = false;
				this.ReadEntries();
				this.ReleaseStream();
			} catch (IOException ex) {
				this.a.Clear();
				base.G();
				this.p(ex);
			}
		}

		/// <summary>
		/// Names are matched by setting.r, and X() selects a read, which returns the value as a
		/// string, or a write, which returns "". Unmatched names go to the base class.
		/// </summary>
		protected internal override string ProcessSetting(SettingRequest setting) {
			string result;
			if (setting.r("setfilepermissions")) {
				if (setting.X()) {
					result = string.Concat(this.ArePermissionsSet());
				} else {
					this.SetPermissionsEnabled(setting.k());
					result = "";
				}
			} else if (setting.r("writetoprogressevent")) {
				if (setting.X()) {
					result = string.Concat(this.W());
				} else {
					((TarArchiveCore) this).r(setting.k());
					result = "";
				}
			} else if (setting.r("extranullbytes")) {
				if (setting.X()) {
					result = string.Concat(this.extraNullBytes);
				} else {
					this.extraNullBytes = setting.y();
					result = "";
				}
			} else if (setting.r("UseBzip2Compression")) {
				if (setting.X()) {
					result = string.Concat(this.GetUseBzip2Compression());
				} else {
					this.SetUseBzip2Compression(setting.k());
					result = "";
				}
			} else if (setting.r("BlockSize")) {
				if (setting.X()) {
					result = string.Concat(this.GetBlockSize());
				} else {
					this.SetBlockSize(setting.y());
					result = "";
				}
			} else if (setting.r("TempPath")) {
				if (setting.X()) {
					result = this.GetTempPath() ?? "";
				} else {
					this.SetTempPath(setting.b());
					result = "";
				}
			} else if (setting.r("SymlinkAction")) {
				if (setting.X()) {
					result = string.Concat(this.GetSymlinkAction());
				} else {
					this.SetSymlinkAction(setting.y());
					result = "";
				}
			} else if (setting.r("CompressionLevel")) {
				if (setting.X()) {
					result = string.Concat(this.Q());
				} else {
					this.jBd(setting.y());
					result = "";
				}
			} else if (setting.r("InvalidCharReplacement")) {
				if (setting.X()) {
					result = this.GetInvalidCharReplacement() ?? "";
				} else {
					this.SetInvalidCharReplacement(setting.b());
					result = "";
				}
			} else {
				result = base.ProcessSetting(setting);
			}
			return result;
		}

		/// <summary>
		/// Always throws code 131.
		/// </summary>
		private void ApplyPermissions(int index) {
			throw new ArchiveException(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>
		/// Relies on Entries and a having the same order. A directory is created under kqi, and
		/// code 113 is reported if wO() then fails. Symlinks report 134, passing whether
		/// symlinkAction is zero, and hardlinks report 135. Other entries stream y bytes from
		/// offset C, with the time multiplied by 1000.
		/// </summary>
		protected internal override void ExtractEntry(int index) {
			TarHeader header = (TarHeader) this.Entries[index];
			if (header.x) {
				string directoryPath = this.kqi + ((TarEntry) this.a[index]).t();
				ArchivePath directory = new ArchivePath(directoryPath);
				directory.wg();
				if (!directory.wO()) {
					base.X(113, "Failed to create necessary directories.");
				}
			} else if (header.E.Length > 0) {
				this.r("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.G, this.symlinkAction == 0);
			} else if (header.n.Length > 0) {
				this.E("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.G);
			} else {
				IArchiveStream source = new EntryStreamReader(this.ArchiveStream, header.C, header.y);
				this.p(((TarEntry) this.a[index]).t(), ((TarEntry) this.a[index]).b(), source, header.I * 1000, index, null);
			}
			if (this.setPermissions) {
				this.ApplyPermissions(index);
			}
		}

		/// <summary>
		/// Dropping Entries means ExtractEntry needs ReadEntries to run again before it can be
		/// used.
		/// </summary>
		protected internal override void CloseArchive() {
			if (this.ArchiveStream != null) {
				this.ReleaseStream();
			}
			this.Entries = null;
		}

		public string GetTempPath() {
			return this.tempPath;
		}

		public void SetTempPath(string path) {
			this.tempPath = path;
		}

		public void SetSymlinkAction(int action) {
			this.symlinkAction = action;
		}

		public int GetSymlinkAction() {
			return this.symlinkAction;
		}
	}
}
