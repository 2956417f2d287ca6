/*
 * Holds the XML scripts that describe MailChimp tables and OAuth operations, grouped under a
 * provider name, and returns them by script name. The static constructor builds everything once:
 * one inner map registered under MAILCHIMP, then 32 table scripts keyed NAME.RSD and two operation
 * scripts keyed NAME.RSB passed to it. GetProvider, and ForMailChimp through it, creates a new
 * instance and assigns the inner map found under the upper-cased provider name to that instance's
 * schemas field. GetSchema, HasSchema and GetSchemaNames read only that field, so an instance
 * answers for exactly the provider it was built for. No code outside the static constructor calls
 * G on either map.
 */
using System;
namespace MailChimp.Schemas{
	/// <summary>
	/// Internal to the assembly and not partial, so all of its code is here, and the private
	/// constructor leaves GetProvider, called directly or through ForMailChimp, as the only way to
	/// obtain an instance. Its state comes in two layers: the static providers registry, shared by
	/// every instance and filled once, and the per-instance schemas field, which decides whose
	/// scripts a given instance serves. After GetProvider returns, nothing in the class writes
	/// schemas again, so a caller can keep one instance and reuse it for any number of lookups.
	/// </summary>
	internal class SchemaProvider{
		/// <summary>
		/// Registry keyed by upper-cased provider name; each value is that provider's inner map of
		/// scripts keyed by upper-cased file name. Because it is static, one registry serves every
		/// instance. Static field initializers run before the static constructor body, which is why
		/// the constructor can call providers.G at once without creating the map itself. The only
		/// key this class registers is "MailChimp".ToUpper(), that is MAILCHIMP; GetProvider
		/// upper-cases its argument the same way before ContainsKey, so "mailchimp", "MailChimp"
		/// and "MAILCHIMP" all reach that single entry.
		/// </summary>
		private static StringMap<string,StringMap<string,string>> providers = new StringMap<string,StringMap<string,string>>();
		/// <summary>
		/// Scripts this instance answers for. GetProvider overwrites it when the provider name is
		/// registered; when the name is not registered, the instance keeps this initializer's own
		/// map, which no code in this class ever adds to. GetSchema, HasSchema and GetSchemaNames
		/// read only this field and never touch the static registry, so instances built for
		/// different provider names cannot see each other's scripts, and an instance for an
		/// unregistered name sees nothing that was registered.
		/// </summary>
		private StringMap<string,string> schemas = new StringMap<string,string>();

		
		/// <summary>
		/// Private and empty, so every instance comes out of GetProvider, which is what keeps
		/// schemas equal to either a registered provider's map or the unfilled initializer map and
		/// nothing else. A caller able to construct an instance directly would skip the registry
		/// lookup entirely and get an object whose lookups run against a map that nothing fills.
		/// </summary>
		private SchemaProvider(){
		}

