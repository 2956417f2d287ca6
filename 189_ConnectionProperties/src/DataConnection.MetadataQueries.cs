/*
 * Answers metadata requests for tables, views, columns, primary keys, foreign keys, procedures and
 * procedure parameters, and builds a map from lowercased names to column sets for a command tree.
 * FillColumnMap and CollectTableColumns recurse through a command's nested commands, joins,
 * sources and tables. For plain table references they fetch columns through GetTableColumns, which
 * leads into QueryColumns. The query methods wrap each name in a RestrictionValue, give the reader
 * the names whose s is 1, and pass a list of the remaining restrictions to e on the result. The
 * DirectMetadata option, in each method that checks it, gives the raw names straight to the reader
 * instead. QueryColumns and GetPrimaryKeys can also call GetTables and GetViews to run one query
 * per matching table.
 */
using System;

namespace ConnectionProperties {
    internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter
    {
        /// <summary>
        /// Recursively adds entries to columnMap, keyed by lowercased name, for the column sources
        /// reachable from command. A UgN command is handled through both its t() and V() commands
        /// and then, since nothing returns early, also as a command in its own right. Each element
        /// of a() with a non-null D() gets an entry under its own N(), after its nested sources are
        /// mapped, so the map BuildColumnMetadata receives already holds them. Sources, tables,
        /// WI() and czF's G() are then passed to CollectTableColumns, in that order.
        /// </summary>
        private void FillColumnMap(CommandContext command, ConnectionProperties2<string, ColumnMetadataSet> columnMap, string alias, PseudoColumnSet pseudoColumns) {
            if (command is UgN) {
                UgN compound = (UgN)command;
                FillColumnMap((CommandContext)compound.t(), columnMap, alias, pseudoColumns);
                FillColumnMap((CommandContext)compound.V(), columnMap, alias, pseudoColumns);
            }
            if (command.a() != null) {
                using (ColumnEnumerator<NodeKindMarker> joins = command.a().N()) {
                    while (joins.MoveNext()) {
                        NodeKindMarker join = joins.Current;
                        // Elements of a() with no D() command add nothing to the map and are
                        // skipped.
                        if (join.D() == null) {
                            continue;
                        }
                        // The recursion passes join.N() as alias, which CollectTableColumns
                        // compares with m() to skip a reference that has no N() or Q() and matches
                        // that alias.
                        FillColumnMap((CommandContext)join.D(), columnMap, join.N(), pseudoColumns);
                        ColumnMetadataSet columns = BuildColumnMetadata((CommandContext)join.D(), columnMap);
                        ElementList<string> aliases = join.o();
                        if (aliases != null) {
                            // The loop stops when index reaches columns.w() or aliases.fs(),
                            // whichever comes first: with w() of 4 and fs() of 2, indexes 0 and 1
                            // get new names and indexes 2 and 3 keep theirs.
                            for (int index = 0; index < columns.w(); index++) {
                                ColumnInfo column = columns.k(index);
                                if (index >= aliases.fs()) {
                                    break;
                                }
                                string name = aliases.Kf(index);
                                // The copy repeats every argument of the original column except
                                // the two after vq(), which both receive the new name.
                                ColumnInfo renamed = ColumnInfo.y(column, column.e(), column.N(), column.k(), column.m(), column.vq(), name, name, column.p(), column.H(), column.t(), column.w(), column.Ue(), column.UN(), column.Uq(), column.UJ(), column.UO(), column.Uc(), column.Uv(), column.Uk(), column.Ug(), column.Um());
                                columns.V(index, renamed);
                            }
                        }
                        // The key is lowercased, in the same form CollectTableColumns uses, so a
                        // later ContainsKey check finds the entry whatever the letter case of the
                        // join name.
                        columnMap.w(join.N().ToLower(), columns);
                    }
                }
            }
            bool cloneColumns = false;
            ColumnCollection<NodeRef2> sources = null;
            ColumnCollection<FilterBuilder> tables = null;
            // Sources come only from a NativeCommand, and tables only when that same command is
            // also a SqlTableSchema; any other command leaves both null and reaches only the WI()
            // and czF checks.
            if (command is NativeCommand) {
                sources = ((NativeCommand)command).vO();
                if (command is SqlTableSchema) {
                    tables = ((SqlTableSchema)command).D();
                }
            }
            // Copying is turned on by more than one table or by any source, as counted by i(): one
            // table and no sources leaves cloneColumns false, while two tables set it to true.
            if ((tables != null && tables.i() > 1) || (sources != null && sources.i() > 0)) {
                cloneColumns = true;
            }
            if (sources != null) {
                using (ColumnEnumerator<NodeRef2> sourceEnumerator = sources.N()) {
                    while (sourceEnumerator.MoveNext()) {
                        NodeRef2 source = sourceEnumerator.Current;
                        // Sources whose y() is null are skipped.
                        if (source.y() != null) {
                            this.CollectTableColumns(source.y(), columnMap, cloneColumns, alias, pseudoColumns);
                        }
                    }
                }
            }
            if (tables != null) {
                using (ColumnEnumerator<FilterBuilder> tableEnumerator = tables.N()) {
                    while (tableEnumerator.MoveNext()) {
                        this.CollectTableColumns(tableEnumerator.Current, columnMap, cloneColumns, alias, pseudoColumns);
                    }
                }
            }
            // WI() is collected with the same cloneColumns value as the sources and tables.
            if (command.WI() != null) {
                this.CollectTableColumns(command.WI(), columnMap, cloneColumns, alias, pseudoColumns);
            }
            // czF's G() always passes false, so its column sets are not run through CloneColumns,
            // whatever the earlier count was.
            if (command is czF && ((czF)command).G() != null) {
                this.CollectTableColumns(((czF)command).G(), columnMap, false, alias, pseudoColumns);
            }
        }

        /// <summary>
        /// Adds the column sets for one table reference, and for those it links to, into columnMap.
        /// A nested e() command is mapped first through FillColumnMap and stored under the
        /// lowercased t(). When r() is set, the work moves to r() and nothing else is done for this
        /// reference. Otherwise the reference reached through F().y() is collected first, and then
        /// a plain table reference is fetched from the catalog.
        /// </summary>
        private void CollectTableColumns(FilterBuilder source, ConnectionProperties2<string, ColumnMetadataSet> columnMap, bool cloneColumns, string alias, PseudoColumnSet pseudoColumns) {
            if (source.e() != null) {
                FillColumnMap((CommandContext)source.e(), columnMap, alias, pseudoColumns);
                columnMap.w(source.t().ToLower(), this.BuildColumnMetadata((CommandContext)source.e(), columnMap));
            }
            if (source.r() != null) {
                this.CollectTableColumns(source.r(), columnMap, cloneColumns, alias, pseudoColumns);
            } else {
                if (source.F() != null) {
                    FilterBuilder joined = source.F().y();
                    if (joined != null) {
                        this.CollectTableColumns(joined, columnMap, cloneColumns, alias, pseudoColumns);
                    }
                }
                // A catalog fetch happens only when o() is null and StringUtil2.Ak is false for
                // m(); N(), Q() and m() are passed as catalog, schema and table.
                if (source.o() == null && !StringUtil2.Ak(source.m())) {
                    // A reference for which Ak is true on both N() and Q() and gM matches alias
                    // with m() is treated as a self reference and is not fetched.
                    bool isSelfReference = StringUtil2.Ak(source.N()) && StringUtil2.Ak(source.Q()) && StringUtil2.gM(alias, source.m());
                    string key = source.t().ToLower();
                    // An existing key wins, so a name already filled from an e() command, a join
                    // or an earlier source is neither fetched again nor replaced here.
                    if (!isSelfReference && !columnMap.ContainsKey(key)) {
                        // QueryColumns reads these flags: w lets it expand a missing name over
                        // GetTables and GetViews, T false makes it add the 1001 restriction, m
                        // true keeps out the 1002 restriction, and a makes its reader depend on
                        // MatchesDefaultNames.
                        QueryOptions options = new QueryOptions();
                        options.w = true;
                        options.T = false;
                        options.m = true;
                        options.a = true;
                        // f makes QueryColumns append extension columns after the fetched ones,
                        // and it is set only when the ShowAPICallColumn setting read through JZ is
                        // true.
                        if (JZ("ShowAPICallColumn", false)) {
                            options.f = true;
                        }
                        // GetTableColumns throws when a non-null table name yields no columns, and
                        // nothing here catches that, so the exception ends the whole map build.
                        // The fetched set is then passed through Q with m(), false and
                        // pseudoColumns.
                        ColumnMetadataSet columns = new ColumnMetadataSet(GetTableColumns(source.N(), source.Q(), source.m(), options)).Q(source.m(), false, pseudoColumns);
                        // Copying happens only when FillColumnMap found several tables or any
                        // sources on the command.
                        if (cloneColumns) {
                            columns = CloneColumns(columns);
                        }
                        columnMap.w(key, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the provider this connection through SetRootNode when it implements IPathProvider,
        /// and does nothing for any other object, null included.
        /// </summary>
        private void BindToProvider(object provider) {
            IPathProvider pathProvider = provider as IPathProvider;
            if (pathProvider != null) {
                pathProvider.SetRootNode(this);
            }
        }

        /// <summary>
        /// Queries only the table types in the dialect's fI() list; GetViews does the same with
        /// fL(), and QueryTables falls back to both lists only when it gets no types.
        /// </summary>
        internal TableInfo[] GetTables(string catalog, string schema, string table, ConnectionOptions options) {
            IStringArrays dialect = GetDialect();
            TableInfo[] tables = this.QueryTables(catalog, schema, table, dialect.fI(), options);
            return tables;
        }

        /// <summary>
        /// Collects matching tables through one ITokenReader and returns result.a(). With
        /// DirectMetadata the raw names go to the reader and no name restrictions are built.
        /// Otherwise each requested type goes either to a server list, when
        /// SupportedMetadataFilters names its category, or to a client list. The two lists are
        /// queried separately, and each query is followed by its own restriction pass.
        /// </summary>
        internal TableInfo[] QueryTables(string catalog, string schema, string table, string[] tableTypes, ConnectionOptions options) {
            // With options.a false the reader is always created with defaults on; with options.a
            // true, MatchesDefaultNames decides.
            bool useDefaults = options.a ? MatchesDefaultNames(catalog, schema) : true;
            ITokenReader reader = this.CreateSessionContext(useDefaults);
            MetadataTables result = new MetadataTables();
            ElementList<RestrictionValue> restrictions = new ElementList<RestrictionValue>();
            RestrictionValue catalogRestriction = RestrictionValue.k(catalog, "CatalogName", options.F);
            RestrictionValue schemaRestriction = RestrictionValue.k(schema, "SchemaName", options.F);
            RestrictionValue tableRestriction = RestrictionValue.k(table, "TableName", options.F);
            if (this.GetBoolOptionOrDefault(ConfigOption.DirectMetadata, false)) {
                // When options.c is set and Ak is false for ConnectionInfo.bjq, the reader is
                // called once per schema from GetCatalogSchemas, using that schema's k() and r()
                // in place of the given catalog and schema.
                if (options.c && !StringUtil2.Ak(ConnectionInfo.bjq)) {
                    foreach (SchemaInfo schemaInfo in GetCatalogSchemas(catalog, schema)) {
                        result.S(reader.GetTokensMatching(schemaInfo.k(), schemaInfo.r(), table, tableTypes));
                    }
                } else {
                    result.S(reader.GetTokensMatching(catalog, schema, table, tableTypes));
                }
            } else {
                string[] supportedFilters = (string[])GetOption(ConfigOption.SupportedMetadataFilters);
                // A category listed in SupportedMetadataFilters puts its types into
                // serverFilteredTypes, whose query is given every name with s equal to 1; an
                // unlisted category goes into clientFilteredTypes, which is handled further down.
                bool filterTables = IndexOfName(supportedFilters, "Tables") > -1;
                bool filterViews = IndexOfName(supportedFilters, "Views") > -1;
                ElementList<string> serverFilteredTypes = new ElementList<string>();
                ElementList<string> clientFilteredTypes = new ElementList<string>();
                // With no types given, both dialect lists are used and each is sorted by its own
                // category: if only Tables is listed, the fI() types go to the server list and the
                // fL() types to the client list.
                if (tableTypes == null) {
                    IStringArrays dialect = GetDialect();
                    if (filterTables) {
                        StringUtil2.oB<string>(serverFilteredTypes, dialect.fI());
                    } else {
                        StringUtil2.oB<string>(clientFilteredTypes, dialect.fI());
                    }
                    if (filterViews) {
                        StringUtil2.oB<string>(serverFilteredTypes, dialect.fL());
                    } else {
                        StringUtil2.oB<string>(clientFilteredTypes, dialect.fL());
                    }
                } else {
                    foreach (string tableType in tableTypes) {
                        // A result of 0 sorts the type by the Tables filter and 1 by the Views
                        // filter; a type with any other result goes into neither list, so passing
                        // only such types makes no reader call at all.
                        int kind = IndexOfKey(tableType);
                        if (kind == 0) {
                            if (filterTables) {
                                serverFilteredTypes.Add(tableType);
                            } else {
                                clientFilteredTypes.Add(tableType);
                            }
                        } else if (kind == 1) {
                            if (filterViews) {
                                serverFilteredTypes.Add(tableType);
                            } else {
                                clientFilteredTypes.Add(tableType);
                            }
                        }
                    }
                }
                // Only names whose s is 1 reach the reader; any other name becomes null here, and
                // the server pass below adds a restriction only for names whose s is 0.
                string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                string tableName = tableRestriction.s == 1 ? tableRestriction.Q : null;
                if (serverFilteredTypes.fs() > 0) {
                    result.S(reader.GetTokensMatching(catalogName, schemaName, tableName, serverFilteredTypes.G()));
                    if (catalogRestriction.s == 0) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (schemaRestriction.s == 0) {
                        restrictions.Add(schemaRestriction);
                    }
                    if (tableRestriction.s == 0) {
                        restrictions.Add(tableRestriction);
                    }
                    if (restrictions.fs() > 0) {
                        result.e(restrictions);
                    }
                }
                if (clientFilteredTypes.fs() > 0) {
                    // The server pass has already handed its list to e, so the list is cleared and
                    // the client pass builds its own.
                    restrictions.Clear();
                    FeatureFlags features = IHandlerWrapper.w(this);
                    // The client query keeps the table name only when DatabaseFlags.l() is false
                    // or ForceMetadataCache is set, and FeatureFlags J or x is true; in every
                    // other case the reader gets a null table name.
                    if (!((!DatabaseFlags.l() || JZ("ForceMetadataCache", false)) && (features.J || features.x))) {
                        tableName = null;
                    }
                    bool filterViewsByName = ProviderSettings.Properties.w(ConfigOption.FilterViewsByName, false);
                    bool hasViewNameFilter = ProviderSettings.Properties.t(ConfigOption.ViewNameFilter) != null;
                    // Either view filter setting restores the table name whenever its restriction
                    // has s equal to 1, overriding the decision above.
                    if (filterViewsByName || hasViewNameFilter) {
                        tableName = tableRestriction.s == 1 ? tableRestriction.Q : null;
                    }
                    string[] types = clientFilteredTypes.G();
                    // Both the bjq case and options.I query each schema from GetCatalogSchemas,
                    // built from the raw catalog and schema arguments; only the last branch uses
                    // catalogName and schemaName.
                    if (options.c && !StringUtil2.Ak(ConnectionInfo.bjq)) {
                        foreach (SchemaInfo schemaInfo in GetCatalogSchemas(catalog, schema)) {
                            result.S(reader.GetTokensMatching(schemaInfo.k(), schemaInfo.r(), tableName, types));
                        }
                    } else if (options.I) {
                        foreach (SchemaInfo schemaInfo in GetCatalogSchemas(catalog, schema)) {
                            result.S(reader.GetTokensMatching(schemaInfo.k(), schemaInfo.r(), tableName, types));
                        }
                    } else {
                        result.S(reader.GetTokensMatching(catalogName, schemaName, tableName, types));
                    }
                    if (HasRestrictionValue(catalogRestriction)) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (HasRestrictionValue(schemaRestriction)) {
                        restrictions.Add(schemaRestriction);
                    }
                    // The table restriction is left out only when FilterViewsByName is on and a
                    // table name was sent: with FilterViewsByName set and a table restriction
                    // whose s is 1, tableName is its Q, so this restriction is skipped.
                    if (!(filterViewsByName && tableName != null)) {
                        restrictions.Add(tableRestriction);
                    }
                    if (restrictions.fs() > 0) {
                        result.e(restrictions);
                    }
                }
            }
            // Unless options.O is set, a last pass with only the 1001 TableName entry runs; the
            // Clear keeps the earlier restrictions from going to e a second time.
            if (!options.O) {
                restrictions.Clear();
                restrictions.Add(new RestrictionValue(1001, null, null, "TableName"));
                result.e(restrictions);
            }
            if (options.t) {
                result.G();
            }
            return result.a();
        }

        internal TableInfo[] GetViews(string catalog, string schema, string table, ConnectionOptions options) {
            IStringArrays dialect = GetDialect();
            TableInfo[] views = this.QueryTables(catalog, schema, table, dialect.fL(), options);
            return views;
        }

        /// <summary>
        /// Calls QueryColumns with a null column name, so, like QueryColumns, it throws when a
        /// non-null table yields no columns.
        /// </summary>
        internal ColumnInfo[] GetTableColumns(string catalog, string schema, string table, QueryOptions options) {
            ColumnInfo[] columns = this.QueryColumns(catalog, schema, table, null, options);
            return columns;
        }

        /// <summary>
        /// Collects column metadata for the given names. The reader is chosen first: ConnectionImpl
        /// for names that ExtensionColumnFactory.k accepts, MR().w(table) for a table that
        /// NameValidator.e accepts, and a session context otherwise. The way of fetching then
        /// depends on DirectMetadata, on the reader type and on whether SupportedMetadataFilters
        /// lists Columns. The restrictions built along the way, plus the 1001 and 1002 entries, go
        /// to e before extension columns are appended and the empty-result check runs.
        /// </summary>
        internal ColumnInfo[] QueryColumns(string catalog, string schema, string table, string column, QueryOptions options) {
            ITokenReader reader;
            if (ExtensionColumnFactory.k(catalog, schema, table)) {
                reader = new ConnectionImpl(this);
            } else if (!StringUtil2.Ak(table) && NameValidator.e(table)) {
                reader = MR().w(table);
            } else {
                bool useDefaults = options.a ? MatchesDefaultNames(catalog, schema) : true;
                reader = this.CreateSessionContext(useDefaults);
            }
            ColumnMetadataSet columns = new ColumnMetadataSet();
            RestrictionValue catalogRestriction = RestrictionValue.k(catalog, "CatalogName", options.d);
            RestrictionValue schemaRestriction = RestrictionValue.k(schema, "SchemaName", options.d);
            RestrictionValue tableRestriction = RestrictionValue.k(table, "TableName", options.d);
            RestrictionValue columnRestriction = RestrictionValue.k(column, "ColumnName", options.d);
            ElementList<RestrictionValue> restrictions = new ElementList<RestrictionValue>();
            if (this.GetBoolOptionOrDefault(ConfigOption.DirectMetadata, false)) {
                // DirectMetadata comes before the reader type checks, so even a ConnectionImpl or
                // cIB reader gets the raw names here.
                columns.S(reader.GetTokensPair(catalog, schema, table, column));
            } else if (reader is ConnectionImpl) {
                // A ConnectionImpl or cIB reader gets the Q of every restriction, whatever its s,
                // and no name restrictions are added; for cIB the table value first goes through
                // ExtensionColumnFactory.Kf.
                columns.S(reader.GetTokensPair(catalogRestriction.Q, schemaRestriction.Q, tableRestriction.Q, columnRestriction.Q));
            } else if (reader is cIB) {
                columns.S(reader.GetTokensPair(catalogRestriction.Q, schemaRestriction.Q, ExtensionColumnFactory.Kf(tableRestriction.Q), columnRestriction.Q));
            } else if (IndexOfName((string[])GetOption(ConfigOption.SupportedMetadataFilters), "Columns") > -1) {
                RequestHandle document = null;
                // For a named table, a matching .rsd document in the resource store switches the
                // fetch to GetDefaultContext() with the raw names, and then no name restrictions
                // are added.
                if (!StringUtil2.Ak(table)) {
                    MetadataSource store = GetResourceStore();
                    document = store.y(table + ".rsd");
                    if (document != null) {
                        columns.S(this.GetDefaultContext().GetTokensPair(catalog, schema, table, column));
                    }
                }
                if (document == null) {
                    string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                    string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                    string tableName = tableRestriction.s == 1 ? tableRestriction.Q : null;
                    string columnName = columnRestriction.s == 1 ? columnRestriction.Q : null;
                    columns.S(reader.GetTokensPair(catalogName, schemaName, tableName, columnName));
                    if (catalogRestriction.s == 0) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (schemaRestriction.s == 0) {
                        restrictions.Add(schemaRestriction);
                    }
                    if (tableRestriction.s == 0) {
                        restrictions.Add(tableRestriction);
                    }
                    if (columnRestriction.s == 0) {
                        restrictions.Add(columnRestriction);
                    }
                }
            } else {
                string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                string tableName = tableRestriction.s == 1 ? tableRestriction.Q : null;
                string columnName = columnRestriction.s == 1 ? columnRestriction.Q : null;
                bool cached = DatabaseFlags.l();
                bool useDefaultCatalog = this.GetBoolOptionOrDefault(ConfigOption.UseDefaultCatalog, false);
                // A default fills only a null name and only while DatabaseFlags.l() is false; a
                // default for which Ak is true is ignored, so the name stays null.
                if (catalogName == null && useDefaultCatalog && !cached) {
                    string defaultCatalog = qZ();
                    if (!StringUtil2.Ak(defaultCatalog)) {
                        catalogName = defaultCatalog;
                    }
                }
                bool useDefaultSchema = this.GetBoolOptionOrDefault(ConfigOption.UseDefaultSchema, false);
                if (schemaName == null && useDefaultSchema && !cached) {
                    string defaultSchema = MO();
                    if (!StringUtil2.Ak(defaultSchema)) {
                        schemaName = defaultSchema;
                    }
                }
                bool queryAllSchemas = this.GetBoolOptionOrDefault(ConfigOption.QueryAllSchemas, true);
                // Each any-flag needs a null name and QueryAllSchemas, which defaults to true, and
                // the catalog and schema flags also need their UseDefault option. For example, a
                // table restriction with s of 0 and QueryAllSchemas unset give a null tableName
                // and set anyTable.
                bool anyCatalog = catalogName == null && queryAllSchemas && useDefaultCatalog;
                bool anySchema = schemaName == null && queryAllSchemas && useDefaultSchema;
                bool anyTable = tableName == null && queryAllSchemas;
                // Expansion over matching tables and views needs options.w, one of the any-flags,
                // DatabaseFlags.l() false and no document from FindSchemaDocument; the listing
                // uses the raw arguments, not the defaulted names.
                if (options.w && (anyTable || anyCatalog || anySchema) && !cached && FindSchemaDocument(catalogName, schemaName, tableName) == null) {
                    ConnectionOptions tableOptions = new ConnectionOptions();
                    tableOptions.I = true;
                    // tableOptions.O follows options.T, so whenever QueryColumns adds its 1001
                    // entry, the table and view listing gets one too.
                    tableOptions.O = options.T;
                    tableOptions.t = false;
                    tableOptions.F = true;
                    TableInfo[] tables = this.GetTables(catalog, schema, table, tableOptions);
                    TableInfo[] views = this.GetViews(catalog, schema, table, tableOptions);
                    int tableCount = tables == null ? 0 : tables.Length;
                    int viewCount = views == null ? 0 : views.Length;
                    // Tables and views are walked as one range: with tableCount 2 and viewCount 1,
                    // indexes 0 and 1 read tables[0] and tables[1], and index 2 reads views[0].
                    for (int index = 0; index < tableCount + viewCount; index++) {
                        TableInfo tableInfo = index < tableCount ? tables[index] : views[index - tableCount];
                        columns.S(reader.GetTokensPair(tableInfo.y(), tableInfo.r(), tableInfo.j(), columnName));
                    }
                    // Only when nothing was listed does a single query with the pushed-down names
                    // run and the catalog, schema and table restrictions get added; listed tables
                    // get none of these three.
                    if (tableCount + viewCount == 0) {
                        columns.S(reader.GetTokensPair(catalogName, schemaName, tableName, columnName));
                        if (HasRestrictionValue(catalogRestriction)) {
                            restrictions.Add(catalogRestriction);
                        }
                        if (HasRestrictionValue(schemaRestriction)) {
                            restrictions.Add(schemaRestriction);
                        }
                        if (HasRestrictionValue(tableRestriction)) {
                            restrictions.Add(tableRestriction);
                        }
                    }
                    // The column restriction with s of 0 is added whether or not tables were
                    // listed.
                    if (columnRestriction.s == 0) {
                        restrictions.Add(columnRestriction);
                    }
                } else {
                    columns.S(reader.GetTokensPair(catalogName, schemaName, tableName, columnName));
                    if (HasRestrictionValue(catalogRestriction)) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (HasRestrictionValue(schemaRestriction)) {
                        restrictions.Add(schemaRestriction);
                    }
                    if (HasRestrictionValue(tableRestriction)) {
                        restrictions.Add(tableRestriction);
                    }
                    if (columnRestriction.s == 0) {
                        restrictions.Add(columnRestriction);
                    }
                }
            }
            // The 1001 entry is added unless options.T is set, and the 1002 entry unless options.m
            // is set; both use the TableName field.
            if (!options.T) {
                restrictions.Add(new RestrictionValue(1001, null, null, "TableName"));
            }
            if (!options.m) {
                restrictions.Add(new RestrictionValue(1002, null, null, "TableName"));
            }
            columns.e(restrictions);
            // Extension columns are appended only for a reader that is not ConnectionImpl and only
            // when options.f is set; the check on w() matters because the copies take N(), k(),
            // m() and vq() from the last fetched column.
            if (!(reader is ConnectionImpl) && options.f && columns.w() > 0) {
                ColumnMetadataSet extensionColumns = this.GetExtensionColumns();
                if (extensionColumns != null) {
                    ColumnInfo lastColumn = columns.k(columns.w() - 1);
                    // Ordinals continue from the last real column. If that column has ordinal 7,
                    // the first appended extension column gets 8, and the next one gets 9.
                    int ordinal = lastColumn.e() + 1;
                    for (int index = 0; index < extensionColumns.w(); index++) {
                        ColumnInfo extension = extensionColumns.k(index);
                        // An extension column with an empty m() applies to every table; otherwise
                        // it is added only when its table matches the requested table.
                        if (StringUtil2.Ak(extension.m()) || (!StringUtil2.Ak(table) && StringUtil2.gM(table, extension.m()))) {
                            columns.t(ColumnInfo.y(extension, ordinal++, lastColumn.N(), lastColumn.k(), lastColumn.m(), lastColumn.vq(), extension.l(), extension.vM(), extension.p(), extension.H(), extension.t(), extension.w(), extension.Ue(), extension.UN(), extension.Uq(), extension.UJ(), extension.UO(), extension.Uc(), extension.Uv(), extension.Uk(), extension.Ug(), extension.Um()));
                        }
                    }
                }
            }
            // An empty result is an error for any non-null table name, the empty string included;
            // a null table does not throw.
            if (table != null && columns.w() <= 0) {
                throw Resources2.X("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
            }
            return columns.t();
        }

        /// <summary>
        /// Returns primary keys from the reader when it reports any, and otherwise builds them from
        /// the column metadata of the same tables. Names accepted by ExtensionColumnFactory.k get
        /// an empty array at once. A key built from columns takes its name from the column's
        /// PrimaryKeyName property or from the catalog, schema and m() joined with underscores, and
        /// the columns under each name are numbered from 1.
        /// </summary>
        internal PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table, KeyRequest request) {
            if (ExtensionColumnFactory.k(catalog, schema, table)) {
                return new PrimaryKeyInfo[0];
            }
            ITokenReader reader = GetSessionContext();
            cts keys = new cts();
            ColumnMetadataSet columns = new ColumnMetadataSet();
            RestrictionValue catalogRestriction = RestrictionValue.k(catalog, "CatalogName", request.t);
            RestrictionValue schemaRestriction = RestrictionValue.k(schema, "SchemaName", request.t);
            RestrictionValue tableRestriction = RestrictionValue.k(table, "TableName", request.t);
            ElementList<RestrictionValue> restrictions = new ElementList<RestrictionValue>();
            if (this.GetBoolOptionOrDefault(ConfigOption.DirectMetadata, false)) {
                keys.S(reader.GetTokensTriple(catalog, schema, table));
            } else {
                string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                string tableName = tableRestriction.s == 1 ? tableRestriction.Q : null;
                // With request.I and QueryAllSchemas, each listed table and view is asked
                // separately, walking the same combined index as QueryColumns; when the reader
                // answers null, that table's columns are gathered for the build below.
                if (request.I && this.GetBoolOptionOrDefault(ConfigOption.QueryAllSchemas, true)) {
                    ConnectionOptions tableOptions = new ConnectionOptions();
                    tableOptions.I = this.GetBoolOptionOrDefault(ConfigOption.QueryAllSchemas, true);
                    tableOptions.O = request.c;
                    tableOptions.t = false;
                    tableOptions.F = true;
                    TableInfo[] tables = this.GetTables(catalog, schema, table, tableOptions);
                    TableInfo[] views = this.GetViews(catalog, schema, table, tableOptions);
                    int tableCount = tables == null ? 0 : tables.Length;
                    int viewCount = views == null ? 0 : views.Length;
                    for (int index = 0; index < tableCount + viewCount; index++) {
                        try {
                            TableInfo tableInfo = index < tableCount ? tables[index] : views[index - tableCount];
                            PrimaryKeyInfo[] found = reader.GetTokensTriple(tableInfo.y(), tableInfo.r(), tableInfo.j());
                            if (found != null) {
                                keys.S(found);
                            } else {
                                // The column options follow the request: w from I, d from t, T
                                // from c and m from O.
                                QueryOptions columnOptions = new QueryOptions();
                                columnOptions.w = request.I;
                                columnOptions.d = request.t;
                                columnOptions.T = request.c;
                                columnOptions.m = request.O;
                                columns.S(GetTableColumns(tableInfo.y(), tableInfo.r(), tableInfo.j(), columnOptions));
                            }
                        } catch (Exception ex) {
                            // A failure on one table is rethrown only when HandleMetadataException
                            // returns true; otherwise the loop goes on to the next table or view.
                            if (HandleMetadataException(this, ex)) {
                                throw;
                            }
                        }
                    }
                } else {
                    PrimaryKeyInfo[] found = reader.GetTokensTriple(catalogName, schemaName, tableName);
                    if (found != null) {
                        keys.S(found);
                    } else {
                        QueryOptions columnOptions = new QueryOptions();
                        columnOptions.w = request.I;
                        columnOptions.d = request.t;
                        columnOptions.T = request.c;
                        columnOptions.m = request.O;
                        columns.S(GetTableColumns(catalogName, schemaName, tableName, columnOptions));
                    }
                    // Name restrictions are added only in this single-table path; the per-table
                    // path adds none.
                    if (HasRestrictionValue(catalogRestriction)) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (HasRestrictionValue(schemaRestriction)) {
                        restrictions.Add(schemaRestriction);
                    }
                    if (HasRestrictionValue(tableRestriction)) {
                        restrictions.Add(tableRestriction);
                    }
                }
            }
            // Keys from the reader are returned at once after e; the build from columns below runs
            // only when keys.w() is not above 0.
            if (keys.w() > 0) {
                keys.e(restrictions);
                return keys.y();
            }
            string defaultCatalog = qZ();
            string defaultSchema = MO();
            SqlBuilder builder = new SqlBuilder(30);
            ConnectionProperties2<string, short> sequences = new ConnectionProperties2<string, short>();
            // Only columns whose Uv() is true become keys, and a null catalog or schema on a
            // column falls back to the qZ() or MO() value read once before the loop.
            for (int index = 0; index < columns.w(); index++) {
                ColumnInfo columnInfo = columns.i(index);
                if (!columnInfo.Uv()) {
                    continue;
                }
                string keyCatalog = columnInfo.N();
                if (keyCatalog == null) {
                    keyCatalog = defaultCatalog;
                }
                string keySchema = columnInfo.k();
                if (keySchema == null) {
                    keySchema = defaultSchema;
                }
                string keyName = columnInfo.bM("PrimaryKeyName");
                builder.i(0);
                // Without a PrimaryKeyName, each non-null part is followed by an underscore: a
                // catalog still null after the fallback, schema dbo and m() of Orders give
                // dbo_Orders_PRIMARYKEY.
                if (StringUtil2.Ak(keyName)) {
                    if (keyCatalog != null) {
                        builder.Av(keyCatalog).Av("_");
                    }
                    if (keySchema != null) {
                        builder.Av(keySchema).Av("_");
                    }
                    builder.Av(columnInfo.m()).Av("_PRIMARYKEY");
                } else {
                    builder.Av(keyName);
                }
                string name = builder.ToString();
                short sequence;
                // Sequences count per key name: the first column under dbo_Orders_PRIMARYKEY gets
                // 1 and a second column under that name gets 2.
                if (!sequences.ContainsKey(name)) {
                    sequence = 1;
                } else {
                    sequence = (short)(1 + sequences.t(name));
                }
                sequences.w(name, sequence);
                keys.t(new PrimaryKeyInfo(sequence, name, keyCatalog, keySchema, columnInfo.m(), columnInfo.l(), null));
            }
            // Keys built from columns get the same restriction list as keys from the reader before
            // they are returned.
            keys.e(restrictions);
            return keys.y();
        }

        /// <summary>
        /// Returns foreign keys from GetTokensIndexed when that gives a non-null array. Otherwise
        /// any kind other than 2 asks GetReferences for the table itself. Kind 2 gathers the
        /// references of every table from G(catalog, schema, null) and keeps those whose B() and
        /// V() match, through gM, the l() and m() of one of this table's columns.
        /// </summary>
        internal ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
            ITokenReader reader = GetSessionContext();
            ForeignKeyInfo[] keys = reader.GetTokensIndexed(catalog, schema, table, kind);
            if (keys != null) {
                return keys;
            }
            if (kind != 2) {
                return GetReferences(catalog, schema, table);
            }
            ColumnInfo[] columns = this.GetColumnDescriptors(catalog, schema, table);
            TableInfo[] tables = G(catalog, schema, null);
            ResultListBuilder references = new ResultListBuilder();
            foreach (TableInfo tableInfo in tables) {
                references.S(GetReferences(tableInfo.y(), tableInfo.r(), tableInfo.j()));
            }
            ForeignKeyInfo[] allReferences = references.G();
            ResultListBuilder matches = new ResultListBuilder();
            // Matches come out in the table's column order, and a reference is added once for each
            // column it matches.
            foreach (ColumnInfo columnInfo in columns) {
                foreach (ForeignKeyInfo reference in allReferences) {
                    if (StringUtil2.gM(columnInfo.l(), reference.B()) && StringUtil2.gM(columnInfo.m(), reference.V())) {
                        matches.t(reference);
                    }
                }
            }
            return matches.G();
        }

        /// <summary>
        /// Collects procedures through the session context. With DirectMetadata the raw names go to
        /// the reader. When SupportedMetadataFilters lists Procedures, the reader gets no names and
        /// restrictions with s of 0 are added. Otherwise catalog and schema are sent when their s
        /// is 1, once per schema when options.y is set, and the procedure name is never sent but is
        /// always added as a restriction.
        /// </summary>
        internal ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure, ReaderOptions options) {
            ITokenReader reader = GetSessionContext();
            RestrictionValue catalogRestriction = RestrictionValue.k(catalog, "CatalogName", options.h);
            RestrictionValue schemaRestriction = RestrictionValue.k(schema, "SchemaName", options.h);
            RestrictionValue procedureRestriction = RestrictionValue.k(procedure, "ProcedureName", options.h);
            RowReader rows = new RowReader();
            ElementList<RestrictionValue> restrictions = new ElementList<RestrictionValue>();
            if (this.GetBoolOptionOrDefault(ConfigOption.DirectMetadata, false)) {
                rows.S(reader.GetTokensFirst(catalog, schema, procedure));
            } else if (IndexOfName((string[])GetOption(ConfigOption.SupportedMetadataFilters), "Procedures") > -1) {
                rows.S(reader.GetTokensFirst(null, null, null));
                if (catalogRestriction.s == 0) {
                    restrictions.Add(catalogRestriction);
                }
                if (schemaRestriction.s == 0) {
                    restrictions.Add(schemaRestriction);
                }
                if (procedureRestriction.s == 0) {
                    restrictions.Add(procedureRestriction);
                }
            } else {
                string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                if (options.y) {
                    foreach (SchemaInfo schemaInfo in GetCatalogSchemas(catalog, schema)) {
                        rows.S(reader.GetTokensFirst(schemaInfo.k(), schemaInfo.r(), null));
                    }
                } else {
                    rows.S(reader.GetTokensFirst(catalogName, schemaName, null));
                }
                if (HasRestrictionValue(catalogRestriction)) {
                    restrictions.Add(catalogRestriction);
                }
                if (HasRestrictionValue(schemaRestriction)) {
                    restrictions.Add(schemaRestriction);
                }
                restrictions.Add(procedureRestriction);
            }
            // Unless options.n is set, a 1001 entry on ProcedureName is added before the list goes
            // to e.
            if (!options.n) {
                restrictions.Add(new RestrictionValue(1001, null, null, "ProcedureName"));
            }
            rows.e(restrictions);
            // When options.e is set, G() is run through the ComparerBase cast before the array is
            // built.
            if (options.e) {
                ((ComparerBase<ProcedureInfo>)rows).G();
            }
            return rows.G();
        }

        /// <summary>
        /// Collects procedure parameters in the same way GetProcedures collects procedures, then
        /// adds Direction restrictions before parameters.e. With SPParameters listed, a procedure
        /// accepted by ExtensionColumnFactory.KP is read through GetDefaultContext() only when an
        /// .rsb document exists, and otherwise adds no parameters. Without a procedure name, with
        /// options.y and QueryAllSchemas, GetProcedures lists the procedures and the reader is
        /// asked once for each of them.
        /// </summary>
        internal ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure, Qe options) {
            ITokenReader reader = GetSessionContext();
            RestrictionValue catalogRestriction = RestrictionValue.k(catalog, "CatalogName", options.X);
            RestrictionValue schemaRestriction = RestrictionValue.k(schema, "SchemaName", options.X);
            RestrictionValue procedureRestriction = RestrictionValue.k(procedure, "ProcedureName", options.X);
            ProcedureParameterSet parameters = new ProcedureParameterSet();
            ElementList<RestrictionValue> restrictions = new ElementList<RestrictionValue>();
            if (this.GetBoolOptionOrDefault(ConfigOption.DirectMetadata, false)) {
                parameters.S(reader.GetTokensLast(catalog, schema, procedure));
            } else if (IndexOfName((string[])GetOption(ConfigOption.SupportedMetadataFilters), "SPParameters") > -1) {
                if (ExtensionColumnFactory.KP(procedure)) {
                    MetadataSource store = GetResourceStore();
                    RequestHandle document = store.y(procedure + ".rsb");
                    if (document != null) {
                        parameters.S(this.GetDefaultContext().GetTokensLast(catalog, schema, procedure));
                    }
                } else {
                    parameters.S(reader.GetTokensLast(null, null, null));
                    if (catalogRestriction.s == 0) {
                        restrictions.Add(catalogRestriction);
                    }
                    if (schemaRestriction.s == 0) {
                        restrictions.Add(schemaRestriction);
                    }
                    if (procedureRestriction.s == 0) {
                        restrictions.Add(procedureRestriction);
                    }
                }
            } else {
                string catalogName = catalogRestriction.s == 1 ? catalogRestriction.Q : null;
                string schemaName = schemaRestriction.s == 1 ? schemaRestriction.Q : null;
                string procedureName = procedureRestriction.s == 1 ? procedureRestriction.Q : null;
                // The listing passes options.n on, so GetProcedures adds its 1001 entry by the
                // same rule, and it sets e to false.
                if (procedureName == null && options.y && this.GetBoolOptionOrDefault(ConfigOption.QueryAllSchemas, true)) {
                    ReaderOptions procedureOptions = new ReaderOptions();
                    procedureOptions.y = this.GetBoolOptionOrDefault(ConfigOption.QueryAllSchemas, true);
                    procedureOptions.n = options.n;
                    procedureOptions.e = false;
                    ProcedureInfo[] procedures = GetProcedures(catalogName, schemaName, procedureName, procedureOptions);
                    if (procedures != null) {
                        foreach (ProcedureInfo procedureInfo in procedures) {
                            parameters.S(reader.GetTokensLast(procedureInfo.N(), procedureInfo.Q(), procedureInfo.m()));
                        }
                    }
                } else {
                    parameters.S(reader.GetTokensLast(catalogName, schemaName, procedureName));
                }
                if (HasRestrictionValue(catalogRestriction)) {
                    restrictions.Add(catalogRestriction);
                }
                if (HasRestrictionValue(schemaRestriction)) {
                    restrictions.Add(schemaRestriction);
                }
                if (HasRestrictionValue(procedureRestriction)) {
                    restrictions.Add(procedureRestriction);
                }
            }
            // Direction entries: 6 is added only when options.e is false and HasRestrictionValue
            // accepts it, 5 only when options.h is false, and 3 on every call.
            if (!options.e) {
                RestrictionValue returnDirection = new RestrictionValue(6, "6", null, "Direction");
                if (HasRestrictionValue(returnDirection)) {
                    restrictions.Add(returnDirection);
                }
            }
            if (!options.h) {
                restrictions.Add(new RestrictionValue(6, "5", null, "Direction"));
            }
            restrictions.Add(new RestrictionValue(6, "3", null, "Direction"));
            parameters.e(restrictions);
            return parameters.o();
        }
    }
}
