namespace rfo150q
{
	internal class ColumnSortOrder
	{
		private int columnIndex;
		private bool ascending;

		public int p()
		{
			int result = columnIndex ;
			return result ;
		}

		public bool U()
		{
			return ascending ;
		}
	}
}
