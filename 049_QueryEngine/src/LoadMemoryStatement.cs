/*
 * Runs a statement that loads data into the cache. Validation rejects it when it is restricted and
 * the connection does not allow the cache flag. Execution returns an empty result when the cache
 * is disabled, and otherwise builds and runs a cache command over the statement's load source.
 */
namespace QueryEngine
{
	internal sealed class LoadMemoryStatement : StatementBase
	{
		protected internal override void ValidateCommand()
		{
			base.ValidateCommand();
			// Only restricted statements are checked; the error names the operation as LOADMEMORY.
			if (this.IsRestricted && !connection.IsAllowed(CacheOperationFlags.CacheFlag))
			{
				string source = "LoadMemoryQueryStatement";
				string message = "The provider does not allow the \"{0}\" operation.";
				object[] args = new object[1];
				args[0] = "LOADMEMORY";
				throw ErrorFactory.Create(source, message, args);
			}
		}

		protected internal override DbConnection2 ExecuteCache()
		{
			DbConnection2 result;
			if (connection.IsCacheDisabled())
			{
				// With the cache disabled the result has no columns and no rows, built from an
				// empty column array and an empty batch list.
				result = new ResultSetBuilder(connection, null).ApplyFilter(new ColumnMetadata[0], new ValueList<CellBatch>()).GetResultSet();
			}
			else
			{
				ProviderHandle handle = statement.GetLoadSource();
				// The load source text is parsed and its root's table name becomes the only
				// selected field.
				IQueryNode source = SqlText.Parse(handle.GetText()).GetRoot();
				ConnectionBuilder builder = new ConnectionBuilder((SqlDialect2)null);
				builder.AddField(new QueryField(source.GetTableName()));
				builder.SetSource(source);
				// The command gets its transaction, connection and text, is opened with a fetch
				// size of 1 and only then executed.
				CacheCommand command = new CacheCommand(false);
				command.SetTransaction(connection.GetCacheProvider(false));
				command.SetConnection(connection);
				command.Initialize(new SqlText((IQueryNode)builder));
				command.SetFetchSize(1);
				command.Open();
				result = command.Execute(executeOptions);
			}
			return result;
		}
	}
}
