/*
 * Requests an IAM access token with a form-encoded body, using either a stored refresh token or an
 * API key, and emits the returned tokens as one output row. The reply is parsed as JSON from
 * /json, and only the first parsed row is used.
 */
namespace DataProvider
{
	internal class GetAccessTokenOperation : IIdentified
	{
		public void Accept(RequestContext context)
		{
			HttpRequest2 request = new HttpRequest2(context.OR(), ConnectionHelper.GetConnectionLogger(context));
			request.SetUrl("https://iam.bluemix.net/identity/token");
			request.SetAuthorization("Basic " + StringUtil.IO(":"));
			request.SetContentType("application/x-www-form-urlencoded");
			// The values that carry tokens are registered as sensitive in both the request
			// parameters and the response attributes.
			request.SetEncodeSensitivePostData(ur7: true);
			request.GetSensitiveUrlParams().Add("refresh_token");
			request.SetEncodeSensitiveAttributes(ur7: true);
			request.GetSensitiveResponseAttributes().Add("access_token");
			request.GetSensitiveResponseAttributes().Add("refresh_token");
			request.GetErrorMessagePaths().Add((object)"/json/errorMessage");
			request.GetErrorCodePaths().Add((object)"/json/errorCode");
			HttpRequest http = new HttpRequest(request);
			// The isRefreshToken flag picks the grant: a refresh_token grant with
			// oauthrefreshtoken, or else an apikey grant.
			if (StringUtil.tX(context.La("isRefreshToken"), foJ: false))
			{
				http.SetBody("refresh_token=" + context.La("oauthrefreshtoken") + "&grant_type=refresh_token");
			}
			else
			{
				http.SetBody("apikey=" + context.La("apikey") + "&grant_type=urn:ibm:params:oauth:grant-type:apikey");
			}
			string response = new ReplayListener().ba(http);
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.T((CookieJar)null, "/json", true);
			handler.T(response);
			RecordList2<AttributeCollection2> rows = handler.C();
			// With no parsed rows, nothing is output and Oh is not called.
			if (rows.Length() > 0)
			{
				string text = rows.GetAt(0).Lf("access_token");
				string text2 = rows.GetAt(0).Lf("refresh_token");
				string text3 = rows.GetAt(0).Lf("expires_in");
				context.hS("OAuthAccessToken", text);
				context.hS("OAuthRefreshToken", text2);
				context.hS("ExpiresIn", text3);
				context.Oh();
			}
		}

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}
	}
}
