/*
 * Builds metadata row sets for this connection: tables, views, columns, key rows, constraints,
 * procedures and procedure parameters, plus column maps for a parsed query tree. Each listing
 * method picks a statement builder and parses its catalog, schema and name arguments into
 * LikePattern values. When the FilterMetadataLocally setting is off, the raw arguments go straight
 * to the builder. When it is on, only Kind 1 patterns reach the builder, and other patterns are
 * gathered into a filter list that is applied to the collected rows afterwards.
 * AddColumnsFromNodes and AddTableRestrictions recurse into each other over one shared map from
 * lowercased names to column collections, reading and writing it as they walk.
 */
using System;

namespace DataProvider {
  #pragma warning disable 1591

  internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter {

    /// <summary>
    /// Walks one query node and fills schemaMap. A compound node's left and right sides are walked
    /// first, and processing then continues with the node's own definitions, projections, tables
    /// and source table, since there is no early return. Each definition that has a data type gets
    /// its columns built and renamed by position from its alias list. For example, columns a, b, c
    /// with aliases x, y become x, y, c, because the loop stops once the index reaches the alias
    /// count.
    /// </summary>
    private void AddColumnsFromNodes(ColumnSchemaRow node, KeyValueMap<string, ColumnInfoCollection> schemaMap, string tableSchema, PseudoColumnFilter filter) {
      CompoundSource compound = node as CompoundSource;
      if (compound != null) {
        AddColumnsFromNodes((ColumnSchemaRow)compound.GetLeft(), schemaMap, tableSchema, filter);
        AddColumnsFromNodes((ColumnSchemaRow)compound.GetRight(), schemaMap, tableSchema, filter);
      }

      if (node.GetDefinitions() != null) {
        ItemListEnumerator<IndexDefinition> enumerator = node.GetDefinitions().GetEnumerator();
        try {
          while (enumerator.MoveNext()) {
            IndexDefinition definition = enumerator.Current;
            if (definition.GetDataType() != null) {
              // The definition's own subtree is walked first, with its name passed as tableSchema,
              // so entries it needs are already in schemaMap when BuildSchemaRows reads the map on
              // the next line.
              AddColumnsFromNodes((ColumnSchemaRow)definition.GetDataType(), schemaMap, definition.GetName(), filter);
              ColumnInfoCollection columns = BuildSchemaRows((ColumnSchemaRow)definition.GetDataType(), schemaMap);
              RecordList2<string> aliases = definition.GetColumns();
              if (aliases != null) {
                int c = 0;
                while (c < columns.GetCount()) {
                  ConnectionSettings5 column = columns.GetRow(c);
                  if (c >= aliases.Length()) {
                    break;
                  }

                  string alias = aliases.GetAt(c);
                  // Every field of the column is copied as it is, except that the alias is passed
                  // in the two positions after the display name.
                  ConnectionSettings5 renamed = ConnectionSettings5.CopyWithFlags(column, column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), alias, alias, column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation());
                  columns.SetRow(c, renamed);
                  c++;
                }
              }

              // Set replaces any earlier entry under the same lowercased name, so a later
              // definition with that name wins.
              schemaMap.Set(definition.GetName().ToLower(), columns);
            }
          }
        } finally {
          if (enumerator != null) {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }

      // nested becomes true when the derived table lists more than one table or the select has at
      // least one projection. It is passed on as cloneColumns. For example, a select with no
      // projections over a single table leaves it false, so looked-up columns are stored without
      // cloning.
      bool nested = false;
      ItemList2<Projection> projections = null;
      ItemList2<QualifiedName> tables = null;
      SelectStatement select = node as SelectStatement;
      if (select != null) {
        projections = select.GetProjections();
        // Tables are read only when the node is both a SelectStatement and a DerivedTable; a
        // DerivedTable that is not a select contributes no table list here.
        DerivedTable derived = node as DerivedTable;
        if (derived != null) {
          tables = derived.GetTables();
        }
      }

      if ((tables != null && tables.GetCount() > 1) || (projections != null && projections.GetCount() > 0)) {
        nested = true;
      }

      if (projections != null) {
        ItemListEnumerator<Projection> enumerator1 = projections.GetEnumerator();
        try {
          while (enumerator1.MoveNext()) {
            Projection projection = enumerator1.Current;
            if (projection.GetTable() != null) {
              // Only projections that carry a table reference are walked; the other projections
              // add nothing to the map.
              AddTableRestrictions(projection.GetTable(), schemaMap, nested, tableSchema, filter);
            }
          }
        } finally {
          if (enumerator1 != null) {
            ((IDisposable)enumerator1).Dispose();
          }
        }
      }

      if (tables != null) {
        ItemListEnumerator<QualifiedName> enumerator2 = tables.GetEnumerator();
        try {
          while (enumerator2.MoveNext()) {
            QualifiedName table = enumerator2.Current;
            AddTableRestrictions(table, schemaMap, nested, tableSchema, filter);
          }
        } finally {
          if (enumerator2 != null) {
            ((IDisposable)enumerator2).Dispose();
          }
        }
      }

      // The node's source table is walked with the same nested flag as its projections and tables.
      if (node.GetSourceTable() != null) {
        AddTableRestrictions(node.GetSourceTable(), schemaMap, nested, tableSchema, filter);
      }

      MergeStatement merge = node as MergeStatement;
      if (merge != null && merge.GetSourceTable() != null) {
        // A merge source is always walked with cloneColumns false, whatever nested was computed
        // above.
        AddTableRestrictions(merge.GetSourceTable(), schemaMap, false, tableSchema, filter);
      }
    }

    /// <summary>
    /// Registers the columns for one table reference. A subquery source is walked and then stored
    /// under the reference's lowercased display name. If the reference has a parent, handling moves
    /// to the parent and this reference gets no catalog lookup of its own. Otherwise the
    /// join-condition table is walked, and a plain named table is looked up through
    /// GetColumnsForTable unless its key is already present.
    /// </summary>
    private void AddTableRestrictions(QualifiedName table, KeyValueMap<string, ColumnInfoCollection> schemaMap, bool cloneColumns, string tableSchema, PseudoColumnFilter filter) {
      if (table.GetSource() != null) {
        AddColumnsFromNodes((ColumnSchemaRow)table.GetSource(), schemaMap, tableSchema, filter);
        // BuildSchemaRows runs after the recursive walk, so any entries it reads for inner
        // references are already stored.
        schemaMap.Set(table.GetDisplayName().ToLower(), BuildSchemaRows((ColumnSchemaRow)table.GetSource(), schemaMap));
      }

      if (table.GetParent() != null) {
        AddTableRestrictions(table.GetParent(), schemaMap, cloneColumns, tableSchema, filter);
      } else {
        if (table.GetCondition() != null) {
          QualifiedName joined = table.GetCondition().GetTable();
          if (joined != null) {
            AddTableRestrictions(joined, schemaMap, cloneColumns, tableSchema, filter);
          }
        }

        // A reference that has options, or an empty name, never triggers a catalog lookup.
        if (table.GetOptions() == null && !StringUtil.IsNullOrEmpty(table.GetName())) {
          // isSelf holds when an unqualified name equals tableSchema, ignoring case; tableSchema
          // is the enclosing definition's name. For example, inside a definition named t, a bare
          // reference to T is not looked up, which stops the definition resolving against itself.
          bool isSelf = StringUtil.IsNullOrEmpty(table.GetCatalog()) && StringUtil.IsNullOrEmpty(table.GetSchema()) && StringUtil.EqualsIgnoreCase(tableSchema, table.GetName());
          string key = table.GetDisplayName().ToLower();
          // The ContainsKey check means the first registration under a key wins here, unlike the
          // Set calls above, and the same table is never fetched twice during one walk.
          if (!isSelf && !schemaMap.ContainsKey(key)) {
            ColumnOptions options = new ColumnOptions();
            options.ExpandTables = true;
            options.IncludeSystemTables = false;
            options.IncludeHiddenTables = true;
            options.CheckUserViews = true;
            // Extra columns are requested only when the ShowAPICallColumn setting is true; they
            // are appended by BuildColumns.
            if (GetBoolValue("ShowAPICallColumn", false)) {
              options.IncludeExtraColumns = true;
            }

            // GetColumnsForTable throws when a named table yields no columns, and that exception
            // is not caught here, so it ends the whole walk.
            ColumnInfoCollection columns = new ColumnInfoCollection(GetColumnsForTable(table.GetCatalog(), table.GetSchema(), table.GetName(), options)).FilterColumns(table.GetName(), false, filter);
            if (cloneColumns) {
              // Cloning happens only for references reached with the nested flag set.
              columns = CloneColumns(columns);
            }

            schemaMap.Set(key, columns);
          }
        }
      }
    }

    /// <summary>
    /// Objects that do not implement IHolder are ignored without error.
    /// </summary>
    private void AttachReader(object target) {
      IHolder holder = target as IHolder;
      if (holder != null) {
        holder.SetContext(this);
      }
    }

    /// <summary>
    /// Lists table rows by passing the service locator's table types to GetTableRows; the pattern
    /// and filtering rules are those of GetTableRows.
    /// </summary>
    internal ColumnKey[] GetCatalogTables(
      string    catalog,
      string    schema,
      string    table,
      TableQueryOptions    options
    ) {
      IStringSource source = GetServiceLocator();
      ColumnKey[] result = GetTableRows(catalog, schema, table, source.GetTableTypes(), options);
      return result;
    }

    /// <summary>
    /// Lists table-like rows matching the catalog, schema and table arguments. It then optionally
    /// drops rows through the kind 1001 TableName pattern and sorts, and returns them as an array.
    /// tableFilter is one list reused across phases and cleared between them, so patterns applied
    /// in one phase are not applied again in the next.
    /// </summary>
    internal ColumnKey[] GetTableRows(
      string    catalog,
      string    schema,
      string    table,
      string[]  tableTypes,
      TableQueryOptions    options
    ) {
      // With CheckUserViews off, useUserViews is always true; the catalog and schema are only
      // consulted when the option is on.
      bool useUserViews = options.CheckUserViews ? IsUserViewsTarget(catalog, schema) : true;
      IStatementBuilder builder = ResolveDialect(useUserViews);

      TableCatalog sqlTables = new TableCatalog();
      RecordList2<LikePattern> tableFilter = new RecordList2<LikePattern>();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.PatternMatching);
      LikePattern schemaPattern  = LikePattern.Parse(schema,  "SchemaName",  options.PatternMatching);
      LikePattern tablePattern   = LikePattern.Parse(table,   "TableName",   options.PatternMatching);

      // With local filtering off, the raw arguments go to the builder and no LikePattern is
      // applied afterwards, apart from the kind 1001 pattern below when IncludeSystemTables is
      // false.
      if (!GetBoolSetting(ConnectionOption.FilterMetadataLocally, false)) {
        if (options.RestrictToBrowsableSchemas && !StringUtil.IsNullOrEmpty(SchemaLoader.BrowsableSchemas)) {
          // One builder call is made per group returned by ReadRoutines, with the group name and
          // alias in the catalog and schema positions; the table argument is passed unchanged.
          foreach (FieldGroup group in ReadRoutines(catalog, schema)) {
            sqlTables.AddRange(builder.GetTables(group.GetName(), group.GetAlias(), table, tableTypes));
          }
        } else {
          sqlTables.AddRange(builder.GetTables(catalog, schema, table, tableTypes));
        }

      } else {
        // The entries Tables and Views in this setting decide, for each requested type, whether it
        // goes into serverTypes or localTypes.
        string[] serverKinds = (string[])GetSettingValue(ConnectionOption.ServerMetadataKinds);

        bool serverTables = IndexOfName(serverKinds, "Tables") > -1;
        bool serverViews = IndexOfName(serverKinds, "Views") > -1;

        RecordList2<string> serverTypes = new RecordList2<string>();
        RecordList2<string> localTypes  = new RecordList2<string>();
        // A null tableTypes means every table type and view type from the service locator is
        // considered.
        if (tableTypes == null) {
          IStringSource source = GetServiceLocator();
          if (serverTables) {
            StringUtil.AddAll(serverTypes, source.GetTableTypes());
          } else {
            StringUtil.AddAll(localTypes, source.GetTableTypes());
          }
          if (serverViews) {
            StringUtil.AddAll(serverTypes, source.GetViewTypes());
          } else {
            StringUtil.AddAll(localTypes, source.GetViewTypes());
          }
        }
        else {
          for (int key = 0; key < tableTypes.Length; key++) {
            string type = tableTypes[key];
            // A FindPropertyIndex result of 0 is routed by the Tables entry and 1 by the Views
            // entry. Any other result drops the type from both lists, so no rows of that type are
            // returned.
            int kind = FindPropertyIndex(type);
            if (kind == 0) {
              if (serverTables) {
                serverTypes.Add(type);
              } else {
                localTypes.Add(type);
              }
            } else if (kind == 1) {
              if (serverViews) {
                serverTypes.Add(type);
              } else {
                localTypes.Add(type);
              }
            }
          }
        }

        // Only Kind 1 patterns are sent to the builder; the rest become null, so the builder
        // returns a wider set that the filter list narrows later.
        string catalog1 = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
        string schema1  = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;
        string table1   = tablePattern.Kind == 1 ? tablePattern.Pattern : null;

        if (serverTypes.Length() > 0) {
          sqlTables.AddRange(builder.GetTables(catalog1, schema1, table1, serverTypes.ToArray()));
          // Any pattern with non-zero Kind is re-applied locally to the server-typed rows,
          // including Kind 1 patterns already sent to the builder.
          if (catalogPattern.Kind != 0) {
            tableFilter.Add(catalogPattern);
          }

          if (schemaPattern.Kind != 0) {
            tableFilter.Add(schemaPattern);
          }

          if (tablePattern.Kind != 0) {
            tableFilter.Add(tablePattern);
          }

          if (tableFilter.Length() > 0) {
            sqlTables.ApplyFilters(tableFilter);
          }
        }

        if (localTypes.Length() > 0) {
          // Clearing is required because the server-phase patterns have already been applied to
          // sqlTables.
          tableFilter.Clear();
          FeatureFlags cacheFlags = CachedSchemaProvider2.CreateOptions((IDatabaseEx)this);
          // table1 survives only when caching is on (UseCache or CacheOnly) and either the policy
          // is not a real database or ForceMetadataCache is set. For example, on a real database
          // with ForceMetadataCache false, table1 becomes null and every table is fetched and then
          // filtered locally.
          if (!((!Policy.IsRealDb() || GetBoolValue("ForceMetadataCache", false)) && (cacheFlags.UseCache || cacheFlags.CacheOnly))) {
            table1 = null;
          }

          bool listByName = OperationRegistry.FormatOptions.GetBool(ConnectionOption.ListTablesByName, false);
          bool hasTableSource = OperationRegistry.FormatOptions.GetValue(ConnectionOption.TableListSource) != null;
          // Either ListTablesByName or a configured TableListSource restores the table name, but
          // only when the table pattern is Kind 1.
          if (listByName || hasTableSource) {
            table1 = (tablePattern.Kind == 1) ? tablePattern.Pattern : null;
          }

          string[] tableTypes1 = localTypes.ToArray();
          // Restricting to browsable schemas and ExpandSchemas both make one builder call per
          // ReadRoutines group; otherwise a single call uses the Kind 1 catalog and schema values.
          if (options.RestrictToBrowsableSchemas && !StringUtil.IsNullOrEmpty(SchemaLoader.BrowsableSchemas)) {
            foreach (FieldGroup group in ReadRoutines(catalog, schema)) {
              sqlTables.AddRange(builder.GetTables(group.GetName(), group.GetAlias(), table1, tableTypes1));
            }
          } else if (options.ExpandSchemas) {
            foreach (FieldGroup group in ReadRoutines(catalog, schema)) {
              sqlTables.AddRange(builder.GetTables(group.GetName(), group.GetAlias(), table1, tableTypes1));
            }
          } else {
            sqlTables.AddRange(builder.GetTables(catalog1, schema1, table1, tableTypes1));
          }

          if (IsRestrictionKind(catalogPattern)) {
            tableFilter.Add(catalogPattern);
          }

          if (IsRestrictionKind(schemaPattern)) {
            tableFilter.Add(schemaPattern);
          }

          // The table pattern is added whatever its Kind, unlike catalog and schema, which pass
          // through IsRestrictionKind. It is left out only when listing by name already sent a
          // table name to the builder.
          if (!(listByName && table1 != null)) {
            tableFilter.Add(tablePattern);
          }

          if (tableFilter.Length() > 0) {
            sqlTables.ApplyFilters(tableFilter);
          }
        }
      }

      // This runs on every path. The Clear discards patterns from earlier phases so that only the
      // kind 1001 TableName pattern is applied here.
      if (!options.IncludeSystemTables) {
        tableFilter.Clear();
        tableFilter.Add(new LikePattern(1001, null, null, "TableName"));
        sqlTables.ApplyFilters(tableFilter);
      }

      // Without SortResults, rows keep the order in which the builder calls and phases added them.
      if (options.SortResults) {
        sqlTables.Sort();
      }

      ColumnKey[] result = sqlTables.ToArray();
      return result;
    }

    /// <summary>
    /// Lists view rows by passing the service locator's view types to GetTableRows, so views follow
    /// the same matching and filtering rules as tables.
    /// </summary>
    internal ColumnKey[] GetViewRows(
      string    catalog,
      string    schema,
      string    table,
      TableQueryOptions    options
    ) {
      IStringSource source = GetServiceLocator();
      ColumnKey[] result = GetTableRows(catalog, schema, table, source.GetViewTypes(), options);
      return result;
    }

    /// <summary>
    /// Column lookup for every column of the matched tables; passing a null column name means no
    /// column restriction.
    /// </summary>
    internal ConnectionSettings5[] GetColumnsForTable(
      string    catalog,
      string    schema,
      string    table,
      ColumnOptions   options
    ) {
      ConnectionSettings5[] result = BuildColumns(catalog, schema, table, null, options);
      return result;
    }

    /// <summary>
    /// Collects column rows for the given names. The builder is chosen in this order: the
    /// ConnectionWrapper2 builder for system tables, the session's builder for temp-table names,
    /// and otherwise the resolved dialect. The rows then pass through the filter list and may gain
    /// extra columns. Throws when a table was named and no rows remain.
    /// </summary>
    internal ConnectionSettings5[] BuildColumns(
      string    catalog,
      string    schema,
      string    table,
      string  column,
      ColumnOptions   options
    ) {
      IStatementBuilder builder;
      if (DataTypeNames.IsSystemTable(catalog, schema, table)) {
        builder = new ConnectionWrapper2(this);
      } else if (!StringUtil.IsNullOrEmpty(table) && SqlTypeMapper.IsTempTable(table)) {
        builder = GetSessionInfo().GetTableBuilder(table);
      } else {
        bool useUserViews = options.CheckUserViews ? IsUserViewsTarget(catalog, schema) : true;
        builder = ResolveDialect(useUserViews);
      }

      ColumnInfoCollection output = new ColumnInfoCollection();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.PatternMatching);
      LikePattern schemaPattern  = LikePattern.Parse(schema,  "SchemaName",  options.PatternMatching);
      LikePattern tablePattern   = LikePattern.Parse(table,   "TableName",   options.PatternMatching);
      LikePattern columnPattern  = LikePattern.Parse(column,  "ColumnName",  options.PatternMatching);
      RecordList2<LikePattern> filter = new RecordList2<LikePattern>();

      if (!GetBoolSetting(ConnectionOption.FilterMetadataLocally, false)) {
        // With local filtering off, the builder receives the raw arguments and the filter list
        // stays empty, except for the system and hidden patterns added below.
        output.AddRange(builder.GetColumns(catalog, schema, table, column));
      } else if (builder is ConnectionWrapper2) {
        // For the ConnectionWrapper2 and BulkStore builders, the parsed pattern strings go to the
        // builder and no name patterns are added to the filter list.
        output.AddRange(builder.GetColumns(catalogPattern.Pattern, schemaPattern.Pattern, tablePattern.Pattern, columnPattern.Pattern));
      }
      else if (builder is BulkStore) {
        output.AddRange(builder.GetColumns(catalogPattern.Pattern, schemaPattern.Pattern, DataTypeNames.NormalizeName(tablePattern.Pattern), columnPattern.Pattern));
      }
      else if (IndexOfName((string[])GetSettingValue(ConnectionOption.ServerMetadataKinds), "Columns") > -1) {
        ScriptLocation script = null;
        // When a script file named after the table with ".rsd" resolves, columns come from the
        // default dialect using the raw arguments, and no name patterns are added.
        if (!StringUtil.IsNullOrEmpty(table)) {
          ScriptContext scripts = GetFileStore();
          script = scripts.ResolveScript(table + ".rsd");
          if (script != null) {
            output.AddRange(GetDefaultDialect().GetColumns(catalog, schema, table, column));
          }
        }

        if (script == null) {
          // Only Kind 1 values are sent to the builder; every pattern with non-zero Kind is then
          // re-checked locally.
          string catalog1 = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
          string schema1  = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;
          string table1   = tablePattern.Kind == 1 ? tablePattern.Pattern : null;
          string column1  = columnPattern.Kind == 1 ? columnPattern.Pattern : null;

          output.AddRange(builder.GetColumns(catalog1, schema1, table1, column1));
          if (catalogPattern.Kind != 0) {
            filter.Add(catalogPattern);
          }
          if (schemaPattern.Kind != 0) {
            filter.Add(schemaPattern);
          }
          if (tablePattern.Kind != 0) {
            filter.Add(tablePattern);
          }
          if (columnPattern.Kind != 0) {
            filter.Add(columnPattern);
          }
        }
      }
      else {
        string catalog1 = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
        string schema1  = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;
        string table1   = tablePattern.Kind == 1 ? tablePattern.Pattern : null;
        string column1  = columnPattern.Kind == 1 ? columnPattern.Pattern : null;

        bool realDb = Policy.IsRealDb();
        bool catalogFromServer = GetBoolSetting(ConnectionOption.CatalogFromServerName, false);
        // When no Kind 1 catalog was given, the CatalogFromServerName setting substitutes a
        // non-empty server name, but not on a real database; the schema fallback below works the
        // same way with the database name.
        if (catalog1 == null && catalogFromServer && !realDb) {
          string serverName = GetServerName();
          if (!StringUtil.IsNullOrEmpty(serverName)) {
            catalog1 = serverName;
          }
        }

        bool schemaFromDatabase = GetBoolSetting(ConnectionOption.SchemaFromDatabaseName, false);
        if (schema1 == null && schemaFromDatabase && !realDb) {
          string databaseName = GetDatabaseName();
          if (!StringUtil.IsNullOrEmpty(databaseName)) {
            schema1 = databaseName;
          }
        }

        bool browseAll = GetBoolSetting(ConnectionOption.BrowseAllTables, true);
        // Each expand flag needs BrowseAllTables (default true) and a missing value. Catalog and
        // schema expansion also need their name-substitution setting on, so a substituted server
        // or database name turns its flag off.
        bool expandCatalogs = catalog1 == null && browseAll && catalogFromServer;
        bool expandSchemas = schema1 == null && browseAll && schemaFromDatabase;
        bool expandTables = table1 == null && browseAll;

        // Expansion also needs ExpandTables set, a policy that is not a real database, and no
        // schema file found for the derived names.
        if (options.ExpandTables && (expandTables || expandCatalogs || expandSchemas) && !realDb && FindSchemaFile(catalog1, schema1, table1) == null) {
          TableQueryOptions tableOptions = new TableQueryOptions();
          tableOptions.ExpandSchemas = true;
          tableOptions.IncludeSystemTables = options.IncludeSystemTables;
          tableOptions.SortResults = false;
          tableOptions.PatternMatching = true;
          // The listings receive the original arguments with pattern matching on, not the
          // substituted catalog and schema values.
          ColumnKey[] outputTables = GetCatalogTables(catalog, schema, table, tableOptions);
          ColumnKey[] outputViews = GetViewRows(catalog, schema, table, tableOptions);

          int outputTablesLength = outputTables == null ? 0 : outputTables.Length;
          int outputViewsLength = outputViews == null ? 0 : outputViews.Length;

          int key = 0;
          int num = outputTablesLength + outputViewsLength;
          while (key < num) {
            // One index covers both arrays. For example, with 3 tables and 2 views, keys 0 to 2
            // read tables and keys 3 and 4 read views[key - 3].
            ColumnKey item = (key < outputTablesLength ? outputTables[key] : outputViews[key - outputTablesLength]);
            output.AddRange(builder.GetColumns(item.GetCatalog(), item.GetSchema(), item.GetTable(), column1));

            key++;
          }

          // Name restrictions are added only in this fallback, because rows fetched per listed
          // table already matched the listing patterns; the column pattern applies in both cases.
          if (outputTablesLength + outputViewsLength == 0) {
            output.AddRange(builder.GetColumns(catalog1, schema1, table1, column1));

            if (IsRestrictionKind(catalogPattern)) {
              filter.Add(catalogPattern);
            }

            if (IsRestrictionKind(schemaPattern)) {
              filter.Add(schemaPattern);
            }

            if (IsRestrictionKind(tablePattern)) {
              filter.Add(tablePattern);
            }
          }

          if (columnPattern.Kind != 0) {
            filter.Add(columnPattern);
          }

        } else {
          output.AddRange(builder.GetColumns(catalog1, schema1, table1, column1));

          if (IsRestrictionKind(catalogPattern)) {
            filter.Add(catalogPattern);
          }

          if (IsRestrictionKind(schemaPattern)) {
            filter.Add(schemaPattern);
          }

          if (IsRestrictionKind(tablePattern)) {
            filter.Add(tablePattern);
          }

          if (columnPattern.Kind != 0) {
            filter.Add(columnPattern);
          }
        }
      }

      // These two table patterns are added on every branch, including when local filtering is off.
      if (!options.IncludeSystemTables) {
        filter.Add(new LikePattern(1001, null, null, "TableName"));
      }

      if (!options.IncludeHiddenTables) {
        filter.Add(new LikePattern(1002, null, null, "TableName"));
      }

      // The filter list is applied once, after all collection is done.
      output.ApplyFilters(filter);

      // Extra columns are appended after filtering, so no pattern checks them. They are numbered
      // on from the last row's id: a last id of 7 gives 8, 9 and so on. They borrow the last row's
      // host, database, username and display name.
      if (!(builder is ConnectionWrapper2) && options.IncludeExtraColumns && output.GetCount() > 0) {
        ColumnInfoCollection extraColumns = GetExtensionColumns();
        if (extraColumns != null) {
          ConnectionSettings5 lastColumn = output.GetRow(output.GetCount() - 1);
          int ordinal = lastColumn.GetId() + 1;
          for (int key = 0; key < extraColumns.GetCount(); key++) {
            ConnectionSettings5 extra = extraColumns.GetRow(key);
            // An extra column is kept when its username is empty or equals the requested table,
            // ignoring case.
            if (StringUtil.IsNullOrEmpty(extra.GetUsername()) || (!StringUtil.IsNullOrEmpty(table) && StringUtil.EqualsIgnoreCase(table, extra.GetUsername()))) {
              output.Add(ConnectionSettings5.CopyWithFlags(extra, ordinal++, lastColumn.GetHost(), lastColumn.GetDatabase(), lastColumn.GetUsername(), lastColumn.GetDisplayName(), extra.GetPassword(), extra.GetUnitName(), extra.GetPort(), extra.GetTimeout(), extra.GetRetryCount(), extra.GetRetryDelay(), extra.GetPoolSize(), extra.AllowNulls(), extra.IsPooled(), extra.UseCache(), extra.TrackChanges(), extra.ForceEncryption(), extra.AllowBatch(), extra.LogQueries(), extra.GetCharset(), extra.GetCollation()));
            }
          }
        }
      }

      // A null table never throws, but an empty string counts as named and throws when no rows
      // remain.
      if (table != null && output.GetCount() == 0) {
        throw ErrorFactory5.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
      }

      ConnectionSettings5[] result = output.ToArray();
      return result;
    }

