/*
 * A USz writer that appends into its own array, starting at 4096 bytes. gI grows the array as
 * needed and rF resets the length. ry returns the whole backing array, so callers need d() for the
 * valid byte count. B takes an instance from a pool of 5, and rr gives it back.
 */
namespace ruo220N
{
	internal class UlR : USz, Ulj
	{
		private int length = 0;
		private byte[] data = new byte[4096];

		public UlR()
		{
		}

		private void Grow(int required)
		{
			// Rounds up to a multiple of the current size. For example, a length of 4000 plus 200
			// needs 4200, which gives (4200 / 4096 + 1) * 4096 = 8192.
			byte[] t = new byte[((required / data.Length) + 1) * data.Length];
			nVn.V(this.data, 0, t, 0, length);
			data = t;
		}

		public override void gI(byte[] buffer, int offset, int count)
		{
			if (count > (data.Length - length))
			{
				Grow(length + count);
			}
			nVn.V(buffer, offset, data, length, count);
			length += count;
		}

		public override void rF()
		{
			// Only the length resets. The old bytes stay in data, and any instance returned by rr
			// keeps its grown array.
			length = 0;
		}

		public override byte[] ry()
		{
			byte[] a = data;
			return a;
		}

		public int d()
		{
			int a = length;
			return a;
		}
		private static UFn<UlR> pool = new UFn<UlR>(5);

		public static UlR B()
		{
			UlR a = pool.G();
			return a;
		}

		public void rr()
		{
			pool.R(this);
		}
	}
}
