/*
 * Builds the OAuth parameter set for an Azure AD sign-in and hands it to an authorizer. X reads
 * parameters from the settings and then takes one of two paths. For AzureMSI it adds the resource
 * and runs an AUA command through the context. Otherwise it checks the tenant and grant-type
 * rules, fills in the prompt, client id, SAML credentials and JWT times, and may add certificate
 * assertion fields through ConfigureJwtAssertion before calling q on a new AUv. The resource comes
 * from s, which a derived class can override.
 */
using System;
using belmelia;
namespace belmelia
{
	/// <summary>Authorizes the user based on their Azure AD account.</summary>
	internal class QYI : Yl
	{
		/// <summary>Performs the command to authorize the user based on their Azure AD account.</summary>
		/// <param name="context">The execution context.</param>
		/// <param name="settings">Contains data used to initialize the Azure AD authorizer.</param>
		/// <exception cref="OW">An error occurred when preparing the authorizer's data.</exception>
		public void X(QQU context, QpH settings)
		{
			QdM parameters = settings.yR(context);
			SA connection = (SA)context.Ox("connection");
			string resource = s(connection, settings);
			string authScheme = connection.aI("");
			bool notManagedIdentity;
			string[] schemes;
			notManagedIdentity = !rH.Dm(authScheme, "AzureMSI");
			if (!notManagedIdentity)
			{
				parameters.gx("Resource", resource);
				context.gJ(new AUA(), parameters);
			}
			else
			{
				// Both service principal schemes need the tenant property named by AUv.Q before
				// any token request is built; without it a 500 error is thrown.
				bool servicePrincipal = rH.Dm("AzureServicePrincipal", authScheme) || rH.Dm("AzureServicePrincipalCert", authScheme);
				if (servicePrincipal)
				{
					bool tenantMissing = rH.Le(connection.aI(AUv.Q));
					if (tenantMissing)
					{
						throw new OW("500", "When connecting with " + authScheme + " Authentication, the " + AUv.Q + " must be specified!");
					}
				}
				// A GrantType in the settings parameters wins, and the connection's OAuthGrantType
				// is used only when rH.Le is true for it.
				string grantType = parameters.BI("GrantType");
				bool hasGrantType = !rH.Le(grantType);
				if (!hasGrantType)
				{
					grantType = connection.aI("OAuthGrantType");
				}
				// Every grant except REFRESH gets a lower-cased param:prompt that defaults to
				// select_account, so a prompt of "Login" is sent as "login".
				bool isRefresh = rH.Dm(grantType, "REFRESH");
				if (!isRefresh)
				{
					string prompt = parameters.BI("prompt");
					bool hasPrompt = !rH.Le(prompt);
					if (!hasPrompt)
					{
						prompt = "select_account";
					}
					parameters.gx("param:prompt", prompt.ToLower());
				}
				// This passes unless the grant is CLIENT and the tenant property is missing; for
				// example, CLIENT with no tenant throws here.
				bool clientTenantSet = !rH.Dm(grantType, "CLIENT") || !rH.Le(connection.aI(AUv.Q));
				if (!clientTenantSet)
				{
					throw new OW("", "When using CLIENT OAuthGrantType, the " + AUv.Q + " must be specified!");
				}
				AUv authorizer = new AUv(resource, parameters);
				// CLIENT, SAML_1 and password grants skip the Kf and KJ values from the settings,
				// while any other grant, or an empty one, gets them.
				bool noInteractiveGrant = !rH.Le(grantType) && (rH.Dm(grantType, "CLIENT") || rH.Dm(grantType, "SAML_1") || rH.Dm(grantType, "password"));
				if (!noInteractiveGrant)
				{
					((AUH)authorizer).r = settings.Kf();
					((AUH)authorizer).B = settings.KJ();
				}
				else
				{
					bool needsClientId = rH.Dm(grantType, "SAML_1") || rH.Dm(grantType, "password");
					if (needsClientId)
					{
						// The client id from settings.D() is used only when neither the parameters
						// nor the connection carry oauthclientid.
						bool hasClientId = !rH.Le(parameters.BI("oauthclientid")) || !rH.Le(connection.aI("oauthclientid"));
						if (!hasClientId)
						{
							parameters.gx("oauthclientid", settings.D());
						}
					}
				}
				// iscdataapp is tried first, then UseEvdeFenCallback, with false as the last
				// fallback, all passed through rH.DF.
				authorizer.D = rH.DF(parameters.BI("iscdataapp"), rH.DF(parameters.BI("UseEvdeFenCallback"), false));
				bool notSaml = !rH.Dm(grantType, "SAML_1");
				if (!notSaml)
				{
					// The connection's user and password are copied only when the parameters lack
					// them and the connection has them.
					bool keepUser = !rH.Le(parameters.BI("user")) || rH.Le(connection.aI("user"));
					if (!keepUser)
					{
						parameters.gx("user", connection.aI("user"));
					}
					bool keepPassword = !rH.Le(parameters.BI("password")) || rH.Le(connection.aI("password"));
					if (!keepPassword)
					{
						parameters.gx("password", connection.aI("password"));
					}
					// A SAML_1 grant cannot continue without an assertion, and the assertion it
					// gets is stored through rH.Lu as the verifier.
					string assertion = AUd.r(parameters, parameters, connection);
					bool hasAssertion = !rH.Le(assertion);
					if (!hasAssertion)
					{
						throw new OW("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					parameters.gx("verifier", rH.Lu(assertion));
				}
				// These times must be copied before ConfigureJwtAssertion runs, because its
				// offline path reads OAuthJWTNotBeforeTime back from the parameters.
				parameters.gx("OAuthJWTNotBeforeTime", connection.aI("OAuthJWTNotBeforeTime"));
				parameters.gx("OAuthJWTIssuedAt", connection.aI("OAuthJWTIssuedAt"));
				parameters.gx("OAuthJWTExpiration", connection.aI("OAuthJWTExpiration"));
				// OAUTHJWT and AzureServicePrincipalCert always get certificate assertion fields;
				// the five listed schemes get them only when the second condition also holds.
				bool skipAssertion = !rH.Dm(authScheme, "OAUTHJWT") && !rH.Dm(authScheme, "AzureServicePrincipalCert");
				if (skipAssertion)
				{
					schemes = new string[]{"AzureServicePrincipal", "AzureAd", "oauth", "auto", "AzureADOpenID"};
					skipAssertion = !rH.Dk(schemes, authScheme) || rH.Le(connection.aI(""));
				}
				if (!skipAssertion)
				{
					ConfigureJwtAssertion(connection, parameters);
				}
				// The authorizer receives the parameters only after every branch above has
				// finished adding to them.
				authorizer.q(context, parameters);
			}
		}
		/// <summary>
		/// Fills in the JWT client assertion: signing algorithm, x5t header, three indexed claims,
		/// issuer, client id and audience, and also chooses the grant type.
		/// </summary>
		private static void ConfigureJwtAssertion(SA connection, QdM parameters)
		{
			string issuer = rH.Do(connection.aI("OAuthJWTIssuer"), connection.aI("oauthclientid"));
			string authScheme = connection.aI("");
			// When either HTTP test file setting is present, nbf comes from the parameters and jti
			// is a constant, so the generated request does not change between runs.
			bool offline = !rH.Le(connection.aI("HTTPTestFile")) || !rH.Le(connection.aI("GenerateHTTPTestFile"));
			parameters.gx("jwt_signature_algorithm", "RS256");
			parameters.gx("jwt_extraHeaderParams", "x5t");
			parameters.gx("jwt_extraHeaderParamsValue", QpH.t(connection));
			string notBefore = offline ? parameters.BI("OAuthJWTNotBeforeTime") : OK.p().Bo().ToString();
			// Claim names and values are paired by index: 0 is nbf, 1 is jti and 2 is sub, which
			// repeats the issuer.
			parameters.aT("jwt_extraClaimParams", "nbf", 0);
			parameters.aT("jwt_extraClaimParamsValue", notBefore, 0);
			string tokenId = offline ? "offline-test-guid" : rH.u();
			parameters.aT("jwt_extraClaimParams", "jti", 1);
			parameters.aT("jwt_extraClaimParamsValue", tokenId, 1);
			parameters.aT("jwt_extraClaimParams", "sub", 2);
			parameters.aT("jwt_extraClaimParamsValue", issuer, 2);
			parameters.gx("jwt_assertion_name", "client_assertion");
			parameters.gx("jwt_cert_subject", rH.Do(connection.aI("OAuthJWTSubject"), "*"));
			parameters.gx("jwt_issuer", issuer);
			parameters.gx("param:client_id", issuer);
			parameters.gx("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = rH.Do(parameters.BI("GrantType"), connection.aI("oauthgranttype"));
			// client_credentials is chosen for a CLIENT grant or any of the three listed schemes;
			// otherwise a CODE grant is rejected, and other grants add no grant type.
			bool notClientCredentials = !rH.Dm(grantType, "CLIENT");
			if (notClientCredentials)
			{
				string[] schemes = new string[]{"AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT"};
				notClientCredentials = !rH.Dk(schemes, authScheme);
			}
			bool useClientCredentials = notClientCredentials;
			if (!useClientCredentials)
			{
				parameters.gx("param:grant_type", "client_credentials");
			}
			else
			{
				useClientCredentials = !rH.Dm(grantType, "CODE");
				if (!useClientCredentials)
				{
					throw new OW("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");
				}
			}
			string tenant = connection.aI(AUv.Q);
			bool hasTenant = !rH.Le(tenant);
			if (!hasTenant)
			{
				throw new OW("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			// The audience is built from the environment (GLOBAL by default), the tenant, and
			// endpoint version 2 when OAuthEndpointVersion is "2.0", otherwise 1.
			string environment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
			int endpointVersion = rH.Dm(parameters.BI("OAuthEndpointVersion"), "2.0") ? 2 : 1;
			string audience = Qzz.M(environment, tenant, endpointVersion);
			parameters.gx("jwt_audience", audience);
		}

		/// <summary>Gets any additional information required to perform this command.</summary>
		/// <param name="connection">The connection settings.</param>
		/// <param name="settings">The OAuth settings.</param>
		/// <returns>String containing any additional information or an empty string.</returns>
		public virtual string s(SA connection, QpH settings)
		{
			// Virtual, so a derived class can supply a different resource; here it is the
			// settings' KC value.
			string resource = settings.KC();
			return resource;
		}
		/// <summary>Performs the command to execute the query.</summary>
		/// <param name="context">The execution context.</param>
		public virtual void Wf(QQU context)
		{
		}
		/// <summary>Gets any additional information produced by the command.</summary>
		/// <returns>String containing any additional information or an empty string.</returns>
		public string WI()
		{
			string message = "";
			return message;
		}
	}
}
