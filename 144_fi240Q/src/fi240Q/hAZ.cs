/*
 * Dictionary-encoding table: g reads the 8-byte id in slot 4 and C the sub-table in slot 6, giving
 * 0 and null when absent.
 */
#pragma warning disable

namespace fi240Q
{
	internal class hAZ : hAN
	{
		public long g()
		{
			int offset = this.B(4);
			return (offset != 0 ? hAF.r(this.X, offset + base.C) : 0L);
		}

		public hAN C()
		{
			int offset = this.B(6);
			return (offset == 0 ? null : new hAN(this.T(offset + base.C), this.X));
		}
	}
}
