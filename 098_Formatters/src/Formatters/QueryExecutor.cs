/*
 * Turns a parsed query against a HubSpot table into a paged REST request and converts the returned
 * items into output rows. For a select, BuildQueryRequest resolves the endpoint type and loads the
 * table's column metadata. It then adds properties, extra parameters, offset and page size to the
 * shared Connection and runs RequestExecutor with itself as the IOperationInfo. ProcessResult then
 * pushes one row per item, converts date columns and writes a rows@next token for the next page.
 * Any other query runs only the ContactStatistics procedure as one direct request. The fields
 * carry state from the build step into ProcessResult.
 */
using System;
using System.Web;
using System.Security.Cryptography;

namespace Formatters {
internal class QueryExecutor : OperationBase, ICommand, IOperationInfo {
    /// <summary>
    /// Column metadata keyed by output name, filled from the metadata query. ProcessResult iterates
    /// it to decide which item values to push and under which column names.
    /// </summary>
    private KeyValueStore<string, ConnectorAttributes> columndefs = new KeyValueStore<string, ConnectorAttributes>();
    /// <summary>
    /// Holds the ExtraUrlParameters text so that it is echoed onto every pushed row.
    /// </summary>
    private KeyValueStore<string, string> goptions = new KeyValueStore<string, string>();

    /// <summary>
    /// Page size, taken from guessMaxResults or, for paged deals, from the limit. A value of 0
    /// stands for a page of 100 in the paging math.
    /// </summary>
    private int maxRows = 0;
    /// <summary>
    /// Rows pushed so far. It is seeded from rows@next when resuming, so paging tokens and the
    /// limit check count across pages.
    /// </summary>
    private int rowNum = 0;
    /// <summary>
    /// Row limit taken from the query. A value of 0 or less means no limit.
    /// </summary>
    private int limit = 0;
    /// <summary>
    /// Inputs echoed onto each row for endpoints keyed by a list id, company id, email or search
    /// terms.
    /// </summary>
    private KeyValueStore<string, string> properties = new KeyValueStore<string, string>();

