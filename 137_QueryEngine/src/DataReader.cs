/*
 * Row reader contract: Read moves to the next row, values and null checks go by column ordinal,
 * and columns are described by IColumnInfo.
 */
namespace QueryEngine {
	internal interface DataReader {
		bool Read();
		bool HasRows();
		bool IsNull(int ordinal);
		void Close();
		QueryEngine.IColumnInfo[] GetColumns();
		object GetValue(int ordinal);
		object GetMappedValue(int ordinal, int mapping);
		int FieldCount();
		int RowCount();
		void ApplyFilter(QueryEngine.IVisitor2 visitor);
	}
}
