/*
 * Defines the Twitter connector's operations: a shared base class and three operations built on
 * it, AccountSettingsOperation, AdsAccountsOperation and AvailableAudiencesOperation. The base
 * class supplies XML schema fragments for inputs and outputs, and helpers for authentication,
 * requests and JSON result reading. Each Run stores its OperationContext in the inherited context
 * field, opens a ConnectionRegistry and calls Execute. Execute must call InitializeAuthentication
 * before SendRequest, because that call creates the shared authSession. The response then goes
 * through ReadJsonResult or ReadPagedResult, both of which end in ReadAggregatedResult.
 */
using System;
using System.Data;
using System.Text;

namespace TwitterConnector {
	/// <summary>
	/// Static builders return schema fragments. Instance helpers share the context and authSession
	/// fields, so a subclass must assign context before calling any of them.
	/// </summary>
	internal class TwitterOperationBase {
		/// <summary>
		/// The prefix is joined to each name with no separator, so DirectMessageOutputs("dm_")
		/// yields dm_created_at, dm_id and dm_text; the caller supplies any underscore.
		/// </summary>
		protected internal static string DirectMessageOutputs(string prefix) {
			return "<output name='" + prefix + "created_at' desc='The date the direct message was created.'/>" +
				"<output name='" + prefix + "id' desc='The id of the direct message.'/>" +
				"<output name='" + prefix + "text' desc='The text of the direct message.'/>";
		}

		/// <summary>
		/// Attribute values are single-quoted, so apostrophes inside descriptions, as in the url
		/// entry, are written as &amp;apos;; a literal quote would end the attribute early.
		/// </summary>
		protected internal static string UserOutputs(string prefix) {
			return "<output name='" + prefix + "location' desc='The location of the user.'/>" +
				"<output name='" + prefix + "description' desc='The description of the user.'/>" +
				"<output name='" + prefix + "id' desc='The id of the user.'/>" +
				"<output name='" + prefix + "name' desc='The user name of the user.'/>" +
				"<output name='" + prefix + "screen_name' desc='The screen name of the user.'/>" +
				"<output name='" + prefix + "url' desc='A url to the user&apos;s website.'/>" +
				"<output name='" + prefix + "profile_url' desc='A url to the user page on twitter.'/>" +
				"<output name='" + prefix + "protected' desc='The protection (privacy) flag of the user.'/>" +
				"<output name='" + prefix + "contributors_enabled' desc='Whether or not the user has contributors enabled.'/>" +
				"<output name='" + prefix + "created_at' desc='When the users profile was created.'/>" +
				"<output name='" + prefix + "default_profile' desc='Boolean indicating if the user is using the default profile design/theme.'/>" +
				"<output name='" + prefix + "default_profile_image' desc='Boolean indicating if the user is using the default Twitter profile image.'/>" +
				"<output name='" + prefix + "favourites_count' desc='The number of favorites for the user.'/>" +
				"<output name='" + prefix + "follow_request_sent' desc='If the authenticated user is a protected user, indicates if this user has sent a follow request to the authenticated user.'/>" +
				"<output name='" + prefix + "followers_count' desc='The number of followers the user has.'/>" +
				"<output name='" + prefix + "following' desc='Boolean indicating if the authenticated user is following the user.'/>" +
				"<output name='" + prefix + "friends_count' desc='The number of friends the user has.'/>" +
				"<output name='" + prefix + "geo_enabled' desc='Boolean indicating if the user has enabled geotagging to be performed on their tweets.'/>" +
				"<output name='" + prefix + "is_translator' desc='Boolean indicating if the user contributes in translating Twitter in other languages.'/>" +
				"<output name='" + prefix + "lang' desc='Default language for the user.'/>" +
				"<output name='" + prefix + "listed_count' desc='The number of lists the user is a member of.'/>" +
				"<output name='" + prefix + "notifications' desc='Boolean indicating if the authenticated user is set to receive the users tweets as SMS notifications.'/>" +
				"<output name='" + prefix + "profile_background_color' desc='Background color for the users theme.'/>" +
				"<output name='" + prefix + "profile_background_image_url' desc='Http url for the users background image in their theme settings.'/>" +
				"<output name='" + prefix + "profile_background_image_url_https' desc='Https url for the users background image in their theme settings.'/>" +
				"<output name='" + prefix + "profile_background_tile' desc='Boolean indicating if the user has used the Tile Background checkbox in their theme settings.'/>" +
				"<output name='" + prefix + "profile_image_url' desc='Http url for the users profile image.'/>" +
				"<output name='" + prefix + "profile_image_url_https' desc='Https url for the users profile image.'/>" +
				"<output name='" + prefix + "profile_link_color' desc='Hexadecimal color code for the users links.'/>" +
				"<output name='" + prefix + "profile_sidebar_border_color' desc='The sidebar border color for the user.'/>" +
				"<output name='" + prefix + "profile_sidebar_fill_color' desc='The sidebar fill color for the user.'/>" +
				"<output name='" + prefix + "profile_text_color' desc='The hexadecimal color code for text in the users settings.'/>" +
				"<output name='" + prefix + "profile_use_background_image' desc='Boolean indicating if the user is using the background image.'/>" +
				"<output name='" + prefix + "show_all_inline_media' desc='Boolean indicating if the user has enabled viewing all inline media (pictures, videos, etc).'/>" +
				"<output name='" + prefix + "statuses_count' desc='The number of tweets the user has made.'/>" +
				"<output name='" + prefix + "time_zone' desc='The time zone of the user.'/>" +
				"<output name='" + prefix + "utc_offset' desc='UTC offset for the user.'/>" +
				"<output name='" + prefix + "verified' desc='Boolean inicating if the user has a verified account.'/>";
		}

