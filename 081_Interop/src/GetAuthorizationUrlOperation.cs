/*
 * Declares and runs an operation that builds an OAuth 2.0 user authorization URL without
 * contacting the server. GetDescription returns the operation's inputs and outputs as an rsb:info
 * XML fragment. Execute fills an OAuthRequest from the context inputs and stores the built URL as
 * the 'url' output.
 */
namespace Interop {
class GetAuthorizationUrlOperation : IOperation {
  public string GetDescription() {
    XPathBuilder builder = new XPathBuilder();
    // The fragments go to builder.oC in this order and are read back once through ToString, so the
    // opening rsb:info tag comes first and the closing tag last.
    builder.oC("<rsb:info desc='Generate user authorization url.'>");
    builder.oC("<ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/>");
    builder.oC("<input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/>");
    builder.oC("<input name='oauth_client_id' desc='The client id.' required='true'/>");
    builder.oC("<input name='callbackurl' desc='The place to return the user after authorization is complete.'/>");
    builder.oC("<input name='scope' desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/>");
    builder.oC("<input name='state' desc='Any value that you wish to be sent with the callback.'/>");
    builder.oC("<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type.'/>");
    builder.oC("<output name='url' desc='The URL used to be user authorization.'/>");
    builder.oC("</rsb:info>");
    string description = builder.ToString();
    return description;
  }
  public void Execute(IConnectorContext context) {
    OAuthRequest request = OAuthRequest.aY(context);
    request.G("2.0");
    request.P("https://login.salesforce.com/services/oauth2/authorize");
    request.F(context.Uf("oauth_client_id"));
    request.B(context.Uf("callbackurl"));
    string scope = context.Uf("scope");
    // scope and state are optional: each is added through HU().u under its own name only when HY
    // returns false for it.
    if (ConnectorUtil.HY(scope) == false) {
      request.HU().u("scope", scope);
    }
    string state = context.Uf("state");
    if (ConnectorUtil.HY(state) == false) {
      request.HU().u("state", state);
    }
    context.df("url", AuthorizeUrlBuilder.S(request, context, true));
    context.UI();
  }
}
}
