/*
 * Obtains Azure OAuth tokens for a request. Authenticate builds connection parameters from the
 * given authenticator. Managed-identity schemes go to a separate procedure. Every other scheme
 * fills the shared parameter set with grant-type, prompt, client, WS-Trust and JWT settings before
 * a single token request. ApplyJwtSettings is the JWT-signing step it calls, and it writes claim
 * and header values into that same parameter object. GetResource is virtual so subclasses can
 * choose the resource.
 */
using System;

namespace Compression
{
	internal class AuthFlowBase : IRequestPart
	{

		public void Authenticate(IRequestContext context, AzureAuthenticator authenticator)
		{
			BatchResponse parameters = authenticator.CreateConnectionParameters(context);
			ServiceContext connection = (ServiceContext) context.GetObject("connection");
			string resource = this.GetResource(connection, authenticator);
			string authScheme = connection.GetProperty("");
			bool flag;
			string grantType;
			string prompt;
			OAuthTokenClient client;
			string code;
			string[] parts;
			string assertion;
			// AzureMSI takes the managed-identity path and ends after that invocation, without
			// creating a token client.
			flag = !StringUtil.EqualsIgnoreCase(authScheme, "AzureMSI");
			if (!flag)
			{
				parameters.SetValue("Resource", resource);
				context.Invoke(new ManagedIdentityProcedure(), parameters);
			}
			else
			{
				parts = new string[5];
				parts[0] = "When connecting with ";
				parts[1] = authScheme;
				parts[2] = " Authentication, the ";
				parts[3] = OAuthTokenClient.TenantPropertyName;
				parts[4] = " must be specified!";
				// Both service-principal schemes need a tenant. Any other scheme, or a set tenant,
				// passes this check.
				flag = !StringUtil.EqualsIgnoreCase("AzureServicePrincipal", authScheme) && !StringUtil.EqualsIgnoreCase("AzureServicePrincipalCert", authScheme) || !StringUtil.IsEmpty(connection.GetProperty(OAuthTokenClient.TenantPropertyName));
				if (!flag)
				{
					code = "500";
					throw new CodedException(code, string.Concat(parts));
				}
				else
				{
					// A grant type passed in the parameters wins over the connection's
					// OAuthGrantType.
					grantType = parameters.GetValue("GrantType");
					flag = !StringUtil.IsEmpty(grantType);
					if (!flag)
					{
						grantType = connection.GetProperty("OAuthGrantType");
					}
					// Refresh requests get no prompt. Every other grant gets one, defaulting to
					// select_account and lowercased, so "Login" becomes "login".
					flag = StringUtil.EqualsIgnoreCase(grantType, "REFRESH");
					if (!flag)
					{
						prompt = parameters.GetValue("prompt");
						flag = !StringUtil.IsEmpty(prompt);
						if (!flag)
						{
							prompt = "select_account";
						}
						parameters.SetValue("param:prompt", prompt.ToLower());
					}
					// The CLIENT grant needs a tenant whatever the scheme is.
					flag = !StringUtil.EqualsIgnoreCase(grantType, "CLIENT") || !StringUtil.IsEmpty(connection.GetProperty(OAuthTokenClient.TenantPropertyName));
					if (!flag)
					{
						throw new CodedException("", "When using CLIENT OAuthGrantType, the " + OAuthTokenClient.TenantPropertyName + " must be specified!");
					}
					client = new OAuthTokenClient(resource, parameters);
					// CLIENT, SAML_1 and password grants keep the client's own URLs. Every other
					// grant type, including an empty one, takes token and redirect URLs from the
					// authenticator.
					flag = !StringUtil.IsEmpty(grantType) && (StringUtil.EqualsIgnoreCase(grantType, "CLIENT") || StringUtil.EqualsIgnoreCase(grantType, "SAML_1") || StringUtil.EqualsIgnoreCase(grantType, "password"));
					if (!flag)
					{
						client.TokenUrl = authenticator.GetTokenUrl();
						client.RedirectUrl = authenticator.GetRedirectUrl();
					}
					else
					{
						// For SAML_1 and password, if neither the parameters nor the connection
						// hold a client id, the authenticator's callback URL is used as the client
						// id.
						flag = !StringUtil.EqualsIgnoreCase(grantType, "SAML_1") && !StringUtil.EqualsIgnoreCase(grantType, "password") || !StringUtil.IsEmpty(parameters.GetValue("oauthclientid")) || !StringUtil.IsEmpty(connection.GetProperty("oauthclientid"));
						if (!flag)
						{
							parameters.SetValue("oauthclientid", authenticator.GetCallbackUrl());
						}
					}
					// Reads the first flag, with the second flag as its fallback and false as the
					// last fallback.
					client.UseCallbackApp = StringUtil.ToBool(parameters.GetValue("iscdataapp"), StringUtil.ToBool(parameters.GetValue("UseEvdeFenCallback"), false));
					flag = !StringUtil.EqualsIgnoreCase(grantType, "SAML_1");
					if (!flag)
					{
						// Connection credentials fill in only missing parameters, so values passed
						// in take precedence.
						flag = !StringUtil.IsEmpty(parameters.GetValue("user")) || StringUtil.IsEmpty(connection.GetProperty("user"));
						if (!flag)
						{
							parameters.SetValue("user", connection.GetProperty("user"));
						}
						flag = !StringUtil.IsEmpty(parameters.GetValue("password")) || StringUtil.IsEmpty(connection.GetProperty("password"));
						if (!flag)
						{
							parameters.SetValue("password", connection.GetProperty("password"));
						}
						// The WS-Trust assertion becomes the encoded verifier. An empty result
						// stops the flow with a WSTrustAuth error.
						assertion = WsTrustClient.GetAssertion(parameters, parameters, connection);
						flag = !StringUtil.IsEmpty(assertion);
						if (!flag)
						{
							throw new CodedException("WSTrustAuth", "Failed to get ws-trust assertion.");
						}
						parameters.SetValue("verifier", StringUtil.Encode(assertion));
					}
					// The JWT timing settings are copied on every token path, even when signing is
					// skipped, so ApplyJwtSettings can read the not-before time in test mode.
					parameters.SetValue("OAuthJWTNotBeforeTime", connection.GetProperty("OAuthJWTNotBeforeTime"));
					parameters.SetValue("OAuthJWTIssuedAt", connection.GetProperty("OAuthJWTIssuedAt"));
					parameters.SetValue("OAuthJWTExpiration", connection.GetProperty("OAuthJWTExpiration"));
					bool skipJwt;
					// OAUTHJWT and AzureServicePrincipalCert always sign a JWT. The five listed
					// schemes sign only when a further connection value is present. Any other
					// scheme skips signing.
					if (!StringUtil.EqualsIgnoreCase(authScheme, "OAUTHJWT") && !StringUtil.EqualsIgnoreCase(authScheme, "AzureServicePrincipalCert"))
					{
						parts = new string[5];
						parts[0] = "AzureServicePrincipal";
						parts[1] = "AzureAd";
						parts[2] = "oauth";
						parts[3] = "auto";
						parts[4] = "AzureADOpenID";
						skipJwt = !StringUtil.ContainsIgnoreCase(parts, authScheme) || StringUtil.IsEmpty(connection.GetProperty(""));
					}
					else
					{
						skipJwt = false;
					}
					flag = skipJwt;
					if (!flag)
					{
						ApplyJwtSettings(connection, parameters);
					}
					// The token request runs last, after every parameter above is set.
					client.RequestToken(context, parameters);
				}
			}
		}

