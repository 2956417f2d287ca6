/*
 * Holds what the Twitter operation classes share: static markup fragments describing their inputs
 * and outputs, and instance helpers called in a fixed order. An operation first stores its inputs
 * in item, then Authenticate builds the Jfd client from them, SendRequest passes a request through
 * that client, and ProcessResponse hands the response text to ParseJson, which applies the
 * aggregate settings read from item. GetAccountId can run AdAccountsExecute as a nested operation
 * to find an account id. item and client are the only instance state and both start null, so the
 * helpers fail unless that order is kept.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace SelneVio.Twitter {
  internal class TwitterExecuteBase {
    /// <summary>
    /// Markup declaring the namespace that goes with Prefix below; both use the name twitter.
    /// </summary>
    public static string NamespaceInfo = "<ns prefix=twitter name=http://www.ns.example/ns?TwitterOps/v1/>";
    protected internal static String Prefix = "twitter";
    /// <summary>
    /// Standalone user and password input fragments; AuthInputs repeats both with longer
    /// descriptions and adds the token and app-only inputs.
    /// </summary>
    public static String UserInput = "<input name='user' desc='The user name to authenticate with.' source='twitter_user'/>";
    public static String PasswordInput = "<input name='password' style='password' desc='The password to authenticate with.' source='twitter_password' />";
    /// <summary>
    /// Input markup for the credentials Authenticate reads (user, password, token, secret_key and
    /// the use_app_only_authentication flag), plus oauth_client_id and oauth_client_secret, which
    /// Authenticate does not read by name.
    /// </summary>
    public static String AuthInputs = "<input name='user' desc='The user name to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_user'/><input name='password' style='password' desc='The password to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_password' /><input name='use_app_only_authentication' desc='Boolean determining if you are using app only authentication or not.'  source='twitter_use_app_only_authentication'/><input name='token' desc='The OAuth Access Token. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_token'/><input name='secret_key' desc='The OAuth Access Token Secret. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_secretkey'/><input name='oauth_client_id' desc='The consumer key for your twitter app.'/><input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>";
    /// <summary>
    /// Output markup naming token and secret_key, the same names Authenticate accepts as inputs.
    /// </summary>
    protected internal static String TokenOutputs = "<output name='token' desc='The XAuth/OAuth Token.' /><output name='secret_key' desc='The XAuth/OAuth Secret Key.' />";
    /// <summary>
    /// Connection inputs appended to an operation's info markup, as SettingsExecute does after
    /// AuthInputs; timeout defaults to 60 here.
    /// </summary>
    protected internal static String ConnectionInputs = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
                                              "<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />" +
                                              "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                                              "<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />" +
                                              "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />" +
                                              "<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />" +
                                              "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
                                              "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                                              "<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
                                              "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
                                              "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
                                              "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
                                              "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
                                              "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
                                              "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                                              "<input name=internalconfig#     desc='Sets an internal configuration setting.'/>" +
                                              "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>" +
                                              "<input name='verbosity'      desc='An integer describing the level of logging detail to use.'/>";

    /// <summary>
    /// Inputs of the current call, set by the subclass's Ou before any helper runs and read by
    /// Authenticate, RequireAttribute, ParseJson and GetAccountId.
    /// </summary>
    protected internal JJE item = null;
    /// <summary>
    /// Client built by Authenticate; SendRequest dereferences it, so calling SendRequest before
    /// Authenticate fails with a null reference.
    /// </summary>
    protected internal Jfd client = null;
    /// <summary>
    /// Each output helper puts b in front of every output name so one list can be reused under
    /// different prefixes: DirectMessageOutputs("dm_") yields dm_created_at, dm_id and dm_text, and
    /// an empty b leaves the names unchanged.
    /// </summary>
    protected internal static string DirectMessageOutputs(string b) {
      return @"<output name='" + b + @"created_at' desc='The date the direct message was created.'/>" +
                @"<output name='" + b + @"id' desc='The id of the direct message.'/>" +
                @"<output name='" + b + @"text' desc='The text of the direct message.'/>";
    }
    /// <summary>
    /// Prefixes every user output name with b; for b equal to "user_", the first three become
    /// user_location, user_description and user_id.
    /// </summary>
    protected internal static string UserOutputs(string b) {
      return @"<output name='" + b + @"location' desc='The location of the user.'/>" +
                @"<output name='" + b + @"description' desc='The description of the user.'/>" +
                @"<output name='" + b + @"id' desc='The id of the user.'/>" +
                @"<output name='" + b + @"name' desc='The user name of the user.'/>" +
                @"<output name='" + b + @"screen_name' desc='The screen name of the user.'/>" +
                @"<output name='" + b + @"url' desc='A url to the user&apos;s website.'/>" +
                @"<output name='" + b + @"profile_url' desc='A url to the user page on twitter.'/>" +
                @"<output name='" + b + @"protected' desc='The protection (privacy) flag of the user.'/>" +
                @"<output name='" + b + @"contributors_enabled' desc='Whether or not the user has contributors enabled.'/>" +
                @"<output name='" + b + @"created_at' desc='When the users profile was created.'/>" +
                @"<output name='" + b + @"default_profile' desc='Boolean indicating if the user is using the default profile design/theme.'/>" +
                @"<output name='" + b + @"default_profile_image' desc='Boolean indicating if the user is using the default Twitter profile image.'/>" +
                @"<output name='" + b + @"favourites_count' desc='The number of favorites for the user.'/>" +
                @"<output name='" + b + @"follow_request_sent' desc='If the authenticated user is a protected user, indicates if this user has sent a follow request to the authenticated user.'/>" +
                @"<output name='" + b + @"followers_count' desc='The number of followers the user has.'/>" +
                @"<output name='" + b + @"following' desc='Boolean indicating if the authenticated user is following the user.'/>" +
                @"<output name='" + b + @"friends_count' desc='The number of friends the user has.'/>" +
                @"<output name='" + b + @"geo_enabled' desc='Boolean indicating if the user has enabled geotagging to be performed on their tweets.'/>" +
                @"<output name='" + b + @"is_translator' desc='Boolean indicating if the user contributes in translating Twitter in other languages.'/>" +
                @"<output name='" + b + @"lang' desc='Default language for the user.'/>" +
                @"<output name='" + b + @"listed_count' desc='The number of lists the user is a member of.'/>" +
                @"<output name='" + b + @"notifications' desc='Boolean indicating if the authenticated user is set to receive the users tweets as SMS notifications.'/>" +
                @"<output name='" + b + @"profile_background_color' desc='Background color for the users theme.'/>" +
                @"<output name='" + b + @"profile_background_image_url' desc='Http url for the users background image in their theme settings.'/>" +
                @"<output name='" + b + @"profile_background_image_url_https' desc='Https url for the users background image in their theme settings.'/>" +
                @"<output name='" + b + @"profile_background_tile' desc='Boolean indicating if the user has used the Tile Background checkbox in their theme settings.'/>" +
                @"<output name='" + b + @"profile_image_url' desc='Http url for the users profile image.'/>" +
                @"<output name='" + b + @"profile_image_url_https' desc='Https url for the users profile image.'/>" +
                @"<output name='" + b + @"profile_link_color' desc='Hexadecimal color code for the users links.'/>" +
                @"<output name='" + b + @"profile_sidebar_border_color' desc='The sidebar border color for the user.'/>" +
                @"<output name='" + b + @"profile_sidebar_fill_color' desc='The sidebar fill color for the user.'/>" +
                @"<output name='" + b + @"profile_text_color' desc='The hexadecimal color code for text in the users settings.'/>" +
                @"<output name='" + b + @"profile_use_background_image' desc='Boolean indicating if the user is using the background image.'/>" +
                @"<output name='" + b + @"show_all_inline_media' desc='Boolean indicating if the user has enabled viewing all inline media (pictures, videos, etc).'/>" +
                @"<output name='" + b + @"statuses_count' desc='The number of tweets the user has made.'/>" +
                @"<output name='" + b + @"time_zone' desc='The time zone of the user.'/>" +
                @"<output name='" + b + @"utc_offset' desc='UTC offset for the user.'/>" +
                @"<output name='" + b + @"verified' desc='Boolean inicating if the user has a verified account.'/>";
    }
    /// <summary>
    /// Entity output names (user_mentions, hashtags, urls) with b in front, built the same way as
    /// the other output helpers.
    /// </summary>
    protected internal static string EntityOutputs(string b) {
      return @"<output name='" + b + @"user_mentions' desc='When include_entities is set to true, Tweet text can potentially mention users.'/>" +
                @"<output name='" + b + @"hashtags' desc='When include_entities is set to true, Tweet text can potentially mention hashtags.'/>" +
                @"<output name='" + b + @"urls' desc='When include_entities is set to true, Tweet text can potentially mention URLs.'/>";
    }
    /// <summary>
    /// Status output names with b in front; StatusOutputs("") gives created_at, id, text and so on,
    /// while StatusOutputs("status_") gives status_created_at, status_id and so on.
    /// </summary>
    protected internal static string StatusOutputs(string b) {
      return @"<output name='" + b + @"created_at' desc='The date the status message was created.'/>" +
                @"<output name='" + b + @"id' desc='The id of the status message.'/>" +
                @"<output name='" + b + @"text' desc='The text of the status message.'/>" +
                @"<output name='" + b + @"source' desc='The delivery source of the message (txt, web, etc).'/>" +
                @"<output name='" + b + @"favorited' desc='Boolean indicating if this Tweet has been favorited by the authenticated user.'/>" +
                @"<output name='" + b + @"retweet_count' desc='The number of times this Tweet has been retweeted.'/>" +
                @"<output name='" + b + @"retweeted' desc='Boolean indicating if this Tweet has been retweeted by the authenticated user.'/>" +
                @"<output name='" + b + @"truncated' desc='Boolean indicating whether the value of the text parameter was truncated, for example, as a result of a retweet exceeding the 140 character Tweet length. In general, this will be false for new tweets due to the fact that Twitter no longer truncates Tweets that are too long and instead rejects them.'/>" +
                @"<output name='" + b + @"filter_level' desc='Indicates the maximum value of the filter_level parameter which may be used and still stream this Tweet.'/>" +
                @"<output name='" + b + @"possibly_sensitive' desc='This field only surfaces when a tweet contains a link. The meaning of the field doesn&apos;t pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.'/>" +
                @"<output name='" + b + @"withheld_copyright' desc='When present and set to true, it indicates that this piece of content has been withheld due to a DMCA complaint.'/>" +
                @"<output name='" + b + @"withheld_scope' desc='When present, indicates whether the content being withheld is the status or a user.'/>" +
                @"<output name='" + b + @"withheld_in_countries' desc='A list of uppercase two-letter country codes this content is withheld from.'/>" +
                @"<output name='" + b + @"contributors' desc='An xml collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.'/>" +
                @"<output name='" + b + @"coordinates_longitude' desc='The longitude coordinate of this tweet.'/>" +
                @"<output name='" + b + @"coordinates_latitude' desc='The latitude coordinate of this tweet.'/>" +
                @"<output name='" + b + @"coordinate_type' desc='The type of coordinate if applicable.'/>" +
                @"<output name='" + b + @"current_user_retweet_id' desc='Details the Tweet ID of the authenticated users own retweet (if it exists) of this Tweet.'/>" +
                @"<output name='" + b + @"scopes' desc='A set of key-value pairs indicating the intended contextual delivery of the containing Tweet. Currently used by Twitters Promoted Products.'/>" +
                @"<output name='" + b + @"in_reply_to_screen_name' desc='Represents the screen name of the original author if this Tweet is in reply to another.'/>" +
                @"<output name='" + b + @"in_reply_to_status_id' desc='Represents the id of the original status if this Tweet is in reply to another.'/>" +
                @"<output name='" + b + @"in_reply_to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
                @"<output name='" + b + @"to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
                @"<output name='" + b + @"to_user_screen_name' desc='Represents the id of the original author if this Tweet is in reply to another.'/>";
    }
    /// <summary>
    /// Place output names with b in front; with b set to "place_", the coordinates appear as
    /// place_lat and place_long.
    /// </summary>
    protected internal static string PlaceOutputs(string b) {
      return @"<output name='" + b + @"name' desc='Name of this place.'/>" +
                @"<output name='" + b + @"country' desc='Country name.'/>" +
                @"<output name='" + b + @"country_code' desc='Country code'/>" +
                @"<output name='" + b + @"id' desc='Place id'/>" +
                @"<output name='" + b + @"full_name' desc='Full name of this place.'/>" +
                @"<output name='" + b + @"place_type' desc='The type of this place.'/>" +
                @"<output name='" + b + @"url' desc='A url for additional metadata for this place.'/>" +
                @"<output name='" + b + @"lat' desc='The latitude of the place.'/>" +
                @"<output name='" + b + @"long' desc='The longitude of the place.'/>" +
                @"<output name='" + b + @"attributes' desc='Contains an xml aggregate of variant information about the place.'/>" +
                @"<output name='" + b + @"bounding_box_coordinates' desc='A bounding box of coordinates which encloses this place.'/>" +
                @"<output name='" + b + @"bounding_box_type' desc='The type of bounding box used to enclose the coordinate.'/>";
    }
    /// <summary>
    /// List output names with b in front, from id through uri.
    /// </summary>
    protected internal static string ListOutputs(string b) {
      return  @"<output name='" + b + @"id' desc='The id of the list.'/>" +
                @"<output name='" + b + @"name' desc='The name of the list.'/>" +
                @"<output name='" + b + @"full_name' desc='The full name of the list.'/>" +
                @"<output name='" + b + @"slug' desc='The slug of the list. A slug is a URI safe identifier assigned by Twitter for each list based on the name.'/>" +
                @"<output name='" + b + @"description' desc='The description of the lust.'/>" +
                @"<output name='" + b + @"subscriber_count' desc='The number of subscribers to the list.'/>" +
                @"<output name='" + b + @"member_count' desc='The number of members in the list.'/>" +
                @"<output name='" + b + @"created_at' desc='When the list was created.'/>" +
                @"<output name='" + b + @"following' desc='Boolean indicating if the authenticated user is following the list.'/>" +
                @"<output name='" + b + @"mode' desc='The mode of the list. Either public or private.'/>" +
                @"<output name='" + b + @"uri' desc='A uri to the list which can be appended to http://twitter.com to navigate to the list.'/>";
    }
    /// <summary>
    /// Account settings output names, capitalized unlike the other helpers, with b in front;
    /// SettingsExecute passes an empty b, so the names appear as ScreenName, Always_Use_Https and
    /// so on.
    /// </summary>
    protected internal static string AccountSettingsOutputs(string b) {
      return  @"<output name='" + b + @"ScreenName'                    desc='The screen name of the currently authenticated user.' />" +
                  @"<output name='" + b + @"Always_Use_Https'              desc='A boolean indicating if the user has specified in their user settings to always use https urls.'/> " +
                  @"<output name='" + b + @"Discoverable_By_Email'         desc='A boolean indicating if the user can be found by email. This is the let others find me by my email address checkbox.'/> " +
                  @"<output name='" + b + @"Discoverable_By_Mobile'        desc='A boolean indicating if the user can be found by their mobile number.'/> " +
                  @"<output name='" + b + @"Geo_Enabled'                   desc='A boolean indicating if the user has enabled adding locations to their tweets.'/> " +
                  @"<output name='" + b + @"Language'                      desc='The default language code for the user. For example: en.'/> " +
                  @"<output name='" + b + @"Protected'                     desc='A boolean indicating if the user has selected the Protect my Tweets setting.'/> " +
                  @"<output name='" + b + @"Show_All_Inline_Media'         desc='A boolean indicating if the user has enabled all media to be displayed in tweets.'/> " +
                  @"<output name='" + b + @"Sleep_Time_Enabled'            desc='A boolean indicating if the user has selected to turn off updates during certain hours if they have added a Mobile phone to their account.'/> " +
                  @"<output name='" + b + @"Sleep_Time_Start_Time'         desc='The start time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
                  @"<output name='" + b + @"Sleep_Time_End_Time'           desc='An ending time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
                  @"<output name='" + b + @"Time_Zone_Name'                desc='The name of the timezone where the user is located in.'/> " +
                  @"<output name='" + b + @"Time_Zone_TZInfo_Name'         desc='A more specific location in the timezone the user is located in.'/> " +
                  @"<output name='" + b + @"Time_Zone_Utc_Offset'          desc='The utc offset in seconds from GMT.'/> " +
                  @"<output name='" + b + @"Trend_Location'                desc='An xml aggregate of trending locations for the user.'/>";
    }

    /// <summary>
    /// Returns the value at key b in r as text, with three outcomes: the string "null" when r.X(b)
    /// is false or any step throws, the raw text from r.P() when it is not wrapped in double
    /// quotes, and otherwise the result of Jix.V on the quoted text.
    /// </summary>
    protected internal string ReadJsonValue(String b, Rm r) {
      // The default is the four-character text "null", not a null reference; a null from r.P()
      // also ends here, because v.StartsWith then throws and the catch restores this value.
      String returnValue = "null";
      if (r.X(b)) {
        try {
          r.k(b);
          string v = r.P();
          // Both ends must be a double quote. For the 5-character text "abc" with its quotes, V
          // receives 1 and 4, the positions just inside the quotes; a value such as 42 or true
          // skips this branch and is returned at once.
          if (v.StartsWith("\"") && v.EndsWith("\"")) {
            returnValue = Jix.V(v, 1, v.Length - 1);
          } else {
            return v;
          }
        } catch (Exception) {
          returnValue = "null";
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Chooses how client is authenticated from item's token, secret_key, user, password and
    /// use_app_only_authentication inputs, and throws when the user/password route is taken without
    /// both of those values.
    /// </summary>
    protected internal void Authenticate() {
      // All four credentials are read up front; the branch below decides which of them are used.
      string token = this.item.AH("token");
      string secret_key = this.item.AH("secret_key");
      string user = this.item.AH("user");
      string password = this.item.AH("password");
      bool use_app_only_authentication = false;
      // The flag is parsed with vR.Tf and a default of false only when vR.hT returns false for the
      // raw value; otherwise it stays false.
      if(!vR.hT(this.item.AH("use_app_only_authentication"))) {
        use_app_only_authentication = vR.Tf(this.item.AH("use_app_only_authentication"), false);
      }
      // A client is created from item before the branch, so the user/password route below passes
      // an existing Jfd to Jvm.k.
      client = new Jfd(this.item);

      // Reduced, the else branch runs when vR.hT is false for both token and secret_key and the
      // app-only flag is off, or when the flag is on and vR.hT is false for token. Any other mix,
      // such as the flag on with vR.hT true for token, falls into the user/password branch.
      if (!(((!vR.hT(token) && !vR.hT(secret_key)) || use_app_only_authentication) && ((!vR.hT(token) || !use_app_only_authentication)))) {
        // This route needs both user and password; vR.hT true for either stops the call with a
        // Core error before Jvm.k runs.
        if (vR.hT(user) || vR.hT(password))
          throw Jfa.d("Core", "Either user/password or oauth access token/secret must be specified.");
        Jvm.k(client, this.item, true);
      } else {
        // The token and app-only routes replace client with a new Jfd built from item.
        client = new Jfd(this.item);
      }
    }

    /// <summary>
    /// Throws a Core error naming attr, for example "The 'status' attribute must be specified.",
    /// when vR.hT is true for that input; otherwise it returns without changing anything.
    /// </summary>
    protected internal void RequireAttribute(String attr) {
      if (vR.hT(this.item.AH(attr)))
        throw Jfa.d("Core", "The '{0}' attribute must be specified.", attr);
    }

    /// <summary>
    /// Forwards to client.t along with item, so Authenticate must have run first to set client; the
    /// subclasses then pass rc.r() to ProcessResponse.
    /// </summary>
    protected internal void SendRequest(RC stream, String method, String url, JPR args) {
      client.t(stream, method, url, args, this.item);
    }

    /// <summary>
    /// Overload for operations without a callback, such as AdAccountsExecute and SettingsExecute;
    /// it passes null as the callback.
    /// </summary>
    protected internal void ProcessResponse(String json, string nodenamexpaths) {
      ProcessResponse(json, nodenamexpaths, null);
    }

    /// <summary>
    /// Pairs "/json/next_cursor" with "nextpage" and gives the pair to ParseJson as its
    /// nextpagepaths, so every response parsed through here uses the same cursor path.
    /// </summary>
    protected internal void ProcessResponse(String json, string nodenamexpaths, Rd callback) {
      JPR xpaths = new JPR();
      xpaths.y("/json/next_cursor", "nextpage");
      ParseJson(json, nodenamexpaths, callback, xpaths);
    }
    /// <summary>
    /// Builds an Rf from item, adds aggregate paths rooted at nodenamexpaths, applies the optional
    /// aggregate format, passes Rf.G to jf.f and the callback to jf.h, then hands the json text to
    /// jf.J with the next-page paths and the root.
    /// </summary>
    protected internal void ParseJson(String json, string nodenamexpaths, Rd callback, JPR nextpagepaths) {
      Rf jf = new Rf(this.item);
      JPR af = new JPR();
      // Each aggregatexpaths entry is joined to the root and paired with the aggregatenames entry
      // at the same index, so root "/json/data" and entry "/name" become "/json/data/name". With
      // zero entries the loop adds nothing and af stays empty.
      for (int i = 0; i < this.item.Ax("aggregatexpaths"); i++) {
        af.y(nodenamexpaths + this.item.Kq("aggregatexpaths", i), this.item.Kq("aggregatenames", i));
      }
      jf.L(af);
      // aggregateformat is passed to jf.M only when vR.hT is false for it; otherwise jf.M is not
      // called.
      if (!vR.hT(this.item.AH("aggregateformat")))
        jf.M(this.item.AH("aggregateformat"));
      jf.f(Rf.G);
      // callback is null when the two-argument ProcessResponse was used.
      jf.h(callback);
      // json comes straight from the subclass's rc.r(), and the root is passed again here along
      // with the final true.
      jf.J(json, nextpagepaths, nodenamexpaths, true);
    }
    /// <summary>
    /// Resolves the ads account id. An accountId input is used when vR.hT is false for it;
    /// otherwise AdAccountsExecute runs through inputs.KO and the id field of its first result is
    /// taken.
    /// </summary>
    protected internal string GetAccountId(JJE inputs) {
      string accountId;
      if(!vR.hT(inputs.AH("accountId"))) {
        accountId = inputs.AH("accountId");
      } else {
        // The nested run uses this.item.Im() while the other reads use inputs; when the caller
        // passes this.item, as AdAccountsAvailableAudiencesExecute does, the two are the same
        // object.
        Jtq[] execAccounts = inputs.KO(new AdAccountsExecute(), this.item.Im());
        // With no accounts there is no id to fall back on, so the call stops with a "500" error
        // asking for the AccountID property; with several accounts, only the first is used.
        if(execAccounts.Length == 0)
          throw Jfa.d("500", "You must specify the AccountID connection property.");

        accountId = execAccounts[0].IT(@"id");
      }
      return accountId;
    }
    /// <summary>
    /// Percent-encodes b byte by byte over its UTF-8 form: letters, digits and - _ . ~ stay as they
    /// are, and every other byte becomes % followed by two uppercase hex digits. For "a b" the
    /// output is "a%20b", and for "é", whose UTF-8 bytes are C3 A9, it is "%C3%A9". A null b throws
    /// from Encoding.UTF8.GetBytes.
    /// </summary>
    public static String UrlEncode(String b) {
      byte[] bytes = null;
      bytes = System.Text.Encoding.UTF8.GetBytes(b);
      Jih sb = new Jih();
      for (int i = 0; i < bytes.Length; i++) {
        // Casting a byte to char keeps its value in 0 to 255, so bytes of multibyte characters
        // (128 and up) never match the allowed set and are always encoded.
        char c = (char)bytes[i];
        if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~".IndexOf(c) >= 0) {
          sb.cq(c);
        } else {
          // PadLeft gives single-digit values a leading zero, so the byte 10 becomes "%0A" rather
          // than "%A".
          sb.cq("%" + Convert.ToString((bytes[i] > 0 ? bytes[i] : bytes[i] + 256), 16).PadLeft(2, '0').ToUpper());
        }
      }
      return sb.ToString();
    }
  }
}
