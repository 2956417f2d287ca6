using System;
namespace dxo200P
{
	/// <summary>
	/// Growable byte buffer over Seq; every mutating method returns 0 so callers can treat it as a
	/// status code.
	/// </summary>
	sealed class MvO
	{
		public MvO()
		{
			buffer = new Seq();
		}
		
		
		public int i(byte[] data)
		{
			// A null array is ignored rather than cleared, unlike X and V which reset the buffer
			// on null.
			if (data != null)
				buffer.Q(data);
			return 0;
		}
		
		public int f(byte[] data, int count)
		{
			// Zero or negative count leaves the buffer untouched.
			if (count > 0)
				buffer.A(data, 0, count);
			return 0;
		}
		
		
		public int X(byte[] data)
		{
			// Null clears the buffer instead of replacing it.
			if (data == null)
				return this.Tv();
			buffer.C(data);
			return 0;
		}
		
		
		public int V(byte[] data, int position)
		{
			if (data == null)
				return this.Tv();
			if (position >= 0)
				buffer.X(data, position);
			return 0;
		}
		
		
		public int o(char ch)
		{
			// Casting keeps only the low byte of the char, so characters above 255 lose their high
			// bits.
			buffer.L((byte) ch);
			return 0;
		}
		
		
		public int h(byte value)
		{
			buffer.L(value);
			return 0;
		}
		
		
		public int B(int start, int length)
		{
			// Keeps only the given slice, e.g. B(0, 3) on "abcdef" leaves "abc".
			buffer.C(buffer.m(start, length));
			return 0;
		}
		
		
		public bool Y(string text)
		{
			// Null compares as the empty string, so an empty buffer equals null.
			if (text == null)
				text = "";
			return this.TR().Equals(text);
		}
		
		/// <summary> Returns the result as a string. </summary>
		public string TR()
		{
			return SNF.hF(buffer.C());
		}
		
		/// <summary> Returns the result in a byte array. </summary>
		public byte[] TS()
		{
			return buffer.C();
		}
		
		public byte[] TM()
		{
			return buffer.u();
		}
		
		/// <summary> Reset the result. </summary>
		public int Tv()
		{
			buffer.s();
			return 0;
		}
		
		/// <summary> Returns the length of buffer. </summary>
		public int TF()
		{
			return buffer.d();
		}
		
		/// <summary> Returns a byte array with the length equals to a parameter value after removing a number of bytes from the beginning of this buffer.
		/// </summary>
		public byte[] L(int count)
		{
			// Count must be at least 0 and below the length; otherwise null is returned.
			if (count >= 0 && count < this.TF())
				return buffer.ss(count);
			return null;
		}
		
		/// <summary> Returns a char from the buffer at a specified index.
		/// <para>Remarks : returns '\0' if the index is past the end.</para>
		/// </summary>
		public char d(int index)
		{
			// Negative indexes are not checked here and go straight to Seq.
			if (index < buffer.d())
				return (char) buffer.sy(index);
			return '\u0000';
		}
		
		/// <summary> Padding spaces with to specified length if the current length is not longer to it . </summary>
		public int A(int length)
		{
			if (buffer.d() == length)
				return 0;
			// A longer buffer is truncated to the length, not left unchanged.
			if (buffer.d() > length)
				return B(0, length);
			for (int current = buffer.d(); current < length; current++)
				o(' ');
			return 0;
		}
		
		/// <summary> Padding '\0' to specified length if the current length is not longer to it . </summary>
		public void f(int length)
		{
			if (buffer.d() == length)
				return;
			if (buffer.d() > length)
				buffer.f(length);
			else
				buffer.Q(new byte[length - buffer.d()]);
		}
		
		/// <summary> Removing bytes by called length/size from beginning position of this buffer.</summary>
		public int t(int count)
		{
			// Clamps count so removing more than the length empties the buffer.
			if (count > buffer.d())
				count = buffer.d();
			buffer.C(buffer.ss(count));
			return 0;
		}

		public override bool Equals(object obj)
		{
			// Strings compare by content; any other object falls back to reference equality.
			if (obj is System.String)
				return Y((System.String) obj);
			return base.Equals(obj);
		}

        /// <summary> Return the object hash code.</summary>
        public override int GetHashCode()
		{
			// Stays reference-based, so equal string content does not give equal hash codes.
			return base.GetHashCode();
		}

		private Seq buffer;
		internal static char[] exv;
	}
}
