/*
 * Retrieves the site's list collection, hidden lists included, and filters it. Accept reads the
 * mask parameter (default "*") and listtype (default "ALL") into fields, then fetches the lists
 * with this object as parent client. Transform keeps a record only when its title matches the mask
 * and either every type is wanted or the mapped server template equals listtype, then renames a
 * few columns and commits the row.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class ListDefinitions : IIdentified, IOutputSink
{

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }


  ListManager client;
  string mask;
  string listType;
  string template;

  public void Accept(RequestContext context) {
    mask = RequestDispatcher.GetParameterOrDefault("mask", context, "*");
    listType = RequestDispatcher.GetParameterOrDefault("listtype", context, "ALL");
    client = new ListManager(this);
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }
    client.HandleRequest("IncludeHidden=true");

    try {
      client.SetParentClient(this);
      client.GetListCollection();
    }
    catch (CodedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      RequestDispatcher.HandleError(context, e);
    }
    catch (DetailedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      throw;
    }

    // Disconnect (for safety)
    RequestDispatcher.Disconnect(context, client);
  }

  public void Transform(RequestContext context) {
    AttributeCollection2 record = context.GetCurrentRecord();
    template = RequestDispatcher.MapServerTemplate(record.GetValue("ServerTemplate"));
    // With listtype "ALL" only the mask decides; for any other listtype, a server template that
    // maps to null never matches.
    if (WildcardMatcher.IsMatch(record.GetValue("title"), mask) && ("ALL".Equals(listType) ||
                    (template != null && template.Equals(listType)))) {
      record.SetValue("BaseTemplate", RequestDispatcher.MapServerTemplate(record.GetValue("ServerTemplate")));
      record.SetValue("url", record.GetValue("DefaultViewUrl"));
      record.SetValue("item_deleted", record.GetValue("LastDeleted"));
      record.SetValue("item_modified", record.GetValue("Modified"));
      record.SetValue("SendToUrl", record.GetValue("SendToLocation"));
      record.SetValue("rows@next", record.GetValue("nextpage"));
      context.CommitRow();
    }
  }
}
}
