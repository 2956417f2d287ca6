/*
 * A MERGE branch of kind Delete; it carries no columns.
 */
namespace QueryEngine
{
	internal class DeleteClause : MergeClause
	{
		public DeleteClause() : base(ClauseKind.Delete)
		{
		}
	}
}
