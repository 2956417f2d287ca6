/*
 * Serves the sys_foreignkeys system table by declaring fourteen fixed columns and turning the
 * connection's foreign-key definitions into rows. The query's ForeignKeyType value picks the
 * direction: export resolves its three filters from the Referenced* columns, and any other value
 * resolves them from CatalogName, SchemaName and TableName. The Escape part of each filter goes to
 * DataConnection.GetForeignKeys. The Pattern part is then re-applied to each returned definition
 * before a row is built. InitializeColumns has to run before BuildRows, because BuildRows sizes
 * every row from Columns.
 */
using System;

namespace QueryEngine
{
	internal sealed class ForeignKeysView : SystemTableBase
	{
		#region Fields (14) 

		/// <summary>
		/// Positions of each fixed column in Columns and in every row's CellBatch;
		/// InitializeColumns and BuildRows both index with them, so they must stay 0 to 13 with no
		/// gaps.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int PrimaryKeyNameIndex = 4;
		public static readonly int ForeignKeyNameIndex = 5;
		public static readonly int ReferencedCatalogNameIndex = 6;
		public static readonly int ReferencedSchemaNameIndex = 7;
		public static readonly int ReferencedTableNameIndex = 8;
		public static readonly int ReferencedColumnNameIndex = 9;
		public static readonly int ForeignKeyTypeIndex = 10;
		public static readonly int KeySeqIndex = 11;
		public static readonly int UpdateRuleIndex = 12;
		public static readonly int DeleteRuleIndex = 13;

		#endregion Fields 

		#region Constructors (1) 

