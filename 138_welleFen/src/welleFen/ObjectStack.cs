/*
 * An untyped last-in-first-out stack kept in an ArrayList. count always equals the list's length.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class ObjectStack
	{
		private System.Collections.ArrayList items = new System.Collections.ArrayList();
		private int count = 0;

		public void Push(object c)
		{
			items.Add(c);
			count++;
		}

		/// <summary>
		/// On an empty stack count-1 is -1, so ArrayList throws ArgumentOutOfRangeException. Peek
		/// behaves the same way.
		/// </summary>
		public object Pop()
		{
			object c = items[count - 1];
			items.RemoveAt(count - 1);
			count--;
			return c;
		}

		public int Size()
		{
			return count;
		}

		public object Peek()
		{
			return items[count - 1];
		}

		/// <summary>
		/// Index 0 is the first item pushed, not the top.
		/// </summary>
		public object PeekAt(int c)
		{
			return items[c];
		}

		public void SetAt(object c, int f)
		{
			items[f] = c;
		}

		public object GetAt(int c)
		{
			return items[c];
		}
	}
}
