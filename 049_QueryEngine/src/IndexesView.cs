/*
 * Serves the sys_indexes system table with ten fixed columns, filled from the ColumnSpec entries
 * that DataConnection.GetIndexes returns for the catalog, schema and table named in the query. The
 * three names are passed unchanged and no local pattern filtering follows, so every returned index
 * becomes one row. InitializeColumns must run first because BuildRows sizes each row from Columns.
 */
using System;

namespace QueryEngine
{
	internal sealed class IndexesView : SystemTableBase
	{
		#region Fields (10) 

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int IndexNameIndex = 3;
		public static readonly int ColumnNameIndex = 4;
		public static readonly int IsUniqueIndex = 5;
		public static readonly int IsPrimaryIndex = 6;
		public static readonly int TypeIndex = 7;
		public static readonly int SortOrderIndex = 8;
		public static readonly int OrdinalPositionIndex = 9;

		#endregion Fields 

		#region Constructors (1) 

		public IndexesView() : base("sys_indexes") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			// With an empty ColumnSpecs array, Columns holds exactly the ten fixed entries.
			this.ColumnOffset = 10;
			this.ColumnSpecs = new ColumnDefinition[0];

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableNameIndex] = this.CreateSizedColumn(TableNameIndex, "TableName", 512);
			this.Columns[IndexNameIndex] = this.CreateSizedColumn(IndexNameIndex, "IndexName", 255);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 255);
			this.Columns[IsUniqueIndex] = this.CreateDefaultColumn(IsUniqueIndex, "IsUnique");
			this.Columns[IsPrimaryIndex] = this.CreateDefaultColumn(IsPrimaryIndex, "IsPrimary");
			this.Columns[TypeIndex] = this.CreateSmallIntColumn(TypeIndex, "Type");
			this.Columns[SortOrderIndex] = this.CreateSizedColumn(SortOrderIndex, "SortOrder", 255);
			this.Columns[OrdinalPositionIndex] = this.CreateSmallIntColumn(OrdinalPositionIndex, "Ordinal_Position");

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			string catalog = this.ResolveName(source, "CatalogName", values);
			string schema = this.ResolveName(source, "SchemaName", values);
			string tableName = this.ResolveName(source, "TableName", values);

			OptionSetSix options = new OptionSetSix();
			options.Visible = false;
			options.Enabled = false;
			options.Locked = true;
			options.Hidden = true;

			ColumnSpec[] indexes = null;
			try
			{
				indexes = conn.GetIndexes(catalog, schema, tableName, options);
			}
			catch (System.Exception ex)
			{
				// When ShouldSwallow returns true the exception is rethrown; otherwise indexes
				// stays null and an empty list is returned.
				if (this.ShouldSwallow(provider, ex))
				{
					throw;
				}
			}

			if (indexes == null)
			{
				return new TypedList<ColumnSpec2>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			for (int i = 0; i < indexes.Length; i++)
			{
				ColumnSpec index = indexes[i];

				CellBatch cells = new CellBatch(this.Columns.Length);
				cells.SetLength(this.Columns.Length);
				// The cell sources do not follow the accessor names: catalog comes from
				// GetColumnName, schema from GetAlias, table from GetExpression, index name from
				// GetLabel, IsUnique from GetIsNullable and Type from GetPosition. Keep this
				// pairing when editing.
				cells.Set(CatalogNameIndex, index.GetColumnName());
				cells.Set(SchemaNameIndex, index.GetAlias());
				cells.Set(TableNameIndex, index.GetExpression());
				cells.Set(IndexNameIndex, index.GetLabel());
				cells.Set(ColumnNameIndex, index.GetDefaultValue());
				// Bools and ints are stored as text through Convert.ToString, so IsUnique and
				// IsPrimary hold "True" or "False".
				cells.Set(IsUniqueIndex, Convert.ToString(index.GetIsNullable()));
				cells.Set(IsPrimaryIndex, Convert.ToString(index.GetIsKey()));
				cells.Set(TypeIndex, Convert.ToString(index.GetPosition()));
				cells.Set(SortOrderIndex, index.GetCollation());
				cells.Set(OrdinalPositionIndex, Convert.ToString(index.GetLength()));

				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
				rows.Add(row);
			}

			return rows;
		}

		#endregion Methods 
	}
}
