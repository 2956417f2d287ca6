/*
 * Runs the inherited code-flow Authenticate with an AuthKind named AuthURL.
 */
namespace App.Connector.Metadata {
internal class AuthUrlAuthenticator : OAuthAuthenticatorBase, IOperation {
        public new void Execute(ConnectionContext context) {
            this.Authenticate(context, new AuthKind("AuthURL"));
        }
}
}
