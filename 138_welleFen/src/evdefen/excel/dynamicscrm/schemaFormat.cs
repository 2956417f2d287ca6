/*
 * Implements the operations of a data-source engine: table listing, column schema, option-set
 * listing, select queries, procedure calls and a forwarded call, plus two value formatters. Most
 * classes follow one pattern. Open calls Init and Prepare from the MyXFormat base, then passes a
 * request to req.CallBack with itself as the ResultSetReceiver. Each returned row arrives in
 * Receive and is buffered in a list, and Open then walks the buffer, writing output rows that each
 * end with Sync. Where an operation makes several callbacks into the same buffer, the buffer is
 * cleared before each one so results from different steps never mix. ExecuteSelect and GetColumns
 * both first resolve a user-facing table name to its internal name through ListTables before
 * querying.
 */
using System;
using System.Collections.Generic;
using System.Management;

using evdefen.schema;
using evdefen.nativex;
using evdefen.util;

namespace evdefen.excel.dynamicscrm {
#region MyEngine

#region ExecuteSelect
    /// <summary>
    /// Runs a select against one table. It resolves the table's internal name and loads its columns
    /// to learn the key, option and lookup columns. It then builds either a fetch XML document or
    /// query-expression parameters from the "_query" project. Each returned row is streamed to the
    /// output, with option values turned into labels when enabled.
    /// </summary>
    class ExecuteSelect : MyXFormat, ResultSetReceiver, ResponseProvider {

