using System;
using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class FinderQueryHandler : GeneratorBase, IItemHandler {
  private IQueryResult m_oTableDb;
  private IPageProvider m_oPageProvider;
  private IRestRequest m_oProtocolBookmark;
  private QueryBuilder m_oRequest;
  private string m_sRequestedLimit;
  /// <summary>
  /// Despite the m_s prefix this is an int, the page size used for every limit and offset step.
  /// </summary>
  private int m_sPageSize;
  private int m_iOverallLimit;
  private int m_iSliceOffset;
  private IBindingSet m_oColumns;
  private bool s_bIsFinders;
  private bool m_bUseSerialPagination;
  private string[] m_arrPrefix;

  /// <summary>Execute the http request.</summary>
  /// <param name="p_oStatement">Contains query information.</param>
  /// <param name="p_oResponse">Contains headers, status, and other response info.</param>
  /// <param name="p_oConnection">Current connection.</param>
  public virtual void Execute(IRequestContext p_oStatement, IRequestTarget p_oResponse, RequestContext p_oConnection) {
    IRowSource oEventArgs = p_oConnection.GetRequest();
    string sExistingTableName = p_oResponse.t().F();
    Boolean bIncludeCustomObjects = p_oStatement.bz("includeCustomObjects", false);
    Boolean bIncludeCustomChildObjects = p_oStatement.bz("includeCustomChildObjects", false);
    m_oPageProvider = (IPageProvider)oEventArgs.Hp("PageProvider");
    s_bIsFinders = StringHelper.si(sExistingTableName, "finders");
    string sExistingSchemaName = StringHelper.sN(p_oResponse.Q().dr().h(),p_oStatement.Mk());
    m_oTableDb = QueryFactory.g(p_oStatement, p_oStatement.Ez(), sExistingSchemaName, sExistingTableName, true, true);
    m_oColumns = QueryFactory.W(oEventArgs, p_oStatement.Ez(), sExistingSchemaName, sExistingTableName);
    m_sRequestedLimit = oEventArgs.Hu("rows@next");
    m_sPageSize = StringHelper.sG(p_oStatement.MM("pagesize"), RestDataService.PageSize);
    // A query is any table that carries a parent table annotation; only queries get key-column
    // filters and the nested items paths.
    m_bIsQuery = !StringHelper.Uh(m_oTableDb.yd(RestDataService.ParentTableAnnotation));
    m_bUseSerialPagination = StringHelper.sV(m_oTableDb.yd(RestDataService.UseSerialPaginationAnnotation), false);
    string sEndpoint = m_oTableDb.yd(RestDataService.RelativeXPathAnnotation);
    // Child API name split on dots, one entry per nesting level; AddAttributeFilter,
    // GetFillerRowWithIndexes and CollectRows all index it by level.
    m_arrPrefix = StringHelper.ye(m_oTableDb.yd(RestDataService.ChildApiNameAnnotation), ".");
    m_oRequest = RestDataService.CreateRestDataSource(p_oResponse.t(), m_oColumns, m_oTableDb, p_oResponse.J());
    if (m_bIsQuery) {
      AppendQConditions();
      sEndpoint = AddAttributeFilter(sEndpoint);
    }
    IHttpUrl oSliceRequest = null;
    m_oProtocolBookmark = (IRestRequest)p_oResponse.t();
    try {
      // A configured overall limit of 0 means none; any failure reading it is reported as a
      // configuration error with status 500.
      m_iOverallLimit = (m_oProtocolBookmark.g() == null) ? 0 : m_oProtocolBookmark.g().dN().S(0);
    } catch (System.Exception e) {
      throw new ConfigurationException("500", StringHelper.As(e));
    }
    if (0 < m_iOverallLimit) {
      m_oRequest.AddParameter("limit", "" + m_iOverallLimit);
    }
    string sFilterColumn = QueryFactory.W((YQX)(p_oResponse.t().dl()), "finder");
    if (!(StringHelper.Uh(sFilterColumn))) {
      m_oRequest.SetFinderName(sFilterColumn);
    }
    // The request must be composed here before the finder parameters can be read back from it.
    m_oRequest.F();
    if (s_bIsFinders) {
      ColumnMap oParams = ((IRowCollection)m_oRequest).Y();
      if (oParams.ContainsKey("viewname")) {
        // Finders views must name a view; its metadata supplies the parent table, or else the
        // actual table name, and that value is used for both the endpoint and the viewname
        // parameter.
        ColumnInfo oFinder = (ColumnInfo)oParams.U("viewname");
        IQueryResult oMetadata = QueryFactory.g(p_oStatement, p_oStatement.Ez(), sExistingSchemaName, oFinder.D(), true, true);
        string sDefaultSortFields = StringHelper.sN(oMetadata.yd(RestDataService.ParentTableAnnotation), "");
        if (!(StringHelper.Uh(sDefaultSortFields))) {
          sEndpoint = StringHelper.yZ(sEndpoint, new string[] { sDefaultSortFields });
          m_oRequest.AddParameter("viewname", sDefaultSortFields);
        } else {
          sEndpoint = StringHelper.yZ(sEndpoint, new string[] { oMetadata.yd(RestDataService.ActualTableNameAnnotation) });
          m_oRequest.AddParameter("viewname", oMetadata.yd(RestDataService.ActualTableNameAnnotation));
        }
        // Compose again so the replaced viewname parameter goes into the url.
        m_oRequest.ComposeRequest();
      } else {
        throw new ConfigurationException("500", "Column ViewName is required for Finders view.");
      }
    }

    // Add a "key is not null" condition so rows without a key value are not fetched, unless the
    // filter already names the key or the key is the deepest level name.
    if (m_bIsQuery && !m_bNoSliceColumn && !m_oRequest.HasNullFinder()) {
      ColumnMap oParams = ((IRowCollection)m_oRequest).Y();
      string sQColumnName = m_oColumns.K(m_sLayerName).yd(RestDataService.FilterNameAnnotation);
      StringBuilderWrapper oFilter = m_oRequest.GetWhereBuilder();
      if (StringHelper.sV(m_oColumns.K(m_sLayerName).yd(RestDataService.FilterableAnnotation), false)) {
        if (oParams.ContainsKey("q")) {
          if (!StringHelper.bJ(oFilter.ToString(), sQColumnName, true) && !StringHelper.bJ(sQColumnName, m_arrPrefix[m_arrPrefix.Length - 1], true)) {
            oFilter.sT(" and ").sT(sQColumnName).sT(" is not null");
            m_oRequest.SetWhereBuilder(oFilter);
          }
        } else {
          m_oRequest.AddParameter("q", sQColumnName + " is not null");
        }
      }
    }

    // Link-driven paging is used only when no limit, finder parameter, total count or null finder
    // applies and the view is neither finders nor serial.
    if ((m_iOverallLimit == 0 && !m_oRequest.HasFinderParam() && !m_oRequest.WantsTotalResults() && !m_oRequest.HasNullFinder()) && ((!s_bIsFinders) && (!m_bUseSerialPagination))) {
      ProcessDSTLinksInQuery();
    }

    // Serial pagination asks for one page at the requested offset; rows@next holds a plain offset
    // here, and -1 is used when it is not a number.
    if (m_oRequest.HasNullFinder() || (m_bUseSerialPagination && !m_oRequest.HasFinderParam())) {
      ((IPagingProvider)m_oPageProvider).R(true);
      if (!(StringHelper.Uh(m_sRequestedLimit))) {
        m_iSliceOffset = StringHelper.sG(m_sRequestedLimit, -1);
      }
      m_oRequest.AddParameter("limit", "" + m_sPageSize);
      m_oRequest.AddParameter("offset", "" + m_iSliceOffset);
      m_oRequest.ComposeRequest();
    }

    if (bIncludeCustomChildObjects || (bIncludeCustomObjects && StringHelper.bH(sExistingTableName, "_c", false))) {
      // Custom objects are requested with the last flag set to false, others with it set to true.
      oSliceRequest = RestDataService.CreateRestClient(p_oStatement, StringHelper.bg(m_oRequest.L(), "+", "%20"), false);
    } else {
      oSliceRequest = RestDataService.CreateRestClient(p_oStatement, StringHelper.bg(m_oRequest.L(), "+", "%20"), true);
    }
    // A total count request reads only the totalResults value, so no item path is used.
    if (m_oRequest.WantsTotalResults()) {
      sEndpoint = "";
    }
    HttpRequestSender oConn = new HttpRequestSender(oSliceRequest, RestDataService.CreateSqlQueryWithFilter(oEventArgs, this, sEndpoint, false, GetFillerRowWithIndexes()));
    oConn.SetListener(new ErrorHandler());
    if (m_bExecuteRequest) {
      oConn.Get();
    }
    // Follow-up requests run only after the main response, because CollectRows queues them while
    // reading it.
    if(m_rowsNeedingLookup.qX() > 0) {
      NavigateSecondaryMarker(p_oStatement, oEventArgs, sEndpoint);
    }

    if(m_rowHeaders != null) {
      QueryFactory.L(m_rowHeaders, m_oColumns, "other:internalname", false);
      if (m_bIsQuery) {
        string[] arrUnusedHeaders = StringHelper.RG(m_rowHeaders);

        // Headers like "items.x" whose last part is a known column are copied under that column
        // name, so nested values also map to top-level columns.
        foreach (string key in arrUnusedHeaders)
        {
          if (StringHelper.bJ(key, "items.", false))
          {
            string[] keyParts = StringHelper.ye(key, ".");
            string TopLevelItemName = keyParts[keyParts.Length - 1];
            if (m_oColumns.A(TopLevelItemName) && m_oColumns.FV(TopLevelItemName))
            {
              m_rowHeaders.I(StringHelper.RW(TopLevelItemName), m_rowHeaders.U(key));
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Prepends the item path of each level of the child api name to the endpoint.
  /// </summary>
  private string AddAttributeFilter(string sEndpoint)
  {
    string sJsonLavel = "json/items/";
    if (m_arrPrefix.Length == 3)
    {
        string sNestedLevels = sJsonLavel + m_arrPrefix[1] + "/items/" + m_arrPrefix[2] + "/items/;";
        sEndpoint = sNestedLevels + sEndpoint;
    }
    foreach (string sLevelName in m_arrPrefix)
    {
        string sLevel = sJsonLavel + sLevelName + "/items/;";
        if (!StringHelper.bJ(sEndpoint, sLevel, false))
        {
            sEndpoint = sLevel + sEndpoint;
        }
    }
    return sEndpoint;
  }

  /// <summary>The links brought back from a 'list' request are useless (usually). So, we loop
  /// through each Marker requested and do a 'get' on the ones where we need to lookup the rowids.</summary>
  private void NavigateSecondaryMarker(IRequestContext p_oStatement, IRowSource oEventArgs, string sMarker) {
    m_bIsNavigatingSecondaryMarkers = true;
    while (0 < m_rowsNeedingLookup.qX()) {
      m_oMarkersToAppend = m_rowsNeedingLookup.lH(0).R();

      ((IRowCollection)m_oRequest).Y().Clear();

      m_oRequest.AddParameter("offset", StringHelper.Ul(m_rowsNeedingLookup.lH(0).P()));
      m_oRequest.AddParameter("limit", StringHelper.Ul(m_sPageSize));

      m_sExpand = m_rowsNeedingLookup.lH(0).m();
      m_iSkippedLevels = m_rowsNeedingLookup.lH(0).W();

      if (!StringHelper.Uh(m_sExpand)) {
        m_oRequest.AddParameter("expand", StringHelper.UA(m_rowsNeedingLookup.lH(0).m()));
      }

      string sEndpoint = IRowCollection.h(((IRowCollection)m_oRequest).Y(), new string[] { m_rowsNeedingLookup.lH(0).L() }, false, true);
      m_oRequest.x(sEndpoint);
      IHttpUrl oSliceRequest = RestDataService.CreateRestClient(p_oStatement, StringHelper.bg(m_oRequest.L(), "+", "%20"), false);
      HttpRequestSender oConn = new HttpRequestSender(oSliceRequest, RestDataService.CreateSqlQueryWithFilter(oEventArgs, this, sMarker, false, GetFillerRowWithIndexes()));
      oConn.SetListener(new ErrorHandler());
      oConn.Get();
      // Remove the entry only after its request is done, since CollectRows reads the expand and
      // skipped levels from the current state during the request.
      m_rowsNeedingLookup.L(0);
      m_sExpand = "";
    }
    m_bIsNavigatingSecondaryMarkers = false;
  }

  /// <summary>Finds the first key column that is not a foreign key and remembers its internal name and column name.
  /// If there is none, the query has no slice column.</summary>
  private void AppendQConditions() {
    IBindingColumn[] arrColDefs = m_oColumns.m();
    foreach (IBindingColumn oCol in arrColDefs) {
      if (oCol.By() && !StringHelper.sV(oCol.yd(RestDataService.IsForeignKeyAnnotation), false)) {
        m_sSliceColumn = oCol.yd("other:internalname");
        m_sLayerName = oCol.U();
        return;
      }
    }
    m_bNoSliceColumn = true;
  }

  /// <summary>If this is a query response, we override the orginal requested m_sRequestedLimit with a limit of the m_sPageSize. This triggers
  /// paging in ProtocolBookmark, so we need to re-write the link source so the paging starts at the proper place.</summary>
  private void ProcessDSTLinksInQuery() {
    // With no rows@next the request is not sent; the page provider gets the page size and offset
    // and is given a non-empty next marker so it asks again with one.
    if (StringHelper.Uh(m_sRequestedLimit)) {
      ((IPagingProvider)m_oPageProvider).L(m_sPageSize);
      ((IPagingProvider)m_oPageProvider).P(m_iSliceOffset);
      m_oPageProvider.ba("foo");
      m_bExecuteRequest = false;
    } else {
      int[] ao = new int[1];
      // The marker is parsed into the offset, with the page size returned through ao[0].
      m_iSliceOffset = IPagingProvider.P(m_sRequestedLimit, ao);
      m_oRequest.AddParameter("offset", StringHelper.Ul(m_iSliceOffset));
      m_oRequest.AddParameter("limit", StringHelper.Ul(ao[0]));
      m_oRequest.ComposeRequest();
    }
  }

  /// <summary>Gets the value of for the property name passed in.</summary>
  /// <param name="p_sColName">Property name</param>
  private string ColumnValue(string p_sColName) {
    foreach (IBindingColumn oCol in m_oColumns.m()) {
      if (StringHelper.si(oCol.yd("other:internalname"), p_sColName)) {
        return oCol.U();
      }
    }
    return null;
  }

  /// <summary>This is called after the http response is fully received. We extract
  /// the data from the response and make a call to execute the fragment. If it is
  /// for the data in the json/items object, the call is to do_row.</summary>
  /// <param name="p_oEventArgs">Wrapper for the Response object.</param>
  public void CollectRows(IRowSource p_oEventArgs) {
    IRowResult oConnection = p_oEventArgs.fG();
    // During follow-ups, columns missing from keyIndexMap get new cells after the highest index,
    // so markers and child values have a place; example: highest 7 gives new cells 8, 9 and so on.
    if (m_bIsNavigatingSecondaryMarkers && !m_bIsIndex) {
      int lastCellPosition = GetCellsWithIndex();
      IBindingColumn[] columns = m_oColumns.m();
      foreach (IBindingColumn column in columns) {
        string internalName = column.yd("other:internalname");
        if (!keyIndexMap.ContainsKey(internalName)) {
          keyIndexMap.C(internalName, ++lastCellPosition);
        }
      }
      m_bIsIndex = true;
    }
    bool bValidateSchema = true;
    IRowResult poCellBuilder = YHv.g();
    poCellBuilder.sr(true);
    if (m_bIsNavigatingSecondaryMarkers) { //This will be set only when we are navigating secondary marker urls
      // A full page means more child rows may follow, so the same href is queued at offset plus
      // page size; example: offset 0 and page 25 queue offset 25.
      if (StringHelper.sG(oConnection.sb("rowcount"), -1) >= m_sPageSize) {
        string sHRefToAppend = oConnection.sb("href");
        int offSet = StringHelper.sG(oConnection.sb("offset"), 0) + m_sPageSize;
        if (!(StringHelper.Uh(sHRefToAppend))) {
          ChildRequest oTemplateRow = new ChildRequest(sHRefToAppend, offSet, m_oMarkersToAppend, m_sExpand, m_iSkippedLevels);
          // An href is queued again only at a higher offset than before, which stops the same page
          // from being fetched twice.
          if (!m_oQueuedHrefOffsets.ContainsKey(sHRefToAppend) || offSet > m_oQueuedHrefOffsets.K(sHRefToAppend)) {
            m_oQueuedHrefOffsets.C(sHRefToAppend, offSet);
            m_rowsNeedingLookup.Add(oTemplateRow);
          }
        }
      }

      ProcessMemberRow(oConnection, poCellBuilder);
      // True means every cell of the built row is null; only otherwise does the built row replace
      // the response row.
      bValidateSchema = ValidateSchema((IRowValues)poCellBuilder.fi());

      if (m_oMarkersToAppend != null) {
        ColumnEnumerator oMarkerEnum = nMj.oi<string, string>(m_oMarkersToAppend);
        while (oMarkerEnum.Tk()) {
          string sSecondaryMarkerCol = (string)oMarkerEnum.fz();
          if (!StringHelper.Uh(m_oMarkersToAppend.K(sSecondaryMarkerCol))) {
            int iCellIndex = keyIndexMap.K(sSecondaryMarkerCol);
            ((IRowValues)poCellBuilder.fi()).P(iCellIndex, m_oMarkersToAppend.K(sSecondaryMarkerCol));
            ((ColumnMap)poCellBuilder.fN()).I(ColumnValue(sSecondaryMarkerCol), iCellIndex);
          }
        }
      }
    }

    // The next marker is given only once, on the first full page whose hasMore is true.
    if(!m_bIsDataFlaggedReceived && (StringHelper.sG(oConnection.sb("rowcount"), 0) == m_sPageSize && StringHelper.sV(oConnection.sb("hasMore"), false))) {
      m_bIsDataFlaggedReceived = true;
      m_oPageProvider.ba(StringHelper.Ul(m_iSliceOffset + m_sPageSize));
    }

    if (m_arrPrefix != null) {
      int iCellIndexer = 0;
      while (iCellIndexer < m_arrPrefix.Length) {
        // A child level with a full page gets its own follow-up; with several links the "self"
        // link is used.
        if (StringHelper.sG(oConnection.sb("childCount" + iCellIndexer), -1) >= m_sPageSize) {
          string sHRefToAppend = null;
          int iHrefCount = oConnection.sG("childHref" + iCellIndexer);
          if (iHrefCount > 1) {
            for (int iHrefIndexer = 0; iHrefIndexer < iHrefCount; iHrefIndexer++) {
              string sRelType = oConnection.lT("childRel" + iCellIndexer, iHrefIndexer);
              if (StringHelper.si(sRelType, "self")) {
                sHRefToAppend = oConnection.lT("childHref" + iCellIndexer, iHrefIndexer);
                break;
              }
            }
          } else {
            sHRefToAppend = oConnection.sb("childHref" + iCellIndexer);
          }
          int iCurrentLevel = iCellIndexer;
          string sChildPrefix = "";
          StringBuilderWrapper poHrefEndPoint = new StringBuilderWrapper();
          // The expand string names the levels below this one; example: prefix {a, b, c} at level
          // 0 gives "b.c".
          while (iCurrentLevel < m_arrPrefix.Length - 1) {
            poHrefEndPoint.sT("." + m_arrPrefix[++iCurrentLevel]);
          }
          if (!StringHelper.Uh(poHrefEndPoint.ToString())) {
            sChildPrefix = global::StringHelper.W(poHrefEndPoint, 1);
          }
          int SkippedLevels = iCellIndexer + 1;
          int offSet = StringHelper.sG(oConnection.sb("childOffset" + iCellIndexer), 0) + m_sPageSize;
          if (!(StringHelper.Uh(sHRefToAppend))) {
            if (!m_oQueuedHrefOffsets.ContainsKey(sHRefToAppend) || (m_oQueuedHrefOffsets.ContainsKey(sHRefToAppend) && m_oQueuedHrefOffsets.K(sHRefToAppend) != offSet)) {
              KeyValueMap<string, string> oMarkersToLookFor = new KeyValueMap<string, string>();
              int levelsAdded = 1;
              int allowedLevelNumberToMatch1BasedIndex = SkippedLevels;
              // With unique ids, twice as many foreign keys are kept, as each level seems to use
              // two; later foreign keys are left null.
              if (!StringHelper.Uh(m_oTableDb.yd("other:uniqueids"))) { allowedLevelNumberToMatch1BasedIndex = (SkippedLevels * 2); }
              IBindingColumn[] arrColDefs = m_oColumns.m();
              foreach (IBindingColumn oCol in arrColDefs) {
                if (StringHelper.sV(oCol.yd("other:isforeignkey"), false)) {
                  if (levelsAdded <= allowedLevelNumberToMatch1BasedIndex) {
                    oMarkersToLookFor.C(oCol.yd("other:internalname"), oConnection.sb(oCol.yd("other:internalname")));
                  } else {
                    oMarkersToLookFor.C(oCol.yd("other:internalname"), null);
                  }
                  levelsAdded++;
                }
              }
              ChildRequest oTemplateRow = new ChildRequest(sHRefToAppend, offSet, oMarkersToLookFor, sChildPrefix, SkippedLevels);
              if (!m_oQueuedHrefOffsets.ContainsKey(sHRefToAppend) || offSet > m_oQueuedHrefOffsets.K(sHRefToAppend)) {
                m_oQueuedHrefOffsets.C(sHRefToAppend, offSet);
                m_rowsNeedingLookup.Add(oTemplateRow);
              }
            }
          }
        }
        iCellIndexer++;
      }
    }

    //Secondary marker logic ends

    if (m_rowHeaders == null) {
      m_rowHeaders = (ColumnMap)oConnection.fN();
      QueryFactory.t(m_rowHeaders, m_oColumns, (ServiceContext)m_oProtocolBookmark, m_oIndexColumns, RestDataService.MirrorAnnotation);
      ColumnEnumerator oHeaderEnum = nMj.oy(m_rowHeaders);
      while (oHeaderEnum.Tk()) {
        string sHeaderKey = (string)oHeaderEnum.fz();
        keyIndexMap.C(sHeaderKey, (int)m_rowHeaders.U(sHeaderKey));
      }
      // Index lookup stays pending until the key column appears in the headers.
      m_bIsIndex = keyIndexMap.ContainsKey(m_sSliceColumn);
    }

    if (!m_bIsIndex && oConnection.fN().ContainsKey(m_sSliceColumn)) {
      ColumnMap oRowMetadata = (ColumnMap)oConnection.fN();
      IBindingColumn[] arrColDefs = m_oColumns.m();
      foreach (IBindingColumn oCol in arrColDefs) {
        string internalName = oCol.yd("other:internalname");
        if (oRowMetadata.ContainsKey(internalName)) {
          keyIndexMap.C(internalName, (int)oRowMetadata.U(internalName));
        }
      }
      m_bIsIndex = true;
    }

    // Rows are emitted unless the count is 0 and hasMore is false.
    if (StringHelper.sG(oConnection.sb("rowcount"), -1) != 0 || StringHelper.sV(oConnection.sb("hasMore"), false)) {
      if (s_bIsFinders) {
        if (!StringHelper.Uh(oConnection.sb("format"))) {
          oConnection.lp("type", oConnection.sb("format"));
        }
      }

      if (m_bIsNavigatingSecondaryMarkers) {
        if (!m_bIsIndex) {
          return;
        }
        if (!m_bNoSliceColumn && StringHelper.Uh((string)((IRowValues)poCellBuilder.fi()).Y(keyIndexMap.K(m_sSliceColumn)))) {
          // never return a row that has no value in the key column.
          return;
        }
        if (m_bNoSliceColumn && StringHelper.si(oConnection.sb(AddArrayCounter()), "0")) {
          // never return a row whose level has no items.
          return;
        }
      } else if (m_bIsQuery) {
        if (!m_bNoSliceColumn && StringHelper.Uh(oConnection.sb(m_sSliceColumn))) {
          // never return a row that has no value in the key column.
          return;
        }
        string sChildCount = oConnection.sb("childCount" + (m_arrPrefix.Length - 1));
        if (m_bNoSliceColumn && (StringHelper.si(sChildCount, "0") || StringHelper.Uh(sChildCount))) {
          // never return a row whose deepest child level has no items.
          return;
        }
      }
      QueryFactory.x(m_rowHeaders, (IRowValues)oConnection.fi(), m_oIndexColumns);
      if (!bValidateSchema) {
        oConnection.sj(poCellBuilder.fN());
        oConnection.sl(poCellBuilder.fi());
      }
      p_oEventArgs.fX();
    }
  }

  /// <summary>Returns appropriate counter for secondary marker request when this is a query</summary>
  private string AddArrayCounter() {
    string sColumnCounter = null;
    int iIndexCounter = m_iPrefixLevels - m_iSkippedLevels + 1;
    switch (iIndexCounter)
    {
      case 1:
        sColumnCounter = "count";
        break;
      case 2:
        sColumnCounter = m_arrPrefix[m_arrPrefix.Length - 1] + ".count";
        break;
      case 3:
        sColumnCounter = "items." + m_arrPrefix[m_arrPrefix.Length - 1] + ".count";
        break;
    }

    return sColumnCounter;
  }

  /// <summary>Validates whether all the row records were null.</summary>
  private bool ValidateSchema(IRowValues p_oColValues) {
    bool allEmpty = true;
    foreach (object colVal in p_oColValues) {
      if (null != colVal) {
        allEmpty = false;
        break;
      }
    }
    return allEmpty;
  }

  /// <summary>Gets the highest cell index currently in use.</summary>
  private int GetCellsWithIndex() {
    int iMaxIndex = 0;
    ColumnEnumerator oColumnEnum = nMj.oi<string, int>(keyIndexMap);
    while (oColumnEnum.Tk()) {
      string sColumn = (string)oColumnEnum.fz();
      int iColIndex = keyIndexMap.K(sColumn);
      if (iColIndex > iMaxIndex) {
        iMaxIndex = iColIndex;
      }
    }

    return iMaxIndex;
  }

  private ColumnMap GetFillerRowWithIndexes() {
    ColumnMap oReturnRow = new ColumnMap();
    if (m_oRequest.WantsTotalResults()) {
      // When the service sends no count query, the totalResults value goes to "count".
      oReturnRow.I(@"/json/totalResults", StringHelper.Uh(m_oRequest.GetTotalCountQuery()) ? "count" : m_oRequest.GetTotalCountQuery());
    } else {
      if (m_bIsQuery) {
        StringBuilderWrapper poHrefEndPoint = new StringBuilderWrapper();
        m_iPrefixLevels = m_arrPrefix.Length;
        // Only up to three nesting levels are mapped; deeper prefixes get just the top-level
        // paging fields.
        if (m_arrPrefix.Length <= 3) {
          poHrefEndPoint.sT("/json/items/");
          for (int iLevelIndexer = 0; iLevelIndexer < m_arrPrefix.Length; iLevelIndexer++) {
            poHrefEndPoint.sT(m_arrPrefix[iLevelIndexer]);
            oReturnRow.I(poHrefEndPoint + "/hasMore", "childHasMore" + iLevelIndexer);
            oReturnRow.I(poHrefEndPoint + "/links/href", "childHref" + iLevelIndexer);
            oReturnRow.I(poHrefEndPoint + "/offset", "childOffset" + iLevelIndexer);
            oReturnRow.I(poHrefEndPoint + "/count", "childCount" + iLevelIndexer);
            oReturnRow.I(poHrefEndPoint + "/links/rel", "childRel" + iLevelIndexer);
            poHrefEndPoint.sT("/items/");
          }
          if (m_arrPrefix.Length == 3) {
            string[] arrIndexParent = StringHelper.ye(StringHelper.sN(m_oTableDb.yd(RestDataService.AggregateColumnsAnnotation), ""), ",");
            foreach(string sIndexParent in arrIndexParent)
            {
              oReturnRow.I(poHrefEndPoint + sIndexParent + "/items/", sIndexParent);
            }
          }
        }
      }

      oReturnRow.I(@"/json/count", "rowcount"); oReturnRow.I(@"/json/hasMore", "hasMore"); oReturnRow.I(@"/json/offset", "offset"); oReturnRow.I(@"/json/links/href", "href");
    }

    return oReturnRow;
  }

  /// <summary>Logic for adding member row based on lookups</summary>
  private void ProcessMemberRow(IRowResult oConnection, IRowResult poCellBuilder) {
    IRowValues oConnValues = (IRowValues)oConnection.fi();
    nRG<string> oCellList = new nRG<string>();
    int iMaxCell = -1;
    ColumnEnumerator oIndexEnum = nMj.oi<string, int>(keyIndexMap);
    while (oIndexEnum.Tk()) {
      string sIndexCol = (string)oIndexEnum.fz();
      int iCellIndex = keyIndexMap.K(sIndexCol);
      if (iCellIndex > iMaxCell) {
        iMaxCell = iCellIndex;
      }
    }
    oCellList.U(iMaxCell + 1);


    //Manipulating the input cells
    ColumnMap oHeaders = (ColumnMap)oConnection.fN();
    string[] arrQueryProps = global::StringHelper.D(m_oTableDb.yd("other:childapiname"), "\\.");

    IBindingColumn[] colNames = m_oColumns.m();
    foreach (IBindingColumn oCol in colNames) {
      // Foreign keys filled by markers are skipped, so the marker value is not overwritten by the
      // response.
      if (!StringHelper.sV(oCol.yd("other:isforeignkey"), false) || (StringHelper.sV(oCol.yd("other:isforeignkey"), false) && StringHelper.Uh(m_oMarkersToAppend.K(oCol.yd("other:internalname"))))) {
        string strItemValue = null;
        string internalColName = oCol.yd("other:internalname");
        string columnLevelString = oCol.yd(RestDataService.OccurrencesAnnotation);

        if (!(StringHelper.Uh(columnLevelString))) {
          ResultList<int> poArrayLevels = LevelsFromString(columnLevelString);
          int iParameterIndexer = GetKeyLevel(poArrayLevels);
          string sNewColName = PrefixImplantation(arrQueryProps, iParameterIndexer, internalColName);

          if (oHeaders.ContainsKey(sNewColName)) {
            strItemValue = (String)oConnValues.Y((int)oHeaders.U(sNewColName));
          }
        } else if (oHeaders.ContainsKey(internalColName)) {
          strItemValue = (String)oConnValues.Y((int)oHeaders.U(internalColName));
        }

        if (keyIndexMap.ContainsKey(internalColName)) {
          int iCellIndex = keyIndexMap.K(internalColName);
          oCellList.B(strItemValue, iCellIndex);
          ((ColumnMap)poCellBuilder.fN()).I(oCol.U(), iCellIndex);
        }
      }
    }
    //Manipulating the input cells ends.
    poCellBuilder.sl(oCellList);
  }

  /// <summary>Builds the column name that holds the value at the given nesting level.</summary>
  private string PrefixImplantation(string[] arrQueryProps, int iParameterIndexer, string internalColName) {
    string sNewColumnName = StringHelper.ye(internalColName, ".")[StringHelper.ye(internalColName, ".").Length - 1];
    switch (iParameterIndexer)
    {
      case 1:
        sNewColumnName = "items." + sNewColumnName;
        break;
      case 2:
        sNewColumnName = arrQueryProps[arrQueryProps.Length - 2] + ".items." + sNewColumnName;
        break;
      case 3:
        sNewColumnName = "items." + arrQueryProps[arrQueryProps.Length - 2] + ".items." + sNewColumnName;
        break;
    }
    return sNewColumnName;
  }

  /// <summary>Counts the levels that are at or below the number of skipped levels of the current request.</summary>
  private int GetKeyLevel(ResultList<int> poArrayLevels) {
    int iParameterIndexer = 0;
    ItemEnumerator<int> iLevelEnum = poArrayLevels.L();
    while (iLevelEnum.MoveNext()) {
      int iLevel = (int)iLevelEnum.Current;
      if (iLevel >= m_iSkippedLevels) {
        iParameterIndexer++;
      }
    }
    return iParameterIndexer;
  }

  /// <summary>Gets the list of levels from the comma separated string passed</summary>
  private ResultList<int> LevelsFromString(string p_sInput) {
    ResultList<int> poArrayLevels = new ResultList<int>();
    string[] sArrStrLevels = StringHelper.ye(p_sInput, ",");
    foreach (string sLevel in sArrStrLevels) {
      if(!StringHelper.Uh(sLevel)) {
        poArrayLevels.Add(StringHelper.Rk(sLevel));
      }
    }

    return poArrayLevels;
  }

  /// <summary>
  /// This is the map holding index column info for reference
  /// </summary>
  private ColumnMap m_oIndexColumns = new ColumnMap();
  /// <summary>
  /// This is the row fragment to use to express headers.
  /// If the dst source does not give us headers we use
  /// m_oIndexColumns to generate headers so performance
  /// is increased for subesquent loop throughs.
  /// </summary>
  private ColumnMap m_rowHeaders = null;

  /// <summary>
  /// This flag identifies weather current result is returned also based on the request or when looping through pages.
  /// </summary>
  private bool m_bExecuteRequest = true;
  /// <summary>
  /// This flag identifies weather we are done reading all the records (to sense the no more records)
  /// </summary>
  private bool m_bIsDataFlaggedReceived = false;
  /// <summary>
  /// This flag identifies weather we are still bruning through to navigate through multiple marker requests
  /// </summary>
  private bool m_bIsNavigatingSecondaryMarkers = false;
  /// <summary>
  /// This flag identifies weather request is for a query or a list (false is for list request)
  /// </summary>
  private bool m_bIsQuery = false;
  /// <summary>
  /// This holds the combination values for each column you need to navigate to since we do not have a query option for Views endpoints
  /// </summary>
  private KeyValueMap<string, string> m_oMarkersToAppend = null;
  /// <summary>
  /// This holds the internal name of the key column of the given query.
  /// </summary>
  private string m_sSliceColumn = "";
  /// <summary>
  /// This holds the key column name of the given query.
  /// </summary>
  private string m_sLayerName = "";
  /// <summary>
  /// This holds rows needing lookup with markers.
  /// </summary>
  private ResultList<ChildRequest> m_rowsNeedingLookup = new ResultList<ChildRequest>();
  /// <summary>
  /// This holds the highest queued offset of each href.
  /// </summary>
  private KeyValueMap<string, int> m_oQueuedHrefOffsets = new KeyValueMap<string, int>();
  /// <summary>
  /// This holds the link to the secondary marker request during execution.
  /// </summary>
  private string m_sExpand;
  /// <summary>
  /// This holds the number of parents to level out
  /// </summary>
  private int m_iSkippedLevels = -1;
  /// <summary>
  /// This holds the number of levels from endpoint
  /// </summary>
  private int m_iPrefixLevels = 0;
  /// <summary>
  /// This holds the cell index of each column.
  /// </summary>
  internal KeyValueMap<string, int> keyIndexMap = new KeyValueMap<string, int>();
  /// <summary>
  /// This is a flag indicating if getting the index is needed (possibly needed if column info is not returned from SOAP call)
  /// </summary>
  private bool m_bIsIndex = false;
  /// <summary>
  /// This flag identifies whether no key column was found for the query.
  /// </summary>
  private bool m_bNoSliceColumn = false;
}
}
