/*
 * Defines the static column layouts for schema result sets such as tables, views, columns,
 * routines, parameters, indexes, foreign keys, metadata collections, restrictions, reserved words
 * and data types, plus helpers that turn integer data-type codes into CLR types, SQL type names
 * and default sizes, precisions and scales. BuildSchemaTable shapes a DataTable from ColumnsSchema
 * and fills one row per IColumnInfo. ComputeLengths chains the size and scale helpers into a
 * length, precision and scale triple. The To* helpers coerce boxed values and fall back to
 * defaults for input they do not recognise. All state is static: field initializers run top to
 * bottom, then the static constructor derives ColumnsWithViewSchema.
 */
namespace QueryEngine {
    internal class SchemaDefinitions {
        /// <summary>
        /// The formula nodes are created by field initializers and must stay above the schema
        /// arrays that pass them. Static initializers run in textual order, so a formula field
        /// declared later would still be null when an earlier array reads it.
        /// </summary>
        private static ConvertedNode ModeFormula = new GBz();

        /// <summary>
        /// Attached only to the TABLE_TYPE entry of TablesSchema.
        /// </summary>
        private static ConvertedNode TableTypeFormula = new Gvs();

        /// <summary>
        /// Column and parameter variants are separate instances. ColumnsMetaSchema uses the three
        /// Column* formulas and ProcedureParametersSchema uses the three Parameter* ones, so
        /// replacing one side leaves the other untouched.
        /// </summary>
        private static ConvertedNode ColumnNumericPrecisionFormula = new GvG();
        private static ConvertedNode ColumnNumericScaleFormula = new Gvu();
        private static ConvertedNode ColumnDateTimePrecisionFormula = new Gvm();
        private static ConvertedNode ParameterNumericPrecisionFormula = new Gvc();
        private static ConvertedNode ParameterNumericScaleFormula = new GvQ();
        private static ConvertedNode ParameterDateTimePrecisionFormula = new Gvi();

        /// <summary>
        /// Used only by ColumnsMetaSchema; the CHARACTER_MAXIMUM_LENGTH entry of
        /// ProcedureParametersSchema has no formula.
        /// </summary>
        private static ConvertedNode CharacterMaximumLengthFormula = new GvA();

        /// <summary>
        /// One instance is shared by the CHARACTER_SET_NAME entries of both ColumnsMetaSchema and
        /// ProcedureParametersSchema.
        /// </summary>
        private static ConvertedNode CharacterSetNameFormula = new Gvl();

        internal static GvP DefaultMapper = new GvP();

        /// <summary>
        /// Unlike the key strings below it is not readonly, so any code in the assembly can
        /// reassign it.
        /// </summary>
        internal static string SchemaTableName = "SchemaTable";

        /// <summary>
        /// These key strings are static readonly fields, not constants. They must stay above
        /// DataTypesSchema and RestrictionsSchema, which read them in their own initializers and
        /// would otherwise see null names.
        /// </summary>
        internal static readonly string TypeNameKey = "TypeName";

        internal static readonly string ProviderDbTypeKey = "ProviderDbType";

        internal static readonly string ColumnSizeKey = "ColumnSize";

        internal static readonly string CreateFormatKey = "CreateFormat";

        internal static readonly string CreateParametersKey = "CreateParameters";

        internal static readonly string DataTypeKey = "DataType";

        internal static readonly string IsAutoIncrementableKey = "IsAutoIncrementable";

        internal static readonly string IsBestMatchKey = "IsBestMatch";

        internal static readonly string IsCaseSensitiveKey = "IsCaseSensitive";

        internal static readonly string IsConcurrencyTypeKey = "IsConcurrencyType";

        internal static readonly string IsFixedLengthKey = "IsFixedLength";

        internal static readonly string IsFixedPrecisionScaleKey = "IsFixedPrecisionScale";

        internal static readonly string IsLiteralSupportedKey = "IsLiteralSupported";

        internal static readonly string IsLongKey = "IsLong";

        internal static readonly string IsNullableKey = "IsNullable";

        internal static readonly string IsSearchableKey = "IsSearchable";

        internal static readonly string IsSearchableWithLikeKey = "IsSearchableWithLike";

        internal static readonly string IsUnsignedKey = "IsUnsigned";

        internal static readonly string LiteralPrefixKey = "LiteralPrefix";

        internal static readonly string LiteralSuffixKey = "LiteralSuffix";

        internal static readonly string MaximumScaleKey = "MaximumScale";

        internal static readonly string MinimumScaleKey = "MinimumScale";

        /// <summary>
        /// The four restriction keys name the columns of RestrictionsSchema, in this order.
        /// </summary>
        internal static readonly string CollectionNameKey = "CollectionName";

        internal static readonly string RestrictionNameKey = "RestrictionName";

        internal static readonly string RestrictionDefaultKey = "RestrictionDefault";

        internal static readonly string RestrictionNumberKey = "RestrictionNumber";

