/*
 * Holds OAuth configuration as private fields with defaults. URLs, keys, secrets, tokens, codes
 * and scope texts start empty, the version starts at 1.0, expiresIn at 3600 and expiresAt at 0.
 * The authorization flag and console mode start false, and the success and failure messages are
 * fixed texts.
 */
namespace QueryEngine {
internal class OAuthSettings {
private string organization = "";

private string unitId = "";

private string tokenUrl = "";

private string authUrl = "";

private string oauthVersion = "1.0";

private string signatureType = "";

private string redirectUrl = "";

private string requestTokenUrl = "";

private string consumerKey = "";

private string consumerSecret = "";

private string token = "";

private string tokenSecret = "";

private string verifier = "";

private bool isAuthorized = false;

private string authorizationCode = "";

private string accessToken = "";

private string grantType = "";

private string refreshToken = "";

private int retryCount = 0;

private string scope = "";

private string state = "";

private string realm = "";

private string audience = "";

private int expiresIn = 3600;

private int expiresAt = 0;

private string issuer = "";

private string subject = "";

/// <summary>
/// Each instance gets its own request and response parameter maps.
/// </summary>
private ColumnOptions requestParameters = new ColumnOptions();

private ColumnOptions responseParameters = new ColumnOptions();

private string authorizationUrl = "";

private string successMessage = "OAuth Get Authorization Successful!";

private string failureMessage = "OAuth Get Authorization Failed!";

/// <summary>
/// The console-prefixed fields keep their own organization, unit, URLs, port and version; all are
/// empty except consolePort, which starts at -1.
/// </summary>
private string consoleOrganization = "";

private string consoleUnitId = "";

private string consoleTokenUrl = "";

private string consoleAuthUrl = "";

private int consolePort = -1;

private string consoleOAuthVersion = "";

private bool isConsoleMode = false;

public OAuthSettings() {
}

/// <summary>
/// The connection-prefixed fields repeat the token, secret, code, URL, scope and state settings;
/// all start empty except connectionTimeout at 120.
/// </summary>
private string connectionSignatureType = "";

private string connectionRedirectUrl = "";

private int connectionTimeout = 120;

private string connectionRequestTokenUrl = "";

private string connectionConsumerKey = "";

private string connectionConsumerSecret = "";

private string connectionToken = "";

private string connectionTokenSecret = "";

private string connectionVerifier = "";

private string connectionAuthorizationCode = "";

private string connectionAccessToken = "";

private string connectionGrantType = "";

private string connectionRefreshToken = "";

private string connectionScope = "";

private string connectionState = "";

private string connectionAuthorizationState = "";

private string connectionAudience = "";
}
}
