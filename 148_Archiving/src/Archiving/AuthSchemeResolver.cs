/*
 * Maps SSO provider names to AuthScheme values and back, copies the "SSOProperties" setting into a
 * config source, and extracts a SAMLResponse value from HTML. ResolveScheme reads the provider
 * name through SsoPropertyReader and tries the known names one after another. GetSchemeName maps a
 * scheme back to its name. CyberArkAuthenticator.FetchSamlResponse calls ExtractSamlResponse on
 * the page it downloads. All members are static, and the private constructor prevents instances.
 */
using System;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Archiving
{
    internal class AuthSchemeResolver
    {
        private AuthSchemeResolver()
        {
        }
        /// <summary>
        /// The first matching name wins. If d fails the lS test or matches nothing, the result
        /// stays AuthScheme.None. Keycloak is tested with NT and SAP IAS with dp over a list, while
        /// the other branches use Nu.
        /// </summary>
        public static AuthScheme ResolveScheme(ISettingsStore a)
        {
            SsoPropertyReader c = new SsoPropertyReader(a);
            string d = c.GetSsoProviderName();
            AuthScheme e = AuthScheme.None;
            AuthScheme f;

            if (!StringUtil.lS(d))
            {
                if (StringUtil.Nu(d, "OKTA"))
                {
                    e = AuthScheme.Okta;
                }
                else
                {
                    if (StringUtil.Nu(d, "ADFS"))
                    {
                        e = AuthScheme.Adfs;
                    }
                    else
                    {
                        if (StringUtil.Nu(d, "AzureAD"))
                        {
                            e = AuthScheme.AzureAD;
                        }
                        else
                        {
                            if (StringUtil.Nu(d, "OneLogin"))
                            {
                                e = AuthScheme.OneLogin;
                            }
                            else
                            {
                                if (StringUtil.Nu(d, "PingFederate"))
                                {
                                    e = AuthScheme.PingFederate;
                                }
                                else
                                {
                                    if (StringUtil.Nu(d, "CyberArk"))
                                    {
                                        e = AuthScheme.CyberArk;
                                    }
                                    else
                                    {
                                        if (StringUtil.NT(d, "Keycloak"))
                                        {
                                            e = AuthScheme.Keycloak;
                                        }
                                        else
                                        {
                                            // Any of the three names "SAPIAS", "SAPIASPassword"
                                            // and "SAPIASClient" maps to the single value SapIas.
                                            if (StringUtil.dp(new string[3]
						{
						"SAPIAS",
						"SAPIASPassword",
						"SAPIASClient"
						}, d, true))
                                            {
                                                e = AuthScheme.SapIas;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            f = e;

            return f;
        }
        /// <summary>
        /// This is not a full inverse of ResolveScheme. SapIas, None and any other value give "".
        /// For example, "ADFS" resolves to Adfs, which maps back to "ADFS", but "SAPIASClient"
        /// resolves to SapIas, which maps to "".
        /// </summary>
        public static string GetSchemeName(AuthScheme a)
        {
            string c = "";
            string d;

            if (!(a == AuthScheme.Okta))
            {
                if (!(a == AuthScheme.Adfs))
                {
                    if (!(a == AuthScheme.AzureAD))
                    {
                        if (!(a == AuthScheme.OneLogin))
                        {
                            if (!(a == AuthScheme.PingFederate))
                            {
                                if (!(a == AuthScheme.CyberArk))
                                {
                                    if (!(a == AuthScheme.Keycloak))
                                    {
                                        c = "";
                                    }
                                    else
                                    {
                                        c = "Keycloak";
                                    }
                                }
                                else
                                {
                                    c = "CyberArk";
                                }
                            }
                            else
                            {
                                c = "PingFederate";
                            }
                        }
                        else
                        {
                            c = "OneLogin";
                        }
                    }
                    else
                    {
                        c = "AzureAD";
                    }
                }
                else
                {
                    c = "ADFS";
                }
            }
            else
            {
                c = "OKTA";
            }
            d = c;

            return d;
        }
        /// <summary>
        /// Nothing happens when "SSOProperties" fails the lS test. Otherwise each parsed pair is
        /// written with its Token as the key and its NextToken as the value.
        /// </summary>
        public static void CopySsoProperties(ISettingsStore a, IConfigSource c)
        {
            if (!StringUtil.lS(a.ui("SSOProperties")))
            {
                try
                {
                    ConnectionStringParser d;
                    PageTokens e;

                    d = new ConnectionStringParser(a.ui("SSOProperties"));

                    // The loop ends when ParseNext returns null.
                    while (null != (e = d.ParseNext()))
                    {
                        c.Sl(e.Token, e.NextToken);
                    }
                }
                catch (Exception f)
                {
                    // Any exception, including one thrown by the parser or by Sl, is rethrown
                    // through ExceptionFactory.WrapException. Pairs written before the failure
                    // stay in c.
                    throw ExceptionFactory.WrapException(f);
                }
            }
        }
        public static string ExtractSamlResponse(string a)
        {
            string[] c;
            string d;
            dx e;
            dy f;
            string g;

            // The two patterns cover both attribute orders: name before value, and value before
            // name. Both require double-quoted attributes, and [^"]+ needs at least one character,
            // so <input name="SAMLResponse" value="abc"> yields "abc", while value="" does not
            // match.
            c = new string[2]
	    {
		"<[^>]*name[^=]*=[^\"]*\"SAMLResponse\"[^>]*value[^=]*=[^\"]*\"(?<SAMLResponse>[^\"]+)\"[^>]*>",
		"<[^>]*value[^=]*=[^\"]*\"(?<SAMLResponse>[^\"]+)\"[^>]*name[^=]*=[^\"]*\"SAMLResponse\"[^>]*>"
	    };

            // Each pattern is handed to dx with 4 in turn. The first result whose b() passes
            // supplies the "SAMLResponse" group, so the second pattern is tried only when the
            // first finds nothing.
            foreach (string j in c)
            {
                d = j;
                e = new dx(d, 4);
                f = e.RC(a);
                if (f.b())
                {
                    g = f.y("SAMLResponse");
                    return g;
                }
            }
            // Reached only when neither pattern matched; raises error 327685.
            throw ErrorFactory.CreateError(327685, "No SAML found in the HTML server response!");
        }
    }
}
