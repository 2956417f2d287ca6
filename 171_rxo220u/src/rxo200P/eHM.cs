/*
 * A formula node holding an eiW value. Evaluation returns that eiW object itself, its text comes
 * from r(), and t() exposes it so eHX can compare it by reference.
 */
namespace rxo200P
{
	internal sealed class eHM : eHy
	{
		private eiW error;

		public eHM(eiW error, eWA workbook)
			: base(workbook)
		{
			this.error = error;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			return error;
		}

		public override string DH(int row, int column, int sheet)
		{
			return error.r();
		}

		public eiW t()
		{
			return error;
		}

		public override object Clone()
		{
			return new eHM(error, l);
		}
	}
}
