namespace ConnectionProperties
{
	interface IRowFactory
	{
		EvdeFenStatement Create(DataConnection connection, int mode, string sql);

		EvdeFenStatement CreateFrom(DataConnection connection, ResultMetadata metadata);
    }
}
