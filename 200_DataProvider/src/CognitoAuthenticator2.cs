/*
 * Supplies Cognito sign-in handlers for a connection. Each handler wraps the request's connection
 * in a CognitoAuthenticator and either authenticates afresh or refreshes the access token. It then
 * stores the access, ID and refresh tokens as connection options and records the expiry and a
 * combined token string on context.OV(). CreateHandler gives the full sign-in variant and
 * CreateAlternateHandler the refresh variant.
 */
namespace DataProvider {
internal class CognitoAuthenticator2 : IBlockMap {

public IIdentified CreateHandler() {
  return new CognitoTokenHandler();
}

public IIdentified CreateAlternateHandler() {
  return new CognitoTokenHandler(true);
}

public bool SupportsAuthMethod(IDatabase database) {
  string[] authSchemes = new string[]{"AwsCognitoBasic", "AwsCognitoSrp"};
  // Returns StringUtil.tm's result for the two Cognito scheme names and the connection option
  // value.
  return StringUtil.tm(authSchemes, database.GetConnectionOption(""));
}

private sealed class CognitoTokenHandler : IIdentified {

public void Accept(RequestContext context) {

  ConnectionContext connection = (ConnectionContext)context.Lk("connection");
  CognitoAuthenticator authenticator = new CognitoAuthenticator(connection);
  
  // The flag is fixed at construction, so a given handler takes the same branch on every call.
  if (useOriginalCredentials) {
    authenticator.RefreshAccessToken();
  }
  else {
    authenticator.Authenticate();
  }

  connection.SetConnectionOption("_accessToken", authenticator.GetAccessToken());
  connection.SetConnectionOption("_idToken", authenticator.GetIdToken());
  connection.SetConnectionOption("_refreshToken", authenticator.GetRefreshToken());

  context.OV().XP("credentialsexpiresin", authenticator.GetExpiresIn());
  context.OV().XP("credentialstoken", StringUtil.rb("_accessToken={0};_idToken={1};_refreshToken={2};",authenticator.GetAccessToken(),authenticator.GetIdToken(),authenticator.GetRefreshToken()));

  context.Oh();
}

public string GetIdentifier() {
   string buildSession = null;
   return buildSession;
}

public CognitoTokenHandler() {
  useOriginalCredentials = false;
}

public CognitoTokenHandler(bool original) {
  useOriginalCredentials = original;
}

private readonly bool useOriginalCredentials;

}

}

}
