/*
 * FIFO wrapper over Queue<T> with no locking; NJ on an empty queue throws
 * InvalidOperationException.
 */
using System.Collections.Generic;

namespace rcp240Y
{
	internal sealed class Cid<T>
	{
		public int Nc ()
		{
			return this.items.Count;
		}

		public void X (T item)
		{
			this.items.Enqueue (item);
		}

		public T NJ ()
		{
			return this.items.Dequeue ();
		}

		private Queue<T> items = new Queue<T> ();
	}
}
