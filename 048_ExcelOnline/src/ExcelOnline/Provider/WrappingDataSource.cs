/*
 * Runs queries through the base data source and returns each result wrapped in a
 * WrappedResultReader.
 */
using System.Data.Common;

namespace ExcelOnline.Provider
{
	internal sealed class WrappingDataSource : DataSourceBase
	{
        public WrappingDataSource(ConnectionContext context, ProviderSettings settings) : base(context, settings)
        {
        }

        public override ResultReader ExecuteQuery(QueryStatement statement, ExecutionOptions options)
        {
            // The cast throws InvalidCastException if the base reader isn't a BaseResultReader.
            return new WrappedResultReader((BaseResultReader)base.ExecuteQuery(statement, options));
        }
	}
}
