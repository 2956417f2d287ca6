/*
 * Node entry with two values at K, read as 4-byte ints for version 1 and as 8-byte longs
 * otherwise, matching heI's node size.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heO : BufferHolder
	{
		public heO(int offset, byte[] data, int version) : base(offset, data, version)
		{
		}

		public long B()
		{
			return (this.t != 1 ? hAF.r(this.l, this.K) : hAF.A(this.l, this.K));
		}

		public long F()
		{
			return (this.t != 1 ? hAF.r(this.l, this.K + 8) : hAF.A(this.l, this.K + 4));
		}
	}
}
