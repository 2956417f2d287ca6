/*
 * Fetches all lists a user subscribes to from lists/list. Run stores the context, creates the
 * registry and wraps ListLists. ListLists refuses calls that name no user unless both a token and
 * a secret key are present. It then maps subscriber_id and subscriber_screen_name to the API's
 * user_id and screen_name, sends a GET and reads the reply from the JSON root.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.Collections.Generic;
using System.IO.Compression;

namespace TwitterConnector {
 internal class ListListsConnector : TwitterOperationBase, CommandBase  {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());
      try {
        ListLists(r);
      }
      catch (Exception e) {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally {
        if (!r.g()) {
          r.Q();
        }
      }
    }

    private void ListLists(ConnectionRegistry r) {
      InitializeAuthentication();
      string URL = "https://api.twitter.com/1.1/lists/list.json";

      // This throws when both user inputs fail the StringUtil.Pl test and either token or
      // secret_key does too. Example: no user and no secret key throws. No user with both token
      // and secret key proceeds, and the API then decides which user's lists to return.
      if (StringUtil.Pl(context.Gr("subscriber_screen_name")) && StringUtil.Pl(context.Gr("subscriber_id")) && (StringUtil.Pl(context.Gr("token")) || StringUtil.Pl(context.Gr("secret_key")))) {
        throw TwitterErrors.Create("List All", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
      }

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      //optional params
      if (!StringUtil.Pl(context.Gr("subscriber_id"))) {
        reqParams.l("user_id", context.Gr("subscriber_id"));
      }

      if (!StringUtil.Pl(context.Gr("subscriber_screen_name"))) {
        reqParams.l("screen_name", context.Gr("subscriber_screen_name"));
      }

      SendRequest(r, "GET", URL, reqParams);

      // The reply is read from the root, since this endpoint returns a bare array of lists.
      ReadJsonResult(r.h(), "/json");
    }

    /// <summary>
    /// The descriptor's subscriber_id and subscriber_screen_name are the input names ListLists
    /// reads before renaming them.
    /// </summary>
    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");

      sb.Cn(TwitterOperationBase.AuthInputSchema);

      sb.Cn("<input name='subscriber_id' desc='The ID of the user for whom to return results for.' />");
      sb.Cn("<input name='subscriber_screen_name' desc='The screen name of the user for whom to return results for.' />");

      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.ListOutputs(""));
      sb.Cn(TwitterOperationBase.UserOutputs("user_"));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
