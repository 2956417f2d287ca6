/*
 * Buffers bytes first-in first-out between calls, so block-based streams can carry leftover bytes
 * over to the next read or write.
 */
using System.Collections.Generic;
using System;
namespace QueryRewriting
{
	internal class ByteQueue
	{
		private readonly Queue<byte> queue = new Queue<byte>(256);
		/// <summary>
		/// Copies data[start] up to but not including data[end], so end is an index rather than a
		/// count.
		/// </summary>
		public void Enqueue(byte[] data, int start, int end)
		{
			for (int index = start; index < end; index++)
			{
				queue.Enqueue(data[index]);
			}
		}
		public byte[] DequeueAll()
		{
			byte[] result = DequeueCount(Count());
			return result;
		}
		public byte[] DequeueCount(int count)
		{
			// Asking for more than is queued throws before anything is removed, which leaves the
			// queue untouched.
			if (count > Count())
			{
				throw new Exception();
			}
			byte[] array = new byte[Math.Min(count, Count())];
			for (int index = 0; index < count; index++)
			{
				array[index] = queue.Dequeue();
			}
			return array;
		}
		public void DequeueInto(byte[] target, int offset, int count)
		{
			// Unlike DequeueCount, a count above what is queued just copies what is there.
			int available = Math.Min(count, Count());
			for (int index = 0; index < available; index++)
			{
				target[offset + index] = queue.Dequeue();
			}
		}
		public void Clear()
		{
			queue.Clear();
		}
		public int Count()
		{
			int count = queue.Count;
			return count;
		}
	}
}
