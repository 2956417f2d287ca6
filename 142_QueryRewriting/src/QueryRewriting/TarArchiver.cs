/*
 * Reads and writes tar archives, either directly on the archive file or stream, or through a
 * temporary plain tar file when inMemory or useBzip2 is set. Open runs ReadHeaders, which walks
 * the 512-byte header blocks with ReadHeader and GetNextHeaderOffset and then builds one TarEntry
 * in jyt for each TarHeader in Headers. WriteEntries picks an output writer and calls WriteEntry
 * for each selected entry; WriteEntry builds headers with BuildHeader and the octal and binary
 * field helpers. The three stream flags coordinate PrepareForSave, CloseStream and
 * OpenStreamForRead, and temporary files live until Dispose.
 */
using System;
using System.Collections;
using System.IO;

namespace QueryRewriting
{
	/// <summary>A component that allows tar archives of files to be created and manipulated.</summary>
	internal class TarArchiver : ArchiveEngineBase, IArchiveListener, IArchiveEntryHandler, IArchiveProcessor
	{
		internal ArchiveInputStream InputStream;
		/// <summary>
		/// Holds the headers from the last ReadHeaders in the same order as jyt, so ExtractEntry
		/// can look up a header by entry index.
		/// </summary>
		internal ObjectList Headers;
		private int symlinkAction;
		private bool inMemory = false;
		private bool useBzip2 = false;
		private int blockSize = 9;
		/// <summary>
		/// compressedPrepared, streamClosed and savedTimestamp are set by PrepareForSave and read
		/// by CloseStream and OpenStreamForRead to decide whether the input stream must be released
		/// or reopened.
		/// </summary>
		private bool compressedPrepared = false;
		private bool filePermissions = false;
		private string invalidCharReplacement = "";
		internal string TempArchivePath = "";
		private string tempPath = "";
		private bool streamClosed = false;
		private long savedTimestamp = 0L;
		/// <summary>
		/// The default of 1024 zero bytes after the last entry equals two 512-byte blocks; a value
		/// of zero or less writes no trailer.
		/// </summary>
		private int extraNullBytes = 1024;
		/// <summary>
		/// Every file made by CreateTempFile is added here so that Dispose can call i() on it.
		/// </summary>
		private ArrayList tempFiles = new ArrayList();
		/// <summary>
		/// Keeps an InteropException caught in ReportWriteProgress or ReportReadProgress;
		/// DecompressToTemp clears it before its work and throws it afterwards.
		/// </summary>
		internal InteropException LastError = null;
		internal TarSaveWriter TarSaver = null;
		internal GzipSaveWriter GzipSaver = null;

		/// <summary>
		/// The listener is stored in u only when it implements IProgressSink; any other object is
		/// ignored. symlinkAction starts at 0, the value that ExtractEntry passes on as true.
		/// </summary>
		public TarArchiver(object listener, object owner) : base(owner)
		{
			if (listener is IProgressSink) {
				u = (IProgressSink)listener;
			}
			I = true;
			symlinkAction = 0;
		}

