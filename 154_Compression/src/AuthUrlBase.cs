/*
 * Produces an Azure OAuth authorization URL rather than a token. Authenticate creates a token
 * client for the resource returned by the virtual GetResource. It then sets the client's URLs,
 * callback flag and prompt, and asks it for the authorization URL.
 */
using System;

namespace Compression
{
	internal class AuthUrlBase : IRequestPart
	{

		public void Authenticate(IRequestContext context, AzureAuthenticator authenticator)
		{
			BatchResponse parameters = authenticator.CreateConnectionParameters(context);
			ServiceContext connection = (ServiceContext) context.GetObject("connection");
			OAuthTokenClient client = new OAuthTokenClient(this.GetResource(connection, authenticator), parameters);
			string prompt;
			// Only the CLIENT grant skips the authenticator's token and redirect URLs.
			bool flag = !StringUtil.IsEmpty(connection.GetProperty("OAuthGrantType")) && StringUtil.EqualsIgnoreCase(connection.GetProperty("OAuthGrantType"), "CLIENT");
			if (!flag)
			{
				client.TokenUrl = authenticator.GetTokenUrl();
				client.RedirectUrl = authenticator.GetRedirectUrl();
			}
			client.UseCallbackApp = StringUtil.ToBool(parameters.GetValue("iscdataapp"), StringUtil.ToBool(parameters.GetValue("UseEvdeFenCallback"), false));
			prompt = parameters.GetValue("prompt");
			flag = !StringUtil.IsEmpty(prompt);
			if (!flag)
			{
				prompt = "select_account";
			}
			// The prompt defaults to select_account and is lowercased.
			parameters.SetValue("param:prompt", prompt.ToLower());
			client.RequestAuthorizationUrl(context, parameters);
		}

		public virtual string GetResource(ServiceContext connection, AzureAuthenticator authenticator)
		{
			string resource = authenticator.GetAuthorizationUrl();
			return resource;
		}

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