      public void Open(DataRequest req) {
        Init(req);
        LanguageService lanSvc = (LanguageService)req.GetObject("language.service");
        // sc carries the parsed query: the limit, join settings, aggregate text and the generated
        // fetch fragments read further down.
        Curl sc = lanSvc.GetProject("_query");
        // Either name option means a column whose display name differs from its internal name must
        // be translated when rows are emitted (see the types filter below).
        bool usedisplay = Cnvrt.ToBoolean(this.s.Value("usedisplaynames"), false);
        bool usesimple = Cnvrt.ToBoolean(this.s.Value("usesimplenames"), false);
        SchemaCollector collector = SchemaCollector.Create(EngineName);
        Prepare(collector);

        // contexts is filled by Receive during each callback; clearing it first keeps the table
        // list apart from any earlier rows.
        contexts.Clear();
        this.data.Add("tablename", req.Value("Table"));
        req.CallBack(new ListTables(), this.data, (ResultSetReceiver)this);

        int num = 0;
        // Finds the requested table by comparing display names case-insensitively; the first match
        // sets both the entity set and the query table.
        while (num < contexts.Size()) {
          CurlItem cnt = (CurlItem) contexts.GetAt(num);
          if (cnt.Value("tablename").ToLower().Equals(req.Value("Table").ToLower())) {
            this.data.Add("entityset", FixTablename(cnt.Value("internaltablename")));
            this.data.Add("query:table", FixTablename(cnt.Value("internaltablename")));
            break;
          }
          num++;
        }

        // When no listed table matches, the requested name itself is used, passed through
        // FixTablename like a listed one.
        if (Cnvrt.IsEmpty(this.data.Value("entityset"))) {
          this.data.Add("entityset", FixTablename(req.Value("table")));
          this.data.Add("query:table", FixTablename(req.Value("table")));
        }

        // Option-set values are turned into labels unless UseNameForPickListValue is set to false;
        // the default is true.
        bool useLabels = Cnvrt.ToBoolean(this.s.Value("UseNameForPickListValue"), true);

        String select = "";
        String orderby = "";

        contexts.Clear();
        req.CallBack(new ListColumns(), this.data, (ResultSetReceiver)this);
        // Walks the column list to build the types list used to rewrite each row's values, and to
        // find the key column.
        for (int f = 0; f < contexts.Size(); f++) {
          CurlItem cnx = (CurlItem) contexts.GetAt(f);
          ColumnInfo add = new ColumnInfo();
          // The data source type is lowercased here, and GetDisplayValue receives it in that form.
          add.DataSourceType = cnx.Value("datasourcedatatype").ToLower();

          // Both names are lowercased, so row values are later looked up by the lowercased
          // internal name.
          add.InternalName = cnx.Value("internalcolumnname").ToLower();
          add.Name = cnx.Value("columnname").ToLower();
          add.Values = cnx.Value("values");

          // A column goes into types when renaming applies and its internal and display names
          // differ, when it has option values, or when it is the key; all other columns pass
          // through unchanged.
          if (
            ((usedisplay || usesimple)
             &&
            !add.InternalName.Equals(add.Name))
            ||
            (
              (!Cnvrt.IsEmpty(add.Values)
              ||
              cnx.Value("iskey").Equals("true"))
            )
          ) {
            this.types.Add(add);
          }

          String internalName = cnx.Value("internalcolumnname");


          // Columns that combine several fields (containing JOIN_SEARCHER) get no cache entry. For
          // Lookup, Owner and Customer columns a trailing "_id" is dropped, so "ownerid_id" is
          // cached as "cache:ownerid" with its data source type.
          if (!internalName.Contains(MyXFormat.JOIN_SEARCHER)) {
            if ((cnx.Value("datasourcedatatype").Equals("Lookup") || cnx.Value("datasourcedatatype").Equals("Owner") || cnx.Value("datasourcedatatype").Equals("Customer")) && internalName.ToLower().EndsWith("_id")) {
              internalName = internalName.Substring(0, internalName.Length - 3);
            }
            data.Add("cache:" + internalName, cnx.Value("datasourcedatatype"));
          }

          // If more than one column is flagged as key, the last one sets select and orderby.
          if (cnx.Value("iskey").Equals("true")) {
            select = add.InternalName;
            orderby = add.Name;
          }

        }

        // queryLimit is the page size: 5000 unless the pagesize setting overrides it. queryRecords
        // is the query's row limit, also 5000 by default. When no pagecount is set and the limit
        // is positive and below the page size, the page size shrinks to the limit. So limit 100
        // with no pagesize gives pagesize "100", while a limit of 0 or 8000 leaves it untouched.
        int queryLimit = 5000;

        if (!Cnvrt.IsEmpty(this.s.Value("pagesize")))
          queryLimit = Cnvrt.ToInt32(s.Value("pagesize"));

        int queryRecords = 5000;

        if (!Cnvrt.IsEmpty(sc.Value("limit"))) {
          queryRecords = Cnvrt.ToInt32(sc.Value("limit"));
          // The limit is forwarded as "top" whenever present, even when it does not change the
          // page size.
          this.data.Add("top", sc.Value("limit"));
        }
        if (Cnvrt.IsEmpty(this.data.Value("pagecount"))) {
          if (queryRecords > 0 && queryRecords < queryLimit) {
            this.data.Add("pagesize", queryRecords.ToString());
          }
        }


        // Fetch XML is the default; only a QueryMethod of "queryexpression", in any case, switches
        // to query-expression parameters.
        Boolean isSingleEntity = true;

        if (!Cnvrt.IsEmpty(this.s.Value("QueryMethod")) && this.s.Value("QueryMethod").ToLower().Equals("queryexpression")) {
          isSingleEntity = false;
        }


        String left = "";
        String right = "";

        String linkfrom = "";
        String linkto = "";


        Boolean isJoin = Cnvrt.ToBoolean(sc.Value("isJoin"), false);
        // Any non-empty AGGREGATE text counts as an aggregate query; the same text is pasted into
        // the fetch element's attributes.
        Boolean hasAggregate = (Cnvrt.IsEmpty(sc.Value("AGGREGATE")) ? false : true);

        // The value under the empty name holds caller-supplied fetch XML. When it is empty the
        // query is built here; otherwise it is used as given after a table check.
        if (Cnvrt.IsEmpty(req.Value(""))) {

          if (isSingleEntity) {
            String xml = "";
            
            if (isJoin) {
               // For a join, both table names and both criteria are lowercased, and the criteria
               // are expected in the form table.column.
               left = this.data.Value("entityset").ToLower() ;
               right = sc.Value("JoinTable").ToLower();

               String jfrom = sc.Value("JOIN_CRITERIA_LEFT").ToLower();
               String jto = sc.Value("JOIN_CRITERIA_RIGHT").ToLower();


               String jtype = sc.Value("JoinType").ToLower();
   
               // Criteria may be written in either order. With left "orders", right "items", left
               // criterion "items.orderref" and right criterion "orders.orderid", the second
               // branch sets linkto "orderref" and linkfrom "orderid". If neither side starts with
               // the expected table, the select throws.
               if(  jfrom.StartsWith(left) && jto.StartsWith(right) ) {
                linkfrom = jfrom.Replace( left + ".", "");
                linkto = jto.Replace( right + ".", "");
               } else if( jfrom.StartsWith(right) && jto.StartsWith(left)){
                linkto =  jfrom.Replace(right + ".", "");
                linkfrom =  jto.Replace(left + ".", "");
               } else {
                throw ErrorFactory.Create("ExecuteSelectException", "The table specified in the JOIN criteria does not match the tables in the JOIN.");
              }

              // from names the joined table's column and to names the main table's column,
              // matching how linkto and linkfrom were split above.
              xml = "    <link-entity from='"+linkto+"' intersect='true' name='"+right+"' to='"+linkfrom+"' visible='true' ";
              
              // Inner and natural joins use the default link type, and left or left outer add
              // link-type outer. Any other type throws before the query is sent.
              if( jtype.Equals("inner") || jtype.Equals("natural")) {
                xml += ">\r\n";
              }else if( jtype.Equals("left") || jtype.Equals("left outer") ){
                xml += "link-type='outer'>\r\n";
              }else {
                throw ErrorFactory.Create("ExecuteSelectException", "{0} JOIN is not supported in the current version.", jtype.ToUpper());
              }

              xml += sc.Value("JOIN_QUERY");
              xml += "    </link-entity>\r\n";

              // Join queries turn on usepicklistvalue when labels are enabled.
              if (useLabels)
                 this.data.Add("usepicklistvalue", "true");

            }
          
            // xml is rebuilt as the whole fetch document. Inside the entity element the query's
            // FetchXML fragment comes first, followed by the link-entity built above, which is
            // empty when there is no join.
            xml = "<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\" "
                  + sc.Value("AGGREGATE") + " >\r\n  <entity name=\"" + this.data.Value("entityset") + "\">\r\n"
                  + sc.Value("FetchXML")
                  + xml
                  + "  </entity>\r\n</fetch>";
 
            this.data.Add("fetchxml", xml);
            // Cleared right before the query, so only query rows are in contexts when the output
            // loop runs.
            this.contexts.Clear();

            req.CallBack(collector.FetchXmlQuery(), this.data, this);


          } else {
            // Query-expression mode passes the prepared select, query and order-by text from the
            // query project instead of a fetch document.
            this.data.Add("select", sc.Value("MSCRMSelect"));
            this.data.Add("query", sc.Value("MSCRMQuery"));
            this.data.Add("orderby", sc.Value("MSCRMOrderBy"));

            this.contexts.Clear();

            req.CallBack(collector.QueryExpression(), this.data, this);

          }
        } else {

          String fetch = req.Value("");

          // The supplied text is lowercased and must contain an entity element for the resolved
          // entity set, quoted with either double or single quotes. Otherwise the select throws,
          // naming the requested table.
          if (fetch.ToLower().IndexOf("<entity name=\"" + this.data.Value("entityset") + "\">") < 0 && fetch.ToLower().IndexOf("<entity name='" + this.data.Value("entityset") + "'>") < 0) {
            throw ErrorFactory.Create("ExecuteSelectException", "The FetchXML specified does not correspond to the {0} table selected. Select data from the same table as the FetchXML is designed to return data from.", req.Value("table"));
          }

          this.data.Add("fetchxml", fetch);

          this.contexts.Clear();

          req.CallBack(collector.FetchXmlQuery(), this.data, this);

        }

        // Each buffered result row becomes one output row: a fresh context from the request item
        // receives the values, and Sync emits it.
        for (int i = 0; i < this.contexts.Size(); i++) {
          CurlItem cnt = (CurlItem)this.contexts.Get(i);

          CurlItem basec = req.GetItem().GetNewContext();

          // Join rows carry columns of both tables. Names lose their "crm:" prefix and are
          // rewritten as "<table>_<column>" so both sides can coexist; only the first value of
          // each column is kept.
          if (isJoin) {

            string toEntity = this.data.Value("entityset");
            string fromEntity = sc.Value("JoinTable").ToLower();

            ItemMap values = cnt.Values();
            KeyIterator names = Cnvrt.GetKeys(values);
            while (names.MoveNext()) {
              string col = (string)names.Current();
              ItemList colValues = (ItemList)values.Get(col);
              string fixedCol = Cnvrt.Replace(col, "crm:", "");

              // Joined-table columns arrive prefixed either with linkfrom plus underscore (when
              // useChild is set, skipping linkfrom_id) or with the joined table name plus
              // underscore (when it is not). The column matching linkto, or "<joined table>id"
              // when linkto is empty, is renamed to "id".
              if (fixedCol.StartsWith(linkfrom + "_") && !Cstring.EqualsIgnoreCase(fixedCol, linkfrom + "_id") && this.useChild) {
                fixedCol = Cnvrt.Replace(fixedCol, linkfrom + "_", "");
                string filter = Cnvrt.IsEmpty(linkto) ? fromEntity + "id" : linkto;
                if (Cstring.EqualsIgnoreCase(fixedCol, filter)) {
                  fixedCol = "id";               
                }
                basec.Add(fromEntity + "_" + fixedCol, colValues.GetAt(0).ToString());
              } else if ((fixedCol.StartsWith(fromEntity + "_")) && !this.useChild) {
                // With joined table "items" and linkto empty, "items_itemsid" is stripped to
                // "itemsid", matches the filter, and is written as "items_id".
                fixedCol = Cnvrt.Replace(fixedCol, fromEntity + "_", "");
                string filter = Cnvrt.IsEmpty(linkto) ? fromEntity + "id" : linkto;
                if (Cstring.EqualsIgnoreCase(fixedCol, filter)) {
                  fixedCol = "id";               
                }
                basec.Add(fromEntity + "_" + fixedCol, colValues.GetAt(0).ToString());
              } else {

                // Main-table columns: the table's own id column and the join column linkfrom are
                // both renamed to "id". With entity set "orders" and linkfrom "orderid", both
                // "ordersid" and "orderid" become "orders_id".
                string filter =  toEntity + "id";
                if (Cstring.EqualsIgnoreCase(fixedCol, filter) || Cstring.EqualsIgnoreCase(fixedCol, linkfrom)) {
                  fixedCol = "id";               
                }
                basec.Add(toEntity + "_" + fixedCol, colValues.GetAt(0).ToString());

                // With an aggregate, the whole unprefixed row is copied in as well, once for each
                // such main-table column.
                if( hasAggregate ) {
                  basec.Add(cnt.Values());
                }
              }
            }
          } else {
            // pass on each value
            basec.Add(cnt.Values());
          }

          // do special for Picklist / Lookup
          for (int g = 0; g < types.Size(); g++) {
            // Translates the kept columns. When labels are on and the column has option values,
            // GetDisplayValue maps the raw value using its data source type and value list;
            // otherwise the raw value is written. Output names are the lowercased display names
            // escaped as SQL identifiers, and empty values are skipped.
            ColumnInfo ecol = (ColumnInfo)types.Get(g);
            if (!Cnvrt.IsEmpty(cnt.Value(ecol.InternalName))) {
              if (useLabels && !Cnvrt.IsEmpty(ecol.Values) ) {
                req.Add(Cnvrt.EscapeSQLIdentifier(ecol.Name), MyXFormat.GetDisplayValue(ecol.DataSourceType, cnt.Value(ecol.InternalName), ecol.Values));
              } else {
                req.Add(Cnvrt.EscapeSQLIdentifier(ecol.Name), cnt.Value(ecol.InternalName));
              }
            }
          }

          // remove multilines
          if (select.Contains(MyXFormat.JOIN_SEARCHER)) {
            // A combined key (internal name containing JOIN_SEARCHER) is rebuilt from its parts.
            // Parts "a" and "b" with values "1" and "2" give "1", then JOIN, then "2", written
            // under the key's display name.
            String[] cols = Cnvrt.Split(select, MyXFormat.JOIN_SEARCHER);
            String td = "";
            for (int k = 0; k < cols.Length; k++) {
              if (k > 0) td += MyXFormat.JOIN;
              td += cnt.Value(cols[k]);
            }
            req.Add(Cnvrt.EscapeSQLIdentifier(orderby), td);
          }

          // rows@next is copied on every row, carrying along the paging marker returned with the
          // results.
          req.Add("rows@next", cnt.Value("rows@next"));
          req.Sync();
        }

      }


