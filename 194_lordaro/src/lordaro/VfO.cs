/*
 * Reads one page of worksheet rows per call. wn sizes the page, then either hands the starting
 * offset to the page provider or turns the rows@next token into an A1 range request. Gn receives
 * each returned row, passes it through r, and counts it. Once a full page has been counted, Gn
 * hands the next start offset back to the provider as the following token.
 */
using System;

using lordaro;

namespace lordaro
{
	internal class VfO : VfU, mH, zJ
	{
		private UAC pageProvider;

		private string nextPage;

		private int columnCount;

		public void wn(VAz b)
		{
			U(b);
			AUf @event = this.B.d(0);
			this.pageProvider = (UAC)dyr.cV("PageProvider");
			this.nextPage = y.of("rows@next");
			// PageSize is capped at 20000, and -1 also becomes 20000. It is then capped again by
			// dys.F().N() when that is positive, so 50000 with N() = 500 gives 500.
			this.dzb = G.RL("PageSize", 20000);
			if (this.dzb == -1 || this.dzb > 20000)
			{
				this.dzb = 20000;
			}
			if (dys.F().N() > 0)
			{
				this.dzb = System.Math.Min(this.dzb, dys.F().N());
			}
			if (dN.mo(this.nextPage))
			{
				this.pageStart = dyy;
				((UVK)(object)this.pageProvider).I(this.dzb);
				((UVK)(object)this.pageProvider).v(this.pageStart);
				this.Q(y, this.f);
				pageProvider.ni("foo");
			}
			else
			{
				int[] tokenParts = new int[1];
				this.pageStart = UVK.F(this.nextPage, tokenParts);
				int rowEnd = System.Math.Max(this.pageStart, dys.F().Y());
				int rowOffset = this.pageStart + this.dzb;
				this.F();
				string url = this.M(null) + "/items/" + this.dyv + "/workbook/worksheets/";
				int lastRow = p(dyr, y, url, this.dyu);
				string lastColumn = @event.yH("other:lastColumn");
				if (rowOffset > lastRow)
				{
					rowOffset = lastRow;
				}
				// Example: pageStart 40000, page size 20000 and lastRow 50000 clamp rowOffset to
				// 50000. With Y() ≤ 40000, s then builds "A40000:" + dN.Mc(lastColumn, "Z") +
				// "50000".
				if (rowEnd <= rowOffset)
				{
					this.dyy = dN.Mr(@event.yH("other:headerindex"), 1);
					this.columnCount = k();
					VSg buf = new VSg();
					buf.oo(url).oo(this.dyu);
					string range = s(lastColumn, rowOffset, rowEnd);
					T(buf, range, columnCount, lastColumn, string.Concat(lastRow), @event);
					y.JT("url", buf.ToString());
					y.JT("elementmap:path#", "json/rowIndex");
					y.JT("elementmap:name#", "__startrow");
					this.Q(y, this.f);
					dyr.mD(new Vpe(), y, this);
				}
			}
		}

		public void Gn(VId c)
		{
			bool matched = r(c, rowsInPage + this.pageStart - this.dyy, this.columnCount, this.dyy);
			if (matched)
			{
				this.dyr.Vw();
			}
			this.rowsInPage++;
			// A next token is sent only when rowsInPage equals the page size exactly, so a shorter
			// page passes none.
			matched = rowsInPage == dzb;
			if (matched)
			{
				pageProvider.ni(Convert.ToString(this.pageStart + dzb));
			}
		}

		protected internal string s(string lastColumn, int endRow, int startRow)
		{
			string url = "A" + startRow + ":" + dN.Mc(lastColumn, "Z") + endRow;
            return url;
		}

		public string wm()
		{
			string b = null;
			return b;
		}

		private int pageStart = 0;

		private int rowsInPage = 0;
	}

}