		/// <summary>
		/// Writes JWT bearer client-assertion settings into parameters: RS256 signing, an x5t
		/// header, nbf/jti/sub claims at list positions 0 to 2, issuer and audience.
		/// </summary>
		private static void ApplyJwtSettings(ServiceContext connection, BatchResponse parameters)
		{
			// The issuer falls back to the OAuth client id and is reused as the sub claim and as
			// client_id.
			string issuer = StringUtil.Coalesce(connection.GetProperty("OAuthJWTIssuer"), connection.GetProperty("oauthclientid"));
			string authScheme = connection.GetProperty("");
			// Test-file modes use a fixed not-before time and jti, so repeated runs send the same
			// claims.
			bool isTest = !StringUtil.IsEmpty(connection.GetProperty("HTTPTestFile")) || !StringUtil.IsEmpty(connection.GetProperty("GenerateHTTPTestFile"));
			parameters.SetValue("jwt_signature_algorithm", "RS256");
			parameters.SetValue("jwt_extraHeaderParams", "x5t");
			parameters.SetValue("jwt_extraHeaderParamsValue", AzureAuthenticator.CreateJwtAssertion(connection));
			// Outside tests, nbf is the current time in Unix seconds.
			string notBefore = isTest ? parameters.GetValue("OAuthJWTNotBeforeTime") : string.Concat((object) DateTimeValue.Now().ToUnixSeconds());
			parameters.SetValueAt("jwt_extraClaimParams", "nbf", 0);
			parameters.SetValueAt("jwt_extraClaimParamsValue", notBefore, 0);
			string jwtId = isTest ? "offline-test-guid" : StringUtil.NewGuid();
			parameters.SetValueAt("jwt_extraClaimParams", "jti", 1);
			parameters.SetValueAt("jwt_extraClaimParamsValue", jwtId, 1);
			parameters.SetValueAt("jwt_extraClaimParams", "sub", 2);
			parameters.SetValueAt("jwt_extraClaimParamsValue", issuer, 2);
			parameters.SetValue("jwt_assertion_name", "client_assertion");
			parameters.SetValue("jwt_cert_subject", StringUtil.Coalesce(connection.GetProperty("OAuthJWTSubject"), "*"));
			parameters.SetValue("jwt_issuer", issuer);
			parameters.SetValue("param:client_id", issuer);
			parameters.SetValue("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = StringUtil.Coalesce(parameters.GetValue("GrantType"), connection.GetProperty("oauthgranttype"));
			bool flag;
			string environment;
			int endpointVersion;
			string audience;
			string[] schemes;
			bool notClientCredentials;
			// client_credentials is set when the grant is CLIENT or the scheme is one of the three
			// listed. Otherwise a CODE grant is rejected and any other grant passes unchanged.
			if (!StringUtil.EqualsIgnoreCase(grantType, "CLIENT"))
			{
				schemes = new string[3];
				schemes[0] = "AzureServicePrincipal";
				schemes[1] = "AzureServicePrincipalCert";
				schemes[2] = "OAuthJWT";
				notClientCredentials = !StringUtil.ContainsIgnoreCase(schemes, authScheme);
			}
			else
			{
				notClientCredentials = false;
			}
			flag = notClientCredentials;
			if (!flag)
			{
				parameters.SetValue("param:grant_type", "client_credentials");
			}
			else
			{
				flag = !StringUtil.EqualsIgnoreCase(grantType, "CODE");
				if (!flag)
				{
					throw new CodedException("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");
				}
			}
			string tenant = connection.GetProperty(OAuthTokenClient.TenantPropertyName);
			flag = !StringUtil.IsEmpty(tenant);
			if (!flag)
			{
				throw new CodedException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			environment = StringUtil.Coalesce(connection.GetProperty("AzureEnvironment"), "GLOBAL");
			// Only "2.0" (case-insensitive) selects endpoint version 2. Anything else, including
			// empty, gives 1.
			endpointVersion = StringUtil.EqualsIgnoreCase(parameters.GetValue("OAuthEndpointVersion"), "2.0") ? 2 : 1;
			// The audience is the token URL for environment, tenant and version, e.g. GLOBAL, the
			// given tenant and version 1 when nothing else is set.
			audience = CloudEndpoints.GetTokenUrl(environment, tenant, endpointVersion);
			parameters.SetValue("jwt_audience", audience);
		}

		/// <summary>
		/// Default resource is the authenticator's authorization URL; subclasses may override it.
		/// </summary>
		public virtual string GetResource(ServiceContext connection, AzureAuthenticator authenticator)
		{
			string resource = authenticator.GetAuthorizationUrl();
			return resource;
		}

		/// <summary>
		/// Empty here; AzureAccessTokenAuth supplies its own Run that calls Authenticate.
		/// </summary>
		public virtual void Run(IRequestContext context)
		{
		}

		public string GetDefaultText()
		{
			string text = "";
			return text;
		}
	}
}
