namespace ConnectionProperties
{
	interface ISessionBuilder
	{
		IResultSet Build(ReaderFactory factory, DataConnection connection, IDocumentAccessor accessor, ParameterSet parameters, CommandHandle handle, CommandRequest request, object state, int mode);
    }
}