      /// <summary>
      /// Static description text listing the inputs and outputs advertised for this operation.
      /// </summary>
      public String GetDescription() {
        MultilineString builder = new MultilineString();
        builder.Add("<rsb:info                     desc='Executes a stored procedure.'>");
        builder.Add("<input name='callerid'        desc='Caller Id.' />");
        builder.Add("<input name='*'               desc='Inputs may vary for various operations.' />");
        builder.Add("<output name='id'             desc='Id of the returned entity.' />");
        builder.Add("<output name='*'              desc='Entities may be returned with many values.' />");
        builder.Add("</rsb:info>");
        String description = builder.ToString();
        return description;
      }

      /// <summary>
      /// Called once per result row during a callback; the row's context is buffered for Open to
      /// read after the callback returns.
      /// </summary>
      public void Receive(Curl req) {
        CurlItem newContext = req.GetNewContext();
        this.contexts.Add(newContext);
      }

      /// <summary>
      /// contexts buffers callback rows and is reused across the three callbacks in Open; types
      /// holds the ColumnInfo entries translated on every row.
      /// </summary>
      internal ItemList contexts = new ItemList();
      internal ItemList types = new ItemList();
    }
#endregion

#region ExecuteProcedure
  /// <summary>
  /// Calls the collector's procedure operation with the prepared data and copies each returned row,
  /// value for value, into a new output row.
  /// </summary>
  class ExecuteProcedure : MyXFormat, ResultSetReceiver, ResponseProvider {
    public void Open(DataRequest req) {
      Init(req);
      SchemaCollector collector = SchemaCollector.Create(EngineName);

      Prepare(collector);

      req.CallBack(collector.Procedure(), this.data, this);
      // Rows are emitted in arrival order, with one Sync each.
      for (int i = 0; i < this.contexts.Size(); i++) {
        CurlItem cnt = (CurlItem)this.contexts.GetAt(i);
        CurlItem basec = req.GetItem().GetNewContext();

        basec.Add(cnt.Values());
        req.Sync();
      }

    }

