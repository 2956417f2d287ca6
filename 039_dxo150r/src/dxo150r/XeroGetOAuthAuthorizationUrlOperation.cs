/*
 * Starts the OAuth 1.0 authorization with Xero and returns the user authorization URL together
 * with two values for the later access-token step. uE loads the client id and secret into a WAL
 * and points it at Xero's request-token endpoint. GetAuthorizationUrl then sets the version, the
 * authorize endpoint and the redirect on the same WAL and asks WAO.A for the URL. AuthToken and
 * AuthKey are read from that WAL only after this call.
 */
using System;

namespace dxo150r
{
	/// <summary>
	/// This stored procedure generates the URL to get OAuth authorization.
	/// </summary>
	internal class XeroGetOAuthAuthorizationUrlOperation : jG
	{
		public string rw()
		{
			WvZ info = new WvZ();
			info.nV("<rsb:info desc='Generate user authorization url.'>");
			info.nV(XeroOperationBase.XmlNamespace);
			info.nV("<input name='OAuthClientId'     required='true' desc='The client Id of the application.'/>");
			info.nV("<input name='OAuthClientSecret' required='true' desc='The client secret of the application.'/>");
			info.nV("<input name='CallbackURL'       desc='Determines where the response is sent after the user has approved the application&apos;s access.'/>");
			info.nV("<output name='url'          desc='The user authorization URL returned by the server.'/>");
			info.nV("<output name='AuthToken'    desc='A token used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.'/>");
			info.nV("<output name='AuthKey'      desc='A key used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.'/>");
			info.nV("</rsb:info>");
			String result = info.ToString();
			return result;
		}
		#region Methods

		/// <summary>
		/// This method executes the stored procedure.
		/// </summary>
		public void uE(WmT item)
		{
			WAL oauth = new WAL();
			oauth.A(item.ig("OAuthClientId"));
			oauth.W(item.ig("OAuthClientSecret"));
			oauth.d("https://api.xero.com/oauth/RequestToken");
			item.qn("url", GetAuthorizationUrl(oauth, item));
			// These two values come from the WAL that GetAuthorizationUrl worked on, so they must
			// be read after it.
			item.qn("AuthToken", oauth.e());
			item.qn("AuthKey", oauth.y());
			item.@in();
		}

		/// <summary>
		/// This method constructs the user authorization url
		/// </summary>
		public static String GetAuthorizationUrl(WAL oauth, WmT item)
		{
			// The passed WAL is changed in place and then given to WAO.A together with the item;
			// the redirect comes from the item's redirect_uri value.
			oauth.p("1.0");
			oauth.s("https://api.xero.com/oauth/Authorize");
			oauth.b(item.ig("redirect_uri"));
			return WAO.A(oauth, item, true);
		}
		#endregion
	}
}
