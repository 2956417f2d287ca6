/*
 * Forwards each of its calls to the object held in x; only ZX does more, first passing any nonzero
 * hos to D.D, B.V and x before forwarding.
 */
namespace dwo220T
{
	internal sealed class xxo : xxr, xxa
	{
		public void Zv(bool value)
		{
			this.x.Zv(value);
		}

		public void Zw(bool value)
		{
			this.x.Zw(value);
		}

		public override void Yu()
		{
			base.Yu();
			this.x.Yu();
		}

		public void ZX(xxQ value)
		{
			// A zero hos skips the block; resetting hos to 0 afterwards keeps a later ZX from
			// passing the same value again.
			bool flag = hos == 0L;
			if (!flag)
			{
				D.D(hos);
				B.V(hos);
				this.x.ZP(hos);
				this.x.J();
				hos = 0L;
			}
			this.x.ZX(value);
		}

		public void Rl(byte[] buffer, int offset, int count)
		{
			this.x.Rl(buffer, offset, count);
		}

		public void jT(int value)
		{
			this.x.jT(value);
		}

		public void ZR(int value)
		{
			this.x.ZR(value);
		}

		public void luq()
		{
			this.x.luq();
		}

		public void luP()
		{
			this.x.luP();
		}

		public void Zq(string value)
		{
			this.x.Zq(value);
		}

		public void ZP(long value)
		{
			this.x.ZP(value);
		}
	}
}
