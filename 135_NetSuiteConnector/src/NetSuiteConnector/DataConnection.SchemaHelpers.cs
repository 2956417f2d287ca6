/*
 * Builds schema metadata for a connection: procedure parameters, per-table entries gathered
 * through node.kR, catalog and schema pairs, distinct column data types and custom view files.
 * Each public-facing query turns its catalog, schema and name arguments into RestrictionValue
 * objects with RestrictionValue.G. Values whose A is 1 become concrete names passed to the lookup,
 * and HasRestriction values become filters handed to the collector's jW before the final array is
 * produced. The nested LoggingSchemaReader wraps an inner handler. It brackets each catalog,
 * schema, table, column and procedure call with kD messages and a Clock.u interval, and rewrites
 * returned names according to returnCatalog, returnSchema, upperCaseIdentifiers and the aq
 * setting.
 */
using System;

using System.Collections.Generic;

using NetSuiteConnector;
namespace NetSuiteConnector {

    internal partial class DataConnection : IConnectable, Connection, ILogSink {
        public static object SharedInstance = new object();
        /// <summary>
        /// Counter behind NextId; it is read and advanced only through Interlocked, so concurrent
        /// callers never receive the same value.
        /// </summary>
        private static long ElapsedTicks = 0L;

        /**
         * Returns a unique identifier built from an incrementing counter.
         */
        internal static string NextId() {
            // Interlocked.Increment returns the new value atomically, and string.Concat renders
            // the long in decimal, so the first call in a process yields "1", the next "2", and so
            // on.
            string id = string.Concat(System.Threading.Interlocked.Increment(ref ElapsedTicks));
            return id;
        }

        /// <summary>
        /// The field shadows the type of the same name inside this class, so each operand needs the
        /// full NetSuiteConnector.DefaultFlags qualification to reach the type's constants rather
        /// than this field.
        /// </summary>
        public static uint DefaultFlags = NetSuiteConnector.DefaultFlags.d | NetSuiteConnector.DefaultFlags.s | NetSuiteConnector.DefaultFlags.m | NetSuiteConnector.DefaultFlags.O | NetSuiteConnector.DefaultFlags.b | NetSuiteConnector.DefaultFlags.c | NetSuiteConnector.DefaultFlags.L | NetSuiteConnector.DefaultFlags.X | NetSuiteConnector.DefaultFlags.t;
        private static object cacheLock = new object();
        private static object connectLock = new object();
        private static bool hasLoaded = false;

        /// <summary>
        /// Gathers parameter rows through node.kt into a CommandInfo, then attaches restriction
        /// filters and a fixed ColumnType restriction before returning results.u(). Setting aI and
        /// the "FunctionParameters" entry in setting aq choose one of three lookup paths.
        /// </summary>
        internal ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string function, EV filter) {
            WarningNode node = GetDefaultContext();
            // Catalog, schema and function args are search filters, if they are null then we'll return all
            // values that match determined by the other parameters
            RestrictionValue catalogArg = RestrictionValue.G(catalog, "CatalogName", filter.s);
            RestrictionValue schemaArg = RestrictionValue.G(schema, "SchemaName", filter.s);
            RestrictionValue functionArg = RestrictionValue.G(function, "FunctionName", filter.s);
            CommandInfo results = new CommandInfo();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();

            // When aI is off, the raw arguments go straight to kt and no catalog, schema or
            // function restriction is added; only the ColumnType restriction applies.
            if (!GetBoolSettingOrDefault(ConnectionFeature.aI, false)) {
                results.ja(node.kt(catalog, schema, function));
            } else if (IndexOf(GetSettingValue(ConnectionFeature.aq) as string[], "FunctionParameters") > -1) {
                // We always get this information
                results.ja(node.kt(null, null, null));
                // Here every argument whose A is non-zero becomes a restriction, including A == 1
                // values, because the lookup above was made with all names null.
                if (catalogArg.A != 0) {
                    restrictions.Add(catalogArg);
                }
                if (schemaArg.A != 0) {
                    restrictions.Add(schemaArg);
                }
                if (functionArg.A != 0) {
                    restrictions.Add(functionArg);
                }
            } else {
                // Only an argument with A equal to 1 is passed down as a concrete name; any other
                // A leaves the name null so the lookup is unfiltered and the value is applied
                // later as a restriction.
                string catalogName = (catalogArg.A == 1) ? catalogArg.a : null;
                string schemaName = (schemaArg.A == 1) ? schemaArg.a : null;
                string functionName = (functionArg.A == 1) ? functionArg.a : null;

                // Enumeration of functions happens only when no concrete function name was given,
                // filter.C is set and setting by is true; otherwise a single kt call is made with
                // the resolved names.
                if (functionName == null && filter.C && GetBoolSettingOrDefault(ConnectionFeature.by, true)) {
                    ProcedureFilter options = new ProcedureFilter();
                    // This branch is entered only when the by setting is true, so n is always true
                    // here.
                    options.n = GetBoolSettingOrDefault(ConnectionFeature.by, true);
                    options.j = filter.d;
                    options.X = false;
                    ProcedureInfo2[] functions = GetFunctions(catalogName, schemaName, functionName, options);

                    if (functions != null) {
                        foreach (ProcedureInfo2 info in functions) {
                            // Each function found contributes the rows kt returns for its own d(),
                            // p() and O() values, so parameters of many functions are merged into
                            // one result.
                            results.ja(node.kt(info.d(), info.p(), info.O()));
                        }
                    }
                } else {
                    results.ja(node.kt(catalogName, schemaName, functionName));
                }

                // Values with A equal to 1 were already used as names above, so HasRestriction
                // adds only the values whose A is 2 to 6.
                if (HasRestriction(catalogArg)) {
                    restrictions.Add(catalogArg);
                }

                if (HasRestriction(schemaArg)) {
                    restrictions.Add(schemaArg);
                }

                if (HasRestriction(functionArg)) {
                    restrictions.Add(functionArg);
                }
            }
            // Added on every path, so the final filter always includes this ColumnType restriction
            // in addition to any catalog, schema or function ones.
            RestrictionValue columnType = new RestrictionValue(6, "3", null, "ColumnType");

            restrictions.Add(columnType);

            // Restrictions are handed over after all rows are collected; the list may hold only
            // the ColumnType entry.
            results.jW(restrictions);

            return results.u();
        }

