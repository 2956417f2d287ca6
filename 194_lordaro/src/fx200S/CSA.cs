/*
 * Fetches one page of worksheet rows at a time. QQ first limits the page size. When lQ.my returns
 * true for the rows@next token, it primes pageProvider with the page size and a start row taken
 * from cte. Otherwise it decodes the token into a start row, builds an A1-style cell range for
 * that page and issues a CSZ request, passing this instance along. uA counts each row it receives,
 * and when the count reaches the page size it hands the next start row to pageProvider.
 */
using System;

namespace fx200S
{
	/// <summary>
	/// Command for performing requests against paged data.
	/// </summary>
	internal class CSA : CSd, EF, FS
	{
		/// <summary>
		/// Rows handled by uA so far; reaching cth triggers the next-page call exactly once.
		/// </summary>
		private int rowCount = 0;
		/// <summary>
		/// First worksheet row of this page: cte on the first page, otherwise decoded from the
		/// token.
		/// </summary>
		private int startRow = 0;
		private QX pageProvider;
		private string nextPageToken;
		private int columnCount;

		#region Implementation of EF
		public void QQ(dmn csa) 
		{
			this.c(csa);
			XKo val = this.u.q(0);
			this.pageProvider = (QX)this.csx.Km("PageProvider");
			this.nextPageToken = base.e.KJ("rows@next");
			// PageSize falls back to 20000; -1 or anything larger is clamped to 20000, so a
			// PageSize of 50000 becomes 20000.
			this.cth = this.csz.Bg("PageSize", 20000);
			bool flag = this.cth == -1 || this.cth > 20000;
			if (flag)
			{
				this.cth = 20000;
			}
			flag = W.n().Y() > 0;
			if (flag)
			{
				// A positive W.n().Y() caps it further; with 500, pages hold at most 500 rows.
				this.cth = Math.Min(this.cth, W.n().Y());
			}
			flag = lQ.my(this.nextPageToken);
			if (flag)
			{
				this.startRow = this.cte;
				((fx200S.QQ)this.pageProvider).Y(this.cth);
				((fx200S.QQ)this.pageProvider).r(this.startRow);
				this.pageProvider.uZ("foo");
			}
			else
			{
				int[] pos = new int[1];
				this.startRow = fx200S.QQ.c(this.nextPageToken, pos);
				// The range starts at the larger of the decoded row and W.n().M().
				int val2 = Math.Max(this.startRow, W.n().M());
				// End row is start plus page size, later capped at num2; start 101 with page 20000
				// and num2 300 gives end 300.
				int num = this.startRow + this.cth;
				this.o();
				string text = this.b(null) + "/items/" + this.ctb + "/workbook/worksheets/";
				int num2 = CSd.I(this.csx, base.e, text, this.i);
				string text2 = val.Cd("other:lastColumn");
				bool flag2 = num > num2;
				if (flag2)
				{
					num = num2;
				}
				// If the first row lies past the capped end (for example 301 against 300), no
				// request is sent.
				flag2 = val2 > num;
				if (flag2)
				{
					return;
				}
				this.cte = lQ.W(val.Cd("OTHER:HEADERINDEX"), 1);
				this.columnCount = this.P();
				dEI dei = new dEI();
				dei.wF(text).wF(this.i);
				string value = this.e(text2, num, val2);
				this.G(dei, value, this.columnCount, text2, num2.ToString(), val);
				base.e.dy("url", dei.ToString());
				// Binds the response rowIndex to __startrow for the rows passed back.
				base.e.dy("elementmap:path#", "json/rowIndex");
				base.e.dy("elementmap:name#", "__startrow");
				this.csx.mN(new CSZ(), base.e, this);
			}
		}

		public void uA(djC urJ) 
		{
			// The row number handed to X is offset by startRow and reduced by cte.
			bool flag = this.X(urJ, this.rowCount + this.startRow - this.cte, this.columnCount, this.cte);
			if (flag)
			{
				this.csx.wp();
			}
			this.rowCount++;
			flag = this.rowCount == this.cth;
			if (flag)
			{
				// The next token is the row just past this page; for start 101 and page 20000 it
				// is "20101".
				this.pageProvider.uZ((this.startRow + this.cth).ToString());
			}
		}

		protected internal string e(string lastColumn, int endRow, int startRow)
		{
			// With startRow 2, endRow 120 and a column part of F, the result is "A2:F120".
			return "A" + startRow + ":" + lQ.xG(lastColumn, "Z") + endRow;
		}
		#endregion

		#region Implementation of CSd
		public string Ql() 
		{
			string strSOCDescr = null;
			return strSOCDescr;
		}
		#endregion
	}
}