    /// <summary>
    /// Returns key rows. A system table yields an empty array. Otherwise rows come from
    /// builder.GetIndexes. When the builder returns null for a table, that table's columns are
    /// collected instead, and primary-key rows are built from the columns flagged AllowBatch.
    /// </summary>
    internal ConnectionDescriptor[] GetForeignKeys(
      string    catalog,
      string    schema,
      string    table,
      ColumnQueryOptions options
    ) {
      ConnectionDescriptor[] result;
      if (DataTypeNames.IsSystemTable(catalog, schema, table)) {
        result = new ConnectionDescriptor[0];
      } else {
        IStatementBuilder builder = GetDialect();
        EmptyRowCollection keys = new EmptyRowCollection();
        ColumnInfoCollection columns = new ColumnInfoCollection();
        LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.PatternMatching);
        LikePattern schemaPattern  = LikePattern.Parse(schema,  "SchemaName",  options.PatternMatching);
        LikePattern tablePattern   = LikePattern.Parse(table,   "TableName",   options.PatternMatching);
        RecordList2<LikePattern> filter = new RecordList2<LikePattern>();

        if (!GetBoolSetting(ConnectionOption.FilterMetadataLocally, false)) {
          keys.AddRange(builder.GetIndexes(catalog, schema, table));
        } else {
          string catalog1 = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
          string schema1  = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;
          string table1   = tablePattern.Kind == 1 ? tablePattern.Pattern : null;

          if (options.ExpandTables && GetBoolSetting(ConnectionOption.BrowseAllTables, true)) {
            TableQueryOptions tableOptions = new TableQueryOptions();
            // BrowseAllTables is read again with the same default, so ExpandSchemas is true
            // whenever this branch runs.
            tableOptions.ExpandSchemas = GetBoolSetting(ConnectionOption.BrowseAllTables, true);
            tableOptions.IncludeSystemTables = options.IncludeSystemTables;
            tableOptions.SortResults = false;
            tableOptions.PatternMatching = true;
            ColumnKey[] metaTables = GetCatalogTables(catalog, schema, table, tableOptions);
            ColumnKey[] metaViews = GetViewRows(catalog, schema, table, tableOptions);

            int l = (metaTables != null) ? metaTables.Length : 0;
            int m = (metaViews != null) ? metaViews.Length : 0;

            int key = 0;
            int num = l + m;
            while (key < num) {
              try {
                // Tables come first and views after, indexed as in BuildColumns.
                ColumnKey local = key < l ? metaTables[key] : metaViews[key - l];
                ConnectionDescriptor[] indexRows = builder.GetIndexes(local.GetCatalog(), local.GetSchema(), local.GetTable());
                if (indexRows != null) {
                  keys.AddRange(indexRows);
                } else {
                  ColumnOptions columnOptions = new ColumnOptions();
                  columnOptions.ExpandTables = options.ExpandTables;
                  columnOptions.PatternMatching = options.PatternMatching;
                  columnOptions.IncludeSystemTables = options.IncludeSystemTables;
                  columnOptions.IncludeHiddenTables = options.IncludeHiddenTables;
                  columns.AddRange(GetColumnsForTable(local.GetCatalog(), local.GetSchema(), local.GetTable(), columnOptions));
                }
              } catch (Exception ex) {
                // ShouldIgnoreException returning true rethrows; otherwise the failing table is
                // skipped and the loop goes on to the next one.
                if (ShouldIgnoreException(this, ex)) {
                  throw;
                }
              }

              key++;
            }
          } else {
            ConnectionDescriptor[] indexRows = builder.GetIndexes(catalog1, schema1, table1);
            if (indexRows != null) {
              keys.AddRange(indexRows);
            } else {
              ColumnOptions columnOptions = new ColumnOptions();
              columnOptions.ExpandTables = options.ExpandTables;
              columnOptions.PatternMatching = options.PatternMatching;
              columnOptions.IncludeSystemTables = options.IncludeSystemTables;
              columnOptions.IncludeHiddenTables = options.IncludeHiddenTables;
              columns.AddRange(GetColumnsForTable(catalog1, schema1, table1, columnOptions));
            }

            // The filter list gets name patterns only on this non-expanding branch; on the
            // expanding branch it stays empty.
            if (IsRestrictionKind(catalogPattern)) {
              filter.Add(catalogPattern);
            }

            if (IsRestrictionKind(schemaPattern)) {
              filter.Add(schemaPattern);
            }

            if (IsRestrictionKind(tablePattern)) {
              filter.Add(tablePattern);
            }
          }
        }

        // Builder key rows, when there are any, take precedence, and the collected columns are
        // then ignored.
        if (keys.GetCount() > 0) {
          keys.ApplyFilters(filter);
          result = keys.GetRows();
        } else {
          string serverName = GetServerName();
          string databaseName = GetDatabaseName();
          SqlBuilder keyName = new SqlBuilder(30);
          KeyValueMap<string, short> sequences = new KeyValueMap<string, short>();
          for (int c = 0; c < columns.GetCount(); c++) {
            ConnectionSettings5 keyColumn = columns.GetItem(c);
            // Only columns whose AllowBatch flag is set produce a key row.
            if (keyColumn.AllowBatch()) {
              string keyCatalog = keyColumn.GetHost();
              if (keyCatalog == null) {
                keyCatalog = serverName;
              }

              string keySchema = keyColumn.GetDatabase();
              if (keySchema == null) {
                keySchema = databaseName;
              }

              // The key name is the column's PrimaryKeyName when set; otherwise catalog, schema
              // and the GetUsername value joined by underscores, with "_PRIMARYKEY" added. For
              // example, a null host, server "srv", database "db" and username "Orders" give
              // "srv_db_Orders_PRIMARYKEY"; a null catalog or schema part is left out.
              string primaryKeyName = keyColumn.ResolveName("PrimaryKeyName");
              // keyName is reused for every column, so it is emptied before each name is built.
              keyName.SetLength(0);
              if (StringUtil.IsNullOrEmpty(primaryKeyName)) {
                if (keyCatalog != null) {
                  keyName.Append(keyCatalog).Append("_");
                }
                if (keySchema != null) {
                  keyName.Append(keySchema).Append("_");
                }
                keyName.Append(keyColumn.GetUsername()).Append("_PRIMARYKEY");
              } else {
                keyName.Append(primaryKeyName);
              }

              string fullName = keyName.ToString();
              short sequence;
              // Sequences count per key name starting at 1, so the third column sharing a name
              // gets 3.
              if (!sequences.ContainsKey(fullName)) {
                sequence = 1;
              } else {
                sequence = (short)(1 + sequences.Get(fullName));
              }

              sequences.Set(fullName, sequence);
              keys.Add(new ConnectionDescriptor(sequence, fullName, keyCatalog, keySchema, keyColumn.GetUsername(), keyColumn.GetPassword(), null));
            }
          }

          keys.ApplyFilters(filter);
          result = keys.GetRows();
        }
      }

