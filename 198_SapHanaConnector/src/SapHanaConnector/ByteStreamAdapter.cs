/*
 * Exposes a ByteQueue2 through the ValueReader interface. Each call is forwarded to the queue, so
 * counting, skipping and reading all act on the same buffered bytes.
 */
namespace SapHanaConnector;

internal class ByteStreamAdapter : ValueReader
{
	private ByteQueue2 queue;

	public override void Clear()
	{
		queue.Clear();
	}

	public override void Reset()
	{
		queue.Reset();
	}

	public override void Discard(int count)
	{
		queue.Remove(count);
	}

	public override int GetAvailable()
	{
		int result = queue.GetCount();
		return result;
	}

	public override bool HasData()
	{
		bool result = queue.GetCount() > 0;
		return result;
	}

	public override void Drain(int count)
	{
		// Drained bytes are copied into a scratch array that is then dropped, so they are consumed
		// but never returned to the caller.
		byte[] buffer = new byte[count];
		queue.Dequeue(buffer, count);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int result = queue.Read(buffer, offset, count);
		return result;
	}
}