    public String GetDescription() {
      MultilineString builder = new MultilineString();
      builder.Add("<rsb:info                     desc='Executes a stored procedure.'>");
      builder.Add("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.Add("<output name='*'              desc='Entities may be returned with many values.' />");
      builder.Add("</rsb:info>");
      String description = builder.ToString();
      return description;
    }

    public void Receive(Curl req) {
      CurlItem newContext = req.GetNewContext();
      this.contexts.Add(newContext);
    }

    private ItemList contexts = new ItemList();
  }

#endregion

#region CallerId
  /// <summary>
  /// Runs the GetFunctions operation and keeps the "stsurl" value of its first result in Wsdl; Wsdl
  /// stays empty when nothing comes back.
  /// </summary>
  class CallerId : ResultSetReceiver {
    public string Wsdl = "";

    private ItemList contexts = new ItemList();

    public void GetFunctions(DataRequest req, Curl args) {
      req.CallBack(new GetFunctions(), args, (ResultSetReceiver)this);
      CurlItem curl;
      if( this.contexts.Size() > 0 ) {
        curl = (CurlItem)this.contexts.GetAt(0);
        Wsdl = curl.Value("stsurl");
      }
      // Cleared after reading, so the same instance can be called again without stale rows.
      this.contexts.Clear();
    }

    public void Receive(Curl req) {
      CurlItem newContext = req.GetNewContext();
      this.contexts.Add(newContext);
    }
  }
#endregion

#region ForwardRequest
  /// <summary>
  /// Passes the prepared request data straight to ForwardedOperation without a receiver, so nothing
  /// is buffered or emitted here; the description is empty.
  /// </summary>
  class ForwardRequest : MyXFormat, ResponseProvider {
    public String GetDescription() {
      String description = "";
      return description;
    }

    public void Open(DataRequest req) {
      Init(req);
      req.CallBack(new ForwardedOperation(), this.data);
    }
  }
#endregion

#region Formatters
  /// <summary>
  /// Script formatter that turns a property's display value back into its commit value through
  /// MyXFormat.GetCommitValue. It reads propertyname, propertytype, propertyvalue and
  /// propertyvalues from the item, passes null as the fifth argument and ignores args.
  /// </summary>
  class GetCommitValueFormatter : ValueFormatter {
    public String Describe() {
      String description = "<rsb:info title='[item.* | getcommitvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertyname' desc='propertyname' required='true' /><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
      return description;
    }

    public String Format(Curl item, String[] args) {
      try {
        String name = item.Value("propertyname");
        String type = item.Value("propertytype");
        String value = item.Value("propertyvalue");
        String values = item.Value("propertyvalues");
        return MyXFormat.GetCommitValue(name, type, value, values, null);
      } catch (Exception ex) {
        // Any failure is rethrown as a ScriptException carrying the formatter's name and the
        // original message.
        throw new ScriptException(Cnvrt.GetName(this), Cnvrt.GetMessage(ex));
      }
    }
  }

