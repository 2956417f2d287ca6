/*
 * Fetches one Twitter direct message by its id through direct_messages/show.json. uA keeps the
 * item in Y, opens an Elp client from Y.Ek() and runs GetDirectMessage inside try/finally.
 * GetDirectMessage builds the GET parameters from the id and optional include_entities inputs.
 * When K returns true, it passes client.n()'s result on with the "/json" path. HV returns the
 * rsb:info text that declares those inputs.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class Efz : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        GetDirectMessage(client);
      }
      catch (System.Exception ex)
      {
        // Any exception from the request, of whatever type, leaves uA as an EKf built from
        // EKj.XT(ex).
        throw new EKf(EKj.XT(ex));
      }
      finally
      {
        // Runs after success and failure alike; client.j() is skipped only when client.M() returns
        // true.
        if (!client.M())
        {
          client.j();
        }
      }
    }

    void GetDirectMessage(Elp client)
    {
      j("id");
      s();
      // ---- Child-Specific Code Start

      string id = EKj.yi(Y.Er("id").Trim());
      string apiMethodURL = "https://api.twitter.com/1.1/direct_messages/show.json";
      EVn parameters = new EVn();
      parameters.O("id", Y.Er("id"));
      if (!EKj.yU(Y.Er("include_entities")))
      {
        // include_entities is forwarded unchanged, and only when EKj.yU is false for it.
        parameters.O("include_entities", Y.Er("include_entities"));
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
      info.xb("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='id' desc='The id of the direct message to get.' required='true' />");
      info.xb("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      info.xb(Eft.W);
      info.xb(Eft.B(""));
      info.xb(Eft.n(""));
      info.xb(Eft.y("sender_"));
      info.xb(Eft.y("recipient_"));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
