/*
 * Builds OAuth 2.0 request parameters for a connection. The base parameters are extended with an
 * endpoint version, a callback flag and a scope derived from the connection's OrganizationUrl
 * property. ApplyOAuthSettings stores the processed URL in organizationUrl, so OrganizationUrl()
 * returns an empty string until CreateAuthParameters or ApplyOAuthSettings has run.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;
namespace App.Connector.Metadata
{
internal class AzureOAuthAuthorizer : AuthenticatorBase
{
	/// <summary>
	/// Passed as urlType on every CreateAuthParameters call and tested against AdminAuthURL when
	/// the scope is chosen.
	/// </summary>
	private string authUrlType = "AuthURL";

	private string organizationUrl = "";

	public AzureOAuthAuthorizer()
	{
	}

	public AzureOAuthAuthorizer(string urlType)
	{
		this.authUrlType = urlType;
	}

	public override string ClientId()
	{
		string result = "tra4a+wxDn/NdFe7tMpzDqrhezGnoAmKudz0aQT5n1MQUdW3lgOHuGR2LO8qjIM4";
		return result;
	}

	public override string ClientSecret()
	{
		string result = "7DfUGR/6lD8otCdLYN1HaeCtp2CNZhMpuPH03yH3SkCUhiMhc3y9oZTKQq3p1u2v";
		return result;
	}

	public override string OrganizationUrl()
	{
		string result = this.organizationUrl;
		return result;
	}

	public override AuthParameters CreateAuthParameters(ConnectionContext context)
	{
		AuthParameters parameters = base.CreateAuthParameters(context);
		parameters = this.ApplyOAuthSettings(context, parameters, this.authUrlType);
		return parameters;
	}

	public AuthParameters ApplyOAuthSettings(ConnectionContext context, AuthParameters parameters, string urlType)
	{
		// The context entry under "connection" must be a ConnectionProperties, or the cast throws
		// InvalidCastException before any parameter is added.
		ConnectionProperties connection = (ConnectionProperties)context.oC("connection");
		string text = connection.CC("OrganizationUrl");
		bool flag = StringHelper.Ov(text);
		if (flag)
		{
			throw new ConnectorException("", "OrganizationUrl Property cannot be empty");
		}
		this.organizationUrl = StringHelper.Yf(text, true);
		string text2 = connection.CC("oauthgranttype");
		parameters.aI("oauthendpointversion", "2.0");
		parameters.aI("useEvdeFenCallback", "true");
		// Three branches share two scope forms. The grant-type test against CLIENT, or failing
		// that the urlType test against AdminAuthURL, selects ORG/.default. Otherwise the
		// space-separated delegated list is used, e.g. with organizationUrl ORG: offline_access
		// ORG/Odata.FullAccess ORG/CustomService.FullAccess ORG/AX.FullAccess.
		flag = StringHelper.Ov(text2) || !StringHelper.YU(text2, "CLIENT");
		if (!flag)
		{
			parameters.aI("scope", this.organizationUrl + "/.default");
		}
		else
		{
			flag = (StringHelper.Ov(urlType) || !StringHelper.YU(urlType, "AdminAuthURL"));
			if (!flag)
			{
				parameters.aI("scope", this.organizationUrl + "/.default");
			}
			else
			{
				parameters.aI("scope", string.Concat(new string[]
				{
					"offline_access ",
					this.organizationUrl,
					"/Odata.FullAccess ",
					this.organizationUrl,
					"/CustomService.FullAccess ",
					this.organizationUrl,
					"/AX.FullAccess"
				}));
			}
		}
		return parameters;
	}
}
}