  /// <summary>
  /// Maps a raw value to its display value through GetDisplayValue, reading type, value and value
  /// list from the item; propertyname and args are not used.
  /// </summary>
  class GetDisplayValueFormatter : ValueFormatter {
    public String Describe() {
      String description = "<rsb:info title='[item.* | getdisplayvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
      return description;
    }

    public String Format(Curl item, String[] args) {
      try {
        String type = item.Value("propertytype");
        String value = item.Value("propertyvalue");
        String values = item.Value("propertyvalues");
        return MyXFormat.GetDisplayValue(type, value, values);
      } catch (Exception ex) {
        throw new ScriptException(Cnvrt.GetName(this), Cnvrt.GetMessage(ex));
      }
    }
  }
#endregion

#region GetOptionSetInfo
  /// <summary>
  /// Lists the options of one table's columns: each option line of each column becomes one row that
  /// combines the column's metadata with the option's label and number.
  /// </summary>
  class GetOptionSetInfo : MyXFormat, ResponseProvider, ResultSetReceiver {
      private ItemList schema = new ItemList();
      
      public void Open(DataRequest req) {
        Init(req);
        SchemaCollector collector = SchemaCollector.Create(EngineName);
        Prepare(collector);

        String table = req.Value("tablename");

        // The table name is required; without it the request fails before any metadata call.
        if (!Cnvrt.IsEmpty(table)) {
          data.Add("EntitySet", table);
        } else {
          throw new ScriptException("DynamicsCRMException", "OptionSetInfo is a special view. The TableName column must be specified in order to retrieve data from OptionSetInfo.");
        }

        req.CallBack(collector.ColumnMetadata(), this.data, this);
        // Values holds one option per line, with fields separated by tabs. Empty lines and lines
        // without a tab produce no row.
        for( int x = 0; x < schema.Size(); x++ ) {
          Curl temp = (Curl)schema.Get(x);
          bool foundOne = false;

          String values = temp.Value("Values");
          if ( values != null && values.Length > 0 ) {
            String[] opts = Cstring.Split(values, "\n");
            for (int i = 0; i < opts.Length; i++) {
              String val = opts[i];
              if (val.Length > 0 ) {
                foundOne = true;
                if (val.IndexOf("\t") > -1) {
                  // Column fields are written before each option's own fields, once per emitted
                  // row.
                  Add(temp, req);

                  // The label is the text before the first tab and the number is the next field.
                  // So "Active\t1\textra" and "Active\t1" both give "Active" and "1".
                  String key = Cstring.Substring(val, 0, val.IndexOf("\t"));
                  String keyint = Cstring.Substring(val, val.IndexOf("\t") + 1, val.Length);

                  if (keyint.IndexOf("\t") > 0 ) {
                    keyint = Cstring.Substring(keyint, 0, keyint.IndexOf("\t"));
                  }
                  req.Add("OptionSetString", key);
                  req.Add("OptionSetInt", keyint);

                  req.Sync();
                }
              }
            }
          }


        }

      }

      public string GetDescription() {
        MultilineString builder = new MultilineString();
        builder.Add("<rsb:info                     desc='Executes a stored procedure.'>");
        builder.Add("<input name='table'           desc='The name of the table being used.' required='true' />");
        builder.Add("<input name='callerid'        desc='Caller Id.' />");
        builder.Add("<output name='*'              desc='Entities may be returned with many values.' />");
        builder.Add("</rsb:info>");
        String description = builder.ToString();
        return description;
      }

      /// <summary>
      /// Each metadata row is kept as delivered; Open reads them after the callback.
      /// </summary>
      public void Receive(Curl req) {
        schema.Add(req);
      }


      /// <summary>
      /// Copies one column's metadata into the current output row; DataType is the mapped system
      /// type, while DataSourceDataType keeps the raw type.
      /// </summary>
      private void Add(Curl req, DataRequest drq) {
        drq.Add("TableName", drq.Value("Table"));
        drq.Add("ColumnName", req.Value("DisplayName"));
        drq.Add("APIColumnName", req.Value("SchemaName"));
        drq.Add("DataType", GetDataType(req.Value("Type")));
        drq.Add("DataSourceDataType",   req.Value("Type"));
        drq.Add("Description", req.Value("Description"));
        drq.Add("IsReadOnly", req.Value("ReadOnly"));
      }

    }
#endregion

#region GetURLToFormat

    /// <summary>
    /// Looks up the token service URL for the configured connection. It builds arguments from the
    /// "_connection" project, runs them through CallerId and returns the result as STSUrl.
    /// </summary>
    class GetURLToFormat : ResponseProvider {
      public string GetDescription() {
        MultilineString descBuilder = new MultilineString();
        descBuilder.Add("<rsb:info title='GetSTSUrl'  description='Set GetSTSUrl of CRM Online or 2011 IDF.'>");
        descBuilder.Add("<output name='STSUrl'        desc='STSURL for the CRM instance.'/>");
        descBuilder.Add("</rsb:info>");
        String value = descBuilder.ToString();
        return value;
      }

