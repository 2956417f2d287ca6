/*
 * Holds a fixed, in-memory catalogue of script text for one data provider and hands it out by
 * name. A static constructor runs once and builds a dictionary for each provider, keyed by the
 * provider's upper-cased name. It fills the single "TWITTER" entry with twenty-six XML scripts:
 * tables keyed with an ".RSD" suffix and procedures keyed with ".RSB". The factories b and k
 * return a repository whose scripts field points at that provider's shared dictionary, or stays
 * empty when the provider is unknown. V, l and t only read from that dictionary, so the catalogue
 * keeps the contents the constructor gave it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace rto200H {
	/// <summary>
	/// The constructor is private, so every instance comes from b or k. Each instance is a thin
	/// view over one provider's script dictionary, and the methods read it without adding or
	/// removing entries.
	/// </summary>
	internal class EJ {

		/// <summary>
		/// Maps an upper-cased provider name to that provider's script dictionary. Inner keys are
		/// upper-case script file names such as "TWEETS.RSD", and values are complete XML script
		/// strings. Only the static constructor writes to it, and it adds exactly one provider
		/// entry, "TWITTER". k hands out the inner dictionary by reference, so every repository for
		/// that provider shares one object.
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> providers;
		/// <summary>
		/// Per-instance table that V and t read. It starts as a fresh empty dictionary, and an
		/// instance keeps that empty table when k gets a provider name not found in providers. For
		/// a known provider, k replaces it with the shared dictionary from providers, not a copy of
		/// it.
		/// </summary>
		private Dictionary<string, string> scripts = new Dictionary<string, string>();

		/// <summary>
		/// Private, so callers cannot build a repository with only the empty default table by hand.
		/// Creation goes through k, which decides whether to attach a provider's dictionary.
		/// </summary>
		private EJ() {
		}

		/// <summary>
		/// The runtime runs this static constructor once, before EJ is first used, so providers is
		/// fully built before b or k read it. Each script is assembled as one string and stored
		/// under a fixed upper-case key that includes the ".RSD" or ".RSB" suffix. Because the
		/// suffix is part of the key, V finds a script only when the caller passes the suffix too.
		/// </summary>
		static EJ() {
			// The outer dictionary is created before anything else. The only inner dictionary is
			// attached to it right after.
			providers = new Dictionary<string, Dictionary<string, string>>();
			{
				// Collects every script for the Twitter provider. The bare braces around this
				// section only limit the scope of tables and S.
				Dictionary<string, string> tables = new Dictionary<string, string>();
				// The inner dictionary is registered before it is filled. Because the providers
				// entry refers to this same object, every later tables[...] assignment is visible
				// through providers. The key comes from the culture-sensitive ToUpper that k also
				// applies to its argument, so b's call k("Twitter") computes the same key and
				// finds this entry.
				providers["Twitter".ToUpper()] = tables;
				// One builder variable is reused for all builder-made scripts. Each script starts
				// with a new StringBuilder, gets its fragments appended, and is stored with
				// ToString() before the next script begins.
				StringBuilder S = null;
				S = new StringBuilder();
				// Every script opens with the rsb:script root element, which declares the rsb
				// prefix. The matching close tag is the last fragment appended before the
				// ToString() call that stores the script.
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// The rsb:info element holds the table's title and description, followed by one
				// attr element for each result column. The title "AccountSettings" is the display
				// name, while the dictionary key below is the upper-case file name.
				S.Append("  <rsb:info title=\"AccountSettings\" description=\"Query account settings about the currently authenticated user.\">");
				// Columns are described by the attributes xs:type, readonly, key, required,
				// columnsize and desc. In this table Screen_Name is the only column marked
				// key="true", and its column size is 50.
				S.Append("    <attr name=\"Screen_Name\"                 xs:type=\"string\"      readonly=\"true\"      key=\"true\"   columnsize=\"50\"   desc=\"The screen name of the currently authenticated user.\" />");
				S.Append("    ");
				// All AccountSettings columns after the key are read-only and optional. Most are
				// booleans, with some strings and one int, so this table only describes values to
				// read.
				S.Append("    <attr name=\"Always_Use_Https\"            xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user has specified in their user settings to always use HTTPS URLs.\"/>");
				// The Append calls split text at arbitrary points, even inside a desc value as
				// here. The stored script is the plain joining of all fragments with nothing added
				// between them. When editing, keep each split joined exactly and never put spaces
				// or line breaks between calls, or the text inside attribute values changes.
				S.Append("    <attr name=\"Discoverable_By_Email\"       xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user can be found by email. This can be enabled in the ");
				S.Append("'let others find me by my email address'");
				S.Append(" check box.\"/>");
				S.Append("    <attr name=\"Discoverable_By_Mobile\"      xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user can be found by their mobile number.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"                 xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user has enabled adding locations to their tweets.\"/>");
				S.Append("    <attr name=\"Language\"                    xs:type=\"string\"      readonly=\"true\"      required=\"false\"     desc=\"The default language code for the user. For example: en.\"/>");
				S.Append("    <attr name=\"Protected\"                   xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user has selected the Protect My Tweets setting.\"/>");
				S.Append("    <attr name=\"Show_All_Inline_Media\"       xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean indicating if the user has enabled all media to be displayed in tweets.\"/>");
				// The desc text of Sleep_Time_Enabled spans three Append calls. The closing quote
				// and "/>" arrive only in the third fragment.
				S.Append("    <attr name=\"Sleep_Time_Enabled\"          xs:type=\"boolean\"     readonly=\"true\"      required=\"false\"     desc=\"A boolean ");
				S.Append("indicating if the user has selected to turn off updates during certain hours if they have added a mobile phone to their account.");
				S.Append("\"/>");
				S.Append("    <attr name=\"Sleep_Time_Start_Time\"       xs:type=\"string\"      readonly=\"true\"      required=\"false\"     desc=\"The start time for the range when Twitter updates will not be submitted to the user's mobile phone.\"/>");
				S.Append("    <attr name=\"Sleep_Time_End_Time\"         xs:type=\"string\"      readonly=\"true\"      required=\"false\"     desc=\"An ending time for the range when Twitter updates will not be submitted to the user's mobile phone.\"/>");
				S.Append("    <attr name=\"Time_Zone_Name\"              xs:type=\"string\"      readonly=\"true\"      required=\"false\"     desc=\"The name of the time zone the user is located in.\"/>");
				S.Append("    <attr name=\"Time_Zone_TZInfo_Name\"       xs:type=\"string\"      readonly=\"true\"      required=\"false\"     desc=\"A more specific location for the time zone the user is located in.\"/>");
				S.Append("    <attr name=\"Time_Zone_Utc_Offset\"        xs:type=\"int\"         readonly=\"true\"      required=\"false\"     desc=\"The Coordinated Universal Time offset in seconds from GMT.\"/>");
				// Trend_Location is marked other:isaggregate with other:relativexpath
				// "/trend_location". Per its desc, it holds an XML aggregate rather than a single
				// scalar value.
				S.Append("    <attr name=\"Trend_Location\"              xs:type=\"string\"      readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/trend_location\"   desc=\"An XML aggregate of trending locations for the user.\"/>");
				S.Append("    ");
				S.Append("  </rsb:info>");
				// AccountSettings has only a GET block. It sets operationname to
				// "twitterAccountSettings" and then calls twitteradoOperation. This script has no
				// POST, MERGE or DELETE block, so it describes no way to write to this table.
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterAccountSettings\"/>");
				// The call names its output item "out", and the nested rsb:push emits that item.
				// The same set, call, push shape repeats in the data scripts that follow. They
				// differ mainly in operationname and in whether _input.limit is set.
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				// Two closing tags end the script: the first closes the method="GET" block, and
				// the second closes the root rsb:script opened at the start.
				S.Append("  </rsb:script>");
				// Stored under "ACCOUNTSETTINGS.RSD". V("AccountSettings.rsd") reaches it, because
				// V upper-cases its argument to exactly this key. V("AccountSettings") returns
				// null, since the suffix is part of the key.
				tables["ACCOUNTSETTINGS.RSD"] = S.ToString();
				// A new builder starts the DirectMessages script, so no text from the previous
				// script carries over.
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// DirectMessages covers reading, sending and deleting the authenticated user's
				// direct messages, and blocks updates.
				S.Append("  <rsb:info title=\"DirectMessages\" description=\"Send direct messages and query messages sent and received by the authenticated user.\">");
				// ID is the key column of DirectMessages, with a column size of 100. Its
				// references attribute is empty. Sender_Id and Recipient_ID below point at
				// Users.ID instead.
				S.Append("    <attr name=\"ID\"                                  xs:type=\"string\"       readonly=\"true\"      key=\"true\"           references=\"\"                    columnsize=\"100\" desc=\"The Id of the direct message.\" />");
				// Most DirectMessages columns carry other:relativexpath paths under
				// message_create, for example "/message_create/message_data/text" for Text. Each
				// column therefore names the nested place its value comes from, instead of a field
				// with the same name.
				S.Append("    <attr name=\"Created_At\"                          xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/created_timestamp\"                     desc=\"When the direct message was made.\"/>");
				S.Append("    <attr name=\"Text\"                                xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/message_create/message_data/text\"      desc=\"The text of the direct message.\"/>");
				// Sender_Id and Recipient_ID both refer to Users.ID. Their paths differ: the
				// recipient sits under message_create/target.
				S.Append("    <attr name=\"Sender_Id\"                           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"            other:relativexpath=\"/message_create/sender_id\"              desc=\"The Id for the sender of the message.\"/>");
				S.Append("    <attr name=\"Source_App_Id\"                       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/message_create/source_app_id\"          desc=\"The name for the sender of the message.\"/>");
				S.Append("    <attr name=\"Recipient_ID\"                        xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"            other:relativexpath=\"/message_create/target/recipient_id\"    desc=\"The Id for the recipient of the message.\"/>");
				// User_Mentions, URLs and Hashtags are aggregates with a column size of 5000. Each
				// points at a list under message_data/entities.
				S.Append("   <attr name=\"User_Mentions\"                       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/message_create/message_data/entities/user_mentions\"   desc=\"Mentions of other users in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"URLs\"                                xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/message_create/message_data/entities/urls\"            desc=\"URLs in the tweet, returned as an XML aggregate.\"                      columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Hashtags\"                            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/message_create/message_data/entities/hashtags\"        desc=\"Hashtags in the tweet, returned as an XML aggregate.\"                  columnsize=\"5000\"/>");
				// The three Attachment_* columns read from message_data/attachment/media, taking
				// id_str, expanded_url and type. Each is sized to 5000.
				S.Append("    <attr name=\"Attachment_Id\"                       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/message_create/message_data/attachment/media/id_str\"                               desc=\"Identifier of the media attached to the message.\"                                        columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Attachment_Url\"                      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/message_create/message_data/attachment/media/expanded_url\"                         desc=\"Url of the media attached to the message.\"                                        columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Attachment_Type\"                     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    other:relativexpath=\"/message_create/message_data/attachment/media/type\"                                 desc=\"Type of media attached to the message.\"                       ");
				S.Append("                 columnsize=\"5000\"/>");
				// input elements, unlike attr elements, declare parameters rather than result
				// columns. NextPageToken, Min_ID, Max_ID, MediaId, MediaFilePath and
				// Include_Entities are accepted by this table but are not returned as columns.
				// Some inputs use desc and others description for their text; both spellings
				// appear across these scripts.
				S.Append("        <input name=\"NextPageToken\"                      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// Per their text, Min_ID and Max_ID bound results by numeric Id and give inclusive
				// limits. The value only has to be a number, not an existing message Id.
				S.Append("    <input name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only direct messages that are equal to or newer than the creation date of the specified Id will be returned. The Min_Id column must be a valid number but does not need to be a valid direct message Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only direct messages that are equal to or older than the creation date of the specified Id will be returned. The Max_Id column must be a valid number but does not need to be a valid direct message Id.\"/>");
				// MediaId and MediaFilePath are the two media inputs available when sending a
				// message through the POST block.
				S.Append("   <input name=\"MediaId\" description=\"The media Ids to associate with the tweet.\"  />");
				S.Append("   <input name=\"MediaFilePath\" description=\"The media file path to associate with the tweet.\"  />");
				// Include_Entities declares the default "false" and the allowed values
				// "true,false".
				S.Append("       <input name=\"Include_Entities\" description=\"Boolean indicating whether or not to include entities such as URLs, hashtags, and user mentions in the response.\" default=\"false\" values=\"true,false\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				// The method blocks follow the info section, one per kind of request.
				// DirectMessages has four: GET, MERGE, POST and DELETE.
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 50 is the maximum number of results returned per page. -->");
				// _input.limit is set to 50 before the read call, the per-page maximum stated in
				// the embedded XML comment just above.
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"50\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterDirectMessageList\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// The MERGE block calls no operation. It only throws with code 300 and the message
				// built from the next two fragments, so an update to this table ends in that
				// error.
				S.Append("  <rsb:script method=\"MERGE\">");
				// The throw message is split mid-word here. Joined, it tells the caller that sent
				// direct messages may not be updated.
				S.Append("    <rsb:throw code=300 desc=\"Direct mess");
				S.Append("ages that have been sent may not be updated.\"/>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// POST sets operationname "twitterDirectMessageSend" and then runs the same
				// twitteradoOperation call and push as GET. Only the operation name tells the two
				// requests apart.
				S.Append("  <rsb:script method=\"POST\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterDirectMessageSend\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// DELETE sets "twitterDirectMessageDestroy". Like GET and POST, it pushes the
				// call's output item.
				S.Append("  <rsb:script method=\"DELETE\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterDirectMessageDestroy\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				// Closes the root element after the four method blocks. ToString() on the next
				// line then captures the whole joined text.
				S.Append("  </rsb:script>");
				tables["DIRECTMESSAGES.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Favorites supports reading, inserting and deleting, which matches the create,
				// delete and query wording of its description.
				S.Append("  <rsb:info title=\"Favorites\" description=\"Create, delete, and query a list of favorite tweets of the authenticated user and allow the user to favorite new tweets or remove existing favorites.\">");
				// ID is the key, limited to 30 characters and writable, with other:outputname
				// "id_str". Every column here carries other:outputname. It is left empty on
				// columns such as Created_At and Source.
				S.Append("    <attr name=\"ID\"                                xs:type=\"string\"       readonly=\"false\"     key=\"true\"           other:outputname=\"id_str\"                    references=\"\"                    columnsize=\"30\" desc=\"The Id of the status update or tweet. Set this value when inserting to retweet an existing tweet.\" />");
				// IDLong holds the same identifier as a long, through other:outputname "id". It
				// sits next to the string-typed ID.
				S.Append("    <attr name=\"IDLong\"                            xs:type=\"long\"         readonly=\"false\"     required=\"false\"     other:outputname=\"id\"                        references=\"\"                    desc=\"The long type Id of the status update or tweet.\" />");
				S.Append("    <attr name=\"Created_At\"                        xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    desc=\"When the tweet was made.\"/>");
				// Text is writable and maps to output name "full_text".
				S.Append("    <attr name=\"Text\"                              xs:type=\"string\"       readonly=\"false\"     required=\"false\"     other:outputname=\"full_text\"                 references=\"\"                    desc=\"The text of the tweet.\"/>");
				S.Append("    <attr name=\"Source\"                            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    desc=\"Source of the tweet.\"/>");
				S.Append("    <attr name=\"Favorited\"                         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    desc=\"Boolean indicating if this tweet has been favorited.\"/>");
				// The Retweet_Count element continues on the next Append. The two fragments join
				// into one attr element.
				S.Append("    <attr name=\"Retweet_Count\"                     xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     other:outputname=\"\"    ");
				S.Append("                      references=\"\"                    desc=\"The number of times the tweet has been retweeted.\"/>");
				// The From_User_* columns map to user_* output names. From_User_Id, From_User and
				// From_User_Name refer to Users.ID, Users.Screen_Name and Users.Name.
				S.Append("   <attr name=\"From_User_Id\"                      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_id\"                   references=\"Users.ID\"            desc=\"Id of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"From_User\"                         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_screen_name\"          references=\"Users.Screen_Name\"   desc=\"Screen name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"From_User_Name\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_name\"                 references=\"Users.Name\"          desc=\"Name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"From_User_Lang\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_lang\"                 references=\"\"                    desc=\"Language code the from user is using.\"/>");
				S.Append("   <attr name=\"From_User_Profile_URL\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_url\"                  references=\"\"                    desc=\"URL to the user who made the tweet.\"/>");
				S.Append("   <attr name=\"From_User_Profile_Image_URL\"       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_profile_image_url\"    references=\"\"                    desc=\"URL to the profile image for the from user.\"/>");
				S.Append("   <attr name=\"From_User_Location\"                xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"user_location\"             references=\"\"                    desc=\"The location of the user.\"/>");
				// The word "required" is split across this Append and the next. The joined text
				// reads required="false".
				S.Append("   <attr name=\"To_User_Id\"                        xs:type=\"string\"       readonly=\"true\"      requir");
				S.Append("ed=\"false\"     other:outputname=\"\"                          references=\"Users.ID\"            desc=\"Id of the user whom the tweet was sent to.\"/>");
				S.Append("    <attr name=\"To_User_Screen_Name\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"Users.Screen_Name\"   desc=\"Screen name of the user whom the tweet was sent to.\"/>");
				// The entity aggregates here use the top-level paths "/entities/..." rather than
				// the message_create paths used in DirectMessages.
				S.Append("    <attr name=\"User_Mentions\"                     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/entities/user_mentions\"   desc=\"Mentions of other users in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"URLs\"                              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/entities/urls\"            desc=\"URLs in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Hashtags\"                          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    other:isaggregate=\"true\"     other:relativexpath=\"/entities/hashtags\"        desc=\"Hashtags in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <input name=\"NextPageToken\"                     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"\"                          references=\"\"                    desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// An input element's opening is split from its name attribute. Joined, this is the
				// Min_ID input, which only has to be a valid number.
				S.Append("   <input");
				S.Append(" name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or newer than the creation date of the specified Id will be returned. The Min_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or older than the creation date of the specified Id will be returned. The Max_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("    <input name=\"Include_Entities\" description=\"Boolean indicating whether or not to include entities such as URLs, hashtags, and user mentions in the response.\" default=\"false\" values=\"true,false\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				// GET sets _input.limit to 200 and operationname "twitterFavoritesGet".
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 200 is the maximum number of results returned per page. -->");
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"200\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterFavoritesGet\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// MERGE throws code 300 with a message saying tweets cannot be updated. No
				// operation is called for it.
				S.Append("  <rsb:script method=\"MERGE\">");
				S.Append("    <rsb:throw code=300 desc=\"Updates cannot be performed on tweets.\"/>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// POST maps to "twitterFavoritesCreate" and DELETE below maps to
				// "twitterFavoritesDestroy". Both push the call output, like GET.
				S.Append("  <rsb:script method=\"POST\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterFavoritesCreate\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				S.Append("  <rsb:script method=\"DELETE\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterFavoritesDestroy\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "FAVORITES.RSD".
				tables["FAVORITES.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Followers can only be read through this script: its one method block is GET, and
				// it declares nothing for inserts, updates or deletes.
				S.Append("  <rsb:info title=\"Followers\" description=\"Query a list of users following the current Twitter account.\">");
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           references=\"\"                    columnsize=\"30\" desc=\"The Id of the user.\" />");
				S.Append("    <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"          desc=\"The name of the user.\"/>");
				// User_Id and Screen_Name are required, flagged other:appwizard, and refer to
				// Users.ID and Users.Screen_Name.
				S.Append("    <attr name=\"User_Id\"               xs:type=\"string\"       readonly=\"true\"      required=\"true\"      references=\"Users.ID\"            desc=\"The Id of the user.\" other:appwizard=\"true\"/>");
				S.Append("    <attr name=\"Screen_Name\"           xs:type=\"string\"       readonly=\"true\"      required=\"true\"      references=\"Users.Screen_Name\"   desc=\"The screen name of the user.\" other:appwizard=\"true\"/>");
				// Followers_Of_User_Id and Followers_Of_Screen_Name carry other:reflectvalue.
				// Their desc says to put them in a WHERE clause to query a user other than the
				// authenticated one.
				S.Append("   <attr name=\"Followers_Of_User_Id\"            xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.ID\"           other:reflectvalue=\"true\"     desc=\"Use this in the WHERE clause to retrieve the users a specific user is following other than the authenticated user.\"/>");
				S.Append("   <attr name=\"Followers_Of_Screen_Name\"        xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.Screen_Name\"  other:reflectvalue=\"true\"     desc=\"Use this in the WHERE clause to retrieve the users a specific user is following other than the authenticated user.\"/>");
				S.Append("    <attr name=\"Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The location of the user.\"/>");
				S.Append("    <attr name=\"Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The URL for the user's profile.\"/>");
				S.Append("    <attr name=\"Profile_Ima");
				S.Append("ge_URL\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The URL for the image of the user.\"/>");
				// The user profile columns from here to Is_Translator are all read-only and
				// optional. The same set returns in Following, ListMembers, ListSubscribers and
				// Users.
				S.Append("    <attr name=\"Protected\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The privacy flag of the user. If true, then the user's account is private and only their approved followers can read their tweets or see extended information about them.\"/>");
				S.Append("    <attr name=\"Lang\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The ISO language code of the user.\"/>");
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"When the user account was created.\"/>");
				S.Append("    <attr name=\"Friends_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The number of people this user is following.\"/>");
				S.Append("    <attr name=\"Followers_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The number of followers the user has.\"/>");
				S.Append("    <attr name=\"Favourites_Count\"      xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The number of favorites the user has.\"/>");
				S.Append("    <attr name=\"Statuses_Count\"        xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The number of status updates or tweets the user has made.\"/>");
				S.Append("    <attr name=\"UTC_Offset\"            xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The Coordinated Universal Time offset for the user in seconds.\"/>");
				S.Append("    <attr name=\"Time_Zone\"             xs:type=\"string\"       readonly=\"true\"      ");
				S.Append("required=\"false\"     references=\"\"                    desc=\"The time zone of the user.\"/>");
				S.Append("    <attr name=\"Notifications\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if the user has notifications enabled.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"           xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if the user has geo-enabled turned on in their profile.\"/>");
				S.Append("    <attr name=\"Verified\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if the user account has been verified.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if the user is following you.\"/>");
				S.Append("    <attr name=\"Contributors_Enabled\"  xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if contributors are enabled for the account. Typically used in multiuser accounts.\"/>");
				S.Append("    <attr name=\"Follow_Request_Sent\"   xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"If the user is a protected user, indicates if the authenticated user has sent a request to follow them.\"/>");
				// Listed_Count is an integer. Per its desc, -1 means the count is unknown.
				S.Append("    <attr name=\"Listed_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"The number of public lists a user is listed in. -1 if unknown.\"/>");
				S.Append("    <attr name=\"Is_Translator\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"Boolean indicating if the user contributes to translating Twitter in other languages.\"/>");
				S.Append("   ");
				// The NextPageToken input is split before xs:type. Joined, it matches the
				// NextPageToken inputs of the other tables.
				S.Append("    <input name=\"NextPageToken\"         ");
				S.Append("xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"\"                    desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// LookUpUsers defaults to true, and MaxUserLookup defaults to 100. Per their text,
				// each lookup fetches user details beyond the bare Ids, with at most 100 Ids per
				// lookup request.
				S.Append("    <input name=\"LookUpUsers\" description=\"A boolean indicating if you would like to additionally look up details about the user Ids returned. Normally only Ids will be returned from Twitter, but additional requests can be made to Twitter to retrieve user details.\" default=true/>");
				S.Append("   <input name=\"MaxUserLookup\" description=\"The maximum number of users to perform a lookup on. Each user lookup is limited to a maximum of 100 Ids per request.\" default=100/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 100 is the maximum number of users that can be used with a lookup operation per request -->");
				// Sets _input.limit to 5000 and operationname "twitterUserFollowers". The 100 in
				// the XML comment just above refers, by its own wording, to users per lookup
				// request.
				S.Append("        <rsb:set attr=\"_input.limit\" value=\"5000\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterUserFollowers\"/>");
				S.Append("    ");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "FOLLOWERS.RSD".
				tables["FOLLOWERS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Following reuses most of the Followers user columns. It makes ID, User_Id and
				// Screen_Name writable and adds POST and DELETE blocks, so rows can be inserted
				// and removed.
				S.Append("  <rsb:info title=\"Following\" description=\"Create, delete, and query a list of users that the current Twitter account is following, otherwise known as friends.\">");
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"false\"     key=\"true\"              references=\"\"                   columnsize=\"30\" desc=\"The Id of the user.\" />");
				S.Append("    <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"Users.Name\"         desc=\"The name of the user.\"/>");
				// User_Id and Screen_Name are required and writable here, unlike in Followers,
				// because POST and DELETE take the target user from them.
				S.Append("    <attr name=\"User_Id\"               xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.ID\"           desc=\"The Id of the user.\" other:appwizard=\"true\"/>");
				S.Append("    <attr name=\"Screen_Name\"           xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.Screen_Name\"  desc=\"The screen name of the user.\" other:appwizard=\"true\"/>");
				// Following_User_Id and Following_Screen_Name are this table's filter columns.
				// Like their Followers counterparts, they are flagged other:reflectvalue.
				S.Append("   <attr name=\"Following_User_Id\"            xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.ID\"           other:reflectvalue=\"true\"     desc=\"Use this in the WHERE clause to retrieve the users a specific user is following other than the authenticated user.\"/>");
				S.Append("   <attr name=\"Following_Screen_Name\"         xs:type=\"string\"       readonly=\"false\"     required=\"true\"         references=\"Users.Screen_Name\"  other:reflectvalue=\"true\"     desc=\"Use this in the WHERE clause to retrieve the users a specific user is following other than the authenticated user.\"/>");
				S.Append("    <attr name=\"Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The location of the user.\"/>");
				S.Append("    <attr name=\"Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"T");
				S.Append("he URL for the user's profile.\"/>");
				S.Append("    <attr name=\"Profile_Image_URL\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The URL for the image of the user.\"/>");
				S.Append("    <attr name=\"Protected\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The privacy flag of the user. If true, then the user's account is private and only their approved followers can read their tweets or see extended information about them.\"/>");
				S.Append("    <attr name=\"Lang\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The ISO language code of the user.\"/>");
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"When the user account was created.\"/>");
				S.Append("    <attr name=\"Friends_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The number of people this user is following.\"/>");
				S.Append("    <attr name=\"Followers_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The number of followers the user has.\"/>");
				S.Append("    <attr name=\"Favourites_Count\"      xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The number of favorites the user has.\"/>");
				S.Append("    <attr name=\"Statuses_Count\"        xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The number of status updates or tweets the user has made.\"/>");
				S.Append("    <attr name=\"UTC_Offset\"            xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The Coordinated Universal Time offset for the user in seconds.\"/>");
				S.Append("    <att");
				S.Append("r name=\"Time_Zone\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The time zone of the user.\"/>");
				S.Append("    <attr name=\"Notifications\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if the user has notifications enabled.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"           xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if the user has geo-enabled turned on in their profile.\"/>");
				S.Append("    <attr name=\"Verified\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if the user account has been verified.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if the user is following you.\"/>");
				S.Append("    <attr name=\"Contributors_Enabled\"  xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if contributors are enabled for the account. Typically used in multiuser accounts.\"/>");
				S.Append("    <attr name=\"Follow_Request_Sent\"   xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"If the user is a protected user, this column indicates if the authenticated user has sent a request to follow them.\"/>");
				S.Append("    <attr name=\"Listed_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"The number of public lists a user is listed in. -1 if unknown.\"/>");
				S.Append("    <attr name=\"Is_Translator\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"Boolean indicating if th");
				S.Append("e user contributes to translating Twitter in other languages.\"/>");
				S.Append("   ");
				// The inputs repeat those of Followers: NextPageToken, plus LookUpUsers and
				// MaxUserLookup with the same defaults.
				S.Append("    <input name=\"NextPageToken\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"        references=\"\"                   desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				S.Append("    <input name=\"LookUpUsers\" description=\"A boolean indicating if you would like to additionally look up details about the user Ids returned. Normally only Ids will be returned from Twitter, but additional requests can be made to Twitter to retrieve user details.\" default=true/>");
				S.Append("   <input name=\"MaxUserLookup\" description=\"The maximum number of users to perform a lookup on. Each user lookup is limited to a maximum of 100 Ids per request.\" default=100/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("    ");
				// GET for Following sets a limit of 100 and operationname "twitterUserFollowing".
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 100 is the maximum number of users that can be used with a lookup operation per request -->");
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"100\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterUserFollowing\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// POST maps to "twitterUserFollow", which is how inserting a row follows a user.
				S.Append("  <rsb:script method=\"POST\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterUserFollow\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// MERGE throws code 300. Per its message, details of another user cannot be
				// updated.
				S.Append("  <rsb:script method=\"MERGE\">");
				S.Append("    <rsb:throw code=300 desc=\"You cannot update information about another user.\"/>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// DELETE maps to "twitterUserUnfollow".
				S.Append("  <rsb:script method=\"DELETE\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterUserUnfollow\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "FOLLOWING.RSD".
				tables["FOLLOWING.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// ListMembers returns one user row per member of a given list and has only a GET
				// block.
				S.Append("  <rsb:info title=\"ListMembers\" description=\"Query the members of a specified list.\">");
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           columnsize=\"30\"                                                               desc=\"The Id of the user.\" />");
				// List_Id refers to Lists.ID, is flagged other:reflectvalue and other:appwizard,
				// and declares a default value. It is not required.
				S.Append("    <attr name=\"List_Id\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Lists.ID\"           other:reflectvalue=\"true\" default=\"2031945\"   desc=\"The Id of the list. Used to specify the list Id to retrieve tweets from.\"  other:appwizard=\"true\"/>");
				S.Append("    <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"                                                       desc=\"The name of the user.\"/>");
				// Screen_Name is required and refers to Users.Screen_Name. Name refers to
				// Users.Name.
				S.Append("    <attr name=\"Screen_Name\"           xs:type=\"string\"       readonly=\"true\"      required=\"true\"      references=\"Users.Screen_Name\"                                                desc=\"The screen name of the user.\"/>");
				S.Append("    <attr name=\"Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                   desc=\"The location of the user.\"/>");
				S.Append("    <attr name=\"Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                   desc=\"The URL for the user's profile.\"/>");
				S.Append("    <attr name=\"Profile_Image_URL\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                   desc=\"The URL for the image of the user.\"/>");
				S.Append("    <attr name=\"Protected\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                          ");
				S.Append("                         desc=\"The privacy flag of the user. If true, then the user's account is private and only their approved followers can read their tweets or see extended information about them.\"/>");
				S.Append("    <attr name=\"Lang\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                   desc=\"The ISO language code of the user.\"/>");
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"                                                                                   desc=\"When the user account was created.\"/>");
				S.Append("    <attr name=\"Friends_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"The number of people this user is following.\"/>");
				S.Append("    <attr name=\"Followers_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"The number of followers the user has.\"/>");
				S.Append("    <attr name=\"Favourites_Count\"      xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"The number of favorites the user has.\"/>");
				S.Append("    <attr name=\"Statuses_Count\"        xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"The number of status updates or tweets the user has made.\"/>");
				S.Append("    <attr name=\"UTC_Offset\"            xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"The Coordinated Universal Time offset for the user in seconds.\"/>");
				S.Append("    <attr name=\"Time_Zone\"             xs:type=\"string\"       readonly=");
				S.Append("\"true\"      required=\"false\"                                                                                   desc=\"The time zone of the user.\"/>");
				S.Append("    <attr name=\"Notifications\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if the user has notifications enabled.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"           xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if the user has geo-enabled turned on in their profile.\"/>");
				S.Append("    <attr name=\"Verified\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if the user account has been verified.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if the user is following you.\"/>");
				S.Append("    <attr name=\"Contributors_Enabled\"  xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if contributors are enabled for the account. Typically used in multiuser accounts.\"/>");
				S.Append("    <attr name=\"Follow_Request_Sent\"   xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"If the user is a protected user, this column indicates if the authenticated user has sent a request to follow them.\"/>");
				S.Append("    <attr name=\"Listed_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                            ");
				S.Append("       desc=\"The number of public lists a user is listed in. -1 if unknown.\"/>");
				S.Append("    <attr name=\"Is_Translator\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                   desc=\"Boolean indicating if the user contributes to translating Twitter in other languages.\"/>");
				// The NextPageToken input line begins with spaces and a tab. That whitespace
				// becomes part of the stored script text.
				S.Append("   \t<input name=\"NextPageToken\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                   desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 20 results return per page. -->");
				// Sets a limit of 20 per page, then operationname "twitterListMembers".
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"20\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterListMembers\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "LISTMEMBERS.RSD".
				tables["LISTMEMBERS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Lists describes the lists themselves. The Owner_* columns refer back to Users
				// and map to user_* output names.
				S.Append("  <rsb:info title=\"Lists\" description=\"Query Twitter list information based on a set of criteria.\">");
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           columnsize=\"100\" desc=\"The Id of the list.\" />");
				S.Append("    <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The name of the list.\"/>");
				// Full_Name is required. ID is the key, with a column size of 100.
				S.Append("    <attr name=\"Full_Name\"             xs:type=\"string\"       readonly=\"true\"      required=\"true\"      desc=\"The full name of the list.\"/>");
				S.Append("    <attr name=\"Slug\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The Slug or name of the list.\"/>");
				S.Append("    <attr name=\"Description\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A description of the list.\"/>");
				S.Append("    <attr name=\"Subscriber_Count\"      xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of subscribers to the list.\"/>");
				S.Append("    <attr name=\"Member_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of members in the list.\"/>");
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     desc=\"When the list was created.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the authenticated user is following the list.\"/>");
				S.Append("    <attr name=\"Mode\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"What mode the list is set to.\"/>");
				S.Append("    <attr name=\"Owner_Id\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"           other:outputname=\"user_id\"            desc=\"User Id for the owner of the list.\"/>");
				S.Append("    <attr name=\"Owner_Name");
				S.Append("\"            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"         other:outputname=\"user_name\"          desc=\"Name for the owner of the list.\"/>");
				S.Append("    <attr name=\"Owner_Screen_Name\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Screen_Name\"  other:outputname=\"user_screen_name\"   desc=\"Screen name for the owner of the list.\"/>");
				S.Append("    ");
				S.Append("    <input name=\"NextPageToken\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// The Subscriber_* and Member_* inputs choose whose subscriptions or memberships
				// are listed. Owner_User_Id names a list together with a Slug. All of them are
				// flagged other:appwizard.
				S.Append("   <input name=\"Subscriber_Id\" description=\"Used to retrieve lists the specified User_Id is subscribed to.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Subscriber_Screen_Name\" description=\"Used to retrieve lists the specified User_Screen_Name is subscribed to.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Member_Id\" description=\"Used to retrieve lists the specified User_Id is a member of.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Member_Screen_Name\" description=\"Used to retrieve lists the specified User_Screen_Name is a member of.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Owner_User_Id\" description=\"Alternative method of specifying a list. Use this with a Slug to specify a list without the List_Id.\" other:appwizard=\"true\"/>");
				// Filter_To_Owned_Lists is the only input in this table with an xs:type, boolean.
				// This line starts with a tab character.
				S.Append("\t<input name=\"Filter_To_Owned_Lists\" xs:type=\"boolean\" description=\"When set to true or 1 , will return just lists the authenticating user owns, and the user represented by user_id or screen_name is a member of.\" other:appwizard=\"true\" />");
				S.Append("      ");
				S.Append("  </rsb:info>");
				// GET sets limit 20 and operationname "twitterListAll". The limit's attribute text
				// is split across two Appends.
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 20 is the maximum number of lists that will be displayed per page when a Member_Id or Member_Screen_Name is specified. -->");
				S.Append("    <rsb:set attr=\"_input.limit\" ");
				S.Append("value=\"20\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterListAll\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "LISTS.RSD".
				tables["LISTS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// ListSubscribers has the same shape as ListMembers: a List_Id column, the user
				// profile columns, and a single GET block.
				S.Append("  <rsb:info title=\"ListSubscribers\" description=\"Query the subscribers to a specified list.\">");
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           columnsize=\"30\" desc=\"The Id of the user.\" />");
				// List_Id here declares the same default, reflectvalue and appwizard flags as in
				// ListMembers. The attributes appear in a different order.
				S.Append("    <attr name=\"List_Id\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Lists.ID\"                    default=\"2031945\"   other:reflectvalue=\"true\"      desc=\"Used to specify the list Id to retrieve tweets from.\" other:appwizard=\"true\"/>");
				S.Append("    <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"                  desc=\"The name of the user.\"/>");
				S.Append("    <attr name=\"Screen_Name\"           xs:type=\"string\"       readonly=\"true\"      required=\"true\"      references=\"Users.Screen_Name\"           desc=\"The screen name of the user.\"/>");
				S.Append("    <attr name=\"Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The location of the user.\"/>");
				S.Append("    <attr name=\"Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The URL for the user's profile.\"/>");
				S.Append("    <attr name=\"Profile_Image_URL\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The URL for the image of the user.\"/>");
				S.Append("    <attr name=\"Protected\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"The privacy flag of the user. If true, then the user's account is private and only their approved followers can read their tweets or see extended information about them.\"/>");
				S.Append("    <attr name=\"Lang\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The ISO language code of the user.\"/>");
				// The Created_At element is split after readonly="true". The joined text also
				// reads as one attr element.
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"");
				S.Append("      required=\"false\"     desc=\"When the user account was created.\"/>");
				S.Append("    <attr name=\"Friends_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of people this user is following.\"/>");
				S.Append("    <attr name=\"Followers_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of followers the user has.\"/>");
				S.Append("    <attr name=\"Favourites_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of favorites the user has.\"/>");
				S.Append("    <attr name=\"Statuses_Count\"        xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of status updates or tweets the user has made.\"/>");
				S.Append("    <attr name=\"UTC_Offset\"            xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The Coordinated Universal Time offset for the user in seconds.\"/>");
				S.Append("    <attr name=\"Time_Zone\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The time zone of the user.\"/>");
				S.Append("    <attr name=\"Notifications\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has notifications enabled.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"           xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has geo-enabled turned on in their profile.\"/>");
				S.Append("    <attr name=\"Verified\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user account has been verified.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user is following you.\"/>");
				S.Append("    <attr name=\"Contributors_Enabled\"  xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if contributors are enabled for the account. Ty");
				S.Append("pically used in multiuser accounts.\"/>");
				S.Append("    <attr name=\"Follow_Request_Sent\"   xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"If the user is a protected user, this column indicates if the authenticated user has sent a request to follow them.\"/>");
				S.Append("    <attr name=\"Listed_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of public lists a user is listed in. -1 if unknown.\"/>");
				S.Append("    <attr name=\"Is_Translator\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user contributes to translating Twitter in other languages.\"/>");
				S.Append("   \t<input name=\"NextPageToken\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 20 is the maximum number of results returned per page. -->");
				// Sets limit 20 and operationname "twitterListSubscribers".
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"20\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterListSubscribers\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "LISTSUBSCRIBERS.RSD".
				tables["LISTSUBSCRIBERS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Mentions lists tweets that mention the authenticated user. It has only a GET
				// block.
				S.Append("  <rsb:info title=\"Mentions\" description=\"Query the most recent mentions (tweet containing @username) for the authenticating user.\">");
				// ID is the key and maps to output name "id_str", while IDLong maps to "id". Text
				// maps to "full_text", as in Favorites.
				S.Append("    <attr name=\"ID\"                     xs:type=\"string\"       readonly=\"true\"      key=\"true\"           other:outputname=\"id_str\"  columnsize=\"100\" desc=\"The Id of the status update or tweet. Set this value when inserting to instead retweet an existing tweet.\" />");
				S.Append("    <attr name=\"IDLong\"                 xs:type=\"long\"         readonly=\"false\"     key=\"false\"          other:outputname=\"id\"      desc=\"The long type Id of the status update or tweet.\" />");
				S.Append("    <attr name=\"Created_At\"             xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     desc=\"When the tweet was made.\"/>");
				S.Append("    <attr name=\"Text\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:outputname=\"full_text\"   desc=\"The text of the tweet.\"/>");
				S.Append("    <attr name=\"Source\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Source of the tweet.\"/>");
				S.Append("    <attr name=\"Favorited\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Favorite_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The approximate number of times this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Retweet_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of times the tweet has been retweeted.\"/>");
				// Retweeted_Status_Id is, per its desc, empty when the tweet is not a retweet.
				S.Append("    <attr name=\"Retweeted_Status_Id\"    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Id of the tweet which was retweeted by this one. Empty if the current tweet is not a retweet.\"/>");
				S.Append("    <attr name=\"User_Id\"                xs:type=\"string\"       readonly=\"true\"      ");
				S.Append("required=\"false\"     references=\"Users.ID\"               desc=\"Id of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Name\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"             desc=\"Name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Screen_Name\"       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Screen_Name\"      desc=\"Screen name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Location\"          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Location of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Profile_URL\"       xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"URL to the profile of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Profile_Image_URL\" xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"URL to the user's profile image.\"/>");
				// The three entity aggregates use the "/entities/..." paths and a column size of
				// 5000.
				S.Append("    <attr name=\"User_Mentions\"          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/user_mentions\"   desc=\"Mentions of other users in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"URLs\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/urls\"            desc=\"URLs in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Hashtags\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/hashtags\"        desc=\"Hashtags in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    ");
				// The desc of NextPageToken is split mid-word. Its joined text is the same as in
				// the other tables.
				S.Append("    <input name=\"NextPageToken\"          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"An identifier t");
				S.Append("o retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				S.Append("    <input name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or newer than the creation date of the specified Id will be returned. The Min_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or older than the creation date of the specified Id will be returned. The Max_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("   <input name=\"Include_Entities\" description=\"Boolean indicating whether or not to include entities such as URLs, hashtags, and user mentions in the response.\" default=\"false\" values=\"true,false\"/>");
				// Include_Retweets defaults to true and Include_Entities to false. Both are
				// limited to "true,false".
				S.Append("   <input name=\"Include_Retweets\" description=\"Boolean indicating whether or not to include retweets in the result set.\" default=\"true\" values=\"true,false\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 200 is the maximum number of results results returned per page. -->");
				// GET sets limit 200 and operationname "twitterStatusMentions".
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"200\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusMentions\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "MENTIONS.RSD".
				tables["MENTIONS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Retweets lists retweets of the authenticated user's tweets. Per the User_Id
				// desc, it can cover another user when User_Id is given in a WHERE clause.
				S.Append("  <rsb:info title=\"Retweets\" description=\"Query a list of retweets of the authenticated user.\">");
				S.Append("    <attr name=\"ID\"                      xs:type=\"string\"       readonly=\"true\"      key=\"true\"           other:outputname=\"id_str\"   columnsize=\"30\" desc=\"The Id of the status update or tweet.\" />");
				S.Append("    <attr name=\"IDLong\"                  xs:type=\"long\"         readonly=\"true\"      required=\"false\"     other:outputname=\"id\"       desc=\"The long type Id of the status update or tweet.\" />");
				S.Append("    <attr name=\"Created_At\"              xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     desc=\"When the tweet was made.\"/>");
				// Text is the only column here not marked read-only, yet the table has only a GET
				// block.
				S.Append("    <attr name=\"Text\"                    xs:type=\"string\"       readonly=\"false\"     required=\"false\"     other:outputname=\"full_text\"   desc=\"The text of the tweet.\"/>");
				S.Append("    <attr name=\"Lang\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Language code the tweet was made in.\"/>");
				S.Append("    <attr name=\"Source\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Source of the tweet.\"/>");
				S.Append("    <attr name=\"Favorited\"               xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Favorite_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The approximate number of times this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Retweeted\"               xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if this tweet has been retweeted.\"/>");
				S.Append("    <attr name=\"Retweet_Count\"           xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of times the tweet has been retweeted.\"/>");
				// The Retweeted_Status_Id element is split after its readonly attribute. The next
				// fragment completes it.
				S.Append("    <attr name=\"Retweeted_Status_Id\"     xs:type=\"string\"       readonly=\"true\"   ");
				S.Append("   required=\"false\"     desc=\"Id of the tweet which was retweeted by this one. Empty if the current tweet is not a retweet.\"/>");
				S.Append("    <attr name=\"Truncated\"               xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if this tweet has been truncated.\"/>");
				// The columns from Truncated to Scopes come from tweet metadata. All are read-only
				// and optional.
				S.Append("    <attr name=\"Filter_Level\"            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Indicates the maximum value that may be used and still stream this tweet.\"/>");
				S.Append("    <attr name=\"Possibly_Sensitive\"      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"This field is available only when a tweet contains a link. The meaning of the field does not pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.\"/>");
				S.Append("    <attr name=\"Withheld_Copyright\"      xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"When present and set to true, it indicates that this piece of content has been withheld due to a DMCA complaint.\"/>");
				S.Append("    <attr name=\"Withheld_Scope\"          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"When present, this column indicates whether the content being withheld is the status or a user.\"/>");
				S.Append("    <attr name=\"Withheld_In_Countries\"   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A list of uppercase, two-letter country codes of the countries this content is withheld from.\"/>");
				// Contributors is an aggregate column pointing at "/contributors", with a column
				// size of 5000.
				S.Append("    <attr name=\"Contributors\"            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/contributors\"           desc=\"An XML collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Coord");
				S.Append("inates_Coordinates\" xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The geographic coordinates of this tweet (longitude first, then latitude).\"/>");
				S.Append("    <attr name=\"Coordinates_Type\"        xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The type of coordinate, if applicable.\"/>");
				S.Append("    <attr name=\"Place_Full_Name\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The full name of the location of this tweet (city and state).\"/>");
				S.Append("   <attr name=\"Place_Country\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The country of origin of this tweet.\"/>");
				S.Append("   <attr name=\"Current_User_Retweet_Id\" xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Details the tweet Id of the authenticated user's own retweet (if it exists) of this tweet.\"/>");
				S.Append("    <attr name=\"Scopes\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A set of key-value pairs indicating the intended contextual delivery of the containing tweet. Currently used by Twitter's promoted products.\"/>");
				S.Append("    <attr name=\"In_Reply_To_Status_Id\"   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Represents the Id of the original status if this tweet is in reply to another.\"/>");
				// User_Id refers to Users.ID, and its desc names it as the WHERE-clause filter for
				// another user's retweets.
				S.Append("    <attr name=\"User_Id\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"             desc=\"Id of the user who made the tweet. Use this in the WHERE clause to get retweets for a specific user other than the authenticated user.\"/>");
				S.Append("    <attr name=\"User_Name\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"           desc=\"Name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Screen_Name\"        xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"User");
				S.Append("s.Screen_Name\"    desc=\"Screen name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Location\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Location of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Profile_URL\"        xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"URL to the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Profile_Image_Url\"  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"URL to the profile image for the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Mentions\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/user_mentions\"   desc=\"Mentions of other users in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"URLs\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/urls\"            desc=\"URLs in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Hashtags\"                xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"     other:relativexpath=\"/entities/hashtags\"        desc=\"Hashtags in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    ");
				S.Append("    <input name=\"NextPageToken\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// Min_ID and Max_ID repeat the inclusive numeric bounds seen in Mentions, worded
				// for retweets.
				S.Append("    <input name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only retweets that are equal to or newer than the");
				S.Append(" creation date of the specified Id will be returned. The Min_Id must be a valid number but does not need to be a valid retweet Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only retweets that are equal to or older than the creation date of the specified Id will be returned. The Max_Id must be a valid number but does not need to be a valid retweet Id.\"/>");
				S.Append("   <input name=\"Include_Entities\" description=\"Boolean indicating whether or not to include entities such as URLs, hashtags, and user mentions in the response.\" default=\"false\" values=\"true,false\"/>");
				S.Append(" </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 100 is the maximum number of results return per page. -->");
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"100\"/>");
				// GET sets limit 100 and operationname "twitterStatusRetweetsOfMe".
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusRetweetsOfMe\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "RETWEETS.RSD".
				tables["RETWEETS.RSD"] = S.ToString();
				// Short scripts are built with string concatenation instead of the builder. The
				// empty "" pieces add nothing to the text. Sys_Connect declares no columns and
				// only calls twitteradoTestConnection, with no output item and no push.
				tables["SYS_CONNECT.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">" + "" + "  </rsb:info>" +"" + "" + "  <rsb:call op=\"twitteradoTestConnection\"/>" + "" + "  </rsb:script>" ;
				// Sys_Indexes declares columns that describe indexes, plus one TableName input.
				// Its body pushes the output of the coreListIndexes operation, not
				// twitteradoOperation. The string holds tab characters, which become part of the
				// stored text.
				tables["SYS_INDEXES.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">" + "" + "    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />" + "" + "    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />" + "" + "    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />" + "" + "    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />" + "" + "    <attr name=\"TableName\"                    desc=\"The name of the table.\" />" + "" + "    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>" + "" + "    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />" + "" + "    <attr name=\"Type\"                         desc=\"The type of the column.\" />" + "" + "    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />" + "" + "" + "		<input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />" + "" + "  </rsb:info>" + "" + "  <rsb:push op=\"coreListIndexes\" />" + "" + "</rsb:script>" + "" + "" ;
				// A new builder starts the Trends script.
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Trends has a single GET block, so it can only be read.
				S.Append("  <rsb:info title=\"Trends\" description=\"Query the daily trending topics from Twitter.\">");
				// Per its desc, each ID combines a date and a number separated by " | ". The
				// column size is 100.
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           columnsize=\"100\" desc=\"A unique Id for the trending topic, denoted by the syntax Date | #\" />");
				S.Append("    <attr name=\"Date\"                  xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     desc=\"The date for the trending topic.\"/>");
				S.Append("    <attr name=\"Topic\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The name of the trending topic.\"/>");
				// Per its desc, supplying WoeId avoids an extra request that would otherwise fetch
				// it each time.
				S.Append("   <attr name=\"WoeId\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A Where on Earth Id for the location the topic is trending. Input this to keep from making an extra request to get the woeId from Twitter each time.\"/>");
				S.Append("   <attr name=\"Country\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The country the topic is trending in.\"/>");
				S.Append("   <attr name=\"CountryCode\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The country code the topic is trending in.\"/>");
				// Latitude and Longitude declare default values for where trends are searched.
				S.Append("   <attr name=\"Latitude\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The latitude where trends are being searched for.\"   default=\"40.7142\"/>");
				S.Append("   <attr name=\"Longitude\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The longitude where trends are being searched for.\"  default=\"-74.0064\"/>");
				S.Append("   <attr name=\"Search_Terms\"          xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The search terms you would need to search for this trending topic.\"/>");
				S.Append("   <attr name=\"Events\"                xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Any events associated with the to");
				S.Append("pic.\"/>");
				S.Append("   <attr name=\"Url\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A URL to the Twitter search for this topic.\"/>");
				S.Append("   <attr name=\"Promoted_Content\"      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Any promoted content that is associated with the topic.\"/>");
				S.Append(" </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				// Trends sets a limit of 100 without an XML comment, then operationname
				// "twitterTrends".
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"100\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterTrends\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "TRENDS.RSD".
				tables["TRENDS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Tweets is the broadest table. Per their descriptions, its inputs select the
				// user's own tweets, another user's tweets, a search, or a list. It also has POST
				// and DELETE blocks.
				S.Append("  <rsb:info title=\"Tweets\" description=\"Create, delete, and query status updates and tweets from the authenticated user.\">");
				S.Append("    ");
				// ID is writable. Per its desc, setting it on insert retweets an existing tweet.
				// IDLong here is typed string and read from "/id_str".
				S.Append("    <attr name=\"ID\"                              xs:type=\"string\"       readonly=\"false\"     key=\"true\"                                          columnsize=\"30\"                                                             desc=\"The Id of the status update or tweet. Set this value when inserting to retweet an existing tweet.\" />");
				S.Append("    <attr name=\"IDLong\"                          xs:type=\"string\"         readonly=\"false\"     required=\"false\"   other:relativexpath=\"/id_str\"                                                                              desc=\"The long type Id of the status update or tweet.\" />");
				// SearchTerms is a column flagged other:reflectvalue and other:appwizard, sized to
				// 200. Its description says it cannot be combined with Screen_Name or User_Id, and
				// that roughly 1500 results can come back.
				S.Append("    <attr name=\"SearchTerms\"                     xs:type=\"string\"       readony=\"true\"       required=\"false\"     other:reflectvalue=\"true\"      columnsize=\"200\"             other:appwizard=\"true\"                         description=\"The SearchTerms to search against. This cannot be used with the Screen_Name or User_Id inputs. For more information on using the advanced query operators, see the Twitter API documentation here: https://dev.twitter.com/docs/using-search. Roughly 1500 results can be returned using the SearchTerms.\"/>");
				S.Append("    <attr name=\"Created_At\"                      xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"                                                                                                                desc=\"When the tweet was made.\"/>");
				// Text is writable and maps to "full_text". Its element continues on the next
				// Append.
				S.Append("    <attr name=\"Text\"                            xs:type=\"string\"       readonly=\"false\"     required=\"false\"                                    other:outputname=\"full_text\"           ");
				S.Append("                                     desc=\"The text of the tweet.\"/>");
				S.Append("    <attr name=\"Lang\"                            xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Language code the tweet was made in.\"/>");
				S.Append("    <attr name=\"Source\"                          xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Source of the tweet.\"/>");
				S.Append("    <attr name=\"Favorited\"                       xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Boolean indicating if this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Favorite_Count\"                  xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The approximate number of times this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Retweeted\"                       xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Boolean indicating if this tweet has been retweeted.\"/>");
				S.Append("    <attr name=\"Retweet_Count\"                   xs:type=\"integer\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The number of times the tweet has been retweeted.\"/>");
				S.Append("    <attr name=\"Retweeted_Status_Id\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                               ");
				S.Append("                 desc=\"Id of the tweet which was retweeted by this one. Empty if the current tweet is not a retweet.\"/>");
				S.Append("    <attr name=\"Truncated\"                       xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Boolean indicating if this tweet has been truncated.\"/>");
				S.Append("    <attr name=\"Filter_Level\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Indicates the maximum value of the Filter_Level parameter that can be used and still stream this tweet.\"/>");
				S.Append("    <attr name=\"Possibly_Sensitive\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"This field is available only when a tweet contains a link. The meaning of the field does not pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.\"/>");
				S.Append("    <attr name=\"Withheld_Copyright\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"                                                                                                                desc=\"When present and set to true, indicates that this piece of content has been withheld due to a DMCA complaint.\"/>");
				S.Append("    <attr name=\"Withheld_Scope\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"When present, indicates whether the content being withheld is the status or a user.\"/>");
				S.Append("    <attr name=\"Withheld_In_Countries\"           xs:type=\"string");
				S.Append("\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"A list of uppercase, two-letter country codes this content is withheld from.\"/>");
				// Contributors is an aggregate on "/contributors", sized to 5000.
				S.Append("    <attr name=\"Contributors\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:isaggregate=\"true\"       columnsize=\"5000\"            other:relativexpath=\"/contributors\"            desc=\"An XML collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.\"/>");
				S.Append("    <attr name=\"Coordinates_Coordinates\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The geographic coordinates of this tweet (longitude first, then latitude).\"/>");
				S.Append("    <attr name=\"Coordinates_Type\"                xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The type of coordinate, if applicable.\"/>");
				S.Append("    <attr name=\"Place_Full_Name\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The full name of the location of this tweet (city and state).\"/>");
				S.Append("   <attr name=\"Place_Country\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"The country of origin of this tweet.\"/>");
				S.Append("   <attr name=\"Current_User_Retweet_Id\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                           ");
				S.Append("                                     desc=\"Details the tweet Id of the authenticated user's own retweet (if it exists) of this tweet.\"/>");
				S.Append("    <attr name=\"Scopes\"                          xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"A set of key-value pairs indicating the intended contextual delivery of the containing tweet. Currently used by Twitter's promoted products.\"/>");
				S.Append("    <attr name=\"In_Reply_To_Status_Id\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                desc=\"Represents the Id of the original status if this tweet is in reply to another.\"/>");
				// The From_User_* columns read from paths under "/user", for example
				// "/user/screen_name" for From_User_Screen_Name. Per their desc, Id and screen
				// name also serve as WHERE-clause filters.
				S.Append("    <attr name=\"From_User_Id\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"                                      other:relativexpath=\"/user/id\"                 desc=\"Id of the user who made the tweet. Use this in the WHERE clause to get tweets for the specified user.\"/>");
				S.Append("    <attr name=\"From_User_Screen_Name\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Screen_Name\"                             other:relativexpath=\"/user/screen_name\"         desc=\"Screen name of the user who made the tweet. Use this in the WHERE clause to get tweets for the specified user.\"/>");
				S.Append("    <attr name=\"From_User_Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Name\"                                    other:relativexpath=\"/user/name\"                desc=\"Name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"From_User_Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                              ");
				S.Append("                  other:relativexpath=\"/user/location\"            desc=\"Location of the user who made the tweet.\"/>");
				S.Append("   <attr name=\"From_User_Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                other:relativexpath=\"/user/url\"                 desc=\"URL to the user who made the tweet. This is not returned when a SearchTerms is specified.\"/>");
				S.Append("   <attr name=\"From_User_Profile_Image_Url\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                other:relativexpath=\"/user/profile_image_url\"   desc=\"URL to the profile image for the from user.\"/>");
				// To_User_Id and To_User_Screen_Name refer to Users but have no relativexpath.
				S.Append("    <attr name=\"To_User_Id\"                      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.ID\"                                                                                      desc=\"Id of the user who made the tweet. Use this in the WHERE clause to get tweets for the specified user.\"/>");
				S.Append("    <attr name=\"To_User_Screen_Name\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"     references=\"Users.Screen_Name\"                                                                             desc=\"Screen name of the user who made the tweet.\"/>");
				S.Append("    <attr name=\"User_Mentions\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     columnsize=\"5000\"              other:isaggregate=\"true\"    other:relativexpath=\"/entities/user_mentions\"   desc=\"Mentions of other users in the tweet, returned as an XML aggregate.\"/>");
				S.Append("    <attr name=\"URLs\"                            xs:type=\"string\"       readonly=\"true\"      required=\"false\"     columnsize=\"5000\"              other:isaggregate=\"true\"    other:relativexpath=\"/entities/urls\"            desc=\"URLs in the tweet, returned as an XML aggregate.\"/>");
				S.Append("    <attr name=\"Hashtag");
				S.Append("s\"                        xs:type=\"string\"       readonly=\"true\"      required=\"false\"     columnsize=\"5000\"              other:isaggregate=\"true\"    other:relativexpath=\"/entities/hashtags\"        desc=\"Hashtags in the tweet, returned as an XML aggregate.\"/>");
				// Media is an extra aggregate on "/entities/media" that the other tweet tables do
				// not declare.
				S.Append("    <attr name=\"Media\"                           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     columnsize=\"5000\"              other:isaggregate=\"true\"    other:relativexpath=\"/entities/media\"           desc=\"Media in the tweet, returned as an XML aggregate.\"/>");
				S.Append("    ");
				S.Append("    <input name=\"NextPageToken\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"                                                                                                                                       desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified when using the NextPageToken.\"/>");
				// Min_ID and Max_ID give inclusive numeric bounds, as in Mentions.
				S.Append("    <input name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or newer than the creation date of the specified Id will be returned. The Min_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only tweets that are equal to or older than the creation date of the specified Id will be returned. The Max_Id must be a valid number but does not need to be a valid tweet Id.\"/>");
				S.Append("   <input name=\"Include_Entities\" description=\"Boolean indicating whether or not to include entities such as URLs, hashtags, and user mentions in the response.\" default=\"false\" values=\"true,false\"/>");
				S.Append("   <input name=\"Include_Retweets\" description=");
				// Per this text, Include_Retweets only matters for the user's own tweets, another
				// user's tweets, or a list. It has no effect with SearchTerms.
				S.Append("\"Boolean indicating whether or not to include retweets in the result set. Only useful when no filters are specified (listing own tweets), From_User_Id, From_User_Screen_Name are specified (listing a user's tweets) or when List_Id is specified (listing the tweets from a list of User ids). Has no effect when used with SearchTerms. By default twitter includes retweets.\" default=\"true\" values=\"true,false\"/>");
				// Result_Type lists "popular,recent" and applies only with SearchTerms.
				S.Append("   <input name=\"Result_Type\" description=\"Indicates the type of results to return when using a SearchTerms. Currently Twitter has only popular and recent results.\" value=\"popular,recent\" other:appwizard=\"true\"/>");
				// List_Id, Slug, Owner_User_Id and Owner_Screen_Name pick a list. Slug needs an
				// owner to identify the list when List_Id is absent.
				S.Append("   <input name=\"List_Id\" description=\"Used to specify the list Id to retrieve tweets from. This value does not work with SearchTerms, Screen_Name, or User_Id.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Slug\" description=\"Alternative method of specifying a list. Use this in with an Owner_User_Id and Owner_Screen_Name to specify a list without a List_Id.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Owner_User_Id\" description=\"Alternative method of specifying a list. Use this with a Slug to specify a list without the list Id.\" other:appwizard=\"true\"/>");
				S.Append("  <input name=\"Owner_Screen_Name\" description=\"Alternative method of specifying a list. Use this with a Slug to specify a list without the List_Id.\" other:appwizard=\"true\"/>");
				// Per its text, Geocode is written as Lat,Long,Radius and only applies together
				// with SearchTerms.
				S.Append("  <input name=\"Geocode\" description=\"If this parameter is used with a SearchTerms, the query will return tweets from the specified geographical location. The geocode is specified in this manner: Lat,Long,Radius. For example: 37.781157,-122.398720,25mi\" other:appwizard=\"true\"/>");
				S.Append("   <input name=\"RetweetId\" description=\"When making a new tweet, specify this value to retweet the specified tweet.\"/>");
				// MediaId# and MediaFilePath# end in "#". Their text allows up to 4 photos, 1
				// animated GIF or 1 video per tweet.
				S.Append("  <input name=\"MediaId#\" description=\"The media Ids to associate with the tweet. You may include up to 4 photos or 1 animated GIF or 1 video in a tweet.\"/>");
				S.Append("  <input name=\"MediaFilePath#\" description=\"");
				S.Append("The media file path to associate with the tweet. You may include up to 4 photos or 1 animated GIF or 1 video in a tweet.\"/>");
				S.Append("   ");
				// EnvType defaults to "30day", with the values "30day,fullarchive". DevEnvironment
				// names a dev environment for the premium endpoints.
				S.Append("    <input name=\"EnvType\" desc=\"The environment type you want to use.\" default=\"30day\" values=\"30day,fullarchive\" />");
				S.Append("   <input name=\"DevEnvironment\" desc=\"To begin using the new Premium APIs, you need to setup one or more dev environments for the endpoint and connect it to an app.\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 100 is the maximum number of results returned per page using the SearchTerms. -->");
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"100\"/>");
				// GET sets limit 100 and operationname "twitterStatusHomeTimeline". This one
				// operation name is used for every read of Tweets, whatever inputs are given.
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusHomeTimeline\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// MERGE throws code 300, so tweets can be created or deleted through this script
				// but not updated.
				S.Append("  <rsb:script method=\"MERGE\">");
				S.Append("    <rsb:throw code=300 desc=\"Updates cannot be performed on tweets.\"/>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// POST maps to "twitterStatusUpdate". Per the ID and RetweetId text, this either
				// posts a new tweet or retweets one.
				S.Append("  <rsb:script method=\"POST\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusUpdate\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  ");
				// DELETE maps to "twitterStatusDelete".
				S.Append("  <rsb:script method=\"DELETE\">");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusDelete\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "TWEETS.RSD".
				tables["TWEETS.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// TweetStream columns declare no readonly or required attributes, unlike the other
				// tables.
				S.Append("  <rsb:info title=\"TweetStream\" description=\"Query public data flowing through Twitter.\">");
				S.Append("    ");
				S.Append("    <attr name=\"ID\"                            xs:type=\"string\"       columnsize=\"30\" desc=\"The Id of the status update or tweet. Set this value when inserting to retweet an existing tweet.\" />");
				S.Append("    <attr name=\"Created_At\"                    xs:type=\"datetime\"                                                                                           desc=\"When the tweet was made.\"/>");
				S.Append("    <attr name=\"Text\"                          xs:type=\"string\"                                                                                             desc=\"The text of the tweet.\"/>");
				S.Append("    <attr name=\"Lang\"                          xs:type=\"string\"                                                                                             desc=\"Language code the tweet was made in.\"/>");
				S.Append("    <attr name=\"Source\"                        xs:type=\"string\"                                                                                             desc=\"Source of the tweet.\"/>");
				S.Append("    <attr name=\"Favorited\"                     xs:type=\"boolean\"                                                                                            desc=\"Boolean indicating if this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Favorite_Count\"                xs:type=\"integer\"                                                                                            desc=\"The approximate number of times this tweet has been favorited.\"/>");
				S.Append("    <attr name=\"Retweeted\"                     xs:type=\"boolean\"                                                                                            desc=\"Boolean indicating if this tweet has been retweeted.\"/>");
				S.Append("    <attr name=\"Retweet_Count\"                 xs:type=\"integer\"                                                                                            desc=\"The");
				S.Append(" number of times the tweet has been retweeted.\"/>");
				S.Append("    <attr name=\"Retweeted_Status_Id\"           xs:type=\"string\"                                                                                             desc=\"Id of the tweet which was retweeted by this one. Empty if the current tweet is not a retweet.\"/>");
				S.Append("    <attr name=\"Truncated\"                     xs:type=\"boolean\"                                                                                            desc=\"Boolean indicating if this tweet has been truncated.\"/>");
				S.Append("    <attr name=\"Filter_Level\"                  xs:type=\"string\"                                                                                             desc=\"Indicates the maximum value of the Filter_Level parameter that can be used and still stream this tweet.\"/>");
				S.Append("    <attr name=\"Possibly_Sensitive\"            xs:type=\"string\"                                                                                             desc=\"This field is available only when a tweet contains a link. The meaning of the field does not pertain to the tweet content itself, but instead it is an indicator that the URL contained in the tweet may contain content or media identified as sensitive content.\"/>");
				// Contributors and the entity aggregates follow the same path pattern as Tweets,
				// each sized to 5000.
				S.Append("   <attr name=\"Contributors\"                  xs:type=\"string\"       other:isaggregate=\"true\"           other:relativexpath=\"/contributors\"                desc=\"A JSON collection of user objects (usually only one) indicating users who contributed to the authorship of the tweet, on behalf of the official tweet author.\"      columnsize=\"5000\"/>");
				S.Append("   <attr name=\"Coordinates_Coordinates\"       xs:type=\"string\"                                                                                             desc=\"The geographic coordinates of this tweet (longitude first, then latitude).\"/>");
				S.Append("    <attr name=\"Coordinates_Type\"              xs:type=\"string\"                                                                                    ");
				S.Append("         desc=\"The type of coordinate, if applicable.\"/>");
				S.Append("   <attr name=\"Place_Full_Name\"               xs:type=\"string\"                                                                                             desc=\"The full name of the location of this tweet (city and state).\"/>");
				S.Append("  <attr name=\"Place_Country\"                 xs:type=\"string\"                                                                                             desc=\"The country of origin of this tweet.\"/>");
				S.Append("  <attr name=\"Current_User_Retweet_Id\"       xs:type=\"string\"                                                                                             desc=\"Details the tweet Id of the authenticated users own retweet (if it exists) of this tweet.\"/>");
				S.Append("    <attr name=\"In_Reply_To_Status_Id\"         xs:type=\"string\"                                                                                             desc=\"Represents the Id of the original status if this tweet is in reply to another.\"/>");
				// In_Reply_To_User_Id appears only in this table.
				S.Append("    <attr name=\"In_Reply_To_User_Id\"           xs:type=\"string\"                                                                                             desc=\"Represents the Id of the original user if this tweet is in reply to another.\"/>");
				S.Append("   <attr name=\"From_User_Id\"                  xs:type=\"string\"       references=\"Users.ID\"              other:relativexpath=\"/user/id\"                     desc=\"Id of the user who made the tweet. Use this in the WHERE clause to get tweets for the specified user.\"/>");
				S.Append("   <attr name=\"From_User_Screen_Name\"         xs:type=\"string\"       references=\"Users.Screen_Name\"     other:relativexpath=\"/user/screen_name\"            desc=\"Screen name of the user who made the tweet. Use this in the WHERE clause to get tweets for the specified user.\"/>");
				S.Append("   <attr name=\"From_User_Name\"                xs:type=\"string\"       references=\"Users.Name\"            other:relativexpath=\"/user/name\"                   desc=\"Name of t");
				S.Append("he user who made the tweet.\"/>");
				S.Append("   <attr name=\"From_User_Location\"            xs:type=\"string\"                                          other:relativexpath=\"/user/location\"               desc=\"Location of the user who made the tweet.\"/>");
				S.Append("   <attr name=\"From_User_Profile_URL\"         xs:type=\"string\"                                          other:relativexpath=\"/user/url\"                    desc=\"URL to the user who made the tweet. This is not returned when a SearchTerms is specified.\"/>");
				S.Append(" <attr name=\"From_User_Profile_Image_Url\"   xs:type=\"string\"                                          other:relativexpath=\"/user/profile_image_url\"      desc=\"URL to the profile image for the from user.\"/>");
				S.Append("   <attr name=\"User_Mentions\"                 xs:type=\"string\"       other:isaggregate=\"true\"           other:relativexpath=\"/entities/user_mentions\"      desc=\"Mentions of other users in the tweet, returned as an JSON aggregate.\"  columnsize=\"5000\"/>");
				S.Append("   <attr name=\"URLs\"                          xs:type=\"string\"       other:isaggregate=\"true\"           other:relativexpath=\"/entities/urls\"               desc=\"URLs in the tweet, returned as an XML aggregate.\"   columnsize=\"5000\"/>");
				S.Append("    <attr name=\"Hashtags\"                      xs:type=\"string\"       other:isaggregate=\"true\"           other:relativexpath=\"/entities/hashtags\"           desc=\"Hashtags in the tweet, returned as an XML aggregate.\"    columnsize=\"5000\"/>");
				S.Append("    ");
				// Follow, Track, Language and Locations are declared as columns, and
				// other:supportedoperators limits each to "=". Filters on them are therefore
				// equality only.
				S.Append("    <attr name=\"Follow\"                        xs:type=\"string\"                                                                                             description=\"A comma separated list of user IDs, indicating the users whose Tweets should be delivered on the stream. Following protected users is not supported.\"           other:supportedoperators=\"=\"/>");
				S.Append("   <attr name=\"Track\"                         xs:type=\"string\"                                                                           ");
				S.Append("                  description=\"A comma separated list of phrases which will be used to determine what Tweets will be delivered on the stream.\"                                                 other:supportedoperators=\"=\"/>");
				// Language takes comma-separated BCP 47 identifiers. The apostrophe is written as
				// the XML entity &apos; so it does not end the attribute.
				S.Append("   <attr name=\"Language\"                      xs:type=\"string\"                                                                                             description=\"Setting this parameter to a comma-separated list of BCP 47 language identifiers corresponding to any of the languages listed on Twitter&apos;s advanced search page will only return Tweets that have been detected as being written in the specified languages. \"                          other:supportedoperators=\"=\"/>");
				S.Append("   <attr name=\"Locations\"                     xs:type=\"string\"                                                                                             description=\"A comma separated list of longitude,latitude pairs specifying a set of bounding boxes to filter Tweets by. Only geolocated Tweets falling within the requested bounding boxes will be included unlike the Search API, the location of the user field is not used to filter Tweets.\"         other:supportedoperators=\"=\"/>");
				// Per its text, BackfillCount accepts 1 to 150000 or -1 to -150000. A positive
				// value continues live after the backfill, and a negative value disconnects after
				// it.
				S.Append("  <input name=\"BackfillCount\"                description=\"When reconnecting to a streaming endpoint, the count parameter may included to attempt to backfill missed messages which occurred during the disconnect period. The supplied value may be an integer from 1 to 150000 or from -1 to -150000. If a positive number is specified, the stream will transition to live values once the backfill has been delivered to the client. If a negative number is specified, the stream will disconnect once the backfill has been delivered to the client.\"        other:supportedoperators=\"=\"/>");
				// Filter_Level defaults to "none", with the values "none,low,medium". The values
				// list is split mid-word across two Appends.
				S.Append("  <input name=\"Filter_Level\"                 description=\"Returned amount of tweets. The default value is none, which includes all available Tweets.\"        other:supportedoperators=\"=\" values=\"none,l");
				S.Append("ow,medium\"    default=\"none\"/>");
				S.Append("      ");
				S.Append("  </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				// TweetStream sets no _input.limit. Its GET block only sets operationname
				// "twitterStatusStreaming".
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterStatusStreaming\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("   </rsb:script>");
				// Stored under "TWEETSTREAM.RSD".
				tables["TWEETSTREAM.RSD"] = S.ToString();
				S = new StringBuilder();
				S.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">");
				// Users finds users by SearchTerms, Id or Screen_Name and has only a GET block.
				S.Append("  <rsb:info title=\"Users\" description=\"Query a list of users based on the SearchTerms, Id, or Screen_Name.\">");
				// Per its desc, ID accepts a comma-separated list of Ids in a WHERE clause to
				// fetch several users at once.
				S.Append("    <attr name=\"ID\"                    xs:type=\"string\"       readonly=\"true\"      key=\"true\"           columnsize=\"30\" desc=\"The Id of the user. A comma-separated list of user Ids may be used in the WHERE clause to get data about multiple users.\" />");
				// SearchTerms is flagged other:reflectvalue and other:appwizard. Per its desc, it
				// can return up to 1000 results.
				S.Append("   <attr name=\"SearchTerms\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     other:reflectvalue=\"true\"      desc=\"A SearchTerms to use while searching users. This can return up to 1000 results.\" other:appwizard=\"true\"/> ");
				S.Append("   <attr name=\"Name\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The name of the user.\"/>");
				// Screen_Name is required and, like ID, accepts a comma-separated list.
				S.Append("   <attr name=\"Screen_Name\"           xs:type=\"string\"       readonly=\"true\"      required=\"true\"      desc=\"The screen name of the user. A comma-separated list of screen names may be used in the WHERE clause to get data about multiple users.\" />");
				S.Append("    <attr name=\"Location\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The location of the user.\"/>");
				S.Append("    <attr name=\"Profile_URL\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The URL for the user's profile.\"/>");
				S.Append("    <attr name=\"Profile_Image_URL\"     xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The URL for the image of the user.\"/>");
				S.Append("    <attr name=\"Protected\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"The privacy flag of the user. If true, then the user's account is private and only their approved followers can read their tweets or see extended information about them.\"/>");
				S.Append("    <attr name=\"Lang\"                  xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The ISO language code o");
				S.Append("f the user.\"/>");
				S.Append("    <attr name=\"Created_At\"            xs:type=\"datetime\"     readonly=\"true\"      required=\"false\"     desc=\"When the user account was created.\"/>");
				S.Append("    <attr name=\"Friends_Count\"         xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of people this user is following.\"/>");
				S.Append("    <attr name=\"Followers_Count\"       xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of followers the user has.\"/>");
				S.Append("    <attr name=\"Favourites_Count\"      xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of favorites the user has.\"/>");
				S.Append("    <attr name=\"Statuses_Count\"        xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of status updates or tweets the user has made.\"/>");
				S.Append("    <attr name=\"UTC_Offset\"            xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The Coordinated Universal Time offset for the user in seconds.\"/>");
				S.Append("    <attr name=\"Time_Zone\"             xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The time zone of the user.\"/>");
				S.Append("    <attr name=\"Notifications\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has notifications enabled.\"/>");
				S.Append("    <attr name=\"Geo_Enabled\"           xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has geo-enabled turned on in their profile.\"/>");
				S.Append("    <attr name=\"Verified\"              xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user account has been verified.\"/>");
				S.Append("    <attr name=\"Following\"             xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user is following you.\"/>");
				S.Append("    <attr name=\"Contributors_Enabled\"  xs:type=\"boolean\"      readonly=\"true\"    ");
				S.Append("  required=\"false\"     desc=\"Boolean indicating if contributors are enabled for the account. Typically used in multiuser accounts.\"/>");
				S.Append("    <attr name=\"Follow_Request_Sent\"   xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"If the user is a protected user, this column indicates if the authenticated user has sent a request to follow them.\"/>");
				S.Append("    <attr name=\"Listed_Count\"          xs:type=\"integer\"      readonly=\"true\"      required=\"false\"     desc=\"The number of public lists a user is listed in. -1 if unknown.\"/>");
				S.Append("    <attr name=\"Is_Translator\"         xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user contributes to translating Twitter in other languages.\"/>");
				S.Append("   <attr name=\"Description\"           xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The description of the user.\"/>");
				S.Append("   <attr name=\"Url\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"A URL to the user page on Twitter.\"/>");
				S.Append("   <attr name=\"Default_Profile\"       xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user is using the default profile design/theme.\"/>");
				S.Append("   <attr name=\"Default_Profile_Image\" xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user is using the default Twitter profile image.\"/>");
				// The Profile_* theme columns that follow are read-only strings or booleans
				// describing the user's profile design.
				S.Append("   <attr name=\"Profile_Background_Color\"                   xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Background color for the user's theme.\"/>");
				S.Append("   <attr name=\"Profile_Background_Image_Url\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"HTTP URL for the user's background image in their theme settings.\"/>");
				S.Append("   <attr name=\"Profile_Background_Image_Url_Https\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc");
				S.Append("=\"HTTPS URL for the user's background image in their theme settings.\"/>");
				S.Append("   <attr name=\"Profile_Background_Tile\"                    xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has used the Tile Background checkbox in their theme settings.\"/>");
				S.Append("   <attr name=\"Profile_Image_Url_Https\"                    xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"HTTPS URL for the user's profile image.\"/>");
				S.Append("   <attr name=\"Profile_Link_Color\"                         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Hexadecimal color code for the user's links.\"/>");
				S.Append("   <attr name=\"Profile_Sidebar_Border_Color\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The sidebar border color for the user.\"/>");
				S.Append("   <attr name=\"Profile_Sidebar_Fill_Color\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The sidebar fill color for the user.\"/>");
				S.Append("   <attr name=\"Profile_Text_Color\"                         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"The hexadecimal color code for text in the user's settings.\"/>");
				S.Append("   <attr name=\"Profile_Use_Background_Image\"               xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user is using the background image.\"/>");
				S.Append("   <attr name=\"Show_All_Inline_Media\"                      xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"Boolean indicating if the user has enabled viewing all in-line media (pictures, videos, etc).\"/>");
				S.Append("   ");
				S.Append("    <input name=\"NextPageToken\"         xs:type=\"string\"       readonly=\"true\"      required=\"false\"     desc=\"An identifier to retrieve the next page of results. Specify only if an error occurs during the original request. Make sure any criteria specified in the original request are still specified wh");
				S.Append("en using the NextPageToken.\"/>");
				// Per its description, User_ID accepts a comma-separated list of at most 100 Ids
				// per request.
				S.Append("    <input name=\"User_ID\" description=\"The Id of the user to return results for. This can be used in the WHERE clause of an SQL statement as a comma-separated list. Only up to 100 user Ids can be submitted per request.\" other:appwizard=\"true\" />");
				S.Append("    <input name=\"Min_ID\" desc=\"Specifies the lowest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only users that are equal to or newer than the creation date of the specified Id will be returned. The Min_Id must be a valid number but does not need to be a valid user Id.\"/>");
				S.Append("   <input name=\"Max_ID\" desc=\"Specifies the highest Id to return results for. Ids are stored in increasing numerical order, so specifying this value means that only users that are equal to or older than the creation date of the specified Id will be returned. The Max_Id must be a valid number but does not need to be a valid user Id.\"/>");
				S.Append(" </rsb:info>");
				S.Append("  <rsb:script method=\"GET\">");
				S.Append("    <!-- 20 is the maximum number of results that will return per page when specifying the SearchTerms. -->");
				// GET sets limit 20 and operationname "twitterUserLookup".
				S.Append("    <rsb:set attr=\"_input.limit\" value=\"20\"/>");
				S.Append("    <rsb:set attr=\"operationname\" value=\"twitterUserLookup\"/>");
				S.Append("    <rsb:call op=\"twitteradoOperation\" output=\"out\">");
				S.Append("      <rsb:push item=\"out\"/>");
				S.Append("    </rsb:call>");
				S.Append("  </rsb:script>");
				S.Append("  </rsb:script>");
				// Stored under "USERS.RSD". This is the last script built with the builder; the
				// remaining entries are single concatenated strings.
				tables["USERS.RSD"] = S.ToString();
				// GeoSearch is a procedure, stored with an ".RSB" key. Its info section lists
				// input and output elements instead of attr columns. Its body sets operationname
				// "twitterGeoSearch" with no method block around it. It then pushes the call's
				// output using an rsb:push with no item attribute.
				tables["GEOSEARCH.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "	<rsb:info title=\"GeoSearch\" description=\"Run a geo-search against the Twitter service.\">" + "" + "		<input name=\"Latitude\" description=\"The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to 90.0 inclusive. (North is positive.) It will also be ignored if there is not a corresponding Longitude input.\" /> " + "		<input name=\"Longitude\" description=\"The longitude to search around. The valid ranges for longitude are -180.0 to 180.0 inclusive. (East is positive). This parameter will be ignored if it is outside that range, if it is not a number, if Geo_Enabled is disabled, or if there not a corresponding Latitude input. \" /> " + "		<input name=\"IP\" description=\"An IP address. Used when attempting to fix geo-location based off of the user.\" /> " + "		<input name=\"Accuracy\" description=\"A hint on the region in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. \" /> " + "		<input name=\"ContainedWithin\" description=\"The place Id that you would like to restrict the search results to. Setting this value means only places within the given place Id will be found.\" /> " + "		<input name=\"Granularity\" description=\"The minimal granularity of place types to return. Valid values are poi, neighborhood, city, admin, or country. If no granularity is provided for the request, neighborhood is assumed. Setting this to city, for example, will find places that have a type of city, admin, or country. \" /> " + "		<input name=\"MaxResults\" description=\"A hint as to the number of results to return. This does not guarantee that the number of results returned will equal MaxResults, but instead informs how many nearby results to return.\" /> " + "		<input name=\"Query\" description=\"Free-form text to match against while executing a geo-based query. This parameter is best suited for finding nearby locations by name. Note that the query must be URL encoded.\" />" + "        " + "        <output name=\"Id\" desc=\"The place Id.\"/> " + "		<output name=\"Name\" desc=\"Name of the place.\"/> " + "		<output name=\"Country\" desc=\"The country name where the coordinates are located.\"/> " + "		<output name=\"CountryCode\" desc=\"The code for the country.\"/> " + "		<output name=\"FullName\" desc=\"Full name of the place.\"/> " + "		<output name=\"Latitude\" desc=\"The latitude of the place.\"/> " + "		<output name=\"Longitude\" desc=\"The longitude of the place.\"/> " + "		<output name=\"PlaceType\" desc=\"The type of place (city, neighborhood, etc.)\"/> " + "	</rsb:info>" + "		<rsb:set attr=\"operationname\" value=\"twitterGeoSearch\"/>" + "      <rsb:call op=\"twitteradoOperation\" output=\"out\">" + "      <rsb:push/>" + "	</rsb:call>" + "</rsb:script>";
				// GetOAuthAccessToken calls twitteradoGetAccessToken and copies out.secret_key and
				// out.access_token into a new item, toout. The def('') filters give an empty
				// string when a field is missing. expiresin is set to the constant -1. Per its
				// description, WEB mode takes the AuthToken, AuthKey and Verifier from
				// GetOAuthAuthorizationUrl, so that procedure must run first. AuthMode defaults to
				// APP.
				tables["GETOAUTHACCESSTOKEN.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "	  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with Twitter. If using a Windows application, set AuthMode to APP. If using a Web App, set AuthMode to WEB and specify the AuthToken, AuthKey, and Verifier returned by GetOAuthAuthorizationUrl.\">" + "    <input name=\"AuthMode\"  description=\"Enter either APP or WEB. The type of authentication mode to use. Set to APP to get authentication tokens via a Windows app (.exe). Set to WEB to get authentication tokens via a Web app.\" default=\"APP\"/>" + "	    <input name=\"AuthToken\" description=\"The authentication token returned by GetOAuthAuthorizationUrl. Required for only the Web AuthMode.\"/>" + "    <input name=\"AuthKey\"   description=\"The AuthKey returned by GetOAuthAuthorizationUrl. Required for only the Web AuthMode.\"/>" + "    <input name=\"Verifier\"  description=\"The verifier token returned by Twitter after using the URL obtained with GetOAuthAuthorizationURL. Required for only the Web AuthMode.\"/>" + "    <input name=\"State\"              desc=\"Any value that you wish to be sent with the callback.\"/>" + "    " + "    <output name=\"OAuthAccessToken\"       description=\"The OAuth access token.\"/>" + "    <output name=\"OAuthAccessTokenSecret\" description=\"The OAuth access token secret.\"/>" + "    <output name=\"ExpiresIn\"              description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>" + "  </rsb:info>" + "	  <rsb:set attr=\"operationname\" value=\"twitterAuth\"/>" + "    <rsb:call op=\"twitteradoGetAccessToken\" output=\"out\">" + "    <rsb:set attr=\"toout.oauthaccesstokensecret\" value=\"[out.secret_key | def('')]\"/>" + "    <rsb:set attr=\"toout.oauthaccesstoken\" value=\"[out.access_token | def('')]\"/>" + "    <rsb:set attr=\"toout.expiresin\" value=\"-1\"/>" + "    <rsb:push item=\"toout\"/>" + "  </rsb:call>" + "  </rsb:script>";
				// GetOAuthAuthorizationURL runs "twitterGetUserAuthorizationURL" and renames the
				// output fields: out.token becomes authtoken, out.secret_key becomes authkey, and
				// out.url stays url. Each defaults to an empty string.
				tables["GETOAUTHAUTHORIZATIONURL.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "	  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the authorization URL, AuthToken, and AuthKey from Twitter. Navigate to the authorization URL in an Internet browser. This will return a verifier token that you will need to use as input along with the AuthToken for the GetOAuthAccessToken stored procedure.\">" + "	" + "    <input name=\"CallbackURL\" desc=\"The URL that Twitter will return to after the user has authorized your app.\"/>" + "    <input name=\"State\"              desc=\"Any value that you wish to be sent with the callback.\"/>" + "    " + "    <output name=\"URL\" desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize your Twitter app with.\"/>" + "    <output name=\"AuthToken\" desc=\"A token used as input for the GetOAuthAccessToken stored procedure to verify the request and obtain the OAuth access token.\"/>" + "    <output name=\"AuthKey\" desc=\"A key used as input for the GetOAuthAccessToken stored procedure to verify the request and obtain the OAuth access token.\"/>" + "  </rsb:info>" + "	" + "	  <rsb:set attr=\"operationname\" value=\"twitterGetUserAuthorizationURL\"/>" + "    <rsb:call op=\"twitteradoOperation\" output=\"out\">" + "    <rsb:set attr=\"toout.authtoken\" value=\"[out.token | def('')]\"/>" + "    <rsb:set attr=\"toout.authkey\" value=\"[out.secret_key | def('')]\"/>" + "    <rsb:set attr=\"toout.url\" value=\"[out.url | def('')]\"/>" + "    <rsb:push item=\"toout\"/>" + "  </rsb:call>" + "  </rsb:script>";
				// GetRemainingRequests copies five fields from the "twitterRateLimitStatus" output
				// into toout, each with an empty-string default, so a field missing from the
				// response still appears, empty, in the pushed item. Per its text, Resources takes
				// a comma-separated list.
				tables["GETREMAININGREQUESTS.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "	  <rsb:info title=\"GetRemainingRequests\" description=\"Returns the number of remaining requests that can be made to Twitter and how long until the request limit is reset.\">" + "    <input name=\"Resources\" desc=\"A comma-separated list of the resources you want to request rate limit information about. For example: search,users,statuses\" /> " + "    " + "    <output name=\"Remaining_Requests\" desc=\"The number of remaining API requests.\"/> " + "		" + "    <output name=\"Reset_Time\" desc=\"When your available API requests will reset.\"/>" + "	  <output name=\"Reset_Time_Seconds\" desc=\"The time in seconds since 1/1/1970 when your remaining API requests will be reset.\"/> " + "			" + "	  <output name=\"Limit\" desc=\"Your limit of total API requests per window. At the moment, each window is 15 minutes.\"/>" + "    <output name=\"Api_Request\" desc=\"The API request the rate limit information returned goes with.\"/> " + "			" + "	  </rsb:info>" + "		<rsb:set attr=\"operationname\" value=\"twitterRateLimitStatus\"/>" + "    <rsb:call op=\"twitteradoOperation\" output=\"out\">" + "    <rsb:set attr=\"toout.remaining_requests\" value=\"[out.remaining_requests | def('')]\"/>" + "    <rsb:set attr=\"toout.reset_time\" value=\"[out.reset_time | def('')]\"/>" + "    <rsb:set attr=\"toout.limit\" value=\"[out.limit | def('')]\"/>" + "    <rsb:set attr=\"toout.reset_time_seconds\" value=\"[out.reset_time_seconds | def('')]\"/>" + "    <rsb:set attr=\"toout.api_request\" value=\"[out.api_request | def('')]\"/>" + "    <rsb:push item=\"toout\"/>" + "  </rsb:call>" + "  </rsb:script>";
				// ReverseGeoSearch has the same inputs and outputs as GeoSearch, minus IP,
				// ContainedWithin and Query, and sets operationname "twitterGeoReverseGeocode".
				tables["REVERSEGEOSEARCH.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "" + "	<rsb:info title=\"ReverseGeoSearch\" description=\"Reverse-searches a place based on the specified latitude and longitude.\">" + "		<input name=\"Accuracy\" description=\"A hint on the region in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. \" /> " + "		<input name=\"Granularity\" description=\"This is the minimal granularity of place types to return. Valid values are poi, neighborhood, city, admin, or country. If no granularity is provided for the request, neighborhood is assumed. Setting this to city, for example, will find places that have a type of city, admin, or country. \" /> " + "		<input name=\"Latitude\" description=\"The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to 90.0 inclusive. (North is positive.) It will also be ignored if there is not a corresponding Longitude input.\" /> " + "		<input name=\"Longitude\" description=\"The longitude to search around. The valid ranges for longitude are -180.0 to  180.0 inclusive. (East is positive.) This parameter will be ignored if it is outside that range, if it is not a number, if Geo_Enabled is disabled, or if there not a corresponding Latitude input.\" /> " + "		<input name=\"MaxResults\" description=\"A hint as to the number of results to return. This does not guarantee that the number of results returned will equal MaxResults, but instead informs how many nearby results to return.\" />     " + "		<output name=\"Id\" desc=\"The place Id.\"/> " + "		<output name=\"Name\" desc=\"Name of the place.\"/> " + "		<output name=\"Country\" desc=\"The country name where the coordinates are located.\"/> " + "		<output name=\"CountryCode\" desc=\"The code of the country.\"/> " + "		<output name=\"FullName\" desc=\"Full name of the place.\"/> " + "		<output name=\"Latitude\" desc=\"The latitude of the place.\"/> " + "		<output name=\"Longitude\" desc=\"The longitude of the place.\"/> " + "		<output name=\"PlaceType\" desc=\"The type of place (i.e., city, neighborhood, etc.)\"/> " + "	</rsb:info>" + "  <rsb:set attr=\"operationname\" value=\"twitterGeoReverseGeocode\"/>" + "	<rsb:call op=\"twitteradoOperation\" output=\"out\">" + "      <rsb:push/>" + "	</rsb:call>" + "</rsb:script>";
				// UploadMedia requires MediaFilePath# and returns MediaId#. It sets operationName
				// to "UploadMedia", then calls twitteradoOperation and pushes toout.
				tables["UPLOADMEDIA.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "	<rsb:info title=\"UploadMedia\"   description=\"Uploads an image or video.\">" + "		<input   name=\"MediaFilePath#\"      description=\"Media file path to associate with the Tweet. You can include up to 4 photos or 1 animated GIF or 1 video in a Tweet.\"             required=\"true\"                                      />" + "				<output name=\"MediaId#\"             description=\"The Ids of the media uploaded.\"                                                         />" + "		</rsb:info>" + "    <rsb:set attr=\"operationName\"         value=\"UploadMedia\" />" + "  <rsb:call op=\"twitteradoOperation\" out=\"toout\">" + "    <rsb:push item=\"toout\" />" + "  </rsb:call>" + "</rsb:script>";
				// The SYS_ procedures are marked other:ishidden and push core operations.
				// Activation and trial installation both push coreInstallLicense, with different
				// required inputs.
				tables["SYS_ACTIVATELICENSE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" + "    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" + "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" + "  </rsb:info>" + "  <rsb:push op=\"coreInstallLicense\"/>" + "</rsb:script>";
				// SYS_CLEARMETADATACACHE takes a CacheType chosen from the listed values and an
				// optional table or procedure Name.
				tables["SYS_CLEARMETADATACACHE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" + "    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" + "    <input name=\"Name\" desc=\"The table or procedure name.\"/>" + "  </rsb:info>" + "  <rsb:push op=\"coreClearMetadataCache\"/>" + "</rsb:script>";
				// The trial-license procedure requires Name, Email and FileLocation before pushing
				// coreInstallLicense.
				tables["SYS_INSTALLTRIALLICENSE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" + "    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" + "    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" + "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" + "  </rsb:info>" + "  <rsb:push op=\"coreInstallLicense\"/>" + "</rsb:script>";
				// SYS_EXTENSIONCOLUMNS is marked other:isinternal and has no body. It only
				// declares the NextPageToken column, sized to 255 and tagged other:extension
				// "api_call". This last assignment completes the twenty-six entries the
				// constructor stores.
				tables["SYS_EXTENSIONCOLUMNS.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" + "    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" + "  </rsb:info>" + "</rsb:script>";
			}
		}

		/// <summary>
		/// Looks up a script by file name. A null or empty name returns null at once. Otherwise the
		/// name is upper-cased and looked up in scripts. For example, "Tweets.rsd" becomes
		/// "TWEETS.RSD" and returns the Tweets script, while "Tweets" has no suffix and returns
		/// null. An instance made for an unknown provider returns null for every name.
		/// </summary>
		public string V(string name) {
			// script stays null unless the key is found, so both the empty-name path and the
			// not-found path return null.
			string script = null;
			string result;
			// IsNullOrEmpty covers both null and "". A name of only spaces passes this check and
			// then simply matches no key.
			bool hasName = !String.IsNullOrEmpty(name);
			if (!hasName) {
				result = script;
			}
			else {
				// Invariant upper-casing matches the upper-case stored keys the same way under any
				// current culture.
				string key = name.ToUpperInvariant();
				// ContainsKey is checked first, so an absent key yields null instead of the
				// KeyNotFoundException the indexer would throw.
				bool missing = !scripts.ContainsKey(key);
				if (!missing) {
					script = scripts[key];
				}
				// Both branches funnel into result, so the method has one return point.
				result = script;
			}
			return result;
		}

		/// <summary>
		/// True exactly when V finds a script. Every stored value is a non-null string, so this
		/// works as a key test. Like V, it returns false for null or empty names and needs the
		/// suffix in the name.
		/// </summary>
		public bool l(string name) {
			return (V(name) != null);
		}

		/// <summary>
		/// Lists every key in scripts, upper-case and with suffix, such as "TWEETS.RSD" or
		/// "GEOSEARCH.RSB". The order is the dictionary's enumeration order, not alphabetical. For
		/// Twitter the array has twenty-six names; an unknown-provider instance gives an empty
		/// array.
		/// </summary>
		public string[] t() {
			IEnumerator<string> keys = scripts.Keys.GetEnumerator();
			// The array is sized from Count before walking the keys, so each key fills exactly one
			// slot.
			string[] names = new string[scripts.Count];
			int i = 0;
			// Each MoveNext advances one key, and i counts the names stored, ending at Count.
			while (keys.MoveNext()) {
				names[i++] = keys.Current;
			}
			return names;
		}

		/// <summary>
		/// Shortcut for k("Twitter"). Each call returns a new EJ, and all of them share the one
		/// TWITTER dictionary.
		/// </summary>
		public static EJ b() {
			return k("Twitter");
		}

		/// <summary>
		/// Builds a repository for a provider name. The name is upper-cased with the current
		/// culture, the same way the static constructor formed its key, so "twitter" and "TWITTER"
		/// both reach the Twitter scripts. A null name throws when ToUpper is called. An unknown
		/// name still returns a repository, but with the empty default table, so V returns null and
		/// t returns an empty array.
		/// </summary>
		public static EJ k(string provider) {
			// Only the provider name is upper-cased here. Script names are upper-cased later, in
			// V.
			string key = provider.ToUpper();
			EJ repository = new EJ();
			// The ContainsKey check leaves the instance's empty default table in place when the
			// provider is absent, instead of throwing.
			if (providers.ContainsKey(key)) {
				// The instance takes the shared dictionary by reference, not as a copy, so every
				// repository for one provider sees the same entries.
				repository.scripts = providers[key];
			}
			// A new instance is returned on every call; nothing is cached per provider, though the
			// scripts behind it are shared.
			return repository;
		}

	} /* class EJ */
}
