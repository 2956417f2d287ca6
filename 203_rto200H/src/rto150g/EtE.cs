/*
 * Sends a Twitter direct message by POST to direct_messages/new.json. uA keeps the item in Y and
 * runs SendDirectMessage with an Elp client from Y.Ek(). Errors leave as EKf, and client.j() runs
 * in finally unless client.M() is true. SendDirectMessage checks that a recipient is named, copies
 * the recipient and text inputs into an EVn under Twitter's names, and passes client.n()'s result
 * on with "/json" when K returns true.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtE : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        SendDirectMessage(client);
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

    void SendDirectMessage(Elp client)
    {
      j("text");
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/direct_messages/new.json";
      EVn parameters = new EVn();
      // Fails before any request is built when EKj.yU is true for both recipient inputs; either
      // one alone is enough to pass.
      if (EKj.yU(Y.Er("recipient_id")) && EKj.yU(Y.Er("recipient_screen_name")))
      {
        throw EBA.B("Direct Message Send", "Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", new object[0]);
      }
      // recipient_id goes out as user_id and recipient_screen_name as screen_name. If both are
      // given, both are sent.
      if (!EKj.yU(Y.Er("recipient_id")))
      {
        parameters.O("user_id", Y.Er("recipient_id"));
      }

      if (!EKj.yU(Y.Er("recipient_screen_name")))
      {
        parameters.O("screen_name", Y.Er("recipient_screen_name"));
      }

      // text is added without the EKj.yU test used for the recipients.
      parameters.O("text", Y.Er("text"));
      // ---- Child-Specific Code End

      if (K(client, "POST", apiMethodURL, parameters))
      {
        I(client.n(), "/json");
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Sends a direct message from the authenticated user.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='recipient_screen_name' desc='The Twitter screen name to send the message to.' />");
      info.xb("<input name='recipient_id' desc='The Twitter id to send the message to.' />");
      info.xb("<input name='text' required='true' desc='The text of the message to send.' />");
      info.xb(Eft.W);
      info.xb(Eft.B(""));
      info.xb(Eft.y("sender_"));
      info.xb(Eft.y("recipient_"));
      info.xb(Eft.n(""));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
