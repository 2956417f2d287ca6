/*
 * Publishes table-column metadata as the rows of the system table "sys_tablecolumns". BuildColumns
 * lays out twenty-one fixed columns and appends extra definitions parsed from
 * ConnectionOption.ExtraTableColumns. GetRows resolves the catalog, schema, table and column
 * filters and three switches, then reads three connection options and makes one connection.x call.
 * It filters the results by pseudo-column and key status and builds one row per kept column. When
 * NaturalColumnOrdinal is off, the rows get fresh per-table ordinals counted in the order they are
 * produced.
 */
using System;
using System.Data.Common;
using Microsoft.Win32;
using System.Threading;
using QueryEngine;

namespace QueryEngine {
    internal sealed class TableColumnsSchema: SysTable {
		public TableColumnsSchema(): base("sys_tablecolumns") {
		}

		#region Fields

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

		#endregion

		/// <summary>
		/// Columns has 21 + ColumnDefinitions.Length slots, and only indexes 0 to 20 are assigned
		/// here.
		/// </summary>
		public override void BuildColumns() {
			base.FirstColumnIndex = 21;
			this.ColumnDefinitions = this.ParseColumnDefinitions(ConnectionOption.ExtraTableColumns);
			this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
			this.Columns[TableColumnsSchema.CatalogNameIndex] = this.CreateColumn(TableColumnsSchema.CatalogNameIndex, "CatalogName", 255);
			this.Columns[TableColumnsSchema.SchemaNameIndex] = this.CreateColumn(TableColumnsSchema.SchemaNameIndex, "SchemaName", 255);
			this.Columns[TableColumnsSchema.TableNameIndex] = this.CreateColumn(TableColumnsSchema.TableNameIndex, "TableName", 512);
			this.Columns[TableColumnsSchema.ColumnNameIndex] = this.CreateColumn(TableColumnsSchema.ColumnNameIndex, "ColumnName", 512);
			this.Columns[TableColumnsSchema.DataTypeIndex] = this.CreateDateColumn(TableColumnsSchema.DataTypeIndex, "DataType");
			this.Columns[TableColumnsSchema.DataTypeNameIndex] = this.CreateColumn(TableColumnsSchema.DataTypeNameIndex, "DataTypeName", 32);
			this.Columns[TableColumnsSchema.LengthIndex] = this.CreateDateColumn(TableColumnsSchema.LengthIndex, "Length");
			this.Columns[TableColumnsSchema.DisplaySizeIndex] = this.CreateDateColumn(TableColumnsSchema.DisplaySizeIndex, "DisplaySize");
			this.Columns[TableColumnsSchema.NumericScaleIndex] = this.CreateDateColumn(TableColumnsSchema.NumericScaleIndex, "NumericScale");
			this.Columns[TableColumnsSchema.IsNullableIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsNullableIndex, "IsNullable");
			this.Columns[TableColumnsSchema.DescriptionIndex] = this.CreateColumn(TableColumnsSchema.DescriptionIndex, "Description", 1024);
			this.Columns[TableColumnsSchema.OrdinalIndex] = this.CreateDateColumn(TableColumnsSchema.OrdinalIndex, "Ordinal");
			this.Columns[TableColumnsSchema.IsAutoIncrementIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsAutoIncrementIndex, "IsAutoIncrement");
			this.Columns[TableColumnsSchema.IsGeneratedColumnIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsGeneratedColumnIndex, "IsGeneratedColumn");
			this.Columns[TableColumnsSchema.IsReadOnlyIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsReadOnlyIndex, "IsReadOnly");
			this.Columns[TableColumnsSchema.IsKeyIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsKeyIndex, "IsKey");
			this.Columns[TableColumnsSchema.NumericPrecisionIndex] = this.CreateDateColumn(TableColumnsSchema.NumericPrecisionIndex, "NumericPrecision");
			this.Columns[TableColumnsSchema.IsHiddenIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsHiddenIndex, "IsHidden");
			this.Columns[TableColumnsSchema.IsArrayIndex] = this.CreateBooleanColumn(TableColumnsSchema.IsArrayIndex, "IsArray");
			this.Columns[TableColumnsSchema.IsPseudoColumnIndex] = this.CreateBitColumn(TableColumnsSchema.IsPseudoColumnIndex, "IsPseudoColumn", true);
			this.Columns[TableColumnsSchema.IsOdbcTypeCodeIndex] = this.CreateBitColumn(TableColumnsSchema.IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			base.BuildColumns();
		}

        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context) {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            string catalog = this.ResolveNameOnly(columns, "CatalogName", context);
            string schema = this.ResolveNameOnly(columns, "SchemaName", context);
            string table = this.ResolveNameOnly(columns, "TableName", context);
            string column = this.ResolveNameOnly(columns, "ColumnName", context);
            // The three switches go through StringUtil.Ax with default false, so they are off
            // unless the query supplies them.
            bool pseudoOnly = StringUtil.Ax(this.ResolveNameOnly(columns, "IsPseudoColumn", context), false);
            bool keysOnly = StringUtil.Ax(this.ResolveNameOnly(columns, "IsKey", context), false);
            bool odbcTypeCode = StringUtil.Ax(this.ResolveNameOnly(columns, "IsOdbcTypeCode", context), false);
            // These ColumnOptions flags are fixed: q, c and U are true and e is false. s is set to
            // true only when the connection's ShowAPICallColumn option is true.
            var options = new ColumnOptions();
            options.q = true;
            options.e = false;
            options.c = true;
            options.U = true;
            if (connection.GetBoolOption("ShowAPICallColumn", false)) options.s = true;
            // NaturalColumnOrdinal defaults to true. Only an explicit false switches on the
            // counter built below.
            bool naturalOrdinal = connection.GetBoolOption("NaturalColumnOrdinal", true);
            IColumnInfo[] infos = null;
            try {
                infos = connection.x(catalog, schema, table, column, options);
            }
            catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }

