/*
 * Lists role definitions: all of them, or those for one user or one group. Accept chooses the
 * query from the parameters and fetches with this object as parent. Transform renames type and
 * hidden to roletype and ishidden, and rewrites the base permissions value, before committing each
 * row.
 */
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class PrincipalRoles : IIdentified, IOutputSink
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
      client.SetParentClient(this);
      // If both username and groupname are given, only username is used; if neither is given, the
      // full role collection is requested.
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("username"))) {
        client.GetRoleCollectionFromUser(context.GetParameter("username"));
      } else if (!StringUtil.IsNullOrEmpty(context.GetParameter("groupname"))) {
        client.GetRoleCollectionFromGroup(context.GetParameter("groupname"));
      } else {
        client.GetRoleCollection();
      }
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
    record.SetValue("roletype", record.GetValue("type"));
    record.SetValue("ishidden", record.GetValue("hidden"));
    // A basepermissions value of "FullMask", in any case, becomes "-1"; any other value is copied
    // unchanged.
    record.SetValue("permissions", StringUtil.EqualsIgnoreCase(record.GetValue("basepermissions"),
                  "FullMask") ? "-1" :
                  record.GetValue("basepermissions"));
    context.CommitRow();
  }
}
}
