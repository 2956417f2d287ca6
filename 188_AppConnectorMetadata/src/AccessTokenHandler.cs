/*
 * Authenticates by passing the context and an AzureOAuthAuthorizer built from the "AccessToken"
 * name to the inherited Authenticate. GetDefaultString returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class AccessTokenHandler : AuthenticatorBase2, IOperation {

    public void Execute (ConnectionContext context) {
      Authenticate (context, new AzureOAuthAuthorizer("AccessToken"));
    }

    public string GetDefaultString () {
      string value = "";
      return value;
    }
  }

}
