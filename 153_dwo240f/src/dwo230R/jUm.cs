/*
 * Specializes jUI for Azure sign-in. The constructor builds authorization, token, refresh and
 * admin consent URL templates for the item's AzureEnvironment and keeps a scope for endpoint
 * version 2.0, otherwise a resource. ir resolves the tenant into O and an ADFS server into R
 * before base.ir. iG adds resource or scope parameters and forces the grant type for service
 * principals, and nB applies a PKCE-aware check. The template arrays are static, so each
 * construction replaces them for all instances.
 */
using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
    internal class jUm : jUI
    {
        /// <summary>
        /// Index 0 serves endpoint version 1, index 1 serves 2.0 and index 2 serves an ADFS server;
        /// the constructor replaces these defaults.
        /// </summary>
        public static string[] r = { "https://login.microsoftonline.com/{0}/oauth2/authorize", "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", "{0}/adfs/oauth2/authorize" };

        public static string[] C = { "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token" };

        /// <summary>
        /// Holds the same templates as C, so v gets the same URL as l.
        /// </summary>
        public static string[] X = { "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token" };

        public static string[] w = { "https://login.microsoftonline.com/{0}/adminconsent", "https://login.microsoftonline.com/{0}/v2.0/adminconsent" };

        /// <summary>
        /// Holds the ADFS server from the jUm.k property; when set, every endpoint uses index 2 and
        /// R instead of the tenant.
        /// </summary>
        public string R = null;

        /// <summary>
        /// The resource goes into the resource parameters in iG; while it is set, scope c is not
        /// sent.
        /// </summary>
        public string W = null;

        /// <summary>
        /// The tenant put into the templates; it stays "common" if no tenant is found, which the
        /// CLIENT grant rejects in iG.
        /// </summary>
        public string O = "common";

        /// <summary>
        /// s is fixed to "2.0" here, and base.ir replaces it only when the OAuthVersion property is
        /// set.
        /// </summary>
        public jUm(string resource, RSBItem item)
        {
            this.endpointVersion = item.GetAttr("oauthendpointversion");
            this.s = "2.0";
            string environment = KK.Rx(item.GetAttr("AzureEnvironment"), "GLOBAL");
            jUm.r = new string[]
            {
            jcI.J(environment, "{0}", 1),
            jcI.J(environment, "{0}", 2),
            "{0}/adfs/oauth2/authorize"
            };
            jUm.C = new string[]
            {
            jcI.F(environment, "{0}", 1),
            jcI.F(environment, "{0}", 2),
            "{0}/adfs/oauth2/token"
            };
            jUm.X = new string[]
            {
            jcI.F(environment, "{0}", 1),
            jcI.F(environment, "{0}", 2),
            "{0}/adfs/oauth2/token"
            };
            jUm.w = new string[]
            {
            jcI.Q(environment, "{0}", 1),
            jcI.Q(environment, "{0}", 2)
            };
            // This first build uses O as "common"; ir rebuilds the endpoints once the tenant is
            // known.
            this.UpdateEndpoints();
            jUm.o(item);
            // Endpoint version 2.0 keeps the item's scope and leaves W unset. Any other version
            // stores the resource, which iG later sends as param:resource.
            bool flag = !KK.Rd(this.endpointVersion, "2.0");
            if (!flag)
            {
                this.c = item.GetAttr("scope");
                return;
            }
            this.W = resource;
        }

        public static void o(RSBItem item)
        {
            item.AppendAttr("errormessagepath", "/json/error_description");
            item.AppendAttr("errorcodepath", "/json/error_codes");
        }

        protected internal override void ir(RSBContext context, RSBItem item)
        {
            cN connection = (cN)context.GetObject("connection");
            this.authScheme = connection.OP("");
            bool flag;
            bool flag2 = (!KK.aG(connection.OP("AzureADResource")));
            if (flag2)
            {
                this.W = connection.OP("AzureADResource");
            }
            // Tenant precedence is the Tenant property, then the item's Tenant, then the
            // AzureTenant property, then the item's AzureTenant. When the flag from KK.Rk on
            // UseDeprecatedTenant is false, both Tenant sources are skipped; for example, with
            // AzureTenant set to t, O becomes t.
            flag = KK.Rk(item.GetAttr(jUm.G), true);
            flag2 = (KK.aG(connection.OP(jUm.H)) || !flag);
            if (flag2)
            {
                flag2 = (KK.aG(item.GetAttr(jUm.H)) || !flag);
                if (flag2)
                {
                    flag2 = (KK.aG(connection.OP(jUm.U)));
                    if (flag2)
                    {
                        flag2 = (!KK.aG(item.GetAttr(jUm.U)));
                        if (flag2)
                        {
                            this.O = item.GetAttr(jUm.U);
                        }
                    }
                    else
                    {
                        this.O = connection.OP(jUm.U);
                    }
                }
                else
                {
                    this.O = item.GetAttr(jUm.H);
                }
            }
            else
            {
                this.O = connection.OP(jUm.H);
            }
            flag2 = (!KK.aG(connection.OP(jUm.k)));
            if (flag2)
            {
                this.R = KK.aM(connection.OP(jUm.k), true);
            }
            // Rebuilding here puts tenant or ADFS server into g, l and v before base.ir, which
            // replaces them only where explicit URL properties are set.
            flag2 = (!KK.aG(this.O));
            if (flag2)
            {
                this.UpdateEndpoints();
            }
            base.ir(context, item);
        }

        protected internal override void iG(RSBContext context, RSBItem item)
        {
            // The item's granttype is used only when ir left dec null.
            bool flag = (this.dec == null && !KK.aG(item.GetAttr("granttype")));
            if (flag)
            {
                this.dec = item.GetAttr("granttype");
            }
            // A resource wins over a scope, and the scope is skipped for a PASSWORD grant.
            flag = (!KK.aG(this.W));
            if (flag)
            {
                item.SetAttr("oauthparam:resource", this.W);
                item.SetAttr("param:resource", this.W);
            }
            else
            {
                flag = (!KK.aG(this.c) && !KK.Rd(this.dec, "PASSWORD"));
                if (flag)
                {
                    item.SetAttr("oauthparam:scope", this.c);
                    item.SetAttr("param:scope", this.c);
                }
            }
            string authScheme = KK.Rx(item.GetAttr("authscheme"), this.authScheme);
            // authscheme is read before base.iG and set to NONE after it, and base.iG sees the
            // resource or scope written above.
            base.iG(context, item);
            flag = KK.Rd(authScheme, "AzureADOpenID");
            if (flag)
            {
                item.SetAttr("oauth_use_jwt", "false");
            }
            item.SetAttr("authscheme", "NONE");
            flag = (this.dec != null && KK.Rd(this.dec, "CLIENT"));
            if (flag)
            {
                flag = KK.Rd(this.endpointVersion, "2.0");
                if (flag)
                {
                    flag = (!KK.aG(this.c) && !this.c.Contains("/.default") && this.c.IndexOf("https://") > -1);
                    if (flag)
                    {
                        string[] scopes = KK.mj(this.c, true, ' ');
                        for (int i = 0; i < scopes.Length; i++)
                        {
                            flag = (scopes[i].IndexOf("https://") == 0);
                            if (flag)
                            {
                                string scope = "https://" + KK.Rl(scopes[i]) + "/.default";
                                item.SetAttr("oauthparam:scope", scope);
                                item.SetAttr("param:scope", scope);
                                break;
                            }
                        }
                    }
                    item.SetAttr("other_options", " ");
                }
                // The CLIENT grant throws if O is still "common".
                flag = (this.O.Equals("common"));
                if (flag)
                {
                    throw new RSBException("500", "When the client credential grant type, the Tenant must be specified!");
                }
            }
            // This runs after the CLIENT checks above, so for service principals those checks
            // apply only if dec was already CLIENT.
            flag = (KK.Rd(this.authScheme, "AzureServicePrincipal") || KK.Rd(this.authScheme, "AzureServicePrincipalCert"));
            if (flag)
            {
                this.dec = "CLIENT";
                item.SetAttr("other_options", " ");
                item.SetAttr("grant_type", "client");
            }
            else
            {
                // A null grant type, or admin consent, falls back to CODE.
                flag = (this.dec == null || this.adminConsent);
                if (flag)
                {
                    this.dec = "CODE";
                }
            }
        }
        private void UpdateEndpoints()
        {
            int index = KK.Rd(this.endpointVersion, "2.0") ? 1 : 0;
            bool flag = !KK.aG(this.R);
            if (flag)
            {
                index = 2;
                flag = (!this.R.ToLower().StartsWith("http:") && !this.R.ToLower().StartsWith("https:"));
                if (flag)
                {
                    this.R = "https://" + this.R;
                }
                this.g = KK.Ch(jUm.r[index], new string[] { this.R });
                this.l = KK.Ch(jUm.C[index], new string[] { this.R });
                this.v = KK.Ch(jUm.X[index], new string[] { this.R });
                return;
            }
            string authorizationTemplate = (!this.adminConsent) ? jUm.r[index] : jUm.w[index];
            this.g = KK.Ch(authorizationTemplate, new string[] { this.O });
            this.l = KK.Ch(jUm.C[index], new string[] { this.O });
            this.v = KK.Ch(jUm.X[index], new string[] { this.O });
        }

        /// <summary>
        /// Same exemptions as jUI.nB; with AzureADPKCE only the client id r is required, otherwise
        /// both r and b are.
        /// </summary>
        protected internal override void nB()
        {
            bool flag = (KK.aG(this.ded) && !KK.Rd(this.dec, "PASSWORD") && !KK.Rd(this.dec, "SAML_1"));
            if (flag)
            {
                bool num = KK.Rd("AzureADPKCE", this.authScheme);
                flag = (num && KK.aG(base.r));
                if (flag)
                {
                    throw jcy.W("GetOAuthAccessToken", "The OAuthClientId value must be specified.", new object[]
                    {
                });
                }
                flag = (!num && (KK.aG(base.r) || KK.aG(this.b)));
                if (flag)
                {
                    throw jcy.W("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[]
                    {
                });
                }
            }
        }
        /// <summary>
        /// Keys for properties and attributes: U and H feed tenant resolution, k gives the ADFS
        /// server and G the deprecated-tenant switch.
        /// </summary>
        public static string k = "ADFSServer";

        public static string V = "ApiVersion";

        public static string e = "IncludeNavigationProperties";

        public static string U = "AzureTenant";

        public static string H = "Tenant";

        public static string G = "UseDeprecatedTenant";

        public static string P = "http://localhost:33333";

        /// <summary>
        /// Read from the item's oauthendpointversion; it chooses index 1 or 0 and scope or
        /// resource.
        /// </summary>
        private string endpointVersion;

        /// <summary>
        /// Captured from OP("") in ir and used by iG and nB.
        /// </summary>
        private string authScheme;

        public string c = null;

        /// <summary>
        /// When true, UpdateEndpoints uses the admin consent templates and iG sets dec to CODE.
        /// </summary>
        private bool adminConsent = false;
    }
}
