/*
 * Serves the sys_tablecolumns system table, with twenty-one fixed columns plus extra ones parsed
 * from the TableColumns setting. BuildRows fetches column metadata for the requested table. For
 * each column it applies, in order, the pseudo-column rule, the IsKey filter and the ColumnName
 * filter before building a row. Connection properties shape both the call and the output:
 * ShowAPICallColumn sets the Hidden option, PseudoColumns lists the pseudo columns a table
 * accepts, and NaturalColumnOrdinal chooses between reported ordinals and counted ones.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableColumnsView : SystemTableBase
	{
		#region Fields (21) 

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DataTypeIndex = 4;
		public static readonly int DataTypeNameIndex = 5;
		public static readonly int LengthIndex = 6;
		public static readonly int DisplaySizeIndex = 7;
		public static readonly int NumericScaleIndex = 8;
		public static readonly int IsNullableIndex = 9;
		public static readonly int DescriptionIndex = 10;
		public static readonly int OrdinalIndex = 11;
		public static readonly int IsAutoIncrementIndex = 12;
		public static readonly int IsGeneratedColumnIndex = 13;
		public static readonly int IsReadOnlyIndex = 14;
		public static readonly int IsKeyIndex = 15;
		public static readonly int NumericPrecisionIndex = 16;
		public static readonly int IsHiddenIndex = 17;
		public static readonly int IsArrayIndex = 18;
		public static readonly int IsPseudoColumnIndex = 19;
		public static readonly int IsOdbcTypeCodeIndex = 20;

		#endregion Fields 

		#region Constructors (1) 

		public TableColumnsView() : base("sys_tablecolumns") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			this.ColumnOffset = 21;
			// Extra columns from the TableColumns setting follow index 20, so rows are sized to 21
			// + ColumnSpecs.Length.
			this.ColumnSpecs = this.ParseColumnSpecs(SettingKey.TableColumns);

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableNameIndex] = this.CreateSizedColumn(TableNameIndex, "TableName", 512);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 512);
			this.Columns[DataTypeIndex] = this.CreateIntegerColumn(DataTypeIndex, "DataType");
			this.Columns[DataTypeNameIndex] = this.CreateSizedColumn(DataTypeNameIndex, "DataTypeName", 32);
			this.Columns[LengthIndex] = this.CreateIntegerColumn(LengthIndex, "Length");
			this.Columns[DisplaySizeIndex] = this.CreateIntegerColumn(DisplaySizeIndex, "DisplaySize");
			this.Columns[NumericScaleIndex] = this.CreateIntegerColumn(NumericScaleIndex, "NumericScale");
			this.Columns[IsNullableIndex] = this.CreateDefaultColumn(IsNullableIndex, "IsNullable");
			this.Columns[DescriptionIndex] = this.CreateSizedColumn(DescriptionIndex, "Description", 1024);
			this.Columns[OrdinalIndex] = this.CreateIntegerColumn(OrdinalIndex, "Ordinal");
			this.Columns[IsAutoIncrementIndex] = this.CreateDefaultColumn(IsAutoIncrementIndex, "IsAutoIncrement");

			this.Columns[IsGeneratedColumnIndex] = this.CreateDefaultColumn(IsGeneratedColumnIndex, "IsGeneratedColumn");
			this.Columns[IsReadOnlyIndex] = this.CreateDefaultColumn(IsReadOnlyIndex, "IsReadOnly");
			this.Columns[IsKeyIndex] = this.CreateDefaultColumn(IsKeyIndex, "IsKey");
			this.Columns[NumericPrecisionIndex] = this.CreateIntegerColumn(NumericPrecisionIndex, "NumericPrecision");

			this.Columns[IsHiddenIndex] = this.CreateDefaultColumn(IsHiddenIndex, "IsHidden");
			this.Columns[IsArrayIndex] = this.CreateDefaultColumn(IsArrayIndex, "IsArray");

			// Pseudocolumn
			this.Columns[IsPseudoColumnIndex] = this.CreateColumn(IsPseudoColumnIndex, "IsPseudoColumn", true);
			// ODBC Driver Code Type
			this.Columns[IsOdbcTypeCodeIndex] = this.CreateColumn(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			string catalog = this.ResolveName(source, "CatalogName", values);
			string schema = this.ResolveName(source, "SchemaName", values);
			string tableName = this.ResolveName(source, "TableName", values);
			LikeClause columnFilter = this.ResolveLikeClause(source, "ColumnName", values);
			// pseudoOnly and keysOnly narrow the output; useOdbcTypeCode switches the DataType
			// cell to the result of MapSqlType.
			bool pseudoOnly = StringUtil.ToBool(this.ResolveName(source, "IsPseudoColumn", values), false);
			bool keysOnly = StringUtil.ToBool(this.ResolveName(source, "IsKey", values), false);
			bool useOdbcTypeCode = StringUtil.ToBool(this.ResolveName(source, "IsOdbcTypeCode", values), false);

			OptionSetTwo options = new OptionSetTwo();
			options.Visible = true;
			options.Enabled = false;
			options.Sortable = true;
			options.Locked = true;

			// Hidden is set only when ShowAPICallColumn is true; otherwise the option set keeps
			// its own value.
			if (conn.GetBoolProperty("ShowAPICallColumn", false))
			{
				options.Hidden = true;
			}

			// NaturalColumnOrdinal defaults to true, so counted ordinals are used only when the
			// property is set to false.
			bool naturalOrdinal = conn.GetBoolProperty("NaturalColumnOrdinal", true);

			ColumnMetadata[] columns = null;
			try
			{
				columns = conn.GetColumns(catalog, schema, tableName, options);
			}
			catch (System.Exception ex)
			{
				if (this.ShouldSwallow(provider, ex))
				{
					// When ShouldSwallow returns true the exception is rethrown; otherwise columns
					// stays null and an empty list is returned.
					throw;
				}
			}

			if (columns == null)
			{
				return new TypedList<ColumnSpec2>();
			}

			string pseudoColumnsText = conn.GetProperty("PseudoColumns");
			// FilterPseudoColumns narrows the PseudoColumns property to the entries for this
			// table; the result is consulted for every pseudo column below.
			TypedList<MetaRecord> pseudoColumns = SchemaHelper.FilterPseudoColumns(pseudoColumnsText, tableName);

			SynchronizedTable<string, int> ordinals = null;
			if (!naturalOrdinal)
			{
				ordinals = new SynchronizedTable<string, int>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			DataTypeMapper2 typeMapper = conn.GetTypeMapper();

			for (int i = 0; i < columns.Length; i++)
			{
				ColumnMetadata column = columns[i];
				bool isPseudoCol = StringUtil.ToBool(column.GetFacetValue("IsPseudoColumn"), false);

				// With pseudoOnly, only pseudo columns survive. Without it, a pseudo column
				// survives only if HasInputPseudoColumn finds its name in the filtered list, and
				// ordinary columns always pass this step.
				if (pseudoOnly)
				{
					if (!isPseudoCol)
						continue;
				}
				else if (isPseudoCol && !SchemaHelper.HasInputPseudoColumn(pseudoColumns, column.GetDisplayName()))
				{
					continue;
				}

				// A column counts as a key if IsHidden() is true or its collation name is
				// non-empty, yet the IsKey cell further down reports IsHidden() alone.
				bool isKey = column.IsHidden() || !StringUtil.IsNullOrEmpty(column.GetCollationName());
				if (keysOnly && !isKey)
					continue;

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

				int dataType = column.GetPrecision();
				string colTypeName = ColumnTypeMapper.GetTypeName(column, conn.GetTypeOptions());
				int dataLength = column.GetMaxLength();
				int numericScale = column.GetStoreIndex();
				bool isArray = StringUtil.ToBool(column.GetFacetValue("IsArray"), false);

				CellBatch cells = new CellBatch(this.Columns.Length);
				cells.SetLength(this.Columns.Length);
				cells.Set(CatalogNameIndex, column.GetName());
				cells.Set(SchemaNameIndex, column.GetQualifier());
				cells.Set(TableNameIndex, column.GetSchemaName());
				cells.Set(ColumnNameIndex, column.GetDisplayName());
				cells.Set(DataTypeIndex, (useOdbcTypeCode ? this.MapSqlType(dataType) : dataType).ToString());
				cells.Set(DataTypeNameIndex, colTypeName);
				// Length and DisplaySize are written only for a length above -1, and NumericScale
				// only for a scale above -1; otherwise those cells are not set.
				if (dataLength > -1)
				{
					cells.Set(LengthIndex, dataLength.ToString());
					cells.Set(DisplaySizeIndex, Convert.ToString(typeMapper.CreateDescriptor(dataType, dataLength, isKey)));
				}
				if (numericScale > -1)
				{
					cells.Set(NumericScaleIndex, numericScale.ToString());
				}
				cells.Set(IsNullableIndex, Convert.ToString(column.IsUnique()));
				cells.Set(DescriptionIndex, column.GetStoreTypeName());

				int ordinal;
				if (naturalOrdinal)
				{
					ordinal = column.GetOrdinal();
				}
				else
				{
					// Counted ordinals restart for each table, keyed on name, qualifier and schema
					// name. The first column seen for a key gets 0 and each later one gets the
					// stored value plus 1. Example: columns a and b of T1, then c of T2, get 0, 1
					// and 0.
					string tableKey = ScopedRegistry.BuildKey(column.GetName(), column.GetQualifier(), column.GetSchemaName());
					if (ordinals.ContainsKey(tableKey))
						ordinal = ordinals.GetItem(tableKey) + 1;
					else
						ordinal = 0;
					ordinals.Swap(tableKey, ordinal);
				}
				cells.Set(OrdinalIndex, ordinal.ToString());

				// Cells and accessors pair as follows: IsAutoIncrement comes from IsComputed,
				// IsGeneratedColumn from IsAutoIncrement, IsReadOnly from IsIndexed, IsKey from
				// IsHidden and IsHidden from IsNullable; keep this pairing when editing.
				cells.Set(IsAutoIncrementIndex, Convert.ToString(column.IsComputed()));
				cells.Set(IsGeneratedColumnIndex, Convert.ToString(column.IsAutoIncrement()));
				cells.Set(IsReadOnlyIndex, Convert.ToString(column.IsIndexed()));
				cells.Set(IsKeyIndex, Convert.ToString(column.IsHidden()));

				// NumericPrecision is written only when GetFieldSize is above -1.
				if (column.GetFieldSize() > -1)
					cells.Set(NumericPrecisionIndex, Convert.ToString(column.GetFieldSize()));

				cells.Set(IsHiddenIndex, Convert.ToString(column.IsNullable()));

				cells.Set(IsArrayIndex, isArray ? "true" : "false");
				cells.Set(IsPseudoColumnIndex, isPseudoCol ? "true" : "false");

				// FillValues runs after every fixed cell is set, using the same column metadata.
				this.FillValues(cells, column);

				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
				rows.Add(row);
			}

			return rows;
		}

		#endregion Methods 
	}
}
