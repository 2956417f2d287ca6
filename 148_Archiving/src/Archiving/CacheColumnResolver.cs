/*
 * Maps a clause to a column definition by its position in the clause list. The clause list, column
 * array and override array are parallel, so an index found in the clause list picks the matching
 * entry in both arrays.
 */
using System;

namespace Archiving {
	internal sealed class CacheColumnResolver : CacheResolverBase { 
		#region Fields
		private BufferList<Clause> clauses;
		private BufferList<Clause> secondaryClauses;
		private ColumnDefinition[] columns;
		private ColumnDefinition[] overrideColumns;

		#endregion

		/// <summary>
		/// The third argument is stored as overrideColumns and the fourth as columns. Both must
		/// have an entry at every index the clause list can return.
		/// </summary>
		public CacheColumnResolver(BufferList<Clause> a, BufferList<Clause> c, ColumnDefinition[] e, ColumnDefinition[] f) {
			clauses = a;
			secondaryClauses = c;
			columns = f;
			overrideColumns = e;
		} 

		/// <summary>
		/// Returns null when the clause is not in the list. Otherwise the clause's own alias and
		/// expression win, and the column's alias and default expression fill in for nulls. For
		/// example, a clause at index 2 with no alias takes columns[2].AliasName().
		/// </summary>
		public override ColumnDefinition ResolveColumn(ObjectName a, Clause c) {
			int e = clauses.IndexOf(c);
			bool p = e > - 1;
			ColumnDefinition f;
			ColumnDefinition g;
			Clause h;
			string j;
			string n;
			ColumnDefinition o;
			if (p) {
				f = columns[e];
				
				// With no override array, the plain column at the same index is the base
				// definition.
				g = overrideColumns == null ? f : overrideColumns[e];
				
				h = clauses.Get(e);
				
				j = h.GetAlias() == null ? f.AliasName() : h.GetAlias();
				
				n = h.GetExpression() == null ? f.DefaultExpression() : h.GetExpression();
				
				o = ColumnMetadata.CreateFrom(e, h.GetName(), null, j, n, g);
			} else {
				o = null;
			}
			return o;
		} 
	}
}
