#pragma warning disable
using System;

namespace fi240Q
{
	/// <summary>
	/// Buffer descriptor read from a record batch's buffer list; it locates one data buffer inside
	/// the message body and provides typed reads from it. Versions 1 and 2 use 24-byte entries with
	/// offset and length at 8 and 16, and other versions use 16-byte entries with them at 0 and 8.
	/// </summary>
	internal class hAs : BufferHolder
	{
		private int dataOffset;

		private long dataLength;

		public hAs(int offset, int bodyOffset, byte[] data, int version) : base(offset, data, version)
		{
			this.dataLength = this.p();
			// The entry's offset is relative to the body, so the body start is added: a body at
			// 264 with offset 64 gives data at 328.
			this.dataOffset = bodyOffset + (int)this.n();
		}

		public int Q()
		{
			return this.dataOffset;
		}

		public long n()
		{
			return (this.t == 1 || this.t == 2 ? hAF.r(this.l, this.K + 8) : hAF.r(this.l, this.K));
		}

		public long p()
		{
			return (this.t == 1 || this.t == 2 ? hAF.r(this.l, this.K + 16) : hAF.r(this.l, this.K + 8));
		}

		/// <summary>
		/// Readers check index times element width against the length, so for length 16, e(3)
		/// passes and e(4) throws.
		/// </summary>
		public byte L(int index)
		{
			if (index >= this.dataLength)
			{
				throw new Exception();
			}
			return this.l[this.dataOffset + index];
		}

		public short j(int index)
		{
			if (index * 2 >= this.dataLength)
			{
				throw new Exception();
			}
			return (short)hAF.y(this.l, this.dataOffset + index * 2);
		}

		public int e(int index)
		{
			if (index * 4 >= this.dataLength)
			{
				throw new Exception();
			}
			return hAF.A(this.l, this.dataOffset + index * 4);
		}

		public long n(int index)
		{
			if (index * 8 >= this.dataLength)
			{
				throw new Exception();
			}
			return hAF.r(this.l, this.dataOffset + index * 8);
		}

		public float m(int index)
		{
			return BitConverter.ToSingle(this.l, this.dataOffset + index * 4);
		}

		public double p(int index)
		{
			return BitConverter.ToDouble(this.l, this.dataOffset + index * 8);
		}

		public char h(int index)
		{
			return (char)this.j(index);
		}

		public byte[] C(int offset, int count)
		{
			byte[] result = new byte[count];
			htM.F(this.l, this.dataOffset + offset, result, 0, count);
			return result;
		}
	}
}
