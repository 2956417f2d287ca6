/*
 * Treats two column references as the same when their tables pass ColumnEquivalenceChecker and one
 * column's name equals the other's alias, in either direction.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Decides whether two column references point to the same column.
	/// </summary>
	internal sealed class ExpressionComparer : ExpressionComparerBase
	{
		private ColumnEquivalenceChecker tableChecker = new ColumnEquivalenceChecker();

		public bool AreColumnsEquivalent(ColumnReference2 first, ColumnReference2 second)
		{
			bool retVal;
			if (!tableChecker.AreTablesEquivalent(first.GetTable(), second.GetTable()))
			{
				retVal = false;
			}
			else
			{
				// Names are matched against aliases, not against each other: a first column named
				// id matches a second one aliased id.
				bool firstMatches = Compare.AreEqual(first.GetName(), second.GetAlias());
				bool secondMatches = Compare.AreEqual(second.GetName(), first.GetAlias());
				retVal = firstMatches ? true : secondMatches;
			}
			return retVal;
		}
	}
}
