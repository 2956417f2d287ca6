/*
 * Obtains OAuth tokens for SAML and Azure AD authentication, and runs the CyberArk login sequence
 * that yields a redirect URL. SamlTokenOperation makes a SamlResponseTokenProvider, which runs
 * TokenExchangeOperation through the context and collects the token attributes of the fired item
 * through its callback. AzureTokenOperation.RequestToken builds an auth item with an
 * AzureAuthHelper subclass, adds grant-type, prompt, client and certificate-JWT attributes, and
 * hands the item to JTZ. CyberArkAuthenticator keeps a CyberArkToken in the connection cache and
 * walks StartAuthentication, AdvanceAuthentication and a final GET. SendRequest stores the
 * .ASPXAUTH value on that token, and later calls both use the token and check it.
 */
using System;
using MelmeTro;

namespace dwo240f {
	/// <summary>
	/// Converts the access token of a token exchange into an encoded samlp:Response wrapper around
	/// the assertion, and keeps the refresh token and expiry of the same item.
	/// </summary>
	internal class SamlResponseTokenProvider : JTV, MelmeTro.RSBCallback {
		private string _accessToken;
		private string _refreshToken;
		private string _expiresIn;
		private MelmeTro.RSBItem _inputItem;
		private kE _connection;
		/// <summary>
		/// Only the parameterless constructor sets this, and it sets it to true, so FireItem wraps
		/// every access token it receives.
		/// </summary>
		private readonly bool _wrapInSamlResponse;
		public SamlResponseTokenProvider() {
			_wrapInSamlResponse = true;
		}

		/// <summary>
		/// Reads the connection, then runs TokenExchangeOperation with this object as callback. The
		/// return value is whatever FireItem last stored in _accessToken, which is null if no item
		/// reached FireItem. _inputItem is used in place of the context's input item when it holds
		/// a value.
		/// </summary>
		public string CI(MelmeTro.RSBContext operation) {
			_connection = (kE)((object)operation.GetObject("connection"));
			MelmeTro.RSBOperation refreshOp = new TokenExchangeOperation();
			operation.Call(refreshOp, _inputItem != null ? _inputItem : operation.GetInputItem(), this);
			string ret = _accessToken;
			return ret;
		}

		/// <summary>
		/// ToSamlResponse reads _connection, so this callback relies on CI having assigned it
		/// before the Call that fires the item.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item) {
			string accessToken = item.GetAttr("oauthaccesstoken");
			_accessToken = _wrapInSamlResponse ? ToSamlResponse(accessToken) : accessToken;
			_refreshToken = item.GetAttr("oauthrefreshtoken");
			_expiresIn = item.GetAttr("expiresin");
		}

		public string GetRefreshToken() {
			string ret = _refreshToken;
			return ret;
		}

		public string GetExpiresIn() {
			string ret = _expiresIn;
			return ret;
		}

		/// <summary>
		/// Reads Issuer, the Recipient of SubjectConfirmationData and the IssueInstant of Assertion
		/// from the value that LA.sR returns. It then puts that value inside a samlp:Response with
		/// a Success status and returns the LA.sW result of the whole string.
		/// </summary>
		private string ToSamlResponse(string a) {
			string encodedSAMLResponse = LA.sR(a);
			VuJ assertionsReader = new VuJ();
			assertionsReader.y(true);
			assertionsReader.ID(encodedSAMLResponse);
			assertionsReader.C("/Assertion/Issuer");
			String issuerValue = assertionsReader.T();
			assertionsReader.C("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
			string responseDestination = GetAttributeValue(assertionsReader, "Recipient");
			assertionsReader.C("/Assertion");
			string responseIssueInstant = GetAttributeValue(assertionsReader, "IssueInstant");
			// When the HTTPTestFile check passes, the response ID is the fixed "_guid", so test
			// output stays the same from run to run. Otherwise the ID is a new value from LA.F.
			bool isHTTPTestRun = !LA.Gh(_connection.Wu("HTTPTestFile"));
			string guid = isHTTPTestRun ? "guid" : LA.F();
			// IssueInstant and Destination are copied from the assertion. An attribute that
			// GetAttributeValue cannot find comes out as an empty XML attribute value.
			string response = "<samlp:Response ID=\"_" + guid + "\" Version=\"2.0\" IssueInstant=\"" + responseIssueInstant + "\" Destination=\"" + responseDestination + "\" " + "xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\">"
			               + "<Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">" + issuerValue + "</Issuer>"
			               + "<samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>" + encodedSAMLResponse
			               + "</samlp:Response>";
			string encodedResponse = LA.sW(response);
			return encodedResponse;
		}

		/// <summary>
		/// Scans the attributes of the reader's current element by index and returns the value of
		/// the first whose name passes LA.NL against repName, or "" when none does.
		/// </summary>
		private static string GetAttributeValue(VuJ reader, string repName) {
			for (int p = 0; p < reader.i(); p++) {
				if (LA.NL(repName, reader.m(p))) {
					return reader.c(p);
				}
			}
			return "";
		}

		/// <summary>
		/// The token request that CI runs. It always uses SamlTokenHelper, so the resource comes
		/// from the context input "Resource".
		/// </summary>
		private sealed class TokenExchangeOperation : AzureTokenOperation {
			public override void Exec(MelmeTro.RSBContext operation) {
				RequestToken(operation, new SamlTokenHelper());
			}
		}
	}

