/*
 * Describes index metadata as a 15-column table, reusing the ColumnsSchema query methods against
 * its own descriptors and templates, which it assigns over the inherited fields. ReadIndexRows
 * turns rows from the select template into IndexInfo objects gathered by an IndexCollector.
 */
namespace Ado.Email;

internal sealed class IndexesSchema : ColumnsSchema
{
	/// <summary>
	/// The protected parameterless ColumnsSchema constructor runs implicitly, so only the
	/// descriptors and templates built here exist.
	/// </summary>
	public IndexesSchema(TableRef pConnection)
	{
		Initialize(pConnection, 15);
		columns.Add(CreateColumnDescriptor("Index", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("Ordinal", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("TableName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("ColumnName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("IndexName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("SortOrder", "VARCHAR", "20"));
		columns.Add(CreateColumnDescriptor("IsUnique", "BIT", null));
		columns.Add(CreateColumnDescriptor("IsPrimary", "BIT", null));
		columns.Add(CreateColumnDescriptor("Type", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
		columns.Add(CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
		columns.Add(CreateColumnDescriptor("Version", "VARCHAR", "50"));
		columns.Add(CreateColumnDescriptor("Edition", "VARCHAR", "50"));
		// Selects 14 columns without Index but orders ascending by Index; Ordinal is at position 0
		// and CreateTime at 11.
		columnsTemplate = BuildParameterizedQuery((new string[14]
		{
			"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type",
			"ExtraInfo", "CreateTime", "Version", "Edition"
		}), null, null, new string[1] { "Index" });
		restrictionsTemplate = BuildRestrictionQuery(null, null);
		// Unlike ColumnsSchema this insert includes Index: placeholders @p0 to @p12 cover Index
		// through CreateTime, and Version and Edition are fixed strings.
		parameterizedColumns = BuildParameterQuery(new string[15]
		{
			"Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary",
			"Type", "ExtraInfo", "CreateTime", "Version", "Edition"
		}, new object[15]
		{
			new ParameterValue("@p0"),
			new ParameterValue("@p1"),
			new ParameterValue("@p2"),
			new ParameterValue("@p3"),
			new ParameterValue("@p4"),
			new ParameterValue("@p5"),
			new ParameterValue("@p6"),
			new ParameterValue("@p7"),
			new ParameterValue("@p8"),
			new ParameterValue("@p9"),
			new ParameterValue("@p10"),
			new ParameterValue("@p11"),
			new ParameterValue("@p12"),
			ProductVersion,
			ProductEdition
		});
	}

	public IndexInfo[] ReadIndexRows(DataCursor pReader)
	{
		IndexCollector indexCollector = new IndexCollector();
		ExtraInfoReader extraInfoReader = new ExtraInfoReader();
		bool flag = true;
		while (pReader.MoveNext())
		{
			if (flag)
			{
				// Only the first row's CreateTime, at position 11, is checked against the cache
				// lifetime.
				ValidateCacheExpiry(pReader.GetValueAt(11, 6));
				flag = false;
			}
			// Plain casts: a DBNull in any of these cells throws InvalidCastException.
			int iPOS = (int)pReader.GetValueAt(0, 11);
			string pCatalog = (string)pReader.GetValueAt(1, 16);
			string pSchema = (string)pReader.GetValueAt(2, 16);
			string pTable = (string)pReader.GetValueAt(3, 16);
			string pColumnName = (string)pReader.GetValueAt(4, 16);
			string pIndexName = (string)pReader.GetValueAt(5, 16);
			string pSortOrder = (string)pReader.GetValueAt(6, 16);
			bool pIsUnique = (bool)pReader.GetValueAt(7, 3);
			bool isPrimary = (bool)pReader.GetValueAt(8, 3);
			int num = (int)pReader.GetValueAt(9, 11);
			string pExtraInfo = (string)pReader.GetValueAt(10, 16);
			// IndexInfo takes the index name before the column name and the sort order after the
			// type, unlike the read order.
			indexCollector.C(new IndexInfo(pCatalog, pSchema, pTable, pIndexName, pColumnName, pIsUnique, isPrimary, num, pSortOrder, iPOS, extraInfoReader.b(pExtraInfo)));
		}
		return indexCollector.P();
	}
}
