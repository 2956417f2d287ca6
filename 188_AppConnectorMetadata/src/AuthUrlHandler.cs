/*
 * Authenticates through the inherited Authenticate with an AzureOAuthAuthorizer named "AuthURL".
 * GetDefaultString returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class AuthUrlHandler : OAuthAuthenticatorBase, IOperation {

    public void Execute (ConnectionContext context) {
      Authenticate(context, new AzureOAuthAuthorizer("AuthURL"));
    }

    public string GetDefaultString () {
      string value = "";
      return value;
    }
  }
}
