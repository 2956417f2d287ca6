/*
 * J builds a token request from provider.aj and takes the resource from the virtual i, which
 * subclasses can override. For AzureMSI it sets Resource and hands the request to COR. For other
 * schemes it checks that COu.J is set, adds prompt and client-id defaults, adds a WS-Trust
 * assertion for SAML_1 and the JWT assertion fields for certificate schemes, and then lets COu.S
 * run it. Every request.eG call must come before oauth.S, or oauth.S will not see that field.
 */
using System;

namespace cao220y
{
	internal class CuR : tGa
	{
		public void J(sns context, Cxs provider)
		{
			sQO request = provider.aj(context);
			tOu connection = (tOu)context.Us("connection");
			string resource = i(connection, provider);
			var authScheme = connection.sn("");
			// AzureMSI returns right after the COR call, so none of the grant-type, prompt or JWT
			// handling below applies to it.
			if (tEv.Ay(authScheme,"AzureMSI"))
			{ 
				request.eG("Resource", resource);
				context.sI(new COR(), request);
				return;
			}

			// Service-principal auth fails here with code 500 when COu.J is missing, before any
			// other request field is written.
			if (tEv.Ay("AzureServicePrincipal",authScheme) && tEv.Un(connection.sn(COu.J)))
				throw new tmi("500","When connecting with AzureServicePrincipal Authentication, the " + COu.J + " must be specified!");
			
			string grantType = request.UK("GrantType");
			string prompt = request.UK("prompt");
			// When tEv.Un(prompt) holds, select_account is used; the chosen value is lower-cased,
			// so Consent is sent as consent.
			if (tEv.Un(prompt))
			{
				prompt = "select_account";
			}

			request.eG("param:prompt", prompt.ToLower());

			if (tEv.Un(grantType))
			{
				grantType = connection.sn("OAuthGrantType");
			}

			//client
			if (tEv.Ay(grantType, "CLIENT") && tEv.Un(connection.sn(COu.J)))
				throw new tmi("", "When using CLIENT OAuthGrantType, the " + COu.J + " must be specified!");

			COu oauth = new COu(resource, request);
			// Grant types other than CLIENT, SAML_1 and password, including an unset one, put
			// provider.ln and provider.lO on oauth. SAML_1 and password instead get provider.J as
			// oauthclientid, but only when both the request and the connection lack one. CLIENT
			// gets neither.
			if (tEv.Un(grantType) ||
			    (!tEv.Ay(grantType, "CLIENT") &&
			     !tEv.Ay(grantType, "SAML_1") &&
			     !tEv.Ay(grantType, "password")
			    ))
			{
				((COE)oauth).i = provider.ln();
				oauth.F = provider.lO();
			}
			else if ((tEv.Ay(grantType, "SAML_1") ||
			          tEv.Ay(grantType, "password")) &&
			         tEv.Un(request.UK("oauthclientid")) &&
			         tEv.Un(connection.sn("oauthclientid")))
			{
				request.eG("oauthclientid",provider.J());
			}

			oauth.O = tEv.Au(request.UK("iscdataapp"), tEv.Au(request.UK("UseEvdeFenCallback"), false));

			//if saml, use the user/password provided to create the verification token via WSTrust
			if (tEv.Ay(grantType, "SAML_1"))
			{
				// User and password come from the connection only when the request has none, so
				// COO.C gets credentials for the assertion; the result is stored in verifier after
				// tEv.Ul.
				if (tEv.Un(request.UK("user")) && !tEv.Un(connection.sn("user")))
					request.eG("user",connection.sn("user"));
				if (tEv.Un(request.UK("password")) && !tEv.Un(connection.sn("password")))
					request.eG("password",connection.sn("password"));

				 var assertion = COO.C(request, request, connection);
				if (tEv.Un(assertion))
					throw new tmi("WSTrustAuth","Failed to get ws-trust assertion.");
				
				request.eG("verifier", tEv.Ul(assertion));
			}
			// && binds tighter than ||, so OAUTHJWT always gets the JWT fields, while the listed
			// schemes get them only when connection.sn("") passes the !tEv.Un test.
			if (tEv.Ay(authScheme, "OAUTHJWT") || tEv.Ax(new string[] {"AzureServicePrincipal", "AzureAd","oauth","auto","AzureADOpenID"} ,authScheme) && !tEv.Un(connection.sn("")))
			{
				SetJwtAssertionParams(connection, request);	
			}
			oauth.S(context, request);
		}
		
		/// <summary>
		/// Fills the request with what is needed to sign a client-assertion JWT: RS256, an x5t
		/// header from Cxs.o, the nbf, jti and sub claims, and an issuer from tEv.AD of
		/// OAuthJWTIssuer and oauthclientid, which also becomes param:client_id.
		/// </summary>
		private static void SetJwtAssertionParams(tOu connection, sQO request)
		{
			var issuer = tEv.AD(connection.sn("OAuthJWTIssuer"), connection.sn("oauthclientid"));
			var authScheme = connection.sn("");
			request.eG("jwt_signature_algorithm", "RS256");
			request.eG("jwt_extraHeaderParams", "x5t");
			request.eG("jwt_extraHeaderParamsValue", Cxs.o(connection));
			// Each claim name and its value share one index argument (0 for nbf, 1 for jti, 2 for
			// sub), so a new claim needs the next index in both calls.
			request.Ib("jwt_extraClaimParams","nbf", 0);
			request.Ib("jwt_extraClaimParamsValue", string.Concat(tmv.L().pC()), 0);
			request.Ib("jwt_extraClaimParams","jti", 1);
			request.Ib("jwt_extraClaimParamsValue", tEv.D(), 1);
			request.Ib("jwt_extraClaimParams","sub", 2);
			request.Ib("jwt_extraClaimParamsValue", issuer, 2);
			request.eG("jwt_assertion_name", "client_assertion");
			request.eG("jwt_cert_subject", tEv.AD(connection.sn("OAuthJWTSubject"), "*"));
			request.eG("jwt_issuer", issuer);
			request.eG("param:client_id", issuer);				
			request.eG("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			var grantType = tEv.AD(request.UK("GrantType"), connection.sn("oauthgranttype"));
			// CLIENT, AzureServicePrincipal and OAuthJWT use client_credentials; the code grant
			// needs CallbackUrl for redirect_uri and throws without it; any other grant type sets
			// no param:grant_type here.
			if (tEv.Ay(grantType, "CLIENT") || (tEv.Ax(new string[] { "AzureServicePrincipal", "OAuthJWT" }, authScheme)))
			{
				request.eG("param:grant_type","client_credentials");
			}
			else
			{				
				if (tEv.Ay(grantType, "code"))
				{
					var callbackUrl = connection.sn("CallbackUrl");
					if (tEv.Un(callbackUrl))
					{
						throw new tmi("300","When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
					}
					request.eG("param:redirect_uri",connection.sn("CallbackUrl"));
					request.eG("param:grant_type","authorization_code ");
				}
			}

			// The tenant is checked last, so a missing tenant throws only after the fields above
			// are already on the request.
			var tenant = connection.sn(COu.J);
			if (tEv.Un(tenant)) throw new tmi("300","When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			request.eG("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
		}
		
		public virtual string i(tOu connection, Cxs provider)
		{
			string resource = provider.C();
			return resource;
		}
		public virtual void bG(sns context) 
		{
			
		}
		public string bz()
		{
			string result = "";
			return result;
		}
	}
}
