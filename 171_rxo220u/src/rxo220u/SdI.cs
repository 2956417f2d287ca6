/*
 * Holds the fields of a token request and runs it in a fixed order. NM fills the version, URL and
 * grant-type fields from the connection. NJ copies them into the parameters and reads client_id,
 * client_secret and callback_url back into d, k and I. Then i or A checks them and passes the
 * parameters, with a handler, to context.ae. Sde overrides NM and NJ and calls these base
 * versions, so fields a subclass sets first are visible here. G runs A with an Sdk handler, and
 * the public two-argument A runs i with an SlY handler.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class SdI
	{
		public string I = null;
		public string d = null;
		public string k = null;
		public string l = null;
		public string n = null;
		public string T = null;
		public string q = null;
		public string P = null;
		public string W = null;
		public string F = null;
		public string M = null;
		/// <summary>
		/// C starts as SdR.Y and reaches SdR.B in NJ together with M and F.
		/// </summary>
		public string C = SdR.Y;
		public string R = null;
		/// <summary>
		/// NJ writes V through this.V + "", so the stored text is "True" or "False".
		/// </summary>
		public bool V = false;
		public void G(cef context, cOA parameters)
		{
			this.A(context, parameters, new Sdk());
		}
		public void A(cef context, cOA parameters)
		{
			this.i(context, parameters, new SlY());
		}
		/// <summary>
		/// Each URL field is overwritten only when pO.YF returns false for the connection value. If
		/// the setting is absent, a value a subclass set before calling base.NM (such as Sde's
		/// computed endpoints) survives.
		/// </summary>
		protected internal virtual void NM(cef context, cOA parameters)
		{
			Xl connection = (Xl)context.kX("connection");
			bool flag = pO.YF(connection.DJ("OAuthVersion"));
			if (!flag)
			{
				this.n = connection.DJ("OAuthVersion");
			}
			flag = pO.YF(connection.DJ("OAuthAuthorizationUrl"));
			if (!flag)
			{
				this.T = connection.DJ("OAuthAuthorizationUrl");
			}
			flag = pO.YF(connection.DJ("OAuthAccessTokenUrl"));
			if (!flag)
			{
				this.q = connection.DJ("OAuthAccessTokenUrl");
			}
			flag = pO.YF(connection.DJ("OAuthRequestTokenUrl"));
			if (!flag)
			{
				this.P = connection.DJ("OAuthRequestTokenUrl");
			}
			flag = pO.YF(connection.DJ("OAuthRefreshTokenURL"));
			if (!flag)
			{
				this.W = connection.DJ("OAuthRefreshTokenURL");
			}
			// The first matching branch sets l. "AzurePassword" or "OAuthPassword" gives
			// "Password". "OAuthClient", "OAuthImplicit", "OAuthSAML1" and "OAuthSAML2" give
			// "Client", "Implicit", "SAML_1" and "SAML_2". The OAuthGrantType value is used only
			// when none of these match.
			flag = (pO.YF(connection.DJ("")) || (!pO.QN("AzurePassword", connection.DJ("")) && !pO.QN("OAuthPassword", connection.DJ(""))));
			if (!flag)
			{
				this.l = "Password";
			}
			else
			{
				flag = (pO.YF(connection.DJ("")) || !pO.QN("OAuthClient", connection.DJ("")));
				if (!flag)
				{
					this.l = "Client";
				}
				else
				{
					flag = (pO.YF(connection.DJ("")) || !pO.QN("OAuthImplicit", connection.DJ("")));
					if (!flag)
					{
						this.l = "Implicit";
					}
					else
					{
						flag = (pO.YF(connection.DJ("")) || !pO.QN("OAuthSAML1", connection.DJ("")));
						if (!flag)
						{
							this.l = "SAML_1";
						}
						else
						{
							flag = (pO.YF(connection.DJ("")) || !pO.QN("OAuthSAML2", connection.DJ("")));
							if (!flag)
							{
								this.l = "SAML_2";
							}
							else
							{
								flag = pO.YF(connection.DJ("OAuthGrantType"));
								if (!flag)
								{
									this.l = connection.DJ("OAuthGrantType");
								}
							}
						}
					}
				}
			}
			flag = pO.YF(connection.DJ(""));
			if (!flag)
			{
				this.R = connection.DJ("");
			}
		}
		/// <summary>
		/// Must run after NM, because it publishes n, T, q and V and lets SdR.B work on the
		/// parameters before the credentials and callback are read back.
		/// </summary>
		protected internal virtual void NJ(cef context, cOA parameters)
		{
			parameters.NI("version", this.n);
			parameters.NI("OAuthAuthorizationUrl", this.T);
			parameters.NI("OAuthAccessTokenUrl", this.q);
			parameters.NI("oauthversion", this.n);
			parameters.NI("useEvdeFenCallback", this.V + "");
			SdR.B((Xl)context.kX("connection"), parameters, this.M, this.F, this.C);
			this.d = parameters.MH("client_id");
			this.k = parameters.MH("client_secret");
			this.I = parameters.MH("callback_url");
			parameters.NI("callbackurl", this.I);
			// A granttype from context.kc takes priority over one in the parameters. If pO.YF
			// flags both, l keeps the value NM chose.
			bool flag = pO.YF(context.kc("granttype"));
			if (!flag)
			{
				this.l = context.kc("granttype");
			}
			else
			{
				flag = pO.YF(parameters.MH("granttype"));
				if (!flag)
				{
					this.l = parameters.MH("granttype");
				}
			}
		}
		/// <summary>
		/// i and A do the same checks. A also forwards authmode, Verifier and State, and it tests
		/// for refresh with an exact "REFRESH".Equals, while i uses pO.QN.
		/// </summary>
		protected internal void i(cef context, cOA parameters, fV handler)
		{
			this.NM(context, parameters);
			this.NJ(context, parameters);
			// l is written only after NM and NJ have settled it, so a context granttype override
			// is what gets sent.
			parameters.NI("granttype", this.l);
			bool flag = pO.YF(this.n);
			if (!flag)
			{
				// Only version "1.0" needs the request-token URL in P. Other versions, or no
				// version, skip this check.
				flag = ("1.0".Equals(this.n) && pO.YF(this.P));
				if (flag)
				{
					throw SlX.q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}
			}
			flag = pO.YF(this.q);
			if (flag)
			{
				throw SlX.q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			// For a refresh grant with W set, the parameters' access-token URL entry is replaced
			// by W. The field q itself stays unchanged.
			flag = (pO.QN("REFRESH", this.l) && !pO.YF(this.W));
			if (flag)
			{
				parameters.NI("OAuthAccessTokenUrl", this.W);
			}
			// Client id and secret are required unless R is set or l is PASSWORD or SAML_1. Any
			// other grant missing either one throws before ae is reached.
			flag = (pO.YF(this.R) && !pO.QN(this.l, "PASSWORD") && !pO.QN(this.l, "SAML_1") && (pO.YF(this.d) || pO.YF(this.k)));
			if (flag)
			{
				throw SlX.q("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
			}
			flag = pO.YF(context.kc("AuthToken"));
			if (!flag)
			{
				parameters.NI("AuthToken", context.kc("AuthToken"));
			}
			flag = pO.YF(context.kc("AuthSecret"));
			if (!flag)
			{
				parameters.NI("AuthSecret", context.kc("AuthSecret"));
			}
			flag = pO.YF(context.kc("OAuthVersion"));
			if (!flag)
			{
				parameters.NI("OAuthVersion", context.kc("OAuthVersion"));
			}
			context.ae(handler, parameters);
		}
		protected internal void A(cef context, cOA parameters, fV handler)
		{
			this.NM(context, parameters);
			this.NJ(context, parameters);
			parameters.NI("granttype", this.l);
			bool flag = pO.YF(this.n);
			if (!flag)
			{
				flag = ("1.0".Equals(this.n) && pO.YF(this.P));
				if (flag)
				{
					throw SlX.q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}
			}
			flag = pO.YF(this.q);
			if (flag)
			{
				throw SlX.q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			flag = ("REFRESH".Equals(this.l) && !pO.YF(this.W));
			if (flag)
			{
				parameters.NI("OAuthAccessTokenUrl", this.W);
			}
			flag = (pO.YF(this.R) && !pO.QN(this.l, "PASSWORD") && !pO.QN(this.l, "SAML_1") && (pO.YF(this.d) || pO.YF(this.k)));
			if (flag)
			{
				throw SlX.q("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
			}
			flag = pO.YF(context.kc("authmode"));
			if (!flag)
			{
				string value = context.kc("authmode");
				// The comparison ignores letter case. "WEB" becomes "Web", while "desktop" or any
				// other value becomes "App".
				flag = value.ToLower().Equals("web");
				if (flag)
				{
					parameters.NI("authmode", "Web");
				}
				else
				{
					parameters.NI("authmode", "App");
				}
			}
			flag = pO.YF(context.kc("Verifier"));
			if (!flag)
			{
				parameters.NI("verifier", context.kc("Verifier"));
			}
			flag = pO.YF(context.kc("AuthToken"));
			if (!flag)
			{
				parameters.NI("AuthToken", context.kc("AuthToken"));
			}
			flag = pO.YF(context.kc("AuthSecret"));
			if (!flag)
			{
				parameters.NI("AuthSecret", context.kc("AuthSecret"));
			}
			flag = pO.YF(context.kc("State"));
			if (!flag)
			{
				parameters.NI("State", context.kc("State"));
			}
			flag = pO.YF(context.kc("OAuthVersion"));
			if (!flag)
			{
				parameters.NI("OAuthVersion", context.kc("OAuthVersion"));
			}
			// context.ae is called last, so a request reaches the handler only after every check
			// above has passed.
			context.ae(handler, parameters);
		}
	}
}
