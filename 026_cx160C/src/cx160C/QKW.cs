/*
 * Runs an OData search and turns the response into output rows. W collects connection, query and
 * input values into h, then makes a series of d.Kf calls. Column metadata comes first (Pi), then
 * an optional NavigateFromUrl parent lookup, then key columns, then table info (PK), and finally
 * the data request (Qgj). Each call is passed this as its iE, and ld appends the returned rows to
 * C, which W clears before every call and reads afterwards. The navigation maps and joinedTables
 * are filled during W and read by WriteRows. WriteRows numbers rows from startRow, caps them at
 * limit, and writes "rowNumber|nextPageUrl" continuation tokens.
 */
using System;

namespace cx160C
{
  internal class QKW : QKb, PW, iE
  {
    private QLj connection;

    /// <summary>
    /// Name of the query's table. WriteRows uses it as the table label for the parent entity's
    /// values when inline data is flattened.
    /// </summary>
    private string entitySet = "";
    /// <summary>
    /// Names from ODataJoinedTables, replaced only when ODataExpand is non-empty. While it stays
    /// empty, WriteRows always takes its plain one-row-per-entry path.
    /// </summary>
    private Qjo joinedTables = new Qjo();
    /// <summary>
    /// Maps each navigation property name (navtables) to its target (navtargets), position by
    /// position. ReadNavigationProperties fills it, and WriteRows uses it to turn inline value
    /// names back into property names.
    /// </summary>
    private QjF<string, string> navigationTargets = new QjF<string, string>();
    /// <summary>
    /// Maps the same navigation names to a "true"/"false" string. A name with no naviscollection
    /// entry gets "true".
    /// </summary>
    private QjF<string, string> navigationIsCollection = new QjF<string, string>();

    /// <summary>
    /// Calls r on d before W does the search.
    /// </summary>
    public void lo(Qrr d)
    {
      this.r(d);
      this.W(d);
    }

