/*
 * Type-info source: set the provider name, list type info, name a column's type, test for
 * auto-increment, and convert values per column and index.
 */
namespace QueryEngine {
	internal interface NameFormulaSource {
		void SetProviderName(string name);
		QueryEngine.ParameterInfo2[] GetTypeInfo();
		string GetTypeNameFor(QueryEngine.IColumnInfo column);
		bool IsAutoIncrement(QueryEngine.IColumnInfo column, int index);
		object ConvertValue(object value, QueryEngine.IColumnInfo column, int index);
	}
}
