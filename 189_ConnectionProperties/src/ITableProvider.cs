namespace ConnectionProperties
{
	interface ITableProvider
	{
		TableSource GetTable();

		void SetRequest(ExecutionInfo info);
    }
}
