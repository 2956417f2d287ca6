/*
 * Collects written bytes in a MemoryOutputStream and hands them to the session when closed. When
 * needBIT is set, the buffer starts with the bytes session.F() returns, if any. CloseStream passes
 * buffer.x() to session.d and then releases the buffer. After that, writes throw IOException and
 * further closes do nothing.
 */
using System.IO;

namespace DataProvider;

internal sealed class MemoryBufferStream : StreamWrapper {
	private FtpSession2 session = null;
	private MemoryOutputStream buffer = null; // Stream

	public MemoryBufferStream(FtpSession2 session, bool needBIT) {
		this.session = session;
		this.buffer = new MemoryOutputStream();
		if (needBIT) {
			byte[] fcsBytes = session.F();
			if (fcsBytes != null && fcsBytes.Length > 0) {
				buffer.wy(fcsBytes, 0, fcsBytes.Length);
			}
		}
	}

	public override void Write(int aByte) {
		this.WriteRange(new byte[] { (byte)(aByte & 0xFF) }, 0, 1);
	}

	public override void WriteRange(byte[] bytes, int off, int len) {
		if (this.buffer == null)
			throw new IOException("The stream is closed.");
		buffer.wy(bytes, off, len);
	}

	public override void CloseStream() {
		if (this.buffer != null) {
			buffer.bbw();
			this.session.d(buffer.x());
			buffer.bbV();
			this.buffer = null;
		}
	}
}
