/*
 * Reads rows. mG calls g on the stream, then returns true at the next row token, once pYr.h has
 * parsed that row's values into R. Done tokens add to eab, and error tokens are passed to paL.R.
 */
namespace ruo230f
{
	internal sealed class pYo : pYr
	{
		public pYo(ptt b, piL c) : base(b, c)
		{
		}

		public override bool mG()
		{
			if (this.Q)
			{
				throw prh.M(null, "The query was canceled.", new object[0]);
			}
			((pta)this.dzv).g();
			bool result;
			if (!this.dzv.iv())
			{
				this.dzx.qX(true);
				result = false;
			}
			else
			{
				do
				{
					prc token = this.h(this.dzv, this.p.d);
					if (210 == token.h)
					{
						return true;
					}
					if (209 == token.h)
					{
						return true;
					}
					if (253 == token.h)
					{
						phh done = (phh)token;
						this.eab = ((this.eab < 0L) ? 0L : this.eab) + done.egx;
					}
					else if (170 == token.h)
					{
						XYX<prc> errors = new XYX<prc>();
						errors.Add(token);
						paL.R(170, errors);
					}
				}
				while (this.dzv.iv());
				this.dzx.qX(true);
				result = false;
			}
			return result;
		}

		protected internal override void mo()
		{
			// Cancels through the connection's mz object using p.d, not through the stream as the
			// base mo does.
			this.Q = true;
			this.dzx.mu().mz().qz(this.p.d);
		}
	}
}
