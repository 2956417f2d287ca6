/*
 * Growable char array used as an append-only text buffer, read back whole or as a clamped slice.
 */
namespace bs160y
{
	internal sealed class CharBuffer
	{
		public CharBuffer() : this(0x10)
		{
		}

		public CharBuffer(int initialCapacity)
		{
			this.chars = new char[initialCapacity];
			this.capacity = initialCapacity;
		}

		/// <summary>
		/// Doubles the capacity. If doubling overflows to a negative number, the capacity is
		/// clamped to int.MaxValue.
		/// </summary>
		private void Grow()
		{
			this.capacity *= 2;
			bool flag = this.capacity < 0;
			if (flag)
			{
				this.capacity = int.MaxValue;
			}
			char[] array = new char[this.capacity];
			JdB.P(this.chars, 0, array, 0, this.length);
			this.chars = array;
		}

		public void Append(char ch)
		{
			char[] array = this.chars;
			int num = this.length;
			this.length = num + 1;
			array[num] = ch;
			// Growing right after the write that fills the array leaves a free slot for the next
			// Append.
			bool flag = this.length == this.capacity;
			if (flag)
			{
				this.Grow();
			}
		}

		public int Length
		{
			get
			{
				return this.length;
			}
		}

		public void Clear()
		{
			this.length = 0;
		}

		public override string ToString()
		{
			return new string(this.chars, 0, this.length);
		}

		/// <summary>
		/// end is exclusive and both bounds are clamped. With length 10, Substring(-3, 100) returns
		/// chars 0 to 9, and end &lt;= start gives "".
		/// </summary>
		public string Substring(int start, int end)
		{
			bool flag = start < 0;
			if (flag)
			{
				start = 0;
			}
			bool flag2 = end > this.length;
			if (flag2)
			{
				end = this.length;
			}
			bool flag3 = end <= start;
			string result;
			if (flag3)
			{
				result = "";
			}
			else
			{
				result = new string(this.chars, start, end - start);
			}
			return result;
		}

		private char[] chars = null;

		private int length = 0;

		private int capacity = 0;
	}
}
