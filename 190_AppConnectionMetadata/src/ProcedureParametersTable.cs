/*
 * Lists stored-procedure parameters as a virtual system table, optionally merged with function
 * parameters of the same name. BuildRowSet reads name filters and three switches from the query
 * (IsOdbcTypeCode, IncludeResultColumns, IncludeFunctions), which are pseudo columns in the layout
 * and are never written into rows. It asks the session's metadata provider for parameters, and
 * when functions are included it merges, sorts and deduplicates both lists. It then filters by
 * parameter name and writes one text-valued row per parameter, followed by any session-defined
 * extra columns.
 */
using System;

namespace App.ConnectionMetadata
{
	internal sealed class ProcedureParametersTable : SchemaTableBase
	{
		
		public ProcedureParametersTable() : base("sys_procedureparameters")
		{
		}
		public override void DefineColumns()
		{
			// Each slot is indexed by its ordinal field, so the size of 24 must match ordinals 0
			// to 23.
			base.Columns = new ColumnInfo[24];
			base.Columns[ProcedureParametersTable.CatalogNameOrdinal] = StringColumn(ProcedureParametersTable.CatalogNameOrdinal, "CatalogName", 255);
			base.Columns[ProcedureParametersTable.SchemaNameOrdinal] = StringColumn(ProcedureParametersTable.SchemaNameOrdinal, "SchemaName", 255);
			base.Columns[ProcedureParametersTable.ProcedureNameOrdinal] = StringColumn(ProcedureParametersTable.ProcedureNameOrdinal, "ProcedureName", 512);
			base.Columns[ProcedureParametersTable.ColumnNameOrdinal] = StringColumn(ProcedureParametersTable.ColumnNameOrdinal, "ColumnName", 512);
			base.Columns[ProcedureParametersTable.DirectionOrdinal] = this.IntColumn(ProcedureParametersTable.DirectionOrdinal, "Direction");
			base.Columns[ProcedureParametersTable.DataTypeOrdinal] = this.IntColumn(ProcedureParametersTable.DataTypeOrdinal, "DataType");
			base.Columns[ProcedureParametersTable.DataTypeNameOrdinal] = StringColumn(ProcedureParametersTable.DataTypeNameOrdinal, "DataTypeName", 32);
			base.Columns[ProcedureParametersTable.NumericPrecisionOrdinal] = this.IntColumn(ProcedureParametersTable.NumericPrecisionOrdinal, "NumericPrecision");
			base.Columns[ProcedureParametersTable.LengthOrdinal] = this.IntColumn(ProcedureParametersTable.LengthOrdinal, "Length");
			base.Columns[ProcedureParametersTable.NumericScaleOrdinal] = this.IntColumn(ProcedureParametersTable.NumericScaleOrdinal, "NumericScale");
			base.Columns[ProcedureParametersTable.IsNullableOrdinal] = this.BoolColumn(ProcedureParametersTable.IsNullableOrdinal, "IsNullable");
			base.Columns[ProcedureParametersTable.IsRequiredOrdinal] = this.BoolColumn(ProcedureParametersTable.IsRequiredOrdinal, "IsRequired");
			base.Columns[ProcedureParametersTable.IsArrayOrdinal] = this.BoolColumn(ProcedureParametersTable.IsArrayOrdinal, "IsArray");
			base.Columns[ProcedureParametersTable.DescriptionOrdinal] = StringColumn(ProcedureParametersTable.DescriptionOrdinal, "Description", 512);
			base.Columns[ProcedureParametersTable.PositionOrdinal] = this.IntColumn(ProcedureParametersTable.PositionOrdinal, "Ordinal");
			base.Columns[ProcedureParametersTable.ValuesOrdinal] = StringColumn(ProcedureParametersTable.ValuesOrdinal, "Values", 2000);
			base.Columns[ProcedureParametersTable.SupportsStreamsOrdinal] = this.BoolColumn(ProcedureParametersTable.SupportsStreamsOrdinal, "SupportsStreams");
			base.Columns[ProcedureParametersTable.IsPathOrdinal] = this.BoolColumn(ProcedureParametersTable.IsPathOrdinal, "IsPath");
			base.Columns[ProcedureParametersTable.DefaultOrdinal] = StringColumn(ProcedureParametersTable.DefaultOrdinal, "Default", 2000);
			// These three pseudo columns exist so the query can carry the switches read in
			// BuildRowSet; no row ever sets them.
			base.Columns[ProcedureParametersTable.IsOdbcTypeCodeOrdinal] = PseudoColumn(ProcedureParametersTable.IsOdbcTypeCodeOrdinal, "IsOdbcTypeCode", true);
			base.Columns[ProcedureParametersTable.IncludeResultColumnsOrdinal] = PseudoColumn(ProcedureParametersTable.IncludeResultColumnsOrdinal, "IncludeResultColumns", true);
			base.Columns[ProcedureParametersTable.SpecificNameOrdinal] = StringColumn(ProcedureParametersTable.SpecificNameOrdinal, "SpecificName", 255);
			base.Columns[ProcedureParametersTable.IsEvdeFenProvidedOrdinal] = this.BoolColumn(ProcedureParametersTable.IsEvdeFenProvidedOrdinal, "IsEvdeFenProvided");
			base.Columns[ProcedureParametersTable.IncludeFunctionsOrdinal] = PseudoColumn(ProcedureParametersTable.IncludeFunctionsOrdinal, "IncludeFunctions", true);
			base.DefineColumns();
		}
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
			string procedure = this.GetCriteriaValue(query, "ProcedureName", values);
			SchemaTableBase.ColumnFilter columnFilter = this.GetColumnFilter(query, "ColumnName", values);
			bool odbcTypeCodes = TextUtil.ToBoolean(this.GetCriteriaValue(query, "IsOdbcTypeCode", values), false);
			// The connection property MapResultColumnsAsOutParameters supplies the default for
			// IncludeResultColumns. For example, if that property is true and the query has no
			// IncludeResultColumns criterion, result columns are requested.
			bool mapResultColumns = provider.GetBoolProperty("MapResultColumnsAsOutParameters", false);
			bool includeResultColumns = TextUtil.ToBoolean(this.GetCriteriaValue(query, "IncludeResultColumns", values), mapResultColumns);
			bool includeFunctions = TextUtil.ToBoolean(this.GetCriteriaValue(query, "IncludeFunctions", values), false);
			// Input and output parameters are always requested and the return value never is;
			// result columns are added only when includeResultColumns is true.
			ProcedureQueryOptions options = new ProcedureQueryOptions();
			options.IncludeParameters = true;
			options.IncludeReturnValue = false;
			options.IncludeResultColumns = false;
			options.IncludeOutputParameters = true;
			options.IncludeInputParameters = true;
			if (includeResultColumns)
			{
				options.IncludeResultColumns = true;
			}
			MetadataRow[] parameters = null;
			// When ShouldRethrow declines, the exception is dropped and parameters stays null;
			// with functions included, function parameters can still fill the result.
			try
			{
				parameters = provider.GetProcedureParameters(catalog, schema, procedure, options);
			}
			catch (Exception ex)
			{
				if (ShouldRethrow(session, ex))
				{
					throw;
				}
			}
			if (includeFunctions)
			{
				FunctionParamRequest request = new FunctionParamRequest();
				request.IncludeParameters = true;
				request.IncludeReturnValue = false;
				request.IncludeInputParameters = true;
				MetadataRow[] functionParameters = null;
				try
				{
					// The ProcedureName criterion is passed as the function name, so a function
					// with that name contributes its input parameters.
					functionParameters = provider.GetFunctionParameters(catalog, schema, procedure, request);
				}
				catch (Exception ex)
				{
					if (ShouldRethrow(session, ex))
					{
						throw;
					}
				}
				// Procedure and function parameters are pooled, sorted with OrdinalComparer and
				// passed through RemoveDuplicates. If both lists are null or empty, parameters
				// keeps whatever the procedure call returned.
				ProcedureCollector collector = new ProcedureCollector();
				if (parameters != null && parameters.Length > 0)
				{
					collector.AddRange(parameters);
				}
				if (functionParameters != null && functionParameters.Length > 0)
				{
					collector.AddRange(functionParameters);
				}
				if (!collector.IsEmpty())
				{
					collector.Sort(ProcedureCollector.OrdinalComparer);
					collector.RemoveDuplicates();
					parameters = collector.ToArray();
				}
			}
			// Reached with null only when the procedure lookup gave nothing and no function
			// parameters replaced it; the query then yields no rows.
			if (parameters == null)
			{
				return new ExpressionList<IRow>();
			}
			ExpressionList<IRow> rows = new ExpressionList<IRow>();
			SchemaColumnInfo[] extraColumns = this.GetExtraColumns(session);
			ColumnInfo[] columns = this.MergeColumns(base.Columns, extraColumns);
			NameValueStore nameStore = SchemaTableBase.CreateNameStore(columns);
			int index;
            for (index = 0; index < parameters.Length; index++)
			{
				MetadataRow parameter = parameters[index];
				RowCollection row = new RowCollection(columns.Length);
				row.EnsureSize(columns.Length);
				// A LIKE pattern is checked first; otherwise a plain value must match the name
				// case-insensitively; with neither set, all parameters pass.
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
				row.SetValue(ProcedureParametersTable.CatalogNameOrdinal, parameter.GetCatalogName());
				row.SetValue(ProcedureParametersTable.SchemaNameOrdinal, parameter.GetSchemaName());
				row.SetValue(ProcedureParametersTable.ProcedureNameOrdinal, parameter.GetObjectName());
				row.SetValue(ProcedureParametersTable.ColumnNameOrdinal, parameter.GetColumnName());
				// Unlike the function table, the direction is stored as its own ToString text
				// without conversion.
				row.SetValue(ProcedureParametersTable.DirectionOrdinal, parameter.GetDirection().ToString());
				row.SetValue(ProcedureParametersTable.DataTypeOrdinal, (odbcTypeCodes ? ToOdbcType(parameter.GetDataType()) : parameter.GetDataType()).ToString());
				row.SetValue(ProcedureParametersTable.DataTypeNameOrdinal, parameter.GetDataTypeName());
				row.SetValue(ProcedureParametersTable.NumericPrecisionOrdinal, parameter.GetPrecision().ToString());
				row.SetValue(ProcedureParametersTable.LengthOrdinal, parameter.GetLength().ToString());
				row.SetValue(ProcedureParametersTable.NumericScaleOrdinal, parameter.GetScale().ToString());
				row.SetValue(ProcedureParametersTable.IsNullableOrdinal, parameter.IsNullable().ToString());
				row.SetValue(ProcedureParametersTable.IsRequiredOrdinal, parameter.IsRequired().ToString());
				// Optional per-parameter properties are parsed with a false default and written
				// back as "true" or "false", so a missing or unparsable property reads as false.
				bool isArray = TextUtil.ToBoolean(parameter.GetProperty("IsArray"), false);
				row.SetValue(ProcedureParametersTable.IsArrayOrdinal, isArray ? "true" : "false");
				row.SetValue(ProcedureParametersTable.DescriptionOrdinal, parameter.GetDescription());
				row.SetValue(ProcedureParametersTable.PositionOrdinal, parameter.GetOrdinal().ToString());
				row.SetValue(ProcedureParametersTable.ValuesOrdinal, parameter.GetProperty("values"));
				// A parameter counts as supporting streams if either its StreamInput or its
				// StreamOutput property is true.
				bool supportsStreams = TextUtil.ToBoolean(parameter.GetProperty("StreamInput"), false) || TextUtil.ToBoolean(parameter.GetProperty("StreamOutput"), false);
				row.SetValue(ProcedureParametersTable.SupportsStreamsOrdinal, supportsStreams ? "true" : "false");
				bool isPath = TextUtil.ToBoolean(parameter.GetProperty("IsPath"), false);
				row.SetValue(ProcedureParametersTable.IsPathOrdinal, isPath ? "true" : "false");
				row.SetValue(ProcedureParametersTable.DefaultOrdinal, parameter.GetProperty("default"));
				string specificName = parameter.GetSpecificName();
				// When the provider gives no specific name, the object name is used, so this
				// column is filled whenever the object name is.
				if (specificName == null)
				{
					specificName = parameter.GetObjectName();
				}
				row.SetValue(ProcedureParametersTable.SpecificNameOrdinal, specificName);
				bool isProvided = TextUtil.ToBoolean(parameter.GetProperty("IsEvdeFenProvided"), false);
				row.SetValue(ProcedureParametersTable.IsEvdeFenProvidedOrdinal, isProvided ? "true" : "false");
				this.FillExtraColumns(extraColumns, row, parameter);
				IRow record = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
				rows.Add(record);
			}
			return rows;
		}
		
