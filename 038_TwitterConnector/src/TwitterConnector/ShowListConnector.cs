/*
 * Fetches a single Twitter list, named either by its id or by a slug with its owner. Run stores
 * the context, creates the registry and wraps ShowList. ShowList copies whichever identifiers are
 * given into the lists/show query, sends a GET and reads the one list object from the JSON root.
 * Failures are rethrown as ProtocolVersionException, and Q is called on the registry when g
 * returns false.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
  internal class ShowListConnector : TwitterOperationBase, CommandBase {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());
      try {
        ShowList(r);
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

    private void ShowList(ConnectionRegistry r) {
      InitializeAuthentication();
      string URL = "https://api.twitter.com/1.1/lists/show.json";

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      // None of the identifiers is required or cross-checked. For example, a slug without an owner
      // is sent as it is, and the API decides the outcome.
      if (!StringUtil.Pl(context.Gr("id"))) {
        // The id input is sent under the API's list_id name.
        reqParams.l("list_id", context.Gr("id"));
      }

      if (!StringUtil.Pl(context.Gr("slug"))) {
        reqParams.l("slug", context.Gr("slug"));
      }

      // The owner_user_id input is sent as owner_id, the API's parameter name.
      if (!StringUtil.Pl(context.Gr("owner_user_id"))) {
        reqParams.l("owner_id", context.Gr("owner_user_id"));
      }

      if (!StringUtil.Pl(context.Gr("owner_screen_name"))) {
        reqParams.l("owner_screen_name", context.Gr("owner_screen_name"));
      }

      SendRequest(r, "GET", URL, reqParams);

      // The root path is used because this endpoint returns a single list object, not an array.
      ReadJsonResult(r.h(), "/json");
    }

    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Retrieves a list specified by the list id or slug/full_name.'>");

      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn("<input name='id' desc='The ID of the list.' />");
      sb.Cn("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
      sb.Cn("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
      sb.Cn("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");

      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.ListOutputs(""));
      // Owner fields are reported with the owner_ prefix, in the same shape as in the memberships
      // descriptor.
      sb.Cn(TwitterOperationBase.UserOutputs("owner_"));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
