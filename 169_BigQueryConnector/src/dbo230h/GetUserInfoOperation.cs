/*
 * Fetches the user's profile from the Google People API, asking for email addresses, names and
 * photos, with the token input sent as a bearer token. ro sends the GET and passes the response to
 * an xG parser on which this object is registered through P. wM turns a parsed page into the
 * Emails, Name and PhotoUrl outputs.
 */
using System;

namespace dbo230h
{
  internal class GetUserInfoOperation : RO, ER
  {

    private String peopleUrl = "https://people.googleapis.com/v1/people/me?personFields=";

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {

      Kj request = new Kj(context.ax(), jD.TB(context));
      request.tW("Bearer " + context.Cq("token"));
      request.tv("application/json");
      request.SS().Add("/json/error/message");
      request.Nk(this.peopleUrl + aa.hq("emailAddresses,names,photos"));

      KE connection = new KE(request);
      Kf client = new Kf();
      String response = client.E(connection, "GET");

      xG parser = new xG(context);
      parser.E("/json");
      parser.P(this);
      parser.H(response, "/json");
    }

    public void wM(hmx context)
    {
      Kqf page = context.aV();
      page.Cb(true);
     
      aa.KK(context.au(), page, false);

      context.au().CZ(new KhD());
      context.au().Ci(new KKq());

      String emails = "";
      // Addresses are joined with commas and no trailing comma: for two addresses a and b the
      // output is "a,b", and with none it stays empty.
      for (int i = 0; i < page.Ce("emailAddresses.value"); i++)
      {
        if (i != (page.Ce("emailAddresses.value") - 1))
        {
          emails = emails + page.nS("emailAddresses.value", i) + ",";
        }
        else
        {
          emails += page.nS("emailAddresses.value", i);
        }
      }

      context.Dx("Emails", emails);
      context.Dx("Name", page.Ca("names.displayName"));
    context.Dx("PhotoUrl", page.Ca("photos.url"));
      context.ap();
    }

  }

}
