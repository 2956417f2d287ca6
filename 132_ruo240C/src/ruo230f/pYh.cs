/*
 * Reads the tokens that follow a statement which returns no rows, keeping the latest row count,
 * the last error text and whether more results follow. The base constructor gets flag 0, so
 * nothing is read up front and mG consumes every token.
 */
namespace ruo230f
{
	internal sealed class pYh : pYr
	{
		private int rowCount;

		private string errorMessage;

		private bool moreResults = false;

		protected internal pYh(ptt b, piL c) : base(b, c, 0)
		{
		}

		public int n()
		{
			int result = this.rowCount;
			return result;
		}

		public bool V()
		{
			// Also true when an error message was captured, even if the last done token cleared
			// moreResults.
			bool result = this.moreResults || (this.errorMessage != null && this.errorMessage.Length > 0);
			return result;
		}

		public string J()
		{
			string result = this.errorMessage;
			return result;
		}

		public override bool mG()
		{
			if (this.Q)
			{
				throw prh.M(null, "The query was canceled.", new object[0]);
			}
			while (this.dzv.iv())
			{
				prc token = this.h(this.dzv, this.p.d);
				if (227 == token.h)
				{
					poc envChange = (poc)token;
					bool isTransactionChange = envChange.s == 8 || envChange.s == 9 || envChange.s == 10 || envChange.s == 17;
					if (isTransactionChange)
					{
						if (envChange.h == null)
						{
							this.dzx.qK(0L);
						}
						else
						{
							this.dzx.qK(pYe.F((byte[])envChange.h, 0));
						}
					}
				}
				else if (253 == token.h)
				{
					phh done = (phh)token;
					// eab starts at -1, meaning no count yet, and the first count resets it to 0
					// before adding: -1 then 5 rows gives 5, and a further 3 gives 8.
					this.eab = ((this.eab < 0L) ? 0L : this.eab) + done.egx;
					// When status bit 2 is set, rowCount keeps its old value; otherwise this
					// token's count becomes rowCount.
					if ((done.W & 2) != 0)
					{
						this.moreResults = true;
					}
					else
					{
						this.moreResults = false;
						this.rowCount = (int)done.egx;
					}
					return true;
				}
				else if (254 == token.h)
				{
					prp doneProc = (prp)token;
					this.moreResults = ((doneProc.k & 2) != 0);
					return true;
				}
				else if (255 == token.h)
				{
					pho doneInProc = (pho)token;
					this.eab = ((this.eab < 0L) ? 0L : this.eab) + doneInProc.h;
					this.rowCount = (int)doneInProc.h;
				}
				else if (170 == token.h)
				{
					poX error = (poX)token;
					this.errorMessage = error.n;
				}
			}
			// Once the stream is exhausted, the connection is marked done with qX(true) and false
			// tells the caller nothing is left.
			this.dzx.qX(true);
			return false;
		}
	}
}
