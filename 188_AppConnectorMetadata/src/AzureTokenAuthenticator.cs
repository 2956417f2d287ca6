/*
 * Runs the inherited password-style Azure Authenticate with an AuthKind named AccessToken.
 */
namespace App.Connector.Metadata {
internal class AzureTokenAuthenticator : AuthenticatorBase2, IOperation {
    public new void Execute(ConnectionContext context) {
            this.Authenticate(context, new AuthKind("AccessToken"));
        }
}
}
