/*
 * Accessor for a table encoded in a byte array: C is the table start, R the position of its vtable
 * (C minus the int stored at C), and N the vtable size. B turns a field slot into that field's
 * offset from C and returns 0 when the slot lies past N, which callers treat as an absent field.
 */
#pragma warning disable

namespace fi240Q
{
	internal class hAN
	{
		public int C;

		public byte[] X;

		public int R;

		public int N;

		protected internal hAN()
		{
		}

		public hAN(int offset, byte[] data)
		{
			this.C = offset;
			this.X = data;
			this.LoadVTable();
		}

		public void x()
		{
			this.X = null;
		}

		protected internal string n(int offset)
		{
			// Follows the relative offset to the string, reads its length, then decodes the bytes
			// that follow the 4-byte length.
			offset += hAF.A(this.X, offset);
			int length = hAF.A(this.X, offset);
			return jF.w(this.X, offset + 4, length, jF.asi);
		}

		protected internal int B(int field)
		{
			return (field < this.N ? hAF.y(this.X, this.R + field) : 0);
		}

		protected internal int T(int offset)
		{
			return offset + hAF.A(this.X, offset);
		}

		/// <summary>
		/// x and v take a slot offset relative to C: after following the stored offset, x returns
		/// the vector's element count and v the position of its first element.
		/// </summary>
		protected internal int x(int field)
		{
			field = field + this.C + hAF.A(this.X, field + this.C);
			return hAF.A(this.X, field);
		}

		protected internal int v(int field)
		{
			field = field + this.C + hAF.A(this.X, field + this.C) + 4;
			return field;
		}

		protected internal hAN g(int field)
		{
			field = field + this.C + hAF.A(this.X, field + this.C);
			return new hAN(field, this.X);
		}

		/// <summary>
		/// Re-points this instance at another table and reloads its vtable; it returns this so a
		/// call can be chained.
		/// </summary>
		public hAN T(int offset, byte[] data)
		{
			this.C = offset;
			this.X = data;
			this.LoadVTable();
			return this;
		}

		private void LoadVTable()
		{
			this.R = this.C - hAF.A(this.X, this.C);
			this.N = hAF.y(this.X, this.R);
		}
	}
}
