/*
 * Walks an ItemList by index and reads the live list on each step rather than a snapshot.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class ItemEnumerator<T> : System.Collections.Generic.IEnumerator<T>, System.IDisposable, System.Collections.IEnumerator
	{
		private ItemList<T> list;
		private int index;
		private T current;

		public ItemEnumerator(ItemList<T> b) : base()
		{
			list = b;
			index = -1;
			current = default(T);
		}

		public bool MoveNext()
		{
			bool b;
			int c;
			// The index is bumped before the bound check. With 2 items, the third and every later
			// call return false, and Current keeps the last item read.
			index = c = index + 1;
			bool e = c < list.Size();
			if (!e)
			{
				b = false;
			}
			else
			{
				current = list[index];
				b = true;
			}
			return b;
		}

		public void Reset()
		{
			index = -1;
		}

		void System.IDisposable.Dispose()
		{
		}

		public T Current
		{
			get
			{
				return current;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				object b = Current;
				return b;
			}
		}
	}
}
