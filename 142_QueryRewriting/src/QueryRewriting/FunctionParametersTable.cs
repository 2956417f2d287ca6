/*
 * Produces the sys_functionparameters metadata table, one row per parameter of callable functions.
 * GetRows takes catalog, schema, function and column-name restrictions and asks the connection
 * core to describe matching functions, excluding table-valued ones. It then filters parameters by
 * column name and maps each onto the 14 fixed columns, plus any source columns the connection
 * contributes. Failures of the describe call go to HandleError, which decides whether to rethrow;
 * a null result gives an empty table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;



namespace QueryRewriting {
	sealed class FunctionParametersTable : MetadataTableBase {

		/// <summary>
		/// Positions of each column in Columns and in every row. They must match the 14 slots
		/// filled in Configure.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int FunctionNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int ColumnTypeIndex = 4;
		public static readonly int DataTypeIndex = 5;
		public static readonly int DataTypeNameIndex = 6;
		public static readonly int NumericPrecisionIndex = 7;
		public static readonly int LengthIndex = 8;
		public static readonly int NumericScaleIndex = 9;
		public static readonly int IsNullableIndex = 10;
		public static readonly int DescriptionIndex = 11;
		public static readonly int OrdinalIndex = 12;
		public static readonly int SpecificNameIndex = 13;

		public FunctionParametersTable()
			: base("sys_functionparameters") {
		}

		public override void Configure() {
			// One slot for each index field 0 through 13.
			Columns = new ProcedureInfo[14];

			Columns[CatalogNameIndex] = StringColumn(CatalogNameIndex, "CatalogName", 255);
			Columns[SchemaNameIndex] = StringColumn(SchemaNameIndex, "SchemaName", 255);
			Columns[FunctionNameIndex] = StringColumn(FunctionNameIndex, "FunctionName", 512);
			Columns[ColumnNameIndex] = StringColumn(ColumnNameIndex, "ColumnName", 512);
			Columns[ColumnTypeIndex] = IntColumn(ColumnTypeIndex, "ColumnType");
			Columns[DataTypeIndex] = IntColumn(DataTypeIndex, "DataType");
			Columns[DataTypeNameIndex] = StringColumn(DataTypeNameIndex, "DataTypeName", 32);
			Columns[NumericPrecisionIndex] = IntColumn(NumericPrecisionIndex, "NumericPrecision");
			Columns[LengthIndex] = IntColumn(LengthIndex, "Length");
			Columns[NumericScaleIndex] = IntColumn(NumericScaleIndex, "NumericScale");
			// IsNullable is a text column and receives the ToString text of the parameter's
			// nullable value.
			Columns[IsNullableIndex] = StringColumn(IsNullableIndex, "IsNullable");
			Columns[DescriptionIndex] = StringColumn(DescriptionIndex, "Description", 512);
			Columns[OrdinalIndex] = IntColumn(OrdinalIndex, "Ordinal");
			Columns[SpecificNameIndex] = StringColumn(SpecificNameIndex, "SpecificName", 255);

			base.Configure();
		}

		protected internal override ConnectionFeature? GetIsolationLevel() {
			ConnectionFeature? pageSize = ConnectionFeature.FunctionParameters;
			return pageSize;
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {
			var p = (ConnectionCore)((MetadataConnection)connection).GetCore();

			string catalogName = GetRestrictValue(restrictions, "CatalogName", batchOptions);
			string schemaName = GetRestrictValue(restrictions, "SchemaName", batchOptions);
			string tableName = GetRestrictValue(restrictions, "FunctionName", batchOptions);
			// Unlike the other restrictions, this returns a RestrictColumn with separate API and
			// ODBC values. The filter below uses them to choose exact or case-insensitive
			// matching.
			RestrictColumn columnNameRestricts = GetNullableRestrictValue(restrictions, "ColumnName", batchOptions);

			// When true, the DataType column holds the code from GetOdbcTypeCode instead of the
			// parameter's own data type.
			bool isOdbcTypeCode = ImportHelpers.ToBoolean(GetRestrictValue(restrictions, "IsOdbcTypeCode", batchOptions), false);

			var options = new DescribeOptions() {
				IncludeTableValuedFunctions = false,
				IncludeCallableFunctions = true,
				ThrowOnError = true,
			};

			ParameterMetadata[] parameters = null;

			try {
				parameters = p.DescribeTable(catalogName, schemaName, tableName, options);
			} catch (Exception e) {
				// When HandleError returns true, the original exception is rethrown with its
				// stack. Otherwise parameters stays null and the empty result below is returned.
				if (HandleError(connection, e)) {
					throw;
				}
			}

			if (parameters == null) {
				return new ItemList<ImportRecord>();
			}

			var resultrows = new ItemList<ImportRecord>();

			// Source columns are merged after the fixed columns and filled per row by
			// CopySourceFields.
			SourceColumn[] sourceColumns = GetSourceColumns(connection);

			ProcedureInfo[] columns = MergeColumns(Columns, sourceColumns);

			var schema = GetSchema(columns);

			foreach (var p_ in parameters) {
				var row = new RowData(columns.Length);
				row.EnsureSize(columns.Length);

				// An API value takes precedence and must match exactly. Otherwise an ODBC value
				// matches ignoring case, and with neither value every parameter passes. For
				// example, ODBC value 'id' keeps a parameter named 'ID', but API value 'id' does
				// not.
				if (columnNameRestricts.ApiValue != null) {
					if (!ImportHelpers.EqualsOrdinal(columnNameRestricts.ApiValue, p_.GetColumnName())) {
						continue;
					}
				} else if (columnNameRestricts.OdbcValue != null) {
					if (!ImportHelpers.EqualsIgnoreCase(columnNameRestricts.OdbcValue, p_.GetColumnName())) {
						continue;
					}
				}

				row.Set(CatalogNameIndex, p_.GetCatalogName());
				row.Set(SchemaNameIndex, p_.GetSchemaName());
				// FunctionName is filled from the parameter's table name, the same name that was
				// passed to DescribeTable as tableName.
				row.Set(FunctionNameIndex, p_.GetTableName());
				row.Set(ColumnNameIndex, p_.GetColumnName());
				// ColumnType goes through GetColumnTypeCode first. Like every integer column here,
				// it is stored as its ToString text.
				row.Set(ColumnTypeIndex, GetColumnTypeCode(p_.GetColumnType()).ToString());
				row.Set(DataTypeIndex, (isOdbcTypeCode ? GetOdbcTypeCode(p_.GetDataType()) : p_.GetDataType()).ToString());
				row.Set(DataTypeNameIndex, p_.GetDataTypeName());
				row.Set(NumericPrecisionIndex, p_.GetPrecision().ToString());
				row.Set(LengthIndex, p_.GetLength().ToString());
				row.Set(NumericScaleIndex, p_.GetScale().ToString());
				row.Set(IsNullableIndex, p_.GetIsNullable().ToString());
				row.Set(DescriptionIndex, p_.GetDescription());
				row.Set(OrdinalIndex, p_.GetOrdinal().ToString());
				row.Set(SpecificNameIndex, p_.GetSpecificName());

				// Runs after the fixed columns are set, so it fills only the slots that follow
				// them.
				CopySourceFields(sourceColumns, row, p_);

				ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
				resultrows.Add(odbcRow);
			}

			return resultrows;
		}
	}
}
