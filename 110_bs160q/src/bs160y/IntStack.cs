/*
 * Growable stack of ints that starts with 16 slots. Pop and Peek assume at least one value has
 * been pushed.
 */
namespace bs160y
{
	internal sealed class IntStack
	{
		public void Clear()
		{
			this.count = 0;
		}

		public void Push(int value)
		{
			int[] array = this.items;
			int num = this.count;
			this.count = num + 1;
			array[num] = value;
			// Capacity doubles as soon as a push fills the array, so the next push always has a
			// slot.
			bool flag = this.count == this.capacity;
			if (flag)
			{
				this.capacity *= 2;
				int[] array2 = new int[this.capacity];
				JdB.P(this.items, 0, array2, 0, this.count);
				this.items = array2;
			}
		}

		public int Pop()
		{
			return this.items[this.count = this.count - 1];
		}

		public int Peek()
		{
			int result = this.items[this.count - 1];
			return result;
		}

		public int Count()
		{
			return this.count;
		}

		private int[] items = new int[16];

		private int capacity = 0x10;

		private int count = 0;
	}
}
