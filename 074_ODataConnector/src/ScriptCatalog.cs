/*
 * Holds a class-wide table of script texts, built once by the static constructor. The outer key is
 * an upper-cased provider name and the inner key is an upper-cased file name. ForProvider and
 * GetDefault create a catalog whose scripts map is looked up in that table; when the provider is
 * unknown, the map stays the empty one from the field initializer. GetScript and HasScript
 * upper-case the requested name before the lookup, so a mixed-case request such as events.rsd
 * matches a stored key, and GetScriptNames enumerates the same map. Each stored text is a script
 * document: names ending in .RSD describe a table's columns and route GET, POST, MERGE and DELETE
 * to data operations, while names ending in .RSB declare the inputs and outputs of a single named
 * operation.
 */
#pragma warning disable 1591

namespace ODataConnector
{
	using System;
	using System.Data.Common;
	
	/// <summary>
	/// Instances come only from the static factories, because the instance constructor is private.
	/// Each instance answers lookups from the scripts map that ForProvider chose for it.
	/// </summary>
	class ScriptCatalog {
		
		/// <summary>
		/// Provider table filled by the static constructor and read by ForProvider. Its outer keys
		/// are produced with culture-dependent ToUpper, and its inner keys are upper-case file
		/// names with their extension, such as EVENTS.RSD.
		/// </summary>
		private static EntityMap<string, EntityMap<string, string>> providerScripts;
		
		/// <summary>
		/// Starts as a fresh empty map, so a catalog for an unregistered provider is still usable.
		/// In that case GetScript returns null for every name and GetScriptNames returns a
		/// zero-length array, provided the map's K() gives zero.
		/// </summary>
		private EntityMap<string, string> scripts = new EntityMap<string, string>();
		
		/// <summary>
		/// Private so that callers must go through ForProvider or GetDefault, which decide which
		/// scripts map the instance gets.
		/// </summary>
		private ScriptCatalog() {
		}
		
