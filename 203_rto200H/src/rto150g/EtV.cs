/*
 * Lists the Twitter lists a user is subscribed to through lists/list.json. uA keeps the item in Y
 * and wraps ListSubscribedLists with an Elp client from Y.Ek(), rethrowing errors as EKf and
 * calling client.j() in finally unless client.M() is true. ListSubscribedLists rejects a call that
 * names no user when the token or secret_key input is also missing. Otherwise it forwards the
 * subscriber inputs under Twitter's names and passes client.n()'s result on with "/json" when K
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtV : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ListSubscribedLists(client);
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

    void ListSubscribedLists(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/lists/list.json";
      // A user is needed only when EKj.yU is true for token or secret_key. Example: token given,
      // secret_key missing and no subscriber throws; both given and no subscriber proceeds with no
      // parameters.
      if ((EKj.yU(Y.Er("subscriber_screen_name")) && EKj.yU(Y.Er("subscriber_id"))) && (EKj.yU(Y.Er("token")) || EKj.yU(Y.Er("secret_key"))))
      {
        throw EBA.B("List All", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
      }
      EVn parameters = new EVn();
      // subscriber_id is sent as user_id and subscriber_screen_name as screen_name; both go out if
      // both are given.
      if (!EKj.yU(Y.Er("subscriber_id")))
      {
        parameters.O("user_id", Y.Er("subscriber_id"));
      }
      if (!EKj.yU(Y.Er("subscriber_screen_name")))
      {
        parameters.O("screen_name", Y.Er("subscriber_screen_name"));
      }

      // ---- Child-Specific Code End

      if (K(client, "GET", apiMethodURL, parameters))
      {
        I(client.n(), "/json");
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='subscriber_id' desc='The ID of the user for whom to return results for.' />");
      info.xb("<input name='subscriber_screen_name' desc='The screen name of the user for whom to return results for.' />");
      info.xb(Eft.W);
      info.xb(Eft.s(""));
      info.xb(Eft.y("user_"));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
