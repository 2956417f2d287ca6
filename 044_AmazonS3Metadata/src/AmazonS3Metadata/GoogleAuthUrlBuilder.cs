/*
 * Fills an OAuth 2.0 authorization request for Google and turns it into a URL. Handle only passes
 * the context and a new GoogleAuthUrlHandler to ConnectorBase.T. BuildAuthUrl runs
 * AddAuthParameters first and then gpX.R, and GoogleOAuthAuthenticator calls AddAuthParameters
 * directly in its APP mode.
 */
using System;

namespace AmazonS3Metadata
{
	internal class GoogleAuthUrlBuilder : ActionBase
	{
		public string GetTag()
		{
			string text = null;
			return text;
		}

		public void Handle(IActionContext context)
		{
			ConnectorBase.T(context, new GoogleAuthUrlHandler());
		}

		public static void AddAuthParameters(OAuthRequest request, IActionContext context)
		{
			S3Connection connection = (S3Connection)context.pr("connection");

			request.D("2.0");
			request.j("https://accounts.google.com/o/oauth2/auth");
			request.K(context.pk("redirect_uri"));
			string text = ResponseDecoder.ke(context.pk("response_type"), "code");
			// After lowercasing, only code selects code; any other response_type, such as TOKEN,
			// selects implicit.
			if (text.ToLower().Equals("code"))
			{
				request.at("code");
			}
			else
			{
				request.at("implicit");
			}
			string text2 = connection.kA("scope");
			if (ResponseDecoder.JJ(text2))
			{
				text2 = context.pk("scope");
			}
			if (!ResponseDecoder.JJ(text2))
			{
				request.Uq().B("scope", text2);
			}
			string text3 = ResponseDecoder.ke(context.pk("prompt"), "select_account").ToLower();
			// A select_account prompt is sent as select_account consent; other prompts go out
			// lowercased.
			if (text3.Equals("select_account"))
			{
				text3 += " consent";
			}
			request.Uq().B("access_type", ResponseDecoder.ke(context.pk("access_type"), "online").ToLower());
			request.Uq().B("prompt", text3);
		}

		public static string BuildAuthUrl(OAuthRequest request, IActionContext context)
		{
			AddAuthParameters(request, context);
			string result = gpX.R(request, context, true);
			return result;
		}
	}
}
