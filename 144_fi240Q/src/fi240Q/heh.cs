/*
 * Message table: slot 4 holds the version, 6 a byte, 8 the header table and 10 the body length,
 * and absent slots give 0 or null. hAA.KJ rejects versions 0 and above 4.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heh : hAN
	{
		public heh(int offset, byte[] data) : base(offset, data)
		{
		}

		public short e()
		{
			int offset = this.B(4);
			return (short)(offset != 0 ? hAF.y(this.X, offset + this.C) : 0);
		}

		public byte j()
		{
			int offset = this.B(6);
			return (offset != 0 ? this.X[offset + this.C] : (byte)0);
		}

		public long u()
		{
			int offset = this.B(10);
			return (offset != 0 ? hAF.r(this.X, offset + this.C) : 0L);
		}

		public hAN D()
		{
			int offset = this.B(8);
			return (offset == 0 ? null : this.g(offset));
		}
	}
}
