/*
 * Combines primary-key and foreign-key columns of a single table into one twelve-column rowset.
 * ReadRows first uses the IsKey and IsForeignKey filters to decide which of two lookups to run. It
 * then appends key columns from the provider's column metadata, followed by foreign-key columns
 * from its foreign-key lookup, applying the same column-name filter to both. Key rows leave the
 * foreign-key and referenced fields null, while foreign-key rows carry the referenced table and
 * column. Each lookup has its own error handling, so one can fail quietly while the other still
 * adds rows.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class KeyColumnsSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions 0 to 11, used by Initialize and by both row builders in ReadRows.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 TableIndex = 2;

		public static readonly Int32 ColumnIndex = 3;

		public static readonly Int32 IsKeyIndex = 4;

		public static readonly Int32 IsForeignKeyIndex = 5;

		public static readonly Int32 PrimaryKeyNameIndex = 6;

		public static readonly Int32 ForeignKeyNameIndex = 7;

		public static readonly Int32 ReferencedCatalogIndex = 8;

		public static readonly Int32 ReferencedSchemaIndex = 9;

		public static readonly Int32 ReferencedTableIndex = 10;

		public static readonly Int32 ReferencedColumnIndex = 11;

		public KeyColumnsSchema ()
			: base ("sys_keycolumns")
		{
		}

		public override void Initialize ()
		{
			// Twelve fixed slots and no extra columns.
			this.FixedColumnCount = 12;
			ExtraColumns = new ColumnDefinition[0];
			this.Columns = new FieldDescriptor[this.FixedColumnCount + ExtraColumns.Length];
			this.Columns[KeyColumnsSchema.CatalogIndex] = StringColumn (KeyColumnsSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[KeyColumnsSchema.SchemaIndex] = StringColumn (KeyColumnsSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[KeyColumnsSchema.TableIndex] = StringColumn (KeyColumnsSchema.TableIndex, "TableName", 512);
			this.Columns[KeyColumnsSchema.ColumnIndex] = StringColumn (KeyColumnsSchema.ColumnIndex, "ColumnName", 512);
			this.Columns[KeyColumnsSchema.IsKeyIndex] = this.BoolColumn (KeyColumnsSchema.IsKeyIndex, "IsKey");
			this.Columns[KeyColumnsSchema.IsForeignKeyIndex] = this.BoolColumn (KeyColumnsSchema.IsForeignKeyIndex, "IsForeignKey");
			this.Columns[KeyColumnsSchema.PrimaryKeyNameIndex] = StringColumn (KeyColumnsSchema.PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.Columns[KeyColumnsSchema.ForeignKeyNameIndex] = StringColumn (KeyColumnsSchema.ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.Columns[KeyColumnsSchema.ReferencedCatalogIndex] = StringColumn (KeyColumnsSchema.ReferencedCatalogIndex, "ReferencedCatalogName", 512);
			this.Columns[KeyColumnsSchema.ReferencedSchemaIndex] = StringColumn (KeyColumnsSchema.ReferencedSchemaIndex, "ReferencedSchemaName", 512);
			this.Columns[KeyColumnsSchema.ReferencedTableIndex] = StringColumn (KeyColumnsSchema.ReferencedTableIndex, "ReferencedTableName", 512);
			this.Columns[KeyColumnsSchema.ReferencedColumnIndex] = StringColumn (KeyColumnsSchema.ReferencedColumnIndex, "ReferencedColumnName", 512);
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			string catalog = this.GetFilterValue (query, "CatalogName", options);
			string schema = this.GetFilterValue (query, "SchemaName", options);
			string table = this.GetFilterValue (query, "TableName", options);
			IssueList<RowData> rows = new IssueList<RowData>();
			// A table name that is non-empty and a pattern returns an empty list at once. Only a
			// missing table or an exact name goes on to the lookups.
			Boolean flag = ValueHelper.IsNullOrEmpty (table) || !global::ValueHelper.IsPattern (table);
			if (!flag) {
				return rows;
			}
			RowsetBase.ColumnFilter columnFilter = this.GetColumnFilter (query, "ColumnName", options);
			String foreignKeyFilter = this.GetFilterValue (query, "IsForeignKey", options);
			String keyFilter = this.GetFilterValue (query, "IsKey", options);
			// If both filters are given, each converts with a false fallback. If only IsForeignKey
			// is given, foreign keys follow it and key columns are off. If only IsKey is given,
			// key columns follow it with a true fallback and foreign keys are off. If neither is
			// given, both are on. For example, IsKey "true" alone yields key rows only.
			flag = (foreignKeyFilter == null || keyFilter == null);
			Boolean includeForeignKeys;
			Boolean includeKeys;
			if (!flag) {
				includeForeignKeys = ValueHelper.ToBoolean (foreignKeyFilter, false);
				includeKeys = ValueHelper.ToBoolean (keyFilter, false);
			} else {
				flag = (foreignKeyFilter == null || keyFilter != null);
				if (!flag) {
					includeForeignKeys = ValueHelper.ToBoolean (foreignKeyFilter, false);
					includeKeys = false;
				} else {
					flag = (foreignKeyFilter != null || keyFilter == null);
					if (!flag) {
						includeForeignKeys = false;
						includeKeys = ValueHelper.ToBoolean (keyFilter, true);
					} else {
						includeForeignKeys = true;
						includeKeys = true;
					}
				}
			}
			flag = !includeKeys;
			if (!flag) {
				MetadataOptions metadataOptions = new MetadataOptions ();
				// Column metadata is fetched uncached, with keys, descriptions and hidden columns
				// included; only columns whose IsKey is true become rows.
				metadataOptions.IncludeKeys = true;
				metadataOptions.UseCache = false;
				metadataOptions.IncludeDescriptions = true;
				metadataOptions.IncludeHidden = true;
				// The try covers the whole loop, so if an exception is swallowed partway, the rows
				// already added stay in the result.
				try {
					FieldDescriptor[] columns = provider.GetColumns (catalog, schema, table, metadataOptions);
					for (Int32 index = 0; columns != null && index < columns.Length; index++) {
						FieldDescriptor column = columns[index];
						flag = column.IsKey ();
						if (!flag) {
							continue;
						}
						// A pattern takes precedence over an exact value, and the value comparison
						// ignores case. With neither set, every key column is kept.
						flag = columnFilter.Pattern == null;
						if (!flag) {
							flag = ValueHelper.MatchesPattern (columnFilter.Pattern, column.GetName ());
							if (!flag) {
								continue;
							}
						} else {
							flag = columnFilter.Value == null;
							if (!flag) {
								flag = ValueHelper.EqualsIgnoreCase (columnFilter.Value, column.GetName ());
								if (!flag) {
									continue;
								}
							}
						}
						ColumnList values = new ColumnList (this.Columns.Length);
						values.SetCount (this.Columns.Length);
						values.SetValue (KeyColumnsSchema.CatalogIndex, column.GetCatalog ());
						values.SetValue (KeyColumnsSchema.SchemaIndex, column.GetSchema ());
						values.SetValue (KeyColumnsSchema.TableIndex, column.GetTable ());
						values.SetValue (KeyColumnsSchema.ColumnIndex, column.GetName ());
						// Key rows are marked with the literal strings "true" and "false", and the
						// foreign-key name and referenced fields are set to null explicitly.
						values.SetValue (KeyColumnsSchema.IsKeyIndex, "true");
						values.SetValue (KeyColumnsSchema.IsForeignKeyIndex, "false");
						String primaryKeyName = column.GetProperty ("PrimaryKeyName");
						// PrimaryKeyName is written only when the column's property is non-empty.
						flag = ValueHelper.IsNullOrEmpty (primaryKeyName);
						if (!flag) {
							values.SetValue (KeyColumnsSchema.PrimaryKeyNameIndex, primaryKeyName);
						}
						values.SetValue (KeyColumnsSchema.ForeignKeyNameIndex, null);
						values.SetValue (KeyColumnsSchema.ReferencedCatalogIndex, null);
						values.SetValue (KeyColumnsSchema.ReferencedSchemaIndex, null);
						values.SetValue (KeyColumnsSchema.ReferencedTableIndex, null);
						values.SetValue (KeyColumnsSchema.ReferencedColumnIndex, null);
						FillExtraValues (values, (ColumnMetadata)column);
						RowData row = new RowResult (new RowEnvelope ("", new RowDefinition (false, RowSchema, values, null)), true);
						rows.Add (row);
					}
				} catch (System.Exception ex) {
					flag = !ShouldRethrow (source, ex);
					if (!flag) {
						throw;
					}
				}
			}
			flag = !includeForeignKeys;
			if (!flag) {
				try {
					// Direction 1 asks for keys owned by this table, the same direction the
					// foreign-keys rowset uses for non-export requests.
					ForeignKeyInfo[] foreignKeys = provider.GetForeignKeys (catalog, schema, table, 1);
					for (Int32 index = 0; foreignKeys != null && index < foreignKeys.Length; index++) {
						ForeignKeyInfo foreignKey = foreignKeys[index];
						// Applies the same column-name rule as for key rows, tested against the
						// foreign key's own column.
						if (columnFilter.Pattern != null) {
							if (!ValueHelper.MatchesPattern (columnFilter.Pattern, foreignKey.GetColumn ())) {
								continue;
							}
						} else if (columnFilter.Value != null && !ValueHelper.EqualsIgnoreCase (columnFilter.Value, foreignKey.GetColumn ())) {
							continue;
						}
						ColumnList values = new ColumnList (this.Columns.Length);
						values.SetCount (this.Columns.Length);
						values.SetValue (KeyColumnsSchema.CatalogIndex, foreignKey.GetCatalog ());
						values.SetValue (KeyColumnsSchema.SchemaIndex, foreignKey.GetSchema ());
						values.SetValue (KeyColumnsSchema.TableIndex, foreignKey.GetTable ());
						values.SetValue (KeyColumnsSchema.ColumnIndex, foreignKey.GetColumn ());
						values.SetValue (KeyColumnsSchema.IsKeyIndex, "false");
						values.SetValue (KeyColumnsSchema.IsForeignKeyIndex, "true");
						values.SetValue (KeyColumnsSchema.PrimaryKeyNameIndex, foreignKey.GetPrimaryKeyName ());
						values.SetValue (KeyColumnsSchema.ForeignKeyNameIndex, foreignKey.GetForeignKeyName ());
						String referencedCatalog = foreignKey.GetReferencedCatalog ();
						// A missing referenced catalog or schema falls back to the provider
						// defaults, as in the foreign-keys rowset.
						values.SetValue (KeyColumnsSchema.ReferencedCatalogIndex, referencedCatalog != null ? referencedCatalog : provider.GetDefaultCatalog ());
						String referencedSchema = foreignKey.GetReferencedSchema ();
						values.SetValue (KeyColumnsSchema.ReferencedSchemaIndex, referencedSchema != null ? referencedSchema : provider.GetDefaultSchema ());
						values.SetValue (KeyColumnsSchema.ReferencedTableIndex, foreignKey.GetReferencedTable ());
						values.SetValue (KeyColumnsSchema.ReferencedColumnIndex, foreignKey.GetReferencedColumn ());
						FillExtraValues (values, (ColumnMetadata)foreignKey);
						RowData row = new RowResult (new RowEnvelope ("", new RowDefinition (false, RowSchema, values, null)), true);
						rows.Add (row);
					}
				} catch (System.Exception ex) {
					// A swallowed error here keeps any key rows gathered earlier.
					flag = !ShouldRethrow (source, ex);
					if (!flag) {
						throw;
					}
				}
			}
			// Key rows always come before foreign-key rows in the result.
			return rows;
		}
	}
}
