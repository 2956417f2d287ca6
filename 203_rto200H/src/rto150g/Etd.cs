/*
 * Marks a tweet as a favorite by POSTing its id to favorites/create.json. uA keeps the item in Y
 * and runs CreateFavorite with an Elp client from Y.Ek(). Errors are rethrown as EKf, and
 * client.j() runs in finally unless client.M() is true. client.n()'s result goes on with the
 * "/json" path only when K returns true.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class Etd : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        CreateFavorite(client);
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

    void CreateFavorite(Elp client)
    {
      EVn parameters = new EVn();
      j("id");
      string apiMethodURL = "https://api.twitter.com/1.1/favorites/create.json";
      s();
      // id is sent unchanged and is the only parameter in the request.
      parameters.O("id", Y.Er("id"));

      if (K(client, "POST", apiMethodURL, parameters))
      {
        I(client.n(), "/json");
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Adds a favorite based on id.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='id' desc='The id of the status you want to favorite.' required='true'/>");
      info.xb("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      info.xb(Eft.W);
      info.xb(Eft.w(""));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