		/// <summary>
		/// Runs once per application domain, before the first access to any static member and
		/// before the first instance is made, so the registry is complete by the time GetProvider's
		/// ContainsKey check runs. The body only registers data: one inner map under MAILCHIMP,
		/// then one tables.G call per script, each pairing an upper-case key with an XML document
		/// built entirely from string literals, which the compiler joins into a single constant. If
		/// this body ever throws, every later use of the type raises TypeInitializationException,
		/// so a faulty edit here disables all lookups, not just the edited table.
		/// </summary>
		static SchemaProvider(){
			
			// Inner map for the single provider; every script below is passed into this same
			// local, keyed by its upper-cased file name with the .RSD or .RSB suffix. The keys
			// have to stay upper case because GetSchema upper-cases the caller's name with
			// ToUpperInvariant before its ContainsKey test, so a key written here in lower or
			// mixed case could never be matched. For example, GetSchema("lists.rsd") looks up
			// LISTS.RSD, which is the key passed below for the Lists table script.
			StringMap<string,string> tables = new StringMap<string,string>();
			// Hands the inner map to the registry under MAILCHIMP before any script is added to
			// it. The key is computed with the same culture-sensitive ToUpper call that
			// GetProvider applies to its argument, so both sides derive it the same way and only a
			// case-insensitive match of the spelling is needed. Changing this provider string
			// without changing ForMailChimp would make ForMailChimp return an instance whose
			// schemas is the unfilled initializer map, and every GetSchema on it would return
			// null.
			providers.G("MailChimp".ToUpper(),tables);
			
			// Every table script follows the shape first seen here: an rsb:info block whose attr
			// elements give each column's name, xs:type, readonly, required and key flags plus
			// internalname, aggregate and a slash-separated jsonpath; a Rows@Next input for
			// paging; resource and xpath settings; then one rsb:script per allowed method that
			// sets operation and calls mailchimpadoExecuteOperation. The mapping never varies: GET
			// to mailchimpQuery, POST to mailchimpAdd, MERGE to mailchimpUpdate, DELETE to
			// mailchimpDelete. AuthorizedApps allows GET and POST only, its resource
			// authorized-apps has no placeholder, its xpath is apps, Id is the sole key and Users
			// is typed array.
			tables.G("AUTHORIZEDAPPS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"AuthorizedApps\"" + 
				"    desc=\"A list of applications authorized to access the account.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The Id for this application integration.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the application.\"/>" + 
				"    <attr  name=\"Description\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"description\" other:aggregate=\"False\" other:jsonpath=\"description\" desc=\"The description for the application.\"/>" + 
				"    <attr  name=\"Users\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"users\" other:aggregate=\"False\" other:jsonpath=\"users\" desc=\"An array of usernames of the users who have linked this app.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='authorized-apps' />" + 
				"  <rsb:set attr='xpath' value='apps' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET and POST. The resource automations/{workflow_id}/emails/{email_id}/queue carries
			// two placeholders whose names equal the internalname and jsonpath of WorkflowId and
			// EmailId. Four columns are keys, Id, WorkflowId, EmailId and ListId, and all four are
			// readonly, as is NextSend. EmailAddress is the only column not marked readonly and
			// the only one marked required. This path extends the AutomationEmails resource by
			// /{email_id}/queue, and EmailId here is described as identifying an email in an
			// automation workflow, which is what an AutomationEmails row's Id identifies, so
			// values move from that table into this one's path.
			tables.G("AUTOMATIONEMAILQUEUES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"AutomationEmailQueues\"" + 
				"    desc=\"A summary of the queue for an email in an automation workflow.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The hash of the email.\"/>" + 
				"    <attr  name=\"WorkflowId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"workflow_id\" other:aggregate=\"False\" other:jsonpath=\"workflow_id\" desc=\"A string that uniquely identifies an automation workflow.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"A string that uniquely identifies an email in an automation workflow.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"A string that uniquely identifies a list.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"The email address.\"/>" + 
				"    <attr  name=\"NextSend\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"next_send\" other:aggregate=\"False\" other:jsonpath=\"next_send\" desc=\"Next send.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='automations/{workflow_id}/emails/{email_id}/queue' />" + 
				"  <rsb:set attr='xpath' value='queue' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET is the only block. The resource is automations/{workflow_id}/emails and xpath
			// is 'emails', so the rows come from the emails of one automation, and WorkflowId is
			// what fills the path. 'title' appears as internalname under both settings and
			// social_card, so internalname alone does not tell columns apart in this table; the
			// column name and jsonpath do. SocialCard_ImageUrl and SocialCard_Description sit in
			// one literal, so editing that literal touches both columns. The aggregate columns are
			// Recipients_SegmentOpts and the three integration tracking columns, typed string
			// although their descs describe option sets.
			tables.G("AUTOMATIONEMAILS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"AutomationEmails\"" + 
				"    desc=\"A summary of the emails in an automation workflow.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that uniquely identifies the automation email.\"/>" + 
				"    <attr  name=\"WorkflowId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"workflow_id\" other:aggregate=\"False\" other:jsonpath=\"workflow_id\" desc=\"A string that uniquely identifies an automation workflow.\"/>" + 
				"    <attr  name=\"Position\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"position\" other:aggregate=\"False\" other:jsonpath=\"position\" desc=\"The numbered position of the email in the workflow.\"/>" + 
				"    <attr  name=\"Delay_Amount\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"amount\" other:aggregate=\"False\" other:jsonpath=\"delay/amount\" desc=\"The delay amount for an automation email.\"/>" + 
				"    <attr  name=\"Delay_Type\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"delay/type\" desc=\"The type of delay for an automation email.\"/>" + 
				"    <attr  name=\"Delay_Direction\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"direction\" other:aggregate=\"False\" other:jsonpath=\"delay/direction\" desc=\"Whether the delay settings describe before or after the delay action of an automation email.\"/>" + 
				"    <attr  name=\"Delay_Action\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"action\" other:aggregate=\"False\" other:jsonpath=\"delay/action\" desc=\"The action that triggers the delay of an automation emails.\"/>" + 
				"    <attr  name=\"CreateTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"create_time\" other:aggregate=\"False\" other:jsonpath=\"create_time\" desc=\"The date and time the campaign was created.\"/>" + 
				"    <attr  name=\"StartTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"start_time\" other:aggregate=\"False\" other:jsonpath=\"start_time\" desc=\"The date and time the campaign was started.\"/>" + 
				"    <attr  name=\"ArchiveUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"archive_url\" other:aggregate=\"False\" other:jsonpath=\"archive_url\" desc=\"The link to the campaign's archive version.\"/>" + 
				"    <attr  name=\"Status\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"status\" other:aggregate=\"False\" other:jsonpath=\"status\" desc=\"The current status of the campaign ('save', 'paused', 'sending').\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The total number of emails sent for this campaign.\"/>" + 
				"    <attr  name=\"SendTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"send_time\" other:aggregate=\"False\" other:jsonpath=\"send_time\" desc=\"The time and date a campaign was sent.\"/>" + 
				"    <attr  name=\"ContentType\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"content_type\" other:aggregate=\"False\" other:jsonpath=\"content_type\" desc=\"How the campaign's content is put together ('template', 'drag_and_drop', 'html', 'url').\"/>" + 
				"    <attr  name=\"Recipients_ListId\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"recipients/list_id\" desc=\"The Id of the list.\"/>" + 
				"    <attr  name=\"Recipients_SegmentOpts\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"segment_opts\" other:aggregate=\"True\" other:jsonpath=\"recipients/segment_opts\" desc=\"Segment options.\"/>" + 
				"    <attr  name=\"Settings_SubjectLine\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"subject_line\" other:aggregate=\"False\" other:jsonpath=\"settings/subject_line\" desc=\"The subject line for the campaign.\"/>" + 
				"    <attr  name=\"Settings_Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"settings/title\" desc=\"The title of the campaign.\"/>" + 
				"    <attr  name=\"Settings_FromName\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_name\" other:aggregate=\"False\" other:jsonpath=\"settings/from_name\" desc=\"The from name on the campaign (not an email address).\"/>" + 
				"    <attr  name=\"Settings_ReplyTo\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"reply_to\" other:aggregate=\"False\" other:jsonpath=\"settings/reply_to\" desc=\"The reply-to email address for the campaign.\"/>" + 
				"    <attr  name=\"Settings_Authenticate\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"authenticate\" other:aggregate=\"False\" other:jsonpath=\"settings/authenticate\" desc=\"Whether or not the campaign was authenticated by MailChimp.  Defaults to true.\"/>" + 
				"    <attr  name=\"Settings_AutoFooter\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_footer\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_footer\" desc=\"Automatically append MailChimp's default footer to the campaign.\"/>" + 
				"    <attr  name=\"Settings_InlineCss\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"inline_css\" other:aggregate=\"False\" other:jsonpath=\"settings/inline_css\" desc=\"Automatically inline the CSS included with the campaign content.\"/>" + 
				"    <attr  name=\"Settings_AutoTweet\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_tweet\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_tweet\" desc=\"Automatically tweet a link to the campaign archive page when the campaign is sent.\"/>" + 
				"    <attr  name=\"Settings_AutoFbPost\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_fb_post\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_fb_post\" desc=\"An array of Facebook page Ids (integers) to auto-post to.\"/>" + 
				"    <attr  name=\"Settings_FbComments\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"fb_comments\" other:aggregate=\"False\" other:jsonpath=\"settings/fb_comments\" desc=\"Allows Facebook comments on the campaign (also force-enables the Campaign Archive toolbar).  Defaults to 'true.'\"/>" + 
				"    <attr  name=\"Settings_TemplateId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"template_id\" other:aggregate=\"False\" other:jsonpath=\"settings/template_id\" desc=\"The Id for the template used in this campaign.\"/>" + 
				"    <attr  name=\"Settings_DragAndDrop\"  xs:type=\"boolean\"  readonly=\"True\"  required=\"False\"  other:internalname=\"drag_and_drop\" other:aggregate=\"False\" other:jsonpath=\"settings/drag_and_drop\" desc=\"Whether the campaign uses the drag-and-drop editor.\"/>" + 
				"    <attr  name=\"Tracking_Opens\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"opens\" other:aggregate=\"False\" other:jsonpath=\"tracking/opens\" desc=\"Whether to track opens.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_HtmlClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"html_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/html_clicks\" desc=\"Whether to track clicks in the HTML version of the campaign.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_TextClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"text_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/text_clicks\" desc=\"Whether to track clicks in the plain-text version of the campaign.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_GoalTracking\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"goal_tracking\" other:aggregate=\"False\" other:jsonpath=\"tracking/goal_tracking\" desc=\"Whether to enable Goal Tracking.  For more information, see this Knowledge Base article: http://eepurl.com/GPMdH\"/>" + 
				"    <attr  name=\"Tracking_Ecomm360\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"ecomm360\" other:aggregate=\"False\" other:jsonpath=\"tracking/ecomm360\" desc=\"Whether to enable Ecommerce360 Tracking.\"/>" + 
				"    <attr  name=\"Tracking_GoogleAnalytics\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"google_analytics\" other:aggregate=\"False\" other:jsonpath=\"tracking/google_analytics\" desc=\"The custom slug for Google Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Clicktale\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"clicktale\" other:aggregate=\"False\" other:jsonpath=\"tracking/clicktale\" desc=\"The custom slug for ClickTale Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Salesforce\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"salesforce\" other:aggregate=\"True\" other:jsonpath=\"tracking/salesforce\" desc=\"Salesforce tracking options for a campaign.  Must be using the MailChimp built-in Salesforce integration.\"/>" + 
				"    <attr  name=\"Tracking_Highrise\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"highrise\" other:aggregate=\"True\" other:jsonpath=\"tracking/highrise\" desc=\"Highrise tracking options for a campaign.  Must be using the MailChimp built-in Highrise integration.\"/>" + 
				"    <attr  name=\"Tracking_Capsule\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"capsule\" other:aggregate=\"True\" other:jsonpath=\"tracking/capsule\" desc=\"Capsule tracking option sfor a campaign. Must be using the MailChimp built-in Capsule integration.\"/>" + 
				"    <attr  name=\"SocialCard_ImageUrl\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"image_url\" other:aggregate=\"False\" other:jsonpath=\"social_card/image_url\" desc=\"The URL for the header image for the card.\"/> <attr  name=\"SocialCard_Description\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"description\" other:aggregate=\"False\" other:jsonpath=\"social_card/description\" desc=\"A short summary of the campaign to display.\"/>" + 
				"    <attr  name=\"SocialCard_Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"social_card/title\" desc=\"The title for the card.  Typically the subject line of the campaign.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='automations/{workflow_id}/emails' />" + 
				"  <rsb:set attr='xpath' value='emails' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource and xpath are both automations, so no placeholder has to be
			// supplied and Id is the sole key. Its columns overlap those of AutomationEmails under
			// the same recipients/, settings/ and tracking/ prefixes; it adds
			// Settings_UseConversation and Settings_ToName and has none of the subject-line,
			// delay, social card or drag-and-drop columns. Required flags sit on
			// Recipients_ListId, Settings_FromName and Settings_ReplyTo. Aggregate columns are
			// Recipients_SegmentOpts and the three integration tracking columns. WorkflowId in the
			// two automation child tables is described as identifying an automation workflow, the
			// same thing this table's Id identifies.
			tables.G("AUTOMATIONS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Automations\"" + 
				"    desc=\"A summary of the automations within an account.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that identifies this automation.\"/>" + 
				"    <attr  name=\"CreateTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"create_time\" other:aggregate=\"False\" other:jsonpath=\"create_time\" desc=\"The date and time the automation was created.\"/>" + 
				"    <attr  name=\"StartTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"start_time\" other:aggregate=\"False\" other:jsonpath=\"start_time\" desc=\"The date and time the automation was started.\"/>" + 
				"    <attr  name=\"Status\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"status\" other:aggregate=\"False\" other:jsonpath=\"status\" desc=\"The current status of the automation (save, paused, or sending).\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The total number of emails sent for this automation.\"/>" + 
				"    <attr  name=\"Recipients_ListId\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"recipients/list_id\" desc=\"The Id of the list.\"/>" + 
				"    <attr  name=\"Recipients_SegmentOpts\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"segment_opts\" other:aggregate=\"True\" other:jsonpath=\"recipients/segment_opts\" desc=\"Segment options.\"/>" + 
				"    <attr  name=\"Settings_Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"settings/title\" desc=\"The title of the automation.\"/>" + 
				"    <attr  name=\"Settings_FromName\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_name\" other:aggregate=\"False\" other:jsonpath=\"settings/from_name\" desc=\"The from name on the automation (not an email address).\"/>" + 
				"    <attr  name=\"Settings_ReplyTo\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"reply_to\" other:aggregate=\"False\" other:jsonpath=\"settings/reply_to\" desc=\"The reply-to email address for the automation.\"/>" + 
				"    <attr  name=\"Settings_UseConversation\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"use_conversation\" other:aggregate=\"False\" other:jsonpath=\"settings/use_conversation\" desc=\"Use the Conversations feature of MailChimp to manage out of office replies.\"/>" + 
				"    <attr  name=\"Settings_ToName\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"to_name\" other:aggregate=\"False\" other:jsonpath=\"settings/to_name\" desc=\"The custom to name of the automation. For example, the first name merge var.\"/>" + 
				"    <attr  name=\"Settings_Authenticate\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"authenticate\" other:aggregate=\"False\" other:jsonpath=\"settings/authenticate\" desc=\"Whether or not the automation is authenticated by MailChimp.  Defaults to true.\"/>" + 
				"    <attr  name=\"Settings_AutoFooter\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_footer\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_footer\" desc=\"Automatically append MailChimp's default footer to the automation.\"/>" + 
				"    <attr  name=\"Settings_InlineCss\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"inline_css\" other:aggregate=\"False\" other:jsonpath=\"settings/inline_css\" desc=\"Automatically inline the CSS included with the automation content.\"/>" + 
				"    <attr  name=\"Tracking_Opens\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"opens\" other:aggregate=\"False\" other:jsonpath=\"tracking/opens\" desc=\"Whether to track opens.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_HtmlClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"html_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/html_clicks\" desc=\"Whether to track clicks in the HTML version of the automation.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_TextClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"text_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/text_clicks\" desc=\"Whether to track clicks in the plain-text version of the automation.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_GoalTracking\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"goal_tracking\" other:aggregate=\"False\" other:jsonpath=\"tracking/goal_tracking\" desc=\"Whether to enable Goal Tracking.  For more information, see this Knowledge Base article: http://eepurl.com/GPMdH\"/>" + 
				"    <attr  name=\"Tracking_Ecomm360\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"ecomm360\" other:aggregate=\"False\" other:jsonpath=\"tracking/ecomm360\" desc=\"Whether to enable Ecommerce360 Tracking.\"/>" + 
				"    <attr  name=\"Tracking_GoogleAnalytics\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"google_analytics\" other:aggregate=\"False\" other:jsonpath=\"tracking/google_analytics\" desc=\"The custom slug for Google Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Clicktale\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"clicktale\" other:aggregate=\"False\" other:jsonpath=\"tracking/clicktale\" desc=\"The custom slug for ClickTale Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Salesforce\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"salesforce\" other:aggregate=\"True\" other:jsonpath=\"tracking/salesforce\" desc=\"Salesforce tracking options for an automation.  Must be using MailChimp's built-in Salesforce integration.\"/>" + 
				"    <attr  name=\"Tracking_Highrise\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"highrise\" other:aggregate=\"True\" other:jsonpath=\"tracking/highrise\" desc=\"Highrise tracking options for an automation.  Must be using MailChimp's built-in Highrise integration.\"/>" + 
				"    <attr  name=\"Tracking_Capsule\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"capsule\" other:aggregate=\"True\" other:jsonpath=\"tracking/capsule\" desc=\"Capsule tracking options for an automation. Must be using MailChimp's built-in Capsule integration.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='automations' />" + 
				"  <rsb:set attr='xpath' value='automations' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks, so rows can be read, added, updated through MERGE and
			// deleted. Resource campaigns/{campaign_id}/feedback, whose placeholder matches the
			// internalname and jsonpath of CampaignId; xpath feedback. Four columns are keys:
			// FeedbackId, ParentId and BlockId are typed integer and CampaignId string, and
			// BlockId is the only key not marked readonly. Message is the single required column
			// and IsComplete the only writable boolean. The Source column's literal ends in a few
			// spaces after its closing tag, which only adds whitespace between elements of the
			// document and changes no attribute value.
			tables.G("CAMPAIGNFEEDBACK.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"CampaignFeedback\"" + 
				"    desc=\"A summary of the comment feedback for a specific campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"FeedbackId\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"feedback_id\" other:aggregate=\"False\" other:jsonpath=\"feedback_id\" desc=\"The individual Id for the feedback item.\"/>" + 
				"    <attr  name=\"ParentId\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"parent_id\" other:aggregate=\"False\" other:jsonpath=\"parent_id\" desc=\"If a reply, the Id of the parent feedback item.\"/>" + 
				"    <attr  name=\"BlockId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"block_id\" other:aggregate=\"False\" other:jsonpath=\"block_id\" desc=\"The block Id for the editable block that the feedback addresses.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The unique Id for the campaign.\"/>" + 
				"    <attr  name=\"Message\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"message\" other:aggregate=\"False\" other:jsonpath=\"message\" desc=\"The content of the feedback.\"/>" + 
				"    <attr  name=\"IsComplete\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"is_complete\" other:aggregate=\"False\" other:jsonpath=\"is_complete\" desc=\"The status of feedback.\"/>" + 
				"    <attr  name=\"CreatedBy\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"created_by\" desc=\"The login name of the user who created the feedback.\"/>" + 
				"    <attr  name=\"CreatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"created_at\" desc=\"The date and time the feedback item was created.\"/>" + 
				"    <attr  name=\"UpdatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"updated_at\" other:aggregate=\"False\" other:jsonpath=\"updated_at\" desc=\"The date and time the feedback was last updated.\"/>" + 
				"    <attr  name=\"Source\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"source\" other:aggregate=\"False\" other:jsonpath=\"source\" desc=\"The source of the feedback ('email', 'sms', 'web', 'ios', 'android', or 'api').\"/>    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='campaigns/{campaign_id}/feedback' />" + 
				"  <rsb:set attr='xpath' value='feedback' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET and DELETE only, so this script offers reading and removal but no block that
			// adds or updates rows, whatever the readonly and required flags on its columns say.
			// Three columns are flagged required: Settings_SubjectLine, Settings_FromName and
			// Settings_ReplyTo. Resource and xpath are both campaigns, with no placeholder.
			// Aggregate columns are Recipients_SegmentOpts, the three integration tracking columns
			// and RssOpts_Schedule. RssOpts_FeedUrl and RssOpts_Frequency share one literal, so
			// editing it touches both. The AbSplitOpts_SplitSize desc gives a worked split: 10
			// yields two test groups of 10% each, and the winner goes to the remaining 80%; valid
			// values run from 1 to 50.
			tables.G("CAMPAIGNS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Campaigns\"" + 
				"    desc=\"A summary of the campaigns within an account.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that uniquely identifies this campaign.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of campaign (regular, plain-text, ab_split, rss, or automation).\"/>" + 
				"    <attr  name=\"CreateTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"create_time\" other:aggregate=\"False\" other:jsonpath=\"create_time\" desc=\"The date and time the campaign was created.\"/>" + 
				"    <attr  name=\"ArchiveUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"archive_url\" other:aggregate=\"False\" other:jsonpath=\"archive_url\" desc=\"The link to the campaign's archive version.\"/>" + 
				"    <attr  name=\"Status\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"status\" other:aggregate=\"False\" other:jsonpath=\"status\" desc=\"The current status of the campaign (save, paused, schedule, sending, sent, canceled).\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The total number of emails sent for this campaign.\"/>" + 
				"    <attr  name=\"SendTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"send_time\" other:aggregate=\"False\" other:jsonpath=\"send_time\" desc=\"The time and date a campaign was sent.\"/>" + 
				"    <attr  name=\"ContentType\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"content_type\" other:aggregate=\"False\" other:jsonpath=\"content_type\" desc=\"How the campaign's content is put together (template, drag_and_drop, html, url).\"/>" + 
				"    <attr  name=\"Recipients_ListId\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"recipients/list_id\" desc=\"The Id of the list.\"/>" + 
				"    <attr  name=\"Recipients_SegmentText\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"segment_text\" other:aggregate=\"False\" other:jsonpath=\"recipients/segment_text\" desc=\"A string marked-up with HTML explaining the segment used for the campaign in plain English.\"/>" + 
				"    <attr  name=\"Recipients_SegmentOpts\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"segment_opts\" other:aggregate=\"True\" other:jsonpath=\"recipients/segment_opts\" desc=\"Segment options.\"/>" + 
				"    <attr  name=\"Settings_SubjectLine\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"subject_line\" other:aggregate=\"False\" other:jsonpath=\"settings/subject_line\" desc=\"The subject line for the campaign.\"/>" + 
				"    <attr  name=\"Settings_Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"settings/title\" desc=\"The title of the campaign.\"/>" + 
				"    <attr  name=\"Settings_FromName\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_name\" other:aggregate=\"False\" other:jsonpath=\"settings/from_name\" desc=\"The 'from' name on the campaign (not an email address).\"/>" + 
				"    <attr  name=\"Settings_ReplyTo\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"reply_to\" other:aggregate=\"False\" other:jsonpath=\"settings/reply_to\" desc=\"The reply-to email address for the campaign.\"/>" + 
				"    <attr  name=\"Settings_UseConversation\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"use_conversation\" other:aggregate=\"False\" other:jsonpath=\"settings/use_conversation\" desc=\"Use MailChimp Conversation feature to manage out of office replies.\"/>" + 
				"    <attr  name=\"Settings_ToName\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"to_name\" other:aggregate=\"False\" other:jsonpath=\"settings/to_name\" desc=\"The campaign's custom 'to' name.  For example, the first name merge var.\"/>" + 
				"    <attr  name=\"Settings_FolderId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"folder_id\" other:aggregate=\"False\" other:jsonpath=\"settings/folder_id\" desc=\"If the campaign is listed in a folder, the Id for that folder.\"/>" + 
				"    <attr  name=\"Settings_Authenticate\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"authenticate\" other:aggregate=\"False\" other:jsonpath=\"settings/authenticate\" desc=\"Whether or not the campaign was authenticated by MailChimp.  Defaults to 'true.'\"/>" + 
				"    <attr  name=\"Settings_AutoFooter\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_footer\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_footer\" desc=\"Automatically append MailChimp's default footer to the campaign.\"/>" + 
				"    <attr  name=\"Settings_InlineCss\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"inline_css\" other:aggregate=\"False\" other:jsonpath=\"settings/inline_css\" desc=\"Automatically inline the CSS included with the campaign content.\"/>" + 
				"    <attr  name=\"Settings_AutoTweet\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_tweet\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_tweet\" desc=\"Automatically tweet a link to the campaign archive page when the campaign is sent.\"/>" + 
				"    <attr  name=\"Settings_AutoFbPost\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"auto_fb_post\" other:aggregate=\"False\" other:jsonpath=\"settings/auto_fb_post\" desc=\"An array of Facebook page Ids to auto-post to.\"/>" + 
				"    <attr  name=\"Settings_FbComments\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"fb_comments\" other:aggregate=\"False\" other:jsonpath=\"settings/fb_comments\" desc=\"Allows Facebook comments on the campaign (also force-enables the Campaign Archive toolbar).  Defaults to 'true.'\"/>" + 
				"    <attr  name=\"Settings_Timewarp\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"timewarp\" other:aggregate=\"False\" other:jsonpath=\"settings/timewarp\" desc=\"Send this campaign using timewarp. For more info, see the Knowledge Base article: http://eepurl.com/iAgs\"/>" + 
				"    <attr  name=\"Settings_TemplateId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"template_id\" other:aggregate=\"False\" other:jsonpath=\"settings/template_id\" desc=\"The Id for the template used in this campaign.\"/>" + 
				"    <attr  name=\"Settings_DragAndDrop\"  xs:type=\"boolean\"  readonly=\"True\"  required=\"False\"  other:internalname=\"drag_and_drop\" other:aggregate=\"False\" other:jsonpath=\"settings/drag_and_drop\" desc=\"Whether the campaign uses the drag-and-drop editor.\"/>" + 
				"    <attr  name=\"Tracking_Opens\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"opens\" other:aggregate=\"False\" other:jsonpath=\"tracking/opens\" desc=\"Whether to track opens.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_HtmlClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"html_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/html_clicks\" desc=\"Whether to track clicks in the HTML version of the campaign.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_TextClicks\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"text_clicks\" other:aggregate=\"False\" other:jsonpath=\"tracking/text_clicks\" desc=\"Whether to track clicks in the plain-text version of the campaign.  Defaults to true.\"/>" + 
				"    <attr  name=\"Tracking_GoalTracking\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"goal_tracking\" other:aggregate=\"False\" other:jsonpath=\"tracking/goal_tracking\" desc=\"Whether to enable Goal Tracking.  For more information, see this Knowledge Base article: http://eepurl.com/GPMdH\"/>" + 
				"    <attr  name=\"Tracking_Ecomm360\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"ecomm360\" other:aggregate=\"False\" other:jsonpath=\"tracking/ecomm360\" desc=\"Whether to enable Ecommerce360 Tracking.\"/>" + 
				"    <attr  name=\"Tracking_GoogleAnalytics\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"google_analytics\" other:aggregate=\"False\" other:jsonpath=\"tracking/google_analytics\" desc=\"The custom slug for Google Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Clicktale\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"clicktale\" other:aggregate=\"False\" other:jsonpath=\"tracking/clicktale\" desc=\"The custom slug for ClickTale Analytics tracking (max of 50 bytes).\"/>" + 
				"    <attr  name=\"Tracking_Salesforce\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"salesforce\" other:aggregate=\"True\" other:jsonpath=\"tracking/salesforce\" desc=\"Salesforce tracking options for a campaign.  Must be using MailChimp's built-in Salesforce integration.\"/>" + 
				"    <attr  name=\"Tracking_Highrise\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"highrise\" other:aggregate=\"True\" other:jsonpath=\"tracking/highrise\" desc=\"Highrise tracking options for a campaign.  Must be using MailChimp's built-in Highrise integration.\"/>" + 
				"    <attr  name=\"Tracking_Capsule\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"capsule\" other:aggregate=\"True\" other:jsonpath=\"tracking/capsule\" desc=\"Capsule tracking option sfor a campaign. Must be using MailChimp's built-in Capsule integration.\"/>" + 
				"    <attr  name=\"RssOpts_FeedUrl\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"feed_url\" other:aggregate=\"False\" other:jsonpath=\"rss_opts/feed_url\" desc=\"The URL for the RSS feed.\"/>    <attr  name=\"RssOpts_Frequency\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"frequency\" other:aggregate=\"False\" other:jsonpath=\"rss_opts/frequency\" desc=\"The frequency of the RSS-to-Email campaign (daily, weekly, monthly).\"/>" + 
				"    <attr  name=\"RssOpts_Schedule\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"schedule\" other:aggregate=\"True\" other:jsonpath=\"rss_opts/schedule\" desc=\"The schedule for sending the RSS campaign.\"/>" + 
				"    <attr  name=\"RssOpts_LastSent\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"last_sent\" other:aggregate=\"False\" other:jsonpath=\"rss_opts/last_sent\" desc=\"The date the campaign was last sent.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SplitTest\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"split_test\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/split_test\" desc=\"The type of AB split to run (subject, from_name, or schedule).\"/>" + 
				"    <attr  name=\"AbSplitOpts_PickWinner\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"pick_winner\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/pick_winner\" desc=\"How we should evaluate a winner.  Based on opens, clicks, or manual.\"/>" + 
				"    <attr  name=\"AbSplitOpts_WaitUnits\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"wait_units\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/wait_units\" desc=\"How unit of time for measuring the winner (hours or days).  This cannot be changed after a campaign is sent.\"/>" + 
				"    <attr  name=\"AbSplitOpts_WaitTime\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"wait_time\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/wait_time\" desc=\"The amount of time to wait before picking a winner.  This cannot be changed after a campaign is sent.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SplitSize\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"split_size\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/split_size\" desc=\"The size of the split groups.  Campaigns split based on schedule are forced to have a 50/50 split.  Valid split integers are between 1 - 50.  Ex. A 10% split would result in two groups of 10% of the subscribers plus a winner sending to the remaining 80%.\"/>" + 
				"    <attr  name=\"AbSplitOpts_FromNameA\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"from_name_a\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/from_name_a\" desc=\"For campaigns split on from name, the name for Group A.\"/>" + 
				"    <attr  name=\"AbSplitOpts_FromNameB\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"from_name_b\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/from_name_b\" desc=\"For campaigns split on from name, the name for Group B.\"/>" + 
				"    <attr  name=\"AbSplitOpts_ReplyEmailA\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"reply_email_a\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/reply_email_a\" desc=\"For campaigns split on from name, the reply-to address for Group A.\"/>" + 
				"    <attr  name=\"AbSplitOpts_ReplyEmailB\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"reply_email_b\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/reply_email_b\" desc=\"For campaigns split on from name, the reply-to address for Group B.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SubjectA\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"subject_a\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/subject_a\" desc=\"For campaings split on subject line, the subject line for Group A.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SubjectB\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"subject_b\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/subject_b\" desc=\"For campaings split on subject line, the subject line for Group B.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SendTimeA\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"send_time_a\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/send_time_a\" desc=\"The send time for Group A.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SendTimeB\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"send_time_b\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/send_time_b\" desc=\"The send time for Group B.\"/>" + 
				"    <attr  name=\"AbSplitOpts_SendTimeWinner\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"send_time_winner\" other:aggregate=\"False\" other:jsonpath=\"ab_split_opts/send_time_winner\" desc=\"The send time for the winning version.\"/>" + 
				"    <attr  name=\"SocialCard_ImageUrl\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"image_url\" other:aggregate=\"False\" other:jsonpath=\"social_card/image_url\" desc=\"The URL for the header image for the card.\"/>" + 
				"    <attr  name=\"SocialCard_Description\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"description\" other:aggregate=\"False\" other:jsonpath=\"social_card/description\" desc=\"A short summary of the campaign to display.\"/>" + 
				"    <attr  name=\"SocialCard_Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"social_card/title\" desc=\"The title for the card.  Typically the subject line of the campaign.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='campaigns' />" + 
				"  <rsb:set attr='xpath' value='campaigns' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET and POST. Resource conversations/{conversation_id}/messages, whose placeholder
			// matches the internalname and jsonpath of ConversationId; the xpath is
			// conversation_messages rather than the last path segment, so when adding a table the
			// two settings cannot be assumed to be equal. Keys are Id, ConversationId and ListId,
			// all readonly. FromEmail and Read are the required columns, Read being a boolean. The
			// writable columns are FromEmail, Subject, Message and Read. The Conversations table
			// has resource conversations, and its Id is described as identifying the conversation
			// that ConversationId names here.
			tables.G("CONVERSATIONMESSAGES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ConversationMessages\"" + 
				"    desc=\"Messages from a specific conversation. Conversation tracking is a feature available to paid accounts that lets you view replies to your campaigns from inside your MailChimp account.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that uniquely identifies this message.\"/>" + 
				"    <attr  name=\"ConversationId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"conversation_id\" other:aggregate=\"False\" other:jsonpath=\"conversation_id\" desc=\"A string that identifies this message's conversation\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The unique identifier of the list this conversation is associated with.\"/>" + 
				"    <attr  name=\"FromLabel\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"from_label\" other:aggregate=\"False\" other:jsonpath=\"from_label\" desc=\"A label representing the sender of this message.\"/>" + 
				"    <attr  name=\"FromEmail\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_email\" other:aggregate=\"False\" other:jsonpath=\"from_email\" desc=\"A label representing the email of the sender of this message.\"/>" + 
				"    <attr  name=\"Subject\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"subject\" other:aggregate=\"False\" other:jsonpath=\"subject\" desc=\"The subject of this message.\"/>" + 
				"    <attr  name=\"Message\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"message\" other:aggregate=\"False\" other:jsonpath=\"message\" desc=\"The plain-text content of the message.\"/>" + 
				"    <attr  name=\"Read\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"True\"  other:internalname=\"read\" other:aggregate=\"False\" other:jsonpath=\"read\" desc=\"Whether or not this message has been marked as read.\"/>" + 
				"    <attr  name=\"Timestamp\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timestamp\" other:aggregate=\"False\" other:jsonpath=\"timestamp\" desc=\"Date the message was either sent or received.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='conversations/{conversation_id}/messages' />" + 
				"  <rsb:set attr='xpath' value='conversation_messages' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource and xpath are both conversations. Keys are Id, CampaignId and
			// ListId. The LastMessage_ columns read the nested last_message object and reuse the
			// internalnames from_label, from_email, subject, message, read and timestamp, three of
			// which also belong to the top-level FromLabel, FromEmail and Subject; only the column
			// name and jsonpath separate, for example, FromLabel (from_label) from
			// LastMessage_FromLabel (last_message/from_label). LastMessage_Read is the only column
			// not marked readonly. MessageCount and UnreadMessages are integers from the same row,
			// so values 5 and 2 mean that two of a conversation's five messages are unread.
			tables.G("CONVERSATIONS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Conversations\"" + 
				"    desc=\"A collection of this account's tracked conversations. Conversation tracking is a feature available to paid accounts that lets you view replies to your campaigns from inside your MailChimp account.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that uniquely identifies this conversation.\"/>" + 
				"    <attr  name=\"MessageCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"message_count\" other:aggregate=\"False\" other:jsonpath=\"message_count\" desc=\"The total number of messages in this conversation.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The unique identifier of the campaign this conversation is associated with.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The unique identifier of the list this conversation is associated with.\"/>" + 
				"    <attr  name=\"UnreadMessages\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unread_messages\" other:aggregate=\"False\" other:jsonpath=\"unread_messages\" desc=\"The number of unread messages in this conversation.\"/>" + 
				"    <attr  name=\"FromLabel\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"from_label\" other:aggregate=\"False\" other:jsonpath=\"from_label\" desc=\"A label representing the sender of this message.\"/>" + 
				"    <attr  name=\"FromEmail\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"from_email\" other:aggregate=\"False\" other:jsonpath=\"from_email\" desc=\"A label representing the email of the sender of this message.\"/>" + 
				"    <attr  name=\"Subject\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"subject\" other:aggregate=\"False\" other:jsonpath=\"subject\" desc=\"The subject of the message.\"/>" + 
				"    <attr  name=\"LastMessage_FromLabel\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"from_label\" other:aggregate=\"False\" other:jsonpath=\"last_message/from_label\" desc=\"A label representing the sender of this message.\"/>" + 
				"    <attr  name=\"LastMessage_FromEmail\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"from_email\" other:aggregate=\"False\" other:jsonpath=\"last_message/from_email\" desc=\"A label representing the email of the sender of this message.\"/>" + 
				"    <attr  name=\"LastMessage_Subject\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"subject\" other:aggregate=\"False\" other:jsonpath=\"last_message/subject\" desc=\"The subject of this message.\"/>" + 
				"    <attr  name=\"LastMessage_Message\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"message\" other:aggregate=\"False\" other:jsonpath=\"last_message/message\" desc=\"The plain-text content of the message.\"/>" + 
				"    <attr  name=\"LastMessage_Read\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"read\" other:aggregate=\"False\" other:jsonpath=\"last_message/read\" desc=\"Whether or not this message has been marked as read.\"/>" + 
				"    <attr  name=\"LastMessage_Timestamp\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timestamp\" other:aggregate=\"False\" other:jsonpath=\"last_message/timestamp\" desc=\"Date the message was either sent or received.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='conversations' />" + 
				"  <rsb:set attr='xpath' value='conversations' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks. Resource file-manager/folders/{folder_id}/files extends the
			// FileManagerFolders resource with a folder id and /files; the placeholder matches
			// FolderId, an integer key that, unlike Id, is not marked readonly. Name and FileData
			// are required; per its desc FileData carries the file as base64 text when adding,
			// which turns every 3 bytes into 4 characters, so a 3,000-byte file becomes 4,000
			// characters of column value. Size, Width, Height, Type and the Created columns are
			// readonly. The DELETE block follows MERGE with no blank line between them, which
			// makes no difference to the joined string.
			tables.G("FILEMANAGERFILES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"FileManagerFiles\"" + 
				"    desc=\"A listing of all avaialable images and files within an account's gallery.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique Id given to the file.\"/>" + 
				"    <attr  name=\"FolderId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"folder_id\" other:aggregate=\"False\" other:jsonpath=\"folder_id\" desc=\"The Id of the folder.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of file in the gallery:  Image or file.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the file.\"/>" + 
				"    <attr  name=\"FullSizeUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"full_size_url\" other:aggregate=\"False\" other:jsonpath=\"full_size_url\" desc=\"The URL of the full-size file.\"/>" + 
				"    <attr  name=\"ThumbnailUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"thumbnail_url\" other:aggregate=\"False\" other:jsonpath=\"thumbnail_url\" desc=\"The URL of the thumbnail preview.\"/>" + 
				"    <attr  name=\"Size\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"size\" other:aggregate=\"False\" other:jsonpath=\"size\" desc=\"The size of the file in bytes.\"/>" + 
				"    <attr  name=\"CreatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"created_at\" desc=\"The date and time a file was added to the gallery.\"/>" + 
				"    <attr  name=\"CreatedBy\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"created_by\" desc=\"The username of the profile that uploaded the file.\"/>" + 
				"    <attr  name=\"Width\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"width\" other:aggregate=\"False\" other:jsonpath=\"width\" desc=\"The width of the image.\"/>" + 
				"    <attr  name=\"Height\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"height\" other:aggregate=\"False\" other:jsonpath=\"height\" desc=\"The height of an image.\"/>" + 
				"    <attr  name=\"FileData\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"file_data\" other:aggregate=\"False\" other:jsonpath=\"file_data\" desc=\"When adding a new file, the base 64 encoded file.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='file-manager/folders/{folder_id}/files' />" + 
				"  <rsb:set attr='xpath' value='files' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks; resource file-manager/folders has no placeholder and the
			// xpath is folders. Id is the sole key, and Name is both the only required and the
			// only writable column, so it is the single value this script marks as settable on
			// POST or MERGE. FileCount, CreatedAt and CreatedBy are readonly, and FileCount is an
			// integer. FileManagerFiles nests below this resource with /{folder_id}/files, and its
			// FolderId is described as the folder's Id, so a folder listed here is what that
			// table's path is scoped to.
			tables.G("FILEMANAGERFOLDERS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"FileManagerFolders\"" + 
				"    desc=\"A listing of all avaialable folders within an account's gallery.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique Id given to the folder.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the folder.\"/>" + 
				"    <attr  name=\"FileCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"file_count\" other:aggregate=\"False\" other:jsonpath=\"file_count\" desc=\"The number of files within the folder.\"/>" + 
				"    <attr  name=\"CreatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"created_at\" desc=\"The date and time a file was added to the gallery.\"/>" + 
				"    <attr  name=\"CreatedBy\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"created_by\" desc=\"The username of the profile that uploaded the file.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='file-manager/folders' />" + 
				"  <rsb:set attr='xpath' value='folders' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only. Resource lists/{list_id}/abuse-reports, whose placeholder matches the
			// internalname and jsonpath of ListId; xpath abuse_reports. Every column is readonly,
			// and four are keys: Id, CampaignId, ListId and EmailId. The column list is the same,
			// name for name and type for type, as that of ReportAbuse, which also uses xpath
			// abuse_reports but the path reports/{campaign_id}/abuse-reports; the two scripts
			// differ only in whether a list id or a campaign id scopes the request, so a column
			// change made to one and not the other makes the two views of the same reports
			// diverge.
			tables.G("LISTABUSE.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListAbuse\"" + 
				"    desc=\"A collection of abuse complaints for a specific list. An abuse complaint occurs when your recipient reports spam in their email program.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The Id for the abuse report\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The campaign Id for the abuse report\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The list Id for the abuse report.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Date\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"date\" other:aggregate=\"False\" other:jsonpath=\"date\" desc=\"Date for the abuse report.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/abuse-reports' />" + 
				"  <rsb:set attr='xpath' value='abuse_reports' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only, xpath activity, resource lists/{list_id}/activity/ ending in a slash, as
			// ListGrowthHistory's does; no other resource here ends in one. ListId is written with
			// lower-case true and false flag values and internalname="", the shape shared by the
			// leading key columns of ListMemberActivity, ReportAdvice and ReportDomainPerformance;
			// its jsonpath list_id matches the placeholder. All columns are readonly and the
			// counts are integers. Per the desc the rows cover at most the previous 180 days, one
			// row per day, so a list can yield up to 180 rows. The literal of four bare spaces
			// before the pseudo-column comment adds only whitespace.
			tables.G("LISTACTIVITY.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListActivity\"" + 
				"    desc=\"Up to the previous 180 days of daily detailed aggregated activity stats for a given list. Does not include AutoResponder or Automation activity.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"list_id\" desc=\"The ListId for the table.\"/>" + 
				"    <attr  name=\"Day\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"day\" other:aggregate=\"False\" other:jsonpath=\"day\" desc=\"The date for the activity summary.\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The number of emails sent to the list.\"/>" + 
				"    <attr  name=\"UniqueOpens\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unique_opens\" other:aggregate=\"False\" other:jsonpath=\"unique_opens\" desc=\"The number of unique opens for the list.\"/>" + 
				"    <attr  name=\"RecipientClicks\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"recipient_clicks\" other:aggregate=\"False\" other:jsonpath=\"recipient_clicks\" desc=\"The number of clicks for the list.\"/>" + 
				"    <attr  name=\"HardBounce\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"hard_bounce\" other:aggregate=\"False\" other:jsonpath=\"hard_bounce\" desc=\"The number of hard bounces for the list.\"/>" + 
				"    <attr  name=\"SoftBounce\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"soft_bounce\" other:aggregate=\"False\" other:jsonpath=\"soft_bounce\" desc=\"The number of soft bounces for the list.\"/>" + 
				"    <attr  name=\"Subs\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"subs\" other:aggregate=\"False\" other:jsonpath=\"subs\" desc=\"The number of double opt-in subscriptions to the list.\"/>" + 
				"    <attr  name=\"Unsubs\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubs\" other:aggregate=\"False\" other:jsonpath=\"unsubs\" desc=\"The number of double opt-in subscriptions to the list.\"/>" + 
				"    <attr  name=\"OtherAdds\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"other_adds\" other:aggregate=\"False\" other:jsonpath=\"other_adds\" desc=\"Subscribers who may have been added outside of the double opt-in process such as imports or API activity.\"/>" + 
				"    <attr  name=\"OtherRemoves\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"other_removes\" other:aggregate=\"False\" other:jsonpath=\"other_removes\" desc=\"The number of nonmanual unsubscriptions for the list (deletions, empties, or soft-bounce removals).\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/activity/' />" + 
				"  <rsb:set attr='xpath' value='activity' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource lists/{list_id}/growth-history/ ends in a slash like
			// ListActivity's, and the xpath is history rather than the last path segment. ListId
			// is the only key, written with the usual capitalised flags and internalname list_id.
			// All columns are readonly; Existing, Imports and Optins are monthly integers and
			// Month is a string in YYYY-MM form, so one row stands for one month of one list.
			// Sorting Month as plain text gives calendar order, because the four-digit year comes
			// first and the month always has two digits.
			tables.G("LISTGROWTHHISTORY.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListGrowthHistory\"" + 
				"    desc=\"A month-by-month summary of a specific list's growth activity.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The Id of the list.\"/>" + 
				"    <attr  name=\"Month\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"month\" other:aggregate=\"False\" other:jsonpath=\"month\" desc=\"The year and month specified using YYYY-MM format.\"/>" + 
				"    <attr  name=\"Existing\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"existing\" other:aggregate=\"False\" other:jsonpath=\"existing\" desc=\"Existing members on the list for a given month.\"/>" + 
				"    <attr  name=\"Imports\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"imports\" other:aggregate=\"False\" other:jsonpath=\"imports\" desc=\"Imported members on the list for a given month.\"/>" + 
				"    <attr  name=\"Optins\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"optins\" other:aggregate=\"False\" other:jsonpath=\"optins\" desc=\"New opt-in members on the list for a given month.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/growth-history/' />" + 
				"  <rsb:set attr='xpath' value='history' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks. Resource lists/{list_id}/interest-categories, whose
			// placeholder matches ListId; xpath categories. ListId and Id are keys, both readonly.
			// Title and Type are required and writable; DisplayOrder is an optional integer where,
			// per its desc, lower numbers display first, so a category with 1 is shown before one
			// with 2. ListInterests nests below this resource with /{category_id}/interests, and
			// its CategoryId is described as the category's Id, the value this table's Id column
			// holds, so rows here are what scope the interests table.
			tables.G("LISTINTERESTCATEGORIES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListInterestCategories\"" + 
				"    desc=\"A listing of this list's interest categories.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The Id for the list that the category belongs to\"/>" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique identifier for the category.\"/>" + 
				"    <attr  name=\"Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"title\" desc=\"The text description of the category. This field is displayed on signup forms and is often phrased as a question.\"/>" + 
				"    <attr  name=\"DisplayOrder\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"display_order\" other:aggregate=\"False\" other:jsonpath=\"display_order\" desc=\"Order in which the categories display in the list. Lower numbers display first.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"Determines how this category's interests are displayed on sign-up forms.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/interest-categories' />" + 
				"  <rsb:set attr='xpath' value='categories' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks. Resource
			// lists/{list_id}/interest-categories/{category_id}/interests has two placeholders,
			// matched by the internalname and jsonpath of ListId and CategoryId; xpath interests.
			// Both are keys together with Id, and ListId is the only key here not marked readonly,
			// while CategoryId and Id are. Name is the single required column; DisplayOrder is an
			// optional integer. Two of this script's literals are followed by empty lines, which
			// add nothing to the string because the trailing + carries the expression across them.
			tables.G("LISTINTERESTS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListInterests\"" + 
				"    desc=\"A list of this category's interests\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CategoryId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"category_id\" other:aggregate=\"False\" other:jsonpath=\"category_id\" desc=\"The Id of the category.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The ListId for the table.\"/>" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"the unique identifier of the list of interests for the category.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the interest. This can be shown publicly on a subscription form.\"/>" + 
				"    <attr  name=\"DisplayOrder\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"display_order\" other:aggregate=\"False\" other:jsonpath=\"display_order\" desc=\"Order in which the interets display.\"/>" + 

				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 

				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/interest-categories/{category_id}/interests' />" + 
				"  <rsb:set attr='xpath' value='interests' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource lists/{list_id}/members/{member_id}/activity and xpath activity,
			// the same xpath ListActivity uses. ListId, MemberId and EmailId carry lower-case
			// flags and internalname=""; their jsonpaths list_id and member_id match the two
			// placeholders. CampaignId is a fourth key, and from Action onward every column has
			// readonly False. Per the desc only a member's last 50 events come back, so a member
			// with 80 recorded events yields 50 rows. ListMemberNotes puts {email_id} in the
			// position where this path has {member_id}, so the member segment is named differently
			// in the two scripts.
			tables.G("LISTMEMBERACTIVITY.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 

				"  <rsb:info title=\"ListMemberActivity\"" + 
				"    desc=\"The last 50 member events for a list.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"list_id\" desc=\"The ListId for the table.\"/>" + 
				"    <attr  name=\"MemberId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"member_id\" desc=\"The MemberId of the member to get events for.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"email_id\" desc=\"The EmailId for the table.\"/>" + 
				"    <attr  name=\"Action\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"action\" other:aggregate=\"False\" other:jsonpath=\"action\" desc=\"The type of action recorded for the subscriber.\"/>" + 
				"    <attr  name=\"Timestamp\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"timestamp\" other:aggregate=\"False\" other:jsonpath=\"timestamp\" desc=\"The date and time recorded for the action.\"/>" + 
				"    <attr  name=\"Url\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"url\" other:aggregate=\"False\" other:jsonpath=\"url\" desc=\"For clicks, the URL the subscriber clicked on.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of campaign that was sent.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The Web-based Id for the campaign.\"/>" + 
				"    <attr  name=\"Title\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"title\" other:aggregate=\"False\" other:jsonpath=\"title\" desc=\"If set, the campaign's title.\"/>" + 
				"    <attr  name=\"ParentCampaign\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"parent_campaign\" other:aggregate=\"False\" other:jsonpath=\"parent_campaign\" desc=\"The Id of the parent campaign.\"/>" + 

				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/members/{member_id}/activity' />" + 
				"  <rsb:set attr='xpath' value='activity' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks. Resource lists/{list_id}/members/{email_id}/notes, whose
			// placeholders match ListId and EmailId; xpath notes. Id, EmailId and ListId are keys,
			// all readonly, and ListId is declared last, after Note. Note is the only writable
			// column and no column is flagged required. Per the table desc at most the last 10
			// notes for a member, by creation date, come back. The ListMembers table's LastNote_
			// columns reuse the internalnames created_at, created_by and note under last_note/,
			// carrying the same fields for a member's latest note only.
			tables.G("LISTMEMBERNOTES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListMemberNotes\"" + 
				"    desc=\"The last 10 notes for a specific list member, based on date created.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The note's unique identifier.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The unique Id for the subscriber.\"/>" + 
				"    <attr  name=\"CreatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"created_at\" desc=\"The date the note was created.\"/>" + 
				"    <attr  name=\"CreatedBy\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"created_by\" desc=\"The author of the note.\"/>" + 
				"    <attr  name=\"UpdatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"updated_at\" other:aggregate=\"False\" other:jsonpath=\"updated_at\" desc=\"The date the note was last updated\"/>" + 
				"    <attr  name=\"Note\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"note\" other:aggregate=\"False\" other:jsonpath=\"note\" desc=\"The content of the note.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The ListId for the table.\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/members/{email_id}/notes' />" + 
				"  <rsb:set attr='xpath' value='notes' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks; resource lists/{list_id}/members and xpath members, an xpath
			// ReportClickDetailsMembers shares. Id, ListId and UniqueEmailId are keys, all
			// readonly. EmailAddress and Status are both required and writable. The number-typed
			// columns are the two Stats_ rates and Location_Latitude and Location_Longitude;
			// MemberRating is a readonly integer rated 1 to 5 per its desc. Writable columns are
			// EmailAddress, EmailType, Status, Language, Vip, the two coordinates and the four
			// LastNote_ columns, while Location_Gmtoff, Dstoff, CountryCode and Timezone are
			// readonly. Each nested stats, location and last_note field is reached by a jsonpath
			// with that prefix.
			tables.G("LISTMEMBERS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListMembers\"" + 
				"    desc=\"Individuals who are currently or have been previously suscribed to this list, including members who have bounced or unsubscribed.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The ListId for the table.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"UniqueEmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"unique_email_id\" other:aggregate=\"False\" other:jsonpath=\"unique_email_id\" desc=\"An identifier for the address across all of MailChimp.\"/>" + 
				"    <attr  name=\"EmailType\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"email_type\" other:aggregate=\"False\" other:jsonpath=\"email_type\" desc=\"Type of email this member asked to get (html or text).\"/>" + 
				"    <attr  name=\"Status\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"status\" other:aggregate=\"False\" other:jsonpath=\"status\" desc=\"Subscriber's current status (subscribed, unsubscribed, cleaned, or pending).\"/>" + 
				"    <attr  name=\"Stats_AvgOpenRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"avg_open_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/avg_open_rate\" desc=\"A subscriber's average open rate.\"/>" + 
				"    <attr  name=\"Stats_AvgClickRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"avg_click_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/avg_click_rate\" desc=\"A subscriber's average click-through rate.\"/>" + 
				"    <attr  name=\"IpSignup\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"ip_signup\" other:aggregate=\"False\" other:jsonpath=\"ip_signup\" desc=\"IP address the subscriber signed up from.\"/>" + 
				"    <attr  name=\"TimestampSignup\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timestamp_signup\" other:aggregate=\"False\" other:jsonpath=\"timestamp_signup\" desc=\"Date and time the subscriber signed up for the list.\"/>" + 
				"    <attr  name=\"IpOpt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"ip_opt\" other:aggregate=\"False\" other:jsonpath=\"ip_opt\" desc=\"IP address the subscriber confirmed their opt-in status from.\"/>" + 
				"    <attr  name=\"TimestampOpt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timestamp_opt\" other:aggregate=\"False\" other:jsonpath=\"timestamp_opt\" desc=\"Date and time the subscriber confirmed their opt-in status.\"/>" + 
				"    <attr  name=\"MemberRating\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"member_rating\" other:aggregate=\"False\" other:jsonpath=\"member_rating\" desc=\"Star rating for this member between 1 and 5.\"/>" + 
				"    <attr  name=\"LastChanged\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"last_changed\" other:aggregate=\"False\" other:jsonpath=\"last_changed\" desc=\"Date and time the member's info was last changed.\"/>" + 
				"    <attr  name=\"Language\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"language\" other:aggregate=\"False\" other:jsonpath=\"language\" desc=\"If set/detected, the language of the subscriber.\"/>" + 
				"    <attr  name=\"Vip\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"vip\" other:aggregate=\"False\" other:jsonpath=\"vip\" desc=\"VIP status for subscriber.\"/>" + 
				"    <attr  name=\"EmailClient\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_client\" other:aggregate=\"False\" other:jsonpath=\"email_client\" desc=\"The email client the address as using.\"/>" + 
				"    <attr  name=\"Location_Latitude\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"latitude\" other:aggregate=\"False\" other:jsonpath=\"location/latitude\" desc=\"The latitude of the member.\"/>" + 
				"    <attr  name=\"Location_Longitude\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"longitude\" other:aggregate=\"False\" other:jsonpath=\"location/longitude\" desc=\"The longitude of the member.\"/>" + 
				"    <attr  name=\"Location_Gmtoff\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"gmtoff\" other:aggregate=\"False\" other:jsonpath=\"location/gmtoff\" desc=\"The GMT offset of the location of the member.\"/>" + 
				"    <attr  name=\"Location_Dstoff\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"dstoff\" other:aggregate=\"False\" other:jsonpath=\"location/dstoff\" desc=\"The GMT offset during daylight savings of the location of the member.\"/>" + 
				"    <attr  name=\"Location_CountryCode\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"country_code\" other:aggregate=\"False\" other:jsonpath=\"location/country_code\" desc=\"The ISO-3166 country code of the member.\"/>" + 
				"    <attr  name=\"Location_Timezone\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timezone\" other:aggregate=\"False\" other:jsonpath=\"location/timezone\" desc=\"The timezone of the member.\"/>" + 
				"    <attr  name=\"LastNote_NoteId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"note_id\" other:aggregate=\"False\" other:jsonpath=\"last_note/note_id\" desc=\"The note's Id.\"/>" + 
				"    <attr  name=\"LastNote_CreatedAt\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"last_note/created_at\" desc=\"The date the note was created.\"/>" + 
				"    <attr  name=\"LastNote_CreatedBy\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"last_note/created_by\" desc=\"The author of the note.\"/>" + 
				"    <attr  name=\"LastNote_Note\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"note\" other:aggregate=\"False\" other:jsonpath=\"last_note/note\" desc=\"The content of the note.\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/members' />" + 
				"  <rsb:set attr='xpath' value='members' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks; resource lists/{list_id}/merge-fields, xpath merge_fields.
			// MergeId, an integer, and ListId are keys. Name and Type are flagged required. The
			// Options_ columns read the nested options object, and per their descs each applies to
			// one kind of field: default_country to addresses, phone_format to phones, date_format
			// to dates and birthdays, choices to option or menu fields, size to text fields.
			// Options_Choices is typed array and Options_DefaultCountry integer. Tag is writable
			// and optional, and per its desc is the name campaigns and the members endpoint use
			// for the field.
			tables.G("LISTMERGEFIELDS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 

				"  <rsb:info title=\"ListMergeFields\"" + 
				"    desc=\"The merge field (formerly merge vars) for a given list. These correspond to merge fields in MailChimp's lists and subscriber profiles.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"MergeId\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"merge_id\" other:aggregate=\"False\" other:jsonpath=\"merge_id\" desc=\"An unchanging Id for the merge field.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"A string that identifies this merge field collection's list.\"/>" + 
				"    <attr  name=\"Tag\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"tag\" other:aggregate=\"False\" other:jsonpath=\"tag\" desc=\"The tag used in MailChimp campaigns and for the /members endpoint.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the merge field.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"True\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type for the merge field.\"/>" + 
				"    <attr  name=\"Required\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"required\" other:aggregate=\"False\" other:jsonpath=\"required\" desc=\"Whether the merge field is required.\"/>" + 
				"    <attr  name=\"DefaultValue\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"default_value\" other:aggregate=\"False\" other:jsonpath=\"default_value\" desc=\"The default value for the merge field if null.\"/>" + 
				"    <attr  name=\"Public\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"public\" other:aggregate=\"False\" other:jsonpath=\"public\" desc=\"Whether or not the merge field is displayed on the signup form.\"/>" + 
				"    <attr  name=\"DisplayOrder\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"display_order\" other:aggregate=\"False\" other:jsonpath=\"display_order\" desc=\"The order on the form where the merge field is displayed.\"/>" + 
				"    <attr  name=\"Options_DefaultCountry\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"default_country\" other:aggregate=\"False\" other:jsonpath=\"options/default_country\" desc=\"In an address field, the default country code if none is supplied.\"/>" + 
				"    <attr  name=\"Options_PhoneFormat\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"phone_format\" other:aggregate=\"False\" other:jsonpath=\"options/phone_format\" desc=\"In a phone field, the phone number type:  US or International.\"/>" + 
				"    <attr  name=\"Options_DateFormat\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"date_format\" other:aggregate=\"False\" other:jsonpath=\"options/date_format\" desc=\"In a date or birthday field, the format of the date:  DD/MM or MM/DD.\"/>" + 
				"    <attr  name=\"Options_Choices\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"choices\" other:aggregate=\"False\" other:jsonpath=\"options/choices\" desc=\"In an option or menu nongroup field, the available options for members to pick from.\"/>" + 
				"    <attr  name=\"Options_Size\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"size\" other:aggregate=\"False\" other:jsonpath=\"options/size\" desc=\"In a text field, the default length of the text field.\"/>" + 
				"    <attr  name=\"HelpText\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"help_text\" other:aggregate=\"False\" other:jsonpath=\"help_text\" desc=\"Any extra text to help the subscriber.\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/merge-fields' />" + 
				"  <rsb:set attr='xpath' value='merge_fields' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"</rsb:script>");
			
			
			// All four method blocks; resource and xpath are both lists, with no placeholder. The
			// {list_id} in the ListAbuse through ListSegments resources names a list of the kind
			// this table's Id identifies. Thirteen columns are required: Name, PermissionReminder,
			// EmailTypeOption, six of the eight Contact_ columns (all but Address2 and Phone) and
			// all four CampaignDefaults_ columns. Every Stats_ column is readonly, and the open
			// and click rates are percentages from 0 to 100 per their descs, so 23.5 means 23.5
			// percent. Modules is a readonly array; ListRating is a readonly integer from 0 to 5.
			tables.G("LISTS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Lists\"" + 
				"    desc=\"A collection of subscriber lists associated with this account. Lists contain subscribers who have opted in to receive correspondence from you or your organization.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"A string that uniquely identifies this list.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the list.\"/>" + 
				"    <attr  name=\"Contact_Company\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"company\" other:aggregate=\"False\" other:jsonpath=\"contact/company\" desc=\"The company of the list contact.\"/>" + 
				"    <attr  name=\"Contact_Address1\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"address1\" other:aggregate=\"False\" other:jsonpath=\"contact/address1\" desc=\"The first line of the address of the list contact.\"/>" + 
				"    <attr  name=\"Contact_Address2\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"address2\" other:aggregate=\"False\" other:jsonpath=\"contact/address2\" desc=\"The second line of the address of the list contact.\"/>" + 
				"    <attr  name=\"Contact_City\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"city\" other:aggregate=\"False\" other:jsonpath=\"contact/city\" desc=\"The city of the list contact.\"/>" + 
				"    <attr  name=\"Contact_State\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"state\" other:aggregate=\"False\" other:jsonpath=\"contact/state\" desc=\"The state of the list contact.\"/>" + 
				"    <attr  name=\"Contact_Zip\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"zip\" other:aggregate=\"False\" other:jsonpath=\"contact/zip\" desc=\"The ZIP code of the list contact.\"/>" + 
				"    <attr  name=\"Contact_Country\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"country\" other:aggregate=\"False\" other:jsonpath=\"contact/country\" desc=\"a 2 character ISO3166 country code. Defaults to US if invalid.\"/>" + 
				"    <attr  name=\"Contact_Phone\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"phone\" other:aggregate=\"False\" other:jsonpath=\"contact/phone\" desc=\"The phone number of the list contact.\"/>" + 
				"    <attr  name=\"PermissionReminder\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"permission_reminder\" other:aggregate=\"False\" other:jsonpath=\"permission_reminder\" desc=\"The permission reminder for the list.\"/>" + 
				"    <attr  name=\"UseArchiveBar\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"use_archive_bar\" other:aggregate=\"False\" other:jsonpath=\"use_archive_bar\" desc=\"Whether or not campaigns for this list use the Archive Bar in archives by default.\"/>" + 
				"    <attr  name=\"CampaignDefaults_FromName\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_name\" other:aggregate=\"False\" other:jsonpath=\"campaign_defaults/from_name\" desc=\"The default from name for campaigns sent to this list.\"/>" + 
				"    <attr  name=\"CampaignDefaults_FromEmail\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"from_email\" other:aggregate=\"False\" other:jsonpath=\"campaign_defaults/from_email\" desc=\"The default from email (must be a valid email address) for campaigns sent to this list.\"/>" + 
				"    <attr  name=\"CampaignDefaults_Subject\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"subject\" other:aggregate=\"False\" other:jsonpath=\"campaign_defaults/subject\" desc=\"The default subject line for campaigns sent to this list.\"/>" + 
				"    <attr  name=\"CampaignDefaults_Language\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"language\" other:aggregate=\"False\" other:jsonpath=\"campaign_defaults/language\" desc=\"The default language for this list's forms.\"/>" + 
				"    <attr  name=\"NotifyOnSubscribe\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"notify_on_subscribe\" other:aggregate=\"False\" other:jsonpath=\"notify_on_subscribe\" desc=\"The email address to send subscribe notifications to, when enabled.\"/>" + 
				"    <attr  name=\"NotifyOnUnsubscribe\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"notify_on_unsubscribe\" other:aggregate=\"False\" other:jsonpath=\"notify_on_unsubscribe\" desc=\"The email address to send unsubscribe notifications to, when enabled.\"/>" + 
				"    <attr  name=\"DateCreated\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"date_created\" other:aggregate=\"False\" other:jsonpath=\"date_created\" desc=\"The date and time that this list was created.\"/>" + 
				"    <attr  name=\"ListRating\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"list_rating\" other:aggregate=\"False\" other:jsonpath=\"list_rating\" desc=\"An autogenerated activity score for the list (0-5).\"/>" + 
				"    <attr  name=\"EmailTypeOption\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"True\"  other:internalname=\"email_type_option\" other:aggregate=\"False\" other:jsonpath=\"email_type_option\" desc=\"Whether or not the list supports multiple formats for emails or just HTML.\"/>" + 
				"    <attr  name=\"SubscribeUrlShort\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"subscribe_url_short\" other:aggregate=\"False\" other:jsonpath=\"subscribe_url_short\" desc=\"The eepurl-shortened version of this list's subscribe form (host will vary).\"/>" + 
				"    <attr  name=\"SubscribeUrlLong\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"subscribe_url_long\" other:aggregate=\"False\" other:jsonpath=\"subscribe_url_long\" desc=\"The full version of this list's subscribe form (host will vary).\"/>" + 
				"    <attr  name=\"BeamerAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"beamer_address\" other:aggregate=\"False\" other:jsonpath=\"beamer_address\" desc=\"The email address to use for this list's Email Beamer.\"/>" + 
				"    <attr  name=\"Visibility\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"visibility\" other:aggregate=\"False\" other:jsonpath=\"visibility\" desc=\"Whether this list is Public (pub) or Private (prv).  Used internally for projects like Wavelength.\"/>" + 
				"    <attr  name=\"Modules\"  xs:type=\"array\"  readonly=\"True\"  required=\"False\"  other:internalname=\"modules\" other:aggregate=\"False\" other:jsonpath=\"modules\" desc=\"Any list specific modules installed for this list.\"/>" + 
				"    <attr  name=\"Stats_MemberCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"member_count\" other:aggregate=\"False\" other:jsonpath=\"stats/member_count\" desc=\"The number of active members in the given list.\"/>" + 
				"    <attr  name=\"Stats_UnsubscribeCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubscribe_count\" other:aggregate=\"False\" other:jsonpath=\"stats/unsubscribe_count\" desc=\"The number of members who have unsubscribed from the given list.\"/>" + 
				"    <attr  name=\"Stats_CleanedCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"cleaned_count\" other:aggregate=\"False\" other:jsonpath=\"stats/cleaned_count\" desc=\"The number of members cleaned from the given list.\"/>" + 
				"    <attr  name=\"Stats_MemberCountSinceSend\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"member_count_since_send\" other:aggregate=\"False\" other:jsonpath=\"stats/member_count_since_send\" desc=\"The number of active members in the given list since the last campaign was sent.\"/>" + 
				"    <attr  name=\"Stats_UnsubscribeCountSinceSend\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubscribe_count_since_send\" other:aggregate=\"False\" other:jsonpath=\"stats/unsubscribe_count_since_send\" desc=\"The number of members who have unsubscribed since the last campaign was sent.\"/>" + 
				"    <attr  name=\"Stats_CleanedCountSinceSend\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"cleaned_count_since_send\" other:aggregate=\"False\" other:jsonpath=\"stats/cleaned_count_since_send\" desc=\"The number of members cleaned from the given list since the last campaign was sent.\"/>" + 
				"    <attr  name=\"Stats_CampaignCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"campaign_count\" other:aggregate=\"False\" other:jsonpath=\"stats/campaign_count\" desc=\"The number of campaigns in any status that use this list.\"/>" + 
				"    <attr  name=\"Stats_CampaignLastSent\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"campaign_last_sent\" other:aggregate=\"False\" other:jsonpath=\"stats/campaign_last_sent\" desc=\"The date and time the last campaign was sent to this list.\"/>" + 
				"    <attr  name=\"Stats_MergeFieldCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"merge_field_count\" other:aggregate=\"False\" other:jsonpath=\"stats/merge_field_count\" desc=\"The number of merge vars for this list (not including the required EMAIL one).\"/>" + 
				"    <attr  name=\"Stats_AvgSubRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"avg_sub_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/avg_sub_rate\" desc=\"The average number of subscriptions per month for the list (not returned if it has not been calculated yet).\"/>" + 
				"    <attr  name=\"Stats_AvgUnsubRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"avg_unsub_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/avg_unsub_rate\" desc=\"The average number of unsubscriptions per month for the list (not returned if it has not been calculated yet).\"/>" + 
				"    <attr  name=\"Stats_TargetSubRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"target_sub_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/target_sub_rate\" desc=\"The target number of subscriptions per month for the list to keep it growing (not returned if it has not been calculated yet).\"/>" + 
				"    <attr  name=\"Stats_OpenRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"open_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/open_rate\" desc=\"The average open rate (a percentage represented as a number between 0 and 100) per campaign for the list (not returned if we haven't calculated it yet)\"/>" + 
				"    <attr  name=\"Stats_ClickRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"click_rate\" other:aggregate=\"False\" other:jsonpath=\"stats/click_rate\" desc=\"The average click rate (a percentage represented as a number between 0 and 100) per campaign for the list (not returned if it has not been calculated yet).\"/>" + 
				"    <attr  name=\"Stats_LastSubDate\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"last_sub_date\" other:aggregate=\"False\" other:jsonpath=\"stats/last_sub_date\" desc=\"The date and time of the last time someone subscribed to the list.\"/>" + 
				"    <attr  name=\"Stats_LastUnsubDate\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"last_unsub_date\" other:aggregate=\"False\" other:jsonpath=\"stats/last_unsub_date\" desc=\"The date and time of the last time someone unsubscribed from the list.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists' />" + 
				"  <rsb:set attr='xpath' value='lists' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// All four method blocks; resource lists/{list_id}/segments, whose placeholder matches
			// ListId; xpath segments. Id and ListId are keys, and Name is a required writable
			// column. Type is readonly and per its desc is one of saved, static or fuzzy, so it is
			// reported rather than set through this script. MemberCount is a readonly integer
			// count of active subscribers in the segment. Options_Match and the array-typed
			// Options_Conditions read the nested options object and are both writable; per its
			// desc Options_Match holds either any or all.
			tables.G("LISTSEGMENTS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ListSegments\"" + 
				"    desc=\"A list of available segments.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"An integer to uniquely identify the segment.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"True\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The id for the list.\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the segment.\"/>" + 
				"    <attr  name=\"MemberCount\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"member_count\" other:aggregate=\"False\" other:jsonpath=\"member_count\" desc=\"The number of active subscribers currently included in the segment.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of segment: saved, static, or fuzzy.\"/>" + 
				"    <attr  name=\"CreatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_at\" other:aggregate=\"False\" other:jsonpath=\"created_at\" desc=\"The time and date the segment was created.\"/>" + 
				"    <attr  name=\"UpdatedAt\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"updated_at\" other:aggregate=\"False\" other:jsonpath=\"updated_at\" desc=\"The time and date the segment was last updated.\"/>" + 
				"    <attr  name=\"Options_Match\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"match\" other:aggregate=\"False\" other:jsonpath=\"options/match\" desc=\"Match type of 'any' or 'all'.\"/>" + 
				"    <attr  name=\"Options_Conditions\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"conditions\" other:aggregate=\"False\" other:jsonpath=\"options/conditions\" desc=\"An array of segment conditions.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='lists/{list_id}/segments' />" + 
				"  <rsb:set attr='xpath' value='segments' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"POST\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpAdd\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"MERGE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpUpdate\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			// GET only. Resource reports/{campaign_id}/abuse-reports, whose placeholder matches
			// the internalname and jsonpath of CampaignId; xpath abuse_reports. Its columns and
			// xpath are the same as those of ListAbuse, so one abuse report can be reached through
			// either table, scoped here by campaign instead of by list. Id, CampaignId, ListId and
			// EmailId are keys and every column is readonly. The campaign id this path needs is
			// the kind of value the Reports table's Id is described as holding.
			tables.G("REPORTABUSE.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportAbuse\"" + 
				"    desc=\"A list of abuse complaints for a specific list.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique Id for the abuse report.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The campaign Id for the abuse report.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The list Id for the abuse report.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Date\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"date\" other:aggregate=\"False\" other:jsonpath=\"date\" desc=\"Date for the abuse report.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/abuse-reports' />" + 
				"  <rsb:set attr='xpath' value='abuse_reports' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/advice, xpath advice. CampaignId is the
			// only key, written with lower-case flags and internalname="", and its jsonpath
			// campaign_id matches the placeholder. Type and Message are readonly strings, Type
			// being negative, positive or neutral per its desc. Since rows have no key of their
			// own beyond the campaign, every advice row for one campaign carries the same key
			// value; two messages for a campaign are two rows sharing that CampaignId.
			tables.G("REPORTADVICE.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportAdvice\"" + 
				"    desc=\"A list of feedback based on a campaign's statistics.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"campaign_id\" desc=\"The CampaignId for the table.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of message (negative, positive, neutral).\"/>" + 
				"    <attr  name=\"Message\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"message\" other:aggregate=\"False\" other:jsonpath=\"message\" desc=\"The advice message.\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/advice' />" + 
				"  <rsb:set attr='xpath' value='advice' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/click-details, xpath urls_clicked, which
			// differs from the last path segment. Id and CampaignId are keys. Counts are integers
			// and the two percentages are numbers; per its desc ClickPercentage relates one link's
			// clicks to the campaign's total, so a link with 30 of the campaign's 120 clicks gives
			// the ratio 30/120. AbSplit_A and AbSplit_B are aggregate columns of type string under
			// ab_split/, described as aggregates of each group's stats. ReportClickDetailsMembers
			// nests below this path by {url_id}, whose UrlId column is described as the tracked
			// URL's Id.
			tables.G("REPORTCLICKDETAILS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportClickDetails\"" + 
				"    desc=\"A list of URLs and unique IDs included in HTML and plain-text versions of a campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique identifier of the link in the campaign.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The Id for the campaign.\"/>" + 
				"    <attr  name=\"Url\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"url\" other:aggregate=\"False\" other:jsonpath=\"url\" desc=\"The URL for the link in the campaign.\"/>" + 
				"    <attr  name=\"TotalClicks\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"total_clicks\" other:aggregate=\"False\" other:jsonpath=\"total_clicks\" desc=\"The number of total clicks for a given link.\"/>" + 
				"    <attr  name=\"ClickPercentage\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"click_percentage\" other:aggregate=\"False\" other:jsonpath=\"click_percentage\" desc=\"The percentage of total clicks a given link generated for a campaign.\"/>" + 
				"    <attr  name=\"UniqueClicks\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unique_clicks\" other:aggregate=\"False\" other:jsonpath=\"unique_clicks\" desc=\"Number of unique clicks for a given link.\"/>" + 
				"    <attr  name=\"UniqueClickPercentage\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unique_click_percentage\" other:aggregate=\"False\" other:jsonpath=\"unique_click_percentage\" desc=\"The percentage of unique clicks a given link generated for a campaign.\"/>" + 
				"    <attr  name=\"LastClick\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"last_click\" other:aggregate=\"False\" other:jsonpath=\"last_click\" desc=\"The date and time for the last recorded click for a given link.\"/>" + 
				"    <attr  name=\"AbSplit_A\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"a\" other:aggregate=\"True\" other:jsonpath=\"ab_split/a\" desc=\"The aggregate of stats for the A group of the A/B split campaign.\"/>" + 
				"    <attr  name=\"AbSplit_B\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"b\" other:aggregate=\"True\" other:jsonpath=\"ab_split/b\" desc=\"The aggregate of stats of the B group of the A/B split campaign.\"/>" + 
				"    " + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/click-details' />" + 
				"  <rsb:set attr='xpath' value='urls_clicked' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/click-details/{url_id}/members has two
			// placeholders, matched by the internalname and jsonpath of CampaignId and UrlId;
			// xpath members, the same xpath ListMembers uses. CampaignId, UrlId, ListId and
			// EmailId are keys, and every column is readonly. Each row is one subscriber who
			// clicked the one tracked link, and Clicks is an integer counting that subscriber's
			// clicks on it, so a value of 3 means the link was clicked three times by that
			// address.
			tables.G("REPORTCLICKDETAILSMEMBERS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportClickDetailsMembers\"" + 
				"    desc=\"A collection of members who clicked on a specific link within a campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The Id for the campaign.\"/>" + 
				"    <attr  name=\"UrlId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"url_id\" other:aggregate=\"False\" other:jsonpath=\"url_id\" desc=\"The Id for the tracked URL in the campaign.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The Id for the list.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Clicks\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"clicks\" other:aggregate=\"False\" other:jsonpath=\"clicks\" desc=\"The total number of times the subscriber clicked on the link.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/click-details/{url_id}/members' />" + 
				"  <rsb:set attr='xpath' value='members' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/domain-performance, xpath domains.
			// CampaignId is the only key, written with lower-case flags and internalname="" like
			// ReportAdvice's, its jsonpath matching the placeholder. The count columns are
			// integers and every _Pct column is a number; per the descs each _Pct is this domain's
			// share of the campaign total for that measure, so a domain receiving 200 of 1,000
			// sent emails has an EmailsPct for 200/1000. Domain names the email domain, so the
			// table holds one row per domain for the campaign in the path.
			tables.G("REPORTDOMAINPERFORMANCE.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportDomainPerformance\"" + 
				"    desc=\"Statistics for the top-performing email domains in a campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" key=\"true\" other:internalname=\"\" other:aggregate=\"false\" other:jsonpath=\"campaign_id\" desc=\"The CampaignId for the table.\"/>" + 
				"    <attr  name=\"Domain\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"domain\" other:aggregate=\"False\" other:jsonpath=\"domain\" desc=\"The name of the domain (gmail.com, hotmail.com, yahoo.com).\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The number of emails sent to that specific domain.\"/>" + 
				"    <attr  name=\"Bounces\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"bounces\" other:aggregate=\"False\" other:jsonpath=\"bounces\" desc=\"The number of bounces at a domain.\"/>" + 
				"    <attr  name=\"Opens\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"opens\" other:aggregate=\"False\" other:jsonpath=\"opens\" desc=\"The number of opens for a domain.\"/>" + 
				"    <attr  name=\"Clicks\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"clicks\" other:aggregate=\"False\" other:jsonpath=\"clicks\" desc=\"The number of clicks for a domain.\"/>" + 
				"    <attr  name=\"Unsubs\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubs\" other:aggregate=\"False\" other:jsonpath=\"unsubs\" desc=\"The total number of unsubscribes for a domain.\"/>" + 
				"    <attr  name=\"Delivered\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"delivered\" other:aggregate=\"False\" other:jsonpath=\"delivered\" desc=\"The number of successful deliveries for a domain.\"/>" + 
				"    <attr  name=\"EmailsPct\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"emails_pct\" other:aggregate=\"False\" other:jsonpath=\"emails_pct\" desc=\"The percentage of total emails that went to this domain.\"/>" + 
				"    <attr  name=\"BouncesPct\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"bounces_pct\" other:aggregate=\"False\" other:jsonpath=\"bounces_pct\" desc=\"The percentage of total bounces that came from this domain.\"/>" + 
				"    <attr  name=\"OpensPct\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"opens_pct\" other:aggregate=\"False\" other:jsonpath=\"opens_pct\" desc=\"The percentage of total opens that came from this domain.\"/>" + 
				"    <attr  name=\"ClicksPct\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"clicks_pct\" other:aggregate=\"False\" other:jsonpath=\"clicks_pct\" desc=\"The percentage of total clicks that came from this domain.\"/>" + 
				"    <attr  name=\"UnsubsPct\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubs_pct\" other:aggregate=\"False\" other:jsonpath=\"unsubs_pct\" desc=\"The percentage of total unsubscribes that came from this domain.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/domain-performance' />" + 
				"  <rsb:set attr='xpath' value='domains' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/email-activity, xpath emails, the same
			// xpath AutomationEmails uses. CampaignId, ListId and EmailId are keys, all readonly,
			// as is EmailAddress. Activity is a single array-typed column which per its desc holds
			// one object per interaction, so a subscriber who opened twice and clicked once is
			// still one row, with three entries in Activity. Activity is the only column not
			// marked readonly.
			tables.G("REPORTEMAILACTIVITY.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportEmailActivity\"" + 
				"    desc=\"A list of member's subscriber activity in a specific campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The unique Id for the campaign.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The unique Id for the list.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Activity\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"activity\" other:aggregate=\"False\" other:jsonpath=\"activity\" desc=\"An array of objects, each showing an interaction with the email.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/email-activity' />" + 
				"  <rsb:set attr='xpath' value='emails' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource and xpath are both reports. Id is the sole key and is described
			// as the campaign's identifier, the value the reports/{campaign_id}/... tables take.
			// Nested objects are reached by jsonpath prefix: bounces/, forwards/, opens/, clicks/,
			// facebook_likes/, industry_stats/, list_stats/, ab_split/ and share_report/.
			// Internalnames repeat across them, open_rate and click_rate each three times, so
			// jsonpath, not internalname, tells those columns apart. Opens_OpenRate is unique
			// opens over successful deliveries per its desc, 250 over 1,000 being 250/1000; only
			// the ListStats_ rates state a 0 to 100 scale. AbSplit_A and AbSplit_B are aggregates;
			// Timewarp and Timeseries are arrays.
			tables.G("REPORTS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Reports\"" + 
				"    desc=\"A list of reports containing campaigns marked as Sent.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The unique identifier for the campaign.\"/>" + 
				"    <attr  name=\"CampaignTitle\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"campaign_title\" other:aggregate=\"False\" other:jsonpath=\"campaign_title\" desc=\"The title of the campaign.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of campaign (regular, plain-text, ab_split, rss, automation, or auto).\"/>" + 
				"    <attr  name=\"EmailsSent\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"emails_sent\" other:aggregate=\"False\" other:jsonpath=\"emails_sent\" desc=\"The total number of emails sent for this campaign.\"/>" + 
				"    <attr  name=\"AbuseReports\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"abuse_reports\" other:aggregate=\"False\" other:jsonpath=\"abuse_reports\" desc=\"The number of abuse reports generated for this campaign.\"/>" + 
				"    <attr  name=\"Unsubscribed\"  xs:type=\"integer\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsubscribed\" other:aggregate=\"False\" other:jsonpath=\"unsubscribed\" desc=\"The total number of unsubscribed members for this campaign.\"/>" + 
				"    <attr  name=\"SendTime\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"send_time\" other:aggregate=\"False\" other:jsonpath=\"send_time\" desc=\"The time and date a campaign was sent.\"/>" + 
				"    <attr  name=\"Bounces_HardBounces\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"hard_bounces\" other:aggregate=\"False\" other:jsonpath=\"bounces/hard_bounces\" desc=\"The total number of hard bounced email addresses.\"/>" + 
				"    <attr  name=\"Bounces_SoftBounces\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"soft_bounces\" other:aggregate=\"False\" other:jsonpath=\"bounces/soft_bounces\" desc=\"The total number of soft bounced email addresses.\"/>" + 
				"    <attr  name=\"Bounces_SyntaxErrors\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"syntax_errors\" other:aggregate=\"False\" other:jsonpath=\"bounces/syntax_errors\" desc=\"The total number of addresses that were syntax-related bounces.\"/>" + 
				"    <attr  name=\"Forwards_ForwardsCount\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"forwards_count\" other:aggregate=\"False\" other:jsonpath=\"forwards/forwards_count\" desc=\"The number of times the email was forwarded.\"/>" + 
				"    <attr  name=\"Forwards_ForwardsOpens\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"forwards_opens\" other:aggregate=\"False\" other:jsonpath=\"forwards/forwards_opens\" desc=\"The number of times the forwarded email was opened.\"/>" + 
				"    <attr  name=\"Opens_OpensTotal\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"opens_total\" other:aggregate=\"False\" other:jsonpath=\"opens/opens_total\" desc=\"The total number of opens for a campaign.\"/>" + 
				"    <attr  name=\"Opens_UniqueOpens\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unique_opens\" other:aggregate=\"False\" other:jsonpath=\"opens/unique_opens\" desc=\"The total number of unique subscribers who opened a campaign.\"/>" + 
				"    <attr  name=\"Opens_OpenRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"open_rate\" other:aggregate=\"False\" other:jsonpath=\"opens/open_rate\" desc=\"The number of unique subscribers who opened divided by the total number of successful deliveries.\"/>" + 
				"    <attr  name=\"Opens_LastOpen\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"last_open\" other:aggregate=\"False\" other:jsonpath=\"opens/last_open\" desc=\"The date and time of the last recorded open.\"/>" + 
				"    <attr  name=\"Clicks_ClicksTotal\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"clicks_total\" other:aggregate=\"False\" other:jsonpath=\"clicks/clicks_total\" desc=\"The total number of clicks for the campaign.\"/>" + 
				"    <attr  name=\"Clicks_UniqueClicks\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unique_clicks\" other:aggregate=\"False\" other:jsonpath=\"clicks/unique_clicks\" desc=\"The total number of unique clicks for links across a campaign.\"/>" + 
				"    <attr  name=\"Clicks_UniqueSubscriberClicks\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unique_subscriber_clicks\" other:aggregate=\"False\" other:jsonpath=\"clicks/unique_subscriber_clicks\" desc=\"The total number of subscribers who clicked on a campaign.\"/>" + 
				"    <attr  name=\"Clicks_ClickRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"click_rate\" other:aggregate=\"False\" other:jsonpath=\"clicks/click_rate\" desc=\"The number of unique subscribers who clicked divided by the total number of successful deliveries.\"/>" + 
				"    <attr  name=\"Clicks_LastClick\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"last_click\" other:aggregate=\"False\" other:jsonpath=\"clicks/last_click\" desc=\"The date and time of the last recorded click for the campaign.\"/>" + 
				"    <attr  name=\"FacebookLikes_RecipientLikes\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"recipient_likes\" other:aggregate=\"False\" other:jsonpath=\"facebook_likes/recipient_likes\" desc=\"The total number of recipients who liked the campaign on Facebook.\"/>" + 
				"    <attr  name=\"FacebookLikes_UniqueLikes\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unique_likes\" other:aggregate=\"False\" other:jsonpath=\"facebook_likes/unique_likes\" desc=\"The total number of unique likes on Facebook.\"/>" + 
				"    <attr  name=\"FacebookLikes_FacebookLikes\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"facebook_likes\" other:aggregate=\"False\" other:jsonpath=\"facebook_likes/facebook_likes\" desc=\"The total number of Facebook likes that came from Facebook.\"/>" + 
				"    <attr  name=\"IndustryStats_Type\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/type\" desc=\"The selected industry.\"/>" + 
				"    <attr  name=\"IndustryStats_OpenRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"open_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/open_rate\" desc=\"The industry open rate.\"/>" + 
				"    <attr  name=\"IndustryStats_ClickRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"click_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/click_rate\" desc=\"The industry click rate.\"/>" + 
				"    <attr  name=\"IndustryStats_BounceRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"bounce_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/bounce_rate\" desc=\"The industry bounce rate.\"/>" + 
				"    <attr  name=\"IndustryStats_UnopenRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unopen_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/unopen_rate\" desc=\"The industry unopen rate.\"/>" + 
				"    <attr  name=\"IndustryStats_UnsubRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"unsub_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/unsub_rate\" desc=\"The industry unsubscribe rate.\"/>" + 
				"    <attr  name=\"IndustryStats_AbuseRate\"  xs:type=\"number\"  readonly=\"False\"  required=\"False\"  other:internalname=\"abuse_rate\" other:aggregate=\"False\" other:jsonpath=\"industry_stats/abuse_rate\" desc=\"The industry abuse rate.\"/>" + 
				"    <attr  name=\"ListStats_SubRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"sub_rate\" other:aggregate=\"False\" other:jsonpath=\"list_stats/sub_rate\" desc=\"The average number of subscriptions per month for the list.\"/>" + 
				"    <attr  name=\"ListStats_UnsubRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"unsub_rate\" other:aggregate=\"False\" other:jsonpath=\"list_stats/unsub_rate\" desc=\"The average number of unsubscriptions per month for the list.\"/>" + 
				"    <attr  name=\"ListStats_OpenRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"open_rate\" other:aggregate=\"False\" other:jsonpath=\"list_stats/open_rate\" desc=\"The average open rate (a percentage represented as a number between 0 and 100) per campaign for the list.\"/>" + 
				"    <attr  name=\"ListStats_ClickRate\"  xs:type=\"number\"  readonly=\"True\"  required=\"False\"  other:internalname=\"click_rate\" other:aggregate=\"False\" other:jsonpath=\"list_stats/click_rate\" desc=\"The average click rate (a percentage represented as a number between 0 and 100) per campaign for the list.\"/>" + 
				"    <attr  name=\"AbSplit_A\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"a\" other:aggregate=\"True\" other:jsonpath=\"ab_split/a\" desc=\"The aggregate of stats for the A group of the A/B split campaign. \"/>" + 
				"    <attr  name=\"AbSplit_B\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"b\" other:aggregate=\"True\" other:jsonpath=\"ab_split/b\" desc=\"The aggregate of stats for the B group of the A/B split campaign.\"/>" + 
				"    <attr  name=\"Timewarp\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"timewarp\" other:aggregate=\"False\" other:jsonpath=\"timewarp\" desc=\"An hourly breakdown of sends, opens, and clicks if a campaign is sent using timewarp.\"/>" + 
				"    <attr  name=\"Timeseries\"  xs:type=\"array\"  readonly=\"False\"  required=\"False\"  other:internalname=\"timeseries\" other:aggregate=\"False\" other:jsonpath=\"timeseries\" desc=\"An hourly breakdown of the performance of the campaign over the first 24 hours.\"/>" + 
				"    <attr  name=\"ShareReport_ShareUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"share_url\" other:aggregate=\"False\" other:jsonpath=\"share_report/share_url\" desc=\"The URL for the VIP report.\"/>" + 
				"    <attr  name=\"ShareReport_SharePassword\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"share_password\" other:aggregate=\"False\" other:jsonpath=\"share_report/share_password\" desc=\"If password protected, the password for the VIP report.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports' />" + 
				"  <rsb:set attr='xpath' value='reports' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; resource reports/{campaign_id}/sent-to, xpath sent_to. EmailId, CampaignId
			// and ListId are keys and readonly, as is EmailAddress; the remaining columns are not
			// marked readonly. Per the descs Status is sent, hard or soft, AbsplitGroup is a, b or
			// winner and only applies to A/B split campaigns, and GmtOffset is an integer time
			// zone group for timewarp sends. There is one row per recipient, so a campaign sent to
			// 1,000 subscribers yields 1,000 rows, read across pages through Rows@Next.
			tables.G("REPORTSENTTO.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportSentTo\"" + 
				"    desc=\"A list of subscribers who were sent a specific campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The Id for the campaign.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The Id for the list.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Status\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"status\" other:aggregate=\"False\" other:jsonpath=\"status\" desc=\"The status of the member (sent, hard for hard bounce, or soft for soft bounce).\"/>" + 
				"    <attr  name=\"OpenCount\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"open_count\" other:aggregate=\"False\" other:jsonpath=\"open_count\" desc=\"The number of times a campaign was opened by this member.\"/>" + 
				"    <attr  name=\"LastOpen\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"last_open\" other:aggregate=\"False\" other:jsonpath=\"last_open\" desc=\"The date and time of the last open for this member.\"/>" + 
				"    <attr  name=\"AbsplitGroup\"  xs:type=\"string\"  readonly=\"False\"  required=\"False\"  other:internalname=\"absplit_group\" other:aggregate=\"False\" other:jsonpath=\"absplit_group\" desc=\"For A/B Split Campaigns, the group the member was apart of (a, b, or winner).\"/>" + 
				"    <attr  name=\"GmtOffset\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\"  other:internalname=\"gmt_offset\" other:aggregate=\"False\" other:jsonpath=\"gmt_offset\" desc=\"For campaigns sent with timewarp, the time zone group the member is apart of.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/sent-to' />" + 
				"  <rsb:set attr='xpath' value='sent_to' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			
			// GET only; the resource reports/{campaign_id}/unsubscribed and the xpath unsubscribes
			// are different words, so neither value can be derived from the other when a table
			// like this is added. CampaignId, ListId and EmailId are keys, and every column is
			// readonly. Per its desc Reason is only present when the subscriber gave one, so rows
			// without it are expected. Timestamp is typed string, as is every date or time column
			// in these scripts; none of them uses a dedicated date type.
			tables.G("REPORTUNSUBSCRIBES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"ReportUnsubscribes\"" + 
				"    desc=\"A list of members who have unsubscribed from a specific campaign.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"CampaignId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"campaign_id\" other:aggregate=\"False\" other:jsonpath=\"campaign_id\" desc=\"The Id for the campaign.\"/>" + 
				"    <attr  name=\"ListId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"list_id\" other:aggregate=\"False\" other:jsonpath=\"list_id\" desc=\"The Id for the list.\"/>" + 
				"    <attr  name=\"EmailId\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"email_id\" other:aggregate=\"False\" other:jsonpath=\"email_id\" desc=\"The list-specific Id for the given email address.\"/>" + 
				"    <attr  name=\"EmailAddress\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"email_address\" other:aggregate=\"False\" other:jsonpath=\"email_address\" desc=\"Email address for a subscriber.\"/>" + 
				"    <attr  name=\"Timestamp\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"timestamp\" other:aggregate=\"False\" other:jsonpath=\"timestamp\" desc=\"The date and time the member opted out.\"/>" + 
				"    <attr  name=\"Reason\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"reason\" other:aggregate=\"False\" other:jsonpath=\"reason\" desc=\"If available, the reason listed by the member for unsubscribing.\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='reports/{campaign_id}/unsubscribed' />" + 
				"  <rsb:set attr='xpath' value='unsubscribes' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			// Connection test script rather than a table over the API: it has no columns, no
			// resource or xpath, no Rows@Next input and no per-method blocks, only one call to
			// mailchimpadoTestConnection with out set to toout. Its rsb:info uses a description
			// attribute where the table scripts use desc. Its key still follows the NAME.RSD
			// pattern of the tables, so any code that treats every .RSD name from this provider as
			// a MailChimp resource with columns has to tell it apart, for example by its SYS_
			// prefix.
			tables.G("SYS_CONNECT.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\">"+
				"  <rsb:info title=\"sys_connect\"" + 
				" description=\"This is a system table that allows you to test a connection.\">" + 
				"  </rsb:info>"+
				"  <rsb:call op=\"mailchimpadoTestConnection\" out=\"toout\" />"+
				"    \t</rsb:script>");
			
			
			// GET and DELETE only; resource and xpath are both templates, with no placeholder. Id
			// and FolderId are keys, FolderId being an integer not marked readonly. Name is the
			// only required column, and Active is the one writable boolean; per its desc user
			// templates are marked inactive rather than deleted. Type is readonly and per its desc
			// is user, base or gallery. The last Active literal ends its desc with a trailing
			// space inside the quotes, which is part of that attribute's value.
			tables.G("TEMPLATES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2/\">" + 
								
				"  <rsb:info title=\"Templates\"" + 
				"    desc=\"A list an account's available templates.\">" + 
				"    <!-- Column definitions -->" + 
				"    <attr  name=\"Id\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\" key=\"true\" other:internalname=\"id\" other:aggregate=\"False\" other:jsonpath=\"id\" desc=\"The individual Id for the template.\"/>" + 
				"    <attr  name=\"Type\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"type\" other:aggregate=\"False\" other:jsonpath=\"type\" desc=\"The type of template (user, base, or gallery).\"/>" + 
				"    <attr  name=\"Name\"  xs:type=\"string\"  readonly=\"False\"  required=\"True\"  other:internalname=\"name\" other:aggregate=\"False\" other:jsonpath=\"name\" desc=\"The name of the template.\"/>" + 
				"    <attr  name=\"DragAndDrop\"  xs:type=\"boolean\"  readonly=\"True\"  required=\"False\"  other:internalname=\"drag_and_drop\" other:aggregate=\"False\" other:jsonpath=\"drag_and_drop\" desc=\"Whether or not the template uses the drag and drop editor.\"/>" + 
				"    <attr  name=\"Responsive\"  xs:type=\"boolean\"  readonly=\"True\"  required=\"False\"  other:internalname=\"responsive\" other:aggregate=\"False\" other:jsonpath=\"responsive\" desc=\"Whether or not the tempalte contains media queries to make it responsive.\"/>" + 
				"    <attr  name=\"Category\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"category\" other:aggregate=\"False\" other:jsonpath=\"category\" desc=\"If available, the category the template is listed in.\"/>" + 
				"    <attr  name=\"DateCreated\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"date_created\" other:aggregate=\"False\" other:jsonpath=\"date_created\" desc=\"The date and time the template was created.\"/>" + 
				"    <attr  name=\"CreatedBy\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"created_by\" other:aggregate=\"False\" other:jsonpath=\"created_by\" desc=\"The login name for template's creator.\"/>" + 
				"    <attr  name=\"Active\"  xs:type=\"boolean\"  readonly=\"False\"  required=\"False\"  other:internalname=\"active\" other:aggregate=\"False\" other:jsonpath=\"active\" desc=\"Returns whether or not the template is still active. User templates are not deleted but rather marked as inactive. \"/>" + 
				"    <attr  name=\"FolderId\"  xs:type=\"integer\"  readonly=\"False\"  required=\"False\" key=\"true\" other:internalname=\"folder_id\" other:aggregate=\"False\" other:jsonpath=\"folder_id\" desc=\"The Id of the folder the template is currently in.\"/>" + 
				"    <attr  name=\"Thumbnail\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"thumbnail\" other:aggregate=\"False\" other:jsonpath=\"thumbnail\" desc=\"If available, the URL for a thumbnail of the template.\"/>" + 
				"    <attr  name=\"ShareUrl\"  xs:type=\"string\"  readonly=\"True\"  required=\"False\"  other:internalname=\"share_url\" other:aggregate=\"False\" other:jsonpath=\"share_url\" desc=\"The URL used for template sharing.  For more information, see: http://kb.mailchimp.com/templates/basic-and-themes/how-to-share-a-template\"/>" + 
				"    <!-- Psuedo-Column definitions -->" + 
				"    <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" + 
				"  </rsb:info>" + 
				"  <!-- Important table information -->" + 
				"  <rsb:set attr='resource' value='templates' />" + 
				"  <rsb:set attr='xpath' value='templates' />" + 
				"  <rsb:script method=\"GET\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpQuery\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 

				"  <rsb:script method=\"DELETE\">" + 
				"    <rsb:set attr=\"operation\" value=\"mailchimpDelete\" />" + 
				"    <rsb:call op=\"mailchimpadoExecuteOperation\" >" + 
				"      <rsb:push />" + 
				"    </rsb:call>" + 
				"  </rsb:script>" + 
				"</rsb:script>");
			
			// Operation script rather than table, keyed with .RSB: it declares inputs and outputs
			// instead of columns, sets grant_type CODE and operation mailchimpGetOAuthAccessToken,
			// then makes one mailchimpadoOAuth call whose output toout is pushed as the script's
			// result. AuthMode is required with WEB as default; per its desc Verifier is the code
			// returned once the user has granted access and applies to WEB mode only. This is the
			// second OAuth step: GetOAuthAuthorizationURL yields the URL the user visits, and this
			// script turns the verifier into OAuthAccessToken, OAuthRefreshToken and ExpiresIn.
			// CallbackURL must match the registered value exactly, including scheme, case and
			// trailing slash.
			tables.G("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\">"+
				"  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with MailChimp.\">" + 
				"    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=\"true\"/>" + 
				"    <input name=\"Verifier\"       desc=\"The verifier code returned by MailChimp after permission for the app to connect has been granted.  WEB AuthMode only.\" />" + 
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, capitalization, and trailing forward slash ('/').\" />" + 
				"    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to MailChimp authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" + 
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from MailChimp. This can be used in subsequent calls to other operations for this particular service.'/>" + 
				"    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" + 
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"      </rsb:info>"+
				"  <rsb:set attr=\"grant_type\" value=\"CODE\" />"+
				"  <rsb:set attr=\"operation\" value=\"mailchimpGetOAuthAccessToken\" />"+
				"  <rsb:call op=\"mailchimpadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">"+
				"    <rsb:push item=\"toout\" />" + 
				"  </rsb:call>"+
				"\t</rsb:script>");
			
			// First OAuth step: sets response_type CODE and the operation value
			// mailchimpGetUserAuthorizationURL, then calls mailchimpadoOAuth and pushes toout,
			// whose single declared output is URL. Its inputs AuthMode, CallbackURL and State
			// mirror those of GetOAuthAccessToken, and per the State desc the value sent comes
			// back unchanged after the round trip through the authorization server, so a caller
			// can compare the two to match a response to the request that started it. Like the
			// other .RSB script, its rsb:info uses a description attribute and it has no resource
			// or xpath.
			tables.G("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\">"+
				"  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL used for authentication with MailChimp.\">" + 
				"      <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP,WEB\" default=\"WEB\" required=\"true\"/>"+
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />" + 
				"        <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the MailChimp authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" + 
				"    <output name=\"URL\"           desc='The URL to complete user authentication.'/>" + 
				"      </rsb:info>"+
				"  <rsb:set attr=\"response_type\" value=\"CODE\" />"+
				"  <rsb:set attr=\"Operation\" value=\"mailchimpGetUserAuthorizationURL\" />"+
				"  <rsb:call op=\"mailchimpadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">"+
				"    <rsb:push item=\"toout\" />" + 
				"  </rsb:call>"+
				"\t</rsb:script>");
			
		}
		
		/// <summary>
		/// Returns the XML text of one script, or null. The name is matched case-insensitively by
		/// upper-casing it, because every key passed to tables.G is upper case; the suffix has to
		/// be included, so "Lists.rsd" becomes LISTS.RSD and is found, while "Lists" becomes LISTS,
		/// which is none of the keys passed there. Only this instance's schemas field is consulted,
		/// never the static registry, so the answer depends on which provider name the instance was
		/// built for.
		/// </summary>
		public string GetSchema(string name){
			// Stays null for a null or empty name and for a name with no matching key, so every
			// caller has to test the result; HasSchema is exactly that test.
			string result=null;
			// Guards ToUpperInvariant, which would throw NullReferenceException on a null name; an
			// empty name is skipped as well, so both cases come back as null rather than an
			// exception.
			if(!string.IsNullOrEmpty(name)){
				// Invariant upper-casing gives the same key under every thread culture; under a
				// Turkish culture, for instance, culture-sensitive upper-casing would turn the i
				// in "lists.rsd" into a dotted capital İ and miss LISTS.RSD.
				string key=name.ToUpperInvariant();
				// Presence is tested before the read, so a name with no key leaves result null
				// instead of depending on what q does when given a key that is not there.
				if(schemas.ContainsKey(key)){
					// The value produced here is what GetSchema returns and what HasSchema
					// compares against null.
					result=schemas.q(key);
				}
			}
			// Single exit: result is either the value read for a present key or the null it
			// started with.
			return result;
		}
		
		/// <summary>
		/// True only when GetSchema yields a non-null value, so it inherits GetSchema's rules: null
		/// or empty names give false, case does not matter, and the .RSD or .RSB suffix is needed.
		/// It runs the full lookup, so calling HasSchema and then GetSchema looks the same name up
		/// twice; calling GetSchema once and testing the result for null answers the same question
		/// with one lookup.
		/// </summary>
		public bool HasSchema(string name){
			// A key stored with a null value would also give false, since only the returned value
			// is tested; every value the static constructor passes to tables.G is a non-null
			// literal.
			return (GetSchema(name)!=null);
		}
		
		/// <summary>
		/// Builds a new string array sized by schemas.f() and fills it from a cursor over schemas,
		/// one slot per step of FS(), each slot cast from FR(). A fresh array is made on every
		/// call, so a caller may change or keep it without affecting this instance or later calls.
		/// For an instance from an unregistered provider name the walk runs over the initializer
		/// map that no code here adds to.
		/// </summary>
		public string[] GetSchemaNames(){
			// The cursor is taken from schemas, the same instance field GetSchema and HasSchema
			// read, so names and lookups always describe the same map.
			RowCursor cursor=schemas.G();
			// The length is fixed from f() before the walk starts; if the loop ran more steps than
			// that, names[index++] would throw IndexOutOfRangeException, and if it ran fewer, the
			// trailing slots would stay null.
			string[] names=new string[schemas.f()];
			// Next free slot, post-incremented inside the loop, so after n steps it equals n and
			// the slots 0 to n-1 are filled.
			int index=0;
			// One slot is written for each step on which FS() returns true; the loop stops at the
			// first false.
			while(cursor.FS()){
				// The explicit cast throws InvalidCastException if FR() yields a value that is not
				// a string, and passes a null reference through as null.
				names[index++]=(string)cursor.FR();
			}
			// Returned as built; the caller owns this array.
			return names;
		}

		/// <summary>
		/// Shortcut for GetProvider with the provider name the static constructor registers; the
		/// spelling only has to match case-insensitively, since both sides upper-case it to
		/// MAILCHIMP. Each call returns a new instance, but every one is assigned from the same
		/// registry entry, so the scripts are registered once and not rebuilt per call.
		/// </summary>
		public static SchemaProvider ForMailChimp(){
			// If the provider string in the static constructor changed, this lookup would miss,
			// and the instance would keep the initializer map that nothing in this class adds to,
			// so every GetSchema on it would return null.
			SchemaProvider provider=GetProvider("MailChimp");
			// Never null, because GetProvider always returns the instance it constructs.
			return provider;
		}
		
		/// <summary>
		/// Creates a new instance for a provider name and gives it that provider's script map when
		/// the upper-cased name is registered. An unknown name does not fail: the instance is
		/// returned anyway, still holding its own initializer map, so the caller learns of the miss
		/// only when lookups on it come back null. A null name throws NullReferenceException at
		/// ToUpper, whereas GetSchema returns null for a null name.
		/// </summary>
		public static SchemaProvider GetProvider(string name){
			// Culture-sensitive ToUpper, the same call the static constructor used to build the
			// registry key, so "mailchimp", "MailChimp" and "MAILCHIMP" all become MAILCHIMP.
			string key=name.ToUpper();
			// A fresh instance per call; the private constructor leaves schemas set to the field
			// initializer's map until the next step decides whether to replace it.
			SchemaProvider provider=new SchemaProvider();
			// Only a registered name leads to replacing the map; for any other name the instance
			// keeps the initializer map.
			if(providers.ContainsKey(key)){
				// Assigns what providers.q(key) yields to this instance's schemas field, which is
				// the only field GetSchema, HasSchema and GetSchemaNames read.
				provider.schemas=providers.q(key);
			}
			// Returned whether or not the name was registered; a caller that needs to detect an
			// unknown provider has to probe the instance, for example with HasSchema on a script
			// name it expects to be present.
			return provider;
		}
	}
}