      return result;
    }

    /// <summary>
    /// Returns rows from builder.GetProcedures when these are non-null. Otherwise a kind of 2 scans
    /// constraints across the whole catalog and schema, and any other kind reads this table's
    /// constraints directly.
    /// </summary>
    internal ColumnDescriptor3[] GetIndexes(
      string    catalog,
      string    schema,
      string    table,
      int       kind
    ) {
      IStatementBuilder builder = GetDialect();
      ColumnDescriptor3[] rows = builder.GetProcedures(catalog, schema, table, kind);
      ColumnDescriptor3[] result;
      if (rows != null) {
        result = rows;
      } else if (kind == 2) {
        ConnectionSettings5[] validColumns = ReadValidColumns(catalog, schema, table);
        // A null table name lists every table in the catalog and schema, and constraints are read
        // for each one.
        ColumnKey[] tableRows = ListTables(catalog, schema, null);
        KeyComparer constraints = new KeyComparer();
        foreach (ColumnKey tableRow in tableRows) {
          constraints.AddRange(ReadConstraints(tableRow.GetCatalog(), tableRow.GetSchema(), tableRow.GetTable()));
        }

        ColumnDescriptor3[] allConstraints = constraints.GetKeys();
        KeyComparer matches = new KeyComparer();
        foreach (ConnectionSettings5 validColumn in validColumns) {
          foreach (ColumnDescriptor3 constraint in allConstraints) {
            // A constraint matches when, ignoring case, its data type equals the column's password
            // value and its schema name equals the column's username. It is added once for each
            // matching column.
            if (StringUtil.EqualsIgnoreCase(validColumn.GetPassword(), constraint.GetDataType()) && StringUtil.EqualsIgnoreCase(validColumn.GetUsername(), constraint.GetSchemaName())) {
              matches.Add(constraint);
            }
          }
        }

        result = matches.GetKeys();
      } else {
        result = ReadConstraints(catalog, schema, table);
      }

      return result;
    }

    /// <summary>
    /// Lists procedure rows through builder.GetSequences. The procedure name is never sent to the
    /// builder when local filtering is on; it is always matched afterwards through the filter list.
    /// </summary>
    internal SchemaEntry[] GetProcedures(
      string    catalog,
      string    schema,
      string    procedure,
      global::ProcedureOptions  options
    ) {
      IStatementBuilder builder = GetDialect();
      LikePattern catalogPattern   = LikePattern.Parse(catalog,   "CatalogName",   options.PatternMatching);
      LikePattern schemaPattern    = LikePattern.Parse(schema,    "SchemaName",    options.PatternMatching);
      LikePattern procedurePattern = LikePattern.Parse(procedure, "ProcedureName", options.PatternMatching);

      ProcedureCollection procedures = new ProcedureCollection();
      RecordList2<LikePattern> filter = new RecordList2<LikePattern>();

      if (!GetBoolSetting(ConnectionOption.FilterMetadataLocally, false)) {
        procedures.AddRange(builder.GetSequences(catalog, schema, procedure));
      } else if (IndexOfName((string[])GetSettingValue(ConnectionOption.ServerMetadataKinds), "Procedures") > -1) {
        // With Procedures listed as a server kind, every procedure is fetched unrestricted, and
        // every pattern with non-zero Kind is applied locally.
        procedures.AddRange(builder.GetSequences(null, null, null));
        if (catalogPattern.Kind != 0) {
          filter.Add(catalogPattern);
        }

        if (schemaPattern.Kind != 0) {
          filter.Add(schemaPattern);
        }

        if (procedurePattern.Kind != 0) {
          filter.Add(procedurePattern);
        }
      } else {
        string catalog2 = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
        string schema2  = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;

        if (options.ExpandSchemas) {
          foreach (FieldGroup group in ReadRoutines(catalog, schema)) {
            procedures.AddRange(builder.GetSequences(group.GetName(), group.GetAlias(), null));
          }
        } else {
          procedures.AddRange(builder.GetSequences(catalog2, schema2, null));
        }

        if (IsRestrictionKind(catalogPattern)) {
          filter.Add(catalogPattern);
        }

        if (IsRestrictionKind(schemaPattern)) {
          filter.Add(schemaPattern);
        }
        // The procedure pattern is added whatever its Kind.
        filter.Add(procedurePattern);
      }

      // The kind 1001 pattern is added whenever system procedures are excluded, on every branch.
      if (!options.IncludeSystemProcedures) {
        filter.Add(new LikePattern(1001, null, null, "ProcedureName"));
      }

      procedures.ApplyFilters(filter);
      if (options.SortResults) {
        procedures.Sort();
      }

      SchemaEntry[] result = procedures.ToArray();
      return result;
    }

    /// <summary>
    /// Collects parameter rows through builder.GetConstraints and then filters them on name
    /// patterns and Direction patterns. A Direction pattern with value "3" is always added, and
    /// patterns with values "5" and "6" are added depending on the options.
    /// </summary>
    internal ColumnInfo2[] GetProcedureParameters(
      string    catalog,
      string    schema,
      string    procedure,
      ProcedureOptions  options
    ) {
      IStatementBuilder builder = GetDialect();
      LikePattern catalogPattern   = LikePattern.Parse(catalog,   "CatalogName",   options.PatternMatching);
      LikePattern schemaPattern    = LikePattern.Parse(schema,    "SchemaName",    options.PatternMatching);
      LikePattern procedurePattern = LikePattern.Parse(procedure, "ProcedureName", options.PatternMatching);

      ParameterCollection sqlProcedureParameters = new ParameterCollection();
      RecordList2<LikePattern> filter = new RecordList2<LikePattern>();

      if (!GetBoolSetting(ConnectionOption.FilterMetadataLocally, false)) {
        sqlProcedureParameters.AddRange(builder.GetConstraints(catalog, schema, procedure));

      } else if (IndexOfName((string[])GetSettingValue(ConnectionOption.ServerMetadataKinds), "SPParameters") > -1) {

        // For a name with a script name, parameters come from the default dialect only when a
        // script file named after the procedure with ".rsb" resolves. Otherwise nothing is added,
        // and no name patterns are added either.
        if (DataTypeNames.HasScriptName(procedure)) {
          ScriptContext scripts = GetFileStore();
          ScriptLocation localFile = scripts.ResolveScript(procedure + ".rsb");

          if (localFile != null) {
            sqlProcedureParameters.AddRange(GetDefaultDialect().GetConstraints(catalog, schema, procedure));
          }
        }
        else {
          sqlProcedureParameters.AddRange(builder.GetConstraints(null, null, null));

          if (catalogPattern.Kind != 0) {
            filter.Add(catalogPattern);
          }

          if (schemaPattern.Kind != 0) {
            filter.Add(schemaPattern);
          }

          if (procedurePattern.Kind != 0) {
            filter.Add(procedurePattern);
          }

        }

      } else {
        string catalog2   = catalogPattern.Kind == 1 ? catalogPattern.Pattern : null;
        string schema2    = schemaPattern.Kind == 1 ? schemaPattern.Pattern : null;
        string procedure2 = procedurePattern.Kind == 1 ? procedurePattern.Pattern : null;

        // Without a Kind 1 procedure name, and with ExpandProcedures and BrowseAllTables both on,
        // procedures are listed first and parameters are fetched per procedure. Each fetch passes
        // the entry's key name, table name and schema name in that order.
        if (procedure2 == null && options.ExpandProcedures && GetBoolSetting(ConnectionOption.BrowseAllTables, true)) {
          global::ProcedureOptions procedureOptions = new global::ProcedureOptions();
          procedureOptions.ExpandSchemas = GetBoolSetting(ConnectionOption.BrowseAllTables, true);
          procedureOptions.IncludeSystemProcedures = options.IncludeSystemProcedures;
          procedureOptions.SortResults = false;

          SchemaEntry[] sqlProcedures = GetProcedures(catalog2, schema2, procedure2, procedureOptions);

          if (sqlProcedures != null) {
            foreach (SchemaEntry sqlProcedure in sqlProcedures) {
              sqlProcedureParameters.AddRange(builder.GetConstraints(sqlProcedure.GetKeyName(), sqlProcedure.GetTableName(), sqlProcedure.GetSchemaName()));
            }
          }
        } else {
          sqlProcedureParameters.AddRange(builder.GetConstraints(catalog2, schema2, procedure2));
        }

        if (IsRestrictionKind(catalogPattern)) {
          filter.Add(catalogPattern);
        }

        if (IsRestrictionKind(schemaPattern)) {
          filter.Add(schemaPattern);
        }

        if (IsRestrictionKind(procedurePattern)) {
          filter.Add(procedurePattern);
        }

      }

      // The Direction "6" pattern is added only if IsRestrictionKind accepts it, while the "5"
      // pattern below is added without that check.
      if (!options.IncludeReturnParameters) {
        LikePattern returnColumn = new LikePattern(6, "6", null, "Direction");

        if (IsRestrictionKind(returnColumn)) {
          filter.Add(returnColumn);
        }
      }

      if (!options.IncludeOutputParameters) {
        LikePattern resultColumn = new LikePattern(6, "5", null, "Direction");
        filter.Add(resultColumn);
      }

      // This Direction pattern is added whatever the options are.
      LikePattern outColumn = new LikePattern(6, "3", null, "Direction");
      filter.Add(outColumn);

      sqlProcedureParameters.ApplyFilters(filter);
      ColumnInfo2[] sqlParameters = sqlProcedureParameters.ToArray();

      return sqlParameters;
    }
  }
}
