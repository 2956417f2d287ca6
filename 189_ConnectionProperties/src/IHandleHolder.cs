namespace ConnectionProperties
{
	interface IHandleHolder
	{
		void Release();

		ConnectionHandle GetHandle();

		object Get(ConfigOption option);
    }
}
