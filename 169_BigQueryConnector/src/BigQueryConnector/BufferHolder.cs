/*
 * Holds a byte buffer with an offset and a length; Release clears only the buffer reference, not
 * the offset or length.
 */
namespace BigQueryConnector
{
	internal class BufferHolder {
		protected internal int offset;
		protected internal byte[] buffer;
		protected internal int length;

		public BufferHolder(int offset, byte[] buffer, int length) {
			this.offset = offset;
			this.buffer = buffer;
			this.length = length;
		}

		public void Release() {
			buffer = null;
		}
	}
}