        /// <summary>
        /// Collects IndexInfo2 entries for one table or for every table and view, merged in a
        /// TableResultCollector and filtered by any restriction arguments. TypeMapper.K supplies
        /// entries whenever node.kR returns null.
        /// </summary>
        internal IndexInfo2[] GetTables(string catalog, string schema, string table, TableFilter filter) {

            RestrictionValue catalogArg = RestrictionValue.G(catalog, "CatalogName", filter.l);
            RestrictionValue schemaArg = RestrictionValue.G(schema, "SchemaName", filter.l);
            RestrictionValue tableArg = RestrictionValue.G(table, "TableName", filter.l);
            // Concrete names are taken only from arguments whose A is 1; the others stay null here
            // and may become restrictions below.
            string catalogName = (catalogArg.A == 1) ? catalogArg.a : null;
            string schemaName = (schemaArg.A == 1) ? schemaArg.a : null;
            string tableName = (tableArg.A == 1) ? tableArg.a : null;

            TableResultCollector collector = new TableResultCollector();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            WarningNode node = GetDefaultContext();

            // With aI off the raw catalog, schema and table arguments are used unchanged and no
            // restrictions are added, though collector.y() may still run.
            if (!GetBoolSettingOrDefault(ConnectionFeature.aI, false)) {
                IndexInfo2[] found = node.kR(catalog, schema, table);
                if (found == null) {
                    // A null from kR falls back to TypeMapper.K with the same arguments; the
                    // result of K is added even if it is null.
                    found = TypeMapper.K(this, catalog, schema, table);
                }
                collector.ja(found);
            } else {
                // Only when no concrete table name exists and filter.I is set does the method
                // enumerate tables and views; otherwise a single lookup uses the resolved names.
                if (tableName == null && filter.I) {
                    TableQueryOptions options = new TableQueryOptions();
                    options.k = GetBoolSettingOrDefault(ConnectionFeature.by, true);
                    options.i = filter.K;
                    options.m = false;
                    options.d = true;

                    RecordMetadata[] tables = GetTables(catalog, schema, table, options);
                    RecordMetadata[] views = GetViews(catalog, schema, table, options);

                    // A null list counts as zero, so missing tables or views simply shorten the
                    // combined walk.
                    int tableCount = (tables == null) ? 0 : tables.Length;
                    int viewCount = (views == null) ? 0 : views.Length;
                    int index = 0;
                    int total = tableCount + viewCount;
                    while (index < total) {
                        // One index walks both arrays: with 3 tables and 2 views, indexes 0 to 2
                        // read tables[0..2] and indexes 3 and 4 read views[0] and views[1].
                        RecordMetadata entry = (index < tableCount) ? tables[index] : views[index - tableCount];
                        IndexInfo2[] entryIndexes = node.kR(entry.u(), entry.C(), entry.J());
                        if (entryIndexes == null) {
                            entryIndexes = TypeMapper.K(this, entry.u(), entry.C(), entry.J());
                        }
                        collector.ja(entryIndexes);
                        index++;
                    }
                } else {
                    IndexInfo2[] found = node.kR(catalogName, schemaName, tableName);
                    if (found == null) {
                        found = TypeMapper.K(this, catalogName, schemaName, tableName);
                    }
                    collector.ja(found);
                }

                // Arguments with A equal to 1 were consumed as names above, so only A values 2 to
                // 6 are added as filters.
                if (HasRestriction(catalogArg)) {
                    restrictions.Add(catalogArg);
                }

                if (HasRestriction(schemaArg)) {
                    restrictions.Add(schemaArg);
                }

                if (HasRestriction(tableArg)) {
                    restrictions.Add(tableArg);
                }
            }

            // Called on every path, even with an empty list when aI is off or no argument
            // qualifies.
            collector.jW(restrictions);

            // The optional y() step runs after filtering and before the result array is taken with
            // l().
            if (filter.O) {
                collector.y();
            }

            IndexInfo2[] result = collector.l();

            return result;
        }

