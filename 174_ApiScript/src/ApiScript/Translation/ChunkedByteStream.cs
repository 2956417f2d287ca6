/*
 * Stores each write as its own copied chunk and hands the chunks back to readers one at a time, in
 * write order, under the shared lock.
 */
namespace ApiScript.Translation {
internal sealed class ChunkedByteStream : ByteStreamBase {
	private ChunkList<byte[]> chunks;
	private int chunkCount;
	private int readIndex;
	public ChunkedByteStream() : base(null) {
		chunks = new ChunkList<byte[]>();
		// Index of the last chunk handed out; -1 before the first read.
		readIndex = -1;
		chunkCount = 0;
	}
	public override int WriteBytes(byte[] buffer, int offset, int count) {
		byte[] chunk;
		bool lockTaken = false;
		int result;
		object lockObject = default;
		try {
			System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
			// Copying lets the caller reuse its buffer after the call. writePosition grows by
			// count, and waiting readers are woken.
			chunk = new byte[count];
			BufferUtility.Copy(buffer, offset, chunk, 0, count);
			chunks.Add(chunk);
			writePosition += chunk.Length;
			chunkCount++;
			ByteStreamBase.PulseWaiters(syncLock);
		} finally {
			bool skip = !lockTaken;
			if (!skip) {
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		result = buffer.Length;
		return result;
	}
	public override int ReadBytes(byte[] buffer) {
		byte[] chunk;
		int length;
		bool lockTaken;
		int result;
		// Without taking the lock, -1 is returned when chunks exist and currentOffset + 1 has
		// reached readPosition. readPosition is set from outside through SetReadPosition.
		bool flag = currentOffset + 1 < readPosition || !(chunkCount > 0);
		object lockObject = default;
		if (!flag) {
			result = -1;
		} else {
			lockTaken = false;
			try {
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				flag = readIndex + 1 < chunkCount;
				if (!flag) {
					// With no unread chunk, waits up to DefaultTimeoutMs for a writer's pulse.
					ByteStreamBase.WaitOn(syncLock, ByteStreamBase.DefaultTimeoutMs);
				}
				// The chunk is read inside the lock, and only once it exists; otherwise 0 is
				// returned and the caller reads again.
				if (readIndex + 1 >= chunkCount) {
					result = 0;
				} else {
					chunk = chunks.Get(readIndex + 1);
					// The whole chunk is copied to the start of buffer and its length returned;
					// currentOffset advances by that length.
					BufferUtility.Copy(chunk, 0, buffer, 0, chunk.Length);
					currentOffset += chunk.Length;
					readIndex++;
					length = chunk.Length;
					result = length;
				}
			} finally {
				flag = !lockTaken;
				if (!flag) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		return result;
	}
	public override void ReleaseBuffer(byte[] buffer) {
	}
}
}
