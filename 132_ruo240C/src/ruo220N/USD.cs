/*
 * A result reader whose rk skips tokens until it meets a row token (210 or 209) and then returns
 * true. Along the way it adds the counts from 253 tokens to m.
 */
namespace ruo220N
{
	internal sealed class USD : USb
	{
		public USD(Uek stream, Ult owner)
			: base(stream, owner)
		{
		}

		public override bool rk()
		{
			if (this.t)
			{
				throw UYk.f(null, "The query was canceled.", new object[0]);
			}

			((Ueg)daf).m();

			if (!daf.Fe())
			{
				return false;
			}

			while (daf.Fe())
			{
				UFi token = this.w(daf, this.y.k);
				if (token.m == 210)
				{
					return true;
				}
				if (token.m == 209)
				{
					return true;
				}

				if (token.m == 253)
				{
					UwO t2 = (UwO)token;
					m += t2.I;
				}
			}
			// The stream ran out before any row arrived, so the owner is marked done and no row is
			// reported.
			u.yz(true);
			return false;
		}

		/// <summary>
		/// Sets t so that the next rk throws the canceled error, then passes the TDS version y.k
		/// into the owner's rz().OS().FA chain.
		/// </summary>
		protected internal override void rT()
		{
			this.t = true;
			u.rz().OS().FA(y.k);
		}
	}
}
