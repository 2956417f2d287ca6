namespace ConnectionProperties
{
	interface IPairReader
	{
		bool Accept(ConnectionHandle handle);

		ISchemaLoader ReadFirst();

		ISchemaLoader ReadLast();
    }
}