		/// <summary>
		/// Returns exactly three output elements in a fixed order, each name carrying the caller's
		/// prefix unchanged.
		/// </summary>
		protected internal static string EntityOutputs(string prefix) {
			return "<output name='" + prefix + "user_mentions' desc='When include_entities is set to true, Tweet text can potentially mention users.'/>" +
				"<output name='" + prefix + "hashtags' desc='When include_entities is set to true, Tweet text can potentially mention hashtags.'/>" +
				"<output name='" + prefix + "urls' desc='When include_entities is set to true, Tweet text can potentially mention URLs.'/>";
		}

		/// <summary>
		/// Coordinates are declared as separate coordinates_longitude and coordinates_latitude
		/// outputs plus coordinate_type, so consumers see flat fields rather than one structured
		/// value.
		/// </summary>
		protected internal static string StatusOutputs(string prefix) {
			return "<output name='" + prefix + "created_at' desc='The date the status message was created.'/>" +
				"<output name='" + prefix + "id' desc='The id of the status message.'/>" +
				"<output name='" + prefix + "text' desc='The text of the status message.'/>" +
				"<output name='" + prefix + "source' desc='The delivery source of the message (txt, web, etc).'/>" +
				"<output name='" + prefix + "favorited' desc='Boolean indicating if this Tweet has been favorited by the authenticated user.'/>" +
				"<output name='" + prefix + "retweet_count' desc='The number of times this Tweet has been retweeted.'/>" +
				"<output name='" + prefix + "retweeted' desc='Boolean indicating if this Tweet has been retweeted by the authenticated user.'/>" +
				"<output name='" + prefix + "truncated' desc='Boolean indicating whether the value of the text parameter was truncated, for example, as a result of a retweet exceeding the 140 character Tweet length. In general, this will be false for new tweets due to the fact that Twitter no longer truncates Tweets that are too long and instead rejects them.'/>" +
				"<output name='" + prefix + "filter_level' desc='Indicates the maximum value of the filter_level parameter which may be used and still stream this Tweet.'/>" +
				"<output name='" + prefix + "possibly_sensitive' desc='This field only surfaces when a tweet contains a link. The meaning of the field doesn&apos;t pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.'/>" +
				"<output name='" + prefix + "withheld_copyright' desc='When present and set to true, it indicates that this piece of content has been withheld due to a DMCA complaint.'/>" +
				"<output name='" + prefix + "withheld_scope' desc='When present, indicates whether the content being withheld is the status or a user.'/>" +
				"<output name='" + prefix + "withheld_in_countries' desc='A list of uppercase two-letter country codes this content is withheld from.'/>" +
				"<output name='" + prefix + "contributors' desc='An xml collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.'/>" +
				"<output name='" + prefix + "coordinates_longitude' desc='The longitude coordinate of this tweet.'/>" +
				"<output name='" + prefix + "coordinates_latitude' desc='The latitude coordinate of this tweet.'/>" +
				"<output name='" + prefix + "coordinate_type' desc='The type of coordinate if applicable.'/>" +
				"<output name='" + prefix + "current_user_retweet_id' desc='Details the Tweet ID of the authenticated users own retweet (if it exists) of this Tweet.'/>" +
				"<output name='" + prefix + "scopes' desc='A set of key-value pairs indicating the intended contextual delivery of the containing Tweet. Currently used by Twitters Promoted Products.'/>" +
				"<output name='" + prefix + "in_reply_to_screen_name' desc='Represents the screen name of the original author if this Tweet is in reply to another.'/>" +
				"<output name='" + prefix + "in_reply_to_status_id' desc='Represents the id of the original status if this Tweet is in reply to another.'/>" +
				"<output name='" + prefix + "in_reply_to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
				"<output name='" + prefix + "to_user_id' desc='Represents the id of the original author if this Tweet is in reply to another.'/>" +
				"<output name='" + prefix + "to_user_screen_name' desc='Represents the id of the original author if this Tweet is in reply to another.'/>";
		}

