using System.Runtime.CompilerServices;

namespace App.Buffering
{
	internal sealed class CharBuffer
	{
		// Constructor(s)
		public CharBuffer() : this(16)
		{
		}

		// Fields
		private char[] chars = null;
		private int length = 0;
		private int capacity = 0;

		// Constructor(s)
		public CharBuffer(int initialCapacity)
		{
			chars = new char[initialCapacity];
			capacity = initialCapacity;
		}

		// Doubles the character buffer size.
		private void Grow()
		{
			capacity *= 2;
			// Doubling past int.MaxValue overflows to a negative number; the capacity is then
			// clamped to the maximum.
			if (capacity < 0)
			{
				capacity = int.MaxValue;
			}
			char[] grown = new char[capacity];
			ArrayHelper.q(chars, 0, grown, 0, length);
			chars = grown;
		}

		/// <summary>
		/// Appends specified character to the end of this character builder.
		/// </summary>
		public void Append(char c)
		{
			// Growing right after the slot fills keeps one free slot for the next Append.
			chars[length++] = c;
			if (length == capacity)
			{
				Grow();
			}
		}

		/// <summary>
		/// Returns the number of characters appended to this character builder.
		/// </summary>
		[SpecialName]
		public int Length()
		{
			return length;
		}

		/// <summary>
		/// Clears out the current character count so that we can reuse this object again.
		/// </summary>
		public void Clear()
		{
			length = 0;
		}

		public override string ToString()
		{
			return new string(chars, 0, length);
		}
	}
}
