/*
 * FW collects the query:table columns whose C() is 6, in lower case. It uses other:OutputName
 * unless pO.YF holds for it, and the column name otherwise. FI rewrites each such value through
 * AG.f.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal class SXh : SXA
	{
		public override void FW(cef context)
		{
			foreach (JOl jol in IV.l(context, context.kc("query:table")).T())
			{
				string text = jol.T();
				bool flag = jol.C() != 6;
				if (!flag)
				{
					this.timestampColumns.Add(pO.YF(jol.eu("other:OutputName")) ? text.ToLower() : jol.eu("other:OutputName").ToLower());
				}
			}
		}

		public override void FI(cOA row)
		{
			foreach (string text in this.timestampColumns)
			{
				string text2 = row.MH(text);
				bool flag = !pO.YF(text2);
				if (flag)
				{
					// long.Parse throws on text that is not an integer within long range. Values
					// for which pO.YF holds are written back unchanged.
					long num = long.Parse(text2);
					AG ag = AG.f(num, true);
					text2 = ag.ToString();
				}
				row.NI(text, text2);
			}
		}

		private cud<string> timestampColumns = new cud<string>();
	}
}
