/*
 * Runs an OData entity search for the current query and turns the results into output rows.
 * Initialize reads the connection and query settings through the language.service
 * ConnectionService and builds QueryParams step by step: URL type, paging, navigation path, key
 * columns, select and expand options, filter and table href. Along the way it calls context.nA
 * with GetColumnsOperation2, GetTablesOperation and finally SearchEntityCommand. Each call clears
 * base.EntityRecords first and reads it afterwards, with records arriving through AddResult.
 * ProcessResults then writes each returned record, merged with any inline navigation data, through
 * OutputRow, using the maps filled by LoadNavigationProperties. Later steps overwrite QueryParams
 * keys that earlier steps set, so their order decides which URL type wins.
 */
using System;
using System.Web;

namespace ODataConnector {
  /// <summary>
  /// Works on QueryParams, EntityRecords, UseIdUrl, BaseUrl and PrefixNextLink from
  /// ODataQueryBuilder; the fields declared at the bottom carry state from Initialize into
  /// ProcessResults.
  /// </summary>
  class SearchCommand : ODataQueryBuilder, IAction, IConfigurable {
    /// <summary>
    /// Set in Initialize from the '_connection' entry and read again in the same call for
    /// connectionobject, navigatefromurl and pseudocolumns.
    /// </summary>
    private ConnectionInfo connection;
    /// <summary>
    /// base.Initialize runs first, then this class's Initialize with the same context, which
    /// performs the whole search.
    /// </summary>
    public void ExecuteSearch(ActionContext context) {
      base.Initialize(context);
      Initialize(context);
    }
    /// <summary>
    /// All GetColumnsOperation2 and GetTablesOperation calls must finish before SearchEntityCommand
    /// runs, because every call clears and refills base.EntityRecords and only the last result is
    /// passed on.
    /// </summary>
    public void Initialize(ActionContext context) {
      ConnectionService service = (ConnectionService)context.Wn("language.service");
      this.connection = service.TL("_connection");
      ConnectionInfo query = service.TL("_query");
      this.tableName = query.WZ("table");
      // 'entityset' and a urltype of 'search' are the defaults; the id, directurl and rows@next
      // blocks below may replace 'url' and 'urltype'.
      QueryParams.kg("entityset", this.tableName);
      // rowCount and limit are handed to ProcessResults. rowCount only becomes non-zero when a
      // paging link carries a count prefix, and limit stays 0, meaning no cap, unless the query
      // has a limit.
      int rowCount = 0;
      int limit = 0;
      QueryParams.kg("urltype", "search");
      string nextUrl;
      //grab optional url parameter
      bool flag = PayloadUtil.IB(context.TJ("id")) || !this.UseIdUrl;
      // Taken only when an id input exists and UseIdUrl is true; otherwise urltype stays 'search'.
      if(!flag) { //id is present
        QueryParams.kg("url", context.TJ("id"));
        QueryParams.kg("urltype", "id");
      }

      //If the InlineData is set, treat this as json/xml
      flag = PayloadUtil.IB(context.TJ("inlinedata"));
      if(!flag) {
        QueryParams.kg("data", context.TJ("inlinedata")); 
      }

      //grab optional url parameter
      flag = PayloadUtil.IB(context.TJ("directurl"));
      // A directurl replaces any id URL set above, and an explicit urltype input then replaces
      // 'direct'.
      if(!flag) { //directurl is present
        QueryParams.kg("directurl", context.TJ("directurl"));
        QueryParams.kg("url", context.TJ("directurl"));
        QueryParams.kg("urltype", "direct");
        flag = PayloadUtil.IB(context.TJ("urltype"));
        if(!flag) {
          QueryParams.kg("urltype", context.TJ("urltype"));
        }
      }

      //grab optional paging urls
      flag = PayloadUtil.IB(context.TJ("rows@next"));
      // Checked last, so a paging link wins over id and directurl. Because it also sets directurl,
      // the top, skip, select, expand, orderby and count options further down are not added.
      if(!flag) {
        nextUrl = context.TJ("rows@next");
        rowCount = 0;
        flag = PayloadUtil.IB(query.WZ("limit"));
        if(!flag) {
          limit = PayloadUtil.IQ(query.WZ("limit"));
          // PrefixNextLink makes OutputRow put the row count in front of the next-page link, which
          // is how the count comes back into this block on the following call.
          this.PrefixNextLink = true;
        }
        // The value has the form rowCount + '|' + link that ProcessResults and OutputRow write.
        // For '25|link', 25 becomes rowCount and the text after the '|' becomes nextUrl, so the
        // limit is checked against the running total across pages.
        flag = nextUrl.IndexOf("|") > -1;
        if(flag) { //Remove row count from url
          rowCount = PayloadUtil.IQ(StringUtil.H(nextUrl, 0, nextUrl.IndexOf("|")));
          nextUrl = StringUtil.o(nextUrl, nextUrl.IndexOf("|") + 1);
        }
        QueryParams.kg("url", nextUrl);
        QueryParams.kg("directurl", nextUrl);
        QueryParams.kg("urltype", "direct");
      }

      // query:table is reset to the original table here and again before the key lookup, because
      // the navigation block points it at another table.
      QueryParams.kg("query:table", query.WZ("table")); //Original Table Name
      QueryParams.kg("connectionobject", this.connection.WZ("connectionobject"));

      base.EntityRecords.Clear();
      context.nA(new GetColumnsOperation2(), QueryParams, this);
      // The first record of the column result serves as the metadata record that holds navtables,
      // navtargets and naviscollection.
      DataRecord metadata = (DataRecord)base.EntityRecords.o(0);

      //Get the navigation properties to determine relationship between Entities
      this.LoadNavigationProperties(metadata);
      //Retrieves the navigation path 
      string navigateUrl = "";
      string navTable = "";
      // The navigation path is resolved only for a plain search (no id, direct or paging URL) and
      // only when the connection has navigatefromurl.
      flag = !QueryParams.WZ("urltype").Equals("search") || PayloadUtil.IB(this.connection.WZ("navigatefromurl"));
      if(!flag) {
        navigateUrl = this.connection.WZ("navigatefromurl");
        // A trailing '/' is dropped first so that LastIndexOf finds the separator before the
        // entity segment.
        flag =  (navigateUrl.LastIndexOf("/") + 1 == navigateUrl.Length);
        if(flag) {
          navigateUrl = StringUtil.H(navigateUrl, 0, navigateUrl.Length - 1);
        }
        // The entity name lies between the last '/' and the last '('. For 'svc/Customers(1)',
        // nameStart is 4 and keyStart is 13; a value with no '(' after the last '/' is rejected.
        int nameStart = navigateUrl.LastIndexOf("/") + 1;
        int keyStart = navigateUrl.LastIndexOf("(");
        flag = nameStart != -1 && keyStart != -1 && nameStart < keyStart;
        if(!flag) {
          throw LocalizedMessages.CreateException("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", new object[0]);
        }
        navTable = StringUtil.H(navigateUrl, nameStart, keyStart);

        // Fetches the columns of the navigated-from table to look for a link back to the queried
        // table.
        QueryParams.kg("query:table", navTable); //Set to new temp table name
        QueryParams.kg("connectionobject", this.connection.WZ("connectionobject"));

        base.EntityRecords.Clear();
        context.nA(new GetColumnsOperation2(), QueryParams, this);

        bool found = false;
        for(int i = 0; i < base.EntityRecords.m(); i++) {
          DataRecord column = (DataRecord)base.EntityRecords.o(i);
          string intName = column.P("other:int_columnname");
          flag = !PayloadUtil.IB(intName);
          if(!flag) {
            intName = column.P("columnname");
          }
          string columnName = column.P("columnname");
          // A column matches when its internal name (or its column name, if the internal name is
          // blank) equals the queried table ignoring case, and its column name starts with
          // 'Inline'. Offset 6 is the length of 'Inline'; that remainder is appended to
          // navigateUrl as a further segment.
          flag = intName.ToLower().Equals(query.WZ("table").ToLower()) && columnName.StartsWith("Inline");
          if(flag) {
            navigateUrl = navigateUrl + "/" + StringUtil.o(columnName, 6);
            found = true;
            break;
          }
        }
        flag = found;
        // If no Inline column matched, the data URL has no relationship to the table and the
        // search stops with an error.
        if(!flag) {
          throw LocalizedMessages.CreateException("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", new object[] { query.WZ("table") });
        }
      }

      ObjectList keyColumns = new ObjectList();
      // Key columns are collected only when UseIdUrl is false, since entities are then addressed
      // by key values rather than by an id URL.
      flag = this.UseIdUrl;
      if(!flag) {
        QueryParams.kg("query:table", query.WZ("table"));
        QueryParams.kg("connectionobject", this.connection.WZ("connectionobject"));

        base.EntityRecords.Clear();
        context.nA(new GetColumnsOperation2(), QueryParams, this);
        string keyNames = "";
        string keyTypes = "";
        for(int i = 0; i < base.EntityRecords.m(); i++) {
          DataRecord column = (DataRecord)base.EntityRecords.o(i);
          bool isKey = PayloadUtil.G(column.P("iskey"), false);
          //Try to grab the columnname from the int_columnname first.  If the column name is an attribute it will be correct here, if not this will be modified below.
          string columnName = column.P("other:int_columnname");
          flag = !PayloadUtil.IB(columnName);
          if(!flag) {
            columnName = column.P("columnname");
          }
          // When DataSourceDataType is blank, the type falls back to the Edm name derived from
          // systemdatatype.
          string dataType = column.P("other:DataSourceDataType");
          flag = !PayloadUtil.IB(dataType);
          if(!flag) {
            dataType = ODataQueryBuilder.ToEdmTypeName(column.P("systemdatatype"));
          }

          // "MelmeTro.Id" is never treated as a key, even when it is marked iskey.
          flag = !isKey || columnName.Equals("MelmeTro.Id");
          if(!flag) {
            // Names and types are joined with commas in the same order, so two keys give keynames
            // 'A,B' and keytypes 'tA,tB'. Position i in each list describes the same column.
            flag = (keyNames.Length == 0);
            if(flag) {
              keyNames = keyNames + columnName;
              keyTypes = keyTypes + dataType;
            } else {
              keyNames = keyNames + "," + columnName;
              keyTypes = keyTypes + "," + dataType;
            }
            keyColumns.Add(columnName);
          }
        }
        QueryParams.kg("keynames", keyNames);
        QueryParams.kg("keytypes", keyTypes);
      }
      
      //Get the ODataSelect for the requested table.
      string select = query.WZ("ODataSelect");
      //Get the ODataExpand for the requested table.
      string expand = query.WZ("ODataExpand");
      // joinedTables is filled only when the query has an ODataExpand; ProcessResults uses it to
      // pick the primary navigation table and to decide whether inline rows are merged.
      flag = expand.Length > 0;
      if(flag) {
        this.joinedTables = this.SplitList(query.WZ("ODataJoinedTables"));
      }

      // Paging and shaping options are added only when no direct URL is set.
      flag = PayloadUtil.IB(QueryParams.WZ("directurl"));
      if(flag) {
        // A limit becomes 'top' and also turns on PrefixNextLink, so later page links carry the
        // running row count.
        flag = PayloadUtil.IB(query.WZ("limit"));
        if(!flag) {
          QueryParams.kg("top", query.WZ("limit"));
          limit = PayloadUtil.IQ(query.WZ("limit"));
          this.PrefixNextLink = true;
        }
        QueryParams.kg("skip", query.WZ("offset"));

        flag = PayloadUtil.IB(select);
        if(!flag) {
          // Each key column missing from a non-blank select is appended, so select 'Name' with key
          // 'OrderID' becomes 'Name,OrderID'. The test is a substring search: a key whose name
          // occurs anywhere in the select text counts as present.
          for(int i = 0; i < keyColumns.m(); i++) {
            string keyName = (string)keyColumns.o(i);
            flag = !(select.IndexOf(keyName) == -1);
            if(!flag) {
              select += "," + keyName;
            }
          }
        }
        
        QueryParams.kg("select", select);
        flag = expand.Length > 0;
        if(flag) { 
          QueryParams.kg("expand", expand);
        }
        QueryParams.kg("orderby", query.WZ("ODataOrderBy"));
        QueryParams.kg("count", query.WZ("ODataCount"));
      }
      // The query filter is set on every path, including direct and paging URLs.
      QueryParams.kg("filter", query.WZ("ODataFilter"));

      flag = PayloadUtil.IB(this.connection.WZ("pseudocolumns"));
      if(!flag) {
        // Only the exact pseudocolumns value '*=*' lets a Filter input replace the query's
        // ODataFilter.
        flag = !this.connection.WZ("pseudocolumns").Equals("*=*");
        if(!flag) {
          flag = PayloadUtil.IB(context.TJ("Filter"));
          if(!flag) {
            QueryParams.kg("filter", context.TJ("Filter"));
          }
        }
      }

      flag = PayloadUtil.IB(context.TJ("QueryOptions"));
      if(!flag) {
        QueryParams.kg("customqueryoptions", QueryParams.WZ("QueryOptions"));
      }

      string tableHref = "";
      // tablename is the navigated-from table when one was resolved, otherwise the queried table,
      // so GetTablesOperation describes the entity set the request will actually hit.
      flag = !PayloadUtil.IB(navTable);
      if(!flag) {
        string entityTable = query.WZ("table");
        flag = !(entityTable == null);
        if(!flag) {
          entityTable = query.WZ("table");
        }
        QueryParams.kg("tablename", entityTable);
      }
      else {
        QueryParams.kg("tablename", navTable);
      }
      QueryParams.kg("connectionobject", this.connection.WZ("connectionobject"));

      base.EntityRecords.Clear();
      context.nA(new GetTablesOperation(), QueryParams, this);
      flag = base.EntityRecords.m() > 0;
      if(flag) {
        DataRecord table = (DataRecord)base.EntityRecords.B(0);
        tableHref = table.P("tablehref");
        QueryParams.kg("kind", table.P("tablekind"));
        // If the table record has no href, the code falls back to a tablehref input and then to
        // BaseUrl plus the table name.
        flag = !PayloadUtil.IB(tableHref);
        if(!flag) {
          tableHref = context.TJ("tablehref");
          flag = !PayloadUtil.IB(tableHref);
          if(!flag) {
            tableHref = this.BaseUrl + (table.P("TableName"));
          }
        }

        //Use the OData feed URL to make the navigation link whole web address instead of just a filepath.
        flag = !QueryParams.WZ("urltype").Equals("search");
        if(!flag) {
          QueryParams.kg("url", tableHref);
          QueryParams.kg("urltype", "entityhref");
          QueryParams.kg("tablename", table.P("TableName"));
          flag = PayloadUtil.IB(navigateUrl);
          if(!flag) {
            // A relative navigation path is placed next to the table href. Any trailing '/' is
            // removed from tableHref, StringUtil.H receives tableHref with 0 and its last '/'
            // index, and '/' plus navigateUrl is appended.
            flag = navigateUrl.ToLower().StartsWith("http://") || navigateUrl.ToLower().StartsWith("https://");
            if(!flag) {
              int slashIndex = tableHref.LastIndexOf("/");
              flag = !(slashIndex == tableHref.Length - 1);
              if(!flag) {
                tableHref = StringUtil.H(tableHref, 0, tableHref.Length - 1);
                slashIndex = tableHref.LastIndexOf("/");
              }
              navigateUrl = StringUtil.H(tableHref, 0, slashIndex) + "/" + navigateUrl;
            }
            QueryParams.kg("url", navigateUrl);
          }
        }
        QueryParams.kg("tablehref", tableHref);
      }

      // Runs only after every URL setting is final, just before the search call.
      this.DetectODataVersion(QueryParams);

      base.EntityRecords.Clear();
      context.nA(new SearchEntityCommand(), QueryParams, this);
      // The results are copied because ProcessResults reuses base.EntityRecords for the inline
      // searches.
      ObjectList results = this.CopyList(base.EntityRecords);

      //Parse the resulting document
      this.ProcessResults(results, rowCount, limit);
    }
    /// <summary>
    /// Builds a fixed rsb:info text describing wildcard inputs plus an id output and wildcard
    /// outputs; no instance state is read.
    /// </summary>
    public string GetDescription() {
      DescriptionBuilder info = new DescriptionBuilder();
      info.gL("<rsb:info                     " +
            "desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      info.gL("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.gL("<output name='id'             desc='Id of the returned entity.' />");
      info.gL("<output name='*'              desc='Entities may be returned with many values.' />");
      info.gL("</rsb:info>");
      string result = info.ToString();

      return result;
    }


    /// <summary>
    /// rowCount continues from the count carried by the paging link. Each emitted row raises it,
    /// and the new value is written into rows@next so that the next call resumes from there.
    /// </summary>
    private void ProcessResults(ObjectList records, int rowCount, int limit) {
      string primaryTable = "";
      bool flag;
      // The primary table is the first navigation table that is in joinedTables and whose
      // collection flag passes PayloadUtil.G with true as the second argument; the loop stops at
      // the first match.
      for(KeyEnumerator keys = this.navigationIsCollection.N(); keys.WJ(); ) {
        string key = (string)keys.Wy();
        string target = this.navigationTargets.N(key);
        flag = PayloadUtil.G(this.navigationIsCollection.N(key), true);
        if(flag) {
          bool isJoined = this.joinedTables.Contains(key);
          if(isJoined) { //this is a navigation table
            primaryTable = key;
            break;
          }
        }
      }

      ConnectionService service = (ConnectionService)this.Engine.Wn("language.service");
      ConnectionInfo connectionInfo = service.TL("_connection");

      string nextPage = "";
      // The next-page link is read only from the last record; an empty result leaves it empty, so
      // no rows@next is written.
      if(records.m() > 0) {
        DataRecord last = (DataRecord)records.B(records.m() - 1);
        nextPage = last.P("meta:nextpage");
      }

      for(int i = 0; i < records.m(); i++) {
        DataRecord record = (DataRecord)records.B(i);

        //Get the rows
        NameList inlineRows = new NameList();

        //Pull out the Inline Data which will need to be referenced as a collection later when outputting rows.
        ObjectList inlineColumns = record.X("odata:inline*");

        if(inlineColumns.m() > 0) {
          // Offset 12 is the length of 'odata:inline'. The remainder is compared with the
          // lower-cased navigation targets to recover the navigation table name, which becomes the
          // lower-cased table key.
          for(int j = 0; j < inlineColumns.m(); j++) {
            string inlineColumn = (string)inlineColumns.o(j);
            string navName = inlineColumn;
            navName = StringUtil.o(navName, 12);

            string tableKey = navName;
            //Apply the mappings from the column name defined in metadata
            for(KeyEnumerator keys = this.navigationTargets.N(); keys.WJ(); ) {
              string key = (string)keys.Wy();
              string target = this.navigationTargets.N(key);
              flag = target.ToLower().Equals(navName);
              if(flag) {
                tableKey = key.ToLower();
                break;
              }
            }

            // The primary table's inline data is searched as an entity href and all other inline
            // data as an id; each result list is stored under its table key.
            flag = PayloadUtil.IB(primaryTable) || !primaryTable.ToLower().Equals(tableKey);
            if(!flag) {
              QueryParams.kg("urltype", "entityhref");
            } else {
              QueryParams.kg("urltype", "id");
            }

            QueryParams.kg("data", record.P(inlineColumn));

            base.EntityRecords.Clear();
            this.Engine.nA(new SearchEntityCommand(), QueryParams, this);
            inlineRows.Y(tableKey, this.CopyList(base.EntityRecords));
          }
        }

        //Special Handeling of Routes that are 1 to Many so that the results are output per row of the 1... evaluate each row of the 1 and output it as a record.
        flag = this.joinedTables.m() > 0 && inlineRows.P() > 0;
        if(flag) {
          // The primary branch needs this record to carry the primary table's inline column.
          // rowCount rises once per record, so all rows emitted for its primary rows share one
          // number.
          flag = PayloadUtil.IB(primaryTable) || !inlineColumns.Contains("odata:inline" + this.navigationTargets.N(primaryTable).ToLower());
          if(!flag) { //Primary Table... output one stream of records per Primary Table record.
            ObjectList primaryRows = (ObjectList)inlineRows.r(primaryTable.ToLower());
            rowCount += 1;
            // For each primary row, the main record, that primary row and the first row of every
            // other inline list are written together, so 3 primary rows give 3 output rows.
            for(int j = 0; j < primaryRows.m(); j++) {
              this.OutputRow(this.tableName, record, rowCount);
              DataRecord primaryRow = (DataRecord)primaryRows.o(j);
              this.OutputRow(primaryTable, primaryRow, rowCount);
              for(KeyEnumerator keys = inlineRows.i(); keys.WJ(); ) {
                string tableKey = (string)keys.Wy();
                flag = !StringUtil.F(tableKey, primaryTable); //Only process the non-primary results
                if(flag) {
                  ObjectList rows = (ObjectList)inlineRows.r(tableKey);
                  if(rows.m() > 0) {
                    this.OutputRow(tableKey, (DataRecord)rows.o(0), rowCount);
                  }
                }
              }
              // Rows are finished only while the count is within the limit: with limit 10, a
              // rowCount of 11 is not emitted. A limit of 0 means no cap.
              flag = rowCount > limit && limit > 0;
              if(!flag) {
                flag = PayloadUtil.IB(nextPage);
                if(!flag) {
                  this.Engine.ML("rows@next", rowCount + "|" + nextPage);
                }
                this.Engine.Tg();
                this.UsedNames.Clear();
              }
            }
          } else { //Secondary Table... output one stream of records per each set of rows
            // Secondary branch: one row per record, combining the record with the first row of
            // each non-empty inline list. A record whose lists are all empty is dropped, but
            // UsedNames is still cleared.
            rowCount += 1;
            this.OutputRow(this.tableName, record, rowCount);
            //Create a single output row from the first item of each list
            bool hasRows = false;
            for(KeyEnumerator keys = inlineRows.i(); keys.WJ(); ) {
              string tableKey = (string)keys.Wy();
              ObjectList rows = (ObjectList)inlineRows.r(tableKey);
              bool hasItems = rows.m() > 0;
              if(hasItems) {
                hasRows = true;
                this.OutputRow(tableKey, (DataRecord)rows.o(0), rowCount);
              }
            }
            flag = (rowCount > limit && limit > 0) || !hasRows;
            if(!flag) {
              flag = PayloadUtil.IB(nextPage);
              if(!flag) {
                this.Engine.ML("rows@next", rowCount + "|" + nextPage);
              }
              this.Engine.Tg();
              this.UsedNames.Clear();
            } else {
              this.UsedNames.Clear();
            }
          }
        } else {
          // Without joins, each record is counted before the limit check and written with an empty
          // table prefix, so with limit 5 the sixth and all later records are skipped.
          rowCount += 1;
          flag = rowCount > limit && limit > 0;
          if(!flag) {
            this.OutputRow("", record, rowCount);
            flag = PayloadUtil.IB(nextPage);
            if(!flag) {
              this.Engine.ML("rows@next", rowCount + "|" + nextPage);
            }
            this.Engine.Tg();
            this.UsedNames.Clear();
          }
        }       
      }
    }
    /// <summary>
    /// Adds one record's fields as columns under the given table prefix, taking the groups in a
    /// fixed order: entry, properties, odata, x, oauth, then count and the next-page link.
    /// </summary>
    private void OutputRow(string table, DataRecord record, int rowCount) {
      string count = "";
      //Get all 'entry' fields
      ObjectList names = record.X("entry:*");
      for(int i = 0; i < names.m(); i++) {
        string name = (string)names.o(i);
        bool flag = name.StartsWith("entry:");
        if(flag) {
          // Of the entry fields, only entry:id (when UseIdUrl is on) and entry:inline* are passed
          // with the 'entry:' prefix, and entry:entry_etag with 'entry:entry_'; all other entry
          // fields are left out.
          flag = (this.UseIdUrl && name.Equals("entry:id")) || name.StartsWith("entry:inline");
          if(flag) {
            string column = PayloadUtil.S(name, "entry:", "");
            this.AddPrefixedColumn(table, column, record.w(name, 1));
          }
          else {
            flag = name.Equals("entry:entry_etag");
            if(flag) {
              string column = PayloadUtil.S(name, "entry:entry_", "");
              this.AddPrefixedColumn(table, column, record.w(name, 1));
            }
          }
        }
      }

      //Get all 'properties' fields
      names = record.X("properties:*");
      for(int i = 0; i < names.m(); i++) {
        string name = (string)names.o(i);
        bool flag = name.StartsWith("properties:");
        if(flag) {
          string column = PayloadUtil.S(name, "properties:", "");
          this.AddPrefixedColumn(table, column, record.w(name, 1));
        }
      }

      names = record.X("odata:*");
      for(int i = 0; i < names.m(); i++) {
        string name = (string)names.o(i);
        string column = PayloadUtil.S(name, "odata:", "");
        this.AddPrefixedColumn(table, column, record.w(name, 1));
      }

      names = record.X("x:*");
      for(int i = 0; i < names.m(); i++) {
        string name = (string)names.o(i);
        string column = PayloadUtil.S(name, "x:", "");
        this.AddPrefixedColumn(table, column, record.w(name, 1));
      }

      //Get all 'oauth' fields
      ObjectList oauthNames = record.X("oauth:*");
      for(int i = 0; i < oauthNames.m(); i++) {
        string name = (string)oauthNames.o(i);
        string column = PayloadUtil.S(name, "oauth:", "");
        this.AddPrefixedColumn(table, column, record.w(name, 1));
      }

      // odata:count is also added under the name 'count' when it is present.
      count = record.P("odata:count");
      bool hasValue = PayloadUtil.IB(count);
      if(!hasValue) {
        this.AddPrefixedColumn(table, "count", count);
      }

      //Grab the resulting next page
      hasValue = PayloadUtil.IB(record.w("meta:nextpage", 1));
      // With PrefixNextLink set, the link is written as rowCount + '|' + link, for example
      // '7|link' after the seventh row. This is the form Initialize splits on the next call.
      if(!hasValue) {
        this.AddUniqueColumn("rows@next", this.PrefixNextLink ? rowCount + "|" + record.w("meta:nextpage", 1) : record.w("meta:nextpage", 1));
      }
    }
    
    /// <summary>
    /// Copies the array from PayloadUtil.Xo (given value and ',') into an ObjectList, one entry per
    /// element, in order.
    /// </summary>
    private ObjectList SplitList(string value) {
      string[] parts = PayloadUtil.Xo(value, ",");
      ObjectList list = new ObjectList();
      for(int i = 0; i < parts.Length; i++) {
        list.Add(parts[i]);
      }
      return list;
    }
    /// <summary>
    /// Pairs navtables with navtargets by position into navigationTargets and stores each table's
    /// collection flag in navigationIsCollection. Nothing is loaded when the two lists differ in
    /// length. A table with no matching naviscollection entry gets 'true', so 2 tables with 1 flag
    /// give the second table 'true'.
    /// </summary>
    private void LoadNavigationProperties(DataRecord metadata) {
      string[] tables = new string[0];
      string[] targets = new string[0];
      string[] collections = new string[0];
      
      bool flag = PayloadUtil.IB(metadata.P("navtables"));
      if(!flag) {
          tables = PayloadUtil.Xo(metadata.P("navtables"), ",");
      }

      flag = PayloadUtil.IB(metadata.P("navtargets"));
      if(!flag) {
          targets = PayloadUtil.Xo(metadata.P("navtargets"), ",");
      }

      flag = PayloadUtil.IB(metadata.P("naviscollection"));
      if(!flag) {
          collections = PayloadUtil.Xo(metadata.P("naviscollection"), ",");
      }

      flag = (tables.Length == targets.Length);
      if(flag) {
        for(int i = 0; i < tables.Length; i++) {
          this.navigationTargets.w(tables[i], targets[i]);
          flag = collections.Length > i;
          if(flag) {
            this.navigationIsCollection.w(tables[i], collections[i]);
          }
          else {
            this.navigationIsCollection.w(tables[i], "true");
          }
        }
      }
    }    
    /// <summary>
    /// Appends the record from the wrapped item to base.EntityRecords, the list this class clears
    /// before each context.nA call and reads afterwards.
    /// </summary>
    public void AddResult(ConnectionInfo item) {
      DataRecord record = ((EntityWrapper)(object)item).t();
      base.EntityRecords.Add(record);
    }
    /// <summary>
    /// The queried table name, set in Initialize; ProcessResults passes it to OutputRow as the
    /// prefix for the main record in merged rows.
    /// </summary>
    private string tableName = "";
    /// <summary>
    /// Empty unless the query has an ODataExpand, and an empty list sends every record down the
    /// unmerged path.
    /// </summary>
    private ObjectList joinedTables = new ObjectList();
    private EntityMap<string, string> navigationTargets = new EntityMap<string, string>(); //Nav Table + NavTarget
    private EntityMap<string, string> navigationIsCollection = new EntityMap<string, string>(); //Nav Table + isCollection
  }
}
