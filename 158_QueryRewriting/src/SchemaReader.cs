/*
 * Wraps an inner IDataSource, reached through the base class's GetInner and inner, and reworks
 * each metadata result it returns according to the connection's ServerConfiguration flags. When
 * returnCatalog or returnSchema is off, catalog and schema names are set to null; when
 * upperCaseIdentifiers is on, identifiers are passed through StringUtil.Gf; some results get extra
 * rewrites such as ordinal renumbering or type changes. Each logging override has the same shape:
 * LogStart before the inner call, then a timed LogSuccess with the result count after rewriting,
 * or LogFailure and a rethrow on any exception. Table queries are built by CollectTables, which
 * can merge inner results with table and view lists configured on the connection and parsed by
 * ParseTableList.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {

internal sealed class SchemaReader : ForwardingProvider, IEntryLookup {
    /// <summary>
    /// The same DataConnection passed to the base constructor; every override reads its settings,
    /// properties, logger and default names from here.
    /// </summary>
    private DataConnection connection;

    /// <summary>
    /// The base constructor receives the connection first and the source second, the reverse of
    /// this constructor's parameter order.
    /// </summary>
    public SchemaReader(IDataSource source, DataConnection dataConnection) : base(dataConnection, source) {
        connection = dataConnection;
    }

    public override NamedValues[] GetTables() {
        NamedValues[] catalogs;
        ServerConfiguration instructions;
        long start;
        long elapsed;
        NamedValues[] clone;

        // No argument applies to a catalog query, so LogStart prints <NULL> in the message slot.
        LogStart("Executing catalog query", null);
        // ArrayUtil.h() is sampled before the inner call and again after rewriting; the difference
        // is the value LogSuccess prints in its ms slot.
        start = ArrayUtil.h();
        try {
            catalogs = GetInner().GetTables();

            // A null result skips the settings check, is logged as 0 results and is returned as
            // null.
            if (catalogs != null) {
                // Settings are initialized before being read here, whereas most other overrides
                // take them from GetSettingsHandle().
                connection.ConnectionSettingsValues.Initialize(connection);
                instructions = connection.ConnectionSettingsValues;
                // With returnCatalog off, the whole list is replaced by an empty array, so 3
                // catalogs from the inner source become 0 results.
                if (!instructions.returnCatalog) {
                    catalogs = new NamedValues[0];
                }
            }

            elapsed = ArrayUtil.h() - start;
            LogSuccess("Executed  catalog query", null, catalogs, elapsed);

            clone = catalogs;

        } catch (Exception e) {
            // Failures are logged at level 1 with the exception text and then rethrown unchanged;
            // clone is assigned only on the success path.
            LogFailure(1, "Executed  catalog query", null, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    public override SchemaInfo[] GetIndexes(string pattern) {
        SchemaInfo[] schemas;
        ServerConfiguration instructions;
        SchemaInfo[] filteredSchemas;
        bool changed;
        int i;
        SchemaInfo schema;
        string catalog;
        string schemaName;
        long start;
        long elapsed;
        SchemaInfo[] clone;

        LogStart("Executing schema query: [{0}]", pattern);
        start = ArrayUtil.h();
        try {
            schemas = GetInner().GetIndexes(pattern);

            // A null inner result is returned as is, without reading the settings.
            if (schemas != null) {
                instructions = connection.GetSettingsHandle();
                // The per-row pass runs only when at least one flag calls for a rewrite; otherwise
                // the inner array is returned untouched.
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema) {
                    // A fresh array of the same length is filled here rather than writing into the
                    // inner result, and rows that need no change are reused as they are.
                    filteredSchemas = new SchemaInfo[schemas.Length];

                    for (i = 0; i < schemas.Length; i++) {
                        schema = schemas[i];
                        // v() is taken as the catalog and t() as the schema name, and both go back
                        // to SchemaInfo.W in that order.
                        catalog = schema.v();
                        schemaName = schema.t();
                        // changed decides whether a copy is made: nulling counts only when a value
                        // was present, but the Gf step always marks the row, so with
                        // upperCaseIdentifiers on every row is copied.
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schemaName = StringUtil.Gf(schemaName);
                            changed = true;
                        }
                        if (changed) {
                            filteredSchemas[i] = SchemaInfo.W(schema, catalog, schemaName);
                        } else {
                            filteredSchemas[i] = schema;
                        }
                    }

                    schemas = filteredSchemas;
                }
            }

            elapsed = ArrayUtil.h() - start;
            LogSuccess("Executed  schema query: [{0}]", pattern, schemas, elapsed);

            clone = schemas;

        } catch (Exception e) {
            LogFailure(1, "Executed  schema query: [{0}]", pattern, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    /// <summary>
    /// Delegates all the work, including the settings rewrites, to CollectTables and only adds
    /// timing and logging around it, keyed by the table name pattern.
    /// </summary>
    public override TableInfo[] GetForeignKeys(string catalogName, string schemaName, string tableNamePattern, string[] tableTypes) {
        long start;

        LogStart("Executing table schema query: [{0}]", tableNamePattern);
        start = ArrayUtil.h();
        try {

            TableInfo[] tables = CollectTables(catalogName, schemaName, tableNamePattern, tableTypes);
            long end = ArrayUtil.h();
            LogSuccess("Executed  table schema query: Table: [{0}]", tableNamePattern, tables, end - start);
            return tables;

        } catch (Exception e) {
            LogFailure(1, "Executed  table schema query: Table: [{0}]", tableNamePattern, "Error: {0}", e);
            throw;
        }
    }

    public override ColumnDescriptor[] GetViews(string catalogName, string schemaName, string tableName, string columnNamePattern) {
        ColumnDescriptor[] columns;
        ServerConfiguration instructions;
        bool resetOrdinals;
        long start;
        ColumnDescriptor[] clone;
        bool changed;
        int i;
        int newOrdinal;
        ColumnDescriptor column;
        ColumnDescriptor previous;
        string catalog;
        string schema;
        string table;
        string columnName;
        int ordinal;

        LogStart("Executing column schema query: [{0}]", tableName);
        start = ArrayUtil.h();
        try {
            // Unlike the other overrides, the settings handle and the ordinal flag are read before
            // the null check, so they are fetched even when the inner source returns null.
            columns = GetInner().GetViews(catalogName, schemaName, tableName, columnNamePattern);
            instructions = connection.GetSettingsHandle();
            // resetOrdinals is on when StringUtil.ns returns a position above -1 for "Columns" in
            // the string array stored under ConnectionFlag.ZeroBasedOrdinals.
            resetOrdinals = StringUtil.ns((string[]) connection.ReadRawProperty(ConnectionFlag.ZeroBasedOrdinals), "Columns") > -1;
            // Rows are replaced in place in the array the inner source returned; no copy is made.
            if (columns != null && (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema || resetOrdinals)) {
                i = 0;
                newOrdinal = 0;

                while (i < columns.Length) {
                    column = columns[i];
                    // The locals catalog, schema, table and columnName come from GetColumnName,
                    // GetTableName, GetSchemaName and GetNativeTypeName, and the comparison with
                    // the previous row below uses the same pairing.
                    catalog = column.GetColumnName();
                    schema = column.GetTableName();
                    table = column.GetSchemaName();
                    columnName = column.GetNativeTypeName();
                    ordinal = column.GetOrdinal();
                    changed = false;
                    if (!instructions.returnCatalog) {
                        if (catalog != null) {
                            catalog = null;
                            changed = true;
                        }
                    }
                    if (!instructions.returnSchema) {
                        if (schema != null) {
                            schema = null;
                            changed = true;
                        }
                    }
                    // As in GetIndexes, this step always marks the row changed, so every row is
                    // rebuilt when upperCaseIdentifiers is on.
                    if (instructions.upperCaseIdentifiers) {
                        catalog = StringUtil.Gf(catalog);
                        schema = StringUtil.Gf(schema);
                        table = StringUtil.Gf(table);
                        columnName = StringUtil.Gf(columnName);
                        changed = true;
                    }
                    // newOrdinal counts up from 0 and restarts at 0 whenever the table, schema or
                    // catalog differs from the previous row; for example, rows A.x, A.y, B.z with
                    // ordinals 1, 2, 1 become 0, 1, 0.
                    if (resetOrdinals) {
                        if (i > 0) {
                            // columns[i - 1] has already been replaced if it changed, so the
                            // comparison sees its rewritten names, which line up with the
                            // rewritten values of the current row.
                            previous = columns[i - 1];
                            if (!StringUtil.nk(table, previous.GetSchemaName())
                                    || !StringUtil.nk(schema, previous.GetTableName())
                                    || !StringUtil.nk(catalog, previous.GetColumnName())) {
                                newOrdinal = 0;
                            }
                        }
                        // A row is rebuilt for ordinal reasons only when its stored ordinal
                        // differs from the counter.
                        if (ordinal != newOrdinal) {
                            ordinal = newOrdinal;
                            changed = true;
                        }
                        newOrdinal++;
                    }
                    if (changed) {
                        // The rebuilt descriptor passes table and columnName twice each and copies
                        // every other property from the original row.
                        columns[i] = ColumnDescriptor.CreateWithFlags(column, ordinal, catalog, schema, table, table, columnName, columnName, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName());
                    }
                    i++;
                }
            }
            long end = ArrayUtil.h();
            LogSuccess("Executed  column schema query: [{0}]", tableName, columns, end - start);

            clone = columns;

        } catch (Exception e) {
            LogFailure(1, "Executed  column schema query: [{0}]", tableName, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    public override ProcedureInfo[] GetSynonyms(string catalogName, string schemaName, string procedureName) {
        ProcedureInfo[] procedures;
        ServerConfiguration instructions;
        int i;
        ProcedureInfo procedure;
        string catalog, schema, name;
        bool changed;
        long start;
        long end;
        ProcedureInfo[] clone;

        LogStart("Executing procedure schema query: [{0}]", procedureName);
        start = ArrayUtil.h();
        try {
            procedures = GetInner().GetSynonyms(catalogName, schemaName, procedureName);
            if (procedures != null) {
                instructions = connection.GetSettingsHandle();
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema) {
                    // Rewritten rows overwrite slots in the inner array directly instead of going
                    // into a new array.
                    for (i = 0; i < procedures.Length; i++) {
                        procedure = procedures[i];
                        // t() is taken as the catalog, v() as the schema and h() as the name;
                        // ProcedureInfo.Y receives them in that order, with u(), q() and o()
                        // copied from the original.
                        catalog = procedure.t();
                        schema = procedure.v();
                        name = procedure.h();
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schema != null) {
                                schema = null;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schema = StringUtil.Gf(schema);
                            name = StringUtil.Gf(name);
                            changed = true;
                        }
                        if (changed) {
                            procedures[i] = ProcedureInfo.Y(procedure, catalog, schema, name, procedure.u(), procedure.q(), procedure.o());
                        }
                    }
                }
            }
            end = ArrayUtil.h();
            LogSuccess("Executed procedure schema query: [{0}]", procedureName, procedures, end - start);

            clone = procedures;

        } catch (Exception e) {
            LogFailure(1, "Executed procedure schema query: [{0}]", procedureName, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    public override ParameterInfo2[] GetTriggers(string catalogName, string schemaName, string procedureName) {
        ParameterInfo2[] parameters;
        ServerConfiguration instructions;
        ParameterInfo2 parameter;
        string catalog, schema, name, parameterName;
        bool changed;
        int parameterType;
        int i;
        long start;
        long end;
        ParameterInfo2[] clone;

        LogStart("Executing procedure parameters schema query: [{0}]", procedureName);
        start = ArrayUtil.h();
        try {
            parameters = GetInner().GetTriggers(catalogName, schemaName, procedureName);
            if (parameters != null) {
                instructions = connection.GetSettingsHandle();
                // mapResultColumnsAsOutParameters also starts the per-row pass, even when no
                // naming flag is set.
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema || instructions.mapResultColumnsAsOutParameters) {
                    for (i = 0; i < parameters.Length; i++) {
                        parameter = parameters[i];
                        catalog = parameter.F();
                        schema = parameter.G();
                        name = parameter.t();
                        parameterName = parameter.j();
                        parameterType = parameter.u();
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schema != null) {
                                schema = null;
                                changed = true;
                            }
                        }
                        if (instructions.mapResultColumnsAsOutParameters) {
                            // With that flag on, a parameter type code of 3 is changed to 4; all
                            // other codes are kept.
                            if (parameterType == 3) {
                                parameterType = 4;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schema = StringUtil.Gf(schema);
                            name = StringUtil.Gf(name);
                            parameterName = StringUtil.Gf(parameterName);
                            changed = true;
                        }
                        if (changed) {
                            // The rebuilt entry carries the possibly changed parameterType, and
                            // k() and B() are copied ahead of the names.
                            parameters[i] = ParameterInfo2.B(parameter, parameter.k(), parameter.B(), catalog, schema, name, parameterName, parameterType, parameter.o(), parameter.L(), parameter.v(), parameter.N(), parameter.z(), parameter.Xw(), parameter.XX(), parameter.Xk());
                        }
                    }
                }
            }
            end = ArrayUtil.h();
            LogSuccess("Executed procedure parameters schema query: [{0}]", procedureName, parameters, end - start);

            clone = parameters;

        } catch (Exception e) {
            LogFailure(1, "Executed procedure parameters schema query: [{0}]", procedureName, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    /// <summary>
    /// Same rewrite as GetSynonyms, but it takes schema and procedure name patterns and rebuilds
    /// through ProcedureInfo.W, which also carries F().
    /// </summary>
    public override ProcedureInfo[] GetConstraints(string catalogName, string schemaNamePattern, string procedureNamePattern) {
        ProcedureInfo[] procedures;
        ServerConfiguration instructions;
        ProcedureInfo procedure;
        int i;
        string catalog, schema, name;
        bool changed;
        long start;
        long end;
        ProcedureInfo[] clone;

        LogStart("Executing procedure schema query: [{0}]", procedureNamePattern);
        start = ArrayUtil.h();
        try {
            procedures = GetInner().GetConstraints(catalogName, schemaNamePattern, procedureNamePattern);
            if (procedures != null) {
                instructions = connection.GetSettingsHandle();
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema) {
                    for (i = 0; i < procedures.Length; i++) {
                        procedure = procedures[i];
                        catalog = procedure.t();
                        schema = procedure.v();
                        name = procedure.h();
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schema != null) {
                                schema = null;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schema = StringUtil.Gf(schema);
                            name = StringUtil.Gf(name);
                            changed = true;
                        }
                        if (changed) {
                            procedures[i] = ProcedureInfo.W(procedure, catalog, schema, name, procedure.F(), procedure.u(), procedure.q(), procedure.o());
                        }
                    }
                }
            }
            end = ArrayUtil.h();
            LogSuccess("Executed procedure schema query: [{0}]", procedureNamePattern, procedures, end - start);

            clone = procedures;

        } catch (Exception e) {
            LogFailure(1, "Executed procedure schema query: [{0}]", procedureNamePattern, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    /// <summary>
    /// Like GetTriggers without the type mapping; ParameterInfo2.h also receives P() between the
    /// name and parameterName and keeps the original u() type.
    /// </summary>
    public override ParameterInfo2[] GetPartitions(string catalogName, string schemaNamePattern, string procedureNamePattern) {
        ParameterInfo2[] parameters;
        ServerConfiguration instructions;
        ParameterInfo2 parameter;
        int i;
        string catalog, schema, name, parameterName;
        bool changed;
        long start;
        long end;
        ParameterInfo2[] clone;

        LogStart("Executing procedure parameters schema query: [{0}]", procedureNamePattern);
        start = ArrayUtil.h();
        try {
            parameters = GetInner().GetPartitions(catalogName, schemaNamePattern, procedureNamePattern);
            if (parameters != null) {
                instructions = connection.GetSettingsHandle();
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema) {
                    for (i = 0; i < parameters.Length; i++) {
                        parameter = parameters[i];
                        catalog = parameter.F();
                        schema = parameter.G();
                        name = parameter.t();
                        parameterName = parameter.j();
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schema != null) {
                                schema = null;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schema = StringUtil.Gf(schema);
                            name = StringUtil.Gf(name);
                            parameterName = StringUtil.Gf(parameterName);
                            changed = true;
                        }
                        if (changed) {
                            parameters[i] = ParameterInfo2.h(parameter, parameter.k(), parameter.B(), catalog, schema, name, parameter.P(), parameterName, parameter.u(), parameter.o(), parameter.L(), parameter.v(), parameter.N(), parameter.z(), parameter.Xw(), parameter.XX(), parameter.Xk());
                        }
                    }
                }
            }
            end = ArrayUtil.h();
            LogSuccess("Executed procedure parameters schema query: [{0}]", procedureNamePattern, parameters, end - start);

            clone = parameters;

        } catch (Exception e) {
            LogFailure(1, "Executed procedure parameters schema query: [{0}]", procedureNamePattern, "Error: {0}", e);
            throw;
        }
        return clone;
    }

    public override ConnectionSettings[] GetSequences(string catalogName, string schemaName, string tableName) {
        ConnectionSettings[] indexes;
        ServerConfiguration instructions;
        ConnectionSettings index;
        string catalog, schema, table, column, indexName;
        bool changed;
        long start;
        long end;
        ConnectionSettings[] clone;

        LogStart("Executing indexes schema query: [{0}]", tableName);
        start = ArrayUtil.h();
        try {
            indexes = GetInner().GetSequences(catalogName, schemaName, tableName);
            if (indexes != null) {
                instructions = connection.GetSettingsHandle();
                if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema) {
                    // Five string fields per row go through Gf, but only the first two are cleared
                    // by the return flags.
                    for (int i = 0; i < indexes.Length; i++) {
                        index = indexes[i];
                        // The fields are read as catalog from GetHost, schema from GetDatabase,
                        // table from GetLogin, column from GetSchema and indexName from GetSecret;
                        // CopyWith takes indexName before column.
                        catalog = index.GetHost();
                        schema = index.GetDatabase();
                        table = index.GetLogin();
                        column = index.GetSchema();
                        indexName = index.GetSecret();
                        changed = false;
                        if (!instructions.returnCatalog) {
                            if (catalog != null) {
                                catalog = null;
                                changed = true;
                            }
                        }
                        if (!instructions.returnSchema) {
                            if (schema != null) {
                                schema = null;
                                changed = true;
                            }
                        }
                        if (instructions.upperCaseIdentifiers) {
                            catalog = StringUtil.Gf(catalog);
                            schema = StringUtil.Gf(schema);
                            table = StringUtil.Gf(table);
                            column = StringUtil.Gf(column);
                            indexName = StringUtil.Gf(indexName);
                            changed = true;
                        }
                        if (changed) {
                            indexes[i] = ConnectionSettings.CopyWith(index, catalog, schema, table, indexName, column, index.IsPooling(), index.IsEncrypted(), index.GetTimeout(), index.GetRole(), index.GetRetries());
                        }
                    }
                }
            }
            end = ArrayUtil.h();
            LogSuccess("Executed  indexes schema query: [{0}]", tableName, indexes, end - start);

            clone = indexes;

        } catch (Exception e) {
            // When ExceptionFactory.k returns true for the exception, it is logged at level 2 with
            // a Warning prefix instead of level 1 with Error; in both cases it is rethrown.
            if (ExceptionFactory.k(e)) {
                LogFailure(2, "Executed  indexes schema query: [{0}]", tableName, "Warning: {0}", e);
            } else {
                LogFailure(1, "Executed  indexes schema query: [{0}]", tableName, "Error: {0}", e);
            }
            throw;
        }
        return clone;
    }

    /// <summary>
    /// Logs at level 2 in the MetaSchema category only when a logger exists and Kd reports that
    /// level as enabled, so no formatting happens otherwise; the single {0} in msg is filled with
    /// val, or &lt;NULL&gt; when val is null.
    /// </summary>
    private void LogStart(string msg, string val) {
        CommandContext logger = connection.UO();
        bool isTraceEnabled;

        isTraceEnabled = logger != null && logger.Kd(2, LogCategory.MetaSchema);
        if (isTraceEnabled) {
            string arg = val == null ? "<NULL>" : val;
            msg = StringFormatter.j(msg, new object[] {
                    arg
                });
            connection.N(logger, 2, (ErrorCategory) LogCategory.MetaSchema, msg, new object[0]);
        }
    }

    /// <summary>
    /// Logs at level 1 as the formatted operation text, a space, and then the count and delta; a
    /// null results array counts as 0, so 12 rows with delta 40 end in "Success: 12 results (40
    /// ms)".
    /// </summary>
    private void LogSuccess(string op, string s, INameValueSource[] results, long delta) {
        CommandContext logger = connection.UO();
        bool isInfoEnabled;

        isInfoEnabled = logger != null && logger.Kd(1, LogCategory.MetaSchema);
        if (isInfoEnabled) {
            string arg = s == null ? "<NULL>" : s;
            int count = results == null ? 0 : results.Length;
            connection.N(logger, 1, (ErrorCategory) LogCategory.MetaSchema, StringUtil.Eb("{0}{1}{2}", new string[] {
                    StringFormatter.j(op, new object[] { arg }),
                    " ",
                    StringFormatter.j("Success: {0} results ({1} ms)", new object[] {
                            count,
                            delta
                    })
            }), new object[0]);
        }
    }

    /// <summary>
    /// The caller picks the level (1 for errors, 2 for the warning case in GetSequences), and the
    /// format f receives StringUtil.hR(e) as its only argument.
    /// </summary>
    private void LogFailure(int level, string op, string s, string f, Exception e) {
        CommandContext logger = connection.UO();
        bool isErrorEnabled;

        isErrorEnabled = logger != null && logger.Kd(level, LogCategory.MetaSchema);
        if (isErrorEnabled) {
            string arg = s == null ? "<NULL>" : s;
            connection.N(logger, level, (ErrorCategory) LogCategory.MetaSchema, StringUtil.Eb("{0}{1}{2}", new string[] {
                    StringFormatter.j(op, new object[] { arg }),
                    " ",
                    StringFormatter.j(f, new object[] { StringUtil.hR(e) })
            }), new object[0]);
        }
    }

    public DataReaderWrapper ResolveTable(string tname) {

        // Each lookup forwards only when the inner source implements IEntryLookup; otherwise
        // ResolveTable and ResolveView return null and RemoveCached does nothing.
        if (this.inner is IEntryLookup) {
            return ((IEntryLookup) this.inner).ResolveTable(tname);
        }
        return null;
    }

    public DataReaderWrapper ResolveView(string tname) {

        if (this.inner is IEntryLookup) {
            return ((IEntryLookup) this.inner).ResolveView(tname);
        }
        return null;
    }

    public void RemoveCached(string name) {

        if (this.inner is IEntryLookup) {
            ((IEntryLookup) this.inner).RemoveCached(name);
        }
    }

    /// <summary>
    /// Passed straight to the inner source, with no logging and no settings rewrite.
    /// </summary>
    public override ServerDetails[] GetParameters(string catalogName, string schemaName, string tableName, int nullable) {
        ServerDetails[] sqlPrimaryKeys;
        sqlPrimaryKeys = GetInner().GetParameters(catalogName, schemaName, tableName, nullable);
        return sqlPrimaryKeys;
    }

    /// <summary>
    /// Builds the table list from a plain inner query or from inner queries merged with configured
    /// table and view lists, optionally adds views through a recursive call, and then applies the
    /// settings rewrite to every collected entry.
    /// </summary>
    private TableInfo[] CollectTables(string catalogName, string schemaName, string tableNamePattern, string[] tableTypes) {
        ServerConfiguration instructions;
        IDictionary<string, string> tableTypeFilter;
        TableCollection results;
        TableCollection foundTables;
        TableCollection listedTables;
        TableCollection foundViews;
        TableCollection listedViews;
        string viewName, tableName;
        bool includeAllTables;
        bool includeAllViews;
        bool viewsQueried;
        IDataSource catalogStream;
        TableInfo tableSchema;
        int currentPos;

        // Settings are initialized before use, as in GetTables; ParseTableList later reads the
        // same initialized values.
        connection.ConnectionSettingsValues.Initialize(connection);
        instructions = connection.ConnectionSettingsValues;
        // When tableTypeFilter is null, both configured lists (instructions.tables and
        // instructions.views) are used; when there is a filter, each list is used only if its key,
        // "TABLE" or "VIEW", is present.
        tableTypeFilter = StringUtil.Gx(tableTypes);
        viewName = null;
        tableName = null;
        viewsQueried = false;
        if (tableTypeFilter == null) {
            tableName = instructions.tables;
            viewName = instructions.views;
        } else {
            if (tableTypeFilter.ContainsKey("TABLE")) {
                tableName = instructions.tables;
            }
            if (tableTypeFilter.ContainsKey("VIEW")) {
                viewName = instructions.views;
            }
        }

        results = new TableCollection();
        catalogStream = GetInner();
        // When uu holds for both configured lists, the inner source is queried once with the
        // caller's types and no list merging happens.
        if (StringUtil.uu(tableName) && StringUtil.uu(viewName)) {
            results.h(catalogStream.GetForeignKeys(catalogName, schemaName, tableNamePattern, tableTypes));
            // viewsQueried records that views are already part of the results, which stops the
            // later view-as-table step from adding them again; it is set for a null type list or
            // for any type that ResolveSearchMode maps to 1.
            if (tableTypes == null) {
                viewsQueried = true;
            } else {
                for (int i = 0; i < tableTypes.Length; i++) {
                    string t = tableTypes[i];
                    int pos = connection.ResolveSearchMode(t);
                    if (pos == 1) {
                        viewsQueried = true;
                    }
                }
            }

        } else {
            if (!StringUtil.uu(tableName)) {
                // Tables are fetched with the type list from GetSchemaSourceOrDefault().ld()
                // instead of the caller's tableTypes.
                foundTables = new TableCollection(catalogStream.GetForeignKeys(catalogName, schemaName, tableNamePattern, connection.GetSchemaSourceOrDefault().ld()));
                listedTables = new TableCollection();
                // ParseTableList fills listedTables and returns true when the list contained "*";
                // in that case every table the inner query found is included.
                includeAllTables = ParseTableList(tableName, listedTables, true, catalogName, schemaName);
                if (includeAllTables) {
                    results.v((ITableCollection<TableInfo>) foundTables);
                }

                // For each listed entry, looked up by u, r and t: if it was found and "*" was not
                // given, the found entry is added; if "*" was given, it is already present and is
                // skipped; if it was not found, the listed placeholder is added, so "*, extra"
                // with found {a, b} gives a, b, extra.
                using (Enumerator2<TableInfo> enumerator = ((ITableCollection<TableInfo>) listedTables).q().M()) {
                    while (enumerator.MoveNext()) {
                        tableSchema = enumerator.Current;
                        currentPos = foundTables.r(tableSchema.u(), tableSchema.r(), tableSchema.t());
                        if (currentPos > -1) {
                            if (!includeAllTables) {
                                results.F(foundTables.o(currentPos));
                            }
                        } else {
                            results.F(tableSchema);
                        }
                    }
                }
            }

            if (!StringUtil.uu(viewName)) {
                // Views use the type list from lO() and set viewsQueried, so the view-as-table
                // step later does not fetch them a second time.
                foundViews = new TableCollection(catalogStream.GetForeignKeys(catalogName, schemaName, tableNamePattern, connection.GetSchemaSourceOrDefault().lO()));
                viewsQueried = true;
                listedViews = new TableCollection();
                includeAllViews = ParseTableList(viewName, listedViews, false, catalogName, schemaName);
                if (includeAllViews) {
                    results.v((ITableCollection<TableInfo>) foundViews);
                }

                using (Enumerator2<TableInfo> enumerator = ((ITableCollection<TableInfo>) listedViews).q().M()) {
                    while (enumerator.MoveNext()) {
                        tableSchema = enumerator.Current;
                        currentPos = foundViews.r(tableSchema.u(), tableSchema.r(), tableSchema.t());
                        if (currentPos > -1) {
                            if (!includeAllViews) {
                                results.F(foundViews.o(currentPos));
                            }
                        } else {
                            results.F(tableSchema);
                        }
                    }
                }
            }

        }
        // The rewrite pass covers every collected entry and replaces changed ones by index through
        // results.h(i, ...).
        if (instructions.upperCaseIdentifiers || !instructions.returnCatalog || !instructions.returnSchema || instructions.returnViewsAsTables) {
            int count = results.j();
            for (int i = 0; i < count; i++) {
                TableInfo tableSchema1 = results.o(i);
                string catalog = tableSchema1.u();
                string schema = tableSchema1.r();
                string name = tableSchema1.t();
                string type = tableSchema1.F();

                bool changed = false;
                if (!instructions.returnCatalog) {
                    if (catalog != null) {
                        catalog = null;
                        changed = true;
                    }
                }
                if (!instructions.returnSchema) {
                    if (schema != null) {
                        schema = null;
                        changed = true;
                    }
                }
                if (instructions.upperCaseIdentifiers) {
                    catalog = StringUtil.Gf(catalog);
                    schema = StringUtil.Gf(schema);
                    name = StringUtil.Gf(name);
                    changed = true;
                }
                // With returnViewsAsTables, an entry whose type StringUtil.nU matches against lO()
                // is retyped to "TABLE".
                if (instructions.returnViewsAsTables && StringUtil.nU(connection.GetSchemaSourceOrDefault().lO(), type)) {
                    type = "TABLE";
                    changed = true;
                }

                if (changed) {
                    TableInfo newTableSchema;
                    newTableSchema = TableInfo.I(tableSchema1, catalog, schema, name, type, tableSchema1.M(), tableSchema1.i(), tableSchema1.W());
                    results.h(i, newTableSchema);
                }
            }
        }

        // Views are added as tables only when returnViewsAsTables is on and either no type filter
        // was given or the filter includes "TABLE".
        bool addViewsAsTables = false;
        if (instructions.returnViewsAsTables) {
            if (tableTypeFilter != null) {
                addViewsAsTables = tableTypeFilter.ContainsKey("TABLE");
            } else {
                addViewsAsTables = true;
            }
        }

        if (addViewsAsTables && !viewsQueried) {
            // The recursive call passes lO() as its type list, and the entries it appends have
            // already been through the rewrite pass inside that call.
            results.h(CollectTables(catalogName, schemaName, tableNamePattern, connection.GetSchemaSourceOrDefault().lO()));
        }

        return results.q();
    }

    /// <summary>
    /// Turns a comma-separated list of possibly qualified names into placeholder TableInfo entries
    /// of type TABLE or VIEW, and returns whether a "*" entry appeared.
    /// </summary>
    private bool ParseTableList(string tableList, TableCollection tableSchemas, bool isTable, string catalogName, string schemaName) {
        bool includeAll = false;
        if (!StringUtil.uu(tableList)) {
            bool singleQualifier = connection.GetBoolProperty(ConnectionFlag.SingleQualifier, false);
            bool supportsCatalogs = connection.GetBoolProperty(ConnectionFlag.SupportsCatalogs, false);
            bool supportsSchemas = connection.GetBoolProperty(ConnectionFlag.SupportsSchemas, false);
            string defaultCatalogName = connection.GetCatalogName();
            string defaultSchemaName = connection.GetSchemaName();
            // The filter uses the requested catalog or schema only when the connection reports
            // support for it and uu does not hold for the value; otherwise the connection defaults
            // apply.
            string filterCatalogName = supportsCatalogs && !StringUtil.uu(catalogName) ? catalogName : defaultCatalogName;
            string filterSchemaName = supportsSchemas && !StringUtil.uu(schemaName) ? schemaName : defaultSchemaName;

            CommandTextSource tokenizer = new CommandTextSource(tableList);
            while (!tokenizer.RK()) {
                SqlToken token = tokenizer.N();
                // Commas are consumed and skipped; at any other position QueryParser.F parses one
                // name from the tokenizer.
                if (token.x(",")) {
                    tokenizer.t();
                    continue;
                }

                MappingSpec splitter = QueryParser.F(tokenizer);
                // "*" sets includeAll and adds no entry of its own.
                if (splitter.u().Equals("*")) {
                    includeAll = true;
                    continue;
                }
                string splitCatalogName = splitter.j();
                string splitSchemaName = splitter.L();
                // With SingleQualifier set, the parser's schema part moves into the catalog slot
                // when catalogs are supported; otherwise, if only schemas are supported, any
                // catalog part is dropped.
                if (singleQualifier && supportsCatalogs) {
                    splitCatalogName = splitSchemaName;
                    splitSchemaName = null;
                } else if (singleQualifier && supportsSchemas) {
                    splitCatalogName = null;
                }
                // An entry is skipped only when it carries a non-null qualifier, the matching
                // filter value is set, and nk rejects the pair; unqualified entries always pass.
                if ((splitCatalogName != null && !StringUtil.uu(filterCatalogName) && !StringUtil.nk(splitCatalogName, filterCatalogName))
                    || (splitSchemaName != null && !StringUtil.uu(filterSchemaName) && !StringUtil.nk(splitSchemaName, filterSchemaName))) {
                    continue;
                }
                // Missing qualifiers fall back to the filter values, so a bare orders with default
                // catalog C and schema S becomes C.S.orders.
                string tableCatalogName = (splitCatalogName == null ? filterCatalogName : splitCatalogName);
                string tableSchemaName = (splitSchemaName == null ? filterSchemaName : splitSchemaName);
                string listedTableName = (connection.ConnectionSettingsValues.upperCaseIdentifiers ? StringUtil.Gf(splitter.M()) : splitter.M());

                // Placeholders have only the names and type set; the remaining fields are null or
                // false.
                tableSchemas.F(new TableInfo(tableCatalogName, tableSchemaName, listedTableName, (isTable ? "TABLE" : "VIEW"), (string) null, (string) null, false, (IList<string>) null));
            }
        }
        return includeAll;
    }
}

}
