/*
 * Reuses ColumnsCollection to describe the 15-column index metadata table. Its constructor
 * replaces the inherited select, list and write commands with index versions, so the inherited
 * GetColumns, GetColumnList and BuildQuery run against index columns. Its own ReadColumns turns
 * rows into ExtendedConnectionOptions objects.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// The base's parameterless constructor runs implicitly, so only SchemaCollection's version and
	/// edition setup happens before the Initialize call below.
	/// </summary>
	internal sealed class IndexesCollection : ColumnsCollection
	{
		public IndexesCollection(SelectQuery session)
		{
			base.Initialize(session, 15);
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("Index", "INTEGER", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("Ordinal", "INTEGER", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("TableName", "VARCHAR", "512"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("IndexName", "VARCHAR", "512"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("IsUnique", "BIT", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("IsPrimary", "BIT", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("Type", "INTEGER", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("Version", "VARCHAR", "50"));
			base.ColumnDefinitions.Add(base.CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// The select list order sets the read positions: Ordinal is 0, IndexName 5, ExtraInfo
			// 10 and CreateTime 11. Rows are sorted ascending by Index.
			base.ColumnsCommand = base.BuildSchemaCommand(new string[]
			{
				"Ordinal",
				"CatalogName",
				"SchemaName",
				"TableName",
				"ColumnName",
				"IndexName",
				"SortOrder",
				"IsUnique",
				"IsPrimary",
				"Type",
				"ExtraInfo",
				"CreateTime",
				"Version",
				"Edition"
			}, null, null, new string[]
			{
				"Index"
			});
			base.ListCommand = base.BuildFilterSelector(null, null);
			// Index through CreateTime take @p0 to @p12, and Version and Edition are fixed
			// strings.
			base.ColumnsQuery = base.BuildParameterCommand(new string[]
			{
				"Index",
				"Ordinal",
				"CatalogName",
				"SchemaName",
				"TableName",
				"ColumnName",
				"IndexName",
				"SortOrder",
				"IsUnique",
				"IsPrimary",
				"Type",
				"ExtraInfo",
				"CreateTime",
				"Version",
				"Edition"
			}, new object[]
			{
				new VariableExpression("@p0"),
				new VariableExpression("@p1"),
				new VariableExpression("@p2"),
				new VariableExpression("@p3"),
				new VariableExpression("@p4"),
				new VariableExpression("@p5"),
				new VariableExpression("@p6"),
				new VariableExpression("@p7"),
				new VariableExpression("@p8"),
				new VariableExpression("@p9"),
				new VariableExpression("@p10"),
				new VariableExpression("@p11"),
				new VariableExpression("@p12"),
				this.VersionText,
				this.EditionText
			});
		}

		/// <summary>
		/// Hides, rather than overrides, the base ReadColumns, so a call through a
		/// ColumnsCollection reference runs the base version and reads column-metadata positions.
		/// Values are cast directly, so a DBNull in any position throws InvalidCastException.
		/// </summary>
		public ExtendedConnectionOptions[] ReadColumns(IItemCollection items)
		{
			KeyColumnList keys = new KeyColumnList();
			ValueConverter converter = new ValueConverter();
			bool isFirstRow = true;
			while (items.IsReadOnly())
			{
				bool checkExpiry = isFirstRow;
				if (checkExpiry)
				{
					// Only the first row's CreateTime, at position 11, is checked for expiry.
					base.ValidateNotExpired(items.GetItemPair(11, 6));
					isFirstRow = false;
				}
				int ordinal = (int)items.GetItemPair(0, 11);
				string catalog = (string)items.GetItemPair(1, 16);
				string schema = (string)items.GetItemPair(2, 16);
				string table = (string)items.GetItemPair(3, 16);
				string column = (string)items.GetItemPair(4, 16);
				string indexName = (string)items.GetItemPair(5, 16);
				string sortOrder = (string)items.GetItemPair(6, 16);
				bool isUnique = (bool)items.GetItemPair(7, 3);
				bool isPrimary = (bool)items.GetItemPair(8, 3);
				int type = (int)items.GetItemPair(9, 11);
				string extraInfo = (string)items.GetItemPair(10, 16);
				// The constructor order differs from the read order: indexName comes before
				// column, and ordinal is passed last.
				keys.b(new ExtendedConnectionOptions(catalog, schema, table, indexName, column, isUnique, isPrimary, type, sortOrder, ordinal, converter.k(extraInfo)));
			}
			ExtendedConnectionOptions[] result = keys.ToArray();
			return result;
		}
	}
}
