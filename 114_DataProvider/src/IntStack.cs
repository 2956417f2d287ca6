/*
 * Integer stack whose array starts at 16 slots and doubles right after a push fills it, so the
 * next push always has a free slot; Pop and Peek read the top.
 */
namespace DataProvider
{
	internal sealed class IntStack
	{
		private int[] items = new int[16];
		private int capacity = 16;
		private int count = 0;
		public IntStack()
		{
		}

		public void Reset()
		{
			count = 0;
		}

		public void Push(int value)
		{
			items[count++] = value;
			if (count == capacity)
			{
				capacity *= 2;
				int[] grown = new int[capacity];
				Clock.n(items, 0, grown, 0, count);
				items = grown;
			}
		}

		public int Pop()
		{
			return items[--count];
		}

		public int Peek()
		{
			return items[count - 1];
		}

		public int GetCount()
		{
			return count;
		}
	}
}