      public void Open(DataRequest rspDataWrapper) {
        LanguageService lanSvc = (LanguageService)rspDataWrapper.GetObject("language.service");
        Curl lproject = lanSvc.GetProject("_connection");
        Curl frmtData = rspDataWrapper.GetNewContext();
        frmtData.Add("url", lproject.Value("url"));
        frmtData.Add("user", lproject.Value("user"));
        frmtData.Add("crmversion", Helper.GetCRMVersion(lproject));
        frmtData.Add("getonlinests", "true");


        CallerId ci = new CallerId();
        ci.GetFunctions(rspDataWrapper, frmtData);


        // A row with an empty STSUrl is still emitted when GetFunctions returned nothing.
        rspDataWrapper.Add("STSUrl", ci.Wsdl);
        rspDataWrapper.Sync();
      }
    }
#endregion

#region GetColumns
    /// <summary>
    /// Produces the column schema for one table. It resolves the table, fetches column metadata,
    /// filters and names the columns, and sorts them with the key first. It adds a synthetic
    /// combined key for the listmember and campaignitem entity sets, then writes one row per
    /// column.
    /// </summary>
    class GetColumns : MyXFormat, ResponseProvider, ResultSetReceiver {
      bool usedisplay = false;
      bool usesimple = false;
      /// <summary>
      /// Options read from the settings in Open; getLookupFields defaults to true, but
      /// normalizeschema forces it off.
      /// </summary>
      bool getLookupFields = true;
      bool normalize = false;

      public String GetDescription() {
        MultilineString builder = new MultilineString();
        builder.Add("<rsb:info                     desc='Executes a stored procedure.'>");
        builder.Add("<input name='table'           desc='The name of the table.' required='true' />");
        builder.Add("<output name='*'              desc='Entities may be returned with many values.' />");
        builder.Add("</rsb:info>");
        String description = builder.ToString();
        return description;
      }

