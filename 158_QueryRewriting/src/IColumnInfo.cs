/*
 * Exposes query definitions, a count and two completeness flags.
 */
namespace QueryRewriting {
	internal interface IColumnInfo
	{
		QueryDefinition[] GetQueries();

		bool IsComplete();

		int GetCount();

		bool IsPartial();
	}
}
