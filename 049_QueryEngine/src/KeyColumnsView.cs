/*
 * Serves the sys_keycolumns system table, which lists key columns and foreign-key columns in one
 * result. BuildRows reads the IsKey and IsForeignKey values to decide which of two passes run. The
 * first pass emits a row for each column from GetColumns whose IsHidden() is true, and the second
 * emits a row for each imported foreign key from GetForeignKeys. Both passes apply the same
 * ColumnName filter and write the same twelve cells, with IsKey and IsForeignKey set to opposite
 * values. Rows from the key pass always precede rows from the foreign-key pass.
 */
using System;

namespace QueryEngine
{
	internal sealed class KeyColumnsView : SystemTableBase
	{
		#region Fields (12) 

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int IsKeyIndex = 4;
		public static readonly int IsForeignKeyIndex = 5;
		public static readonly int PrimaryKeyNameIndex = 6;
		public static readonly int ForeignKeyNameIndex = 7;
		public static readonly int ReferencedCatalogNameIndex = 8;
		public static readonly int ReferencedSchemaNameIndex = 9;
		public static readonly int ReferencedTableNameIndex = 10;
		public static readonly int ReferencedColumnNameIndex = 11;

		#endregion Fields 

		#region Constructors (1) 

		public KeyColumnsView() : base("sys_keycolumns") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			this.ColumnOffset = 12;
			this.ColumnSpecs = new ColumnDefinition[0];

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableNameIndex] = this.CreateSizedColumn(TableNameIndex, "TableName", 512);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 512);
			this.Columns[IsKeyIndex] = this.CreateDefaultColumn(IsKeyIndex, "IsKey");
			this.Columns[IsForeignKeyIndex] = this.CreateDefaultColumn(IsForeignKeyIndex, "IsForeignKey");
			this.Columns[PrimaryKeyNameIndex] = this.CreateSizedColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.Columns[ForeignKeyNameIndex] = this.CreateSizedColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.Columns[ReferencedCatalogNameIndex] = this.CreateSizedColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			this.Columns[ReferencedSchemaNameIndex] = this.CreateSizedColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			this.Columns[ReferencedTableNameIndex] = this.CreateSizedColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			this.Columns[ReferencedColumnNameIndex] = this.CreateSizedColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			string catalog = this.ResolveName(source, "CatalogName", values);
			string schema = this.ResolveName(source, "SchemaName", values);
			string tableName = this.ResolveName(source, "TableName", values);

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			// A table name that DataTypeMapper reports as reserved yields no rows at all; a null
			// or empty table name skips this check.
			if (!StringUtil.IsNullOrEmpty(tableName) && DataTypeMapper.IsReservedTableName(tableName))
			{
				return rows;
			}

			LikeClause columnFilter = this.ResolveLikeClause(source, "ColumnName", values);
			string foreignKeyText = this.ResolveName(source, "IsForeignKey", values);
			string keyText = this.ResolveName(source, "IsKey", values);

			bool includeForeignKeys;
			bool includeKeys;

			// When both flags are given, each is parsed with false as ToBool's second argument.
			// When only IsForeignKey is given, keys are excluded. When only IsKey is given,
			// foreign keys are excluded and ToBool gets true instead. When neither is given, both
			// passes run. Example: IsKey = "true" alone gives includeKeys true and
			// includeForeignKeys false.
			if (foreignKeyText != null && keyText != null)
			{
				includeForeignKeys = StringUtil.ToBool(foreignKeyText, false);
				includeKeys = StringUtil.ToBool(keyText, false);
			}
			else if (foreignKeyText != null)
			{
				includeForeignKeys = StringUtil.ToBool(foreignKeyText, false);
				includeKeys = false;
			}
			else if (keyText != null)
			{
				includeForeignKeys = false;
				includeKeys = StringUtil.ToBool(keyText, true);
			}
			else
			{
				includeForeignKeys = true;
				includeKeys = true;
			}

			if (includeKeys)
			{
				OptionSetTwo options = new OptionSetTwo();
				options.Visible = true;
				options.Enabled = false;
				options.Sortable = true;
				options.Locked = true;

				// Each pass has its own try, so if the key pass throws and the exception is not
				// rethrown, the rows added so far are kept and the foreign-key pass still runs.
				try
				{
					ColumnMetadata[] columns = conn.GetColumns(catalog, schema, tableName, options);

					for (int i = 0; columns != null && i < columns.Length; i++)
					{
						ColumnMetadata column = columns[i];

						// Only columns whose IsHidden() is true count as key columns here; every
						// other column is skipped.
						if (!column.IsHidden())
							continue;

						// A Pattern is matched with IsLike. Without one, a non-null Escape must
						// equal the name through NameEquals. With neither, every column passes.
						if (columnFilter.Pattern != null)
						{
							if (!StringUtil.IsLike(columnFilter.Pattern, column.GetDisplayName()))
								continue;
						}
						else if (columnFilter.Escape != null)
						{
							if (!StringUtil.NameEquals(columnFilter.Escape, column.GetDisplayName()))
								continue;
						}

						CellBatch cells = new CellBatch(this.Columns.Length);
						cells.SetLength(this.Columns.Length);
						cells.Set(CatalogNameIndex, column.GetName());
						cells.Set(SchemaNameIndex, column.GetQualifier());
						cells.Set(TableNameIndex, column.GetSchemaName());
						cells.Set(ColumnNameIndex, column.GetDisplayName());
						cells.Set(IsKeyIndex, "true");
						cells.Set(IsForeignKeyIndex, "false");

						string primaryKeyName = column.GetFacetValue("PrimaryKeyName");
						// PrimaryKeyName is written only when the column's facet is non-empty;
						// otherwise that cell is not set.
						if (!StringUtil.IsNullOrEmpty(primaryKeyName))
						{
							cells.Set(PrimaryKeyNameIndex, primaryKeyName);
						}

						// Foreign-key cells are set to null explicitly on key rows.
						cells.Set(ForeignKeyNameIndex, null);
						cells.Set(ReferencedCatalogNameIndex, null);
						cells.Set(ReferencedSchemaNameIndex, null);
						cells.Set(ReferencedTableNameIndex, null);
						cells.Set(ReferencedColumnNameIndex, null);

						this.FillValues(cells, column);

						ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
						rows.Add(row);
					}
				}
				catch (System.Exception ex)
				{
					if (this.ShouldSwallow(provider, ex))
					{
						throw;
					}
				}
			}

			if (includeForeignKeys)
			{
				try
				{
					// Direction 1 requests imported keys, the same code ForeignKeysView uses for
					// FOREIGNKEY_TYPE_IMPORT; the raw catalog, schema and table names are passed
					// here, not LIKE clauses.
					FieldDefinition[] foreignKeys = conn.GetForeignKeys(catalog, schema, tableName, 1);

					for (int i = 0; foreignKeys != null && i < foreignKeys.Length; i++)
					{
						FieldDefinition foreignKey = foreignKeys[i];

						// The column filter tests GetExpression, the accessor that also fills
						// ColumnName.
						if (columnFilter.Pattern != null)
						{
							if (!StringUtil.IsLike(columnFilter.Pattern, foreignKey.GetExpression()))
								continue;
						}
						else if (columnFilter.Escape != null)
						{
							if (!StringUtil.NameEquals(columnFilter.Escape, foreignKey.GetExpression()))
								continue;
						}

						CellBatch cells = new CellBatch(this.Columns.Length);
						cells.SetLength(this.Columns.Length);
						cells.Set(CatalogNameIndex, foreignKey.GetCollation());
						cells.Set(SchemaNameIndex, foreignKey.GetComment());
						cells.Set(TableNameIndex, foreignKey.GetAlias());
						cells.Set(ColumnNameIndex, foreignKey.GetExpression());
						cells.Set(IsKeyIndex, "false");
						cells.Set(IsForeignKeyIndex, "true");
						cells.Set(PrimaryKeyNameIndex, foreignKey.GetDomain());
						cells.Set(ForeignKeyNameIndex, foreignKey.GetLabel());

						string referencedCatalog = foreignKey.GetTableName();
						// As in ForeignKeysView, a missing referenced catalog or schema falls back
						// to the connection defaults.
						cells.Set(ReferencedCatalogNameIndex, referencedCatalog ?? conn.GetDefaultCatalog());
						string referencedSchema = foreignKey.GetSchemaName();
						cells.Set(ReferencedSchemaNameIndex, referencedSchema ?? conn.GetDefaultSchema());
						cells.Set(ReferencedTableNameIndex, foreignKey.GetColumnName());
						cells.Set(ReferencedColumnNameIndex, foreignKey.GetDefaultValue());

						this.FillValues(cells, foreignKey);

						ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
						rows.Add(row);
					}
				}
				catch (System.Exception ex)
				{
					if (this.ShouldSwallow(provider, ex))
					{
						throw;
					}
				}
			}

			return rows;
		}

		#endregion Methods 
	}
}