      public void Open(DataRequest req) {

        this.Init(req);

        usedisplay = Cnvrt.ToBoolean(s.Value("usedisplaynames"), false);
        usesimple = Cnvrt.ToBoolean(s.Value("usesimplenames"), false);
        this.getLookupFields = Cnvrt.ToBoolean(s.Value("getlookupfields"), true);
        normalize = Cnvrt.ToBoolean(s.Value("normalizeschema"), false);

        if (normalize) this.getLookupFields = false;

        SchemaCollector collector = SchemaCollector.Create(EngineName);
        this.Prepare(collector);

        // Table resolution mirrors ExecuteSelect: a case-insensitive display-name match where the
        // first hit wins, with a fallback to the requested name.
        contexts.Clear();
        data.Add("tablename", req.Value("Table"));
        req.CallBack(new ListTables(), this.data, (ResultSetReceiver)this);

        for (int i = 0; i < contexts.Size(); i++) {
          Curl cnt = (Curl)contexts.GetAt(i);
          if (cnt.Value("tablename").ToLower().Equals(req.Value("Table").ToLower())) {
            this.data.Add("entityset", FixTablename(cnt.Value("internaltablename")));
            break;
          }
        }

        if (Cnvrt.IsEmpty(this.data.Value("entityset"))) {
          this.data.Add("entityset", FixTablename(req.Value("table")));
        }

        // Both checks compare the resolved entity set exactly and case-sensitively.
        Boolean isList = this.data.Value("entityset").Equals("listmember");
        Boolean isCampaignItem = this.data.Value("entityset").Equals("campaignitem");

        contexts.Clear();
        // Receive puts key columns at the front of contexts, so they are named before any other
        // column and claim "Id" first in the duplicate check.
        req.CallBack(collector.ColumnMetadata(), this.data, (ResultSetReceiver)this);
        ItemList schema = new ItemList();
        ItemMap distinctCheck = new ItemMap();

        for (int i = 0; i < contexts.Size(); i++) {
          ColumnInfo column = new ColumnInfo();

          Curl atx = (Curl)contexts.Get(i);
          String type = atx.Value("type");

          // skip the lookup name columns unless lookup fields are requested
          if (this.getLookupFields
            ||
            (!Cstring.EqualsIgnoreCase(type, "lookup") &&
              !Cstring.EqualsIgnoreCase(type, "owner") &&
              !Cstring.EqualsIgnoreCase(type, "customer"))
            ||
            !atx.Value("schemaname").EndsWith("_Name")
            ) {
            column.IsKey = "false";

            // The trimmed display name is used only when display names are on and it is non-empty;
            // otherwise the schema name is used.
            String temp = Cnvrt.Trim(atx.Value("displayname"));

            if ((Cnvrt.IsEmpty(temp) || this.usedisplay == false)) {
              temp = atx.Value("schemaname");
            }

            // Key columns are renamed "Id" when NormalizeId is on (default true) and marked
            // writable. listmember and campaignitem keys are treated as ordinary columns, because
            // a combined key is added for them below.
            if (atx.Value("key").ToLower().Equals("true") && !(isList || isCampaignItem) ) {
              if (Cnvrt.ToBoolean(this.s.Value("NormalizeId"), true)) {
                temp = "Id";
              }
              column.IsKey = "true";
              column.ReadOnly = "false";

            } else {
              // Status and State columns are always writable; other columns take the metadata's
              // readonly flag.
              column.ReadOnly = (type.Equals("Status") || type.Equals("State")) ? "false" : atx.Value("readonly");
            }



            // CHECK IF COLUMN EXISTS
            if (distinctCheck.ContainsKey(temp.ToLower())) {
              // Duplicate names, compared lowercased, get a counter suffix: "Name", "name", "NAME"
              // become "Name", "name2", "NAME3". The counter is stored under the lowercased base
              // name.
              String keyTemp = temp;
              int keyTempInt = (int)distinctCheck.Get(keyTemp.ToLower());
              keyTempInt++;

              temp = temp + keyTempInt;

              distinctCheck.Remove(keyTemp.ToLower());
              distinctCheck.Put(keyTemp.ToLower(), keyTempInt);
            } else {
              distinctCheck.Put(temp.ToLower(), 1);
            }


            // Duplicates are resolved before MakeSimpleName or MakeFriendlyName run, so names that
            // only collide after conversion are not suffixed.
            if (this.usesimple) {
              column.Name = Cnvrt.MakeSimpleName(temp);
            } else {
              column.Name = Cnvrt.MakeFriendlyName(temp);
            }

            column.InternalName = atx.Value("schemaname");
            column.OriginalName = atx.Value("logicalname");
            column.SystemType = GetDataType(type);
            column.DataSourceType = type;
            column.Description = atx.Value("description");

            column.Values = atx.Value("values");
            column.Scale = atx.Value("scale");
            // Numeric types take the precision as size, and an empty scale defaults to "2".
            // Picklist, Status and State get no size. Lookup-type columns whose converted name
            // ends with "_Name" get 255, and the rest use the metadata size when present.
            if (type.Equals("Money") || type.Equals("Decimal") || type.Equals("Float")
              || type.Equals("Integer") || type.Equals("Double") || type.Equals("BigInt")) {
              column.Size = atx.Value("precision");
              // if the scale is empty make it 2...            
              if (Cnvrt.IsEmpty(column.Scale)) {
                column.Scale = "2";
              }
            } else if (!(type.Equals("Picklist") || type.Equals("Status") || type.Equals("State"))) {
              if ( (type.Equals("Lookup") || type.Equals("Owner") || type.Equals("Customer")) && column.Name.EndsWith("_Name")) {
                column.Size = "255";
              } else if (!Cnvrt.IsEmpty(atx.Value("size"))) {
                column.Size = atx.Value("size");
              }
            }

            schema.Append(column);
          }
        }

        // Sorting happens before the combined keys are inserted, so those end up first.
        schema = SortSchema(schema);

        if (isList) {
          ColumnInfo column = new ColumnInfo();
          column.IsKey = "true";
          column.Name = "Id";
          // OriginalName and InternalName join the two key columns with JOIN_SEARCHER, the same
          // separator ExecuteSelect splits on when rebuilding combined key values.
          column.OriginalName = "listid_id" + MyXFormat.JOIN_SEARCHER + "entityid_id";
          column.SystemType = "string";
          column.DataSourceType = "Lookup" + MyXFormat.JOIN_SEARCHER + "Lookup";
          column.InternalName = "listid_id" + MyXFormat.JOIN_SEARCHER + "entityid_id";
          column.Description = "This is the combined primary key. The format is listid_id|entityid_id. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
          column.ReadOnly = "true";
          column.Size = "76";

          schema.Insert(column, 0);

        }
        if (isCampaignItem) {
          ColumnInfo column = new ColumnInfo();
          column.IsKey = "true";
          column.Name = "Id";
          column.OriginalName = "campaignid_id" + MyXFormat.JOIN_SEARCHER + "entityid";
          column.SystemType = "string";
          column.DataSourceType = "Lookup" + MyXFormat.JOIN_SEARCHER + "string";
          column.InternalName = "campaignid_id" + MyXFormat.JOIN_SEARCHER + "entityid";
          column.Description = "This is the combined primary key. The format is campaignid_id|entityid. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
          column.ReadOnly = "true";
          column.Size = "76";

          schema.Insert(column, 0);
        }

        // Null fields are written as empty strings. IsDbGenerated repeats ReadOnly and IsOwnedByDB
        // repeats IsKey.
        for (int i = 0; i < schema.Size(); i++) {
          ColumnInfo column = (ColumnInfo)schema.Get(i);
          output.Add("ColumnName", column.Name == null ? "" : column.Name);
          output.Add("InternalColumnName", column.InternalName == null ? "" : column.InternalName);
          output.Add("OriginalName", column.OriginalName == null ? "" : column.OriginalName);
          output.Add("SystemDataType", column.SystemType == null ? "" : column.SystemType);
          output.Add("DataSourceDataType", column.DataSourceType == null ? "" : column.DataSourceType);
          output.Add("Description", column.Description == null ? "" : column.Description);
          output.Add("IsReadOnly", column.ReadOnly == null ? "" : column.ReadOnly);
          output.Add("IsOwnedByDB", column.IsKey == null ? "" : column.IsKey);
          output.Add("IsDbGenerated", column.ReadOnly == null ? "" : column.ReadOnly);
          output.Add("Values", column.Values == null ? "" : column.Values);
          output.Add("Scale", column.Scale == null ? "" : column.Scale);
          output.Add("ColumnSize", column.Size == null ? "" : column.Size);
          output.Add("IsKey", column.IsKey == null ? "" : column.IsKey);
          output.Sync();
        }

        String ps = this.s.Value("pseudocolumns");
        // Only the exact setting "*=*" adds the two pseudo columns, FetchXML and CallerId, after
        // the real columns; AddAndSync writes each row's last field.
        if (ps != null && ps.Equals("*=*")) {

          output.Add("ColumnName", "FetchXML");
          output.Add("InternalColumnName", "FetchXML");
          output.Add("OriginalName", "FetchXML");
          output.Add("IsKey", "false");
          output.Add("SystemDataType", "String");
          output.Add("DataSourceDataType", "String");
          output.Add("IsReadOnly", "false");
          output.Add("Description", "The full value for the FetchXML. If this is specified in a SELECT query, the remainder of the WHERE clause will be ignored.");
          output.Add("Normalized", "false");
          output.AddAndSync("FetchXML", "FetchXML");

          output.Add("ColumnName", "CallerId");
          output.Add("InternalColumnName", "CallerId");
          output.Add("OriginalName", "CallerId");
          output.Add("IsKey", "false");
          output.Add("SystemDataType", "String");
          output.Add("DataSourceDataType", "String");
          output.Add("IsReadOnly", "false");
          output.Add("Normalized", "false");
          output.Add("Description", "Set the Caller Id to impersonate another user when making calls to Dynamics CRM. The specified user must have sufficient security privileges to make the request.");
          output.AddAndSync("CallerId", "CallerId");

        }
      }

      
      // key column first, then the rest ordered by name
      private ItemList SortSchema(ItemList _unsorted) {
        // Insertion sort on Name using the culture-sensitive string.CompareTo. Each column goes
        // before the first entry it sorts below, so equal names keep their arrival order.
        ItemList schema = new ItemList();

        ColumnInfo mainKey = null;

        for (int i = 0; i < _unsorted.Size(); i++) {
          ColumnInfo column = (ColumnInfo)_unsorted.Get(i);

          // Key columns are held aside rather than sorted; only the last one seen is put back, at
          // index 0.
          if (column.IsKey.Equals("true")) {
            mainKey = column;
            continue;
          }

          bool added = false;

          // sort the column by the definition name
          for (int j = 0; j < schema.Size(); j++) {
            ColumnInfo schemacol = (ColumnInfo)schema.Get(j);
            if (column.Name.CompareTo(schemacol.Name) < 0) {
              schema.Insert(column, j);
              added = true;
              break;
            }
          }

          // if it has not been added, just add it
          if (!added) {
            schema.Add(column);
          }
        }

        // make sure the main key is at the front
        if (mainKey != null)
          schema.Insert(mainKey, 0);

        return schema;
      }


