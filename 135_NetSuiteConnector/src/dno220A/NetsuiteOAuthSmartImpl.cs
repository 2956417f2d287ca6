/*
 * Prepares OAuth parameters for NetSuite token requests and saves the returned tokens. tv sets the
 * version from the connection and takes one of two branches. The 1.0 branch sets the realm from
 * the account id and a key or secret. The other branch checks and fills scope, state and account
 * id and sets endpoint defaults. Both then pass any authtoken, plus HMAC-SHA256, to oauth. tR
 * copies the token secret and refresh token into the input before the base class finishes.
 */
using System.Data.Common;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace dno220A
{
  internal class NetsuiteOAuthSmartImpl : BER
	{
    public override void tv(UJv input, BMK oauth)
		{
			
			lM connection = (lM)input.JH("connection");
      string apiVersion = BMC.i(connection);

			oauth.d(apiVersion);

      string accountId = input.Jt("accountid");
      // Both branches require an account id. The 1.0 branch raises the login error when it is
      // missing.
      if (ap.IO(apiVersion, "1.0"))
			{
				if (!ap.uW(accountId))
				{
					accountId = BMq.G(input.Jt("accountid"));
          oauth.Tn().P("realm", accountId);
				}
				else
				{
					throw BiU.A("", "An account must be specified in order to login to NetSuite.", new object[0]);
				}
        oauth.Tn().P("realm", accountId);
      

				// AuthKey takes precedence over AuthSecret. With neither set, oauth.b is not
				// called.
				if (!ap.uW(input.Jt("AuthKey")))
					oauth.b(input.Jt("AuthKey"));
				else if (!ap.uW(input.Jt("AuthSecret")))
					oauth.b(input.Jt("AuthSecret"));
			}
			else
			{
				if (ap.IO(connection.Bx(), "SuiteTalk"))
				{
					throw new To("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
				}

				// Runs after the SuiteTalk check, so that schema fails before any OAuth 2.0
				// setting is applied.
				oauth.SG("useBasicAuthToGetToken");

				if (ap.uW(connection.mc("oauthclientid")))
				{
					oauth.r("https://oauth.vendor.example/oauth/");			
				}

				// Only APP mode sets state and scope. Any other mode removes a state already
				// present in the parameters.
				if (ap.IO(input.Jt("AuthMode"), "APP"))
				{
					if (ap.uW(connection.mc("oauthclientid")))
					{
						oauth.r("https://oauth.vendor.example/oauth/");
						if (!ap.uW(connection.mc("CallbackURL")))
						{
							oauth.Tn().P("state", connection.mc("CallbackURL"));
						}
						// if callback url property not set, default to provide a "valid" state
						else
						{
							oauth.Tn().P("state", "http://localhost:33333");
						}

					}
					else
					{
						if (!(oauth.Tn().ContainsKey("state")))
						{
							oauth.Tn().P("state", "NetSuite_Required_State_");
						}
					}
					// Without a client id, the scope is fixed to restlets rest_webservices. With
					// one, a blank scope input falls back to the connection scope, and both blank
					// is an error.
					if (ap.uW(connection.mc("oauthclientid")))
					{
						oauth.M("restlets rest_webservices");
						oauth.Tn().P("scope", "restlets rest_webservices");
					}
					else
					{
						if (ap.uW(BMC.G(input.Jt("scope"))) && ap.IO("APP", input.Jt("AuthMode")))
						{
							if (ap.uW(BMC.G(connection.mc("scope"))))
							{
								throw new To("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAccessToken procedure.");
							}

							oauth.M(BMC.G(connection.mc("scope")));
							oauth.Tn().P("scope", BMC.G(connection.mc("scope")));
						}
					}

					// AccountID is a required connection property for NetSuite OAuth 2.0
					if (ap.uW(accountId))
					{
						throw new To("OAuth", "When using OAuth 2.0, NetSuite requires that an AccountID be provided.");
					}
				}
				else
				{
					if (oauth.Tn().ContainsKey("state"))
					{
						oauth.Tn().Remove("state");
					}
				}
			}

			if (!ap.uW(input.Jt("authtoken")))
			{
				oauth.P(input.Jt("authtoken"));
			}
      oauth.Yi("HMAC-SHA256");

    }

    public override void tR(UJv input, BMK oauth)
    {
      input.ne("OAuthAccessTokenSecret", oauth.IM());
      input.ne("OAuthRefreshToken", oauth.FL());

      base.tR(input, oauth);
    }

    public NetsuiteOAuthSmartImpl()
    {
    }
  }
}
