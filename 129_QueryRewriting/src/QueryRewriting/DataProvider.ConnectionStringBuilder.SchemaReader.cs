/*
 * Gathers schema metadata (tables, views, columns, indexes, keys, procedures, parameters and
 * functions) from a MetadataProvider and shapes it into result arrays, and also builds per-alias
 * column maps for parsed statements. CollectStatementColumns and CollectTableColumns call each
 * other recursively over a statement tree, filling one shared KeyedMap keyed by lower-cased alias
 * and calling GetColumns for plain table references. The Get methods share one pattern: when
 * TT(ColumnFlag.s) is false the names go straight to the provider; otherwise each name becomes a
 * RestrictionItem, only items whose H is 1 have their value passed to the provider, and the
 * collected items are handed to the result builder's k. GetColumnDetails and GetIndexes may first
 * call GetTables and GetViews and then query each returned object by its own names.
 */
using System;
using System.Drawing.Design;

namespace QueryRewriting
{
    internal partial class SchemaReader : ConfigurationProvider, ConnectionParams, ISchemaMetadata
    {
        #region Private Methods

        /// <summary>
        /// Fills columnMap for a statement by walking it in a fixed order: both halves of a
        /// ColumnPair, then each r() node, then joins, then tables, then lR(), then the
        /// IDefaultNode's c(). Every recursive call writes into the same columnMap, so later steps
        /// can see entries stored by earlier ones.
        /// </summary>
        private void CollectStatementColumns(TableStatement statement, KeyedMap<string, FieldSource> columnMap, string alias, ColumnFilter filter)
        {
            // Both halves are visited with the same map, alias and filter, so their columns land
            // in one shared columnMap.
            if (statement is ColumnPair)
            {
                ColumnPair pair = (ColumnPair)statement;
                CollectStatementColumns(pair.n(), columnMap, alias, filter);
                CollectStatementColumns(pair.k(), columnMap, alias, filter);
            }
            // Each r() node that has a d() sub-statement gets its own entry, keyed by the node's
            // H() rather than by the alias passed in.
            if (statement.r() != null)
            {
                using (ItemEnumerator<ForeignKeyNode> nodes = statement.r().H())
                {
                    while (nodes.MoveNext())
                    {
                        ForeignKeyNode item = nodes.Current;
                        if (item.d() != null)
                        {
                            // The nested statement is visited first with item.H() as alias, so
                            // columnMap already holds its inner sources when A is called with that
                            // same map.
                            CollectStatementColumns(item.d(), columnMap, item.H(), filter);
                            FieldSource fields = A(item.d(), columnMap);
                            CacheList<string> aliases = item.V();
                            if (aliases != null)
                            {
                                // Renames columns by position from the alias list. With three
                                // fields and two aliases, columns 0 and 1 get the alias text, the
                                // loop breaks at z = 2 and column 2 keeps its name.
                                for (int z = 0; z < fields.d(); z++)
                                {
                                    Column column = fields.k(z);
                                    if (z < aliases.Yq())
                                    {
                                        string text = aliases.ai(z);
                                        // Rebuilds the column from its own values, putting the
                                        // alias text in both the seventh and eighth arguments;
                                        // every other argument comes from the existing column.
                                        column = Column.d(column, column.d(), column.H(), column.V(), column.A(), column.fS(), text, text, column.n(), column.F(), column.y(), column.x(), column.L(), column.m(), column.z(), column.Sd(), column.SH(), column.SV(), column.SA(), column.Sc(), column.Sn(), column.SF());
                                        fields.c(z, column);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            // Keys are lower-cased here and in CollectTableColumns, so an alias
                            // written in any letter case maps to the same entry.
                            columnMap.c(item.H().ToLower(), fields);
                        }
                    }
                }
            }
            // Set to true when tables.V() exceeds 1 or joins.V() exceeds 0. It is passed as the
            // qualify argument for joins, tables and lR(), but not for the IDefaultNode's c().
            bool hasMultipleSources = false;
            ItemList<SqlJoin> joins = null;
            ItemList<SqlTable> tables = null;
            // Joins are read from any JobHandle; tables are read only when the statement is also a
            // Builder, so a JobHandle that isn't a Builder contributes joins only.
            if (statement is JobHandle)
            {
                joins = ((JobHandle)statement).fD();
                if (statement is Builder)
                {
                    tables = ((Builder)statement).d();
                }
            }
            if ((tables != null && tables.V() > 1) || (joins != null && joins.V() > 0))
            {
                hasMultipleSources = true;
            }
            // Joins are collected before the table list, and joins whose V() is null are skipped.
            if (joins != null)
            {
                using (ItemEnumerator<SqlJoin> joinItems = joins.H())
                {
                    while (joinItems.MoveNext())
                    {
                        SqlJoin join = joinItems.Current;
                        if (join.V() != null)
                        {
                            CollectTableColumns(join.V(), columnMap, hasMultipleSources, alias, filter);
                        }
                    }
                }
            }
            if (tables != null)
            {
                using (ItemEnumerator<SqlTable> tableItems = tables.H())
                {
                    while (tableItems.MoveNext())
                    {
                        CollectTableColumns(tableItems.Current, columnMap, hasMultipleSources, alias, filter);
                    }
                }
            }
            if (statement.lR() != null)
            {
                CollectTableColumns(statement.lR(), columnMap, hasMultipleSources, alias, filter);
            }
            // The IDefaultNode's c() table is always collected with qualify false, so ij is never
            // applied to it, even when the statement has several sources.
            if (statement is IDefaultNode && ((IDefaultNode)statement).c() != null)
            {
                CollectTableColumns(((IDefaultNode)statement).c(), columnMap, false, alias, filter);
            }
        }

        /// <summary>
        /// Registers columns for one table source in columnMap. A source with a sub-statement F()
        /// is stored under its lower-cased L(); a source with n() recurses into that nested table;
        /// otherwise the joined c().V() table is visited and the plain table itself may be looked
        /// up through GetColumns.
        /// </summary>
        private void CollectTableColumns(SqlTable source, KeyedMap<string, FieldSource> columnMap, bool qualify, string alias, ColumnFilter filter)
        {

            // The inner statement is collected first so A can resolve against its entries; the
            // result is then stored under the source's lower-cased L().
            if (source.F() != null)
            {
                CollectStatementColumns(source.F(), columnMap, alias, filter);
                columnMap.c(source.L().ToLower(), A(source.F(), columnMap));
            }
            // When n() is set, only the nested table is visited and the joined-table and catalog
            // lookup branch is skipped entirely.
            if (source.n() != null)
            {
                SqlTable n = source.n();
                if (n != null)
                {
                    CollectTableColumns(n, columnMap, qualify, alias, filter);
                }
            }
            else
            {
                if (source.c() != null)
                {
                    SqlTable joined = source.c().V();
                    if (joined != null)
                    {
                        CollectTableColumns(joined, columnMap, qualify, alias, filter);
                    }
                }
                // The catalog lookup runs only when y() is null and Compare.yO(source.V()) is
                // false.
                if (source.y() == null && !Compare.yO(source.V()))
                {
                    // The lookup is also skipped when yO holds for both d() and H() and sm matches
                    // the alias against V(). The ContainsKey check means the first entry stored
                    // under a name is kept and later references with the same name do not query
                    // again.
                    bool flag = Compare.yO(source.d()) && Compare.yO(source.H()) && Compare.sm(alias, source.V());
                    string text = source.L().ToLower();
                    if (!flag && !columnMap.ContainsKey(text))
                    {
                        // Four option flags are fixed here; only a depends on the
                        // ShowAPICallColumn setting, which is read with a false default.
                        ColumnOptions columnOptions = new ColumnOptions();
                        columnOptions.q = true;
                        columnOptions.u = false;
                        columnOptions.P = true;
                        columnOptions.m = true;
                        if (PZ("ShowAPICallColumn", defaultValue: false))
                        {
                            columnOptions.a = true;
                        }
                        // GetColumns goes through GetColumnDetails, which throws when a non-null
                        // table name yields no columns, so a table that can't be resolved ends the
                        // whole collection with that exception.
                        FieldSource fields = new FieldSource(GetColumns(source.d(), source.H(), source.V(), columnOptions)).d(source.V(), false, filter);
                        // With several sources the column set goes through ij before it is stored;
                        // single-source statements store it as returned.
                        if (qualify)
                        {
                            fields = ij(fields);
                        }
                        columnMap.c(text, fields);
                    }
                }
            }
        }


        /// <summary>
        /// Acts only when value is a SchemaVisitor, passing this reader to its NT; for any other
        /// object, or null, the is test fails and nothing happens.
        /// </summary>
        private void AcceptVisitor(object value)
        {
            if (value is SchemaVisitor)
            {
                SchemaVisitor visitor = (SchemaVisitor)value;
                visitor.NT(this);
            }
        }

        #endregion Private Methods

        #region Internal Methods

        /// <summary>
        /// Same as GetTablesAndViews with the type list taken from Sn().YR(); GetViews differs only
        /// in using YN().
        /// </summary>
        internal SearchResult[] GetTables(string catalog, string schema, string table, TableOptions options)
        {
            RestrictionSet restrictionSet = Sn();
            SearchResult[] array = GetTablesAndViews(catalog, schema, table, restrictionSet.YR(), options);
            return array;
        }

        /// <summary>
        /// Collects table and view search results. When TT(ColumnFlag.s) is false, the names and
        /// types go straight to the provider. Otherwise the requested types are split into those
        /// named in EE(ColumnFlag.ll) and the rest, and each group is queried separately with its
        /// own restriction set. A final pass adds the option-driven restriction and may call c() on
        /// the results.
        /// </summary>
        internal SearchResult[] GetTablesAndViews(string catalog, string schema, string table, string[] tableTypes, TableOptions options)
        {
            // flag is true whenever options.f is false; only when f is set does p(catalog, schema)
            // decide. The result chooses the provider through iy.
            bool flag = !options.f || p(catalog, schema);
            MetadataProvider provider = iy(flag);
            CachedArray results = new CachedArray();
            CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
            // The options.g setting shapes all three items. An item with H equal to 1 has its
            // value j sent to the provider; any item with H other than 0 may also be kept as a
            // restriction.
            RestrictionItem catalogRestriction = RestrictionItem.d(catalog, "CatalogName", options.g);
            RestrictionItem schemaRestriction = RestrictionItem.d(schema, "SchemaName", options.g);
            RestrictionItem tableRestriction = RestrictionItem.d(table, "TableName", options.g);
            if (!TT(ColumnFlag.s))
            {
                // When options.d is set and Compare.yO(MetadataOptions.bpu) is false, the provider
                // is queried once for each ObjectRef from x(catalog, schema), keeping the original
                // table name and types; otherwise it is queried once with the names as given.
                if (options.d && !Compare.yO(MetadataOptions.bpu))
                {
                    ObjectRef[] schemas = x(catalog, schema);
                    foreach (ObjectRef objectRef in schemas)
                    {
                        results.t(provider.B(objectRef.d(), objectRef.H(), table, tableTypes));
                    }
                }
                else
                {
                    results.t(provider.B(catalog, schema, table, tableTypes));
                }
            }
            else
            {
                // The capability value must really be a string array; a different runtime type
                // makes this cast throw. A type counts as supported when H finds "Tables" or
                // "Views" at index 0 or above.
                String[] supported = (String[])EE(ColumnFlag.ll);
                bool tablesSupported = H(supported, "Tables") > -1;
                bool viewsSupported = H(supported, "Views") > -1;
                CacheList<string> filteredTypes = new CacheList<string>();
                CacheList<string> unfilteredTypes = new CacheList<string>();
                // With no explicit types, both type groups from Sn() are used, each going into
                // filteredTypes or unfilteredTypes by whether its kind is listed.
                if (tableTypes == null)
                {
                    RestrictionSet restrictionSet = Sn();
                    if (tablesSupported)
                    {
                        Compare.wz(filteredTypes, restrictionSet.YR());
                    }
                    else
                    {
                        Compare.wz(unfilteredTypes, restrictionSet.YR());
                    }
                    if (viewsSupported)
                    {
                        Compare.wz(filteredTypes, restrictionSet.YN());
                    }
                    else
                    {
                        Compare.wz(unfilteredTypes, restrictionSet.YN());
                    }
                }
                else
                {
                    foreach (string text in tableTypes)
                    {
                        // ic sorts each requested type into case 0 or case 1; any other result
                        // falls through the switch, and that type is added to neither list and
                        // never queried.
                        int num = ic(text);
                        switch (num)
                        {
                            case 0:
                                if (tablesSupported)
                                {
                                    filteredTypes.Add(text);
                                }
                                else
                                {
                                    unfilteredTypes.Add(text);
                                }
                                break;
                            case 1:
                                if (viewsSupported)
                                {
                                    filteredTypes.Add(text);
                                }
                                else
                                {
                                    unfilteredTypes.Add(text);
                                }
                                break;
                        }
                    }
                }
                // Only names whose restriction has H equal to 1 reach the provider; the others are
                // sent as null.
                string catalogName = catalogRestriction.H == 1 ? catalogRestriction.j : null;
                string schemaName = schemaRestriction.H == 1 ? schemaRestriction.j : null;
                string tableName = tableRestriction.H == 1 ? tableRestriction.j : null;
                // For supported types, every restriction with H other than 0 is collected and
                // handed to results.k after the provider call.
                if (filteredTypes.Yq() > 0)
                {
                    results.t(provider.B(catalogName, schemaName, tableName, filteredTypes.A()));
                    if (catalogRestriction.H != 0)
                    {
                        restrictions.Add(catalogRestriction);
                    }
                    if (schemaRestriction.H != 0)
                    {
                        restrictions.Add(schemaRestriction);
                    }
                    if (tableRestriction.H != 0)
                    {
                        restrictions.Add(tableRestriction);
                    }
                    if (restrictions.Yq() > 0)
                    {
                        results.k(restrictions);
                    }
                }
                if (unfilteredTypes.Yq() > 0)
                {
                    // The list is cleared so items from the supported-types pass aren't handed to
                    // k a second time.
                    restrictions.Clear();
                    RewriteFlags flags = CapabilityFactory.d(this);
                    // The table name is kept only when both hold: MetadataStore.H() is false or
                    // ForceMetadataCache is on, and the rewrite flags show IsDistinct or
                    // HasGroupBy. For example, ForceMetadataCache on with IsDistinct set keeps it;
                    // with neither IsDistinct nor HasGroupBy it becomes null.
                    if (!((!MetadataStore.H() || PZ("ForceMetadataCache", defaultValue: false)) && (flags.IsDistinct || flags.HasGroupBy)))
                    {
                        tableName = null;
                    }
                    bool tableFilterRequired = DriverRegistry.DriverOptions.Q(ColumnFlag.z, defaultValue: false);
                    bool tableFilterConfigured = DriverRegistry.DriverOptions.V(ColumnFlag.l) != null;
                    // Either driver option overrides the decision above and restores the table
                    // name whenever its restriction has H equal to 1.
                    if (tableFilterRequired || tableFilterConfigured)
                    {
                        tableName = ((tableRestriction.H != 1) ? null : tableRestriction.j);
                    }
                    String[] array = unfilteredTypes.A();
                    // Three query shapes: per ObjectRef when options.d is set and bpu is not yO,
                    // per ObjectRef when options.y is set, else one call with the filtered names.
                    // GetColumnDetails and GetIndexes set y to force the per-ObjectRef form.
                    if (options.d && !Compare.yO(MetadataOptions.bpu))
                    {
                        ObjectRef[] schemas = x(catalog, schema);
                        foreach (ObjectRef objectRef in schemas)
                        {
                            results.t(provider.B(objectRef.d(), objectRef.H(), tableName, array));
                        }
                    }
                    else if (options.y)
                    {
                        ObjectRef[] schemas = x(catalog, schema);
                        foreach (ObjectRef objectRef in schemas)
                        {
                            results.t(provider.B(objectRef.d(), objectRef.H(), tableName, array));
                        }
                    }
                    else
                    {
                        results.t(provider.B(catalogName, schemaName, tableName, array));
                    }
                    // Catalog and schema restrictions are added only when iL accepts them.
                    if (iL(catalogRestriction))
                    {
                        restrictions.Add(catalogRestriction);
                    }
                    if (iL(schemaRestriction))
                    {
                        restrictions.Add(schemaRestriction);
                    }
                    // The table restriction is skipped only when the driver requires table
                    // filtering and a name was sent; for example, a required filter with H equal
                    // to 1 sends the name and omits the restriction, while H equal to 0 leaves
                    // tableName null and adds it.
                    if (!(tableFilterRequired && tableName != null))
                    {
                        restrictions.Add(tableRestriction);
                    }
                    if (restrictions.Yq() > 0)
                    {
                        results.k(restrictions);
                    }
                }
            }
            // Runs on every path, using a fresh list so the earlier items aren't handed to k
            // again.
            if (!options.W)
            {
                restrictions.Clear();
                restrictions.Add(new RestrictionItem(1001, null, null, "TableName"));
                results.k(restrictions);
            }
            // c() is applied only when options.Q is set, before e() produces the final array;
            // GetColumnDetails and GetIndexes turn Q off.
            if (options.Q)
            {
                results.c();
            }
            SearchResult[] result = results.e();
            return result;
        }

        internal SearchResult[] GetViews(string catalog, string schema, string table, TableOptions options)
        {
            RestrictionSet restrictionSet = Sn();
            SearchResult[] result = GetTablesAndViews(catalog, schema, table, restrictionSet.YN(), options);
            return result;
        }

        /// <summary>
        /// Column lookup with no column-name filter; the null column also means no ColumnName
        /// restriction is kept, since its item is built from null.
        /// </summary>
        internal Column[] GetColumns(string catalog, string schema, string table, ColumnOptions options)
        {
            Column[] result = GetColumnDetails(catalog, schema, table, null, options);
            return result;
        }

        /// <summary>
        /// Builds the column list for a table. It picks a provider, fetches columns in one of five
        /// ways depending on capabilities and provider type, adds option-driven restrictions,
        /// optionally appends API columns, and throws when a named table yields none.
        /// </summary>
        internal Column[] GetColumnDetails(string catalog, string schema, string table, string column, ColumnOptions options)
        {
            MetadataProvider provider = null;
            // Provider choice: when IdentifierUtils.k is true, a FallbackMetadataProvider over
            // this reader. Otherwise, when the table is yO or TableHelper.G rejects it, iy with
            // the same flag logic as GetTablesAndViews, using options.m in place of f. Otherwise
            // Eh().d(table).
            provider = ((!IdentifierUtils.k(catalog, schema, table)) ? (Compare.yO(table) || !TableHelper.G(table) ? iy(!options.m || p(catalog, schema)) : Eh().d(table)) : new FallbackMetadataProvider(this));
            FieldSource fields = new FieldSource();
            RestrictionItem t = RestrictionItem.d(catalog, "CatalogName", options.x);
            RestrictionItem t2 = RestrictionItem.d(schema, "SchemaName", options.x);
            RestrictionItem t3 = RestrictionItem.d(table, "TableName", options.x);
            RestrictionItem t4 = RestrictionItem.d(column, "ColumnName", options.x);
            CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
            if (!TT(ColumnFlag.s))
            {
                fields.t(provider.l(catalog, schema, table, column));
            }
            else if (provider is FallbackMetadataProvider)
            {
                // The fallback provider receives every restriction's j value whatever its H, and
                // no restrictions are collected.
                fields.t(provider.l(t.j, t2.j, t3.j, t4.j));
            }
            else if (provider is RestrictedMetadataProvider)
            {
                // Same as the fallback case except that the table value passes through
                // IdentifierUtils.r first.
                fields.t(provider.l(t.j, t2.j, IdentifierUtils.r(t3.j), t4.j));
            }
            else if (H((String[])EE(ColumnFlag.ll), "Columns") > -1)
            {
                // When the cache has an entry for the table name plus ".rsd" (for example
                // "Orders.rsd"), columns come from TA() instead of the chosen provider and no name
                // restrictions are collected.
                SchemaCacheEntry cacheEntry = null;
                if (!Compare.yO(table))
                {
                    SchemaCache schemaCache = Tc();
                    cacheEntry = schemaCache.n(table + ".rsd");
                    if (cacheEntry != null)
                    {
                        fields.t(TA().l(catalog, schema, table, column));
                    }
                }
                // Without a cache entry, names with H equal to 1 are sent, and every restriction
                // with H other than 0 is kept.
                if (cacheEntry == null)
                {
                    string text = ((t.H != 1) ? null : t.j);
                    string text2 = ((t2.H != 1) ? null : t2.j);
                    string text3 = ((t3.H != 1) ? null : t3.j);
                    string text4 = ((t4.H != 1) ? null : t4.j);
                    fields.t(provider.l(text, text2, text3, text4));
                    if (t.H != 0)
                    {
                        restrictions.Add(t);
                    }
                    if (t2.H != 0)
                    {
                        restrictions.Add(t2);
                    }
                    if (t3.H != 0)
                    {
                        restrictions.Add(t3);
                    }
                    if (t4.H != 0)
                    {
                        restrictions.Add(t4);
                    }
                }
            }
            else
            {
                string text5 = ((t.H != 1) ? null : t.j);
                string text6 = ((t2.H != 1) ? null : t2.j);
                string text7 = ((t3.H != 1) ? null : t3.j);
                string text8 = ((t4.H != 1) ? null : t4.j);
                // Missing catalog or schema values can be filled from SZ() or ED(), but only when
                // the matching ColumnFlag is on, MetadataStore.H() is false and the default is not
                // yO.
                bool flag = MetadataStore.H();
                bool flag2 = TT(ColumnFlag.j, defaultValue: false);
                if (text5 == null && flag2 && !flag)
                {
                    string text9 = SZ();
                    if (!Compare.yO(text9))
                    {
                        text5 = text9;
                    }
                }
                bool flag3 = TT(ColumnFlag.k, defaultValue: false);
                if (text6 == null && flag3 && !flag)
                {
                    string text10 = ED();
                    if (!Compare.yO(text10))
                    {
                        text6 = text10;
                    }
                }
                // flag5 to flag7 mark names still missing after defaulting. ColumnFlag.Q defaults
                // to true, and catalog and schema also need their own flags.
                bool flag4 = TT(ColumnFlag.Q, defaultValue: true);
                bool flag5 = text5 == null && flag4 && flag2;
                bool flag6 = text6 == null && flag4 && flag3;
                bool flag7 = text7 == null && flag4;
                // Enumeration path: taken only when options.q is set, some name is missing,
                // MetadataStore.H() is false and fd returns null. Matching tables and views are
                // listed and then queried one by one.
                if (options.q && (flag7 || flag5 || flag6) && !flag && fd(text5, text6, text7) == null)
                {
                    // y forces the per-ObjectRef query in GetTablesAndViews' unsupported-types
                    // branch unless options.d applies first; W copies options.u, Q false skips
                    // c(), and g shapes the restriction items.
                    TableOptions tableOptions = new TableOptions();
                    tableOptions.y = true;
                    tableOptions.W = options.u;
                    tableOptions.Q = false;
                    tableOptions.g = true;
                    SearchResult[] array = GetTables(catalog, schema, table, tableOptions);
                    SearchResult[] array2 = GetViews(catalog, schema, table, tableOptions);
                    int num = ((array == null) ? 0 : array.Length);
                    int num2 = ((array2 == null) ? 0 : array2.Length);
                    int num3 = 0;
                    int num4 = num + num2;
                    while (num3 < num4)
                    {
                        // Tables come first, then views. With two tables and one view, indexes 0
                        // and 1 read array, and index 2 reads array2[0].
                        SearchResult pB = ((num3 < num) ? array[num3] : array2[num3 - num]);
                        fields.t(provider.l(pB.d(), pB.H(), pB.V(), text8));
                        num3++;
                    }
                    // If nothing was listed, a single direct query is made instead, keeping only
                    // the name restrictions that iL accepts.
                    if (num + num2 == 0)
                    {
                        fields.t(provider.l(text5, text6, text7, text8));
                        if (iL(t))
                        {
                            restrictions.Add(t);
                        }
                        if (iL(t2))
                        {
                            restrictions.Add(t2);
                        }
                        if (iL(t3))
                        {
                            restrictions.Add(t3);
                        }
                    }
                    // A column-name restriction is kept whenever its H is other than 0, whether or
                    // not objects were listed.
                    if (t4.H != 0)
                    {
                        restrictions.Add(t4);
                    }
                }
                else
                {
                    fields.t(provider.l(text5, text6, text7, text8));
                    if (iL(t))
                    {
                        restrictions.Add(t);
                    }
                    if (iL(t2))
                    {
                        restrictions.Add(t2);
                    }
                    if (iL(t3))
                    {
                        restrictions.Add(t3);
                    }
                    if (t4.H != 0)
                    {
                        restrictions.Add(t4);
                    }
                }
            }
            // Both option-driven restrictions are added on every path, and fields.k receives the
            // whole list once.
            if (!options.u)
            {
                restrictions.Add(new RestrictionItem(1001, null, null, "TableName"));
            }
            if (!options.P)
            {
                restrictions.Add(new RestrictionItem(1002, null, null, "TableName"));
            }
            fields.k(restrictions);
            // Extra columns from iw are appended only for non-fallback providers, when options.a
            // is set and at least one column exists. An API column is taken when its A() is yO, or
            // when a table name is given and sm matches it to the column's c().
            if (!(provider is FallbackMetadataProvider) && options.a && fields.d() > 0)
            {
                FieldSource apiColumns = iw();
                if (apiColumns != null)
                {
                    Column lastColumn = fields.k(fields.d() - 1);
                    // Appended columns take the ordinal of the last column and count up: if its
                    // d() is 5, they receive 5, 6 and so on. They also copy its H(), V(), A() and
                    // fS().
                    int i = lastColumn.d();
                    for (int num5 = 0; num5 < apiColumns.d(); num5++)
                    {
                        Column apiColumn = apiColumns.k(num5);
                        if (Compare.yO(apiColumn.A()) || (!Compare.yO(table) && Compare.sm(table, apiColumn.c())))
                        {
                            fields.J(Column.d(apiColumn, i++, lastColumn.H(), lastColumn.V(), lastColumn.A(), lastColumn.fS(), apiColumn.c(), apiColumn.fE(), apiColumn.n(), apiColumn.F(), apiColumn.y(), apiColumn.x(), apiColumn.L(), apiColumn.m(), apiColumn.z(), apiColumn.Sd(), apiColumn.SH(), apiColumn.SV(), apiColumn.SA(), apiColumn.Sc(), apiColumn.Sn(), apiColumn.SF()));
                        }
                    }
                }
            }
            // A named table that ends with no columns raises the formatted ConnectionException
            // message with the table name filled in.
            if (table != null && fields.d() <= 0)
            {
                string pY = "ConnectionException";
                string rg = "Unable to retrieve columns for table [{0}].";
                object[] array3 = new object[1];
                object obj;
                if (table != null)
                {
                    obj = table;
                }
                else
                {
                    obj = "<NULL>";
                }
                array3[0] = obj;
                throw MessageFormatter.y(pY, rg, array3);
            }
            Column[] result = fields.c();
            return result;
        }

        /// <summary>
        /// Returns index information. The provider's own indexes are used when it returns any;
        /// otherwise primary-key indexes are built from the column metadata of the requested
        /// objects.
        /// </summary>
        internal IndexInfo[] GetIndexes(string catalog, string schema, string table, IndexOptions options)
        {
            IndexInfo[] result;
            // When IdentifierUtils.k is true, an empty array is returned without calling the
            // provider.
            if (IdentifierUtils.k(catalog, schema, table))
            {
                result = new IndexInfo[0];
            }
            else
            {
                MetadataProvider provider = TV();
                IndexBuilder indexBuilder = new IndexBuilder();
                FieldSource fields = new FieldSource();
                RestrictionItem t = RestrictionItem.d(catalog, "CatalogName", options.K);
                RestrictionItem t2 = RestrictionItem.d(schema, "SchemaName", options.K);
                RestrictionItem t3 = RestrictionItem.d(table, "TableName", options.K);
                CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
                string text = null;
                string text2 = null;
                string text3 = null;
                if (!TT(ColumnFlag.s))
                {
                    indexBuilder.t(provider.oR(catalog, schema, table));
                }
                else
                {
                    text = ((t.H != 1) ? null : t.j);
                    text2 = ((t2.H != 1) ? null : t2.j);
                    text3 = ((t3.H != 1) ? null : t3.j);
                    // Per-object path: tables and views are listed and oR is called for each. When
                    // oR returns null, that object's columns are fetched instead for the
                    // primary-key fallback below. No name restrictions are collected here.
                    if (options.R && TT(ColumnFlag.Q, defaultValue: true))
                    {
                        TableOptions tableOptions = new TableOptions();
                        tableOptions.y = TT(ColumnFlag.Q, defaultValue: true);
                        tableOptions.W = options.I;
                        tableOptions.Q = false;
                        tableOptions.g = true;
                        SearchResult[] array = GetTables(catalog, schema, table, tableOptions);
                        SearchResult[] array2 = GetViews(catalog, schema, table, tableOptions);
                        int num = ((array == null) ? 0 : array.Length);
                        int num2 = ((array2 == null) ? 0 : array2.Length);
                        int num3 = 0;
                        int num4 = num + num2;
                        while (num3 < num4)
                        {
                            try
                            {
                                SearchResult pB = ((num3 < num) ? array[num3] : array2[num3 - num]);
                                // The provider is queried with pB's names, as is the column
                                // fallback.
                                IndexInfo[] array3 = provider.oR(pB.d(), pB.H(), pB.V());
                                if (array3 != null)
                                {
                                    indexBuilder.t(array3);
                                }
                                else
                                {
                                    ColumnOptions columnOptions = new ColumnOptions();
                                    columnOptions.q = options.R;
                                    columnOptions.x = options.K;
                                    columnOptions.u = options.I;
                                    columnOptions.P = options.H;
                                    fields.t(GetColumns(pB.d(), pB.H(), pB.V(), columnOptions));
                                }
                            }
                            catch (Exception p5)
                            {
                                if (L(this, p5))
                                {
                                    throw;
                                }
                            }
                            num3++;
                        }
                    }
                    else
                    {
                        // Single-query path with the names whose H is 1, using the same column
                        // fallback, and keeping name restrictions that iL accepts.
                        IndexInfo[] array4 = provider.oR(text, text2, text3);
                        if (array4 != null)
                        {
                            indexBuilder.t(array4);
                        }
                        else
                        {
                            ColumnOptions columnOptions = new ColumnOptions();
                            columnOptions.q = options.R;
                            columnOptions.x = options.K;
                            columnOptions.u = options.I;
                            columnOptions.P = options.H;
                            fields.t(GetColumns(text, text2, text3, columnOptions));
                        }
                        if (iL(t))
                        {
                            restrictions.Add(t);
                        }
                        if (iL(t2))
                        {
                            restrictions.Add(t2);
                        }
                        if (iL(t3))
                        {
                            restrictions.Add(t3);
                        }
                    }
                }
                // Provider indexes, when there are any, take precedence; the synthesized keys
                // below are built only when the builder is still empty.
                if (indexBuilder != null && indexBuilder.d() > 0)
                {
                    indexBuilder.k(restrictions);
                    result = indexBuilder.O();
                }
                else
                {
                    // Missing catalog or schema values on a column fall back to SZ() and ED().
                    string defaultCatalog = SZ();
                    string defaultSchema = ED();
                    SqlBuilder nameBuilder = new SqlBuilder(30);
                    KeyedMap<string, short> keyCounts = new KeyedMap<string, short>();
                    for (int z = 0; z < fields.d(); z++)
                    {
                        Column column = fields.e(z);
                        // Only columns where SA() holds produce entries.
                        if (column.SA())
                        {
                            text = column.H();
                            if (text == null)
                            {
                                text = defaultCatalog;
                            }
                            text2 = column.V();
                            if (text2 == null)
                            {
                                text2 = defaultSchema;
                            }
                            string keyName = column.BY("PrimaryKeyName");
                            nameBuilder.c(0);
                            // Without a PrimaryKeyName, the name joins the non-null parts with
                            // underscores. Catalog "Main", schema "dbo" and A() "Orders" give
                            // "Main_dbo_Orders_PRIMARYKEY"; with no catalog, the result is
                            // "dbo_Orders_PRIMARYKEY".
                            if (Compare.yO(keyName))
                            {
                                if (text != null)
                                {
                                    nameBuilder.XX(text).XX("_");
                                }
                                if (text2 != null)
                                {
                                    nameBuilder.XX(text2).XX("_");
                                }
                                nameBuilder.XX(column.A()).XX("_PRIMARYKEY");
                            }
                            else
                            {
                                nameBuilder.XX(keyName);
                            }
                            string indexName = nameBuilder.ToString();
                            // Sequences count up for each index name: the first column under a
                            // name gets 1, and the next column under the same name gets 2.
                            short sequence;
                            if (!keyCounts.ContainsKey(indexName))
                            {
                                sequence = 1;
                            }
                            else
                            {
                                sequence = (short)(1 + keyCounts.c(indexName));
                            }
                            keyCounts.c(indexName, sequence);
                            indexBuilder.J(new IndexInfo(sequence, indexName, text, text2, column.A(), column.c(), null));
                        }
                    }
                    // restrictions holds only what the single-query path collected; the direct and
                    // per-object paths leave it empty.
                    indexBuilder.k(restrictions);
                    result = indexBuilder.O();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns provider keys when the provider gives a non-null array. Otherwise keyType 2 is
        /// derived by matching, and any other keyType goes to fc.
        /// </summary>
        internal kkp[] GetKeys(string catalog, string schema, string table, int keyType)
        {
            MetadataProvider provider = TV();
            kkp[] array = provider.f(catalog, schema, table, keyType);
            kkp[] result;
            if (array != null)
            {
                result = array;
            }
            else if (2 == keyType)
            {
                Column[] array2 = ff(catalog, schema, table);
                SearchResult[] array3 = c(catalog, schema, null);
                KeyBuilder keyBuilder = new KeyBuilder();
                for (int z = 0; z < array3.Length; z++)
                {
                    SearchResult searchResult = array3[z];
                    keyBuilder.t(fc(searchResult.d(), searchResult.H(), searchResult.V()));
                }
                kkp[] array5 = keyBuilder.m();
                KeyBuilder keyBuilder2 = new KeyBuilder();
                for (int z = 0; z < array2.Length; z++)
                {
                    Column column = array2[z];
                    for (int z2 = 0; z2 < array5.Length; z2++)
                    {
                        kkp key = array5[z2];
                        if (Compare.sm(column.c(), key.c()) && Compare.sm(column.A(), key.A()))
                        {
                            keyBuilder2.J(key);
                        }
                    }
                }
                kkp[] array6 = keyBuilder2.m();
                result = array6;
            }
            else
            {
                kkp[] array7 = fc(catalog, schema, table);
                result = array7;
            }
            return result;
        }

        /// <summary>
        /// Lists procedures with the shared pattern. When "Procedures" is a listed capability, the
        /// provider is asked with all nulls and the restrictions are kept. Otherwise the procedure
        /// name is never sent to the provider, and the procedure restriction is always kept.
        /// </summary>
        internal ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure, ProcedureOptions options)
        {
            MetadataProvider provider = TV();
            RestrictionItem t = RestrictionItem.d(catalog, "CatalogName", options.d);
            RestrictionItem t2 = RestrictionItem.d(schema, "SchemaName", options.d);
            RestrictionItem t3 = RestrictionItem.d(procedure, "ProcedureName", options.d);
            ProcedureResultBuilder builder = new ProcedureResultBuilder();
            CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
            if (!TT(ColumnFlag.s))
            {
                builder.t(provider.oa(catalog, schema, procedure));
            }
            else if (H((String[])EE(ColumnFlag.ll), "Procedures") > -1)
            {
                // Nothing narrows this provider call, so every item with H other than 0 is kept
                // for k.
                builder.t(provider.oa(null, null, null));
                if (t.H != 0)
                {
                    restrictions.Add(t);
                }
                if (t2.H != 0)
                {
                    restrictions.Add(t2);
                }
                if (t3.H != 0)
                {
                    restrictions.Add(t3);
                }
            }
            else
            {
                string text = ((t.H != 1) ? null : t.j);
                string text2 = ((t2.H != 1) ? null : t2.j);
                string text3 = null;
                // When options.H is set, the provider is queried once per ObjectRef from x;
                // otherwise once with the catalog and schema whose H is 1.
                if (options.H)
                {
                    ObjectRef[] array = x(catalog, schema);
                    ObjectRef[] array2 = array;
                    foreach (ObjectRef objectRef in array2)
                    {
                        builder.t(provider.oa(objectRef.d(), objectRef.H(), text3));
                    }
                }
                else
                {
                    builder.t(provider.oa(text, text2, text3));
                }
                if (iL(t))
                {
                    restrictions.Add(t);
                }
                if (iL(t2))
                {
                    restrictions.Add(t2);
                }
                restrictions.Add(t3);
            }
            // P false adds the option-driven restriction, and o true calls c() before the array is
            // produced.
            if (!options.P)
            {
                restrictions.Add(new RestrictionItem(1001, null, null, "ProcedureName"));
            }
            builder.k(restrictions);
            if (options.o)
            {
                builder.c();
            }
            ProcedureInfo[] result = builder.d();
            return result;
        }

        /// <summary>
        /// Lists procedure parameters in three ways. With the "SPParameters" capability, it reads
        /// from the cache or asks the provider with nulls. Otherwise it either enumerates
        /// procedures and queries each one, or makes a direct query. Three Direction restrictions,
        /// with one or two of them optional, are then added.
        /// </summary>
        internal ParameterDefinition[] GetProcedureParameters(string catalog, string schema, string procedure, ParameterOptions options)
        {
            MetadataProvider provider = TV();
            RestrictionItem t = RestrictionItem.d(catalog, "CatalogName", options.u);
            RestrictionItem t2 = RestrictionItem.d(schema, "SchemaName", options.u);
            RestrictionItem t3 = RestrictionItem.d(procedure, "ProcedureName", options.u);
            SavedSearchHandle builder = new SavedSearchHandle();
            CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
            if (!TT(ColumnFlag.s))
            {
                builder.t(provider.oY(catalog, schema, procedure));
            }
            else if (H((String[])EE(ColumnFlag.ll), "SPParameters") > -1)
            {
                // When IdentifierUtils.b accepts the name, only the cache entry named procedure
                // plus ".rsb" is consulted. If there is no entry, nothing is added and the result
                // is empty apart from what k does with the Direction items.
                if (IdentifierUtils.b(procedure))
                {
                    SchemaCache schemaCache = Tc();
                    SchemaCacheEntry cacheEntry = schemaCache.n(procedure + ".rsb");
                    if (cacheEntry != null)
                    {
                        builder.t(TA().oY(catalog, schema, procedure));
                    }
                }
                else
                {
                    builder.t(provider.oY(null, null, null));
                    if (t.H != 0)
                    {
                        restrictions.Add(t);
                    }
                    if (t2.H != 0)
                    {
                        restrictions.Add(t2);
                    }
                    if (t3.H != 0)
                    {
                        restrictions.Add(t3);
                    }
                }
            }
            else
            {
                string text = ((t.H != 1) ? null : t.j);
                string text2 = ((t2.H != 1) ? null : t2.j);
                string text3 = ((t3.H != 1) ? null : t3.j);
                // Enumeration runs when no procedure name is sent, options.W is set and
                // ColumnFlag.Q is on. The procedures found by GetProcedures are queried one by one
                // with their own names.
                if (text3 == null && options.W && TT(ColumnFlag.Q, defaultValue: true))
                {
                    // The nested lookup's options come from ColumnFlag.Q and options.g, and o is
                    // turned off so c() is not applied to the intermediate list.
                    ProcedureOptions procedureOptions = new ProcedureOptions();
                    procedureOptions.H = TT(ColumnFlag.Q, defaultValue: true);
                    procedureOptions.P = options.g;
                    procedureOptions.o = false;
                    ProcedureInfo[] array = GetProcedures(text, text2, text3, procedureOptions);
                    if (array != null)
                    {
                        ProcedureInfo[] array2 = array;
                        foreach (ProcedureInfo procedureInfo in array2)
                        {
                            builder.t(provider.oY(procedureInfo.d(), procedureInfo.H(), procedureInfo.V()));
                        }
                    }
                }
                else
                {
                    builder.t(provider.oY(text, text2, text3));
                }
                if (iL(t))
                {
                    restrictions.Add(t);
                }
                if (iL(t2))
                {
                    restrictions.Add(t2);
                }
                if (iL(t3))
                {
                    restrictions.Add(t3);
                }
            }
            // The first Direction item is added only when options.n is false and iL accepts it,
            // the second only when options.C is false, and the third always.
            if (!options.n)
            {
                RestrictionItem t4 = new RestrictionItem(6, "6", null, "Direction");
                if (iL(t4))
                {
                    restrictions.Add(t4);
                }
            }
            if (!options.C)
            {
                RestrictionItem item = new RestrictionItem(6, "5", null, "Direction");
                restrictions.Add(item);
            }
            RestrictionItem item2 = new RestrictionItem(6, "3", null, "Direction");
            restrictions.Add(item2);
            builder.k(restrictions);
            ParameterDefinition[] result = builder.d();
            return result;
        }

        /// <summary>
        /// Lists functions in the same three ways as GetProcedures, using oB, the "Functions"
        /// capability and the function name. Here options.q selects the per-ObjectRef query, O
        /// false adds the option-driven restriction, and N calls c().
        /// </summary>
        internal ProcedureInfo[] GetFunctions(string catalog, string schema, string function, FunctionOptions options)
        {
            MetadataProvider provider = TV();
            RestrictionItem t = RestrictionItem.d(catalog, "CatalogName", options.S);
            RestrictionItem t2 = RestrictionItem.d(schema, "SchemaName", options.S);
            RestrictionItem t3 = RestrictionItem.d(function, "FunctionName", options.S);
            ProcedureResultBuilder builder = new ProcedureResultBuilder();
            CacheList<RestrictionItem> restrictions = new CacheList<RestrictionItem>();
            if (!TT(ColumnFlag.s))
            {
                builder.t(provider.oB(catalog, schema, function));
            }
            else if (H((String[])EE(ColumnFlag.ll), "Functions") > -1)
            {
                builder.t(provider.oB(null, null, null));
                if (t.H != 0)
                {
                    restrictions.Add(t);
                }
                if (t2.H != 0)
                {
                    restrictions.Add(t2);
                }
                if (t3.H != 0)
                {
                    restrictions.Add(t3);
                }
            }
            else
            {
                string text = ((t.H != 1) ? null : t.j);
                string text2 = ((t2.H != 1) ? null : t2.j);
                string text3 = null;
                if (options.q)
                {
                    ObjectRef[] array = x(catalog, schema);
                    ObjectRef[] array2 = array;
                    foreach (ObjectRef objectRef in array2)
                    {
                        builder.t(provider.oB(objectRef.d(), objectRef.H(), text3));
                    }
                }
                else
                {
                    builder.t(provider.oB(text, text2, text3));
                }
                if (iL(t))
                {
                    restrictions.Add(t);
                }
                if (iL(t2))
                {
                    restrictions.Add(t2);
                }
                // The function name never reaches the provider on this path; its restriction is
                // always kept instead.
                restrictions.Add(t3);
            }
            if (!options.O)
            {
                restrictions.Add(new RestrictionItem(1001, null, null, "FunctionName"));
            }
            builder.k(restrictions);
            if (options.N)
            {
                builder.c();
            }
            ProcedureInfo[] result = builder.d();
            return result;
        }

        #endregion Internal Methods
    }
}