	internal class AzureTokenOperation : MelmeTro.RSBOperation {
		/// <summary>
		/// The helper is asked for the item before GetResource is called. SamlTokenHelper needs
		/// that order, because its GetResource reads the context saved by CreateAuthItem. Three
		/// paths follow: "AzureMSI" goes to JfD, service-principal schemes that fail the JTZ.Q
		/// check throw, and every other case builds a request through JTZ.
		/// </summary>
		public void RequestToken(MelmeTro.RSBContext operation, AzureAuthHelper helper) {
			MelmeTro.RSBItem item = helper.CreateAuthItem(operation);
			kE conn = (kE)((object)operation.GetObject("connection"));
			string helperResource = GetResource(conn, helper);
			string authScheme = conn.Wu("");
			// The managed-identity path only adds the resource and hands the item to JfD. None of
			// the grant-type, prompt or JWT steps below apply to it.
			if (LA.NL(authScheme, "AzureMSI")) {
				item.SetAttr("Resource", helperResource);
				operation.Call(new JfD(), item);
			} else if ((LA.NL("AzureServicePrincipal", authScheme) || LA.NL("AzureServicePrincipalCert", authScheme))
			           && LA.Gh(conn.Wu(JTZ.Q))) {
				throw new MelmeTro.RSBException("500", "When connecting with " + authScheme + " Authentication, the " + JTZ.Q + " must be specified!");
			} else {
				// The grant type set on the item, for example "saml_1" or "password" from
				// ApplyAzurePasswordGrant, comes before the OAuthGrantType connection property.
				String grantType = item.GetAttr("GrantType");
				//if grantType wasn't found in the item (in case grantType was set on the connection), grab it from the connection
				if (LA.Gh(grantType)) {
					grantType = conn.Wu("OAuthGrantType");
				}
				// Every grant type except REFRESH sends a prompt parameter, lowercased, and
				// "select_account" is used when the item gives none.
				if (!LA.NL(grantType, "REFRESH")) {
					String prompt = item.GetAttr("prompt");
					if (LA.Gh(prompt)) {
						prompt = "select_account";
					}
					item.SetAttr("param:prompt", prompt.ToLower());
				}
				if (LA.NL(grantType, "CLIENT") && LA.Gh(conn.Wu(JTZ.Q))) {
					throw new MelmeTro.RSBException("", "When using CLIENT OAuthGrantType, the " + JTZ.Q + " must be specified!");
				}
				JTZ helperAuth = new JTZ(helperResource, item);
				// The helper's default client id and secret go in when the grant type fails its
				// check or is none of CLIENT, SAML_1 and password. For example, REFRESH takes the
				// defaults. SAML_1 and password instead take the helper's public client id when
				// neither the item nor the connection gives oauthclientid. The base helper returns
				// null from these methods, and SamlTokenHelper does not override them.
				if (LA.Gh(grantType) || !(LA.NL(grantType, "CLIENT") || LA.NL(grantType, "SAML_1") || LA.NL(grantType, "password"))) {
					helperAuth.X = helper.GetDefaultClientId();
					((JTh)helperAuth).V = helper.GetDefaultClientSecret();
				} else if ((LA.NL(grantType, "SAML_1") || LA.NL(grantType, "password")) && LA.Gh(item.GetAttr("oauthclientid")) && LA.Gh(conn.Wu("oauthclientid"))) {
					item.SetAttr("oauthclientid", helper.GetPublicClientId());
				}
				// The item's iscdataapp value is read first, with UseEvdeFenCallback as its
				// fallback and false after that.
				helperAuth.T = LA.LS(item.GetAttr("iscdataapp"), LA.LS(item.GetAttr("UseEvdeFenCallback"), false));
				// For SAML_1, user and password fall back to the connection values. JfJ.G must
				// yield an assertion or the request stops with WSTrustAuth, and the result goes to
				// "verifier" after LA.sW.
				if (LA.NL(grantType, "SAML_1")) {
					if (LA.Gh(item.GetAttr("user")) && !LA.Gh(conn.Wu("user"))) {
						item.SetAttr("user", conn.Wu("user"));
					}
					if (LA.Gh(item.GetAttr("password")) && !LA.Gh(conn.Wu("password"))) {
						item.SetAttr("password", conn.Wu("password"));
					}
					string samlResponse = JfJ.G(item, item, conn);
					if (LA.Gh(samlResponse)) {
						throw new MelmeTro.RSBException("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					item.SetAttr("verifier", LA.sW(samlResponse));
				}
				// These copies must come before ApplyCertificateJwt, which reads
				// OAuthJWTNotBeforeTime from the item in test mode.
				item.SetAttr("OAuthJWTNotBeforeTime", conn.Wu("OAuthJWTNotBeforeTime"));
				item.SetAttr("OAuthJWTIssuedAt", conn.Wu("OAuthJWTIssuedAt"));
				item.SetAttr("OAuthJWTExpiration", conn.Wu("OAuthJWTExpiration"));
				// The certificate JWT is added for OAUTHJWT and AzureServicePrincipalCert. It is
				// also added for the listed schemes when a second connection-property check
				// passes.
				if (LA.NL(authScheme, "OAUTHJWT") || LA.NL(authScheme, "AzureServicePrincipalCert")
				    || (LA.Nj(new[] {"AzureServicePrincipal", "AzureAd", "oauth", "auto", "AzureADOpenID"}, authScheme) && !LA.Gh(conn.Wu("")))) {
					ApplyCertificateJwt(conn, item);
				}
				helperAuth.i(operation, item);
			}
		}

		/// <summary>
		/// Sets up an RS256 client assertion for the certificate: an x5t header from the
		/// certificate thumbprint, nbf, jti and sub claims, the issuer and client_id, and an
		/// audience built for the Azure environment, the tenant and the endpoint version.
		/// </summary>
		private static void ApplyCertificateJwt(kE conn, MelmeTro.RSBItem item) {
			string jwtIssuer = LA.LU(conn.Wu("OAuthJWTIssuer"), conn.Wu("oauthclientid"));
			string authScheme = conn.Wu("");
			bool isHTTP = !LA.Gh(conn.Wu("HTTPTestFile")) || !LA.Gh(conn.Wu("GenerateHTTPTestFile"));
			item.SetAttr("jwt_signature_algorithm", "RS256");
			item.SetAttr("jwt_extraHeaderParams", "x5t");
			item.SetAttr("jwt_extraHeaderParamsValue", AzureAuthHelper.GetCertificateThumbprint(conn));
			// The extra claim names and values are paired by index: 0 is nbf, 1 is jti and 2 is
			// sub. In test mode nbf and jti take fixed values, so the generated JWT can be
			// repeated.
			string notBefore = isHTTP ? item.GetAttr("OAuthJWTNotBeforeTime") : (Af.gf().DP()).ToString();
			item.SetAttr("jwt_extraClaimParams", "nbf", 0);
			item.SetAttr("jwt_extraClaimParamsValue", notBefore, 0);
			string guid = isHTTP ? "offline-test-guid" : LA.F();
			item.SetAttr("jwt_extraClaimParams", "jti", 1);
			item.SetAttr("jwt_extraClaimParamsValue", guid, 1);
			item.SetAttr("jwt_extraClaimParams", "sub", 2);
			item.SetAttr("jwt_extraClaimParamsValue", jwtIssuer, 2);
			item.SetAttr("jwt_assertion_name", "client_assertion");
			item.SetAttr("jwt_cert_subject", LA.LU(conn.Wu("OAuthJWTSubject"), "*"));
			item.SetAttr("jwt_issuer", jwtIssuer);
			item.SetAttr("param:client_id", jwtIssuer);
			item.SetAttr("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = LA.LU(item.GetAttr("GrantType"), conn.Wu("oauthgranttype")); 
			// Connections with a CLIENT grant type or a listed scheme use client_credentials, and
			// CODE is rejected. Any other grant type leaves param:grant_type as it is.
			if (LA.NL(grantType, "CLIENT") || LA.Nj(new []{"AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT"}, authScheme)) {
				item.SetAttr("param:grant_type", "client_credentials");
			} else if (LA.NL(grantType, "CODE")) {
				throw new MelmeTro.RSBException("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. "
				                                     + "Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");
			}
			// The tenant is checked only after the thumbprint has been computed, so a missing
			// certificate is reported before a missing tenant.
			string azureTenant = conn.Wu(JTZ.Q);
			if (LA.Gh(azureTenant)) {
				throw new MelmeTro.RSBException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			string azureEnv = LA.LU(conn.Wu("AzureEnvironment"), "GLOBAL");
			// An OAuthEndpointVersion of "2.0" gives version 2 to JfX.Wg, and any other value, an
			// absent one included, gives 1. The environment defaults to "GLOBAL".
			int azureEndpointVersion = LA.NL(item.GetAttr("OAuthEndpointVersion"), "2.0") ? 2 : 1;
			string azureAudience = JfX.Wg(azureEnv, azureTenant, azureEndpointVersion);
			item.SetAttr("jwt_audience", azureAudience);
		}

		/// <summary>
		/// Subclasses can override this to choose the resource differently. By default it defers to
		/// the helper.
		/// </summary>
		public virtual string GetResource(kE conn, AzureAuthHelper helper) {
			string resource = helper.GetResource();
			return resource;
		}
		public virtual void Exec(MelmeTro.RSBContext operation) {
		}

		public string Info() {
			string value = "";
			return value;
		}
	}

	/// <summary>
	/// Base helper that builds the auth item for Azure requests. Subclasses override CreateAuthItem
	/// and the resource and client-id getters, which all return null here.
	/// </summary>
	internal class AzureAuthHelper {
		//PROCEDURE CONSTANTS
		private static string[] dfo = {"/json/error_description"};
		/// <summary>
		/// Both JSON paths, error_description and error_codes, are handed to LA.oa on every
		/// prepared item.
		/// </summary>
		private static string[] K = {"/json/error_codes"};
		/// <summary>
		/// The context's input item is copied through LA.bP into a new item first, so the
		/// preparation steps change the copy and not the input.
		/// </summary>
		public virtual MelmeTro.RSBItem CreateAuthItem(MelmeTro.RSBContext context) {
			MelmeTro.RSBItem item = context.CreateItem();
			LA.bP(context.GetInputItem(), item, true);
			MelmeTro.RSBItem ret = PrepareItem(context, item);
			return ret;
		}

		/// <summary>
		/// The order matters. AzureEnvironment defaults to "GLOBAL" before IO.a, and
		/// ApplyAzurePasswordGrant sets GrantType before RequestToken reads it.
		/// </summary>
		public virtual MelmeTro.RSBItem PrepareItem(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
			kE conn = (kE)((object)context.GetObject("connection"));
			string azureEnv = LA.LU(conn.Wu("AzureEnvironment"), "GLOBAL");
			item.SetAttr("AzureEnvironment", azureEnv);
			IO.a(item, conn);
			LA.oa(item, dfo, K);
			ApplyAzurePasswordGrant(context, item);
			ApplyOpenIdSettings(conn, item);
			MelmeTro.RSBItem ret = item;
			return ret;
		}

		/// <summary>
		/// Each of these four getters returns null unless a subclass overrides it.
		/// </summary>
		public virtual string GetResource() {
			string value = null;
			return value;
		}

		public virtual string GetDefaultClientId() {
			string value = null;
			return value;
		}

		public virtual string GetDefaultClientSecret() {
			string value = null;
			return value;
		}

		public virtual string GetPublicClientId() {
			string value = null;
			return value;
		}
		
		/// <summary>
		/// For the AzurePassword scheme, JfJ.i is tried with the connection user. If it succeeds,
		/// the grant type becomes saml_1 and the helper's results are copied in. Otherwise the
		/// grant type becomes password.
		/// </summary>
		public void ApplyAzurePasswordGrant(MelmeTro.RSBContext ctx, MelmeTro.RSBItem item) {
			kE conn = (kE)((object)ctx.GetObject("connection"));
			if (LA.NL(conn.Wu(""), "AzurePassword")) {
				MelmeTro.RSBItem helpItem = ctx.CreateItem();
				MelmeTro.RSBItem helpInput = ctx.CreateItem();
				IO.a(helpInput, conn);
				helpInput.SetAttr("user", conn.Wu("user"));
				if (JfJ.i(helpInput, helpItem, conn)) {
					item.SetAttr("GrantType", "saml_1");
					LA.bP(helpItem, item, false);
				} else {
					item.SetAttr("GrantType", "password");
				}
			}
		}

		/// <summary>
		/// The authscheme on the item comes before the connection's. OpenID needs AzureTenant,
		/// defaults scope to "openid offline_access" and forces endpoint version 2.0.
		/// </summary>
		public void ApplyOpenIdSettings(kE conn, MelmeTro.RSBItem item) {
			string authScheme = LA.LU(item.GetAttr("authscheme"), conn.Wu(""));
			bool UseOIDCProtocol = LA.LH(item.GetAttr("UseOIDCProtocol"), false);
			if (LA.NL(authScheme, "AzureADOpenID") || (LA.NL(authScheme, "AzureAD") && UseOIDCProtocol)) {
				if (LA.Gh(conn.Wu(JTZ.Q))) {
					throw new MelmeTro.RSBException("300", "When connecting using the AzureAD OpenID Authentication, the AzureTenant must be specified!");
				}
				var scope = conn.Wu("scope");
				item.SetAttr("scope", LA.LU(scope, "openid offline_access"));
				item.SetAttr("oauthendpointversion", "2.0");
			}
		}

		/// <summary>
		/// Throws before any key work when the certificate property is missing, and the message
		/// depends on whether the scheme is AzureServicePrincipalCert. OAuthJWTSubject defaults to
		/// "*".
		/// </summary>
		public static string GetCertificateThumbprint(kE conn) {
			int certType = LA.he(conn.Wu("OAuthJWTCertType"));
			string certParam = conn.Wu("");
			string certPassword = conn.Wu("OAuthJWTCertPassword");
			string subjectParam = LA.LU(conn.Wu("OAuthJWTSubject"), "*");
			if (LA.Gh(certParam)) {
				string authScheme = conn.Wu("");
				if (LA.NL(authScheme, "AzureServicePrincipalCert")) {
					throw new MelmeTro.RSBException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
				} else {
					throw new MelmeTro.RSBException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
				}
			}
			string pubKey = null;
			ADk key = new ADk((ADr)null, new object());
			key.gLg(2);
			key.Aq(certType, certParam, certPassword, subjectParam);
			pubKey = key.F();
			// The value returned is what the LA.hj, LA.GK and LA.ss chain makes of the key string
			// from key.F().
			string pubKeyHex = LA.ss(LA.GK(LA.hj(pubKey)));
			return pubKeyHex;
		}
	}

	/// <summary>
	/// Saves the context in CreateAuthItem so that GetResource can read the "Resource" input later.
	/// GetResource therefore depends on CreateAuthItem being called first.
	/// </summary>
	internal class SamlTokenHelper : AzureAuthHelper {

		private MelmeTro.RSBContext _context;

		/// <summary>
		/// A REFRESH grant_type needs refresh_token or, as a fallback, oauthrefreshtoken, and it
		/// throws when neither is present. Any other grant type asks for a SAML2 token type.
		/// </summary>
		public override MelmeTro.RSBItem CreateAuthItem(MelmeTro.RSBContext context) {
			_context = context;
			MelmeTro.RSBItem item = base.CreateAuthItem(context);
			var grantType = item.GetAttr("grant_type");
			if (LA.NL(grantType, "REFRESH")) {
				var token = LA.LU(item.GetAttr("refresh_token"), item.GetAttr("oauthrefreshtoken"));
				if (LA.Gh(token)) {
					throw new MelmeTro.RSBException("Core", "Refresh token is required when grant_type is refresh_token.");
				}
				item.SetAttr("param:refresh_token", token);
			} else {
				item.SetAttr("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
			}
			MelmeTro.RSBItem ret = item;
			return ret;
		}
		/// <summary>
		/// An RSBException from GetInput gives a null resource, and the request then goes on
		/// without one.
		/// </summary>
		public override string GetResource() {
			string value;
			try {
				value = _context.GetInput("Resource");
			} catch (MelmeTro.RSBException) {
				value = null;
			}
			return value;
		}

	}

	/// <summary>
	/// Runs SamlResponseTokenProvider and pushes one output item with the wrapped access token, the
	/// refresh token and the expiry.
	/// </summary>
	internal class SamlTokenOperation : MelmeTro.RSBOperation {
		private readonly bool _fixedExpiry;

		public SamlTokenOperation(bool fixedExpiry) {
			_fixedExpiry = fixedExpiry;
		}

		public void Exec(MelmeTro.RSBContext operation) {
			var auth = new SamlResponseTokenProvider();
			string jwt = auth.CI(operation);
			operation.GetOutputItem().SetAttr("oauthaccesstoken", jwt);
			operation.GetOutputItem().SetAttr("oauthrefreshtoken", auth.GetRefreshToken());
			var expiresIn = auth.GetExpiresIn();

			// With fixedExpiry set, the output expiry is always "300", whatever the provider
			// reported.
			if (this._fixedExpiry) {
				expiresIn = "300";
			}

			operation.GetOutputItem().SetAttr("expiresin", expiresIn);
			operation.PushItem();
		}

		public string Info() {
			string value = null;
			return value;
		}
	}

	internal class AzureAuthorizeOperation : MelmeTro.RSBOperation {
		/// <summary>
		/// The authorization counterpart of RequestToken. It sets default client credentials and a
		/// lowercased prompt, with "select_account" as the default, then hands the item to JTZ.j.
		/// </summary>
		public void RequestAuthorization(MelmeTro.RSBContext operation, AzureAuthHelper helper) {
			MelmeTro.RSBItem item = helper.CreateAuthItem(operation);
			kE conn = (kE)((object)operation.GetObject("connection"));
			JTZ helperAuth = new JTZ(GetResource(conn, helper), item);
			// Unlike RequestToken, this reads the grant type only from the OAuthGrantType
			// connection property. Every value except CLIENT gets the default client id and
			// secret.
			if (LA.Gh(conn.Wu("OAuthGrantType")) || !LA.NL(conn.Wu("OAuthGrantType"), "CLIENT")) {
				helperAuth.X = helper.GetDefaultClientId();
				((JTh)helperAuth).V = helper.GetDefaultClientSecret();
			}
			helperAuth.T = LA.LS(item.GetAttr("iscdataapp"), LA.LS(item.GetAttr("UseEvdeFenCallback"), false));
			String prompt = item.GetAttr("prompt");
			if (LA.Gh(prompt)) {
				prompt = "select_account";
			}
			item.SetAttr("param:prompt", prompt.ToLower());
			helperAuth.j(operation, item);
		}

		public virtual string GetResource(kE conn, AzureAuthHelper helper) {
			string resource = helper.GetResource();
			return resource;
		}

		public virtual void Exec(MelmeTro.RSBContext operation) {
		}

		public string Info() {
			string value = "";
			return value;
		}
	}

	/// <summary>
	/// Runs the authorization step with SamlTokenHelper, so the resource comes from the "Resource"
	/// input.
	/// </summary>
	internal class SamlAuthorizeOperation : AzureAuthorizeOperation, MelmeTro.RSBOperation {
		public override void Exec(MelmeTro.RSBContext operation) {
			RequestAuthorization(operation, new SamlTokenHelper());
		}
	}

	/// <summary>
	/// Handles CyberArk authentication.
	/// </summary>
	internal class CyberArkAuthenticator : JTV {

		private fk _connection;
		private CyberArkToken _token;

		/// <summary>
		/// Loads any CyberArkToken cached on the connection and creates one for the URL's scheme
		/// and host when none exists. It runs the challenges only when the token reports expiry,
		/// then requests the redirect URL. The token is written back to the cache at the end.
		/// </summary>
		public string CI(MelmeTro.RSBContext ctx) {
			this._connection = (fk)ctx.GetObject("connection");
			gJE cache = this._connection.BL();
			this._token = (CyberArkToken)(cache.qY("CyberArkToken"));

			JTB conn = new JTB((kE)_connection);
			string baseUrl = conn.Q(JTA.SSOLoginUrl);
			string user = conn.a();
			string pass = conn.R();
			string expectedMechanismType = conn.c("MFAType");
			string answer = conn.S();
			// Whatever number LA.LQ yields is clamped at 0 and then scaled by 1000. For example,
			// 90 gives 90000 and -5 gives 0.
			long timeoutMs = Math.Max(LA.LQ(conn.c("MFATimeout"), 60), 0) * 1000L;

			if (LA.Gh(baseUrl)) {
				throw JTu.Q("CyberArk", "'{0}' connection property is required.", "SSOLoginUrl");
			} else if (LA.Gh(user)) {
				throw JTu.Q("CyberArk", "'{0}' connection property is required.", "user");
			}
			LW host;
			try {
				host = new LW(baseUrl);
			} catch (Exception ex) {
				throw new EM(ex);
			}
			// API calls go to the scheme and host only. The full SSOLoginUrl is used just for the
			// final redirect request.
			var hostUrl = host.y() + "://" + host.Q();
			if (this._token == null) {
				this._token = new CyberArkToken(_connection, hostUrl);
			}
			// IsExpired clears a stale token, so a failed login cannot leave an old value in place
			// for GetRedirectUrl.
			if (this._token.IsExpired()) {
				this.PerformChallenges(hostUrl, user, pass, expectedMechanismType, answer, timeoutMs);
			}
			var redirectUrl = this.GetRedirectUrl(baseUrl);
			// The cache write happens only after GetRedirectUrl succeeds. An exception before it
			// leaves the cache as it was.
			cache.VT("CyberArkToken", _token);
			return redirectUrl;
		}

		/// <summary>
		/// Starts a session, then answers each challenge in order. A UP mechanism is answered with
		/// the password. Otherwise the out-of-band mechanism is answered directly when an answer is
		/// given, or started and polled when none is.
		/// </summary>
		private void PerformChallenges(string host, string user, string pass, string expectedMechanismType, string answer, long timeoutMs) {
			Dr startChallenge = this.StartAuthentication(host, user);

			// examine StartChallenge response
			string tenantId = GetValue(startChallenge, "$['Result']['TenantId']");
			string sessionId = GetValue(startChallenge, "$['Result']['SessionId']");
			startChallenge.C("$['Result']['Challenges']");
			int challengeCount = startChallenge.f();
			for (int challenge = 0; challenge < challengeCount; challenge++) {
				String passwordMechanismId = null;
				String oobMechanismName = null;
				String oobMechanismId = null;

				startChallenge.C("$['Result']['Challenges'][" + challenge + "]['Mechanisms']");
				int mechanismCount = startChallenge.f();
				// In each challenge, the last UP mechanism found wins. The out-of-band choice is
				// replaced when a mechanism matches expectedMechanismType or the LA.Gh check on
				// oobMechanismId passes.
				for (int mechanism = 0; mechanism < mechanismCount; mechanism++) {
					string name = GetValue(startChallenge, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['Name']");
					string mechID = GetValue(startChallenge, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['MechanismId']");
					// UP mechanism uses the password to authenticate, processed inline
					if (LA.NL(name, "UP")) {
						passwordMechanismId = mechID;
					} else if (LA.NL(name, expectedMechanismType) || LA.Gh(oobMechanismId)) {
						// other mechanisms use out-of-band authentication, processed later
						oobMechanismId = mechID;
						oobMechanismName = name;
					}
				}

				// When a challenge has a password mechanism, that one is used even if an
				// out-of-band mechanism was also found.
				if (passwordMechanismId != null) {
					this.AdvanceAuthentication(host, "Answer", pass, passwordMechanismId, sessionId, tenantId);
				} else if (oobMechanismId != null) {
					if (!LA.Gh(answer)) {
						try {
							this.AdvanceAuthentication(host, "Answer", answer, oobMechanismId, sessionId, tenantId);
						} catch (Exception e) {
							// If the supplied answer fails, the error is logged and the whole
							// sequence restarts from StartAuthentication with a null answer. The
							// return then stops this call from going on to later challenges.
							this._connection.WO().gW(1, qC.E, e);
							this.PerformChallenges(host, user, pass, expectedMechanismType, null, timeoutMs);
							return;
						}
					} else {
						// Starts the out-of-band mechanism, then polls until it completes or the
						// MFATimeout deadline passes.
						this._connection.WO().L(2, qC.E, LA.EY("Initiating out-of-band mechanism '{0}'.", oobMechanismName), new Object[] {});
						bool completed = false;
						this.AdvanceAuthentication(host, "StartOOB", null, oobMechanismId, sessionId, tenantId);
						this._connection.gW(2, qC.E, "Polling API until the challenge is completed through user interaction or the value specified for MFATimeout is exceeded.", new Object[] {});
						long maxTime = JAA.t() + timeoutMs;
						int pollIntervalMs = 5000;
						// The do-while polls at least once even when timeoutMs is 0. Each poll is
						// preceded by LA.Q with the shared _lock and 5000.
						do {
							LA.Q(_lock, pollIntervalMs);
							string summary = this.AdvanceAuthentication(host, "Poll", null, oobMechanismId, sessionId, tenantId);
							// A summary of StartNextChallenge counts as completion. So does a
							// token, which SendRequest stores as soon as a response carries
							// .ASPXAUTH.
							if (LA.NL(summary, "StartNextChallenge") || (this._token.GetToken() != null)) {
								completed = true;
								break;
							}
						} while (JAA.t() < maxTime);
						if (!completed) {
							throw JTu.Q("CyberArk", "Failed to authenticate with specified MFAType.");
						}
					}
				} else {
					throw JTu.Q("CyberArk", "Failed to resolve a supported mechanism for a challenge. Verify mechanisms enabled for all configured challenges. If you have configured MFA, specify the name of the enabled mechanism as the value of MFAType.");
				}
			}
		}

		/// <summary>
		/// The first API call in authentication sequence. API /Security/StartAuthentication, HTTP Method POST.
		/// </summary>
		private Dr StartAuthentication(string host, string userName) {
			// The response supplies the TenantId, SessionId and challenge list that
			// PerformChallenges reads.
			VJ req = CreateRequest(_connection);
			req.jQ(host + "/Security/StartAuthentication");

			OD payload = new OD();
			payload.v("$['json']['Version']", "1.0", WB.O);
			payload.v("$['json']['User']", userName, WB.O);

			var resp = SendRequest(_connection, req, "POST", payload.ToString(), _token);

			var j = ParseResponse(resp);
			return j;
		}

		/// <summary>
		/// The second API call in authentication sequence. API /Security/AdvanceAuthentication, HTTP Method POST.
		/// Returns Summary key from the API's JSON response.
		/// </summary>
		private string AdvanceAuthentication(string host, string Action, string Answer, string MechanismId, string SessionId, string TenantId) {
			VJ req = CreateRequest(_connection);
			req.jQ(host + "/Security/AdvanceAuthentication");

			OD payload = new OD();
			payload.v("$['json']['Action']", Action, WB.O);
			if (!LA.Gh(Answer)) {
				payload.v("$['json']['Answer']", Answer, WB.O);
			}
			payload.v("$['json']['MechanismId']", MechanismId, WB.O);
			payload.v("$['json']['SessionId']", SessionId, WB.O);
			payload.v("$['json']['TenantId']", TenantId, WB.O);
			// PersistentLogin is written with the WB.x type and the other fields with WB.O. Answer
			// is added only when the LA.Gh check on it fails.
			payload.v("$['json']['PersistentLogin']", LA.Gi(true), WB.x);

			var resp = SendRequest(_connection, req, "POST", payload.ToString(), _token);

			var j = ParseResponse(resp);
			var result = GetValue(j, "$['Result']['Summary']");
			return result;
		}
		/// <summary>
		/// The final API call in authentication sequence, HTTP Method GET.
		/// Retrieve the redirect URL using the session token.
		/// </summary>
		private string GetRedirectUrl(string url) {
			VJ req = CreateRequest(_connection);
			req.jQ(url);
			// The current token is sent under the name .ASPXAUTH.
			req.j(".ASPXAUTH", _token.GetToken());
			req.We(0);
			try {
				var resp = SendRequest(_connection, req, "GET", null, _token);
				return JTN.d(resp);
			} catch (Exception exc) {
				// An exception that passes the "302" check on its LA.hx value becomes an
				// authentication failure asking for a restart. Any other exception is rethrown
				// unchanged.
				if (!LA.ob(LA.hx(exc), "302", true))
					throw;
				throw new AX("CyberArk", JTu.Q("Failed to authenticate. Verify credentials and restart the authentication."));
			}
		}

		/// <summary>
		/// Creates a JSON request for a CyberArk HTTP API, marking the keys whose values are sensitive.
		/// </summary>
		protected internal static VJ CreateRequest(fk conn) {
			VJ value = IO.ao(conn, false);
			value.e("None");
			value.Wv("application/json");
			string[] sensitiveKeys = new string[] {"Answer", "Auth", "value"};
			LA.ED<string>(value.Qv(), sensitiveKeys);
			LA.ED<string>(value.QR(), sensitiveKeys);
			value.WD(true);
			value.WL(true);
			return value;
		}

		/// <summary>
		/// Sends a prepared HTTP request with the optional body, stores the returned .ASPXAUTH cookie and returns the raw response body.
		/// </summary>
		protected internal static string SendRequest(fk conn, VJ req, string method, string payload, CyberArkToken ApiToken) {
			// The same token object that is passed in is updated, so callers see a new .ASPXAUTH
			// value as soon as the response has been read.
			Ju http = new Ju(req, true);
			http.c(payload);

			try {
				var resp = new Vg().o(http, method);
				if (http.t() != null) {
					object obj;
					// The value is stored only when JP.i returns a parsed cookie whose U value
					// passes the check. Q supplies the expiry string.
					var token = (String)(((obj = http.t().S(".ASPXAUTH")) != null) ? obj : null);
					if (!LA.Gh(token)) {
						var cookieString = JP.i(".ASPXAUTH=" + token);
						if (cookieString != null && !LA.Gh(cookieString.U())) {
							ApiToken.SetToken(cookieString.U(), cookieString.Q());
						}
					}
				}
				return resp;
			} finally {
				// Cleanup failures are logged and not thrown, so they cannot replace the response
				// or an exception from the request.
				try {
					http.v();
				} catch (Exception exc) {
					conn.WO().gW(1, qC.E, exc);
				}
			}
		}
		
		/// <summary>
		/// Parses JSON from a string and checks it for an error.
		/// </summary>
		private static Dr ParseResponse(string jsonBody) {
			Dr j = new Dr();
			j.f(true);
			j.p(jsonBody);
			j.gs();
			CheckResponse(j);
			return j;
		}

		/// <summary>
		/// Throws the error code and message of the response when it does not report success.
		/// </summary>
		private static void CheckResponse(Dr resp) {
			// A response whose success value fails LA.LS with a default of true throws
			// RSBException. The error code comes from ErrorCode, with "CyberArk" as the fallback,
			// and the message comes from Message.
			if (!LA.LS(GetValue(resp, "$['success']"), true)) {
				String code = LA.LU(GetValue(resp, "$['ErrorCode']"), "CyberArk");
				String desc = GetValue(resp, "$['Message']");
				throw new MelmeTro.RSBException(code, desc);
			}
		}

		/// <summary>
		/// Returns the trimmed value of the provided JSON path in resp, or null if not found.
		/// </summary>
		private static string GetValue(Dr resp, String path) {
			// Before moving to the path, the code checks that it exists, so a missing key gives
			// null and not an error.
			if (!resp.T(path))
				return null;
			resp.C(path);
			return LA.NI(resp.T(), true);
		}
		/// <summary>
		/// Shared by every authenticator, and passed with the poll interval on each wait between
		/// polls.
		/// </summary>
		private static object _lock = new object();	
	}

	/// <summary>
	/// Holds the CyberArk token that's stored in the connection cache.
	/// </summary>
	internal class CyberArkToken : IA {
		/// <summary>
		/// The connection and base URL are kept so that Ag can send a logout request without the
		/// authenticator.
		/// </summary>
		private readonly fk _auth;
		private readonly string _baseUrl;
		private string _ASPXAUTH;
		private long _ASPXAUTH_EXPIRES;
		
		public CyberArkToken(fk auth, string baseUrl) {
			this._auth = auth;
			this._baseUrl = baseUrl;
		}
		
		/// <summary>
		/// An expiry string that passes LA.Gh is not parsed. In that case, the current time from
		/// Af.gf is adjusted by c(1) and used instead. Otherwise the value is parsed as a cookie
		/// date such as "Tue, 01-Jan-2030 10:00:00 GMT".
		/// </summary>
		public void SetToken(string token, string expires) {
			this._ASPXAUTH = token;
			Af expiry;
			
			if (LA.Gh(expires)){
				expiry = Af.gf();
				expiry.c(1);
			} else {
				expiry = Af.w(expires, "EEE, dd-MMM-yyyy HH:mm:ss z");
			}

			// The stored limit is 60 below the expiry's DP value. For example, a DP of 1000 is
			// stored as 940.
			int marginSeconds = 60;
			this._ASPXAUTH_EXPIRES = expiry.DP() - marginSeconds;
		}

		/// <summary>
		/// Clears the cached token when it is missing or expired.
		/// </summary>
		/// <returns>
		/// true if the cached token is expired, otherwise false</returns>
		public bool IsExpired() {
			// The token stays valid only while a value is held and the current DP value is at most
			// the stored limit. With a limit of 940, a current value of 941 clears the token and
			// returns true.
			if (_ASPXAUTH != null && Af.gf().DP() <= _ASPXAUTH_EXPIRES){ return false; }
			_ASPXAUTH = null;
			_ASPXAUTH_EXPIRES = -1;
			return true;
		}
		
		/// <summary>
		/// Get the .ASPXAUTH token to use for API calls
		/// </summary>
		/// <returns>unexpired .ASPXAUTH token</returns>
		public string GetToken() {
			String value = this._ASPXAUTH;
			return value;
		}
		
		/// Attempt to log out of CyberArk on invalidation
		public void Ag() {
			// Any failure of the logout call is logged and swallowed, so invalidating the token
			// never throws.
			try {
				VJ req = CyberArkAuthenticator.CreateRequest(this._auth);
				req.jQ(this._baseUrl + "/Security/Logout");
				req.Q("Bearer " + this._ASPXAUTH);
				CyberArkAuthenticator.SendRequest(this._auth, req, "POST", null, this);
			} catch (Exception exc) {
				this._auth.WO().gW(1, qC.E, exc);
			}
		}
	}
}
