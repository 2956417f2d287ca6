/*
 * Runs a search for a parsed query and writes the returned rows into the output. ProcessRequest
 * accepts only the OperationKind.RP kind, builds or reuses a SearchQueryBuilder cached in the
 * state store under "selectitem", works out a limit and hands off to ExecuteSearch. ExecuteSearch
 * resolves table metadata, builds per-alias field maps and picks a request type (search, get-all,
 * get-list, get-record, or a page fetch when a next-page token is given). It fills Record with
 * that request's settings and runs ExecuteSync with this object as the IResultSink. ReadResults
 * takes a result row, records paging state and passes it to the count, custom-value, join, plain
 * or child-list writer, which end in SetColumnValue and FinishRow. batchMode, hasReadRows and
 * previousColumnCount decide whether repeated columns are written again and whether rows are
 * emitted at once or collected in bufferedRows.
 */
namespace NetSuiteConnector
{
  using System;
  using System.Collections;

  /// <summary>
  /// The same object acts as request handler and as result sink, so the fields set up in
  /// ExecuteSearch are what ReadResults and the row writers read. None of these fields is reset
  /// between calls.
  /// </summary>
  internal class SearchRequestHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    public string GetDefaultText()
    {
      string text = "";
      return text;
    }

    public void ProcessRequest(ConfigSource context)
    {
      NetSuiteRequest.SendSearchDateType(context);
      SqlParser parser = (SqlParser)context.nB("query");
      // Any kind other than OperationKind.RP is rejected with a "500" connector exception before
      // any metadata lookup or network call.
      if (parser.C() != OperationKind.RP)
      {
        throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", new object[] { parser.J() });
      }

      DataConnection connection = (DataConnection)context.nB("connection");
      SearchQueryBuilder builder = null;
      IStateStore stateStore = (IStateStore)context.nB("statestore");
      // When "selectitem" already holds a cache, its builder is reused as is, and registration,
      // LoadSettings and Prepare are all skipped. The slots of metadataCache that ExecuteSearch
      // fills on a first run are then read back instead of being rebuilt.
      metadataCache = (MetadataCache)stateStore.qY("selectitem");
      if (metadataCache != null)
      {
        builder = metadataCache.Schema;
      }
      else
      {
        metadataCache = new MetadataCache();
        builder = metadataCache.Schema = new SearchQueryBuilder();
        // With joins, the main table and each joined table get search metadata and a record type
        // registered under the key from b() of their table reference. Without joins, only the main
        // table is registered.
        if (parser.f().to() == true)
        {
          dZd join;
          builder.RegisterSearchMetadata(parser.f().tg().b(), TypeMapper.h((Connection)context.nB("connection"), null, null, ((StatementMetadata)parser.f()).C(), true, true));
          builder.RegisterRecordType(parser.f().tg().b(), TypeMapper.Q(context, ((StatementMetadata)parser.f()).C()));
          ColumnEnumerator<dZd> joins = parser.f().va().K();
          // The enumerator is disposed in finally, as a foreach would do, even when a registration
          // throws.
          try
          {
            while (joins.MoveNext())
            {
              join = joins.get_Current();
              builder.RegisterSearchMetadata(join.J().b(), TypeMapper.h((Connection)context.nB("connection"), null, null, join.A(), true, true));
              builder.RegisterRecordType(join.J().b(), TypeMapper.Q(context, join.A()));
            }
          }
          finally
          {
            if (joins != null)
            {
              ((System.IDisposable)joins).Dispose();
            }
          }
        }
        else
        {
          builder.RegisterSearchMetadata(parser.f().tg().b(), TypeMapper.h((Connection)context.nB("connection"), null, null, ((StatementMetadata)parser.f()).C(), true, true));
          builder.RegisterRecordType(parser.f().tg().b(), TypeMapper.Q(context, ((StatementMetadata)parser.f()).C()));
        }

        // Settings are loaded and Prepare runs only after all tables are registered. The cache
        // goes into the store last, so an exception earlier in this block leaves nothing under
        // "selectitem".
        builder.LoadSettings(connection);
        builder.Prepare((StatementMetadata)parser.f());
        stateStore.aP("selectitem", metadataCache);
      }

      countColumns = TypeMapper.e("count", parser.K());
      int limit = parser.f().y();
      // A positive limit is kept only when Translate returns ktE.h; any other result or any
      // exception sets it to 0. For example, a limit of 50 with a different translation is passed
      // on as 0 and ends up in Record under "limit".
      if (limit > 0)
      {
        try
        {
          ktE translation = builder.Translate((StatementMetadata)parser.f());
          if (translation != ktE.h)
          {
            limit = 0;
          }
        }
        catch (Exception)
        {
          limit = 0;
        }
      }

      // Mode 0 selects the row-by-row path in StartRow and FinishRow. Table and alias both come
      // from parser.K(), the page token comes from "rows@next", and aggregates are not pushed.
      this.ExecuteSearch(context, parser.K().C(), limit, parser.f().to(), builder, 0, parser.K().tg().b(), context.nn("rows@next"), false);
    }

