/*
 * Builds OAuth parameters for an authorization URL and later copies the returned tokens into the
 * input. tu checks the account id for 1.0, or state and scope otherwise, then keeps the parameters
 * in oauthParams. tD reads that field, so tu must run first on the same instance.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace dno220A
{
	internal class NetsuiteOAuthUIInputParamSmartImpl : BEo
	{
    public override void tu(UJv input, BMK oauth)
    {
      lM connection = (lM)input.JH("connection");
      string apiVersion = BMC.i(connection);

      oauth.d(apiVersion);

      if (ap.IO(apiVersion, "1.0"))
      {
        string accountId = input.Jt("accountid");
        if (!ap.uW(accountId))
        {
          accountId = BMq.G(input.Jt("accountid"));
          oauth.Tn().P("realm", accountId);
        }
        else
        {
          throw BiU.A("", "An account must be specified in order to login to NetSuite.", new object[0]);
        }
      }
      else
      {
        // A placeholder state is added only when none is present. The SuiteTalk check here applies
        // only when a client id is set.
        if (!(oauth.Tn().ContainsKey("state")))
        {
          oauth.Tn().P("state", "NetSuite_Required_State_");
        }
        if (ap.uW(connection.mc("oauthclientid")))
        {
          oauth.M("restlets rest_webservices");
          oauth.Tn().P("scope", "restlets rest_webservices");
        }
        else
        {
          if (ap.IO(connection.Bx(), "SuiteTalk"))
          {
            throw new To("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
          }
          if (ap.uW(BMC.G(input.Jt("scope"))))
          {

            if (ap.uW(BMC.G(connection.mc("scope"))))
            {
              throw new To("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAuthorizationUrl procedure.");
            }

            oauth.M(BMC.G(connection.mc("scope")));
            oauth.Tn().P("scope", BMC.G(connection.mc("scope")));
          }
        }
      }
      oauth.Yi("HMAC-SHA256");
      this.oauthParams = oauth;
    }

    public override void tD(UJv input, string data)
    {
      lM connection = (lM)input.JH("connection");
      string apiVersion = BMC.i(connection);
      // The version is read again from the connection rather than taken from tu.
      this.oauthParams.d(apiVersion);

      // OAuth 1.0
      if (ap.IO("1.0", apiVersion))
      {
        input.ne("AuthToken", this.oauthParams.IV());
        input.ne("AuthSecret", this.oauthParams.IM());
        input.ne("AuthKey", this.oauthParams.IM());
      }
      base.tD(input, data);
    }

    /// <summary>
    /// Null until tu runs; shared by tu and tD.
    /// </summary>
    private BMK oauthParams = null;

    public NetsuiteOAuthUIInputParamSmartImpl()
    {
    }
  }
}