        /// <summary>
        /// Resolves the catalog and schema names to use, collects matching SchemaInfo pairs
        /// according to settings df and bK, merges schemas from user-defined views and filters by
        /// restriction arguments. Any exception is wrapped in a SuiteQlException.
        /// </summary>
        private SchemaInfo[] GetSchemaPairs(string catalog, string schema) {
            RestrictionValue catalogArg = RestrictionValue.G(catalog, "CatalogName", true);
            RestrictionValue schemaArg = RestrictionValue.G(schema, "SchemaName", true);
            string catalogName = (catalogArg.A == 1) ? catalogArg.a : null;
            string schemaName = (schemaArg.A == 1) ? schemaArg.a : null;
            CatalogInfo[] catalogs = null;
            TableInfoList schemas = new TableInfoList();
            bool useCatalog = GetBoolSettingOrDefault(ConnectionFeature.df, false);
            bool useSchema = GetBoolSettingOrDefault(ConnectionFeature.bK, false);

            // A missing catalog name is filled from connection properties when df is on: first the
            // property whose name comes from setting A, then the property "catalog". With df off,
            // GetCatalogName supplies it.
            if (catalogName == null) {
                if (useCatalog) {
                    if (!StringUtil.Ot(GetStringProperty(GetStringSetting(ConnectionFeature.A)))) {
                        catalogName = GetStringProperty(GetStringSetting(ConnectionFeature.A));
                    } else if (!StringUtil.Ot(GetStringProperty("catalog"))) {
                        catalogName = GetStringProperty("catalog");
                    }
                } else {
                    catalogName = GetCatalogName();
                }
            }

            // Schema resolution mirrors the catalog step, using setting I, then property "schema",
            // then GetSchemaName when bK is off.
            if (schemaName == null) {
                if (useSchema) {
                    if (!StringUtil.Ot(GetStringProperty(GetStringSetting(ConnectionFeature.I)))) {
                        schemaName = GetStringProperty(GetStringSetting(ConnectionFeature.I));
                    } else if (!StringUtil.Ot(GetStringProperty("schema"))) {
                        schemaName = GetStringProperty("schema");
                    }
                } else {
                    schemaName = GetSchemaName();
                }
            }
            try {
                if (useCatalog && useSchema) {
                    // With no resolved catalog name, DW() supplies the list; otherwise a single
                    // CatalogInfo built from the name is used.
                    catalogs = (catalogName == null) ? DW() : new CatalogInfo[] { new CatalogInfo(catalogName, null) };
                    // When returnCatalog is false and DW() returned an empty array, one
                    // CatalogInfo with a null name is substituted so the loops below still run
                    // once. A null from DW() is left null and produces no pairs.
                    if (!Options.returnCatalog && catalogs != null && catalogs.Length == 0) {
                        catalogs = new CatalogInfo[] { new CatalogInfo(null, null) };
                    }
                    if (catalogs != null && catalogs.Length > 0) {
                        if (schemaName == null) {
                            // With no schema name, Dm is called once per catalog and every
                            // SchemaInfo it returns is added; a null from Dm adds nothing for that
                            // catalog.
                            foreach (CatalogInfo catalogInfo in catalogs) {
                                SchemaInfo[] found = Dm(catalogInfo.C());
                                if (found != null) {
                                    foreach (SchemaInfo schemaInfo in found) {
                                        schemas.jD(schemaInfo);
                                    }
                                }
                            }
                        } else {
                            // With a schema name, each catalog is paired with that same schema
                            // name, so three catalogs give three pairs.
                            foreach (CatalogInfo catalogInfo in catalogs) {
                                schemas.jD(new SchemaInfo(catalogInfo.C(), schemaName, null));
                            }
                        }
                    }
                } else if (useCatalog) {
                    // Catalog-only mode pairs each catalog with schemaName, which may be null; a
                    // null catalog list adds nothing.
                    if (catalogName == null) {
                        catalogs = DW();
                        for (int index = 0; catalogs != null && index < catalogs.Length; index++) {
                            schemas.jD(new SchemaInfo(catalogs[index].C(), schemaName, null));
                        }
                    } else {
                        schemas.jD(new SchemaInfo(catalogName, schemaName, null));
                    }
                } else if (useSchema) {
                    if (schemaName == null) {
                        // Schema-only mode asks Dm with a null catalog and takes its result as is.
                        SchemaInfo[] found = Dm(null);
                        if (found != null) {
                            foreach (SchemaInfo schemaInfo in found) {
                                schemas.jD(schemaInfo);
                            }
                        }
                    } else {
                        schemas.jD(new SchemaInfo(catalogName, schemaName, null));
                    }
                } else {
                    // With neither df nor bK on, exactly one pair made from the resolved names is
                    // returned.
                    schemas.jD(new SchemaInfo(catalogName, schemaName, null));
                }

                // View schemas are merged unless Cache.y() is true or Ot holds for the
                // user-defined views path.
                if (!(Cache.y() || StringUtil.Ot(GetUserDefinedViewsPath()))) {
                    ViewCollection viewSources = new ViewCollection(this, null);

                    // A store object under the UserDefinedViewsStore property is registered before
                    // the path-based source, so it is the first source in the collection.
                    if (GetPropertyValue("UserDefinedViewsStore") != null) {
                        object store = GetPropertyValue("UserDefinedViewsStore");
                        viewSources.G(new UserViewsSource(this, store));
                    }

                    viewSources.G(ViewSourceFactory.J(this, GetUserDefinedViewsPath()));

                    if (viewSources.y()) {
                        SchemaInfo[] viewSchemas = viewSources.V();
                        foreach (SchemaInfo viewSchema in viewSchemas) {
                            // A view schema is added only when FindIndex finds no existing pair
                            // with the same d() and p() values, so duplicates are not added.
                            if (schemas.FindIndex(viewSchema.d(), viewSchema.p()) == -1) {
                                schemas.jD(viewSchema);
                            }
                        }
                    }
                }

                // Restriction filtering runs only when no schema name was resolved by this point.
                // Any argument with non-zero A is included, and jW is skipped when the list is
                // empty.
                if (schemaName == null) {
                    ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();

                    if (catalogArg.A != 0) {
                        restrictions.Add(catalogArg);
                    }

                    if (schemaArg.A != 0) {
                        restrictions.Add(schemaArg);
                    }
                    if (restrictions.cc() > 0) {
                        schemas.jW(restrictions);
                    }

                }
            } catch (Exception exc1) {
                // Errors from any step inside the try, including DW, Dm and the view sources,
                // reach the caller only as this wrapped exception with the original as inner
                // exception.
                throw new SuiteQlException("ConnectionException", ExceptionFormatter.K(exc1), exc1);
            }
            return schemas.ToArray();
        }

