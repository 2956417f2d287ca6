/*
 * Collects bytes either in an in-memory ByteBuffer2 or in a temporary file, and the constructor
 * fixes the choice by whether it gets a non-empty temp path. Write appends data and keeps a
 * running CRC and byte count, while Read hands the bytes back from the start and advances
 * readPosition. BufferReadStream and BufferWriteStream wrap one instance as forward-only
 * System.IO.Stream objects, so a coder can read from it or write into it, and both wrappers share
 * the same counters. Close releases the temp file or the memory and rewinds the read cursor.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
internal sealed class BufferStream: global::CoderInfo, IOutStreamInfo {
	/// <summary>
	/// Declared size; 0 means unset, and GetSize then reports the bytes written instead.
	/// </summary>
	private long size = 0L;
	private Crc32 crc = new Crc32();
	private long written = 0L;
	/// <summary>
	/// Bytes already returned by Read; it grows only on positive reads.
	/// </summary>
	private long readPosition = 0L;
	private ByteBuffer2 memory = null;
	private ArchiveFileStream tempStream = null;
	private FileLocator tempFile = null;
	private FileLocator tempDirectory = null;
	private bool usesTempFile = false;
	private BufferReadStream readStream = null;
	private BufferWriteStream writeStream = null;

	/// <summary>
	/// A null or empty path selects memory mode; any other path is kept as the directory for a
	/// lazily created temp file.
	/// </summary>
	public BufferStream(string tempPath) {
		if (tempPath != null && tempPath.Length > 0) {
			tempDirectory = new FileLocator(tempPath);
			usesTempFile = true;
		}
		else {
			memory = new ByteBuffer2();
			usesTempFile = false;
		}
	}

	/// <summary>
	/// Creates the temp file on the first call only; in memory mode it returns null.
	/// </summary>
	public ArchiveFileStream GetTempStream() {
		if (usesTempFile) {
			if (tempStream == null) {
				tempStream = CreateTempStream(tempDirectory);
			}
		}
		return tempStream;
	}

	private ArchiveFileStream CreateTempStream(FileLocator directory) {
		try {
			tempFile = FileLocator.e("sevenzTemp", "tmpfile", directory);
			return new ArchiveFileStream(tempFile, "rw");
		}
		catch (IOException e) {
			throw new EdiException(e);
		}
	}

	public int Read(byte[] buffer, int offset, int count) {
		long read = -1L;
		if (usesTempFile) {
			try {
				// i(0L) is called only while readPosition is still 0, so it runs before the first
				// successful read and not on later calls.
				if (readPosition <= 0L) {
					GetTempStream().i(0L);
				}
				read = GetTempStream().G(buffer, offset, count);
			}
			catch (IOException e) {
				throw new EdiException(e);
			}
		}
		else {
			// Example: with memory.V() at 100, readPosition 90 and count 32, read becomes 10,
			// bytes 90..99 are copied and readPosition ends at 100; the next call finds nothing
			// available, read stays -1 and 0 is returned.
			long available = memory.V() - readPosition;
			if (available > 0L) {
				read = Math.Min(available, count);
				if (read > 0) {
					byte[] chunk = memory.e((int)readPosition, (int)(readPosition + read));
					for (int i = 0; i < read; i++) {
						buffer[offset + i] = chunk[i];
					}
				}
			}
		}

		if (read > 0L) {
			readPosition += read;
		}

		int result;
		// A negative count, including the -1 left when nothing was read, maps to 0, which is the
		// end-of-data value callers see.
		if (read < 0L) {
			result = 0;
		}
		else {
			result = (int)read;
		}

		return result;
	}

	public void Write(byte[] buffer, int offset, int count) {
		if (usesTempFile) {
			try {
				GetTempStream().D(buffer, offset, count);
			}
			catch (IOException e) {
				throw new EdiException(e);
			}
		}
		else {
			try {
				memory.V(buffer, offset, offset + count);
			}
			catch (Exception) {
				throw new EdiException(153, "Out of memory, please set TempPath config.");
			}
		}

		// The counters and the CRC change only after the write succeeds, and they cover exactly
		// the count bytes starting at offset.
		written += count;
		crc.Update(buffer, (uint)offset, (uint)count);
	}

	public long GetWritePosition() {
		long result = written;

		return result;
	}

	public int GetCrc() {
		int result = (int)crc.Finish();
		return result;
	}

	public void Close() {
		if (tempStream != null) {
			try {
				tempStream.G();
				tempStream = null;
				tempFile.u();
				tempFile = null;
			}
			catch (IOException e) {
				throw new EdiException(e);
			}
		}
		if (memory != null) {
			memory.y();
		}

		// The next Read call sees readPosition 0 again.
		readPosition = 0L;
	}

	public long GetSize() {
		long result;
		if (this.size > 0L) {
			result = this.size;
		}
		else {
			result = written;
		}
		return result;
	}

	public void SetSize(long value) {
		this.size = value;
	}

	public byte[] GetBuffer() {
		if (usesTempFile) {
			throw new EdiException("Not to support get buffer when it uses temp file.");
		}
		byte[] result = memory.X();
		return result;
	}

	public ByteStream GetReadStream() {
		if (readStream == null) {
			readStream = new BufferReadStream(this);
		}

		ByteStream result = readStream;
		return result;
	}

	public ByteStream GetWriteStream() {
		if (writeStream == null) {
			writeStream = new BufferWriteStream(this);
		}

		ByteStream result = writeStream;
		return result;
	}

	public long GetReadPosition() {
		long result = readPosition;
		return result;
	}

	public void Flush() {
	}
}

internal sealed class BufferReadStream: System.IO.Stream {
	private BufferStream owner = null;

	internal BufferReadStream(BufferStream stream) {
		owner = stream;
	}

	public override int Read(byte[] buffer, int offset, int count) {
		int read = owner.Read(buffer, offset, count);
		return read;
	}

	public override bool CanRead {
		get {
			bool result = true;
			return result;
		}
	}

	public override bool CanSeek {
		get {
			bool result = false;
			return result;
		}
	}

	public override bool CanWrite {
		get {
			bool result = false;
			return result;
		}
	}

	public override void Flush() {
	}

	public override long Length {
		get {
			long result = owner.GetSize();
			return result;
		}
	}

	public override long Position {
		get {
			long result = owner.GetReadPosition();
			return result;
		}
		set {
		}
	}

	public override long Seek(long offset, SeekOrigin origin) {
		throw new System.NotSupportedException("Not Support seek");
	}

	public override void SetLength(long value) {
		throw new System.NotSupportedException("Not Support set length");
	}

	public override void Write(byte[] buffer, int offset, int count) {
		throw new System.NotSupportedException("Not Support write");
	}
}

internal sealed class BufferWriteStream: System.IO.Stream {
	private BufferStream owner = null;

	internal BufferWriteStream(BufferStream stream) {
		owner = stream;
	}

	public override void Write(byte[] buffer, int offset, int count) {
		owner.Write(buffer, offset, count);
	}

	public override bool CanRead {
		get {
			bool result = false;
			return result;
		}
	}

	public override bool CanSeek {
		get {
			bool result = false;
			return result;
		}
	}

	public override bool CanWrite {
		get {
			bool result = true;
			return result;
		}
	}

	public override void Flush() {
	}

	public override long Length {
		get {
			long result = owner.GetSize();
			return result;
		}
	}

	public override long Position {
		get {
			long result = owner.GetWritePosition();
			return result;
		}
		set {
		}
	}

	public override int Read(byte[] buffer, int offset, int count) {
		throw new System.NotSupportedException("Not support read");
	}

	public override long Seek(long offset, SeekOrigin origin) {
		throw new System.NotSupportedException("Not support seek");
	}

	public override void SetLength(long value) {
		throw new System.NotSupportedException("Not support set length");
	}
}
}
