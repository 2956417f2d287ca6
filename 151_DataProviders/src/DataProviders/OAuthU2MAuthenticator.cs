/*
 * Delegates token refresh: Authenticate stores the context, rejects the OAuthU2M scheme, and
 * passes an OAuthRefreshAuthenticator to context.yz with itself as the callback. SetRecord then
 * copies the tokens and expiry from the returned record into that context and calls SM.
 */
namespace DataProviders {
internal class OAuthU2MAuthenticator : INamedWriter, IRecordSetter
{
	private RequestContext context;
	
	public string GetAuthHeader()
	{
		string header = null;
		return header;
	}
	
	public void Authenticate(RequestContext context)
	{
		this.context = context;
		
		HttpRequestTemplate connectionContext = AuthConnectionHelper.BuildConnectionContext(context);
		
		ConnectionProperties3 connection = (ConnectionProperties3)context.bd("connection");
		if (KeywordValidator.QO(connection.LL("AuthScheme"), "OAuthU2M"))
		{
			throw new NotSupportedException2("OAuthU2M", "OAuth U2M authentication does not support refresh token");
		}
		
		context.yz(new OAuthRefreshAuthenticator(), connectionContext, this);
	}
	
	/// <summary>
	/// Relies on Authenticate having stored the context first.
	/// </summary>
	public void SetRecord(HttpRequestTemplate record)
	{
		
		string accessToken = record.bV("oauthaccesstoken");
		
		string refreshToken = record.bV("oauthrefreshtoken");
		
		string expiresIn = record.bV("expiresin");
		this.context.kJ("oauthaccesstoken", accessToken);
		this.context.kJ("oauthrefreshtoken", refreshToken);
		this.context.kJ("expiresin", expiresIn);
		this.context.SM();
	}
}
}