		/// <summary>
		/// The bounding box is exposed as two flat outputs, bounding_box_coordinates and
		/// bounding_box_type; as in the other builders, the prefix is prepended as given.
		/// </summary>
		protected internal static string PlaceOutputs(string prefix) {
			return "<output name='" + prefix + "name' desc='Name of this place.'/>" +
				"<output name='" + prefix + "country' desc='Country name.'/>" +
				"<output name='" + prefix + "country_code' desc='Country code'/>" +
				"<output name='" + prefix + "id' desc='Place id'/>" +
				"<output name='" + prefix + "full_name' desc='Full name of this place.'/>" +
				"<output name='" + prefix + "place_type' desc='The type of this place.'/>" +
				"<output name='" + prefix + "url' desc='A url for additional metadata for this place.'/>" +
				"<output name='" + prefix + "lat' desc='The latitude of the place.'/>" +
				"<output name='" + prefix + "long' desc='The longitude of the place.'/>" +
				"<output name='" + prefix + "attributes' desc='Contains an xml aggregate of variant information about the place.'/>" +
				"<output name='" + prefix + "bounding_box_coordinates' desc='A bounding box of coordinates which encloses this place.'/>" +
				"<output name='" + prefix + "bounding_box_type' desc='The type of bounding box used to enclose the coordinate.'/>";
		}

		/// <summary>
		/// Follows the same pattern as the other builders: each list field becomes one output
		/// element whose name starts with the prefix.
		/// </summary>
		protected internal static string ListOutputs(string prefix) {
			return "<output name='" + prefix + "id' desc='The id of the list.'/>" +
				"<output name='" + prefix + "name' desc='The name of the list.'/>" +
				"<output name='" + prefix + "full_name' desc='The full name of the list.'/>" +
				"<output name='" + prefix + "slug' desc='The slug of the list. A slug is a URI safe identifier assigned by Twitter for each list based on the name.'/>" +
				"<output name='" + prefix + "description' desc='The description of the lust.'/>" +
				"<output name='" + prefix + "subscriber_count' desc='The number of subscribers to the list.'/>" +
				"<output name='" + prefix + "member_count' desc='The number of members in the list.'/>" +
				"<output name='" + prefix + "created_at' desc='When the list was created.'/>" +
				"<output name='" + prefix + "following' desc='Boolean indicating if the authenticated user is following the list.'/>" +
				"<output name='" + prefix + "mode' desc='The mode of the list. Either public or private.'/>" +
				"<output name='" + prefix + "uri' desc='A uri to the list which can be appended to http://twitter.com to navigate to the list.'/>";
		}

