/*
 * Produces the table-columns rowset: twenty-one fixed columns plus any extra columns configured
 * for table columns, with one row per column the provider reports for the requested catalog,
 * schema and table. ReadRows reads several filter values as switches for pseudo columns only, keys
 * only and ODBC type codes. It also consults provider settings for the API call column, the
 * pseudo-column list and ordinal numbering, then filters each column and writes its row. Length,
 * display size, scale and precision are left unset when the provider reports a negative value.
 * Ordinals either come from the provider or are counted per table in the order the columns arrive.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class TableColumnsSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions 0 to 20 for the fixed columns; extra columns start at 21.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 TableIndex = 2;

		public static readonly Int32 ColumnIndex = 3;

		public static readonly Int32 DataTypeIndex = 4;

		public static readonly Int32 DataTypeNameIndex = 5;

		public static readonly Int32 LengthIndex = 6;

		public static readonly Int32 DisplaySizeIndex = 7;

		public static readonly Int32 NumericScaleIndex = 8;

		public static readonly Int32 IsNullableIndex = 9;

		public static readonly Int32 DescriptionIndex = 10;

		public static readonly Int32 OrdinalIndex = 11;

		public static readonly Int32 IsAutoIncrementIndex = 12;

		public static readonly Int32 IsGeneratedColumnIndex = 13;

		public static readonly Int32 IsReadOnlyIndex = 14;

		public static readonly Int32 IsKeyIndex = 15;

		public static readonly Int32 NumericPrecisionIndex = 16;

		public static readonly Int32 IsHiddenIndex = 17;

		public static readonly Int32 IsArrayIndex = 18;

		public static readonly Int32 IsPseudoColumnIndex = 19;

		public static readonly Int32 IsOdbcTypeCodeIndex = 20;

		public TableColumnsSchema ()
			: base ("sys_tablecolumns")
		{
		}

		public override void Initialize ()
		{
			// Twenty-one fixed slots come first, and the configured extra columns follow them in
			// Columns.
			base.FixedColumnCount = 21;
			ExtraColumns = this.GetExtraColumns (ColumnKind.TableColumns);
			this.Columns = new FieldDescriptor[base.FixedColumnCount + ExtraColumns.Length];
			this.Columns[TableColumnsSchema.CatalogIndex] = StringColumn (TableColumnsSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[TableColumnsSchema.SchemaIndex] = StringColumn (TableColumnsSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[TableColumnsSchema.TableIndex] = StringColumn (TableColumnsSchema.TableIndex, "TableName", 512);
			this.Columns[TableColumnsSchema.ColumnIndex] = StringColumn (TableColumnsSchema.ColumnIndex, "ColumnName", 512);
			this.Columns[TableColumnsSchema.DataTypeIndex] = IntColumn (TableColumnsSchema.DataTypeIndex, "DataType");
			this.Columns[TableColumnsSchema.DataTypeNameIndex] = StringColumn (TableColumnsSchema.DataTypeNameIndex, "DataTypeName", 32);
			this.Columns[TableColumnsSchema.LengthIndex] = IntColumn (TableColumnsSchema.LengthIndex, "Length");
			this.Columns[TableColumnsSchema.DisplaySizeIndex] = IntColumn (TableColumnsSchema.DisplaySizeIndex, "DisplaySize");
			this.Columns[TableColumnsSchema.NumericScaleIndex] = IntColumn (TableColumnsSchema.NumericScaleIndex, "NumericScale");
			this.Columns[TableColumnsSchema.IsNullableIndex] = this.BoolColumn (TableColumnsSchema.IsNullableIndex, "IsNullable");
			this.Columns[TableColumnsSchema.DescriptionIndex] = StringColumn (TableColumnsSchema.DescriptionIndex, "Description", 1024);
			this.Columns[TableColumnsSchema.OrdinalIndex] = IntColumn (TableColumnsSchema.OrdinalIndex, "Ordinal");
			this.Columns[TableColumnsSchema.IsAutoIncrementIndex] = this.BoolColumn (TableColumnsSchema.IsAutoIncrementIndex, "IsAutoIncrement");
			this.Columns[TableColumnsSchema.IsGeneratedColumnIndex] = this.BoolColumn (TableColumnsSchema.IsGeneratedColumnIndex, "IsGeneratedColumn");
			this.Columns[TableColumnsSchema.IsReadOnlyIndex] = this.BoolColumn (TableColumnsSchema.IsReadOnlyIndex, "IsReadOnly");
			this.Columns[TableColumnsSchema.IsKeyIndex] = this.BoolColumn (TableColumnsSchema.IsKeyIndex, "IsKey");
			this.Columns[TableColumnsSchema.NumericPrecisionIndex] = IntColumn (TableColumnsSchema.NumericPrecisionIndex, "NumericPrecision");
			this.Columns[TableColumnsSchema.IsHiddenIndex] = this.BoolColumn (TableColumnsSchema.IsHiddenIndex, "IsHidden");
			this.Columns[TableColumnsSchema.IsArrayIndex] = this.BoolColumn (TableColumnsSchema.IsArrayIndex, "IsArray");
			// Both pseudo boolean filters are read in ReadRows. IsPseudoColumn is also written on
			// every row, while IsOdbcTypeCode never is.
			this.Columns[TableColumnsSchema.IsPseudoColumnIndex] = PseudoBoolColumn (TableColumnsSchema.IsPseudoColumnIndex, "IsPseudoColumn", true);
			this.Columns[TableColumnsSchema.IsOdbcTypeCodeIndex] = PseudoBoolColumn (TableColumnsSchema.IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			string catalog = this.GetFilterValue (query, "CatalogName", options);
			string schema = this.GetFilterValue (query, "SchemaName", options);
			string table = this.GetFilterValue (query, "TableName", options);
			RowsetBase.ColumnFilter columnFilter = this.GetColumnFilter (query, "ColumnName", options);
			Boolean pseudoOnly = ValueHelper.ToBoolean (this.GetFilterValue (query, "IsPseudoColumn", options), false);
			Boolean keysOnly = ValueHelper.ToBoolean (this.GetFilterValue (query, "IsKey", options), false);
			Boolean odbcTypeCode = ValueHelper.ToBoolean (this.GetFilterValue (query, "IsOdbcTypeCode", options), false);
			MetadataOptions metadataOptions = new MetadataOptions ();
			metadataOptions.IncludeKeys = true;
			metadataOptions.UseCache = false;
			metadataOptions.IncludeDescriptions = true;
			metadataOptions.IncludeHidden = true;
			Boolean flag;
			// The API call column is requested only when the ShowAPICallColumn setting is on; it
			// is off by default.
			flag = !provider.GetBoolSetting ("ShowAPICallColumn", false);
			if (!flag) {
				metadataOptions.IncludeApiCallColumn = true;
			}
			// Defaults to true, meaning provider ordinals are used; when false, ordinals are
			// counted locally below.
			Boolean naturalOrdinal = provider.GetBoolSetting ("NaturalColumnOrdinal", true);
			FieldDescriptor[] columns = null;
			try {
				columns = provider.GetColumns (catalog, schema, table, metadataOptions);
			} catch (System.Exception ex) {
				// Throws only when ShouldRethrow returns true; otherwise columns stays null and
				// the result is empty.
				flag = !ShouldRethrow (source, ex);
				if (!flag) {
					throw;
				}
			}
			flag = (columns == null);
			if (!flag) {
				String pseudoColumnSetting = provider.GetSetting ("PseudoColumns");
				// Parses the PseudoColumns setting for this table. Outside pseudo-only mode, a
				// pseudo column is kept only if it is named in this list.
				IssueList<PseudoColumnInfo> pseudoColumns = PseudoColumnHelper.Parse (pseudoColumnSetting, table);
				// Created only for local numbering, so it is null whenever naturalOrdinal is true
				// and is read only in the counting branch.
				ColumnIndexMap<String, Int32> ordinals = null;
				flag = naturalOrdinal;
				if (!flag) {
					ordinals = new ColumnIndexMap<String, Int32>();
				}
				IssueList<RowData> rows = new IssueList<RowData>();
				ColumnSizer sizer = provider.GetColumnSizer ();
				for (Int32 index = 0; index < columns.Length; index++) {
					FieldDescriptor column = columns[index];
					Boolean isPseudo = ValueHelper.ToBoolean (column.GetProperty ("IsPseudoColumn"), false);
					// With pseudoOnly set, only pseudo columns pass. Otherwise regular columns
					// always pass, and pseudo columns pass only if listed in the PseudoColumns
					// setting.
					flag = !pseudoOnly;
					if (!flag) {
						flag = isPseudo;
						if (!flag) {
							continue;
						}
					} else {
						flag = !isPseudo || PseudoColumnHelper.Contains (pseudoColumns, column.GetName ());
						if (!flag) {
							continue;
						}
					}
					// A column counts as a key if it is a key itself or references another table.
					// This wider test drives the keys-only filter and the display size, while the
					// IsKey column still reports column.IsKey() alone.
					Boolean isKeyColumn = column.IsKey () || !ValueHelper.IsNullOrEmpty (column.GetReferencedTable ());
					flag = !keysOnly ? true : isKeyColumn;
					if (!flag) {
						continue;
					}
					// A pattern takes precedence over an exact value, and the value comparison
					// ignores case. With neither set, the column is kept.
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
					Int32 dataType = column.GetDataType ();
					// The type name is resolved against the provider's type map rather than read
					// directly from the column.
					String dataTypeName = TypeNameResolver.Resolve (column, provider.GetTypeMap ());
					Int32 length = column.GetLength ();
					Int32 scale = column.GetScale ();
					Boolean isArray = ValueHelper.ToBoolean (column.GetProperty ("IsArray"), false);
					ColumnList values = new ColumnList (this.Columns.Length);
					values.SetCount (this.Columns.Length);
					values.SetValue (TableColumnsSchema.CatalogIndex, column.GetCatalog ());
					values.SetValue (TableColumnsSchema.SchemaIndex, column.GetSchema ());
					values.SetValue (TableColumnsSchema.TableIndex, column.GetTable ());
					values.SetValue (TableColumnsSchema.ColumnIndex, column.GetName ());
					values.SetValue (TableColumnsSchema.DataTypeIndex, String.Concat (odbcTypeCode ? ToOdbcTypeCode (dataType) : dataType));
					values.SetValue (TableColumnsSchema.DataTypeNameIndex, dataTypeName);
					// A length of -1 or less leaves both Length and DisplaySize unset. Otherwise
					// the display size comes from the column sizer, using the type, the length and
					// the wider key flag.
					flag = length <= -1;
					if (!flag) {
						values.SetValue (TableColumnsSchema.LengthIndex, String.Concat (length));
						values.SetValue (TableColumnsSchema.DisplaySizeIndex, String.Concat (sizer.GetDisplaySize (dataType, length, isKeyColumn)));
					}
					// Scale follows the same rule: a negative value leaves the slot unset.
					flag = scale <= -1;
					if (!flag) {
						values.SetValue (TableColumnsSchema.NumericScaleIndex, String.Concat (scale));
					}
					values.SetValue (TableColumnsSchema.IsNullableIndex, String.Concat (column.IsNullable ()));
					values.SetValue (TableColumnsSchema.DescriptionIndex, column.GetDescription ());
					// Local numbering keys on catalog, schema and table together, starting at 0
					// and adding one for each further column of the same table. For columns A1,
					// A2, B1 and A3 arriving in that order, the ordinals are 0, 1, 0 and 2.
					Int32 ordinal = 0;
					flag = !naturalOrdinal;
					if (!flag) {
						ordinal = column.GetOrdinal ();
					} else {
						String ordinalKey = OrdinalKeyBuilder.Build (column.GetCatalog (), column.GetSchema (), column.GetTable ());
						flag = !ordinals.ContainsKey (ordinalKey);
						if (!flag) {
							ordinal = ordinals.Get (ordinalKey) + 1;
						} else {
							ordinal = 0;
						}
						ordinals.Set (ordinalKey, ordinal);
					}
					values.SetValue (TableColumnsSchema.OrdinalIndex, String.Concat (ordinal));
					values.SetValue (TableColumnsSchema.IsAutoIncrementIndex, String.Concat (column.IsAutoIncrement ()));
					values.SetValue (TableColumnsSchema.IsGeneratedColumnIndex, String.Concat (column.IsGenerated ()));
					values.SetValue (TableColumnsSchema.IsReadOnlyIndex, String.Concat (column.IsReadOnly ()));
					values.SetValue (TableColumnsSchema.IsKeyIndex, String.Concat (column.IsKey ()));
					// Precision follows the same negative-means-unset rule as length and scale.
					flag = column.GetPrecision () <= -1;
					if (!flag) {
						values.SetValue (TableColumnsSchema.NumericPrecisionIndex, String.Concat (column.GetPrecision ()));
					}
					values.SetValue (TableColumnsSchema.IsHiddenIndex, String.Concat (column.IsHidden ()));
					values.SetValue (TableColumnsSchema.IsArrayIndex, isArray ? "true" : "false");
					values.SetValue (TableColumnsSchema.IsPseudoColumnIndex, isPseudo ? "true" : "false");
					// Fills the configured extra columns after the fixed twenty-one from the
					// column's metadata.
					FillExtraValues (values, (ColumnMetadata)column);
					RowData row = new RowResult (new RowEnvelope ("", new RowDefinition (false, RowSchema, values, null)), true);
					rows.Add (row);
				}
				return rows;
			}
			// Reached when the provider returned null or its exception was swallowed.
			return new IssueList<RowData>();
		}
	}
}
