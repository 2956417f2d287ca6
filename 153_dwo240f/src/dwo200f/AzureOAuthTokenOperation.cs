/*
 * Requests an Azure access token through a provider, choosing between the managed-identity
 * operation and the OAuth client. On the OAuth path, the grant type comes from the request item or
 * the connection. It decides whether embedded credentials or a public client id are used, and
 * whether a WS-Trust assertion is fetched for SAML_1. For certificate authentication,
 * SetJwtAssertionParams writes JWT header, claim and client-assertion parameters onto the item
 * before GetAccessToken runs.
 */
using System.Management;
using MelmeTro;

namespace dwo200f
{
	internal class AzureOAuthTokenOperation: RSBOperation
	{
		public void RequestToken(RSBContext context, AzureOAuthProvider provider)
		{
			RSBItem item = provider.CreateRequestItem(context);
			ro connection = (ro)context.GetObject("connection");
			string resource = GetResource(connection, provider);
			if (Hv.of(connection.QC(""), "AzureMSI"))
			{
				// The managed-identity operation reads the Resource attribute, so it is set before
				// the call, and no OAuth client is created on this path.
				item.SetAttr("Resource", resource);
				AzureManagedIdentityOperation managedIdentity = new AzureManagedIdentityOperation();
				context.Call(managedIdentity, item);
			}
			else
			{
				// The item's GrantType, which ApplyAzurePasswordAuth may have set, wins over the
				// connection's OAuthGrantType.
				string grantType = item.GetAttr("GrantType");
				if (Hv.xz(grantType))
				{
					grantType = connection.QC("OAuthGrantType");
				}
				AzureOAuthClient client = new AzureOAuthClient(resource, item);
				// Embedded credentials are used when the grant type is unset or is none of CLIENT,
				// SAML_1 and password. For SAML_1 and password, the public client id fills
				// oauthclientid only when neither the item nor the connection has one.
				if (Hv.xz(grantType) || !(Hv.of(grantType, "CLIENT") || Hv.of(grantType, "SAML_1") || Hv.of(grantType, "password")))
				{
					client.EmbeddedClientId = provider.GetEmbeddedClientId();
					client.EmbeddedClientSecret = provider.GetEmbeddedClientSecret();
				}
				else if ((Hv.of(grantType, "SAML_1") || Hv.of(grantType, "password")) && Hv.xz(item.GetAttr("oauthclientid")) && Hv.xz(connection.QC("oauthclientid")))
				{
					item.SetAttr("oauthclientid", provider.GetPublicClientId());
				}
				client.UseCallback = Hv.ol(item.GetAttr("iscdataapp"), Hv.ol(item.GetAttr("UseEvdeFenCallback"), false));
				if (Hv.of(grantType, "SAML_1"))
				{
					// User and password are copied from the connection only where the item lacks
					// them, so the assertion call has both.
					if (Hv.xz(item.GetAttr("user")) && !Hv.xz(connection.QC("user")))
					{
						item.SetAttr("user", connection.QC("user"));
					}
					if (Hv.xz(item.GetAttr("password")) && !Hv.xz(connection.QC("password")))
					{
						item.SetAttr("password", connection.QC("password"));
					}
					string assertion = dUf.A(item, item, connection);
					if (Hv.xz(assertion))
					{
						throw new RSBException("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					item.SetAttr("verifier", Hv.Kz(assertion));
				}
				if (Hv.of(connection.QC(""), "OAUTHJWT"))
				{
					SetJwtAssertionParams(connection, item);
				}
				client.GetAccessToken(context, item);
			}
		}

		private static void SetJwtAssertionParams(ro connection, RSBItem item)
		{
			item.SetAttr("jwt_signature_algorithm", "RS256");
			item.SetAttr("jwt_extraHeaderParams", "x5t");
			item.SetAttr("jwt_extraHeaderParamsValue", GetCertificateThumbprint(connection));
			// Claims are written as name and value pairs that share an index of 0, 1 or 2, so each
			// value must use the same index as its name.
			item.SetAttr("jwt_extraClaimParams", "nbf", 0);
			item.SetAttr("jwt_extraClaimParamsValue", ax.i().HF() + string.Empty, 0);
			item.SetAttr("jwt_extraClaimParams", "jti", 1);
			item.SetAttr("jwt_extraClaimParamsValue", Hv.b(), 1);
			item.SetAttr("jwt_extraClaimParams", "sub", 2);
			item.SetAttr("jwt_extraClaimParamsValue", connection.QC("OAuthJWTIssuer"), 2);
			item.SetAttr("jwt_assertion_name", "client_assertion");
			item.SetAttr("param:client_id", connection.QC("OAuthJWTIssuer"));
			item.SetAttr("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			item.SetAttr("param:grant_type", "client_credentials");
			// The tenant is read only from the item's AzureTenant attribute, not from the
			// connection, and a missing value stops the request.
			string tenant = item.GetAttr(AzureOAuthClient.AzureTenantProperty);
			if (Hv.xz(tenant))
			{
				throw new RSBException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			item.SetAttr("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
		}

		private static string GetCertificateThumbprint(ro connection)
		{
			int certType = Hv.ab(connection.QC("OAuthJWTCertType"));
			string certStore = connection.QC("OAuthJWTCertStore");
			string password = connection.QC("OAuthJWTCertPassword");
			string oAuthJWTSubject = Hv.om(connection.QC("OAuthJWTSubject"), "*");
			// Without a certificate store this fails with code 300 before the signer is created.
			// The subject passed to the signer falls back to *.
			if (Hv.xz(certStore))
			{
				throw new RSBException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
			}
			string text = null;
			jvm signer = new jvm(null, new object());
			signer.A(2);
			signer.U(certType, certStore, password, oAuthJWTSubject);
			text = signer.v();
			// The signer's output goes through three helper calls to form the x5t header value.
			string text2 = Hv.KH(Hv.Ko(Hv.bE(text)));
			return text2;
		}

		public virtual string GetResource(ro connection, AzureOAuthProvider provider)
		{
			string s = provider.GetResource();
			return s;
		}

		public virtual void Exec(RSBContext a)
		{
		}

		public string Info()
		{
			string result = "";
			return result;
		}
	}
}
