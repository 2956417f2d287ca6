/*
 * Updates the properties of one permission group. Accept clears the client's group fields, copies
 * each non-empty parameter (name, newname, description, owner login, default login, owner type)
 * into slot 0, and calls UpdateGroupInfo with this object as parent. Transform outputs the name
 * held in slot 0, or an empty string when there is none, and commits the row.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class PermissionGroupUpdate : IIdentified, IOutputSink
{
  ClientConnection client;

  public void Accept(RequestContext context) {
    client = new ClientConnection();
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }

    try {
      // Fields are reset before slot 0 is filled, and only non-empty parameters are copied, so an
      // omitted parameter is never set by this request.
      client.ResetGroupFields();
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("name"))) {
        client.SetGroupName(0, context.GetParameterAt("name", 0));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("newname"))) {
        client.SetGroupNewName(0, context.GetParameterAt("newname", 0));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("description"))) {
        client.SetGroupDescription(0, context.GetParameterAt("description", 0));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("ownerlogin"))) {
        client.SetGroupOwnerLogin(0, context.GetParameterAt("ownerlogin", 0));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("defaultlogin"))) {
        client.SetGroupDefaultLogin(0, context.GetParameterAt("defaultlogin", 0));
      }
      if (!StringUtil.IsNullOrEmpty(context.GetParameter("ownertype"))) {
        // "user" in any case maps to owner type 0; every other non-empty value, e.g. "group", maps
        // to 1.
        if (context.GetParameterAt("ownertype", 0).ToLower().Equals("user")) {
          client.SetGroupOwnerType(0, 0);
        } else {
          client.SetGroupOwnerType(0, 1);
        }
      }
      client.SetParentClient(this);
      client.UpdateGroupInfo();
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
    context.SetOutput("name", client.GetGroupName(0) ?? "");
    if (!StringUtil.IsNullOrEmpty(context.GetCurrentRecord().GetValue(""))) {
      context.SetOutput("@affectedrows", "1");
    }
    context.CommitRow();
  }

}
}
