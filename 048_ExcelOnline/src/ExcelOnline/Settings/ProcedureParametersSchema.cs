/*
 * Reports stored-procedure parameters as a rowset of twenty fixed columns followed by any extra
 * columns configured for procedure parameters. Initialize builds that layout. ReadRows fetches the
 * parameters for the requested catalog, schema and procedure, filters them by column name, and
 * writes one row per kept parameter. Several row values come from named properties on each
 * parameter and are reduced to "true" or "false". The IsOdbcTypeCode filter switches the DataType
 * column to ODBC type codes.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class ProcedureParametersSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions 0 to 19 for the fixed columns; extra columns follow from 20 onward.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 ProcedureIndex = 2;

		public static readonly Int32 ColumnIndex = 3;

		public static readonly Int32 DirectionIndex = 4;

		public static readonly Int32 DataTypeIndex = 5;

		public static readonly Int32 DataTypeNameIndex = 6;

		public static readonly Int32 NumericPrecisionIndex = 7;

		public static readonly Int32 LengthIndex = 8;

		public static readonly Int32 NumericScaleIndex = 9;

		public static readonly Int32 IsNullableIndex = 10;

		public static readonly Int32 IsRequiredIndex = 11;

		public static readonly Int32 IsArrayIndex = 12;

		public static readonly Int32 DescriptionIndex = 13;

		public static readonly Int32 OrdinalIndex = 14;

		public static readonly Int32 ValuesIndex = 15;

		public static readonly Int32 IsOdbcTypeCodeIndex = 16;

		public static readonly Int32 SupportsStreamsIndex = 17;

		public static readonly Int32 IsPathIndex = 18;

		public static readonly Int32 DefaultIndex = 19;

		public ProcedureParametersSchema ()
			: base ("sys_procedureparameters")
		{
		}

		public override void Initialize ()
		{
			this.FixedColumnCount = 20;
			// Extra columns come from the configuration for this kind and are appended after the
			// fixed twenty. With three of them, Columns is 23 long and FillExtraValues fills slots
			// 20 to 22.
			ExtraColumns = this.GetExtraColumns (ColumnKind.ProcedureParameters);
			this.Columns = new FieldDescriptor[this.FixedColumnCount + ExtraColumns.Length];
			this.Columns[ProcedureParametersSchema.CatalogIndex] = StringColumn (ProcedureParametersSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[ProcedureParametersSchema.SchemaIndex] = StringColumn (ProcedureParametersSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[ProcedureParametersSchema.ProcedureIndex] = StringColumn (ProcedureParametersSchema.ProcedureIndex, "ProcedureName", 512);
			this.Columns[ProcedureParametersSchema.ColumnIndex] = StringColumn (ProcedureParametersSchema.ColumnIndex, "ColumnName", 512);
			this.Columns[ProcedureParametersSchema.DirectionIndex] = IntColumn (ProcedureParametersSchema.DirectionIndex, "Direction");
			this.Columns[ProcedureParametersSchema.DataTypeIndex] = IntColumn (ProcedureParametersSchema.DataTypeIndex, "DataType");
			this.Columns[ProcedureParametersSchema.DataTypeNameIndex] = StringColumn (ProcedureParametersSchema.DataTypeNameIndex, "DataTypeName", 32);
			this.Columns[ProcedureParametersSchema.NumericPrecisionIndex] = IntColumn (ProcedureParametersSchema.NumericPrecisionIndex, "NumericPrecision");
			this.Columns[ProcedureParametersSchema.LengthIndex] = IntColumn (ProcedureParametersSchema.LengthIndex, "Length");
			this.Columns[ProcedureParametersSchema.NumericScaleIndex] = IntColumn (ProcedureParametersSchema.NumericScaleIndex, "NumericScale");
			this.Columns[ProcedureParametersSchema.IsNullableIndex] = this.BoolColumn (ProcedureParametersSchema.IsNullableIndex, "IsNullable");
			this.Columns[ProcedureParametersSchema.IsRequiredIndex] = this.BoolColumn (ProcedureParametersSchema.IsRequiredIndex, "IsRequired");
			this.Columns[ProcedureParametersSchema.IsArrayIndex] = this.BoolColumn (ProcedureParametersSchema.IsArrayIndex, "IsArray");
			this.Columns[ProcedureParametersSchema.DescriptionIndex] = StringColumn (ProcedureParametersSchema.DescriptionIndex, "Description", 512);
			this.Columns[ProcedureParametersSchema.OrdinalIndex] = IntColumn (ProcedureParametersSchema.OrdinalIndex, "Ordinal");
			this.Columns[ProcedureParametersSchema.ValuesIndex] = StringColumn (ProcedureParametersSchema.ValuesIndex, "Values", 2000);
			// ReadRows never writes this slot; its filter value is only read to choose how
			// DataType is reported.
			this.Columns[ProcedureParametersSchema.IsOdbcTypeCodeIndex] = PseudoBoolColumn (ProcedureParametersSchema.IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			this.Columns[ProcedureParametersSchema.SupportsStreamsIndex] = this.BoolColumn (ProcedureParametersSchema.SupportsStreamsIndex, "SupportsStreams");
			this.Columns[ProcedureParametersSchema.IsPathIndex] = this.BoolColumn (ProcedureParametersSchema.IsPathIndex, "IsPath");
			this.Columns[ProcedureParametersSchema.DefaultIndex] = StringColumn (ProcedureParametersSchema.DefaultIndex, "Default", 2000);
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			string catalog = this.GetFilterValue (query, "CatalogName", options);
			string schema = this.GetFilterValue (query, "SchemaName", options);
			string procedure = this.GetFilterValue (query, "ProcedureName", options);
			RowsetBase.ColumnFilter columnFilter = this.GetColumnFilter (query, "ColumnName", options);
			// Defaults to false through ToBoolean's fallback argument, so DataType keeps the
			// provider's code unless the query asks for ODBC codes.
			Boolean odbcTypeCode = ValueHelper.ToBoolean (this.GetFilterValue (query, "IsOdbcTypeCode", options), false);
			ProcedureOptions procedureOptions = new ProcedureOptions ();
			// Unlike the table-column lookup, this one allows cached results. Result columns and
			// system objects are excluded, and descriptions are requested.
			procedureOptions.UseCache = true;
			procedureOptions.IncludeSystemObjects = false;
			procedureOptions.IncludeResultColumns = false;
			procedureOptions.ResolveNames = true;
			procedureOptions.IncludeDescriptions = true;
			ProcedureParamInfo[] parameters = null;
			try {
				parameters = provider.GetProcedureParameters (catalog, schema, procedure, procedureOptions);
			} catch (System.Exception ex) {
				// rethrow is true when the exception is to be swallowed. The throw runs only when
				// ShouldRethrow returns true, and otherwise parameters stays null and an empty
				// list is returned.
				Boolean rethrow = !ShouldRethrow (source, ex);
				if (!rethrow) {
					throw;
				}
			}
			Boolean flag = (parameters == null);
			if (!flag) {
				IssueList<RowData> rows = new IssueList<RowData>();
				for (Int32 index = 0; index < parameters.Length; index++) {
					ProcedureParamInfo parameter = parameters[index];
					ColumnList values = new ColumnList (this.Columns.Length);
					values.SetCount (this.Columns.Length);
					// A pattern takes precedence over an exact value, and the value comparison
					// ignores case. With neither set, every parameter is kept.
					flag = columnFilter.Pattern == null;
					if (!flag) {
						flag = ValueHelper.MatchesPattern (columnFilter.Pattern, parameter.GetColumn ());
						if (!flag) {
							continue;
						}
					} else {
						flag = columnFilter.Value == null;
						if (!flag) {
							flag = ValueHelper.EqualsIgnoreCase (columnFilter.Value, parameter.GetColumn ());
							if (!flag) {
								continue;
							}
						}
					}
					values.SetValue (ProcedureParametersSchema.CatalogIndex, parameter.GetCatalog ());
					values.SetValue (ProcedureParametersSchema.SchemaIndex, parameter.GetSchema ());
					values.SetValue (ProcedureParametersSchema.ProcedureIndex, parameter.GetProcedure ());
					values.SetValue (ProcedureParametersSchema.ColumnIndex, parameter.GetColumn ());
					values.SetValue (ProcedureParametersSchema.DirectionIndex, String.Concat (parameter.GetDirection ()));
					// The conversion applies only to the number; DataTypeName stays the provider's
					// name either way.
					values.SetValue (ProcedureParametersSchema.DataTypeIndex, String.Concat ((odbcTypeCode ? ToOdbcTypeCode (parameter.GetDataType ()) : parameter.GetDataType ())));
					values.SetValue (ProcedureParametersSchema.DataTypeNameIndex, parameter.GetDataTypeName ());
					values.SetValue (ProcedureParametersSchema.NumericPrecisionIndex, String.Concat (parameter.GetPrecision ()));
					values.SetValue (ProcedureParametersSchema.LengthIndex, String.Concat (parameter.GetLength ()));
					values.SetValue (ProcedureParametersSchema.NumericScaleIndex, String.Concat (parameter.GetScale ()));
					values.SetValue (ProcedureParametersSchema.IsNullableIndex, String.Concat (parameter.IsNullable ()));
					values.SetValue (ProcedureParametersSchema.IsRequiredIndex, String.Concat (parameter.IsRequired ()));
					// The conversion uses a false fallback, and this column and the
					// SupportsStreams and IsPath columns are always written as the literal strings
					// "true" or "false".
					Boolean isArray = ValueHelper.ToBoolean (parameter.GetProperty ("IsArray"), false);
					values.SetValue (ProcedureParametersSchema.IsArrayIndex, isArray ? "true" : "false");
					values.SetValue (ProcedureParametersSchema.DescriptionIndex, parameter.GetDescription ());
					values.SetValue (ProcedureParametersSchema.OrdinalIndex, String.Concat (parameter.GetOrdinal ()));
					// Values and Default copy the raw text of the lowercase-named properties
					// without conversion.
					values.SetValue (ProcedureParametersSchema.ValuesIndex, parameter.GetProperty ("values"));
					// SupportsStreams is true when either the StreamInput or the StreamOutput
					// property converts to true.
					Boolean supportsStreams = ValueHelper.ToBoolean (parameter.GetProperty ("StreamInput"), false) || ValueHelper.ToBoolean (parameter.GetProperty ("StreamOutput"), false);
					values.SetValue (ProcedureParametersSchema.SupportsStreamsIndex, supportsStreams ? "true" : "false");
					Boolean isPath = ValueHelper.ToBoolean (parameter.GetProperty ("IsPath"), false);
					values.SetValue (ProcedureParametersSchema.IsPathIndex, isPath ? "true" : "false");
					values.SetValue (ProcedureParametersSchema.DefaultIndex, parameter.GetProperty ("default"));
					// Fills the configured extra columns after the fixed twenty from the
					// parameter's metadata.
					FillExtraValues (values, (ColumnMetadata)parameter);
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
