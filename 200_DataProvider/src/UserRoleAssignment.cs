/*
 * Adds users to a role, or removes them when removeUsers is true, and reports a single row with a
 * Success flag. Accept splits the comma-separated LoginName parameter, registers each login in its
 * own user slot, then runs the role operation with the Role parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class UserRoleAssignment : IIdentified
{
  private readonly bool removeUsers;

  public void Accept(RequestContext context) {
    ClientConnection client = new ClientConnection(this);
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }
    string users = context.GetParameter("LoginName");
    // Each split entry adds a user and fills slot i, so slots follow the split order; for example,
    // "a,b" fills slots 0 and 1.
    string[] logins = StringUtil.Split(users, true, ",", true);
    for (int i = 0; i < logins.Length; i++) {
      client.AddUser();
      client.SetUserLoginName(i, logins[i]);
    }

    string roleName = context.GetParameter("Role");
    // success stays false when a CodedException is handled, so the row reports failure; a rethrown
    // DetailedException writes no row at all.
    bool success = false;
    try {
      if (removeUsers) {
        client.RemoveUsersFromRole(roleName);
      } else {
        client.AddUsersToRole(roleName);
      }
      success = true;
    }
    catch (CodedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      RequestDispatcher.HandleError(context, e);
    }
    catch (DetailedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      throw;
    }
    context.SetOutput("Success", StringUtil.ToBoolString(success));
    context.CommitRow();

  }


  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }
}
}
