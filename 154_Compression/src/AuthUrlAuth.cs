/*
 * Runs the authorization-URL flow with an AuthURL Azure OAuth authenticator.
 */
namespace Compression
{
	internal class AuthUrlAuth : AuthUrlBase, IRequestPart
	{

    public void Run(IRequestContext context)
    {
      this.Authenticate(context, new AzureOAuthAuthenticator("AuthURL"));
    }
	}
}
