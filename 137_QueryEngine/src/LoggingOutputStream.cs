/*
 * Passes every write through to an inner DataStream and hands a copy of the same bytes to a
 * CmsLogger under the stream's name. Either side may be null and is then skipped. Flush and Close
 * reach only the inner stream.
 */
namespace QueryEngine {
	internal sealed class LoggingOutputStream : DataStream {

		private CmsLogger logger = null;
		private string streamName = null;
		/// <summary>
		/// Reused by every WriteByte call, so a single byte is logged through the same range-based
		/// LogData call.
		/// </summary>
		private byte[] singleByte = new byte[1];

		private DataStream inner = null;

		public LoggingOutputStream(DataStream stream,
							CmsLogger log,
							string name) {
			logger = log;
			streamName = name;
			inner = stream;
		}



		/// <summary>
		/// Writes a single byte
		/// </summary>
		/// <param name="value">The byte to write</param>
		public override void WriteByte(int value) { 
			if (inner != null) {
				inner.WriteByte(value);
			}
			if (logger != null) {
				// Only the low 8 bits are kept; for example, 0x1FF is logged as 0xFF.
				singleByte[0] = (byte) (value & 0xff);
				logger.LogData(streamName, singleByte, 0, 1);
			}
		}

		/// <summary>
		/// Writes a byte array.
		/// </summary>
		/// <param name="buffer">The bytes to write</param>
		public override void Write(byte[] buffer) { 
			Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Writes a range of a byte array.
		/// </summary>
		/// <param name="buffer">The bytes to write</param>
		/// <param name="offset">The offset of the range</param>
		/// <param name="count">The length of the range</param>
		public override void Write(byte[] buffer, int offset, int count) {
			// The inner stream is written first, so if it throws, the bytes are not logged.
			if (inner != null) {
				inner.Write(buffer, offset, count);
			}
			if (logger != null) {
				logger.LogData(streamName, buffer, offset, count);
			}
		}

		/// <summary>
		/// Flushes the underlying stream
		/// </summary>
		public override void Flush() {
			if (inner != null) {
				inner.Flush();
			}
		}

		/// <summary>
		/// Closes the underlying stream.
		/// </summary>
		public override void Close() {
			if (inner != null) {
				inner.Close();
			}
		}



	}
}
