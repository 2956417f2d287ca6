namespace ixberia
{
	/// <summary>
	/// Most members pass their argument unchanged to the same-named method on field n; only ZX and
	/// RVT do extra work.
	/// </summary>
	internal sealed class LWK : LWc, LWN
	{
		public void RVO(bool value)
		{
			this.n.RVO(value);
		}

		public void RVN(bool value)
		{
			this.n.RVN(value);
		}

		public override void ZX()
		{
			// The base class's ZX runs before n.ZX.
			base.ZX();
			this.n.ZX();
		}

		public void RVT(LWT value)
		{
			// A nonzero R is passed to g.c, q.m and n.RVP, then n.G runs and R is set to 0, so the
			// same R is not passed again; when R is 0, only n.RVT runs.
			bool flag = this.R != 0L;
			if (flag)
			{
				this.g.c(this.R);
				this.q.m(this.R);
				this.n.RVP(this.R);
				this.n.G();
				this.R = 0L;
			}
			this.n.RVT(value);
		}

		public void wM(byte[] buffer, int offset, int count)
		{
			this.n.wM(buffer, offset, count);
		}

		public void MI(int value)
		{
			this.n.MI(value);
		}

		public void RVI(int value)
		{
			this.n.RVI(value);
		}

		public void RCM()
		{
			this.n.RCM();
		}

		public void RCY()
		{
			this.n.RCY();
		}

		public void RVA(string value)
		{
			this.n.RVA(value);
		}

		public void RVP(long value)
		{
			this.n.RVP(value);
		}
	}
}
