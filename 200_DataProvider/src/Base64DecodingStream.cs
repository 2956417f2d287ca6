/*
 * Decodes a chunk-framed byte stream in which each chunk starts with a header line, and
 * StringHelper.wq turns that line's text into the chunk length. State 0 reads a header and
 * pre-reads up to 8192 bytes of the chunk into a buffer. State 1 returns the chunk's bytes one at
 * a time, first from that buffer and then straight from the source. A zero length or the end of
 * input finishes the stream, and every later read returns -1.
 */
namespace DataProvider {
	/*
	*
	* Reads a stream made of chunks, each preceded by a line that gives
	* its length.
	*
	*/
	internal sealed class Base64DecodingStream : StreamWrapper {
		private int state = 0;
		private StreamWrapper source = null;
		private long chunkLength = 0L;
		private long chunkPosition = 0L;
		private bool finished = false;
		private byte[] chunk = null;
		private const int ChunkBufferSize = 8192;
		public Base64DecodingStream(StreamWrapper source) {
			this.source = source;
		}
		/// <summary>
		/// Returns the buffered byte at chunkPosition without advancing it; once the buffer is used
		/// up it is dropped and reads go to the source.
		/// </summary>
		private int ReadChunkByte() {
			if (chunk != null && chunkPosition < chunk.Length) {
				return chunk[(int) chunkPosition] & 255;
			}
			chunk = null;
			return source.ReadNextByte();
		}
		public override int ReadNextByte() {
			if (finished) {
				return -1;
			}
			while (true) {
				switch (state) {
				case 0:
					string line = "";
					while (true) {
						int c = ReadChunkByte();
						if (c == -1) {
							finished = true;
							return -1;
						}
						if (c == 13) {
							ReadChunkByte(); // consume linefeed
							chunkLength = StringHelper.wq(line);
							if (chunkLength == 0L) {
								finished = true;
								chunk = null;
								return -1;
							}
							if (chunkLength < 0L) {
								finished = true;
								chunk = null;
								throw new System.IO.IOException("Invalid chunk length.");
							}
							chunkPosition = 0L;
							// bytes beyond the buffered part are read from the source directly
							chunk = new byte[(int) System.Math.Min(chunkLength, (long) ChunkBufferSize)];
							int read = source.ReadBuffer(chunk);
							if (read <= 0) {
								chunk = null;
							} else if (read != chunk.Length) {
								chunk = StringHelper.yV(chunk, 0, read);
							}
							state = 1;
							break;
						}
						// LF bytes are never added, so a stray LF before the length leaves the
						// header text unchanged.
						if (c != 10) {
							line = line + (char) c;
						}
					}
					break;
				case 1:
					if (chunkPosition < chunkLength) {
						int c = ReadChunkByte();
						if (c < 0) {
							finished = true;
							return c;
						}
						chunkPosition++;
						return c;
					}
					// Dropping the buffer makes the two line-break bytes after the chunk come from
					// the source.
					chunk = null;
					ReadChunkByte();
					ReadChunkByte(); // consume newline
					state = 0;
					break;
				default:
					return -1;
				}
			}
		}
		public override void CloseStream() {
			chunk = null;
			source.CloseStream();
		}
		public override int RemainingLength() {
			if (finished) {
				return 0;
			}
			return source.RemainingLength();
		}
		public override int ReadBuffer(byte[] buffer) {
			for (int k = 0; k < buffer.Length; k++) {
				int value = ReadNextByte();
				if (value < 0) {
					return k;
				}
				buffer[k] = (byte) (255 & value);
			}
			return buffer.Length;
		}
	}
}
