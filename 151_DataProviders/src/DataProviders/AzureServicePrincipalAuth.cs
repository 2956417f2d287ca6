/*
 * Requests an Azure AD access token with the OAuth 2.0 client-credentials grant for a service
 * principal. The constructor stores and checks the tenant id, client id and secret. SetConnection
 * then supplies the ConnectionProperties that GetAccessToken uses to build the request and that
 * Log writes through. GetAccessToken posts a form-encoded body and returns the first access_token
 * in the JSON reply for which KeywordValidator.uh is false.
 */
using System.Xml.Serialization;

namespace DataProviders
{
	internal class AzureServicePrincipalAuth
	{
		private ConnectionProperties connection;

		private string tenantId;

		private string clientId;

		private string clientSecret;

		public AzureServicePrincipalAuth(string tenantId, string clientId, string clientSecret)
		{
			this.tenantId = tenantId;
			this.clientId = clientId;
			this.clientSecret = clientSecret;
			// The checks run in the order tenant, client, secret, so only the first failing
			// property is reported.
			if (KeywordValidator.uh(this.tenantId))
			{
				throw new ConnectionPropertyException("[AzureServicePrincipal]", "The connection property AzureTenantId cannot be empty");
			}
			if (KeywordValidator.uh(this.clientId))
			{
				throw new ConnectionPropertyException("[AzureServicePrincipal]", "The connection property AzureClientId cannot be empty");
			}
			if (KeywordValidator.uh(this.clientSecret))
			{
				throw new ConnectionPropertyException("[AzureServicePrincipal]", "The connection property AzureClientSecret cannot be empty");
			}
		}

		public void SetConnection(ConnectionProperties connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// SetConnection must run first. this.connection is dereferenced when the request wrapper
		/// is built, so a null connection throws NullReferenceException there.
		/// </summary>
		public string GetAccessToken()
		{
			Log(3, "Begin to create Azure AD access token");
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, this.connection);
			HttpRequestWrapper request = new HttpRequestWrapper(template, this.connection.Ly());
			request.Wx(true);
			request.Wd(true);
			request.tf().Add("client_secret");
			request.tW().Add("access_token");
			request.fc("https://login.microsoftonline.com/" + tenantId + "/oauth2/v2.0/token");
			request.WQ("application/x-www-form-urlencoded");
			PendingRequest pending = new PendingRequest(request, false);
			pending.G("client_id", clientId);
			pending.G("client_secret", this.clientSecret);
			pending.G("scope", "2ff814a6-3304-4ab8-85cb-cd0e6f879c1d/.default");
			pending.G("grant_type", "client_credentials");
			FormBodyEncoder encoder = new FormBodyEncoder();
			string response = encoder.h(pending);
			JsonResponseReader reader = new JsonResponseReader(new HttpClientFactory().N());
			reader.h(response, "/json");
			ItemList<HttpRequestTemplate> items = reader.X();
			// An empty item list, or one in which every access_token fails the check, falls
			// through to NotSupportedException2.
			for (int index = 0; index < items.CountItems(); index++)
			{
				string token = items.GetItemAt(index).bV("access_token");
				if (!KeywordValidator.uh(token))
				{
					return token;
				}
			}
			throw new NotSupportedException2("[AzureServicePrincipal]", "Failed to create access token");
		}

		private void Log(int level, string message)
		{
			// These null checks let Log run before SetConnection, as GetAccessToken's opening call
			// may. In that case the message is dropped instead of throwing.
			if (this.connection != null && this.connection.Ly() != null)
			{
				this.connection.Ly().a(level, LogLevel.y, "[AzureServicePrincipal] " + message, new object[0]);
			}
		}
	}
}
