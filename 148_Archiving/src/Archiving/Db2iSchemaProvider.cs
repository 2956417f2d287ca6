/*
 * Adapts the shared TransactionHelper metadata machinery to DB2 for i by overriding its hooks with
 * the column names of the ADO.NET schema collections ("Tables", "Columns") and the routine fields
 * this provider reads. GetTables and GetColumns fetch a schema collection, wrap it in a
 * SchemaTable and hand it to the base ReadTables or ReadColumns. The per-row overrides
 * (CreateTable, ReadColumn, ReadProcedure, ReadProcedureParameter, ReadIndexes) turn those rows
 * into the program's metadata objects. No schema filter, schema options or procedure restrictions
 * are supplied, and queries go through a plain SqlBuilder.
 */
namespace Archiving
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// DB2 for i schema access
    /// </summary>
    internal class Db2iSchemaProvider : TransactionHelper
    {
        public Db2iSchemaProvider(DbConnection2 connection) : base(connection)
        {
        }

        /// <summary>
        /// Fixed identifier for this provider; the ODBC and FileMaker providers below each return
        /// their own constant string.
        /// </summary>
        public override string ProviderId()
        {
            return "DB2i";
        }

        /// <summary>
        /// Returns null, so DB2 for i gets no schema filter, whatever properties are passed.
        /// </summary>
        protected internal override string GetSchemaFilter(KeyedStore<string, string> properties)
        {
            return null;
        }

        /// <summary>
        /// Builds straight from the SQL text; the options and properties arguments are not used
        /// here.
        /// </summary>
        protected internal override SqlBuilder CreateQueryBuilder(string sql, string options, KeyedStore<string, string> properties)
        {
            SqlBuilder builder = SqlBuilder.Create(sql);
            return builder;
        }

        /// <summary>
        /// Returns null, so this provider supplies no SchemaOptions object.
        /// </summary>
        protected internal override SchemaOptions CreateOptions()
        {
            return null;
        }

        /// <summary>
        /// Every procedure name is allowed: the check always returns false.
        /// </summary>
        protected internal override bool IsProcedureRestricted(string name)
        {
            return false;
        }

        /// <summary>
        /// True only for a non-blank name that StringUtil.EqualsText matches to "db2i" or
        /// "IBM.Data.DB2.iSeries"; a blank or null name is false before any comparison runs.
        /// </summary>
        public static bool IsDb2iProvider(string providerName)
        {
            return !StringUtil.IsBlank(providerName)
                && (StringUtil.EqualsText(providerName, "db2i") || StringUtil.EqualsText(providerName, "IBM.Data.DB2.iSeries"));
        }

        public override string GetDataAccessName()
        {
            return "DB2iDataAccess";
        }

        protected internal override TableInfo[] GetTables(string catalog, string schema, string tableName, bool isTable)
        {
            DbConnection connection = this.Connection;
            // Restrictions are positional for the "Tables" collection: schema, table name, then
            // object type. The catalog is not among them but is still passed on to ReadTables.
            // isTable chooses "TABLE" or "VIEW", so one call returns only one kind of object.
            string[] restrictionValues = new string[] { schema, tableName, isTable ? "TABLE" : "VIEW" };
            SchemaTable table = new SchemaTable(connection.GetSchema("Tables", restrictionValues));
            TableInfo[] tables = this.ReadTables(table, catalog, schema, isTable);
            return tables;
        }

        public override ColumnDefinition[] GetColumns(string catalog, string schema, string tableName, string columnName)
        {
            // When a delegate provider exists, the whole lookup goes to it and the direct DB2 path
            // below is skipped, including its logging and key lookup.
            TransactionHelper delegateProvider = this.GetDelegateProvider();
            ColumnDefinition[] columns;
            if (delegateProvider != null)
            {
                columns = delegateProvider.GetColumns(catalog, schema, tableName, columnName);
            }
            else
            {
                // The connection is ensured before anything touches this.Connection, because the
                // key lookup and GetSchema both need it open.
                EnsureConnection();
                WriteLog(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", schema, tableName, columnName), TransactionHelper.LogLevelDetail);
                // Primary-key names are fetched first so that ReadColumn can mark each key column
                // through keyColumns.Contains.
                ItemList2<string> keyColumns = GetPrimaryKeyColumns(catalog, schema, tableName);
                DbConnection connection = this.Connection;
                // Restrictions for "Columns" are schema, table name and column name; a null entry
                // leaves that position unrestricted in the usual ADO.NET GetSchema convention.
                SchemaTable table = new SchemaTable(connection.GetSchema("Columns", new string[] { schema, tableName, columnName }));
                columns = ReadColumns(table, keyColumns, catalog, schema, tableName);
            }

            return columns;
        }

        protected internal override string ReadTableCatalog(SchemaTable row)
        {
            return row.GetString("CatalogName");
        }

        protected internal override string ReadTableSchema(SchemaTable row)
        {
            return row.GetString("SchemaName");
        }

        protected internal override TableInfo CreateTable(SchemaTable row, string catalog, string schema, bool isTable)
        {
            // Catalog and schema come from the row through the overridable readers, not from the
            // catalog and schema arguments. The table name and type are read directly from the
            // row.
            string catalogName = ReadTableCatalog(row);
            string schemaName = this.ReadTableSchema(row);
            TableInfo table = new TableInfo(catalogName, schemaName, row.GetString("TableName"), row.GetString("TableType"), null, null, false, null);
            return table;
        }

        protected internal override ColumnDefinition ReadColumn(SchemaTable row, ItemList2<string> keyColumns, string catalog, string schema, string tableName)
        {
            // The catalog, schema and table name fall back to the method arguments when the row
            // gives none.
            string catalogName = row.GetString("CatalogName", catalog);
            string schemaName = row.GetString("SchemaName", schema);
            string table = row.GetString("TableName", tableName);
            string columnName = row.GetString("ColumnName");
            int dataType = GetDataTypeCode(row.GetString("DataType"));
            // Each GetInt receives the next lookup as its default, so the first available of
            // DatetimePrecision, NumericPrecision and CharacterMaximumLength wins, and 2000 is
            // used otherwise. For example, a row with only CharacterMaximumLength 50 yields size
            // 50.
            int size = row.GetInt("DatetimePrecision", row.GetInt("NumericPrecision", row.GetInt("CharacterMaximumLength", 2000)));
            // -99 is passed along with the raw DataType text; the flag comes back as a string so
            // it can sit in the properties list.
            string searchable = this.GetSearchableFlag(-99, row.GetString("DataType"));
            // The properties list holds alternating key and value entries: "SystemDataType" and
            // the type name, "RealDbExtendDataType" and the extended code as text, then
            // "isSearchable" and its flag.
            ItemList2<string> properties = new ItemList2<string>();
            properties.Add("SystemDataType");
            properties.Add(TransactionHelper.GetTypeName(dataType));
            properties.Add("RealDbExtendDataType");
            properties.Add(string.Concat(this.GetExtendedTypeCode(TransactionHelper.GetTypeName(dataType), dataType)));
            properties.Add("isSearchable");
            properties.Add(searchable);
            // Type code 3 is treated as boolean, with size 1. This comes after the properties are
            // built but before the ColumnDefinition, so GetDigits sees size 1 rather than the
            // precision read from the row.
            if (dataType == 3)
            {
                // boolean
                size = 1;
            }

            // The key flag comes from the primary-key list gathered in GetColumns. IsNullable is
            // parsed with a default of false, so a missing or unparsable value marks the column
            // not nullable.
            ColumnDefinition column = new ColumnDefinition(
                row.GetInt("OrdinalPosition"),
                catalogName,
                schemaName,
                table,
                columnName,
                dataType,
                0,
                size,
                PrecisionCalculator.GetDigits(dataType, size),
                row.GetInt("NumericScale"),
                false,
                true,
                false,
                StringUtil.ParseBool(row.GetString("IsNullable"), false),
                false,
                keyColumns.Contains(columnName),
                false,
                null,
                null,
                properties);
            return column;
        }

        protected internal override string ReadProcedureCatalog(SchemaTable row)
        {
            return row.GetString("CatalogName");
        }

        protected internal override TableSchema[] ReadIndexes(SchemaTable row, string catalog, string schema)
        {
            ItemList2<TableSchema> indexes = new ItemList2<TableSchema>();
            // Consumes the SchemaTable cursor row by row, so the same SchemaTable cannot be read
            // again afterward. Each constraint row becomes one TableSchema.
            while (row.Read())
            {
                // The primary flag is set when StringUtil.ContainsItem matches the row's
                // ConstraintType against "PRIMARY". The remaining arguments are constants for
                // every index.
                TableSchema index = new TableSchema(
                    row.GetString("CatalogName"),
                    row.GetString("SchemaName"),
                    row.GetString("TableName"),
                    row.GetString("ConstraintName"),
                    null,
                    true,
                    StringUtil.ContainsItem(row.GetString("ConstraintType"), "PRIMARY"),
                    3,
                    "A",
                    0,
                    null);
                indexes.Add(index);
            }

            // The count is logged at info level before the list is copied into a typed array for
            // the caller.
            WriteLog("Success getIndexes. Count:" + indexes.GetLength(), TransactionHelper.LogLevelInfo);
            TableSchema[] result = indexes.ToTypedArray(typeof(TableSchema));
            return result;
        }

        protected internal override ProcedureInfo ReadProcedure(SchemaTable row, string catalog, string schema)
        {
            // Routine and specific names stand in for each other. If only one is blank it takes
            // the other's value; if both are blank, both stay blank.
            string routineName = row.GetString("RoutineName");
            string specificName = row.GetString("SpecificName");
            if (StringUtil.IsBlank(routineName))
            {
                routineName = specificName;
            }

            if (StringUtil.IsBlank(specificName))
            {
                specificName = routineName;
            }

            // The catalog comes from the argument, not the row. The schema is read from
            // SpecificSchema, with the schema argument as its fallback.
            ProcedureInfo procedure = new ProcedureInfo(
                catalog,
                row.GetString("SpecificSchema", schema),
                routineName,
                specificName,
                row.GetString("RoutineType"),
                false,
                null,
                null);
            return procedure;
        }

        protected internal override ParameterInfo2 ReadProcedureParameter(SchemaTable row, string catalog, string schema, string procedureName)
        {
            string routineName = row.GetString("RoutineName");
            string specificName = row.GetString("SpecificName");
            if (StringUtil.IsBlank(routineName))
            {
                routineName = specificName;
            }

            if (StringUtil.IsBlank(specificName))
            {
                specificName = routineName;
            }

            string routineSchema = row.GetString("SpecificSchema", schema);
            string parameterName = row.GetString("ParameterName");
            int dataType = GetDataTypeCode(row.GetString("DataType"));
            // Size follows the same fallback chain as ReadColumn: DatetimePrecision, then
            // NumericPrecision, then CharacterMaximumLength, then 2000. Code 3 is again forced to
            // size 1.
            int size = row.GetInt("DatetimePrecision", row.GetInt("NumericPrecision", row.GetInt("CharacterMaximumLength", 2000)));
            if (dataType == 3)
            {
                // boolean
                size = 1;
            }

            // ParameterMode text is turned into a numeric direction by the base helper.
            int direction = GetParameterDirection(row.GetString("ParameterMode"));
            int ordinal = row.GetInt("OrdinalPosition");
            // The display name joins four bracketed parts. For example, catalog C, schema S,
            // routine R and parameter P give "[C].[S].[R].[@P]".
            ParameterInfo2 parameter = new ParameterInfo2(
                ordinal,
                StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, routineSchema, routineName, parameterName),
                catalog,
                routineSchema,
                routineName,
                specificName,
                parameterName,
                direction,
                dataType,
                size,
                PrecisionCalculator.GetDigits(dataType, size),
                row.GetInt("NumericScale"),
                false,
                false,
                TransactionHelper.GetTypeName(dataType),
                null,
                null);
            return parameter;
        }
    }
}
