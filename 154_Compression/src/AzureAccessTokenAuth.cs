/*
 * Runs the shared token flow with an AccessToken Azure OAuth authenticator.
 */
namespace Compression
{
	internal class AzureAccessTokenAuth : AuthFlowBase, IRequestPart
	{

    public void Run(IRequestContext context)
    {
      this.Authenticate(context, new AzureOAuthAuthenticator("AccessToken"));
    }
	}
}
