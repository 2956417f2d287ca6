/*
 * Holds four column attributes as text and writes them into one row of a kdZ under fixed column
 * names.
 */
namespace dbo220V
{
	internal class anZ
	{
		public void S(kdZ target, int row)
		{
			target.QW("ColumnType", this.P, row);
			target.QW("ColumnPrecision", this.M, row);
			target.QW("ColumnScale", this.k, row);
			target.QW("ColumnSize", this.R, row);
		}

		public string P;

		public string M = "";

		public string k = "";

		public string R = "";
	}
}
