/*
 * Reads the role definitions bound to a role assignment through the SharePoint REST API. Accept
 * uses a ready URL from RoleDefinitionBindingsDeferred, or builds one from listname, the optional
 * itemid and principalId. It then sends a GET and throws any fault the parser recorded. Using the
 * context kept in current, ProcessFieldProperties turns each returned node into a row with id,
 * name, description, the High and Low permission parts and the node type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class RoleDefinitions : IIdentified, IStreamReader
{

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }


  // The Current Instance
  RequestContext current;

  public void Accept(RequestContext context) {
    current = context;
    ResponseParser parser = new ResponseParser(this, false);
    SharePointSession session = new SharePointSession(context, parser);
    session.ApplyConnectionSettings();
    string sUrl;
    string roleAssignmentsDeferred = context.GetParameter("RoleDefinitionBindingsDeferred");

    // A deferred URL skips every parameter check; listname and principalId are required only when
    // the URL has to be built.
    if (StringUtil.IsNullOrEmpty(roleAssignmentsDeferred)) {
      string listName = context.GetParameter("listname");
      string itemId = context.GetParameter("itemid");
      string principalId = context.GetParameter("principalId");
      if (StringUtil.IsNullOrEmpty(listName))
        throw SharePointMessages.CreateException("SharePointException", "An list name must be specified.");
      if (StringUtil.IsNullOrEmpty(principalId))
        throw SharePointMessages.CreateException("SharePointException", "An RoleAssignment principal id must be specified.");

      // Example: list "Docs", no itemid and principal "7" give
      // ".../lists/getbytitle('Docs')/roleassignments/getbyprincipalid(7)/RoleDefinitionBindings";
      // the principal id is not quoted, unlike the item id.
      if (StringUtil.IsNullOrEmpty(itemId))
        sUrl = StringUtil.FormatWith(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings", session.EncodeUrlParts(new string[] { listName, principalId }));
      else
        sUrl = StringUtil.FormatWith(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings",
                        session.EncodeUrlParts(new string[] { listName, itemId, principalId }));
    } else {
      sUrl = roleAssignmentsDeferred;
    }
    session.SendRequest(context, sUrl, "GET", null);

    if (null != parser.GetFault()) {
      throw parser.GetFault();
    }
  }

  public void ProcessFieldProperties(ResponseNode node) {

    // Iterate child Curl Get Response Objects
    for (int i = 0; i < node.Names.Size(); i++) {
      string propName = (string)node.Names.Get(i);
      object propValue = node.Values.Get(i);

      // Check Top-level Properties
      if (StringUtil.EqualsIgnoreCase("BasePermissions", propName)) {
        // BasePermissions is a nested node; only its High and Low parts are output, and any other
        // names inside it are ignored.
        ResponseNode permissions = (ResponseNode)propValue;
        for (int j = 0; j < permissions.Names.Size(); j++) {
          string complexPropName = (string)permissions.Names.Get(j);
          string value = (string)permissions.Values.Get(j);

          if (StringUtil.EqualsIgnoreCase("High", complexPropName)) {
            current.SetOutput("PermissionHigh", value);
          }
          else if (StringUtil.EqualsIgnoreCase("Low", complexPropName)) {
            current.SetOutput("PermissionLow", value);
          }
        }
      }
      else if (StringUtil.EqualsIgnoreCase("id", propName)) {
        current.SetOutput("id", (string)propValue);
      }
      else if (StringUtil.EqualsIgnoreCase("name", propName)) {
        current.SetOutput("name", (string)propValue);
      }
      else if (StringUtil.EqualsIgnoreCase("description", propName)) {
        current.SetOutput("description", (string)propValue);
      }
    }

    // type comes from the node itself rather than from its properties, and it is set after the
    // loop so every row carries it.
    current.SetOutput("type", node.Type);
    current.CommitRow();
  }
}
}
