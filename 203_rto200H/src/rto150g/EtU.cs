/*
 * Lists Twitter favorites through favorites/list.json, for the user named by user_id or
 * screen_name when given. uA keeps the item in Y and wraps ListFavorites with an Elp client from
 * Y.Ek(), rethrowing errors as EKf and calling client.j() in finally unless client.M() is true.
 * ListFavorites maps the inputs onto Twitter parameters. When K returns true, it passes
 * client.n()'s result to s together with this object. uD derives a nextpage value from an item's
 * id, in the form ListFavorites reads back as nextpagetoken.
 */
using System;
using System.Web;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtU : Eft, mO, Bi
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ListFavorites(client);
      }
      catch (System.Exception ex)
      {
        throw new EKf(EKj.XT(ex));
      }
      finally
      {
        if (!client.M())
        {
          client.j();
        }
      }
    }

    void ListFavorites(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/favorites/list.json";
      EVn parameters = new EVn();
      // min_id is sent under Twitter's name since_id.
      if (!EKj.yU(Y.Er("min_id")))
      {
        parameters.O("since_id", Y.Er("min_id"));
      }
      // nextpagetoken takes priority and is itself sent as max_id. A max_id input is ignored
      // whenever nextpagetoken is given.
      if (!EKj.yU(Y.Er("nextpagetoken")))
      {
        parameters.O("max_id", Y.Er("nextpagetoken"));
      }
      else if (!EKj.yU(Y.Er("max_id")))
      {
        parameters.O("max_id", Y.Er("max_id"));
      }
      // user_id and screen_name are both forwarded when given; nothing here chooses between them.
      if (!EKj.yU(Y.Er("user_id")))
      {
        parameters.O("user_id", Y.Er("user_id"));
      }

      // The parameter is read from the screen_name input that HV declares and sent under that name.
      if (!EKj.yU(Y.Er("screen_name")))
      {
        parameters.O("screen_name", Y.Er("screen_name"));
      }

      // Only the exact string "true" is forwarded, because String.Equals compares
      // case-sensitively. "True", "1" or "false" leave the parameter out, which matches the
      // default of false in HV.
      if (!EKj.yU(Y.Er("include_entities")) && Y.Er("include_entities").Equals("true"))
      {
        parameters.O("include_entities", Y.Er("include_entities"));
      }

      // The page size is fixed at 200 whatever the caller passes.
      parameters.O("count", "200");
      // ---- Child-Specific Code End

      if (K(client, "GET", apiMethodURL, parameters))
      {
        s(client.n(), "/json", this);
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Retrieves the favorites for a given user or the authenticated user if none is specified.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
      info.xb("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      info.xb("<input name='user_id' desc='The id of the user to return results for.' />");
      info.xb("<input name='screen_name' desc='The screen name of the user to return results for.' />");
      info.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      info.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      info.xb(Eft.W);
      info.xb(Eft.n(""));
      info.xb(Eft.w(""));
      info.xb(Eft.y("from_user_"));
      info.xb(Eft.d("place_"));
      info.xb("</rsb:info>");
      return info.ToString();
    }

    /// <summary>
    /// HV describes max_id as inclusive, so nextpage is the id minus one. If EKj.c gives 500,
    /// nextpage becomes "499"; if it gives 0, the attribute becomes "-1".
    /// </summary>
    public void uD(Enf item)
    {
      // ---- Child-Specific Code Start

      item.EH().SetAttr("nextpage", "" + (EKj.c(item.EH().GetAttr("id"), 0) - 1));
      // ---- Child-Specific Code End
      item.Ex();
    }
  }
}
