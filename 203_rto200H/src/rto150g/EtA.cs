/*
 * Lists the direct messages sent by the authenticated account through Twitter's
 * direct_messages/sent.json. uA keeps the item in Y and wraps ListSentMessages with an Elp client
 * from Y.Ek(), rethrowing errors as EKf and calling client.j() in finally unless client.M() is
 * true. ListSentMessages maps the caller's inputs onto Twitter parameter names. When K returns
 * true, it hands client.n()'s result to s together with this object. uD derives a nextpage value
 * from an item's id, in the form ListSentMessages reads back as nextpagetoken.
 */
using System;
using System.Web;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtA : Eft, mO, Bi
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ListSentMessages(client);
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

    void ListSentMessages(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/direct_messages/sent.json";
      EVn parameters = new EVn();
      if (!EKj.yU(Y.Er("min_id")))
      {
        // The min_id input is sent under Twitter's name since_id.
        parameters.O("since_id", Y.Er("min_id"));
      }
      // nextpagetoken wins over max_id. When both are given, only nextpagetoken is sent, itself as
      // max_id, and the max_id input is ignored.
      if (!EKj.yU(Y.Er("nextpagetoken")))
      {
        parameters.O("max_id", Y.Er("nextpagetoken"));
      }
      else if (!EKj.yU(Y.Er("max_id")))
      {
        parameters.O("max_id", Y.Er("max_id"));
      }
      if (!EKj.yU(Y.Er("include_entities")))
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
      info.xb("<rsb:info desc='Retrieves direct messages that have been sent by the authenticated author.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
      info.xb("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      info.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      info.xb("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      info.xb(Eft.W);
      info.xb(Eft.B(""));
      info.xb(Eft.y("sender_"));
      info.xb(Eft.y("recipient_"));
      info.xb(Eft.n(""));
      info.xb("</rsb:info>");
      return info.ToString();
    }

    /// <summary>
    /// HV describes max_id as inclusive, so nextpage is the item's id minus one, and the next
    /// request starts just below it. If EKj.c gives 1000 for the id, nextpage becomes "999"; if it
    /// gives 0, the attribute becomes "-1".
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
