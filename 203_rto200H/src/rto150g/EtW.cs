/*
 * Lists the members of one Twitter list through lists/members.json. uA keeps the item in Y and
 * wraps ListMembers with an Elp client from Y.Ek(), rethrowing errors as EKf and calling
 * client.j() in finally unless client.M() is true. ListMembers copies list-identifying and option
 * inputs into an EVn and always adds a cursor. When K returns true, it passes client.n()'s result
 * on with the "/json/users" path. Paging is by cursor, taken back from the caller as
 * nextpagetoken; this class defines no uD.
 */
using System;
using System.Web;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtW : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        ListMembers(client);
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

    void ListMembers(Elp client)
    {
      s();
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/lists/members.json";
      // list_id is read into a local but treated like the other optional inputs. None of list_id,
      // slug or the owner inputs is required here.
      string listId = Y.Er("list_id");
      EVn parameters = new EVn();
      if (!EKj.yU(listId))
      {
        parameters.O("list_id", listId);
      }

      if (!EKj.yU(Y.Er("slug")))
      {
        parameters.O("slug", Y.Er("slug"));
      }

      if (!EKj.yU(Y.Er("owner_screen_name")))
      {
        parameters.O("owner_screen_name", Y.Er("owner_screen_name"));
      }

      // owner_user_id goes out as Twitter's owner_id; slug and owner_screen_name keep their names.
      if (!EKj.yU(Y.Er("owner_user_id")))
      {
        parameters.O("owner_id", Y.Er("owner_user_id"));
      }

      // A cursor is always sent. nextpagetoken is passed as-is; without it the value is "-1",
      // which the memberships operation's HV names as the value that begins paging.
      if (!EKj.yU(Y.Er("nextpagetoken")))
      {
        parameters.O("cursor", Y.Er("nextpagetoken"));
      }
      else
      {
        parameters.O("cursor", "-1");
      }
      if (!EKj.yU(Y.Er("include_entities")))
      {
        parameters.O("include_entities", Y.Er("include_entities"));
      }

      // skip_status is sent only when the caller supplies it; the default of true in HV adds
      // nothing to the request here.
      if (!EKj.yU(Y.Er("skip_status")))
      {
        parameters.O("skip_status", Y.Er("skip_status"));
      }

      // ---- Child-Specific Code End

      if (K(client, "GET", apiMethodURL, parameters))
      {
        I(client.n(), "/json/users");
      }
    }

    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 results per page.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
      info.xb("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
      info.xb("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
      info.xb("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
      info.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 members.' />");
      info.xb("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
      info.xb("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' default='true' />");
      info.xb(Eft.W);
      info.xb(Eft.y(""));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
