namespace QueryRewriting
{
	/// <summary>
	/// Decides whether two tables refer to each other by name and alias.
	/// </summary>
	internal sealed class ColumnEquivalenceChecker : EquivalenceCheckerBase
	{
		/// <summary>
		/// A null on either side counts as equivalent, so an unqualified column matches any table.
		/// </summary>
		public bool AreTablesEquivalent(SqlTable first, SqlTable second)
		{
			bool retVal;
			if (!(first != null && second != null))
			{
				retVal = true;
			}
			else
			{
				bool firstMatches = Compare.AreEqual(first.GetName(), second.GetAlias());
				bool secondMatches = Compare.AreEqual(second.GetName(), first.GetAlias());
				retVal = firstMatches ? true : secondMatches;
			}
			return retVal;
		}
	}
}
