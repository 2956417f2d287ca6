/*
 * FW collects the tablename columns whose iscurrency attribute pO.QH reads as true. FI passes each
 * such value through pO.WE wherever pO.YF does not hold for it.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXd : SXA
	{
		public override void FW(cef context)
		{
			this.tableName = context.kc("tablename");
			foreach (JOl jol in IV.Y(context, this.tableName))
			{
				bool flag = !pO.QH(jol.eu("iscurrency"), false);
				if (!flag)
				{
					this.currencyColumns.Add(jol.T());
				}
			}
		}

		public override void FI(cOA row)
		{
			foreach (string text in this.currencyColumns)
			{
				string text2 = row.MH(text);
				bool flag = !pO.YF(text2);
				if (flag)
				{
					row.NI(text, pO.WE(row.MH(text)));
				}
			}
		}

		private JQl<string> currencyColumns = new JQl<string>();

		private string tableName;

		internal static int[] O;
	}
}
