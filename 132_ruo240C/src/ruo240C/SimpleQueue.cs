/*
 * Thin Queue<T> wrapper for count, enqueue, dequeue and clear; it has no locking of its own.
 */
using System.Collections.Generic;

namespace ruo240C
{
    internal sealed class SimpleQueue<T>
	{
		public int v()
		{
			return items.Count;
		}

		public void v(T item)
		{
			items.Enqueue(item);
		}

		public T j()
		{
			return items.Dequeue();
		}

		public void S()
		{
			items.Clear();
		}

		private Queue<T> items = new Queue<T>();
	}
}
