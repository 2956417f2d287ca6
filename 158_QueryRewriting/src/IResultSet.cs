/*
 * Result-shape contract with a distinct flag, an aggregation check, alias resolution, column
 * lookup and predicate acceptance.
 */
namespace QueryRewriting {
	internal interface IResultSet
	{
		void SetDistinct(bool distinct);

		bool IsDistinct();

		bool IsAggregated();

		string ResolveAlias(string name);

		ColumnSpec GetColumn(NamedReference reference);

		bool Accepts(PredicateInfo predicate);
	}
}
