/*
 * Holds the read and write state of one connection; Reset returns its counters and buffers to
 * their starting values.
 */
namespace App.Keyed
{
	internal class ConnectionBuffer
	{
		public void Reset()
		{
			pendingLength = 0L;
			// Header, expected and chunk sizes restart at four; the pending and read counts
			// restart at zero.
			headerSize = 4L;
			bytesRead = 0L;
			expectedSize = 4L;
			chunkSize = 4L;
			readBuffer = new ValueList();
			WriteBuffer = new ValueList();
			Payload = null;
		}

		public int status;
		public long pendingLength;
		public long headerSize;
		public long bytesRead;
		public long expectedSize;
		public long chunkSize;
		private ValueList readBuffer;
		public ValueList WriteBuffer;
		public byte[] Payload;
	}
}
