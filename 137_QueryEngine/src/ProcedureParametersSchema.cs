/*
 * Publishes stored-procedure parameter metadata as the rows of the system table
 * "sys_procedureparameters". BuildColumns lays out twenty-one fixed columns and appends extra
 * definitions parsed from ConnectionOption.ExtraProcedureParameterColumns. GetRows resolves the
 * catalog, schema, procedure and column filters. It also reads two switches, IsOdbcTypeCode and
 * IncludeResultColumns, makes one connection.M call with an msl option set, and filters the
 * returned parameters by column name. Each kept parameter becomes one row. Several cells are
 * derived from the parameter's Map entries rather than from its accessors.
 */
using System;
using System.Data.Common;
using System.Threading;

using QueryEngine;

namespace QueryEngine {
	internal sealed class ProcedureParametersSchema: SysTable {
		public ProcedureParametersSchema(): base("sys_procedureparameters") {
		}

		#region Fields

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int ProcedureNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DirectionIndex = 4;
		public static readonly int DataTypeIndex = 5;
		public static readonly int DataTypeNameIndex = 6;
		public static readonly int NumericPrecisionIndex = 7;
		public static readonly int LengthIndex = 8;
		public static readonly int NumericScaleIndex = 9;
		public static readonly int IsNullableIndex = 10;
		public static readonly int IsRequiredIndex = 11;
		public static readonly int IsArrayIndex = 12;
		public static readonly int DescriptionIndex = 13;
		public static readonly int OrdinalIndex = 14;
		public static readonly int ValuesIndex = 15;
		public static readonly int SupportsStreamsIndex = 16;
		public static readonly int IsPathIndex = 17;
		public static readonly int DefaultValueIndex = 18;
		public static readonly int IsOdbcTypeCodeIndex = 19;
		public static readonly int IncludeResultColumnsIndex = 20;

		#endregion

