/*
 * Hands a source result set to the base reader and sets the column metadata to an array the caller
 * supplies.
 */
namespace QueryEngine
{
	internal sealed class StaticMetadataResultSet : DataReaderBase
	{
		public StaticMetadataResultSet(IConnectionSettings settings, DbConnection2 source, ColumnMetadata[] columns)
			: base(settings, source)
		{
			Columns = columns;
		}
	}
}
