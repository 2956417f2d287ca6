/*
 * A reader for results without columns. Its constructor passes flags 0, so USb reads no metadata.
 * Each rk call walks tokens and forwards environment changes 8, 9, 10 and 17 to the owner through
 * yM. It stops at a 253 or 254 token and records whether more results follow. 255 tokens add to
 * the row count, and 170 tokens keep their text in message.
 */
namespace ruo220N
{
	internal sealed class USV : USb
	{
		private int rowCount;
		private string message;
		private bool hasMore = false;

		protected internal USV(Uek stream, Ult owner)
			: base(stream, owner, 0)
		{
		}

		public int s()
		{
			int t = this.rowCount;
			return t;
		}

		public bool v()
		{
			// True while more results follow, or while a non-empty message was seen.
			bool t = (hasMore || ((message != null) && (message.Length > 0)));
			return t;
		}

		public string a()
		{
			string t = message;
			return t;
		}

		public override bool rk()
		{
			if (this.t)
			{
				throw UYk.f(null, "The query was canceled.", new object[0]);
			}

			while (daf.Fe())
			{
				UFi token = this.w(daf, this.y.k);

				if (token.m == 227)
				{
					Uwp t2 = (Uwp)token;
					if ((t2.K == 8) || (t2.K == 9) || (t2.K == 10) || (t2.K == 17))
					{
						// A null value is forwarded as 0. Otherwise the bytes are read by USF.Y
						// from offset 0.
						if (t2.J == null)
							u.yM(0);
						else
							u.yM(USF.Y((byte[])t2.J, 0));
					}
				}
				else if (token.m == 253)
				{
					UwO t2 = (UwO)token;
					m += t2.I;
					// Bit 2 of the status means more results follow. Only a final 253 token sets
					// rowCount.
					if ((t2.Y & 2) != 0)
					{
						hasMore = true;
					}
					else
					{
						hasMore = false;
						this.rowCount = (int)t2.I;
					}
					return true;
				}
				else if (token.m == 254)
				{
					UFV t2 = (UFV)token;
					// For a 254 token, bit 2 of j decides hasMore. Its count is not added to m
					// here.
					hasMore = (!((t2.j & 2) == 0));
					return true;
				}
				else if (token.m == 255)
				{
					Uwk t2 = (Uwk)token;
					m += t2.deb;
					this.rowCount = (int)t2.deb;
				}
				else if (token.m == 170)
				{
					Uwi t2 = (Uwi)token;
					this.message = t2.y;
				}
			}
			u.yz(true);
			return false;
		}
	}
}
