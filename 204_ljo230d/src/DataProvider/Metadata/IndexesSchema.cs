using System;

namespace DataProvider.Metadata
{
	/// <summary>
	/// Schema reader for indexes.
	/// </summary>
	internal sealed class IndexesSchema : ColumnsSchema {
		// {{begin constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public IndexesSchema(ConnectionContext session) {
			// init.
			Initialize(session, 15);

			// {{begin schema definition

			// -1. Index
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("Index", "INTEGER", (string)null));

			// 0. Ordinal Position
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("Ordinal", "INTEGER", (string)null));

			// 1. Table Category
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("CatalogName", "VARCHAR", "512"));

			// 2.Table schema type
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("SchemaName", "VARCHAR", "512"));

			// 3. Table Name
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("TableName", "VARCHAR", "512"));

			// 4. Column Name
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("ColumnName", "VARCHAR", "512"));

			// 5. Index Name
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("IndexName", "VARCHAR", "512"));

			// 6. Sort Order
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("SortOrder", "VARCHAR", "20"));

			// 7. Unique
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("IsUnique", "BIT", (string)null));

			// 8. Primary
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("IsPrimary", "BIT", (string)null));

			// 9. Index type
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("Type", "INTEGER", (string)null));

			// 10. ext info
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("ExtraInfo", "TEXT", "10000"));

			// 11. Create Time
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("CreateTime", "TIMESTAMP", null));

			// 12. Database RDBMS version
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("Version", "VARCHAR", "50"));

			// 13. Driver version
			base.Columns.Add(((SchemaProviderBase)this).CreateColumn("Edition", "VARCHAR", "50"));

			// }} end schema definition

			// {{begin command statement

			this.ColumnQuery = BuildSelect(new string[] {
						// 0. Ordinal Position
						"Ordinal",
						// 1. Table Category
						"CatalogName",
						// 2.Table schema type
						"SchemaName",
						// 3. Table Name
						"TableName",
						// 4. Column Name
						"ColumnName",
						// 5. Index Name
						"IndexName",
						// 6. Sort Order
						"SortOrder",
						// 7. Unique
						"IsUnique",
						// 8. Primary
						"IsPrimary",
						// 9. Index type
						"Type",
						// 10. ext info
						"ExtraInfo",
						// 11. Create Time
						"CreateTime",
						// 12. Database RDBMS version
						"Version",
						// 13. Driver version
						"Edition"
					}, (string[])null, (object[])null, new string[] { "Index" });

			// }}end command statement

			// {{begin data row

			this.ConditionBuilder = this.BuildFilter((string[])null, (object[])null);

			// The Index column is bound first, to @p0, so every later placeholder is shifted by
			// one from the select-list positions; CreateTime is @p12.
			this.ColumnSelectBuilder = BuildColumnSelect(new string[] {
						// Index
						"Index",
						// 0. Ordinal Position
						"Ordinal",
						// 1. Table Category
						"CatalogName",
						// 2.Table schema type
						"SchemaName",
						// 3. Table Name
						"TableName",
						// 4. Column Name
						"ColumnName",
						// 5. Index Name
						"IndexName",
						// 6. Sort Order
						"SortOrder",
						// 7. Unique
						"IsUnique",
						// 8. Primary
						"IsPrimary",
						// 9. Index type
						"Type",
						// 10. ext info
						"ExtraInfo",
						// 11. Create Time
						"CreateTime",
						// 12. Database RDBMS version
						"Version",
						// 13. Driver version
						"Edition"
					},
						new object[] {
						// Index
						new Udp("@p0"),
						// 0. Ordinal Position
						new Udp("@p1"),
						// 1. Table Category
						new Udp("@p2"),
						// 2.Table schema type
						new Udp("@p3"),
						// 3. Table Name
						new Udp("@p4"),
						// 4. Column Name
						new Udp("@p5"),
						// 5. Index Name
						new Udp("@p6"),
						// 6. Sort Order
						new Udp("@p7"),
						// 7. Unique
						new Udp("@p8"),
						// 8. Primary
						new Udp("@p9"),
						// 9. Index type
						new Udp("@p10"),
						// 10. ext info
						new Udp("@p11"),
						// 11. Create Time
						new Udp("@p12"),
						// 12. Database RDBMS version
						VersionValue,
						// 13. Driver version
						EditionValue
					});
			// end data row}}
		}

		// end constructor}}

		/// <summary>
		/// Convert each of retrieved data row to an index row, and return
		/// all index rows in array.
		/// </summary>
		public IndexRow[] ReadIndexRows(RecordReader reader) {
			IndexRowBuilder keys = new IndexRowBuilder();
			ExtraInfoParser parser = new ExtraInfoParser();

			bool first = true;
			while (reader.ea()) {

				// check the cache expiry with the first row.
				if (first) {
					// Position 11 is CreateTime in the index select list; only the first row is
					// checked.
					base.CheckCacheExpiry(reader.vU(11, 6));
					first = false;
				}// end if

				// get key object from data row.
				int ordinal = (int) reader.vU(0, 11);
				// catalogName
				string catalog = (string) reader.vU(1, 16);
				// SchemaName
				string schema = (string) reader.vU(2, 16);
				// TableName
				string table = (string) reader.vU(3, 16);
				// ColumnName
				string column = (string) reader.vU(4, 16);
				// IndexName
				string name = (string) reader.vU(5, 16);
				// SortOrder
				string sortOrder = (string) reader.vU(6, 16);
				// IsUnique
				bool unique = (bool) reader.vU(7, 3);
				// IsPrimary
				bool primary = (bool) reader.vU(8, 3);
				// Type
				int type = (int) reader.vU(9, 11);
				// ExtraInfo
				string attributes = (string) reader.vU(10, 16);

				// column store.
				keys.S(
					new IndexRow(
						catalog, schema, table, name, column,
						unique, primary, type, sortOrder, ordinal,
						parser.N(attributes)
					)
				);
				
			} // end while

			IndexRow[] array = keys.y();

			return array;
		}
	}
}