		public ForeignKeysView() : base("sys_foreignkeys") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			// ColumnOffset counts the fixed columns; with an empty ColumnSpecs the array below
			// holds exactly these fourteen.
			this.ColumnOffset = 14;
			this.ColumnSpecs = new ColumnDefinition[0];

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableNameIndex] = this.CreateSizedColumn(TableNameIndex, "TableName", 512);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 512);
			this.Columns[PrimaryKeyNameIndex] = this.CreateSizedColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.Columns[ForeignKeyNameIndex] = this.CreateSizedColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.Columns[ReferencedCatalogNameIndex] = this.CreateSizedColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			this.Columns[ReferencedSchemaNameIndex] = this.CreateSizedColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			this.Columns[ReferencedTableNameIndex] = this.CreateSizedColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			this.Columns[ReferencedColumnNameIndex] = this.CreateSizedColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			this.Columns[ForeignKeyTypeIndex] = this.CreateSizedColumn(ForeignKeyTypeIndex, "ForeignKeyType", 20);
			this.Columns[KeySeqIndex] = this.CreateSmallIntColumn(KeySeqIndex, "KeySeq");
			this.Columns[UpdateRuleIndex] = this.CreateSmallIntColumn(UpdateRuleIndex, "UpdateRule");
			this.Columns[DeleteRuleIndex] = this.CreateSmallIntColumn(DeleteRuleIndex, "DeleteRule");

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			LikeClause catalogFilter;
			LikeClause schemaFilter;
			LikeClause tableFilter;
			int sequenceType;

			// The type text is normalized through AppendNormalized before the comparison, so only
			// the normalized form is matched against FOREIGNKEY_TYPE_EXPORT; every other value
			// takes the import branch.
			string forKeyType = this.ResolveName(source, "ForeignKeyType", values);
			TextBuilder temp = new TextBuilder();
			StringUtil.AppendNormalized(forKeyType, temp);
			forKeyType = temp.ToString();

			if (StringUtil.NameEquals("FOREIGNKEY_TYPE_EXPORT", forKeyType))
			{
				//links specific with a primary table
				sequenceType = 2;
				catalogFilter = this.ResolveLikeClause(source, "ReferencedCatalogName", values);
				schemaFilter = this.ResolveLikeClause(source, "ReferencedSchemaName", values);
				tableFilter = this.ResolveLikeClause(source, "ReferencedTableName", values);
			}
			else
			{
				//look up imports from foreign table
				sequenceType = 1;
				catalogFilter = this.ResolveLikeClause(source, "CatalogName", values);
				schemaFilter = this.ResolveLikeClause(source, "SchemaName", values);
				tableFilter = this.ResolveLikeClause(source, "TableName", values);
			}

			FieldDefinition[] foreignKeys = null;
			try
			{
				// sequenceType 2 asks for exported keys and 1 for imported ones; only the Escape
				// part of each filter is passed to the connection.
				foreignKeys = conn.GetForeignKeys(catalogFilter.Escape, schemaFilter.Escape, tableFilter.Escape, sequenceType);
			}
			catch (System.Exception ex)
			{
				// When ShouldSwallow returns true the exception is rethrown; when it returns false
				// the exception is dropped, foreignKeys stays null and the method returns an empty
				// list.
				if (this.ShouldSwallow(provider, ex))
				{
					throw;
				}
			}

			if (foreignKeys == null)
			{
				return new TypedList<ColumnSpec2>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			for (int i = 0; i < foreignKeys.Length; i++)
			{
				FieldDefinition foreignKey = foreignKeys[i];

				// Each filter reads the same accessor that later fills its output cell: for export
				// GetTableName, GetSchemaName and GetColumnName (the Referenced* cells), for
				// import GetCollation, GetComment and GetAlias. A null name keeps the row instead
				// of rejecting it.
				if (catalogFilter.Pattern != null)
				{
					string catalogName = sequenceType == 2 ? foreignKey.GetTableName() : foreignKey.GetCollation();
					if (!(catalogName == null || StringUtil.IsLike(catalogFilter.Pattern, catalogName)))
						continue;
				}

				if (schemaFilter.Pattern != null)
				{
					string schemaName = sequenceType == 2 ? foreignKey.GetSchemaName() : foreignKey.GetComment();
					if (!(schemaName == null || StringUtil.IsLike(schemaFilter.Pattern, schemaName)))
						continue;
				}

				if (tableFilter.Pattern != null)
				{
					string tableName = sequenceType == 2 ? foreignKey.GetColumnName() : foreignKey.GetAlias();
					if (!(tableName == null || StringUtil.IsLike(tableFilter.Pattern, tableName)))
						continue;
				}

				// SetLength sizes the batch to every column, including any beyond ColumnOffset,
				// before the fixed cells are written.
				CellBatch cells = new CellBatch(this.Columns.Length);
				cells.SetLength(this.Columns.Length);
				cells.Set(CatalogNameIndex, foreignKey.GetCollation());
				cells.Set(SchemaNameIndex, foreignKey.GetComment());
				cells.Set(TableNameIndex, foreignKey.GetAlias());
				cells.Set(ColumnNameIndex, foreignKey.GetExpression());
				cells.Set(PrimaryKeyNameIndex, foreignKey.GetDomain());
				cells.Set(ForeignKeyNameIndex, foreignKey.GetLabel());

				string referencedCatalog = foreignKey.GetTableName();
				// A missing referenced catalog or schema is replaced with the connection's default
				// catalog or schema.
				cells.Set(ReferencedCatalogNameIndex, referencedCatalog ?? conn.GetDefaultCatalog());
				string referencedSchema = foreignKey.GetSchemaName();
				cells.Set(ReferencedSchemaNameIndex, referencedSchema ?? conn.GetDefaultSchema());
				cells.Set(ReferencedTableNameIndex, foreignKey.GetColumnName());
				cells.Set(ReferencedColumnNameIndex, foreignKey.GetDefaultValue());
				// Example: with ForeignKeyType FOREIGNKEY_TYPE_EXPORT every row reports
				// FOREIGNKEY_TYPE_EXPORT; with no value or any other value every row reports
				// FOREIGNKEY_TYPE_IMPORT.
				cells.Set(ForeignKeyTypeIndex, sequenceType == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
				cells.Set(KeySeqIndex, Convert.ToString(foreignKey.GetKind()));

				string updateRule = foreignKey.LookupValue("UpdateRule");
				// UpdateRule and DeleteRule fall back to the string "3" when the definition has no
				// lookup value for them.
				cells.Set(UpdateRuleIndex, updateRule ?? "3");
				string deleteRule = foreignKey.LookupValue("DeleteRule");
				cells.Set(DeleteRuleIndex, deleteRule ?? "3");

				// FillValues receives the cells only after all fixed columns are set.
				this.FillValues(cells, foreignKey);

				// Each row wraps its cell batch in an ItemFilter that also carries this view's
				// Lookup.
				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
				rows.Add(row);
			}

			return rows;
		}

		#endregion Methods 
	}
}