    public void W(Qrr d)
    {
      QCZ language = (QCZ) d.mC("language.service");
      this.connection = language.ot("_connection");
      QLj query = language.ot("_query");
      this.entitySet = query.md("table");
      this.h.AA("entityset", this.entitySet);
      // Both stay 0 unless a query limit or rows@next token sets them. WriteRows treats a limit of
      // 0 as no cap.
      int startRow = 0;
      int limit = 0;
      // The default is search. The id, direct and rows@next branches below override it, and the
      // table step later turns search into entityhref.
      this.h.AA("urltype", "search");
      // An id input becomes the request URL only when p is set.
      if (!Qbb.Pt(d.oU("id")) && this.p)
      {
        this.h.AA("url", d.oU("id"));
        this.h.AA("urltype", "id");
      }
      if (!Qbb.Pt(d.oU("inlinedata")))
        this.h.AA("data", d.oU("inlinedata"));
      if (!Qbb.Pt(d.oU("directurl")))
      {
        this.h.AA("directurl", d.oU("directurl"));
        this.h.AA("url", d.oU("directurl"));
        this.h.AA("urltype", "direct");
        if (!Qbb.Pt(d.oU("urltype")))
          this.h.AA("urltype", d.oU("urltype"));
      }
      // A continuation token has the form "startRow|url". For example, "50|Orders?$skiptoken=x"
      // gives startRow 50 and URL "Orders?$skiptoken=x". A token without "|" is used whole as the
      // URL, with startRow 0.
      if (!Qbb.Pt(d.oU("rows@next")))
      {
        string nextUrl = d.oU("rows@next");
        startRow = 0;
        if (!Qbb.Pt(query.md("limit")))
        {
          limit = Qbb.Pe(query.md("limit"));
          // With cbo set, AddEntityValues prefixes the row number to any rows@next value it
          // writes, so paging keeps numbering across calls.
          this.cbo = true;
        }
        if (nextUrl.IndexOf("|") > -1)
        {
          startRow = Qbb.Pe(Quj.Kz(nextUrl, 0, nextUrl.IndexOf("|")));
          nextUrl = Quj.u(nextUrl, nextUrl.IndexOf("|") + 1);
        }
        this.h.AA("url", nextUrl);
        this.h.AA("directurl", nextUrl);
        this.h.AA("urltype", "direct");
      }
      this.h.AA("query:table", query.md("table"));
      this.h.AA("connectionobject", this.connection.md("connectionobject"));
      this.C.Clear();
      d.Kf((PW) new Pi(), this.h, (iE) this);
      // The first metadata entry carries the navtables, navtargets and naviscollection lists that
      // WriteRows depends on.
      QrF tableInfo = (QrF) this.C.W(0);
      this.ReadNavigationProperties(tableInfo);
      string navigateUrl = "";
      string navigateTable = "";
      // This runs only for search requests whose connection has navigatefromurl. One trailing "/"
      // is dropped. The parent table name is then taken from after the last "/" up to the last
      // "(", so "Customers(5)/" yields navigateTable "Customers".
      if (this.h.md("urltype").Equals("search") && !Qbb.Pt(this.connection.md("navigatefromurl")))
      {
        navigateUrl = this.connection.md("navigatefromurl");
        if (navigateUrl.LastIndexOf("/") + 1 == navigateUrl.Length)
          navigateUrl = Quj.Kz(navigateUrl, 0, navigateUrl.Length - 1);
        int nameStart = navigateUrl.LastIndexOf("/") + 1;
        int keyStart = navigateUrl.LastIndexOf("(");
        // This rejects a URL with no "(" or with "(" before the last "/".
        if (nameStart == -1 || keyStart == -1 || nameStart >= keyStart)
          throw QgL.r("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.");
        navigateTable = Quj.Kz(navigateUrl, nameStart, keyStart);
        this.h.AA("query:table", navigateTable);
        this.h.AA("connectionobject", this.connection.md("connectionobject"));
        this.C.Clear();
        d.Kf((PW) new Pi(), this.h, (iE) this);
        bool found = false;
        int columnIndex = 0;
        // The parent table's columns are scanned for one whose internal name equals the query
        // table, ignoring case, and whose display name starts with "Inline". The text after that
        // six-character prefix becomes the next path segment. For example, "InlineOrders" turns
        // "Customers(5)" into "Customers(5)/Orders".
        while (columnIndex < this.C.u())
        {
          QrF column = (QrF) this.C.W(columnIndex);
          string columnName = column.q("other:int_columnname");
          if (Qbb.Pt(columnName))
            columnName = column.q("columnname");
          string displayName = column.q("columnname");
          if (columnName.ToLower().Equals(query.md("table").ToLower()) && displayName.StartsWith("Inline"))
          {
            navigateUrl = navigateUrl + "/" + Quj.u(displayName, 6);
            found = true;
            break;
          }
          ++columnIndex;
        }
        if (!found)
          throw QgL.r("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", (object) query.md("table"));
      }
      Qjo keyColumns = new Qjo();
      // Key columns are only collected when ids are not used as URLs; MelmeTro.Id is left out since
      // it is not a source key.
      if (!this.p)
      {
        // The query table's metadata is fetched again because the navigate step may have replaced
        // C with the parent table's columns.
        this.h.AA("query:table", query.md("table"));
        this.h.AA("connectionobject", this.connection.md("connectionobject"));
        this.C.Clear();
        d.Kf((PW) new Pi(), this.h, (iE) this);
        string keyNames = "";
        string keyTypes = "";
        int index = 0;
        while (index < this.C.u())
        {
          QrF column = (QrF) this.C.W(index);
          bool isKey = Qbb.p(column.q("iskey"), false);
          string columnName = column.q("other:int_columnname");
          if (Qbb.Pt(columnName))
            columnName = column.q("columnname");
          string dataType = column.q("other:DataSourceDataType");
          if (Qbb.Pt(dataType))
            dataType = QKb.T(column.q("systemdatatype"));
          // Key columns build parallel comma lists in column order. For example, keys A and B give
          // keynames "A,B" and keytypes like "Int32,Int32". The same names go into keyColumns for
          // the select step.
          if (isKey && !columnName.Equals("MelmeTro.Id"))
          {
            if (keyNames.Length == 0)
            {
              keyNames = keyNames + columnName;
              keyTypes = keyTypes + dataType;
            }
            else
            {
              keyNames = keyNames + "," + columnName;
              keyTypes = keyTypes + "," + dataType;
            }
            keyColumns.Add((object) columnName);
          }
          ++index;
        }
        this.h.AA("keynames", keyNames);
        this.h.AA("keytypes", keyTypes);
      }
      string select = query.md("ODataSelect");
      string expand = query.md("ODataExpand");
      if (expand.Length > 0)
        this.joinedTables = this.SplitList(query.md("ODataJoinedTables"));
      // Paging, select, expand, orderby and count are added only when there is no direct URL. A
      // directurl or rows@next request skips them all.
      if (Qbb.Pt(this.h.md("directurl")))
      {
        if (!Qbb.Pt(query.md("limit")))
        {
          this.h.AA("top", query.md("limit"));
          limit = Qbb.Pe(query.md("limit"));
          this.cbo = true;
        }
        this.h.AA("skip", query.md("offset"));
        if (!Qbb.Pt(select))
        {
          // Any key column not found in select is appended. For example, select "Name" with key
          // "OrderID" becomes "Name,OrderID".
          int index = 0;
          while (index < keyColumns.u())
          {
            string keyName = (string) keyColumns.W(index);
            if (select.IndexOf(keyName) == -1)
              select = select + "," + keyName;
            ++index;
          }
        }
        this.h.AA("select", select);
        if (expand.Length > 0)
          this.h.AA("expand", expand);
        this.h.AA("orderby", query.md("ODataOrderBy"));
        this.h.AA("count", query.md("ODataCount"));
      }
      // filter always comes from the query. A Filter input replaces it only when pseudocolumns is
      // exactly "*=*".
      this.h.AA("filter", query.md("ODataFilter"));
      if (!Qbb.Pt(this.connection.md("pseudocolumns")))
      {
        if (this.connection.md("pseudocolumns").Equals("*=*"))
        {
          if (!Qbb.Pt(d.oU("Filter")))
            this.h.AA("filter", d.oU("Filter"));
        }
      }
      if (!Qbb.Pt(d.oU("QueryOptions")))
        this.h.AA("customqueryoptions", this.h.md("QueryOptions"));
      string tableHref = "";
      // tablename is the query table unless a NavigateFromUrl parent was resolved, in which case
      // that parent table is used.
      if (Qbb.Pt(navigateTable))
      {
        string tableName = query.md("table");
        if (tableName == null)
          tableName = query.md("table");
        this.h.AA("tablename", tableName);
      }
      else
        this.h.AA("tablename", navigateTable);
      this.h.AA("connectionobject", this.connection.md("connectionobject"));
      this.C.Clear();
      // The first table entry supplies tablehref and tablekind. If its href is empty, the href
      // falls back to the tablehref input, then to cbn followed by TableName.
      d.Kf((PW) new PK(), this.h, (iE) this);
      if (this.C.u() > 0)
      {
        QrF table = (QrF) this.C.D(0);
        tableHref = table.q("tablehref");
        this.h.AA("kind", table.q("tablekind"));
        if (Qbb.Pt(tableHref))
        {
          tableHref = d.oU("tablehref");
          if (Qbb.Pt(tableHref))
            tableHref = this.cbn + table.q("TableName");
        }
        // A search request is turned into an entityhref request on the table's URL. A relative
        // navigateUrl is then anchored to tableHref: one trailing "/" is dropped, and everything
        // before tableHref's last "/" is prefixed. For example, tableHref "svc/Orders/" and
        // "Customers(5)/Orders" give "svc/Customers(5)/Orders".
        if (this.h.md("urltype").Equals("search"))
        {
          this.h.AA("url", tableHref);
          this.h.AA("urltype", "entityhref");
          this.h.AA("tablename", table.q("TableName"));
          if (!Qbb.Pt(navigateUrl))
          {
            if (!navigateUrl.ToLower().StartsWith("http://") && !navigateUrl.ToLower().StartsWith("https://"))
            {
              int lastSlash = tableHref.LastIndexOf("/");
              if (lastSlash == tableHref.Length - 1)
              {
                tableHref = Quj.Kz(tableHref, 0, tableHref.Length - 1);
                lastSlash = tableHref.LastIndexOf("/");
              }
              navigateUrl = Quj.Kz(tableHref, 0, lastSlash) + "/" + navigateUrl;
            }
            this.h.AA("url", navigateUrl);
          }
        }
        this.h.AA("tablehref", tableHref);
      }
      this.s(this.h);
      this.C.Clear();
      d.Kf((PW) new Qgj(), this.h, (iE) this);
      // The data request's rows, collected in C and passed through H, are flattened by WriteRows
      // starting after startRow.
      this.WriteRows(this.H(this.C), startRow, limit);
    }

