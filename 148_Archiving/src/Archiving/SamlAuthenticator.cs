/*
 * Runs SamlAuthenticatorBase.Authenticate with a RefreshRequestBuilder.
 */
namespace Archiving
{
    internal class SamlAuthenticator : SamlAuthenticatorBase, IRequestHandler
    {
        public override void Execute(IConnectionContext a)
        {
            Authenticate(a, new RefreshRequestBuilder());
        }
    }
}
