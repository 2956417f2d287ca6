/*
 * Stack of string tokens with a parallel array of per-entry integer counters; both arrays start at
 * 16 slots and double together when full. SetFlag stores one separate value for the whole stack.
 */
namespace DataProvider
{
	internal sealed class StringStack
	{
		private string[] items = new string[16];
		private int[] flags = new int[16];
		private int capacity = 16;
		private int count = 0;
		private int flag = 0;
		public StringStack()
		{
		}

		public void Push(string token)
		{
			// Growth runs before the store, so both arrays always keep the same length.
			if (count == capacity)
			{
				capacity *= 2;
				string[] grownItems = new string[capacity];
				Clock.n(items, 0, grownItems, 0, count);
				items = grownItems;
				int[] grownFlags = new int[capacity];
				Clock.n(flags, 0, grownFlags, 0, count);
				flags = grownFlags;
			}
			items[count] = token;
			flags[count] = 0;
			count++;
		}

		public void Pop()
		{
			count--;
		}

		public void SetFlag(int value)
		{
			flag = value;
		}

		public string Peek()
		{
			return items[count - 1];
		}

		public void SetTopFlag(int value)
		{
			flags[count - 1] = value;
		}

		public void IncrementTopFlag()
		{
			flags[count - 1]++;
		}

		public int GetCount()
		{
			return count;
		}
	}
}
