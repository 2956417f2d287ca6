/*
 * Pages through results by key. FI keeps the key attribute of each row, FD counts rows, and FH
 * rewrites the url so the next page starts from the last key seen. BD is true only when at least
 * one row was counted and C is set. C is preset to the negation of isSingleRow.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal class SXX : SXA
	{
		public override void FW(cef context)
		{
			this.keyAttribute = pO.Qf(context.kc("KeyAttr"), "Id");
			this.urlParameter = context.kc("UrlParam");
			this.rowCount = 0;
			// With a pageSize of -1, a rowCount of 1 already exceeds it, so C is true from the
			// first row unless isSingleRow is set.
			this.pageSize = pO.Qw(context.kc(SXX.pageSizeKey), -1);
			this.isSingleRow = pO.QH(context.kc("isSingleRow"), false);
			this.C = !this.isSingleRow;
		}

		public override void FD(cOA row)
		{
			// C is true once the number of rows seen reaches pageSize, unless a single row was
			// requested.
			this.C = ((this.rowCount += 1) >= this.pageSize) && !this.isSingleRow;
		}

		public override void FI(cOA row)
		{
			this.lastKey = row.MH(this.keyAttribute);
		}

		public override void FH(cef context)
		{
			string text = context.kc("url");
			bool flag = !pO.YF(this.lastKey);
			if (flag)
			{
				string text2 = "&" + this.urlParameter + "=";
				int num = text.IndexOf(text2);
				string text3 = "";
				// Without a match, the marker and key are appended: url list?x=1, UrlParam after
				// and lastKey 42 give list?x=1&after=42. With a match, the part that cuZ.m yields
				// up to the marker's end is followed by the new key.
				bool flag2 = num > 0;
				if (flag2)
				{
					text3 = cuZ.m(text, 0, num + text2.Length) + this.lastKey;
				}
				else
				{
					text3 = text + text2 + this.lastKey;
				}
				((JJM)context.kX("pageprovider")).st(text3);
			}
		}

		public override bool BD()
		{
			return this.C && this.rowCount > 0;
		}

		private string lastKey;

		private string keyAttribute;

		private string urlParameter;

		private int pageSize;

		internal bool C = true;

		private int rowCount;

		private bool isSingleRow;

		private static string pageSizeKey = "transform:pageSize";
	}
}
