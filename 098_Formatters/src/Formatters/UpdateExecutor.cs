/*
 * Turns an UPDATE on a HubSpot table into one POST or PUT request and pushes the reply as a row.
 * BuildUpdateRequest requires the OAuth token and picks the endpoint type, URL, method and JSON
 * body from the table name and its key input. Settings is handled as a query-string PUT, and
 * ContactsInList is refused. It then loads the table's column metadata into columns and runs
 * RequestExecutor with itself as the result handler. ProcessResult maps each reply item back to
 * column names, converting datetime values.
 */
using System;

namespace Formatters {
internal class UpdateExecutor : OperationBase, ICommand, IOperationInfo {
    /// <summary>
    /// Column metadata keyed by output name. It is filled before the request and read by
    /// ProcessResult.
    /// </summary>
    private NameMap columns = new NameMap();

    public void BuildUpdateRequest(ConnectionHandle context) {
      Initialize(context);

      IConnectionService langmgr = (IConnectionService)context.GetResource("language.service");
      ConnectorAttributes query = langmgr.GetDefinition("_query");
      ConnectorAttributes connector = langmgr.GetDefinition("_connection");

      if (!HttpUtil.IsUnset(connector.GetAttr("OAuthAccessToken")))
      {
        // The token pair is added first. Settings URLs are built to end in "&", so RequestExecutor
        // appends the token without a doubled separator.
        Connection.SetAttr("paramnames#", "access_token");
        Connection.SetAttr("paramvalues#", connector.GetAttr("OAuthAccessToken"));
      }
      else
      {
        throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
      }

      string tableName = query.GetAttr("table");

      string url = "";
      HubSpotEndpoints.HubSpotObjectType type = HubSpotEndpoints.HubSpotObjectType.UNKNOWN;
      string body = "";
      // POST unless a branch below sets PUT. Contacts, ContactLists, ContactProperties,
      // ContactPropertyGroups and Forms stay POST.
      string method = "POST";

       // Table names match case-insensitively. Each branch appends the trimmed key input (vid,
       // companyid, dealid, listid, name or guid) to the endpoint URL.
       if (StringUtil.EqualsIgnoreCase(tableName, "Contacts")) {
        type = HubSpotEndpoints.HubSpotObjectType.CONTACTS_UPDATE_MULTIPLE;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("vid")) + "/profile";
        // Contacts bodies use property/value keys, while Companies and Deals use name/value.
        body = this.BuildRequestBody(tableName, "property", "value");
      } else if (StringUtil.EqualsIgnoreCase(tableName, "Companies")) {
        type = HubSpotEndpoints.HubSpotObjectType.COMPANIES_UPDATE;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("companyid"));
        body = this.BuildRequestBody(tableName, "name", "value");
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "Deals")) {
        type = HubSpotEndpoints.HubSpotObjectType.DEALS_UPDATE;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("dealid"));
        body = this.BuildRequestBody(tableName, "name", "value");
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "ContactLists")) {
        type = HubSpotEndpoints.HubSpotObjectType.CONTACTS_UPDATE_LIST;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("listid"));
        // List, property, property-group and form updates build their body with BuildOutputJson
        // rather than the key/value form.
        body = this.BuildOutputJson(tableName);
      } else if (StringUtil.EqualsIgnoreCase(tableName, "CompanyProperties")) {
        type = HubSpotEndpoints.HubSpotObjectType.COMPANIES_UPDATE_PROPERTY;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "CompanyPropertyGroups")) {
        type = HubSpotEndpoints.HubSpotObjectType.COMPANIES_UPDATE_PROPERTYGROUP;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "ContactProperties")) {
        type = HubSpotEndpoints.HubSpotObjectType.CONTACTS_UPDATE_PROPERTY;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
      } else if (StringUtil.EqualsIgnoreCase(tableName, "ContactPropertyGroups")) {
        type = HubSpotEndpoints.HubSpotObjectType.CONTACTS_UPDATE_PROPERTYGROUP;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
      } else if (StringUtil.EqualsIgnoreCase(tableName, "DealProperties")) {
        type = HubSpotEndpoints.HubSpotObjectType.DEALS_UPDATE_PROPERTY;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "DealPropertyGroups")) {
        type = HubSpotEndpoints.HubSpotObjectType.DEALS_UPDATE_PROPERTYGROUP;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("name"));
        body = this.BuildOutputJson(tableName);
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "Forms")) {
        type = HubSpotEndpoints.HubSpotObjectType.FORMS_UPDATE;
        url = HubSpotEndpoints.urlToUseForType(type) + "/" + HttpUtil.Trim(context.Get("guid"));
        body = this.BuildOutputJson(tableName);
      }

      // Settings is checked after the chain, so its URL and PUT method replace the empty defaults.
      // The name is required and escaped; the value is trimmed and escaped, and left out when
      // unset.
      if (StringUtil.EqualsIgnoreCase(tableName, "Settings"))
      {
        type = HubSpotEndpoints.HubSpotObjectType.SETTINGS_UPDATE;
        if (HttpUtil.IsUnset(context.Get("name"))) {
          throw new ConnectorException("A Name must be specified in order to insert a new Setting.");
        }
        // For example, name "a b" gives "...?name=a%20b&", and RequestExecutor then adds
        // access_token directly after it.
        url = HubSpotEndpoints.urlToUseForType(type) + "?name=" + Uri.EscapeDataString(context.Get("name")) + "&";
        string value = context.Get("value");
        if (!HttpUtil.IsUnset(value)) {
          url += "value=" + Uri.EscapeDataString(HttpUtil.Trim(value)) + "&";
        }
        method = "PUT";
      } else if (StringUtil.EqualsIgnoreCase(tableName, "ContactsInList")) {
        throw new ConnectorException("Contacts may not be updated from the ContactsInList table. Please use the Contacts table to update contacts.");
      }

      string repeatelement = HubSpotEndpoints.xpathFromUrlType(type);

      ConnectorAttributes searchQuery = context.CreateJQueryDefinition();
      searchQuery.SetAttr("query:table", tableName);
      searchQuery.SetAttr("sysresults", "TRUE");
      searchQuery.SetAttr("connectionobject", connector.GetAttr("connectionobject"));

      ConnectorAttributes[] results = context.ExecuteRequest(new QueryOptions(), searchQuery);
      for (int x = 0; x < results.Length; x++) {
        // Unlike the query path, every metadata row is recorded, keyed by its output name.
        this.columns.AddOrUpdate(results[x].GetAttr("other:outputname"), results[x]);
        if (HttpUtil.ToBool(results[x].GetAttr("other:isaggregate"), false)) {
          // We've got an aggregate column, remember it since these must be in XML.
          Connection.SetAttr("aggregatexpaths#", repeatelement + results[x].GetAttr("other:relativexpath"));
          Connection.SetAttr("aggregatenames#", results[x].GetAttr("other:outputname"));
        }
      }

      // RequestExecutor reads postdata, url, requesttype and repeatelement, and adds the earlier
      // token pair to the URL.
      Connection.SetAttr("postdata", body);
      Connection.SetAttr("url", url);
      Connection.SetAttr("requesttype", method);
      Connection.SetAttr("repeatelement", repeatelement);
      context.Do(new RequestExecutor(), Connection, this);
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
    /// Clears every attribute of the current request before pushing. It then pushes each recorded
    /// column under its columnname, converting only values whose systemdatatype is datetime with
    /// FormatUnixTime. Unset values are pushed unchanged, and each item ends with FinishPush.
    /// </summary>
    public void ProcessResult(ConnectorAttributes item) {
      Context.GetReq().ClearAttrs("*");

      KeyCursor iter = this.columns.GetKeys();
      while (iter.MoveNext()) {
        string column = (string)iter.GetCurrent();

        ConnectorAttributes columndef = (ConnectorAttributes)this.columns.Get(column);
        string value = item.GetAttr(column);
        if (!HttpUtil.IsUnset(item.GetAttr(column))) {
          string type = columndef.GetAttr("systemdatatype");
          if (type.Equals("datetime")) {
            value = FormatUnixTime(item.GetAttr(column));
          }
        }

        Context.PushAttribute(columndef.GetAttr("columnname"), value);
      }

      Context.FinishPush();
    }
  }
}
