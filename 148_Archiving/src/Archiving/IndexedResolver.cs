/*
 * Resolves a clause to a column by position: the clause's index in the clauses list picks the
 * column at the same index in the array. A clause not in the list gives null, and the table
 * argument is not used.
 */
using System;

namespace Archiving
{
	internal class IndexedResolver : CacheResolverBase
	{
		private ColumnDefinition[] columns;
		private BufferList<Clause> clauses;

		public IndexedResolver(BufferList<Clause> clauses, ColumnDefinition[] columns)
		{
			this.clauses = clauses;
			this.columns = columns;
		}

		public override ColumnDefinition FindResource(ObjectName table, Clause clause)
		{
			int num = this.clauses.IndexOf(clause);
			ColumnDefinition result;
			bool flag = num > -1;
			if (flag)
			{
				result = this.columns[num];
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
