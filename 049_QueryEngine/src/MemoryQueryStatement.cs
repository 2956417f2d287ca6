/*
 * Runs a memory query against the connection's cache provider. Validation rejects restricted
 * statements when the cache flag is not allowed; execution prepares the statement's memory source
 * text as plain command text and executes it.
 */
namespace QueryEngine
{
	internal sealed class MemoryQueryStatement : StatementBase
	{
		protected internal override void ValidateCommand()
		{
			base.ValidateCommand();
			if (this.IsRestricted && !connection.IsAllowed(CacheOperationFlags.CacheFlag))
			{
				string source = "MemoryQueryStatement";
				string message = "The provider does not allow the \"{0}\" operation.";
				object[] args = new object[1];
				args[0] = "MEMORYQUERY";
				throw ErrorFactory.Create(source, message, args);
			}
		}

		protected internal override DbConnection2 ExecuteCache()
		{
			BaseProvider provider = connection.GetCacheProvider(false);
			// The prepared query is kept in preparedQuery as well as passed straight to Execute.
			this.preparedQuery = provider.Prepare(new SessionContext(new SqlText(statement.GetMemorySource().GetText(), (IQueryNode)null, CommandKind.Text), 1));
			DbConnection2 result = provider.Execute(this.preparedQuery, executeOptions, 0);
			return result;
		}
	}
}