        /// <summary>
        /// Creates the ConnectionSetup on first use and returns the same cached instance
        /// afterwards; GetContext and GetDefaultContext depend on it.
        /// </summary>
        private ConnectionSetup GetConnectionHolder() {
            if (setup == null) {
                setup = new ConnectionSetup(this);
            }

            return setup;
        }

        private WarningNode GetDefaultContext() {
            WarningNode context = GetContext(true);
            return context;
        }

        private WarningNode GetContext(bool primary) {
            ConnectionSetup holder = GetConnectionHolder();

            // The primary key is holder.b. XOR with ConnectionSetup.m flips those bits for the
            // non-primary context, and applying the XOR again would give back the primary key.
            long key = holder.b;
            if (!primary) {
                key ^= ConnectionSetup.m;
            }
            WarningNode context = holder.O(key);
            return context;
        }

        /// <summary>
        /// Unlike GetContext, this looks up the context under setup.biq, creating the setup first
        /// if needed.
        /// </summary>
        private WarningNode GetFallbackContext() {
            if (setup == null) {
                setup = new ConnectionSetup(this);
            }
            WarningNode context = setup.O(setup.biq);
            return context;
        }

        private ColumnDescriptor[] GetUniqueColumns(string catalog, string schema, string table) {
            // Columns come from l with its last argument true. Only those whose dk() is true are
            // copied into the new list, so the source list is not modified.
            ColumnList columns = l(catalog, schema, table, true);
            ColumnList unique = new ColumnList();
            foreach (ColumnDescriptor column in columns.u()) {
                if (column.dk()) {
                    unique.jD(column);
                }
            }

            return unique.u();
        }

