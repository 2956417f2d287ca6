/*
 * Serves the sys_primarykeys system table with six fixed columns, filled from the IndexDefinition
 * entries that GetPrimaryKeys returns for the requested catalog, schema and table. The ColumnName
 * filter is applied locally to each key before its row is built. InitializeColumns must have run,
 * because rows are sized from Columns.
 */
using System;

namespace QueryEngine
{
	internal sealed class PrimaryKeysView : SystemTableBase
	{
		#region Fields (6) 

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int KeySeqIndex = 4;
		public static readonly int KeyNameIndex = 5;

		#endregion Fields 

		#region Constructors (1) 

		public PrimaryKeysView() : base("sys_primarykeys") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			this.ColumnOffset = 6;
			this.ColumnSpecs = new ColumnDefinition[0];

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableNameIndex] = this.CreateSizedColumn(TableNameIndex, "TableName", 512);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 512);
			this.Columns[KeySeqIndex] = this.CreateSmallIntColumn(KeySeqIndex, "KeySeq");
			this.Columns[KeyNameIndex] = this.CreateSizedColumn(KeyNameIndex, "KeyName", 255);

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			string catalog = this.ResolveName(source, "CatalogName", values);
			string schema = this.ResolveName(source, "SchemaName", values);
			string tableName = this.ResolveName(source, "TableName", values);
			LikeClause columnFilter = this.ResolveLikeClause(source, "ColumnName", values);

			IndexDefinition[] keys = null;
			try
			{
				OptionSetThree options = new OptionSetThree();
				options.Searchable = true;
				keys = conn.GetPrimaryKeys(catalog, schema, tableName, options);
			}
			catch (System.Exception ex)
			{
				// When ShouldSwallow returns true the exception is rethrown; otherwise keys stays
				// null and an empty list is returned.
				if (this.ShouldSwallow(provider, ex))
				{
					throw;
				}
			}

			if (keys == null)
			{
				return new TypedList<ColumnSpec2>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			for (int i = 0; i < keys.Length; i++)
			{
				IndexDefinition key = keys[i];

				// The filter reads GetComment, which also fills ColumnName. A Pattern uses IsLike;
				// otherwise a non-null Escape must match exactly through NameEquals; with neither,
				// every key is kept.
				if (columnFilter.Pattern != null)
				{
					if (!StringUtil.IsLike(columnFilter.Pattern, key.GetComment()))
						continue;
				}
				else if (columnFilter.Escape != null)
				{
					if (!StringUtil.NameEquals(columnFilter.Escape, key.GetComment()))
						continue;
				}

				CellBatch cells = new CellBatch(this.Columns.Length);
				cells.SetLength(this.Columns.Length);
				// Catalog comes from GetTableName, table from GetDefaultValue and KeySeq from
				// GetKind, so the accessor names do not match the cells they fill.
				cells.Set(CatalogNameIndex, key.GetTableName());
				cells.Set(SchemaNameIndex, key.GetSchemaName());
				cells.Set(TableNameIndex, key.GetDefaultValue());
				cells.Set(ColumnNameIndex, key.GetComment());
				cells.Set(KeySeqIndex, Convert.ToString(key.GetKind()));
				cells.Set(KeyNameIndex, key.GetName());

				this.FillValues(cells, key);

				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
				rows.Add(row);
			}

			return rows;
		}

		#endregion Methods 
	}
}
