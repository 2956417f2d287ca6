/*
 * Builds an OAuth token request on an RSBItem from connection properties and request inputs, then
 * hands it to an RSBOperation. Both public entry points run the same sequence. First, ir copies
 * connection properties into the string fields. Next, iG writes those fields onto the item and
 * reads client values back. The shared checks then throw if required URLs are missing, request
 * inputs are copied onto the item, nB validates client credentials, and context.Call runs the
 * operation. The fields carry state between these steps, so ir must run before iG, and both must
 * run before the checks.
 */
using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
	internal class jUI
	{
	    /// <summary>
	    /// Runs the Q path, which also copies the authmode, Verifier and State inputs, with a new
	    /// jUs as the operation.
	    /// </summary>
	    public void H(RSBContext context, RSBItem item)
	    {
	        this.Q(context, item, new jUs());
	    }
	    /// <summary>
	    /// Runs the shorter F path, without authmode, Verifier or State, with a new jUO as the
	    /// operation.
	    /// </summary>
	    public void R(RSBContext context, RSBItem item)
	    {
	        this.F(context, item, new jUO());
	    }
	    /// <summary>
	    /// Each field is assigned only where KK.aG is false for the property value, so a value set
	    /// earlier, for example by a subclass constructor, survives when the property gives
	    /// nothing.
	    /// </summary>
	    protected internal virtual void ir(RSBContext context, RSBItem item)
	    {
	        cN connection = (cN)context.GetObject("connection");
	        bool flag = (!KK.aG(connection.OP("OAuthVersion")));
	        if (flag)
	        {
	            this.s = connection.OP("OAuthVersion");
	        }
	        flag = (!KK.aG(connection.OP("OAuthAuthorizationUrl")));
	        if (flag)
	        {
	            this.g = connection.OP("OAuthAuthorizationUrl");
	        }
	        flag = (!KK.aG(connection.OP("OAuthAccessTokenUrl")));
	        if (flag)
	        {
	            this.l = connection.OP("OAuthAccessTokenUrl");
	        }
	        flag = (!KK.aG(connection.OP("OAuthRequestTokenUrl")));
	        if (flag)
	        {
	            this.W = connection.OP("OAuthRequestTokenUrl");
	        }
	        flag = (!KK.aG(connection.OP("OAuthRefreshTokenURL")));
	        if (flag)
	        {
	            this.v = connection.OP("OAuthRefreshTokenURL");
	        }
	        // dec is picked from the OP("") value first. AzurePassword or OAuthPassword gives
	        // "Password", then OAuthClient, OAuthImplicit, OAuthSAML1 and OAuthSAML2 give Client,
	        // Implicit, SAML_1 and SAML_2. Only when none match is the OAuthGrantType property
	        // used; for example, OAuthSAML1 sets "SAML_1" and the property is ignored.
	        flag = (KK.aG(connection.OP("")) || (!KK.Rd("AzurePassword", connection.OP("")) && !KK.Rd("OAuthPassword", connection.OP(""))));
	        if (flag)
	        {
	            flag = (KK.aG(connection.OP("")) || !KK.Rd("OAuthClient", connection.OP("")));
	            if (flag)
	            {
	                flag = (KK.aG(connection.OP("")) || !KK.Rd("OAuthImplicit", connection.OP("")));
	                if (flag)
	                {
	                    flag = (KK.aG(connection.OP("")) || !KK.Rd("OAuthSAML1", connection.OP("")));
	                    if (flag)
	                    {
	                        flag = (KK.aG(connection.OP("")) || !KK.Rd("OAuthSAML2", connection.OP("")));
	                        if (flag)
	                        {
	                            flag = (!KK.aG(connection.OP("OAuthGrantType")));
	                            if (flag)
	                            {
	                                this.dec = connection.OP("OAuthGrantType");
	                            }
	                        }
	                        else
	                        {
	                            this.dec = "SAML_2";
	                        }
	                    }
	                    else
	                    {
	                        this.dec = "SAML_1";
	                    }
	                }
	                else
	                {
	                    this.dec = "Implicit";
	                }
	            }
	            else
	            {
	                this.dec = "Client";
	            }
	        }
	        else
	        {
	            this.dec = "Password";
	        }
	        // nB skips its client id and secret check when KK.aG(ded) is false, so this value
	        // changes validation later.
	        flag = (!KK.aG(connection.OP("")));
	        if (flag)
	        {
	            this.ded = connection.OP("");
	        }
	    }
	    /// <summary>
	    /// The version and URL attributes are written before jUU.R so that it runs with them on the
	    /// item. Afterwards client_id, client_secret and callback_url are read back into r, b and d
	    /// for nB.
	    /// </summary>
	    protected internal virtual void iG(RSBContext context, RSBItem item)
	    {
	        item.SetAttr("version", this.s);
	        item.SetAttr("OAuthAuthorizationUrl", this.g);
	        item.SetAttr("OAuthAccessTokenUrl", this.l);
	        item.SetAttr("oauthversion", this.s);
	        // Concatenating the bool with an empty string writes "True" or "False".
	        item.SetAttr("useEvdeFenCallback", dee + "");
	        jUU.R((cN)context.GetObject("connection"), item, this.n, this.m, this.o);
	        this.r = item.GetAttr("client_id");
	        this.b = item.GetAttr("client_secret");
	        this.d = item.GetAttr("callback_url");
	        item.SetAttr("callbackurl", this.d);
	        // A granttype request input beats a granttype attribute on the item, and either one
	        // replaces the dec chosen in ir.
	        bool flag = (!KK.aG(context.GetInput("granttype")));
	        if (flag)
	        {
	            this.dec = context.GetInput("granttype");
	        }
	        else
	        {
	            flag = (!KK.aG(item.GetAttr("granttype")));
	            if (flag)
	            {
	                this.dec = item.GetAttr("granttype");
	            }
	        }
	    }
	    /// <summary>
	    /// The URL checks throw before any input is copied, and nB runs last before the call, so a
	    /// failing check never reaches op.
	    /// </summary>
	    protected internal void F(RSBContext context, RSBItem item, RSBOperation op)
	    {
	        this.ir(context, item);
	        this.iG(context, item);
	        item.SetAttr("granttype", this.dec);
	        bool flag = (!KK.aG(this.s));
	        if (flag)
	        {
	            // Only version "1.0" needs the request token URL in W; any other or empty version
	            // skips this check.
	            flag = (this.s.Equals("1.0") && KK.aG(this.W));
	            if (flag)
	            {
	                throw jcy.W("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[]
	                {
	                });
	            }
	        }
	        flag = (KK.aG(this.l));
	        if (flag)
	        {
	            throw jcy.W("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[]
	            {
	            });
	        }
	        // For a REFRESH grant with v set, the refresh URL replaces the access token URL that
	        // iG wrote.
	        flag = (KK.Rd("REFRESH", this.dec) && !KK.aG(this.v));
	        if (flag)
	        {
	            item.SetAttr("OAuthAccessTokenUrl", this.v);
	        }
	        flag = (!KK.aG(context.GetInput("AuthToken")));
	        if (flag)
	        {
	            item.SetAttr("AuthToken", context.GetInput("AuthToken"));
	        }
	        flag = (!KK.aG(context.GetInput("AuthSecret")));
	        if (flag)
	        {
	            item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
	        }
	        flag = (!KK.aG(context.GetInput("OAuthVersion")));
	        if (flag)
	        {
	            item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
	        }
	        this.nB();
	        context.Call(op, item);
	    }
	    /// <summary>
	    /// Same sequence as F, plus authmode mapping and copying of Verifier and State.
	    /// </summary>
	    protected internal void Q(RSBContext context, RSBItem item, RSBOperation op)
	    {
	        this.ir(context, item);
	        this.iG(context, item);
	        item.SetAttr("granttype", this.dec);
	        bool flag = (!KK.aG(this.s));
	        if (flag)
	        {
	            flag = (this.s.Equals("1.0") && KK.aG(this.W));
	            if (flag)
	            {
	                throw jcy.W("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[]
	                {
	                });
	            }
	        }
	        flag = (KK.aG(this.l));
	        if (flag)
	        {
	            throw jcy.W("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[]
	            {
	            });
	        }
	        // Unlike F, which uses KK.Rd, this compares dec with "REFRESH" by exact string
	        // equality.
	        flag = ("REFRESH".Equals(this.dec) && !KK.aG(this.v));
	        if (flag)
	        {
	            item.SetAttr("OAuthAccessTokenUrl", this.v);
	        }
	        flag = (!KK.aG(context.GetInput("authmode")));
	        if (flag)
	        {
	            string s = context.GetInput("authmode");
	            // Any authmode other than "web" in any letter case becomes "App"; for example,
	            // "WEB" gives "Web" and "desktop" gives "App".
	            flag = (s.ToLower().Equals("web"));
	            if (flag)
	            {
	                item.SetAttr("authmode", "Web");
	            }
	            else
	            {
	                item.SetAttr("authmode", "App");
	            }
	        }
	        flag = (!KK.aG(context.GetInput("Verifier")));
	        if (flag)
	        {
	            item.SetAttr("verifier", context.GetInput("Verifier"));
	        }
	        flag = (!KK.aG(context.GetInput("AuthToken")));
	        if (flag)
	        {
	            item.SetAttr("AuthToken", context.GetInput("AuthToken"));
	        }
	        flag = (!KK.aG(context.GetInput("AuthSecret")));
	        if (flag)
	        {
	            item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
	        }
	        flag = (!KK.aG(context.GetInput("State")));
	        if (flag)
	        {
	            item.SetAttr("State", context.GetInput("State"));
	        }
	        flag = (!KK.aG(context.GetInput("OAuthVersion")));
	        if (flag)
	        {
	            item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
	        }
	        this.nB();
	        context.Call(op, item);
	    }

	    /// <summary>
	    /// Throws only when KK.aG(ded) is true, dec matches neither PASSWORD nor SAML_1 under
	    /// KK.Rd, and KK.aG is true for r or b. jUm overrides this rule.
	    /// </summary>
	    protected internal virtual void nB()
	    {
	        bool flag = (KK.aG(this.ded) && !KK.Rd(this.dec, "PASSWORD") && !KK.Rd(this.dec, "SAML_1") && (KK.aG(this.r) || KK.aG(this.b)));
	        if (flag)
	        {
	            throw jcy.W("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[]
	            {
	            });
	        }
	    }
	    /// <summary>
	    /// d, r and b are filled by iG from item attributes after jUU.R has run.
	    /// </summary>
	    public string d = null;
		public string r = null;
		public string b = null;
		/// <summary>
		/// dec carries the grant type; ir, iG and the granttype input may each replace it before F
		/// or Q writes it to the item.
		/// </summary>
		public string dec = null;
		/// <summary>
		/// s, g, l, W and v hold the version and the authorization, access token, request token and
		/// refresh token URLs, read in ir or set by a subclass.
		/// </summary>
		public string s = null;
		public string g = null;
		public string l = null;
		public string W = null;
		public string v = null;
		/// <summary>
		/// m, n and o are passed to jUU.R in iG; a subclass caller may set m and n before the run.
		/// </summary>
		public string m = null;
		public string n = null;
		public string o = jUU.J;
        public string ded = null;
		/// <summary>
		/// dee is written to the item as useEvdeFenCallback in iG.
		/// </summary>
		public bool dee = false;
	}
}
