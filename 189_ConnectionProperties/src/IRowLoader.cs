namespace ConnectionProperties
{
	interface IRowLoader
	{
		void Load(ResultMetadata metadata);

		void Unload();
    }
}
