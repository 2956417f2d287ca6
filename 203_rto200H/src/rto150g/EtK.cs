/*
 * Fetches one Twitter list through lists/show.json. uA keeps the item in Y and wraps ShowList with
 * an Elp client from Y.Ek(), rethrowing errors as EKf and calling client.j() in finally unless
 * client.M() is true. ShowList forwards only the list-identifying inputs for which EKj.yU is
 * false. When K returns true, client.n()'s result is passed on with the "/json" path.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtK : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ShowList(client);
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

    void ShowList(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/lists/show.json";
      EVn parameters = new EVn();
      // No combination is enforced here. With none of the four inputs given, the parameter set
      // stays empty and the GET is still attempted; the id or slug-with-owner rules appear only in
      // HV's descriptions.
      if (!EKj.yU(Y.Er("id")))
      {
        // Input names differ from Twitter's: id is sent as list_id and owner_user_id as owner_id,
        // while slug and owner_screen_name keep their names.
        parameters.O("list_id", Y.Er("id"));
      }
      if (!EKj.yU(Y.Er("slug")))
      {
        parameters.O("slug", Y.Er("slug"));
      }
      if (!EKj.yU(Y.Er("owner_user_id")))
      {
        parameters.O("owner_id", Y.Er("owner_user_id"));
      }
      if (!EKj.yU(Y.Er("owner_screen_name")))
      {
        parameters.O("owner_screen_name", Y.Er("owner_screen_name"));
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
      info.xb("<rsb:info desc='Retrieves a list specified by the list id or slug/full_name.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='id' desc='The ID of the list.' />");
      info.xb("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
      info.xb("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
      info.xb("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
      info.xb(Eft.W);
      info.xb(Eft.s(""));
      info.xb(Eft.y("owner_"));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
