/*
 * A MERGE branch of kind Update, holding the column = value assignments as ResultColumn entries
 * built by MergeStatement2.ParseAssignments.
 */
namespace QueryEngine
{
	internal class UpdateClause : MergeClause
	{
		public UpdateClause(ColumnList<ColumnBase> assignments) : base(ClauseKind.Update)
		{
			this.assignments = assignments;
		}

		public ColumnList<ColumnBase> GetAssignments()
		{
			ColumnList<ColumnBase> result = this.assignments;
			return result;
		}

		private ColumnList<ColumnBase> assignments;
	}
}
