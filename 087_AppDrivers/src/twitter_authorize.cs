/*
 * Defines Twitter operations and the plumbing they share. OAuthCommand checks the consumer
 * credentials and the auth mode, runs one of three authorization flows and writes access_token and
 * secret_key back to the request context. AccountSettingsCommand and DestroyDirectMessageCommand
 * derive from TwitterConnectorBase: each Execute first stores the context, then calls Authenticate
 * (which creates Authorizer), then TrySend, then FetchFirstPage, which hands the response body to
 * an AggregateRequest. The Context and Authorizer instance fields carry state between these steps,
 * so this order must be kept. ProviderFactory supplies sessions, and IdRangeFilter fills two
 * pseudo columns from id comparisons found in a filter tree.
 */
using System;
using System.Text;

namespace App.Drivers {
/// <summary>
/// Does not derive from TwitterConnectorBase; it only borrows that class's static schema fragments
/// and works directly on the context passed to Execute.
/// </summary>
internal class OAuthCommand : IApiMethod {
/// <summary>
/// Appends markup fragments in order, so the opening info tag must be written first and the closing
/// tag last for the result to stay well formed.
/// </summary>
public string GetSchema() {
DescriptionBuilder sb = new DescriptionBuilder();
sb.qd("<rsb:info desc='Authenticate to Twitter service. Gets the XAuth Token and Secret key associated with the User and Password provided.'>");
sb.qd(TwitterConnectorBase.UserInputs);
sb.qd(TwitterConnectorBase.PasswordInput);
sb.qd("<input name='callbackurl' desc='The url Twitter should return to after going through the authorization prompt'/>");
sb.qd("<input name='verifier' desc='The verifier code. Only available for OAUTH v1.0.'/>");
sb.qd("<input name='authtoken' desc='The request token. Only available for OAUTH v1.0.'/>");
sb.qd("<input name='secret_key' desc='The request token secret. Only available for OAUTH v1.0.'/>");
sb.qd("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
sb.qd("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
sb.qd("<input name='authmode' desc='Enter either APP or WEB. The mode to get auth request. If you choose the App mode, you do not need specify the verifier, token, secret_key both. It will launch your browser and auth your account. Only available for OAUTH v1.0.' def='APP'/>");
sb.qd("<input name='use_app_only_authentication' desc='Boolean indicating if you retrieving a token for an Application Only Login.' default='false'/>");
sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
sb.qd(TwitterConnectorBase.AuthOutputs);
sb.qd("</rsb:info>");
return sb.ToString();
}
/// <summary>
/// Checks the consumer values and the mode, picks one of three flows, runs it through AuthFlow.L,
/// then writes access_token and secret_key back to the context.
/// </summary>
public void Execute(IRequestContext ab) {
OAuthClient oa = new OAuthClient(ab);
string ka;
QueryParameters da;
// Both consumer values are checked before any flow runs. If ApiHelpers.bK flags either of them, an
// Auth error is thrown and no authorization is attempted.
if (ApiHelpers.bK(ab.dH("oauth_client_id")) || ApiHelpers.bK(ab.dH("oauth_client_secret"))) throw ErrorHelper.F("Auth", "The OAuthClientId and OAuthClientSecret connection properties must be specified.", new object[0]);
// Upper-casing makes the comparisons that follow case-insensitive, e.g. "app" becomes "APP". Any
// value other than APP or WEB is rejected on the next line.
ka = ApiHelpers.X(ab.dH("authmode"), "Web").ToUpper();
if (!ka.Equals("APP") && !ka.Equals("WEB")) throw ErrorHelper.F("Auth", "Invalid AuthMode. Set AuthMode to 'Web' or 'App'.", new object[0]);
// The success and failure texts are set once, before branching, so every flow below shares them.
oa.qG("Twitter Authorization Successful!");
oa.qs("Twitter Authorization Failed!");
// ApiHelpers.G is given false as its second argument. The first branch covers the APP and WEB
// modes; the else branch runs the client-credentials flow and does not consult the mode again.
if (!ApiHelpers.G(ab.dH("use_app_only_authentication"), false)) {
if (ka.Equals("APP")) {
// oa.n receives callbackurl unless ApiHelpers.bK flags it, in which case it receives an empty
// string, so oa.n is called exactly once either way.
if (!ApiHelpers.bK(ab.dH("callbackurl"))) oa.n(ab.dH("callbackurl"));
else oa.n("");
// APP mode passes 1 as the last argument to AuthFlow.L, while the WEB and client-credentials
// branches pass 0.
AuthFlow.L(oa, ab, true, 1);
} else {
// The nested checks raise the Auth error only when authtoken, user and password are all flagged by
// ApiHelpers.bK. If any one of them is not flagged, the flow continues.
if (ApiHelpers.bK(ab.dH("authtoken"))) {
if (ApiHelpers.bK(ab.dH("user")) && ApiHelpers.bK(ab.dH("password"))) {
throw ErrorHelper.F("Auth", "Either user/password or oauth access token/secret must be specified.", new object[0]);
}
}
// authtoken is handed to oa.h whatever its value, including when it was flagged above but user or
// password were not.
oa.h(ab.dH("authtoken"));
AuthFlow.L(oa, ab, true, 0);
}
} else {
// The client-credentials setup fixes the version "2.0" and the token endpoint. It then takes the
// parameter set from oa.ee(), adds grant_type=client_credentials and hands the set back through
// oa.qM, all before AuthFlow.L runs.
oa.l("2.0");
oa.c("https://api.twitter.com/oauth2/token");
da = oa.ee();
da.V("grant_type", "client_credentials");
oa.qM(da);
AuthFlow.L (oa, ab, true, 0);
}
// The stored access_token depends on oa.S(). When it equals "client_credentials", the value from
// oa.r() is passed through ApiHelpers.bp first; otherwise it is stored unchanged. secret_key is
// written from oa.W() in every branch.
if (oa.S().Equals("client_credentials")) ab.YN("access_token", ApiHelpers.bp(oa.r()));
else ab.YN("access_token", oa.r());
ab.YN("secret_key", oa.W());
// Called only after both values have been written, as the final step.
ab.dE();
}
};
/// <summary>
/// Reads the authenticated user's account settings through the base-class pipeline.
/// </summary>
internal class AccountSettingsCommand : TwitterConnectorBase, IApiMethod {
public void Execute(IRequestContext ab) {
// Must come first: Authenticate, TrySend and the paging helpers in the base class all read
// Context.
Context = ab;
RequestScope da = new RequestScope(Context.dY());
try {
this.FetchSettings(da);
} // try
catch (System.Exception ca) {
// Every failure is rewrapped as CommandException using the text from ApiHelpers.rp, including the
// TwitterException raised by ThrowHttpError.
throw new CommandException(ApiHelpers.rp(ca));
} // catch
finally {
// Runs on both the success path and the error path; da.W() is skipped only when da.l() holds.
if (!da.l()) da.W();
} // finally
} // Execute
/// <summary>
/// Authenticate must run before TrySend because it creates the Authorizer that TrySend
/// dereferences.
/// </summary>
private void FetchSettings(RequestScope da) {
this.Authenticate();
string ba = "https://api.twitter.com/1.1/account/settings.json";
// TrySend either returns true or throws, so the body from da.Q() is parsed under the /json root
// only after the request has completed.
if (this.TrySend(da, "GET", ba, new QueryParameters()))
FetchFirstPage(da.Q(), "/json");
}// FetchSettings
public string GetSchema() {
DescriptionBuilder sb = new DescriptionBuilder();
string sA;
sb.qd("<rsb:info desc='Shows general information about the currently authenticated user.'>");
sb.qd(TwitterConnectorBase.AuthInputs);
sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
// An empty prefix leaves the output names bare, e.g. ScreenName.
sb.qd(TwitterConnectorBase.BuildAccountSettingsOutputs(""));
sb.qd("</rsb:info>");
sA = sb.ToString();
return sA;
}
}; // AccountSettingsCommand
internal sealed class ProviderFactory : SessionFactoryBase {
/// <summary>
/// Each call returns a new TwitterSchemaProvider; no instance is cached or shared between calls.
/// </summary>
public override ISession CreateSession() { 
ISession session = new TwitterSchemaProvider();
return session;
}
}; // ProviderFactory
/// <summary>
/// Base for the command classes. It holds the per-instance context and OAuth client, the static
/// schema fragments, and the authenticate, send and parse helpers that derived Execute methods call
/// in that order.
/// </summary>
internal class TwitterConnectorBase {
/// <summary>
/// Null until a derived Execute assigns it, so the instance helpers below must not run before that
/// assignment.
/// </summary>
protected internal IRequestContext Context = null;
/// <summary>
/// Created by Authenticate. TrySend calls through it, so Authenticate must have run before any
/// request is sent.
/// </summary>
protected internal OAuthClient Authorizer = null;
public static string NamespaceDeclaration = "<ns prefix=twitter name=http://www.melmetro.com/ns?TwitterOps/v1/>"; 
protected internal static string NamespacePrefix = "twitter"; 
public static string UserInputs = "<input name='user' desc='The user name to authenticate with.' source='twitter_user'/>";
public static string PasswordInput = "<input name='password' style='password' desc='The password to authenticate with.' source='twitter_password' />";
/// <summary>
/// Input list for commands that go through Authenticate, which accepts either token and secret_key,
/// app-only authentication, or user and password.
/// </summary>
public static string AuthInputs = "<input name='user' desc='The user name to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_user'/>" +
"<input name='password' style='password' desc='The password to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_password' />" +
"<input name='use_app_only_authentication' desc='Boolean determining if you are using app only authentication or not.'  source='twitter_use_app_only_authentication'/>" +
"<input name='token' desc='The OAuth Access Token. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_token'/>" +
"<input name='secret_key' desc='The OAuth Access Token Secret. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_secretkey'/>" +
"<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>" +
"<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>";
protected internal static string AuthOutputs = "<output name='token' desc='The XAuth/OAuth Token.' />" +
"<output name='secret_key' desc='The XAuth/OAuth Secret Key.' />";
/// <summary>
/// Connection inputs that every command schema in this code appends after its own inputs and before
/// its outputs.
/// </summary>
protected internal static string ProxyAndFirewallInputs = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
"<input name='verbosity'      desc='An integer describing the level of logging detail to use.'/>";
/// <summary>
/// Each output builder prepends schema to every field name with no separator added. With "" the
/// names stay bare; with "dm_", for example, created_at becomes dm_created_at.
/// </summary>
protected internal static string BuildDirectMessageOutputs(string schema) {
string s;
s = "<output name='" + schema + "created_at' desc='The date the direct message was created.'/>" +
"<output name='" + schema + "id' desc='The id of the direct message.'/>" +
"<output name='" + schema + "text' desc='The text of the direct message.'/>";
return s;
}// BuildDirectMessageOutputs
/// <summary>
/// Same prefixing rule as BuildDirectMessageOutputs, so a caller that wants a separator must
/// include it in schema.
/// </summary>
protected internal static string BuildUserOutputs(string schema) {
string st;
st = "<output name='" + schema + "location' desc='The location of the user.'/>" +
"<output name='" + schema + "description' desc='The description of the user.'/>" +
"<output name='" + schema + "id' desc='The id of the user.'/>" +
"<output name='" + schema + "name' desc='The user name of the user.'/>" +
"<output name='" + schema + "screen_name' desc='The screen name of the user.'/>" +
"<output name='" + schema + "url' desc='A url to the user&apos;s website.'/>" +
"<output name='" + schema + "profile_url' desc='A url to the user page on twitter.'/>" +
"<output name='" + schema + "protected' desc='The protection (privacy) flag of the user.'/>" +
"<output name='" + schema + "contributors_enabled' desc='Whether or not the user has contributors enabled.'/>" +
"<output name='" + schema + "created_at' desc='When the users profile was created.'/>" +
"<output name='" + schema + "default_profile' desc='Boolean indicating if the user is using the default profile design/theme.'/>" +
"<output name='" + schema + "default_profile_image' desc='Boolean indicating if the user is using the default Twitter profile image.'/>" +
"<output name='" + schema + "favourites_count' desc='The number of favorites for the user.'/>" +
"<output name='" + schema + "follow_request_sent' desc='If the authenticated user is a protected user, indicates if this user has sent a follow request to the authenticated user.'/>" +
"<output name='" + schema + "followers_count' desc='The number of followers the user has.'/>" +
"<output name='" + schema + "following' desc='Boolean indicating if the authenticated user is following the user.'/>" +
"<output name='" + schema + "friends_count' desc='The number of friends the user has.'/>" +
"<output name='" + schema + "geo_enabled' desc='Boolean indicating if the user has enabled geotagging to be performed on their tweets.'/>" +
"<output name='" + schema + "is_translator' desc='Boolean indicating if the user contributes in translating Twitter in other languages.'/>" +
"<output name='" + schema + "lang' desc='Default language for the user.'/>" +
"<output name='" + schema + "listed_count' desc='The number of lists the user is a member of.'/>" +
"<output name='" + schema + "notifications' desc='Boolean indicating if the authenticated user is set to receive the users tweets as SMS notifications.'/>" +
"<output name='" + schema + "profile_background_color' desc='Background color for the users theme.'/>" +
"<output name='" + schema + "profile_background_image_url' desc='Http url for the users background image in their theme settings.'/>" +
"<output name='" + schema + "profile_background_image_url_https' desc='Https url for the users background image in their theme settings.'/>" +
"<output name='" + schema + "profile_background_tile' desc='Boolean indicating if the user has used the Tile Background checkbox in their theme settings.'/>" +
"<output name='" + schema + "profile_image_url' desc='Http url for the users profile image.'/>" +
"<output name='" + schema + "profile_image_url_https' desc='Https url for the users profile image.'/>" +
"<output name='" + schema + "profile_link_color' desc='Hexadecimal color code for the users links.'/>" +
"<output name='" + schema + "profile_sidebar_border_color' desc='The sidebar border color for the user.'/>" +
"<output name='" + schema + "profile_sidebar_fill_color' desc='The sidebar fill color for the user.'/>" +
"<output name='" + schema + "profile_text_color' desc='The hexadecimal color code for text in the users settings.'/>" +
"<output name='" + schema + "profile_use_background_image' desc='Boolean indicating if the user is using the background image.'/>" +
"<output name='" + schema + "show_all_inline_media' desc='Boolean indicating if the user has enabled viewing all inline media (pictures, videos, etc).'/>" +
"<output name='" + schema + "statuses_count' desc='The number of tweets the user has made.'/>" +
"<output name='" + schema + "time_zone desc='The time zone of the user.'/>" +
"<output name='" + schema + "utc_offset' desc='UTC offset for the user.'/>" +
"<output name='" + schema + "verified' desc='Boolean inicating if the user has a verified account.'/>";
return st;
}// BuildUserOutputs
protected internal static string BuildEntityOutputs(string schema) {
string s;
s = "<output name='" + schema + "user_mentions' desc='When include_entities is set to true, Tweet text can potentially mention users.'/>" +
"<output name='" + schema + "hashtags' desc='When include_entities is set to true, Tweet text can potentially mention hashtags.'/>" +
"<output name='" + schema + "urls' desc='When include_entities is set to true, Tweet text can potentially mention URLs.'/>";
return s;
}// BuildEntityOutputs
/// <summary>
/// Prefixing works as in the other builders, e.g. schema "x_" turns id into x_id.
/// </summary>
protected internal static string BuildStatusOutputs(string schema) {
string s;
s = "<output name='" + schema + "created_at' desc='The date the status message was created.'/>" +
"<output name='" + schema + "id' desc='The id of the status message.'/>" +
"<output name='" + schema + "text' desc='The text of the status message.'/>" +
"<output name='" + schema + "source' desc='The delivery source of the message (txt, web, etc).'/>" +
"<output name='" + schema + "favorited' desc='Boolean indicating if this Tweet has been favorited by the authenticated user.'/>" +
"<output name='" + schema + "retweet_count' desc='The number of times this Tweet has been retweeted.'/>" +
"<output name='" + schema + "retweeted' desc='Boolean indicating if this Tweet has been retweeted by the authenticated user.'/>" +
"<output name='" + schema + "truncated' desc='Boolean indicating whether the value of the text parameter was truncated, for example, as a result of a retweet exceeding the 140 character Tweet length. In general, this will be false for new tweets due to the fact that Twitter no longer truncates Tweets that are too long and instead rejects them.'/>" +
"<output name='" + schema + "filter_level' desc='Indicates the maximum value of the filter_level parameter which may be used and still stream this Tweet.'/>" +
"<output name='" + schema + "possibly_sensitive' desc='This field only surfaces when a tweet contains a link. The meaning of the field doesn&apos;t pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.'/>" +
"<output name='" + schema + "withheld_copyright' desc='When present and set to true, it indicates that this piece of content has been withheld due to a DMCA complaint.'/>" +
"<output name='" + schema + "withheld_scope' desc='When present, indicates whether the content being withheld is the status or a user.'/>" +
"<output name='" + schema + "withheld_in_countries' desc='A list of uppercase two-letter country codes this content is withheld from.'/>" +
"<output name='" + schema + "contributors' desc='An xml collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.'/>" +
"<output name='" + schema + "coordinates_longitude' desc='The longitude coordinate of this tweet.'/>" +
"<output name='" + schema + "coordinates_latitude' desc='The latitude coordinate of this tweet.'/>" +
"<output name='" + schema + "coordinate_type' desc='The type of coordinate if applicable.'/>" +
"<output name='" + schema + "current_user_retweet_id' desc='Details the Tweet ID of the authenticated users own retweet (if it exists) of this Tweet.'/>" +
"<output name='" + schema + "scopes' desc='A set of key-value pairs indicating the intended contextual delivery of the containing Tweet. Currently used by Twitters Promoted Products.'/>" +
"<output name='" + schema + "in_reply_to_screen_name' desc='Represents the screen name of the original author if this Tweet is in reply to another.'/>" +
"<output name='" + schema + "in_reply_to_status_id' desc='Represents the id of the original status if this Tweet is in reply to another.'/>" +
"<output name='" + schema + "in_reply_to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
"<output name='" + schema + "to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
"<output name='" + schema + "to_user_screen_name' desc='Represents the id of the original author if this Tweet is in reply to another.'/>";
return s;
}// BuildStatusOutputs
protected internal static string BuildPlaceOutputs(string schema) {
string s;
s = "<output name='" + schema + "name' desc='Name of this place.'/>" +
"<output name='" + schema + "country' desc='Country name.'/>" +
"<output name='" + schema + "country_code' desc='Country code'/>" +
"<output name='" + schema + "id' desc='Place id'/>" +
"<output name='" + schema + "full_name' desc='Full name of this place.'/>" +
"<output name='" + schema + "place_type' desc='The type of this place.'/>" +
"<output name='" + schema + "url' desc='A url for additional metadata for this place.'/>" +
"<output name='" + schema + "lat' desc='The latitude of the place.'/>" +
"<output name='" + schema + "long' desc='The longitude of the place.'/>" +
"<output name='" + schema + "attributes' desc='Contains an xml aggregate of variant information about the place.'/>" +
"<output name='" + schema + "bounding_box_coordinates' desc='A bounding box of coordinates which encloses this place.'/>" +
"<output name='" + schema + "bounding_box_type' desc='The type of bounding box used to enclose the coordinate.'/>";
return s;
}// BuildPlaceOutputs
protected internal static string BuildListOutputs(string schema) {
string s;
s = "<output name='" + schema + "id' desc='The id of the list.'/>" +
"<output name='" + schema + "name' desc='The name of the list.'/>" +
"<output name='" + schema + "full_name' desc='The full name of the list.'/>" +
"<output name='" + schema + "slug' desc='The slug of the list. A slug is a URI safe identifier assigned by Twitter for each list based on the name.'/>" +
"<output name='" + schema + "description' desc='The description of the lust.'/>" +
"<output name='" + schema + "subscriber_count' desc='The number of subscribers to the list.'/>" +
"<output name='" + schema + "member_count' desc='The number of members in the list.'/>" +
"<output name='" + schema + "created_at' desc='When the list was created.'/>" +
"<output name='" + schema + "following' desc='Boolean indicating if the authenticated user is following the list.'/>" +
"<output name='" + schema + "mode' desc='The mode of the list. Either public or private.'/>" +
"<output name='" + schema + "uri' desc='A uri to the list which can be appended to http://twitter.com to navigate to the list.'/>";
return s;
}// BuildListOutputs
/// <summary>
/// Unlike the other builders, these field names are mixed case, e.g. Time_Zone_Utc_Offset.
/// </summary>
protected internal static string BuildAccountSettingsOutputs(string schema) {
string s;
s = "<output name='" + schema + "ScreenName'                    desc='The screen name of the currently authenticated user.' />" +
"<output name='" + schema + "Always_Use_Https'              desc='A boolean indicating if the user has specified in their user settings to always use https urls.'/> " +
"<output name='" + schema + "Discoverable_By_Email'         desc='A boolean indicating if the user can be found by email. This is the let others find me by my email address checkbox.'/> " +
"<output name='" + schema + "Discoverable_By_Mobile'        desc='A boolean indicating if the user can be found by their mobile number.'/> " +
"<output name='" + schema + "Geo_Enabled'                   desc='A boolean indicating if the user has enabled adding locations to their tweets.'/> " +
"<output name='" + schema + "Language'                      desc='The default language code for the user. For example: en.'/> " +
"<output name='" + schema + "Protected'                     desc='A boolean indicating if the user has selected the Protect my Tweets setting.'/> " +
"<output name='" + schema + "Show_All_Inline_Media'         desc='A boolean indicating if the user has enabled all media to be displayed in tweets.'/> " +
"<output name='" + schema + "Sleep_Time_Enabled'            desc='A boolean indicating if the user has selected to turn off updates during certain hours if they have added a Mobile phone to their account.'/> " +
"<output name='" + schema + "Sleep_Time_Start_Time'         desc='The start time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
"<output name='" + schema + "Sleep_Time_End_Time'           desc='An ending time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
"<output name='" + schema + "Time_Zone_Name'                desc='The name of the timezone where the user is located in.'/> " +
"<output name='" + schema + "Time_Zone_TZInfo_Name'         desc='A more specific location in the timezone the user is located in.'/> " +
"<output name='" + schema + "Time_Zone_Utc_Offset'          desc='The utc offset in seconds from GMT.'/> " +
"<output name='" + schema + "Trend_Location'                desc='An xml aggregate of trending locations for the user.'/>"
;
return s;
}// BuildAccountSettingsOutputs
/// <summary>
/// Returns the literal text "null" when the path is absent or reading it throws. A value wrapped in
/// double quotes goes to StringHelper.W with bounds 1 and Length - 1, the positions just inside the
/// quotes; for "abc" with its quotes, the length is 5 and the bounds are 1 and 4. Any other value,
/// such as a bare number, is returned as read.
/// </summary>
protected internal string ReadJsonString(string path, JsonPathReader s){
string d = "null";
if (s.A(path)) {
try {
s.O(path);
string tmps = s.j();
if (tmps.StartsWith("\"") && tmps.EndsWith("\""))
d = StringHelper.W(tmps, 1, tmps.Length - 1);
else
return tmps;
}catch{ }
}
return d; 
}//ReadJsonString
/// <summary>
/// Parses du.K() with JsonParser, discards the first j.r() result and converts the second with
/// ApiHelpers.bM. Any exception leaves 0, which ThrowHttpError checks as the case where no status
/// was found.
/// </summary>
protected internal int GetHttpStatusCode(RequestScope du) {
string cc = du.K();
int ret = 0;
try{
JsonParser j = new JsonParser(cc);
j.r();
ret = ApiHelpers.bM(j.r());
}catch{}
return ret;
}//GetHttpStatusCode
/// <summary>
/// Loads the body m into a configured JsonPathReader and reads the message of the errors entry at
/// [1]. When that path is missing, the "null" sentinel from ReadJsonString comes back unchanged.
/// </summary>
protected internal string ReadTwitterErrorMessage(string m) {
JsonPathReader s = new JsonPathReader();
s.X();
s.i(true);
s.M(m);
String em = ReadJsonString("/json/errors/[1]/message", s);
return em;
}// ReadTwitterErrorMessage
/// <summary>
/// Never returns normally. twitter:http_exception carrying body is thrown only when the status is
/// 0, no error message was extracted and ApiHelpers.bK does not flag body. Otherwise
/// twitter:http_status is thrown: status 401 with message X gives "status code: 401 - error
/// message: X", and with nothing found it gives "status code: 0".
/// </summary>
protected internal void ThrowHttpError(RequestScope du, String body){
String em = "";
if(du.Q() != null){
String msg = ReadTwitterErrorMessage(du.Q());
// The "null" sentinel means no message was found, so em stays empty.
if(!msg.Equals("null"))
em = " - error message: " + msg;
}
int sc = GetHttpStatusCode(du);
if(sc == 0 && em.Equals("") && !ApiHelpers.bK(body))
throw new TwitterException("twitter:http_exception", body);
else
throw new TwitterException("twitter:http_status", "status code: " + sc + em);
}//ThrowHttpError

/// <summary>
/// Treats a value as present when ApiHelpers.bK does not flag it. AuthFlow.j is skipped in two
/// cases: app-only authentication with no token, or, without app-only, when both token and
/// secret_key are present. In every other case, such as app-only with a token set, user and
/// password are both required.
/// </summary>
protected internal void Authenticate() {
        String token = Context.dH("token");
        String sKey = Context.dH("secret_key");
        String user = Context.dH("user");
        String password = Context.dH("password");
        // The flag is only parsed when a value is present; an absent value leaves it false.
        bool useOnlyAppAuth = false; 
        if(!ApiHelpers.bK(Context.dH("use_app_only_authentication")))
            useOnlyAppAuth = ApiHelpers.G(Context.dH("use_app_only_authentication"), false);
        Authorizer = new OAuthClient(Context);
        if(!(( !ApiHelpers.bK(token) && !ApiHelpers.bK(sKey) || useOnlyAppAuth ) &&
                ( ApiHelpers.bK(token) || !useOnlyAppAuth) )){
            if( ApiHelpers.bK(user) || ApiHelpers.bK(password)){
                throw ErrorHelper.F("Core", "Either user/password or oauth access token/secret must be specified.", new object[0]);
            }
            AuthFlow.j(Authorizer, Context, true);
        }else{
            Authorizer = new OAuthClient(Context);
        }
}//Authenticate

/// <summary>
/// Throws a Core error when ApiHelpers.bK flags the value; the attribute name is passed as the
/// argument for the {0} placeholder in the error text.
/// </summary>
protected internal void RequireAttribute(String pn) {
if(ApiHelpers.bK(Context.dH(pn)))
throw ErrorHelper.F("Core", "The '{0}' attribute must be specified.", new object[] { pn });
}// RequireAttribute
/// <summary>
/// Any exception from Authorizer.H goes to ThrowHttpError, which always throws, so callers only
/// ever see true. Callers then read the response body from du.Q().
/// </summary>
protected internal bool TrySend(RequestScope du, String method, String url, QueryParameters parameters) {
bool done = false;
try {
Authorizer.H(du,method,url,parameters,Context);
done = true;
}catch(Exception ex){
this.ThrowHttpError(du, ApiHelpers.rp(ex));
}
return done;
}// TrySend
/// <summary>
/// Entry point for a single page: it passes a null pager, so agg is null downstream.
/// </summary>
protected internal void FetchFirstPage (String resp, String xp) {
FetchPageWithCursor(resp, xp, null);
}// FetchFirstPage
/// <summary>
/// Maps the /json/next_cursor path to the name nextpage and passes that map to FetchAggregatedPages
/// as the paging map.
/// </summary>
protected internal void FetchPageWithCursor (String resp, String xp, IPageable agg) {
QueryParameters map = new QueryParameters();
map.V("/json/next_cursor", "nextpage");
FetchAggregatedPages(resp, xp, agg, map);
}// FetchPageWithCursor
/// <summary>
/// Works through the index values below Context.dL("aggregatexpaths"). At each index it prefixes
/// the xpath with xp and pairs it with the aggregatenames entry at the same index, so "/json" plus
/// "/ids" becomes the key "/json/ids".
/// </summary>
protected internal void FetchAggregatedPages (String resp, String xp, IPageable agg, QueryParameters map) {
AggregateRequest jp = new AggregateRequest(Context);
QueryParameters aggMap = new QueryParameters();
for(int x=0; x < Context.dL("aggregatexpaths"); x++){
aggMap.V(xp + Context.YC("aggregatexpaths", x), Context.YC("aggregatenames", x));
}
jp.e(aggMap);
// aggregateformat is forwarded to jp.M only when ApiHelpers.bK does not flag it.
if(!ApiHelpers.bK(Context.dH("aggregateformat")))
jp.M(Context.dH("aggregateformat"));
jp.r(AggregateRequest.o);
jp.U(agg);
// All configuration calls come before this one, which receives the body, the paging map, the root
// path and true.
jp.H(resp, map , xp , true);
}// FetchAggregatedPages

		/// <summary>
		/// Encodes s as UTF-8, then writes each byte as itself if it is a letter, digit, '-', '_',
		/// '.' or '~', and otherwise as '%' followed by two uppercase hex digits. For example, "a
		/// b" becomes a%20b and "é" (bytes C3 A9) becomes %C3%A9. Bytes of 128 and above map to
		/// characters outside the allowed set, so they are always escaped.
		/// </summary>
		public static String PercentEncode(String s){
			byte[] bt = null;
            bt = Encoding.UTF8.GetBytes(s);
            DescriptionBuilder out1 = new DescriptionBuilder();
            for (int i = 0; i < bt.Length; i++) {
                byte c = bt[i];
                char cc = (char)c;
                if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~".IndexOf((char) c) >= 0){
                    out1.qd(cc);
                }else{
                    out1.qd("%"
                            + ((int)c).ToString("X2"));
                }
            }
            return out1.ToString();
		}//PercentEncode
}; // TwitterConnectorBase
/// <summary>
/// Follows the same Execute shape as AccountSettingsCommand: store Context, run the operation,
/// rewrap failures as CommandException and finish the scope in finally.
/// </summary>
internal class DestroyDirectMessageCommand : TwitterConnectorBase, IApiMethod {
public void Execute(IRequestContext ab) {
Context = ab;
RequestScope da = new RequestScope(Context.dY());
try {
this.DestroyMessage(da);
} // try
catch (System.Exception ca) {
throw new CommandException(ApiHelpers.rp(ca));
} // catch
finally {
if (!da.l()) da.W();
} // finally
} // Execute
private void DestroyMessage(RequestScope da) {
// Runs before Authenticate, so a missing id fails before any authentication work is done.
this.RequireAttribute("id");
this.Authenticate();
// The id is trimmed before ApiHelpers.bE, so " 123 " arrives there as "123".
string a = ApiHelpers.bE(Context.dH("id").Trim());
string url = "https://api.twitter.com/1.1/direct_messages/destroy.json";
QueryParameters p = new QueryParameters();
p.V("id", a);
// The id travels as a POST parameter, not in the URL, and the response is parsed under /json like
// the other commands.
if (this.TrySend(da, "POST", url, p))
FetchFirstPage(da.Q(), "/json");
}// DestroyMessage
public string GetSchema() {
DescriptionBuilder sb = new DescriptionBuilder();
string sA;
sb.qd("<rsb:info desc='Destroys the direct message matching the specified id.'>");
sb.qd(TwitterConnectorBase.AuthInputs);
sb.qd("<input name='id' desc='The id of the direct message to destroy.' required='true' />");
sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
sb.qd(TwitterConnectorBase.BuildDirectMessageOutputs(""));
sb.qd("</rsb:info>");
sA = sb.ToString();
return sA;
}
}; // DestroyDirectMessageCommand
/// <summary>
/// Adds two pseudo columns whose values come from id comparisons in a filter tree: QBMaxId from a
/// &lt; or &lt;= comparison and QBMinId from a &gt; or &gt;= comparison.
/// </summary>
internal class IdRangeFilter : PseudoColumnProvider {
/// <summary>
/// The base columns come first; the max and min id names are appended after them.
/// </summary>
public override ItemList<string> GetColumnNames() {
ItemList<string> a = base.GetColumnNames();
a.Add(MaxIdColumn);
a.Add(MinIdColumn);
return a;
}
/// <summary>
/// Falls back to the base resolver whenever the id-range result is null or empty. That covers every
/// other column name and any id column with no matching comparison.
/// </summary>
public override string ResolveValue(string a, FilterContext w) {
string s = ResolveIdRange(a, w);
if(s == null || s.Length == 0)
s = base.ResolveValue(a, w);
return s;
}
/// <summary>
/// Each pseudo column gets its own builder. The tree is walked only when every link of the
/// g.w.P().bai chain is non-null, and any exception during the walk is swallowed, so the method
/// returns "" and the base resolver takes over.
/// </summary>
private string ResolveIdRange(string c, FilterContext g) {
try {
if(StringHelper.A(c, MaxIdColumn)){
DescriptionBuilder sb = new DescriptionBuilder();
if(g.w != null && g.w.P() != null && g.w.P().bai != null)
AppendUpperBound(g.w.P().bai, sb, g.j);
return sb.ToString();
}else if(StringHelper.A(c, MinIdColumn)){
DescriptionBuilder sb = new DescriptionBuilder();
if(g.w != null && g.w.P() != null && g.w.P().bai != null)
AppendLowerBound(g.w.P().bai, sb, g.j);
return sb.ToString();
}
}catch(Exception){
}// catch Exception.
return "";
}// ResolveIdRange
/// <summary>
/// Depth-first walk that visits K before M and rechecks the guard on sb.h() at every node. Both
/// children of a logical node are searched whatever its operator. A node that is not a
/// LogicalFilterNode is cast to ComparisonNode, so any other node type throws and ResolveIdRange
/// absorbs the exception.
/// </summary>
private static void AppendLowerBound(FilterNode node, DescriptionBuilder sb, ItemList<ColumnValue> p) {
if(sb.h() == 0) {
if(node is LogicalFilterNode){
LogicalFilterNode j = (LogicalFilterNode) node;
AppendLowerBound(j.K, sb, p);
AppendLowerBound(j.M, sb, p);
}else {
ComparisonNode ne = (ComparisonNode) node;
// Only comparisons whose column name ne.Y.i matches "id" under CertificateTextHelper.NP contribute
// a value.
if(CertificateTextHelper.NP(ne.Y.i, "id")){
if(ne.k.Equals(">") || ne.k.Equals(">=")){
ConditionValue ot = ne.w;
// When ne.w.y() holds and a value list p exists, the entry found in p by ne.w.i replaces the
// value, provided its k is non-null. The replacement is a literal built from that k's text, e.g. a
// k of 500 gives "500". Otherwise the comparison's own value is written.
if (ne.w.y() && p != null) {
ColumnValue nc = ValueLookup.B(p, ne.w.i);
if (nc != null && nc.k != null) {
ValueKind q = ValueKind.Literal;
ot = new ConditionValue("" + nc.k, q);
}// if
}// if
sb.qd(ot.i);
}// if
}// if
}// if
}//if
}// AppendLowerBound
/// <summary>
/// Mirrors AppendLowerBound and differs only in the operators it accepts: &lt; and &lt;=.
/// </summary>
private static void AppendUpperBound(FilterNode node, DescriptionBuilder sb, ItemList<ColumnValue> p) {
if(sb.h() == 0) {
if(node is LogicalFilterNode){
LogicalFilterNode j = (LogicalFilterNode) node;
AppendUpperBound(j.K, sb, p);
AppendUpperBound(j.M, sb, p);
}else {
ComparisonNode ne = (ComparisonNode) node;
if(CertificateTextHelper.NP(ne.Y.i, "id")){
if(ne.k.Equals("<") || ne.k.Equals("<=")){
ConditionValue ot = ne.w;
if (ne.w.y() && p != null) {
ColumnValue nc = ValueLookup.B(p, ne.w.i);
if (nc != null && nc.k != null) {
ValueKind q = ValueKind.Literal;
ot = new ConditionValue("" + nc.k, q);
}// if
}// if
sb.qd(ot.i);
}// if
}// if
}// if
}//if
}// AppendUpperBound
/// <summary>
/// ResolveIdRange checks the requested column against these names with StringHelper.A, and
/// GetColumnNames adds both.
/// </summary>
private static string MaxIdColumn = "QBMaxId";
private static string MinIdColumn = "QBMinId";
}; // IdRangeFilter
} // App.Drivers
