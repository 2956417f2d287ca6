/*
 * Caches predicates with row buckets per table, read back as ordered groups by table and level.
 */
namespace DataProvider
{
	internal interface IPredicateCache
	{
		void AddEntry(TableRef table, IColumnPredicate predicate, RowBucket bucket, bool replace);
		/// <summary>
		/// Same signature as ITreeContext.GetRangeMap.
		/// </summary>
		OrderedStore<IColumnPredicate, RowBucket> GetGroups(TableRef table, int level);
		void Clear();
	}
}
