/*
 * Obtains a token through the SAML refresh step and returns it wrapped as a SAML 2.0 protocol
 * Response. RequestToken stores the connection, then passes a.hW a SamlRefreshStep, a config
 * source and this. LoadTokens reads the three token values from a source, and because
 * wrapAssertion is always true, it passes the access token through BuildSamlResponse.
 * BuildSamlResponse reads the connection's HTTPTestFile, so the connection field must be set
 * before LoadTokens runs; with it null, that read throws NullReferenceException.
 */
using System;

namespace Archiving
{
    internal class OAuthTokenProvider : WxC, AuthProvider, BatchBase
    {
        private string accessToken;
        private string refreshToken;
        private string expiresIn;
        private IConfigSource settings;
        private DbConnection2 connection;
        private readonly bool wrapAssertion;
        public OAuthTokenProvider() : base()
        {
            wrapAssertion = true;
        }
        public string RequestToken(IConnectionContext a)
        {
            connection = (DbConnection2) a.oo("connection");
            // Uses the settings field when it is set, otherwise a.YS().
            a.hW(new OAuthTokenProvider.SamlRefreshStep(), settings != null ? settings : a.YS(), this);
            // Returns whatever accessToken holds after hW returns; it is null unless LoadTokens
            // ran by then.
            string c = accessToken;
            return c;
        }
        public void LoadTokens(IConfigSource a)
        {
            string c = a.pi("oauthaccesstoken");
            accessToken = wrapAssertion ? BuildSamlResponse(c, connection) : c;
            refreshToken = a.pi("oauthrefreshtoken");
            expiresIn = a.pi("expiresin");
        }
        public string GetRefreshToken()
        {
            string a = refreshToken;
            return a;
        }
        public string GetExpiresIn()
        {
            string a = expiresIn;
            return a;
        }
        /// <summary>
        /// Reads the assertion's Issuer, its SubjectConfirmationData Recipient and its
        /// IssueInstant, then builds a samlp:Response around the assertion text e with a Success
        /// status. The ID is "_" plus a generated value, or "_guid" when HTTPTestFile passes the lS
        /// check, and ST is applied to the whole string.
        /// </summary>
        public static string BuildSamlResponse(string a, DbConnection2 c)
        {
            string e = StringUtil.SB(a);
            InterchangeReader f = new InterchangeReader();
            f.SetTrimEnabled(true);
            f.RemoveKey(e);

            f.SetDelimiter("/Assertion/Issuer");
            string h = f.GetQuoteChar();

            f.SetDelimiter("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
            string j = GetAttributeValue(f, "Recipient");

            f.SetDelimiter("/Assertion");
            string o = GetAttributeValue(f, "IssueInstant");

            string p = !StringUtil.lS(c.lv("HTTPTestFile")) ? "guid" : StringUtil.WE();
            string s = @"<samlp:Response ID=""_" + p + @""" Version=""2.0"" IssueInstant=""" + o + @""" Destination=""" + j + @""" xmlns:samlp=""urn:oasis:names:tc:SAML:2.0:protocol"">" + @"<Issuer xmlns=""urn:oasis:names:tc:SAML:2.0:assertion"">" + h + @"</Issuer><samlp:Status><samlp:StatusCode Value=""urn:oasis:names:tc:SAML:2.0:status:Success""/></samlp:Status>" + e + @"</samlp:Response>";
            string t = StringUtil.ST(s);
            return t;
        }
        /// <summary>
        /// Linear search over the current element's fields. It returns "" when no field name
        /// matches c, so a missing Recipient or IssueInstant yields an empty attribute.
        /// </summary>
        private static string GetAttributeValue(InterchangeReader a, string c)
        {
            int e = 0;
            while (e < a.GetFieldCount())
            {
                if (StringUtil.Nu(c, a.GetFieldName(e)))
                {
                    return a.GetFieldFormat(e);
                }
                e++;
            }
            string f = "";
            return f;
        }

        /// <summary>
        /// Runs ConnectionAuthenticator.Authenticate with a RefreshRequestBuilder, so "Resource"
        /// comes from the context and the refresh or saml2 parameters are added.
        /// </summary>
        private sealed class SamlRefreshStep : ConnectionAuthenticator
        {
            public override void Execute(IConnectionContext a)
            {
                Authenticate(a, new RefreshRequestBuilder());
            }
        }
    }
}
