/*
 * Saves tables and their indexes, commits, and loads the root, tables and schemas.
 */
namespace QueryRewriting {
	internal interface IStatementSink
	{
		void SaveTable(TableInfo table);

		void SaveTableIndexes(MappingSpec table, ColumnDescriptor[] columns);

		void Commit();

		void LoadRoot();

		void LoadTable(MappingSpec table);

		void LoadSchema(SchemaInfo schema);
	}
}