    public void BuildQueryRequest(ConnectionHandle context) {
      Initialize(context);
      IConnectionService langmgr = (IConnectionService)context.GetResource("language.service");
      ConnectorAttributes query = langmgr.GetDefinition("_query");
      ConnectorAttributes connector = langmgr.GetDefinition("_connection");

      // Every select and every procedure needs the access token. It is the first parameter pair,
      // ahead of any added below.
      if (!HttpUtil.IsUnset(connector.GetAttr("OAuthAccessToken")))
      {
        Connection.SetAttr("paramnames#", "access_token");
        Connection.SetAttr("paramvalues#", connector.GetAttr("OAuthAccessToken"));
      }
      else
      {
        throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
      }

      string HubSpotIsSelect = query.GetAttr("HubSpotIsSelect");
      // Only the exact text "true" takes the select path. Anything else, including an empty value,
      // is handled as a stored procedure.
      if (HubSpotIsSelect.Equals("true")) { // Selects
        string tableName = query.GetAttr("table");
        string url = query.GetAttr("HubSpotFilter");

        HubSpotEndpoints.HubSpotObjectType type = HubSpotEndpoints.guessUrlTypeFromTablename(query.GetAttr("UrlType"));
        // An UNKNOWN type skips this whole block, so no request is sent and no error is raised.
        if (!type.Equals(HubSpotEndpoints.HubSpotObjectType.UNKNOWN)) {
          string repeatelement = HubSpotEndpoints.xpathFromUrlType(type);

          ConnectorAttributes searchQuery = context.CreateJQueryDefinition();
          searchQuery.SetAttr("query:table", tableName);
          searchQuery.SetAttr("sysresults", "TRUE");
          searchQuery.SetAttr("connectionobject", connector.GetAttr("connectionobject"));

          // Metadata query for the table's own columns. Rows without an output name are not
          // recorded in columndefs.
          ConnectorAttributes[] results = context.ExecuteRequest(new QueryOptions(), searchQuery);
          for (int x = 0; x < results.Length; x++) {
            string outputName = results[x].GetAttr("other:outputname");
            if (!HttpUtil.IsUnset(outputName)) {
              columndefs.Add(outputName, results[x]);
            }
            // The aggregate xpath is the repeat element plus the column's relative path. Names are
            // appended in the same order, so RequestExecutor can pair them by index.
            if (HttpUtil.ToBool(results[x].GetAttr("other:isaggregate"), false)) {
              // We've got an aggregate column, remember it since these must be in XML.
              Connection.SetAttr("aggregatexpaths#", repeatelement + results[x].GetAttr("other:relativexpath"));
              Connection.SetAttr("aggregatenames#", results[x].GetAttr("other:outputname"));
            }
          }

          if (type == HubSpotEndpoints.HubSpotObjectType.CONTACTS_RECENTLYCREATED || type == HubSpotEndpoints.HubSpotObjectType.CONTACTS_ALL || type == HubSpotEndpoints.HubSpotObjectType.LIST_CONTACTS_RECENTLYUPDATED || type == HubSpotEndpoints.HubSpotObjectType.CONTACTS_RECENTLYUPDATED || type == HubSpotEndpoints.HubSpotObjectType.LIST_CONTACTS_RECENTLYCREATED || type == HubSpotEndpoints.HubSpotObjectType.LIST_CONTACTS_ALL) {
            string tableColumns = query.GetAttr("HubSpotSelect");
            int columnlength = tableColumns.Length;
            string[] columns = HttpUtil.Split(tableColumns, ",");
            // Rough URL cost of the property list: 10 per column plus the raw text length. For
            // example, 300 columns named in 4000 characters give 7000, which is under 7500 but
            // over 250 columns.
            int sumlength = columns.Length * 10 + columnlength;
            string SelectColumns =query.GetAttr("SelectColumns");


            // && binds tighter than ||, so an explicit column list always sends one property
            // parameter per column. SELECT * sends them only if both size checks pass; with the
            // 300-column example, none are sent.
            if (SelectColumns.Equals("*")&&  sumlength<7500 && columns.Length <=250 || !SelectColumns.Equals("*"))
            {

                for (int x = 0; x < columns.Length; x++) {


                    // Empty entries, such as the one after a trailing comma, add no parameter.
                    if (!HttpUtil.IsUnset(columns[x])) {

                        Connection.SetAttr("paramnames#", "property");
                        Connection.SetAttr("paramvalues#", columns[x]);

                    }

                }

            }

          }
          else if(type==HubSpotEndpoints.HubSpotObjectType.CONTACTS_BY_ID)
          {
                Connection.SetAttr("paramnames#", "includeProperties");
                Connection.SetAttr("paramvalues#", "true");

          }


          if (!HttpUtil.IsUnset(Context.Get("ExtraUrlParameters"))) {
            this.goptions.Add("ExtraUrlParameters", Context.Get("ExtraUrlParameters"));
            // Each comma-separated entry must be name=value. Only the first '=' splits, so a=b=c
            // gives name a and value b=c, while "=x", "x=" and "x" throw.
            string[] extraparms = HttpUtil.Split(Context.Get("ExtraUrlParameters"), ',');
            for (int i = 0; i < extraparms.Length; ++i) {
              string extraparm = extraparms[i];
              int loc = extraparm.IndexOf('=');
              if (loc == -1 || loc == extraparm.Length - 1 || loc == 0) {
                throw new ConfigException("HubSpotException", "The input for ExtraUrlParameters is incorrect. The input '" + extraparm + "' is not a valid name=value pair.");
              }
              string paramname = extraparm.Substring(0, loc-0);
              string paramvalue = extraparm.Substring(loc+1, extraparm.Length - (loc + 1));

              Connection.SetAttr("paramnames#", HttpUtil.Trim(paramname));
              Connection.SetAttr("paramvalues#", HttpUtil.Trim(paramvalue));
            }
          }

          string offsetcol = HubSpotEndpoints.guessOffsetColumn(type);
          string offsetval = query.GetAttr("HubSpotOffset");
          if (!HttpUtil.IsUnset(query.GetAttr("offset"))) {
            // The query's own offset replaces HubSpotOffset only when this endpoint's offset
            // parameter is literally named offset.
            if (offsetcol.Equals("offset")) {
              offsetval = query.GetAttr("offset");
            }
          }

          if (!HttpUtil.IsUnset(context.Get("rows@next"))) {
            // rows@next is the "rowNum|offset" text that ProcessResult writes. For example,
            // "100|5000" resumes with rowNum 100 and offset 5000, overriding both offsets above.
            string[] parts = HttpUtil.Split(context.Get("rows@next"), "|");
            rowNum = HttpUtil.ToInt(parts[0]);
            offsetval = parts[1];
          }

          // No offset parameter is sent unless this endpoint has an offset name and a value
          // exists.
          if (!HttpUtil.IsUnset(offsetval) && !HttpUtil.IsUnset(offsetcol)){
            Connection.SetAttr("paramnames#", offsetcol);
            Connection.SetAttr("paramvalues#", offsetval ?? "");
          }

          if (!HttpUtil.IsUnset(query.GetAttr("limit"))) {
            limit = HttpUtil.ToInt(query.GetAttr("limit"));
          }
          this.maxRows = HubSpotEndpoints.guessMaxResults(type);

          // For paged deals the limit becomes the page size.
          if (type == HubSpotEndpoints.HubSpotObjectType.DEALS_PAGED && limit > 0) {
            this.maxRows = limit;
          }

          // A negative maxRows sends no size parameter. Otherwise maxRows 250 with limit 20 sends
          // 20, limit 300 sends 250, and maxRows 0 sends 100 whatever the limit, because no
          // positive limit is below 0.
          if (this.maxRows >= 0) {
            Connection.SetAttr("paramnames#", HubSpotEndpoints.getLimitParameterForType(type));
            int max = this.maxRows;
            if (limit > 0 && limit < this.maxRows) {
              max = limit;
            } else if (this.maxRows == 0) {
              max = 100;
            } else {
              max = this.maxRows;
            }
            Connection.SetAttr("paramvalues#", "" + max);
          }

          if (type == HubSpotEndpoints.HubSpotObjectType.LIST_CONTACTS_ALL) {
            properties.Add("listid", context.Get("listid"));
          } else if (type == HubSpotEndpoints.HubSpotObjectType.COMPANY_CONTACTS) {
            properties.Add("associatedcompanyid", context.Get("associatedcompanyid"));
          } else if (type == HubSpotEndpoints.HubSpotObjectType.CONTACT_BY_EMAIL) {
            properties.Add("email", context.Get("email"));
          } else if (type == HubSpotEndpoints.HubSpotObjectType.CONTACTS_SEARCH) {
            properties.Add("searchterms", context.Get("searchterms"));
          }

          Connection.SetAttr("url", url);
          Connection.SetAttr("repeatelement", repeatelement);
          // Runs with this object as the IOperationInfo, whose ProcessResult consumes the fields
          // set above.
          context.Do(new RequestExecutor(), Connection, this);
        }
      } else {
        // The procedure name comes from the tablename input, not from the query's table attribute.
        string tableName = context.Get("tablename");

        if (HttpUtil.IsUnset(tableName)) {
          throw new ConnectorException("There is a problem with the stored procedure. Expected a table name to be specified but instead found none for stored procedure [" + query.GetAttr("query") + "].");
        }

        string repeatelement = "";
        string url = "";
        HubSpotEndpoints.HubSpotObjectType type = HubSpotEndpoints.HubSpotObjectType.UNKNOWN;

        // This part of the code only executes stored procedures.
        if (StringUtil.EqualsIgnoreCase(tableName, "ContactStatistics")) {
          type = HubSpotEndpoints.HubSpotObjectType.CONTACTS_STATISTICS;
          url = HubSpotEndpoints.urlToUseForType(type);
        }

        // Any procedure other than ContactStatistics, which is matched case-insensitively, ends
        // here.
        if (type == HubSpotEndpoints.HubSpotObjectType.UNKNOWN) {
          throw new ConnectorException("Unable to execute the stored procedure " + query.GetAttr("query") + ". There is a problem with the defined table name.");
        }

        repeatelement = HubSpotEndpoints.xpathFromUrlType(type);

        Connection.SetAttr("url", url);
        Connection.SetAttr("repeatelement", repeatelement);
        // Runs directly, and its results are read here rather than through ProcessResult.
        ConnectorAttributes[] results = context.ExecuteRequest(new RequestExecutor(), Connection);

        // Only the first returned item is used. If none is returned, nothing is pushed.
        if (type == HubSpotEndpoints.HubSpotObjectType.CONTACTS_STATISTICS && results.Length > 0) {
          ConnectorAttributes stats = results[0];
          Context.PushAttribute("lastnewcontactat", FormatUnixTime(stats.GetAttr("lastnewcontactat")));
          Context.PushAttribute("contacts", stats.GetAttr("contacts"));
          Context.FinishPush();
        }
      }
    }


