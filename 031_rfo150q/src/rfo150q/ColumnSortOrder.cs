/*
 * Read-only pair: a column index and an ascending-order flag.
 */
namespace rfo150q
{
	internal class ColumnSortOrder
	{
		private int columnIndex;
		private bool ascending;

		public int p()
		{
			return columnIndex;
		}

		public bool U()
		{
			return ascending ;
		}
	}
}
