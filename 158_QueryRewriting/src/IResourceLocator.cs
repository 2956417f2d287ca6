/*
 * Record store that also looks up table info and columns by catalog, schema and name.
 */
namespace QueryRewriting {
	internal interface IResourceLocator : IRecordStore
	{
		TableInfo GetTable(string catalog, string schema, string name);

		ColumnDescriptor[] GetColumns(string catalog, string schema, string name);
	}
}
