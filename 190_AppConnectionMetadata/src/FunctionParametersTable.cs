/*
 * Lists the parameters of functions as a virtual system table, filtered by catalog, schema,
 * function name and parameter name. BuildRowSet passes the first three criteria to the session's
 * metadata provider in a request that asks for input parameters but no return value. It then
 * filters the result by the ColumnName criterion and writes one row per remaining parameter. Extra
 * columns defined for the session are appended after the 14 fixed ones and filled from each
 * parameter.
 */
using System;

namespace App.ConnectionMetadata
{
	internal sealed class FunctionParametersTable : SchemaTableBase
	{
		
		public FunctionParametersTable() : base("sys_functionparameters")
		{
		}
		/// <summary>
		/// The array size of 14 must match the ordinal fields 0 to 13, since each column is stored
		/// at its own ordinal.
		/// </summary>
		public override void DefineColumns()
		{
			this.Columns = new ColumnInfo[14];
			this.Columns[FunctionParametersTable.CatalogNameOrdinal] = this.StringColumn(FunctionParametersTable.CatalogNameOrdinal, "CatalogName", 255);
			this.Columns[FunctionParametersTable.SchemaNameOrdinal] = this.StringColumn(FunctionParametersTable.SchemaNameOrdinal, "SchemaName", 255);
			this.Columns[FunctionParametersTable.FunctionNameOrdinal] = this.StringColumn(FunctionParametersTable.FunctionNameOrdinal, "FunctionName", 512);
			this.Columns[FunctionParametersTable.ColumnNameOrdinal] = this.StringColumn(FunctionParametersTable.ColumnNameOrdinal, "ColumnName", 512);
			this.Columns[FunctionParametersTable.ColumnTypeOrdinal] = this.IntColumn(FunctionParametersTable.ColumnTypeOrdinal, "ColumnType");
			this.Columns[FunctionParametersTable.DataTypeOrdinal] = this.IntColumn(FunctionParametersTable.DataTypeOrdinal, "DataType");
			this.Columns[FunctionParametersTable.DataTypeNameOrdinal] = this.StringColumn(FunctionParametersTable.DataTypeNameOrdinal, "DataTypeName", 32);
			this.Columns[FunctionParametersTable.NumericPrecisionOrdinal] = this.IntColumn(FunctionParametersTable.NumericPrecisionOrdinal, "NumericPrecision");
			this.Columns[FunctionParametersTable.LengthOrdinal] = this.IntColumn(FunctionParametersTable.LengthOrdinal, "Length");
			this.Columns[FunctionParametersTable.NumericScaleOrdinal] = this.IntColumn(FunctionParametersTable.NumericScaleOrdinal, "NumericScale");
			this.Columns[FunctionParametersTable.IsNullableOrdinal] = this.BoolColumn(FunctionParametersTable.IsNullableOrdinal, "IsNullable");
			this.Columns[FunctionParametersTable.DescriptionOrdinal] = this.StringColumn(FunctionParametersTable.DescriptionOrdinal, "Description", 512);
			this.Columns[FunctionParametersTable.OrdinalPositionOrdinal] = this.IntColumn(FunctionParametersTable.OrdinalPositionOrdinal, "Ordinal");
			this.Columns[FunctionParametersTable.SpecificNameOrdinal] = this.StringColumn(FunctionParametersTable.SpecificNameOrdinal, "SpecificName", 255);
			base.DefineColumns();
		}
		/// <summary>
		/// Marks the rows of this table as parameter metadata for any code that asks a schema table
		/// for its source type.
		/// </summary>
		protected internal override ColumnType? GetSourceTypeCode()
		{
			ColumnType? result = new ColumnType?(ColumnType.Parameter);
			return result;
		}
		public override ExpressionList<IRow> BuildRowSet(DbSession session, QueryResult query, IValueSource values)
		{
			CatalogMetadataProvider provider = (CatalogMetadataProvider) ((ProviderContext) session).GetMetadataProvider();
			string catalog = this.GetCriteriaValue(query, "CatalogName", values);
			string schema = this.GetCriteriaValue(query, "SchemaName", values);
			string function = this.GetCriteriaValue(query, "FunctionName", values);
			SchemaTableBase.ColumnFilter columnFilter = this.GetColumnFilter(query, "ColumnName", values);
			bool odbcTypeCodes = TextUtil.ToBoolean(this.GetCriteriaValue(query, "IsOdbcTypeCode", values), false);
			FunctionParamRequest request = new FunctionParamRequest();
			request.IncludeParameters = true;
			request.IncludeReturnValue = false;
			request.IncludeInputParameters = true;
			MetadataRow[] parameters = null;
			// A provider failure is either rethrown or, if ShouldRethrow says no, swallowed. In
			// the second case parameters stays null and the query yields no rows.
			try
			{
				parameters = provider.GetFunctionParameters(catalog, schema, function, request);
			}
			catch (Exception ex)
			{
				if (ShouldRethrow(session, ex))
				{
					throw;
				}
			}
			if (parameters == null)
			{
				return new ExpressionList<IRow>();
			}
			ExpressionList<IRow> rows = new ExpressionList<IRow>();
			// Extra columns come from the session and are merged after the base columns, so the
			// fixed ordinals stay valid and the extra values are placed by FillExtraColumns.
			SchemaColumnInfo[] extraColumns = this.GetExtraColumns(session);
			ColumnInfo[] columns = this.MergeColumns(base.Columns, extraColumns);
			NameValueStore nameStore = SchemaTableBase.CreateNameStore(columns);
			for (int index = 0; index < parameters.Length; index++)
			{
				MetadataRow parameter = parameters[index];
				RowCollection row = new RowCollection(columns.Length);
				row.EnsureSize(columns.Length);
				// A LIKE pattern takes priority over a plain value. A plain value is compared
				// case-insensitively, and when neither is set every parameter passes.
				if (columnFilter.Pattern != null)
				{
					if (!TextUtil.IsLikeMatch(columnFilter.Pattern, parameter.GetColumnName()))
					{
						continue;
					}
				}
				else if (columnFilter.Value != null && !TextUtil.EqualsIgnoreCase(columnFilter.Value, parameter.GetColumnName()))
				{
					continue;
				}
				row.SetValue(FunctionParametersTable.CatalogNameOrdinal, parameter.GetCatalogName());
				row.SetValue(FunctionParametersTable.SchemaNameOrdinal, parameter.GetSchemaName());
				row.SetValue(FunctionParametersTable.FunctionNameOrdinal, parameter.GetObjectName());
				row.SetValue(FunctionParametersTable.ColumnNameOrdinal, parameter.GetColumnName());
				// The provider's direction value is converted by ToColumnType before being stored
				// as text in the ColumnType column.
				row.SetValue(FunctionParametersTable.ColumnTypeOrdinal, ToColumnType(parameter.GetDirection()).ToString());
				// When the IsOdbcTypeCode criterion is true, the provider's data type code is
				// mapped through ToOdbcType; otherwise the raw code is stored. A missing criterion
				// counts as false.
				row.SetValue(FunctionParametersTable.DataTypeOrdinal, (odbcTypeCodes ? ToOdbcType(parameter.GetDataType()) : parameter.GetDataType()).ToString());
				row.SetValue(FunctionParametersTable.DataTypeNameOrdinal, parameter.GetDataTypeName());
				row.SetValue(FunctionParametersTable.NumericPrecisionOrdinal, parameter.GetPrecision().ToString());
				row.SetValue(FunctionParametersTable.LengthOrdinal, parameter.GetLength().ToString());
				row.SetValue(FunctionParametersTable.NumericScaleOrdinal, parameter.GetScale().ToString());
				// Numeric and boolean values are stored through ToString, so every value placed in
				// a row is text.
				row.SetValue(FunctionParametersTable.IsNullableOrdinal, parameter.IsNullable().ToString());
				row.SetValue(FunctionParametersTable.DescriptionOrdinal, parameter.GetDescription());
				row.SetValue(FunctionParametersTable.OrdinalPositionOrdinal, parameter.GetOrdinal().ToString());
				row.SetValue(FunctionParametersTable.SpecificNameOrdinal, parameter.GetSpecificName());
				this.FillExtraColumns(extraColumns, row, parameter);
				IRow record = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
				rows.Add(record);
			}
			return rows;
		}
		
		/// <summary>
		/// Column positions shared by DefineColumns and BuildRowSet; each value must equal the slot
		/// used in both methods.
		/// </summary>
		public static readonly int CatalogNameOrdinal = 0;

		public static readonly int SchemaNameOrdinal = 1;

		public static readonly int FunctionNameOrdinal = 2;

		public static readonly int ColumnNameOrdinal = 3;

		public static readonly int ColumnTypeOrdinal = 4;

		public static readonly int DataTypeOrdinal = 5;

		public static readonly int DataTypeNameOrdinal = 6;

		public static readonly int NumericPrecisionOrdinal = 7;

		public static readonly int LengthOrdinal = 8;

		public static readonly int NumericScaleOrdinal = 9;

		public static readonly int IsNullableOrdinal = 10;

		public static readonly int DescriptionOrdinal = 11;

		public static readonly int OrdinalPositionOrdinal = 12;

		public static readonly int SpecificNameOrdinal = 13;
	}
}
