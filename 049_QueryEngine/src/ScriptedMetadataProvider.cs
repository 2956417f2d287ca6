/*
 * Answers catalog metadata requests (tables, columns, procedures, parameters) and runs statements
 * by combining script files listed by a DataSourceSession with an optional inner provider. Files
 * ending in ".rsd" describe tables and their columns, and files ending in ".rsb" describe
 * procedures and their parameters. Script results come first and inner-provider results are
 * appended; tables and columns are de-duplicated by lowercase keys, while procedures and
 * parameters are not. Lifecycle calls mostly forward to innerProvider when it exists.
 * GetScriptInfo caches each statement's script description under "@scriptinfo" in the context's
 * value table, and CreateStatement and ResolveLeft then read it from there.
 */
namespace QueryEngine
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Each public method answers from scripts, forwards to innerProvider, or merges both. A null
    /// innerProvider usually means "no backing provider" and yields a default such as true, -1,
    /// null or an empty array. GetColumns and GetTables are the exceptions and throw instead.
    /// </summary>
    internal class ScriptedMetadataProvider : CredentialManagerBase, IResultProvider, IScopeProvider
    {
        /// <summary>
        /// Shared by all instances and null until InitStandardInfoKeys first fills it.
        /// IsStandardInfoKey reads it without a null check, so InitStandardInfoKeys must run before
        /// any lookup, which AddColumns does before scanning each row's keys.
        /// </summary>
        private static string[] standardInfoKeys;

        /// <summary>
        /// Only casts the options to IConnectionSettings and hands them to the base constructor
        /// with the provider; this class adds no per-instance state.
        /// </summary>
        public ScriptedMetadataProvider(AdapterOptions options, BaseProvider provider)
            : base((IConnectionSettings)options, provider)
        {
        }

        /// <summary>
        /// With no inner provider the session counts as valid, so purely script-backed use is never
        /// reported as disconnected.
        /// </summary>
        public override bool HasValidSession()
        {
            if (innerProvider != null)
            {
                return innerProvider.HasValidSession();
            }
            return true;
        }

        /// <summary>
        /// This call and the lifecycle calls below it are silent no-ops when there is no inner
        /// provider.
        /// </summary>
        public override void SetEnabled(bool enabled)
        {
            if (innerProvider != null)
            {
                innerProvider.SetEnabled(enabled);
            }
        }

        public override void Reconnect()
        {
            if (innerProvider != null)
            {
                innerProvider.Reconnect();
            }
        }

        public override void Disconnect()
        {
            if (innerProvider != null)
            {
                innerProvider.Disconnect();
            }
        }

        public override void Close()
        {
            if (innerProvider != null)
            {
                innerProvider.Close();
            }
        }

        /// <summary>
        /// Returns -1 as the session id when no inner provider exists.
        /// </summary>
        public override int GetSessionId()
        {
            if (innerProvider != null)
            {
                return innerProvider.GetSessionId();
            }
            return -1;
        }

        public override void SetTimeout(int timeout)
        {
            if (innerProvider != null)
            {
                innerProvider.SetTimeout(timeout);
            }
        }

        /// <summary>
        /// Left empty on purpose in the sense that, unlike the other lifecycle calls, it is not
        /// forwarded to innerProvider.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Scripts supply no catalog list, so without an inner provider this throws a
        /// ConnectionException that names "Catalog" as the invalid object.
        /// </summary>
        public override TypeNameKey[] GetColumns()
        {
            if (innerProvider == null)
            {
                throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
            }
            return innerProvider.GetColumns();
        }

        /// <summary>
        /// Same pattern as GetColumns: no script fallback, and the error names "Schema" as the
        /// invalid object.
        /// </summary>
        public override NamedDescriptor[] GetTables(string catalog)
        {
            if (innerProvider == null)
            {
                throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
            }
            return innerProvider.GetTables(catalog);
        }

        /// <summary>
        /// Returns table descriptors. The inner provider answers alone only when the metadata
        /// options request inner metadata and one exists. Otherwise GetScriptTables lists the
        /// script tables and appends the inner provider's tables itself.
        /// </summary>
        public override CacheKey[] GetProcedures(string catalog, string schema, string table, string[] tableTypes)
        {
            if (Settings.GetMetadataOptions().UseInnerMetadata() && innerProvider != null)
            {
                return innerProvider.GetProcedures(catalog, schema, table, tableTypes);
            }
            return GetScriptTables(catalog, schema, table, tableTypes);
        }

        /// <summary>
        /// Returns column metadata. When the options do not request inner metadata, script columns
        /// are gathered, optionally inside a schema-generation Begin/End pair, and then merged with
        /// the inner provider's columns. A specific table whose script matches returns only script
        /// columns.
        /// </summary>
        public override ColumnMetadata[] GetIndexes(string catalog, string schema, string table)
        {
            if (Settings.GetMetadataOptions().UseInnerMetadata() && innerProvider != null)
            {
                return innerProvider.GetIndexes(catalog, schema, table);
            }

            // An empty GenerateSchemaFiles value, or the _ignore_generateschemafiles flag, is
            // treated as "Never", which turns generation off for this call.
            string generateSchemaFiles = Settings.GetProperty("GenerateSchemaFiles");
            bool ignoreGenerateSchemaFiles = Settings.GetBoolean("_ignore_generateschemafiles", false);
            if (StringUtil.IsNullOrEmpty(generateSchemaFiles) || ignoreGenerateSchemaFiles)
            {
                generateSchemaFiles = "Never";
            }

            bool generating = false;
            // Begin is called only when generation is on and the generator has a target. The
            // generating flag records this so the finally block calls End exactly when Begin ran.
            if (!StringUtil.AreEqual("Never", generateSchemaFiles) && GetSchemaGenerator().GetTarget() != null)
            {
                GetSchemaGenerator().Begin();
                generating = true;
            }

            string scriptCatalog = null;
            string scriptSchema = null;
            TypedList<ColumnMetadata> columns = null;
            SynchronizedTable<string, ColumnMetadata> columnKeys = null;
            try
            {
                // Bitmask of script origins that ResolveLocation may return; see
                // GetEnabledScriptTypes.
                int scriptTypes = GetEnabledScriptTypes();
                // With no table name, every ".rsd" script is scanned, but only if the
                // ScriptedSchemaItems list contains "Columns". Otherwise columns stays null and
                // only the inner provider answers.
                if (table == null)
                {
                    if (StringUtil.IndexOf((string[])Settings.GetList(SettingKey.ScriptedSchemaItems), "Columns") > -1)
                    {
                        DataSourceSession session = AcquireLockAndSync();
                        columns = new TypedList<ColumnMetadata>();
                        TypedList<ColumnSpec2> files = session.EnumerateSchemas();
                        using (Cursor2<ColumnSpec2> cursor = files.CreateEnumerator())
                        {
                            while (cursor.MoveNext())
                            {
                                string fileName = cursor.Current.GetValue("rsb:filename");
                                // The extension test ignores case, so "Orders.RSD" is accepted and
                                // ".rsb" procedure scripts are skipped.
                                if (!StringUtil.EndsWith(fileName, ".rsd", true))
                                {
                                    continue;
                                }
                                // A null location means the file could not be resolved for the
                                // enabled script types, so it contributes nothing.
                                SourceLocation location = session.ResolveLocation(fileName, scriptTypes);
                                if (location == null)
                                {
                                    continue;
                                }
                                TypedList<ColumnSpec2> rows = session.LoadSource(location);
                                // Null or empty row sets are skipped. Row 0 carries the
                                // table-level values (isinternal, catalog, schema, table name)
                                // read below.
                                if (rows == null || rows.CountItems() <= 0)
                                {
                                    continue;
                                }
                                // Scripts flagged isinternal never appear in column listings.
                                if (StringUtil.ParseBool(rows.GetAt(0).GetValue("other:isinternal"), false))
                                {
                                    continue;
                                }
                                scriptCatalog = rows.GetAt(0).GetValue("other:catalog");
                                scriptSchema = rows.GetAt(0).GetValue("other:schema");
                                string tableName = rows.GetAt(0).GetValue("info:name");
                                // A script is dropped only when both the requested value and the
                                // script's value are non-empty and differ ignoring case. Example:
                                // requested catalog "Main" with script catalog "" or "main" is
                                // kept, while "Other" is skipped. The same rule applies to the
                                // schema.
                                if (!StringUtil.IsNullOrEmpty(catalog) && !StringUtil.IsNullOrEmpty(scriptCatalog) && !StringUtil.EqualsIgnoreCase(catalog, scriptCatalog)
                                    || !StringUtil.IsNullOrEmpty(schema) && !StringUtil.IsNullOrEmpty(scriptSchema) && !StringUtil.EqualsIgnoreCase(schema, scriptSchema))
                                {
                                    continue;
                                }
                                AddColumns(scriptCatalog, scriptSchema, tableName, rows, columns);
                                // The key table is rebuilt from the whole accumulated list after
                                // each file. At the end it holds the keys of every script column
                                // and is used to drop inner-provider duplicates. Swap replaces an
                                // entry with the same key, so the map keeps the last column for
                                // that key.
                                if (columns.CountItems() > 0)
                                {
                                    columnKeys = new SynchronizedTable<string, ColumnMetadata>();
                                    using (Cursor2<ColumnMetadata> columnCursor = columns.CreateEnumerator())
                                    {
                                        while (columnCursor.MoveNext())
                                        {
                                            ColumnMetadata column = columnCursor.Current;
                                            columnKeys.Swap(GetColumnKey(column), column);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With a table name, only "<table>.rsd" is looked up, for example "Orders.rsd"
                    // for table "Orders".
                    TextBuilder fileName = new TextBuilder();
                    fileName.Append(table).Append(".").Append("rsd");
                    DataSourceSession session = AcquireLockAndSync();
                    SourceLocation location = session.ResolveLocation(fileName.ToString(), scriptTypes);
                    if (location != null)
                    {
                        TypedList<ColumnSpec2> rows = session.LoadSource(location);
                        if (rows != null && rows.CountItems() > 0 && !StringUtil.ParseBool(rows.GetAt(0).GetValue("other:isinternal"), false))
                        {
                            scriptCatalog = rows.GetAt(0).GetValue("other:catalog");
                            scriptSchema = rows.GetAt(0).GetValue("other:schema");
                            // A script without a schema takes the requested schema, so the schema
                            // comparison below always passes for it and the script matches any
                            // requested schema.
                            if (StringUtil.IsNullOrEmpty(scriptSchema))
                            {
                                scriptSchema = schema;
                            }
                            // This is the negation of the skip test used in the scan above. On a
                            // match, the script's columns are returned at once and the inner
                            // provider is not consulted; the finally block still ends generation.
                            if (!(!StringUtil.IsNullOrEmpty(catalog) && !StringUtil.IsNullOrEmpty(scriptCatalog) && !StringUtil.EqualsIgnoreCase(catalog, scriptCatalog)
                                || !StringUtil.IsNullOrEmpty(schema) && !StringUtil.IsNullOrEmpty(scriptSchema) && !StringUtil.EqualsIgnoreCase(schema, scriptSchema)))
                            {
                                TypedList<ColumnMetadata> tableColumns = new TypedList<ColumnMetadata>();
                                AddColumns(scriptCatalog, scriptSchema, table, rows, tableColumns);
                                return tableColumns.ToArray();
                            }
                        }
                    }
                }
            }
            finally
            {
                // End runs even on an early return or an exception, keeping it paired with the
                // Begin above.
                if (generating)
                {
                    GetSchemaGenerator().End();
                }
            }

            // Reached when no table was named, or when the named table's script was missing,
            // empty, internal or filtered out.
            ColumnMetadata[] innerColumns = null;
            if (innerProvider != null)
            {
                innerColumns = innerProvider.GetIndexes(catalog, schema, table);
            }
            // Merge order: script columns first, then each inner column whose key is not already
            // present. Example: script column key "a.b.c.orders" suppresses an inner column with
            // the same lowercase key "A.B.C.Orders".
            if (columns != null && columns.CountItems() > 0)
            {
                if (innerColumns != null && innerColumns.Length > 0)
                {
                    foreach (ColumnMetadata column in innerColumns)
                    {
                        if (columnKeys == null || !columnKeys.ContainsKey(GetColumnKey(column)))
                        {
                            columns.Add(column);
                        }
                    }
                }
                return columns.ToArray();
            }
            // Never returns null: an absent inner result becomes an empty array.
            return innerColumns == null ? new ColumnMetadata[0] : innerColumns;
        }

        /// <summary>
        /// Foreign keys come only from the inner provider, and null (not an empty array) is
        /// returned without one.
        /// </summary>
        public override IndexDefinition[] GetForeignKeys(string catalog, string schema, string table)
        {
            if (innerProvider != null)
            {
                return innerProvider.GetForeignKeys(catalog, schema, table);
            }
            return null;
        }

        /// <summary>
        /// Statistics come only from the inner provider, and null is returned without one.
        /// </summary>
        public override FieldDefinition[] GetStatistics(string catalog, string schema, string table, int options)
        {
            if (innerProvider != null)
            {
                return innerProvider.GetStatistics(catalog, schema, table, options);
            }
            return null;
        }

        /// <summary>
        /// Views come only from the inner provider, and an empty array is returned without one.
        /// </summary>
        public override ColumnSpec[] GetViews(string catalog, string schema, string table)
        {
            if (innerProvider != null)
            {
                return innerProvider.GetViews(catalog, schema, table);
            }
            return new ColumnSpec[0];
        }

        /// <summary>
        /// Lists ".rsb" scripts as "PROCEDURE" descriptors unless the adapter's features hide
        /// procedures, then appends the inner provider's functions. Hidden scripts are still
        /// listed, carrying their hidden flag.
        /// </summary>
        public override ModuleDescriptor[] GetFunctions(string catalog, string schema, string name)
        {
            ProcedureCollection procedures = new ProcedureCollection();
            NamedDescriptor[] schemas = null;
            if (!base.Adapter.GetFeatures().HidesProcedures())
            {
                DataSourceSession session = AcquireLockAndSync();
                TypedList<ColumnSpec2> files = session.EnumerateSchemas();
                int scriptTypes = GetEnabledScriptTypes();
                // With UseRequestedSchema set and both catalog and schema given, each procedure is
                // reported once under exactly the requested pair instead of under every configured
                // pair.
                bool useRequestedSchema = Settings.GetFlag(SettingKey.UseRequestedSchema, false);
                using (Cursor2<ColumnSpec2> cursor = files.CreateEnumerator())
                {
                    while (cursor.MoveNext())
                    {
                        string fileName = cursor.Current.GetValue("rsb:filename");
                        if (!StringUtil.EndsWith(fileName, ".rsb", true))
                        {
                            continue;
                        }
                        SourceLocation location = session.ResolveLocation(fileName, scriptTypes);
                        if (location == null)
                        {
                            continue;
                        }
                        SchemaRowWriter loader = session.CreateLoader(location);
                        DataOperation operation = loader.Document.GetOperation();
                        // Scripts without an operation are not procedures and are skipped.
                        if (operation == null)
                        {
                            continue;
                        }
                        string procedureName;
                        // Provider-origin scripts are named by their operation title with spaces
                        // removed ("Get Orders" becomes "GetOrders"). Others are named by their
                        // file name without extension ("ListItems.rsb" becomes "ListItems").
                        if (DataSourceSession.ProviderFlag == location.Origin)
                        {
                            procedureName = operation.Title.Replace(" ", "");
                        }
                        else
                        {
                            procedureName = GetScriptName(fileName);
                        }
                        bool hidden = IsHidden(operation);
                        // A null name matches every procedure, and any other name is compared
                        // ignoring case.
                        bool matches = name == null || StringUtil.EqualsIgnoreCase(name, procedureName);
                        string description = StringUtil.IsNullOrEmpty(operation.Description) ? null : operation.Description;
                        if (useRequestedSchema && !StringUtil.IsNullOrEmpty(catalog) && !StringUtil.IsNullOrEmpty(schema))
                        {
                            if (matches)
                            {
                                procedures.Append(new ModuleDescriptor(catalog, schema, procedureName, "PROCEDURE", hidden, description, (IList<string>)null));
                            }
                        }
                        else
                        {
                            // The catalog/schema pairs are computed once and reused for every file
                            // in this loop.
                            if (schemas == null)
                            {
                                schemas = GetCatalogSchemaPairs(catalog, schema);
                            }
                            foreach (NamedDescriptor entry in schemas)
                            {
                                string entryCatalog = entry.GetName();
                                string entrySchema = entry.GetDescription();
                                if (matches)
                                {
                                    procedures.Append(new ModuleDescriptor(entryCatalog, entrySchema, procedureName, "PROCEDURE", hidden, description, (IList<string>)null));
                                }
                            }
                        }
                    }
                }
                // Only the script procedures are sorted; the inner provider's functions are
                // appended afterwards in their own order.
                procedures.Sort();
            }

            // When the adapter hides procedures this list is empty, so only inner functions are
            // returned.
            TypedList<ModuleDescriptor> result = procedures.GetInnerList();
            if (innerProvider != null)
            {
                ModuleDescriptor[] innerFunctions = innerProvider.GetFunctions(catalog, schema, name);
                if (innerFunctions != null)
                {
                    foreach (ModuleDescriptor function in innerFunctions)
                    {
                        result.Add(function);
                    }
                }
            }
            return result.ToTypedArray(typeof(ModuleDescriptor));
        }

        /// <summary>
        /// Returns procedure parameters. A system object's provider script short-circuits. Then
        /// either all ".rsb" scripts or the named one are read, and the inner provider's parameters
        /// are appended without de-duplication.
        /// </summary>
        public override ScanSettings[] GetTypes(string catalog, string schema, string procedure)
        {
            TypedList<ColumnSpec2> rows = null;
            TypedList<ScanSettings> parameters = new TypedList<ScanSettings>();
            DataSourceSession session = AcquireLockAndSync();
            // System objects are looked up with only the provider origin flag, whatever
            // EnabledScriptTypes says. If their script loads, its parameters are returned
            // immediately.
            if (SchemaHelper.IsSystemObject(procedure))
            {
                TextBuilder systemFileName = new TextBuilder();
                systemFileName.Append(procedure).Append(".").Append("rsb");
                SourceLocation systemLocation = session.ResolveLocation(systemFileName.ToString(), DataSourceSession.ProviderFlag);
                if (systemLocation != null)
                {
                    rows = session.LoadSource(systemLocation);
                    if (rows != null)
                    {
                        AddParameters(catalog, schema, procedure, rows, parameters);
                        return parameters.ToTypedArray(typeof(ScanSettings));
                    }
                }
            }

            int scriptTypes = GetEnabledScriptTypes();
            // With no procedure name, every ".rsb" script contributes parameters for each
            // catalog/schema pair, and hidden scripts are skipped.
            if (procedure == null)
            {
                TypedList<ColumnSpec2> files = session.EnumerateSchemas();
                using (Cursor2<ColumnSpec2> cursor = files.CreateEnumerator())
                {
                    while (cursor.MoveNext())
                    {
                        string fileName = cursor.Current.GetValue("rsb:filename");
                        if (!StringUtil.EndsWith(fileName, ".rsb", true))
                        {
                            continue;
                        }
                        SourceLocation location = session.ResolveLocation(fileName, scriptTypes);
                        if (location == null)
                        {
                            continue;
                        }
                        SchemaRowWriter loader = session.CreateLoader(location);
                        DataOperation operation = loader.Document.GetOperation();
                        // Unlike GetFunctions, a script without an operation is not skipped here.
                        // Its name falls back to "" for provider origin, or to the file name
                        // otherwise.
                        string procedureName = operation != null ? operation.Title : "";
                        if (DataSourceSession.ProviderFlag == location.Origin)
                        {
                            procedureName = procedureName.Replace(" ", "");
                        }
                        else
                        {
                            procedureName = GetScriptName(fileName);
                        }
                        if (operation != null && IsHidden(operation))
                        {
                            continue;
                        }
                        rows = session.LoadSource(location);
                        // The pairs are recomputed for each file here rather than once per call.
                        NamedDescriptor[] schemas = GetCatalogSchemaPairs(catalog, schema);
                        if (rows != null)
                        {
                            foreach (NamedDescriptor entry in schemas)
                            {
                                string entryCatalog = entry.GetName();
                                string entrySchema = entry.GetDescription();
                                // AddParameters may replace the procedure name with the title from
                                // a summary row in the script.
                                AddParameters(entryCatalog, entrySchema, procedureName, rows, parameters);
                            }
                        }
                    }
                }
            }
            else
            {
                // A named procedure is looked up as "<procedure>.rsb". When it loads, only the
                // script's parameters are returned and the inner provider is not asked.
                TextBuilder fileName = new TextBuilder();
                fileName.Append(procedure).Append(".").Append("rsb");
                SourceLocation location = session.ResolveLocation(fileName.ToString(), scriptTypes);
                if (location != null)
                {
                    rows = session.LoadSource(location);
                    if (rows != null)
                    {
                        AddParameters(catalog, schema, procedure, rows, parameters);
                        return parameters.ToArray();
                    }
                }
            }

            // Reached with no procedure name, or when the named script was missing or did not
            // load.
            ScanSettings[] innerTypes = null;
            if (innerProvider != null)
            {
                innerTypes = innerProvider.GetTypes(catalog, schema, procedure);
            }
            // Script parameters come first and every inner parameter follows, so no duplicate
            // check is made. The result is never null.
            if (parameters.CountItems() > 0)
            {
                if (innerTypes != null && innerTypes.Length > 0)
                {
                    foreach (ScanSettings innerType in innerTypes)
                    {
                        parameters.Add(innerType);
                    }
                }
                return parameters.ToTypedArray(typeof(ScanSettings));
            }
            return innerTypes == null ? new ScanSettings[0] : innerTypes;
        }

        /// <summary>
        /// Runs a statement either through a script via base.ExecuteCommand or through the inner
        /// provider. It returns null when neither applies.
        /// </summary>
        public override DbConnection2 CreateStatement(ConnectionHandle handle, DataValueCollection values, int flags)
        {
            SessionContext context = handle.GetOwner();
            SqlText sql = context.GetSession();
            // Values are bound into the SQL text unless the flags pass TestFlagTwo or
            // AllowUserVariables is on.
            if (!ColumnFlagHelper.TestFlagTwo(flags) && !Settings.GetBoolean("AllowUserVariables", false))
            {
                ColumnBinder.BindParameters(sql, values, Settings.GetParameterStyle());
            }

            // Comes from the per-context "@scriptinfo" cache or a fresh script lookup. It is null
            // when no script matches the statement.
            ColumnSpec2 scriptInfo = GetScriptInfo(context);
            if (scriptInfo != null)
            {
                // Throws before anything runs if a write statement targets a get-only script.
                EnsureUpdatable(sql, scriptInfo);
                string scriptType = scriptInfo.GetValue("info:scripttype");
                bool useScript = true;
                // An ".rsd" script with no methods is not executed. Its "set:" values are copied
                // into the context and the statement goes to the inner provider. Example:
                // "set:url" with one value becomes context value "url"; a key with three values
                // becomes a three-element string array.
                if (StringUtil.EqualsIgnoreCase("rsd", scriptType) && StringUtil.IsNullOrEmpty(scriptInfo.GetValue("rsb:methods")))
                {
                    try
                    {
                        SynchronizedTable<string, object> contextValues = context.GetValues();
                        foreach (string key in scriptInfo.GetKeys("set:*"))
                        {
                            string name = key;
                            int colon = key.IndexOf(":");
                            if (colon != -1)
                            {
                                name = StringUtil2.SubstringFrom(key, colon + 1);
                            }
                            int count = scriptInfo.GetValueCount(key);
                            object value;
                            if (count > 1)
                            {
                                string[] items = new string[count];
                                for (int index = 0; index < count; index++)
                                {
                                    items[index] = scriptInfo.GetValueAt(key, index);
                                }
                                value = items;
                            }
                            else
                            {
                                value = scriptInfo.GetValue(key);
                            }
                            contextValues.Swap(name, value);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    useScript = false;
                }

                if (useScript)
                {
                    HeaderCollection headers;
                    // Header choice: a metadata query without criteria gets empty headers.
                    // Statement id 4, or an execute statement, gets parameter headers built from
                    // the values and, when the handle is a QueryInfo, its binding. Anything else
                    // gets criteria from QueryCriteriaBuilder.
                    if (ColumnBinder.IsMetadataQuery(Settings, context) && !ColumnBinder.HasCriteria(context, Settings))
                    {
                        headers = new HeaderCollection();
                    }
                    else if (context.GetId() == 4 || sql.IsExecute())
                    {
                        ParameterCollection binding = null;
                        QueryInfo queryInfo = handle as QueryInfo;
                        if (queryInfo != null)
                        {
                            binding = queryInfo.GetBinding();
                        }
                        headers = BuildParameterHeaders(context, values, binding);
                    }
                    else
                    {
                        QueryCriteriaBuilder builder = new QueryCriteriaBuilder(Settings);
                        // Info values are used in the criteria unless DisableInfoValues is set.
                        if (!Settings.GetFlag(SettingKey.DisableInfoValues, false))
                        {
                            builder.SetUseInfoValues(true);
                        }
                        headers = builder.BuildCriteria(context, values);
                    }
                    // The script name stamped by GetScriptInfo, such as "Orders.rsd", chooses
                    // which script the base class runs.
                    return base.ExecuteCommand(handle, context, values, flags, scriptInfo.GetValue("info:scriptname"), headers);
                }
            }

            // Reached when no script matched or an ".rsd" script had no methods.
            if (innerProvider != null)
            {
                return innerProvider.CreateStatement(handle, values, flags);
            }
            return null;
        }

        /// <summary>
        /// Transaction calls are forwarded and are no-ops without an inner provider.
        /// </summary>
        public override void BeginTransaction()
        {
            if (innerProvider != null)
            {
                innerProvider.BeginTransaction();
            }
        }

        public override void EnsureOpen()
        {
            if (innerProvider != null)
            {
                innerProvider.EnsureOpen();
            }
        }

        public override void Commit()
        {
            if (innerProvider != null)
            {
                innerProvider.Commit();
            }
        }

        /// <summary>
        /// Statements on pseudo-table scripts are allowed outright. All others are decided by the
        /// scope provider from Settings.
        /// </summary>
        public IMappingSource ResolveLeft(SessionContext context)
        {
            ColumnSpec2 scriptInfo = GetScriptInfo(context);
            if (scriptInfo != null && StringUtil.ParseBool(scriptInfo.GetValue("other:ispseudotable"), false))
            {
                return new ValidationState(CacheDecision.Allowed);
            }
            IScopeProvider scope = Settings.GetScopeProvider();
            return scope.ResolveLeft(context);
        }

        /// <summary>
        /// The right side is always allowed, with no script or settings check.
        /// </summary>
        public IMappingSource ResolveRight(SessionContext context)
        {
            return new ValidationState(CacheDecision.Allowed);
        }

        /// <summary>
        /// Script access is forwarded only when the inner provider also implements IResultProvider;
        /// otherwise null is returned.
        /// </summary>
        public DbConnection2 GetScript(string name)
        {
            IResultProvider source = innerProvider as IResultProvider;
            if (source != null)
            {
                return source.GetScript(name);
            }
            return null;
        }

        public DbConnection2 GetScriptSource(string name)
        {
            IResultProvider source = innerProvider as IResultProvider;
            if (source != null)
            {
                return source.GetScriptSource(name);
            }
            return null;
        }

        /// <summary>
        /// Silently does nothing when the inner provider is absent or does not implement
        /// IResultProvider.
        /// </summary>
        public void RemoveScript(string name)
        {
            IResultProvider source = innerProvider as IResultProvider;
            if (source != null)
            {
                source.RemoveScript(name);
            }
        }

        /// <summary>
        /// Override point. Returning null, as here, makes GetScriptInfo derive the script name from
        /// the statement itself.
        /// </summary>
        protected virtual string ResolveSourceName(QueryField field)
        {
            return null;
        }

        /// <summary>
        /// Finds the script behind a statement and caches its description in the context values. A
        /// null result means no script and is not cached, so the next call looks again.
        /// </summary>
        private ColumnSpec2 GetScriptInfo(SessionContext context)
        {
            ColumnSpec2 info = null;
            SynchronizedTable<string, object> values = context.GetValues();
            // A cached description is returned as is; nothing is re-read from disk or re-stamped.
            if (values != null && values.ContainsKey("@scriptinfo"))
            {
                return (ColumnSpec2)values.GetItem("@scriptinfo");
            }

            SqlText sql = context.GetSession();
            int statementId = context.GetId();
            string sourceName = null;
            if (sql.GetTable() != null)
            {
                sourceName = ResolveSourceName(sql.GetTable().GetField());
            }
            // The override's name wins; otherwise the base derives the object name from the SQL
            // and statement id.
            string objectName = sourceName == null ? CredentialManagerBase.GetObjectName(sql, statementId) : sourceName;
            // Statement id 1 that is not an execute uses a table script, and anything else uses a
            // procedure script. Example: object "Orders" with id 1 gives "Orders.rsd"; an execute
            // of "Orders" gives "Orders.rsb".
            bool isTableScript = statementId == 1 && !sql.IsExecute();
            string scriptName = objectName + "." + (isTableScript ? "rsd" : "rsb");
            DataSourceSession session = AcquireLockAndSync();
            SourceLocation location = session.ResolveLocation(scriptName, GetEnabledScriptTypes());
            if (location != null)
            {
                // Table scripts are parsed for operation attributes and set values. For procedure
                // scripts an empty reader only records that the script exists.
                if (isTableScript)
                {
                    SchemaRowWriter loader = session.CreateLoader(location);
                    if (loader != null)
                    {
                        info = ReadScriptInfo(loader);
                    }
                }
                else
                {
                    info = SchemaFactory.CreateReader();
                }
            }
            if (info != null)
            {
                // These two stamped values are what CreateStatement reads to pick the script and
                // its handling.
                info.SetValue("info:scriptname", scriptName);
                info.SetValue("info:scripttype", isTableScript ? "rsd" : "rsb");
                // Creates the context's value table when it has none, so the cache entry can be
                // stored.
                if (values == null)
                {
                    values = new SynchronizedTable<string, object>();
                    context.SetValues(values);
                }
                values.Swap("@scriptinfo", info);
            }
            return info;
        }

        /// <summary>
        /// Applies only to insert, update, delete and upsert statements. It throws when the
        /// script's methods are exactly "get" ignoring case, so "GET,POST" passes.
        /// </summary>
        private void EnsureUpdatable(SqlText sql, ColumnSpec2 scriptInfo)
        {
            if (scriptInfo == null || sql.GetInsert() == null && sql.GetUpdate() == null && sql.GetDelete() == null && sql.GetUpsert() == null)
            {
                return;
            }
            string methods = scriptInfo.GetValue("rsb:methods");
            if (StringUtil.EqualsIgnoreCase("get", methods))
            {
                throw ErrorFactory.Create("ExecutionException", "Views cannot be updated.", new object[0]);
            }
        }

        /// <summary>
        /// Turns one script's rows into column metadata and appends them. Rows typed OUTPUT or DATA
        /// become columns, INPUT rows become pseudo columns, SUMMARY rows set the script version,
        /// and all other rows are skipped.
        /// </summary>
        private void AddColumns(string catalog, string schema, string table, TypedList<ColumnSpec2> rows, TypedList<ColumnMetadata> columns)
        {
            // The ordinal counts only the columns actually added, starting at 0.
            int ordinal = 0;
            int version = -1;
            bool normalizeSchema = Settings.GetBoolean("Normalizeschema", false);
            DataTypeMapper2 typeMapper = Settings.GetTypeMapper();
            for (int index = 0; index < rows.CountItems(); index++)
            {
                string isArray = "false";
                ColumnSpec2 row = rows.GetAt(index);
                bool isPseudoColumn = false;
                // The type is upper-cased, so "output", "Output" and "OUTPUT" are treated alike.
                string type = row.GetValue("info:type").ToUpper();
                if (type.Equals("SUMMARY"))
                {
                    // The version is read from row 0, whichever row is the summary, and it stays
                    // -1 when absent or not a number.
                    version = StringUtil.ParseInt(rows.GetAt(0).GetValue("other:version"), -1);
                    continue;
                }
                if (!type.Equals("OUTPUT") && !type.Equals("DATA"))
                {
                    if (!type.Equals("INPUT"))
                    {
                        continue;
                    }
                    isPseudoColumn = true;
                }

                string name = row.GetValue("info:name");
                // The "rows@next" row is never reported as a column, whatever its case.
                if (StringUtil2.EqualsNoCase(name, "rows@next"))
                {
                    continue;
                }
                // A trailing "#" marks an array column: "tags#" becomes "tags" with IsArray
                // "true".
                if (name.EndsWith("#"))
                {
                    name = StringUtil2.Substring(name, 0, name.Length - 1);
                    isArray = "true";
                }
                string dataType = row.GetValue("info:datatype");
                // A missing data type defaults to "string".
                if (StringUtil.IsNullOrEmpty(dataType))
                {
                    dataType = "string";
                }
                string references = row.GetValue("info:references");
                bool hasReferences = !StringUtil.IsNullOrEmpty(references);
                bool isKey = StringUtil.ParseBool(row.GetValue("info:iskey"), false);
                bool isReadOnly = StringUtil.ParseBool(row.GetValue("info:isreadonly"), false);
                // Nullability defaults to the opposite of the key flag, so key columns are
                // non-nullable unless stated otherwise.
                bool isNullable = StringUtil.ParseBool(row.GetValue("info:isnullable"), !isKey);
                string description = row.GetValue("info:description");
                if (description == null || description.Length <= 0)
                {
                    description = name;
                }
                string mappedType = MapDataType(dataType);
                string columnSize = row.GetValue("info:columnsize");
                // "longvarchar" always uses longTextColumnSize. Otherwise info:columnsize is
                // parsed, giving -1 when absent or not a number; for example "255" gives 255.
                int size = StringUtil.EqualsIgnoreCase("longvarchar", dataType) ? longTextColumnSize : columnSize == null ? -1 : StringUtil.ParseInt(columnSize, -1);

                int typeCode = SchemaHelper.GetTypeCode(mappedType == null ? dataType : mappedType);
                ColumnMapping mapping;
                try
                {
                    if (version >= 20)
                    {
                        // Version 20 and above uses ResolveFromObjects and older scripts use the
                        // variant. Key or referenced columns pass true as the last argument.
                        mapping = typeMapper.ResolveFromObjects(typeCode, size, row.GetValue("info:precision"), row.GetValue("info:scale"), isKey || hasReferences);
                    }
                    else
                    {
                        mapping = typeMapper.ResolveFromObjectsVariant(typeCode, size, row.GetValue("info:precision"), row.GetValue("info:scale"), isKey || hasReferences);
                    }
                }
                catch (Exception ex)
                {
                    // Mapping failures are wrapped in a SinkException tagged "DataTypeDescriptor",
                    // with the original exception kept as the inner one.
                    throw new SinkException("DataTypeDescriptor", StringUtil.GetMessage(ex), ex);
                }

                int length;
                int precision;
                int scale;
                // When MapDataType gives nothing, the column is reported as "string" with type
                // code 16 and zero precision and scale, keeping only the mapped length.
                if (mappedType == null)
                {
                    length = mapping.ColumnSize;
                    precision = 0;
                    scale = 0;
                    mappedType = "string";
                    typeCode = 16;
                }
                else
                {
                    length = mapping.ColumnSize;
                    precision = mapping.Precision;
                    scale = mapping.Scale;
                }

                if (normalizeSchema)
                {
                    // With Normalizeschema on, a row is dropped only when info:normalized is
                    // present and parses false; a missing or unparsable value keeps it.
                    string normalized = row.GetValue("info:normalized");
                    if (!StringUtil.IsNullOrEmpty(normalized) && !StringUtil.ParseBool(normalized, true))
                    {
                        continue;
                    }
                }
                if (Settings.UpperCaseIdentifiers())
                {
                    name = name.ToUpper();
                }

                // Properties are added in a fixed order: IsArray and info:type, then the optional
                // pseudo-column flag, other, alias and required, then the remaining non-standard
                // "info:" keys, then every "other:" key.
                TypedList<string> properties = new TypedList<string>();
                CredentialManagerBase.AddProperty(properties, "IsArray", isArray);
                CredentialManagerBase.AddProperty(properties, "info:type", type);
                if (isPseudoColumn)
                {
                    CredentialManagerBase.AddProperty(properties, "IsPseudoColumn", "true");
                }
                string other = row.GetValue("info:other");
                if (other != null)
                {
                    CredentialManagerBase.AddProperty(properties, "other", other);
                }
                string alias = row.GetValue("info:alias");
                if (alias != null)
                {
                    CredentialManagerBase.AddProperty(properties, "alias", alias);
                }
                string required = row.GetValue("info:required");
                if (required != null)
                {
                    CredentialManagerBase.AddProperty(properties, "required", required);
                }

                InitStandardInfoKeys();
                foreach (string key in row.GetKeys("info:*"))
                {
                    if (IsStandardInfoKey(key))
                    {
                        continue;
                    }
                    int count = row.GetValueCount(key);
                    string value;
                    // Multi-valued keys are joined with commas: values "a" and "b" become "a,b".
                    if (count > 1)
                    {
                        TextBuilder builder = new TextBuilder();
                        for (int valueIndex = 0; valueIndex < count; valueIndex++)
                        {
                            if (builder.GetLength() > 0)
                            {
                                builder.Append(",");
                            }
                            builder.Append(row.GetValueAt(key, valueIndex));
                        }
                        value = builder.ToString();
                    }
                    else
                    {
                        value = row.GetValue(key);
                    }
                    CredentialManagerBase.AddProperty(properties, key, value);
                }
                foreach (string key in row.GetKeys("other:*"))
                {
                    CredentialManagerBase.AddProperty(properties, key, row.GetValue(key));
                }

                // Empty catalog or schema falls back to the defaults. Because the parameters
                // themselves are reassigned, the fallback holds for all later rows.
                if (StringUtil.IsNullOrEmpty(catalog))
                {
                    catalog = Settings.GetDefaultCatalog();
                }
                if (StringUtil.IsNullOrEmpty(schema))
                {
                    schema = Settings.GetDefaultSchema();
                }
                int binaryMode = SchemaHelper.ParseBinaryMode(mappedType);
                // The key-read-only flag is set only when the column is both a key and read-only.
                bool keyReadOnly = isKey && isReadOnly;
                columns.Add(new ColumnMetadata(ordinal++, catalog, schema, table, name, typeCode, binaryMode, length, precision, scale, false, keyReadOnly, false, isNullable, isReadOnly, isKey, false, description, references, (IList<string>)properties));
            }
        }

        /// <summary>
        /// Strips the directory and extension: "scripts/Orders.rsd" becomes "Orders".
        /// </summary>
        private string GetScriptName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Scans the operation's extra attributes. If "IsHidden" appears more than once in any
        /// case, the last one wins; with none, the result is false.
        /// </summary>
        private bool IsHidden(DataOperation operation)
        {
            bool hidden = false;
            if (operation.OtherAttributes != null && operation.OtherAttributes.GetCount() > 0)
            {
                AttributeEnumerator enumerator = operation.OtherAttributes.EnumerateKeys();
                while (enumerator.MoveNext())
                {
                    string key = (string)enumerator.GetCurrentKey();
                    string value = (string)operation.OtherAttributes.GetValue(key);
                    if (StringUtil.EqualsIgnoreCase("IsHidden", key))
                    {
                        hidden = StringUtil.ParseBool(value, false);
                    }
                }
            }
            return hidden;
        }

        /// <summary>
        /// Turns one script's rows into procedure parameters. A summary row renames the procedure
        /// for the rows after it and produces no parameter. Rows named "*" are skipped.
        /// </summary>
        private void AddParameters(string catalog, string schema, string procedure, TypedList<ColumnSpec2> rows, TypedList<ScanSettings> parameters)
        {
            string procedureName = procedure;
            int position = 0;
            using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator())
            {
                while (cursor.MoveNext())
                {
                    ColumnSpec2 row = cursor.Current;
                    string type = row.GetValue("info:type");
                    if (type != null && StringUtil2.EqualsNoCase(type, "summary"))
                    {
                        // Spaces are removed from the title, so "List Orders" becomes
                        // "ListOrders". Because this is a continue, the position counter is not
                        // advanced.
                        procedureName = StringUtil.Replace(row.GetValue("info:title"), " ", "");
                        continue;
                    }

                    string name = row.GetValue("info:name");
                    string dataType = row.GetValue("info:datatype");
                    string description = row.GetValue("info:description");
                    string isArray = "false";
                    bool isNullable = StringUtil.ParseBool(row.GetValue("info:isnullable"), true);
                    bool isRequired = StringUtil.ParseBool(row.GetValue("info:required"), false);
                    // The "*" row contributes no parameter.
                    if (name.Equals("*"))
                    {
                        continue;
                    }
                    if (name.EndsWith("#"))
                    {
                        name = StringUtil2.Substring(name, 0, name.Length - 1);
                        isArray = "true";
                    }
                    string columnSize = row.GetValue("info:columnsize");
                    // A missing or empty column size becomes "2000".
                    if (columnSize == null || columnSize.Length <= 0)
                    {
                        columnSize = "2000";
                    }
                    // An "input" row is an "IN" parameter. Every other row takes its
                    // other:paramType, or "RESULT_COLUMN" when that is empty.
                    string direction = type == null ? null : type.ToUpper();
                    if (StringUtil2.EqualsNoCase(direction, "input"))
                    {
                        direction = "IN";
                    }
                    else
                    {
                        string parameterType = row.GetValue("other:paramType");
                        direction = StringUtil.IsNullOrEmpty(parameterType) ? "RESULT_COLUMN" : parameterType;
                    }

                    TypedList<string> properties = new TypedList<string>();
                    CredentialManagerBase.AddProperty(properties, "IsArray", isArray);
                    string streamInput = row.GetValue("info:streaminput");
                    if (!StringUtil.IsNullOrEmpty(streamInput))
                    {
                        CredentialManagerBase.AddProperty(properties, "StreamInput", streamInput);
                    }
                    string streamOutput = row.GetValue("info:streamoutput");
                    if (!StringUtil.IsNullOrEmpty(streamOutput))
                    {
                        CredentialManagerBase.AddProperty(properties, "StreamOutput", streamOutput);
                    }
                    // Rows typed "output" in any case are tagged IsResultOutput.
                    if (StringUtil.EqualsIgnoreCase("output", type))
                    {
                        CredentialManagerBase.AddProperty(properties, "IsResultOutput", "true");
                    }
                    // Allowed values are read as "info:value#1" through "info:value#n" and joined
                    // with commas, for example "asc,desc".
                    int valueCount = row.GetValueCount("info:value");
                    if (valueCount > 0)
                    {
                        TextBuilder valueList = new TextBuilder();
                        valueList.SetLength(0);
                        for (int valueIndex = 1; valueIndex <= valueCount; valueIndex++)
                        {
                            if (valueIndex > 1)
                            {
                                valueList.Append(",");
                            }
                            valueList.Append(row.GetValue("info:value#" + valueIndex));
                        }
                        CredentialManagerBase.AddProperty(properties, "values", valueList.ToString());
                    }
                    string defaultValue = row.GetValue("info:default");
                    if (defaultValue != null)
                    {
                        CredentialManagerBase.AddProperty(properties, "default", defaultValue);
                    }
                    foreach (string key in row.GetKeys("other:*"))
                    {
                        CredentialManagerBase.AddProperty(properties, key, row.GetValue(key));
                    }

                    // The caller's catalog is kept only when it is non-empty and the Catalog
                    // setting flag is on; the same rule applies to the schema. The reassignment
                    // carries over to later rows.
                    if (StringUtil.IsNullOrEmpty(catalog) || !Settings.GetFlag(SettingKey.Catalog, false))
                    {
                        catalog = Settings.GetDefaultCatalog();
                    }
                    if (StringUtil.IsNullOrEmpty(schema) || !Settings.GetFlag(SettingKey.Schema, false))
                    {
                        schema = Settings.GetDefaultSchema();
                    }
                    // The position increases once for each parameter added.
                    parameters.Add(SchemaHelper.CreateProcedureParameter(catalog, schema, procedureName, name, direction, isNullable, isRequired, dataType, columnSize, null, description, position++, properties));
                }
            }
        }

        /// <summary>
        /// Builds table descriptors from ".rsd" scripts for each matching catalog/schema pair,
        /// sorts them, and then appends the inner provider's tables whose keys are not already
        /// taken.
        /// </summary>
        private CacheKey[] GetScriptTables(string catalog, string schema, string table, string[] tableTypes)
        {
            DataSourceSession session = AcquireLockAndSync();
            TypedList<ColumnSpec2> files = session.EnumerateSchemas();
            NamedDescriptor[] schemas = null;
            // Holds a key for every script table, including those filtered out by table type or
            // name. An inner table with the same key is therefore hidden even when the script
            // table itself is not returned.
            SynchronizedTable<string, CacheKey> tableKeys = new SynchronizedTable<string, CacheKey>();
            TableInfoCollection tables = new TableInfoCollection();
            int scriptTypes = GetEnabledScriptTypes();
            using (Cursor2<ColumnSpec2> cursor = files.CreateEnumerator())
            {
                while (cursor.MoveNext())
                {
                    string fileName = cursor.Current.GetValue("rsb:filename");
                    if (!StringUtil.EndsWith(fileName, ".rsd", true))
                    {
                        continue;
                    }
                    SourceLocation location = session.ResolveLocation(fileName, scriptTypes);
                    if (location == null)
                    {
                        continue;
                    }
                    SchemaRowWriter loader = session.CreateLoader(location);
                    DataOperation operation = loader.Document.GetOperation();
                    if (operation == null)
                    {
                        continue;
                    }
                    string tableName;
                    // Naming follows the same rule as in GetFunctions: the title without spaces
                    // for provider scripts, the file name otherwise.
                    if (DataSourceSession.ProviderFlag == location.Origin)
                    {
                        tableName = operation.Title.Replace(" ", "");
                    }
                    else
                    {
                        tableName = GetScriptName(fileName);
                    }

                    bool hidden = false;
                    TypedList<string> properties = new TypedList<string>();
                    string scriptCatalog = null;
                    string scriptSchema = null;
                    string tableType = null;
                    if (operation.OtherAttributes != null && operation.OtherAttributes.GetCount() > 0)
                    {
                        // An "isinternal" attribute skips the script whatever its value.
                        if (operation.OtherAttributes.ContainsKey("isinternal"))
                        {
                            continue;
                        }
                        // The hidden flag, catalog, schema and table type are taken out; every
                        // other attribute becomes an "other:" property.
                        AttributeEnumerator enumerator = operation.OtherAttributes.EnumerateKeys();
                        while (enumerator.MoveNext())
                        {
                            string key = (string)enumerator.GetCurrentKey();
                            string value = (string)operation.OtherAttributes.GetValue(key);
                            if (StringUtil.EqualsIgnoreCase("IsHidden", key))
                            {
                                hidden = StringUtil.ParseBool(value, false);
                            }
                            else if (StringUtil.EqualsIgnoreCase("catalog", key))
                            {
                                scriptCatalog = value;
                            }
                            else if (StringUtil.EqualsIgnoreCase("schema", key))
                            {
                                scriptSchema = value;
                            }
                            else if (StringUtil.EqualsIgnoreCase("tabletype", key))
                            {
                                tableType = value;
                            }
                            else
                            {
                                CredentialManagerBase.AddProperty(properties, "other:" + key, value);
                            }
                        }
                    }
                    // File-origin scripts expose their location content as a "Location" property.
                    if (location.Origin == DataSourceSession.FileFlag)
                    {
                        CredentialManagerBase.AddProperty(properties, "Location", location.Content);
                    }
                    // Without an explicit tabletype attribute, the type comes from the methods,
                    // and an invalid method list throws from here.
                    if (StringUtil.IsNullOrEmpty(tableType))
                    {
                        tableType = GetTableType(operation.Methods);
                    }
                    bool include = true;
                    // The table-type filter and the name filter, which ignores case, only decide
                    // inclusion in the result; the key is still recorded below.
                    if (tableTypes != null)
                    {
                        include = StringUtil.Contains(tableTypes, tableType);
                    }
                    if (table != null && !StringUtil.EqualsIgnoreCase(table, tableName))
                    {
                        include = false;
                    }
                    string scriptProperties = StringUtil.IsNullOrEmpty(operation.Properties) ? null : operation.Properties;
                    string description = StringUtil.IsNullOrEmpty(operation.Description) ? "" : operation.Description;
                    if (schemas == null)
                    {
                        schemas = GetCatalogSchemaPairs(catalog, schema);
                    }
                    foreach (NamedDescriptor entry in schemas)
                    {
                        string entryCatalog = entry.GetName();
                        string entrySchema = entry.GetDescription();
                        // A script that names a catalog or schema is placed only under the pairs
                        // that match it. A script without one appears under every pair.
                        if (!StringUtil.IsNullOrEmpty(scriptCatalog) && !StringUtil.EqualsIgnoreCase(scriptCatalog, entryCatalog))
                        {
                            continue;
                        }
                        if (!StringUtil.IsNullOrEmpty(scriptSchema) && !StringUtil.EqualsIgnoreCase(scriptSchema, entrySchema))
                        {
                            continue;
                        }
                        CacheKey entryTable = new CacheKey(entryCatalog, entrySchema, tableName, tableType, scriptProperties, description, hidden, properties);
                        tableKeys.Swap(GetTableKey(entryTable), entryTable);
                        if (include)
                        {
                            tables.Append(entryTable);
                        }
                    }
                }
            }
            // Sorting covers only the script tables; inner tables follow in their own order.
            tables.Sort();
            TypedList<CacheKey> result = tables.GetInnerList();
            if (innerProvider != null)
            {
                CacheKey[] innerTables = innerProvider.GetProcedures(catalog, schema, table, tableTypes);
                if (innerTables != null)
                {
                    foreach (CacheKey innerTable in innerTables)
                    {
                        // Each inner table's key is recorded once it is added, so repeated inner
                        // tables are also reduced to one.
                        if (!tableKeys.ContainsKey(GetTableKey(innerTable)))
                        {
                            result.Add(innerTable);
                            tableKeys.Swap(GetTableKey(innerTable), innerTable);
                        }
                    }
                }
            }
            return result.ToTypedArray(typeof(CacheKey));
        }

        /// <summary>
        /// Lowercase key from name, qualifier, schema name and display name, each followed by a dot
        /// except the last, with empty parts left out. Example: "A","B","","D" gives "a.b.d".
        /// </summary>
        private static string GetColumnKey(ColumnMetadata column)
        {
            TextBuilder key = new TextBuilder();
            if (!StringUtil.IsNullOrEmpty(column.GetName()))
            {
                key.Append(column.GetName() + ".");
            }
            if (!StringUtil.IsNullOrEmpty(column.GetQualifier()))
            {
                key.Append(column.GetQualifier() + ".");
            }
            if (!StringUtil.IsNullOrEmpty(column.GetSchemaName()))
            {
                key.Append(column.GetSchemaName() + ".");
            }
            if (!StringUtil.IsNullOrEmpty(column.GetDisplayName()))
            {
                key.Append(column.GetDisplayName());
            }
            return key.ToString().ToLower();
        }

        /// <summary>
        /// Lowercase key of schema, table and InternalTableName (or GetColumn when that is absent).
        /// Example: "dbo","Main","Orders" gives "dbo.main.orders".
        /// </summary>
        private static string GetTableKey(CacheKey table)
        {
            TextBuilder key = new TextBuilder();
            if (!StringUtil.IsNullOrEmpty(table.GetSchema()))
            {
                key.Append(table.GetSchema() + ".");
            }
            if (!StringUtil.IsNullOrEmpty(table.GetTable()))
            {
                key.Append(table.GetTable() + ".");
            }
            string tableName = table.LookupValue("InternalTableName");
            if (tableName == null)
            {
                tableName = table.GetColumn();
            }
            key.Append(tableName);
            return key.ToString().ToLower();
        }

        /// <summary>
        /// Derives the table type from a methods list. Empty gives "TABLE" and a lone "GET" gives
        /// "VIEW"; any other lone method throws. In a list, GET is required, and POST, MERGE or
        /// DELETE makes it "TABLE". Example: "GET,PUT" gives "VIEW", "GET,POST" gives "TABLE",
        /// "POST,DELETE" throws.
        /// </summary>
        private static string GetTableType(string methods)
        {
            if (StringUtil.IsNullOrEmpty(methods))
            {
                return "TABLE";
            }
            if (!methods.Contains(","))
            {
                if (StringUtil2.EqualsNoCase(methods, "GET"))
                {
                    return "VIEW";
                }
                throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }

            bool hasGet = false;
            bool hasPost = false;
            bool hasMerge = false;
            bool hasDelete = false;
            foreach (string method in StringUtil.Tokenize(methods, true, ", "))
            {
                if (StringUtil2.EqualsNoCase(method, "GET"))
                {
                    hasGet = true;
                }
                else if (StringUtil2.EqualsNoCase(method, "POST"))
                {
                    hasPost = true;
                }
                else if (StringUtil2.EqualsNoCase(method, "MERGE"))
                {
                    hasMerge = true;
                }
                else if (StringUtil2.EqualsNoCase(method, "DELETE"))
                {
                    hasDelete = true;
                }
            }
            if (!hasGet)
            {
                throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            return hasPost || hasMerge || hasDelete ? "TABLE" : "VIEW";
        }

        /// <summary>
        /// With no EnabledScriptTypes setting, all three origins are enabled. Otherwise each listed
        /// name FILE, BUILDIN or CUSTOMIZED, ignoring case, adds its flag, so a list of only
        /// unknown names yields 0.
        /// </summary>
        private int GetEnabledScriptTypes()
        {
            string enabled = Settings.GetProperty("EnabledScriptTypes");
            if (StringUtil.IsNullOrEmpty(enabled))
            {
                return DataSourceSession.FileFlag | DataSourceSession.ProviderFlag | DataSourceSession.EngineFlag;
            }
            string[] types = StringUtil.Split(enabled, ",");
            int result = 0;
            if (StringUtil.IndexOfIgnoreCase(types, "FILE") > -1)
            {
                result |= DataSourceSession.FileFlag;
            }
            if (StringUtil.IndexOfIgnoreCase(types, "BUILDIN") > -1)
            {
                result |= DataSourceSession.ProviderFlag;
            }
            if (StringUtil.IndexOfIgnoreCase(types, "CUSTOMIZED") > -1)
            {
                result |= DataSourceSession.EngineFlag;
            }
            return result;
        }

        /// <summary>
        /// Linear search that ignores case over the ten standard keys.
        /// </summary>
        private static bool IsStandardInfoKey(string key)
        {
            for (int index = 0; index < standardInfoKeys.Length; index++)
            {
                if (StringUtil.EqualsIgnoreCase(standardInfoKeys[index], key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the shared array only once; later calls see it already set.
        /// </summary>
        private static void InitStandardInfoKeys()
        {
            if (standardInfoKeys == null)
            {
                string[] keys = new string[10];
                keys[0] = "info:type";
                keys[1] = "info:name";
                keys[2] = "info:datatype";
                keys[3] = "info:iskey";
                keys[4] = "info:isreadonly";
                keys[5] = "info:isnullable";
                keys[6] = "info:description";
                keys[7] = "info:columnsize";
                keys[8] = "info:scale";
                keys[9] = "info:references";
                standardInfoKeys = keys;
            }
        }

        /// <summary>
        /// Copies an ".rsd" script's description into a fresh reader: operation fields as "rsb:"
        /// keys, extra attributes as "other:" keys, and attribute-setting nodes under rowset nodes
        /// as "set:" keys. CreateStatement later copies these "set:" keys into the context.
        /// </summary>
        private static ColumnSpec2 ReadScriptInfo(SchemaRowWriter loader)
        {
            ColumnSpec2 info = SchemaFactory.CreateReader();
            DataOperation operation = loader.Document.GetOperation();
            if (operation != null)
            {
                info.SetValue("rsb:opname", operation.OperationName);
                info.SetValue("rsb:methods", operation.Methods);
                info.SetValue("rsb:properties", operation.Properties);
                info.SetValue("rsb:description", operation.Description);
                if (operation.OtherAttributes != null && operation.OtherAttributes.GetCount() > 0)
                {
                    AttributeEnumerator enumerator = operation.OtherAttributes.EnumerateKeys();
                    while (enumerator.MoveNext())
                    {
                        string key = (string)enumerator.GetCurrentKey();
                        info.SetValue("other:" + key, (string)operation.OtherAttributes.GetValue(key));
                    }
                }
            }

            if (loader.Nodes != null)
            {
                for (int nodeIndex = 0; nodeIndex < loader.Nodes.GetChildCount(); nodeIndex++)
                {
                    ValueSource node = loader.Nodes.GetChild(nodeIndex);
                    // Only children tagged as rowset nodes are searched, and only their children
                    // tagged as attribute sets are read.
                    if (node == null || !(node.Tag is RowSetNode))
                    {
                        continue;
                    }
                    for (int childIndex = 0; childIndex < node.GetChildCount(); childIndex++)
                    {
                        ValueSource child = node.GetChild(childIndex);
                        if (child == null || !(child.Tag is NodeAttributeSet))
                        {
                            continue;
                        }
                        string attribute = null;
                        string value = null;
                        foreach (object item in child.Attributes)
                        {
                            if (!(item is ArgumentItem))
                            {
                                continue;
                            }
                            ArgumentItem argument = (ArgumentItem)item;
                            if (StringUtil.EqualsIgnoreCase("attr", argument.GetName()))
                            {
                                attribute = argument.GetText();
                            }
                            else if (StringUtil.EqualsIgnoreCase("value", argument.GetName()))
                            {
                                value = argument.GetText();
                            }
                        }
                        // An entry is stored only with a non-empty attribute name and a non-null
                        // value, so an empty value is still accepted.
                        if (!StringUtil.IsNullOrEmpty(attribute) && value != null)
                        {
                            info.SetValue("set:" + attribute, value);
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Lists the catalog/schema pairs that objects are reported under, filtered by the
        /// requested names ignoring case. The shape depends on which of the Catalog and Schema
        /// settings are set. With neither set, only the default pair is returned, and only when the
        /// requested names are null or equal to the defaults.
        /// </summary>
        private NamedDescriptor[] GetCatalogSchemaPairs(string catalog, string schema)
        {
            TypedList<NamedDescriptor> pairs = new TypedList<NamedDescriptor>();
            string defaultCatalog = Settings.GetDefaultCatalog();
            string defaultSchema = Settings.GetDefaultSchema();
            if (Settings.IsSet(SettingKey.Catalog) && Settings.IsSet(SettingKey.Schema))
            {
                TypeNameKey[] catalogs = Settings.GetCatalogs();
                // With both settings set and no catalog list, one pass runs with a null catalog
                // name and asks for its schemas.
                int catalogCount = catalogs == null ? 1 : catalogs.Length;
                for (int catalogIndex = 0; catalogIndex < catalogCount; catalogIndex++)
                {
                    string catalogName = null;
                    if (catalogs != null)
                    {
                        catalogName = catalogs[catalogIndex].GetName();
                        if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, catalogName))
                        {
                            continue;
                        }
                    }
                    NamedDescriptor[] schemas = Settings.GetSchemas(catalogName);
                    for (int schemaIndex = 0; schemas != null && schemaIndex < schemas.Length; schemaIndex++)
                    {
                        NamedDescriptor entry = schemas[schemaIndex];
                        if (schema != null && !StringUtil.EqualsIgnoreCase(schema, entry.GetDescription()))
                        {
                            continue;
                        }
                        // Schemas without a catalog name are renamed to carry the catalog of this
                        // pass.
                        if (entry.GetName() == null)
                        {
                            entry = NamedDescriptor.Rename(entry, catalogName, entry.GetDescription());
                        }
                        pairs.Add(entry);
                    }
                }
            }
            else if (Settings.IsSet(SettingKey.Catalog))
            {
                TypeNameKey[] catalogs = Settings.GetCatalogs();
                if (catalogs != null && catalogs.Length > 0)
                {
                    foreach (TypeNameKey catalogKey in catalogs)
                    {
                        if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, catalogKey.GetName()))
                        {
                            continue;
                        }
                        // With only catalogs configured, each catalog is paired with the default
                        // schema, and a requested schema other than the default yields nothing.
                        if (schema != null && !StringUtil.EqualsIgnoreCase(schema, defaultSchema))
                        {
                            continue;
                        }
                        pairs.Add(new NamedDescriptor(catalogKey.GetName(), defaultSchema, null));
                    }
                }
            }
            else if (Settings.IsSet(SettingKey.Schema))
            {
                NamedDescriptor[] schemas = Settings.GetSchemas(defaultCatalog);
                for (int schemaIndex = 0; schemas != null && schemaIndex < schemas.Length; schemaIndex++)
                {
                    NamedDescriptor entry = schemas[schemaIndex];
                    // With only schemas configured, every schema belongs to the default catalog,
                    // so a different requested catalog yields nothing.
                    if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, defaultCatalog))
                    {
                        continue;
                    }
                    if (entry.GetName() == null)
                    {
                        entry = NamedDescriptor.Rename(entry, defaultCatalog, entry.GetDescription());
                    }
                    if (schema != null && !StringUtil.EqualsIgnoreCase(schema, entry.GetDescription()))
                    {
                        continue;
                    }
                    pairs.Add(entry);
                }
            }
            else if ((catalog == null || StringUtil.EqualsIgnoreCase(catalog, defaultCatalog)) && (schema == null || StringUtil.EqualsIgnoreCase(schema, defaultSchema)))
            {
                pairs.Add(new NamedDescriptor(defaultCatalog, defaultSchema, null));
            }
            return pairs.ToArray();
        }
    }
}
