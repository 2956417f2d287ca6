/*
 * Holds ints in a last-in, first-out array that doubles in size once it fills.
 */
namespace App.Buffering
{
	// Stack of open container kinds
	internal sealed class IntStack
	{
		public void Clear()
		{
			count = 0;
		}

		public void Push(int value)
		{
			items[count++] = value;
			// Growing right after a store keeps one free slot, so the 16th push lifts capacity to
			// 32 before the 17th push.
			if (count == capacity)
			{
				capacity *= 2;
				int[] grown = new int[capacity];
				ArrayHelper.q(items, 0, grown, 0, count);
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

		public int Count()
		{
			return count;
		}

		private int[] items = new int[16];
		private int capacity = 16;
		private int count = 0;
	}
}
