namespace ConnectionProperties
{
	interface ICancelCheck
	{
		bool IsCancelled();
    }
}
