/*
 * Base for producer/consumer byte streams. Writers and readers share readPosition, writePosition
 * and currentOffset, which are guarded by syncLock, and they block or wake each other through
 * Monitor wait and pulse on that lock. Create picks the concrete stream: kind 0 yields an
 * in-memory ChunkedByteStream with no owner, and any other kind yields a BufferedPacketStream
 * bound to the owner.
 */
namespace ApiScript.Translation {
internal abstract class ByteStreamBase {
	protected internal readonly object syncLock = new object();
	protected internal int readPosition;
	protected internal int writePosition;
	protected internal int currentOffset;
	protected internal readonly ByteStreamOwner parent;
	public abstract int WriteBytes(byte[] buffer, int offset, int count);
	public abstract int ReadBytes(byte[] buffer);
	public abstract void ReleaseBuffer(byte[] buffer);
	protected internal ByteStreamBase(ByteStreamOwner owner) {
		writePosition = 0;
		readPosition = 0;
		// -1 means nothing has been consumed yet; readers add each chunk's length to it.
		currentOffset = -1;
		parent = owner;
	}
	public bool IsCaughtUp() {
		bool lockTaken = false;
		bool result;
		object lockObject = default;
		try {
			System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
			result = readPosition == writePosition;
		} finally {
			bool skip = !lockTaken;
			if (!skip) {
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		return result;
	}
	public void SetCurrentOffset(int offset) {
		currentOffset = offset;
	}
	public int GetCurrentOffset() {
		int result = currentOffset;
		return result;
	}
	public void SetReadPosition(int position) {
		readPosition = position;
	}
	public static ByteStreamBase Create(int kind, ByteStreamOwner owner) {
		ByteStreamBase stream;
		bool skip = !(0 == kind);
		if (!skip) {
			stream = new ChunkedByteStream();
		} else {
			stream = new BufferedPacketStream(owner);
		}
		return stream;
	}
	/// <summary>
	/// Both helpers must run while the caller holds the lock on target, as Monitor requires.
	/// </summary>
	protected internal static void WaitOn(object target, int timeout) {
		System.Threading.Monitor.Wait(target, timeout);
	}
	protected internal static void PulseWaiters(object target) {
		System.Threading.Monitor.PulseAll(target);
	}
	public static int DefaultTimeoutMs = 60000;
}
}