		/// <summary>
		/// Column positions shared by DefineColumns and BuildRowSet; each must equal the slot used
		/// in both methods.
		/// </summary>
		public static readonly int CatalogNameOrdinal = 0;

		public static readonly int SchemaNameOrdinal = 1;

		public static readonly int ProcedureNameOrdinal = 2;

		public static readonly int ColumnNameOrdinal = 3;

		public static readonly int DirectionOrdinal = 4;

		public static readonly int DataTypeOrdinal = 5;

		public static readonly int DataTypeNameOrdinal = 6;

		public static readonly int NumericPrecisionOrdinal = 7;

		public static readonly int LengthOrdinal = 8;

		public static readonly int NumericScaleOrdinal = 9;

		public static readonly int IsNullableOrdinal = 10;

		public static readonly int IsRequiredOrdinal = 11;

		public static readonly int IsArrayOrdinal = 12;

		public static readonly int DescriptionOrdinal = 13;

		public static readonly int PositionOrdinal = 14;

		public static readonly int ValuesOrdinal = 15;

		public static readonly int SupportsStreamsOrdinal = 16;

		public static readonly int IsPathOrdinal = 17;

		public static readonly int DefaultOrdinal = 18;

		public static readonly int IsOdbcTypeCodeOrdinal = 19;

		public static readonly int IncludeResultColumnsOrdinal = 20;

		public static readonly int SpecificNameOrdinal = 21;

		public static readonly int IsEvdeFenProvidedOrdinal = 22;

		public static readonly int IncludeFunctionsOrdinal = 23;
	}
}
