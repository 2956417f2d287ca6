namespace ConnectionProperties
{
	interface IPairCollector
	{
		void Collect(PairContext context, FilterBuilder nodeId, ColumnEntry column, ColumnInfo info);

		void CollectWith(PairContext context, FilterBuilder nodeId, ColumnEntry column, ProviderException error, bool[] flags);
    }
}
