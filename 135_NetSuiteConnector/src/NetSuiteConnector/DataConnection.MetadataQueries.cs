/*
 * Answers metadata requests for a connection: tables, views, columns, primary keys, indexes,
 * procedures, procedure parameters and functions. It also walks a parsed statement to map each
 * table alias to its column list. Most getters build a RestrictionValue for each name argument and
 * then query a WarningNode context. When connection setting 153 is on, the context gets the raw
 * arguments. Otherwise the names listed under setting 104 decide whether the context gets nulls or
 * per-restriction filters, and the remaining restrictions go to jW on the accumulated list.
 * CollectNodes and CollectColumnEntries call each other and fill one shared LookupTable keyed by
 * lowercased alias; the table branch reaches GetColumns, whose fan-out path calls GetTables and
 * GetViews.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Management;
using System.Data.Odbc;
namespace NetSuiteConnector {
    internal partial class DataConnection : IConnectable, Connection, ILogSink {
        /// <summary>
        /// Recursively fills columnMap with one column list per source that statement reaches.
        /// alias is the name of the enclosing node and is passed down to CollectColumnEntries. A
        /// node's f() result replaces it for that nested statement. The same columnMap and filter
        /// are shared by every level of the recursion.
        /// </summary>
        private void CollectNodes(StatementMetadata statement, LookupTable<string, ColumnList> columnMap, string alias, NameFilter filter) {
            QueryWrapper wrapper;
            // The test is inverted, so only a QueryWrapper runs these two calls. Both of its p()
            // and O() statements are walked before the wrapper's own f(), join and source checks,
            // and both use the caller's alias.
            bool flag = !(statement is QueryWrapper);
            if (!flag) {
                wrapper = (QueryWrapper)statement;
                this.CollectNodes((StatementMetadata)wrapper.p(), columnMap, alias, filter);
                this.CollectNodes((StatementMetadata)wrapper.O(), columnMap, alias, filter);
            }
            // f() is checked before K() is called on it; a statement without it skips the node
            // loop and goes straight to its joins and sources.
            flag = statement.f() != null;
            if (flag) {
                using (ExpressionEnumerator<TableNode> nodes = statement.f().K()) {
                    while (nodes.MoveNext()) {
                        TableNode node = nodes.Current;
                        flag = node.f() != null;
                        if (flag) {
                            // The nested statement is walked first, with the node's own M() as its
                            // alias, so columnMap already holds its sources when it is passed to
                            // MapResultColumns on the next line.
                            this.CollectNodes((StatementMetadata)node.f(), columnMap, node.M(), filter);
                            ColumnList columns = MapResultColumns((StatementMetadata)node.f(), columnMap);
                            ItemList<string> aliases = node.r();
                            // Without an alias list the mapped columns keep their own names and
                            // are stored as they are.
                            flag = aliases != null;
                            if (flag) {
                                // Columns are renamed by position, and the loop stops at the
                                // shorter of the column count C() and the alias count cc().
                                // Example: 3 columns and aliases ["a","b"] rename columns 0 and 1
                                // to a and b; at index 2 the loop breaks and column 2 keeps its
                                // name.
                                int index = 0;
                                while (index < columns.C()) {
                                    ColumnDescriptor column = columns.O(index);
                                    flag = index >= aliases.cc();
                                    if (flag) {
                                        break;
                                    }
                                    string name = aliases.qP(index);
                                    // Every argument comes from the original column except two: in
                                    // the two positions where the call at the API-column step
                                    // passes apiColumn.M() and apiColumn.vq(), the alias is passed
                                    // twice.
                                    ColumnDescriptor renamed = ColumnDescriptor.s(column, column.d(), column.p(), column.O(), column.G(), column.vR(), name, name, column.s(), column.N(), column.w(), column.i(), column.r(), column.dL(), column.dd(), column.dE(), column.dj(), column.dY(), column.dk(), column.dp(), column.dU(), column.dt());
                                    // aY takes the index, so the renamed column is written back at
                                    // the same position, and column order is kept.
                                    columns.aY(index, renamed);
                                    index++;
                                }
                            }
                            // The key is lowercased, as are the keys written in
                            // CollectColumnEntries, so node aliases and source names share one
                            // case-folded key space.
                            columnMap.J(node.M().ToLower(), columns);
                        }
                    }
                }
            }
            // multipleSources is true when a SelectQuery has more than one table source or at
            // least one join. Example: "FROM a JOIN b" gives one join, so it is true; "FROM a"
            // alone gives false. It reaches CollectColumnEntries as cloneColumns for joins,
            // sources and tg().
            bool multipleSources = false;
            ExpressionList<JoinClause> joins = null;
            ExpressionList<TableSource> sources = null;
            flag = statement is SelectQuery;
            if (flag) {
                joins = ((SelectQuery)statement).va();
                // Sources are read only when the statement is a SelectQuery that also implements
                // IHasChildren. For any other statement, joins and sources stay null and both
                // loops below are skipped.
                flag = statement is IHasChildren;
                if (flag) {
                    sources = ((IHasChildren)statement).p();
                }
            }
            flag = (sources != null && sources.H() > 1) || (joins != null && joins.H() > 0);
            if (flag) {
                multipleSources = true;
            }
            // Join sources are collected before the plain sources. CollectColumnEntries does not
            // overwrite a table key that is already present, so for a repeated table name the
            // first one reached here decides the stored columns.
            flag = joins != null;
            if (flag) {
                using (ExpressionEnumerator<JoinClause> joinEnumerator = joins.K()) {
                    while (joinEnumerator.MoveNext()) {
                        JoinClause join = joinEnumerator.Current;
                        // A join whose J() is null contributes nothing.
                        flag = join.J() != null;
                        if (flag) {
                            CollectColumnEntries(join.J(), columnMap, multipleSources, alias, filter);
                        }
                    }
                }
            }
            flag = sources != null;
            if (flag) {
                using (ExpressionEnumerator<TableSource> sourceEnumerator = sources.K()) {
                    while (sourceEnumerator.MoveNext()) {
                        TableSource source = sourceEnumerator.Current;
                        CollectColumnEntries(source, columnMap, multipleSources, alias, filter);
                    }
                }
            }
            // The tg() source is collected with the same multipleSources flag as the FROM-list
            // sources.
            flag = statement.tg() != null;
            if (flag) {
                CollectColumnEntries(statement.tg(), columnMap, multipleSources, alias, filter);
            }
            // The IHasSource u() source is the only one collected with cloneColumns forced to
            // false, whatever multipleSources says.
            flag = statement is IHasSource && ((IHasSource)statement).u() != null;
            if (flag) {
                CollectColumnEntries(((IHasSource)statement).u(), columnMap, false, alias, filter);
            }
        }

        /// <summary>
        /// Adds the columns of one table source to columnMap under its lowercased r() name. A
        /// source with N() is walked as a nested statement. A source with i() only recurses into
        /// that inner source. Otherwise V().J() is followed, and a named table is looked up through
        /// GetColumns. cloneColumns only affects that GetColumns branch.
        /// </summary>
        private void CollectColumnEntries(TableSource source, LookupTable<string, ColumnList> columnMap, bool cloneColumns, string alias, NameFilter filter) {
            bool flag = source.N() != null;
            if (flag) {
                // The nested statement is walked before MapResultColumns so its own sources are
                // already in columnMap. This entry is stored with J even when the key exists,
                // unlike the table branch below.
                this.CollectNodes((StatementMetadata)source.N(), columnMap, alias, filter);
                columnMap.J(source.r().ToLower(), MapResultColumns((StatementMetadata)source.N(), columnMap));
            }
            flag = source.i() != null;
            if (flag) {
                TableSource inner = source.i();
                flag = inner != null;
                if (flag) {
                    CollectColumnEntries(inner, columnMap, cloneColumns, alias, filter);
                }
            } else {
                flag = source.V() != null;
                if (flag) {
                    // The source reached through V().J() is collected before this source's own
                    // table, with the same flags.
                    TableSource joined = source.V().J();
                    flag = joined != null;
                    if (flag) {
                        CollectColumnEntries(joined, columnMap, cloneColumns, alias, filter);
                    }
                }
                // A source with a non-null A() gets no column lookup here.
                flag = source.A() != null;
                if (!flag) {
                    flag = StringUtil.Ot(source.O());
                    if (!flag) {
                        // flag2 is true only when d() and s() both pass StringUtil.Ot and
                        // yW(alias, O()) holds. Such a source is skipped, as is any source whose
                        // lowercased r() key is already in columnMap. The first entry for a key is
                        // kept and no lookup is repeated for it.
                        bool flag2 = StringUtil.Ot(source.d()) && StringUtil.Ot(source.s()) && StringUtil.yW(alias, source.O());
                        string key = source.r().ToLower();
                        flag = !flag2 && !columnMap.ContainsKey(key);
                        if (flag) {
                            // With these options, BuildColumnList may fan out over GetTables and
                            // GetViews (G). It checks IsDefaultCatalogSchema (v). It adds the 1001
                            // TableName restriction, because p is false, but not the 1002 one,
                            // because u is true.
                            ColumnOptions options = new ColumnOptions();
                            options.G = true;
                            options.p = false;
                            options.u = true;
                            options.v = true;
                            // The ShowAPICallColumn setting defaults to false. Only when it is
                            // true does k let BuildColumnList append the API call columns.
                            flag = !GetBoolSetting("ShowAPICallColumn", false);
                            if (!flag) {
                                options.k = true;
                            }
                            // d(), s() and O() are passed as catalog, schema and table. The
                            // resulting list is then passed through C with the table name O(),
                            // false and the caller's filter.
                            ColumnList columns = new ColumnList(GetColumns(source.d(), source.s(), source.O(), options)).C(source.O(), false, filter);
                            // When the statement has several sources or joins, the stored list is
                            // a CloneColumns copy instead of the list built here.
                            flag = !cloneColumns;
                            if (!flag) {
                                columns = CloneColumns(columns);
                            }
                            columnMap.J(key, columns);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only values implementing IProviderMetadata are handled; any other value, null included,
        /// is ignored. The connection itself is passed to RD.
        /// </summary>
        private void Accept(object value) {
            bool flag = !(value is IProviderMetadata);
            if (!flag) {
                IProviderMetadata metadata = (IProviderMetadata)value;
                metadata.RD(this);
            }
        }

        /// <summary>
        /// Table types come from the reader's cg() list; GetViews passes ct() instead. Both share
        /// QueryObjects, so the same options, restrictions and setting checks apply to each.
        /// </summary>
        internal RecordMetadata[] GetTables(string catalog, string schema, string table, TableQueryOptions options) {
            TokenCache reader = this.GetReader();
            RecordMetadata[] tables = QueryObjects(catalog, schema, table, reader.cg(), options);
            return tables;
        }

        /// <summary>
        /// Lists tables or views matching the given names, filtered by tableTypes. When tableTypes
        /// is null and setting 153 is off, both the cg() and ct() type lists are used. Rows from
        /// every query are gathered in one ResultList. restrictions goes to jW, and the array from
        /// C() is returned.
        /// </summary>
        internal RecordMetadata[] QueryObjects(string catalog, string schema, string table, string[] tableTypes, TableQueryOptions options) {
            // When options.a is false, the default context is used without calling
            // IsDefaultCatalogSchema.
            bool useDefault = options.a ? this.IsDefaultCatalogSchema(catalog, schema) : true;
            WarningNode context = this.GetContext(useDefault);
            ResultList results = new ResultList();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.d);
            RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.d);
            RestrictionValue tableRestriction = RestrictionValue.G(table, "TableName", options.d);
            // flag2 is inverted: when setting 153 is on, this branch sends catalog, schema and
            // table to the context as given. The only restriction then is the 1001 one added when
            // options.i is false.
            bool flag2 = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
            if (!flag2) {
                // When options.Y is set and StringUtil.Ot(Options.l) is false, the context is
                // queried once for each pair from GetSchemaPairs, with the same table and types
                // each time.
                bool flag3 = !options.Y || StringUtil.Ot(Options.l);
                if (!flag3) {
                    SchemaInfo[] schemas = GetSchemaPairs(catalog, schema);
                    int i = 0;
                    while (i < schemas.Length) {
                        SchemaInfo schemaInfo = schemas[i];
                        results.ja(context.g(schemaInfo.d(), schemaInfo.p(), table, tableTypes));
                        i++;
                    }
                } else {
                    results.ja(context.g(catalog, schema, table, tableTypes));
                }
            } else {
                // Setting 104 holds a string array of names. Finding "Tables" or "Views" there
                // decides whether those type names go into serverTypes or clientTypes. The two
                // groups are queried separately, with different filters and restriction handling.
                string[] supported = (string[])GetSettingValue((ConnectionFeature)104);
                bool tablesSupported = IndexOf(supported, "Tables") > -1;
                bool viewsSupported = IndexOf(supported, "Views") > -1;
                ItemList<string> serverTypes = new ItemList<string>();
                ItemList<string> clientTypes = new ItemList<string>();
                // With no explicit types, the whole cg() list and the whole ct() list are each
                // routed by whether "Tables" and "Views" are listed.
                flag2 = tableTypes == null;
                if (flag2) {
                    TokenCache reader = this.GetReader();
                    flag2 = tablesSupported;
                    if (flag2) {
                        StringUtil.fL<string>(serverTypes, reader.cg());
                    } else {
                        StringUtil.fL<string>(clientTypes, reader.cg());
                    }
                    flag2 = viewsSupported;
                    if (flag2) {
                        StringUtil.fL<string>(serverTypes, reader.ct());
                    } else {
                        StringUtil.fL<string>(clientTypes, reader.ct());
                    }
                } else {
                    int num = 0;
                    while (num < tableTypes.Length) {
                        string type = tableTypes[num];
                        // Each requested type is sorted by IsNotSupportedProperty: 0 goes with
                        // tables, 1 with views, and any other result is dropped. Example:
                        // {"TABLE","X"} with kinds 0 and 2, and "Tables" listed, puts "TABLE" in
                        // serverTypes and queries nothing for "X".
                        int kind = IsNotSupportedProperty(type);
                        flag2 = kind == 0;
                        if (flag2) {
                            flag2 = tablesSupported;
                            if (flag2) {
                                serverTypes.Add(type);
                            } else {
                                clientTypes.Add(type);
                            }
                        } else {
                            flag2 = kind == 1;
                            if (flag2) {
                                flag2 = viewsSupported;
                                if (flag2) {
                                    serverTypes.Add(type);
                                } else {
                                    clientTypes.Add(type);
                                }
                            }
                        }
                        num++;
                    }
                }
                // Only a restriction whose A equals 1 passes its a value to the context. For any
                // other A the context gets null, and any A other than 0 is then added to
                // restrictions and passed to jW.
                string catalogFilter = catalogRestriction.A == 1 ? catalogRestriction.a : null;
                string schemaFilter = schemaRestriction.A == 1 ? schemaRestriction.a : null;
                string tableFilter = tableRestriction.A == 1 ? tableRestriction.a : null;
                flag2 = serverTypes.cc() > 0;
                if (flag2) {
                    results.ja(context.g(catalogFilter, schemaFilter, tableFilter, serverTypes.s()));
                    // These checks run only after the server-type query, and jW is called only
                    // when at least one restriction was added.
                    flag2 = catalogRestriction.A != 0;
                    if (flag2) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag2 = schemaRestriction.A != 0;
                    if (flag2) {
                        restrictions.Add(schemaRestriction);
                    }
                    flag2 = tableRestriction.A != 0;
                    if (flag2) {
                        restrictions.Add(tableRestriction);
                    }
                    flag2 = restrictions.cc() > 0;
                    if (flag2) {
                        results.jW(restrictions);
                    }
                }
                flag2 = clientTypes.cc() > 0;
                if (flag2) {
                    // The server-type restrictions are cleared so they are not passed to jW again
                    // with the client-type ones.
                    restrictions.Clear();
                    CacheStatus cacheStatus = MetadataCacheReader.p(this);
                    // The table filter is dropped unless Cache.y() is false or ForceMetadataCache
                    // is set, and the cache status reports y or o. Otherwise the client-type query
                    // lists every table, and the name is left to the restriction list.
                    flag2 = (!Cache.y() || GetBoolSetting("ForceMetadataCache", false)) && (cacheStatus.y || cacheStatus.o);
                    if (!flag2) {
                        tableFilter = null;
                    }
                    // Setting 163 in the app settings, or any value for setting 100, puts the
                    // table filter back from the table restriction when its A is 1, whatever the
                    // cache state.
                    bool flag6 = ProviderBootstrap.AppSettings.f((ConnectionFeature)163, false);
                    bool flag7 = ProviderBootstrap.AppSettings.O((ConnectionFeature)100) != null;
                    flag2 = !flag6 && !flag7;
                    if (!flag2) {
                        tableFilter = ((tableRestriction.A == 1) ? tableRestriction.a : null);
                    }
                    string[] types = clientTypes.s();
                    // Client types are queried per schema pair under the same Y/Options.l test as
                    // above, and also when options.k is set. Otherwise there is one query with the
                    // catalog and schema filters.
                    flag2 = !options.Y || StringUtil.Ot(Options.l);
                    if (!flag2) {
                        SchemaInfo[] schemas = GetSchemaPairs(catalog, schema);
                        int i = 0;
                        while (i < schemas.Length) {
                            SchemaInfo schemaInfo = schemas[i];
                            results.ja(context.g(schemaInfo.d(), schemaInfo.p(), tableFilter, types));
                            i++;
                        }
                    } else {
                        flag2 = options.k;
                        if (flag2) {
                            SchemaInfo[] schemas = GetSchemaPairs(catalog, schema);
                            int i = 0;
                            while (i < schemas.Length) {
                                SchemaInfo schemaInfo = schemas[i];
                                results.ja(context.g(schemaInfo.d(), schemaInfo.p(), tableFilter, types));
                                i++;
                            }
                        } else {
                            results.ja(context.g(catalogFilter, schemaFilter, tableFilter, types));
                        }
                    }
                    // Catalog and schema restrictions are added here only when HasRestriction
                    // accepts them, unlike the server branch, which tests A != 0.
                    flag2 = HasRestriction(catalogRestriction);
                    if (flag2) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag2 = HasRestriction(schemaRestriction);
                    if (flag2) {
                        restrictions.Add(schemaRestriction);
                    }
                    // The table restriction is always added, unless setting 163 is on and a table
                    // filter was already sent to the context.
                    flag2 = !(flag6 && tableFilter != null);
                    if (flag2) {
                        restrictions.Add(tableRestriction);
                    }
                    flag2 = restrictions.cc() > 0;
                    if (flag2) {
                        results.jW(restrictions);
                    }
                }
            }
            // Unless options.i is set, a 1001 restriction on TableName is passed to jW. This
            // happens on every path, including the setting-153 path.
            flag2 = options.i;
            if (!flag2) {
                restrictions.Clear();
                restrictions.Add(new RestrictionValue(1001L, null, null, "TableName"));
                results.jW(restrictions);
            }
            // results.y() is called only when options.m is set; the internal fan-out callers set m
            // to false.
            flag2 = options.m;
            if (flag2) {
                results.y();
            }
            RecordMetadata[] tables = results.C();
            return tables;
        }

        internal RecordMetadata[] GetViews(string catalog, string schema, string table, TableQueryOptions options) {
            TokenCache reader = this.GetReader();
            RecordMetadata[] views = QueryObjects(catalog, schema, table, reader.ct(), options);
            return views;
        }

        /// <summary>
        /// Asks for every column of the matching tables by passing a null column name to
        /// BuildColumnList.
        /// </summary>
        internal ColumnDescriptor[] GetColumns(string catalog, string schema, string table, ColumnOptions options) {
            ColumnDescriptor[] columns = this.BuildColumnList(catalog, schema, table, null, options);
            return columns;
        }

        /// <summary>
        /// Returns the columns that match the names, or throws when a table was named and none were
        /// found. The context depends on the names. DateTimeConstants.C selects FallbackProvider. A
        /// table name accepted by ParameterDescriptorLoader.u, and not rejected by Ot, gets a
        /// context from DU().C(table). Any other case uses GetContext. After the query, options p
        /// and u may add the 1001 and 1002 restrictions, which go to jW with the rest. API call
        /// columns may be appended after that.
        /// </summary>
        internal ColumnDescriptor[] BuildColumnList(string catalog, string schema, string table, string column, ColumnOptions options) {
            bool flag = DateTimeConstants.C(catalog, schema, table);
            WarningNode context;
            if (flag) {
                context = new FallbackProvider(this);
            } else {
                flag = StringUtil.Ot(table) || !ParameterDescriptorLoader.u(table);
                if (!flag) {
                    context = DU().C(table);
                } else {
                    // When options.v is false, the default context is used without checking
                    // IsDefaultCatalogSchema.
                    bool useDefault = options.v ? this.IsDefaultCatalogSchema(catalog, schema) : true;
                    context = this.GetContext(useDefault);
                }
            }
            ColumnList columns = new ColumnList();
            RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.i);
            RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.i);
            RestrictionValue tableRestriction = RestrictionValue.G(table, "TableName", options.i);
            RestrictionValue columnRestriction = RestrictionValue.G(column, "ColumnName", options.i);
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            // Inverted test: when setting 153 is on, the raw names go to the context and only the
            // 1001 and 1002 restrictions from options can follow.
            bool flag3 = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
            if (!flag3) {
                columns.ja(context.t(catalog, schema, table, column));
            } else {
                // A FallbackProvider gets each restriction's a value whatever its A, and no name
                // restrictions are added afterwards.
                flag = !(context is FallbackProvider);
                if (!flag) {
                    columns.ja(context.t(catalogRestriction.a, schemaRestriction.a, tableRestriction.a, columnRestriction.a));
                } else {
                    flag = !(context is DerivedMetadataProvider);
                    if (!flag) {
                        // For a DerivedMetadataProvider the table name is first passed through
                        // DateTimeConstants.e.
                        columns.ja(context.t(catalogRestriction.a, schemaRestriction.a, DateTimeConstants.e(tableRestriction.a), columnRestriction.a));
                    } else {
                        // When setting 104 lists "Columns", a named table with a table+".rsd"
                        // entry in the resource store is read through GetFallbackContext with no
                        // name restrictions. Without such a file, the context is queried with
                        // filters where A is 1, and every restriction with A other than 0 is
                        // added.
                        flag = IndexOf((string[])GetSettingValue((ConnectionFeature)104), "Columns") > -1;
                        if (flag) {
                            RsdFile rsdFile = null;
                            flag = !StringUtil.Ot(table);
                            if (flag) {
                                TableListQuery store = GetResourceStore();
                                rsdFile = store.M(table + ".rsd");
                                flag = rsdFile != null;
                                if (flag) {
                                    columns.ja(GetFallbackContext().t(catalog, schema, table, column));
                                }
                            }
                            flag = rsdFile == null;
                            if (flag) {
                                string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                                string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                                string tableFilter = (tableRestriction.A == 1) ? tableRestriction.a : null;
                                string columnFilter = (columnRestriction.A == 1) ? columnRestriction.a : null;
                                columns.ja(context.t(catalogFilter, schemaFilter, tableFilter, columnFilter));
                                flag = catalogRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(catalogRestriction);
                                }
                                flag = schemaRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(schemaRestriction);
                                }
                                flag = tableRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(tableRestriction);
                                }
                                flag = columnRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(columnRestriction);
                                }
                            }
                        } else {
                            string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                            string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                            string tableFilter = (tableRestriction.A == 1) ? tableRestriction.a : null;
                            string columnFilter = (columnRestriction.A == 1) ? columnRestriction.a : null;
                            // Cache.y() is read once and blocks both the default-name substitution
                            // and the fan-out below.
                            bool cached = Cache.y();
                            bool flag5 = this.GetBoolSettingOrDefault((ConnectionFeature)158, false);
                            // When no catalog filter was given, setting 158 is on and the cache is
                            // not in use, GetCatalogName fills the filter, unless Ot rejects it.
                            // The schema step below does the same with setting 159 and
                            // GetSchemaName.
                            flag = catalogFilter != null || !flag5 || cached;
                            if (!flag) {
                                string defaultCatalog = GetCatalogName();
                                flag = !StringUtil.Ot(defaultCatalog);
                                if (flag) {
                                    catalogFilter = defaultCatalog;
                                }
                            }
                            bool flag6 = this.GetBoolSettingOrDefault((ConnectionFeature)159, false);
                            flag = schemaFilter != null || !flag6 || cached;
                            if (!flag) {
                                string defaultSchema = GetSchemaName();
                                flag = !StringUtil.Ot(defaultSchema);
                                if (flag) {
                                    schemaFilter = defaultSchema;
                                }
                            }
                            // Setting 60 defaults to true. The fan-out runs only when options.G is
                            // set, and the table filter is missing (or a catalog or schema filter
                            // whose settings 158 or 159 are on). The cache must also be unused and
                            // FindRsdFile must return null.
                            bool flag7 = this.GetBoolSettingOrDefault((ConnectionFeature)60, true);
                            bool flag8 = catalogFilter == null && flag7 && flag5;
                            bool flag9 = schemaFilter == null && flag7 && flag6;
                            bool flag10 = tableFilter == null && flag7;
                            flag = options.G && (flag10 || flag8 || flag9) && !cached && FindRsdFile(catalogFilter, schemaFilter, tableFilter) == null;
                            if (flag) {
                                // The inner listing queries per schema pair (k) and skips
                                // results.y() (m = false). options.p is passed through as i, so
                                // the tables list gets the same 1001 handling as the columns. d =
                                // true is passed to RestrictionValue.G for each name.
                                TableQueryOptions tableOptions = new TableQueryOptions();
                                tableOptions.k = true;
                                tableOptions.i = options.p;
                                tableOptions.m = false;
                                tableOptions.d = true;
                                RecordMetadata[] tables = this.GetTables(catalog, schema, table, tableOptions);
                                RecordMetadata[] views = this.GetViews(catalog, schema, table, tableOptions);
                                // Tables and views are walked with one index: with 2 tables and 1
                                // view, indices 0 and 1 read tables and index 2 reads views[0].
                                // Each found object is queried by its u(), C() and J() values,
                                // with only the column filter from the caller.
                                int num = (tables == null) ? 0 : tables.Length;
                                int num2 = (views == null) ? 0 : views.Length;
                                int num3 = 0;
                                int num4 = num + num2;
                                while (num3 < num4) {
                                    RecordMetadata tableInfo = (num3 < num) ? tables[num3] : views[num3 - num];
                                    columns.ja(context.t(tableInfo.u(), tableInfo.C(), tableInfo.J(), columnFilter));
                                    num3++;
                                }
                                // When no table or view was found, one direct query is made with
                                // the filters. The catalog, schema and table restrictions are
                                // added only in this case.
                                flag = num + num2 == 0;
                                if (flag) {
                                    columns.ja(context.t(catalogFilter, schemaFilter, tableFilter, columnFilter));
                                    flag = HasRestriction(catalogRestriction);
                                    if (flag) {
                                        restrictions.Add(catalogRestriction);
                                    }
                                    flag = HasRestriction(schemaRestriction);
                                    if (flag) {
                                        restrictions.Add(schemaRestriction);
                                    }
                                    flag = HasRestriction(tableRestriction);
                                    if (flag) {
                                        restrictions.Add(tableRestriction);
                                    }
                                }
                                // The column restriction is added on the fan-out path whether or
                                // not any table was found.
                                flag = columnRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(columnRestriction);
                                }
                            } else {
                                columns.ja(context.t(catalogFilter, schemaFilter, tableFilter, columnFilter));
                                flag = HasRestriction(catalogRestriction);
                                if (flag) {
                                    restrictions.Add(catalogRestriction);
                                }
                                flag = HasRestriction(schemaRestriction);
                                if (flag) {
                                    restrictions.Add(schemaRestriction);
                                }
                                flag = HasRestriction(tableRestriction);
                                if (flag) {
                                    restrictions.Add(tableRestriction);
                                }
                                flag = columnRestriction.A != 0;
                                if (flag) {
                                    restrictions.Add(columnRestriction);
                                }
                            }
                        }
                    }
                }
            }
            // These two restrictions are added on every path, including the setting-153 and
            // FallbackProvider ones. jW then runs once on the whole column list.
            flag = options.p;
            if (!flag) {
                restrictions.Add(new RestrictionValue(1001L, null, null, "TableName"));
            }
            flag = options.u;
            if (!flag) {
                restrictions.Add(new RestrictionValue(1002L, null, null, "TableName"));
            }
            columns.jW(restrictions);
            // API call columns are added only when options.k is set, the context is not a
            // FallbackProvider and at least one column exists; the last column supplies the values
            // they copy.
            flag = context is FallbackProvider || !options.k || columns.C() <= 0;
            if (!flag) {
                ColumnList apiColumns = GetApiCallColumnSet();
                flag = apiColumns != null;
                if (flag) {
                    // New ordinals continue after the last column's d(): if it is 7, the first
                    // added API column gets 8 and the next 9. The next four values come from the
                    // last column, and the rest from each API column.
                    ColumnDescriptor last = columns.O(columns.C() - 1);
                    int ordinal = last.d() + 1;
                    int num6 = 0;
                    while (num6 < apiColumns.C()) {
                        ColumnDescriptor apiColumn = apiColumns.O(num6);
                        // An API column is added when its G() is empty, or when a table is named
                        // and equals its G(). Otherwise it is skipped.
                        flag = !StringUtil.Ot(apiColumn.G()) && (StringUtil.Ot(table) || !StringUtil.yW(table, apiColumn.G()));
                        if (!flag) {
                            columns.jD(ColumnDescriptor.s(apiColumn, ordinal++, last.p(), last.O(), last.G(), last.vR(), apiColumn.M(), apiColumn.vq(), apiColumn.s(), apiColumn.N(), apiColumn.w(), apiColumn.i(), apiColumn.r(), apiColumn.dL(), apiColumn.dd(), apiColumn.dE(), apiColumn.dj(), apiColumn.dY(), apiColumn.dk(), apiColumn.dp(), apiColumn.dU(), apiColumn.dt()));
                        }
                        num6++;
                    }
                }
            }
            // An empty result throws only when a table name was passed; a null table name returns
            // an empty array.
            flag = table != null && columns.C() <= 0;
            if (flag) {
                string category = "ConnectionException";
                string message = "Unable to retrieve columns for table [{0}].";
                object[] args = new object[1];
                args[0] = (table != null) ? table : "<NULL>";
                throw MessageFormatter.s(category, message, args);
            }
            ColumnDescriptor[] result = columns.u();
            return result;
        }

        /// <summary>
        /// Returns primary keys for the matching tables. A DateTimeConstants.C match returns an
        /// empty array. When the context reports no keys, they are derived from columns whose dk()
        /// is true. Each key column is given a sequence number within its key name.
        /// </summary>
        internal IndexInfo[] GetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyOptions options) {
            bool flag = DateTimeConstants.C(catalog, schema, table);
            IndexInfo[] result;
            if (flag) {
                result = new IndexInfo[0];
            } else {
                WarningNode context = GetDefaultContext();
                KeyListBuilder keys = new KeyListBuilder();
                ColumnList columns = new ColumnList();
                RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.S);
                RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.S);
                RestrictionValue tableRestriction = RestrictionValue.G(table, "TableName", options.S);
                ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
                // Inverted test: when setting 153 is on, the raw names go to kj, and no
                // column-based fallback data is gathered.
                bool flag2 = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
                if (!flag2) {
                    keys.ja(context.kj(catalog, schema, table));
                } else {
                    string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                    string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                    string tableFilter = (tableRestriction.A == 1) ? tableRestriction.a : null;
                    // The per-table walk runs only when options.J is set and setting 60 is on, so
                    // tableOptions.k is always true here.
                    flag = options.J && this.GetBoolSettingOrDefault((ConnectionFeature)60, true);
                    if (flag) {
                        TableQueryOptions tableOptions = new TableQueryOptions();
                        tableOptions.k = this.GetBoolSettingOrDefault((ConnectionFeature)60, true);
                        tableOptions.i = options.y;
                        tableOptions.m = false;
                        tableOptions.d = true;
                        RecordMetadata[] tables = this.GetTables(catalog, schema, table, tableOptions);
                        RecordMetadata[] views = this.GetViews(catalog, schema, table, tableOptions);
                        int num = (tables == null) ? 0 : tables.Length;
                        int num2 = (views == null) ? 0 : views.Length;
                        int num3 = 0;
                        int num4 = num + num2;
                        while (num3 < num4) {
                            // Each table is tried on its own: the exception is swallowed when
                            // ShouldRethrow returns true, so the other tables are still processed.
                            // When it returns false the exception is rethrown and the whole call
                            // fails.
                            try {
                                RecordMetadata tableInfo = (num3 < num) ? tables[num3] : views[num3 - num];
                                // A null from kj means the context has no key data for this table.
                                // Its columns are then gathered so keys can be derived from them
                                // below.
                                IndexInfo[] found = context.kj(tableInfo.u(), tableInfo.C(), tableInfo.J());
                                flag = found != null;
                                if (flag) {
                                    keys.ja(found);
                                } else {
                                    // The key options map onto column options: J to G (fan-out), S
                                    // to i (restriction mode), y to p and f to u (the 1001 and
                                    // 1002 restrictions).
                                    ColumnOptions columnOptions = new ColumnOptions
                                    {
                                        G = options.J,
                                        i = options.S,
                                        p = options.y,
                                        u = options.f
                                    };
                                    columns.ja(this.GetColumns(tableInfo.u(), tableInfo.C(), tableInfo.J(), columnOptions));
                                }
                            } catch (Exception ex) {
                                flag = !ShouldRethrow(this, ex);
                                if (flag) {
                                    throw;
                                }
                            }
                            num3++;
                        }
                    } else {
                        IndexInfo[] found = context.kj(catalogFilter, schemaFilter, tableFilter);
                        flag = found != null;
                        if (flag) {
                            keys.ja(found);
                        } else {
                            ColumnOptions columnOptions = new ColumnOptions
                            {
                                G = options.J,
                                i = options.S,
                                p = options.y,
                                u = options.f
                            };
                            columns.ja(this.GetColumns(catalogFilter, schemaFilter, tableFilter, columnOptions));
                        }
                        flag = HasRestriction(catalogRestriction);
                        if (flag) {
                            restrictions.Add(catalogRestriction);
                        }
                        flag = HasRestriction(schemaRestriction);
                        if (flag) {
                            restrictions.Add(schemaRestriction);
                        }
                        flag = HasRestriction(tableRestriction);
                        if (flag) {
                            restrictions.Add(tableRestriction);
                        }
                    }
                }
                // Keys from the context are returned after jW. The derived path below also calls
                // jW, but in the per-table branch restrictions is still empty.
                flag = keys != null && keys.C() > 0;
                if (flag) {
                    keys.jW(restrictions);
                    result = keys.J();
                } else {
                    // The defaults are read once and stand in for any key column whose own catalog
                    // or schema is null.
                    string defaultCatalog = GetCatalogName();
                    string defaultSchema = GetSchemaName();
                    PathTracker builder = new PathTracker(30);
                    LookupTable<string, short> keyCounts = new LookupTable<string, short>();
                    int index = 0;
                    while (index < columns.C()) {
                        ColumnDescriptor column = columns.jR(index);
                        flag = column.dk();
                        if (flag) {
                            string columnCatalog = column.p();
                            flag = columnCatalog == null;
                            if (flag) {
                                columnCatalog = defaultCatalog;
                            }
                            string columnSchema = column.O();
                            flag = columnSchema == null;
                            if (flag) {
                                columnSchema = defaultSchema;
                            }
                            // A PrimaryKeyName attribute, when Ot does not reject it, is used as
                            // the key name. Otherwise the name goes through FX from the catalog
                            // and schema, each followed by "_" when non-null, then column.G() and
                            // "_PRIMARYKEY".
                            string keyName = column.go("PrimaryKeyName");
                            builder.w(0);
                            flag = StringUtil.Ot(keyName);
                            if (flag) {
                                flag = columnCatalog != null;
                                if (flag) {
                                    builder.FX(columnCatalog).FX("_");
                                }
                                flag = columnSchema != null;
                                if (flag) {
                                    builder.FX(columnSchema).FX("_");
                                }
                                builder.FX(column.G()).FX("_PRIMARYKEY");
                            } else {
                                builder.FX(keyName);
                            }
                            string name = builder.ToString();
                            short keySequence;
                            // Sequence numbers count columns per key name in column order: three
                            // key columns sharing one name get 1, 2 and 3; a column with a new
                            // name restarts at 1.
                            flag = !keyCounts.ContainsKey(name);
                            if (flag) {
                                keySequence = 1;
                            } else {
                                keySequence = (short)(1 + keyCounts.w(name));
                            }
                            keyCounts.J(name, keySequence);
                            keys.jD(new IndexInfo(keySequence, name, columnCatalog, columnSchema, column.G(), column.M(), null));
                        }
                        index++;
                    }
                    keys.jW(restrictions);
                    result = keys.J();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns indexes from the context. When it returns null and type is 2, the candidates are
        /// GetDataTypes results for every table returned by u(catalog, schema, null). Each
        /// candidate whose A() and s() match a unique column's M() and G() by yW is kept. For any
        /// other type, GetDataTypes is called directly for the given names.
        /// </summary>
        internal ProcedureInfo[] GetIndexes(string catalog, string schema, string table, int type) {
            WarningNode context = GetDefaultContext();
            ProcedureInfo[] indexes = context.v(catalog, schema, table, type);
            bool flag = indexes != null;
            ProcedureInfo[] result;
            if (flag) {
                result = indexes;
            } else {
                flag = 2 == type;
                if (flag) {
                    ColumnDescriptor[] uniqueColumns = this.GetUniqueColumns(catalog, schema, table);
                    RecordMetadata[] tables = this.u(catalog, schema, null);
                    TypeInfoCollection allIndexes = new TypeInfoCollection();
                    int i = 0;
                    while (i < tables.Length) {
                        RecordMetadata tableInfo = tables[i];
                        allIndexes.ja(this.GetDataTypes(tableInfo.u(), tableInfo.C(), tableInfo.J()));
                        i++;
                    }
                    ProcedureInfo[] candidates = allIndexes.J();
                    TypeInfoCollection matches = new TypeInfoCollection();
                    i = 0;
                    while (i < uniqueColumns.Length) {
                        ColumnDescriptor column = uniqueColumns[i];
                        int k = 0;
                        while (k < candidates.Length) {
                            ProcedureInfo candidate = candidates[k];
                            // Candidates are compared with every unique column, so a candidate is
                            // added once for each unique column it matches.
                            flag = StringUtil.yW(column.M(), candidate.A()) && StringUtil.yW(column.G(), candidate.s());
                            if (flag) {
                                matches.jD(candidate);
                            }
                            k++;
                        }
                        i++;
                    }
                    result = matches.J();
                } else {
                    result = this.GetDataTypes(catalog, schema, table);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists procedures. When setting 104 lists "Procedures", the context is asked for all of
        /// them and the name restrictions with A other than 0 follow. Otherwise no procedure name
        /// reaches the context, and the procedure restriction is added without a check. options.n
        /// decides the 1001 restriction and options.g decides whether y() is called.
        /// </summary>
        internal ProcedureInfo2[] GetProcedures(string catalog, string schema, string procedure, ProcedureOptions options) {
            WarningNode context = GetDefaultContext();
            RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.b);
            RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.b);
            RestrictionValue procedureRestriction = RestrictionValue.G(procedure, "ProcedureName", options.b);
            ProcedureInfoList procedures = new ProcedureInfoList();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            // Inverted test: when setting 153 is on, the raw names go to kq and only the
            // options-driven restriction can follow.
            bool flag = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
            ProcedureInfo2[] result;
            if (!flag) {
                procedures.ja(context.kq(catalog, schema, procedure));
            } else {
                flag = IndexOf((string[])GetSettingValue((ConnectionFeature)104), "Procedures") > -1;
                if (flag) {
                    procedures.ja(context.kq(null, null, null));
                    flag = catalogRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag = schemaRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(schemaRestriction);
                    }
                    flag = procedureRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(procedureRestriction);
                    }
                } else {
                    string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                    string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                    string procedureFilter = null;
                    // When j_l reports options.l, kq is called once for each GetSchemaPairs pair
                    // instead of once with the catalog and schema filters.
                    flag = j_l(options);
                    if (flag) {
                        SchemaInfo[] schemas = GetSchemaPairs(catalog, schema);
                        int i = 0;
                        while (i < schemas.Length) {
                            SchemaInfo schemaInfo = schemas[i];
                            procedures.ja(context.kq(schemaInfo.d(), schemaInfo.p(), procedureFilter));
                            i++;
                        }
                    } else {
                        procedures.ja(context.kq(catalogFilter, schemaFilter, procedureFilter));
                    }
                    flag = HasRestriction(catalogRestriction);
                    if (flag) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag = HasRestriction(schemaRestriction);
                    if (flag) {
                        restrictions.Add(schemaRestriction);
                    }
                    restrictions.Add(procedureRestriction);
                }
            }
            flag = options.n;
            if (!flag) {
                restrictions.Add(new RestrictionValue(1001L, null, null, "ProcedureName"));
            }
            procedures.jW(restrictions);
            flag = options.g;
            if (flag) {
                procedures.y();
            }
            result = procedures.ToArray();
            return result;
        }

        /// <summary>
        /// Returns options.l, which GetProcedures uses to choose the per-schema queries.
        /// </summary>
        private static bool j_l(ProcedureOptions options) {
            return options.l;
        }

        /// <summary>
        /// Lists parameters of the matching procedures. Direction restrictions are then added from
        /// options W and L, plus one that is always added, and the list goes to jW. The setting-104
        /// "SPParameters" path and the setting-153 path work as in the other getters, except for
        /// the .rsb lookup described below.
        /// </summary>
        internal ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterOptions options) {
            WarningNode context = GetDefaultContext();
            RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.a);
            RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.a);
            RestrictionValue procedureRestriction = RestrictionValue.G(procedure, "ProcedureName", options.a);
            CommandInfo parameters = new CommandInfo();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            bool flag = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
            ParameterInfo2[] result;
            if (!flag) {
                parameters.ja(context.kc(catalog, schema, procedure));
            } else {
                flag = IndexOf((string[])GetSettingValue((ConnectionFeature)104), "SPParameters") > -1;
                if (flag) {
                    // When DateTimeConstants.b accepts the procedure, parameters come from
                    // GetFallbackContext only if the store has procedure+".rsb". Otherwise the
                    // list stays empty and no name restrictions are added.
                    flag = DateTimeConstants.b(procedure);
                    if (flag) {
                        TableListQuery store = GetResourceStore();
                        RsdFile rsbFile = store.M(procedure + ".rsb");
                        flag = rsbFile != null;
                        if (flag) {
                            parameters.ja(GetFallbackContext().kc(catalog, schema, procedure));
                        }
                    } else {
                        parameters.ja(context.kc(null, null, null));
                        flag = catalogRestriction.A != 0;
                        if (flag) {
                            restrictions.Add(catalogRestriction);
                        }
                        flag = schemaRestriction.A != 0;
                        if (flag) {
                            restrictions.Add(schemaRestriction);
                        }
                        flag = procedureRestriction.A != 0;
                        if (flag) {
                            restrictions.Add(procedureRestriction);
                        }
                    }
                } else {
                    string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                    string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                    string procedureFilter = (procedureRestriction.A == 1) ? procedureRestriction.a : null;
                    // With no procedure filter, options.Y set and setting 60 on, each procedure
                    // from GetProcedures is queried by its d(), p() and O() values.
                    // procedureOptions.l is always true here, and g = false skips y() on that
                    // list.
                    flag = procedureFilter == null && options.Y && this.GetBoolSettingOrDefault((ConnectionFeature)60, true);
                    if (flag) {
                        ProcedureOptions procedureOptions = new ProcedureOptions();
                        procedureOptions.l = this.GetBoolSettingOrDefault((ConnectionFeature)60, true);
                        procedureOptions.n = options.k;
                        procedureOptions.g = false;
                        ProcedureInfo2[] procedures = this.GetProcedures(catalogFilter, schemaFilter, procedureFilter, procedureOptions);
                        flag = procedures != null;
                        if (flag) {
                            int i = 0;
                            while (i < procedures.Length) {
                                ProcedureInfo2 procedureInfo = procedures[i];
                                parameters.ja(context.kc(procedureInfo.d(), procedureInfo.p(), procedureInfo.O()));
                                i++;
                            }
                        }
                    } else {
                        parameters.ja(context.kc(catalogFilter, schemaFilter, procedureFilter));
                    }
                    flag = HasRestriction(catalogRestriction);
                    if (flag) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag = HasRestriction(schemaRestriction);
                    if (flag) {
                        restrictions.Add(schemaRestriction);
                    }
                    flag = HasRestriction(procedureRestriction);
                    if (flag) {
                        restrictions.Add(procedureRestriction);
                    }
                }
            }
            // Unless options.W is set, a Direction restriction with value "6" is added, but only
            // if HasRestriction accepts it. Unless options.L is set, one with "5" is added without
            // that check. The "3" restriction is added in every case.
            flag = options.W;
            if (!flag) {
                RestrictionValue returnDirection = new RestrictionValue(6L, "6", null, "Direction");
                flag = HasRestriction(returnDirection);
                if (flag) {
                    restrictions.Add(returnDirection);
                }
            }
            flag = options.L;
            if (!flag) {
                RestrictionValue resultDirection = new RestrictionValue(6L, "5", null, "Direction");
                restrictions.Add(resultDirection);
            }
            RestrictionValue direction = new RestrictionValue(6L, "3", null, "Direction");
            restrictions.Add(direction);
            parameters.jW(restrictions);
            result = parameters.u();
            return result;
        }

        /// <summary>
        /// Lists functions in the same way as GetProcedures. options.n chooses the per-schema
        /// queries, options.j decides the 1001 restriction on FunctionName, and options.X decides
        /// whether y() is called. Outside the setting-104 "Functions" path, the function name never
        /// reaches the context and is only passed to jW through its restriction.
        /// </summary>
        internal ProcedureInfo2[] GetFunctions(string catalog, string schema, string function, ProcedureFilter options) {
            WarningNode context = GetDefaultContext();
            RestrictionValue catalogRestriction = RestrictionValue.G(catalog, "CatalogName", options.r);
            RestrictionValue schemaRestriction = RestrictionValue.G(schema, "SchemaName", options.r);
            RestrictionValue functionRestriction = RestrictionValue.G(function, "FunctionName", options.r);
            ProcedureInfoList functions = new ProcedureInfoList();
            ItemList<RestrictionValue> restrictions = new ItemList<RestrictionValue>();
            // Inverted test: when setting 153 is on, the raw names go to kg and only the
            // options-driven restriction can follow.
            bool flag = !this.GetBoolSettingOrDefault((ConnectionFeature)153, false);
            ProcedureInfo2[] result;
            if (!flag) {
                functions.ja(context.kg(catalog, schema, function));
            } else {
                flag = IndexOf((string[])GetSettingValue((ConnectionFeature)104), "Functions") > -1;
                if (flag) {
                    functions.ja(context.kg(null, null, null));
                    flag = catalogRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag = schemaRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(schemaRestriction);
                    }
                    flag = functionRestriction.A != 0;
                    if (flag) {
                        restrictions.Add(functionRestriction);
                    }
                } else {
                    string catalogFilter = (catalogRestriction.A == 1) ? catalogRestriction.a : null;
                    string schemaFilter = (schemaRestriction.A == 1) ? schemaRestriction.a : null;
                    string functionFilter = null;
                    flag = options.n;
                    if (flag) {
                        SchemaInfo[] schemas = GetSchemaPairs(catalog, schema);
                        int i = 0;
                        while (i < schemas.Length) {
                            SchemaInfo schemaInfo = schemas[i];
                            functions.ja(context.kg(schemaInfo.d(), schemaInfo.p(), functionFilter));
                            i++;
                        }
                    } else {
                        functions.ja(context.kg(catalogFilter, schemaFilter, functionFilter));
                    }
                    flag = HasRestriction(catalogRestriction);
                    if (flag) {
                        restrictions.Add(catalogRestriction);
                    }
                    flag = HasRestriction(schemaRestriction);
                    if (flag) {
                        restrictions.Add(schemaRestriction);
                    }
                    restrictions.Add(functionRestriction);
                }
            }
            flag = options.j;
            if (!flag) {
                restrictions.Add(new RestrictionValue(1001L, null, null, "FunctionName"));
            }
            functions.jW(restrictions);
            flag = options.X;
            if (flag) {
                functions.y();
            }
            result = functions.ToArray();
            return result;
        }
    }
}
