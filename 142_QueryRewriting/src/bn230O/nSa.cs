/*
 * Each method passes its argument on to a, except that Zt first runs the base Zt, and rMf first
 * hands any nonzero b to mbx.s, p.m and a.rMl, then calls a.y.
 */
namespace bn230O
{
	internal sealed class nSa : nSf, nSV
	{
		public void rMM(bool value)
		{
			a.rMM(value);
		}

		public void rMh(bool value)
		{
			a.rMh(value);
		}

		public override void Zt()
		{
			base.Zt();
			a.Zt();
		}

		public void rMf(nSE value)
		{
			if (b != 0L)
			{
				mbx.s(b);
				p.m(b);
				a.rMl(b);
				a.y();
				// Clearing b means a later rMf call skips this block until b is set again.
				b = 0L;
			}
			a.rMf(value);
		}

		public void BV(byte[] buffer, int offset, int count)
		{
			a.BV(buffer, offset, count);
		}

		public void Yd(int value)
		{
			a.Yd(value);
		}

		public void rMd(int value)
		{
			a.rMd(value);
		}

		public void rMr()
		{
			a.rMr();
		}

		public void rMc()
		{
			a.rMc();
		}

		public void rMo(string value)
		{
			a.rMo(value);
		}

		public void rMl(long value)
		{
			a.rMl(value);
		}
	}
}
