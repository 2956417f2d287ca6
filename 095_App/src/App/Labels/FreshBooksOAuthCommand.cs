/*
 * Runs the two OAuth steps of the connection. Execute builds RequestNode from the context and
 * connection settings, adds the endpoint URLs and any token inputs that were supplied, and hands
 * the request to the access-token or authorization-URL command chosen by the Operation input, with
 * this object as handler. HandleResponse renames the returned oauth: attributes according to the
 * same operation, so operation must be stored in Execute before any response is handled.
 */
using System;
using System.Data.Common;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Web.Security;
using System.Security;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Management;

namespace App.Labels
{
	internal class FreshBooksOAuthCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		private ConnectorContext connectorContext;
		private AttributeBag connectionInfo;
		private string operation;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			connectorContext = context;
			RequestNode = context.so();
			AttributeHelpers.da(context.sH(), RequestNode, false);
			ILanguageService languageService = (ILanguageService)context.sz("language.service");
			this.connectionInfo = languageService.sM("_connection");
			ConnectionConfigurator.ApplyConnectionSettings(context, RequestNode);
			// The three endpoint URLs read company_name from RequestNode, so they are built after
			// ApplyConnectionSettings has run on it; the company name becomes the first label of
			// the host name.
			RequestNode.SetAttr("access_token_url", "https://" + RequestNode.GetAttr("company_name") + ".freshbooks.com/oauth/oauth_access.php");
			RequestNode.SetAttr("authorize_url", "https://" + RequestNode.GetAttr("company_name") + ".freshbooks.com/oauth/oauth_authorize.php");
			RequestNode.SetAttr("request_token_url", "https://" + RequestNode.GetAttr("company_name") + ".freshbooks.com/oauth/oauth_request.php");
			// Each optional input is copied only when AttributeHelpers.YK returns false for it, so
			// the others leave their request attribute unset; authtoken is stored as token and
			// authkey as token_secret.
			if (!AttributeHelpers.YK(context.sr("callbackurl")))
			{
				RequestNode.SetAttr("callback_url", context.sr("callbackurl"));
			}
			if (!AttributeHelpers.YK(context.sr("authmode")))
			{
				RequestNode.SetAttr("authmode", context.sr("authmode"));
			}
			if (!AttributeHelpers.YK(context.sr("authtoken")))
			{
				RequestNode.SetAttr("token", context.sr("authtoken"));
			}
			if (!AttributeHelpers.YK(context.sr("authkey")))
			{
				RequestNode.SetAttr("token_secret", context.sr("authkey"));
			}
			if (!AttributeHelpers.YK(context.sr("verifier")))
			{
				RequestNode.SetAttr("verifier", context.sr("verifier"));
			}
			// An Operation other than the two names below dispatches no command.
			this.operation = context.sr("Operation");
			if (this.operation.Equals("oauthGetAccessToken"))
			{
				context.Kt(new OAuthAccessTokenCommand(), RequestNode, this);
			}
			else if (this.operation.Equals("oauthGetUserAuthorizationURL"))
			{
				context.Kt(new OAuthAuthorizationUrlCommand(), RequestNode, this);
			}
		}

		public void HandleResponse(AttributeBag row)
		{
			if (this.operation.Equals("oauthGetAccessToken"))
			{
				if (!AttributeHelpers.YK(row.GetAttr("oauth:token")))
				{
					row.SetAttr("oauthaccesstoken", row.GetAttr("oauth:token"));
					row.SetAttr("oauthaccesstokensecret", row.GetAttr("oauth:token_secret"));
					// expiresin is a fixed string set together with the token pair; it is not read
					// from the response.
					row.SetAttr("expiresin", "31536000");
				}
			}
			else if (this.operation.Equals("oauthGetUserAuthorizationURL"))
			{
				if (!AttributeHelpers.YK(row.GetAttr("oauth:url")))
				{
					row.SetAttr("URL", row.GetAttr("oauth:url"));
					// AuthToken and AuthKey match the authtoken and authkey input names that
					// Execute reads, apart from case.
					row.SetAttr("AuthToken", row.GetAttr("oauth:token"));
					row.SetAttr("AuthKey", row.GetAttr("oauth:token_secret"));
				}
			}
			// sM is called for every row, including rows where neither branch set any attribute.
			connectorContext.sM();
		}
	}
}
