/*
 * FD records whether the row has no column names. BD, which BH mirrors, is true for such a row
 * unless pO.QH reads showemptyrows as true.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXV : SXA
	{
		public SXV() : base(true, true)
		{
		}

		public override void FW(cef context)
		{
			this.n = pO.QH(context.kc("showemptyrows"), false);
		}

		public override void FD(cOA row)
		{
			this.y = (row.FH().Length == 0);
		}

		public override void FI(cOA row)
		{
		}

		public override bool BD()
		{
			bool result = this.y && !this.n;
			return result;
		}

		public override bool BH()
		{
			bool result = this.BD();
			return result;
		}

		protected internal bool y;

		protected internal bool n;
	}
}
