/*
 * Reuses the column-metadata machinery for index rows: it replaces the inherited templates with a
 * 15-column index layout, so the inherited CreateColumnDefinition and FilterColumns query index
 * data, and adds ReadIndexes to turn reader rows into IndexRecord objects. Its constructor
 * performs all setup itself, since the ColumnsSchema constructor it runs does nothing.
 */
namespace BigQueryConnector
{
	internal sealed class IndexesSchema : ColumnsSchema
	{
		public IndexesSchema(DatasetReference connection)
		{
			// Initialize must run before the Add and Build calls; capacity 15 equals the number of
			// definitions added below.
			Initialize(connection, 15);
			// The cast reaches the base definition builder, which ColumnsSchema hides with a query
			// method of the same signature.
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("Index", "INTEGER", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("Ordinal", "INTEGER", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("TableName", "VARCHAR", "512"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("IndexName", "VARCHAR", "512"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("IsUnique", "BIT", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("IsPrimary", "BIT", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("Type", "INTEGER", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("Version", "VARCHAR", "50"));
			ColumnDefinitions.Add(((MetadataSchemaBase)this).CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// Selects 14 columns, leaving out Index but sorting ascending by it; ReadIndexes
			// depends on this order, for example CreateTime at position 11.
			ColumnsQuery = BuildSchemaQuery(new string[14]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type",
				"ExtraInfo", "CreateTime", "Version", "Edition"
			}, null, null, new string[1]
			{
				"Index"
			});
			ColumnsFilterCommand = BuildFilterCommand(null, null);
			// Placeholders @p0 to @p12 cover the first 13 names, and the product strings fill
			// Version and Edition as fixed literals.
			ColumnsParameterizedQuery = BuildParameterizedQuery(new string[15]
			{
				"Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary",
				"Type", "ExtraInfo", "CreateTime", "Version", "Edition"
			}, new object[15]
			{
				new Literal("@p0"),
				new Literal("@p1"),
				new Literal("@p2"),
				new Literal("@p3"),
				new Literal("@p4"),
				new Literal("@p5"),
				new Literal("@p6"),
				new Literal("@p7"),
				new Literal("@p8"),
				new Literal("@p9"),
				new Literal("@p10"),
				new Literal("@p11"),
				new Literal("@p12"),
				ProductVersion,
				ProductEdition
			});
		}

		/// <summary>
		/// Reads positions 0 to 10 with direct casts and no defaults, checks cache expiry only on
		/// the first row, and returns an empty array for an empty reader. The IndexRecord
		/// constructor takes its arguments in a different order from the read order.
		/// </summary>
		public IndexRecord[] ReadIndexes(DataReader reader)
		{
			IndexRecordList records = new IndexRecordList();
			ColumnNameMapper mapper = new ColumnNameMapper();
			bool flag = true;
			while (reader.aV())
			{
				if (flag)
				{
					CheckCacheExpiry(reader.RV(11, 6));
					flag = false;
				}
				int ordinal = (int)reader.RV(0, 11);
				string catalogName = (string)reader.RV(1, 16);
				string schemaName = (string)reader.RV(2, 16);
				string tableName = (string)reader.RV(3, 16);
				string columnName = (string)reader.RV(4, 16);
				string indexName = (string)reader.RV(5, 16);
				string sortOrder = (string)reader.RV(6, 16);
				bool isUnique = (bool)reader.RV(7, 3);
				bool isPrimary = (bool)reader.RV(8, 3);
				int type = (int)reader.RV(9, 11);
				string extraInfo = (string)reader.RV(10, 16);
				records.b(new IndexRecord(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type, sortOrder, ordinal, mapper.L(extraInfo)));
			}
			IndexRecord[] result = records.t();
			return result;
		}
	}
}
