/*
 * Adapts the shared RealDbConnectionBase layer to Redshift. It tunes the connection options,
 * answers metadata requests for catalogs, schemas, routines, parameters, columns, indexes and
 * keys, builds the connection string, maps reported type names to numeric type codes, and writes
 * the SQL scripts used for merges, sync upserts and temporary tables. Metadata methods first pass
 * their name arguments through the identifierCase branch, then either delegate to a base helper or
 * run a pg_catalog or information_schema query whose DataReaderWrapper result goes to a base Read
 * method. OpenConnection sets the shared state that the other methods read: identifierCase,
 * bytesPerCharacter and, when usesCustomLogger is true, databaseName.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
    internal class RedshiftDriver : RealDbConnectionBase
    {
        #region Private and Const Variables
        /// <summary>
        /// Assigned only in OpenConnection, and only when usesCustomLogger is true; otherwise it
        /// stays null. GetCatalogs, GetCatalogName, GetSpecificCatalog and the catalog parameter of
        /// GetProcedureParameters all read it, and GetSchemas turns null into an empty literal.
        /// </summary>
        private string databaseName;
        /// <summary>
        /// Divisor used by CreateProcedureParameterInfo for type code 16, the code of the varchar
        /// entries in the type table. OpenConnection reloads it from the bytespercharacter setting
        /// and passes 1 as the fallback argument, so it keeps 1 until a connection opens.
        /// </summary>
        private int bytesPerCharacter = 1;           // The current value 'BytesPerCharacter' used for multibyte conversion
        #endregion
        #region Public Initialization Methods

        /// <summary>
        /// Initializes the metadata layer
        /// </summary>
        public RedshiftDriver(AdapterOptions options) : base(options) { }

        #endregion
        #region Overriden Public Methods
        /// <summary>
        /// Returns the support capabilities of the provider
        /// </summary>
        /// <returns></returns>
        public override QueryOptions GetConnectionOptions()
        {
                    // parserOptions is assigned here rather than declared, so it is an inherited
                    // member. It takes the base options first, so only the flags set below differ
                    // from the base, and the adjusted object stays in that member after the method
                    // returns.
                    parserOptions = base.GetConnectionOptions();

                    parserOptions.Ignored = true;

                            // Two aliases are registered, "database" and "server". The array
                            // literal ends with a trailing comma, which C# allows and which adds
                            // no third entry.
                            parserOptions.Aliases = new string[]{ "database", "server",};
                    parserOptions.Cached = true;
                    parserOptions.Escaped = true;
                    parserOptions.Trimmed = true;
                    parserOptions.Logged = true;
                return parserOptions;
        }

        /// <summary>
        /// Returns the catalogs of the bound database
        /// </summary>
        /// <returns></returns>
        public override TypeNameKey[] GetCatalogs()
        {
            // databaseName is filled only while a connection opens, so the open check must come
            // before it is logged and returned.
            EnsureOpened();
            LogInfo("Invoking getCatalogs()", InfoLogLevel);
            LogInfo("Single Catalog:" + databaseName, InfoLogLevel);
                    // Redshift is reported as having exactly one catalog, the connected database,
                    // so every call returns a one-element array whatever the connection holds. The
                    // second argument of the key is null.
                    return new TypeNameKey[] { new TypeNameKey(databaseName, null) };
        }

        /// <summary>
        /// Returns the schemas described by the supplied catalog.
        /// </summary>
        /// <param name="catalog">The catalog to display schemas of.</param>
        /// <returns>A string array containing schemas.</returns>
        public override NamedDescriptor[] GetSchemas(string catalog)
        {
            EnsureOpened();
            // Each metadata method repeats this branch: StringUtil.cI when identifierCase.C() is
            // false and StringUtil.cH when it is true. Name arguments therefore reach the base
            // helpers and the log in the same form that CreateIdentifierCase configured for the
            // connection.
            if ( ! identifierCase.C() )
                catalog = StringUtil.cI( catalog);
            else 
                catalog = StringUtil.cH( catalog);

            // The message is logged after the catalog has been normalized, so the log shows the
            // value the query and ReadSchemas actually receive.
            LogInfo(StringUtil.mw("Invoking getSchemas({0})", new string[] { catalog}), InfoLogLevel);
            // The catalog column is a constant built from databaseName, with each single quote
            // doubled so the literal stays closed. For example, ab'c becomes 'ab''c', and a null
            // name becomes ''. pg_namespace supplies one row per schema. The query itself does not
            // filter by catalog; ReadSchemas receives the normalized catalog for that.
            return ReadSchemas(ExecuteSimpleQuery("select '" + (databaseName ?? "").Replace("'", "''") + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace", null), catalog);
        }

        /// <summary>
        /// Returns the tables of a given catalog and schema which match the supplied table pattern.
        /// </summary>
        protected internal override CacheKey[] GetTablesByType(string catalog, string schema, bool searchStringEscape)
        {
            // This override neither checks for an open connection nor logs. It only normalizes
            // both names with the same cI/cH branch and passes them, unchanged in order, to the
            // base lookup.
            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI(catalog);
                schema = StringUtil.cI(schema);
            }
            else 
            {
                catalog = StringUtil.cH(catalog);
                schema = StringUtil.cH(schema);
            }

                    // searchStringEscape is passed through untouched; only catalog and schema are
                    // normalized here.
                    return base.GetTablesByType(catalog, schema, searchStringEscape);
        }

        /// <summary>
        /// Returns the procedures described by the supplied catalog, schema, and routine pattern.
        /// </summary>
        /// <param name="catalog">The catalog of routines to return.</param>
        /// <param name="schemaPattern">The schema that contains the routines to return.</param>
        /// <param name="routinePattern">The routine wildcards to return.</param>
        /// <returns>Returns a list of routines that belong to the supplied catalog and of the schemas specified.</returns>
        public override ModuleDescriptor[] GetProcedures(string catalog, string schemaPattern, string routinePattern)
        {
            // The open check comes before the case branch, because identifierCase is created in
            // OpenConnection.
            EnsureOpened();

            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schemaPattern = StringUtil.cI(schemaPattern);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schemaPattern = StringUtil.cH( schemaPattern);
            }

            // The log records only the catalog and schema; routinePattern is not normalized here
            // and is applied later by ReadProcedures.
            LogInfo(StringUtil.mw("Invoking getProcedures({0}, {1})", new string[] { catalog, schemaPattern}), InfoLogLevel);

            // parameters stays null unless a schema filter is added, and in that case
            // ExecuteSimpleQuery receives null instead of an empty collection.
            string query;
            DataValueCollection parameters = null;
            
                // One row is produced for each function in pg_proc, joined to its namespace
                // through pronamespace. The left joins keep functions that have no description,
                // with REMARKS null. specific_catalog is always NULL and routine_type is always
                // the literal 'Function'. Catalog and routine-name filtering are left to
                // ReadProcedures.
                query = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type "
                    + " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p "
                    + " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) "
                    + " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') "
                    + " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') "
                    + " WHERE p.pronamespace=n.oid ";

            // The schema filter is added only for a non-empty pattern. It is bound as @schema
            // rather than concatenated into the SQL, and LIKE lets wildcards such as % in the
            // pattern match several schemas.
            if (!string.IsNullOrEmpty(schemaPattern)) {
                    query += " AND n.nspname LIKE @schema ";
                    parameters = new DataValueCollection();
                    parameters.Add( new DataValue("schema", schemaPattern));
            }

            // ORDER BY is appended after the optional AND clause so that the WHERE clause stays
            // one contiguous condition; rows come back grouped by schema, then by function name.
            query+=" ORDER BY specific_schema, specific_name "; 
            
            var table = this.ExecuteSimpleQuery( query, parameters);
            // The raw catalog and patterns go along with the result so ReadProcedures can apply
            // the filters the SQL did not.
            return ReadProcedures( table, catalog, schemaPattern, routinePattern);
        }
        /// <summary>
        /// Returns the procedure parameters described by the supplied catalog, schema, and routine pattern.
        /// </summary>
        /// <param name="catalog">The catalog of the routines.</param>
        /// <param name="schemaPattern">The schema that contains the routines to return.</param>
        /// <param name="routinePattern">The routine wildcards to return.</param>
        /// <returns>Returns the parameters of the routines that belong to the supplied catalog,
        /// where the name is like the supplied pattern, and of the schemas specified.</returns>
        public override ScanSettings[] GetProcedureParameters(string catalog, string schemaPattern, string routinePattern)
        {
            // The open check runs before identifierCase is read by the branch below.
            EnsureOpened();

            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schemaPattern = StringUtil.cI(schemaPattern);
                // Unlike GetProcedures, routinePattern is normalized here too, because it becomes
                // a SQL filter below.
                routinePattern = StringUtil.cI(routinePattern);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schemaPattern = StringUtil.cH( schemaPattern);
                routinePattern = StringUtil.cH( routinePattern);
            }
            
            LogInfo(StringUtil.mw("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schemaPattern, routinePattern}), InfoLogLevel);

            // Each row of information_schema.PARAMETERS is joined by specific_name to
            // information_schema.routines to get the routine's readable name, which is returned as
            // specific_name. The catalog condition is always present, so the optional filters
            // below can always start with AND.
            string query = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";

            var parameters = new DataValueCollection();

            // @catalog is bound to databaseName, not to the catalog argument; the normalized
            // catalog is used only when building the result objects.
            parameters.Add( new DataValue("catalog", databaseName));
            // The schema and routine filters are each added only when StringUtil.yv rejects the
            // pattern. The parameter names schema and procedure must match the @schema and
            // @procedure placeholders written into the query.
            if ( ! StringUtil.yv(schemaPattern) )
            {
                query = query + " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                parameters.Add( new DataValue("schema", schemaPattern));
            }

            if ( ! StringUtil.yv( routinePattern ) )
            {
                query = query + " AND information_schema.routines.routine_name LIKE @procedure ";
                parameters.Add( new DataValue("procedure", routinePattern));
            }

            // The rows returned here are the ones CreateProcedureParameterInfo later reads by
            // column name, through the aliases set in the query.
            DataReaderWrapper table = this.ExecuteSimpleQuery(  query, parameters);

            return this.ReadProcedureParameters( table, catalog, schemaPattern, routinePattern);
        }

        /// <summary>
        /// Returns the columns described by the supplied catalog, schema, table, and column patterns.
        /// </summary>
        /// <param name="catalog">The catalog to build columns of.</param>
        /// <param name="schemaPattern">The schema that contains the columns to return.</param>
        /// <param name="tablePattern">The table that contains the columns to return.</param>
        /// <returns>A list of columns which belong to the given table, schema, and catalog.</returns>
        public override ColumnMetadata[] GetColumns(string catalog, string schemaPattern, string tablePattern)
        {
            // The open check comes before the case branch, since identifierCase exists only after
            // OpenConnection.
            EnsureOpened();

            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schemaPattern = StringUtil.cI(schemaPattern);
                tablePattern = StringUtil.cI(tablePattern);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schemaPattern = StringUtil.cH( schemaPattern);
                tablePattern = StringUtil.cH( tablePattern);
            }
            LogInfo(StringUtil.mw("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schemaPattern, tablePattern}), InfoLogLevel);
            // The column rows are built by the base helper; CreateColumnInfo below is the override
            // that turns each row into a ColumnMetadata.
            return GetCDataColumns( catalog, schemaPattern, tablePattern);
        }

        /// <summary>
        /// Returns the indexes of the tables described by the supplied catalog, schema and table.
        /// </summary>
        /// <returns>A collection of index columns.</returns>
        public override ColumnSpec[] GetIndexes(string catalog, string schemaPattern, string tablePattern)
        {
            // GetIndexes, like GetTablesByType, has no open check or logging of its own; it only
            // normalizes all three names before delegating.
            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schemaPattern = StringUtil.cI(schemaPattern);
                tablePattern = StringUtil.cI(tablePattern);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schemaPattern = StringUtil.cH( schemaPattern);
                tablePattern = StringUtil.cH( tablePattern);
            }
            return base.GetIndexes( catalog, schemaPattern, tablePattern);
        }

        /// <summary>
        /// Returns the primary keys for the given table.
        /// </summary>
        /// <param name="catalog">The catalog of the table.</param>
        /// <param name="schema">The schema of the table.</param>
        /// <param name="table">The name of the table.</param>
        /// <returns>A list of primary keys for the given table.</returns>
        public override IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
        {
            // Same order as the other key lookups: open check, case normalization, log, then the
            // base helper.
            EnsureOpened();
            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schema = StringUtil.cI(schema);
                table = StringUtil.cI(table);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schema = StringUtil.cH( schema);
                table = StringUtil.cH( table);
            }
            LogInfo(StringUtil.mw("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table}), InfoLogLevel);
            return this.GetCDataPrimaryKeys( catalog, schema, table);
        }

        /// <summary>
        /// Returns the foreign keys for the given table.
        /// </summary>
        /// <param name="catalog">The catalog of the table.</param>
        /// <param name="schema">The schema of the table.</param>
        /// <param name="table">The name of the table.</param>
        /// <param name="exported">Selects which foreign keys are queried.</param>
        /// <returns>A list of foreign keys for the given table.</returns>
        public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int exported)
        {
            // The open check runs first because the case branch below reads identifierCase.
            EnsureOpened();
            if ( ! identifierCase.C() )
            {
                catalog = StringUtil.cI( catalog);
                schema = StringUtil.cI(schema);
                table = StringUtil.cI(table);
            }
            else 
            {
                catalog = StringUtil.cH( catalog);
                schema = StringUtil.cH( schema);
                table = StringUtil.cH( table);
            }
            // exported is an int; concatenating it with "" turns it into the string the format
            // array needs, for example 1 becomes "1".
            LogInfo(StringUtil.mw("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, exported+""}), InfoLogLevel);
            // exported is passed through unchanged; only the three name arguments were normalized.
            return GetCDataForeignKeys( catalog, schema, table, exported);
        }

        /// <summary>
        /// Shortens the given table; in strict mode only the table name and its alias are kept.
        /// </summary>
        /// <returns>The shortened table.</returns>
        public override QueryField ShortenTableName(QueryField fpcTable, bool strict)
        {

            // The base result is computed in both modes; strict mode then rebuilds it with only
            // the name and, where needed, the alias.
            var relation = base.ShortenTableName(fpcTable, strict);

            // In strict mode the catalog and schema parts are dropped. For example, a base result
            // named orders with alias o becomes QueryField(null, null, "orders", "o"), and one
            // whose alias does not differ from its name gets a null alias.
            if ( strict )
            {
                if ( relation.HasDifferentAlias() )
                    return new QueryField(null, null, relation.GetColumnName(), relation.GetAlias());
                else
                    return new QueryField(null, null, relation.GetColumnName(), null);
            }
            else
                return relation;


        }

        #endregion

        #region Overriden protected internal Methods

        /// <summary>
        /// Returns the name of this provider.
        /// </summary>
        /// <returns></returns>
        protected internal override string GetProviderName()
        {
            // This name also prefixes the exception raised when CreateTempTableFrom fails.
            return "Redshift";
        }

        protected internal override DataProviderBase CreateDriver( string providerConfig, string appConfigFile, SynchronizedTable< string, string> pProvider)
        {
            // All three arguments are ignored; the adapter is always looked up by the fixed
            // invariant name, which is also one of the two names IsRedshift accepts.
            return DataProviderBase.GetAdapterForProvider("System.Data.CData.Redshift");
        }

        protected internal override void OpenConnection(bool log)
        {
           
            // The base open runs first so that Connection is available before its Database
            // property is read below.
            base.OpenConnection(log);
            // databaseName is read only on this path. When the connected database reports an empty
            // name, the open fails with an exception instead of leaving an empty catalog.
            if ( usesCustomLogger == true)
            {
            
                databaseName = Connection.Database;
                if ( StringUtil.yv(databaseName) )
                    throw CreateException("The database name is empty.");

            }

            // identifierCase is rebuilt on every open from the current connection settings. Every
            // metadata method's cI/cH branch depends on it, which is why they need an opened
            // connection.
            identifierCase = CreateIdentifierCase();
            // bytesPerCharacter is reread on each open, with 1 passed as the fallback when the
            // setting is absent.
            bytesPerCharacter = StringUtil.Qj(GetConnectionSetting("bytespercharacter"), 1);
        }

        /// <summary>
        /// Alters a table based on the given settings.
        /// </summary>
        /// <param name="c">The connection to use for this operation.</param>
        /// <param name="targetTable">The target table to update.</param>
        /// <param name="origTd">The alter settings which describe the modification.</param>
        /// <returns>The result of the alteration.</returns>
        public override AlterResult TransferRows( DbConnection2 c, QueryField targetTable, AlterOptions origTd)
        {
                   // The flag changes below are made on td, the object returned by origTd.L(), and
                   // that object, not origTd, is what the base receives.
                   var td = origTd.L();
                   // When td.B(1) holds, bit 32 (column data type alteration) and bit 16 (column
                   // size alteration) are cleared from td.R, and a warning is written for each one
                   // found set. For example, R = 48 becomes 48 & ~32 = 16 and then 16 & ~16 = 0,
                   // with two warnings.
                   if ( td.B ( 1 ))
                {
                    if ( td.q ( 32))
                    {
                        td.R &= ~32;
                       WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                    }

                    if ( td.q ( 16))
                    {
                        td.R &= ~16;
                       WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                    }
                }

                // The base operation runs with the adjusted flags, so the two disabled alterations
                // never reach it.
                return base.TransferRows( c, targetTable, td);
        }

        /// <summary>
        /// Applies changes to the target table based on the source table.
        /// </summary>
        /// <param name="targetTable">The table to apply the operation on.</param>
        /// <param name="sourceTable">The table containing the updated data.</param>
        /// <param name="td">The table definition of the operation.</param>
        public override void ExecuteMerge(QueryField targetTable, QueryField sourceTable, AlterOptions td)
        {

            // Only the source name parts pass through ChangeIdentifierCase; the target keeps its
            // parts as given.
            var mainTable = new QueryField( ChangeIdentifierCase(sourceTable.GetSchemaName()) ,ChangeIdentifierCase(sourceTable.GetTableName()), ChangeIdentifierCase(sourceTable.GetColumnName()));

            // table is the qualified target name and temp the qualified name of the case-adjusted
            // source; the scripts below depend on which is which.
            string table = GetTableQualifiedName( targetTable);
            string temp = GetTableQualifiedName(mainTable);


            // The bare names, without schema, qualify the columns in the join condition; each is
            // normalized with the usual cI/cH branch and then passed through identifierCase.M.
            string outputTable = targetTable.GetColumnName();
            string inputTable= mainTable.GetColumnName();

            if ( ! identifierCase.C() )
            {
                outputTable = identifierCase.M( StringUtil.cI( outputTable));
                inputTable = identifierCase.M(StringUtil.cI(inputTable));
            }
            else 
            {
                outputTable = identifierCase.M( StringUtil.cH( outputTable));
                inputTable = identifierCase.M(StringUtil.cH(inputTable));
            }

            var join = new TextBuilder();
            var colList = new TextBuilder();
            // The three parts of each QueryField are passed in order as GetColumns' catalog,
            // schema and table arguments, so both lookups go through the same case branch and
            // logging.
            var columns = GetColumns(targetTable.GetSchemaName(), targetTable.GetTableName(), targetTable.GetColumnName());
            var mergeCols = GetColumns(mainTable.GetSchemaName(), mainTable.GetTableName(), mainTable.GetColumnName());

            // Only source columns also found in the target, by FindColumnIndex with its flag set
            // to true, go into colList; those that IsKeyColumn accepts also join the condition.
            // For example, source id, name, extra with target id, name and key id gives colList
            // "id,name" and join "in.id=out.id".
            foreach (var col in mergeCols)
            {
                if ( SqlStatements.FindColumnIndex(columns, col.GetDisplayName(), true) != -1)
                {
                    // The comma is written before an entry only when colList.k() is above zero.
                    if (colList.k() > 0)
                        colList.NV(",");
                    
                    // Column names take the same conversion as the table names above:
                    // StringUtil.cH when identifierCase.C() is true, StringUtil.cI otherwise.
                    var colName = identifierCase.M(identifierCase.C() ? StringUtil.cH(col.GetDisplayName()) : StringUtil.cI(col.GetDisplayName()));
                    colList.NV(colName);

                    if (SqlStatements.IsKeyColumn(col, td))
                    {
                        // Successive key conditions are joined with AND, so a two-column key gives
                        // in.a=out.a AND in.b=out.b.
                        if (join.k() > 0)
                            join.NV(" AND ");

                        join.NV(inputTable).NV(".").NV(colName);
                        join.NV("=");

                        join.NV(outputTable).NV(".").NV(colName);
                    }
                }
            }

            // The DELETE removes rows from the source-derived table (temp) that match target rows
            // on the key columns. The INSERT then copies the shared columns from the target
            // (table) into temp, using the same column list on both sides.
            string delete = StringUtil.mw("DELETE FROM {0} USING {1} WHERE {2};", new[] { temp, table, join.ToString() });
            string script = StringUtil.mw("INSERT INTO {0}({1}) SELECT {2} FROM {3};", new[] { temp, colList.ToString(), colList.ToString(), table });

            // Both statements are sent together as one script command, so they run in the order
            // written: the delete first, then the insert.
            ExecuteAndRelease(new SessionContext(new SqlText(delete + script, null, CommandKind.Script), 1), null, 0);
                
        }

        public override void ExecuteUpsert(QueryField fpcInput, QueryField fpcOutput, AlterOptions td)
        {

            // The roles are crossed here: sourceTable is built from fpcOutput and targetTable from
            // fpcInput, each part passed through ChangeIdentifierCase.
            var sourceTable = new QueryField(ChangeIdentifierCase(fpcOutput.GetSchemaName()), ChangeIdentifierCase(fpcOutput.GetTableName()), ChangeIdentifierCase(fpcOutput.GetColumnName()));
            var targetTable = new QueryField(ChangeIdentifierCase(fpcInput.GetSchemaName()), ChangeIdentifierCase(fpcInput.GetTableName()), ChangeIdentifierCase(fpcInput.GetColumnName()));

            // The merge column name comes from td.A and is used as the matching column in both
            // generated scripts.
            var mergeCol = td.A;

            // Both names are shortened to maxStringLength before being qualified, so the scripts
            // use the same names CreateTempTableFrom and related code produce.
            var src = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf( sourceTable,maxStringLength));
            var dest = GetTableQualifiedName( RealDbConnectionBase.ShortenTableNameOf(targetTable,maxStringLength));

            string foreignKeys = "";

            // When td.e and td.fjx both hold, the script lists columns explicitly. Otherwise the
            // plain update script is used, and its trailing INSERT is appended only when td.B(4)
            // is false.
            if (td.e && td.fjx)
            {
                foreignKeys = BuildSyncInsertSql(sourceTable, targetTable, mergeCol);
            }
            else
            {
                foreignKeys = this.BuildSyncUpdateSql( src, dest, mergeCol, !td.B(4));
            }

            // The chosen script is run as one script command, so its UPDATE and INSERT run in
            // order.
            ExecuteAndRelease(new SessionContext(new SqlText(foreignKeys, null, CommandKind.Script), 1), null, 0);
        }

        protected internal string BuildSyncUpdateSql( string sourceTable, string destinationTable, string mergeCol, bool appendInsert)
        {
            // Closes the active rows of sourceTable that share a mergeCol value with
            // destinationTable: _cdatasync_active becomes 0 and _cdatasync_end takes the
            // destination row's _cdatasync_start. For example, hist, stage and id give UPDATE hist
            // SET ... FROM stage WHERE hist.id = stage.id AND hist._cdatasync_active = 1. Names
            // are inserted exactly as passed.
            string syncScript = "UPDATE " + sourceTable + " SET _cdatasync_active = 0, _cdatasync_end = " + destinationTable + "._cdatasync_start" + " FROM " + destinationTable + " WHERE " + sourceTable + "." + mergeCol + " = " + destinationTable + "." + mergeCol + " AND " + sourceTable + "._cdatasync_active = 1;";

            // The appended INSERT has no column list, so SELECT * columns are matched by position;
            // it also has no trailing semicolon.
            if (appendInsert)
                syncScript += "INSERT INTO " + sourceTable + " SELECT * FROM " + destinationTable;

            return syncScript;
         }

        protected internal string BuildSyncInsertSql( QueryField fpcInput, QueryField fpcOutput, string mergeCol )
        {

            // The column list comes from fpcInput, the table that receives both the update and the
            // insert.
            var columns = GetColumns(fpcInput.GetSchemaName(), fpcInput.GetTableName(), fpcInput.GetColumnName());

            // Both names are shortened to maxStringLength before being qualified, as in
            // ExecuteUpsert.
            string updateTable = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(fpcInput,maxStringLength));
            string inputTable = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(fpcOutput,maxStringLength));

            var script = new TextBuilder();

                // Same close-out as BuildSyncUpdateSql, but every column name goes through
                // QuoteIdentifier, while the table names are already qualified.
                script.NV(
                    "UPDATE " + updateTable + " SET " + QuoteIdentifier("_cdatasync_active") + " = 0, " + QuoteIdentifier("_cdatasync_end")
                    + " = " + inputTable + "." + QuoteIdentifier("_cdatasync_start") + " FROM " + inputTable + " WHERE "
                    + updateTable + "." + QuoteIdentifier(mergeCol) + " = " + inputTable + "." + QuoteIdentifier(mergeCol)
                    + " AND " + updateTable + "." + QuoteIdentifier("_cdatasync_active") + " = 1;"
                );

                script.NV(
                    "INSERT INTO " + updateTable + " (");
                // Each column is followed by ", " except the last, which gets the closing
                // parenthesis. For example, columns a and b give (a, b).
                for (int i = 0; i < columns.Length; ++i)
                {
                    script.NV(QuoteIdentifier(columns[i].GetDisplayName()));
                    if (i != columns.Length - 1)
                        script.NV(", ");
                    else
                        script.NV(")");
                }

                script.NV(" SELECT ");

                // The SELECT lists the same columns in the same order as the INSERT list, so
                // values land in matching columns by position.
                for (int i = 0; i < columns.Length; ++i)
                {
                    script.NV(QuoteIdentifier(columns[i].GetDisplayName()));
                    if (i != columns.Length - 1)
                        script.NV(", ");
                }

                // Only rows still marked active in inputTable are copied.
                script.NV(" FROM " + inputTable + " WHERE " + inputTable + "." + QuoteIdentifier("_cdatasync_active") + " = 1;");

                string complete = script.ToString();

                return complete;
        }


        /// <summary>
        /// Creates a temp table for the given table.  This temp table should have the same schema as the
        /// given table, and it should not contain any data.
        /// </summary>
        /// <param name="targetTable">The table to build the temp table from.</param>
        /// <param name="sourceTable">The table whose name is used for the temp table.</param>
        /// <param name="dropTable">If true, will drop the temp table if it already exists.</param>
        public override QueryField CreateTempTableFrom(QueryField
            targetTable, QueryField sourceTable, bool dropTable, AlterOptions td)
        {
            // The temp table takes only the source's name part, after ChangeIdentifierCase, with
            // no schema, so the table it creates is the one this returned QueryField names.
            QueryField outputTable = new QueryField(ChangeIdentifierCase(sourceTable.GetColumnName()));
            var temp = GetTableQualifiedName( outputTable);
            var table = GetTableQualifiedName(targetTable);



            // A failed drop is logged as a warning and swallowed, so the create below is still
            // attempted; if the old table remains, the create is what fails.
            if (dropTable)
            {
                string dropScript = StringUtil.mw("DROP TABLE IF EXISTS {0};\n", new[] { temp });
                        try
                        {
                            ExecuteAndRelease(new SessionContext(new SqlText(dropScript, null, CommandKind.Script), 1), null, 0);
                        }
                        catch (Exception e)
                        {
                            LogFormatted(RealDbConnectionBase.WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new[] { temp, StringUtil.vb(e) });
                        }
            }
                    


            try
            {
                // WHERE 1=0 is never true, so the new table copies the target's columns and types
                // from SELECT * but receives no rows.
                string script = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
                ExecuteAndRelease(new SessionContext(new SqlText(StringUtil.mw(script, new[] { temp, table }), null, CommandKind.Script), 1), null, 0);
                return outputTable;
            }
            catch (Exception e)
            {
                // Any create failure becomes a provider exception that carries the temp table's
                // qualified name and the original error text.
                throw ErrorMessages.CreateException(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}]."
                    , (outputTable == null) ? "": outputTable.GetQualifiedName(), StringUtil.vb(e));
            }

        }

        /// <summary>
        /// Builds the rewriter used for the data definition statements.
        /// </summary>
        /// <returns></returns>
        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            // The rewriter receives this driver and two flags set to true.
            var result = new DdlTypeRewriter(this, true, true);
            return result;
        }

        /// <summary>
        /// The row is ignored; every row gets the connected database name, matching the single
        /// catalog GetCatalogs reports.
        /// </summary>
        protected internal override string GetCatalogName( DataReaderWrapper dr)
        {

            return  databaseName;

        }

        /// <summary>
        /// Like GetCatalogName, this ignores the row and returns the connected database name, which
        /// may be null when it was never set.
        /// </summary>
        protected internal override string GetSpecificCatalog( DataReaderWrapper dr)
        {

            return  databaseName;

        }

        protected internal override void SetCommandTimeout(DbCommand command, int timeout)
        {
            // The timeout is set directly on the command, with no conversion or limit applied.
            command.CommandTimeout = timeout;
        }

        /// <summary>
        /// Host and port are required and throw when null or empty. Database, userid and password
        /// are optional and added only when non-empty. For example, host h, port 1234 and userid u
        /// give Host=h;Port=1234;UserName=u;. Values are appended as given, and each pair ends with
        /// a semicolon.
        /// </summary>
        protected internal override string BuildConnectionString(SynchronizedTable< string, string> pConfig)
        {

            TextBuilder sb = new TextBuilder();


            string hostname = pConfig.GetItem("host");
            if (hostname == null || hostname.Length == 0)
            {
                throw new SinkException("PostgreSQL", "You must provide a server to connect.");
            }

            sb.NV("Host=");
            sb.NV(hostname);
            sb.NV(";");


            string hostPort = pConfig.GetItem("port");
            if (hostPort == null || hostPort.Length == 0)
            {
                throw new SinkException("PostgreSQL", "To connect please provide a value for port.");
            }

            sb.NV("Port=");
            sb.NV(hostPort);
            sb.NV(";");

            string database = pConfig.GetItem("database");
            if (database != null && database.Length > 0)
            {
                sb.NV("Database=");
                sb.NV(database);
                sb.NV(";");
            }

      

            string uid = pConfig.GetItem("userid");
            if (uid != null && uid.Length > 0)
            {
                sb.NV("UserName=");
                sb.NV(uid);
                sb.NV(";");
            }
            
            string password = pConfig.GetItem("password");
            if (password != null && password.Length > 0)
            {
                sb.NV("Password=");
                sb.NV(password);
                sb.NV(";");
            }

            return sb.ToString();
        }

        protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<string> pkCols, string catalog, string schema, string table)
        {
            // The row is turned into column metadata by the shared helper; pkCols is not passed
            // on, and the last argument is null.
            ColumnMetadata column = this.CreateCDataColumn(reader, catalog, schema, table, null);
            return column;
        }
        protected internal override ScanSettings CreateProcedureParameterInfo(DataReaderWrapper reader, string catalog, string schema, string procedure)
        {
            // Column names here match the aliases chosen in the GetProcedureParameters query.
            // specific_schema falls back to the schema argument when absent.
            string specificName = reader.GetString("specific_name");
            string specificSchema = reader.GetStringOrDefault("specific_schema", schema);
            string paramName = reader.GetString("parameter_name");

            // The type name is mapped through the override below, so int2, int4 and similar names
            // get this provider's codes.
            int type = GetTypeCode(reader.GetString("data_type"));;
            // Each inner read supplies the default for the outer one, so datetime_precision is
            // preferred, then numeric_precision, then character_maximum_length, with 2000 used
            // when none yields a value.
            int max = reader.GetIntOrDefault("datetime_precision",reader.GetIntOrDefault("numeric_precision",reader.GetIntOrDefault("character_maximum_length", 2000)));

            // Code 3 is the code the type table gives the boolean (BIT) entry, and code 16 the
            // varchar entries. For example, with bytesPerCharacter 4, a max of 2000 becomes 500;
            // integer division drops any remainder.
            if (type == 3)
            {
                // set char length of bit values to one always
                max = 1;
            }
            else if (type == 16)
            {
                // convert the max length in bytes to characters
                max = max / bytesPerCharacter;
            }

            // The parameter direction is derived from the text in parameter_mode.
            int typeSpec = GetParameterDirection(reader.GetString("parameter_mode"));

            // GetInt falls back to -1 when the value cannot be read, as does the numeric_scale
            // read below.
            int orderPos = reader.GetInt("ordinal_position");

            // The display name has the form [catalog].[schema].[routine].[@param]; for example
            // dev, public, f and x give [dev].[public].[f].[@x].
            return new ScanSettings(orderPos, StringUtil.mw("[{0}].[{1}].[{2}].[@{3}]", new string[] {catalog, specificSchema, specificName, paramName}), catalog, specificSchema, specificName, paramName, typeSpec, type, max, ColumnTypeMapper.v(type, max), reader.GetInt("numeric_scale"), false, false, GetTypeNameForCode(type), null, null);
        }

        protected internal override object ConvertValue(object pdbvalue, int dbtype, int clrtype)
        {
                // DateTimeValue is tested first, so date values are always converted with
                // storeGmtDateTime whatever dbtype says.
                if ( pdbvalue is DateTimeValue )
                {
                    return GetTimeSpanOrDate( ( DateTimeValue) pdbvalue, storeGmtDateTime);
                }
                else if ( pdbvalue != null && dbtype == 3 && !( pdbvalue is bool) )
                {
                    // For code 3, the boolean entry's code, non-bool values are compared with a
                    // boxed Int32 1: a 1 gives true and any other value, such as 0, gives false.
                    return pdbvalue.Equals((Int32) 1);
                }
                else if ( pdbvalue != null && dbtype == 9 )
                {
                    // Non-null type 9 values are returned as their string form.
                    return pdbvalue.ToString();
                }
                else
                    return base.ConvertValue(pdbvalue, dbtype, clrtype);
        }


        protected internal override object ReadValue( System.Data.IDataReader r, int index, int type)
        {
            // Code 6 is the timestamp entry's code; those columns are read through
            // ReadDateTimeValue with the storeGmtDateTime setting, and all other codes use the
            // base reader.
            if ( type == 6 )
            {
                return ReadDateTimeValue(r, index, storeGmtDateTime);
            }
            else
                return base.ReadValue(r, index, type);
        }

        protected internal override string GetIdentityQuery(string column, string catalog, string schema, string tablename)
        {
            // The value is taken as the column's maximum and aliased back to the column name. For
            // example, id gives SELECT MAX(id) AS id FROM the qualified table.
            string result = StringUtil.mw("SELECT MAX({0}) AS {1} FROM {2}", new[] { column, column, GetTableQualifiedName(new QueryField(catalog, schema, tablename)) });
            return result;
        }

        #endregion

        #region Overriden Protected Methods        

        /// <summary>
        /// Returns the logger used for this provider.
        /// </summary>
        /// <returns></returns>
        protected internal override BulkOperationBase2 CreateLogger()
        {
            // The cast requires the base logger to be a BulkTransferOperation; any other type
            // raises InvalidCastException here.
            BulkTransferOperation niCBaseInfo = ( BulkTransferOperation)base.CreateLogger();
            BulkOperationBase2 result = niCBaseInfo;

            return result;
        }

        protected internal override ReplacementTemplate CreateIdentifierCase()
        {
            // The quote options come from the driver and are then adjusted by two connection
            // settings, passed through StringUtil.QX with true and false as fallbacks.
            var result = driver.GetQuoteOptions();

            result.i(StringUtil.QX(GetConnectionSetting("storeslowercaseidentifiers"), true));
            result.B(StringUtil.QX(GetConnectionSetting("storesuppercaseidentifiers"), false));

            return result;
        }

        protected internal override CellBatch CreateDataTypeTable()
        {

            // Each entry's Length is the type code GetTypeCode returns: int2 gives 10 (smallint),
            // int4 gives 11, int8 gives 12, float4 gives 15 and float8 gives 8. Names appear more
            // than once: varchar twice and float twice.
            var result = new CellBatch();

            {
                var tableOptions = new ConnectionOptions();
                // The first varchar entry has a size placeholder with caption length and 4000 in
                // Scale, and is disabled. The second, with int.MaxValue in Scale, has a plain
                // varchar template and is enabled.
                tableOptions.Name = "varchar";
                tableOptions.Length = 16;
                tableOptions.Scale = 4000;
                tableOptions.DefaultValue = "varchar({0})";
                tableOptions.Caption = "length";
                tableOptions.Description = "VARCHAR";
                tableOptions.IsEnabled = false;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "varchar";
                tableOptions.Length = 16;
                tableOptions.Scale = int.MaxValue;
                tableOptions.DefaultValue = "varchar";
                tableOptions.Caption = "max length";
                tableOptions.Description = "VARCHAR";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "boolean";
                tableOptions.Length = 3;
                tableOptions.Scale = 5;
                tableOptions.DefaultValue = "boolean";
                tableOptions.Caption = null;
                tableOptions.Description = "BIT";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "bytea";
                tableOptions.Length = 1;
                tableOptions.Scale = int.MaxValue;
                tableOptions.DefaultValue = "bytea";
                tableOptions.Caption = null;
                tableOptions.Description = "BINARY";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "bigint";
                tableOptions.Length = 12;
                tableOptions.Scale = 19;
                tableOptions.DefaultValue = "bigint";
                tableOptions.Caption = null;
                tableOptions.Description = "BIGINT";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "integer";
                tableOptions.Length = 11;
                tableOptions.Scale = 10;
                tableOptions.DefaultValue = "integer";
                tableOptions.Caption = null;
                tableOptions.Description = "INTEGER";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "smallint";
                tableOptions.Length = 10;
                tableOptions.Scale = 5;
                tableOptions.DefaultValue = "smallint";
                tableOptions.Caption = null;
                tableOptions.Description = "SMALLINT";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };



            {
                var tableOptions = new ConnectionOptions();
                // Both float entries share the name float: code 15 takes a precision placeholder
                // with 24 in Scale, while code 8 is described as DOUBLE and uses the plain
                // template with 53 in Scale.
                tableOptions.Name = "float";
                tableOptions.Length = 15;
                tableOptions.Scale = 24;
                tableOptions.DefaultValue = "float({0})";
                tableOptions.Caption = "precision";
                tableOptions.Description = "FLOAT";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "float";
                tableOptions.Length = 8;
                tableOptions.Scale = 53;
                tableOptions.DefaultValue = "float";
                tableOptions.Caption = null;
                tableOptions.Description = "DOUBLE";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                // The decimal entry is the only one with Format and Category set, and it is not
                // visible. Its template takes two placeholders, precision and scale.
                tableOptions.Name = "decimal";
                tableOptions.Length = 7;
                tableOptions.Scale = 31;
                tableOptions.DefaultValue = "decimal({0}, {1})";
                tableOptions.Caption = "precision, scale";
                tableOptions.Description = "DECIMAL";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = false;
                tableOptions.Format = "31";
                tableOptions.Category = "0";
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "date";
                tableOptions.Length = 5;
                tableOptions.Scale = 3;
                tableOptions.DefaultValue = "date";
                tableOptions.Caption = null;
                tableOptions.Description = "DATE";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "time";
                tableOptions.Length = 17;
                tableOptions.Scale = 6;
                tableOptions.DefaultValue = "time";
                tableOptions.Caption = null;
                tableOptions.Description = "TIME";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                tableOptions.Name = "timestamp";
                tableOptions.Length = 6;
                tableOptions.Scale = 8;
                tableOptions.DefaultValue = "timestamp";
                tableOptions.Caption = null;
                tableOptions.Description = "TIMESTAMP";
                tableOptions.IsEnabled = true;
                tableOptions.IsVisible = true;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };
            {
                var tableOptions = new ConnectionOptions();
                // Code 9, described as UUID, is stored as varchar(36) and is neither enabled nor
                // visible. ConvertValue returns non-null values of this code as strings.
                tableOptions.Name = "varchar(36)";
                tableOptions.Length = 9;
                tableOptions.Scale = 36;
                tableOptions.DefaultValue = "varchar({0})";
                tableOptions.Caption = null;
                tableOptions.Description = "UUID";
                tableOptions.IsEnabled = false;
                tableOptions.IsVisible = false;
                tableOptions.Format = null;
                tableOptions.Category = null;
                result.Add(tableOptions);
            };

            return result;
        }

        /// <summary>
        /// Only the five short integer and float names are mapped here, each compared with
        /// StringUtil.Ql; every other type name falls through to the base mapping.
        /// </summary>
        protected internal override int GetTypeCode(string reportedDataType)
        {
            int result;

            if (StringUtil.Ql(reportedDataType, "int2"))
            {
                result = 10; // smallint
            }
            else if (StringUtil.Ql(reportedDataType, "int4"))
            {
                result = 11; // integer
            }
            else if (StringUtil.Ql(reportedDataType, "int8"))
            {
                result = 12; // bigint
            }
            else if (StringUtil.Ql(reportedDataType, "float4"))
            {
                result = 15; // float
            }
            else if (StringUtil.Ql(reportedDataType, "float8"))
            {
                result = 8; // double  precision
            }
            else
                result = base.GetTypeCode(reportedDataType);

            return result;
        }

        #endregion
        #region Static Methods        
        /// <summary>
        /// Determines if this provider can be used for the given data source.
        /// </summary>
        /// <param name="dd_DATA_SOURCE">The data source to check.</param>
        /// <returns>True if this provider can be used.</returns>
        public static bool IsRedshift( string dd_DATA_SOURCE)
        {
            // The accepted names are redshift and the invariant adapter name CreateDriver uses; a
            // value that StringUtil.yv flags is rejected before either comparison.
            return ! StringUtil.yv(dd_DATA_SOURCE) && (StringUtil.Ql(dd_DATA_SOURCE, "redshift") || StringUtil.Ql(dd_DATA_SOURCE, "System.Data.CData.Redshift"));
        }
        #endregion
         
    }
}
