/*
 * Adds a status to the authenticated account's Twitter favorites. Run stores the context and
 * builds a ConnectionRegistry from context.BP(). CreateFavorite then checks the id input, sets up
 * authentication, POSTs the id to the favorites/create endpoint and reads the JSON reply from the
 * /json root. Any exception is rethrown as a ProtocolVersionException built from StringUtil.bS(e).
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
  internal class CreateFavoriteConnector : TwitterOperationBase, CommandBase {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());
      try {
        CreateFavorite(r);
      }
      catch (Exception e) {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally {
        // This finally block runs after success and failure alike; it calls Q on the registry only
        // when g returns false.
        if (!r.g()) {
          r.Q();
        }
      }
    }

    private void CreateFavorite(ConnectionRegistry r) {
      ConnectionPropertySet reqParams = new ConnectionPropertySet();
      // The id check comes before authentication and before the request parameters are filled.
      RequireAttribute("id");
      String URL = "https://api.twitter.com/1.1/favorites/create.json";

      InitializeAuthentication();
      // id is the only parameter this operation puts in the request.
      reqParams.l("id", context.Gr("id"));

      SendRequest(r, "POST", URL, reqParams);
      ReadJsonResult(r.h(), "/json");
    }

    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Adds a favorite based on id.'>");
      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn("<input name='id' desc='The id of the status you want to favorite.' required='true'/>");
      sb.Cn("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.StatusOutputs(""));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
