/*
 * Serves table, column and procedure metadata, and builds commands, from script definitions
 * (".rsd" files for tables, ".rsb" files for procedures), layered over an optional provider held
 * in the inherited parent field. The metadata calls resolve and run scripts through the
 * ScriptContext returned by GetSchemaReader. Which script sources are searched comes from
 * GetEnabledScriptTypes, which reads connection options. Script rows are turned into metadata
 * objects, and the parent's results are then added; for tables and columns, parent entries whose
 * lower-cased key the scripts already produced are skipped. CreateTable finds script info for a
 * statement, caches it in the statement's property map, and builds a command from it, falling back
 * to the parent. Transaction, lifecycle and dictionary calls forward to the parent when one is
 * set.
 */
using System;
using System.IO;
namespace DataProvider
{
    internal class CachedSchemaProvider : RsbContextBase, IDictionaryStore, ICursorFactory, IRecordTracker
    {
        /// <summary>
        /// Shared across instances and filled lazily by EnsureStandardAttributes. It stays null
        /// until that method runs, so IsStandardAttribute must only be called after it, as
        /// AddScriptColumns does just before its attribute loop.
        /// </summary>
        private static string[] standardAttributes;
        /// <summary>
        /// Read once in the constructor from the MultipleCatalogs and MultipleSchemas settings
        /// (default false). GetScriptTables and GetBuiltInTables use them to decide whether a
        /// requested catalog or schema may stand in for a script's own value before the connection
        /// defaults are used.
        /// </summary>
        private bool useRequestedCatalog;
        private bool useRequestedSchema;

        /// <summary>
        /// The database argument is cast to IDatabaseEx both for the base call and for reading the
        /// two settings, so a database that does not implement IDatabaseEx fails here with an
        /// InvalidCastException.
        /// </summary>
        public CachedSchemaProvider(IDatabase database, IStatementBuilder builder) : base((IDatabaseEx)database, builder)
        {
            useRequestedCatalog = ((IDatabaseEx)database).GetBoolSetting(ConnectionOption.MultipleCatalogs, false);
            useRequestedSchema = ((IDatabaseEx)database).GetBoolSetting(ConnectionOption.MultipleSchemas, false);
        }

        /// <summary>
        /// Walks up the parent chain and returns the answer of the topmost provider; only a
        /// provider with no parent answers true itself.
        /// </summary>
        public override bool IsRoot()
        {
            if (parent != null)
            {
                return parent.IsRoot();
            }
            return true;
        }

        /// <summary>
        /// This and the transaction methods below forward unchanged to the parent; with no parent
        /// they do nothing, so settings and transactions are silently ignored by a standalone
        /// instance.
        /// </summary>
        public override void SetAutoCommit(bool autoCommit)
        {
            if (parent != null)
            {
                parent.SetAutoCommit(autoCommit);
            }
        }

        public override void BeginTransaction()
        {
            if (parent != null)
            {
                parent.BeginTransaction();
            }
        }

        public override void Commit()
        {
            if (parent != null)
            {
                parent.Commit();
            }
        }

        public override void Rollback()
        {
            if (parent != null)
            {
                parent.Rollback();
            }
        }

        /// <summary>
        /// Returns -1 when there is no parent, which callers can use to tell that no transaction
        /// state is tracked here.
        /// </summary>
        public override int GetTransactionDepth()
        {
            if (parent != null)
            {
                return parent.GetTransactionDepth();
            }
            return -1;
        }

        public override void SetTimeout(int timeout)
        {
            if (parent != null)
            {
                parent.SetTimeout(timeout);
            }
        }

        /// <summary>
        /// Left empty and, unlike the neighbouring calls, not forwarded to the parent.
        /// </summary>
        public override void Reset3()
        {
        }