    /// <summary>
    /// Returns a fixed descriptor block listing wildcard inputs and an id output. It reads no
    /// state.
    /// </summary>
    public string AC()
    {
      Qud qud = new Qud();
      qud.mE("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      qud.mE("<input name='*'               desc='Inputs may vary for various operations.' />");
      qud.mE("<output name='id'             desc='Id of the returned entity.' />");
      qud.mE("<output name='*'              desc='Entities may be returned with many values.' />");
      qud.mE("</rsb:info>");
      return qud.ToString();
    }

    /// <summary>
    /// Flattens response rows. When an expanded collection navigation is found, each parent row
    /// fans out into one output per child. Otherwise each entry becomes one row. rowNumber counts
    /// on from the caller's startRow.
    /// </summary>
    private void WriteRows(Qjo rows, int rowNumber, int limit)
    {
      string selectedTable = "";
      // Takes the first navigation that is a collection and appears in joinedTables. Its inline
      // entries drive the fan-out. It stays empty when there is no such navigation.
      Qjd collectionKeys = this.navigationIsCollection.p();
      while (collectionKeys.oE())
      {
        string key = (string) collectionKeys.of();
        if (Qbb.p(this.navigationIsCollection.i(key), true) && this.joinedTables.Contains((object) key))
        {
          selectedTable = key;
          break;
        }
      }
      string nextPage = "";
      // The next-page link is read from the last row only and reused for every rows@next token
      // written in this call.
      if (rows.u() > 0)
        nextPage = ((QrF) rows.D(rows.u() - 1)).q("meta:nextpage");
      for (int rowIndex = 0; rowIndex < rows.u(); ++rowIndex)
      {
        QrF row = (QrF) rows.D(rowIndex);
        Qja inlineRows = new Qja();
        Qjo inlineNames = row.j("odata:inline*");
        if (inlineNames.u() > 0)
        {
          for (int inlineIndex = 0; inlineIndex < inlineNames.u(); ++inlineIndex)
          {
            string inlineName = (string) inlineNames.W(inlineIndex);
            // The 12-character "odata:inline" prefix is removed. The rest is matched,
            // case-insensitively on the target side, to a navigation property name, which is
            // lowercased. If nothing matches, the raw suffix is used as the name.
            string target = Quj.u(inlineName, 12);
            string navigationName = target;
            Qjd targetKeys = this.navigationTargets.p();
            while (targetKeys.oE())
            {
              string key = (string) targetKeys.of();
              string targetName = this.navigationTargets.i(key);
              if (targetName.ToLower().Equals(target))
              {
                navigationName = key.ToLower();
                break;
              }
            }
            // Only the selected collection's inline data is parsed as entityhref. Every other
            // inline is parsed as id. urltype and data in h are overwritten for each inline.
            if (Qbb.Pt(selectedTable) || !selectedTable.ToLower().Equals(navigationName))
              this.h.AA("urltype", "id");
            else
              this.h.AA("urltype", "entityhref");
            this.h.AA("data", row.q(inlineName));
            this.C.Clear();
            this.Q.Kf((PW) new Qgj(), this.h, (iE) this);
            inlineRows.q(navigationName, this.H(this.C));
          }
        }
        // There are three cases. With joins and inline data, if the selected collection is
        // present, one output is written per child. With joins and inline data but no selected
        // collection, one parent row is written with the first entry of each inline. Otherwise,
        // one plain row is written.
        if (this.joinedTables.u() > 0 && inlineRows.T() > 0)
        {
          if (!Qbb.Pt(selectedTable) && inlineNames.Contains((object) ("odata:inline" + this.navigationTargets.i(selectedTable).ToLower())))
          {
            Qjo selectedRows = (Qjo) inlineRows.Y(selectedTable.ToLower());
            // rowNumber is incremented once per parent before the child loop, so all children of
            // one parent share the same row number.
            ++rowNumber;
            for (int selectedIndex = 0; selectedIndex < selectedRows.u(); ++selectedIndex)
            {
              // Each child output repeats the parent values and adds the first entry of every
              // other inline collection.
              this.AddEntityValues(this.entitySet, row, rowNumber);
              QrF selectedRow = (QrF) selectedRows.W(selectedIndex);
              this.AddEntityValues(selectedTable, selectedRow, rowNumber);
              Qjd names = inlineRows.r();
              while (names.oE())
              {
                string name = (string) names.of();
                if (!Quj.i(name, selectedTable))
                {
                  Qjo otherRows = (Qjo) inlineRows.Y(name);
                  if (otherRows.u() > 0)
                    this.AddEntityValues(name, (QrF) otherRows.W(0), rowNumber);
                }
              }
              // Q.od and j.Clear run only when limit is 0 or rowNumber is within it. The token
              // "rowNumber|nextPage", for example "25|Orders?$skiptoken=x", lets W resume
              // numbering on the next call.
              if (!(rowNumber > limit && limit > 0))
              {
                if (!Qbb.Pt(nextPage))
                  this.Q.bt("rows@next", string.Concat((object) rowNumber, (object) "|", (object) nextPage));
                this.Q.od();
                this.j.Clear();
              }
            }
          }
          else
          {
            ++rowNumber;
            this.AddEntityValues(this.entitySet, row, rowNumber);
            Qjd names = inlineRows.r();
            bool hasInlineRow = false;
            while (names.oE())
            {
              string name = (string) names.of();
              Qjo otherRows = (Qjo) inlineRows.Y(name);
              if (otherRows.u() > 0)
              {
                hasInlineRow = true;
                this.AddEntityValues(name, (QrF) otherRows.W(0), rowNumber);
              }
            }
            // The row is skipped when it is over the limit or no inline collection had any entry.
            // j is cleared on both paths.
            if (!(rowNumber > limit && limit > 0 || !hasInlineRow))
            {
              if (!Qbb.Pt(nextPage))
                this.Q.bt("rows@next", string.Concat((object) rowNumber, (object) "|", (object) nextPage));
              this.Q.od();
              this.j.Clear();
            }
            else
            {
              this.j.Clear();
            }
          }
        }
        else
        {
          // Plain rows carry an empty table name, and their values are added only when within the
          // limit.
          ++rowNumber;
          if (!(rowNumber > limit && limit > 0))
          {
            this.AddEntityValues("", row, rowNumber);
            if (!Qbb.Pt(nextPage))
              this.Q.bt("rows@next", string.Concat((object) rowNumber, (object) "|", (object) nextPage));
            this.Q.od();
            this.j.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Copies a row's values under tableName through s with the prefix stripped. entry:id (only
    /// when p) and entry:inline* drop "entry:". entry:entry_etag becomes "etag". Every properties:,
    /// odata:, x: and oauth: name loses its prefix.
    /// </summary>
    private void AddEntityValues(string tableName, QrF row, int rowNumber)
    {
      Qjo entryNames = row.j("entry:*");
      for (int index = 0; index < entryNames.u(); ++index)
      {
        string name = (string) entryNames.W(index);
        if (name.StartsWith("entry:"))
        {
          // && binds tighter than ||, so entry:inline* names are copied even when p is false.
          if (this.p && name.Equals("entry:id") || name.StartsWith("entry:inline"))
          {
            string valueName = Qbb.X(name, "entry:", "");
            this.s(tableName, valueName, row.W(name, 1));
          }
          else if (name.Equals("entry:entry_etag"))
          {
            string valueName = Qbb.X(name, "entry:entry_", "");
            this.s(tableName, valueName, row.W(name, 1));
          }
        }
      }
      Qjo propertyNames = row.j("properties:*");
      for (int index = 0; index < propertyNames.u(); ++index)
      {
        string name = (string) propertyNames.W(index);
        if (name.StartsWith("properties:"))
        {
          string valueName = Qbb.X(name, "properties:", "");
          this.s(tableName, valueName, row.W(name, 1));
        }
      }
      Qjo odataNames = row.j("odata:*");
      for (int index = 0; index < odataNames.u(); ++index)
      {
        string name = (string) odataNames.W(index);
        string valueName = Qbb.X(name, "odata:", "");
        this.s(tableName, valueName, row.W(name, 1));
      }
      Qjo extraNames = row.j("x:*");
      for (int index = 0; index < extraNames.u(); ++index)
      {
        string name = (string) extraNames.W(index);
        string valueName = Qbb.X(name, "x:", "");
        this.s(tableName, valueName, row.W(name, 1));
      }
      Qjo oauthNames = row.j("oauth:*");
      for (int index = 0; index < oauthNames.u(); ++index)
      {
        string name = (string) oauthNames.W(index);
        string valueName = Qbb.X(name, "oauth:", "");
        this.s(tableName, valueName, row.W(name, 1));
      }
      string count = row.q("odata:count");
      if (!Qbb.Pt(count))
        this.s(tableName, "count", count);
      // For example, with cbo set, rowNumber 10 and nextpage "u", rows@next becomes "10|u".
      // Without cbo it is just "u".
      if (!Qbb.Pt(row.W("meta:nextpage", 1)))
      {
        string nextName = "rows@next";
        string nextValue = this.cbo ? rowNumber.ToString() + "|" + row.W("meta:nextpage", 1) : row.W("meta:nextpage", 1);
        this.W(nextName, nextValue);
      }
    }

    /// <summary>
    /// Splits on commas into a Qjo, keeping the item order. No trimming is done here.
    /// </summary>
    private Qjo SplitList(string list)
    {
      string[] items = Qbb.Dq(list, ",");
      Qjo result = new Qjo();
      for (int index = 0; index < items.Length; ++index)
        result.Add((object) items[index]);
      return result;
    }

    /// <summary>
    /// Reads the three comma lists from the first metadata entry. If navtables and navtargets
    /// differ in count, nothing is recorded. If naviscollection is shorter, the missing entries
    /// default to "true". For example, tables "A,B" with naviscollection "false" give A→false and
    /// B→true.
    /// </summary>
    private void ReadNavigationProperties(QrF tableInfo)
    {
      string[] tables = new string[0];
      string[] targets = new string[0];
      string[] isCollection = new string[0];
      if (!Qbb.Pt(tableInfo.q("navtables")))
        tables = Qbb.Dq(tableInfo.q("navtables"), ",");
      if (!Qbb.Pt(tableInfo.q("navtargets")))
        targets = Qbb.Dq(tableInfo.q("navtargets"), ",");
      if (!Qbb.Pt(tableInfo.q("naviscollection")))
        isCollection = Qbb.Dq(tableInfo.q("naviscollection"), ",");
      if (tables.Length != targets.Length)
        return;
      for (int index = 0; index < tables.Length; ++index)
      {
        this.navigationTargets.s(tables[index], targets[index]);
        if (isCollection.Length > index)
          this.navigationIsCollection.s(tables[index], isCollection[index]);
        else
          this.navigationIsCollection.s(tables[index], "true");
      }
    }

    /// <summary>
    /// Receives each row produced by the Kf calls that are passed this as their iE, and appends it
    /// to C for the caller to read.
    /// </summary>
    public void ld(QLj t)
    {
      QrF row = ((QLu) (object) t).N();
      this.C.Add((object) row);
    }
  }
}
