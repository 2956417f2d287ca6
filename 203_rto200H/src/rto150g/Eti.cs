/*
 * Lists the Twitter lists a user is a member of through lists/memberships.json. uA keeps the item
 * in Y and wraps ListMemberships with an Elp client from Y.Ek(), rethrowing errors as EKf and
 * calling client.j() in finally unless client.M() is true. ListMemberships forwards the member
 * inputs, always sets a cursor and adds filter_to_owned_lists when given. When K returns true, it
 * passes client.n()'s result on with the "/json/lists" path.
 */
using System;
using System.Web;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class Eti : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ListMemberships(client);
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

    void ListMemberships(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/lists/memberships.json";
      EVn parameters = new EVn();
      // member_id is sent as user_id and member_screen_name as screen_name. Neither is required,
      // and both go out if both are given.
      if (!EKj.yU(Y.Er("member_id")))
      {
        parameters.O("user_id", Y.Er("member_id"));
      }
      if (!EKj.yU(Y.Er("member_screen_name")))
      {
        parameters.O("screen_name", Y.Er("member_screen_name"));
      }
      // Paging uses cursor rather than max_id. A nextpagetoken value is sent as-is, and without
      // one "-1" is sent, the value HV names for beginning to page. Example: a first call with no
      // token sends cursor=-1, and a later call with nextpagetoken "1234" sends cursor=1234.
      if (!EKj.yU(Y.Er("nextpagetoken")))
      {
        parameters.O("cursor", Y.Er("nextpagetoken"));
      }
      else
      {
        parameters.O("cursor", "-1");
      }
      // Forwarded exactly as given; HV lists true, t or 1 as the values that turn it on.
      if (!EKj.yU(Y.Er("filter_to_owned_lists")))
      {
        parameters.O("filter_to_owned_lists", Y.Er("filter_to_owned_lists"));
      }

      // ---- Child-Specific Code End

      if (K(client, "GET", apiMethodURL, parameters))
      {
        // The path passed with the response is "/json/lists" rather than the plain "/json".
        I(client.n(), "/json/lists");
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Retrieves the lists a specified user is subscribed to in pages of 20 results per page.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='member_id' desc='The ID of the user for whom to return results for.' />");
      info.xb("<input name='member_screen_name' desc='The screen name of the user for whom to return results for.' />");
      info.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
      info.xb("<input name='filter_to_owned_lists' desc='When set to true, t or 1, will return just lists the authenticating user owns, and the user represented by user_id or screen_name is a member of.' />");
      info.xb(Eft.W);
      info.xb(Eft.s(""));
      info.xb(Eft.y("owner_"));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
