namespace ConnectionProperties
{
	/// <summary>
	/// Every factory is also an ITokenReader. GetReader returns an ITokenReader separately, which
	/// need not be this instance.
	/// </summary>
	interface IContextFactory : ITokenReader
	{
		INodeContext CreateContext(CommandContext context, IBinder binder, FilterBuilder filter, DataType type);

		QueryResult Execute(IPathContext context, int mode, bool async);

		BaseConnection GetConnection();

		INodeInfo GetInfo(CommandHandle handle);

		ITokenReader GetReader();

		void Release(CommandHandle handle);

		ExecutionSettings GetSettings();

		/// <summary>
		/// Builds a path context from a handle, metadata, parameters and rows.
		/// </summary>
		IPathContext CreatePathContext(CommandHandle handle, ResultMetadata metadata, ParameterCollection parameters, RowCollection rows);
    }
}
