/*
 * A formula node holding a fixed bool N. Evaluation returns N, its text is N.ToString(), and Clone
 * copies N with the same l.
 */
namespace rxo200P
{
	internal sealed class eHB : eHy
	{
		public bool N;

		internal eHB(bool value, eWA workbook)
			: base(workbook)
		{
			N = value;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			return N;
		}

		public override string DH(int row, int column, int sheet)
		{
			return N.ToString();
		}

		public override object Clone()
		{
			return new eHB(N, l);
		}
	}
}