		/// <summary>
		/// Runs once before the class is first used and builds the whole provider table from string
		/// literals. It registers a single provider key and fills its inner map with table scripts
		/// (.RSD) and operation scripts (.RSB).
		/// </summary>
		static ScriptCatalog() {
			// Created here rather than at the field so that the outer map exists before the inner
			// map is passed to it on the following lines.
			providerScripts = new EntityMap<string, EntityMap<string, string>>();
			// Inner map for the one provider handled here. It is handed to providerScripts first,
			// and the script texts are then passed to it entry by entry through the calls on d.
			EntityMap<string, string> d = new EntityMap<string, string>();
			// The provider key is computed with the same current-culture ToUpper that ForProvider
			// applies, so the stored key and the lookup key agree when both are computed under the
			// same culture.
			providerScripts.w("Office365".ToUpper(), d);
			// Table script for group conversations. ID and GroupID are read-only key columns.
			// Content is required and is read through the path Threads/Posts/Body/Content.
			// NewParticipants and UniqueSenders are built from aggregate JSON paths. GET, POST,
			// MERGE and DELETE each call the provider's select, insert, update or delete operation
			// and push every output row.
			d.w("CONVERSATIONS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t" +
					"<rsb:info title=\"Conversations\" description=\"Query group Conversations.\">\t\t<attr " +
					"name=\"ID\"\t\t\t\t\t   xs:type=\"string\"   readonly=\"true\"  key=\"true\"       nor" +
					"malized=\"true\"  desc=\"The Id of the conversation.\" \t\t\t\t other:detected_odata" +
					"_version=\"4.0\" other:int_ColumnName=\"MelmeTro.ID\"/>\t\t<attr name=\"GroupID\"\t\t\t" +
					"   xs:type=\"string\"   readonly=\"true\"  key=\"true\"       normalized=\"true\"  d" +
					"esc=\"The Id of the group.\" \t\t\t\t\t\t other:int_ColumnName=\"MelmeTro.GroupID\"/>\t\t" +
					"<attr name=\"LastDeliveredDateTime\" xs:type=\"datetime\" readonly=\"false\" require" +
					"d=\"false\" normalized=\"true\"  desc=\"Time when conversation was last delivered.\" " +
					"other:int_ColumnName=\"LastDeliveredDateTime\"/>\t\t<attr name=\"HasAttachments\"   " +
					"     xs:type=\"boolean\"  readonly=\"false\" required=\"false\" normalized=\"true\"  " +
					"desc=\"Whether the conversation has attachments.\"  other:int_ColumnName=\"HasAttachm" +
					"ents\"/>\t\t<attr name=\"Preview\"    \t\t   xs:type=\"string\"   readonly=\"false\" r" +
					"equired=\"false\" normalized=\"true\"  desc=\"A content preview of the conversation.\"" +
					"     other:int_ColumnName=\"Preview\"/>\t\t\t<attr name=\"Topic\"    \t\t\t   xs:type=\"" +
					"string\"   readonly=\"false\" required=\"false\" normalized=\"true\"  desc=\"Topic conten" +
					"t of the conversation.\" \t     other:int_ColumnName=\"Topic\"/>\t\t<attr name=\"Conte" +
					"nt\"    \t\t   xs:type=\"string\"   readonly=\"false\" required=\"true\"  normalized=\"true" +
					"\"  desc=\"The content of the conversation.\"  \t     other:xpath=\"Threads/Posts/Body/Cont" +
					"ent\"/>\t\t<attr name=\"NewParticipants\"       xs:type=\"string\"   readonly=\"false\" r" +
					"equired=\"false\" normalized=\"false\" desc=\"New participant to the conversation.\" \t\t " +
					"other:aggregate=\"/json/value/Threads/Posts/NewParticipants\"/>\t\t<attr name=\"UniqueSe" +
					"nders\"         xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=" +
					"\"false\" desc=\"Group related to the conversation.\" \t\t other:int_ColumnName=\"UniqueSe" +
					"nders\" other:aggregate=\"/json/value/UniqueSenders\"/>\t</rsb:info>\t<rsb:set attr=\"enti" +
					"tyname\"           value=\"Conversation\" />\t<rsb:set attr=\"schemanamespace\"      value=" +
					"\"Conversations\" />\t\t<rsb:script method=\"GET\">\t\t<rsb:call op=\"office365adoSelect\" out" +
					"put=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t<rsb:script method=" +
					"\"POST\">\t\t<rsb:call op=\"office365adoInsert\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>" +
					"\t\t</rsb:call>\t</rsb:script>\t<rsb:script method=\"MERGE\">\t\t<rsb:call op=\"office365ado" +
					"Update\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t<rsb:script" +
					" method=\"DELETE\">\t\t<rsb:call op=\"office365adoDelete\" output=\"out\">\t\t\t<rsb:push item=" +
					"\"out\"/>\t\t</rsb:call>\t</rsb:script>\t</rsb:script>");
			// Table script for calendar events. Id is the read-only key. Nested JSON values are
			// flattened into columns through xPath attributes: Start_DateTime, for example, is
			// read from /Start/DateTime and typed DateTimeTimeZone, while the matching time zone
			// comes from /Start/TimeZone. The four HTTP methods route to the same select, insert,
			// update and delete operations as the other table scripts.
			d.w("EVENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info titl" +
					"e=\"Events\" description=\"Create, update, delete, and query calendar Events.\">\t\t<attr" +
					" name=\"Id\"                             xs:type=\"string\"           readonly=\"true\" k" +
					"ey=\"true\"\t\t              normalized=\"true\" desc=\"Event Id.\"                       " +
					"    other:int_ColumnName=\"MelmeTro.ID\"                      other:detected_odata_version=" +
					"\"4.0\"/>\t\t<attr name=\"UserID\"\t\t\t\t\t\t\txs:type=\"string\"           readonly=\"true" +
					"\"\t\t\t\t\t              normalized=\"true\" desc=\"The Id of the user.\"            " +
					"     other:int_ColumnName=\"MelmeTro.UserID\"/>\t\t<attr name=\"Subject\"    \t\t\t\t    xs:t" +
					"ype=\"string\"           readonly=\"false\"\t             required=\"false\" normalized=\"t" +
					"rue\" desc=\"The subject of an event.\"            other:int_ColumnName=\"Subject\"/>\t\t<a" +
					"ttr name=\"Body_ContentType\"   \t\t    xs:type=\"string\"           readonly=\"false\"  " +
					"            required=\"false\" normalized=\"true\" desc=\"The content type of the ev" +
					"ent.\"      other:int_ColumnName=\"Body_ContentType\"               other:xPath=\"/Body" +
					"/ContentType\"/>\t\t<attr name=\"Body_Content\"   \t\t\t\txs:type=\"string\"           rea" +
					"donly=\"false\"              required=\"false\" normalized=\"true\" desc=\"The content " +
					"of the event.\"           other:int_ColumnName=\"Body_Content\"                   other" +
					":xPath=\"/Body/Content\"/>\t\t<attr name=\"BodyPreview\"    \t\t\t\txs:type=\"string\"\t       " +
					"readonly=\"false\"              required=\"false\" normalized=\"true\" desc=\"The conte" +
					"nt of the event (preview).\" other:int_ColumnName=\"BodyPreview\"/>\t\t<attr name=\"Dat" +
					"eTimeCreated\"    \t\t    xs:type=\"datetime\"         readonly=\"false\"              r" +
					"equired=\"false\" normalized=\"true\" desc=\"When the event was created.\"         other" +
					":int_ColumnName=\"DateTimeCreated\"/>\t\t\t<attr name=\"DateTimeLastModified\"  \t        " +
					"xs:type=\"datetime\"         readonly=\"false\"              required=\"false\" normaliz" +
					"ed=\"true\" desc=\"When the event was last modified.\"   other:int_ColumnName=\"DateTime" +
					"LastModified\"/>\t\t<attr name=\"HasAttachments\"     \t\t    xs:type=\"boolean\"\t       " +
					"readonly=\"false\"              required=\"false\" normalized=\"true\" desc=\"Whether the e" +
					"vent has attachments.\"  other:int_ColumnName=\"HasAttachments\"/>\t\t<attr name=\"IsAl" +
					"lDay\"     \t\t\t\t \txs:type=\"boolean\"          readonly=\"false\"              requ" +
					"ired=\"false\" normalized=\"true\" desc=\"Whether the event is all day.\"       other:" +
					"int_ColumnName=\"IsAllDay\"/>\t\t<attr name=\"IsCancelled\"     \t\t\t\txs:type=\"boolean" +
					"\"\t       readonly=\"false\"              required=\"false\" normalized=\"true\" desc=\"" +
					"Whether the event is cancelled.\"     other:int_ColumnName=\"IsCancelled\"/>\t\t<attr na" +
					"me=\"IsOrganizer\"     \t\t\t\txs:type=\"boolean\"          readonly=\"false\"             " +
					" required=\"false\" normalized=\"true\" desc=\"Whether the user is the organizer.\"  other:" +
					"int_ColumnName=\"IsOrganizer\"/>        <attr name=\"Location_Address\" \t\t        xs:ty" +
					"pe=\"string\"           readonly=\"false\"              required=\"false\" normalized=\"t" +
					"rue\" desc=\"Event\'s location (JSON).\"            other:int_ColumnName=\"Location_address\"" +
					"               other:xPath=\"/Location/Address\"/>\t\t<attr name=\"Start_DateTime\"        " +
					"         xs:type=\"DateTimeTimeZone\" readonly=\"false\"              required=\"false\"" +
					" normalized=\"true\" desc=\"Event start time.\"                   other:int_ColumnName=\"S" +
					"tart_DateTime\"                 other:xPath=\"/Start/DateTime\"/>\t\t\t<attr name=\"Start_Ti" +
					"meZone\"                 xs:type=\"string\"           readonly=\"false\"              re" +
					"quired=\"false\" normalized=\"true\" desc=\"Event start time zone.\"              other:in" +
					"t_ColumnName=\"Start_TimeZone\"                 other:xPath=\"/Start/TimeZone\"/>\t\t\t<attr n" +
					"ame=\"End_DateTime\"                   xs:type=\"DateTimeTimeZone\" readonly=\"false\"      " +
					"        required=\"false\" normalized=\"true\" desc=\"Event end time.\"                     o" +
					"ther:int_ColumnName=\"End_DateTime\"                   other:xPath=\"/End/DateTime\"/>\t\t\t<at" +
					"tr name=\"End_TimeZone\"                   xs:type=\"string\"           readonly=\"false" +
					"\"              required=\"false\" normalized=\"true\" desc=\"Event end time zone.\"       " +
					"         other:int_ColumnName=\"End_TimeZone\"\t                 other:xPath=\"/End/Time" +
					"Zone\"/>\t\t\t<attr name=\"Organizer_EmailAddress_Address\" xs:type=\"string\"           rea" +
					"donly=\"false\"              required=\"false\" normalized=\"true\" desc=\"The email addr" +
					"ess of the organizer.\" other:int_ColumnName=\"Organizer_EmailAddress_Address\" other:xP" +
					"ath=\"/Organizer/EmailAddress/Address\"/>\t\t<attr name=\"Organizer_EmailAddress_Name\"  " +
					"  xs:type=\"string\"\t       readonly=\"false\"              required=\"false\" normalize" +
					"d=\"true\" desc=\"The name of the organizer.\"          other:int_ColumnName=\"Organizer_" +
					"EmailAddress_Name\"    other:xPath=\"/Organizer/EmailAddress/Name\"/>\t\t\t<attr name=\"Gro" +
					"upId\"    \t\t\t\t\txs:type=\"string\"\t       readonly=\"false\"              required=\"f" +
					"alse\" normalized=\"true\" desc=\"Calendar or group Id.\"               other:int_ColumnNa" +
					"me=\"MelmeTro.GroupID\"/>\t\t\t</rsb:info>\t\t<rsb:set attr=\"entityname\"           value=" +
					"\"Event\" /> \t<rsb:set attr=\"schemanamespace\"      value=\"Events\" />\t\t<rsb:script meth" +
					"od=\"GET\">\t\t<rsb:call op=\"office365adoSelect\" output=\"out\">\t\t\t<rsb:push item=\"out" +
					"\"/>\t\t</rsb:call>\t</rsb:script>\t\t<rsb:script method=\"POST\">\t\t<rsb:call op=\"office" +
					"365adoInsert\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t<" +
					"rsb:script method=\"MERGE\">\t\t<rsb:call op=\"office365adoUpdate\" output=\"out\">\t\t\t<rsb:" +
					"push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t<rsb:script method=\"DELETE\">\t\t<rsb:ca" +
					"ll op=\"office365adoDelete\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rs" +
					"b:script></rsb:script>");
			// Table script for a user's files. ID is the read-only key and UserID is read-only.
			// Size is typed double, and the parent, creator and last-modifier details are
			// flattened from nested objects through xPath attributes, for example
			// ParentReference_Path from /ParentReference/Path. The entity name is File and the
			// schema namespace is Files.
			d.w("FILES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title" +
					"=\"Files\" description=\"User files\"> \t\t<attr name=\"ID\"                              xs:" +
					"type=\"string\"   readonly=\"true\"  key=\"true\"       normalized=\"true\" desc=\"File Id.\"" +
					"            other:detected_odata_version=\"4.0\" other:int_ColumnName=\"MelmeTro.ID\"/> \t\t<" +
					"attr name=\"UserID\"\t\t\t\t\t\t\t xs:type=\"string\"   readonly=\"true\"\t                  nor" +
					"malized=\"true\" desc=\"The Id of the user.\" other:int_ColumnName=\"MelmeTro.UserID\"/> \t\t<a" +
					"ttr name=\"Name\"    \t\t\t\t\t\t xs:type=\"string\"   readonly=\"false\" required=\"false\" n" +
					"ormalized=\"true\" desc=\"Name of the file.\"   other:int_ColumnName=\"Name\"/> \t\t<attr na" +
					"me=\"createdDateTime\"                 xs:type=\"datetime\" readonly=\"false\" required=\"fal" +
					"se\" normalized=\"true\" desc=\"The datetime of file creation.\" other:int_ColumnName=\"creat" +
					"edDateTime\"/> \t\t<attr name=\"lastModifiedDateTime\"    \t     xs:type=\"datetime\" readonly" +
					"=\"false\" required=\"false\" normalized=\"true\" desc=\"Datetime of the file last modifica" +
					"tion.\" other:int_ColumnName=\"lastModifiedDateTime\"/> \t\t<attr name=\"ContentUrl\"   \t\t" +
					"\t\t\t xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=\"true\" desc=\"" +
					"URL of the file content.\" other:int_ColumnName=\"ContentUrl\"/> \t\t<attr name=\"Content\"" +
					"   \t\t\t\t\t \t xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=\"true" +
					"\" desc=\"The file content.\"   other:int_ColumnName=\"Content\"/> \t\t<attr name=\"ETag\"  " +
					"     \t\t\t\t     xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=" +
					"\"true\" desc=\"File eTag.\"          other:int_ColumnName=\"ETag\"/>        <attr name=\"S" +
					"ize\"     \t\t\t\t\t\t xs:type=\"double\"   readonly=\"false\" required=\"false\" normalize" +
					"d=\"true\" desc=\"Size of file in bytes.\" other:int_ColumnName=\"Size\"/> \t\t<attr name=\"" +
					"Type\"   \t\t\t\t\t\t xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=" +
					"\"true\" desc=\"Type of file.\"       other:int_ColumnName=\"Type\"/> \t\t<attr name=\"Par" +
					"entReference_Id\"  \t         xs:type=\"string\"   readonly=\"false\" required=\"false\" n" +
					"ormalized=\"true\" desc=\"Parent folder Id.\"   other:xPath=\"/ParentReference/Id\" other:i" +
					"nt_ColumnName=\"ParentReference_Id\"/>\t\t<attr name=\"ParentReference_Path\"            xs:" +
					"type=\"string\"   readonly=\"false\" required=\"false\" normalized=\"true\" desc=\"Parent f" +
					"older path.\" other:xPath=\"/ParentReference/Path\" other:int_ColumnName=\"ParentReference_" +
					"Path\"/>\t\t<attr name=\"CreatedBy_User_DisplayName\"      xs:type=\"string\"   readonly=\"" +
					"false\" required=\"false\" normalized=\"true\" desc=\"The name of the creator of the file." +
					"\" other:xPath=\"/CreatedBy/User/DisplayName\" other:int_ColumnName=\"CreatedBy_User_Displa" +
					"yName\"/> \t\t<attr name=\"CreatedBy_User_Id\"               xs:type=\"string\"   readonly=\"fals" +
					"e\" required=\"false\" normalized=\"true\" desc=\"The Id of the creator of the file.\" other:" +
					"xPath=\"/CreatedBy/User/Id\" other:int_ColumnName=\"CreatedBy_User_Id\"/> \t\t<attr name=\"Las" +
					"tModifiedBy_User_DisplayName\" xs:type=\"string\"   readonly=\"false\" required=\"false\" norm" +
					"alized=\"true\" desc=\"Name of the user who has last modified the file.\" other:xPath=\"/Last" +
					"ModifiedBy/User/DisplayName\" other:int_ColumnName=\"LastModifiedBy_User_DisplayName\"/> \t\t<" +
					"attr name=\"LastModifiedBy_User_Id\"          xs:type=\"string\"   readonly=\"false\" require" +
					"d=\"false\" normalized=\"true\" desc=\"Name of the user who has last modified the file.\" oth" +
					"er:xPath=\"/LastModifiedBy/User/Id\" other:int_ColumnName=\"LastModifiedBy_User_Id\"/>\t</rsb" +
					":info>\t<rsb:set attr=\"entityname\"           value=\"File\" />\t<rsb:set attr=\"schemanamesp" +
					"ace\"      value=\"Files\" />\t\t<rsb:script method=\"GET\">\t\t<rsb:call op=\"office365adoSele" +
					"ct\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t<rsb:script " +
					"method=\"POST\">\t\t<rsb:call op=\"office365adoInsert\" output=\"out\">\t\t\t<rsb:push item=\"ou" +
					"t\"/>\t\t</rsb:call>\t</rsb:script>\t\t\t\t<rsb:script method=\"MERGE\">\t\t<rsb:call op=\"offic" +
					"e365adoUpdate\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t\t<" +
					"rsb:script method=\"DELETE\">\t\t<rsb:call op=\"office365adoDelete\" output=\"out\">\t\t\t<rsb:" +
					"push item=\"out\"/>\t\t</rsb:call>\t</rsb:script></rsb:script>");
			// Table script for a user's mail messages. The recipient lists and Attachments columns
			// are filled from aggregate JSON paths rather than scalar fields. ParentFolderId is
			// read-only. The Rows@Next input carries the paging position between result pages and
			// is described as not meant to be set by hand.
			d.w("MESSAGES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info tit" +
					"le=\"Messages\" description=\"Create, update, delete, and query Messages of a user.\">\t\t" +
					"<attr name=\"ID\"\t                         xs:type=\"string\"\treadonly=\"true\"  key=\"t" +
					"rue\"\t      normalized=\"true\" desc=\"Message Id.\"                        other:int_Col" +
					"umnName=\"MelmeTro.ID\" other:detected_odata_version=\"4.0\"/>\t\t<attr name=\"UserID\"\t\t\t" +
					"\t\t\t xs:type=\"string\"   readonly=\"true\"\t \t\t\t\t  normalized=\"true\" desc=\"The Id of" +
					" the user.\"                 other:int_ColumnName=\"MelmeTro.UserID\"/>\t\t<attr name=\"Subj" +
					"ect\"    \t\t\t     xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized" +
					"=\"true\" desc=\"Subject of an email.\"                other:int_ColumnName=\"Subject\"/>\t\t" +
					"<attr name=\"DateTimeCreated\"             xs:type=\"datetime\" readonly=\"false\" required" +
					"=\"false\" normalized=\"true\" desc=\"The datetime the email was created.\" other:int_Colum" +
					"nName=\"DateTimeCreated\"/>\t\t\t<attr name=\"Body_ContentType\"            xs:type=\"string" +
					"\"\treadonly=\"false\" required=\"false\" normalized=\"true\" desc=\"The content type of t" +
					"he email.\" other:int_ColumnName=\"Body_ContentType\" other:xPath=\"/Body/ContentType\"/>\t\t" +
					"<attr name=\"Body_Content\"                xs:type=\"string\"\treadonly=\"false\" required=\"f" +
					"alse\" normalized=\"true\" desc=\"The content of the email.\" other:int_ColumnName=\"Body_Cont" +
					"ent\" other:xPath=\"/Body/Content\"/>\t\t<attr name=\"BodyPreview\"                 xs:type=\"" +
					"string\"   readonly=\"false\" required=\"false\" normalized=\"true\" desc=\"The content of t" +
					"he email (preview).\" other:int_ColumnName=\"BodyPreview\"/>        <attr name=\"BccRecipie" +
					"nts\"               xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=\"" +
					"true\" desc=\"Recipients in BCC.\" other:int_ColumnName=\"BccRecipients\"    other:aggregate=\"" +
					"/json/BccRecipients\"/>\t\t<attr name=\"CcRecipients\"                xs:type=\"string\"   readon" +
					"ly=\"false\" required=\"false\" normalized=\"true\" desc=\"Recipients in CC.\"  other:int_Colu" +
					"mnName=\"CcRecipients\"     other:aggregate=\"/json/CcRecipients\"/>\t\t<attr name=\"Date" +
					"TimeReceived\"            xs:type=\"datetime\" readonly=\"false\" required=\"false\" norma" +
					"lized=\"true\" desc=\"Email received datetime.\" other:int_ColumnName=\"DateTimeReceived\"/>\t" +
					"\t<attr name=\"SentDateTime\"                xs:type=\"datetime\" readonly=\"false\" requi" +
					"red=\"false\" normalized=\"true\" desc=\"The datetime of the sent email.\" other:int_ColumnName=\"Sen" +
					"tDateTime\"/>\t\t<attr name=\"HasAttachments\"              xs:type=\"boolean\"  readonly=" +
					"\"false\" required=\"false\" normalized=\"true\" desc=\"Boolean value for email attachmen" +
					"ts.\" other:int_ColumnName=\"HasAttachments\"/>\t\t<attr name=\"IsDraft\"     \t\t\t     xs:t" +
					"ype=\"boolean\"  readonly=\"false\" required=\"false\" normalized=\"true\" desc=\"Boolean v" +
					"alue for email isDraft.\" other:int_ColumnName=\"IsDraft\"/>\t\t<attr name=\"IsRead\"     \t\t" +
					"         xs:type=\"boolean\"  readonly=\"false\" required=\"false\" normalized=\"true\" desc=\"B" +
					"oolean value for email isRead.\" other:int_ColumnName=\"IsRead\"/>\t\t<attr name=\"Attachmen" +
					"ts\" \t\t\t     xs:type=\"string\"   readonly=\"false\" required=\"false\" normalized=\"true\"" +
					" desc=\"Attachment file.\" other:int_ColumnName=\"Attachments\" other:aggregate=\"/json/Attach" +
					"ments\"/>\t\t<attr name=\"ParentFolderId\"              xs:type=\"string\"\treadonly=\"true" +
					"\"  required=\"false\" normalized=\"true\" desc=\"The Id or name of the folder.\" other:int_C" +
					"olumnName=\"MelmeTro.ParentFolderId\"/>\t\t<attr name=\"Sender_EmailAddress_Address\" xs:type=\"s" +
					"tring\"\treadonly=\"false\" required=\"false\" normalized=\"true\" desc=\"The email address o" +
					"f the sender.\" other:int_ColumnName=\"Sender_EmailAddress_Address\"/>\t\t<attr name=\"Sender_" +
					"EmailAddress_Name\"    xs:type=\"string\"\treadonly=\"false\" required=\"false\" normalized=" +
					"\"true\" desc=\"The name of the sender.\" other:int_ColumnName=\"Sender_EmailAddress_Name\"/>" +
					"\t\t<attr name=\"ToRecipients\"                xs:type=\"string\"   readonly=\"false\" required" +
					"=\"false\" normalized=\"true\" desc=\"Email addresses of the recipients.\" other:int_ColumnName" +
					"=\"ToRecipients\" other:aggregate=\"/json/ToRecipients\" />\t\t\t\t\t\t\t\t<input name=\"Rows@N" +
					"ext\" description=\"This is used to page through multiple pages of results and should not be s" +
					"et manually.\"/>\t</rsb:info>\t<rsb:script method=\"GET\">\t\t<rsb:call op=\"office365adoSelec" +
					"t\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t<rsb:script me" +
					"thod=\"POST\">\t\t<rsb:call op=\"office365adoInsert\" output=\"out\">\t\t\t<rsb:push item=\"out\"/" +
					">\t\t</rsb:call>\t</rsb:script>\t\t\t<rsb:script method=\"MERGE\">\t\t<rsb:call op=\"office365" +
					"adoUpdate\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>\t\t\t<rsb:" +
					"script method=\"DELETE\">\t\t<rsb:call op=\"office365adoDelete\" output=\"out\">\t\t\t<rsb:push i" +
					"tem=\"out\"/>\t\t</rsb:call>\t</rsb:script></rsb:script>");
			// System table with no columns; selecting from it only invokes the provider's
			// test-connection operation. It therefore serves as a cheap connectivity check.
			d.w("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info " +
					"title=\"Sys_Connect\" description=\"This is a system table that you can use to test a c" +
					"onnection.\">  </rsb:info>    <rsb:call op=\"office365adoTestConnection\"/>  </rsb:scri" +
					"pt>");
			// Generic data table used underneath the other tables. Table is its only required
			// input. DirectUrl overrides every other input except InlineData, and InlineData makes
			// the operation parse the supplied content instead of fetching from the source. Each
			// HTTP method maps to an execute search, update, insert or delete operation fed from
			// the request input.
			d.w("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info tit" +
					"le=\"sys_data\" description=\"This is a system table that provides data from the specif" +
					"ied OData service. Normally you do not use this table directly. It is used when you ac" +
					"cess data.\">    <attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" /> " +
					"   <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=" +
					"\"Table\" desc=\"The name of the table.\" required=\"true\" />    <input name=\"Filter\" de" +
					"sc=\"An optional custom filter that can be used instead of the one generated from the " +
					"query.\"/>    <input name=\"QueryOptions\" desc=\"\"/>    <input name=\"InlineColumns\" desc=" +
					"\"In-line columns to return. In-line columns are entities associated with the row.\"/>   " +
					" <input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is" +
					" set, the product will parse this data instead of getting data from the source.\"/>    <" +
					"input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs" +
					" other than InlineData and gets data from this URL.\"/>  </rsb:info>  <rsb:script method" +
					"=\"GET\">    <rsb:call op=\"office365adoExecuteSearch\" in=\"_input\">      <rsb:push/>    <" +
					"/rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"office365adoExec" +
					"uteUpdate\" input=\"_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script" +
					" method=\"POST\">    <rsb:call op=\"office365adoExecuteInsert\" input=\"_input\">     <rsb:p" +
					"ush />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"off" +
					"ice365adoExecuteDelete\" input=\"_input\">      <rsb:push />    </rsb:call>    </rsb:script" +
					"></rsb:script>");
			// Lists the columns of the table named by the TableName input. That name is copied
			// into a global attribute before the column operation is called. Each returned column
			// is pushed as a row; a column whose source data type is Edm.Time has its
			// SystemDataType replaced with time before it is pushed.
			d.w("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb" +
					":info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\">   " +
					"   <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" de" +
					"sc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDa" +
					"taType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Wheth" +
					"er or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" " +
					"desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The name of th" +
					"e table to describe.\" />  </rsb:info>  <rsb:set attr=\"global.TableName\" value=\"[_input.T" +
					"ableName]\" />  <rsb:call op=\"office365adoGetColumns\" in=\"global\" output=\"column\" >    <r" +
					"sb:equals attr=\"column.other:DataSourceDataType\" value=\"Edm.Time\">      <rsb:set attr=\"" +
					"column.SystemDataType\" value=\"time\"/>    </rsb:equals>    <rsb:push item=column />  </rs" +
					"b:call></rsb:script>");
			// Lists the available tables. When the connection's Tables attribute is set, it splits
			// that value on commas and pushes one row per name, so a value of A,B yields two rows
			// whose TableName is A and B. Otherwise it calls the entity-listing operation and maps
			// each result's name, href and kind to TableName, TableHref and TableKind.
			d.w("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info t" +
					"itle=\"sys_tables\" description=\"This lists the available tables.\">  <attr name=\"Id\" />" +
					"  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr " +
					"name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>    <rsb:check attr=\"_con" +
					"nection.Tables\">    <rsb:enum list=\"[_connection.Tables]\" sep=\",\">      <rsb:set attr=\"" +
					"table.TableName\" value=\"[_value]\" />      <rsb:push item=\"table\" />    </rsb:enum>    <rsb" +
					":else>      <rsb:call op=\"office365adoListEntities\"  in=\"_input\">        <rsb:set attr=\"t" +
					"able.TableName\" value=\"[name]\" />        <rsb:set attr=\"table.TableHref\" value=\"[href]\" />     " +
					"   <rsb:set attr=\"table.TableKind\" value=\"[kind]\" />        <rsb:push item=\"table\" />      <" +
					"/rsb:call>    </rsb:else>  </rsb:check></rsb:script>");
			// Operation script: it sets operationName to forwardMail, then calls the generic
			// execute-operation op and pushes its output. MessageId and ToRecipients are required
			// inputs, and Comment is optional text placed above the forwarded message.
			d.w("FORWARDMAIL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info ti" +
					"tle=\"ForwardMail\" \t\tdescription=\"Retrieve Forwarded Mail.\">\t\t<input name=\"Message" +
					"Id\" \t\t\t\tdesc=\"Id of the email.\"\t\t\t\t\t\t\t\t\t                  required=\"true\"/>" +
					"\t\t<input name=\"ToRecipients\" \t\t  desc=\"Email of the recipient.\"\t\t\t\t\t\t\t        " +
					"      required=\"true\"/>\t\t<input name=\"Comment\" \t\t\t\t  desc=\"BodyContent on top of " +
					"the original message.\"                 />\t\t<output name=\"Result\"   \t\t\t  desc=\"Email r" +
					"esult.\"/>\t</rsb:info>    <rsb:set attr=\"operationName\" value=\"forwardMail\"/>  <rsb:cal" +
					"l op=\"office365adoExecuteOperation\" output=\"out\">    <rsb:push item=\"out\"/>  </rsb:call" +
					"></rsb:script>");
			// Operation script that obtains an access token. AuthMode accepts APP or WEB and
			// defaults to APP. CallbackUrl is only needed in WEB mode, and Verifier carries the
			// value returned after the user grants access. ExpiresIn reports the token's remaining
			// lifetime, where -1 means no expiry.
			d.w("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rs" +
					"b:info title=\"GetOAuthAccessToken\"   description=\"Gets an authentication token from O" +
					"ffice365.\">\t\t\t<input name=\"AuthMode\"    \t\t\t      description=\"The type of authentic" +
					"ation mode to use. Select App for getting authentication tokens via a Windows Forms app" +
					". Select Web for getting authentication tokens via a Web app.\" values=\"APP,WEB\" defau" +
					"lt=\"APP\" /> \t\t\t\t<input name=\"Permissions\" \t\t\t    \tdescription=\"A comma-separated lis" +
					"t of permissions to request from the user. Please check the Office365 API for a list of" +
					" available permissions.\"   default=\"\"/>\t\t\t\t<input name=\"CallbackUrl\" \t\t\t    \tdescript" +
					"ion=\"The URL the user will be redirected to after authorizing your application. This va" +
					"lue must match the Redirect URL you have specified in the Office365 app settings. Only " +
					"needed when the Authmode parameter is Web. \" />\t\t\t\t<input name=\"Verifier\"    \t\t\t    \t" +
					"description=\"The verifier returned from Office365 after the user has authorized your ap" +
					"p to have access to their data. This value will be returned as a parameter to the callb" +
					"ack URL.\"/>\t\t\t\t\t\t<output name=\"OAuthAccessToken\"  \t  \tdescription=\"The access token use" +
					"d for communication with Office365.\"/> \t\t<output name=\"ExpiresIn\"         \t  \tdescriptio" +
					"n=\"The remaining lifetime on the access token. A -1 denotes that it will not expire.\"/>" +
					"\t\t<output name=\"OAuthRefreshToken\"      description=\"Refresh token to renew the access to" +
					"ken.\"/>    \t</rsb:info> \t<rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\"/>\t<rsb" +
					":call op=\"office365adoExecuteOperation\">\t\t<rsb:push />\t</rsb:call>\t</rsb:script>");
			// Operation script that produces the URL the user opens to grant access; it is the
			// first step of the web flow, before the access-token script. grant_type accepts code
			// or token and defaults to code, and CallbackUrl must match the redirect configured
			// for the application.
			d.w("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
					"\t<rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the authorization URL that" +
					" must be opened separately by the user to grant access to your application. Only needed" +
					" when developing Web apps. You will request the auth token from this URL.\">    \t<input n" +
					"ame=\"CallbackUrl\" \t               description=\"The URL the user will be redirected to afte" +
					"r authorizing your application. This value must match the Redirect URL in the Office365" +
					" app settings.\" />\t\t<input name=\"Permissions\" \t\t             description=\"A comma-sepa" +
					"rated list of permissions to request from the user. Please check the Office365 API for " +
					"a list of available permissions.\"  default=\"\"/>\t<input name=\"grant_type\"  \t\t          " +
					"   desc=\'Authorization grant type.\' values=\'code,token\' default=\'code\' />\t\t<output name" +
					"=\"URL\"                         desc=\"The authorization URL, entered into a Web browser to" +
					" obtain the verifier token and authorize your app.\"/>\t\t</rsb:info>  \t\t<rsb:set attr=" +
					"\"operationName\" value=\"GetOAuthAuthorizationURL\"/>\t\t<rsb:call op=\"office365adoExecut" +
					"eOperation\">\t\t<rsb:push />\t\t\t</rsb:call>\t</rsb:script>");
			// Operation script that sets operationName to moveMail before calling the
			// execute-operation op. Both MessageId and DestinationId, the target folder, are
			// required.
			d.w("MOVEMAIL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info tit" +
					"le=\"MoveMail\" \t\t\t\tdescription=\"Move mail.\">\t\t<input name=\"MessageId\" \t\t\t  desc=\"" +
					"The email Id.\"\t\t\t\t\t\t\t\t\t\t\t\t\t\t                       required=\"true\"/>\t\t<input " +
					"name=\"DestinationId\" \t\tdesc=\"Id of the destination folder where the email will be m" +
					"oved to.\"\t required=\"true\"/>\t\t<output name=\"Result\"   \t\t\t  desc=\"Email result.\"" +
					"/>\t</rsb:info>    <rsb:set attr=\"operationName\" value=\"moveMail\"/>  <rsb:call op=\"offi" +
					"ce365adoExecuteOperation\" output=\"out\">    <rsb:push item=\"out\"/>  </rsb:call></rsb:s" +
					"cript>");
			// Operation script that renews an access token. It sets grant_type to REFRESH as well
			// as operationName before the call, and OAuthRefreshToken is its required input. It
			// outputs a new access token, a refresh token and the remaining lifetime.
			d.w("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
					"\t<rsb:info title=\"Refresh OAuth Access Token\" description=\"Refreshes the OAuth acces" +
					"s token used for authentication with various Office 365 services.\">\t\t<input name=\"OAut" +
					"hRefreshToken\"            desc=\"The refresh token returned from the original authoriza" +
					"tion code exchange.\" required=\"true\" />\t\t<output name=\"OAuthAccessToken\"            " +
					"desc=\'The authentication token returned from Office 365. This can be used in subsequent " +
					"calls to other operations for this particular service.\'/>\t\t<output name=\"OAuthRefreshT" +
					"oken\"           desc=\'A token that may be used to obtain a new access token.\'/>\t\t<out" +
					"put name=\"ExpiresIn\"                   desc=\'The remaining lifetime on the access token" +
					".\'/>\t</rsb:info>\t<rsb:set attr=\"grant_type\" value=\"REFRESH\" />\t<rsb:set attr=\"opera" +
					"tionName\" value=\"refreshtoken\"/>\t<rsb:call op=\"office365adoExecuteOperation\">\t\t<rsb:pu" +
					"sh/>\t</rsb:call></rsb:script>");
			// Operation script for sending mail. ID is optional: the script either sends an
			// existing message or builds a new one from the other inputs. Attachments is parsed as
			// name,content pairs separated by semicolons, ContentBytes is Base64, and ToRecipients
			// is a semicolon-separated list.
			d.w("SENDMAIL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info tit" +
					"le=\"SendMail\" \t\t\tdescription=\"Send mail.\">\t\t<input name=\"ID\"\t        \t  desc=\"The" +
					" Id of the message to be sent (this is optional). The user can either use an existing e" +
					"mail Id or send a new email by optionally filling the other fields.\"/>\t\t<input name=" +
					"\"Subject\" \t\t\t  desc=\"The email subject.\"/>\t\t<input name=\"Body_Content\" \t\tdesc=\"Em" +
					"ail body content.\"/>\t\t<input name=\"Attachments\" \t\tdesc=\"The attachments. Specify Fi" +
					"le attachments in the following format: filename1,filecontent1;filename2,filecontent2." +
					"\"/>\t\t<input name=\"FileName\" \t\t\t  desc=\"Name of the email attachment.\"/>\t\t<input name=" +
					"\"ContentBytes\" \t\tdesc=\"Content of the attachment encoded to Base64.\"/>\t\t<input name=" +
					"\"ToRecipients\" \t\tdesc=\"The recipients. Specify recipients in the follwing order: pers" +
					"on1@example.com;person2@example.com.\"/>\t\t<output name=\"Result\"   \t\t  desc=\"Email resu" +
					"lt.\"/>\t</rsb:info>    <rsb:set attr=\"operationName\" value=\"sendMail\"/>  <rsb:call op=" +
					"\"office365adoExecuteOperation\" output=\"out\">    <rsb:push item=\"out\"/>  </rsb:call></rsb:sc" +
					"ript>");
		}
		
