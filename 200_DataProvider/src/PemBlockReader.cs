/*
 * Finds a CMS body between BEGIN CMS and END CMS markers in input that arrives in blocks. Feed
 * first collects bytes until it can compare them with BeginMarker. A match makes later output the
 * body bytes, while a mismatch releases the collected bytes as ordinary data. After the begin
 * marker, the tail of each block is searched for a '-' that starts the end marker; that marker is
 * gathered in pending, and only whitespace may follow it.
 */
namespace DataProvider {
	internal sealed class PemBlockReader {
			private bool searchingBegin = true;
			private bool beginFound = false;
			private byte[] output = null;
			private int outputOffset = 0;
			private int outputLength = 0;
			private ByteBuffer pending = new ByteBuffer();
			public PemBlockReader() {}
			public byte[] GetOutput() {
				return output;
			}
			public int GetOffset() {
				return outputOffset;
			}
			public int GetLength() {
				return outputLength;
			}
			public bool IsComplete() {
				return beginFound;
			}
			/// <summary>
			/// At the end of input, an end marker collected after a begin marker must match
			/// exactly. Bytes still held while looking for the begin marker are handed back.
			/// </summary>
			public byte[] TakeOutput() {
				if (beginFound && !ByteBuffer.ContentEquals(pending.ToArray(), EndMarker)) {
					throw new ArchiveException(10000, "Invalid PEM data.");
				}
				if (searchingBegin && !beginFound && pending.Length() > 0) {
					byte[] data = pending.ToArray();
					pending.ResetCapacity();
					searchingBegin = beginFound = false;
					return data;
				}
				return null;
			}
			public bool Feed(byte[] data, int offset, int count) {
				bool hasOutput = false;
				if (searchingBegin) {
					int take = BeginMarker.Length - pending.Length();
					if (count < take) {
						take = count;
					}
					pending.AppendRange(data, offset, offset + take);
					if (ByteBuffer.HasPrefix(BeginMarker, pending.ToArray())) {
						// The block ended inside the marker, so nothing is output. The bytes stay
						// in pending because this return skips the reset below.
						if (pending.Length() != BeginMarker.Length) {
							output = ByteConstants.DefaultKey;
							outputOffset = outputLength = 0;
							return true;
						}
						beginFound = true;
						searchingBegin = false;
						pending.ResetCapacity();
						offset += take;
						count -= take;
						output = data;
						outputOffset = offset;
						outputLength = count;
						hasOutput = true;
					} else {
						searchingBegin = false;
						// Bytes held from earlier blocks are released together with this block;
						// otherwise Feed returns false and the caller keeps its own buffer.
						if (take != pending.Length()) {
							pending.AppendRange(data, offset + take, offset + count);
							output = pending.ToArray();
							outputOffset = 0;
							outputLength = output.Length;
							hasOutput = true;
						}
					}
					pending.ResetCapacity();
				}
				if (beginFound) {
					// An end marker begun in an earlier block is completed here, and this block
					// gives no body bytes.
					if (pending.Length() > 0) {
						pending.AppendRange(data, offset, offset + count);
						if (pending.Length() > EndMarker.Length) {
							byte[] trailer = pending.SliceFrom(EndMarker.Length);
							for (int k = 0; k < trailer.Length; k++) {
								if (!(trailer[k] == ' ' || trailer[k] == '\t' || trailer[k] == '\r' || trailer[k] == '\n')) {
									throw new ArchiveException(10000, "Invalid PEM data.");
								}
							}
							pending.RemoveFrom(EndMarker.Length);
						}
						output = ByteConstants.DefaultKey;
						outputOffset = 0;
						outputLength = 0;
						return true;
					}
					// Only the last EndMarker.Length + 8 bytes are searched, which leaves room for
					// trailing whitespace. With the 17-byte marker and a 100-byte block at offset
					// 0, the search starts at 75.
					int start = System.Math.Max(offset, offset + count - EndMarker.Length - 8);
					for (int k = start; k < offset + count; k++) {
						if (data[k] == '-') {
							pending.AppendRange(data, k, offset + count);
							if (pending.Length() > EndMarker.Length) {
								byte[] trailer = pending.SliceFrom(EndMarker.Length);
								for (int m = 0; m < trailer.Length; m++) {
									if (!(trailer[m] == ' ' || trailer[m] == '\t' || trailer[m] == '\r' || trailer[m] == '\n')) {
										throw new ArchiveException(10000, "Invalid PEM data.");
									}
								}
								pending.RemoveFrom(EndMarker.Length);
							}
							output = data;
							outputOffset = offset;
							outputLength = k - offset;
							return true;
						}
					}
				}
				return hasOutput;
			}
			/*
			*
			* The Starting Delimiter
			*
			*/
			public static byte[] BeginMarker = StringHelper.wr("-----BEGIN CMS-----");
			/*
			*
			* The Ending Delimiter
			*
			*/
			public static byte[] EndMarker = StringHelper.wr("-----END CMS-----");
	}
}
