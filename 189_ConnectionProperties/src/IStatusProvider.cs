namespace ConnectionProperties
{
	interface IStatusProvider
	{
		CommandHandle GetSource2();
    }
}