    /// <summary>
    /// mode is stored as batchMode. With 0, each finished row goes to base.Context.Pc(); with any
    /// other value, rows are collected in bufferedRows for GetSearchSuffix. On the nextPage branch,
    /// request building is skipped and the page is fetched for the search id that pageState holds
    /// from the first page.
    /// </summary>
    public void ExecuteSearch(
      ConfigSource context,
      string table,
      int limit,
      bool hasJoins,
      SearchQueryBuilder builder,
      int mode,
      string alias,
      string nextPage,
      bool pushAggregates)
    {
      Initialize(context);
      pageProvider = (PageProvider)context.nB("pageprovider");
      StateStore stateStore = (StateStore)context.nB("statestore");
      // pageState is read from "pageobj" in the state store. On a later page it supplies the
      // search id; on the first page it is absent until TrackPaging creates it.
      pageState = (MetadataOptions)stateStore.qY("pageobj");
      // The flag is only ever set to "true" here, so false leaves whatever value Record already
      // had.
      if (pushAggregates)
      {
        Record.qB("pushexactnetsuiteaggregates", "true");
      }

      base.AddContainsFilter();
      tableAlias = alias;
      // Without a metadata cache, selectedColumns stays the empty table from its initializer.
      // SetColumnValue then writes a value only through the selectAllColumns or forceValue routes.
      if (metadataCache != null)
      {
        this.selectedColumns = builder.GetSelectedColumns();
      }

      // selectAllColumns makes SetColumnValue write columns that are not in selectedColumns, and
      // it stops WriteMappedFields from pruning fields that are missing from a row.
      selectAllColumns = builder.IsCountQuery();
      batchMode = mode;
      string requestXml = "";
      nsVersion = NetSuiteRequest.GetNsVersionFromConnection(Connection);
      // schemaYear keeps its default of 2013 unless nsVersion has at least four characters, in
      // which case its first four characters go through StringUtil.hF.
      if (nsVersion.Length >= 4)
      {
        schemaYear = StringUtil.hF(TextSlicer.l(nsVersion, 0, 4));
      }

      bool includeCustomFieldColumns = Connection.GetBoolSetting(ProviderConstants2.IncludeCustomFieldColumnsSetting, false);
      timezoneOffset = Connection.GetStringProperty(ProviderConstants2.UserTimezoneOffsetSetting);
      listName = "";
      // The metadata lookup runs in all three branches. Only the middle branch also stores the
      // result in metadataCache.Index, and nothing here reads Index back.
      if (metadataCache != null && metadataCache.Index != null)
      {
        tableMetadata = TypeMapper.h((Connection)context.nB("connection"), null, null, table, true, true);
      }
      else if (metadataCache != null)
      {
        tableMetadata = metadataCache.Index = TypeMapper.h((Connection)context.nB("connection"), null, null, table, true, true);
      }
      else
      {
        tableMetadata = TypeMapper.h((Connection)context.nB("connection"), null, null, table, true, true);
      }

      // Without joins, the limit is cleared when the table's "other:listname" fails the
      // StringUtil.Ot test. The same test at the listname block below turns the table into a
      // child-list table.
      if (!hasJoins && !StringUtil.Ot(tableMetadata.go("other:listname")))
      {
        limit = 0;
      }

      // From here on, table holds the name taken from the metadata. The "charge" check, the "_" +
      // listName suffix check and the error messages all use this name rather than the caller's
      // text.
      table = this.tableName = tableMetadata.J();
      if (tableMetadata.p() == true)
      {
        throw ErrorMessages2.CreateException(
          "500",
          "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.",
          new object[] { table });
      }

      // isCustomTable later switches the record type to "CustomRecord", enables GetListRequest for
      // GetList tables, builds a CustomRecordRef base reference, and makes ReadResults use
      // WriteCustomValueRow.
      isCustomTable = StringUtil.yV(tableMetadata.go("other:iscustomtable"), false);
      bool listAndRetrieve = false;
      // listAndRetrieve decides the smaller page size and whether aggregate list names are sent.
      // The listname block below can also force it to true.
      if (!StringUtil.Ot(Connection.GetStringProperty(ProviderConstants2.AggregateColumnModeSetting)))
      {
        string aggregateMode = Connection.GetStringProperty(ProviderConstants2.AggregateColumnModeSetting);
        if (TextSlicer.cm(aggregateMode, "ListAndRetrieve") == true)
        {
          listAndRetrieve = true;
        }
      }

      ColumnDefinition2[] columns = null;
      // The column definitions for the main table are cached in metadataCache.Columns after the
      // first lookup.
      if (metadataCache == null)
      {
        columns = TypeMapper.b(context, table);
      }
      else if (metadataCache.Columns == null)
      {
        columns = metadataCache.Columns = TypeMapper.b(context, table);
      }
      else
      {
        columns = metadataCache.Columns;
      }

      // Starts empty so that ReadResults takes the join path only when the query has joins. A
      // join query whose maps came from the cache reads the join definitions from the builder.
      joinDefinitions = new string[0];
      // The join definitions come from the builder on both branches. Only the per-join metadata
      // and field maps are taken from the cache when present.
      if (hasJoins)
      {
        if (metadataCache != null && metadataCache.ListEntries != null)
        {
          joinDefinitions = builder.GetJoinColumns();
          joinTables = metadataCache.ListEntries;
          customFieldMaps = metadataCache.ListFields;
          fieldMaps = metadataCache.RecordFields;
          Record.qB("isjoin", "true");
        }
        else
        {
          // Each join definition has the form "alias=kind". The text before the first '=' becomes
          // the alias, used for Query lookups and as Description; the text after it becomes the
          // kind, used as the "kind_" prefix on row columns. For example, "c=customer" gives alias
          // "c" and kind "customer". A definition without '=' makes Substring throw
          // ArgumentOutOfRangeException.
          joinDefinitions = builder.GetJoinColumns();
          joinTables = new ItemList<RecordTypeInfo>();
          for (int i = 0; i < joinDefinitions.Length; i = i + 1)
          {
            joinTables.Add(
              CreateJoinInfo(
                base.Context,
                joinDefinitions[i].Substring(0, joinDefinitions[i].IndexOf('=')),
                joinDefinitions[i].Substring(joinDefinitions[i].IndexOf('=') + 1)));
          }

          // Both map sets are keyed by the lower-cased alias. This matches the
          // join.Description.ToLower() lookups in WriteRowFields and WriteMappedFields.
          // "query:table" is given to Record before the columns of each join table are looked up.
          for (int i = 0; i < joinDefinitions.Length; i = i + 1)
          {
            LookupTable<string, FieldInfo2> customFields = new LookupTable<string, FieldInfo2>();
            LookupTable<string, FieldInfo2> searchFields = new LookupTable<string, FieldInfo2>();
            string joinTable = joinDefinitions[i].Substring(0, joinDefinitions[i].IndexOf('='));
            Record.qB("query:table", joinTable);
            ColumnDefinition2[] joinColumns = TypeMapper.b(context, Query.K().gm(joinTable).O());
            this.MapCustomFields(joinColumns, customFields);
            customFieldMaps.J(joinTable.ToLower(), customFields);
            this.MapSearchFields(joinColumns, searchFields);
            fieldMaps.J(joinTable.ToLower(), searchFields);
            // The cache receives the same list and map objects on each pass, so later additions to
            // them are visible through the cache too.
            if (metadataCache != null)
            {
              metadataCache.ListEntries = joinTables;
              metadataCache.ListFields = customFieldMaps;
            }
          }

          metadataCache.RecordFields = fieldMaps;
          Record.qB("isjoin", "true");
        }
      }
      else if (metadataCache != null && metadataCache.ListFields != null)
      {
        customFieldMaps = metadataCache.ListFields;
        fieldMaps = metadataCache.RecordFields;
      }
      else
      {
        // Keys use alias.ToLower() so that WriteRowFields and WriteChildListRows find these maps
        // for the alias.
        LookupTable<string, FieldInfo2> customFields = new LookupTable<string, FieldInfo2>();
        LookupTable<string, FieldInfo2> searchFields = new LookupTable<string, FieldInfo2>();
        this.MapCustomFields(columns, customFields);
        customFieldMaps.J(alias.ToLower(), customFields);
        this.MapSearchFields(columns, searchFields);
        fieldMaps.J(alias.ToLower(), searchFields);
        if (metadataCache != null)
        {
          metadataCache.ListFields = customFieldMaps;
          metadataCache.RecordFields = fieldMaps;
        }
      }

      // Concatenating with string.Empty turns the int into text, so a cleared limit is passed as
      // "0".
      Record.qB("limit", limit + string.Empty);
      // Page size order of precedence: the connection's PageSizeSetting, then 25 for
      // list-and-retrieve or list tables, then 1000. For CountOnly, "10" is written further down
      // and replaces whichever value was chosen here.
      if (!StringUtil.Ot(Connection.GetStringProperty(ProviderConstants2.PageSizeSetting)))
      {
        Record.qB("pagesize", Connection.GetStringProperty(ProviderConstants2.PageSizeSetting));
      }
      else if (listAndRetrieve || !StringUtil.Ot(tableMetadata.go("other:listname")))
      {
        Record.qB("pagesize", 25 + string.Empty);
      }
      else
      {
        Record.qB("pagesize", 1000 + string.Empty);
      }

      // A list table forces listAndRetrieve on. When StringUtil.fo splits listName on "_" into
      // more than one part, only the first part is kept and "secondlevelchildtable" is flagged.
      // The result goes to Record as "pushOnList" and is later used by ReadResults to pick
      // WriteChildListRows.
      if (!StringUtil.Ot(tableMetadata.go("other:listname")))
      {
        listName = tableMetadata.go("other:listname");
        listAndRetrieve = true;
        string[] listParts = StringUtil.fo(listName, "_");
        if (listParts.Length > 1)
        {
          listName = listParts[0];
          Record.qB("secondlevelchildtable", true + string.Empty);
        }

        Record.qB("pushOnList", listName);
      }

      string listNames = "";
      if (listAndRetrieve)
      {
        listNames = GetAggregateListNames(listName, includeCustomFieldColumns, columns);
      }

      Record.qB("listnames", listNames);
      countMode = builder.GetCountMode();
      // Written after the page-size choice above, so a count-only query uses "10" no matter what
      // the connection sets.
      if (countMode.Equals("CountOnly"))
      {
        Record.qB("pagesize", "10");
      }

      // recordMissing is set only by the two server messages caught below. It suppresses the
      // zero-count row at the end.
      bool recordMissing = false;
      // The search id comes from pageState, which TrackPaging filled from the first page's
      // "searchid".
      if (!StringUtil.Ot(nextPage))
      {
        string searchId = pageState.Name;
        string pageIndex = nextPage;
        this.FetchSearchPage(searchId, pageIndex);
      }
      else
      {
        // Both this check and the table-suffix check below send "bodyfieldsonly" as "false". The
        // "CountOnly" exclusion applies only to this first one.
        if (listAndRetrieve && !countMode.Equals("CountOnly"))
        {
          Record.qB("bodyfieldsonly", "false");
        }

        // SearchRequest is the default. searchName can switch it to GetAllRequest or
        // GetListRequest, an internal-id filter can switch it to GetRecordRequest, and
        // GetRecordRequest falls back to SearchRequest when no record type matches.
        IRecordHandler request = new SearchRequest();
        string searchName = StringUtil.yh(tableMetadata.go("other:searchname"), "");
        if (!StringUtil.Ot(listName) && table.EndsWith("_" + listName))
        {
          Record.qB("bodyfieldsonly", "false");
        }

        string recordType = table;
        string namespaceUri = StringUtil.yh(tableMetadata.go("other:namespaceuri"), "");
        // The table's namespace URI is checked against nsVersion with StringUtil.XN. A mismatch
        // ends the search with a "500" error before any request is sent.
        if (!StringUtil.XN(namespaceUri, nsVersion, true))
        {
          throw ErrorMessages2.CreateException(
            "500",
            "The schema version does not match version {0}",
            new object[] { nsVersion });
        }

        // Advanced transaction and item searches that have a search type get a sales or accounting
        // namespace built from nsVersion. "GetAll" uses the search type as the record type.
        // "GetList" changes the request only for custom tables.
        if (!StringUtil.Ot(searchName))
        {
          if (searchName.Equals("TransactionSearchAdvanced") && (StringUtil.Ot(tableMetadata.go("other:searchtype")) == false))
          {
            namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", nsVersion);
          }
          else if (searchName.Equals("ItemSearchAdvanced") && (StringUtil.Ot(tableMetadata.go("other:searchtype")) == false))
          {
            namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", nsVersion);
          }
          else if (searchName.Equals("GetAll"))
          {
            recordType = StringUtil.yh(tableMetadata.go("other:searchtype"), "");
            request = new GetAllRequest();
          }
          else if (searchName.Equals("GetList") && isCustomTable == true)
          {
            request = new GetListRequest();
          }
        }

        string criteria = "";
        string selectedColumnsXml = "";
        criteria = builder.GetCriteriaXml();
        // recordType is read only on the GetAllRequest path, where it is sent as "recordtype".
        if (isCustomTable == true)
        {
          recordType = "CustomRecord";
        }

        // Column XML is sent when the query has joins, when UseSelectedColumnsSetting is on, or
        // for any table that StringUtil.yW matches against "charge".
        bool useSelectedColumns = Connection.GetBoolSetting(ProviderConstants2.UseSelectedColumnsSetting, false);
        if (StringUtil.yW(table, "charge"))
        {
          useSelectedColumns = true;
        }

        if (hasJoins || useSelectedColumns)
        {
          selectedColumnsXml = builder.GetColumnsXml();
        }
        else
        {
          // dateColumns is filled only on this branch. On the column-XML branch it keeps its
          // previous contents, which start empty, so the date rewriting in the row writers has
          // nothing to process.
          if (metadataCache != null && metadataCache.FieldEntries != null)
          {
            dateColumns = metadataCache.FieldEntries;
          }
          else
          {
            dateColumns = GetDateColumns(columns);
            if (metadataCache != null)
            {
              metadataCache.FieldEntries = dateColumns;
            }
          }

          // A single-record fetch replaces the search only when the builder has an internal-id
          // filter, the request is not already GetList, and both countMode and listName pass
          // StringUtil.Ot.
          if (!StringUtil.Ot(builder.GetInternalIdFilter()) && ((request is GetListRequest) == false) && StringUtil.Ot(countMode) && StringUtil.Ot(listName))
          {
            request = new GetRecordRequest();
          }
        }

        string savedSearch = "";
        // The id goes through StringUtil.Oi before it is placed inside the quoted attribute. The
        // leading space lets the attribute sit right after xsi:type in the {3} slot of the search
        // template.
        if (!StringUtil.Ot(context.nn("savedsearchid")))
        {
          savedSearch = " platformSearch:savedSearchId=\"" + StringUtil.Oi(context.nn("savedsearchid")) + "\"";
        }

        // Custom tables reference the record by the table's "other:internalid" as typeId. Other
        // tables need a name from the "RecordType" node that StringUtil.yW matches against the
        // base table; the first such name in enumeration order is used.
        if (request is GetRecordRequest)
        {
          string baseRefType = "";
          if (isCustomTable == true)
          {
            string baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:CustomRecordRef\" internalId=\"" + StringUtil.Oi(builder.GetInternalIdFilter()) + "\" typeId=\"" + StringUtil.yh(tableMetadata.go("other:internalid"), "") + "\"/>";
            Record.qB("baseref", baseRef);
          }
          else
          {
            QueryNode recordTypeNode = NetSuiteRequest.FindTableByPath("RecordType", nsVersion, false);
            string baseTable = tableMetadata.J();
            if (!StringUtil.Ot(listName))
            {
              // For list tables, baseTable is cut at the position of the first '_' so that the
              // parent record's name is matched, not the list's.
              baseTable = TextSlicer.l(baseTable, 0, baseTable.IndexOf('_'));
            }

            if (recordTypeNode != null && (recordTypeNode is MapNode))
            {
              MapNode recordTypes = (MapNode)recordTypeNode;
              System.Collections.IEnumerator enumerator = recordTypes.Values.GetEnumerator();
              try
              {
                while (enumerator.MoveNext())
                {
                  string typeName = (string)enumerator.Current;
                  if (StringUtil.yW(baseTable, typeName))
                  {
                    baseRefType = typeName;
                    break;
                  }
                }
              }
              finally
              {
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null)
                {
                  disposable.Dispose();
                }
              }
            }

            // When no record type name matched, the get-record path is dropped and the plain
            // search below is built instead.
            if (!StringUtil.Ot(baseRefType))
            {
              string baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:RecordRef\" internalId=\"" + StringUtil.Oi(builder.GetInternalIdFilter()) + "\" type=\"" + baseRefType + "\"/>";
              Record.qB("baseref", baseRef);
            }
            else
            {
              request = new SearchRequest();
            }
          }
        }

        // Template slots: {0} the version in the messages namespace, {1} the search namespace, {2}
        // searchName as the xsi:type, {3} the saved-search attribute, {4} the criteria XML and {5}
        // the column XML. Criteria and columns are passed as arguments, so braces inside them do
        // not disturb string.Format.
        if (request is SearchRequest)
        {
          requestXml = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  " +
            "<searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}" +
            "  </searchRecord>\r\n</search>";
          string format = requestXml;
          requestXml = string.Format(format, nsVersion, namespaceUri, searchName, savedSearch, criteria, selectedColumnsXml);
          Record.qB("query", requestXml);
        }
        else if (request is GetAllRequest)
        {
          Record.qB("recordtype", recordType);
        }
        else if (request is GetListRequest)
        {
          // For a custom list, a CustomizationRef of type "customList" is described by the table's
          // internal id, with "customValueList" as the list to push on. That list is what
          // WriteCustomValueRow reads.
          if (isCustomTable)
          {
            Record.qB("basereftype", "CustomizationRef");
            Record.qB("type", "customList");
            Record.qB("internalid", StringUtil.yh(tableMetadata.go("other:internalid"), ""));
            Record.qB("scriptid", "");
            Record.qB("pushonlist", "customValueList");
          }
        }

        // These two server messages mean the requested record does not exist: the search ends
        // quietly with no rows. Any other connector error is rethrown with its stack intact.
        try
        {
          ExecuteSync(request, context, Record, (IResultSink)this);
        }
        catch (ConnectorException2 ex)
        {
          string message = StringUtil.kl(ex);
          if (message.Contains("That record does not exist.") || message.Contains("Transaction type specified is incorrect."))
          {
            recordMissing = true;
          }
          else
          {
            throw;
          }
        }
      }