		/// <summary>
		/// Unlike the other builders, these names are capitalized: SettingsOutputs("") gives
		/// ScreenName, Always_Use_Https and so on. The extra spaces sit between attributes or
		/// between elements and do not change any name.
		/// </summary>
		protected internal static string SettingsOutputs(string prefix) {
			return "<output name='" + prefix + "ScreenName'                    desc='The screen name of the currently authenticated user.' />" + 
		           "<output name='" + prefix + "Always_Use_Https'              desc='A boolean indicating if the user has specified in their user settings to always use https urls.'/> " +
		           "<output name='" + prefix + "Discoverable_By_Email'         desc='A boolean indicating if the user can be found by email. This is the let others find me by my email address checkbox.'/> " +
		           "<output name='" + prefix + "Discoverable_By_Mobile'        desc='A boolean indicating if the user can be found by their mobile number.'/> " +
		           "<output name='" + prefix + "Geo_Enabled'                   desc='A boolean indicating if the user has enabled adding locations to their tweets.'/> " +
		           "<output name='" + prefix + "Language'                      desc='The default language code for the user. For example: en.'/> " +
		           "<output name='" + prefix + "Protected'                     desc='A boolean indicating if the user has selected the Protect my Tweets setting.'/> " +
		           "<output name='" + prefix + "Show_All_Inline_Media'         desc='A boolean indicating if the user has enabled all media to be displayed in tweets.'/> " +
		           "<output name='" + prefix + "Sleep_Time_Enabled'            desc='A boolean indicating if the user has selected to turn off updates during certain hours if they have added a Mobile phone to their account.'/> " +
		           "<output name='" + prefix + "Sleep_Time_Start_Time'         desc='The start time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
		           "<output name='" + prefix + "Sleep_Time_End_Time'           desc='An ending time for the range when Twitter updates will not be submitted to the users mobile phone.'/> " +
		           "<output name='" + prefix + "Time_Zone_Name'                desc='The name of the timezone where the user is located in.'/> " +
		           "<output name='" + prefix + "Time_Zone_TZInfo_Name'         desc='A more specific location in the timezone the user is located in.'/> " +
		           "<output name='" + prefix + "Time_Zone_Utc_Offset'          desc='The utc offset in seconds from GMT.'/> " +
		           "<output name='" + prefix + "Trend_Location'                desc='An xml aggregate of trending locations for the user.'/>" +
			   "";
		}

