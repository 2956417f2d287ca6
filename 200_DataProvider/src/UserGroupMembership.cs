/*
 * Lists users, optionally narrowed by group or role. Accept passes non-empty group and role
 * parameters to the client as "UserGroup=" and "UserRole=" settings, then fetches the user
 * collection with this object as parent. Transform copies isdomaingroup to isindomaingroup, and
 * sid to securityid when sid is present, then commits the row.
 */
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class UserGroupMembership : IIdentified, IOutputSink
{

  ClientConnection client;

  public void Accept(RequestContext context) {
    client = new ClientConnection(this);
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }

    try {
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("group"))) {
        // Example: group "Members" sends "UserGroup=Members"; each filter is set independently, so
        // group and role can both apply.
        client.HandleRequest("UserGroup=" + context.GetParameter("group"));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("role"))) {
        client.HandleRequest("UserRole=" + context.GetParameter("role"));
      }

      client.SetParentClient(this);
      client.GetUserCollection();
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

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }

  public void Transform(RequestContext context) {
    AttributeCollection2 record = context.GetCurrentRecord();
    record.SetValue("isindomaingroup", record.GetValue("isdomaingroup"));
    // An empty sid leaves securityid as it was.
    if (!StringUtil.IsNullOrEmpty(record.GetValue("sid"))) {
      record.SetValue("securityid", record.GetValue("sid"));
    }

    context.CommitRow();
  }
}
}
