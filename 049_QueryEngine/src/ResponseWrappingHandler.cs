/*
 * Wraps the reader from the base source in a CdcTableDecorator, passing the handle and values
 * through unchanged.
 */
namespace QueryEngine
{
	internal sealed class ResponseWrappingHandler : MySqlBinlogSource
	{
		public ResponseWrappingHandler(MySqlDataProvider provider, AdapterOptions options) : base(provider, options)
		{
		}

		public override DbConnection2 CreateReader(ConnectionHandle handle, DataValueCollection values)
		{
			// Casting through object moves the type check to runtime, so a base reader that isn't
			// a CdcResultSet throws InvalidCastException.
			CdcResultSet resultSet = (CdcResultSet)(object)base.CreateReader(handle, values);
			DbConnection2 reader = new CdcTableDecorator(resultSet);
			return reader;
		}
	}
}
