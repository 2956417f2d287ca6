namespace ConnectionProperties
{
	interface IScanResult
	{
		ResultMetadata[] GetResults();

		bool HasMore();

		int GetCount();
    }
}
