/*
 * Retrieves the lists a user has been added to, one cursor page at a time. Run stores the context,
 * creates the registry and delegates to ListMemberships. ListMemberships maps member_id and
 * member_screen_name to the API's user_id and screen_name, always sets a cursor, and passes
 * through filter_to_owned_lists. It sends a GET to lists/memberships and reads rows from
 * /json/lists. Any exception is rethrown as ProtocolVersionException, and Q is called on the
 * registry afterwards when g returns false.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
 internal class ListMembershipsConnector : TwitterOperationBase, CommandBase  {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());
      try
      {
        ListMemberships(r);
      }
      catch (Exception e)
      {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally
      {
        if (!r.g())
        {
          r.Q();
        }
      }
    }

    private void ListMemberships(ConnectionRegistry r) {
      InitializeAuthentication();

      String URL = "https://api.twitter.com/1.1/lists/memberships.json";

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      //optional params
      if (!StringUtil.Pl(context.Gr("member_id"))) {
        reqParams.l("user_id", context.Gr("member_id"));
      }

      if (!StringUtil.Pl(context.Gr("member_screen_name"))) {
        reqParams.l("screen_name", context.Gr("member_screen_name"));
      }

      // An absent nextpagetoken becomes cursor "-1", the first page. A next_cursor or
      // previous_cursor value from an earlier reply moves forward or back.
      if (!StringUtil.Pl(context.Gr("nextpagetoken"))) {
        reqParams.l("cursor", context.Gr("nextpagetoken"));
      } else {
        reqParams.l("cursor", "-1");
      }

      // The flag is forwarded as typed, without checking its value.
      if (!StringUtil.Pl(context.Gr("filter_to_owned_lists"))) {
        reqParams.l("filter_to_owned_lists", context.Gr("filter_to_owned_lists"));
      }

      SendRequest(r, "GET", URL, reqParams);

      // Rows come from the lists array; the cursor fields beside it in the reply are not read
      // here.
      ReadJsonResult(r.h(), "/json/lists");
    }

    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Retrieves the lists a specified user is subscribed to in pages of 20 results per page.'>");

      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn("<input name='member_id' desc='The ID of the user for whom to return results for.' />");
      sb.Cn("<input name='member_screen_name' desc='The screen name of the user for whom to return results for.' />");
      sb.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
      sb.Cn("<input name='filter_to_owned_lists' desc='When set to true, t or 1, will return just lists the authenticating user owns, and the user represented by user_id or screen_name is a member of.' />");

      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.ListOutputs(""));
      sb.Cn(TwitterOperationBase.UserOutputs("owner_"));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