		/// <summary>
		/// Returns the value read for name, with one enclosing pair of double quotes removed.
		/// Unquoted values come back unchanged, and every other path yields the four-character text
		/// "null", not a null reference.
		/// </summary>
		protected internal string ResolveStringLiteral (string name, CommandExecutor executor) {
			string result = "null";
			// When executor.E(name) is false, nothing is read and the default text "null" is
			// returned.
			if ( executor.E( name ) ) {
				try {
					executor.m( name );
					string value = executor.K();
					// For a value such as "abc" with quotes (length 5), PathUtils.a receives 1 and
					// 4, the positions just inside the two quote characters.
					if ( value.StartsWith( "\"" ) && value.EndsWith( "\"" ) ) {
						result = PathUtils.a( value, 1, value.Length - 1 );
					} else {
						// Unquoted values leave straight away, skipping result; only quoted values
						// go through PathUtils.a.
						return value;
					}
				} catch ( Exception ) {
					// Any exception from m, K or the quote handling falls back to "null". That
					// includes the NullReferenceException StartsWith would raise if K returned
					// null.
					result = "null";
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses between a plain TwitterAuthenticator and one passed through AuthFlow.i. Either
		/// way authSession is set before any SendRequest call, unless this throws.
		/// </summary>
		protected internal void InitializeAuthentication() {
			string token = context.Gr("token");
			string secretKey = context.Gr("secret_key");
			string user = context.Gr( "user" );
			string password = context.Gr( "password" );
			bool appOnly = false;
			// appOnly stays false unless the use_app_only_authentication value fails the
			// StringUtil.Pl test; only then is StringUtil.TF consulted, with false as its second
			// argument.
			if ( !StringUtil.Pl( context.Gr( "use_app_only_authentication" ) ) ) {
				appOnly = StringUtil.TF( context.Gr( "use_app_only_authentication" ), false );
			}
			
			// Created before the branch so the else path has an instance to hand to AuthFlow.i.
			authSession = new TwitterAuthenticator( context );
			// With appOnly false, this branch needs both token and secretKey to fail
			// StringUtil.Pl. With appOnly true, only token must fail it and secretKey is ignored.
			// Example: appOnly true with a token and no secret takes this branch; appOnly false
			// with the same inputs goes to the else branch.
			if (((!(StringUtil.Pl( token )) && !(StringUtil.Pl( secretKey ))) || appOnly) && (!(StringUtil.Pl( token )) || !appOnly)) {
				authSession = new TwitterAuthenticator(context);
			} else {
				// The else branch needs both user and password to fail StringUtil.Pl; otherwise it
				// throws before AuthFlow.i runs.
				if ( StringUtil.Pl( user ) || StringUtil.Pl( password ) ) {
					throw TwitterErrors.Create( "Core", "Either user/password or oauth access token/secret must be specified." );
				}
				AuthFlow.i( authSession, context, true );
			}
		}
		
		/// <summary>
		/// Throws a Core error when StringUtil.Pl holds for the attribute's value, passing the
		/// attribute name for the {0} placeholder; otherwise it returns silently.
		/// </summary>
		protected internal void RequireAttribute( string attribute ) {
			if ( StringUtil.Pl( context.Gr( attribute ) ) ) {
				throw TwitterErrors.Create( "Core", "The '{0}' attribute must be specified.", attribute );
			}
		}
		
		/// <summary>
		/// authSession stays null until InitializeAuthentication runs, so calling this first raises
		/// a NullReferenceException. The shared context is forwarded with each request.
		/// </summary>
		protected internal void SendRequest(ConnectionRegistry connection, string method, string url, ConnectionPropertySet parameters) {
			authSession.SendRequest( connection, method, url, parameters, context );
		}

		/// <summary>
		/// Plain results are read with the same paging rule as paged ones, but with no handler.
		/// </summary>
		protected internal void ReadJsonResult(string response, string path) {
			this.ReadPagedResult( response, path, null );
		}

		/// <summary>
		/// Adds the one paging entry, then delegates. The handler may be null, as ReadJsonResult
		/// passes it.
		/// </summary>
		protected internal void ReadPagedResult(string response, string path, IResponseHandler handler) {
			ConnectionPropertySet paging = new ConnectionPropertySet();
			// Pairs the response path /json/next_cursor with the name nextpage. This is the only
			// entry in the paging set.
			paging.l( "/json/next_cursor", "nextpage" );
			ReadAggregatedResult( response, path, handler, paging );
		}
		
		/// <summary>
		/// Builds the aggregate set from the context and configures a JsonFetcher before reading.
		/// All configuration calls happen before fetcher.j, which is the only call given the
		/// response.
		/// </summary>
		protected internal void ReadAggregatedResult( string response, string path, IResponseHandler handler, ConnectionPropertySet paging) {
			JsonFetcher fetcher = new JsonFetcher( context );
			ConnectionPropertySet aggregates = new ConnectionPropertySet();
			
			// Each aggregatexpaths entry is paired with the aggregatenames entry at the same
			// index. Paths are joined by plain concatenation, so path /json/data and entry /id
			// give /json/data/id; entries must carry their own slash.
			for ( int i = 0; i < context.Gt("aggregatexpaths"); i++ ) {
				aggregates.l(path + context.An("aggregatexpaths",i), context.An("aggregatenames",i) );
			}
			
			fetcher.f(aggregates);
			
			// The aggregateformat setting is passed on only when it fails StringUtil.Pl; otherwise
			// the fetcher keeps whatever it had.
			if (!StringUtil.Pl(context.Gr("aggregateformat"))) {
				fetcher.S(context.Gr("aggregateformat"));
			}
			fetcher.T(JsonFetcher.biu);
			fetcher.R( handler );
			
			fetcher.j( response, paging, path, true );
		}
		
		/// <summary>
		/// Uses the accountId setting when present; otherwise it runs AdsAccountsOperation and
		/// takes the id of its first row. It calls BP on the context field, so context must already
		/// be assigned.
		/// </summary>
		protected internal string ResolveAccountId( OperationContext operationContext ) {
			string accountId;
			if ( !StringUtil.Pl( operationContext.Gr("accountId") ) ) {
				accountId = operationContext.Gr("accountId");
			} else {
				// The fallback runs a whole second operation through the context, so each lookup
				// without accountId costs one extra ads-accounts request.
				IInfoRow[] rows = operationContext.Au( new AdsAccountsOperation(), context.BP() );
				// An empty account list is reported with code 500 and a message asking for the
				// AccountID property.
				if ( rows.Length == 0 ) {
					throw TwitterErrors.Create( "500", "You must specify the AccountID connection property.");
				} else {
					// With several accounts, only rows[0] is used; the others are ignored.
					accountId = rows[0].BH( "id" );
				}
			}
			return accountId;
		}
		
		/// <summary>
		/// Set by each Run before anything else; every instance helper reads it.
		/// </summary>
		protected internal OperationContext context = null;
		
		/// <summary>
		/// Assigned only by InitializeAuthentication and used by SendRequest.
		/// </summary>
		protected internal TwitterAuthenticator authSession = null;
		
		/// <summary>
		/// Percent-encodes the UTF-8 bytes of value. Bytes in the unreserved set (letters, digits,
		/// hyphen, underscore, period, tilde) pass through as characters; every other byte becomes
		/// % and two uppercase hex digits. Example: a space gives %20 and é (bytes C3 A9) gives
		/// %C3%A9.
		/// </summary>
		public static string PercentEncode( string value ) {
			byte[] bytes = null;
			bytes = System.Text.Encoding.UTF8.GetBytes( value );
			StringBuilderList builder = new StringBuilderList();
			for ( int i = 0; i < bytes.Length; i++ ) {
				byte b = bytes[i];
				// Casting a byte to char maps 0x80 to 0xFF onto U+0080 to U+00FF, none of which is
				// in the allowed set, so every byte of a multi-byte UTF-8 sequence is escaped.
				char c = ( char ) b;
				if ( "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~".IndexOf( c ) >= 0 ) { 
					builder.Cn(c);
				} else {
					// Convert.ToString with base 16 gives lowercase hex and may give a single
					// digit. PadLeft and ToUpper turn 0x0A into 0A and 0xC3 into C3.
					builder.Cn( "%" + Convert.ToString( b > 0? b : b + 256, 16 ).PadLeft( 2, '0' ).ToUpper());
				}
			}
			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// Its prefix attribute matches NamespacePrefix below.
		/// </summary>
		public static string NamespaceDeclaration = "<ns prefix=twitter name=http://www.vendor.example/ns?TwitterOps/v1/>";

		protected internal static string NamespacePrefix = "twitter";
		
		//LoginCredentials
		public static string UserInputSchema = "<input name='user' desc='The user name to authenticate with.' source='twitter_user'/>";

		//PasswordCredentials
		public static string PasswordInputSchema = "<input name='password' style='password' desc='The password to authenticate with.' source='twitter_password' />";
		
		//LoginAndPassword
		public static string AuthInputSchema = "<input name='user' desc='The user name to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_user'/><input name='password' style='password' desc='The password to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_password' /><input name='use_app_only_authentication' desc='Boolean determining if you are using app only authentication or not.'  source='twitter_use_app_only_authentication'/><input name='token' desc='The OAuth Access Token. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_token'/><input name='secret_key' desc='The OAuth Access Token Secret. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_secretkey'/><input name='oauth_client_id' desc='The consumer key for your twitter app.'/><input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>";
		
		//credential aggregate
		protected internal static string AuthOutputSchema = "<output name='token' desc='The XAuth/OAuth Token.' /><output name='secret_key' desc='The XAuth/OAuth Secret Key.' />";

		/// <summary>
		/// GetSchema implementations append this after AuthInputSchema. It declares timeout
		/// (default 60, where zero means no timeout) plus the proxy, firewall, certificate and
		/// logging inputs with their allowed values.
		/// </summary>
		protected internal static string ConnectionInputSchema = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'      desc='An integer describing the level of logging detail to use.'/>";

	}

	/// <summary>
	/// Reads the authenticated user's account settings with a single GET, without paging input.
	/// </summary>
	internal class AccountSettingsOperation : TwitterOperationBase, CommandBase {
		public void Run( OperationContext operationContext ) {
			// Must come first: the ConnectionRegistry below is built from context.BP(), and the
			// helpers Execute calls read the same field.
			context = operationContext;
			ConnectionRegistry connection = new ConnectionRegistry( context.BP() );
			try {
				Execute( connection );
			} catch ( Exception ex ) {
				// Every failure, including TwitterErrors raised during authentication, reaches the
				// caller as a ProtocolVersionException built from StringUtil.bS(ex). The original
				// exception type is not kept.
				throw new ProtocolVersionException( StringUtil.bS( ex ) );
			} finally {
				// Runs after success or failure alike and calls connection.Q only when
				// connection.g is false.
				if ( !connection.g() ) connection.Q();
			}
		}

		private void Execute(ConnectionRegistry connection) {
			// Authentication comes before the request because SendRequest depends on authSession.
			this.InitializeAuthentication();
			string url = "https://api.twitter.com/1.1/account/settings.json";
			this.SendRequest( connection, "GET", url, new ConnectionPropertySet() );
			// The response is read from the /json root, because settings come back as one object
			// rather than under a data key.
			ReadJsonResult( connection.h(), "/json" );
		}

		/// <summary>
		/// The schema wraps the auth inputs, connection inputs and settings outputs in one rsb:info
		/// element, in that order.
		/// </summary>
		public string GetSchema() {
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows general information about the currently authenticated user.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn(ConnectionInputSchema);
			// An empty prefix leaves the settings names as declared, such as ScreenName.
			builder.Cn(SettingsOutputs(""));
			builder.Cn("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
	}

	/// <summary>
	/// Lists ads accounts. ResolveAccountId also runs this operation when no accountId is
	/// configured and reads the id of its first row.
	/// </summary>
	internal class AdsAccountsOperation : TwitterOperationBase, CommandBase {
		public void Run(OperationContext operationContext) {
			context = operationContext;
			ConnectionRegistry connection = new ConnectionRegistry( context.BP() );
			try {
				Execute( connection );
			} catch ( Exception ex ) {
				throw new ProtocolVersionException( StringUtil.bS( ex ) );
			} finally {
				if ( !connection.g() ) connection.Q();
			}
		}

		private void Execute(ConnectionRegistry connection) {
			this.InitializeAuthentication();
			string url = "https://ads-api.twitter.com/2/accounts/";
			this.SendRequest( connection, "GET", url, new ConnectionPropertySet() );
			// Ads responses are read under /json/data, unlike the settings call, which reads the
			// /json root.
			ReadJsonResult( connection.h(), "/json/data" );
		}

		public string GetSchema() {
			string result = "";
			return result;
		}
	}

	/// <summary>
	/// Lists available audiences for one ads account. It passes itself to ReadPagedResult as the
	/// response handler.
	/// </summary>
	internal class AvailableAudiencesOperation : TwitterOperationBase, CommandBase, IResponseHandler {
		public void Run( OperationContext operationContext ) {
			context = operationContext;
			ConnectionRegistry connection = new ConnectionRegistry( context.BP() );
			try {
				Execute( connection );
			} catch ( Exception ex ) {
				throw new ProtocolVersionException( StringUtil.bS( ex ) );
			} finally {
				if ( !connection.g() ) connection.Q();
			}
		}

		/// <summary>
		/// Kept as a field rather than a local so Prepare can read it after Execute has resolved
		/// it.
		/// </summary>
		private string accountId;
		private void Execute(ConnectionRegistry connection) {
			this.InitializeAuthentication();
			// The account is resolved before the URL is built. With accountId abc1 the URL ends in
			// /insights/accounts/abc1/available_audiences.
			accountId = ResolveAccountId(context);
			string url = "https://ads-api.twitter.com/2/insights/accounts/" + accountId + "/available_audiences";
			this.SendRequest( connection, "GET", url, new ConnectionPropertySet() );
			// Passing this as the handler lets the fetcher reach Prepare and OnRecords; accountId
			// is already set at this point.
			this.ReadPagedResult( connection.h(), "/json/data", this );
		}

		/// <summary>
		/// Hands the stored accountId to the given context under the name accountId, then calls Bo
		/// on it.
		/// </summary>
		public void Prepare(OperationContext operationContext) {
			operationContext.AI("accountId", accountId);
			operationContext.Bo();
		}

		public void OnRecords(List2<IInfoRow> rows) {
			
		}

		public string GetSchema() {
			string result = "";
			return result;
		}
	}
}