        private ProcedureInfo[] GetDataTypes(string catalog, string schema, string table) {
            ColumnList columns = new ColumnList();

            // The empty ColumnList assigned above stays in place when l throws and the error is
            // swallowed, so the loop then runs zero times.
            try {
                columns = l(catalog, schema, table, true);
            } catch (Exception exc1) {
                // Rethrowing with a bare throw keeps the original stack trace for exceptions
                // ShouldRethrow selects.
                if (ShouldRethrow(this, exc1)) {
                    throw;
                }
            }

            TypeInfoCollection types = null;
            ConnectionStringDictionary seen = new ConnectionStringDictionary();

            for (int index = 0; index < columns.C(); index++) {
                ColumnDescriptor column = columns.O(index);
                // Columns for which Ot holds on dt() are skipped. The collection is created
                // lazily, so a table whose columns are all skipped returns DateTimeConstants.brk
                // instead of an empty collection's result.
                if (!StringUtil.Ot(column.dt())) {
                    if (types == null) {
                        types = new TypeInfoCollection();
                    }
                    // The same seen dictionary is passed for every column, so TypeMapper.up sees
                    // what earlier columns recorded.
                    types.ja(TypeMapper.up(column, seen));
                }
            }
            if (types != null) {
                return types.J();
            }
            return DateTimeConstants.brk;
        }

        private static bool HasAnyOption(CacheStatus status) {
            // Returns true as soon as any listed flag is set; it is false only when all of them
            // are false.
            return (status.x || status.A || status.p || status.k || status.r || status.I || status.g || status.B || status.B || status.y || status.o);
        }

        private TableListQuery GetResourceStore() {
            // Created on first use and cached, so FindRsdFile reuses one TableListQuery per
            // connection.
            if (resourceStore == null) {
                resourceStore = new TableListQuery(this, null);
            }

            return resourceStore;
        }

        public SettingsData LoadSettingsOrDefault() {
            SettingsData settings;

            try {
                // Any exception from SettingsData.J is replaced by a default SettingsData, so
                // callers receive an object instead of an error from that call.
                settings = SettingsData.J(BuildLogString(), null, null);
            } catch (Exception) {
                settings = new SettingsData();
            }

            return settings;
        }

        /**
         * Given a name see if we are accessing a custom view resource and if so, return the info if it exists
         * </summary>
         * <param name="catalog">The catalog where clause if you are querying for a specific catalog</param>
         * <param name="schema">The schema where clause if you are querying for a specific schema</param>
         * <param name="name">The resource to load</param>
         * <returns>The file system resource for your view</returns>
         */
        private RsdFile FindRsdFile(string catalog, string schema, string name) {
            // A null name returns null before the resource store is touched.
            if (name == null)
                return null;
            TableListQuery store = GetResourceStore();
            // The lookup key is the name with ".rsd" appended, so "Orders" looks for "Orders.rsd".
            RsdFile file = store.M(name + ".rsd");
            if (file == null) {
                return null;
            }
            ItemList<SearchRow> rows = store.b(file);
            if (rows.cc() <= 0) {
                return null;
            }

            // Only the first row read from the file is examined; an empty result rejects the file.
            SearchRow row = rows.qP(0);
            string fileCatalog = row.Fa("other:catalog");
            // A catalog mismatch rejects the file only when both the requested catalog and the
            // file's other:catalog are non-null; if either is null, the check passes.
            if (catalog != null && fileCatalog != null && !StringUtil.yW(catalog, fileCatalog)) {
                return null;
            }

            string fileSchema = row.Fa("other:schema");
            if (schema != null && fileSchema != null && !StringUtil.yW(schema, fileSchema)) {
                return null;
            }

            string fileName = row.Fa("info:name");

            // The name given must match the file's info:name, even when the file was found under
            // that name plus ".rsd".
            if (!StringUtil.yW(name, fileName)) {
                return null;
            }
            return file;
        }

        /**
         * From any owner, generate a clone with no owner
         */
        private static ColumnList CloneColumns(ColumnList source) {
            ItemList<ColumnDescriptor> clones = new ItemList<ColumnDescriptor>();
            if (source != null) {
                for (int index = 0; index < source.C(); index++) {
                    ColumnDescriptor column = source.jR(index);
                    // Each clone takes its loop index as its ordinal and a fixed pattern of
                    // constant arguments, so a source with gaps in its ordinals yields clones
                    // numbered 0, 1, 2 in list order.
                    ColumnDescriptor clone = ColumnDescriptor.s(column, index, column.p(), column.O(), column.G(), column.vR(), column.M(), column.vq(), column.s(), 0, column.w(), column.i(), column.r(), false, false, false, true, false, false, false, column.dU(), null);

                    clones.Add(clone);
                }

            }
            // A null source still yields a ColumnList, built from an empty array.
            ColumnList result = new ColumnList((ColumnDescriptor[])clones.s());

            return result;
        }

