/*
 * Wraps the object in field n and passes most calls straight through to it; before a target goes
 * on through pKy, a nonzero pending value in static kou is first handed to kot, j and n, then
 * cleared.
 */
namespace dds240O
{
	internal sealed class IWH : IWI, IWj
	{
		public void pKG(bool value)
		{
			this.n.pKG(value);
		}

		public void pKV(bool value)
		{
			this.n.pKV(value);
		}

		public override void zq()
		{
			base.zq();
			this.n.zq();
		}

		public void pKy(IWW target)
		{
			bool noPending = IWH.kou == 0L;
			bool hasPending = !noPending;
			if (hasPending)
			{
				IWH.kot.P(IWH.kou);
				this.j.U(IWH.kou);
				this.n.pKI(IWH.kou);
				this.n.v();
				// Clearing to zero makes the flush happen once; later pKy calls skip straight to
				// forwarding.
				IWH.kou = 0L;
			}
			this.n.pKy(target);
		}

		public void DH(byte[] buffer, int offset, int count)
		{
			this.n.DH(buffer, offset, count);
		}

		public void fe(int value)
		{
			this.n.fe(value);
		}

		public void pKe(int value)
		{
			this.n.pKe(value);
		}

		public void pKX()
		{
			this.n.pKX();
		}

		public void pKO()
		{
			this.n.pKO();
		}

		public void pKf(string value)
		{
			this.n.pKf(value);
		}

		public void pKI(long value)
		{
			this.n.pKI(value);
		}
	}
}
