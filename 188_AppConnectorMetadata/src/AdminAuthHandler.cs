/*
 * Runs the inherited ExecuteAuth with an AzureOAuthAuthorizer created for the "AdminAuthURL" name.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class AdminAuthHandler : OAuthGrantHandler, IOperation {

    public void Execute (ConnectionContext context) {
      ExecuteAuth(context, new AzureOAuthAuthorizer("AdminAuthURL"));
    }
  }
}
