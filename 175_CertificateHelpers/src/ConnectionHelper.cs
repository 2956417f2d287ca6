/*
 * Fills a request's attribute bag from the "_connection" bag that the context's language service
 * returns. Seven connection settings are copied whenever ValueHelper.xD returns false for their
 * value, and they replace whatever the request already held. The OAuth token, client id and client
 * secret are filled only when xD returns true for the request's own value, so request-level values
 * win for those three. MarketoAuthenticateOperation, MarketoImportLeadsOperation and
 * MarketoListMembershipOperation call it at the start of Execute, before adding their own
 * settings.
 */
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class ConnectionHelper
	{
		public static void CopyConnectionAttributes(RequestContext context, AttributeBag attributes)
		{
			ILanguageService languageService = (ILanguageService)context.pl("language.service");
			AttributeBag connection = languageService.pp("_connection");
			string connectionObject = connection.GetAttr("ConnectionObject");
			if (!ValueHelper.xD(connectionObject))
			{
				attributes.SetAttr("connectionobject", connectionObject);
			}
			string schema = connection.GetAttr("Schema");
			if (!ValueHelper.xD(schema))
			{
				attributes.SetAttr("Schema", schema);
			}
			string soapEndpoint = connection.GetAttr("SOAPEndpoint");
			if (!ValueHelper.xD(soapEndpoint))
			{
				attributes.SetAttr("SOAPEndpoint", soapEndpoint);
			}
			string userId = connection.GetAttr("UserId");
			if (!ValueHelper.xD(userId))
			{
				attributes.SetAttr("UserId", userId);
			}
			string encryptionKey = connection.GetAttr("EncryptionKey");
			if (!ValueHelper.xD(encryptionKey))
			{
				attributes.SetAttr("EncryptionKey", encryptionKey);
			}
			string restEndpoint = connection.GetAttr("RESTEndpoint");
			if (!ValueHelper.xD(restEndpoint))
			{
				attributes.SetAttr("RESTEndpoint", restEndpoint);
			}
			// The connection's PageSize is stored under the request key BatchSize, not PageSize.
			string pageSize = connection.GetAttr("PageSize");
			if (!ValueHelper.xD(pageSize))
			{
				attributes.SetAttr("BatchSize", pageSize);
			}
			// Token lookup order is: keep the request's own token, else use the connection's
			// OAuthAccessToken, else use its _oauthaccesstoken.
			string token = attributes.GetAttr("token");
			if (ValueHelper.xD(token))
			{
				string accessToken = connection.GetAttr("OAuthAccessToken");
				if (!ValueHelper.xD(accessToken))
				{
					attributes.SetAttr("token", accessToken);
				}
				else
				{
					token = connection.GetAttr("_oauthaccesstoken");
					if (!ValueHelper.xD(token))
					{
						attributes.SetAttr("token", token);
					}
				}
			}
			string clientId = attributes.GetAttr("client_id");
			if (ValueHelper.xD(clientId))
			{
				clientId = connection.GetAttr("OAuthClientId");
				if (!ValueHelper.xD(clientId))
				{
					attributes.SetAttr("client_id", clientId);
				}
			}
			string clientSecret = attributes.GetAttr("client_secret");
			if (ValueHelper.xD(clientSecret))
			{
				clientSecret = connection.GetAttr("OAuthClientSecret");
				if (!ValueHelper.xD(clientSecret))
				{
					attributes.SetAttr("client_secret", clientSecret);
				}
			}
			// This call runs last, after every copy above, and gets both bags.
			ValueHelper.FG(attributes, connection);
		}
	}
}