		/// <summary>
		/// Exceptions from EoY are swallowed so that the temporary files are still handled and the
		/// list is still cleared.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			try {
				EoY("");
			} catch (Exception) {
			}
			foreach (FileLocator file in tempFiles) {
				file.i();
			}
			tempFiles.Clear();
		}

		public void WriteBytes(byte[] buffer, int index, int count)
		{
			Q(buffer, count, Y, jyq);
		}

		/// <summary>
		/// 	<para>Reads a null terminated string of characters.</para>
		/// </summary>
		/// <returns> the characters that were read as a String.</returns>
		/// <exception cref="IOException">Returned if the stream ends before the null character.</exception>
		private string ReadNullTerminatedString()
		{
			ByteAccumulator buffer = new ByteAccumulator();
			int value = 0;
			int count = 0;
			// Stops after 100 bytes or at the first value that is not positive; only -1 raises the
			// IOException, so a zero ends the string normally.
			while (count < 100 && (value = InputStream.Q()) > 0) {
				buffer.i((byte)(value & 255));
				count++;
			}
			if (value == -1) {
				throw new IOException("Expected null character not found.");
			}
			return BytesToString(buffer.g());
		}

		/// <summary>
		/// 	<para>Reads an octal long integer of the given length from a header field.</para>
		/// </summary>
		private long ReadOctal(long start, long offset, int length)
		{
			long result = 0L;
			InputStream.T(start + offset);
			for (int index = 0; index < length; index++) {
				byte value = (byte)InputStream.Q();
				// Only ASCII '0' to '7' add a digit, and spaces and NULs are skipped. For example,
				// the bytes "0000644 \0" give 6*64+4*8+4 = 420.
				if (value >= 48 && value <= 55) {
					result = result * 8L + (value - 48);
				} else if (value != 32 && value != 0) {
					throw new InteropException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + start + ", off=" + offset);
				}
			}
			return result;
		}

		/// <summary>Converts the input value into an octal String.</summary>
		private string ToOctalString(long value)
		{
			if (value == 0L) {
				return "0";
			}
			string result = "";
			// Builds the digits from least to most significant; 420 gives remainders 4, 4 and 6,
			// so the result is "644". Negative input is not handled by this loop.
			while (value != 0L) {
				long next = value / 8L;
				result = (value - next * 8L) + result;
				value = next;
			}
			return result;
		}

		/// <summary>
		/// 	<para>Gets the starting position of the header for the next file entry in a Tar
		/// archive, using the offset of the header of the previous file entry, or -1 at the end.</para>
		/// </summary>
		private long GetNextHeaderOffset(long start, long size)
		{
			// Skips the 512-byte header plus the data rounded up to a whole block. For start 0 and
			// size 1000, end is 1512, remainder 488, and next is 1536. The result is -1 when next
			// is not below InputStream.g().
			long end = start + 512L + size;
			long remainder = end % 512L;
			long next;
			if (remainder == 0L) {
				next = end;
			} else {
				next = end + (512L - remainder);
			}
			return next < InputStream.g() ? next : -1L;
		}

		/// <summary>
		/// 	<para>Creates a space padded, null terminated field holding zero.</para>
		/// </summary>
		private byte[] CreateZeroField(int length)
		{
			byte[] field = new byte[length];
			for (int index = 0; index < length; index++) {
				field[index] = 32;
			}
			// For length 8 this gives five spaces, '0', a space and a NUL.
			field[length - 3] = 48;
			field[length - 1] = 0;
			return field;
		}

		/// <summary>
		/// 	<para>Formats a value as a space padded octal field.</para>
		/// </summary>
		private byte[] ToOctalField(long value, int length)
		{
			byte[] field = new byte[length];
			for (int index = 0; index < length - 1; index++) {
				field[index] = 32;
			}
			field[length - 1] = 32;
			string octal = ToOctalString(value);
			// A 12-byte field holds at most 11 octal digits, so the largest value is 8^11-1 =
			// 8589934591. Digits are right-aligned and end just before the final space; 420
			// becomes eight spaces, "644" and a space.
			if (octal.Length > length - 1) {
				throw new IOException("Value too large");
			}
			ArrayHelper.b(StringHelper2.iU(octal), 0, field, length - 1 - octal.Length, octal.Length);
			return field;
		}

		/// <summary>
		/// 	<para>Formats a checksum as an eight byte octal field.</para>
		/// </summary>
		private byte[] ToChecksumField(long value)
		{
			byte[] field = new byte[8];
			for (int index = 0; index < 8; index++) {
				field[index] = 32;
			}
			// The digits end at index 5, byte 6 is NUL and byte 7 stays a space, so at most six
			// octal digits fit.
			field[6] = 0;
			string octal = ToOctalString(value);
			if (octal.Length > 6) {
				throw new IOException("Checksum too large");
			}
			ArrayHelper.b(StringHelper2.iU(octal), 0, field, 6 - octal.Length, octal.Length);
			return field;
		}

		/// <summary>Computes the checksum for a tar entry header.</summary>
		/// <remarks>
		/// <para>Computes the checksum for a tar entry header. The checksum is
		/// computed by adding the unsigned byte values of each character, and
		/// adding 256.</para>
		/// </remarks>
		internal long ComputeChecksum(byte[] header)
		{
			long sum = 0L;
			for (int index = 0; index < header.Length; index++) {
				sum += header[index];
			}
			// BuildHeader calls this while the eight checksum bytes are still zero; adding 256
			// counts them as eight spaces (8*32), as the tar checksum rule requires.
			return sum + 256L;
		}

		/// <summary>Writes a twelve byte binary long integer field.</summary>
		private byte[] ToBinaryField(long value)
		{
			byte[] field = new byte[12];
			// The leading 128 and the three zero bytes mark the binary form that IsBinaryNumber
			// checks for; bytes 4 to 11 hold the low eight bytes of the value, most significant
			// first.
			field[0] = 128;
			field[1] = field[2] = field[3] = 0;
			for (int index = 0; index < 8; index++) {
				field[11 - index] = (byte)(value & 255L);
				value >>= 8;
			}
			return field;
		}

		/// <summary>Converts the string to a byte array.</summary>
		private byte[] ToBytes(string text)
		{
			// Uses the same jyf test as BytesToString, so names written here are read back with
			// the matching conversion.
			return StringHelper2.LL(jyf) ? StringHelper2.iU(text) : StringHelper2.RG(text, jyf);
		}

		/// <summary>
		/// <para>Copies the file's information into a header block.</para>
		/// </summary>
		/// <param name="header">The tar header containing the file's information.</param>
		/// <returns>byte[] a byte array containing the converted header information.</returns>
		private byte[] BuildHeader(TarHeader header)
		{
			byte[] block = new byte[512];
			byte[] name = ToBytes(header.t);
			// The limit is 99 so at least one zero byte stays between the name and the mode field
			// at offset 100.
			if (name.Length > 99) {
				R(103, "Compressed name of file is too long for tar header.");
			}
			ArrayHelper.b(name, 0, block, 0, name.Length);
			ArrayHelper.b(header.N, 0, block, 100, 8);
			ArrayHelper.b(CreateZeroField(8), 0, block, 108, 8);
			ArrayHelper.b(CreateZeroField(8), 0, block, 116, 8);
			// 8589934592 is 8^11, the first value that no longer fits ToOctalField's eleven
			// digits, so larger sizes use the binary form.
			if (header.y < 8589934592L) {
				ArrayHelper.b(ToOctalField(header.y, 12), 0, block, 124, 12);
			} else {
				ArrayHelper.b(ToBinaryField(header.y), 0, block, 124, 12);
			}
			// header.o is in milliseconds and the field stores seconds; ReadHeaders multiplies by
			// 1000 again.
			long seconds = header.o / 1000L;
			if (seconds < 8589934592L) {
				ArrayHelper.b(ToOctalField(seconds, 12), 0, block, 136, 12);
			} else {
				ArrayHelper.b(ToBinaryField(seconds), 0, block, 136, 12);
			}
			// The type byte at 156 is '2' for a symlink, '1' for a hard link and '5' for a
			// directory; a symlink name wins over a hard link name, and a regular file leaves the
			// byte zero.
			if (!header.A.Equals("")) {
				block[156] = 50;
				byte[] symLink = ToBytes(header.A);
				if (symLink.Length > 99) {
					R(103, "SymLink name of file is too long for tar header.");
				}
				ArrayHelper.b(symLink, 0, block, 157, symLink.Length);
			} else if (!header.f.Equals("")) {
				block[156] = 49;
				byte[] hardLink = ToBytes(header.f);
				if (hardLink.Length > 99) {
					R(103, "HardLink name of file is too long for tar header.");
				}
				ArrayHelper.b(hardLink, 0, block, 157, hardLink.Length);
			} else if (header.k) {
				block[156] = 53;
			}
			// The checksum must be computed last, after every other field is in place, while bytes
			// 148 to 155 are still zero.
			long checksum = ComputeChecksum(block);
			ArrayHelper.b(ToChecksumField(checksum), 0, block, 148, 8);
			return block;
		}

		/// <summary>Returns the file entry data.</summary>
		/// <returns>List containing file entries meta information.</returns>
		public override ObjectList GetEntries()
		{
			return jyt;
		}

		/// <summary>Releases the input stream before the archive is saved.</summary>
		protected internal override void PrepareForSave()
		{
			// In the inMemory and useBzip2 modes the stream is left alone and only
			// compressedPrepared is set. Otherwise, when r is null, the stream is released and the
			// value of FileLocator(Y).O() is kept so that OpenStreamForRead can tell whether the
			// file changed.
			if (inMemory || useBzip2) {
				compressedPrepared = true;
			} else if (((ArchiveComponent)this).r == null) {
				InputStream.R();
				streamClosed = true;
				savedTimestamp = new FileLocator(Y).O();
			}
		}

		/// <summary>Closes the input stream unless it was already released for saving.</summary>
		protected internal void CloseStream()
		{
			// When PrepareForSave already released the stream, only the flag is reset so that
			// InputStream.R() is not called a second time.
			if (streamClosed && !compressedPrepared) {
				streamClosed = false;
			} else {
				InputStream.R();
				compressedPrepared = false;
			}
			savedTimestamp = 0L;
		}

		/// <summary>Prepares the input stream for reading, rereading the headers if the archive changed.</summary>
		protected internal override void OpenStreamForRead()
		{
			streamClosed = false;
			// A prepared compressed archive keeps its current stream. A plain archive with r set
			// is moved back to offset 0, and any other case opens a new stream on the temporary
			// tar or on Y.
			if (compressedPrepared) {
				return;
			}
			if (!inMemory && !useBzip2 && ((ArchiveComponent)this).r != null) {
				InputStream.T(0L);
			} else {
				FileLocator file = new FileLocator(inMemory || useBzip2 ? TempArchivePath : Y);
				InputStream = new ArchiveInputStream(file, "r");
				// Headers are read again unless s is 1 (the value Open sets) or the
				// FileLocator.O() value matches savedTimestamp. On an IOException the stream gets
				// R() and the exception is rethrown.
				if (s != 1 && savedTimestamp != file.O()) {
					try {
						InputStream.R();
						ReadHeaders();
					} catch (IOException) {
						InputStream.R();
						throw;
					}
				}
			}
		}

		public void SetInMemory(bool value)
		{
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			inMemory = value;
		}

		public bool GetUseBzip2()
		{
			return useBzip2;
		}

		public void SetUseBzip2(bool value)
		{
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			useBzip2 = value;
		}

		/// <summary>Gets the block size used for compression.</summary>
		public int GetBlockSize()
		{
			return blockSize;
		}

		/// <summary>Sets the block size used for compression.</summary>
		public void SetBlockSize(int value)
		{
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			blockSize = value;
		}

		/// <summary>Gets whether file permissions should be created on Extract.</summary>
		public bool IsFilePermissionsEnabled()
		{
			return filePermissions;
		}

		/// <summary>Sets whether file permissions should be created on Extract.</summary>
		public void EnableFilePermissions(bool value)
		{
			// Passing true always throws, so this setter can only ever store false.
			if (value) {
				throw new InteropException(131, "Tar permissions not supported in .NET.");
			}
			filePermissions = value;
		}

		/// <summary>Gets the replacement for invalid chars.</summary>
		public string GetInvalidCharReplacement()
		{
			return invalidCharReplacement;
		}

		/// <summary>Sets the replacement for invalid chars.</summary>
		public void SetInvalidCharReplacement(string value)
		{
			invalidCharReplacement = value;
		}

		/// <summary>Writes the specified file entry to the archive.</summary>
		private void WriteEntry(int index, OutputStream output)
		{
			TarEntry entry = (TarEntry)jyt[index];
			string path = entry.A();
			TarHeader header = new TarHeader();
			header.t = ((ArchiveComponent)this).L(entry.S());
			// Symlink and hard-link entries get a header with size 0 and no data blocks, and the
			// method returns before the skip handling.
			if (!entry.rP().Equals("") || !entry.rD().Equals("")) {
				header.y = 0L;
				header.o = ArrayHelper.Etr();
				header.A = entry.rP();
				header.f = entry.rD();
				byte[] linkHeader = BuildHeader(header);
				if (output != null) {
					output.JC(linkHeader);
				}
				if (base.f) {
					Q(linkHeader, linkHeader.Length, Y, jyq);
				}
				return;
			}
			// The flag is wrapped in a one-element array so that O(index, skip) can change it. A
			// path outside the root folder forces a skip after h reports it.
			bool[] skip = new bool[] { L(path, index) };
			if (!base.S(index)) {
				skip[0] = true;
				h("File has relative path outside the root folder.", 136, index, ((ArchiveItemEntry)jyt[index]).S(), true);
			}
			O(index, skip);
			if (skip[0]) {
				return;
			}
			FileLocator file = new FileLocator(path);
			OutputStream source = entry.rm();
			byte[] mode = entry.rv();
			if (mode != null) {
				header.N = mode;
			}
			// The size comes from one of three places: zero with the directory flag for a
			// directory, the source stream for an entry with one, or the file itself otherwise.
			// Negative times are clamped to 0.
			if (file.GL()) {
				header.y = 0L;
				header.c();
				header.k = true;
				header.o = file.O();
			} else if (source != null) {
				header.y = source.EuV();
				header.o = DateTimeHelper.EtW(entry.v());
			} else {
				header.y = file.D();
				header.o = file.O();
			}
			if (header.o < 0L) {
				header.o = 0L;
			}
			entry.i(header.y);
			entry.uE(header.y);
			// This check runs after the size has been taken, so a missing file is only reported if
			// there is no source stream.
			if (source == null && !file.L()) {
				throw new InteropException(111, "File not found: " + path);
			}
			byte[] headerBytes = BuildHeader(header);
			if (output != null) {
				output.JC(headerBytes);
			}
			if (!inMemory && !useBzip2 && base.f) {
				Q(headerBytes, headerBytes.Length, Y, jyq);
			}
			// Directories end after the header, with no data or padding.
			if (file.GL()) {
				return;
			}
			byte[] buffer = new byte[ArchiveComponent.q];
			int read;
			if (source == null) {
				source = new StdInFileReader(path);
			}
			int padding = 0;
			long total = 0L;
			// The loop also ends early once jyg becomes true. jyq counts every byte read across
			// all entries, and in inMemory or useBzip2 mode the data goes only to output, not to
			// Q.
			while ((read = source.oE(buffer, 0, ArchiveComponent.q)) != -1 && !jyg) {
				jyq = jyq + read;
				if (!base.f) {
					Q((byte[])null, 0, Y, jyq);
				} else if (!inMemory && !useBzip2) {
					Q(buffer, read, Y, jyq);
				}
				if (output != null) {
					output.oq(buffer, 0, read);
				}
				total += read;
				// Padding fills the last data block: total 1000 leaves 1000 % 512 = 488, so 24
				// zero bytes follow. An exact multiple gives 512, which the check after the loop
				// resets to 0. If nothing was read, padding stays 0.
				padding = (int)(512L - total % 512L);
				lo(0);
			}
			source.Eux();
			if (padding == 512) {
				padding = 0;
			}
			byte[] zeros = new byte[padding];
			if (output != null) {
				output.JC(zeros);
			}
			if (!inMemory && !useBzip2 && base.f) {
				Q(zeros, padding, Y, jyq);
			}
			P(index);
		}

		private string GetTempTarName(string name)
		{
			// Examples: "" gives "temp.tar", "a.tar.gz" gives "a.tar", "a.tgz" gives "a.tar", and
			// "a.zip" gives "a.zip.temp.tar", all after KK has changed the name.
			if (name.Equals("")) {
				return "temp.tar";
			}
			name = this.KK(name);
			if (name.EndsWith(".tar.gz", StringComparison.Ordinal)) {
				return StringHelper2.rF(name, 0, name.Length - 3);
			}
			if (name.EndsWith(".tgz", StringComparison.Ordinal)) {
				return StringHelper2.rF(name, 0, name.Length - 4) + ".tar";
			}
			return name + ".temp.tar";
		}

		/// <summary>Writes the selected entries to the archive.</summary>
		public override void WriteEntries()
		{
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			OutputStream writer = null;
			try {
				try {
					if (!Eol()) {
						return;
					}
					s = 2;
					OutputStream target;
					// jyk takes priority over the file at Y. With neither, writer is null and
					// WriteEntry only passes the bytes to Q.
					if (jyk != null) {
						target = jyk;
					} else if (!Y.Equals("")) {
						target = new FileOutput(Y);
					} else {
						target = null;
					}
					// inMemory wraps the target in a Bzip2ArchiveWriter named after
					// GetTempTarName(Y), and useBzip2 wraps it in a CompressedArchiveWriter using
					// blockSize. The archiver itself is the listener only when base.f is set.
					if (inMemory) {
						TarArchiver listener = base.f ? this : null;
						Bzip2ArchiveWriter bzip2Writer = new Bzip2ArchiveWriter(target, jyf, (IArchiveListener)listener);
						writer = bzip2Writer;
						bzip2Writer.m(GetTempTarName(Y));
						bzip2Writer.h(w());
						bzip2Writer.b(jyk != null ? base.c : true);
					} else if (useBzip2) {
						TarArchiver listener = base.f ? this : null;
						CompressedArchiveWriter compressedWriter = new CompressedArchiveWriter(target, blockSize, listener);
						writer = compressedWriter;
						compressedWriter.b(jyk != null ? base.c : true);
					} else {
						writer = target;
					}
					// Only entries whose jyu flag is true are written, and the loop stops issuing
					// writes once jyg is set.
					for (int index = 0; index < jyt.Count; index++) {
						if (jyu[index] && !jyg) {
							WriteEntry(index, writer);
						}
					}
					if (extraNullBytes > 0) {
						byte[] zeros = new byte[extraNullBytes];
						if (writer != null) {
							writer.oq(zeros, 0, extraNullBytes);
						}
						if (!inMemory && !useBzip2 && base.f) {
							Q(zeros, extraNullBytes, this.TT(), jyq);
						}
					}
					// Eux() is called on the writer when the writer was created here, or when jyk
					// is absent or base.c is set; a jyk stream without base.c is left as it is.
					// The same rule applies on failure, where errors from Eux() are ignored before
					// base.K handles the original exception.
					if ((inMemory || useBzip2 || jyk == null || base.c) && writer != null) {
						writer.Eux();
					}
				} catch (Exception ex) {
					try {
						if ((inMemory || useBzip2 || jyk == null || base.c) && writer != null) {
							writer.Eux();
						}
					} catch (Exception) {
					}
					base.K(ex);
				}
			} finally {
				s = 0;
			}
			// After the loop stops through jyg, FileLocator(Y).i() is attempted, with its errors
			// ignored, and then ECd runs.
			if (jyg) {
				try {
					new FileLocator(Y).i();
				} catch (Exception) {
				}
				ECd();
			}
		}

		/// <summary>Forwards write progress to the listener.</summary>
		public void ReportWriteProgress(long position, int percent)
		{
			// ReportReadProgress does the same. An InteropException from lo(0) is kept in
			// LastError instead of being thrown out of the listener call.
			if (u != null) {
				u.oz(null, "", position, percent);
			}
			try {
				lo(0);
			} catch (InteropException ex) {
				LastError = ex;
			}
		}

		/// <summary>Forwards read progress to the listener.</summary>
		public void ReportReadProgress(long position, int percent)
		{
			if (u != null) {
				u.oz(null, "", position, percent);
			}
			try {
				lo(0);
			} catch (InteropException ex) {
				LastError = ex;
			}
		}

		/// <summary>Creates a temporary file in the temporary directory, or in the default one if none is set.</summary>
		/// <param name="prefix">The prefix string to be used in generating the file name</param>
		/// <param name="suffix">The suffix string to be used in generating the file name</param>
		/// <returns>The temporary file, which is deleted when the component is disposed.</returns>
		private FileLocator CreateTempFile(string prefix, string suffix)
		{
			FileLocator file;
			if (StringHelper2.LL(this.GetTempPath())) {
				file = FileLocator.y(prefix, suffix);
			} else {
				FileLocator directory = new FileLocator(this.GetTempPath());
				file = FileLocator.O(prefix, suffix, directory);
			}
			// Registration happens whether or not a custom temp directory was used, so Dispose
			// sees every file made here.
			tempFiles.Add((object)file);
			return file;
		}

		/// <summary>Adds a new empty entry.</summary>
		protected internal override void AddEntry()
		{
			jyt.Add((object)new TarEntry());
		}

		private void DecompressToTemp()
		{
			// Sends r, or a StdInFileReader on Y, through TarSaver for inMemory or GzipSaver for
			// useBzip2, writing to a new temporary file whose path is kept in TempArchivePath.
			// Both saver fields are cleared afterwards, so FlushWriters reaches them only while
			// this runs.
			FileLocator temp = CreateTempFile("tmp", ".tmp");
			TempArchivePath = temp.Gb();
			LastError = null;
			OutputStream source = ((ArchiveComponent)this).r;
			if (source == null) {
				source = new StdInFileReader(Y);
			}
			if (inMemory) {
				ArchiveEntrySource entrySource = new ArchiveEntrySource(this);
				TarSaver = new TarSaveWriter(entrySource, this);
				TarSaver.EoI(source);
				TarSaver.D();
				TarSaver.U(TempArchivePath);
				TarSaver.w();
				TarSaver.EoY("");
				TarSaver = null;
			} else if (useBzip2) {
				ArchiveStreamSource streamSource = new ArchiveStreamSource(this);
				GzipSaver = new GzipSaveWriter(streamSource, this);
				GzipSaver.EoI(source);
				GzipSaver.S();
				GzipSaver.K(TempArchivePath);
				GzipSaver.b();
				GzipSaver.EoY("");
				GzipSaver = null;
			}
			if (LastError != null) {
				throw LastError;
			}
		}

		/// <summary>Writes the given data as the archive.</summary>
		public void WriteToStream(byte[] data)
		{
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			try {
				b();
				((ArchiveComponent)this).A();
				h(data);
				// Y is emptied after h(data), so later OpenStreamForRead and PrepareForSave calls
				// do not use a file name.
				Y = "";
			} catch (IOException ex) {
				base.K((Exception)ex);
			}
		}

		public override void FlushWriters()
		{
			base.FlushWriters();
			// Each saver is non-null only during DecompressToTemp, so outside it only the base
			// flush happens.
			if (TarSaver != null) {
				TarSaver.EoI();
			}
			if (GzipSaver != null) {
				GzipSaver.EoI();
			}
		}

		/// <summary>Reads the headers of the tar archive and fills the file entry list.</summary>
		private void ReadHeaders()
		{
			long offset = 0L;
			string longName = null;
			// The compressed modes read from the temporary tar made by DecompressToTemp and return
			// with no entries rebuilt when jyg is set. Otherwise the stream comes from r or from
			// the file at Y.
			if (inMemory || useBzip2) {
				DecompressToTemp();
				if (jyg) {
					return;
				}
				InputStream = new ArchiveInputStream(TempArchivePath, "r");
			} else if (((ArchiveComponent)this).r != null) {
				InputStream = new ArchiveInputStream(((ArchiveComponent)this).r);
			} else {
				InputStream = new ArchiveInputStream(Y, "r");
			}
			Headers = new ObjectList();
			if (InputStream.g() == 0L) {
				offset = -1L;
			}
			while (offset != -1L) {
				TarHeader header = null;
				try {
					header = ReadHeader(offset);
				} catch (InteropException ex) {
					e(ex.GetMessageText(), ex.ErrorCode(), Headers.Count, "");
				}
				// When a header fails or has an empty name, the next block (offset + 512) is tried
				// once. A second failure ends the walk, which also covers the two zero blocks at
				// the end of an archive.
				if (header == null && (offset = GetNextHeaderOffset(offset, 0L)) != -1L) {
					try {
						header = ReadHeader(offset);
					} catch (InteropException ex) {
						e(ex.GetMessageText(), ex.ErrorCode(), Headers.Count, "");
					}
				}
				if (header == null) {
					break;
				}
				// A long-name header ('L') is not listed itself; its name replaces the name of the
				// next header.
				if (header.W) {
					longName = header.t;
				} else {
					if (!StringHelper2.LL(longName)) {
						header.t = longName;
						longName = null;
					}
					Headers.Add((object)header);
				}
				offset = GetNextHeaderOffset(offset, header.y);
			}
			// jyt is rebuilt in the same order as Headers, which keeps the index pairing
			// ExtractEntry relies on. Times are multiplied by 1000 to undo the seconds stored in
			// the header.
			jyt.Clear();
			for (int index = 0; index < Headers.Count; index++) {
				TarHeader header = (TarHeader)Headers[index];
				jyt.Add((object)new TarEntry());
				((TarEntry)jyt.c(index)).y(DateTimeHelper.Etp(header.o * 1000L));
				TarEntry entry = (TarEntry)jyt[index];
				entry.S(((ArchiveComponent)this).L(header.t));
				entry.Q(R(header.t));
				entry.i(header.y);
				entry.uE(entry.P());
				entry.R(0);
				entry.um(header.N);
				entry.up(header.A);
				entry.uD(header.f);
			}
		}

		private bool IsBinaryNumber(long offset)
		{
			InputStream.T(offset);
			// Matches ToBinaryField's marker: a 128 byte followed by three zero bytes.
			return InputStream.Q() == 128 && (byte)InputStream.Q() == 0 && (byte)InputStream.Q() == 0 && (byte)InputStream.Q() == 0;
		}

		/// <summary>
		/// 	<para>Read a 64-bit integer from the given stream, using the format suggested
		/// in the POSIX specifications for numbers that don't fit in the original
		/// strict UNIX tar specification.</para>
		/// </summary>
		private long ReadBinaryNumber(long offset)
		{
			InputStream.T(offset);
			long result = 0L;
			// Reads the eight bytes after the marker, most significant first, shifting 8 bits per
			// byte.
			for (int index = 0; index < 8; index++) {
				result <<= 8;
				result |= InputStream.Q();
			}
			return result;
		}

		/// <summary>Converts the bytes to a string.</summary>
		private string BytesToString(byte[] data)
		{
			return StringHelper2.LL(jyf) ? StringHelper2.ic(data) : StringHelper2.RS(data, jyf);
		}

		private string ReplaceInvalidChars(string name)
		{
			// When the replacement passes StringHelper2.LL the name is kept unchanged. Otherwise
			// '*' and each of \ / : ? " < > | are replaced, so "a/b:c" with "_" becomes "a_b_c",
			// and nested paths collapse into one name.
			if (StringHelper2.LL(GetInvalidCharReplacement())) {
				return name;
			}
			name = name.Replace("*", GetInvalidCharReplacement());
			string invalidChars = "\\/:?\"<>|";
			for (int index = 0; index < invalidChars.Length; index++) {
				name = name.Replace(invalidChars[index].ToString(), GetInvalidCharReplacement());
			}
			return name;
		}

		/// <summary>
		/// 	<para>Get the header of a file in the tar archive. Returns null if there are
		/// no more entries, or if the header block consists of null blocks.</para>
		/// </summary>
		private TarHeader ReadHeader(long offset)
		{
			InputStream.T(offset);
			TarHeader header = new TarHeader();
			// E is where the entry's data starts, the block right after this header.
			header.E = offset + 512L;
			header.t = ReplaceInvalidChars(ReadNullTerminatedString());
			// An empty name, such as in a zero block, means there is no entry here.
			if (header.t.Equals("")) {
				return null;
			}
			// Size and time use the binary form when the field carries the 128 marker, and octal
			// otherwise.
			if (IsBinaryNumber(offset + 124L)) {
				header.y = ReadBinaryNumber(offset + 124L + 4L);
			} else {
				header.y = ReadOctal(offset, 124L, 12);
			}
			if (IsBinaryNumber(offset + 136L)) {
				header.o = ReadBinaryNumber(offset + 136L + 4L);
			} else {
				header.o = ReadOctal(offset, 136L, 12);
			}
			header.x = ReadOctal(offset, 148L, 8);
			InputStream.T(offset + 156L);
			byte type = InputStream.O();
			byte value;
			// For '2' and '1' the link name starts at 157 and runs until a zero byte; the mode
			// field is not read for links.
			if (type == 50) {
				ByteAccumulator linkName = new ByteAccumulator();
				while ((value = InputStream.O()) > 0) {
					linkName.F((int)value);
				}
				header.A = BytesToString(linkName.g());
			} else if (type == 49) {
				ByteAccumulator linkName = new ByteAccumulator();
				while ((value = InputStream.O()) > 0) {
					linkName.F((int)value);
				}
				header.f = BytesToString(linkName.g());
			} else {
				header.k = type == 53;
				header.W = type == 76;
				InputStream.T(offset + 100L);
				if (InputStream.R(header.N, 0, 8) < 8) {
					throw new InteropException(103, "Unable to read Tar headers.");
				}
				// For an 'L' header the long name is the data block itself, size minus one bytes,
				// which leaves out the final NUL.
				if (type == 76) {
					InputStream.T(header.E);
					byte[] name = new byte[(int)header.y - 1];
					int read = InputStream.j(name);
					if (read > 0) {
						header.t = BytesToString(name);
					}
				}
			}
			return header;
		}

		/// <summary>Opens an archive file in reading mode.</summary>
		public override void Open()
		{
			jyg = false;
			if (((ArchiveComponent)this).S()) {
				R(125, "Component is busy.");
			}
			// Without r, Y must name an existing file. s is set to 1 so that reading headers here
			// is not repeated by OpenStreamForRead's timestamp check.
			if (((ArchiveComponent)this).r == null && Y.Equals("")) {
				R(119, "A valid archive filename must be specified.");
			}
			if (((ArchiveComponent)this).r == null && !new FileLocator(Y).L()) {
				R(119, "Archive does not exist. Please specify a valid archive filename.");
			}
			try {
				if (InputStream != null) {
					this.CloseStream();
				}
				s = 1;
				jyg = false;
				this.ReadHeaders();
				this.CloseStream();
			} catch (IOException ex) {
				// On an IOException the entry list is emptied before base.K handles it, so a
				// failed open leaves no partial entries.
				jyt.Clear();
				((ArchiveComponent)this).A();
				base.K((Exception)ex);
			}
		}

		/// <summary>Gets or sets values for settings in the Component.</summary>
		/// <param name="option">The setting name and value.</param>
		/// <returns>The setting value for a get, otherwise an empty string.</returns>
		protected internal override string GetProperty(OptionReader option)
		{
			string p;
			// For each recognised name, option.T() selects between returning the current value as
			// a string and applying option's value and returning "". Unknown names go to the base
			// class.
			if (option.D("setfilepermissions")) {
				if (option.T()) {
					p = string.Concat((object)IsFilePermissionsEnabled());
				} else {
					this.EnableFilePermissions(option.L());
					p = "";
				}
			} else if (option.D("writetoprogressevent")) {
				if (option.T()) {
					p = string.Concat((object)this.TS());
				} else {
					v(option.L());
					p = "";
				}
			} else if (option.D("extranullbytes")) {
				if (option.T()) {
					p = string.Concat((object)extraNullBytes);
				} else {
					extraNullBytes = option.S();
					p = "";
				}
			} else if (option.D("UseBzip2Compression")) {
				if (option.T()) {
					p = string.Concat((object)GetUseBzip2());
				} else {
					SetUseBzip2(option.L());
					p = "";
				}
			} else if (option.D("BlockSize")) {
				if (option.T()) {
					p = string.Concat((object)GetBlockSize());
				} else {
					this.SetBlockSize(option.S());
					p = "";
				}
			} else if (option.D("TempPath")) {
				if (option.T()) {
					p = this.GetTempPath() ?? "";
				} else {
					SetTempPath(option.i());
					p = "";
				}
			} else if (option.D("SymlinkAction")) {
				if (option.T()) {
					p = string.Concat((object)GetSymlinkAction());
				} else {
					SetSymlinkAction(option.S());
					p = "";
				}
			} else if (option.D("CompressionLevel")) {
				if (option.T()) {
					p = string.Concat((object)w());
				} else {
					EoH(option.S());
					p = "";
				}
			} else if (option.D("InvalidCharReplacement")) {
				if (option.T()) {
					p = GetInvalidCharReplacement() ?? "";
				} else {
					this.SetInvalidCharReplacement(option.i());
					p = "";
				}
			} else {
				p = base.GetProperty(option);
			}
			return p;
		}

		/// <summary>Reports that file permissions are not supported.</summary>
		private void ReportPermissionsUnsupported(int index)
		{
			throw new InteropException(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>Extracts a file from the archive.</summary>
		protected internal override void ExtractEntry(int index)
		{
			TarHeader header = (TarHeader)Headers[index];
			// Directories are created under jys only if IsWithinFolder accepts the path. Symlinks
			// and hard links are reported through h and e. Regular files are given a
			// RangeEntryStream of header.y bytes starting at header.E.
			if (header.k) {
				string path = jys + ((TarEntry)jyt[index]).A();
				if (!IsWithinFolder(jys, path)) {
					h("Directory has relative path outside the root folder.", 136, index, header.t, true);
				} else {
					FileLocator directory = new FileLocator(path);
					directory.Gy();
					if (!directory.GL()) {
						R(113, "Failed to create necessary directories.");
					}
				}
			} else if (header.A.Length > 0) {
				h("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.t, symlinkAction == 0);
			} else if (header.f.Length > 0) {
				e("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.t);
			} else {
				OutputStream data = new RangeEntryStream(InputStream, header.E, header.y);
				L(((TarEntry)jyt[index]).A(), ((TarEntry)jyt[index]).S(), data, header.o * 1000L, index, (OutputStream)null);
			}
			if (filePermissions) {
				this.ReportPermissionsUnsupported(index);
			}
		}

		/// <summary>Checks whether a path resolves to the given folder or a location below it.</summary>
		private static bool IsWithinFolder(string folder, string path)
		{
			string separator = Path.DirectorySeparatorChar.ToString();
			// A separator is added to both paths so that "/out" does not match "/outside". A path
			// equal to the root passes, and the comparison ignores case.
			string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!root.EndsWith(separator, StringComparison.Ordinal)) {
				root += separator;
			}
			string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
			if (!full.EndsWith(separator, StringComparison.Ordinal)) {
				full += separator;
			}
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Closes the input stream and releases the headers.</summary>
		protected internal override void ReleaseHeaders()
		{
			// Headers is set to null, so ExtractEntry needs a new ReadHeaders before it can run
			// again.
			if (InputStream != null) {
				this.CloseStream();
			}
			Headers = null;
		}

		/// <summary>Gets the temporary directory.</summary>
		public string GetTempPath()
		{
			return tempPath;
		}

		/// <summary>Sets the temporary directory.</summary>
		public void SetTempPath(string value)
		{
			tempPath = value;
		}

		/// <summary>Sets how symlinks are handled on extract.</summary>
		public void SetSymlinkAction(int value)
		{
			symlinkAction = value;
		}

		/// <summary>Gets how symlinks are handled on extract.</summary>
		public int GetSymlinkAction()
		{
			return symlinkAction;
		}
	}
}
