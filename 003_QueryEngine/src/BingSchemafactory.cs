/*
 * Holds the static schema tables for the metadata catalog and the helpers that turn query-engine
 * rows and column descriptors into System.Data DataTables. Each FieldSpec array pairs an output
 * column name with a source column or literal expression, an optional integer type code and an
 * optional IEntityStore that computes the value from the source row. The integer type codes are
 * shared throughout: MapToClrType turns them into CLR column types, and GetDefaultSize,
 * GetMaxLength, GetScale and GetSqlTypeName give sizes and type names for the same codes. The
 * small provider classes at the end read named columns back out of a row through GetColumnValue,
 * so they must be handed an IRowSet positioned on the row to translate.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QueryEngine
{
	internal class SchemaHelper2
	{
		/// <summary>
		/// Static initializers run in textual order, so these mapper fields must stay above the
		/// FieldSpec arrays that reference them; if one is moved below, those arrays capture null
		/// instead of the mapper.
		/// </summary>
		private static IEntityStore parameterModeMapper = new ParameterDirectionProvider();

		private static IEntityStore tableTypeMapper = new TableTypeProvider();

		private static IEntityStore numericPrecisionMapper = new NumericPrecisionProvider();

		private static IEntityStore numericScaleMapper = new NumericScaleMapper();

		private static IEntityStore floatPrecisionMapper = new FloatPrecisionMapper();

		private static IEntityStore decimalPrecisionMapper = new DecimalPrecisionMapper();

		private static IEntityStore scaleMapper = new ScaleMapper();

		private static IEntityStore precisionMapper = new PrecisionMapper();

		private static IEntityStore columnSizeMapper = new ColumnSizeMapper();

		private static IEntityStore unicodeTypeMapper = new UnicodeTypeMapper();

		internal static ByWeightComparer DefaultFactory = new ByWeightComparer();

		internal static string SchemaTableName = "SchemaTable";

		internal static readonly string TypeNameColumn = "TypeName";

		internal static readonly string ProviderDbTypeColumn = "ProviderDbType";

		internal static readonly string ColumnSizeColumn = "ColumnSize";

		internal static readonly string CreateFormatColumn = "CreateFormat";

		internal static readonly string CreateParametersColumn = "CreateParameters";

		internal static readonly string DataTypeColumn = "DataType";

		internal static readonly string IsAutoIncrementableColumn = "IsAutoIncrementable";

		internal static readonly string IsBestMatchColumn = "IsBestMatch";

		internal static readonly string IsCaseSensitiveColumn = "IsCaseSensitive";

		internal static readonly string IsConcurrencyTypeColumn = "IsConcurrencyType";

		internal static readonly string IsFixedLengthColumn = "IsFixedLength";

		internal static readonly string IsFixedPrecisionScaleColumn = "IsFixedPrecisionScale";

		internal static readonly string IsLiteralSupportedColumn = "IsLiteralSupported";

		internal static readonly string IsLongColumn = "IsLong";

		internal static readonly string IsNullableColumn = "IsNullable";

		internal static readonly string IsSearchableColumn = "IsSearchable";

		internal static readonly string IsSearchableWithLikeColumn = "IsSearchableWithLike";

		internal static readonly string IsUnsignedColumn = "IsUnsigned";

		internal static readonly string LiteralPrefixColumn = "LiteralPrefix";

		internal static readonly string LiteralSuffixColumn = "LiteralSuffix";

		internal static readonly string MaximumScaleColumn = "MaximumScale";

		internal static readonly string MinimumScaleColumn = "MinimumScale";

		internal static readonly string CollectionNameColumn = "CollectionName";

		internal static readonly string RestrictionNameColumn = "RestrictionName";

		internal static readonly string RestrictionDefaultColumn = "RestrictionDefault";

		internal static readonly string RestrictionNumberColumn = "RestrictionNumber";

		/// <summary>
		/// Filled lazily by GetSupportedTypes on its first call and never reset afterwards.
		/// </summary>
		private static Type[] supportedTypes = null;

		/// <summary>
		/// Each entry maps an output name to a source column; TABLE_TYPE also goes through
		/// tableTypeMapper, which rewrites the source value "TABLE" to "BASE TABLE" and passes
		/// every other value through.
		/// </summary>
		internal static FieldSpec[] TablesSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("TABLE_TYPE", "TABLE_TYPE", 255, 16, SchemaHelper2.tableTypeMapper)
		};

		/// <summary>
		/// Quoted second arguments such as "'NONE'" are literal values, so every view row reports
		/// the same CHECK_OPTION and IS_UPDATEABLE.
		/// </summary>
		internal static FieldSpec[] ViewsSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("CHECK_OPTION", "'NONE'"),
			new FieldSpec("IS_UPDATEABLE", "'NO'")
		};

		/// <summary>
		/// BuildSchemaTable creates one DataTable column per entry, and the third argument is read
		/// back as Scale and passed to MapToClrType as a type code; 11 gives int, 3 gives bool, 16
		/// gives string and 1001 gives Type.
		/// </summary>
		internal static FieldSpec[] ColumnsSchemaDefinition = new FieldSpec[]
		{
			new FieldSpec("Id"),
			new FieldSpec("ColumnName"),
			new FieldSpec("ColumnOrdinal", 255, 11),
			new FieldSpec("Ordinal", 255, 11),
			new FieldSpec("TableName"),
			new FieldSpec("BaseServerName"),
			new FieldSpec("BaseSchemaName"),
			new FieldSpec("BaseCatalogName"),
			new FieldSpec("BaseTableName"),
			new FieldSpec("BaseColumnName"),
			new FieldSpec("IsDBGenerated", 255, 3),
			new FieldSpec("ColumnSize", 255, 11),
			new FieldSpec("IsLong", 255, 3),
			new FieldSpec("IsKey", 255, 3),
			new FieldSpec("IsRowVersion", 255, 3),
			new FieldSpec("SystemDataType", 255, 1001),
			new FieldSpec("DataType", 255, 1001),
			new FieldSpec("IsNullable", 255, 3),
			new FieldSpec("IsExpression", 255, 3),
			new FieldSpec("IsHidden", 255, 3),
			new FieldSpec("IsReadOnly", 255, 3),
			new FieldSpec("Description"),
			new FieldSpec("IsAutoIncrement", 255, 3),
			new FieldSpec("IsUnique", 255, 3),
			new FieldSpec("NonVersionedProviderType", 255, 11),
			new FieldSpec("AllowDBNull", 255, 3),
			new FieldSpec("ProviderType", 255, 11),
			new FieldSpec("NumericScale", 255, 11),
			new FieldSpec("NumericPrecision", 255, 11),
			new FieldSpec("CompactDataType", 255, 16),
			new FieldSpec("ORDINAL_POSITION", 255, 11),
			new FieldSpec("TABLE_NAME"),
			new FieldSpec("COLUMN_NAME")
		};

		/// <summary>
		/// ORDINAL_POSITION adds one to the source ordinal while ColumnOrdinal casts it unchanged,
		/// matching BuildSchemaTable, where a column with ordinal 0 gets ColumnOrdinal 0 and
		/// ORDINAL_POSITION 1.
		/// </summary>
		internal static FieldSpec[] ColumnsSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("COLUMN_NAME", "COLUMN_NAME"),
			new FieldSpec("ORDINAL_POSITION", "CAST(EXPR(ORDINAL_POSITION + 1) AS INT)", 255, 11),
			new FieldSpec("COLUMN_DEFAULT", "''"),
			new FieldSpec("IS_NULLABLE", "IS_NULLABLE"),
			new FieldSpec("DATA_TYPE", "TYPE_NAME"),
			new FieldSpec("CHARACTER_MAXIMUM_LENGTH", "COLUMN_SIZE", 255, 11, SchemaHelper2.columnSizeMapper),
			new FieldSpec("NUMERIC_PRECISION", "NUMERICPRECISION", 255, 11, SchemaHelper2.numericPrecisionMapper),
			new FieldSpec("NUMERIC_SCALE", "NUMERICSCALE", 255, 11, SchemaHelper2.numericScaleMapper),
			new FieldSpec("DATETIME_PRECISION", "0", 255, 11, SchemaHelper2.floatPrecisionMapper),
			new FieldSpec("CHARACTER_SET_NAME", "''", 255, 16, SchemaHelper2.unicodeTypeMapper),
			new FieldSpec("COLUMN_COMMENT", "REMARKS"),
			new FieldSpec("ColumnName", "COLUMN_NAME"),
			new FieldSpec("ColumnOrdinal", "CAST(ORDINAL_POSITION AS INT)", 255, 11),
			new FieldSpec("TableName", "TABLE_NAME"),
			new FieldSpec("BaseServerName", "BaseServerName"),
			new FieldSpec("BaseSchemaName", "BaseSchemaName"),
			new FieldSpec("BaseCatalogName", "BaseCatalogName"),
			new FieldSpec("BaseTableName", "BaseTableName"),
			new FieldSpec("BaseColumnName", "BaseColumnName"),
			new FieldSpec("IsAutoIncrement", "CAST(IS_AUTOINCREMENT AS BOOL)", 255, 3),
			new FieldSpec("ColumnSize", "COLUMN_SIZE", 255, 11),
			new FieldSpec("IsUnique", "IS_KEY", 255, 3),
			new FieldSpec("IsLong", "FALSE", 255, 3),
			new FieldSpec("IsKey", "IS_KEY", 255, 3),
			new FieldSpec("IsRowVersion", "FALSE", 255, 3),
			new FieldSpec("DataType", "DATA_TYPE", 255, 1001),
			new FieldSpec("NonVersionedProviderType", "DATA_TYPE", 255, 1001),
			new FieldSpec("AllowDBNull", "IS_NULLABLE", 255, 3),
			new FieldSpec("ProviderType", "DATA_TYPE", 255, 1001),
			new FieldSpec("IsExpression", "FALSE", 255, 3),
			new FieldSpec("IsHidden", "Is_Hidden", 255, 3),
			new FieldSpec("IsReadOnly", "IS_READONLY", 255, 3),
			new FieldSpec("Description", "REMARKS"),
			new FieldSpec("CompactDataType", "DATA_TYPE", 255, 11),
			new FieldSpec("NumericScale", "NUMERICSCALE", 255, 11),
			new FieldSpec("NumericPrecision", "NUMERICPRECISION", 255, 11)
		};

		internal static FieldSpec[] ProcedureSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("SPECIFIC_CATALOG", "PROCEDURE_CAT"),
			new FieldSpec("SPECIFIC_SCHEMA", "PROCEDURE_SCHEM"),
			new FieldSpec("SPECIFIC_NAME", "PROCEDURE_NAME"),
			new FieldSpec("ROUTINE_CATALOG", "PROCEDURE_CAT"),
			new FieldSpec("ROUTINE_SCHEMA", "PROCEDURE_SCHEM"),
			new FieldSpec("ROUTINE_NAME", "PROCEDURE_NAME"),
			new FieldSpec("ROUTINE_TYPE", "'PROCEDURE'"),
			new FieldSpec("PROCEDURE_CATALOG", "PROCEDURE_CAT"),
			new FieldSpec("PROCEDURE_SCHEMA", "PROCEDURE_SCHEM"),
			new FieldSpec("PROCEDURE_NAME", "PROCEDURE_NAME")
		};

		/// <summary>
		/// These indexes point into ProcedureSchemaMapping: 2 is SPECIFIC_NAME, 4 is ROUTINE_SCHEMA
		/// and 5 is ROUTINE_NAME, so inserting or reordering entries in that array shifts what they
		/// select.
		/// </summary>
		internal static int SpecificNameIndex = 2;

		internal static int RoutineSchemaIndex = 4;

		internal static int RoutineNameIndex = 5;

		/// <summary>
		/// Index into ProcedureParametersMapping, where position 15 is the "Mode" entry; counting
		/// from SPECIFIC_CATALOG at 0, adding an entry before it moves Mode and breaks this index.
		/// </summary>
		internal static int ModeIndex = 15;

		/// <summary>
		/// PARAMETER_MODE and Mode both read COLUMN_TYPE through ParameterDirectionProvider, so the
		/// two columns always hold the same direction string.
		/// </summary>
		internal static FieldSpec[] ProcedureParametersMapping = new FieldSpec[]
		{
			new FieldSpec("SPECIFIC_CATALOG", "PROCEDURE_CAT"),
			new FieldSpec("SPECIFIC_SCHEMA", "PROCEDURE_SCHEM"),
			new FieldSpec("SPECIFIC_NAME", "PROCEDURE_NAME"),
			new FieldSpec("ORDINAL_POSITION", "ORDINAL_POSITION", 255, 16),
			new FieldSpec("PARAMETER_MODE", "COLUMN_TYPE", 255, 16, SchemaHelper2.parameterModeMapper),
			new FieldSpec("PARAMETER_NAME", "COLUMN_NAME"),
			new FieldSpec("DATA_TYPE", "TYPE_NAME"),
			new FieldSpec("CHARACTER_MAXIMUM_LENGTH", "LENGTH", 255, 11),
			new FieldSpec("CHARACTER_SET_NAME", "''", 255, 16, SchemaHelper2.unicodeTypeMapper),
			new FieldSpec("NUMERIC_PRECISION", "PRECISION", 255, 11, SchemaHelper2.decimalPrecisionMapper),
			new FieldSpec("NUMERIC_SCALE", "SCALE", 255, 11, SchemaHelper2.scaleMapper),
			new FieldSpec("DATETIME_PRECISION", "''", 255, 11, SchemaHelper2.precisionMapper),
			new FieldSpec("ProcedureName", "PROCEDURE_NAME"),
			new FieldSpec("ParameterName", "COLUMN_NAME"),
			new FieldSpec("Ordinal", "ORDINAL_POSITION", 255, 11),
			new FieldSpec("Mode", "COLUMN_TYPE", 255, 16, SchemaHelper2.parameterModeMapper),
			new FieldSpec("DataType", "DATA_TYPE", 255, 1001),
			new FieldSpec("ProviderType", "DATA_TYPE", 255, 1001),
			new FieldSpec("Description", "REMARKS"),
			new FieldSpec("PROCEDURE_CATALOG", "PROCEDURE_CAT"),
			new FieldSpec("PROCEDURE_SCHEMA", "PROCEDURE_SCHEM")
		};

		/// <summary>
		/// Every row gets the literal index name 'PrimaryKeys' and TRUE for both IsUnique and
		/// IsPrimary.
		/// </summary>
		internal static FieldSpec[] IndexesSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("CONSTRAINT_NAME", "'PrimaryKeys'"),
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("IndexName", "'PrimaryKeys'"),
			new FieldSpec("IsUnique", "TRUE", 255, 3),
			new FieldSpec("IsPrimary", "TRUE", 255, 3),
			new FieldSpec("TableName", "TABLE_NAME")
		};

		internal static FieldSpec[] PrimaryKeysSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("CONSTRAINT_NAME", "'PrimaryKeys'"),
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("COLUMN_NAME", "COLUMN_NAME"),
			new FieldSpec("ORDINAL_POSITION", "ORDINAL_POSITION", 255, 11),
			new FieldSpec("TableName", "TABLE_NAME"),
			new FieldSpec("IndexName", "'PrimaryKeys'"),
			new FieldSpec("ColumnName", "COLUMN_NAME"),
			new FieldSpec("Ordinal", "ORDINAL_POSITION", 255, 11)
		};

		/// <summary>
		/// CONSTRAINT_NAME is filled from REFERENCED_TABLE_NAME, so all foreign keys pointing to
		/// the same table share one constraint name.
		/// </summary>
		internal static FieldSpec[] ForeignKeysSchemaMapping = new FieldSpec[]
		{
			new FieldSpec("CONSTRAINT_CATALOG", "''"),
			new FieldSpec("CONSTRAINT_SCHEMA", "''"),
			new FieldSpec("CONSTRAINT_NAME", "REFERENCED_TABLE_NAME"),
			new FieldSpec("TABLE_CATALOG", "TABLE_CAT"),
			new FieldSpec("TABLE_SCHEMA", "TABLE_SCHEM"),
			new FieldSpec("TABLE_NAME", "TABLE_NAME"),
			new FieldSpec("CONSTRAINT_TYPE", "'FOREIGN KEY'"),
			new FieldSpec("IS_DEFERRABLE", "'NO'"),
			new FieldSpec("INITIALLY_DEFERRED", "'NO'"),
			new FieldSpec("COLUMN_NAME", "COLUMN_NAME"),
			new FieldSpec("FOREIGN_KEY_TABLE_NAME", "REFERENCED_TABLE_NAME"),
			new FieldSpec("FOREIGN_KEY_COLUMN_NAME", "REFERENCED_COLUMN_NAME"),
			new FieldSpec("TYPE", "'FOREIGN KEY'")
		};

		internal static FieldSpec[] DataSourceInfoDefinition = new FieldSpec[]
		{
			new FieldSpec("CollectionName"),
			new FieldSpec("NumberOfRestrictions", 255, 11),
			new FieldSpec("NumberOfIdentifierParts", 255, 11)
		};

		/// <summary>
		/// Built from the readonly name fields above, which are initialized earlier in declaration
		/// order, so their values are already set when this array is built.
		/// </summary>
		internal static FieldSpec[] RestrictionsDefinition = new FieldSpec[]
		{
			new FieldSpec(SchemaHelper2.CollectionNameColumn),
			new FieldSpec(SchemaHelper2.RestrictionNameColumn),
			new FieldSpec(SchemaHelper2.RestrictionDefaultColumn),
			new FieldSpec(SchemaHelper2.RestrictionNumberColumn, 255, 11)
		};

		internal static FieldSpec[] ProviderOptionsDefinition = new FieldSpec[]
		{
			new FieldSpec("Name", "NAME"),
			new FieldSpec("ShortDescription", "SHORT_DESCRIPTION"),
			new FieldSpec("Type", "TYPE"),
			new FieldSpec("Values", "VALUES"),
			new FieldSpec("Default", "DEFAULT"),
			new FieldSpec("Category", "CATEGORY"),
			new FieldSpec("Required", "REQUIRED")
		};

		internal static FieldSpec[] ReservedWordsDefinition = new FieldSpec[]
		{
			new FieldSpec("ReservedWord")
		};

		internal static FieldSpec[] DataTypesSchemaDefinition = new FieldSpec[]
		{
			new FieldSpec(SchemaHelper2.TypeNameColumn),
			new FieldSpec(SchemaHelper2.ProviderDbTypeColumn, 255, 11),
			new FieldSpec(SchemaHelper2.ColumnSizeColumn, 255, 11),
			new FieldSpec(SchemaHelper2.CreateFormatColumn),
			new FieldSpec(SchemaHelper2.CreateParametersColumn),
			new FieldSpec(SchemaHelper2.DataTypeColumn),
			new FieldSpec(SchemaHelper2.IsAutoIncrementableColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsBestMatchColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsCaseSensitiveColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsConcurrencyTypeColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsFixedLengthColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsFixedPrecisionScaleColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsLiteralSupportedColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsLongColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsNullableColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsSearchableColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsSearchableWithLikeColumn, 255, 3),
			new FieldSpec(SchemaHelper2.IsUnsignedColumn, 255, 3),
			new FieldSpec(SchemaHelper2.LiteralPrefixColumn, 255, 16),
			new FieldSpec(SchemaHelper2.LiteralSuffixColumn, 255, 16),
			new FieldSpec(SchemaHelper2.MaximumScaleColumn, 255, 11),
			new FieldSpec(SchemaHelper2.MinimumScaleColumn, 255, 11)
		};

		/// <summary>
		/// Copies ColumnsSchemaMapping and appends VIEW_NAME; ColumnsSchemaMapping is declared
		/// earlier, so it is already filled when this initializer runs, and later changes to that
		/// array are not reflected in this copy.
		/// </summary>
		internal static FieldSpec[] ViewColumnsSchemaMapping = new List<FieldSpec>(SchemaHelper2.ColumnsSchemaMapping)
		{
			new FieldSpec("VIEW_NAME", "TABLE_NAME")
		}.ToArray();

		internal static FieldSpec[] ExtendedColumnsDefinition = new FieldSpec[]
		{
			new FieldSpec(ProviderCapabilityKeys.SupportsAnsi92Sql, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.SupportsQuotedIdentifierParts, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.IdentifierOpenQuote),
			new FieldSpec(ProviderCapabilityKeys.IdentifierCloseQuote),
			new FieldSpec(ProviderCapabilityKeys.ParameterPrefix),
			new FieldSpec(ProviderCapabilityKeys.ParameterPrefixInName, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.SupportsVerifySql, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.ColumnAliasSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.TableAliasSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.TableSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.UserSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.SchemaSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.CatalogSupported, 255, 3),
			new FieldSpec(ProviderCapabilityKeys.SupportedJoinOperators, 255, 11),
			new FieldSpec(ProviderCapabilityKeys.ParameterNamePattern),
			new FieldSpec(ProviderCapabilityKeys.ParameterMarkerFormat),
			new FieldSpec(ProviderCapabilityKeys.ParameterNameMaxLength, 255, 11),
			new FieldSpec(ProviderCapabilityKeys.DataSourceProductName),
			new FieldSpec(ProviderCapabilityKeys.DataSourceProductVersion),
			new FieldSpec(ProviderCapabilityKeys.NumberOfIdentifierParts, 255, 11),
			new FieldSpec(ProviderCapabilityKeys.GroupByBehavior, 255, 11),
			new FieldSpec(ProviderCapabilityKeys.Dialect)
		};

		/// <summary>
		/// Returns the same array instance on every call after the first, so a caller that writes
		/// into it changes what all later callers see.
		/// </summary>
		internal static Type[] GetSupportedTypes()
		{
			if (SchemaHelper2.supportedTypes == null)
			{
				SchemaHelper2.supportedTypes = new Type[]
				{
					typeof(byte),
					typeof(sbyte),
					typeof(short),
					typeof(ushort),
					typeof(int),
					typeof(uint),
					typeof(long),
					typeof(ulong),
					typeof(float),
					typeof(double),
					typeof(decimal),
					typeof(DateTime),
					typeof(Guid),
					typeof(string),
					typeof(object),
					typeof(bool),
					typeof(TimeSpan)
				};
			}
			return SchemaHelper2.supportedTypes;
		}

		/// <summary>
		/// Resolves the column named d through DescriptorCollection.FindMatchIndex on the row set's
		/// columns and returns GetValueAt(index, h); it yields null when b is not an IRowSet or
		/// when no column matches.
		/// </summary>
		internal static object GetColumnValue(object b, string d, int h)
		{
			if (b is IRowSet)
			{
				IRowSet rowSet = (IRowSet)b;
				DescriptorCollection descriptors = new DescriptorCollection(rowSet.GetColumns());
				int index = descriptors.FindMatchIndex(d, null);
				if (index > -1)
				{
					return rowSet.GetValueAt(index, h);
				}
			}
			return null;
		}

		/// <summary>
		/// Copies a row set into a new DataTable named d, with one column per row-set column typed
		/// by MapToClrType; an unmapped type code makes MapToClrType throw before any row is read.
		/// </summary>
		internal static DataTable BuildDataTableFromReader(IRowSet b, string d)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = d;
			ColumnInfo[] columns = b.GetColumns();
			// The type codes are kept per column so that the row loop can choose a conversion
			// without calling GetDataType again.
			int[] columnTypes = new int[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				string columnName = columns[i].GetName();
				int dataType = columns[i].GetDataType();
				columnTypes[i] = dataType;
				dataTable.Columns.Add(columnName, SchemaHelper2.MapToClrType(dataType));
			}
			int count = dataTable.Columns.Count;
			object[] values = null;
			while (b.IsAtEnd())
			{
				values = new object[count];
				for (int j = 0; j < count; j++)
				{
					object value = b.GetValue(j);
					if (value == null)
					{
						values[j] = null;
					}
					else
					{
						// Codes 5 and 6 (DateTime) and code 17 (TimeSpan) need conversion from the
						// engine's value objects; the continue skips the plain copy below, and
						// every other code stores the raw value.
						switch (columnTypes[j])
						{
						case 5:
						case 6:
							values[j] = SchemaHelper2.ToDateTime(value);
							continue;
						case 17:
							values[j] = SchemaHelper2.ToTimeSpan(value);
							continue;
						}
						values[j] = value;
					}
				}
				dataTable.Rows.Add(values);
			}
			return dataTable;
		}

		/// <summary>
		/// Builds a column-schema table named d with one row per ColumnInfo; null input returns an
		/// empty table with no columns, and an empty array returns the full column layout with no
		/// rows.
		/// </summary>
		internal static DataTable BuildSchemaTable(ColumnInfo[] b, string d)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = d;
			if (b == null)
			{
				return dataTable;
			}
			for (int i = 0; i < SchemaHelper2.ColumnsSchemaDefinition.Length; i++)
			{
				FieldSpec spec = SchemaHelper2.ColumnsSchemaDefinition[i];
				string columnName = spec.Name;
				// SystemDataType and DataType hold Type objects, so they are typed explicitly;
				// their spec code 1001 would also map to Type through MapToClrType.
				if (columnName.Equals("SystemDataType", StringComparison.InvariantCultureIgnoreCase) || columnName.Equals(SchemaHelper2.DataTypeColumn, StringComparison.InvariantCultureIgnoreCase))
				{
					dataTable.Columns.Add(columnName, typeof(Type));
				}
				else
				{
					dataTable.Columns.Add(spec.Name, SchemaHelper2.MapToClrType(spec.Scale));
				}
			}
			// Id becomes the primary key, so two descriptors with the same Id make Rows.Add throw
			// a ConstraintException.
			dataTable.PrimaryKey = new DataColumn[]
			{
				dataTable.Columns["Id"]
			};
			for (int j = 0; j < b.Length; j++)
			{
				DataRow dataRow = dataTable.NewRow();
				ColumnInfo column = b[j];
				dataRow["Id"] = column.GetId();
				dataRow["ColumnName"] = column.GetName();
				dataRow["ColumnOrdinal"] = column.GetOrdinal();
				dataRow["Ordinal"] = column.GetOrdinal();
				dataRow["TableName"] = column.GetTableName();
				dataRow["BaseServerName"] = "";
				dataRow["BaseSchemaName"] = column.GetSchemaName();
				dataRow["BaseCatalogName"] = column.GetCatalogName();
				dataRow["BaseTableName"] = column.GetBaseTableName();
				dataRow["BaseColumnName"] = column.GetBaseColumnName();
				dataRow["IsDBGenerated"] = column.IsGenerated();
				dataRow["ColumnSize"] = column.GetSize();
				dataRow["IsLong"] = "FALSE";
				dataRow["IsKey"] = column.IsKey();
				dataRow["IsRowVersion"] = "FALSE";
				dataRow["SystemDataType"] = SchemaHelper2.MapToClrType(column.GetDataType());
				dataRow["DataType"] = SchemaHelper2.MapToClrType(column.GetDataType());
				dataRow["IsNullable"] = column.IsNullable();
				dataRow["IsExpression"] = "FALSE";
				dataRow["IsHidden"] = column.IsHidden();
				dataRow["IsReadOnly"] = column.IsReadOnly();
				dataRow["Description"] = column.GetDescription();
				dataRow["IsAutoIncrement"] = column.IsAutoIncrement();
				dataRow["IsUnique"] = column.IsKey();
				dataRow["NonVersionedProviderType"] = column.GetDataType();
				dataRow["AllowDBNull"] = column.IsNullable();
				// The "ProviderType" property is parsed as an integer, with the column's data type
				// code passed as the fallback value.
				int value = MetadataHelper.ParseInt(column.GetProperty("ProviderType"), column.GetDataType());
				dataRow["ProviderType"] = value;
				dataRow["NumericScale"] = column.GetScale();
				dataRow["NumericPrecision"] = column.GetPrecision();
				dataRow["CompactDataType"] = column.GetDataType();
				dataRow["CompactDataType"] = column.GetDataType();
				// ORDINAL_POSITION is one-based while ColumnOrdinal and Ordinal keep the raw
				// value, for example 2 becomes 3.
				dataRow["ORDINAL_POSITION"] = column.GetOrdinal() + 1;
				dataRow["TABLE_NAME"] = column.GetTableName();
				dataRow["COLUMN_NAME"] = column.GetName();
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}

		/// <summary>
		/// Translates an engine type code to the CLR type used for DataTable columns; codes 5 and 6
		/// both map to DateTime, and any code not listed, such as 4 or 9, throws a SystemException
		/// with a message from ErrorFactory.
		/// </summary>
		public static Type MapToClrType(int b)
		{
			switch (b)
			{
			case -1:
				return typeof(object);
			case 1:
				return typeof(byte[]);
			case 2:
				return typeof(byte);
			case 3:
				return typeof(bool);
			case 5:
			case 6:
				return typeof(DateTime);
			case 7:
				return typeof(decimal);
			case 8:
				return typeof(double);
			case 10:
				return typeof(short);
			case 11:
				return typeof(int);
			case 12:
				return typeof(long);
			case 15:
				return typeof(float);
			case 16:
				return typeof(string);
			case 17:
				return typeof(TimeSpan);
			case 1001:
				return typeof(Type);
			}
			throw new SystemException(ErrorFactory.GetMessage("Invalid data type", new object[0]));
		}

		/// <summary>
		/// Returns {size, length, scale}; with no size text the size and length come from the type
		/// defaults, so code 11 gives {11, 10, 0} and code 7 gives {38, 38, 6}.
		/// </summary>
		public static int[] GetColumnSizes(int b, string d, string h)
		{
			int size;
			int length;
			if (d == null || d.Length <= 0)
			{
				size = SchemaHelper2.GetDefaultSize(b);
				length = SchemaHelper2.GetMaxLength(b, size);
			}
			else
			{
				// With explicit size text, the length is derived from the parsed size: code 12
				// with "9" gives size 9 and length 8, and code 7 with "18" gives 18 for both.
				size = IntParser.Parse(d);
				length = SchemaHelper2.GetDecimalLength(b, size);
			}
			int scale;
			if (h == null || h.Length <= 0)
			{
				scale = SchemaHelper2.GetScale(b);
			}
			else
			{
				scale = IntParser.Parse(h);
			}
			// Scale is clamped to the length, for example code 7 with size "5" and scale "10" ends
			// as {5, 5, 5}.
			scale = Math.Min(length, scale);
			int[] result = new int[3];
			result[0] = size;
			result[1] = length;
			result[2] = scale;
			return result;
		}

		/// <summary>
		/// Default size per type code, used when no size text is given; codes not listed, including
		/// 16, fall to 2000.
		/// </summary>
		public static int GetDefaultSize(int b)
		{
			switch (b)
			{
			case 3:
				return 1;
			case 5:
				return 10;
			case 6:
				return 16;
			case 7:
				return 38;
			case 8:
				return 22;
			case 10:
				return 6;
			case 11:
				return 11;
			case 12:
				return 20;
			case 16:
				return 2000;
			case 17:
				return 16;
			default:
				return 2000;
			}
		}

		/// <summary>
		/// Default length per type code; for code 7 it returns the size passed in d, so decimal
		/// length follows the size, and codes not listed return 255.
		/// </summary>
		public static int GetMaxLength(int b, int d)
		{
			switch (b)
			{
			case 3:
				return 1;
			case 5:
				return 10;
			case 6:
				return 8;
			case 7:
				return d;
			case 8:
				return 15;
			case 10:
				return 5;
			case 11:
				return 10;
			case 12:
				return 19;
			case 16:
				return 255;
			case 17:
				return 16;
			default:
				return 255;
			}
		}

		/// <summary>
		/// For codes 10, 11 and 12 (short, int and long) the length is one less than the size, for
		/// example 11 gives 10; all other codes keep the size unchanged.
		/// </summary>
		public static int GetDecimalLength(int b, int d)
		{
			switch (b)
			{
			case 10:
			case 11:
			case 12:
				return d - 1;
			default:
				return d;
			}
		}

		/// <summary>
		/// Default scale when none is given: 6 for code 7 (decimal), 7 for code 17 (TimeSpan) and 0
		/// for all other codes.
		/// </summary>
		public static int GetScale(int b)
		{
			switch (b)
			{
			case 3:
			case 5:
			case 6:
			case 8:
			case 10:
			case 11:
			case 12:
				return 0;
			case 7:
				return 6;
			case 17:
				return 7;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Returns a SQL type name for the code, or the caller's d unchanged for codes not listed,
		/// for example code 17 gives "time" and code 4 gives d.
		/// </summary>
		public static string GetSqlTypeName(int b, string d)
		{
			switch (b)
			{
			case 1:
				return "binary";
			case 2:
				return "tinyint";
			case 3:
				return "bool";
			case 5:
				return "date";
			case 6:
				return "datetime";
			case 7:
				return "decimal";
			case 8:
				return "real";
			case 10:
				return "smallint";
			case 11:
				return "int";
			case 12:
				return "bigint";
			case 15:
				return "float";
			case 16:
				return "varchar";
			case 17:
				return "time";
			default:
				return d;
			}
		}

		/// <summary>
		/// An Unspecified kind is relabelled as Local with DateTime.SpecifyKind, which keeps the
		/// clock value; any non-DateTimeValue input is unboxed as DateTime and throws
		/// InvalidCastException if it is something else.
		/// </summary>
		public static DateTime ToDateTime(object b)
		{
			if (b is DateTimeValue)
			{
				DateTime dateTime = ((DateTimeValue)b).GetDateTime();
				if (dateTime.Kind == DateTimeKind.Unspecified)
				{
					dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
				}
				return dateTime;
			}
			return (DateTime)b;
		}

		public static TimeSpan ToTimeSpan(object b)
		{
			if (b is DateTimeValue)
			{
				DateTimeValue dateTimeValue = (DateTimeValue)b;
				// The full Ticks of the DateTime are used, so any date part besides the time of
				// day becomes whole days in the resulting TimeSpan.
				return new TimeSpan(dateTimeValue.GetDateTime().Ticks);
			}
			return TimeSpan.Zero;
		}
	}

	internal sealed class ParameterDirectionProvider : IEntityStore
	{
		/// <summary>
		/// Reads COLUMN_TYPE from the current row and casts it to string, then parses it with -1 as
		/// the fallback; codes 0 and 2 give "INOUT", 3 to 5 give "OUT", and 1, -1 and any other
		/// value give "IN".
		/// </summary>
		public object Evaluate(object a)
		{
			int columnType = MetadataHelper.ParseInt((string)SchemaHelper2.GetColumnValue(a, "COLUMN_TYPE", 16), -1);
			object result;
			switch (columnType)
			{
			case 0:
				result = "INOUT";
				break;
			case 1:
				result = "IN";
				break;
			case 2:
				result = "INOUT";
				break;
			case 3:
				result = "OUT";
				break;
			case 4:
				result = "OUT";
				break;
			case 5:
				result = "OUT";
				break;
			default:
				result = "IN";
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns null; these providers do their work only through Evaluate.
		/// </summary>
		public FunctionCall2 GetCall()
		{
			FunctionCall2 result = null;
			return result;
		}

		public IInvoker GetDefinition()
		{
			IInvoker result = null;
			return result;
		}
	}

	internal sealed class TableTypeProvider : IEntityStore
	{
		public object Evaluate(object a)
		{
			// Reads TABLE_TYPE from the current row and casts it to string, so the source column
			// must hold a string or null.
			string text = (string)SchemaHelper2.GetColumnValue(a, "TABLE_TYPE", 16);
			object result;
			// Only a value equal to "TABLE" under MetadataHelper.EqualsIgnoreCase is renamed to
			// "BASE TABLE"; "VIEW" and other values are returned as they came.
			if (MetadataHelper.EqualsIgnoreCase(text, "TABLE"))
			{
				result = "BASE TABLE";
			}
			else
			{
				result = text;
			}
			return result;
		}

		public FunctionCall2 GetCall()
		{
			FunctionCall2 result = null;
			return result;
		}

		public IInvoker GetDefinition()
		{
			IInvoker result = null;
			return result;
		}
	}

	internal sealed class NumericPrecisionProvider : IEntityStore
	{
		/// <summary>
		/// Reads NUMERICPRECISION and DATA_TYPE from the current row, each parsed with -1 as the
		/// fallback.
		/// </summary>
		public object Evaluate(object a)
		{
			int precision = MetadataHelper.ParseInt((string)SchemaHelper2.GetColumnValue(a, "NUMERICPRECISION", 16), -1);
			int dataType = MetadataHelper.ParseInt((string)SchemaHelper2.GetColumnValue(a, "DATA_TYPE", 16), -1);
			object result;
			// A precision of -1 or lower yields null whatever the data type is.
			if (precision <= -1)
			{
				result = null;
				return result;
			}
			// Precision is kept only for codes that MapToClrType maps to numeric CLR types (byte,
			// decimal, double, short, int, long, float); for example code 16 (string) with
			// precision 10 yields null.
			switch (dataType)
			{
			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
				result = precision;
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		public FunctionCall2 GetCall()
		{
			FunctionCall2 result = null;
			return result;
		}

		public IInvoker GetDefinition()
		{
			IInvoker result = null;
			return result;
		}
	}
}
