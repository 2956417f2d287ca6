/*
 * Prepares the OAuth client before the access-token request, records the returned token values,
 * and adds NetSuite's JSON error details to token errors. PR branches on the connection's OAuth
 * version: 1.0 needs an account for the realm, while 2.0 rejects the SuiteTalk schema and, in APP
 * mode, sets state and scope and requires an account. Pz writes the secret and the refresh token
 * to the output, and TN passes the enriched error on to the base handler.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;

namespace dno230Y
{
    internal class qJq : qPK
    {
        public override void PR(hKf f, qRR a)
        {
            cq connection = (cq)f.jU("connection");

            string sOAuthVersion = qmq.e(connection);

            a.v(sOAuthVersion);

            String account = f.wm("accountid");

            // For 1.0 the realm is the account id after qmf.a, and it is set before the signing
            // key is chosen.
            if (String.Equals(sOAuthVersion, "1.0"))
            {
                if (String.IsNullOrEmpty(account))
                {
                    throw qyc.X("", "An account must be specified in order to login to NetSuite.");

                }
                else
                {
                    account = qmf.a(f.wm("accountid"));
                    a.xI().e("realm", account);
                }

                a.xI().e("realm", account);
                // AuthKey wins over AuthSecret when both are given; with neither, jv is not
                // called.
                if (!String.IsNullOrEmpty(f.wm("AuthKey")))
                {

                    a.jv(f.wm("AuthKey"));

                }
                else if (!String.IsNullOrEmpty(f.wm("AuthSecret")))
                {

                    a.jv(f.wm("AuthSecret"));

                }

            }
            else
            {
                if (String.Equals(connection.oD(), "SuiteTalk"))
                {
                    throw new DD("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
                }
                a.hr("useBasicAuthToGetToken");
                if (!String.IsNullOrEmpty(connection.oG("oauthclientid")))
                {
                    a.jr("https://oauth.provider.example/oauth/");
                }

                // Only APP mode sets state and scope and checks the account; any other mode
                // removes a state left on the client.
                if (String.Equals(f.wm("AuthMode"), "APP"))
                {

                    if (!String.IsNullOrEmpty(connection.oG("oauthclientid")))
                    {
                        a.jr("https://oauth.provider.example/oauth/");

                        // With a client id, state carries the CallbackURL, or a localhost default
                        // when none is set.
                        if (!String.IsNullOrEmpty(connection.oG("CallbackURL")))
                        {
                            a.xI().e("state", connection.oG("CallbackURL"));
                        }
                        else
                        {
                            a.xI().e("state", "http://localhost:33333");
                        }

                    }
                    else
                    {
                        if (!a.xI().ContainsKey("state"))
                        {
                            a.xI().e("state", "NetSuite_Required_State_");
                        }
                    }

                    // A client id fixes the scope. Otherwise, when the input gives no scope, the
                    // connection's scope is used and must not be empty; an input scope leaves the
                    // client unchanged here.
                    if (!String.IsNullOrEmpty(connection.oG("oauthclientid")))
                    {
                        a.s("restlets rest_webservices");
                        a.xI().e("scope", "restlets rest_webservices");
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(qmq.b(f.wm("scope"))) && String.Equals("APP", f.wm("AuthMode")))
                        {
                            if (String.IsNullOrEmpty(qmq.b(connection.oG("scope"))))
                            {
                                throw new DD("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAccessToken procedure.");
                            }
                            a.s(qmq.b(connection.oG("scope")));
                            a.xI().e("scope", qmq.b(connection.oG("scope")));
                        }

                    }

                    if (String.IsNullOrEmpty(account))
                    {
                        throw new DD("OAuth", "When using OAuth 2.0, NetSuite requires that an AccountID be provided.");
                    }

                }
                else
                {
                    if (a.xI().ContainsKey("state"))
                    {
                        a.xI().Remove("state");
                    }
                }

            }

            // An authtoken input, when present, is passed to jO under either OAuth version.
            if (!String.IsNullOrEmpty(f.wm("authtoken")))
            {
                a.jO(f.wm("authtoken"));
            }

            a.jY("HMAC-SHA256");
        }
        public override void Pz(hKf f, qRR a)
        {
            // The values of a.k() and a.fq() become output columns before the base class records
            // the rest.
            f.NB("OAuthAccessTokenSecret", a.k());
            f.NB("OAuthRefreshToken", a.fq());

            base.Pz(f, a);
        }
        public override void TN(DD e)
        {
            // Only a non-empty response body is parsed. Each entry under /json/error appends "code
            // - message" to the original message, with no separator between entries, and e's other
            // two values are kept.
            string sResponse = this.u.xg();

            if (!String.IsNullOrEmpty(sResponse))
            {
                fh json = new fh(this.u.hZ());

                json.a(this.u.xg(), "/json/error");

                qqX messages = new qqX();
                for (int idx = 0; idx < json.s(); idx++)
                {
                    messages.yi(json.g().PR(idx).jQ("code")).yi(" - ").yi(json.g().PR(idx).jQ("message"));
                }

                e = new DD(e.t(), e.s() + " " + messages, e.p());
            }

            base.TN(e);
        }
    }
}
