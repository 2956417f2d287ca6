/*
 * Reads the role assignments of a list, or of one list item, through the SharePoint REST API.
 * Accept keeps the context in current, builds the URL from listname and the optional itemid, sends
 * a GET, and throws any fault the parser recorded. ProcessFieldProperties turns each response node
 * into one row holding the principal id and the deferred links of its member and role definition
 * bindings.
 */
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class RoleAssignments : IIdentified, IStreamReader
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
    string listName = context.GetParameter("listname");
    string itemId = context.GetParameter("itemid");

    string sUrl;
    if (StringUtil.IsNullOrEmpty(listName))
      throw SharePointMessages.CreateException("SharePointException", "An list name must be specified.");
    // Example: list "Docs" with item "5" produces a URL ending in
    // "/lists/getbytitle('Docs')/items('5')/roleassignments", with both parts passed through
    // EncodeUrlParts; without itemid the list-level path is used.
    if (StringUtil.IsNullOrEmpty(itemId))
      sUrl = StringUtil.FormatWith(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/roleassignments", session.EncodeUrlParts(new string[] { listName }));
    else
      sUrl = StringUtil.FormatWith(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments", session.EncodeUrlParts(new string[] { listName, itemId }));

    session.SendRequest(context, sUrl, "GET", null);
    // A fault recorded by the parser during the request is thrown here.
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
      if (StringUtil.EqualsIgnoreCase("principalid", propName)) {
        current.SetOutput("principalid", (string)propValue);
      }
      else if (StringUtil.EqualsIgnoreCase("member", propName)) {
        // member and roledefinitionbindings are nested nodes, and only their Href link is output;
        // RoleDefinitions can take such a link as its deferred URL.
        current.SetOutput("memberdeferred", ((ResponseNode)propValue).Href);
      }
      else if (StringUtil.EqualsIgnoreCase("roledefinitionbindings", propName)) {
        current.SetOutput("roledefinitionbindingsdeferred", ((ResponseNode)propValue).Href);
      }
    }
    current.CommitRow();
  }
}
}
