/*
 * Base of the MERGE branches. Each branch records only its ClauseKind, which
 * MergeStatement2.CopyFrom switches on.
 */
namespace QueryEngine
{
	internal abstract class MergeClause
	{
		public MergeClause(ClauseKind kind)
		{
			this.kind = kind;
		}

		public ClauseKind GetKind()
		{
			ClauseKind result = this.kind;
			return result;
		}

		private ClauseKind kind;
	}
}
