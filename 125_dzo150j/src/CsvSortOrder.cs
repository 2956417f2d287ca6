/*
 * Pairs a column index with a direction that CsvTable.GetRows reads when sorting.
 */
namespace dzo150j
{
	internal class CsvSortOrder
	{
		private int column;

		private bool ascending;

		public int GetColumn()
		{
			return column;
		}

		public bool IsAscending()
		{
			return ascending;
		}
	}
}