        /**
         * Ensure a property name is handled in a case-insensitive manner.
         * Null values are removed from the Dictionary
         */
        private static void SetProperty(ConnectionStringDictionary properties, string name, string value) {
            // Callers must pass a non-null name, since ToLower is called on it; "Schema" and
            // "SCHEMA" both map to the key "schema".
            string key = name.ToLower();

            if (value == null) {
                // Removing only when the key exists makes a null value a no-op for absent keys.
                if (properties.ContainsKey(key)) {
                    properties.Remove(key);
                }
            } else {
                properties.J(key, value);
            }
        }

        private static int IndexOf(string[] values, string value) {
            // A null array returns -1. Otherwise the index of the first element StringUtil.yW
            // matches is returned, so with duplicates the earliest wins.
            if (values != null) {
                for (int index = 0; index < values.Length; index++) {
                    if (StringUtil.yW(values[index], value)) {
                        return index;
                    }
                }
            }
            return -1;
        }

        private static bool HasRestriction(RestrictionValue value) {
            // True for A values 2 to 6 and false for 0, 1 or any other value. Because callers take
            // A equal to 1 as a concrete name, a value is either used as a name or as a filter,
            // never both.
            bool result = (value.A == 4 || value.A == 2 || value.A == 3 || value.A == 5 || value.A == 6);
            return result;
        }

        private static bool ShouldRethrow(DataConnection connection, Exception error) {
            // A SchemaSourceException is returned true regardless of the ReportMetadataExceptions
            // setting.
            if (error is SchemaSourceException) {
                return true;
            }
            if (connection.GetBoolSetting("ReportMetadataExceptions", false)) {
                return true;
            }
            // Swallowed errors are passed to kD with category uu before false is returned, so the
            // caller carries on with its default data.
            connection.kD(1, LogCategory.uu, ExceptionFormatter.K(error), new object[0]);
            return false;
        }

        internal sealed partial class LoggingSchemaReader : DelegatingConnectionWrapper, ILookupHandler {

            /// <summary>
            /// Owner connection used for kD messages and for reading settings after each inner
            /// call.
            /// </summary>
            private DataConnection connection;

            public LoggingSchemaReader(WarningNode node, DataConnection owner) : base(owner, node) {
                connection = owner;
            }

