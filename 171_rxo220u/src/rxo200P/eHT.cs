/*
 * A formula node holding a fixed double U. Evaluation returns U, its text is U.ToString() under
 * the current culture, and Clone copies U with the same l.
 */
namespace rxo200P
{
	internal sealed class eHT : eHy
	{
		public double U;

		public eHT(double value, eWA workbook)
			: base(workbook)
		{
			U = value;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			return U;
		}

		public override string DH(int row, int column, int sheet)
		{
			return U.ToString();
		}

		public override object Clone()
		{
			return new eHT(U, l);
		}
	}
}
