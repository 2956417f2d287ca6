/*
 * Retrieves the members of a Twitter list one cursor page at a time. Run stores the context,
 * creates the registry and wraps ListMembers. ListMembers copies whichever list identifiers are
 * given: list_id, or slug with the owner's screen name or id. It always sets a cursor, sends a GET
 * to lists/members and reads user rows from /json/users. Exceptions become
 * ProtocolVersionException, and Q is called on the registry when g returns false.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
 internal class ListMembersConnector : TwitterOperationBase, CommandBase  {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());

      try {
        ListMembers(r);
      }
      catch (Exception e) {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally
      {
        if (!r.g()) {
          r.Q();
        }
      }
    }

    private void ListMembers(ConnectionRegistry r) {
      InitializeAuthentication();

      string URL = "https://api.twitter.com/1.1/lists/members.json";
      // No identifier is required here. If none is given, the request goes out with only cursor
      // and any flags, and the API decides the outcome.
      String listId = context.Gr("list_id");

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      //optional params
      if (!StringUtil.Pl(listId)) {
        reqParams.l("list_id", listId);
      }

      if (!StringUtil.Pl(context.Gr("slug"))) {
        reqParams.l("slug", context.Gr("slug"));
      }

      if (!StringUtil.Pl(context.Gr("owner_screen_name"))) {
        reqParams.l("owner_screen_name", context.Gr("owner_screen_name"));
      }

      // The owner_user_id input is sent under the API's owner_id name.
      if (!StringUtil.Pl(context.Gr("owner_user_id"))) {
        reqParams.l("owner_id", context.Gr("owner_user_id"));
      }

      // Without nextpagetoken the cursor is "-1", so the first call always starts paging. Passing
      // back a cursor value continues from that page.
      if (!StringUtil.Pl(context.Gr("nextpagetoken"))) {
        reqParams.l("cursor", context.Gr("nextpagetoken"));
      } else {
        reqParams.l("cursor", "-1");
      }

      // include_entities and skip_status are passed through unchanged, so values such as true, t
      // or 1 reach the API as typed.
      if (!StringUtil.Pl(context.Gr("include_entities"))) {
        reqParams.l("include_entities", context.Gr("include_entities"));
      }

      if (!StringUtil.Pl(context.Gr("skip_status"))) {
        reqParams.l("skip_status", context.Gr("skip_status"));
      }
      
      SendRequest(r, "GET", URL, reqParams);
      // Rows come from the users array, not from the root object that also holds the cursor
      // values.
      ReadJsonResult(r.h(), "/json/users");
    }

    /// <summary>
    /// The descriptor mentions 20 members per page, but the code sends no count, so the page size
    /// is whatever the API defaults to.
    /// </summary>
    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 results per page.'>");

      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
      sb.Cn("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
      sb.Cn("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
      sb.Cn("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
      sb.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 members.' />");
      sb.Cn("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
      sb.Cn("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' default='true' />");

      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.UserOutputs(""));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
