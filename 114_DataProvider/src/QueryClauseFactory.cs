/*
 * Maps a clause name to its writer: TEXT, in any letter case, gives a TextClause, and any other
 * name returns null.
 */
using System;

namespace DataProvider
{
	internal sealed class QueryClauseFactory
	{
		internal static QueryClause CreateFor (String field, Collection<TableSource> v)
		{
			QueryClause keyword;
			if (NameUtil.EqualsIgnoreCase ("TEXT", field)) {
				keyword = new TextClause (v);
			} else {
				keyword = null;
			}

			return keyword;
		}
	}
}
