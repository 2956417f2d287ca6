/*
 * Opens a connection by choosing an inner handler from the "authscheme" setting, then passes that
 * handler's output up as one result row. cS checks properties, creates an inner row buffer and, if
 * no account is set, takes one from the URL. It then calls J.fY with a GdX, GjR or Gjp handler.
 * That handler feeds rows back through PA into innerResults, and SendResults copies the buffered
 * columns and values into a new outer row. For private-key sign-in, CreateJwt first builds a
 * signed token and stores it in V as "jwt_token".
 */
using System;
namespace owo220a
{
    internal class GoG : GpY, mI, CB
    {
        /// <summary>
        /// Created in cS before any inner handler starts, because PA adds to it and SendResults
        /// reads its ER and Ed contents afterwards.
        /// </summary>
        private VWX innerResults; // Collects the rows of the inner handler.

        public string PB()
        {
            string a = null;
            return a;
        }

        public void cS(VTd d)
        {
            base.D(d); // Check required properties.
            innerResults = base.J.EX();
            innerResults.HQ(true);
            // Handle Account.
            string uri = this.V.HH("url");
            string account = this.V.HH("account");
            if (!IF.Uq(uri) && IF.Uq(account))
            { // Do not overwrite good account values.
                int a = uri.IndexOf("://");
                int p = uri.IndexOf(".");
                if (a > 0 && p > a)
                {
                    account = VCm.t(uri, a + 3, p);
                    if (!IF.Uq(account))
                        this.V.nT("account", account);
                }
            }
            // Each branch runs its handler through J.fY with V and this handler, so rows come back
            // through PA. Each branch then returns before the exception at the end, which is
            // reached only by a scheme that no branch matches.
            string authType = this.V.HH("authscheme");
            if (IF.Uj(authType, "PASSWORD"))
            {
                base.J.fY(new GdX(), this.V, this);
                this.SendResults();
                return;
            }
            else if (IF.Uj(authType, "OKTA") || IF.Uj(authType, "OKTAMFA"))
            {
                base.J.fY(new GjR(), this.V, this);
                this.SendResults();
                return;
            }
            else if (IF.Uj(authType, "PRIVATEKEY"))
            {
                // Retrieve JWT Token 
                string tok = this.CreateJwt(account, this.V.HH("user"));
                this.V.nT("jwt_token", tok);
                base.J.fY(new GdX(), this.V, this);
                this.SendResults();
                return;
            }
            else if (IF.Uj(authType, "AZUREAD") || IF.Uj(authType, "PingFederate"))
            {
                // Which handler runs depends on these two settings, not on which scheme name was
                // given. If both settings pass the check, GdX runs; otherwise Gjp runs.
                string proof = this.V.HH("proofkey");
                string ext = this.V.HH("externaltoken");
                if (!IF.Uq(proof) && !IF.Uq(ext))
                { // PingFederate
                    base.J.fY(new GdX(), this.V, this);
                }
                else
                { // AzureAD
                    base.J.fY(new Gjp(), this.V, this);
                }
                this.SendResults();
                return;
            }
            else if (IF.Uj(authType, "OAuth") || IF.Uj(authType, "PKCE"))
            {
                // The token is read from cyq, not from V. If the check on it fails, no inner
                // handler runs and SendResults is skipped, so the call returns with no row and no
                // exception.
                string sToken = cyq.XH("oauthaccesstoken");
                if (!IF.Uq(sToken))
                {
                    this.V.nT("oauth_token", sToken);
                    base.J.fY(new GdX(), this.V, this);
                    this.SendResults();
                }
                return;
            }
            throw new Ad("CoreException", "Auth Scheme Not Implemented: " + authType);
        }

        // Handle specific ODBC output row
        public void PA(VWX a)
        {
            // Called by the inner handler for each row it produces. The row goes into the buffer
            // made in cS, not straight to the caller.
            innerResults.Hu(a);
        }

        // Send the result row up the chain.
        private void SendResults()
        {
            // The row from J.Em receives innerResults' ER and Ed contents. J.Ef is called only
            // after both are set.
            VWX results = base.J.Em();
            results.HQ(true);
            results.HS(innerResults.ER());
            results.Hl(innerResults.Ed());
            base.J.Ef();
        }

        /* Signs a JWT for the user, including only required claims related to authentication. */
        private string CreateJwt(string account, string user)
        {
            try
            {
                // User and private key are checked before any key work. The Ad thrown here is
                // caught below and wrapped in a new Ad that keeps it as the inner exception.
                if (IF.Uq(user))
                    throw new Ad("CoreException", IF.sf("The parameter '{0}' is missing from connection string.", new string[] { "User" }));
                string keyType = this.V.HH("privatekeytype");
                string privKey = this.V.HH("privatekey");
                string pword = this.V.HH("privatekeypassword");
                if (IF.Uq(privKey))
                    throw new Ad("CoreException", IF.sf("The parameter '{0}' is missing from connection string.", new string[] { "PrivateKey" }));
                GNQ claims = new GNQ();
                claims.uz(keyType);
                claims.ur(privKey);
                claims.am(pword);
                hmE pair = new hmE();
                pair.F();
                pair.w(IF.np(keyType));
                pair.t(privKey);
                pair.I(pword);
                // The issuer carries a fingerprint. hmE is loaded with the key type, private key
                // and password, the PEM marker lines are removed from its x() text, and the result
                // goes through IF.sz, FY.Um with "SHA256", and IF.sr.
                string algo = IF.sr(FY.Um("SHA256", IF.sz(this.StripPublicKeyHeaders(pair.x()))));
                // Example: account "xy12345" and user "user1" give the subject "XY12345.USER1" and
                // an issuer starting "XY12345.USER1.SHA256:" followed by the fingerprint.
                string subject = IF.sf("{0}.{1}", new string[] { account.ToUpper(), user.ToUpper() });
                string issuer = IF.sf("{0}.{1}.SHA256:{2}", new string[] { account.ToUpper(), user.ToUpper(), algo });
                claims.ud("RS256");
                claims.ub(issuer);
                claims.ug(subject);
                claims.au("*");
                return GNW.a(claims);
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }

        // Strips the PEM header and footer from a public key.
        private string StripPublicKeyHeaders(string keyBase64)
        {
            keyBase64 = IF.UY(keyBase64, "-----BEGIN PUBLIC KEY-----", "");
            keyBase64 = IF.UY(keyBase64, "-----END PUBLIC KEY-----", "");
            return keyBase64;
        }
    }
} /* End of action handler. */
