/*
 * Pages through a user's favorited statuses. ListFavorites maps the context inputs onto the
 * favorites/list query, always asks for 200 statuses, and reads the reply through ReadPagedResult
 * with this object as the handler. AddNextPageCursor then stamps each row with a nextpage value
 * derived from its id. Run gives the same exception wrapping and registry cleanup as the other
 * operations.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
 internal class ListFavoritesConnector : TwitterOperationBase, CommandBase, IResponseHandler {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());

      try {
        ListFavorites(r);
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

    private void ListFavorites(ConnectionRegistry r) {
      InitializeAuthentication();
      string URL = "https://api.twitter.com/1.1/favorites/list.json";

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      // The min_id input is sent under the API's since_id name.
      if (!StringUtil.Pl(context.Gr("min_id"))) {
        reqParams.l("since_id", context.Gr("min_id"));
      }
      

      // nextpagetoken takes precedence over max_id. When both are given, only nextpagetoken is
      // sent as max_id.
      if (!StringUtil.Pl(context.Gr("nextpagetoken"))) {
        reqParams.l("max_id", context.Gr("nextpagetoken"));
      } else if (!StringUtil.Pl(context.Gr("max_id"))) {
        reqParams.l("max_id", context.Gr("max_id"));
      }

      if (!StringUtil.Pl(context.Gr("user_id"))) {
        reqParams.l("user_id", context.Gr("user_id"));
      }

      if (!StringUtil.Pl(context.Gr("screen_name"))) {
        reqParams.l("screen_name", context.Gr("screen_name"));
      }
      
      // include_entities is sent only when its value is exactly "true". Values such as "True" or
      // "1" are left out, which leaves the API default in place.
      if (!StringUtil.Pl(context.Gr("include_entities")) && context.Gr("include_entities").Equals("true")) {
        reqParams.l("include_entities", context.Gr("include_entities"));
      }

      // count is always 200, whatever the caller asks for.
      reqParams.l("count", "200");

      SendRequest(r, "GET", URL, reqParams);
      // Passing this makes AddNextPageCursor and OnStatus the callbacks for the paged read.
      ReadPagedResult(r.h(), "/json", this);
    }

    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Retrieves the favorites for a given user or the authenticated user if none is specified.'>");
      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
      sb.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      sb.Cn("<input name='user_id' desc='The id of the user to return results for.' />");
      sb.Cn("<input name='screen_name' desc='The screen name of the user to return results for.' />");
      sb.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      sb.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.EntityOutputs(""));
      sb.Cn(TwitterOperationBase.StatusOutputs(""));
      sb.Cn(TwitterOperationBase.UserOutputs("from_user_"));
      sb.Cn(TwitterOperationBase.PlaceOutputs("place_"));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }

    /// <summary>
    /// Sets nextpage to the row's id minus one. Example: id 1000 gives "999". Fed back as
    /// nextpagetoken, this becomes max_id, which per the descriptor includes equal ids. Subtracting
    /// one keeps the row from reappearing. An id that StringUtil.Z turns into 0 yields "-1".
    /// </summary>
    public void AddNextPageCursor(OperationContext ctx) {
      ctx.BJ().Az("nextpage", (StringUtil.Z(ctx.BJ().BH("id"), 0L) - 1L) + "");
      ctx.Bo();
    }

    /// <summary>
    /// Empty: no work is done per batch of status rows.
    /// </summary>
    public void OnStatus(List2<IInfoRow> o) { }
  }
}
