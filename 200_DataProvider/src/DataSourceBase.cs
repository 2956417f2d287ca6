/*
 * Abstract IRowHandler whose Execute yields a DataStream for one field of a record.
 */
namespace DataProvider {
		internal abstract class DataSourceBase : IRowHandler {
				public abstract DataStream Execute(ConnectionContext query, ConnectionSettings5 field, AttributeCollection2 record);
		}
}
