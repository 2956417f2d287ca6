/*
 * FW collects the tablename columns whose C() is 7, 8 or 15. FI passes each such value, where
 * pO.YF does not hold for it, through pO.fM with % and an empty string.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXl : SXA
	{
		public override void FW(cef context)
		{
			foreach (JOl jol in IV.Y(context, context.kc("tablename")))
			{
				int num = jol.C();
				bool flag = num != 7 && num != 8 && num != 15;
				if (!flag)
				{
					this.percentColumns.Add(jol.T());
				}
			}
		}

		public override void FI(cOA row)
		{
			foreach (string text in this.percentColumns)
			{
				string text2 = row.MH(text);
				bool flag = !pO.YF(text2);
				if (flag)
				{
					row.NI(text, pO.fM(text2, "%", ""));
				}
			}
		}

		private JQl<string> percentColumns = new JQl<string>();
	}
}