    public string GetInfoXml() {
      LogBuilder sb = new LogBuilder();
      sb.AddRaw("<rsb:info                     desc='Executes a request against Hubspot.'>");
      sb.AddRaw("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      sb.AddRaw("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      sb.AddRaw("</rsb:info>");
      return sb.ToString();
    }
    /// <summary>
    /// For each recorded column, the item's first value is pushed. If that value is set and its
    /// type is datetime or date, it is converted with FormatUnixTime. The type comes from DataType,
    /// or from SystemDataType when DataType is null.
    /// </summary>
    public void ProcessResult(ConnectorAttributes item) {
      KeyCursor enumerator = this.columndefs.GetKeys();
      while (enumerator.MoveNext()) {
        string column = (string)enumerator.GetCurrent();
        ConnectorAttributes columndef = this.columndefs.Get(column);
        string pushval = item.GetAttr(column, 0);
        if (!HttpUtil.IsUnset(pushval)) {
          string type = columndef.GetAttr("DataType");
          if (type == null) {
            type = columndef.GetAttr("SystemDataType");
          }
          if (type.Equals("datetime") || type.Equals("date")) {
            pushval = FormatUnixTime(pushval);
          }
        }
        Context.PushAttribute(columndef.GetAttr("columnname"), pushval);
      }

      KeyCursor privenums = this.properties.GetKeys();
      while (privenums.MoveNext())
      {
          string column = (string)privenums.GetCurrent();
          Context.PushAttribute(column, this.properties.Get(column));
      }

      // This item is counted before the paging checks, so the token records how many rows have
      // been pushed.
      this.rowNum = this.rowNum + 1;
      // A true value under either has-more or hasMore counts as more data.
      bool hasmoretv = !HttpUtil.IsUnset(item.GetAttr("has-more")) && HttpUtil.ToBool(item.GetAttr("has-more"), false);
      if (!hasmoretv) {
        hasmoretv = !HttpUtil.IsUnset(item.GetAttr("hasMore")) && HttpUtil.ToBool(item.GetAttr("hasMore"), false);
      }
      // Paging stops once a positive limit is reached: with limit 10, the tenth row writes no
      // token. Otherwise the first set value among vid-offset, offset and time-offset becomes the
      // resume point, for example "37|4521".
      if (hasmoretv && !(this.rowNum >= this.limit && this.limit > 0)) {
        if (!HttpUtil.IsUnset(item.GetAttr("vid-offset"))) {
          Context.PushAttribute("rows@next", this.rowNum + "|" + item.GetAttr("vid-offset"));
        } else if (!HttpUtil.IsUnset(item.GetAttr("offset"))) {
          Context.PushAttribute("rows@next", this.rowNum + "|" + item.GetAttr("offset"));
        } else if (!HttpUtil.IsUnset(item.GetAttr("time-offset"))) {
          Context.PushAttribute("rows@next", this.rowNum + "|" + item.GetAttr("time-offset"));
        }
      } else {
        // Endpoints without a has-more flag page by total_count. The next offset is the current
        // offset plus the page size (100 when maxRows is 0), so offset 0 with maxRows 100 gives "n|100".
        if (!HttpUtil.IsUnset(item.GetAttr("total_count")))
        {
          int totalrows = HttpUtil.ToInt(item.GetAttr("total_count"), 0);
          // A token is written only while total_count exceeds the rows pushed and any positive
          // limit is not yet met.
          bool limittotalrow = totalrows > this.rowNum && (this.limit <= 0 || this.limit > this.rowNum);

          if (limittotalrow)
          {
            Context.PushAttribute("rows@next", this.rowNum + "|" + (HttpUtil.ToInt(item.GetAttr("offset"), 0) + (this.maxRows == 0 ? 100 : this.maxRows)));
          }

        }

      }

      KeyCursor genums = this.goptions.GetKeys();
      while (genums.MoveNext()) {
        string column = (string)genums.GetCurrent();
        Context.PushAttribute(column, this.goptions.Get(column));
      }

      // Rows past a positive limit are not finished. With limit 10, the eleventh item still pushes
      // attributes but gets no FinishPush.
      if (this.rowNum <= this.limit || this.limit <= 0) {
        Context.FinishPush();
      }
    }
  }
}
