/*
 * Thin FIFO wrapper over Queue<T> that exposes count, enqueue, dequeue and clear; it does no
 * locking of its own, so hAd guards every use with its own lock.
 */
#pragma warning disable
using System.Collections.Generic;

namespace fi240Q
{
	internal sealed class SimpleQueue<T>
	{
		private Queue<T> items = new Queue<T>();

		public int r()
		{
			return this.items.Count;
		}

		public void e(T item)
		{
			this.items.Enqueue(item);
		}

		public T p()
		{
			return this.items.Dequeue();
		}

		public void v()
		{
			this.items.Clear();
		}
	}
}