      /// <summary>
      /// Key rows are inserted at the front and others appended; with two key rows, the later one
      /// ends up first.
      /// </summary>
      public void Receive(Curl req) {
        if (req.Value("key") != null && req.Value("key").ToLower().Equals("true"))
          contexts.Insert(req, 0);
        else
          contexts.Add(req);
      }


      // we collect all columns in here...
      protected internal ItemList contexts = new ItemList();
    }
#endregion

#region GetInfoFormats
  /// <summary>
  /// Lists tables by writing one row per table directly inside Receive, as metadata rows arrive.
  /// Each row holds a display name and the internal entity set name.
  /// </summary>
  class GetTableListInfo : MyXFormat, ResponseProvider, ResultSetReceiver {
    private Boolean usedisplay;
    private Boolean usesimple;
    
    private ItemMap tableNames = new ItemMap();
    private String dependencyTable = "";

    public void Open(DataRequest req) {
      Init(req);
      SchemaCollector collector = SchemaCollector.Create(EngineName);
      Prepare(collector);


      // The flags and table filter must be set before the callback, because Receive reads them as
      // rows arrive.
      this.usedisplay = Cnvrt.ToBoolean(s.Value("usedisplaynames"), false);
      this.usesimple = Cnvrt.ToBoolean(s.Value("usesimplenames"), false);
      
      // dependency table
      this.dependencyTable = this.s.Value("tables");
      // A missing "tables" setting stays null; a null or empty filter lets every table through.
      if (this.dependencyTable != null) {
        this.dependencyTable = this.dependencyTable.ToLower();
      }    

      req.CallBack(collector.TableMetadata(), this.data, this);

    }

    public String GetDescription() {
      MultilineString builder = new MultilineString();
      builder.Add("<rsb:info                     desc='Executes a stored procedure.'>");
      builder.Add("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.Add("<output name='tablename'           desc='Displayed table name.' />");
      builder.Add("<output name='internaltablename'   desc='Internal table name.' />");
      builder.Add("<output name='basetemplate'        desc='Base template for the table.' />");
      builder.Add("</rsb:info>");
      String description = builder.ToString();
      return description;
    }

    public void Receive(Curl req) {
      String displayname = req.Value("displayname");

      // Display names are used only when enabled and non-empty; otherwise the entity set name is
      // used.
      if (Cnvrt.IsEmpty(displayname) || usedisplay == false) {
        displayname = req.Value("entityset");
      }

      // Duplicates are counted case-sensitively on the raw name, before conversion: a second
      // "Note" becomes "Note2" and a third "Note3".
      if (tableNames.ContainsKey(displayname)) {
        String keyTemp = displayname;
        Int32 keyTempInt = (Int32)tableNames.Get(keyTemp);
        keyTempInt++;

        displayname = displayname + keyTempInt;
        tableNames.Remove(keyTemp);
        tableNames.Put(keyTemp, keyTempInt);
      } else {
        tableNames.Put(displayname, 1);
      }

      if (this.usesimple) {
        displayname = Cnvrt.MakeSimpleName(displayname);
      } else {
        displayname = Cnvrt.MakeFriendlyName(displayname);
      }


      output.Add("tablename", displayname);
      output.Add("internaltablename", req.Value("entityset"));

      // The filter is a substring test on the lowercased "tables" text. So "orders,items" admits
      // "Orders" and "Items", and any other name found inside that text.
      if (Cnvrt.IsEmpty(this.dependencyTable) || this.dependencyTable.Contains(displayname.ToLower())) {
        output.Sync();
      }


    }
  }

#endregion

#endregion

}
