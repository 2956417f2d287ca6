/*
 * A typed last-in-first-out stack over an ArrayList. Pop and Peek cast back to T and throw
 * ArgumentOutOfRangeException when the stack is empty.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal class TypedStack<T>
	{
		private System.Collections.ArrayList items = new System.Collections.ArrayList();
		private int count = 0;

		public void Push(T b)
		{
			items.Add(b);
			this.count++;
		}

		public T Pop()
		{
			T b = (T)items[this.count - 1];
			items.RemoveAt(this.count - 1);
			this.count--;
			return b;
		}

		public int Size()
		{
			return this.count;
		}

		public T Peek()
		{
			return (T)items[this.count - 1];
		}
	}
}
