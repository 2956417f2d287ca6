/*
 * Sets up an OAuth client for Google's authorization endpoint from connection inputs and
 * properties, and builds the authorization URL. Authenticate hands the work to
 * GetAuthorizationUrlProcedure through OAuthActivityBase.Run. CreateAuthorizationUrl applies the
 * parameters and then asks OAuthFlow for the URL. GoogleAuthenticator reuses
 * ApplyAuthorizationParameters for its app-mode flow.
 */
using System;
using BigQueryConnector;

namespace BigQueryConnector
{
	/// <summary>
	/// This class builds the Google OAuth authorization URL.
	/// </summary>
	internal class AuthorizationUrlBuilder : IBigQueryActivity
	{
		/// <summary>
		/// Returns the user name for this operation; none applies.
		/// </summary>
		/// <returns>
		/// Always null.
		/// </returns>
		public string GetUsername()
		{
			string username = null;
			return username;
		}

		/// <summary>
		/// The operation method.
		/// </summary>
		/// <param name="context">The cloud connection that is executing this request.</param>
		public void Authenticate(ConnectionContext context)
		{
			OAuthActivityBase.Run(context, new GetAuthorizationUrlProcedure());
		}

		public static void ApplyAuthorizationParameters(OAuthClient client, ConnectionContext context)
		{
			ConnectionCore core = (ConnectionCore)context.GetObject("connection");
			client.SetVersion("2.0");
			client.SetAuthorizationUrl("https://accounts.google.com/o/oauth2/auth");
			client.SetRedirectUri(context.GetInput("redirect_uri"));
			// An empty response_type counts as "code". Any other value, for example "TOKEN",
			// selects the implicit grant.
			string responseType = StringUtils.DefaultIfEmpty(context.GetInput("response_type"), "code");
			if (StringUtils.EqualsIgnoreCase(responseType, "code"))
			{
				client.SetGrantType("code");
			}
			else
			{
				client.SetGrantType("implicit");
			}
			// The scope connection property wins over the scope input. When both are empty, no
			// scope parameter is added.
			string scope = core.GetProperty("scope");
			if (StringUtils.IsNullOrEmpty(scope))
			{
				scope = context.GetInput("scope");
			}
			if (!StringUtils.IsNullOrEmpty(scope))
			{
				client.GetAuthorizationParameters().Set("scope", scope);
			}
			// The prompt defaults to select_account and is lowercased. For example,
			// "SELECT_ACCOUNT" is sent as "select_account consent", while "none" is sent
			// unchanged.
			string prompt = StringUtils.ToLower(StringUtils.DefaultIfEmpty(context.GetInput("prompt"), "select_account"));
			if (prompt.Equals("select_account"))
			{
				prompt += " consent";
			}
			client.GetAuthorizationParameters().Set("access_type", StringUtils.ToLower(StringUtils.DefaultIfEmpty(context.GetInput("access_type"), "online")));
			client.GetAuthorizationParameters().Set("prompt", prompt);
		}

		public static string CreateAuthorizationUrl(OAuthClient client, ConnectionContext context)
		{
			// The parameters must be on the client before BuildAuthorizationUrl reads it.
			ApplyAuthorizationParameters(client, context);
			string url = OAuthFlow.BuildAuthorizationUrl(client, context, true);
			return url;
		}
	}
}
