/*
 * Lists rows of a table as JSON, with optional nested child levels, and pages through the results.
 * HandleRequest reads the table metadata and builds the query. It then writes the first result set
 * through a ResultWriter that calls back into BuildResult. BuildResult queues a PageRequest for
 * each parent or child page that still has more rows, and FetchChildPages drains that queue after
 * the main write. The fields are shared state across these calls: columnIndexes fixes output
 * column positions, visitedOffsets stops the same page being queued twice, and pathDepth, which
 * BuildPathMap sets, is later read by CountFieldName.
 */
using System;

namespace App.Hcm {
  internal class ItemListing : BaseHandler, IRowSource {
    private ResultSet tableMeta;
    private IPageProvider pageProvider;
    private RequestContext requestContext;
    private QueryBuilder queryBuilder;
    private string nextRowsToken;
    private int pageSize;
    private int maxRows;
    private int offset;
    private ColumnSet columns;
    private bool isFinderView;
    private bool offsetPaging;
    private KeyedMap<string, string> parentKeys;
    private string expandPath;
    private string[] childPath;

    public virtual void HandleRequest(HttpRequestInfo request, SqlParser query, ContextInfo context) {
      ItemContext itemContext = context.p();
      string tableName = query.l().D();
      bool includeCustomObjects = request.BZ("includeCustomObjects", false);
      bool includeCustomChildObjects = request.BZ("includeCustomChildObjects", false);
      pageProvider = (IPageProvider)itemContext.uo("PageProvider");
      isFinderView = ProductMatcher.rh(tableName, "finders");
      string schemaName = ProductMatcher.BL(query.D().wF().H(), request.gh());
      tableMeta = ListFactory.s(request, request.xZ(), schemaName, tableName, true, true);
      columns = ListFactory.q(itemContext, request.xZ(), schemaName, tableName);
      nextRowsToken = itemContext.uc("rows@next");
      pageSize = ProductMatcher.BY(request.gg("pagesize"), ListHelpers.epr);
      // hasChildPath controls every nested-level branch that follows, both here and in
      // BuildResult, CopyRow and BuildPathMap.
      hasChildPath = !ProductMatcher.il(tableMeta.Pw(ListHelpers.K));
      offsetPaging = ProductMatcher.Be(tableMeta.Pw(ListHelpers.O), false);
      string resourcePath = tableMeta.Pw(ListHelpers.x);
      childPath = ProductMatcher.ri(tableMeta.Pw(ListHelpers.C), ".");
      queryBuilder = ListHelpers.k(query.l(), columns, tableMeta, query.q());
      // FindKeyColumn has to run here, because keyColumnId and keyColumnName are read further down
      // in this method and in BuildResult.
      if (hasChildPath) {
        FindKeyColumn();
        resourcePath = PrependChildPaths(resourcePath);
      }
      UrlTarget target = null;
      requestContext = (RequestContext)query.l();
      // Any failure while reading the row cap is rethrown as an HttpException with status "500". A
      // missing value gives 0, which leaves the query without a limit.
      try {
        maxRows = requestContext.U() == null ? 0 : requestContext.U().wT().S(0);
      }
      catch (Exception ex) {
        throw new HttpException("500", ProductMatcher.jr(ex));
      }
      if (maxRows > 0) {
        queryBuilder.U("limit", "" + maxRows);
      }
      string finder = ListFactory.C(query.l().wJ(), "finder");
      if (!ProductMatcher.il(finder)) {
        queryBuilder.G(finder);
      }
      queryBuilder.H();
      // A finder view needs a viewname parameter, otherwise the request fails with "500". The
      // resource path and viewname use the view's K property when it is set, and fall back to its
      // RF property otherwise.
      if (isFinderView) {
        IncludeMap parameters = ((QueryParams)queryBuilder).N();
        if (parameters.ContainsKey("viewname")) {
          ViewRef view = (ViewRef)parameters.U("viewname");
          ResultSet viewMeta = ListFactory.s(request, request.xZ(), schemaName, view.l(), true, true);
          string viewPath = ProductMatcher.BL(viewMeta.Pw(ListHelpers.K), "");
          if (!ProductMatcher.il(viewPath)) {
            resourcePath = ProductMatcher.xJ(resourcePath, new string[] { viewPath });
            queryBuilder.U("viewname", viewPath);
          } else {
            resourcePath = ProductMatcher.xJ(resourcePath, new string[] { viewMeta.Pw(ListHelpers.RF) });
            queryBuilder.U("viewname", viewMeta.Pw(ListHelpers.RF));
          }
          queryBuilder.eA();
        }
        else {
          throw new HttpException("500", "Column ViewName is required for Finders view.");
        }
      }
      // For child listings with a key column, a not-null clause on that column is added. It is
      // appended to an existing q filter, or set as a new q when there is none.
      if (hasChildPath && !noKeyColumn && !queryBuilder.q()) {
        IncludeMap parameters = ((QueryParams)queryBuilder).N();
        string keyName = columns.U(keyColumnId).Pw(ListHelpers.RR);
        PathBuilder filter = queryBuilder.R();
        if (ProductMatcher.Be(columns.U(keyColumnId).Pw(ListHelpers.h), false)) {
          if (parameters.ContainsKey("q")) {
            if (!(ProductMatcher.It(filter.ToString(), keyName, true) || ProductMatcher.It(keyName, childPath[childPath.Length - 1], true))) {
              filter.ie(" and ").ie(keyName).ie(" is not null");
              queryBuilder.U(filter);
            }
          }
          else {
            queryBuilder.U("q", keyName + " is not null");
          }
        }
      }
      // ApplyPaging runs only when none of these conditions hold, so token-based paging never
      // mixes with a row cap, finder views or offset paging.
      if (maxRows == 0 && !queryBuilder.G() && !queryBuilder.V() && !queryBuilder.q() && !isFinderView && !offsetPaging) {
        ApplyPaging();
      }
      // In this path the explicit limit and offset come from pageSize and the offset parsed from
      // the rows@next token.
      if (queryBuilder.q() || (offsetPaging && !queryBuilder.G())) {
        ((PageCursor)pageProvider).q(true);
        if (!ProductMatcher.il(nextRowsToken)) {
          offset = ProductMatcher.BY(nextRowsToken, -1);
        }
        queryBuilder.U("limit", "" + pageSize);
        queryBuilder.U("offset", "" + offset);
        queryBuilder.eA();
      }
      // The third argument is false only for requests that include custom objects, meaning child
      // objects, or custom objects on a table name tested against "_c".
      if (includeCustomChildObjects || (includeCustomObjects && ProductMatcher.Ib(tableName, "_c", false))) {
        target = ListHelpers.j(request, ProductMatcher.Is(queryBuilder.S(), "+", "%20"), false);
      }
      else {
        target = ListHelpers.j(request, ProductMatcher.Is(queryBuilder.S(), "+", "%20"), true);
      }
      // An emptied resourcePath goes with BuildPathMap's branch for the same queryBuilder.V()
      // test, which maps only /json/totalResults.
      if (queryBuilder.V()) {
        resourcePath = "";
      }
      ResultWriter writer = new ResultWriter(target, (IOutput)ListHelpers.X(itemContext, this, resourcePath, false, BuildPathMap()));
      writer.G(new JsonWriterOptions());
      // fetchRows is false when ApplyPaging has handed paging to pageProvider instead, and the
      // main write is then skipped.
      if (fetchRows) {
        writer.M();
      }
      // Child pages are fetched only after the main write, because BuildResult queues them while
      // rows are being written.
      if (pendingPages.dm() > 0) {
        FetchChildPages(request, itemContext, resourcePath);
      }
      if (columnMap != null) {
        ListFactory.p(columnMap, columns, "other:internalname", false);
        if (hasChildPath) {
          // Keys that start with "items." and end in a known column name are mapped again under a
          // key derived from that last segment, so nested names resolve too.
          foreach (string key in ProductMatcher.cj(columnMap)) {
            if (ProductMatcher.It(key, "items.", false)) {
              string[] parts = ProductMatcher.ri(key, ".");
              string name = parts[parts.Length - 1];
              if (((ColumnCollection<ColumnDef>)columns).W(name) && columns.UU(name)) {
                columnMap.U(ProductMatcher.cX(name), columnMap.U(key));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the resource path by putting "json/items/&lt;segment&gt;/items/;" entries in front of
    /// it. For three levels, a combined entry for levels 1 and 2 goes first. Entries added later
    /// end up ahead of earlier ones.
    /// </summary>
    private string PrependChildPaths(string path) {
      string prefix = "json/items/";
      if (childPath.Length == 3) {
        path = prefix + childPath[1] + "/items/" + childPath[2] + "/items/;" + path;
      }
      foreach (string segment in childPath) {
        string entry = prefix + segment + "/items/;";
        if (!ProductMatcher.It(path, entry, false)) {
          path = entry + path;
        }
      }
      return path;
    }

    /// <summary>
    /// Drains pendingPages from its head. BuildResult may append more pages during each write, so
    /// the loop keeps going until none remain. fetchingChildren switches BuildResult into child
    /// mode for as long as the loop runs.
    /// </summary>
    private void FetchChildPages(HttpRequestInfo request, ItemContext itemContext, string resourcePath) {
      fetchingChildren = true;
      while (pendingPages.dm() > 0) {
        parentKeys = pendingPages.Ju(0).S();
        ((QueryParams)queryBuilder).N().Clear();
        queryBuilder.U("offset", ProductMatcher.cz(pendingPages.Ju(0).l()));
        queryBuilder.U("limit", ProductMatcher.cz(pageSize));
        // expandPath and childLevel are kept in fields so that BuildResult, CopyRow and
        // CountFieldName can read them for this page's rows. expandPath is reset after each page.
        expandPath = pendingPages.Ju(0).q();
        childLevel = pendingPages.Ju(0).W();
        if (!ProductMatcher.il(expandPath)) {
          queryBuilder.U("expand", ProductMatcher.ii(pendingPages.Ju(0).q()));
        }
        string url = QueryParams.a(((QueryParams)queryBuilder).N(), new string[] { pendingPages.Ju(0).j() }, false, true);
        queryBuilder.M(url);
        UrlTarget target = ListHelpers.j(request, ProductMatcher.Is(queryBuilder.S(), "+", "%20"), false);
        ResultWriter writer = new ResultWriter(target, (IOutput)ListHelpers.X(itemContext, this, resourcePath, false, BuildPathMap()));
        writer.G(new JsonWriterOptions());
        writer.M();
        pendingPages.S(0);
        expandPath = "";
      }
      fetchingChildren = false;
    }

    /// <summary>
    /// Picks the first column that passes column.It() and whose Rd property is not true. When no
    /// column qualifies, noKeyColumn is set, and the checks that depend on a key are skipped from
    /// then on.
    /// </summary>
    private void FindKeyColumn() {
      foreach (ColumnDef column in columns.U()) {
        if (column.It() && !ProductMatcher.Be(column.Pw(ListHelpers.Rd), false)) {
          keyColumnName = column.Pw("other:internalname");
          keyColumnId = column.t();
          return;
        }
      }
      noKeyColumn = true;
    }

    /// <summary>
    /// Without a token, pageSize and offset are handed to pageProvider and the main write is
    /// skipped. With a token, the offset comes from parsing the token, and the limit comes back
    /// through the one-element array.
    /// </summary>
    private void ApplyPaging() {
      if (ProductMatcher.il(nextRowsToken)) {
        ((PageCursor)pageProvider).U(pageSize);
        ((PageCursor)pageProvider).R(offset);
        pageProvider.BY("foo");
        fetchRows = false;
      }
      else {
        int[] limit = new int[1];
        offset = PageCursor.k(nextRowsToken, limit);
        queryBuilder.U("offset", ProductMatcher.cz(offset));
        queryBuilder.U("limit", ProductMatcher.cz(limit[0]));
        queryBuilder.eA();
      }
    }

    /// <summary>
    /// Finds a column by its internal name with a linear scan, and returns null when there is no
    /// match.
    /// </summary>
    private string ColumnIdFor(string name) {
      foreach (ColumnDef column in columns.U()) {
        if (ProductMatcher.rh(column.Pw("other:internalname"), name)) {
          return column.t();
        }
      }
      return null;
    }

    /// <summary>
    /// Called once per written row. It queues follow-up pages, fixes column positions, and drops
    /// rows that must not be emitted. Only the rows that pass every check reach itemContext.vm().
    /// </summary>
    public void BuildResult(ItemContext itemContext) {
      RowData row = itemContext.vr();
      // On the first child row, columns not yet indexed get positions after the current highest
      // one. For example, with a maximum of 4, new columns take 5, 6 and so on.
      if (fetchingChildren && !indexesReady) {
        int next = MaxColumnIndex();
        foreach (ColumnDef column in columns.U()) {
          string name = column.Pw("other:internalname");
          if (!columnIndexes.ContainsKey(name)) {
            columnIndexes.t(name, ++next);
          }
        }
        indexesReady = true;
      }
      bool allEmpty = true;
      RowData copy = OutputBuffer.U();
      copy.iF(true);
      if (fetchingChildren) {
        // A full child page means more rows may exist, so the next offset is offset + pageSize,
        // for example 50 + 25 = 75. visitedOffsets keeps the highest offset queued for each href,
        // so a page at the same or a lower offset is never queued again.
        if (ProductMatcher.BY(row.iB("rowcount"), -1) >= pageSize) {
          string href = row.iB("href");
          int nextOffset = ProductMatcher.BY(row.iB("offset"), 0) + pageSize;
          if (!ProductMatcher.il(href)) {
            PageRequest page = new PageRequest(href, nextOffset, parentKeys, expandPath, childLevel);
            if (!(visitedOffsets.ContainsKey(href) && nextOffset <= visitedOffsets.V(href))) {
              visitedOffsets.t(href, nextOffset);
              pendingPages.Add(page);
            }
          }
        }
        CopyRow(row, copy);
        allEmpty = AllNull((ValueList)copy.vn());
        // Parent key values are written into their column positions, so each child row carries the
        // keys of the parent it came from.
        if (parentKeys != null) {
          ResultCursor keys = EnumerableHelpers.JS<string, string>(parentKeys);
          while (keys.eh()) {
            string key = (string)keys.vZ();
            if (!ProductMatcher.il(parentKeys.V(key))) {
              int index = columnIndexes.V(key);
              ((ValueList)copy.vn()).V(index, parentKeys.V(key));
              ((IncludeMap)copy.vT()).U(ColumnIdFor(key), index);
            }
          }
        }
      }
      // nextPageQueued limits this to one hand-off per handler. It passes offset + pageSize, for
      // example 0 + 25 = 25, to pageProvider.
      if (!nextPageQueued && ProductMatcher.BY(row.iB("rowcount"), 0) == pageSize && ProductMatcher.Be(row.iB("hasMore"), false)) {
        nextPageQueued = true;
        pageProvider.BY(ProductMatcher.cz(offset + pageSize));
      }
      if (childPath != null) {
        for (int level = 0; level < childPath.Length; level++) {
          if (ProductMatcher.BY(row.iB("childCount" + level), -1) >= pageSize) {
            string href = null;
            int hrefCount = row.ir("childHref" + level);
            // When a level has several links, the one whose rel matches "self" is taken. Otherwise
            // the single href value is used.
            if (hrefCount > 1) {
              for (int n = 0; n < hrefCount; n++) {
                string rel = row.Je("childRel" + level, n);
                if (ProductMatcher.rh(rel, "self")) {
                  href = row.Je("childHref" + level, n);
                  break;
                }
              }
            }
            else {
              href = row.iB("childHref" + level);
            }
            string expand = "";
            PathBuilder expandBuilder = new PathBuilder();
            // The expand path holds the segments below this level. For childPath a.b.c at level 0,
            // the builder holds ".b.c" before StringHelpers.y is applied.
            for (int k = level; k < childPath.Length - 1; k++) {
              expandBuilder.ie("." + childPath[k + 1]);
            }
            if (!ProductMatcher.il(expandBuilder.ToString())) {
              expand = StringHelpers.y(expandBuilder, 1);
            }
            int depth = level + 1;
            int nextOffset = ProductMatcher.BY(row.iB("childOffset" + level), 0) + pageSize;
            // The page is queued only when href is set and has not already been recorded at
            // exactly this offset. The check on the next lines then also rejects lower offsets.
            if (!(ProductMatcher.il(href) || visitedOffsets.ContainsKey(href) && (!visitedOffsets.ContainsKey(href) || visitedOffsets.V(href) == nextOffset))) {
              KeyedMap<string, string> keys = new KeyedMap<string, string>();
              int position = 1;
              int limit = depth;
              // Only the first depth foreign-key columns take values from this row, or the first
              // depth * 2 when uniqueids metadata exists. The rest are set to null. For example,
              // depth 1 with uniqueids fills the first two foreign keys.
              if (!ProductMatcher.il(tableMeta.Pw("other:uniqueids"))) {
                limit = depth * 2;
              }
              foreach (ColumnDef column in columns.U()) {
                if (ProductMatcher.Be(column.Pw("other:isforeignkey"), false)) {
                  if (position <= limit) {
                    keys.t(column.Pw("other:internalname"), row.iB(column.Pw("other:internalname")));
                  }
                  else {
                    keys.t(column.Pw("other:internalname"), null);
                  }
                  position++;
                }
              }
              PageRequest page = new PageRequest(href, nextOffset, keys, expand, depth);
              if (!(visitedOffsets.ContainsKey(href) && nextOffset <= visitedOffsets.V(href))) {
                visitedOffsets.t(href, nextOffset);
                pendingPages.Add(page);
              }
            }
          }
        }
      }
      // The first row fixes columnMap and the base indexes. indexesReady becomes true only if the
      // key column is among them, otherwise the next block retries on later rows.
      if (columnMap == null) {
        columnMap = (IncludeMap)row.vT();
        ListFactory.i(columnMap, columns, requestContext, mappedColumns, ListHelpers.epq);
        ResultCursor names = EnumerableHelpers.JO(columnMap);
        while (names.eh()) {
          string name = (string)names.vZ();
          columnIndexes.t(name, (int)columnMap.U(name));
        }
        indexesReady = columnIndexes.ContainsKey(keyColumnName);
      }
      if (!indexesReady && row.vT().ContainsKey(keyColumnName)) {
        IncludeMap rowColumns = (IncludeMap)row.vT();
        foreach (ColumnDef column in columns.U()) {
          string name = column.Pw("other:internalname");
          if (rowColumns.ContainsKey(name)) {
            columnIndexes.t(name, (int)rowColumns.U(name));
          }
        }
        indexesReady = true;
      }
      // Rows reporting a count of 0 with no more data are never emitted.
      if (ProductMatcher.BY(row.iB("rowcount"), -1) != 0 || ProductMatcher.Be(row.iB("hasMore"), false)) {
        if (isFinderView && !ProductMatcher.il(row.iB("format"))) {
          row.Jo("type", row.iB("format"));
        }
        if (fetchingChildren) {
          if (!indexesReady) {
            return;
          }
          // Child rows are dropped when their key is empty. Without a key column, they are dropped
          // when the count for the current level is "0".
          if (!noKeyColumn && ProductMatcher.il((string)((ValueList)copy.vn()).t(columnIndexes.V(keyColumnName)))) {
            return;
          }
          if (noKeyColumn && ProductMatcher.rh(row.iB(CountFieldName()), "0")) {
            return;
          }
        }
        else if (hasChildPath) {
          if (!noKeyColumn && ProductMatcher.il(row.iB(keyColumnName))) {
            return;
          }
          string lastCount = row.iB("childCount" + (childPath.Length - 1));
          if (noKeyColumn && (ProductMatcher.rh(lastCount, "0") || ProductMatcher.il(lastCount))) {
            return;
          }
        }
        ListFactory.G(columnMap, (ValueList)row.vn(), mappedColumns);
        // The rebuilt copy replaces the row's values only when at least one copied value is
        // non-null.
        if (!allEmpty) {
          row.iK(copy.vT());
          row.iJ(copy.vn());
        }
        itemContext.vm();
      }
    }

    /// <summary>
    /// Chooses the count field from how deep the current child page sits. With three levels a.b.c,
    /// a childLevel of 3 gives "count", 2 gives "c.count", and 1 gives "items.c.count". Any other
    /// result gives null.
    /// </summary>
    private string CountFieldName() {
      string name = null;
      switch (pathDepth - childLevel + 1) {
        case 1:
          name = "count";
          break;
        case 2:
          name = childPath[childPath.Length - 1] + ".count";
          break;
        case 3:
          name = "items." + childPath[childPath.Length - 1] + ".count";
          break;
      }
      return name;
    }

    /// <summary>
    /// Returns true for an empty list as well.
    /// </summary>
    private bool AllNull(ValueList values) {
      foreach (object value in values) {
        if (value != null) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns 0 when no index is above 0, so new indexes start at 1 in that case.
    /// </summary>
    private int MaxColumnIndex() {
      int max = 0;
      ResultCursor keys = EnumerableHelpers.JS<string, int>(columnIndexes);
      while (keys.eh()) {
        string key = (string)keys.vZ();
        int index = columnIndexes.V(key);
        if (index > max) {
          max = index;
        }
      }
      return max;
    }

    /// <summary>
    /// Maps JSON paths in the response to row field names. Per-level entries build up along the
    /// path, for example /json/items/a, then /json/items/a/items/b. When there are more than three
    /// levels, no per-level entries are added.
    /// </summary>
    private IncludeMap BuildPathMap() {
      IncludeMap map = new IncludeMap();
      if (queryBuilder.V()) {
        map.U("/json/totalResults", ProductMatcher.il(queryBuilder.N()) ? "count" : queryBuilder.N());
      }
      else {
        if (hasChildPath) {
          PathBuilder path = new PathBuilder();
          pathDepth = childPath.Length;
          if (childPath.Length <= 3) {
            path.ie("/json/items/");
            for (int level = 0; level < childPath.Length; level++) {
              path.ie(childPath[level]);
              map.U(path + "/hasMore", "childHasMore" + level);
              map.U(path + "/links/href", "childHref" + level);
              map.U(path + "/offset", "childOffset" + level);
              map.U(path + "/count", "childCount" + level);
              map.U(path + "/links/rel", "childRel" + level);
              path.ie("/items/");
            }
            if (childPath.Length == 3) {
              foreach (string name in ProductMatcher.ri(ProductMatcher.BL(tableMeta.Pw(ListHelpers.G), ""), ",")) {
                map.U(path + name + "/items/", name);
              }
            }
          }
        }
        map.U("/json/count", "rowcount");
        map.U("/json/hasMore", "hasMore");
        map.U("/json/offset", "offset");
        map.U("/json/links/href", "href");
      }
      return map;
    }

    /// <summary>
    /// Rebuilds a row in columnIndexes order. The output is sized to the highest index plus one, so
    /// an empty index map gives size 0. Foreign-key columns that have a parent key value are
    /// skipped here, because BuildResult fills them from parentKeys.
    /// </summary>
    private void CopyRow(RowData source, RowData target) {
      ValueList values = (ValueList)source.vn();
      IndexedList<string> output = new IndexedList<string>();
      int max = -1;
      ResultCursor keys = EnumerableHelpers.JS<string, int>(columnIndexes);
      while (keys.eh()) {
        string key = (string)keys.vZ();
        int index = columnIndexes.V(key);
        if (index > max) {
          max = index;
        }
      }
      output.V(max + 1);
      IncludeMap sourceColumns = (IncludeMap)source.vT();
      string childApiName = tableMeta.Pw("other:childapiname");
      string[] apiParts = StringHelpers.V(childApiName, "\\.");
      foreach (ColumnDef column in columns.U()) {
        if (!ProductMatcher.Be(column.Pw("other:isforeignkey"), false) || ProductMatcher.il(parentKeys.V(column.Pw("other:internalname")))) {
          string value = null;
          string name = column.Pw("other:internalname");
          string levels = column.Pw(ListHelpers.Rm);
          if (!ProductMatcher.il(levels)) {
            // The number of listed levels at or above childLevel picks the prefix used in
            // QualifiedName.
            int level = CountLevelsFrom(ParseLevels(levels));
            string qualified = QualifiedName(apiParts, level, name);
            if (sourceColumns.ContainsKey(qualified)) {
              value = (string)values.t((int)sourceColumns.U(qualified));
            }
          }
          else {
            if (sourceColumns.ContainsKey(name)) {
              value = (string)values.t((int)sourceColumns.U(name));
            }
          }
          if (columnIndexes.ContainsKey(name)) {
            int index = columnIndexes.V(name);
            output.V(value, index);
            ((IncludeMap)target.vT()).U(column.t(), index);
          }
        }
      }
      target.iJ(output);
    }

    /// <summary>
    /// Keeps the last segment of name and prefixes it by level. For example, name x.y.z with
    /// apiParts p.q.r at level 2 gives "q.items.z". Levels 2 and 3 need at least two apiParts. Any
    /// other level returns just the last segment.
    /// </summary>
    private string QualifiedName(string[] apiParts, int level, string name) {
      string[] parts = ProductMatcher.ri(name, ".");
      string result = parts[parts.Length - 1];
      switch (level) {
        case 1:
          result = "items." + result;
          break;
        case 2:
          result = apiParts[apiParts.Length - 2] + ".items." + result;
          break;
        case 3:
          result = "items." + apiParts[apiParts.Length - 2] + ".items." + result;
          break;
      }
      return result;
    }

    /// <summary>
    /// Counts the levels that are at least childLevel. For example, [1,2,3] with childLevel 2 gives
    /// 2.
    /// </summary>
    private int CountLevelsFrom(ItemList<int> levels) {
      int count = 0;
      ItemEnumerator<int> enumerator = levels.D();
      try {
        while (enumerator.MoveNext()) {
          if (enumerator.Current >= childLevel) {
            count++;
          }
        }
      }
      finally {
        if (enumerator != null) {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return count;
    }

    /// <summary>
    /// Empty parts are skipped, so "1,,3" gives [1,3].
    /// </summary>
    private ItemList<int> ParseLevels(string text) {
      ItemList<int> levels = new ItemList<int>();
      foreach (string part in ProductMatcher.ri(text, ",")) {
        if (!ProductMatcher.il(part)) {
          levels.Add(ProductMatcher.cD(part));
        }
      }
      return levels;
    }

    private IncludeMap columnMap = null;
    private bool fetchRows = true;
    private bool nextPageQueued = false;
    private bool hasChildPath = false;
    private string keyColumnName = "";
    private string keyColumnId = "";
    private IncludeMap mappedColumns = new IncludeMap();
    private bool fetchingChildren = false;
    /// <summary>
    /// Pages still waiting to be fetched, consumed from the head by FetchChildPages.
    /// </summary>
    private ItemList<PageRequest> pendingPages = new ItemList<PageRequest>();
    private KeyedMap<string, int> visitedOffsets = new KeyedMap<string, int>();
    /// <summary>
    /// Stays -1 until FetchChildPages takes its first child page.
    /// </summary>
    private int childLevel = -1;
    private int pathDepth = 0;
    /// <summary>
    /// Maps internal column names to output positions. It is shared by BuildResult and CopyRow.
    /// </summary>
    internal KeyedMap<string, int> columnIndexes = new KeyedMap<string, int>();
    private bool indexesReady = false;
    private bool noKeyColumn = false;
  }
}
