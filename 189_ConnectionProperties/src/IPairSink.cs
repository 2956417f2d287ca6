namespace ConnectionProperties
{
	interface IPairSink
	{
		void Pair(PairContext context, FilterBuilder nodeId);
    }
}