            override public CatalogInfo[] GetCatalogs() {
                // Each wrapper method sends a start message with first argument 2. It then reads
                // Clock.u before and after the inner call, and the difference fills the ms slot of
                // the success message.
                connection.kD(2, LogCategory.us, MessageFormatter2.O("Executing catalog query", new object[0]), new object[0]);

                long start = Clock.u();

                try {
                    CatalogInfo[] catalogs = GetInnerHandler().GetCatalogs();

                    if (catalogs != null) {
                        // Options are loaded from the connection before returnCatalog is read;
                        // with returnCatalog false, a non-null result becomes an empty array while
                        // a null result stays null.
                        connection.Options.Load(connection);
                        ConnectionSettings settings = connection.Options;
                        if (!settings.returnCatalog) {
                            catalogs = new CatalogInfo[0];
                        }
                    }

                    long end = Clock.u();
                    // The success message for catalogs uses first argument 2, while the other
                    // wrapper methods use 1 for their success message.
                    connection.kD(2, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  catalog query", new object[0]),
                        " ", MessageFormatter2.O("Success: {0} results ({1} ms)"
                        , (catalogs == null) ? 0 : catalogs.Length, end - start)), new object[0]);

                    return catalogs;
                } catch (Exception exc1) {
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  catalog query", new object[0]),
                        " ", MessageFormatter2.O("Error: {0}"
                        , StringUtil.kl(exc1))), new object[0]);
                    // The error message is sent before the bare rethrow, so callers still see the
                    // original exception and stack trace.
                    throw;
                }
            }

            override public SchemaInfo[] GetSchemas(string catalog) {
                connection.kD(2, LogCategory.us, MessageFormatter2.O("Executing schema query: [{0}]"
                    , catalog == null ? "<NULL>" : catalog));

                long start = Clock.u();

                try {
                    SchemaInfo[] schemas = GetInnerHandler().GetSchemas(catalog);
                    if (schemas != null) {
                        DataConnection.ConnectionSettings settings = connection.GetSettings2();
                        // The rewrite is skipped only when names are kept as returned:
                        // upperCaseIdentifiers off and both returnCatalog and returnSchema on.
                        if (!(!settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema)) {
                            // A new array is built, so the inner handler's array is not modified;
                            // entries needing no change are reused as they are.
                            SchemaInfo[] adjusted = new SchemaInfo[schemas.Length];
                            for (int index = 0; index < schemas.Length; index++) {
                                SchemaInfo schemaInfo = schemas[index];

                                string catalogName = schemaInfo.d();
                                string schemaName = schemaInfo.p();

                                bool changed = false;

                                // Clearing applies only to non-null names, so changed stays false
                                // when a name was already null.
                                if (!settings.returnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }

                                if (!settings.returnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }

                                // When upperCaseIdentifiers is set, both names go through hz and
                                // the entry is always rebuilt, even if hz returns the same
                                // strings.
                                if (settings.upperCaseIdentifiers) {
                                    catalogName = StringUtil.hz(catalogName);
                                    schemaName = StringUtil.hz(schemaName);
                                    changed = true;
                                }

                                if (changed) {
                                    adjusted[index] = SchemaInfo.O(schemaInfo, catalogName, schemaName);
                                } else {
                                    adjusted[index] = schemaInfo;
                                }
                            }

                            schemas = adjusted;
                        }
                    }

                    long end = Clock.u();
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  schema query: [{0}]"
                        , catalog == null ? "<NULL>" : catalog), " ", MessageFormatter2.O("Success: {0} results ({1} ms)"
                        , (schemas == null) ? 0 : schemas.Length, end - start)), new object[0]);

                    return schemas;
                } catch (Exception exc1) {
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  schema query: [{0}]"
                        , catalog == null ? "<NULL>" : catalog), " ", MessageFormatter2.O("Error: {0}"
                        , StringUtil.kl(exc1))), new object[0]);

                    throw;
                }
            }

            override public RecordMetadata[] GetTables(string catalog, string schema, string table, string[] types) {
                connection.kD(2, LogCategory.us, MessageFormatter2.O("Executing table schema query: [{0}]"
                    , table == null ? "<NULL>" : table));

                long start = Clock.u();

                try {
                    // The result comes from GetTablesAndViews with the same four arguments rather
                    // than from the inner handler.
                    RecordMetadata[] tables = GetTablesAndViews(catalog, schema, table, types);
                    long end = Clock.u();
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  table schema query: Table: [{0}]"
                        , table == null ? "<NULL>" : table), " ", MessageFormatter2.O("Success: {0} results ({1} ms)"
                        , tables == null ? 0 : tables.Length, end - start)), new object[0]);

                    return tables;
                } catch (Exception exc1) {
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  table schema query: Table: [{0}]"
                        , table == null ? "<NULL>" : table), " ", MessageFormatter2.O("Error: {0}"
                        , StringUtil.kl(exc1))), new object[0]);
                    throw;
                }
            }

            override public ColumnDescriptor[] GetColumns(string catalog, string schema, string table, string column) {
                connection.kD(2, LogCategory.us, MessageFormatter2.O("Executing column schema query: [{0}]"
                    , table == null ? "<NULL>" : table));

                long start = Clock.u();

                try {
                    ColumnDescriptor[] columns = GetInnerHandler().GetColumns(catalog, schema, table, column);
                    DataConnection.ConnectionSettings settings = connection.GetSettings2();

                    // Renumbering is on when "Columns" appears in the string array held by setting
                    // aq; a missing or non-array setting gives -1 and leaves it off.
                    bool renumber = DataConnection.IndexOf(connection.GetSettingValue(ConnectionFeature.aq) as string[], "Columns") > -1;
                    // The rewrite is skipped when there are no columns, or when names stay as returned
                    // and renumbering is off. Renumbering is switched on by listing "Columns" in the aq setting.
                    if (columns != null && !(!settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema && !renumber)) {
                        // ordinal counts columns within a run of rows that share table, schema and
                        // catalog, after the names have been adjusted.
                        int ordinal = 0;
                        int index = 0;
                        for (; index < columns.Length; index++) {
                            ColumnDescriptor current = columns[index];
                            string catalogName = current.p();
                            string schemaName = current.O();
                            string tableName = current.G();
                            string columnName = current.M();
                            int position = current.d();

                            bool changed = false;
                            if (!settings.returnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }

                            if (!settings.returnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }
                            if (settings.upperCaseIdentifiers) {
                                catalogName = StringUtil.hz(catalogName);
                                schemaName = StringUtil.hz(schemaName);
                                tableName = StringUtil.hz(tableName);
                                columnName = StringUtil.hz(columnName);
                                changed = true;
                            }
                            if (renumber) {
                                // The first column keeps its own position, while ordinal still
                                // advances. For tables T, T, U with positions 1, 2, 1: the first
                                // stays 1. The second gets ordinal 1 and changes from 2 to 1. The
                                // third starts a new table, so ordinal resets to 0 and its
                                // position changes from 1 to 0.
                                if (index > 0) {
                                    ColumnDescriptor previous = columns[index - 1];
                                    // The comparison uses this column's adjusted names against the
                                    // previous column's stored names. When names are cleared or
                                    // passed through hz, the previous entry at index - 1 has
                                    // already been replaced with its adjusted version in this
                                    // loop.
                                    if (!(StringUtil.yW(tableName, previous.G()) && StringUtil.yW(schemaName, previous.O()) && StringUtil.yW(catalogName, previous.p()))) {
                                        ordinal = 0;
                                    }

                                    if (position != ordinal) {
                                        position = ordinal;
                                        changed = true;
                                    }

                                }
                                ordinal++;
                            }
                            if (changed) {
                                // Changed entries are replaced in place in the array the inner
                                // handler returned. Table and column names are each passed twice
                                // to ColumnDescriptor.s, and the other fields are copied from the
                                // current descriptor.
                                columns[index] = ColumnDescriptor.s(current, position, catalogName, schemaName, tableName, tableName, columnName, columnName, current.s(), current.N(), current.w(), current.i(), current.r(), current.dL(), current.dd(), current.dE(), current.dj(), current.dY(), current.dk(), current.dp(), current.dU(), current.dt());
                            }
                        }
                    }
                    long end = Clock.u();
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  column schema query: [{0}]"
                        , table == null ? "<NULL>" : table), " ", MessageFormatter2.O("Success: {0} results ({1} ms)"
                        , columns == null ? 0 : columns.Length, end - start)), new object[0]);
                    return columns;
                } catch (Exception exc1) {
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed  column schema query: [{0}]"
                        , table == null ? "<NULL>" : table), " ", MessageFormatter2.O("Error: {0}"
                        , StringUtil.kl(exc1))), new object[0]);

                    throw;
                }
            }

            override public ProcedureInfo2[] GetForeignKeys(string catalog, string schema, string procedure) {
                connection.kD(2, LogCategory.us, MessageFormatter2.O("Executing procedure schema query: [{0}]"
                    , procedure == null ? "<NULL>" : procedure));

                long start = Clock.u();

                try {
                    ProcedureInfo2[] procedures = GetInnerHandler().GetForeignKeys(catalog, schema, procedure);
                    if (procedures != null) {
                        DataConnection.ConnectionSettings settings = connection.GetSettings2();
                        // Same skip rule as for schemas: no rewrite when upperCaseIdentifiers is
                        // off and both catalog and schema are returned.
                        if (!(!settings.upperCaseIdentifiers && settings.returnCatalog && settings.returnSchema)) {
                            for (int index = 0; index < procedures.Length; index++) {
                                ProcedureInfo2 info = procedures[index];
                                string catalogName = info.d();
                                string schemaName = info.p();
                                string procedureName = info.O();

                                bool changed = false;

                                if (!settings.returnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!settings.returnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (settings.upperCaseIdentifiers) {
                                    catalogName = StringUtil.hz(catalogName);
                                    schemaName = StringUtil.hz(schemaName);
                                    procedureName = StringUtil.hz(procedureName);
                                    changed = true;
                                }

                                if (changed) {
                                    // Unlike GetSchemas, changed entries overwrite the inner
                                    // handler's array in place. M(), s() and N() are carried over
                                    // from the original entry.
                                    procedures[index] = ProcedureInfo2.s(info, catalogName, schemaName, procedureName, info.M(), info.s(), info.N());
                                }
                            }
                        }
                    }
                    long end = Clock.u();
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed procedure schema query: [{0}]"
                        , procedure == null ? "<NULL>" : procedure), " ", MessageFormatter2.O("Success: {0} results ({1} ms)"
                        , (procedures == null) ? 0 : procedures.Length, end - start)), new object[0]);

                    return procedures;
                } catch (Exception exc1) {
                    connection.kD(1, LogCategory.us, StringUtil.SJ("{0}{1}{2}"
                        , MessageFormatter2.O("Executed procedure schema query: [{0}]"
                        , procedure == null ? "<NULL>" : procedure), " ", MessageFormatter2.O("Error: {0}"
                        , StringUtil.kl(exc1))), new object[0]);

                    throw;
                }
            }
        }
    }
}