        /// <summary>
        /// Catalog and schema lists come only from the parent; with no parent an "Invalid object
        /// name" error is thrown, naming "Catalog" here and "Schema" in GetSchemas.
        /// </summary>
        public override ProviderEntry[] GetDatabases()
        {
            if (parent == null)
            {
                throw ErrorFactory5.d("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
            }
            return parent.GetDatabases();
        }

        public override FieldGroup[] GetSchemas(string catalog)
        {
            if (parent == null)
            {
                throw ErrorFactory5.d("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
            }
            return parent.GetSchemas(catalog);
        }

        /// <summary>
        /// When activeConnection.uu().j() is true and a parent exists, the parent answers alone and
        /// scripts are never consulted; in every other case the script-based listing runs, and that
        /// listing itself merges in the parent's tables.
        /// </summary>
        public override ColumnKey[] GetTables(string catalog, string schema, string table, string[] types)
        {
            if (activeConnection.uu().j() && parent != null)
            {
                return parent.GetTables(catalog, schema, table, types);
            }
            return GetScriptTables(catalog, schema, table, types);
        }

        /// <summary>
        /// With table null it collects columns from every eligible table script and merges parent
        /// columns that are not already present; with a table name it looks only for
        /// "&lt;table&gt;.rsd" and returns that script's columns directly, falling back to the
        /// parent's columns if the script is missing, internal or filtered out.
        /// </summary>
        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            if (activeConnection.uu().j() && parent != null)
            {
                return parent.GetColumns(catalog, schema, table, column);
            }
            // The GenerateSchemaFiles option is forced to "Never" when it fails the vO check or
            // when the hidden "_ignore_generateschemafiles" flag is set; only a value other than
            // "Never" can cause the schema lock below to be taken.
            string generateSchemaFiles = activeConnection.GetConnectionOption("GenerateSchemaFiles");
            bool ignoreGenerateSchemaFiles = activeConnection.GetBoolValue("_ignore_generateschemafiles", false);
            if (StringUtil.vO(generateSchemaFiles) || ignoreGenerateSchemaFiles)
            {
                generateSchemaFiles = "Never";
            }
            // The lock is taken only if GetSchemaLock().n() is non-null, and the locked flag
            // records that q() ran so the finally block calls l() exactly once; the early return
            // for a named table still passes through that finally.
            bool locked = false;
            if (!StringUtil.tN("Never", generateSchemaFiles) && GetSchemaLock().n() != null)
            {
                GetSchemaLock().q();
                locked = true;
            }
            string scriptCatalog = null;
            string scriptSchema = null;
            RecordList2<ConnectionSettings5> columns = null;
            ConnectionProperties<string, ConnectionSettings5> columnKeys = null;
            try
            {
                // Computed once and reused for every script path resolution in this call, so all
                // lookups search the same sources.
                int scriptTypes = GetEnabledScriptTypes();
                if (table == null)
                {
                    // Listing columns for all tables is opt-in: unless the ScriptMetadataTypes
                    // setting contains "Columns" (tw returns above -1), columns stays null and
                    // only parent columns are returned.
                    if (StringUtil.tw((string[])activeConnection.GetSettingValue(ConnectionOption.ScriptMetadataTypes), "Columns") > -1)
                    {
                        ScriptContext scripts = GetSchemaReader();
                        columns = new RecordList2<ConnectionSettings5>();
                        RecordList2<AttributeCollection2> allScripts = scripts.GetAllScripts();
                        ItemEnumerator<AttributeCollection2> scriptEnumerator = allScripts.CreateEnumerator();
                        try
                        {
                            while (scriptEnumerator.MoveNext())
                            {
                                AttributeCollection2 entry = scriptEnumerator.Current;
                                string fileName = entry.Lf("rsb:filename");
                                // Only entries whose file name passes the tr check against ".rsd"
                                // are read as table scripts; ".rsb" procedure scripts are skipped
                                // here.
                                if (!StringUtil.tr(fileName, ".rsd", true))
                                {
                                    continue;
                                }
                                ScriptLocation location = scripts.ResolveScriptPath(fileName, scriptTypes);
                                // IsInternalScript checks the raw script text before running it,
                                // which avoids executing scripts marked internal; the row-level
                                // "other:isinternal" check below covers scripts whose marker
                                // appears only in their output.
                                if (location == null || IsInternalScript(location))
                                {
                                    continue;
                                }
                                RecordList2<AttributeCollection2> records = scripts.ExecuteScript(location);
                                // A script that returns no rows has no summary row to read
                                // catalog, schema and name from, so it contributes no columns.
                                if (records == null || records.Length() <= 0)
                                {
                                    continue;
                                }
                                if (StringUtil.tX(records.GetAt(0).Lf("other:isinternal"), false))
                                {
                                    continue;
                                }
                                // The first row acts as the table summary: its other:catalog,
                                // other:schema and info:name give the table's location and name
                                // for every column added from this script.
                                scriptCatalog = records.GetAt(0).Lf("other:catalog");
                                scriptSchema = records.GetAt(0).Lf("other:schema");
                                string tableName = records.GetAt(0).Lf("info:name");
                                // A script is skipped when, for the catalog or for the schema,
                                // both the requested value and the script's value pass the negated
                                // vO check and tA rejects the pair; if either side fails the vO
                                // check, that level does not filter.
                                if (!StringUtil.vO(catalog) && !StringUtil.vO(scriptCatalog) && !StringUtil.tA(catalog, scriptCatalog) || !StringUtil.vO(schema) && !StringUtil.vO(scriptSchema) && !StringUtil.tA(schema, scriptSchema))
                                {
                                    continue;
                                }
                                AddScriptColumns(scriptCatalog, scriptSchema, tableName, records, columns);
                                // The key map is rebuilt from the whole accumulated list after
                                // each script, so after the last script it holds a key for every
                                // script column; duplicates keep the last column put under a key.
                                if (columns.Length() > 0)
                                {
                                    columnKeys = new ConnectionProperties<string, ConnectionSettings5>();
                                    ItemEnumerator<ConnectionSettings5> columnEnumerator = columns.CreateEnumerator();
                                    try
                                    {
                                        while (columnEnumerator.MoveNext())
                                        {
                                            ConnectionSettings5 scriptColumn = columnEnumerator.Current;
                                            columnKeys.I(GetColumnKey(scriptColumn), scriptColumn);
                                        }
                                    }
                                    finally
                                    {
                                        if (columnEnumerator != null)
                                        {
                                            ((IDisposable)columnEnumerator).Dispose();
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (scriptEnumerator != null)
                            {
                                ((IDisposable)scriptEnumerator).Dispose();
                            }
                        }
                    }
                }
                else
                {
                    // Builds the file name from the table, for example table "Orders" gives
                    // "Orders.rsd", and resolves it with the same enabled script types as the
                    // listing branch.
                    SqlBuilder scriptName = new SqlBuilder();
                    scriptName.NM(table).NM(".").NM("rsd");
                    ScriptContext scripts = GetSchemaReader();
                    ScriptLocation location = scripts.ResolveScriptPath(scriptName.ToString(), scriptTypes);
                    if (location != null && !IsInternalScript(location))
                    {
                        RecordList2<AttributeCollection2> records = scripts.ExecuteScript(location);
                        if (records != null && records.Length() > 0 && !StringUtil.tX(records.GetAt(0).Lf("other:isinternal"), false))
                        {
                            scriptCatalog = records.GetAt(0).Lf("other:catalog");
                            scriptSchema = records.GetAt(0).Lf("other:schema");
                            // Unlike the listing branch, a script without its own schema takes the
                            // requested schema, so the schema filter below then cannot reject it.
                            if (StringUtil.vO(scriptSchema))
                            {
                                scriptSchema = schema;
                            }
                            // This is the same catalog and schema filter as in the listing branch,
                            // negated: only a matching script returns here.
                            if (!(!StringUtil.vO(catalog) && !StringUtil.vO(scriptCatalog) && !StringUtil.tA(catalog, scriptCatalog) || !StringUtil.vO(schema) && !StringUtil.vO(scriptSchema) && !StringUtil.tA(schema, scriptSchema)))
                            {
                                RecordList2<ConnectionSettings5> tableColumns = new RecordList2<ConnectionSettings5>();
                                AddScriptColumns(scriptCatalog, scriptSchema, table, records, tableColumns);
                                // Returns only the script's columns; the parent is not asked for
                                // this table once a script matches.
                                return tableColumns.ToArray();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the lock only when this call took it; parent lookups below run after
                // release.
                if (locked)
                {
                    GetSchemaLock().l();
                }
            }
            // The parent is queried with the original arguments, including column, which this
            // method does not use when filtering script columns.
            ConnectionSettings5[] parentColumns = null;
            if (parent != null)
            {
                parentColumns = parent.GetColumns(catalog, schema, table, column);
            }
            // Script columns come first in the result; parent columns are appended only when their
            // key, built by GetColumnKey, is not already used by a script column, so scripts
            // override the parent for the same column.
            if (columns != null && columns.Length() > 0)
            {
                if (parentColumns != null && parentColumns.Length > 0)
                {
                    foreach (ConnectionSettings5 parentColumn in parentColumns)
                    {
                        if (columnKeys == null || !columnKeys.ContainsKey(GetColumnKey(parentColumn)))
                        {
                            columns.Add(parentColumn);
                        }
                    }
                }
                return columns.ToArray();
            }
            // With no script columns, the parent's array is returned as is, or an empty array if
            // there is no parent, so callers never get null here.
            return parentColumns == null ? new ConnectionSettings5[0] : parentColumns;
        }

        /// <summary>
        /// Indexes and procedures come only from the parent and are null without one, while keys,
        /// triggers and unique keys return empty arrays instead.
        /// </summary>
        public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
        {
            if (parent != null)
            {
                return parent.GetIndexes(catalog, schema, table);
            }
            return null;
        }

        public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string name, int kind)
        {
            if (parent != null)
            {
                return parent.GetProcedures(catalog, schema, name, kind);
            }
            return null;
        }

        public override ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
        {
            if (parent != null)
            {
                return parent.GetKeys(catalog, schema, table);
            }
            return new ParameterDescriptor[0];
        }

        /// <summary>
        /// Lists procedures from ".rsb" scripts unless connectionSettings.Vi().QG() is true, and
        /// then appends every parent procedure without checking for duplicates. Each script is
        /// built and executed to find its name, hidden flag, description, StoredProcedureType and
        /// whether it has wildcard output; the entry is then placed under the requested location or
        /// repeated under each catalog and schema from GetSchemaList.
        /// </summary>
        public override SchemaEntry[] GetSequences(string catalog, string schema, string procedure)
        {
            ProcedureCollection procedures = new ProcedureCollection();
            FieldGroup[] schemas = null;
            // When Vi().QG() is true the script scan is skipped and procedures stays empty, so
            // only parent procedures are returned.
            if (!connectionSettings.Vi().QG())
            {
                ScriptContext scripts = GetSchemaReader();
                RecordList2<AttributeCollection2> allScripts = scripts.GetAllScripts();
                int scriptTypes = GetEnabledScriptTypes();
                bool useRequestedLocation = activeConnection.GetBoolSetting(ConnectionOption.ProceduresInRequestedSchema, false);
                ItemEnumerator<AttributeCollection2> scriptEnumerator = allScripts.CreateEnumerator();
                try
                {
                    while (scriptEnumerator.MoveNext())
                    {
                        AttributeCollection2 entry = scriptEnumerator.Current;
                        string fileName = entry.Lf("rsb:filename");
                        // Only file names passing the tr check against ".rsb" are treated as
                        // procedures; table scripts are ignored.
                        if (!StringUtil.tr(fileName, ".rsb", true))
                        {
                            continue;
                        }
                        ScriptLocation location = scripts.ResolveScriptPath(fileName, scriptTypes);
                        if (location == null)
                        {
                            continue;
                        }
                        ScriptRecord scriptRecord = scripts.BuildScriptSource(location);
                        ScriptDefinition definition = scriptRecord.c.m();
                        if (definition == null)
                        {
                            continue;
                        }
                        string procedureName;
                        // Embedded scripts take their name from the definition's dhu value with
                        // spaces removed (for example "Get Items" becomes "GetItems"); other
                        // sources use the file name without its extension.
                        if (ScriptContext.SearchEmbedded == location.source)
                        {
                            procedureName = definition.dhu.Replace(" ", "");
                        }
                        else
                        {
                            procedureName = GetFileBaseName(fileName);
                        }
                        // Hidden procedures are still listed here, with the flag set on the entry,
                        // unlike GetConstraints, which skips hidden procedures.
                        bool hidden = IsHidden(definition);
                        RecordList2<string> properties = new RecordList2<string>();
                        AddKeyValue(properties, "IsEvdeFenProvided", "true");
                        string procedureType = GetExtraAttribute(definition, "StoredProcedureType");
                        if (!StringUtil.vO(procedureType))
                        {
                            AddKeyValue(properties, "StoredProcedureType", procedureType);
                        }
                        // The script is executed to inspect its rows; summary rows are passed
                        // over, and the first row named "*" marks the procedure as having wildcard
                        // output and ends the scan.
                        RecordList2<AttributeCollection2> rows = scripts.ExecuteScript(location);
                        ItemEnumerator<AttributeCollection2> rowEnumerator = rows.CreateEnumerator();
                        try
                        {
                            while (rowEnumerator.MoveNext())
                            {
                                AttributeCollection2 row = rowEnumerator.Current;
                                string type = row.Lf("info:type");
                                if (type != null && StringSlicer.I(type, "summary"))
                                {
                                    continue;
                                }
                                if ("*".Equals(row.Lf("info:name")))
                                {
                                    AddKeyValue(properties, "WildcardOutput", "true");
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (rowEnumerator != null)
                            {
                                ((IDisposable)rowEnumerator).Dispose();
                            }
                        }
                        // With ProceduresInRequestedSchema and both catalog and schema given, the
                        // procedure is added under that catalog and schema. Both branches check
                        // the name against the requested procedure.
                        bool matches = procedure == null || StringUtil.tA(procedure, procedureName);
                        string description = StringUtil.vO(definition.dhy) ? null : definition.dhy;
                        if (useRequestedLocation && !StringUtil.vO(catalog) && !StringUtil.vO(schema))
                        {
                            if (matches)
                            {
                                procedures.r(new SchemaEntry(catalog, schema, procedureName, "PROCEDURE", hidden, description, properties));
                            }
                        }
                        else
                        {
                            // The schema list is fetched once per call and reused for every
                            // procedure script, since catalog and schema do not change inside the
                            // loop.
                            if (schemas == null)
                            {
                                schemas = GetSchemaList(catalog, schema);
                            }
                            foreach (FieldGroup group in schemas)
                            {
                                string groupCatalog = group.GetName();
                                string groupSchema = group.GetAlias();
                                if (matches)
                                {
                                    procedures.r(new SchemaEntry(groupCatalog, groupSchema, procedureName, "PROCEDURE", hidden, description, properties));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (scriptEnumerator != null)
                    {
                        ((IDisposable)scriptEnumerator).Dispose();
                    }
                }
                // procedures.A() is called once after all script entries are added and before H()
                // reads the list; parent procedures added afterwards are not part of that step.
                procedures.A();
            }
            // The parent's procedures are appended after the script procedures, so a name present
            // in both appears twice in the result.
            RecordList2<SchemaEntry> result = procedures.H();
            if (parent != null)
            {
                SchemaEntry[] parentProcedures = parent.GetSequences(catalog, schema, procedure);
                if (parentProcedures != null)
                {
                    foreach (SchemaEntry parentProcedure in parentProcedures)
                    {
                        result.Add(parentProcedure);
                    }
                }
            }
            return result.ToTypedArray(typeof(SchemaEntry));
        }

        /// <summary>
        /// Returns parameter and result columns for procedures. A procedure accepted by
        /// DataTypeNames.s is first looked up as an embedded "&lt;name&gt;.rsb" and returned at
        /// once if found; otherwise a null procedure gathers columns from every visible ".rsb"
        /// script and a named one reads "&lt;name&gt;.rsb" from the enabled sources. The parent's
        /// columns are appended without duplicate checks when scripts produced any, and returned
        /// alone otherwise.
        /// </summary>
        public override ColumnInfo2[] GetConstraints(string catalog, string schema, string procedure)
        {
            RecordList2<AttributeCollection2> records = null;
            RecordList2<ColumnInfo2> columns = new RecordList2<ColumnInfo2>();
            ScriptContext scripts = GetSchemaReader();
            SqlBuilder scriptName;
            ScriptLocation location;
            // This embedded lookup ignores the EnabledScriptTypes and MetadataSources options,
            // because it searches SearchEmbedded directly.
            if (DataTypeNames.s(procedure))
            {
                scriptName = new SqlBuilder();
                scriptName.NM(procedure).NM(".").NM("rsb");
                location = scripts.ResolveScriptPath(scriptName.ToString(), ScriptContext.SearchEmbedded);
                if (location != null)
                {
                    records = scripts.ExecuteScript(location);
                    if (records != null)
                    {
                        AddProcedureColumns(catalog, schema, procedure, records, columns);
                        return columns.ToTypedArray(typeof(ColumnInfo2));
                    }
                }
            }
            // Reached when the embedded lookup is skipped, finds no script, or the script returns
            // null rows.
            int scriptTypes = GetEnabledScriptTypes();
            if (procedure == null)
            {
                RecordList2<AttributeCollection2> allScripts = scripts.GetAllScripts();
                ItemEnumerator<AttributeCollection2> scriptEnumerator = allScripts.CreateEnumerator();
                try
                {
                    while (scriptEnumerator.MoveNext())
                    {
                        AttributeCollection2 entry = scriptEnumerator.Current;
                        string fileName = entry.Lf("rsb:filename");
                        // Only procedure scripts are read; table scripts are skipped.
                        if (!StringUtil.tr(fileName, ".rsb", true))
                        {
                            continue;
                        }
                        location = scripts.ResolveScriptPath(fileName, scriptTypes);
                        if (location == null)
                        {
                            continue;
                        }
                        ScriptRecord scriptRecord = scripts.BuildScriptSource(location);
                        ScriptDefinition definition = scriptRecord.c.m();
                        // A null definition gives an empty name, and the IsHidden check below is
                        // skipped for it, since that check reads the definition.
                        string procedureName = definition != null ? definition.dhu : "";
                        if (ScriptContext.SearchEmbedded == location.source)
                        {
                            procedureName = procedureName.Replace(" ", "");
                        }
                        else
                        {
                            procedureName = GetFileBaseName(fileName);
                        }
                        // Hidden procedures contribute no columns when listing all procedures.
                        if (definition != null && IsHidden(definition))
                        {
                            continue;
                        }
                        records = scripts.ExecuteScript(location);
                        // GetSchemaList is called again for each script, and the same rows are
                        // added once per returned catalog and schema, so two schemas give two
                        // copies of every column with different locations.
                        FieldGroup[] schemas = GetSchemaList(catalog, schema);
                        if (records != null)
                        {
                            foreach (FieldGroup group in schemas)
                            {
                                string groupCatalog = group.GetName();
                                string groupSchema = group.GetAlias();
                                AddProcedureColumns(groupCatalog, groupSchema, procedureName, records, columns);
                            }
                        }
                    }
                }
                finally
                {
                    if (scriptEnumerator != null)
                    {
                        ((IDisposable)scriptEnumerator).Dispose();
                    }
                }
            }
            else
            {
                // A named procedure resolves "<name>.rsb" with the enabled script types; for
                // example "GetItems" becomes "GetItems.rsb".
                scriptName = new SqlBuilder();
                scriptName.NM(procedure).NM(".").NM("rsb");
                location = scripts.ResolveScriptPath(scriptName.ToString(), scriptTypes);
                if (location != null)
                {
                    records = scripts.ExecuteScript(location);
                    if (records != null)
                    {
                        AddProcedureColumns(catalog, schema, procedure, records, columns);
                        // A named script that executes returns only its own columns; the parent is
                        // not asked.
                        return columns.ToArray();
                    }
                }
            }
            ColumnInfo2[] parentColumns = null;
            if (parent != null)
            {
                parentColumns = parent.GetConstraints(catalog, schema, procedure);
            }
            // Parent columns are appended after script columns without any key check.
            if (columns != null && columns.Length() > 0)
            {
                if (parentColumns != null && parentColumns.Length > 0)
                {
                    foreach (ColumnInfo2 parentColumn in parentColumns)
                    {
                        columns.Add(parentColumn);
                    }
                }
                return columns.ToTypedArray(typeof(ColumnInfo2));
            }
            return parentColumns == null ? new ColumnInfo2[0] : parentColumns;
        }

        public override SchemaEntry[] GetTriggers(string catalog, string schema, string table)
        {
            if (parent != null)
            {
                return parent.GetTriggers(catalog, schema, table);
            }
            return new SchemaEntry[0];
        }

        public override ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table)
        {
            if (parent != null)
            {
                return parent.GetUniqueKeys(catalog, schema, table);
            }
            return new ColumnInfo2[0];
        }

        /// <summary>
        /// Builds a command for a statement from its script: parameters are bound unless
        /// SchemaFlags.U(flags) holds or AllowUserVariables is set; then script info is found,
        /// checked against the statement, and turned into headers for CreateDbCommand. A table
        /// script without methods only copies its set: attributes into the statement's properties
        /// and falls through to the parent. Without a usable script and without a parent, the
        /// errors at the end are thrown.
        /// </summary>
        public override ResultSet CreateTable(EvdeFenStatement statement, TypedValueList values, int flags)
        {
            NamedItem item = statement.GetOptions();
            ParsedStatement parsed = item.GetTarget();
            if (!SchemaFlags.U(flags) && !activeConnection.GetBoolValue("AllowUserVariables", false))
            {
                ConnectionHelper.BindParameters(parsed, values, activeConnection.GetTypeInfo());
            }
            // Script info is cached under "@scriptinfo" in the statement's property map, so later
            // calls such as Translate reuse it instead of resolving the script again.
            AttributeCollection2 scriptInfo = GetScriptInfo(item);
            if (scriptInfo != null)
            {
                int methods = GetHttpMethods(scriptInfo);
                ValidateUpdate(parsed, methods);
                string scriptType = scriptInfo.Lf("info:scripttype");
                bool useScript = true;
                // A table script with no rsb:methods is not run as a command: its set: attributes
                // are copied into the item's properties, and any exception during the copy is
                // swallowed so the copy simply stops at that point.
                if (StringUtil.tA("rsd", scriptType) && StringUtil.vO(scriptInfo.Lf("rsb:methods")))
                {
                    try
                    {
                        ConnectionProperties<string, object> properties = item.GetProperties();
                        foreach (string key in scriptInfo.LZ("set:*"))
                        {
                            string name = key;
                            // The prefix up to the first colon is cut off, so "set:limit" is
                            // stored as "limit"; a key without a colon is stored whole.
                            int colon = key.IndexOf(":");
                            if (colon != -1)
                            {
                                name = StringSlicer.j(key, colon + 1);
                            }
                            int count = scriptInfo.LS(key);
                            object value;
                            // A key with several values is stored as a string array, for example
                            // three values become a string[3]; a single value is stored as a
                            // string.
                            if (count > 1)
                            {
                                string[] items = new string[count];
                                for (int index = 0; index < count; index++)
                                {
                                    items[index] = scriptInfo.Xi(key, index);
                                }
                                value = items;
                            }
                            else
                            {
                                value = scriptInfo.Lf(key);
                            }
                            properties.I(name, value);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Setting useScript to false sends the statement on to the parent, or to the
                    // error checks below when there is no parent.
                    useScript = false;
                }
                if (useScript)
                {
                    CookieJar headers;
                    // When a native query is allowed for this item but ShouldUseNativeQuery says
                    // not to use it, the command gets an empty header collection instead of
                    // parameters.
                    if (ConnectionHelper.IsNativeQueryAllowed(activeConnection, item) && !ConnectionHelper.ShouldUseNativeQuery(item, activeConnection))
                    {
                        headers = new CookieJar();
                    }
                    else if (item.GetIndex() == 4 || parsed.IsFatal())
                    {
                        ParameterCollection parameters = null;
                        QueryHandleBase handle = statement as QueryHandleBase;
                        if (handle != null)
                        {
                            DataStatement owner = handle.GetOwner();
                            StoredProcedureStatement procedureStatement = owner as StoredProcedureStatement;
                            if (procedureStatement != null)
                            {
                                parameters = procedureStatement.GetExecParameters();
                            }
                        }
                        headers = BuildParameters(item, values, parameters);
                    }
                    else
                    {
                        // Both branches create the same builder; they differ only in whether
                        // F(true) is called, which happens when RawParameterValues is off.
                        bSb builder;
                        if (activeConnection.GetBoolSetting(ConnectionOption.RawParameterValues, false))
                        {
                            builder = new bSb(activeConnection);
                        }
                        else
                        {
                            builder = new bSb(activeConnection);
                            builder.F(true);
                        }
                        headers = builder.I(item, values);
                    }
                    // The script's own file name recorded in info:scriptname selects the script
                    // the command runs.
                    return base.CreateDbCommand(statement, item, values, flags, scriptInfo.Lf("info:scriptname"), headers);
                }
            }
            // Reached when no script info was found or the script was a table script without
            // methods.
            if (parent != null)
            {
                return parent.CreateTable(statement, values, flags);
            }
            // ValidateStoredProcedureParameters is read from the connection setting, using the
            // connection value of the same name as the default; only when it is on and the item
            // should use a native query is an invalid procedure reported.
            if (ConnectionHelper.ShouldUseNativeQuery(item, activeConnection) && activeConnection.GetBoolSetting(ConnectionOption.ValidateStoredProcedureParameters, activeConnection.GetBoolValue("ValidateStoredProcedureParameters", false)))
            {
                int index = item.GetIndex();
                string procedureName = GetProcedureName(item, index);
                throw new DetailedException("CoreException", StringUtil.ro("<{0}> is not a valid stored procedure.", procedureName));
            }
            // Without script info and without a parent, a missing name gives "The table is
            // invalid." and a present one gives "<name> is not a valid table."
            if (scriptInfo == null)
            {
                string tableName = GetProcedureName(item, item.GetIndex());
                if (StringUtil.vO(tableName))
                {
                    throw new DetailedException("CoreException", "The table is invalid.");
                }
                throw new DetailedException("CoreException", StringUtil.ro("<{0}> is not a valid table.", tableName));
            }
            // Null is returned only when script info existed but was not used and no parent
            // exists.
            return null;
        }

        public override void Open()
        {
            if (parent != null)
            {
                parent.Open();
            }
        }

        public override void Initialize()
        {
            if (parent != null)
            {
                parent.Initialize();
            }
        }

        public override void Close()
        {
            if (parent != null)
            {
                parent.Close();
            }
        }

        /// <summary>
        /// Statements whose script info marks other:ispseudotable as true get an unsupported plan;
        /// everything else is handed to the connection's result set factory.
        /// </summary>
        public ICursorState Translate(EvdeFenStatement statement)
        {
            AttributeCollection2 scriptInfo = GetScriptInfo(statement.GetOptions());
            if (scriptInfo != null && StringUtil.tX(scriptInfo.Lf("other:ispseudotable"), false))
            {
                return new TranslationResult(PlanKind.Unsupported);
            }
            ICursorFactory factory = activeConnection.GetResultSetFactory();
            // Like TranslateRequest, a missing factory gives an unsupported plan.
            return factory != null ? factory.Translate(statement) : new TranslationResult(PlanKind.Unsupported);
        }

        /// <summary>
        /// The factory is looked up on each call rather than cached, so a factory set on the
        /// connection later is picked up.
        /// </summary>
        public ICursorState TranslateRequest(NamedItem item)
        {
            ICursorFactory factory = activeConnection.GetResultSetFactory();
            ICursorState state = factory != null ? factory.TranslateRequest(item) : new TranslationResult(PlanKind.Unsupported);
            return state;
        }

        /// <summary>
        /// Resolution and route switching are answered only by a parent that implements
        /// IDictionaryStore; otherwise lookups return null and SwitchRoute does nothing.
        /// </summary>
        public ResultSet ResolvePrimary(string name)
        {
            IDictionaryStore store = parent as IDictionaryStore;
            if (store != null)
            {
                return store.ResolvePrimary(name);
            }
            return null;
        }

        public ResultSet ResolveSecondary(string name)
        {
            IDictionaryStore store = parent as IDictionaryStore;
            if (store != null)
            {
                return store.ResolveSecondary(name);
            }
            return null;
        }

        public void SwitchRoute(string name)
        {
            IDictionaryStore store = parent as IDictionaryStore;
            if (store != null)
            {
                store.SwitchRoute(name);
            }
        }

        /// <summary>
        /// The item-change notifications are accepted and ignored; only OnStarted has an effect.
        /// </summary>
        public void OnItemAdded(ColumnKey table)
        {
        }

        public void OnItemsChanged(QualifiedName name, ConnectionSettings5[] columns)
        {
        }

        /// <summary>
        /// Runs the embedded "ClearCache.rsb" script, if one exists, with empty headers and a fresh
        /// tracker; when no such script exists, starting does nothing.
        /// </summary>
        public void OnStarted()
        {
            ScriptContext scripts = GetSchemaReader();
            ScriptLocation location = scripts.ResolveScriptPath("ClearCache.rsb", ScriptContext.SearchEmbedded);
            if (location != null)
            {
                CookieJar headers = new CookieJar();
                ChangeTracker tracker = new ChangeTracker();
                RequestContext context = scripts.BuildCommand(ExecutionRequest.Create("ClearCache", headers), tracker);
                scripts.RunScript(context, location);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnItemRemoved(QualifiedName name)
        {
        }

        /// <summary>
        /// Always null here, so GetScriptInfo uses GetProcedureName; a subclass can return a name
        /// derived from the parsed node to choose a different script.
        /// </summary>
        protected internal virtual string GetQualifier(QualifiedName name)
        {
            return null;
        }

        /// <summary>
        /// Tests the raw script text for the exact substring other:isinternal="true", so a script
        /// whose text has only a different spelling of that marker is not caught here.
        /// </summary>
        private bool IsInternalScript(ScriptLocation location)
        {
            if (StringUtil.vO(location.content))
            {
                return false;
            }
            return location.content.Contains("other:isinternal=\"true\"");
        }

        /// <summary>
        /// Returns cached info from the item's properties when present. Otherwise it builds the
        /// script name: index 1 on a statement for which IsFatal() is false means a table script,
        /// so "Orders" becomes "Orders.rsd", and anything else becomes "Orders.rsb". Table scripts
        /// get info from CreateScriptInfo, procedure scripts an empty collection; either is stamped
        /// with info:scriptname and info:scripttype and cached. A script that is not found is not
        /// cached, so the next call resolves it again.
        /// </summary>
        private AttributeCollection2 GetScriptInfo(NamedItem item)
        {
            AttributeCollection2 scriptInfo = null;
            ConnectionProperties<string, object> properties = item.GetProperties();
            if (properties != null && properties.ContainsKey("@scriptinfo"))
            {
                return (AttributeCollection2)properties.j("@scriptinfo");
            }
            ParsedStatement parsed = item.GetTarget();
            int index = item.GetIndex();
            string qualifier = null;
            if (parsed.GetNode() != null)
            {
                qualifier = GetQualifier(parsed.GetNode().GX());
            }
            // A non-null qualifier replaces the procedure name entirely, so subclasses overriding
            // GetQualifier control which script file is looked up.
            string name = qualifier == null ? GetProcedureName(item, index) : qualifier;
            bool isTable = index == 1 && !parsed.IsFatal();
            string scriptName = name + "." + (isTable ? "rsd" : "rsb");
            ScriptContext scripts = GetSchemaReader();
            ScriptLocation location = scripts.ResolveScriptPath(scriptName, GetEnabledScriptTypes());
            if (location != null)
            {
                if (isTable)
                {
                    ScriptRecord scriptRecord = scripts.BuildScriptSource(location);
                    if (scriptRecord != null)
                    {
                        scriptInfo = CreateScriptInfo(scriptRecord);
                    }
                }
                else
                {
                    // Procedure scripts are not parsed here; the info only carries the name and
                    // type stamped below, so CreateTable always treats them as runnable.
                    scriptInfo = ReaderFactory.Create();
                }
            }
            if (scriptInfo != null)
            {
                // The stamps are written even when the cached info came from CreateScriptInfo, so
                // info:scriptname and info:scripttype are always present on cached info.
                scriptInfo.XP("info:scriptname", scriptName);
                scriptInfo.XP("info:scripttype", isTable ? "rsd" : "rsb");
                if (properties == null)
                {
                    properties = new ConnectionProperties<string, object>();
                    // A new property map is attached to the item when it had none, so the cache
                    // entry survives for later calls on the same item.
                    item.SetProperties(properties);
                }
                properties.I("@scriptinfo", scriptInfo);
            }
            return scriptInfo;
        }

        /// <summary>
        /// Turns the rows of one executed table script into column metadata appended to columns. A
        /// summary row sets the version; OUTPUT and DATA rows become columns, INPUT rows become
        /// pseudo-columns, and any other type is ignored. Each column's type, size, precision and
        /// scale come from the connection's type factory, and its properties collect flags and
        /// extra info: and other: attributes.
        /// </summary>
        private void AddScriptColumns(string catalog, string schema, string table, RecordList2<AttributeCollection2> records, RecordList2<ConnectionSettings5> columns)
        {
            int ordinal = 0;
            // The version stays -1 until a summary row is seen; rows before it use
            // ResolveDescriptorByValues, and rows after a summary with version 20 or more use
            // ResolveDescriptorFromObjects.
            int version = -1;
            bool normalizeSchema = activeConnection.GetBoolValue("Normalizeschema", false);
            TypeDescriptorFactory typeFactory = activeConnection.wk();
            for (int index = 0; index < records.Length(); index++)
            {
                string isArray = "false";
                AttributeCollection2 record = records.GetAt(index);
                bool isPseudoColumn = false;
                // info:type is upper-cased for comparison, so "output", "Output" and "OUTPUT" are
                // treated alike.
                string type = record.Lf("info:type").ToUpper();
                if (type.Equals("SUMMARY"))
                {
                    // The version is read from the first row, not the current summary row; an
                    // unparsable value gives -1 through the tk default.
                    version = StringUtil.tk(records.GetAt(0).Lf("other:version"), -1);
                    continue;
                }
                if (!(type.Equals("OUTPUT") || type.Equals("DATA")))
                {
                    if (!type.Equals("INPUT"))
                    {
                        continue;
                    }
                    isPseudoColumn = true;
                }
                string name = record.Lf("info:name");
                // Rows whose name is accepted by StringSlicer.I against "rows@next" are skipped,
                // so they never become columns.
                if (StringSlicer.I(name, "rows@next"))
                {
                    continue;
                }
                // A trailing "#" marks an array column and is removed, for example "tags#" becomes
                // column "tags" with IsArray "true".
                if (name.EndsWith("#"))
                {
                    name = StringSlicer.g(name, 0, name.Length - 1);
                    isArray = "true";
                }
                string dataType = record.Lf("info:datatype");
                if (StringUtil.vO(dataType))
                {
                    dataType = "string";
                }
                string references = record.Lf("info:references");
                bool hasReferences = !StringUtil.vO(references);
                bool isKey = StringUtil.tX(record.Lf("info:iskey"), false);
                bool isReadOnly = StringUtil.tX(record.Lf("info:isreadonly"), false);
                // Nullability defaults to the opposite of the key flag, so a key column without
                // info:isnullable is not nullable and a non-key column is.
                bool isNullable = StringUtil.tX(record.Lf("info:isnullable"), !isKey);
                bool isGenerated = StringUtil.tX(record.Lf("info:isdbgenerated"), false);
                string description = record.Lf("info:description");
                if (description == null || description.Length <= 0)
                {
                    description = name;
                }
                // FilterIgnoredType supplies the mapped type; a null result means the declared
                // type is not used as is, and the column is then exposed as a string.
                string mappedType = base.FilterIgnoredType(dataType);
                string columnSizeText = record.Lf("info:columnsize");
                // A "longvarchar" column always gets defaultLongVarCharSize; otherwise a missing
                // info:columnsize gives -1, and an unparsable one gives -1 through the tk default.
                int columnSize = StringUtil.tA("longvarchar", dataType) ? defaultLongVarCharSize : columnSizeText == null ? -1 : StringUtil.tk(columnSizeText, -1);
                ColumnDescriptor2 descriptor;
                int typeCode, size, precision, scale;
                // For an ignored type, the descriptor is resolved from the declared type only to
                // size the column through CreateDescriptor; the column itself becomes "string"
                // with type code 16 and zero precision and scale.
                if (mappedType == null)
                {
                    typeCode = DataTypeNames.K(dataType);
                    try
                    {
                        // Both descriptor calls pass isKey || hasReferences, so key columns and
                        // columns with references are sized by the same rule.
                        if (version >= 20)
                        {
                            descriptor = typeFactory.ResolveDescriptorFromObjects(typeCode, columnSize, record.Lf("info:precision"), record.Lf("info:scale"), isKey || hasReferences);
                        }
                        else
                        {
                            descriptor = typeFactory.ResolveDescriptorByValues(typeCode, columnSize, record.Lf("info:precision"), record.Lf("info:scale"), isKey || hasReferences);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new DetailedException("DataTypeDescriptor", StringUtil.xB(ex), ex);
                    }
                    size = typeFactory.CreateDescriptor(typeCode, descriptor.t, isKey || hasReferences);
                    precision = 0;
                    scale = 0;
                    mappedType = "string";
                    typeCode = 16;
                }
                else
                {
                    typeCode = DataTypeNames.K(mappedType);
                    try
                    {
                        if (version >= 20)
                        {
                            descriptor = typeFactory.ResolveDescriptorFromObjects(typeCode, columnSize, record.Lf("info:precision"), record.Lf("info:scale"), isKey || hasReferences);
                        }
                        else
                        {
                            descriptor = typeFactory.ResolveDescriptorByValues(typeCode, columnSize, record.Lf("info:precision"), record.Lf("info:scale"), isKey || hasReferences);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new DetailedException("DataTypeDescriptor", StringUtil.xB(ex), ex);
                    }
                    size = descriptor.t;
                    precision = descriptor.U;
                    scale = descriptor.r;
                }
                // With Normalizeschema on, rows whose info:normalized is set and not accepted by
                // tX as true are dropped; this happens after type resolution, so a bad type still
                // throws for such a row.
                if (normalizeSchema)
                {
                    string normalized = record.Lf("info:normalized");
                    if (!StringUtil.vO(normalized) && !StringUtil.tX(normalized, true))
                    {
                        continue;
                    }
                }
                // Column names are upper-cased when activeConnection.aa() is true, after the "#"
                // suffix has been removed.
                if (activeConnection.aa())
                {
                    name = name.ToUpper();
                }
                RecordList2<string> properties = new RecordList2<string>();
                AddKeyValue(properties, "IsArray", isArray);
                AddKeyValue(properties, "info:type", type);
                if (isPseudoColumn)
                {
                    AddKeyValue(properties, "IsPseudoColumn", "true");
                }
                string other = record.Lf("info:other");
                if (other != null)
                {
                    AddKeyValue(properties, "other", other);
                }
                string alias = record.Lf("info:alias");
                if (alias != null)
                {
                    AddKeyValue(properties, "alias", alias);
                }
                string required = record.Lf("info:required");
                if (required != null)
                {
                    AddKeyValue(properties, "required", required);
                }
                // Must run before IsStandardAttribute, which reads the array without a null check.
                EnsureStandardAttributes();
                // info: attributes outside the standard list are copied into properties;
                // info:other, info:alias and info:required are not in that list, so they appear
                // both under their short keys and under their full names.
                foreach (string attribute in record.LZ("info:*"))
                {
                    if (IsStandardAttribute(attribute))
                    {
                        continue;
                    }
                    int count = record.LS(attribute);
                    string value;
                    // Repeated attributes are joined with commas in value order, for example
                    // values "a" and "b" become "a,b".
                    if (count > 1)
                    {
                        SqlBuilder builder = new SqlBuilder();
                        for (int valueIndex = 0; valueIndex < count; valueIndex++)
                        {
                            if (builder.I() > 0)
                            {
                                builder.NM(",");
                            }
                            builder.NM(record.Xi(attribute, valueIndex));
                        }
                        value = builder.ToString();
                    }
                    else
                    {
                        value = record.Lf(attribute);
                    }
                    AddKeyValue(properties, attribute, value);
                }
                foreach (string attribute in record.LZ("other:*"))
                {
                    AddKeyValue(properties, attribute, record.Lf(attribute));
                }
                // These assign the parameters, so the first row that fills a missing catalog or
                // schema from the connection's server or database name fixes that value for every
                // later row.
                if (StringUtil.vO(catalog))
                {
                    catalog = activeConnection.GetServerName();
                }
                if (StringUtil.vO(schema))
                {
                    schema = activeConnection.GetDatabaseName();
                }
                int sqlType = DataTypeNames.x(mappedType);
                bool isReadOnlyKey = isKey && isReadOnly;
                // The ordinal counts only rows that become columns, so skipped rows leave no gaps;
                // a column is marked as a read-only key only when it is both key and read-only.
                columns.Add(new ConnectionSettings5(ordinal++, catalog, schema, table, name, typeCode, sqlType, size, precision, scale, isGenerated, isReadOnlyKey, false, isNullable, isReadOnly, isKey, false, description, references, properties));
            }
        }

        private string GetFileBaseName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Reads the definition's extra attributes; if tA matches more than one key to "IsHidden",
        /// the last one visited decides.
        /// </summary>
        private bool IsHidden(ScriptDefinition definition)
        {
            bool hidden = false;
            if (definition.dif != null && definition.dif.d() > 0)
            {
                ConnectionStringEnumerator keys = definition.dif.W();
                while (keys.ie())
                {
                    string key = (string)keys.ib();
                    string value = (string)definition.dif.Y(key);
                    if (StringUtil.tA("IsHidden", key))
                    {
                        hidden = StringUtil.tX(value, false);
                    }
                }
            }
            return hidden;
        }

        /// <summary>
        /// Returns the value of the first key tA matches to name, or null when there are no extra
        /// attributes or none match.
        /// </summary>
        private string GetExtraAttribute(ScriptDefinition definition, string name)
        {
            if (definition.dif != null && definition.dif.d() > 0)
            {
                ConnectionStringEnumerator keys = definition.dif.W();
                while (keys.ie())
                {
                    string key = (string)keys.ib();
                    if (StringUtil.tA(name, key))
                    {
                        return (string)definition.dif.Y(key);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the rows of an executed procedure script into parameter and result columns. A
        /// summary row renames the procedure from its info:title passed through ty; rows named "*"
        /// are skipped; "#" suffixes mark arrays. Input rows become "IN", and other rows take
        /// other:paramType or "RESULT_COLUMN". Catalog and schema fall back to the server and
        /// database names unless multiple catalogs or schemas are enabled.
        /// </summary>
        private void AddProcedureColumns(string catalog, string schema, string procedure, RecordList2<AttributeCollection2> records, RecordList2<ColumnInfo2> columns)
        {
            string procedureName = procedure;
            int ordinal = 0;
            ItemEnumerator<AttributeCollection2> rowEnumerator = records.CreateEnumerator();
            try
            {
                while (rowEnumerator.MoveNext())
                {
                    AttributeCollection2 row = rowEnumerator.Current;
                    string type = row.Lf("info:type");
                    if (type != null && StringSlicer.I(type, "summary"))
                    {
                        // The summary row only renames; rows before it use the passed procedure
                        // name and rows after it the title-based one.
                        procedureName = StringUtil.ty(row.Lf("info:title"), " ", "");
                        continue;
                    }
                    string name = row.Lf("info:name");
                    string dataType = row.Lf("info:datatype");
                    string description = row.Lf("info:description");
                    string isArray = "false";
                    bool isNullable = StringUtil.tX(row.Lf("info:isnullable"), true);
                    bool isRequired = StringUtil.tX(row.Lf("info:required"), false);
                    // Rows named "*" only mark wildcard output, which GetSequences records, and
                    // are not columns.
                    if (name.Equals("*"))
                    {
                        continue;
                    }
                    if (name.EndsWith("#"))
                    {
                        name = StringSlicer.g(name, 0, name.Length - 1);
                        isArray = "true";
                    }
                    string columnSize = row.Lf("info:columnsize");
                    // A missing or empty info:columnsize is reported as "2000".
                    if (columnSize == null || columnSize.Length <= 0)
                    {
                        columnSize = "2000";
                    }
                    // Types are upper-cased, so "input" and "INPUT" are compared the same way.
                    string columnType = type == null ? null : type.ToUpper();
                    if (StringSlicer.I(columnType, "input"))
                    {
                        columnType = "IN";
                    }
                    else
                    {
                        string parameterType = row.Lf("other:paramType");
                        columnType = StringUtil.vO(parameterType) ? "RESULT_COLUMN" : parameterType;
                    }
                    RecordList2<string> properties = new RecordList2<string>();
                    AddKeyValue(properties, "IsArray", isArray);
                    AddKeyValue(properties, "IsEvdeFenProvided", "true");
                    string streamInput = row.Lf("info:streaminput");
                    if (!StringUtil.vO(streamInput))
                    {
                        AddKeyValue(properties, "StreamInput", streamInput);
                    }
                    string streamOutput = row.Lf("info:streamoutput");
                    if (!StringUtil.vO(streamOutput))
                    {
                        AddKeyValue(properties, "StreamOutput", streamOutput);
                    }
                    if (StringUtil.tA("output", type))
                    {
                        AddKeyValue(properties, "IsResultOutput", "true");
                    }
                    // LS gives the count of info:value entries; the values are read from
                    // info:value#1 to info:value#n and joined with commas, for example a count of
                    // 3 gives "v1,v2,v3".
                    int valueCount = row.LS("info:value");
                    if (valueCount > 0)
                    {
                        SqlBuilder values = new SqlBuilder();
                        values.W(0);
                        for (int valueIndex = 1; valueIndex <= valueCount; valueIndex++)
                        {
                            if (valueIndex > 1)
                            {
                                values.NM(",");
                            }
                            values.NM(row.Lf("info:value#" + valueIndex));
                        }
                        AddKeyValue(properties, "values", values.ToString());
                    }
                    string defaultValue = row.Lf("info:default");
                    if (defaultValue != null)
                    {
                        AddKeyValue(properties, "default", defaultValue);
                    }
                    foreach (string attribute in row.LZ("other:*"))
                    {
                        AddKeyValue(properties, attribute, row.Lf(attribute));
                    }
                    // The catalog is replaced by the server name unless it passes the negated vO
                    // check and MultipleCatalogs is on; the schema rule below uses the database
                    // name and MultipleSchemas in the same way.
                    if (StringUtil.vO(catalog) || !activeConnection.GetBoolSetting(ConnectionOption.MultipleCatalogs, false))
                    {
                        catalog = activeConnection.GetServerName();
                    }
                    if (StringUtil.vO(schema) || !activeConnection.GetBoolSetting(ConnectionOption.MultipleSchemas, false))
                    {
                        schema = activeConnection.GetDatabaseName();
                    }
                    columns.Add(DataTypeNames.t(catalog, schema, procedureName, name, columnType, isNullable, isRequired, dataType, columnSize, null, description, ordinal++, properties));
                }
            }
            finally
            {
                if (rowEnumerator != null)
                {
                    ((IDisposable)rowEnumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Lists tables from file-based ".rsd" scripts, then from built-in definitions when
        /// embedded scripts are enabled, then from the parent. The tableKeys map, keyed by
        /// GetTableKey, keeps the first source to produce a name, so scripts override built-ins and
        /// both override the parent. Each script's catalog and schema come from its own attributes,
        /// then from the request when useRequestedCatalog or useRequestedSchema allows it, then
        /// from the connection defaults, before the request filters apply.
        /// </summary>
        private ColumnKey[] GetScriptTables(string catalog, string schema, string table, string[] types)
        {
            ScriptContext scripts = GetSchemaReader();
            int scriptTypes = GetEnabledScriptTypes();
            // The embedded flag is cleared for the script listing, because built-in tables are
            // added separately by GetBuiltInTables.
            int fileScriptTypes = scriptTypes & ~ScriptContext.SearchEmbedded;
            RecordList2<AttributeCollection2> scriptList = scripts.ListScripts(fileScriptTypes);
            ConnectionProperties<string, ColumnKey> tableKeys = new ConnectionProperties<string, ColumnKey>();
            TableCatalog tables = new TableCatalog();
            ItemEnumerator<AttributeCollection2> scriptEnumerator = scriptList.CreateEnumerator();
            try
            {
                while (scriptEnumerator.MoveNext())
                {
                    AttributeCollection2 entry = scriptEnumerator.Current;
                    string fileName = entry.Lf("rsb:filename");
                    if (!StringUtil.tr(fileName, ".rsd", true))
                    {
                        continue;
                    }
                    // Internal scripts are dropped by their text before the definition is built.
                    ScriptLocation location = scripts.ResolveScriptPath(fileName, fileScriptTypes);
                    if (location == null || IsInternalScript(location))
                    {
                        continue;
                    }
                    ScriptRecord scriptRecord = scripts.BuildScriptSource(location);
                    ScriptDefinition definition = scriptRecord.c.m();
                    if (definition == null)
                    {
                        continue;
                    }
                    string tableName;
                    if (ScriptContext.SearchEmbedded == location.source)
                    {
                        tableName = definition.dhu.Replace(" ", "");
                    }
                    else
                    {
                        tableName = GetFileBaseName(fileName);
                    }
                    bool hidden = false;
                    RecordList2<string> properties = new RecordList2<string>();
                    string scriptCatalog = null;
                    string scriptSchema = null;
                    string tableType = null;
                    if (definition.dif != null && definition.dif.d() > 0)
                    {
                        // A definition with an "isinternal" extra key is skipped whatever its
                        // value is.
                        if (definition.dif.ContainsKey("isinternal"))
                        {
                            continue;
                        }
                        ConnectionStringEnumerator keys = definition.dif.W();
                        while (keys.ie())
                        {
                            string attribute = (string)keys.ib();
                            string value = (string)definition.dif.Y(attribute);
                            if (StringUtil.tA("IsHidden", attribute))
                            {
                                hidden = StringUtil.tX(value, false);
                            }
                            else if (StringUtil.tA("catalog", attribute))
                            {
                                scriptCatalog = value;
                            }
                            else if (StringUtil.tA("schema", attribute))
                            {
                                scriptSchema = value;
                            }
                            else if (StringUtil.tA("tabletype", attribute))
                            {
                                tableType = value;
                            }
                            else
                            {
                                // Extra attributes that are not special-cased are kept with an
                                // "other:" prefix, for example "pagesize" becomes
                                // "other:pagesize".
                                AddKeyValue(properties, "other:" + attribute, value);
                            }
                        }
                    }
                    // Only scripts found through SearchScriptTable record their path under
                    // "Location".
                    if (location.source == ScriptContext.SearchScriptTable)
                    {
                        AddKeyValue(properties, "Location", location.path);
                    }
                    // Without a tabletype attribute, GetTableType derives the type from the
                    // script's methods, and a script whose methods lack GET makes it throw for the
                    // whole listing.
                    if (StringUtil.vO(tableType))
                    {
                        tableType = GetTableType(definition.b);
                    }
                    if (types != null && !StringUtil.tm(types, tableType))
                    {
                        continue;
                    }
                    if (!(table == null || StringUtil.tA(table, tableName)))
                    {
                        continue;
                    }
                    string remarks = StringUtil.vO(definition.e) ? null : definition.e;
                    string description = StringUtil.vO(definition.dhy) ? "" : definition.dhy;
                    string defaultCatalog = activeConnection.GetServerName();
                    string defaultSchema = activeConnection.GetDatabaseName();
                    string resolvedCatalog;
                    string resolvedSchema;
                    // The precedence is script value, then the requested value when
                    // useRequestedCatalog is set, then the server name; schemas follow the same
                    // order with useRequestedSchema and the database name.
                    if (!StringUtil.vO(scriptCatalog))
                    {
                        resolvedCatalog = scriptCatalog;
                    }
                    else if (useRequestedCatalog && !StringUtil.vO(catalog))
                    {
                        resolvedCatalog = catalog;
                    }
                    else
                    {
                        resolvedCatalog = defaultCatalog;
                    }
                    if (!StringUtil.vO(scriptSchema))
                    {
                        resolvedSchema = scriptSchema;
                    }
                    else if (useRequestedSchema && !StringUtil.vO(schema))
                    {
                        resolvedSchema = schema;
                    }
                    else
                    {
                        resolvedSchema = defaultSchema;
                    }
                    // Filtering against the request happens after resolution, so a script with its
                    // own catalog is dropped when that catalog differs from the requested one.
                    if (!(StringUtil.vO(catalog) || StringUtil.tA(resolvedCatalog, catalog)))
                    {
                        continue;
                    }
                    if (!(StringUtil.vO(schema) || StringUtil.tA(resolvedSchema, schema)))
                    {
                        continue;
                    }
                    ColumnKey tableEntry = new ColumnKey(resolvedCatalog, resolvedSchema, tableName, tableType, remarks, description, hidden, properties);
                    // The key is recorded so that built-in and parent tables with the same
                    // catalog, schema and name are skipped later.
                    tableKeys.I(GetTableKey(tableEntry), tableEntry);
                    tables.r(tableEntry);
                }
            }
            finally
            {
                if (scriptEnumerator != null)
                {
                    ((IDisposable)scriptEnumerator).Dispose();
                }
            }
            // Built-in tables are added only when the enabled types include SearchEmbedded, which
            // MetadataSources "User" removes.
            if ((scriptTypes & ScriptContext.SearchEmbedded) != 0)
            {
                ColumnKey[] builtInTables = GetBuiltInTables(catalog, schema, table, types);
                if (builtInTables != null)
                {
                    foreach (ColumnKey builtInTable in builtInTables)
                    {
                        if (!tableKeys.ContainsKey(GetTableKey(builtInTable)))
                        {
                            tables.r(builtInTable);
                            tableKeys.I(GetTableKey(builtInTable), builtInTable);
                        }
                    }
                }
            }
            // tables.A() runs on the script and built-in entries before H() reads them out; parent
            // tables are appended after it.
            tables.A();
            RecordList2<ColumnKey> result = tables.H();
            // Parent tables are added in parent order, each only if its key is new, and their keys
            // are recorded so duplicate parent entries are also dropped.
            if (parent != null)
            {
                ColumnKey[] parentTables = parent.GetTables(catalog, schema, table, types);
                if (parentTables != null)
                {
                    foreach (ColumnKey parentTable in parentTables)
                    {
                        if (!tableKeys.ContainsKey(GetTableKey(parentTable)))
                        {
                            result.Add(parentTable);
                            tableKeys.I(GetTableKey(parentTable), parentTable);
                        }
                    }
                }
            }
            return result.ToTypedArray(typeof(ColumnKey));
        }

        /// <summary>
        /// Each definition from GetStorage().P() holds the table type at index 0 followed by
        /// attribute and value pairs, for example {"TABLE", "title", "Orders", "other:schema",
        /// "S1"} gives table Orders in schema S1. The pairs are read in order, an internal marker
        /// drops the definition, and then the same catalog, schema, name and type filters as for
        /// script tables apply.
        /// </summary>
        private ColumnKey[] GetBuiltInTables(string catalog, string schema, string table, string[] types)
        {
            TableCatalog tables = new TableCatalog();
            string defaultCatalog = activeConnection.GetServerName();
            string defaultSchema = activeConnection.GetDatabaseName();
            foreach (string[] definition in GetStorage().P())
            {
                string tableType = definition[0];
                string scriptCatalog = null;
                string scriptSchema = null;
                string title = null;
                string properties = "";
                string description = "";
                bool hidden = false;
                bool isInternal = false;
                RecordList2<string> extra = new RecordList2<string>();
                // The loop reads index+1 for each attribute, so the definition arrays are expected
                // to have an odd length.
                for (int index = 1; index < definition.Length; index += 2)
                {
                    string attribute = definition[index];
                    string value = definition[index + 1];
                    if (StringUtil.tA(attribute, "title"))
                    {
                        title = value;
                    }
                    else if (StringUtil.tA(attribute, "prop"))
                    {
                        properties = value;
                    }
                    else if (StringUtil.tA(attribute, "desc"))
                    {
                        description = value;
                    }
                    else if (StringUtil.tA(attribute, "description"))
                    {
                        description = value;
                    }
                    else if (StringUtil.tA(attribute, "other:catalog"))
                    {
                        scriptCatalog = value;
                    }
                    else if (StringUtil.tA(attribute, "other:schema"))
                    {
                        scriptSchema = value;
                    }
                    else if (StringUtil.tA(attribute, "other:ishidden"))
                    {
                        hidden = StringUtil.tF(value, false);
                    }
                    else if (StringUtil.tA(attribute, "other:isinternal"))
                    {
                        isInternal = StringUtil.tF(value, false);
                        break;
                    }
                    // The prefix check runs after the chain above, so other:catalog, other:schema
                    // and other:ishidden are also kept in extra when tU accepts them against
                    // "other:".
                    if (StringUtil.tU(attribute, "other:", true))
                    {
                        extra.Add(attribute);
                        extra.Add(value);
                    }
                }
                // The break on other:isinternal stops reading pairs, and the definition is then
                // skipped when tF took the value as true.
                if (isInternal)
                {
                    continue;
                }
                // The same fallback as for script tables: the requested value when
                // useRequestedCatalog or useRequestedSchema allows it, otherwise the connection
                // defaults.
                if (StringUtil.vO(scriptCatalog))
                {
                    if (useRequestedCatalog && !StringUtil.vO(catalog))
                    {
                        scriptCatalog = catalog;
                    }
                    else
                    {
                        scriptCatalog = defaultCatalog;
                    }
                }
                if (StringUtil.vO(scriptSchema))
                {
                    if (useRequestedSchema && !StringUtil.vO(schema))
                    {
                        scriptSchema = schema;
                    }
                    else
                    {
                        scriptSchema = defaultSchema;
                    }
                }
                if (!(StringUtil.vO(catalog) || StringUtil.tA(scriptCatalog, catalog)))
                {
                    continue;
                }
                if (!(StringUtil.vO(schema) || StringUtil.tA(scriptSchema, schema)))
                {
                    continue;
                }
                // Built-in tables are matched on their title, so a definition without a title only
                // survives a listing with no table filter.
                if (!(table == null || StringUtil.tA(title, table)))
                {
                    continue;
                }
                if (!(types == null || StringUtil.tm(types, tableType)))
                {
                    continue;
                }
                // The "prop" value goes into the same constructor slot that GetScriptTables fills
                // with the script's remarks.
                tables.r(new ColumnKey(scriptCatalog, scriptSchema, title, tableType, properties, description, hidden, extra));
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Joins host, database and username, each followed by a dot, then password, skipping each
        /// part that fails the negated vO check, and lower-cases the result; for example "A", "B",
        /// "C", "D" gives "a.b.c.d". Lower-casing makes script and parent columns that differ only
        /// in case collide.
        /// </summary>
        private static string GetColumnKey(ConnectionSettings5 column)
        {
            SqlBuilder builder = new SqlBuilder();
            if (!StringUtil.vO(column.GetHost()))
            {
                builder.NM(column.GetHost() + ".");
            }
            if (!StringUtil.vO(column.GetDatabase()))
            {
                builder.NM(column.GetDatabase() + ".");
            }
            if (!StringUtil.vO(column.GetUsername()))
            {
                builder.NM(column.GetUsername() + ".");
            }
            if (!StringUtil.vO(column.GetPassword()))
            {
                builder.NM(column.GetPassword());
            }
            return builder.ToString().ToLower();
        }

        /// <summary>
        /// Builds "catalog.schema.name" in lower case, skipping empty parts; the InternalTableName
        /// property, when present, replaces the visible table name, so tables renamed for display
        /// still collide on their internal name.
        /// </summary>
        private static string GetTableKey(ColumnKey table)
        {
            SqlBuilder builder = new SqlBuilder();
            if (!StringUtil.vO(table.GetCatalog()))
            {
                builder.NM(table.GetCatalog() + ".");
            }
            if (!StringUtil.vO(table.GetSchema()))
            {
                builder.NM(table.GetSchema() + ".");
            }
            string name = table.ResolveName("InternalTableName");
            if (name == null)
            {
                name = table.GetTable();
            }
            builder.NM(name);
            return builder.ToString().ToLower();
        }

        /// <summary>
        /// Maps a script's method list to a table type. No methods give "TABLE"; a single method
        /// accepted by StringSlicer.I against "GET" gives "VIEW", and any other single method
        /// throws. A list such as "GET, POST" needs GET and is a "TABLE" when POST, MERGE or DELETE
        /// appears, otherwise a "VIEW"; a list without GET throws.
        /// </summary>
        private static string GetTableType(string methods)
        {
            if (StringUtil.vO(methods))
            {
                return "TABLE";
            }
            if (!methods.Contains(","))
            {
                if (StringSlicer.I(methods, "GET"))
                {
                    return "VIEW";
                }
                throw ErrorFactory5.d("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            bool hasGet = false;
            bool hasPost = false;
            bool hasMerge = false;
            bool hasDelete = false;
            // The list is split by ti on ", " before each method is compared; methods other than
            // the four named are ignored.
            foreach (string method in StringUtil.ti(methods, true, ", "))
            {
                if (StringSlicer.I(method, "GET"))
                {
                    hasGet = true;
                }
                else if (StringSlicer.I(method, "POST"))
                {
                    hasPost = true;
                }
                else if (StringSlicer.I(method, "MERGE"))
                {
                    hasMerge = true;
                }
                else if (StringSlicer.I(method, "DELETE"))
                {
                    hasDelete = true;
                }
            }
            if (!hasGet)
            {
                throw ErrorFactory5.d("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            bool writable = hasPost || hasMerge || hasDelete;
            return writable ? "TABLE" : "VIEW";
        }

        /// <summary>
        /// Builds a bit mask of script sources: with no EnabledScriptTypes option all three sources
        /// are on; otherwise "FILE" adds SearchScriptTable, "BUILDIN" adds SearchEmbedded and
        /// "CUSTOMIZED" adds SearchFiles, and unknown names add nothing, so "FILE,CUSTOMIZED"
        /// leaves embedded scripts off.
        /// </summary>
        private int GetEnabledScriptTypes()
        {
            string enabledTypes = activeConnection.GetConnectionOption("EnabledScriptTypes");
            int scriptTypes;
            if (StringUtil.vO(enabledTypes))
            {
                scriptTypes = ScriptContext.SearchScriptTable | ScriptContext.SearchEmbedded | ScriptContext.SearchFiles;
            }
            else
            {
                string[] names = StringUtil.UX(enabledTypes, ",");
                scriptTypes = 0;
                if (StringUtil.tJ(names, "FILE") > -1)
                {
                    scriptTypes |= ScriptContext.SearchScriptTable;
                }
                if (StringUtil.tJ(names, "BUILDIN") > -1)
                {
                    scriptTypes |= ScriptContext.SearchEmbedded;
                }
                if (StringUtil.tJ(names, "CUSTOMIZED") > -1)
                {
                    scriptTypes |= ScriptContext.SearchFiles;
                }
            }
            // A MetadataSources value accepted by tA as "User" replaces the mask, so embedded
            // scripts are excluded whatever EnabledScriptTypes says.
            string metadataSources = activeConnection.GetConnectionOption("MetadataSources");
            if (StringUtil.tA(metadataSources, "User"))
            {
                scriptTypes = ScriptContext.SearchFiles | ScriptContext.SearchScriptTable;
            }
            return scriptTypes;
        }

        /// <summary>
        /// Compares the name against each standard attribute with tA and stops at the first match.
        /// </summary>
        private static bool IsStandardAttribute(string name)
        {
            for (int index = 0; index < standardAttributes.Length; index++)
            {
                if (StringUtil.tA(standardAttributes[index], name))
                {
                    return true;
                }
            }
            return false;
        }

        private static void EnsureStandardAttributes()
        {
            if (standardAttributes == null)
            {
                standardAttributes = new string[]
                {
                    "info:type",
                    "info:name",
                    "info:datatype",
                    "info:iskey",
                    "info:isreadonly",
                    "info:isnullable",
                    "info:description",
                    "info:columnsize",
                    "info:scale",
                    "info:references"
                };
            }
        }

        /// <summary>
        /// Flattens a parsed table script into an attribute collection: definition fields go to
        /// rsb:opname, rsb:methods, rsb:properties and rsb:description, extra attributes get an
        /// "other:" prefix, and each SWn node inside an SWC section whose "attr" and "value"
        /// parameters are both present becomes a "set:" entry, which CreateTable later copies into
        /// statement properties.
        /// </summary>
        private static AttributeCollection2 CreateScriptInfo(ScriptRecord scriptRecord)
        {
            AttributeCollection2 info = ReaderFactory.Create();
            ScriptDefinition definition = scriptRecord.c.m();
            if (definition != null)
            {
                info.XP("rsb:opname", definition.dhw);
                info.XP("rsb:methods", definition.b);
                info.XP("rsb:properties", definition.e);
                info.XP("rsb:description", definition.dhy);
                if (definition.dif != null && definition.dif.d() > 0)
                {
                    ConnectionStringEnumerator keys = definition.dif.W();
                    while (keys.ie())
                    {
                        string key = (string)keys.ib();
                        info.XP("other:" + key, (string)definition.dif.Y(key));
                    }
                }
            }
            // A node is recorded only when its attr passes the negated vO check and its value is
            // non-null; when a node repeats a parameter, the last attr and the last value read are
            // the ones used.
            if (scriptRecord.b != null)
            {
                for (int sectionIndex = 0; sectionIndex < scriptRecord.b.s(); sectionIndex++)
                {
                    SpS section = scriptRecord.b.K(sectionIndex);
                    if (section == null || !(section.dfz is SWC))
                    {
                        continue;
                    }
                    for (int nodeIndex = 0; nodeIndex < section.s(); nodeIndex++)
                    {
                        SpS node = section.K(nodeIndex);
                        if (node == null || !(node.dfz is SWn))
                        {
                            continue;
                        }
                        string attribute = null;
                        string value = null;
                        foreach (object child in node.dft)
                        {
                            SpD parameter = child as SpD;
                            if (parameter == null)
                            {
                                continue;
                            }
                            if (StringUtil.tA("attr", parameter.T()))
                            {
                                attribute = parameter.j();
                            }
                            else if (StringUtil.tA("value", parameter.T()))
                            {
                                value = parameter.j();
                            }
                        }
                        if (!StringUtil.vO(attribute) && value != null)
                        {
                            info.XP("set:" + attribute, value);
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Lists the catalog and schema pairs a procedure is placed under, filtered by the request.
        /// With both MultipleCatalogs and MultipleSchemas on, every catalog's schemas are listed;
        /// with only catalogs on, each catalog pairs with the default schema; with only schemas on,
        /// the default catalog's schemas are used; with neither, the single default pair is
        /// returned if it matches, and otherwise the list is empty.
        /// </summary>
        private FieldGroup[] GetSchemaList(string catalog, string schema)
        {
            RecordList2<FieldGroup> schemas = new RecordList2<FieldGroup>();
            string defaultCatalog = activeConnection.GetServerName();
            string defaultSchema = activeConnection.GetDatabaseName();
            ProviderEntry[] catalogs;
            FieldGroup[] catalogSchemas;
            if (activeConnection.WO(ConnectionOption.MultipleCatalogs) && activeConnection.WO(ConnectionOption.MultipleSchemas))
            {
                catalogs = activeConnection.GetColumnDescriptors();
                // When the connection reports no catalogs the loop still runs once with a null
                // catalog name, so the schemas from GetTableColumns(null) are listed and none of
                // them is filtered by catalog.
                int count = catalogs == null ? 1 : catalogs.Length;
                for (int catalogIndex = 0; catalogIndex < count; catalogIndex++)
                {
                    string catalogName = null;
                    if (catalogs != null)
                    {
                        catalogName = catalogs[catalogIndex].GetName();
                        if (!(catalog == null || StringUtil.tA(catalog, catalogName)))
                        {
                            continue;
                        }
                    }
                    catalogSchemas = activeConnection.GetTableColumns(catalogName);
                    for (int schemaIndex = 0; catalogSchemas != null && schemaIndex < catalogSchemas.Length; schemaIndex++)
                    {
                        FieldGroup group = catalogSchemas[schemaIndex];
                        if (!(schema == null || StringUtil.tA(schema, group.GetAlias())))
                        {
                            continue;
                        }
                        if (group.GetName() == null)
                        {
                            // Groups without a catalog get the current catalog name, so every
                            // returned pair carries a catalog.
                            group = FieldGroup.WithNames(group, catalogName, group.GetAlias());
                        }
                        schemas.Add(group);
                    }
                }
            }
            else if (activeConnection.WO(ConnectionOption.MultipleCatalogs))
            {
                catalogs = activeConnection.GetColumnDescriptors();
                if (catalogs != null && catalogs.Length > 0)
                {
                    foreach (ProviderEntry entry in catalogs)
                    {
                        if (!(catalog == null || StringUtil.tA(catalog, entry.GetName())))
                        {
                            continue;
                        }
                        if (!(schema == null || StringUtil.tA(schema, defaultSchema)))
                        {
                            continue;
                        }
                        // In this mode the schema is always the connection's database name, and a
                        // requested schema that differs from it excludes every catalog.
                        schemas.Add(new FieldGroup(entry.GetName(), defaultSchema, null));
                    }
                }
            }
            else if (activeConnection.WO(ConnectionOption.MultipleSchemas))
            {
                catalogSchemas = activeConnection.GetTableColumns(defaultCatalog);
                for (int schemaIndex = 0; catalogSchemas != null && schemaIndex < catalogSchemas.Length; schemaIndex++)
                {
                    FieldGroup group = catalogSchemas[schemaIndex];
                    // The catalog filter is checked inside the schema loop, but it compares only
                    // against the default catalog, so a different requested catalog skips every
                    // schema.
                    if (!(catalog == null || StringUtil.tA(catalog, defaultCatalog)))
                    {
                        continue;
                    }
                    if (group.GetName() == null)
                    {
                        group = FieldGroup.WithNames(group, defaultCatalog, group.GetAlias());
                    }
                    if (!(schema == null || StringUtil.tA(schema, group.GetAlias())))
                    {
                        continue;
                    }
                    schemas.Add(group);
                }
            }
            else if ((catalog == null || StringUtil.tA(catalog, defaultCatalog)) && (schema == null || StringUtil.tA(schema, defaultSchema)))
            {
                // The default pair is the connection's server name and database name.
                schemas.Add(new FieldGroup(defaultCatalog, defaultSchema, null));
            }
            return schemas.ToArray();
        }
    }
}
