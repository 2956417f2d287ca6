/*
 * Reads values by ordinal and formats whole rows from a reader wrapper.
 */
namespace QueryRewriting {
	internal interface IRowFormatter
	{
		bool IsEnabled();

		object GetValue(DataReaderWrapper reader, int ordinal);

		string FormatRow(DataReaderWrapper reader);

		ColumnDescriptor GetColumn();
	}
}