		/// <summary>
		/// Returns the stored script text for a file name, or null. Null or empty names return null
		/// without touching the map. Other names are upper-cased with the invariant culture and
		/// must include the extension: events.rsd finds EVENTS.RSD, but Events alone returns null.
		/// </summary>
		public string GetScript(string name) {
			string script = null;
			string key;
			string result;
			// The guard is needed because ToUpperInvariant cannot be called on a null name; for
			// both null and empty input the method returns the initial null.
			bool hasName = !string.IsNullOrEmpty(name);
			if (!hasName) {
				result = script;
			}
			else {
				// Invariant upper-casing makes matching independent of the current culture, and
				// the stored keys are already written in upper case.
				key = name.ToUpperInvariant();
				// Checking ContainsKey first means a missing name leaves script at null instead of
				// reaching the N(key) call below.
				bool missing = !this.scripts.ContainsKey(key);
				if (!missing) {
					script = this.scripts.N(key);
				}
				result = script;
			}
			return result;
		}
		
		/// <summary>
		/// True exactly when GetScript returns a non-null text, so a null or empty name and an
		/// unknown name both give false.
		/// </summary>
		public bool HasScript(string name) {
			bool found = !(GetScript(name) == null);
			return found;
		}
		
		/// <summary>
		/// Builds an array of the catalog's keys, in the order the enumerator yields them. The keys
		/// come back in their stored upper-case form with extensions, for example SYS_TABLES.RSD.
		/// </summary>
		public string[] GetScriptNames() {
			KeyEnumerator keys = this.scripts.N();
			// The array length comes from K() on the same map the enumerator walks, and index
			// fills it from position zero in step with the enumeration.
			string[] names = new string[this.scripts.K()];
			int index = 0;
			// The loop continues while WJ() returns true, and each pass stores the Wy() result
			// cast to string.
			while (keys.WJ()) {
				names[index++] = ((string)(keys.Wy()));
			}
			return names;
		}
		
		/// <summary>
		/// Shortcut for the one provider the static constructor registers. It returns a catalog
		/// that holds every script listed there.
		/// </summary>
		public static ScriptCatalog GetDefault() {
			ScriptCatalog catalog = ForProvider("Office365");
			return catalog;
		}
		
		/// <summary>
		/// Creates a new catalog for the given provider. The name is upper-cased with
		/// current-culture ToUpper, as at registration, so office365 and OFFICE365 both find the
		/// registered entry under the same culture. A null provider throws at the ToUpper call. An
		/// unknown name yields a catalog that keeps its empty map.
		/// </summary>
		public static ScriptCatalog ForProvider(string provider) {
			string key = provider.ToUpper();
			ScriptCatalog catalog = new ScriptCatalog();
			ScriptCatalog result;
			bool missing = !providerScripts.ContainsKey(key);
			if (!missing) {
				// Only a registered provider replaces the map created by the field initializer;
				// every other name leaves that empty map in place, so lookups on the result return
				// null instead of failing.
				catalog.scripts = providerScripts.N(key);
			}
			result = catalog;
			return result;
		}
	}
}
#pragma warning restore 1591
