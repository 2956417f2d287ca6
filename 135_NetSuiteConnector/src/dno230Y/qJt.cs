/*
 * Prepares the OAuth client for building an authorization URL, returns token values for OAuth 1.0,
 * and turns error responses into exceptions that carry NetSuite's error codes. QS configures the
 * client and keeps it in m_oAuthClient, which QL and TP read later, so both depend on QS having
 * run first.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;

namespace dno230Y
{
    internal class qJt : qPZ
    {
        /// <summary>
        /// Set by QS; it stays null until then, and QL and TP read it.
        /// </summary>
        private qRR m_oAuthClient = null;
        public override void QS(hKf f, qRR a)
        {
            cq connection = (cq)f.jU("connection");

            string sOAuthVersion = qmq.e(connection);

            a.v(sOAuthVersion);

            // 1.0 needs an account id, which qmf.a turns into the realm; 2.0 makes sure a state
            // value and a scope are set.
            if (String.Equals(sOAuthVersion, "1.0"))
            {
                String account = f.wm("accountid");

                if (String.IsNullOrEmpty(account))
                {
                    throw qyc.X("", "An account must be specified in order to login to NetSuite.");

                }
                else
                {
                    account = qmf.a(f.wm("accountid"));
                    a.xI().e("realm", account);
                }
            }
            else
            {
                // A state already on the client is kept; otherwise a fixed default is set.
                if (!a.xI().ContainsKey("state"))
                {
                    a.xI().e("state", "NetSuite_Required_State_");
                }

                // Use RESTlets and REST web services permissions scopes with our custom app
                if (!String.IsNullOrEmpty(connection.oG("oauthclientid")))
                {
                    a.s("restlets rest_webservices");
                    a.xI().e("scope", "restlets rest_webservices");
                }
                else
                {
                    // Check schema to ensure it isn't SuiteTalk
                    if (String.Equals(connection.oD(), "SuiteTalk"))
                    {
                        throw new DD("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
                    }
                    // An input scope leaves the client unchanged; only when the input scope is
                    // empty is the connection's scope required and used.
                    if (String.IsNullOrEmpty(qmq.b(f.wm("scope"))))
                    {
                        if (String.IsNullOrEmpty(qmq.b(connection.oG("scope"))))
                        {
                            throw new DD("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAuthorizationUrl procedure.");
                        }
                        a.s(qmq.b(connection.oG("scope")));
                        a.xI().e("scope", qmq.b(connection.oG("scope")));
                    }
                }
            }
            a.jY("HMAC-SHA256");
            m_oAuthClient = a;
        }
        public override void QL(hKf f, String a)
        {
            cq connection = (cq)f.jU("connection");
            string sOAuthVersion = qmq.e(connection);
            // The stored client is given the version again before its values are read.
            m_oAuthClient.v(sOAuthVersion);

            if (String.Equals("1.0", sOAuthVersion))
            {
                // For 1.0, AuthToken comes from O(), while AuthSecret and AuthKey both take the
                // value of k().
                f.NB("AuthToken", m_oAuthClient.O());
                f.NB("AuthSecret", m_oAuthClient.k());
                f.NB("AuthKey", m_oAuthClient.k());
            }
            base.QL(f, a);
        }

        public override void TP(DD e)
        {
            // Enriches the error the same way as the access-token step, but throws the exception
            // directly instead of passing it to a base handler; e.g. an entry with code X and
            // message Y appends "X - Y".
            string sResponse = m_oAuthClient.xg();

            if (!String.IsNullOrEmpty(sResponse))
            {
                fh json = new fh(m_oAuthClient.hZ());

                json.a(m_oAuthClient.xg(), "/json/error");

                qqX messages = new qqX();
                for (int idx = 0; idx < json.s(); idx++)
                {
                    messages.yi(json.g().PR(idx).jQ("code")).yi(" - ").yi(json.g().PR(idx).jQ("message"));
                }

                e = new DD(e.t(), e.s() + " " + messages, e.p());
            }

            throw e;
        }
    }
}
