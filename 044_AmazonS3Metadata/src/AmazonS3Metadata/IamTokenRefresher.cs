/*
 * Exchanges either a refresh token or an API key for a new access token in one synchronous round
 * and stores the results on the context. A vRw is set up with the token endpoint, a form content
 * type and JSON error paths, and a vRj body carries the chosen grant. The string vRo.u returns for
 * that body is parsed by viT under /json. The first parsed row's tokens and expiry are then passed
 * to wh.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class IamTokenRefresher : ActionBase
	{
		public void BuildRequest(IActionContext context)
		{
			vRw request = new vRw(context.OA());
			request.eB("https://iam.bluemix.net/identity/token");
			request.IV("Basic " + ResponseDecoder.yG(""));
			request.IP("application/x-www-form-urlencoded");
			request.IK(true);
			request.rZ().Add("refresh_token");
			request.If(true);
			request.Em().Add("access_token");
			request.Em().Add("refresh_token");
			request.Or().Add((object)"/json/errorMessage");
			request.Om().Add((object)"/json/errorCode");
			vRj body = new vRj(request);
			// When kl reads isRefreshToken as true, the body uses oauthrefreshtoken with
			// grant_type=refresh_token; otherwise it uses apikey with the apikey grant type. Both
			// values go into the body as they come from pk.
			bool check = !ResponseDecoder.kl(context.pk("isRefreshToken"), false);
			if (!check)
			{
				body.P("refresh_token=" + context.pk("oauthrefreshtoken") + "&grant_type=refresh_token");
			}
			else
			{
				body.P("apikey=" + context.pk("apikey") + "&grant_type=urn:ibm:params:oauth:grant-type:apikey");
			}

			string response = new vRo().u(body);
			viT parser = new viT(context);
			parser.a((KeyDictionary)null, "/json", true);
			parser.x(response);
			StringCollection<IPropertyBag> rows = parser.dA();
			// With no parsed rows nothing is stored and Ob is not called. Otherwise only row 0
			// supplies access_token, refresh_token and expires_in, stored as OAuthAccessToken,
			// OAuthRefreshToken and ExpiresIn.
			check = rows.hO() <= 0;
			if (!check)
			{
				string accessToken = rows.hI(0).pz("access_token");
				string refreshToken = rows.hI(0).pz("refresh_token");
				string expiresIn = rows.hI(0).pz("expires_in");
				context.wh("OAuthAccessToken", accessToken);
				context.wh("OAuthRefreshToken", refreshToken);
				context.wh("ExpiresIn", expiresIn);
				context.Ob();
			}
		}

		public string GetDefaultPath()
		{
			string result = null;
			return result;
		}
	}

}
