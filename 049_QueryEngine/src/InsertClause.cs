/*
 * A MERGE branch of kind Insert, holding the column list whose entries carry the values to insert.
 */
namespace QueryEngine
{
	internal class InsertClause : MergeClause
	{
		public InsertClause(ColumnList<ColumnBase> values) : base(ClauseKind.Insert)
		{
			this.values = values;
		}

		public ColumnList<ColumnBase> GetValues()
		{
			ColumnList<ColumnBase> result = this.values;
			return result;
		}

		private ColumnList<ColumnBase> values;
	}
}
