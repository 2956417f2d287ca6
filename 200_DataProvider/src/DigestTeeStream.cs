/*
 * Forwards every write to an inner stream and passes the same bytes, tagged with label, to
 * logger.VR; either target is skipped when it is null. Flush and close reach only the inner
 * stream.
 */
namespace DataProvider {
	/*
	*
	* Passes written data on to an inner stream and copies it to a logger.
	*
	*/
	internal sealed class DigestTeeStream : StreamWrapper {
		private Logger logger = null;
		private string label = null;
		/// <summary>
		/// A reused one-byte buffer, so single-byte writes go through the same logger.VR call as
		/// ranges.
		/// </summary>
		private byte[] singleByte = new byte[1];
		private StreamWrapper inner = null;
		public DigestTeeStream(StreamWrapper inner, Logger logger, string label) {
			this.logger = logger;
			this.label = label;
			this.inner = inner;
		}
		public override void Write(int value) {
			if (inner != null) {
				inner.Write(value);
			}
			if (logger != null) {
				singleByte[0] = (byte) (value & 255);
				logger.VR(label, singleByte, 0, 1);
			}
		}
		public override void Write(byte[] data) {
			WriteRange(data, 0, data.Length);
		}
		public override void WriteRange(byte[] data, int offset, int count) {
			if (inner != null) {
				inner.WriteRange(data, offset, count);
			}
			if (logger != null) {
				logger.VR(label, data, offset, count);
			}
		}
		public override void FlushStream() {
			if (inner != null) {
				inner.FlushStream();
			}
		}
		public override void CloseStream() {
			if (inner != null) {
				inner.CloseStream();
			}
		}
	}
}
