/*
 * Supplies the Vertica-specific parts of DataAccessBase. Catalog queries against the v_catalog
 * system tables produce listings of databases, schemas, tables, columns, primary keys, foreign
 * keys and functions. Type names and CLR types are mapped to integer type codes, and temp-table
 * create and merge statements are built as SQL text. Most metadata methods build a SQL statement,
 * plus named parameters where they filter, and hand both to W before turning the ResultSetReader
 * into arrays. The connected database name is captured into the exists field by Initialize and
 * embedded as a literal catalog column, so those queries expect Initialize to have run. GetColumns
 * builds on GetPrimaryKeyNames and ReadColumnInfo, and MergeTempTable builds on GetColumns and
 * ExecuteMerge.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace DataProvider
{
	/// <summary>
	/// 	<para>Metadata provider for Vertica <see href="https://www.vertica.com/docs/9.3.x/HTML/Content/Authoring/ConnectingToHPVertica/ClientJDBC/PropertiySetting.htm?zoom_highlight=jdbc%20connection%20string"/>.</para>
	/// </summary>
	/// <seealso cref="DataAccessBase" />
	internal class VerticaDataAccess : DataAccessBase
	{
        /// <summary>
        /// Holds the database name of the open connection. Initialize copies it from awi.Database,
        /// but only when this.b is true, and it stays null before that. GetSchemas, GetIndexes,
        /// GetProcedures and GetTriggers embed it as a literal catalog column, with single quotes
        /// doubled by EscapeLiteral. So every row those queries return carries this one catalog
        /// value, whatever catalog the caller passed.
        /// </summary>
        private string exists = null;

        /// <summary>
        /// 	<para>Initializes a new instance of the <see cref="VerticaDataAccess" /> class.</para>
        /// </summary>
        /// <param name="database">
        ///   <para>The associated <see cref='DataProvider.IDatabase' /> object.</para>
        /// </param>
        public VerticaDataAccess(IDatabase database)
            : base(database)
        {
        }
        public override ExportSettings CreateCapabilities()
        {
            // Starts from the base capability settings and changes only Validate; every other flag
            // keeps the value the base produced.
            ExportSettings flags = base.CreateCapabilities();
            flags.Validate = true;
            return flags;
        }
        public override string GetDataAccessName()
        {
            string label = "VerticaDataAccess";
            return label;
        }
        /// <summary>
        /// 	<para>Retrieves the catalog names available from the connected database.</para>
        /// </summary>
        /// <returns>
        /// 	<para>The <see cref="ProviderEntry" /> array containing the catalog names.</para>
        /// </returns>
        public override ProviderEntry[] GetDatabases()
        {
            // DQ runs before any SQL is built, the same as in the other metadata methods here.
            // GetPrimaryKeyNames is the exception: it reaches DQ only after its empty-table
            // return.
            DQ();
            x("Invoking getCatalogs()", aux);
            // DBNAME() is selected without a FROM clause, so the result has a single row and at
            // most one catalog is listed. The alias TABLE_CAT is the column GetDatabaseName reads.
            ResultSetReader catalog = W("SELECT DBNAME() AS TABLE_CAT", null);
            ProviderEntry[] labels = bq(catalog);
            return labels;
        }
        /// <summary>
        /// 	<para>Retrieves the schema names available from the connected database.</para>
        /// </summary>
        /// <param name="catalog">
        ///   <para>The catalog name to retrieve the corresponding schema names for.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="FieldGroup" /> array containing the schema names.</para>
        /// </returns>
        public override FieldGroup[] GetSchemas(string catalog)
        {
            DQ();
            const string message = "Invoking getSchemas({0})";
            x(StringUtil.rb(message, catalog), aux);
            SqlBuilder statement = new SqlBuilder();
            // The catalog column is a string literal built from the stored database name, not a
            // column of v_catalog.schemata. The catalog argument takes no part in the SQL and only
            // goes to B with the reader. Example: with exists = "db" the text reads SELECT 'db' AS
            // TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name.
            statement.NM("SELECT '");
            statement.NM(EscapeLiteral(exists));
            statement.NM("' AS TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name");
            ResultSetReader schemas = W(statement.ToString(), null);
            FieldGroup[] labels = B(schemas, catalog);
            return labels;
        }
        /// <summary>
        /// 	<para>Retrieves a table names available from the connected VerticaDataAccess instance.</para>
        /// </summary>
        /// <param name="catalog">
        /// 	<para>Catalog name to retrieve for.</para>
        /// </param>
        /// <param name="schema">
        /// 	<para>Schema name to retrieve for.</para>
        /// </param>
        /// <param name="tableColumnSchemaMask">
        /// 	<para>Table name mask to retrieve for. Table and schema names are case sensitive. To remove ambiguity in multi-catalog or multi-schema databases, it is recommended to specify a catalog and/or schema name and not to use wildcard symbols.</para>
        /// </param>
        /// <param name="table">
        /// 	<para>Indicates whether to retrieve <c>true</c> tables or <c>false</c> views.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="ColumnKey" /> array.</para>
        /// </returns>
        protected internal override ColumnKey[] GetTableInfoList(string catalog, string schema, string tableColumnSchemaMask, bool table)
        {
            DbConnection previous = awi;
            const string kind = "Tables";
            // Uses ADO.NET DbConnection.GetSchema with the "Tables" collection instead of a SQL
            // query. The restriction array holds catalog, schema, the mask, and "TABLE" when table
            // is true or "VIEW" otherwise. The returned DataTable is wrapped in a ResultSetReader
            // and handed to W together with catalog, schema and the flag.
            ResultSetReader tmp = new ResultSetReader(previous.GetSchema(kind, new[] { catalog, schema, tableColumnSchemaMask, table ? "TABLE" : "VIEW" }));
            ColumnKey[] labels = W(tmp, catalog, schema, table);
            return labels;
        }
        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            DQ();
            const string message = "Invoking getColumns({0}, {1}, {2})";
            x(StringUtil.rb(message, catalog, schema, table), auw);
            // Key column names are fetched first, with the same catalog, schema and table.
            // ReadColumnInfo then marks a column as a key only when its name appears in this list.
            RecordList2<string> primaryKeys = GetPrimaryKeyNames(catalog, schema, table);
            TypedValueList parameters = new TypedValueList();
            StringBuilder sb = new StringBuilder();
            // The table filter is always present and bound as @table_name. Catalog and schema
            // filters are appended only when StringUtil.vO does not hold for them. Example:
            // catalog "db", schema null and table "t" give WHERE c.table_name = @table_name AND
            // sv.database_name=@database_name, with two parameters bound.
            parameters.Add(new TypedValue("table_name", table));
            sb.Append("WHERE c.table_name = @table_name");
            if (!StringUtil.vO(catalog))
            {
                parameters.Add(new TypedValue("database_name", catalog));
                sb.Append(" AND sv.database_name=@database_name");
            }
            if (!StringUtil.vO(schema))
            {
                parameters.Add(new TypedValue("schema_name", schema));
                sb.Append(" AND sv.schema_name=@schema_name");
            }
            // The inner sv query pairs each schema with a database by matching schema owner to
            // database owner. Because it is a left join, columns whose schema finds no pair still
            // appear, with a null database_name. Rows are ordered by ordinal_position.
            StringBuilder statement = new StringBuilder();
            statement.Append("SELECT c.ordinal_position,");
            statement.Append("         sv.database_name,");
            statement.Append("         sv.schema_name,");
            statement.Append("         c.table_name,");
            statement.Append("         c.column_name,");
            statement.Append("         c.data_type,");
            statement.Append("         c.data_type_name,");
            statement.Append("         c.column_size,");
            statement.Append("         c.decimal_digits as numeric_scale, c.is_nullable, c.is_identity, c.remarks ");
            statement.Append("FROM (v_catalog.odbc_columns AS c ");
            statement.Append("LEFT JOIN ");
            statement.Append("    (SELECT s.schema_name,");
            statement.Append("         d.database_name");
            statement.Append("    FROM v_catalog.schemata AS s");
            statement.Append("    LEFT JOIN v_catalog.databases AS d");
            statement.Append("        ON s.schema_owner = d.owner_name) AS sv");
            statement.Append("        ON sv.schema_name = c.schema_name ) AS csv ");
            statement.Append(sb.ToString());
            statement.Append("    ORDER BY c.ordinal_position"); 
            ResultSetReader columns = W(statement.ToString(), parameters);
            RecordList2<ConnectionSettings5> list = new RecordList2<ConnectionSettings5>();
            // When W gives back null, no rows are read and an empty array is returned after the
            // closing success message.
            if (columns != null)
            {
                try
                {
                    while (columns.Read())
                    {
                        string rowCatalog = columns.GetString("database_name");
                        string rowSchema = columns.GetString("schema_name");
                        // Rows that the SQL already filtered are checked again here. A row is kept
                        // when StringUtil.vO holds for the caller's catalog or StringUtil.tV holds
                        // for it with the row's database name, and the same test is made for
                        // schema. ReadColumnInfo receives the row's own catalog and schema values
                        // rather than the arguments.
                        if (StringUtil.vO(catalog) || StringUtil.tV(catalog, rowCatalog))
                        {
                            if (StringUtil.vO(schema) || StringUtil.tV(schema, rowSchema))
                            {
                                ConnectionSettings5 info = ReadColumnInfo(columns, primaryKeys, rowCatalog, rowSchema, table);
                                if (info != null)
                                {
                                    const string details = "ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}";
                                    // The message labels GetHost, GetDatabase and GetPassword as
                                    // Catalog, Schema and Name. It labels the numeric getters as
                                    // TypeCode, Size, Precision and Scale, and AllowBatch as
                                    // IsKey. string.Concat turns each int or bool into text.
                                    x(StringUtil.rb(details, info.GetHost(), info.GetDatabase(), info.GetPassword(), info.GetDataTypeName(), string.Concat(info.GetPort()), string.Concat(info.GetRetryCount()), string.Concat(info.GetRetryDelay()), string.Concat(info.GetPoolSize()), string.Concat(info.AllowBatch())), auw);
                                    list.Add(info);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Exceptions from Close are swallowed. This way a failure while closing cannot
                    // replace the list already built, or an exception already thrown by Read.
                    try
                    {
                        columns.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The count covers only rows that passed both the catalog and schema checks and
            // produced an object.
            x("Success getColumns. columnCount:" + list.Length(), aux);
            ConnectionSettings5[] labels = list.ToTypedArray(typeof(ConnectionSettings5));
            return labels;
        }
        /// <summary>
        /// 	<para>Retrieves the primary keys of a table.</para>
        /// </summary>
        /// <param name="catalog">
        /// 	<para>Catalog name to retrieve for.</para>
        /// </param>
        /// <param name="schema">
        /// 	<para>Schema name to retrieve for.</para>
        /// </param>
        /// <param name="table">
        /// 	<para>Table name to retrieve for.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="ConnectionDescriptor" /> array containing the information about primary key columns of specified table.</para>
        /// </returns>
        public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
        {
            DQ();
            const string message = "Invoking getPrimaryKeys({0}, {1}, {2})";
            x(StringUtil.rb(message, catalog, schema, table), aux);
            // Schema and table go through EncodeIdentifier, so the values bound as @schema and
            // @table are the forms produced by Dialect.FormatEscapedValue. When encoding throws,
            // the raw input is bound instead. The catalog is neither encoded nor used as a filter.
            schema = EncodeIdentifier(schema);
            table = EncodeIdentifier(table);
            TypedValueList parameters = new TypedValueList();
            SqlBuilder condition = new SqlBuilder();
            // Each filter is added only when StringUtil.vO does not hold for its value, and schema
            // is handled before table. With both given, the condition holds the schema comparison
            // first and the table comparison after it. With neither given there is no WHERE, and
            // keys of every table are listed.
            if (!StringUtil.vO(schema))
            {
                if(condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }
                condition.NM("table_schema=").NM("@schema");

                parameters.Add(new TypedValue("schema", schema));
            }
            if (!StringUtil.vO(table))
            {
                if (condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }
                condition.NM("TABLE_NAME=").NM("@table");

                parameters.Add(new TypedValue("table", table));
            }
            SqlBuilder statement = new SqlBuilder();
            // The catalog column is again the stored database name as a literal. The ORDER BY uses
            // the output aliases, so within each table the key columns follow KEY_SEQ, taken from
            // ordinal_position.
            statement.NM("select '").NM(EscapeLiteral(exists)).NM("' as TABLE_CAT, ");
            statement.NM(" table_schema as TABLE_SCHEM,");
            statement.NM(" table_name as TABLE_NAME,");
            statement.NM(" column_name as COLUMN_NAME,");
            statement.NM(" ordinal_position as KEY_SEQ,");
            statement.NM(" constraint_name as PK_NAME");
            statement.NM(" from v_catalog.primary_keys ");
            statement.NM(condition);
            statement.NM(" order by TABLE_CAT, TABLE_SCHEM, TABLE_NAME, KEY_SEQ");
            ResultSetReader keys = W(statement.ToString(), parameters);
            // j receives the original catalog argument but the encoded schema, because schema was
            // reassigned above.
            ConnectionDescriptor[] labels = j(keys, catalog, schema);
            return labels;
        }
        /// <summary>
        /// 	<para>Retrieves a description of the foreign key columns that reference the primary key columns of a table or a description of the foreign key columns in a table that reference primary key columns of other tables.</para>
        /// </summary>
        /// <param name="catalog">
        /// 	<para>the name of the catalog.</para>
        /// </param>
        /// <param name="schema">
        /// 	<para>the name of the schema.</para>
        /// </param>
        /// <param name="table">
        /// 	<para>the name of the table.</para>
        /// </param>
        /// <param name="keyType">
        /// 	<para>indicates whether to retrieve a description of the foreign keys of the primary keys b the specified table(2 value) or a description of the primary keys of the foreign keys  of the specified table(3 value).</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="ColumnDescriptor3" /> array containing the information about foreign key columns.</para>
        /// </returns>
        public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string table, int keyType)
        {
            DQ();
            const string message = "Invoking getForeignKeys({0}, {1}, {2}, {3})";
            x(StringUtil.rb(message, catalog, schema, table, string.Concat(keyType)), aux);
            // Both names are encoded exactly as in GetIndexes, so the bound @schema and @table
            // values are the encoded forms.
            schema = EncodeIdentifier(schema);
            table = EncodeIdentifier(table);
            SqlBuilder condition = new SqlBuilder();
            TypedValueList parameters = new TypedValueList();
            // As in GetIndexes, each filter appears only when its value passes StringUtil.vO.
            // keyType then decides which side of the join the filter targets.
            if (!StringUtil.vO(schema))
            {
                if (condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }

                // With keyType 2 the schema filter applies to the primary key side. Any other
                // value applies it to the foreign key side.
                if (keyType == 2)
                    condition.NM("primary_keys.table_schema=").NM("@schema");
                else
                    condition.NM("foreign_keys.table_schema=").NM("@schema");

                parameters.Add(new TypedValue("schema", schema));
            }
            if (!StringUtil.vO(table))
            {
                if (condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }
                // The table filter uses the same side as the schema filter. Key type 2
                // matches the referenced (primary key) table, and any other value matches the
                // referencing (foreign key) table.
                if (keyType == 2)
                    condition.NM("primary_keys.table_name=").NM("@table");
                else
                    condition.NM("foreign_keys.table_name=").NM("@table");

                parameters.Add(new TypedValue("table", table));
            }
            SqlBuilder statement = new SqlBuilder();
            // Both catalog columns carry the same stored database name literal. None of the join
            // conditions compare databases, only schema, table and column.
            statement.NM("select '").NM(EscapeLiteral(exists)).NM("' as PKTABLE_CAT,");
            statement.NM(" primary_keys.table_schema as PKTABLE_SCHEM,");
            statement.NM(" primary_keys.table_name as PKTABLE_NAME, ");
            statement.NM(" primary_keys.column_name as PKCOLUMN_NAME, ");
            statement.NM("'").NM(EscapeLiteral(exists)).NM("' as FKTABLE_CAT,");
            statement.NM(" foreign_keys.table_schema as FKTABLE_SCHEM,");
            statement.NM(" foreign_keys.table_name as FKTABLE_NAME,");
            statement.NM(" foreign_keys.column_name as FKCOLUMN_NAME,");
            statement.NM(" primary_keys.ordinal_position as KEY_SEQ,");
            // The two rule columns and DEFERRABILITY are the same fixed numbers on every row; none
            // of them is read from the catalog.
            statement.NM(" 3 as foreign_key_update_rule,");
            statement.NM(" 3 as foreign_key_delete_rule,");
            statement.NM(" foreign_keys.constraint_name as FK_NAME,");
            statement.NM(" primary_keys.constraint_name as PK_NAME,");
            statement.NM(" 7 as DEFERRABILITY");
            // Each foreign key column is joined to the primary key column it references, matching
            // table name, schema and column name. A composite key therefore yields one row per
            // column pair, and KEY_SEQ comes from the primary key side.
            statement.NM(" from v_catalog.primary_keys");
            statement.NM(" join v_catalog.foreign_keys");
            statement.NM(" on primary_keys.table_name = foreign_keys.reference_table_name");
            statement.NM(" and primary_keys.table_schema = foreign_keys.reference_table_schema");
            statement.NM(" and primary_keys.column_name = foreign_keys.reference_column_name ");
            statement.NM(condition);
            // The ordering follows the side the filters target. With keyType 2 rows are grouped by
            // the primary key table, and with any other value by the foreign key table.
            if (keyType == 2)
                statement.NM(" order by PKTABLE_CAT, PKTABLE_SCHEM, PKTABLE_NAME, KEY_SEQ");
            else
                statement.NM(" order by FKTABLE_CAT, FKTABLE_SCHEM, FKTABLE_NAME, KEY_SEQ");
            ResultSetReader keys = W(statement.ToString(), parameters);
            ColumnDescriptor3[] labels = s(keys, catalog, schema);
            return labels;
        }
        /// <summary>
        /// 	<para>When overloaded in a derived class, gets a value indicating the list of primary key column names.</para>
        /// </summary>
        /// <param name="catalog">
        /// 	<para>Indicates the catalog name which primary key columns to retrieve.</para>
        /// </param>
        /// <param name="schema">
        /// 	<para>Indicates the schema name which primary key columns to retrieve.</para>
        /// </param>
        /// <param name="table">
        /// 	<para>Indicates the table name which primary key columns to retrieve.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="string" /> list of primary key columns of a specified table.</para>
        /// </returns>
        internal override RecordList2<string> GetPrimaryKeyNames(string catalog, string schema, string table)
        {
            const string message = "Invoking GetPrimaryKeysInternal({0}, {1}, {2})";
            x(StringUtil.rb(message, catalog, schema, table), aux);
            RecordList2<string> output = new RecordList2<string>();
            // Without a table name no query runs and an empty list comes back. DQ is reached only
            // after this check, unlike the other metadata methods.
            if (StringUtil.vO(table))
            {
                return output;
            }
            DQ();
            TypedValueList parameters = new TypedValueList();
            StringBuilder sb = new StringBuilder();
            parameters.Add(new TypedValue("table_name", table));
            // Uses the same optional filter pattern as GetColumns: table always, database and
            // schema only when StringUtil.vO does not hold for them. The names are bound
            // unencoded. Example: table "t" and schema "s" give WHERE table_name = @table_name AND
            // schema_name=@schema_name.
            sb.Append("WHERE table_name = @table_name");
            if (!StringUtil.vO(catalog))
            {
                parameters.Add(new TypedValue("database_name", catalog));
                sb.Append(" AND database_name=@database_name");
            }
            if (!StringUtil.vO(schema))
            {
                parameters.Add(new TypedValue("schema_name", schema));
                sb.Append(" AND schema_name=@schema_name");
            }
            StringBuilder statement = new StringBuilder();
            // The join pairs each key's schema with a database by owner, the same way as in
            // GetColumns. This gives database_name a value that the optional catalog filter can
            // compare against.
            statement.Append("SELECT column_name FROM v_catalog.primary_keys AS pk");
            statement.Append(" LEFT JOIN");
            statement.Append(" (SELECT s.schema_name, d.database_name FROM v_catalog.schemata AS s LEFT JOIN v_catalog.databases AS d ON s.schema_owner = d.owner_name) AS sv");
            statement.Append(" ON sv.schema_name = pk.table_schema ");
            statement.Append(sb.ToString());

            ResultSetReader columns = W(statement.ToString(), parameters);
            try
            {
                while (columns.Read())
                {
                    // Only column names are collected, in the order the reader yields them, since
                    // the query has no ORDER BY.
                    output.Add(columns.GetString("column_name"));
                }
            }
            finally
            {
                // Close runs even when Read throws. Exceptions from Close are not caught here, so
                // they reach the caller, including GetColumns.
                columns.Close();
            }
            return output;
        }

        /// <summary>
        /// 	<para>Retrieves a description of the stored functions and procedures available from the connected database.</para>
        /// </summary>
        /// <param name="catalog">
        /// 	<para>The catalog name.</para>
        /// </param>
        /// <param name="schema">
        /// 	<para>The schema name; any schema when <c>NULL</c> or empty.</para>
        /// </param>
        /// <param name="function">
        /// 	<para>A function or procedure name.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="SchemaEntry" /> array containing rows with the following structure:</para>
        /// 	<list type="bullet">
        /// 		<item><description><para><c>CATALOG_NAME String => Function catalog</c></para></description></item>
        /// 		<item><description><para><c>SCHEMA_NAME String => Function schema</c></para></description></item>
        /// 		<item><description><para><c>FUNCTION_NAME String => Function name</c></para></description></item>
        /// 		<item><description><para><c>PROCEDURE_TYPE => Type of the function</c></para></description></item>
        /// 		<item><description><para><c>FUNCTION_DEFINITION => Implementation of the function</c></para></description></item>
        /// 		<item><description><para><c>SPECIFIC_NAME => Unique identifier of the function within the schema</c></para></description></item>
        /// 	</list>
        /// </returns>
        public override SchemaEntry[] GetTriggers(string catalog, string schema, string function)
        {
            DQ();
            const string message = "Invoking getFunctions({0}, {1}, {2})";
            x(StringUtil.rb(message, catalog, schema, function), aux);
            // Schema and function name are encoded with EncodeIdentifier before being bound, as in
            // GetIndexes. The catalog argument is not used in the SQL.
            schema = EncodeIdentifier(schema);
            function = EncodeIdentifier(function);
            TypedValueList parameters = new TypedValueList();
            SqlBuilder condition = new SqlBuilder();
            // Each filter appears only when StringUtil.vO does not hold for its value. With
            // neither given, every row of V_CATALOG.USER_FUNCTIONS is returned, ordered by schema
            // and function name.
            if (!StringUtil.vO(schema))
            {
                if (condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }
                condition.NM("SCHEMA_NAME=").NM("@schema");

                parameters.Add(new TypedValue("schema", schema));
            }
            if (!StringUtil.vO(function))
            {
                if (condition.I() > 0)
                {
                    condition.NM(" AND ");
                }
                else
                {
                    condition.NM(" WHERE ");
                }
                condition.NM("FUNCTION_NAME=").NM("@function");

                parameters.Add(new TypedValue("function", function));
            }
            SqlBuilder statement = new SqlBuilder();
            statement.NM("SELECT '").NM(EscapeLiteral(exists)).NM("' as CATALOG_NAME, ");
            statement.NM(" SCHEMA_NAME,");
            statement.NM(" FUNCTION_NAME,");
            statement.NM(" PROCEDURE_TYPE,");
            statement.NM(" FUNCTION_DEFINITION,");
            // SPECIFIC_NAME joins the name and the argument types with ||. Example: function f
            // with argument types Integer becomes f(Integer), so functions that share a name but
            // differ in arguments get different values.
            statement.NM(" FUNCTION_NAME || '(' || FUNCTION_ARGUMENT_TYPE || ')' as SPECIFIC_NAME");
            statement.NM(" FROM V_CATALOG.USER_FUNCTIONS ");
            statement.NM(condition);
            statement.NM(" ORDER BY SCHEMA_NAME, FUNCTION_NAME");
            ResultSetReader functions = W(statement.ToString(), parameters);
            RecordList2<SchemaEntry> output = new RecordList2<SchemaEntry>();
            try
            {
                while (functions.Read())
                {
                    string rowCatalog = functions.GetString("CATALOG_NAME");
                    string rowSchema = functions.GetString("SCHEMA_NAME");
                    string functionName = functions.GetString("FUNCTION_NAME");
                    string procedure = functions.GetString("PROCEDURE_TYPE");
                    string definition = functions.GetString("FUNCTION_DEFINITION");
                    string name = functions.GetString("SPECIFIC_NAME");
                    // The specific name is passed fourth and the procedure type fifth, followed by
                    // false, the definition and null.
                    output.Add(new SchemaEntry(rowCatalog, rowSchema, functionName, name, procedure, false, definition, null));
                }
            }
            finally
            {
                // The reader is closed even when reading fails. Exceptions from Close are not
                // caught, so they reach the caller.
                functions.Close();
            }
            SchemaEntry[] labels = output.ToTypedArray(typeof(SchemaEntry));
            return labels;
        }
        public override void MergeTempTable(QualifiedName source, QualifiedName tempTable, QueryOptions options)
        {
            // Both table names must be present before anything touches the database. When either
            // is missing, the message carries "UNKNOWN" in place of both table names.
            if (source == null || StringUtil.vO(source.GetName()) || tempTable == null || StringUtil.vO(tempTable.GetName()))
            {
                String exret = GetProviderName();
                const String subject = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                throw ResourceMessages.CreateException(exret, subject, "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");
            }
            ConnectionSettings5[] columns = null;
            Exception innerException = null;
            // The merge target is rebuilt from the temp table's catalog, schema and name, each
            // passed through m, with U applied to the result. This rebuilt name, not tempTable
            // itself, is what ExecuteMerge writes into and what error messages show.
            string identifier = m(tempTable.GetName());
            QualifiedName originalName = QualifiedName.BeginWithParts(m(tempTable.GetCatalog()), m(tempTable.GetSchema()), identifier).U();
            try
            {
                // The columns come from the source table. A null column argument means no column
                // filter is applied, and the source parts are passed unencoded.
                columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
            }
            catch (Exception e)
            {
                innerException = e;
            }
            finally
            {
                // The throw sits in finally, so it fires both after an exception in GetColumns and
                // after an empty result. When GetColumns failed, its text from StringUtil.xB
                // replaces the default message. When columns were found, this block does nothing.
                if (columns == null || columns.Length == 0)
                {
                    const string message = "Failed to retrieve the source table schema";
                    String exret = GetProviderName();
                    const String subject = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                    throw ResourceMessages.CreateException(exret, subject, source.GetQualifiedName(), QuoteName(originalName), innerException != null ? StringUtil.xB(innerException) : message);
                }

            }
            try
            {
                // A failure while building or running the MERGE is reported in the same message
                // format as a failure to read the source columns, with StringUtil.xB of the caught
                // exception as its detail.
                ExecuteMerge(source, columns, originalName, options);
            }
            catch (Exception e)
            {
                String exret = GetProviderName();
                const String subject = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                throw ResourceMessages.CreateException(exret, subject, source.GetQualifiedName(), QuoteName(originalName), StringUtil.xB(e));
            }
        }
        /// <summary>
        /// 	<para>When overridden in a derived class, prepares a temporary table for data.</para>
        /// </summary>
        /// <param name="source">
        /// 	<para>The <see cref="QualifiedName" /> instance that defines a name of the source table.</para>
        /// </param>
        /// <param name="tempTable">
        /// 	<para>The <see cref="QualifiedName" /> instance that defines a name of the temporary table.</para>
        /// 	<para>The value of this parameter must not be <b>null</b>,&#160;<b>null</b>&#160;<b>(Nothing</b>&#160;in Visual&#160;Basic), or an empty <see cref="string" />.</para>
        /// </param>
        /// <param name="drop">
        /// 	<para>Defines whether to drop the table first.</para>
        /// </param>
        /// <param name="options">
        /// 	<para>The <see cref="QueryOptions" /> value that defines create options.</para>
        /// </param>
        /// <returns>
        /// 	<para>The <see cref="QualifiedName" /> instance that defines the actual table name to be used.</para>
        /// </returns>
        /// <remarks>
        /// 	<para>When overridden in a derived class, creates a temporary table with a metadata identical to a source table.</para>
        /// </remarks>
        public override QualifiedName CreateTempTable(QualifiedName source, QualifiedName tempTable, bool drop, QueryOptions options)
        {
            // Both names are quoted with double quotes through GetQualifiedNameWith. source and
            // tempTable are dereferenced here without checks, so both must be non-null.
            string quotedSource = source.GetQualifiedNameWith('"');
            string quotedTable = tempTable.GetQualifiedNameWith('"');
            // With drop set, any existing table of that name is removed first. A failure here ends
            // the method before CREATE runs, with the driver's message wrapped in a
            // DetailedException.
            if (drop)
            {
                string temporary = "DROP TABLE IF EXISTS " + quotedTable;
                try
                {
                    v(new NamedItem(new ParsedStatement(temporary, null, CommandKind.Ddl), 1), null, 0);
                }
                catch (Exception e)
                {
                    throw new DetailedException("VerticaDataAccess", "Drop temporary table failed. " + e.Message);
                }
            }
            SqlBuilder statement = new SqlBuilder();
            // CREATE TABLE ... LIKE ... INCLUDING PROJECTIONS takes the column definitions and
            // projections from the source table, and the new table holds no rows. The statement
            // runs as DDL through v, like the drop.
            statement.NM("CREATE TABLE ").NM(quotedTable).NM(" LIKE ").NM(quotedSource).NM(" INCLUDING PROJECTIONS");
            try
            {
                v(new NamedItem(new ParsedStatement(statement.ToString(), null, CommandKind.Ddl), 1), null, 0);
            }
            catch (Exception e)
            {
                throw new DetailedException("VerticaDataAccess", "Create temporary table failed. " + e.Message);
            }
            // The caller's tempTable is returned unchanged; no new name is generated here.
            return tempTable;
        }
        public override string RenderQuery(ColumnSchemaRow data)
        {
            // The parsed copy is walked by the visitor in avj, when one is set, before the
            // formatter built from the shared Dialect renders output.
            ParsedStatement parsed = new ParsedStatement(data);
            if (avj != null)
                avj.VisitNode(parsed);
            IdentifierFormatter stream = IdentifierFormatter.l(Dialect);
            stream.z(awf);
            // Merge statements are rendered only after RewriteMerge has rebuilt their update
            // columns. Any other statement is rendered from the node held by the parsed wrapper.
            if (data is MergeStatement)
                return stream.Ak(RewriteMerge((MergeStatement)data));
            else
                return stream.Ak(parsed.GetNode());
        }
        protected internal override void Initialize(bool value)
        {
            // Base initialization runs first. The database name is then read from the connection
            // only when this.b is true; otherwise exists keeps its previous value.
            base.Initialize(value);
            if (this.b)
                exists = awi.Database;
        }
        protected internal override ConnectionSettings5 ReadColumnInfo(ResultSetReader reader, RecordList2<string> primaryKeys, string catalog, string schema, string table)
        {
            // Reads one row of the GetColumns query by column name. table_name falls back to the
            // table argument through GetStringOr.
            string tableName = reader.GetStringOr("table_name", table);
            string columnName = reader.GetString("column_name");
            string typeName = reader.GetString("data_type_name");
            // The type code comes from data_type_name via GetDbTypeCode, so a type name not listed
            // there gives -99 here.
            int type = GetDbTypeCode(typeName);
            // When GetIntOr supplies its fallback, the size is 2000, and that size also feeds
            // ReaderDefaults.j.
            int size = reader.GetIntOr("column_size", 2000);
            // Properties form a flat list of alternating keys and values. SystemDataType holds the
            // raw type name, and isSearchable holds GetDefaultLiteral of the integer data_type
            // with an empty string.
            RecordList2<string> properties = new RecordList2<string>();
            properties.Add("SystemDataType");
            properties.Add(typeName);
            properties.Add("isSearchable");
            properties.Add(this.GetDefaultLiteral(reader.GetInt("data_type"), ""));
            bool isNullable = StringUtil.tX(reader.GetString("is_nullable"), false);
            bool isAutoIncrement = reader.GetBool("is_identity");
            // ordinal_position is reduced by one, so position 1 becomes 0. The key flag is true
            // only when the column name is in primaryKeys, the scale comes from numeric_scale, and
            // a further value comes from ReaderDefaults.j of type and size. The other flags are
            // fixed.
            ConnectionSettings5 info = new ConnectionSettings5
                (
                    reader.GetInt("ordinal_position") - 1,
                    catalog,
                    schema,
                    tableName,
                    columnName,
                    type,
                    0,
                    size,
                    ReaderDefaults.j(type, size),
                    reader.GetInt("numeric_scale"),
                    false,
                    true,
                    false,
                    isNullable,
                    false,
                    primaryKeys.Contains(columnName),
                    isAutoIncrement,
                    null,
                    null,
                    properties
                );
            return info;
        }

        protected internal override ColumnInfo2 ReadProcedureParameter(ResultSetReader reader, string catalog, string schema, string name)
        {
            // Values are read by position, so the reader's columns must follow this order. Index 2
            // falls back to schema, 3 to catalog, 4 to an empty string and 5 to 0. Indexes 6, 8,
            // 9, 10, 13, 18 and 19 have no fallback.
            string parent = reader.GetStringOr(2, schema);
            string parameterName = reader.GetStringOr(4, "");
            string tableName = reader.GetStringOr(3, catalog);
            int tableType = reader.GetIntOr(5, 0);
            int type = GetDbTypeCode(reader.GetString(6));
            int size = reader.GetInt(8);
            int scale = reader.GetInt(9);
            int radix = reader.GetInt(10);
            string remarks = reader.GetString(13);
            int ordinal = reader.GetInt(18);
            bool isNullable = reader.GetBool(19);
            int seed = ordinal;
            // The first string wraps each part in brackets and prefixes the parameter with @.
            // Example: catalog db, index 2 s, index 3 f and parameter p give [db].[s].[f].[@p].
            // The value from index 18 is the seed, and scale is passed before size.
            ColumnInfo2 column = new ColumnInfo2(seed, StringUtil.rb("[{0}].[{1}].[{2}].[@{3}]", catalog, parent, tableName, parameterName), catalog, parent, tableName, parameterName, tableType, type, scale, size, radix, isNullable, false, DataAccessBase.qD(type), remarks, null);
            return column;
        }

        /// <summary>
        /// This name is also passed to ResourceMessages.CreateException by MergeTempTable.
        /// </summary>
        public override string GetProviderName()
        {
            string vertica = "Vertica";
            return vertica;
        }

        protected internal override string GetDefaultSetting(ConnectionProperties<string, string> dbParameters)
        {
            // The result is null for every set of parameters.
            string vertica = null;
            return vertica;
        }

        protected internal override ConnectionFactory CreateIdentifier(string instanceId, string connectionPrefix, ConnectionProperties<string, string> dbParameters)
        {
            // All three arguments are ignored; every call passes the same fixed client name, which
            // IsRedshift also looks for.
            ConnectionFactory checker = ConnectionFactory.j("Vertica.Data.VerticaClient");
            return checker;
        }
        protected internal override SchemaMappingRewriter CreateRowLoader()
        {
            SchemaMappingRewriter checker = new SchemaMappingRewriter(this, true, true);
            return checker;
        }

        protected internal override string GetDatabaseName(ResultSetReader table)
        {
            // TABLE_CAT is the alias given to the catalog column by GetDatabases, GetSchemas and
            // GetIndexes.
            string type = table.GetString("TABLE_CAT");
            return type;
        }

        protected internal override string ReadSchemaName(ResultSetReader table)
        {
            // TABLE_SCHEM is the schema alias used by GetSchemas and GetIndexes.
            string uDTType = table.GetString("TABLE_SCHEM");
            return uDTType;
        }

        protected internal override TypeMappingList GetDataTypes()
        {
            // Builds a fresh list on each call, one ColumnSpec per entry in insertion order. LONG
            // VARCHAR appears twice, once per TypeName VARCHAR and CHAR, and LONG VARBINARY twice,
            // for BINARY and VARBINARY. FLOAT appears twice, for FLOAT and DOUBLE. Apart from the
            // two CHAR entries, which use 23, the DefaultSize values match codes from
            // GetDbTypeCode or MapClrType, such as 16 for character types and 3 for BOOLEAN.
            TypeMappingList processor = new TypeMappingList();
            ColumnSpec info = new ColumnSpec();
            // Bounded types use an Alias with a {0} placeholder and DefaultValue "length", with
            // Scale 65000. The LONG variants use a plain Alias, a null DefaultValue and Scale
            // int.MaxValue.
            info.ColumnName = "VARCHAR";
            info.DefaultSize = 16;
            info.Scale = 65000;
            info.Alias = "VARCHAR({0})";
            info.DefaultValue = "length";
            info.TypeName = "VARCHAR";
            info.AllowNull = false;
            info.Searchable = false;
            info.Tag = null;
            info.Source = null;
            processor.Add(info);
            ColumnSpec value = new ColumnSpec();
            value.ColumnName = "LONG VARCHAR";
            value.DefaultSize = 16;
            value.Scale = int.MaxValue;
            value.Alias = "LONG VARCHAR";
            value.DefaultValue = null;
            value.TypeName = "VARCHAR";
            value.AllowNull = false;
            value.Searchable = false;
            value.Tag = null;
            value.Source = null;
            processor.Add(value);
            ColumnSpec left = new ColumnSpec();
            left.ColumnName = "CHAR";
            left.DefaultSize = 23;
            left.Scale = 65000;
            left.Alias = "CHAR({0})";
            left.DefaultValue = "length";
            left.TypeName = "CHAR";
            left.AllowNull = false;
            left.Searchable = false;
            left.Tag = null;
            left.Source = null;
            processor.Add(left);
            ColumnSpec right = new ColumnSpec();
            // This is the only entry that sets SizeOverride. Its 16 equals the DefaultSize of the
            // VARCHAR entries, while its own DefaultSize is the CHAR value 23.
            right.ColumnName = "LONG VARCHAR";
            right.SizeOverride = 16;
            right.DefaultSize = 23;
            right.Scale = int.MaxValue;
            right.Alias = "LONG VARCHAR";
            right.DefaultValue = null;
            right.TypeName = "CHAR";
            right.AllowNull = false;
            right.Searchable = false;
            right.Tag = null;
            right.Source = null;
            processor.Add(right);
            ColumnSpec by = new ColumnSpec();
            by.ColumnName = "BOOLEAN";
            by.DefaultSize = 3;
            by.Scale = 1;
            by.Alias = "BOOLEAN";
            by.DefaultValue = null;
            by.TypeName = "BIT";
            by.AllowNull = true;
            by.Searchable = true;
            by.Tag = null;
            by.Source = null;
            processor.Add(by);
            ColumnSpec name = new ColumnSpec();
            name.ColumnName = "BINARY";
            name.DefaultSize = 1;
            name.Scale = 65000;
            name.Alias = "BINARY({0})";
            name.DefaultValue = "length";
            name.TypeName = "BINARY";
            name.AllowNull = false;
            name.Searchable = true;
            name.Tag = null;
            name.Source = null;
            processor.Add(name);
            ColumnSpec ascii = new ColumnSpec();
            ascii.ColumnName = "LONG VARBINARY";
            ascii.DefaultSize = 1;
            ascii.Scale = int.MaxValue;
            ascii.Alias = "LONG VARBINARY";
            ascii.DefaultValue = null;
            ascii.TypeName = "BINARY";
            ascii.AllowNull = false;
            ascii.Searchable = true;
            ascii.Tag = null;
            ascii.Source = null;
            processor.Add(ascii);
            ColumnSpec check = new ColumnSpec();
            check.ColumnName = "VARBINARY";
            check.Scale = 65000;
            check.Alias = "VARBINARY({0})";
            check.DefaultValue = "length";
            check.DefaultSize = 1;
            check.TypeName = "VARBINARY";
            check.AllowNull = false;
            check.Searchable = true;
            check.Tag = null;
            check.Source = null;
            processor.Add(check);
            ColumnSpec row = new ColumnSpec();
            row.ColumnName = "LONG VARBINARY";
            row.DefaultSize = 1;
            row.Scale = int.MaxValue;
            row.Alias = "LONG VARBINARY";
            row.DefaultValue = null;
            row.TypeName = "VARBINARY";
            row.AllowNull = false;
            row.Searchable = true;
            row.Tag = null;
            row.Source = null;
            processor.Add(row);
            ColumnSpec number = new ColumnSpec();
            number.ColumnName = "BIGINT";
            number.DefaultSize = 12;
            number.Scale = 19;
            number.Alias = "BIGINT";
            number.DefaultValue = null;
            number.TypeName = "BIGINT";
            number.AllowNull = true;
            number.Searchable = true;
            number.Tag = null;
            number.Source = null;
            processor.Add(number);
            ColumnSpec integer = new ColumnSpec();
            integer.ColumnName = "INTEGER";
            integer.DefaultSize = 11;
            integer.Scale = 10;
            integer.Alias = "INTEGER";
            integer.DefaultValue = null;
            integer.TypeName = "INTEGER";
            integer.AllowNull = true;
            integer.Searchable = true;
            integer.Tag = null;
            integer.Source = null;
            processor.Add(integer);
            ColumnSpec smallint = new ColumnSpec();
            smallint.ColumnName = "SMALLINT";
            smallint.DefaultSize = 10;
            smallint.Scale = 5;
            smallint.Alias = "SMALLINT";
            smallint.DefaultValue = null;
            smallint.TypeName = "SMALLINT";
            smallint.AllowNull = true;
            smallint.Searchable = true;
            smallint.Tag = null;
            smallint.Source = null;
            processor.Add(smallint);
            ColumnSpec single = new ColumnSpec();
            single.ColumnName = "FLOAT";
            single.DefaultSize = 15;
            single.Scale = 24;
            single.Alias = "FLOAT";
            single.DefaultValue = null;
            single.TypeName = "FLOAT";
            single.AllowNull = true;
            single.Searchable = true;
            single.Tag = null;
            single.Source = null;
            processor.Add(single);
            ColumnSpec doublePrecision = new ColumnSpec();
            doublePrecision.ColumnName = "FLOAT";
            doublePrecision.DefaultSize = 8;
            doublePrecision.Scale = 53;
            doublePrecision.Alias = "FLOAT";
            doublePrecision.DefaultValue = null;
            doublePrecision.TypeName = "DOUBLE";
            doublePrecision.AllowNull = true;
            doublePrecision.Searchable = true;
            doublePrecision.Tag = null;
            doublePrecision.Source = null;
            processor.Add(doublePrecision);
            // DECIMAL is the only entry with two placeholders, matched by DefaultValue "precision,
            // scale", and the only one with Tag and Source set.
            ColumnSpec numeric = new ColumnSpec();
            numeric.ColumnName = "DECIMAL";
            numeric.DefaultSize = 7;
            numeric.Scale = 38;
            numeric.Alias = "DECIMAL({0},{1})";
            numeric.DefaultValue = "precision, scale";
            numeric.TypeName = "DECIMAL";
            numeric.AllowNull = true;
            numeric.Searchable = false;
            numeric.Tag = "38";
            numeric.Source = "0";
            processor.Add(numeric);
            ColumnSpec date = new ColumnSpec();
            date.ColumnName = "DATE";
            date.DefaultSize = 5;
            date.Scale = 3;
            date.Alias = "DATE";
            date.DefaultValue = null;
            date.TypeName = "DATE";
            date.AllowNull = true;
            date.Searchable = true;
            date.Tag = null;
            date.Source = null;
            processor.Add(date);
            ColumnSpec time = new ColumnSpec();
            time.ColumnName = "TIME";
            time.DefaultSize = 17;
            time.Scale = 5;
            time.Alias = "TIME";
            time.DefaultValue = null;
            time.TypeName = "TIME";
            time.AllowNull = true;
            time.Searchable = true;
            time.Tag = null;
            time.Source = null;
            processor.Add(time);
            ColumnSpec timestamp = new ColumnSpec();
            timestamp.ColumnName = "TIMESTAMP";
            timestamp.DefaultSize = 6;
            timestamp.Scale = 8;
            timestamp.Alias = "TIMESTAMP";
            timestamp.DefaultValue = null;
            timestamp.TypeName = "TIMESTAMP";
            timestamp.AllowNull = true;
            timestamp.Searchable = true;
            timestamp.Tag = null;
            timestamp.Source = null;
            processor.Add(timestamp);
            ColumnSpec uuid = new ColumnSpec();
            uuid.ColumnName = "UUID";
            uuid.DefaultSize = 9;
            uuid.Scale = 16;
            uuid.Alias = "UUID";
            uuid.DefaultValue = null;
            uuid.TypeName = "UUID";
            uuid.AllowNull = false;
            uuid.Searchable = false;
            uuid.Tag = null;
            uuid.Source = null;
            processor.Add(uuid);
            return processor;
        }

        protected internal override int GetDbTypeCode(string typeName)
        {
            int arrayLength;
            // The interval test runs first: any name StringUtil.tC accepts with "interval" and
            // true gives 16 before the switch is reached.
            if (StringUtil.tC(typeName, "interval", true))
                arrayLength = 16;
            else
            {
                // The switch compares whole strings ordinally, so case matters. "Varchar" gives 16
                // but "VARCHAR" falls to the default of -99. Time and TimeTz share 17, Timestamp
                // and TimestampTz share 6, and the lower-case geometry and geography share 1 with
                // the binary types.
                switch (typeName)
                {
                    case "Binary":
                    case "Varbinary":
                    case "Long Varbinary":
                        arrayLength = 1;
                        break;
                    case "Boolean":
                        arrayLength = 3;
                        break;
                    case "Time":
                    case "TimeTz":
                        arrayLength = 17;
                        break;
                    case "Date":
                        arrayLength = 5;
                        break;
                    case "Timestamp":
                    case "TimestampTz":
                        arrayLength = 6;
                        break;
                    case "Float":
                        arrayLength = 8;
                        break;
                    case "Integer":
                        arrayLength = 11;
                        break;
                    case "Numeric":
                        arrayLength = 7;
                        break;
                    case "Char":
                    case "Varchar":
                    case "Long Varchar":
                        arrayLength = 16;
                        break;
                    case "Uuid":
                        arrayLength = 9;
                        break;
                    case "geometry":
                    case "geography":
                        arrayLength = 1;
                        break;
                    default:
                        arrayLength = -99;
                        break;
                }
            }
            return arrayLength;
        }

        public override NameCaseOptions GetNameOptions()
        {
            // The first argument places double quotes around the {0} placeholder, the same
            // delimiter CreateTempTable and EncodeIdentifier use. The other arguments are fixed
            // for every call.
            NameCaseOptions provider = new NameCaseOptions("\"{0}\"", "?", true, false, true, false, false);
            return provider;
        }
        protected internal override void BindParameter(System.Data.Common.DbCommand command, int index, string name, int type, object value, int size)
        {
            // Adds nothing to the base binding; the arguments pass through unchanged.
            base.BindParameter(command, index, name, type, value, size);
        }

        /// <summary>
        /// 	<para>Determines whether the specified type name is a date time type name.</para>
        /// </summary>
        /// <param name="typeName">
        /// 	<para>The name of type.</para>
        /// </param>
        /// <returns>
        /// 	<c>true</c>
        /// 	<para>if the specified type name is a date time type.</para>
        /// 	<para>Otherwise, <c>false</c>.</para>
        /// </returns>
        protected internal override bool IsDateTimeType(string typeName)
        {
            // Returns true for every type name. In ReadColumnSchema the IsLocalDateTime property
            // therefore depends only on the type code being 6.
            bool exists = true;
            return exists;
        }

        protected internal override RecordList2<ExtendedSettings> ReadColumnSchema(System.Data.IDataReader reader, ColumnSchemaRow query)
        {
            // Schema-table row i is assumed to describe result field i, for i from 0 to FieldCount
            // - 1.
            DataTable schema = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;
            RecordList2<ExtendedSettings> list = new RecordList2<ExtendedSettings>();
            for (int i = 0; i < fieldCount; i++)
            {
                DataRow row = schema.Rows[i];

                string catalogName = null;
                try
                {
                    // DataRow's string indexer throws when the schema table lacks that column, so
                    // BaseCatalogName is read inside try and stays null on failure.
                    // BaseSchemaName, ColumnName, DataType and DataTypeName are read without such
                    // a guard, so they must exist.
                    catalogName = row["BaseCatalogName"] as string;
                }
                catch (Exception)
                {
                }
                string schemaName = row["BaseSchemaName"] as string;
                string baseTableName = null;
                string xSqlName = null;
                // Table names from the parsed query are used only when query.Ga() has exactly as
                // many entries as the reader has fields. That way entry i, resolved by
                // DataAccessBase.vC, describes field i.
                if (query != null && query.Ga() != null && query.Ga().GetCount() == fieldCount)
                {
                    QualifiedName tableReference = DataAccessBase.vC(query, i);
                    if (tableReference != null)
                    {
                        baseTableName = tableReference.GetName();
                        xSqlName = tableReference.GetAlias();
                    }
                }
                if (baseTableName == null)
                {
                    // Falls back to BaseTableName and then TableName, each guarded the same way.
                    // The alias is then set equal to the table name, and both stay null when
                    // neither column exists.
                    try
                    {
                        baseTableName = row["BaseTableName"] as string;
                    }
                    catch
                    {
                        try
                        {
                            baseTableName = row["TableName"] as string;
                        }
                        catch
                        {
                        }
                    }
                    xSqlName = baseTableName;
                }
                string columnName = row["ColumnName"] as string;
                // The type code defaults to 16 when both DataType and DataTypeName are DBNull. A
                // non-null DataTypeName goes through GetDbTypeCode, and a CLR type goes through
                // MapClrType together with ProviderType. Example: DateTime with ProviderType 91
                // gives 5.
                int dataType = 16;
                if (System.DBNull.Value.Equals(row["DataType"]))
                {
                    if (System.DBNull.Value.Equals(row["DataTypeName"]))
                    {
                        dataType = 16;
                    }
                    else
                    {
                        dataType = GetDbTypeCode((string)row["DataTypeName"]);
                    }
                }
                else
                {
                    Type netType = (Type)row["DataType"];
                    // ProviderType is unboxed straight to int, so whenever DataType is set it must
                    // hold a non-null int.
                    int nProviderType = (int)row["ProviderType"];
                    dataType = MapClrType(netType, nProviderType);
                }
                string dataTypeName = DataTypeNames.g(dataType);
                // Code 9 forces the name UUID, whatever DataTypeNames.g returned for it.
                if (dataType == 9)
                {
                    dataTypeName = "UUID";
                }

                RecordList2<string> properties = new RecordList2<string>();
                properties.Add("SystemDataType");
                properties.Add(dataTypeName);
                if (dataType == 6 && IsDateTimeType(dataTypeName))
                {
                    properties.Add("IsLocalDateTime");
                    properties.Add("true");
                }
                // Optional schema columns are read only when IndexOf finds them. Ordinal falls
                // back to the loop index, size, precision and scale to 0, and the flags to false,
                // and vv and vx receive the same fallbacks. The column name is passed twice.
                list.Add(new ExtendedSettings(
                    schema.Columns.IndexOf("Ordinal") > -1 ? vv(row["Ordinal"], i) : i,
                    catalogName,
                    schemaName,
                    baseTableName,
                    xSqlName,
                    columnName,
                    columnName,
                    dataType,
                    0,
                    schema.Columns.IndexOf("ColumnSize") > -1 ? vv(row["ColumnSize"], 0) : 0,
                    schema.Columns.IndexOf("NumericPrecision") > -1 ? vv(row["NumericPrecision"], 0) : 0,
                    schema.Columns.IndexOf("NumericScale") > -1 ? vv(row["NumericScale"], 0) : 0,
                    false,
                    false,
                    false,
                    schema.Columns.IndexOf("IsNullable") > -1 ? vx(row["IsNullable"], false) : false,
                    schema.Columns.IndexOf("IsReadOnly") > -1 ? vx(row["IsReadOnly"], false) : false,
                    false,
                    schema.Columns.IndexOf("IsAutoIncrement") > -1 ? vx(row["IsAutoIncrement"], false) : false,
                    null,
                    null,
                    properties));
            }
            return list;
        }

        public static bool IsRedshift(string connectionString)
        {
            // True only when StringUtil.vO does not hold for the string and StringUtil.tN holds
            // for it with the same client name that CreateIdentifier uses.
            bool connString = !StringUtil.vO(connectionString) && StringUtil.tN(connectionString, "Vertica.Data.VerticaClient");
            return connString;
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a SQL string literal; for
            // example db'x becomes db''x. Null stays null, and no other character is changed.
            return value == null ? null : value.Replace("'", "''");
        }

        private string EncodeIdentifier(string identifier)
        {
            try
            {
                // Uses the shared Dialect, with a double quote as both delimiters.
                return Dialect.FormatEscapedValue(identifier, "\"", "\"");
            }
            catch (Exception e)
            {
                // If formatting throws, the message goes to H with auw, and the caller gets the
                // identifier back unchanged instead of an exception.
                H(auw, "Unable to encode identity '{0}' string. Error: {1}", new object[] { identifier, e.Message });

                return identifier;
            }
        }

        private ColumnSchemaRow RewriteMerge(MergeStatement statement)
        {
            // Each UpdateAction gets a new column list of ColumnExpression nodes, built with null
            // as the first argument and the q, l and GL values of the original nodes. Other
            // clauses are reused as they are, and clause order is kept. The statement is changed
            // in place and the same instance is returned.
            ItemList2<bZn> list = statement.GetWhenClauses();
            ItemList2<bZn> output = new ItemList2<bZn>();
            for (int i = 0; i < list.GetCount(); i++)
            {
                if (list.GetAt(i) is UpdateAction)
                {
                    UpdateAction block = (UpdateAction)list.GetAt(i);
                    ItemList2<SqlNode> columns = block.GetActionColumns();
                    ItemList2<SqlNode> datum = new ItemList2<SqlNode>();
                    for (int j = 0; j < columns.GetCount(); j++)
                    {
                        SqlNode info = columns.GetAt(j);
                        datum.Add(new ColumnExpression(null, info.q(), info.l(), info.GL()));
                    }
                    UpdateAction clo = new UpdateAction(datum);
                    output.Add(clo);
                }
                else
                    output.Add(list.GetAt(i));
            }
            statement.SetWhenClauses(output);
            return statement;
        }

        private void ExecuteMerge(QualifiedName original, ConnectionSettings5[] columns, QualifiedName temporaryTable, QueryOptions options)
        {
            string originalTableName = QuoteName(original);
            // S and D are fixed aliases. The table named by temporaryTable is the MERGE target D,
            // and the table named by original is the source S.
            string virtualTableName = "S";
            string clientIDTableName = QuoteName(temporaryTable);
            string realTableName = "D";
            
            SqlBuilder fromCondition = new SqlBuilder();
            SqlBuilder toCondition = new SqlBuilder();
            SqlBuilder merge = new SqlBuilder();
            SqlBuilder insertColumns = new SqlBuilder();
            SqlBuilder insertValues = new SqlBuilder();
            foreach (ConnectionSettings5 column in columns)
            {
                // The value from GetPassword passes through bC, and the result serves as both the
                // target and the source column text.
                string quotedName = bC(column.GetPassword());
                string columnName = quotedName;
                // Columns that SchemaUtilities.IsMatchingKey accepts under options go into the ON
                // condition. The rest collect in a second condition, which is used only when no
                // column matched.
                if (SchemaUtilities.IsMatchingKey(column, options))
                {
                    if (fromCondition.I() > 0)
                    {
                        fromCondition.NM(" AND ");
                    }
                    fromCondition.NM(realTableName).NM(".").NM(columnName);
                    fromCondition.NM("=");
                    fromCondition.NM(virtualTableName).NM(".").NM(quotedName);
                }
                else
                {
                    if (toCondition.I() > 0)
                    {
                        toCondition.NM(" AND ");
                    }
                    toCondition.NM(realTableName).NM(".").NM(columnName);
                    toCondition.NM("=");
                    toCondition.NM(virtualTableName).NM(".").NM(quotedName);
                }
                // Every column, key or not, goes into the SET list, the INSERT column list and the
                // VALUES list, all in the order of the columns array.
                if (merge.I() > 0)
                {
                    merge.NM(", ");
                }
                merge.NM(columnName);
                merge.NM("=");
                merge.NM(virtualTableName).NM(".").NM(quotedName);
                if (insertColumns.I() > 0)
                {
                    insertColumns.NM(", ");
                }
                insertColumns.NM(columnName);
                if (insertValues.I() > 0)
                {
                    insertValues.NM(", ");
                }
                insertValues.NM(virtualTableName).NM(".").NM(quotedName);
            }

            SqlBuilder statement = new SqlBuilder();
            // Example with columns a, a matching key, and b, shown in their bC forms: MERGE INTO
            // tmp AS D USING  src AS S ON (D.a=S.a) WHEN MATCHED THEN UPDATE SET a=S.a, b=S.b WHEN
            // NOT MATCHED THEN INSERT (a, b) VALUES (S.a, S.b). With no key column the ON part
            // becomes D.a=S.a AND D.b=S.b.
            statement.NM("MERGE INTO ").NM(clientIDTableName).NM(" AS ").NM(realTableName).NM(" USING ").NM(" ").NM(originalTableName).NM(" AS ").NM(virtualTableName).NM(" ON (").NM(fromCondition.I() > 0 ? fromCondition : toCondition).NM(")").NM(merge.I() > 0 ? " WHEN MATCHED THEN UPDATE SET " + merge : "").NM(" WHEN NOT MATCHED THEN").NM(" INSERT (").NM(insertColumns).NM(")").NM(" VALUES (").NM(insertValues).NM(");");
            ResultSetReader readers = null;
            try
            {
                // An empty parameter list is bound. Any reader that comes back is closed with
                // close errors swallowed, while exceptions from W itself reach MergeTempTable.
                readers = W(statement.ToString(), new TypedValueList());
            }
            finally
            {
                if (readers != null)
                {
                    try
                    {
                        readers.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private int MapClrType(Type type, int providerType)
        {
            int value;
            // Produces the same code set as GetDbTypeCode. Signed and unsigned integers of equal
            // width share a code: sbyte and byte 14, short and ushort 10, int and uint 11, long
            // and ulong 12. providerType matters only for DateTime, where 91 gives 5, 92 gives 17,
            // and 93 or any other value gives 6. DBNull, object and any unlisted type give 13.
            if (type == typeof(string))
                value = 16;
            else if (type == typeof(TimeSpan))
                value = 17;
            else if (type == typeof(sbyte))
                value = 14;
            else if (type == typeof(ushort))
                value = 10;
            else if (type == typeof(uint))
                value = 11;
            else if (type == typeof(ulong))
                value = 12;
            else if (type == typeof(bool))
                value = 3;
            else if (type == typeof(byte))
                value = 14;
            else if (type == typeof(short))
                value = 10;
            else if (type == typeof(int))
                value = 11;
            else if (type == typeof(long))
                value = 12;
            else if (type == typeof(float))
                value = 15;
            else if (type == typeof(double))
                value = 8;
            else if (type == typeof(decimal))
                value = 7;
            else if (type == typeof(DateTime))
            {
                if (providerType == 91)
                    value = 5;
                else if (providerType == 92)
                    value = 17;
                else if (providerType == 93)
                    value = 6;
                else
                    value = 6;
            }
            else if (type == typeof(DateTimeOffset))
                value = 6;
            else if (type == typeof(Guid))
                value = 9;
            else if (type == typeof(DBNull))
                value = 13;
            else if (type == typeof(byte[]))
                value = 1;
            else if (type == typeof(object))
                value = 13;
            else
                value = 13;
            return value;
        }
        /// <summary>
        /// Shared by all instances. A static field initializer runs before the type's static
        /// members are first used, so EncodeIdentifier and RenderQuery can rely on it even though
        /// it is declared last.
        /// </summary>
        private static SqlDialect Dialect = new SqlDialect2();
	}
}
