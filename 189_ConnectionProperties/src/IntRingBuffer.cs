/*
 * A fixed-size first-in, first-out queue of ints: Enqueue appends and returns 0, or returns 1
 * without storing once count reaches capacity, and Remove drops the head only when it equals the
 * given value, shifting the rest down one slot.
 */
namespace ConnectionProperties
{
	internal sealed class IntRingBuffer
	{
		public ChannelEventSink EventSink;

		private int capacity = 128;
		private int[] items = null;
		private int count = 0;

		private int offset = 0;

		internal IntRingBuffer()
		{
			items = new int[capacity];
		}

		public int Enqueue(int value)
		{
			int num;
			if (count >= capacity)
			{
				num = 1;

			}
			else
			{
				items[count] = value;
				count++;
				num = 0;
			}
			return num;
		}
		/// <summary>
		/// Example: with [5, 7, 9], Remove(5) leaves [7, 9] and returns 0, while Remove(9) returns
		/// 1 and changes nothing.
		/// </summary>
		public int Remove(int value)
		{
			int num;
			if (count > 0 && items[0] == value)
			{
				for (int i = 1; i < count; i++)
				{
					items[i - 1] = items[i];
				}
				count--;

				num = 0;
			}
			else
			{
				num = 1;
			}
			return num;
		}

		internal int Peek()
		{
			// An empty queue gives -1, the same value a stored -1 at the head gives.
			int result = count > 0 ? items[0] : -1;
			return result;
		}

		internal bool IsFull()
		{
			bool result = count == capacity;
			return result;
		}

		internal int GetCount()
		{
			int result = count;
			return result;
		}

		internal int GetOffset()
		{
			int result = this.offset;
			return result;
		}

		internal int SetOffset(int value)
		{
			offset = value;
			int result = 0;
			return result;
		}

		internal int SetCapacity(int value)
		{
			capacity = value;
			int result = 0;
			return result;
		}
	}
}
