/*
 * Performs the login: it checks the settings and obtains an authentication string either from the
 * request or from a redirect request. It splits that string into five parts, has BnC request a
 * security context token with them, and saves the token identifier, issuer entropy, context, token
 * ID and expiry into props before persisting them.
 */
using System;

namespace dpp230u
{
    class Bns : ma
    {
        /// <summary>
        /// Always returns null.
        /// </summary>
        public string ut()
        {
            string b = null;
            return b;
        }

        // Logs into the Web service at the configured URL and stores the security context token.
        public void La(dms props)
        {
            string url = props.NG("url");
            string user = props.NG("user");
            string password = props.NG("password");
            if (YW.AW(url) || YW.AW(user) || YW.AW(password))
            {
                throw new an("Login failed: You must provide username password and url to login.");
            }

            // The URL is normalized by Bnn.T before it is used for the request and passed to BnC.
            url = Bnn.T(url);
            BV request = null;
            try
            {
                BO options = new BO(props.SC(), ha.Gu(props));
                Xd connection = (Xd)props.Nr("connection");
                if (connection != null && connection.eS() != null)
                {
                    options.cW(connection.eS());
                }

                options.Gh("application/soap+xml");
                options.JE(url);
                request = new BV(options);
                string spnegoData = null;
                // When props.NG("") reports empty, the data comes from the request's
                // "SpnegoSecurityData" value. Otherwise a second request is built from the first
                // request's options and its URL, and the data is read from its reply.
                if (YW.AW(props.NG("")))
                {
                    spnegoData = request.A("SpnegoSecurityData");
                }
                else
                {
                    BO redirectOptions = new BO(props.SC(), ha.Gu(props));
                    redirectOptions.cW(options.cP());
                    redirectOptions.JE(Bnn.T(redirectOptions.Jv()));
                    BV redirectRequest = new BV(redirectOptions);
                    spnegoData = new BI().s(redirectRequest);
                    // The redirect request is released right after its reply is read.
                    redirectRequest.q();
                }

                // The data must split on ";" into exactly five parts. BnC's first constructor
                // reads parts 0, 1, 2 and 4 by index.
                string[] parts = YW.yP(spnegoData, ";");
                if (parts == null || parts.Length != 5)
                {
                    throw new an("Spengo authentication failed.");
                }

                BnC session = new BnC(parts, url, connection);
                // Sends the signed token request. The reply is the plain XML that Post produced.
                string tokenResponse = session.d(props);
                pY reader = new pY(null, tokenResponse);
                reader.J("/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
                string identifier = reader.n();

                // Store in the connection properties
                props.GD("identifier", identifier);
                reader.J("/RequestSecurityTokenResponse/Entropy/BinarySecret");
                string issuerEntropy = reader.n();
                props.GD("issuerentropy", issuerEntropy);
                // Y returns the context with its "-1" suffix already removed, and W returns the
                // token ID up to its last "-".
                props.GD("securitycontext", session.Y());
                props.GD("tokenid", session.W());
                reader.J("/RequestSecurityTokenResponse/Lifetime/Expires");
                string expires = reader.n();
                props.GD("expires", expires);
                // Persist the connection properties
                props.Sy();
            }
            catch (Exception ex)
            {
                // Any failure, including missing reply elements, is rewrapped with a message that
                // keeps the original error text.
                throw new an("Failed to log into Dynamics GP Server, please check your settings. Error message: " + YW.qI(ex));
            }
            finally
            {
                // The request is released whether login succeeded or failed.
                if (request != null)
                {
                    request.q();
                }
            }
        }
    }
}
