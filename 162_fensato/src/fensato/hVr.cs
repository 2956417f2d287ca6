/*
 * Passes each call straight on to p, except that tEp first hands a nonzero y to E.Q, f.g and
 * p.tAt, calls p.I, then clears y before forwarding.
 */
namespace fensato
{
	internal sealed class hVr : hVO, hVh
	{
		public void tEF(bool value)
		{
			this.p.tEF(value);
		}
		public void tEz(bool value)
		{
			this.p.tEz(value);
		}
		public override void zR()
		{
			base.zR();
			this.p.zR();
		}
		public void tEp(hVV value)
		{
			bool noPending = this.y == 0L;
			if (!noPending)
			{
				this.E.Q(this.y);
				this.f.g(this.y);
				this.p.tAt(this.y);
				this.p.I();
				// Clearing y means a later tEp skips this block until y is set nonzero again.
				this.y = 0L;
			}
			this.p.tEp(value);
		}
		public void kF(byte[] buffer, int offset, int count)
		{
			this.p.kF(buffer, offset, count);
		}
		public void FC(int value)
		{
			this.p.FC(value);
		}
		public void tEC(int value)
		{
			this.p.tEC(value);
		}
		public void tOz()
		{
			this.p.tOz();
		}
		public void tEu()
		{
			this.p.tEu();
		}
		public void tAu(string value)
		{
			this.p.tAu(value);
		}
		public void tAt(long value)
		{
			this.p.tAt(value);
		}
	}
}
