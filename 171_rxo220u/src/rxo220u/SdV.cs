/*
 * Prepares and sends a token request whose path depends on the value read into authScheme. For
 * "AzureMSI", the resource goes straight to an SdO handler. Otherwise E checks the tenant setting
 * Sde.f and the grant type, and picks the credentials source. It adds a WS-Trust assertion for
 * SAML_1 and signed-assertion settings from ApplyJwtSettings where the scheme calls for them. It
 * then runs an Sde request through G. C supplies the resource and may be overridden, and HQ is an
 * empty hook that subclasses fill.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class SdV : fV
	{
		public void E(cef context, SdX provider)
		{
			cOA parameters = provider.Jt(context);
			Xl connection = (Xl)context.kX("connection");
			string resource = this.C(connection, provider);
			string authScheme = connection.DJ("");
			bool flag = pO.QN(authScheme, "AzureMSI");
			if (flag)
			{
				parameters.NI("Resource", resource);
				context.ae(new SdO(), parameters);
			}
			else
			{
				flag = (pO.QN("AzureServicePrincipal", authScheme) && pO.YF(connection.DJ(Sde.f)));
				if (flag)
				{
					throw new Af("500", "When connecting with AzureServicePrincipal Authentication, the " + Sde.f + " must be specified!");
				}
				// GrantType from the parameters comes first. The connection's OAuthGrantType is
				// read only when pO.YF flags the parameter value.
				string grantType = parameters.MH("GrantType");
				string text = parameters.MH("prompt");
				flag = pO.YF(text);
				if (flag)
				{
					text = "select_account";
				}
				parameters.NI("param:prompt", text.ToLower());
				flag = pO.YF(grantType);
				if (flag)
				{
					grantType = connection.DJ("OAuthGrantType");
				}
				// Both "AzureServicePrincipal" and the CLIENT grant need the Sde.f value. Each
				// throws its own Af before any request is built.
				flag = (pO.QN(grantType, "CLIENT") && pO.YF(connection.DJ(Sde.f)));
				if (flag)
				{
					throw new Af("", "When using CLIENT OAuthGrantType, the " + Sde.f + " must be specified!");
				}
				SdI request = new Sde(resource, parameters);
				// For every grant type except CLIENT, SAML_1 and password, the provider's cF and
				// cc values go into M and F. For SAML_1 and password, provider.x fills
				// oauthclientid only when neither the parameters nor the connection supply one.
				flag = (pO.YF(grantType) || (!pO.QN(grantType, "CLIENT") && !pO.QN(grantType, "SAML_1") && !pO.QN(grantType, "password")));
				if (flag)
				{
					request.M = provider.cF();
					request.F = provider.cc();
				}
				else
				{
					flag = ((pO.QN(grantType, "SAML_1") || pO.QN(grantType, "password")) && pO.YF(parameters.MH("oauthclientid")) && pO.YF(connection.DJ("oauthclientid")));
					if (flag)
					{
						parameters.NI("oauthclientid", provider.x());
					}
				}
				request.V = pO.QH(parameters.MH("iscdataapp"), pO.QH(parameters.MH("UseEvdeFenCallback"), false));
				flag = !pO.QN(grantType, "SAML_1");
				if (!flag)
				{
					// For SAML_1, user and password are copied from the connection only where the
					// parameters lack them. SdG.E must then yield an assertion, or an Af is
					// thrown. The assertion goes into verifier after passing through pO.FW.
					flag = (!pO.YF(parameters.MH("user")) || pO.YF(connection.DJ("user")));
					if (!flag)
					{
						parameters.NI("user", connection.DJ("user"));
					}
					flag = (!pO.YF(parameters.MH("password")) || pO.YF(connection.DJ("password")));
					if (!flag)
					{
						parameters.NI("password", connection.DJ("password"));
					}
					string assertion = SdG.E(parameters, parameters, connection);
					flag = pO.YF(assertion);
					if (flag)
					{
						throw new Af("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					parameters.NI("verifier", pO.FW(assertion));
				}
				// "OAUTHJWT" always gets the signed-assertion settings. The five listed schemes
				// get them only when pO.YF does not flag the second connection lookup.
				flag = pO.QN(authScheme, "OAUTHJWT") || (pO.Qs(new string[]
				{
					"AzureServicePrincipal",
					"AzureAd",
					"oauth",
					"auto",
					"AzureADOpenID"
				}, authScheme) && !pO.YF(connection.DJ("")));
				if (flag)
				{
					SdV.ApplyJwtSettings(connection, parameters);
				}
				request.G(context, parameters);
				return;
			}
		}
		/// <summary>
		/// Fills the parameters for a signed client assertion: algorithm RS256, an x5t header
		/// valued from SdX.G, and extra claims nbf, jti and sub at indexes 0, 1 and 2. The issuer
		/// comes from pO.Qf over OAuthJWTIssuer and oauthclientid. It is used as sub, jwt_issuer
		/// and param:client_id.
		/// </summary>
		private static void ApplyJwtSettings(Xl connection, cOA parameters)
		{
			string issuer = pO.Qf(connection.DJ("OAuthJWTIssuer"), connection.DJ("oauthclientid"));
			string authScheme = connection.DJ("");
			parameters.NI("jwt_signature_algorithm", "RS256");
			parameters.NI("jwt_extraHeaderParams", "x5t");
			parameters.NI("jwt_extraHeaderParamsValue", SdX.G(connection));
			parameters.Iy("jwt_extraClaimParams", "nbf", 0);
			parameters.Iy("jwt_extraClaimParamsValue", AG.q().nf() + "", 0);
			parameters.Iy("jwt_extraClaimParams", "jti", 1);
			parameters.Iy("jwt_extraClaimParamsValue", pO.w(), 1);
			parameters.Iy("jwt_extraClaimParams", "sub", 2);
			parameters.Iy("jwt_extraClaimParamsValue", issuer, 2);
			parameters.NI("jwt_assertion_name", "client_assertion");
			parameters.NI("jwt_cert_subject", pO.Qf(connection.DJ("OAuthJWTSubject"), "*"));
			parameters.NI("jwt_issuer", issuer);
			parameters.NI("param:client_id", issuer);
			parameters.NI("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = pO.Qf(parameters.MH("GrantType"), connection.DJ("oauthgranttype"));
			// The CLIENT grant, or the AzureServicePrincipal and OAuthJWT schemes, get
			// client_credentials. A code grant requires CallbackUrl and sets redirect_uri. Any
			// other grant type leaves param:grant_type untouched here.
			bool flag = pO.QN(grantType, "CLIENT") || pO.Qs(new string[]
			{
				"AzureServicePrincipal",
				"OAuthJWT"
			}, authScheme);
			if (flag)
			{
				parameters.NI("param:grant_type", "client_credentials");
			}
			else
			{
				flag = pO.QN(grantType, "code");
				if (flag)
				{
					string callbackUrl = connection.DJ("CallbackUrl");
					flag = pO.YF(callbackUrl);
					if (flag)
					{
						throw new Af("300", "When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
					}
					parameters.NI("param:redirect_uri", connection.DJ("CallbackUrl"));
					parameters.NI("param:grant_type", "authorization_code ");
				}
			}
			// The tenant is checked last, after the other entries are already written. It is
			// placed between the login host and /oauth2/token to form jwt_audience.
			string tenant = connection.DJ(Sde.f);
			flag = pO.YF(tenant);
			if (flag)
			{
				throw new Af("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			parameters.NI("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
		}
		public virtual string C(Xl connection, SdX provider)
		{
			string text = provider.cJ();
			return text;
		}
		public virtual void HQ(cef context)
		{
		}
		public string yg()
		{
			string text = "";
			return text;
		}
	}
}
