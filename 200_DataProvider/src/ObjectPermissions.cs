/*
 * Lists the permissions set on a web or on a list. Accept checks that objectType is web or list,
 * in any case, and that a list also has an objectName. It then asks the permissions client, with
 * this object as parent, for the entries. Transform fills rolename from userlogin, or from
 * groupname when userlogin is missing, and commits each row.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class ObjectPermissions : IIdentified, IOutputSink
{

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }


  PermissionsClient client;

  public void Accept(RequestContext context) {
    string objectName = context.GetParameter("objectName");
    string objectType = context.GetParameter("objectType");

    // Any other objectType fails with code 07007 before a client is created.
    if (!StringUtil.EqualsIgnoreCase("web", objectType) && !StringUtil.EqualsIgnoreCase("list", objectType)) {
      // Throw Exception
      throw new ErrorDetailException("07007", "SharePointException",
        "An ObjectType value must be one of web/list.");
    }
    // A web may omit objectName; only the list type requires it.
    if (StringUtil.IsNullOrEmpty(objectName) && StringUtil.EqualsIgnoreCase("list", objectType)) {
      throw SharePointMessages.CreateException("SharePointException", "An ObjectName must be specified when the ObjectType is list.");
    }

    client = new PermissionsClient(this);
    RequestDispatcher.ConfigureClient(context, client);

    try {
      client.SetParentClient(this);
      client.GetPermissions(objectName, objectType);
    }
    catch (CodedException ex) {
      RequestDispatcher.LogClientError(context, client, ex);
      RequestDispatcher.HandleError(context, ex);
    }
    catch (DetailedException ex) {
      RequestDispatcher.LogClientError(context, client, ex);
      throw;
    }

    // Disconnect (for safety)
    RequestDispatcher.Disconnect(context, client);
  }

  public void Transform(RequestContext context) {
    AttributeCollection2 record = context.GetCurrentRecord();

    // Join Username/Groupname
    record.SetValue("rolename", StringUtil.Coalesce(record.GetValue("userlogin"),
                  record.GetValue("groupname")));

    context.CommitRow();
  }
}
}