      // A count-only search that produced no row still emits one row with count "0". When the
      // record was missing, no row is emitted at all.
      if (!recordMissing && countMode.Equals("CountOnly"))
      {
        if (!hasReadRows)
        {
          if (currentRow == null)
          {
            currentRow = base.Context.Pj();
          }

          TypeMapper.y(countColumns, "0", currentRow);
          FinishRow();
        }
      }
    }

    /// <summary>
    /// Returns "" for a list that fails StringUtil.Ot, and "item" by default. For itemList,
    /// expenseList and lineList, it looks in the model of the table name before its first '_' for
    /// an argument whose Prefix equals list. The first child argument's Prefix becomes the name.
    /// The loop does not break, so a later match replaces an earlier one.
    /// </summary>
    private string GetChildItemName(string list)
    {
      string itemName = "item";
      if (StringUtil.Ot(list))
      {
        return "";
      }

      if (list.Equals("itemList") || list.Equals("expenseList") || list.Equals("lineList"))
      {
        QueryNode model = this.FindRecordModel(TextSlicer.l(this.tableName, 0, this.tableName.IndexOf('_')));
        BranchNode branch = (BranchNode)model;
        for (int i = 0; i < branch.Arguments.N(); i = i + 1)
        {
          QueryNode child = branch.Arguments.C(i);
          if (list.Equals(child.Prefix) && (BranchNode)child.Child != null)
          {
            BranchNode childBranch = (BranchNode)child.Child;
            if (childBranch.Arguments.N() > 0)
            {
              itemName = childBranch.Arguments.C(0).Prefix;
            }
          }
        }
      }

      return itemName;
    }

    /// <summary>
    /// Both values go to Record before the page request runs. The fetched rows come back through
    /// ReadResults like those of a first page.
    /// </summary>
    private void FetchSearchPage(string searchId, string pageIndex)
    {
      Record.qB("searchid", searchId);
      Record.qB("pageindex", pageIndex);
      ExecuteSync(new SearchPageRequest(), base.Context, Record, (IResultSink)this);
    }

    /// <summary>
    /// ReadResults has already called StartRow, so calling it again here gives the writer a fresh
    /// currentRow. hasReadRows decides whether repeated columns are skipped.
    /// </summary>
    private void WriteJoinRow(
      ItemList<RecordTypeInfo> joins,
      string table,
      string alias,
      SearchRow row)
    {
      this.StartRow(row);
      WriteRowFields(row, 0, joins, table, alias, hasReadRows);
      FinishRow();
    }

    private void WriteRow(string table, string alias, SearchRow row)
    {
      this.StartRow(row);
      WriteRowFields(row, 0, null, table, alias, hasReadRows);
      FinishRow();
    }

    /// <summary>
    /// A row is written only when row.Fm finds columns matching list + "_*"; otherwise this row
    /// adds nothing. Repeats are judged by rowWritten, not hasReadRows, and only the first value
    /// (index 0) of each list column is used.
    /// </summary>
    private void WriteChildListRows(
      string list,
      string table,
      string alias,
      SearchRow row)
    {
      string itemName = this.GetChildItemName(list);
      string[] listColumns = row.Fm(list + "_*");
      if (listColumns.Length > 0)
      {
        this.StartRow(row);
        LookupTable<string, FieldInfo2> customFields = customFieldMaps.w(alias.ToLower());
        // In mode 0, once a row has been written and this row has no more columns than the
        // previous one, the base and list columns are not written again. Only the custom fields
        // without a prefix are written.
        if (!(batchMode == 0 && rowWritten && previousColumnCount >= row.Pn().Count))
        {
          LookupTable<string, FieldInfo2> aliasFields = customFieldMaps.w(alias.ToLower());
          WriteRowFields(row, 0, null, table, alias, rowWritten);
          for (int i = 0; i < listColumns.Length; i = i + 1)
          {
            if (row.FD(listColumns[i]) > 0)
            {
              string column = listColumns[i];
              string value = row.qX(column, 0);
              if (aliasFields.ContainsKey(column))
              {
                column = aliasFields.w(column).Label;
              }

              this.SetValue(string.Empty, alias, column, listColumns[i], value);
            }
          }
        }
        else if (!StringUtil.Ot(list))
        {
          this.WriteCustomFields(
            schemaYear,
            customFields,
            row,
            "",
            "",
            alias);
        }

        // Custom fields nested in the list entry carry the prefix list, item name and "_", for
        // example "itemList_item_".
        this.WriteCustomFields(
          schemaYear,
          customFields,
          row,
          list + "_" + itemName + "_",
          "",
          alias);
        // Each date column found in currentRow is written back through SetValue using
        // TextSlicer.l(value, 0, 10). The ?? "" keeps a null result from reaching SetValue.
        StringEnumerator<FieldInfo2> dates = dateColumns.C();
        try
        {
          while (dates.MoveNext())
          {
            FieldInfo2 dateField = dates.get_Current();
            string dateValue = currentRow.Fa(dateField.Label);
            if (!StringUtil.Ot(dateValue))
            {
              this.SetValue(string.Empty, alias, dateField.Label, null, TextSlicer.l(dateValue, 0, 10) ?? "");
            }
          }
        }
        finally
        {
          if (dates != null)
          {
            ((System.IDisposable)dates).Dispose();
          }
        }

        // listid numbers the lines of one parent record. For example, three rows for internal id
        // 42 and then one for 57 get listid 1, 2, 3 and then 1. Numbering restarts only when the
        // id changes from the previous row.
        string internalId = GetInternalId(currentRow, row);
        if (!string.Equals(lastInternalId, internalId))
        {
          lastInternalId = internalId;
          listIndex = 1;
        }

        this.SetValue("", alias, "listid", null, string.Concat(listIndex++));
        FinishRow();
      }
    }

    /// <summary>
    /// Returns the first non-null value of, in order: "internalid" in the current output row, then
    /// in the search row, then "searchrow_internalid", then "searchrow_internalid_internalid".
    /// Returns null when none is found.
    /// </summary>
    private static string GetInternalId(SearchRow current, SearchRow row)
    {
      string internalId = null;
      if (current.Fa("internalid") != null)
      {
        internalId = current.Fa("internalid");
      }

      if (internalId == null)
      {
        internalId = row.Fa("internalid");
      }

      if (internalId == null)
      {
        internalId = row.Fa("searchrow_internalid");
      }

      if (internalId == null)
      {
        internalId = row.Fa("searchrow_internalid_internalid");
      }

      return internalId;
    }

    /// <summary>
    /// Copies the four custom value list fields under fixed output names. In mode 0, after the
    /// first row these values are not set again, but FinishRow still emits the row.
    /// </summary>
    private void WriteCustomValueRow(string alias, SearchRow row)
    {
      this.StartRow(row);
      if (!(batchMode == 0 && hasReadRows))
      {
        this.SetValue(string.Empty, alias, "value", "customValueList_customValue_value", row.Fa("customValueList_customValue_value"));
        this.SetValue(string.Empty, alias, "valueId", "customValueList_customValue_valueId", row.Fa("customValueList_customValue_valueId"));
        this.SetValue(string.Empty, alias, "isInactive", "customValueList_customValue_isInactive", row.Fa("customValueList_customValue_isInactive"));
        this.SetValue(string.Empty, alias, "abbreviation", "customValueList_customValue_abbreviation", row.Fa("customValueList_customValue_abbreviation"));
      }

      FinishRow();
    }

    /// <summary>
    /// index selects which repeat of a multi-valued column WriteMappedFields reads. rowsRead,
    /// batchMode and the column count decide whether columns written for an earlier row are
    /// skipped.
    /// </summary>
    private void WriteRowFields(
      SearchRow row,
      int index,
      ItemList<RecordTypeInfo> joins,
      string table,
      string alias,
      bool rowsRead)
    {
      // In mode 0, after rows have been read, a row with no more columns than the previous one
      // skips this block. The mapped fields and custom fields below still run.
      if (!(batchMode == 0 && rowsRead != false && previousColumnCount >= row.Pn().Count))
      {
        string[] columns = null;
        // Before any row has been counted, or in buffered mode, all columns are used. Otherwise
        // FilterNewColumns keeps only names not seen by an earlier call.
        if (previousColumnCount == 0 || batchMode != 0)
        {
          columns = row.Fm("*");
        }
        else
        {
          columns = FilterNewColumns(row.Fm("*"));
        }

        for (int i = 0; i < columns.Length; i = i + 1)
        {
          // Names containing '.' are skipped here. The mapping and join handling below deal with
          // them.
          if (columns[i].IndexOf('.') > -1)
          {
            continue;
          }

          string column = StringUtil.Og(columns[i]);
          // Only columns for which row.FD returns 1 are copied directly. A "_searchvalue" part is
          // dropped from the target name, so "email_searchvalue" is written as "email".
          if (row.FD(column) == 1)
          {
            string value = row.Fa(column);
            string target = column;
            if (target.Contains("_searchvalue"))
            {
              target = target.Replace("_searchvalue", "");
            }

            if (joins == null)
            {
              this.SetValue(string.Empty, alias, target, columns[i], value);
            }
            else
            {
              // For join rows, the value goes straight into currentRow or, when currentRow.PS()
              // holds and the source column is in rowProperties, its entry there is copied under
              // the target name.
              if (currentRow.PS())
              {
                if (this.rowProperties.ContainsKey(columns[i]))
                {
                  this.rowProperties.J(target, this.rowProperties.C(columns[i]));
                }
                else
                {
                  currentRow.qB(target, value);
                }
              }
              else
              {
                currentRow.qB(target, value);
              }
            }
          }
        }

        // Each "searchRow_" column is written under the name from TextSlicer.cD(column, 10); that
        // prefix is ten characters long.
        columns = row.Fm("searchRow_*");
        for (int i = 0; i < columns.Length; i = i + 1)
        {
          string column = columns[i];
          string target = TextSlicer.cD(column, 10);
          string value = row.Fa(column);
          this.SetValue(string.Empty, alias, target, columns[i], value);
        }

        // The internal and external ids carried as search values are also written under plain
        // "internalid" and "externalid".
        if (!StringUtil.Ot(row.Fa("internalid_searchvalue_internalid")))
        {
          this.SetValue(string.Empty, alias, "internalid", "internalid_searchvalue_internalid", row.Fa("internalid_searchvalue_internalid"));
        }

        if (!StringUtil.Ot(row.Fa("externalid_searchvalue_externalid")))
        {
          this.SetValue(string.Empty, alias, "externalid", "externalid_searchvalue_externalid", row.Fa("externalid_searchvalue_externalid"));
        }
      }

      if (joins == null)
      {
        if (!(rowsRead && batchMode == 0 && previousColumnCount >= row.Pn().Count))
        {
          WriteMappedFields(row, alias, index, "", "", false);
        }

        // Custom fields are written on every call, even when the mapped fields above were skipped.
        this.WriteCustomFields(schemaYear, customFieldMaps.w(alias.ToLower()), row, "", "", alias);
      }
      else
      {
        string typeValue = null;
        StringEnumerator<RecordTypeInfo> joinEnumerator = joins.C();
        try
        {
          while (joinEnumerator.MoveNext())
          {
            RecordTypeInfo join = joinEnumerator.get_Current();
            // For advanced transaction or item joins other than the query's own alias, a join is
            // processed only when the row's "kind_type_searchvalue" equals that join's search
            // type. typeValue is declared outside the loop, so once it is set it stays set for
            // later joins that skip this check.
            if (!join.Description.Equals(alias) && (join.Prefix.Equals("TransactionSearchAdvanced") || join.Prefix.Equals("ItemSearchAdvanced")))
            {
              typeValue = row.Fa(join.Kind + "_type_searchvalue");
              if (!(typeValue != null && join.Path.Equals(typeValue)))
              {
                continue;
              }
            }

            // A type-matched join, a first row, buffered mode or a row with more columns than the
            // previous one writes the mapped fields. In that call, typeValue being set marks the
            // values as join matches for SetColumnValue.
            if (typeValue != null || !hasReadRows || batchMode != 0 || previousColumnCount < row.Pn().Count)
            {
              WriteMappedFields(
                row,
                join.Description,
                index,
                join.Kind + "_",
                join.Description + ".",
                typeValue != null);
            }

            this.WriteCustomFields(
              schemaYear,
              customFieldMaps.w(join.Description.ToLower()),
              row,
              join.Kind + "_",
              join.Description + ".",
              join.Description);
            if (typeValue != null || !hasReadRows || batchMode != 0)
            {
              // Written under the join table's Id plus "." as prefix, so each joined table gets
              // its own internalid column.
              if (currentRow.FD(join.Kind + "_internalid_internalid") == 1)
              {
                SetColumnValue(
                  join.Id + ".",
                  join.Description,
                  "internalid",
                  join.Kind + "_internalid_internalid",
                  currentRow.Fa(join.Kind + "_internalid_internalid"),
                  typeValue != null,
                  false);
              }

              string[] joinColumns = currentRow.Fm(join.Kind + "_*");
              for (int i = 0; i < joinColumns.Length; i = i + 1)
              {
                // Substring(kind.Length + 1) drops the kind and its underscore: kind "customer" (8
                // characters) turns "customer_email_searchvalue" into "email_searchvalue". A
                // trailing "_searchvalue" is then cut off at its last occurrence.
                string column = joinColumns[i].Substring(join.Kind.Length + 1);
                if (column.EndsWith("_searchvalue"))
                {
                  column = TextSlicer.l(column, 0, column.LastIndexOf("_searchvalue"));
                }

                SetColumnValue(
                  join.Id + ".",
                  join.Description,
                  column,
                  joinColumns[i],
                  currentRow.Fa(joinColumns[i]),
                  typeValue != null,
                  false);
              }
            }
          }
        }
        finally
        {
          if (joinEnumerator != null)
          {
            ((System.IDisposable)joinEnumerator).Dispose();
          }
        }
      }

      // With inline counting, each data row also carries the total from "totalrecords" in the
      // count columns.
      if (countMode.Equals("InlineCount"))
      {
        TypeMapper.y(countColumns, row.Fa("totalrecords"), currentRow);
      }

      StringEnumerator<FieldInfo2> dates = dateColumns.C();
      try
      {
        while (dates.MoveNext())
        {
          FieldInfo2 dateField = dates.get_Current();
          string dateValue = currentRow.Fa(dateField.Label);
          if (!StringUtil.Ot(dateValue))
          {
            this.SetValue(string.Empty, alias, dateField.Label, null, TextSlicer.l(dateValue, 0, 10));
          }
        }
      }
      finally
      {
        if (dates != null)
        {
          ((System.IDisposable)dates).Dispose();
        }
      }
    }

    /// <summary>
    /// Runs on the first page only: no pageState yet, not count-only, no "rows@next" token, and a
    /// search id in the row. Once pageState is stored under "pageobj", later rows and pages skip
    /// this block. Level defaults to -1 when "totalpages" cannot be read.
    /// </summary>
    private void TrackPaging(SearchRow row)
    {
      StateStore stateStore;
      if (pageState == null && !"CountOnly".Equals(countMode) && base.Context.nn("rows@next") == null &&
        !StringUtil.Ot(row.Fa("searchid")))
      {
        pageState = new MetadataOptions();
        pageState.Level = StringUtil.yU(row.Fa("totalpages"), -1);
        pageState.Name = row.Fa("searchid");
        stateStore = (StateStore)base.Context.nB("statestore");
        stateStore.aP("pageobj", pageState);
        pageProvider.WS("2");
      }
    }

    /// <summary>
    /// fields maps source column keys to output labels for the alias. For each key, the value at
    /// index of columnPrefix + key is written under the field's label. A value with position code 5
    /// goes through FormatDateOnly, and one with code 17 through ConvertTimeZone, both using the
    /// connection's timezone offset.
    /// </summary>
    private void WriteMappedFields(
      SearchRow row,
      string alias,
      int index,
      string columnPrefix,
      string prefix,
      bool isJoinMatch)
    {
      LookupTable<string, FieldInfo2> fields = fieldMaps.w(alias.ToLower());
      ConnectionStringCursor cursor = fields.J();
      while (cursor.Ea())
      {
        string key = (string)cursor.EL();
        FieldInfo2 field = fields.w(key);
        if (row.FD(columnPrefix + key) > index)
        {
          string value = row.qX(columnPrefix + key, index);
          int position = field.Position;
          if (position == 5 && (StringUtil.Ot(value) == false))
          {
            value = NetSuiteRequest.FormatDateOnly(timezoneOffset, value);
          }

          if (position == 17 && (StringUtil.Ot(value) == false))
          {
            value = NetSuiteRequest.ConvertTimeZone(timezoneOffset, value);
          }

          SetColumnValue(prefix, alias, field.Label, columnPrefix + key, value, isJoinMatch, false);
        }
        else if (batchMode == 0 && !this.selectedColumns.ContainsKey(alias + "." + field.Label.ToLower()) && !selectAllColumns)
        {
          fields.O(key);
        }
      }
    }

    /// <summary>
    /// Walks the entries of the custom field list. An entry with its own internal id starts a new
    /// field and first writes out any pending multi-select values. An entry without ids keeps the
    /// previous scriptId and internalId, so its values join the same field. Fields are found by
    /// script id first, then by internal id.
    /// </summary>
    private void WriteCustomFields(
      int version,
      LookupTable<string, FieldInfo2> fields,
      SearchRow row,
      string columnPrefix,
      string prefix,
      string alias)
    {
      string internalIdColumn = columnPrefix + "customfieldlist_customfield_internalid";
      string scriptIdColumn = columnPrefix + "customfieldlist_customfield_scriptid";
      PathTracker internalIds = new PathTracker();
      PathTracker externalIds = new PathTracker();
      PathTracker typeIds = new PathTracker();
      PathTracker names = new PathTracker();
      FieldInfo2 field = null;
      string scriptId = "";
      string internalId = "";
      int count = row.FD(internalIdColumn);
      for (int i = 0; i < count; i = i + 1)
      {
        string rowInternalId = row.qX(internalIdColumn, i);
        string rowScriptId = row.qX(scriptIdColumn, i);
        if (!StringUtil.Ot(rowInternalId))
        {
          if (names.f() > 0)
          {
            WriteMultiSelect(prefix, field, internalIds, externalIds, typeIds, names, alias);
            names.w(0);
            internalIds.w(0);
            externalIds.w(0);
            typeIds.w(0);
          }
        }

        internalId = !StringUtil.Ot(rowInternalId) ? rowInternalId.ToLower() : internalId;
        scriptId = !StringUtil.Ot(rowScriptId) ? rowScriptId.ToLower() : scriptId;
        if (!(fields.ContainsKey(scriptId) == false && fields.ContainsKey(internalId) == false))
        {
          if (!StringUtil.Ot(scriptId) && fields.ContainsKey(scriptId))
          {
            field = fields.w(scriptId);
          }
          else if (!StringUtil.Ot(internalId))
          {
            field = fields.w(internalId);
          }

          FieldInfo2 valueField = null;
          if (!StringUtil.Ot(rowScriptId) && fields.ContainsKey(rowScriptId))
          {
            valueField = fields.w(rowScriptId);
          }
          else if (!StringUtil.Ot(rowInternalId))
          {
            valueField = fields.w(rowInternalId);
          }

          if (field == null)
          {
            continue;
          }

          string label = field.Label;
          // Multi-select values are collected into quoted, comma-separated lists and written
          // together when the next field starts or after the loop ends.
          if (field.Name.Equals("_multipleSelect"))
          {
            AppendQuoted(names, row.qX(columnPrefix + "customfieldlist_customfield_value_name", i), true);
            AppendQuoted(internalIds, row.qX(columnPrefix + "customfieldlist_customfield_value_internalid", i), false);
            AppendQuoted(externalIds, row.qX(columnPrefix + "customfieldlist_customfield_value_externalid", i), false);
            AppendQuoted(typeIds, row.qX(columnPrefix + "customfieldlist_customfield_value_typeid", i), false);
          }
          else
          {
            if (valueField != null)
            {
              // Value precedence: the search value, then the value's name, then the raw value.
              // Date and time-of-day fields are converted with the connection's timezone offset.
              string value = row.qX(columnPrefix + "customfieldlist_customfield_value", i);
              if (!StringUtil.Ot(row.qX(columnPrefix + "customfieldlist_customfield_searchvalue", i)))
              {
                value = row.qX(columnPrefix + "customfieldlist_customfield_searchvalue", i);
              }
              else if (!StringUtil.Ot(row.qX(columnPrefix + "customfieldlist_customfield_value_name", i)))
              {
                value = row.qX(columnPrefix + "customfieldlist_customfield_value_name", i);
              }

              if (valueField.Name.Equals("_date") && (StringUtil.Ot(value) == false))
              {
                value = NetSuiteRequest.FormatDateOnly(timezoneOffset, value);
              }
              else if (valueField.Name.Equals("_timeOfDay") && (StringUtil.Ot(value) == false))
              {
                value = NetSuiteRequest.ConvertTimeZone(timezoneOffset, value);
              }

              // Scalar custom fields use forceValue, so they reach the row even when their column
              // is not selected. The id columns drop one trailing '_' from the label first, so
              // "color_" gives "color_internalid".
              SetColumnValue(prefix, alias, label, null, value, false, true);
              if (label.LastIndexOf('_') == label.Length - 1)
              {
                label = TextSlicer.l(label, 0, label.Length - 1);
              }

              string valueInternalId = row.qX(columnPrefix + "customfieldlist_customfield_value_internalid", i);
              if (valueInternalId == null)
              {
                valueInternalId = row.qX(columnPrefix + "customfieldlist_customfield_searchvalue_internalid", i);
              }

              SetColumnValue(prefix, alias, label + "_internalid", null, valueInternalId, false, true);
              string valueExternalId = row.qX(columnPrefix + "customfieldlist_customfield_value_externalid", i);
              if (valueExternalId == null)
              {
                valueExternalId = row.qX(columnPrefix + "customfieldlist_customfield_searchvalue_externalid", i);
              }

              SetColumnValue(prefix, alias, label + "_externalid", null, valueExternalId, false, true);
              string valueTypeId = row.qX(columnPrefix + "customfieldlist_customfield_value_typeid", i);
              if (valueTypeId == null)
              {
                valueTypeId = row.qX(columnPrefix + "customfieldlist_customfield_searchvalue_typeid", i);
              }

              SetColumnValue(prefix, alias, label + "_typeid", null, valueTypeId, false, true);
            }
          }
        }
      }

      // When the value ids outnumber the field entries, the extra values belong to the last field.
      // For example, 2 entries and 5 value ids append the values at indices 2, 3 and 4 before the
      // flush.
      if (names.f() > 0)
      {
        if (count < row.FD(columnPrefix + "customfieldlist_customfield_value_internalid"))
        {
          int valueCount = row.FD(columnPrefix + "customfieldlist_customfield_value_internalid");
          for (int i = count; i < valueCount; i = i + 1)
          {
            AppendQuoted(names, row.qX(columnPrefix + "customfieldlist_customfield_value_name", i), true);
            AppendQuoted(internalIds, row.qX(columnPrefix + "customfieldlist_customfield_value_internalid", i), false);
            AppendQuoted(externalIds, row.qX(columnPrefix + "customfieldlist_customfield_value_externalid", i), false);
            AppendQuoted(typeIds, row.qX(columnPrefix + "customfieldlist_customfield_value_typeid", i), false);
          }
        }

        WriteMultiSelect(prefix, field, internalIds, externalIds, typeIds, names, alias);
        names.w(0);
        internalIds.w(0);
        externalIds.w(0);
        typeIds.w(0);
      }
    }

    /// <summary>
    /// A null value becomes "". Each value is wrapped in double quotes, with a comma before it once
    /// the list has content. With escapeQuotes, embedded quotes are doubled, so He said "hi"
    /// becomes "He said ""hi""". Only names are escaped; id lists are quoted as given.
    /// </summary>
    private static void AppendQuoted(PathTracker builder, string value, bool escapeQuotes)
    {
      if (value == null)
      {
        value = "";
      }

      if (builder.f() > 0)
      {
        builder.FX(",");
      }

      if (escapeQuotes)
      {
        value = value.Replace("\"", "\"\"");
      }

      value = "\"" + value + "\"";
      builder.FX(value);
    }

    /// <summary>
    /// Writes the names under the field's label, and the id lists under the label without one
    /// trailing '_' plus "_internalids", "_externalids" and "_typeids". SetValue passes forceValue
    /// as false, so these columns need to be selected or all columns wanted.
    /// </summary>
    private void WriteMultiSelect(
      string prefix,
      FieldInfo2 field,
      PathTracker internalIds,
      PathTracker externalIds,
      PathTracker typeIds,
      PathTracker names,
      string alias)
    {
      string label = field.Label;
      this.SetValue(prefix, alias, label, null, names.ToString());
      if (label.LastIndexOf('_') == label.Length - 1)
      {
        label = TextSlicer.l(label, 0, label.Length - 1);
      }

      this.SetValue(prefix, alias, label + "_internalids", null, internalIds.ToString());
      this.SetValue(prefix, alias, label + "_externalids", null, externalIds.ToString());
      this.SetValue(prefix, alias, label + "_typeids", null, typeIds.ToString());
    }

    /// <summary>
    /// Passes both flags as false: the value is not treated as a join match and is not forced into
    /// the row.
    /// </summary>
    private void SetValue(
      string prefix,
      string alias,
      string column,
      string sourceColumn,
      string value)
    {
      SetColumnValue(prefix, alias, column, sourceColumn, value, false, false);
    }

    /// <summary>
    /// The lookup key is alias, ".", and the lower-cased column, so alias "c" with column "Email"
    /// looks up "c.email". Selected columns are written under each of their mapped target names,
    /// and with selectAllColumns under prefix + column. Otherwise only forced values are written.
    /// When currentRow.PS() holds and the source column is in rowProperties, a non-join value
    /// copies that entry rather than writing the text, unless forceValue is set.
    /// </summary>
    private void SetColumnValue(
      string prefix,
      string alias,
      string column,
      string sourceColumn,
      string value,
      bool isJoinMatch,
      bool forceValue)
    {
      column = column.ToLower();
      if (!StringUtil.Ot(sourceColumn))
      {
        sourceColumn = sourceColumn.ToLower();
      }

      if (this.selectedColumns.ContainsKey(alias + "." + column))
      {
        ItemList<string> targets = this.selectedColumns.w(alias + "." + column);
        for (int i = 0; i < targets.cc(); i = i + 1)
        {
          if (currentRow.PS())
          {
            if ((isJoinMatch == false) && (StringUtil.Ot(sourceColumn) == false) && this.rowProperties.ContainsKey(sourceColumn))
            {
              if (forceValue == true)
              {
                currentRow.qB(targets.qP(i), value);
              }
              else
              {
                this.rowProperties.J(targets.qP(i).ToLower(), this.rowProperties.C(sourceColumn));
              }
            }
            else
            {
              currentRow.qB(targets.qP(i), value);
            }
          }
          else
          {
            currentRow.qB(StringUtil.Og(targets.qP(i)), value);
          }
        }
      }
      else if (selectAllColumns)
      {
        if (currentRow.PS())
        {
          if ((isJoinMatch == false) && (StringUtil.Ot(sourceColumn) == false) && this.rowProperties.ContainsKey(sourceColumn))
          {
            if (forceValue == true)
            {
              currentRow.qB((prefix + column).ToLower(), value);
            }
            else
            {
              this.rowProperties.J((prefix + column).ToLower(), this.rowProperties.C(sourceColumn));
            }
          }
          else
          {
            currentRow.qB(prefix + column, value);
          }
        }
        else
        {
          currentRow.qB(StringUtil.Og(prefix + column), value);
        }
      }
      else if (forceValue == true)
      {
        currentRow.qB(StringUtil.Og(prefix + column), value);
      }
    }

    /// <summary>
    /// Only columns flagged "other:iscustom" are mapped. A field is stored under its lower-cased
    /// script id, original script id and internal id, so WriteCustomFields can find it by whichever
    /// id the server returns.
    /// </summary>
    private void MapCustomFields(ColumnDefinition2[] columns, LookupTable<string, FieldInfo2> map)
    {
      foreach (ColumnDefinition2 column in columns)
      {
        if (StringUtil.yV(column.go("other:iscustom"), false) == false)
        {
          continue;
        }

        string scriptId = StringUtil.yh(column.go("other:scriptid"), "").ToLower();
        string origScriptId = StringUtil.yh(column.go("other:origscriptid"), "").ToLower();
        // A column is skipped only when both its script id and its original script id fail
        // StringUtil.Ot or are already mapped, so the first column keeps a shared id.
        if ((StringUtil.Ot(scriptId) || map.ContainsKey(scriptId)) && (StringUtil.Ot(origScriptId) || map.ContainsKey(origScriptId)))
        {
          continue;
        }

        FieldInfo2 field = new FieldInfo2();
        field.Label = column.M();
        // When the internal column name contains '.', the label is cut at its last '_'.
        if (column.go("other:internalcolumnname").IndexOf('.') > -1 && field.Label.IndexOf('_') > -1)
        {
          string label = field.Label;
          field.Label = TextSlicer.l(label, 0, label.LastIndexOf('_'));
        }

        field.Name = StringUtil.yh(column.go("other:internaltype"), "");
        field.Position = column.s();
        map.J(StringUtil.yh(column.go("other:scriptid"), "").ToLower(), field);
        if (!StringUtil.Ot(column.go("other:origscriptid")))
        {
          map.J(StringUtil.yh(column.go("other:origscriptid"), "").ToLower(), field);
        }

        if (!StringUtil.Ot(column.go("other:internalid")))
        {
          map.J(StringUtil.yh(column.go("other:internalid"), "").ToLower(), field);
        }
      }
    }

    private void MapSearchFields(ColumnDefinition2[] columns, LookupTable<string, FieldInfo2> map)
    {
      foreach (ColumnDefinition2 column in columns)
      {
        string internalName = column.go("other:internalcolumnname");
        if (!StringUtil.Ot(internalName))
        {
          // Commas and dots become underscores so the key lines up with the flattened names of the
          // result row columns.
          internalName = internalName.ToLower().Replace(',', '_').Replace('.', '_');
        }

        string searchColumn = StringUtil.yh(column.go("other:searchcolumn"), "");
        bool isCustom = StringUtil.yV(column.go("other:iscustom"), false);
        string baseName = internalName;
        string suffix = "";
        if (!StringUtil.Ot(internalName) && internalName.IndexOf('_') > 0 && internalName.IndexOf('_') < internalName.Length - 1)
        {
          suffix = TextSlicer.cD(internalName, internalName.IndexOf('_') + 1);
        }

        // A column whose flattened internal name differs from its lower-cased name is mapped under
        // that internal name. Otherwise, a non-custom column with a search column is mapped under
        // searchColumn + "_searchvalue", plus "_" and the suffix when the suffix matches
        // "internalid".
        if (!StringUtil.Ot(internalName) && (internalName.Equals(column.M().ToLower()) == false))
        {
          FieldInfo2 field = new FieldInfo2();
          field.Label = column.M();
          field.Name = StringUtil.yh(column.go("other:internaltype"), "");
          field.Position = column.s();
          map.J(internalName, field);
        }
        else
        {
          if (isCustom || StringUtil.Ot(searchColumn) || TextSlicer.cm(baseName, searchColumn) || !TextSlicer.cm(suffix, "internalid") && !suffix.Equals(""))
          {
            continue;
          }

          FieldInfo2 field = new FieldInfo2();
          field.Label = column.M();
          field.Name = StringUtil.yh(column.go("other:internaltype"), "");
          field.Position = column.s();
          map.J(searchColumn + "_searchvalue" + (suffix.Equals("") ? "" : "_" + suffix), field);
        }
      }
    }

    /// <summary>
    /// Collects the non-custom columns with position code 5, the same code WriteMappedFields
    /// formats as date only. Custom columns are left out because WriteCustomFields converts their
    /// values itself.
    /// </summary>
    private static ItemList<FieldInfo2> GetDateColumns(ColumnDefinition2[] columns)
    {
      ItemList<FieldInfo2> dates = new ItemList<FieldInfo2>();
      foreach (ColumnDefinition2 column in columns)
      {
        FieldInfo2 field = new FieldInfo2();
        bool isCustom = StringUtil.yV(column.go("other:iscustom"), false);
        int position = column.s();
        if (position == 5 && !isCustom)
        {
          field.Label = column.M();
          field.Name = StringUtil.yh(column.go("other:internaltype"), "");
          field.Position = position;
          dates.Add(field);
        }
      }

      ItemList<FieldInfo2> result = dates;
      return result;
    }

    /// <summary>
    /// Builds a comma-separated list of the internal names of aggregate columns, with their own
    /// commas replaced, so "itemList,item" contributes "itemList_item". With a list and custom
    /// field columns included, three-part names starting with the list and ending in
    /// "customFieldList" are left out.
    /// </summary>
    private static string GetAggregateListNames(string list, bool includeCustomFieldColumns, ColumnDefinition2[] columns)
    {
      string names = "";
      foreach (ColumnDefinition2 column in columns)
      {
        if ("aggregate".Equals(column.go("other:internaltype")))
        {
          string internalName = StringUtil.yh(column.go("other:internalcolumnname"), "");
          if (StringUtil.Ot(list) == false && includeCustomFieldColumns == true && internalName.StartsWith(list) && internalName.EndsWith("customFieldList") &&
            StringUtil.fV(internalName, ',').Length == 3)
          {
            continue;
          }

          if (names.Length > 0)
          {
            names += ",";
          }

          names += internalName.Replace(",", "_");
        }
      }

      string result = names;
      return result;
    }

    /// <summary>
    /// Id is the join table's name and becomes the column prefix in WriteRowFields. Description is
    /// the alias that keys the field maps. Kind prefixes the row's columns. Prefix and Path hold
    /// the search name and search type that decide whether the join applies to a row. Title has one
    /// trailing '_' removed.
    /// </summary>
    private RecordTypeInfo CreateJoinInfo(ConfigSource context, string alias, string kind)
    {
      string tableName = Query.K().gm(alias).O();
      RecordMetadata metadata = TypeMapper.h((Connection)context.nB("connection"), null, null, tableName, true, true);
      RecordTypeInfo info = new RecordTypeInfo();
      info.Id = metadata.J();
      info.Title = StringUtil.Og(metadata.J());
      string title = info.Title;
      if (info.Title.LastIndexOf('_') == info.Title.Length - 1)
      {
        info.Title = TextSlicer.l(title, 0, info.Title.Length - 1);
      }

      info.Kind = kind;
      info.Prefix = StringUtil.yh(metadata.go("other:searchname"), "");
      info.Path = StringUtil.yh(metadata.go("other:searchtype"), "");
      info.Description = alias;
      RecordTypeInfo result = info;
      return result;
    }

    /// <summary>
    /// Buffered mode creates the row with Pq and direct mode with Pj. rowProperties is taken from
    /// the search row so SetColumnValue can copy entries instead of raw values.
    /// </summary>
    private void StartRow(SearchRow row)
    {
      if (batchMode != 0)
      {
        currentRow = base.Context.Pq();
      }
      else
      {
        currentRow = base.Context.Pj();
      }

      currentRow.Fq(true);
      currentRow.Fc(row.Pn());
      currentRow.Fg(row.PF());
      this.rowProperties = (ConnectionStringDictionary)row.Pn();
    }

    /// <summary>
    /// In mode 0 the row goes out at once through base.Context.Pc(). Otherwise it is kept for
    /// GetSearchSuffix. rowWritten drives the repeat check in WriteChildListRows.
    /// </summary>
    private void FinishRow()
    {
      rowWritten = true;
      if (batchMode == 0)
      {
        base.Context.Pc();
      }
      else
      {
        bufferedRows.Add(currentRow);
      }
    }

    /// <summary>
    /// Returns the field's own list, so later buffered rows are added to the same list.
    /// </summary>
    public ItemList<SearchRow> GetSearchSuffix()
    {
      ItemList<SearchRow> rows = bufferedRows;
      return rows;
    }

    /// <summary>
    /// seenColumns persists across calls. Example: rows with columns [a,b], then [a,b,c], then
    /// [a,b,c,d]. The second row is the first to be filtered, against an empty list, so it keeps a,
    /// b and c; the third keeps only d.
    /// </summary>
    private string[] FilterNewColumns(string[] columns)
    {
      ItemList<string> newColumns = new ItemList<string>();
      foreach (string column in columns)
      {
        if (seenColumns.Contains(column))
        {
          continue;
        }

        seenColumns.Add(column);
        newColumns.Add(column);
      }

      string[] result = new string[newColumns.cc()];
      for (int i = 0; i < newColumns.cc(); i = i + 1)
      {
        result[i] = newColumns.qP(i);
      }

      string[] filtered = result;
      return filtered;
    }

    /// <summary>
    /// hasReadRows and previousColumnCount are updated only after writing, so the writers compare
    /// the current row against the previous one. In count-only mode, only the first row produces
    /// output.
    /// </summary>
    public void ReadResults(SearchRow row)
    {
      TrackPaging(row);
      lastRow = row;
      this.StartRow(row);
      if (countMode.Equals("CountOnly"))
      {
        if (!hasReadRows)
        {
          TypeMapper.y(countColumns, row.Fa("totalrecords"), currentRow);
          FinishRow();
        }
      }
      else if (isCustomTable && ("GetList".Equals(tableMetadata.go("other:searchname"))))
      {
        WriteCustomValueRow(tableAlias, row);
      }
      else if (joinDefinitions.Length > 0)
      {
        WriteJoinRow(joinTables, this.tableName, tableAlias, row);
      }
      else if (StringUtil.Ot(listName))
      {
        WriteRow(this.tableName, tableAlias, row);
      }
      else
      {
        this.WriteChildListRows(listName, this.tableName, tableAlias, row);
      }

      hasReadRows = true;
      previousColumnCount = row.Pn().Count;
    }

    /// <summary>
    /// Holds the builder and the derived metadata that are shared through the state store under
    /// "selectitem".
    /// </summary>
    private MetadataCache metadataCache = null;
    /// <summary>
    /// Lower-cased alias to a map from a lower-cased custom field id (script id, original script id
    /// or internal id) to its output field.
    /// </summary>
    private LookupTable<string, LookupTable<string, FieldInfo2>> customFieldMaps = new LookupTable<string, LookupTable<string, FieldInfo2>>();
    /// <summary>
    /// Lower-cased alias to a map from a flattened source column key to its output field, read and
    /// pruned by WriteMappedFields.
    /// </summary>
    private LookupTable<string, LookupTable<string, FieldInfo2>> fieldMaps = new LookupTable<string, LookupTable<string, FieldInfo2>>();
    /// <summary>
    /// "alias.column" keys, in lower case, to the output names the builder selected for them.
    /// </summary>
    private LookupTable<string, ItemList<string>> selectedColumns = new LookupTable<string, ItemList<string>>();
    private ItemList<FieldInfo2> dateColumns = new ItemList<FieldInfo2>();
    private ItemList<SearchRow> bufferedRows = new ItemList<SearchRow>();
    private ItemList<string> countColumns = new ItemList<string>();
    /// <summary>
    /// Column names already handed out by FilterNewColumns, kept across rows.
    /// </summary>
    private ItemList<string> seenColumns = new ItemList<string>();
    private ItemList<RecordTypeInfo> joinTables = null;
    private SearchRow currentRow = null;
    private SearchRow lastRow = null;
    private RecordMetadata tableMetadata = null;
    /// <summary>
    /// Empty unless the query has joins; ReadResults checks its length to choose the join writer.
    /// </summary>
    private string[] joinDefinitions = null;
    private ConnectionStringDictionary rowProperties = null;
    private PageProvider pageProvider = null;
    private MetadataOptions pageState = null;
    private string nsVersion = "";
    private string countMode = "";
    private string timezoneOffset = "";
    private string tableAlias = null;
    private string tableName = null;
    private string listName = null;
    /// <summary>
    /// 0 writes rows straight through the context; any other value buffers them.
    /// </summary>
    private int batchMode = 0;
    private int schemaYear = 2013;
    /// <summary>
    /// Column count of the previous row; a larger count makes the repeat checks write columns
    /// again.
    /// </summary>
    private int previousColumnCount = 0;
    private bool selectAllColumns = false;
    private bool hasReadRows = false;
    private bool isCustomTable = false;
    private bool rowWritten = false;
    /// <summary>
    /// Next listid for the current parent record, reset to 1 when lastInternalId changes.
    /// </summary>
    private int listIndex = 1;
    private string lastInternalId = "";
  }
}