        /// <summary>
        /// Columns has 21 + ColumnDefinitions.Length slots. For example, two parsed extra
        /// definitions give 23 slots. Only indexes 0 to 20 are assigned here.
        /// </summary>
        public override void BuildColumns() {
            base.FirstColumnIndex = 21;
            this.ColumnDefinitions = this.ParseColumnDefinitions(ConnectionOption.ExtraProcedureParameterColumns);
            base.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            base.Columns[ProcedureParametersSchema.CatalogNameIndex] = this.CreateColumn(ProcedureParametersSchema.CatalogNameIndex, "CatalogName", 255);
            base.Columns[ProcedureParametersSchema.SchemaNameIndex] = this.CreateColumn(ProcedureParametersSchema.SchemaNameIndex, "SchemaName", 255);
            base.Columns[ProcedureParametersSchema.ProcedureNameIndex] = this.CreateColumn(ProcedureParametersSchema.ProcedureNameIndex, "ProcedureName", 512);
            base.Columns[ProcedureParametersSchema.ColumnNameIndex] = this.CreateColumn(ProcedureParametersSchema.ColumnNameIndex, "ColumnName", 512);
            // Direction, DataType, NumericPrecision, Length, NumericScale and Ordinal are created
            // through CreateDateColumn. GetRows writes numeric text into them.
            base.Columns[ProcedureParametersSchema.DirectionIndex] = this.CreateDateColumn(ProcedureParametersSchema.DirectionIndex, "Direction");
            base.Columns[ProcedureParametersSchema.DataTypeIndex] = this.CreateDateColumn(ProcedureParametersSchema.DataTypeIndex, "DataType");
            base.Columns[ProcedureParametersSchema.DataTypeNameIndex] = this.CreateColumn(ProcedureParametersSchema.DataTypeNameIndex, "DataTypeName", 32);
            base.Columns[ProcedureParametersSchema.NumericPrecisionIndex] = this.CreateDateColumn(ProcedureParametersSchema.NumericPrecisionIndex, "NumericPrecision");
            base.Columns[ProcedureParametersSchema.LengthIndex] = this.CreateDateColumn(ProcedureParametersSchema.LengthIndex, "Length");
            base.Columns[ProcedureParametersSchema.NumericScaleIndex] = this.CreateDateColumn(ProcedureParametersSchema.NumericScaleIndex, "NumericScale");
            base.Columns[ProcedureParametersSchema.IsNullableIndex] = this.CreateBooleanColumn(ProcedureParametersSchema.IsNullableIndex, "IsNullable");
            base.Columns[ProcedureParametersSchema.IsRequiredIndex] = this.CreateBooleanColumn(ProcedureParametersSchema.IsRequiredIndex, "IsRequired");
            base.Columns[ProcedureParametersSchema.IsArrayIndex] = this.CreateBooleanColumn(ProcedureParametersSchema.IsArrayIndex, "IsArray");
            base.Columns[ProcedureParametersSchema.DescriptionIndex] = this.CreateColumn(ProcedureParametersSchema.DescriptionIndex, "Description", 512);
            base.Columns[ProcedureParametersSchema.OrdinalIndex] = this.CreateDateColumn(ProcedureParametersSchema.OrdinalIndex, "Ordinal");
            base.Columns[ProcedureParametersSchema.ValuesIndex] = this.CreateColumn(ProcedureParametersSchema.ValuesIndex, "Values", 2000);
            base.Columns[ProcedureParametersSchema.SupportsStreamsIndex] = this.CreateBooleanColumn(ProcedureParametersSchema.SupportsStreamsIndex, "SupportsStreams");
            base.Columns[ProcedureParametersSchema.IsPathIndex] = this.CreateBooleanColumn(ProcedureParametersSchema.IsPathIndex, "IsPath");
            base.Columns[ProcedureParametersSchema.DefaultValueIndex] = this.CreateColumn(ProcedureParametersSchema.DefaultValueIndex, "Default", 2000);
            // IsOdbcTypeCode and IncludeResultColumns are defined as columns so that a query can
            // supply them as filters. GetRows reads them as switches, but no row value is written
            // to either one.
            base.Columns[ProcedureParametersSchema.IsOdbcTypeCodeIndex] = this.CreateBitColumn(ProcedureParametersSchema.IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            base.Columns[ProcedureParametersSchema.IncludeResultColumnsIndex] = this.CreateBitColumn(ProcedureParametersSchema.IncludeResultColumnsIndex, "IncludeResultColumns", true);
            base.BuildColumns();
        }

        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context) {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            string catalog = this.ResolveNameOnly(columns, "CatalogName", context);
            string schema = this.ResolveNameOnly(columns, "SchemaName", context);
            string procedure = this.ResolveNameOnly(columns, "ProcedureName", context);
            SysTable.NameParts columnName = this.ResolveName(columns, "ColumnName", context);
            // Both switches pass through StringUtil.Ax with default false, so they are off when
            // the query does not supply them.
            bool odbcTypeCode = StringUtil.Ax(this.ResolveNameOnly(columns, "IsOdbcTypeCode", context), false);
            bool includeResults = StringUtil.Ax(this.ResolveNameOnly(columns, "IncludeResultColumns", context), false);
            var options = new msl();
            // O, D and K are always true and x is always false. L starts false and becomes true
            // only when IncludeResultColumns is on.
            options.O = true;
            options.x = false;
            options.L = false;
            options.D = true;
            options.K = true;
            if (includeResults) options.L = true;
            IProcedureParameter[] parameters = null;
            try {
                parameters = connection.M(catalog, schema, procedure, options);
            }
            catch (Exception ex) { if (this.HandleException(source, ex)) { throw; } }

            // An empty list is returned when the call gives null or its exception was swallowed by
            // HandleException.
            if (parameters == null) return new ItemList<IDocumentNode>();

            var rows = new ItemList<IDocumentNode>();
            for (int index = 0; index < parameters.Length; index++) {
                IProcedureParameter parameter = parameters[index];
                var values = new JsonArray(this.Columns.Length);
                values.C(this.Columns.Length);
                // The row array is allocated before the filter runs. A skipped parameter just
                // discards it. The test uses d(), the value written to ColumnName, with MS for a
                // Name filter and otherwise Ay for a Catalog-only filter.
                if (columnName.Name != null) { if (!StringUtil.MS(columnName.Name, parameter.d())) { continue; }
                } else { if (columnName.Catalog != null) { if (!StringUtil.Ay(columnName.Catalog, parameter.d())) { continue; } } }
                values.F(ProcedureParametersSchema.CatalogNameIndex, parameter.C());
                values.F(ProcedureParametersSchema.SchemaNameIndex, parameter.e());
                values.F(ProcedureParametersSchema.ProcedureNameIndex, parameter.T());
                values.F(ProcedureParametersSchema.ColumnNameIndex, parameter.d());
                values.F(ProcedureParametersSchema.DirectionIndex, parameter.W().ToString());
                // With the IsOdbcTypeCode switch on, H() is passed through ToJdbcType before being
                // written. Otherwise the raw H() value is written.
                values.F(ProcedureParametersSchema.DataTypeIndex, (odbcTypeCode ? this.ToJdbcType(parameter.H()) : parameter.H()).ToString());
                values.F(ProcedureParametersSchema.DataTypeNameIndex, parameter.xU());
                values.F(ProcedureParametersSchema.NumericPrecisionIndex, parameter.B().ToString());
                values.F(ProcedureParametersSchema.LengthIndex, parameter.S().ToString());
                values.F(ProcedureParametersSchema.NumericScaleIndex, parameter.g().ToString());
                values.F(ProcedureParametersSchema.IsNullableIndex, parameter.k().ToString());
                values.F(ProcedureParametersSchema.IsRequiredIndex, parameter.z().ToString());
                // IsArray, IsPath and SupportsStreams come from Map lookups through StringUtil.Ax
                // with default false. They are always written as lowercase "true" or "false".
                bool isArray = StringUtil.Ax(parameter.Map("IsArray"), false);
                values.F(ProcedureParametersSchema.IsArrayIndex, isArray ? "true" : "false");
                values.F(ProcedureParametersSchema.DescriptionIndex, parameter.xx());
                values.F(ProcedureParametersSchema.OrdinalIndex, parameter.U().ToString());
                // The Values and Default cells copy the Map entries "values" and "default" as they
                // are, so a missing entry leaves the cell null.
                values.F(ProcedureParametersSchema.ValuesIndex, parameter.Map("values"));
                // SupportsStreams is true if either the StreamInput or the StreamOutput entry
                // yields true. For example, StreamOutput alone is enough.
                bool supportsStreams = StringUtil.Ax(parameter.Map("StreamInput"), false) || StringUtil.Ax(parameter.Map("StreamOutput"), false);
                values.F(ProcedureParametersSchema.SupportsStreamsIndex, supportsStreams ? "true" : "false");
                bool isPath = StringUtil.Ax(parameter.Map("IsPath"), false);
                values.F(ProcedureParametersSchema.IsPathIndex, isPath ? "true" : "false");
                values.F(ProcedureParametersSchema.DefaultValueIndex, parameter.Map("default"));
                // FillRow runs after every fixed cell is set, using the parameter cast to
                // IStringMapper. The cast throws InvalidCastException if the parameter does not
                // implement it.
                this.FillRow(values, (IStringMapper)parameter);
                var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                rows.Add(row);
            }
            return rows;
        }
	}
}