        /// <summary>
        /// Each entry pairs an output column name with a source text and two integers, optionally
        /// followed by a formula node and its label. TABLE_TYPE is the only entry here that carries
        /// a formula.
        /// </summary>
        internal static SchemaColumnDef[] TablesSchema = new SchemaColumnDef[] { new SchemaColumnDef("TABLE_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("TABLE_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("TABLE_TYPE", "TableType", 255, 16, TableTypeFormula, "TableTypeFormula") };

        /// <summary>
        /// CHECK_OPTION takes a quoted literal. IS_UPDATEABLE takes a CASE expression that gives
        /// 'YES' when IsUpdateable is true and 'NO' otherwise, rather than a plain source name.
        /// </summary>
        internal static SchemaColumnDef[] ViewsSchema = new SchemaColumnDef[] { new SchemaColumnDef("TABLE_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("TABLE_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("CHECK_OPTION", "'NONE'", 255, 16), new SchemaColumnDef("IS_UPDATEABLE", "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16) };

        /// <summary>
        /// Uses the single-name constructor. These names match, one for one, the keys
        /// BuildSchemaTable writes into each row, so a new row assignment there needs a matching
        /// entry here, because DataRow's string indexer throws for an unknown column name.
        /// </summary>
        internal static SchemaColumnDef[] ColumnsSchema = new SchemaColumnDef[] { new SchemaColumnDef("Id", 255, 16), new SchemaColumnDef("ColumnName", 255, 16), new SchemaColumnDef("ColumnOrdinal", 255, 11), new SchemaColumnDef("Ordinal", 255, 11), new SchemaColumnDef("TableName", 255, 16), new SchemaColumnDef("BaseServerName", 255, 16), new SchemaColumnDef("BaseSchemaName", 255, 16), new SchemaColumnDef("BaseCatalogName", 255, 16), new SchemaColumnDef("BaseTableName", 255, 16), new SchemaColumnDef("BaseColumnName", 255, 16), new SchemaColumnDef("IsDBGenerated", 255, 3), new SchemaColumnDef("ColumnSize", 255, 11), new SchemaColumnDef("IsLong", 255, 3), new SchemaColumnDef("IsKey", 255, 3), new SchemaColumnDef("IsRowVersion", 255, 3), new SchemaColumnDef("SystemDataType", 255, 1001), new SchemaColumnDef("DataType", 255, 1001), new SchemaColumnDef("IsNullable", 255, 3), new SchemaColumnDef("IsExpression", 255, 3), new SchemaColumnDef("IsHidden", 255, 3), new SchemaColumnDef("IsReadOnly", 255, 3), new SchemaColumnDef("Description", 255, 16), new SchemaColumnDef("IsAutoIncrement", 255, 3), new SchemaColumnDef("IsUnique", 255, 3), new SchemaColumnDef("NonVersionedProviderType", 255, 11), new SchemaColumnDef("AllowDBNull", 255, 3), new SchemaColumnDef("ProviderType", 255, 11), new SchemaColumnDef("NumericScale", 255, 11), new SchemaColumnDef("NumericPrecision", 255, 11), new SchemaColumnDef("CompactDataType", 255, 16), new SchemaColumnDef("ORDINAL_POSITION", 255, 11), new SchemaColumnDef("TABLE_NAME", 255, 16), new SchemaColumnDef("COLUMN_NAME", 255, 16) };

        /// <summary>
        /// ORDINAL_POSITION adds one to Ordinal, so an Ordinal of 0 is reported as 1, matching the
        /// +1 that BuildSchemaTable applies. The trailing entries repeat many columns under the
        /// PascalCase names that ColumnsSchema uses, and several of them are fixed literals such as
        /// FALSE or ''.
        /// </summary>
        internal static SchemaColumnDef[] ColumnsMetaSchema = new SchemaColumnDef[] { new SchemaColumnDef("TABLE_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("TABLE_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("COLUMN_NAME", "ColumnName", 255, 16), new SchemaColumnDef("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11), new SchemaColumnDef("COLUMN_DEFAULT", "''", 255, 16), new SchemaColumnDef("IS_NULLABLE", "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16), new SchemaColumnDef("DATA_TYPE", "DataTypeName", 255, 16), new SchemaColumnDef("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11, CharacterMaximumLengthFormula, "MetaDataCharacterMaximumLength"), new SchemaColumnDef("NUMERIC_PRECISION", "NumericPrecision", 255, 11, ColumnNumericPrecisionFormula, "MetaDataColumnNumericPrecision"), new SchemaColumnDef("NUMERIC_SCALE", "NumericScale", 255, 11, ColumnNumericScaleFormula, "MetaDataColumnNumericScale"), new SchemaColumnDef("DATETIME_PRECISION", "0", 255, 11, ColumnDateTimePrecisionFormula, "MetaDataProcedureParameterDateTimePrecision"), new SchemaColumnDef("CHARACTER_SET_NAME", "''", 255, 16, CharacterSetNameFormula, "MetaDataCharacterSetName"), new SchemaColumnDef("COLUMN_COMMENT", "Description", 255, 16), new SchemaColumnDef("IS_KEY", "IsKey", 255, 3), new SchemaColumnDef("IS_READONLY", "IsReadOnly", 255, 3), new SchemaColumnDef("PROVIDER_TYPE", "DataType", 255, 1001), new SchemaColumnDef("TableName", "TableName", 255, 16), new SchemaColumnDef("ColumnName", "ColumnName", 255, 16), new SchemaColumnDef("ColumnOrdinal", "Ordinal", 255, 11), new SchemaColumnDef("BaseServerName", "''", 255, 16), new SchemaColumnDef("BaseSchemaName", "''", 255, 16), new SchemaColumnDef("BaseCatalogName", "''", 255, 16), new SchemaColumnDef("BaseTableName", "''", 255, 16), new SchemaColumnDef("BaseColumnName", "''", 255, 16), new SchemaColumnDef("IsAutoIncrement", "CAST(IsAutoIncrement AS BOOL)", 255, 3), new SchemaColumnDef("ColumnSize", "Length", 255, 11), new SchemaColumnDef("IsUnique", "IsKey", 255, 3), new SchemaColumnDef("IsLong", "FALSE", 255, 3), new SchemaColumnDef("IsKey", "IsKey", 255, 3), new SchemaColumnDef("IsRowVersion", "FALSE", 255, 3), new SchemaColumnDef("DataType", "DataType", 255, 1001), new SchemaColumnDef("NonVersionedProviderType", "DataType", 255, 1001), new SchemaColumnDef("AllowDBNull", "IsNullable", 255, 3), new SchemaColumnDef("ProviderType", "DataType", 255, 1001), new SchemaColumnDef("IsExpression", "FALSE", 255, 3), new SchemaColumnDef("IsHidden", "IsHidden", 255, 3), new SchemaColumnDef("IsReadOnly", "IsReadOnly", 255, 3), new SchemaColumnDef("Description", "Description", 255, 16), new SchemaColumnDef("CompactDataType", "DataType", 255, 11), new SchemaColumnDef("NumericScale", "NumericScale", 255, 11), new SchemaColumnDef("NumericPrecision", "NumericPrecision", 255, 11) };

        /// <summary>
        /// The SPECIFIC_* and ROUTINE_* columns read the same three sources, so a routine's
        /// specific and routine identifiers always hold the same values.
        /// </summary>
        internal static SchemaColumnDef[] RoutinesSchema = new SchemaColumnDef[] { new SchemaColumnDef("SPECIFIC_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("SPECIFIC_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("SPECIFIC_NAME", "ProcedureName", 255, 16), new SchemaColumnDef("ROUTINE_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("ROUTINE_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("ROUTINE_NAME", "ProcedureName", 255, 16), new SchemaColumnDef("ROUTINE_TYPE", "ProcedureType", 255, 16) };

        /// <summary>
        /// PARAMETER_MODE reads Direction through ModeFormula. DATETIME_PRECISION starts from an
        /// empty literal here but from '0' in ColumnsMetaSchema.
        /// </summary>
        internal static SchemaColumnDef[] ProcedureParametersSchema = new SchemaColumnDef[] { new SchemaColumnDef("SPECIFIC_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("SPECIFIC_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("SPECIFIC_NAME", "ProcedureName", 255, 16), new SchemaColumnDef("ORDINAL_POSITION", "Ordinal", 255, 11), new SchemaColumnDef("PARAMETER_MODE", "Direction", 255, 16, ModeFormula, "ModeFormula"), new SchemaColumnDef("PARAMETER_NAME", "ColumnName", 255, 16), new SchemaColumnDef("DATA_TYPE", "DataTypeName", 255, 16), new SchemaColumnDef("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11), new SchemaColumnDef("CHARACTER_SET_NAME", "''", 255, 16, CharacterSetNameFormula, "MetaDataCharacterSetName"), new SchemaColumnDef("NUMERIC_PRECISION", "NumericPrecision", 255, 11, ParameterNumericPrecisionFormula, "MetaDataProcedureParameterNumericPrecision"), new SchemaColumnDef("NUMERIC_SCALE", "NumericScale", 255, 11, ParameterNumericScaleFormula, "MetaDataProcedureParameterNumericScale"), new SchemaColumnDef("DATETIME_PRECISION", "''", 255, 11, ParameterDateTimePrecisionFormula, "MetaDataProcedureParameterDateTimePrecision"), new SchemaColumnDef("PROCEDURE_DESCRIPTION", "Description", 255, 16), new SchemaColumnDef("PROVIDER_TYPE", "DataType", 255, 1001) };

        /// <summary>
        /// COMMENT has the text NULL as its source, whatever the index.
        /// </summary>
        internal static SchemaColumnDef[] IndexesSchema = new SchemaColumnDef[] { new SchemaColumnDef("INDEX_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("INDEX_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("INDEX_NAME", "IndexName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("UNIQUE", "IsUnique", 255, 3), new SchemaColumnDef("PRIMARY", "IsPrimary", 255, 3), new SchemaColumnDef("TYPE", "Type", 255, 10), new SchemaColumnDef("COMMENT", "NULL", 255, 16) };

        /// <summary>
        /// ORDINAL_POSITION adds one to Ordinal_Position, the same one-based shift used for column
        /// ordinals.
        /// </summary>
        internal static SchemaColumnDef[] IndexColumnsSchema = new SchemaColumnDef[] { new SchemaColumnDef("INDEX_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("INDEX_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("INDEX_NAME", "IndexName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("COLUMN_NAME", "ColumnName", 255, 16), new SchemaColumnDef("ORDINAL_POSITION", "CAST(EXPR(Ordinal_Position + 1) AS INT)", 255, 11), new SchemaColumnDef("SORT_ORDER", "SortOrder", 255, 16) };

        /// <summary>
        /// The constraint catalog and schema are empty literals, and CONSTRAINT_TYPE, IS_DEFERRABLE
        /// and INITIALLY_DEFERRED are fixed texts. The trailing Referenced* entries carry the
        /// referenced side of each key.
        /// </summary>
        internal static SchemaColumnDef[] ForeignKeysSchema = new SchemaColumnDef[] { new SchemaColumnDef("CONSTRAINT_CATALOG", "''", 255, 16), new SchemaColumnDef("CONSTRAINT_SCHEMA", "''", 255, 16), new SchemaColumnDef("CONSTRAINT_NAME", "ForeignKeyName", 255, 16), new SchemaColumnDef("TABLE_CATALOG", "CatalogName", 255, 16), new SchemaColumnDef("TABLE_SCHEMA", "SchemaName", 255, 16), new SchemaColumnDef("TABLE_NAME", "TableName", 255, 16), new SchemaColumnDef("CONSTRAINT_TYPE", "'FOREIGN KEY'", 255, 16), new SchemaColumnDef("IS_DEFERRABLE", "'NO'", 255, 16), new SchemaColumnDef("INITIALLY_DEFERRED", "'NO'", 255, 16), new SchemaColumnDef("ColumnName", "ColumnName", 255, 16), new SchemaColumnDef("ReferencedTableCatalog", "ReferencedCatalogName", 255, 16), new SchemaColumnDef("ReferencedTableSchema", "ReferencedSchemaName", 255, 16), new SchemaColumnDef("ReferencedTableName", "ReferencedTableName", 255, 16), new SchemaColumnDef("ReferencedColumn", "ReferencedColumnName", 255, 16) };

        internal static SchemaColumnDef[] MetaDataCollectionsSchema = new SchemaColumnDef[] { new SchemaColumnDef("CollectionName", 255, 16), new SchemaColumnDef("NumberOfRestrictions", 255, 11), new SchemaColumnDef("NumberOfIdentifierParts", 255, 11) };

        /// <summary>
        /// Built from the key constants, so renaming a key also renames the column here.
        /// </summary>
        internal static SchemaColumnDef[] RestrictionsSchema = new SchemaColumnDef[] { new SchemaColumnDef(CollectionNameKey, 255, 16), new SchemaColumnDef(RestrictionNameKey, 255, 16), new SchemaColumnDef(RestrictionDefaultKey, 255, 16), new SchemaColumnDef(RestrictionNumberKey, 255, 11) };

        internal static SchemaColumnDef[] ReservedWordsSchema = new SchemaColumnDef[] { new SchemaColumnDef("ReservedWord", 255, 16) };

        /// <summary>
        /// Every column name comes from the key constants declared above, in the same order they
        /// are declared.
        /// </summary>
        internal static SchemaColumnDef[] DataTypesSchema = new SchemaColumnDef[] { new SchemaColumnDef(TypeNameKey, 255, 16), new SchemaColumnDef(ProviderDbTypeKey, 255, 11), new SchemaColumnDef(ColumnSizeKey, 255, 11), new SchemaColumnDef(CreateFormatKey, 255, 16), new SchemaColumnDef(CreateParametersKey, 255, 16), new SchemaColumnDef(DataTypeKey, 255, 16), new SchemaColumnDef(IsAutoIncrementableKey, 255, 3), new SchemaColumnDef(IsBestMatchKey, 255, 3), new SchemaColumnDef(IsCaseSensitiveKey, 255, 3), new SchemaColumnDef(IsConcurrencyTypeKey, 255, 3), new SchemaColumnDef(IsFixedLengthKey, 255, 3), new SchemaColumnDef(IsFixedPrecisionScaleKey, 255, 3), new SchemaColumnDef(IsLiteralSupportedKey, 255, 3), new SchemaColumnDef(IsLongKey, 255, 3), new SchemaColumnDef(IsNullableKey, 255, 3), new SchemaColumnDef(IsSearchableKey, 255, 3), new SchemaColumnDef(IsSearchableWithLikeKey, 255, 3), new SchemaColumnDef(IsUnsignedKey, 255, 3), new SchemaColumnDef(LiteralPrefixKey, 255, 16), new SchemaColumnDef(LiteralSuffixKey, 255, 16), new SchemaColumnDef(MaximumScaleKey, 255, 11), new SchemaColumnDef(MinimumScaleKey, 255, 11) };

        /// <summary>
        /// Not assigned by its declaration; the static constructor fills it after every field
        /// initializer above has run.
        /// </summary>
        internal static SchemaColumnDef[] ColumnsWithViewSchema;

        static SchemaDefinitions() {
            System.Collections.Generic.List<SchemaColumnDef> columns;

            // Copies ColumnsMetaSchema into a new list, so appending leaves the original array at
            // its own length.
            columns = new System.Collections.Generic.List<SchemaColumnDef>(ColumnsMetaSchema);

            // VIEW_NAME is appended last and reads TableName. ColumnsWithViewSchema therefore has
            // one more entry than ColumnsMetaSchema and keeps every earlier position unchanged.
            columns.Add(new SchemaColumnDef("VIEW_NAME", "TableName", 255, 16));

            ColumnsWithViewSchema = columns.ToArray();
        }

        /// <summary>
        /// Builds a DataTable whose columns follow ColumnsSchema and whose rows describe each
        /// IColumnInfo in input order. includeKeys decides whether key information is copied from
        /// the column or left blank.
        /// </summary>
        internal static System.Data.DataTable BuildSchemaTable(IColumnInfo[] columns, string tableName, bool includeKeys) {
            System.Data.DataTable table;

            table = new System.Data.DataTable();

            table.TableName = tableName;

            int index;

            SchemaColumnDef definition;

            string columnName;

            bool isUnsigned;

            System.Data.DataRow row;

            IColumnInfo column;

            int providerType;

            System.Data.DataTable result;

            // A null columns array returns the named table with no DataColumns at all, not just no
            // rows, so callers that read schema columns by name must handle this case.
            if (columns == null) {
                result = table;
            } else {
                // Columns are added in ColumnsSchema order, so the DataTable's column positions
                // follow that array.
                for (index = 0; index < ColumnsSchema.Length; index++) {
                    definition = ColumnsSchema[index];

                    columnName = definition.Q;

                    // SystemDataType and DataType are matched case-insensitively and forced to
                    // System.Type. Every other column takes the CLR type that GetDefaultClrType
                    // returns for the definition's b value, which throws SystemException if
                    // GetClrType does not list that code.
                    if (columnName.Equals("SystemDataType", System.StringComparison.InvariantCultureIgnoreCase) || columnName.Equals("DataType", System.StringComparison.InvariantCultureIgnoreCase)) {
                        table.Columns.Add(columnName, typeof(System.Type));
                    } else {
                        table.Columns.Add(definition.Q, GetDefaultClrType(definition.b));
                    }
                }

                isUnsigned = false;

                // Adds one row per input column, in array order. An empty array gives the full set
                // of columns and no rows.
                for (index = 0; index < columns.Length; index++) {
                    row = table.NewRow();

                    column = columns[index];

                    // isUnsigned is read again for each column, from its IsUnsigned property
                    // through StringUtil.Ax with false as the second argument. It then feeds both
                    // GetClrType calls below.
                    isUnsigned = StringUtil.Ax(column.cD("IsUnsigned"), false);

                    row["Id"] = MetaHelper.k(column);

                    row["ColumnName"] = column.mu();

                    row["ColumnOrdinal"] = column.mJ();

                    row["Ordinal"] = column.mJ();

                    row["TableName"] = column.mq();

                    // BaseServerName is always the empty string, whatever the column.
                    row["BaseServerName"] = "";

                    row["BaseSchemaName"] = column.mK();

                    row["BaseCatalogName"] = column.mw();

                    row["BaseTableName"] = column.mc();

                    row["BaseColumnName"] = column.mf();

                    row["IsDBGenerated"] = column.mN();

                    row["ColumnSize"] = column.mr();

                    // IsLong, IsRowVersion and IsExpression are given the text FALSE in every row
                    // instead of a value taken from the column.
                    row["IsLong"] = "FALSE";

                    // Without includeKeys, IsKey becomes DBNull while IsUnique becomes false, so
                    // the two columns show missing key data differently.
                    if (includeKeys) {
                        row["IsKey"] = column.Xy();
                    } else {
                        row["IsKey"] = System.DBNull.Value;
                    }

                    row["IsRowVersion"] = "FALSE";

                    // Both type columns get the same System.Type from the column's mm() code. For
                    // codes 10, 11 and 12 the unsigned flag selects the unsigned CLR type; for
                    // example, code 11 with IsUnsigned set gives uint.
                    row["SystemDataType"] = GetClrType(column.mm(), isUnsigned);

                    row["DataType"] = GetClrType(column.mm(), isUnsigned);

                    row["IsNullable"] = column.XE();

                    row["IsExpression"] = "FALSE";

                    row["IsHidden"] = column.Xa();

                    row["IsReadOnly"] = column.Xl();

                    row["Description"] = column.Xs();

                    row["IsAutoIncrement"] = column.Xi();

                    if (includeKeys) {
                        row["IsUnique"] = column.Xy();
                    } else {
                        row["IsUnique"] = false;
                    }

                    row["NonVersionedProviderType"] = column.mm();

                    // AllowDBNull repeats the XE() value already written to IsNullable, and with
                    // includeKeys set, IsUnique repeats the Xy() value written to IsKey.
                    row["AllowDBNull"] = column.XE();

                    // ProviderType comes from StringUtil.Aq, given the column's ProviderType
                    // property and mm(). NonVersionedProviderType and CompactDataType keep the raw
                    // mm() value.
                    providerType = StringUtil.Aq(column.cD("ProviderType"), column.mm());

                    row["ProviderType"] = providerType;

                    row["NumericScale"] = column.mG();

                    row["NumericPrecision"] = column.mv();

                    row["CompactDataType"] = column.mm();

                    row["CompactDataType"] = column.mm();

                    // ORDINAL_POSITION is one-based, while ColumnOrdinal and Ordinal keep mJ()
                    // unchanged; a column whose mJ() is 0 gets ORDINAL_POSITION 1.
                    row["ORDINAL_POSITION"] = column.mJ() + 1;

                    row["TABLE_NAME"] = column.mq();

                    row["COLUMN_NAME"] = column.mu();

                    table.Rows.Add(row);
                }

                result = table;
            }

            return result;
        }

        /// <summary>
        /// Maps an integer data-type code to the CLR type used for its values. isUnsigned matters
        /// only for codes 12, 10 and 11, and code 2 gives byte either way.
        /// </summary>
        public static System.Type GetClrType(int dataType, bool isUnsigned) {
            System.Type type;

            switch (dataType) {
                case 12:
                    if (isUnsigned) {
                        type = typeof(ulong);
                    } else {
                        type = typeof(long);
                    }

                    break;
                case 9:
                    type = typeof(System.Guid);

                    break;
                case 17:
                    type = typeof(System.TimeSpan);

                    break;
                case 3:
                    type = typeof(bool);

                    break;
                case 10:
                    if (isUnsigned) {
                        type = typeof(ushort);
                    } else {
                        type = typeof(short);
                    }

                    break;
                case 11:
                    if (isUnsigned) {
                        type = typeof(uint);
                    } else {
                        type = typeof(int);
                    }

                    break;
                case 15:
                    type = typeof(float);

                    break;
                case 8:
                    type = typeof(double);

                    break;
                case 2:
                    type = typeof(byte);

                    break;
                // Codes 7 and 21 both give decimal, 16 and 23 both give string, and 5 and 6 both
                // give DateTime, yet GetSqlTypeName still names each of these codes separately.
                case 7:
                    type = typeof(decimal);

                    break;
                case 21:
                    type = typeof(decimal);

                    break;
                case 6:
                    type = typeof(System.DateTime);

                    break;
                case 23:
                    type = typeof(string);

                    break;
                case 16:
                    type = typeof(string);

                    break;
                case 1:
                    type = typeof(byte[]);

                    break;
                case 5:
                    type = typeof(System.DateTime);

                    break;
                // Code 1001 gives System.Type and -99 gives object; GetSqlTypeName does not list
                // either of them and reports both as unknown.
                case 1001:
                    type = typeof(System.Type);

                    break;
                case -99:
                    type = typeof(object);

                    break;
                // Any other code throws SystemException with a message passed through
                // ErrorFactory2.x. Callers such as BuildSchemaTable therefore fail on an unlisted
                // code instead of falling back to a default type.
                default:
                    throw new System.SystemException(ErrorFactory2.x("Invalid data type"));
            }

            return type;
        }

        /// <summary>
        /// Same mapping with isUnsigned fixed to false, so codes 10, 11 and 12 always give the
        /// signed types.
        /// </summary>
        public static System.Type GetDefaultClrType(int dataType) {
            System.Type type;

            type = GetClrType(dataType, false);

            return type;
        }

        /// <summary>
        /// Returns {length, precision, scale} for a data type from optional length and scale texts.
        /// A null or empty length takes the type's default size, clamped by ClampSizeToType; a
        /// given length is parsed and adjusted by GetAdjustedPrecision. For code 11 with no texts
        /// this gives 11, 10 and 0, and for code 7 with no texts it gives 30, 30 and 6.
        /// </summary>
        public static int[] ComputeLengths(int dataType, string lengthText, string scaleText) {
            int length;

            int precision;

            int scale;

            int[] result;

            if (lengthText == null || lengthText.Length <= 0) {
                length = GetDefaultSize(dataType);

                precision = GetSizeForType(dataType, length);
            } else {
                length = DbUtilities.ParseInteger(lengthText);

                // A supplied length gets no range check here; only codes 10 to 12 lose one, so
                // length 5 for code 11 gives precision 4, and other codes use the length itself as
                // precision.
                precision = GetAdjustedPrecision(dataType, length);
            }

            // A null or empty scale text takes GetDefaultScale's fallback for the type, for
            // example 0 for codes 10 to 12 and 6 for code 7.
            if (scaleText == null || scaleText.Length <= 0) {
                scale = GetDefaultPrecision(dataType);
            } else {
                scale = DbUtilities.ParseInteger(scaleText);
            }

            // Scale never exceeds precision. For code 6 with no texts, precision is 25 and the
            // default scale of 3 is kept, while a scale text of 40 with that precision is cut to
            // 25.
            scale = System.Math.Min(precision, scale);

            result = new int[] { length, precision, scale };

            return result;
        }

        /// <summary>
        /// Returns a display size for a data type. A size inside the type's accepted range is kept;
        /// anything else, zero and negatives included, becomes the type's default. Codes 17 and 6
        /// widen that default by scale + 1 when scale is positive, so code 6 with scale 3 gives 25
        /// + 3 + 1 = 29. Code 3 accepts sizes up to 5 but defaults to 1.
        /// </summary>
        public static int NormalizeColumnSize(int dataType, int size, int scale) {
            int baseSize;

            int result;

            switch (dataType) {
                case 2:
                    if (size > 0 && size <= 4) {
                        result = size;
                    } else {
                        result = 4;
                    }

                    break;
                case 11:
                    if (size > 0 && size <= 11) {
                        result = size;
                    } else {
                        result = 11;
                    }

                    break;
                case 10:
                    if (size > 0 && size <= 6) {
                        result = size;
                    } else {
                        result = 6;
                    }

                    break;
                case 12:
                    if (size > 0 && size <= 20) {
                        result = size;
                    } else {
                        result = 20;
                    }

                    break;
                case 15:
                    if (size > 0 && size <= 13) {
                        result = size;
                    } else {
                        result = 13;
                    }

                    break;
                case 8:
                    if (size > 0 && size <= 22) {
                        result = size;
                    } else {
                        result = 22;
                    }

                    break;
                case 7:
                    if (size > 0 && size <= 30) {
                        result = size;
                    } else {
                        result = 30;
                    }

                    break;
                case 3:
                    if (size > 0 && size <= 5) {
                        result = size;
                    } else {
                        result = 1;
                    }

                    break;
                case 5:
                    if (size > 0 && size <= 10) {
                        result = size;
                    } else {
                        result = 10;
                    }

                    break;
                case 17:
                    if (size > 0 && size <= 16) {
                        result = size;
                    } else {
                        baseSize = 8;

                        if (scale > 0) {
                            baseSize = baseSize + scale + 1;
                        }

                        result = baseSize;
                    }

                    break;
                case 6:
                    if (size > 0 && size <= 33) {
                        result = size;
                    } else {
                        baseSize = 25;

                        if (scale > 0) {
                            baseSize = baseSize + scale + 1;
                        }

                        result = baseSize;
                    }

                    break;
                // Code 16 keeps only a positive size, while the default branch also keeps zero;
                // both turn a negative size into 2000.
                case 16:
                    if (size > 0) {
                        result = size;
                    } else {
                        result = 2000;
                    }

                    break;
                default:
                    if (size >= 0) {
                        result = size;
                    } else {
                        result = 2000;
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// Clamps a size to a type's precision range. For codes 11, 10 and 12 one is subtracted
        /// before the check, so 11 for code 11 becomes 10, while a size of 1 becomes 0, fails the
        /// check and falls back to 10.
        /// </summary>
        public static int ClampSizeToType(int dataType, int size) {
            int value;

            int result;

            value = size;

            switch (dataType) {
                case 2:
                    if (value > 0 && value <= 3) {
                        result = value;
                    } else {
                        result = 3;
                    }

                    break;
                case 11:
                    value = value - 1;

                    if (value > 0 && value <= 10) {
                        result = value;
                    } else {
                        result = 10;
                    }

                    break;
                case 10:
                    value = value - 1;

                    if (value > 0 && value <= 5) {
                        result = value;
                    } else {
                        result = 5;
                    }

                    break;
                case 12:
                    value = value - 1;

                    if (value > 0 && value <= 19) {
                        result = value;
                    } else {
                        result = 19;
                    }

                    break;
                case 15:
                    if (value > 0 && value <= 7) {
                        result = value;
                    } else {
                        result = 7;
                    }

                    break;
                case 8:
                    if (value > 0 && value <= 15) {
                        result = value;
                    } else {
                        result = 15;
                    }

                    break;
                // For code 7 an out-of-range size is returned unchanged instead of being replaced
                // by a default, so 45 stays 45 and -1 stays -1.
                case 7:
                    if (value > 0 && value <= 30) {
                        result = value;
                    } else {
                        result = size;
                    }

                    break;
                case 3:
                    if (value > 0 && value <= 5) {
                        result = value;
                    } else {
                        result = 1;
                    }

                    break;
                case 5:
                    if (value > 0 && value <= 10) {
                        result = value;
                    } else {
                        result = 10;
                    }

                    break;
                case 17:
                    if (value > 0 && value <= 16) {
                        result = value;
                    } else {
                        result = 16;
                    }

                    break;
                case 6:
                    if (value > 0 && value <= 33) {
                        result = value;
                    } else {
                        result = 33;
                    }

                    break;
                // Code 16 and the default branch fall back to 255 here, where NormalizeColumnSize
                // uses 2000.
                case 16:
                    if (value > 0) {
                        result = value;
                    } else {
                        result = 255;
                    }

                    break;
                default:
                    if (value >= 0) {
                        result = value;
                    } else {
                        result = 255;
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the scale to use for a type. Codes 2, 3, 5, 10, 11 and 12 always get 0, whatever
        /// scale is passed. Code 7 keeps 0 to 30 and otherwise uses 6. Codes 6 and 17 keep 1 to 7
        /// and otherwise use 3, so an explicit 0 becomes 3. Other codes keep non-negative values
        /// and map negatives to 0.
        /// </summary>
        public static int GetDefaultScale(int dataType, int scale) {
            int result;

            switch (dataType) {
                case 2:
                case 3:
                case 5:
                case 10:
                case 11:
                case 12:
                    result = 0;

                    break;
                case 7:
                    if (scale < 0 || scale > 30) {
                        result = 6;
                    } else {
                        result = scale;
                    }

                    break;
                case 6:
                case 17:
                    if (scale > 0 && scale <= 7) {
                        result = scale;
                    } else {
                        result = 3;
                    }

                    break;
                default:
                    if (scale >= 0) {
                        result = scale;
                    } else {
                        result = 0;
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// Passing -1 for both size and scale fails every range test in NormalizeColumnSize, so
        /// this returns each type's plain fallback: 11 for code 11, and 25 for code 6 because a
        /// negative scale adds nothing.
        /// </summary>
        public static int GetDefaultSize(int dataType) {
            int result;

            result = NormalizeColumnSize(dataType, -1, -1);

            return result;
        }

        public static int GetSizeForType(int dataType, int size) {
            int result;

            result = ClampSizeToType(dataType, size);

            return result;
        }

        /// <summary>
        /// Turns a supplied length into a precision by subtracting one for codes 10, 11 and 12,
        /// with no clamping, unlike ClampSizeToType; every other code passes through unchanged.
        /// </summary>
        public static int GetAdjustedPrecision(int dataType, int size) {
            int result;

            switch (dataType) {
                case 10:
                case 11:
                case 12:
                    result = size - 1;

                    break;
                default:
                    result = size;

                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns GetDefaultScale's fallback for a scale of -1, which ComputeLengths uses as its
        /// default scale element: for example 6 for code 7, and 3 for codes 6 and 17.
        /// </summary>
        public static int GetDefaultPrecision(int dataType) {
            int result;

            result = GetDefaultScale(dataType, -1);

            return result;
        }

        /// <summary>
        /// Resolves a column's type name in three steps. A formulaSource result that StringUtil.wF
        /// does not flag is returned first. Otherwise the column's mP() text is used, converted
        /// through MetaHelper.x and GetSqlTypeName when MetaHelper.O accepts it. When wF flags mP()
        /// as well, the name comes from GetSqlTypeName on mm().
        /// </summary>
        public static string GetTypeName(IColumnInfo column, NameFormulaSource formulaSource) {
            string typeName;

            int typeCode;

            typeName = null;

            // A null formulaSource goes straight to the column's own type name.
            if (formulaSource != null) {
                typeName = formulaSource.GetTypeNameFor(column);

                if (!StringUtil.wF(typeName)) {
                    return typeName;
                }
            }

            typeName = column.mP();

            if (!StringUtil.wF(typeName)) {
                if (MetaHelper.O(typeName)) {
                    typeCode = MetaHelper.x(typeName);

                    typeName = GetSqlTypeName(typeCode);
                }
            } else {
                typeName = GetSqlTypeName(column.mm());
            }

            return typeName;
        }

        /// <summary>
        /// Unlike GetClrType this never throws: any code it does not list, 1001 and -99 included,
        /// returns "unknown".
        /// </summary>
        public static string GetSqlTypeName(int dataType) {
            string name;

            switch (dataType) {
                case 12:
                    name = "bigint";

                    break;
                case 1:
                    name = "binary";

                    break;
                case 3:
                    name = "bool";

                    break;
                case 2:
                    name = "tinyint";

                    break;
                case 5:
                    name = "date";

                    break;
                case 7:
                    name = "decimal";

                    break;
                case 21:
                    name = "numeric";

                    break;
                case 8:
                    name = "float";

                    break;
                case 11:
                    name = "int";

                    break;
                case 15:
                    name = "real";

                    break;
                case 10:
                    name = "smallint";

                    break;
                case 17:
                    name = "time";

                    break;
                case 6:
                    name = "datetime";

                    break;
                case 16:
                    name = "varchar";

                    break;
                case 23:
                    name = "char";

                    break;
                case 9:
                    name = "uuid";

                    break;
                default:
                    name = "unknown";

                    break;
            }

            return name;
        }

        /// <summary>
        /// Converts a value to DateTime. A TimeValueBox yields JE(), and an Unspecified kind is
        /// relabelled Local without changing its ticks. A DateTime passes through. Anything else,
        /// null included, gives new DateTime(0).
        /// </summary>
        public static System.DateTime ToDateTime(object value) {
            System.DateTime dateTime;

            System.DateTime result;

            if (value is TimeValueBox) {
                dateTime = ((TimeValueBox)value).JE();

                if (dateTime.Kind == System.DateTimeKind.Unspecified) {
                    dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Local);
                }

                result = dateTime;
            } else {
                if (value is System.DateTime) {
                    result = (System.DateTime)value;
                } else {
                    result = new System.DateTime(0);
                }
            }

            return result;
        }

        /// <summary>
        /// The type tests run in the order TimeValueBox, TimeValue, TimeSpan, DateTime, so a value
        /// that matches several of them takes the first branch. Anything else, null included, gives
        /// TimeSpan.Zero.
        /// </summary>
        public static System.TimeSpan ToTimeSpan(object value) {
            TimeValueBox box;

            System.TimeSpan result;

            if (value is TimeValueBox) {
                box = (TimeValueBox)value;

                // The ticks of JE() minus a fixed tick offset become the TimeSpan, so the result
                // depends on both the date and the time of JE(), not just the time of day.
                result = new System.TimeSpan(box.JE().Ticks - 621355968000000000L);
            } else {
                if (value is TimeValue) {
                    result = ((TimeValue)value).AsTimeSpan();
                } else {
                    if (value is System.TimeSpan) {
                        result = (System.TimeSpan)value;
                    } else {
                        if (value is System.DateTime) {
                            // For a DateTime only TimeOfDay is kept, so the date part is dropped.
                            result = ((System.DateTime)value).TimeOfDay;
                        } else {
                            result = System.TimeSpan.Zero;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts a Guid, a 16-byte array or a string; arrays of other lengths, other types and
        /// null return an empty Guid.
        /// </summary>
        public static System.Guid ToGuid(object value) {
            int data1;

            int data2;

            int data3;

            byte[] data4;

            System.Guid result;

            if (value is System.Guid) {
                result = (System.Guid)value;
            } else {
                // The first three fields are built with the lowest-indexed byte most significant
                // (bytes 0 to 3, 4 to 5, 6 to 7), unlike new Guid(byte[]), which reads those
                // fields least significant byte first. Bytes 8 to 15 are copied in order. For
                // example, bytes 00 11 22 33 give a first field of 0x00112233.
                if (value is byte[] && ((byte[])value).Length == 16) {
                    data1 = (int)(((long)((byte[])value)[0] << 24) & 4278190080L | ((int)((byte[])value)[1] << 16) & 16711680 | ((int)((byte[])value)[2] << 8) & 65280 | (int)((byte[])value)[3] & 255);

                    data2 = ((int)((byte[])value)[4] << 8) & 65280 | (int)((byte[])value)[5] & 255;

                    data3 = ((int)((byte[])value)[6] << 8) & 65280 | (int)((byte[])value)[7] & 255;

                    data4 = new byte[8];

                    System.Array.Copy((byte[])value, 8, data4, 0, 8);

                    result = new System.Guid(data1, (short)data2, (short)data3, data4);
                } else {
                    if (value is string) {
                        // A string goes to the Guid(string) constructor, which throws
                        // FormatException if the text is not in a Guid format it recognises.
                        result = new System.Guid((string)value);
                    } else {
                        System.Guid empty;

                        empty = new System.Guid();

                        result = empty;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a column by name among the reader's columns and returns reader.GetMappedValue for
        /// that position with the given mode. A null reader, a null column array and an unknown
        /// name all return null, so a null result alone does not say which case occurred.
        /// </summary>
        public static object GetRowValue(DataReader reader, string columnName, int mode) {
            IColumnInfo[] columns;

            ColumnMetadataCollection metadata;

            int index;

            object result;

            if (reader == null) {
                result = null;
            } else {
                columns = reader.GetColumns();

                if (columns == null) {
                    result = null;
                } else {
                    // The metadata collection is rebuilt on every call, and an index of -1 or
                    // lower is treated as not found.
                    metadata = new ColumnMetadataCollection(reader.GetColumns());

                    index = metadata.IndexOfColumnByName(columnName, null);

                    if (index > -1) {
                        result = reader.GetMappedValue(index, mode);
                    } else {
                        result = null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a ColumnDescriptor for dataType from the first three elements of the array
        /// MetaHelper.x returns for parameters.Jc(). parameters must not be null, and the array
        /// must hold at least three elements or the indexing throws.
        /// </summary>
        public static ColumnDescriptor CreateColumnInfo(ParameterSet parameters, int dataType) {
            int[] lengths;

            ColumnDescriptor result;

            lengths = MetaHelper.x(parameters.Jc(), dataType, null, null, null, false);

            result = new ColumnDescriptor(dataType, lengths[0], lengths[1], lengths[2]);

            return result;
        }
    }
}
