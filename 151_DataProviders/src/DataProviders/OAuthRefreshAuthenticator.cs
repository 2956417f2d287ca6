/*
 * Refreshes an access token: it reads the tenant and refresh token from the context and runs the
 * token request. It then writes the new access token, refresh token and expiry back into the
 * context before calling SM.
 */
namespace DataProviders {
internal class OAuthRefreshAuthenticator : INamedWriter
{
	public string GetAuthHeader()
	{
		string header = null;
		return header;
	}
	
	public void Authenticate(RequestContext context)
	{
		
		AzureTokenRefreshRequest refreshRequest = AzureTokenRefreshRequest.FromContext(context);
		
		TokenRequestBuilder builder = TokenRequestBuilder.EY(context);
		builder.G("2.0");
		// The request is hidden from the log file when the hiderequestfromlogfile setting is true.
		if (KeywordValidator.QG(context.bI("hiderequestfromlogfile"), true))
		{
			builder.Yk(true);
		}
		builder.m(refreshRequest.TokenUrl);
		builder.YG(refreshRequest.RefreshToken);
		builder.QW(refreshRequest.GrantType);
		TokenRequestExecutor.Y(builder, context, true, 0);
		
		string accessToken = builder.wh();
		
		string refreshToken = builder.hQ();
		
		string expiresIn = KeywordValidator.uT(builder.ho());
		context.kJ("oauthaccesstoken", accessToken);
		context.kJ("oauthrefreshtoken", refreshToken);
		context.kJ("expiresin", expiresIn);
		context.SM();
	}
}
}
