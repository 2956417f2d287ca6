namespace StreamSupport {
		internal sealed class SubStream : InputStream {
				private InputStream inner;
				private long remaining;
				/// <summary>
				/// Holds the skip failure from the constructor; each later ReadByte rethrows it, so
				/// the error shows up on the first read rather than at construction.
				/// </summary>
				private System.IO.IOException pendingError = null;
				private bool closeInner = true;
				internal SubStream(InputStream source, long offset, long length, bool closeSource) {
						inner = source;
						try {
								// A short skip, with fewer bytes skipped than offset, is treated
								// as a failure.
								bool skipped = source.Skip(offset) == offset;
								if (!skipped) {
										pendingError = new System.IO.IOException();
								}
						}
						catch (System.IO.IOException ex) {
								pendingError = ex;
						}
						remaining = length;
						closeInner = closeSource;
				}
				public override int Read(byte[] buffer, int offset, int count) {
						int read, value;
						// If offset plus count runs past the buffer's end, count is cut down so
						// the reads stop at the end of the buffer.
						bool fits = offset + count <= buffer.Length;
						if (!fits) {
								count = buffer.Length - offset;
						}
						read = 0;
						while (read < count) {
								value = this.ReadByte();
								if (value == -1) {
										break;
								}
								buffer[offset++] = (byte) value;
								read++;
						}
						return read;
				}
				public override int ReadByte() {
						int result;
						bool ok = pendingError == null;
						if (!ok) {
								throw pendingError;
						}
						// A remaining of -1 means no length limit, so reads pass straight through
						// to inner.
						ok = !(remaining == -1L);
						if (!ok) {
								result = inner.ReadByte();
						} else {
								ok = remaining <= 0L;
								if (!ok) {
										// The count drops before the inner read, so an early end
										// of inner still uses up one unit of the length.
										remaining--;
										result = inner.ReadByte();
								} else {
										result = -1;
								}
						}
						return result;
				}
				public override void Close() {
						bool keepOpen = !closeInner;
						if (!keepOpen) {
								inner.Close();
						}
				}
		}
}
