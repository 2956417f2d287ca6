/*
 * Base provider that builds the parameter set for a token request. Jt copies the context's JQ
 * parameters into a fresh JZ set and passes it to l. l adds AzureEnvironment (pO.Qf with "GLOBAL"
 * as the alternative), IV.f settings, the error paths in E and B, a GrantType from b, and OpenID
 * settings from m. cJ, cF, cc and x return null here. Subclasses override them to supply the
 * resource, the M and F request values, and the fallback oauthclientid.
 */
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class SdX
	{
		private static string[] E = new string[]
		{
			"/json/error_description"
		};
		private static string[] B = new string[]
		{
			"/json/error_codes"
		};
		public virtual cOA Jt(cef context)
		{
			cOA parameters = context.JZ();
			pO.KK(context.JQ(), parameters, true);
			cOA prepared = this.l(context, parameters);
			return prepared;
		}
		public virtual cOA l(cef context, cOA parameters)
		{
			Xl connection = (Xl)context.kX("connection");
			string environment = pO.Qf(connection.DJ("AzureEnvironment"), "GLOBAL");
			parameters.NI("AzureEnvironment", environment);
			IV.f(parameters, connection);
			pO.fX(parameters, SdX.E, SdX.B);
			this.b(context, parameters);
			this.m(connection, parameters);
			cOA result = parameters;
			return result;
		}
		public virtual string cJ()
		{
			string result = null;
			return result;
		}
		public virtual string cF()
		{
			string result = null;
			return result;
		}
		public virtual string cc()
		{
			string result = null;
			return result;
		}
		public virtual string x()
		{
			string result = null;
			return result;
		}
		/// <summary>
		/// Acts only for the "AzurePassword" value. SdG.n is tried against separate request and
		/// assertion sets. On true, the assertion entries are merged in and GrantType becomes
		/// "saml_1". Otherwise GrantType becomes "password".
		/// </summary>
		public void b(cef context, cOA parameters)
		{
			Xl connection = (Xl)context.kX("connection");
			bool flag = pO.QN(connection.DJ(""), "AzurePassword");
			if (flag)
			{
				cOA assertionParameters = context.JZ();
				cOA requestParameters = context.JZ();
				IV.f(requestParameters, connection);
				requestParameters.NI("user", connection.DJ("user"));
				flag = SdG.n(requestParameters, assertionParameters, connection);
				if (flag)
				{
					parameters.NI("GrantType", "saml_1");
					pO.KK(assertionParameters, parameters, false);
				}
				else
				{
					parameters.NI("GrantType", "password");
				}
			}
		}
		/// <summary>
		/// For "AzureADOpenID", the Sde.f tenant is mandatory. scope takes the connection value
		/// with "openid offline_access" as the pO.Qf alternative. oauthendpointversion "2.0" makes
		/// Sde choose endpoint slot 1 and send scope instead of resource.
		/// </summary>
		public void m(Xl connection, cOA parameters)
		{
			string value = pO.Qf(parameters.MH(""), connection.DJ(""));
			bool flag = pO.QN(value, "AzureADOpenID");
			if (flag)
			{
				flag = pO.YF(connection.DJ(Sde.f));
				if (flag)
				{
					throw new Af("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
				}
				string value2 = connection.DJ("scope");
				parameters.NI("scope", pO.Qf(value2, "openid offline_access"));
				parameters.NI("oauthendpointversion", "2.0");
			}
		}
		/// <summary>
		/// Throws before touching any certificate when pO.YF flags the JWT lookup. Otherwise AIn
		/// loads the certificate from the store type, password and subject (default "*"), and the
		/// result of pO.FE, pO.YM and pO.Yz becomes SdV's x5t header value.
		/// </summary>
		public static string G(Xl connection)
		{
			int certStore = pO.jO(connection.DJ("OAuthJWTCertType"));
			string text = connection.DJ("");
			string text2 = connection.DJ("OAuthJWTCertPassword");
			string subject = pO.Qf(connection.DJ("OAuthJWTSubject"), "*");
			bool flag = pO.YF(text);
			if (flag)
			{
				throw new Af("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
			}
			string text3 = null;
			AIn certificate = new AIn(null, new object());
			certificate.f(2);
			certificate.f(certStore, text, text2, subject);
			text3 = certificate.Y();
			string text4 = pO.Yz(pO.YM(pO.FE(text3)));
			return text4;
		}
	}
}