            // An empty list is returned when the lookup gives null, including after a swallowed
            // exception.
            if (infos == null) return new ItemList<IDocumentNode>();

            string pseudoColumns = connection.GetOptionString("PseudoColumns");
            // The PseudoColumns option string is handed to MetaHelper.S together with the table
            // filter. The result is used below to decide which pseudo-columns are kept when the
            // switch is off.
            ItemList<ColumnDefinition2> pseudoDefinitions = MetaHelper.S(pseudoColumns, table);
            SyncHashtable<string, int> ordinals = null;
            if (!naturalOrdinal) ordinals = new SyncHashtable<string, int>();
            var rows = new ItemList<IDocumentNode>();
            TypeDescriptorBase descriptor = connection.GetStatementFactory();
            for (int index = 0; index < infos.Length; index++) {
                IColumnInfo info = infos[index];
                bool isPseudo = StringUtil.Ax(info.Map("IsPseudoColumn"), false);
                // With IsPseudoColumn on, only pseudo-columns are kept. With it off, a
                // pseudo-column is kept only if MetaHelper.O accepts its name, the value written
                // to ColumnName. Ordinary columns always pass this step.
                if (pseudoOnly) { if (!isPseudo) { continue; } }
                else { if (isPseudo && !MetaHelper.O(pseudoDefinitions, info.mf())) { continue; } }
                // For the keysOnly filter and the display-size call, a column counts as a key when
                // Xy() is true or the wF test on Xh() fails. The IsKey cell still shows only Xy().
                bool isKey = info.Xy() || !StringUtil.wF(info.Xh());
                if (keysOnly && !isKey) { continue; }
                int dataType = info.mm();
                string typeName = SchemaDefinitions.GetTypeName(info, connection.GetConnectionProvider());
                int length = info.mr();
                int scale = info.mG();
                bool isArray = StringUtil.Ax(info.Map("IsArray"), false);
                var values = new JsonArray(this.Columns.Length);
                values.C(this.Columns.Length);
                values.F(TableColumnsSchema.CatalogNameIndex, info.mw());
                values.F(TableColumnsSchema.SchemaNameIndex, info.mK());
                values.F(TableColumnsSchema.TableNameIndex, info.mc());
                values.F(TableColumnsSchema.ColumnNameIndex, info.mf());
                values.F(TableColumnsSchema.DataTypeIndex, (odbcTypeCode ? this.ToJdbcType(dataType) : dataType).ToString());
                values.F(TableColumnsSchema.DataTypeNameIndex, typeName);
                // A length of -1 or less leaves both Length and DisplaySize unset. Otherwise
                // DisplaySize comes from the statement factory's ComputeColumnSize, using the data
                // type before any ToJdbcType mapping.
                if (length > -1) {
                    values.F(TableColumnsSchema.LengthIndex, length.ToString());
                    values.F(TableColumnsSchema.DisplaySizeIndex, descriptor.ComputeColumnSize(dataType, length, isKey).ToString());
                }
                // Scale follows the same -1 rule as length, and precision does the same further
                // down.
                if (scale > -1) { values.F(TableColumnsSchema.NumericScaleIndex, scale.ToString()); }
                values.F(TableColumnsSchema.IsNullableIndex, info.XE().ToString());
                values.F(TableColumnsSchema.DescriptionIndex, info.Xs());
                int ordinal;
                if (naturalOrdinal) {
                    ordinal = info.mJ();
                } else {
                    // Ordinals are counted per catalog, schema and table key and start at 0.
                    // Columns a1, a2, b1, a3 get 0, 1, 0, 2. Only columns that survived the
                    // filters above take a number.
                    string key = SchemaCache.BuildKey(info.mw(), info.mK(), info.mc());
                    ordinal = ordinals.ContainsKey(key) ? ordinals.Get(key) + 1 : 0;
                    ordinals.Put(key, ordinal);
                }
                values.F(TableColumnsSchema.OrdinalIndex, ordinal.ToString());
                values.F(TableColumnsSchema.IsAutoIncrementIndex, info.Xi().ToString());
                values.F(TableColumnsSchema.IsGeneratedColumnIndex, info.mN().ToString());
                values.F(TableColumnsSchema.IsReadOnlyIndex, info.Xl().ToString());
                // The IsKey cell shows Xy() alone, not the combined isKey used for filtering, so a
                // column kept by keysOnly through Xh() can show a false IsKey.
                values.F(TableColumnsSchema.IsKeyIndex, info.Xy().ToString());
                if (info.mv() > -1) { values.F(TableColumnsSchema.NumericPrecisionIndex, info.mv().ToString()); }
                values.F(TableColumnsSchema.IsHiddenIndex, info.Xa().ToString());
                values.F(TableColumnsSchema.IsArrayIndex, isArray ? "true" : "false");
                // IsArray and IsPseudoColumn are written as lowercase text from the Map-derived
                // flags. The IsOdbcTypeCode slot is never written.
                values.F(TableColumnsSchema.IsPseudoColumnIndex, isPseudo ? "true" : "false");
                // FillRow runs after every fixed cell is set, using the column info cast to
                // IStringMapper. The cast throws InvalidCastException if the info lacks that
                // interface.
                this.FillRow(values, (IStringMapper)info);
                var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                rows.Add(row);
            }
            return rows;
        }
	}
}
