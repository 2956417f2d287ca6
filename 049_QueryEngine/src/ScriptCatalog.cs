/*
 * Holds fixed per-provider catalogs of XML script text and hands out lookup objects over them. The
 * static constructor fills one shared two-level table: the outer level is keyed GMAIL, IMAP and
 * REST, and each inner level maps an upper-case script file name such as SYS_TABLES.RSD or
 * ADDMAILBOX.RSB to its script string. ForProvider, or ForGmail, upper-cases a provider name,
 * picks the matching inner table and wraps it in a new ScriptCatalog. GetScript, ContainsScript
 * and GetScriptNames then read only that table, matching script names case-insensitively by
 * upper-casing them. A provider with no entry gets a catalog whose table never had anything added,
 * so its lookups come back null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace QueryEngine
{
	/// <summary>
	/// Each instance is a read-only view onto one provider's script table. The constructor is
	/// private, so instances exist only through ForProvider and ForGmail. Callers choose the
	/// provider once and then query script names against that table. Script names ending in .RSD
	/// carry rsb:info blocks that declare attr columns. Names ending in .RSB declare input and
	/// output parameters. Both kinds run their operations through rsb:call or rsb:push elements.
	/// </summary>
	internal class ScriptCatalog
	{
		// This dictionary stores the Built-In Utility tables for every provider.
		private static SynchronizedTable<string, SynchronizedTable<string, string>> RSD = null;

		/// <summary>
		/// Starts as a new table with nothing added, so an instance built for an unknown provider
		/// still has a non-null table for GetScript and GetScriptNames to read. ForProvider
		/// overwrites it with the provider's table from RSD when the name matches. The static
		/// methods never set it anywhere else.
		/// </summary>
		private SynchronizedTable<string, string> PROVIDERSP = new SynchronizedTable<string, string>();

		/// <summary>
		/// The runtime runs a static constructor once, before ScriptCatalog is first used. RSD is
		/// therefore fully built before ForProvider can read it. All script text is built here as
		/// string literals, so changing a script means editing its literal in this constructor.
		/// </summary>
		static ScriptCatalog() {
			// RSD is declared null and only gets its table here. Every later read in this class
			// runs after this assignment.
			RSD = new SynchronizedTable<string, SynchronizedTable<string, string>>();
			// The first inner table holds the entries placed under the GMAIL provider key. The
			// same local variable is later rebound for the IMAP and REST tables.
			SynchronizedTable<string, string> dictDSPMAP = new SynchronizedTable<string, string>();
    
			// "Gmail".ToUpper() gives GMAIL, the same key ForProvider computes when ForGmail
			// passes "Gmail". This table goes into RSD before any scripts are added to it. The
			// four Swap calls that follow still target this same table object through dictDSPMAP,
			// until dictDSPMAP is rebound to a new table at the IMAP marker.
			RSD.Swap("Gmail".ToUpper(), dictDSPMAP);

			// Stays null through the GMAIL and IMAP blocks, which pass literals straight to Swap.
			// The REST block gives it a new StringBuilder for some of its table scripts.
			StringBuilder sb = null;
			// A hidden procedure (other:ishidden) that takes a required ProductKey and
			// FileLocation and pushes coreInstallLicense. The same text is also placed in the IMAP
			// and REST tables, so a change to any of these four SYS_ license, cache or extension
			// scripts has to be repeated in all three places.
			dictDSPMAP.Swap("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			// A hidden procedure that pushes coreClearMetadataCache. CacheType is limited by its
			// values list to All, Tables, Views, TableColumns, Procedures or ProcedureParameters.
			// Name narrows the clear to one table or procedure and has no required flag.
			dictDSPMAP.Swap("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
				"    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreClearMetadataCache\"/>" +
				"</rsb:script>");
			// Pushes the same coreInstallLicense operation as SYS_ACTIVATELICENSE. The two scripts
			// differ only in their inputs: this one requires Name, Email and FileLocation instead
			// of a product key.
			dictDSPMAP.Swap("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
				"    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			// Declares no operation at all, only an internal (other:isinternal) column list. Its
			// single column is NextPageToken: a string of column size 255, tagged other:extension
			// api_call. This is the last of the four entries in the GMAIL table.
			dictDSPMAP.Swap("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" +
				"    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" +
				"  </rsb:info>" +
				"</rsb:script>");
    
			// IMAP
			dictDSPMAP = new SynchronizedTable<string, string>();

			// The IMAP connection test sets Operation to gmailadoMailboxes and Action to Get, then
			// calls gmailadoStoredProcedures. ADDMAILBOX names the same Operation but with Action
			// Post.
			dictDSPMAP.Swap("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_connect\" description=\"This is a system table that allows you to test a connection.\">" +
				"  </rsb:info>" +
				"    <rsb:set attr=\"Operation\" value=\"gmailadoMailboxes\" />" +
				"  <rsb:set attr=\"Action\" value=\"Get\" />" +
				"  <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\"/>" +
				"    \t</rsb:script>");
			// The IMAP data table has one sub-script per method: GET, MERGE, POST and DELETE. Each
			// one sets action to the matching verb (Get, Merge, Post or Delete), calls
			// gmailadoMailMessages and pushes every toout item. The input named * stands for any
			// input. Table is the only required input.
			dictDSPMAP.Swap("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"    <rsb:info title=\"sys_data\" description=\"This is a system table which provides data from the specified Gmail mailbox. Normally you do not use this table directly. It is used when you access data from custom lists.\">" +
				"    <input name=\"*\"          desc=\"Input varies depending on the table.\" />" +
				"    <input name=\"Table\"      desc=\"The name of the table.\" required=\"true\" />" +
				"  </rsb:info>" +
				"<!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"     <rsb:set attr=\"action\" value=\"Get\" />" +
				"    <rsb:call op=\"gmailadoMailMessages\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"action\" value=\"Merge\" />" +
				"    <rsb:call op=\"gmailadoMailMessages\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"action\" value=\"Post\" />" +
				"    <rsb:call op=\"gmailadoMailMessages\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"action\" value=\"Delete\" />" +
				"    <rsb:call op=\"gmailadoMailMessages\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Sets Operation to gmailMailDisconnect and sends it through the same
			// gmailadoStoredProcedures caller as the other IMAP procedures, pushing each toout
			// result.
			dictDSPMAP.Swap("SYS_DISCONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_disconnect\" description=\"This is a system table that disconnects any idle IMAP connections opened with 'KeepAlive=true' set in the connection string when calling disconnect.\">" +
				"  </rsb:info>" +
				"    <rsb:set attr=\"Operation\" value=\"gmailMailDisconnect\" />" +
				"  <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Declares the index columns and an optional TableName input. Instead of a
			// Gmail-specific call, it pushes the shared coreListIndexes operation. The REST table
			// carries the same text.
			dictDSPMAP.Swap("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">" +
				"    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />" +
				"    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />" +
				"    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />" +
				"    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />" +
				"    <attr name=\"TableName\"                    desc=\"The name of the table.\" />" +
				"    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>" +
				"    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />" +
				"    <attr name=\"Type\"                         desc=\"The type of the column.\" />" +
				"    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />" +
				"        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreListIndexes\" />" +
				"</rsb:script>");
			// Lists five metadata columns for the table named by the TableName input. It gets them
			// by calling gmailadoSysTableColumns with ignoreprefix ggl and pushing each toout
			// item.
			dictDSPMAP.Swap("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_tablecolumns\" description=\"This is a system table which lists the metadata of the table columns.\">" +
				"    <attr name=\"ColumnName\" desc=\"The name of the column.\" />" +
				"    <attr name=\"IsKey\" desc=\"Whether or no the column is a key.\" xs:type=\"boolean\" />" +
				"    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />" +
				"    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />" +
				"    <attr name=\"Description\" desc=\"The description of the column.\" />" +
				"    <input name=\"TableName\" desc=\"The name of the table to describe.\" />" +
				"  </rsb:info>" +
				"  <rsb:call op=\"gmailadoSysTableColumns\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Declares the table list columns, including the multi-valued TableType#. It fills
			// them by calling gmailadoSysTables with ignoreprefix gmail and pushing each result.
			dictDSPMAP.Swap("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_tables\" description=\"Lists the name of all Gmail mailboxes for the user account.\">" +
				"    <attr name=\"Id\" />" +
				"    <attr name=\"SchemaName\" />" +
				"    <attr name=\"CatalogName\" />" +
				"    <attr name=\"Type\" />" +
				"    <attr name=\"TableName\" desc=\"The name of the table.\" />" +
				"    <attr name=\"TableType#\" desc=\"type of columns\"  />" +
				"</rsb:info>" +
				"  <rsb:call op=\"gmailadoSysTables\" out=\"toout\" ignoreprefix=\"gmail\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Creates a mailbox by reusing the gmailadoMailboxes operation from SYS_CONNECT. This
			// script sets Action to Post and constraintType to insert. The required Mailbox input
			// names the new mailbox, and Success reports the outcome.
			dictDSPMAP.Swap("ADDMAILBOX.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"AddMailbox\" description=\"Adds a mailbox to the authorized Gmail account.\">" +
				"\t      <input  name=\"Mailbox\" desc=\"The name of the mailbox to be created.\" required=\"True\" />" +
				" \t    <output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				"     </rsb:info>" +
				"\t  <rsb:set attr=\"Operation\" value=\"gmailadoMailboxes\" />" +
				"  <rsb:set attr=\"Action\"    value=\"Post\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"insert\" />" +
				"\t  <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"\t</rsb:call>" +
				"\t</rsb:script>");
			// Sets Operation imapDeleteMailbox, Action Delete and constraintType delete, then runs
			// through gmailadoStoredProcedures. The mailbox to remove comes from the required
			// Mailbox input.
			dictDSPMAP.Swap("DELETEMAILBOX.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"DeleteMailbox\" description=\"Deletes the specified mailbox for the authorized Gmail account.\">" +
				"\t    <input  name=\"Mailbox\" desc=\"The name of the mailbox you wish to delete.\" required=\"true\" />" +
				"    <output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				" \t  </rsb:info>" +
				"\t  <rsb:set attr=\"Operation\" value=\"imapDeleteMailbox\" />" +
				"  <rsb:set attr=\"Action\"    value=\"Delete\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"delete\" />" +
				"\t  <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"\t</rsb:call>" +
				"\t</rsb:script>");
			// Exchanges an authorization code for tokens by setting grant_type CODE and Operation
			// googleauthGetOAuthAccessToken, then calling gmailadoOAuth. REFRESHOAUTHACCESSTOKEN
			// uses the same Operation and caller with grant_type REFRESH. AuthMode accepts APP or
			// WEB and defaults to WEB. Verifier applies only to WEB. Prompt defaults to
			// SELECT_ACCOUNT and AccessType to OFFLINE. Scope defaults to a single mail scope.
			dictDSPMAP.Swap("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Get OAuth Access Token\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
				"    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=\"true\"/>" +
				"    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permission for the app to connect has been granted.  WEB Authmode only.\" />" +
				"    <input name=\"Scope\"          desc=\"The scope of access to Gmail.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://mail.google.com/\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />" +
				"    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access Gmail when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"    " +
				"  </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"gmailadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Sets response_type CODE and Operation googleauthGetOAuthAuthorizationURL, then calls
			// gmailadoOAuth and returns one URL output. Unlike the token script, it takes no
			// AuthMode or Verifier input, since the verifier only exists after the user has
			// granted access at that URL.
			dictDSPMAP.Swap("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Get OAuth Authorization URL\" description=\"Obtains the OAuth authorization URL used for authentication with Gmail.\">" +
				"      <input name=\"Scope\"          desc=\"The scope of access to Gmail.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://mail.google.com/\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />" +
				"    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access Gmail when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating the cross-site request forgery.\" />" +
				"    <output name=\"URL\"           desc='The URL to complete user authentication.'/>" +
				"    " +
				"  </rsb:info>" +
				"  <rsb:set attr=\"response_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAuthorizationURL\" />" +
				"  <rsb:call op=\"gmailadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Runs imapGetPart through the stored-procedure caller. Id defaults to 1 and Mailbox
			// defaults to Inbox. Its inputs say PartId or PartFileName selects the part. When
			// LocalFile is empty, the Content output carries the data in Base64. Overwrite
			// controls replacing an existing LocalFile, and UIDMode switches to permanent message
			// Ids.
			dictDSPMAP.Swap("GETPART.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"GetPart\" description=\"Gets the message part specified by LocalFile or PartId from the message specified by Id on the Gmail server.\">" +
				"    <input name=\"Id\" description=\"The Id of the message that contains the message part.\" required=\"true\" default=\"1\"/> " +
				"    <input name=\"LocalFile\" description=\"The local file where the content of the message part will be written to.\" required=\"false\" />" +
				"    <input name=\"Mailbox\" description=\"The mailbox where the message is currently located.\" required=\"true\" default=\"Inbox\"/> " +
				"    <input name=\"PartFileName\" description=\"The part file name of the part to retrieve. Either the PartId or the PartFileName input must be specified.\" /> " +
				"    <input name=\"PartId\" description=\"The part Id of the part to retrieve. Either the PartId or the PartFileName input must be specified.\" /> " +
				"    <input name=\"UIDMode\" description=\"If true, permanent message Ids are used instead of the default temporary Ids.\" />" +
				"    <input name=\"Overwrite\" description=\"If true, the file specified in LocalFile input will be overwritten.\" />" +
				"    <output name=\"Content\"   description=\"File data that will be outputted encoded in Base64 if the LocalFile input is empty.\" />" +
				"    <output name=\"ContentType\" desc=\"The content type.\"/> " +
				"    <output name=\"Size\" desc=\"The size of the message part.\"/> " +
				"    <output name=\"FileName\" desc=\"The file name of the message part.\"/> " +
				"  </rsb:info>" +
				"\t" +
				"  <rsb:set attr=\"Operation\" value=\"imapGetPart\" />" +
				"    <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Sets Operation imapMoveEmails and constraintType update. Id accepts a message set
			// such as 1:5,7,10, which means messages 1 through 5 plus 7 and 10. Mailbox and
			// Destination both default to Inbox, so a move with only Id given targets the same
			// mailbox.
			dictDSPMAP.Swap("MOVEEMAILS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"MoveEmails\" description=\"Moves the messages specified by Ids to the mailbox specified by Mailbox .\">" +
				"      <input name=\"Mailbox\"       desc=\"The mailbox where the message is currently located.\" default=\"Inbox\" required=\"true\" />" +
				"    <input name=\"Id\"            desc=\"This inputs indicates the set of messages to operate on. It may consist of a single message id, a range of messages specified by two message numbers separated by ':' (e.g. '1:5'), and/or individual message numbers separated by ',' (e.g. '1:5,7,10').\" required=\"true\" default=\"1\" />" +
				"    <input name=\"Destination\"   desc=\"The mailbox where the message will be moved.\" default=\"Inbox\" required=\"true\" />" +
				"        <output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				"   </rsb:info>" +
				"  <rsb:set attr=\"Operation\" value=\"imapMoveEmails\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"update\" />" +
				"  <rsb:call op=\"gmailadoStoredProcedures\"  out=\"toout\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Refreshes tokens by setting grant_type REFRESH on the same
			// googleauthGetOAuthAccessToken operation and gmailadoOAuth call as
			// GETOAUTHACCESSTOKEN. Only grant_type and the required OAuthRefreshToken input set
			// the two apart.
			dictDSPMAP.Swap("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Refresh OAuth Access Token\" description=\"Refreshes the OAuth access token used for authentication with Gmail.\">" +
				"    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required=\"true\" />" +
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"  </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"REFRESH\" />" +
				"  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"gmailadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Sets Operation imapRenameMailbox with Action Merge and constraintType update. It
			// requires both the current Mailbox name and NewName.
			dictDSPMAP.Swap("RENAMEMAILBOX.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"RenameMailbox\" description=\"Renames the specified mailbox for the authorized Gmail account.\">" +
				"\t    " +
				"\t<input  name=\"Mailbox\" desc=\"The current name of the mailbox you wish to rename.\" required=\"True\" />" +
				"    <input  name=\"NewName\" desc=\"The new name of the mailbox you wish to rename.\" required=\"True\" />" +
				"    \t<output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				"\t\t</rsb:info>" +
				"\t  <rsb:set attr=\"Operation\" value=\"imapRenameMailbox\" />" +
				"  <rsb:set attr=\"Action\"    value=\"Merge\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"update\" />" +
				"    <rsb:call op=\"gmailadoStoredProcedures\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"\t</rsb:call>" +
				"\t</rsb:script>");
			// Sets no Operation. It sets action Post and constraintType insert and calls
			// gmailadoMailMessages, the same caller and action as the POST branch of SYS_DATA. To,
			// Subject and MessageBody are required. Attachment# and AttachmentData# take
			// semicolon-separated lists. Importance, Priority and Sensitivity default to
			// UNSPECIFIED, IsHTML defaults to TRUE and Charset to UTF-8.
			dictDSPMAP.Swap("SENDMAILMESSAGE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"\t<rsb:info title=\"Send Mail Message\" description=\"Sends the message specified to the specified recipient. \">" +
				"\t\t  " +
				"\t  <input name=\"To\"                   desc=\"A semicolon-separated list of names and email addresses of the recipients.\" required=\"true\" /> " +
				"\t  <input name=\"Subject\"              desc=\"The subject of the mail message.\" required=\"true\" /> " +
				"\t\t\t  <input name=\"From\"                 desc=\"The email address of the sender.\" /> " +
				"\t  <input name=\"MessageBody\"          desc=\"The message body. \" required=\"true\" />" +
				"\t  <input name=\"CC\"                   desc=\"A semicolon-separated list of names and email addresses of the CCed recipients.\" /> " +
				"\t  <input name=\"BCC\"                  desc=\"A semicolon-separated list of names and email addresses of the BCCed recipients.\" /> " +
				"\t  <input name=\"Attachment#\"          desc=\"A semicolon-separated list of the attachment file names (with the path if reading from a file) included in the message.\"/>" +
				"\t  <input name=\"AttachmentData#\"      desc=\"A semicolon-separated list of the base-64-encoded attachment data included in the message. To use this field, you must also specify the file name in Attachments.\"/>" +
				"      <input name=\"IsHTML\"               desc=\"Whether the email is HTML or plain text.\" default=\"TRUE\" />" +
				"      <input name=\"Importance\"           desc=\"The importance of the mail message.\"        default=\"UNSPECIFIED\" values=\"UNSPECIFIED,LOW,NORMAL,HIGH\"/>" +
				"      <input name=\"Priority\"             desc=\"The priority of the mail message.\"          default=\"UNSPECIFIED\" values=\"UNSPECIFIED,NONURGENT,URGENT,NORMAL\"/>" +
				"      <input name=\"Sensitivity\"          desc=\"The sensitivity of the mail message.\"       default=\"UNSPECIFIED\" values=\"UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL\"/>" +
				"      <input name=\"DeliveryNotification\" desc=\"The email address to send a delivery notification to.\"/>" +
				"\t  <input name=\"ReadReceipt\"          desc=\"The email address to send a read receipt to.\" /> " +
				"\t  <input name=\"Charset\"              desc=\"The character set to use in the message.\" default=\"UTF-8\" /> " +
				"\t\t\t  <output name=\"MessageId\" desc=\"The Id for the message as returned by the server.\"/> " +
				"\t</rsb:info>" +
				"  <rsb:set attr=\"constraintType\"    value=\"insert\" />" +
				"  <rsb:set attr=\"action\" value=\"Post\" />" +
				"  <rsb:call op=\"gmailadoMailMessages\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"  </rsb:script>");
			// Sets Operation imapSetFlags with constraintType update. Flags is a comma-separated
			// list that defaults to Seen. OperationType chooses ADD, REPLACE or REMOVE and
			// defaults to REPLACE, so a call with only Mailbox, Id and Flags replaces the
			// messages' existing flags.
			dictDSPMAP.Swap("SETFLAGS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SetFlags\" description=\"Adds or Replaces existing flags with the specified flags.\">" +
				"      <input name=\"Mailbox\"         desc=\"The Gmail mailbox where the message is located.\" default=\"Inbox\" required=\"true\" />" +
				"    <input name=\"Id\"              desc=\"This inputs indicates the set of messages to operate on. It may consist of a single message id, a range of messages specified by two message numbers separated by ':' (e.g. '1:5'), and/or individual message numbers separated by ',' (e.g. '1:5,7,10').\" required=\"true\" />" +
				"    <input name=\"Flags\"           desc=\"Sets the specified flags to the message specified by message set. (e.g., Seen, Deleted, Draft). Flags should be specified as comma separated list(e.g. Seen,Deleted)\" required=\"true\" default=\"Seen\" />\");" +
				"    <input name=\"OperationType\"   desc=\"This indicates weather the specified flags should be added,removed or replace existing flags list.\" default=\"REPLACE\" values=\"ADD,REPLACE,REMOVE\" />" +
				"        <output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				"       </rsb:info>" +
				"  <rsb:set attr=\"Operation\" value=\"imapSetFlags\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"update\" />" +
				"  <rsb:call op=\"gmailadoStoredProcedures\"  out=\"toout\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Mirrors SETFLAGS but sets Operation imapSetLabels. Its Labels input is
			// space-delimited, while Flags in SETFLAGS is comma-separated. OperationType offers
			// the same ADD, REPLACE and REMOVE choices, with REPLACE as the default.
			dictDSPMAP.Swap("SETLABELS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SetLabels\" description=\"Adds or replaces existing Labels with the specified Labels.\">" +
				"      <input name=\"Mailbox\"         desc=\"The Gmail mailbox where the message is located.\" default=\"Inbox\" required=\"true\" />" +
				"    <input name=\"Id\"              desc=\"This inputs indicates the set of messages to operate on. It may consist of a single message id, a range of messages specified by two message numbers separated by ':' (e.g. '1:5'), and/or individual message numbers separated by ',' (e.g. '1:5,7,10').\" required=\"true\" />" +
				"    <input name=\"Labels\"          desc=\"List of labels to be set to the message specified by the MessageSet property. This input must be a space-delimited list of labels.\" required=\"true\" />" +
				"    <input name=\"OperationType\"   desc=\"This indicates weather the specified labels should be added,removed or replace existing labels list.\" default=\"REPLACE\" values=\"ADD,REPLACE,REMOVE\" />" +
				"        <output name=\"Success\" desc=\"Boolean response indicating whether or not the operation was successful.\" />" +
				"       </rsb:info>" +
				"  <rsb:set attr=\"Operation\" value=\"imapSetLabels\" />" +
				"  <rsb:set attr=\"constraintType\"    value=\"update\" />" +
				"    <rsb:call op=\"gmailadoStoredProcedures\"  out=\"toout\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"</rsb:script>");
			// From here to the end of the IMAP block, the four SYS_ license, cache and extension
			// scripts are repeated with text identical to the GMAIL table's copies, so the IMAP
			// catalog can answer them too.
			dictDSPMAP.Swap("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			dictDSPMAP.Swap("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
				"    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreClearMetadataCache\"/>" +
				"</rsb:script>");
			dictDSPMAP.Swap("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
				"    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			// The extension column script is the last IMAP entry. Any script added to the IMAP
			// catalog has to go before the RSD.Swap call that follows.
			dictDSPMAP.Swap("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" +
				"    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" +
				"  </rsb:info>" +
				"</rsb:script>");
			// The IMAP table goes into RSD only after all its scripts are added. Right after this,
			// dictDSPMAP is rebound to a new table for REST, so nothing later lands in the IMAP
			// table.
			RSD.Swap("IMAP", dictDSPMAP);

			// REST
			dictDSPMAP = new SynchronizedTable<string, string>();

			// Each REST table script that uses the builder gets a new StringBuilder. The script is
			// one concatenated literal appended once, so ToString returns exactly that literal.
			sb = new StringBuilder();
			// The attachments table marks both Id and MessageId as keys. Id maps to
			// body.attachmentId, is not filterable and takes only =. MessageId is filterable with
			// = only. Size maps to body.size. The IncludeAttachmentData input switches attachment
			// data on or off. Rows come from repeatelementxpath /json/payload/parts, with
			// repeatelementxpathsingle /json. Only a GET branch exists, calling
			// gmailrestadoProviderOperationCaller.
			sb.Append("<rsb:script>" +
				"  <rsb:info title=\"Attachments\"  desc=\"Query Attachments in Gmail.\">" +
				"      <attr  name=\"Id\"                     xs:type=\"string\"   key=\"true\" other:filterable=\"false\"  other:filterName=\"id\"         other:internalname=\"body.attachmentId\" other:mirror=\"true\"    other:supportedoperators=\"=\"   description=\"The X-Attachment-Id of the message part header.\"  />" +
				"  <attr  name=\"MessageId\"              xs:type=\"string\"   key=\"true\" other:filterable=\"true\"  other:filterName=\"messageId\"                                         other:mirror=\"true\"    other:supportedoperators=\"=\"   description=\"The ID of the message containing the attachment.\"  />" +
				"  <attr  name=\"Filename\"               xs:type=\"string\"                                                                                                                                                                  description=\"The name of the attachment file.\"     />" +
				"  <attr  name=\"Size\"                   xs:type=\"long\"                                                                       other:internalname=\"body.size\"                                                               description=\"The size in bytes of the attachment.\"     />" +
				"  <attr  name=\"Data\"                   xs:type=\"string\"                                                                                                                                                                  description=\"The conent of the attachment.\"     />" +
				"  <input name=\"IncludeAttachmentData\"  xs:type=\"boolean\"             other:filterable=\"true\"                                                                                                                             description=\"A boolean controling whether to include the attachment data or not. (Default: true)\"     />" +
				" " +
				"  </rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/payload/parts\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"    \t</rsb:script>");
			// The attachments text is taken out of the builder here, before sb is rebound to a new
			// builder for the next script.
			dictDSPMAP.Swap("ATTACHMENTS.RSD", sb.ToString()) ;

			// A new builder is used instead of appending to the old one. Appending would
			// concatenate the Filters script onto the Attachments text.
			sb = new StringBuilder();
			// The filters table exposes the filter's Id as a key filterable with = only. Each
			// other column is tied through other:internalName to a field under action
			// (addLabelIds, removeLabelIds, forward) or under criteria (from, to, subject, query,
			// negatedQuery, hasAttachment, excludedChats, size, sizeComparison). Rows come from
			// /json/filter. The script has only a GET branch.
			sb.Append("<rsb:script>" +
				"  <rsb:info title=\"Filters\"  desc=\"Query Filters in Gmail.\">" +
				"      <attr  name=\"Id\"                     xs:type=\"string\"   key=\"true\" other:filterable=\"true\"   other:supportedoperators=\"=\"       description=\"The server assigned ID of the filter.\"  />" +
				"  <attr  name=\"AddLabelIds\"            xs:type=\"string\"              other:internalName=\"action.addLabelIds\"                      description=\"List of labels to add to the message.\"     />" +
				"  <attr  name=\"RemoveLabelIds\"         xs:type=\"string\"              other:internalName=\"action.removeLabelIds\"                   description=\"List of labels to remove from the message.\"     />" +
				"  <attr  name=\"Forward\"                xs:type=\"string\"              other:internalName=\"action.forward\"                          description=\"Email address that the message should be forwarded to.\"     />" +
				"  <attr  name=\"From\"                   xs:type=\"string\"              other:internalName=\"criteria.from\"                           description=\"The sender's display name or email address.\"     />" +
				"  <attr  name=\"To\"                     xs:type=\"string\"              other:internalName=\"criteria.to\"                             description=\"The recipient's display name or email address. Includes recipients in the \"to\", \"cc\", and \"bcc\" header fields.\"     />" +
				"  <attr  name=\"Subject\"                xs:type=\"string\"              other:internalName=\"criteria.subject\"                        description=\"Case-insensitive phrase found in the message's subject.\"     />" +
				"  <attr  name=\"Query\"                  xs:type=\"string\"              other:internalName=\"criteria.query\"                          description=\"Only return messages matching the specified query. Supports the same query format as the Gmail search box.\"     />" +
				"  <attr  name=\"NegatedQuery\"           xs:type=\"string\"              other:internalName=\"criteria.negatedQuery\"                   description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"  <attr  name=\"HasAttachment\"          xs:type=\"boolean\"             other:internalName=\"criteria.hasAttachment\"                  description=\"Whether the message has any attachment.\"     />" +
				"  <attr  name=\"ExcludedChats\"          xs:type=\"boolean\"             other:internalName=\"criteria.excludedChats\"                  description=\"Whether the response should exclude chats.\"     />" +
				"  <attr  name=\"Size\"                   xs:type=\"integer\"             other:internalName=\"criteria.size\"                           description=\"The size of the entire RFC822 message in bytes, including all headers and attachments.\"     />" +
				"  <attr  name=\"SizeComparison\"         xs:type=\"string\"              other:internalName=\"criteria.sizeComparison\"                 description=\"How the message size in bytes should be in relation to the size field.\"     />" +
				"  " +
				"  </rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/filter\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"    \t</rsb:script>");
			// The filters text is stored under FILTERS.RSD. The next script is passed as a
			// literal, not through the builder.
			dictDSPMAP.Swap("FILTERS.RSD", sb.ToString()) ;

			// History records are keyed by a long Id. Filtering on Id goes to filtername
			// startHistoryId and allows only the > operator. The four change columns take their
			// values through other:aggregate from history.messagesAdded, messagesDeleted,
			// labelsAdded and labelsRemoved. Rows come from /json/history, and only GET is
			// defined.
			dictDSPMAP.Swap("HISTORY.RSD", "<rsb:script>" +
				"  <rsb:info title=\"History\"  desc=\"Query History in Gmail.\">" +
				"    " +
				"    <attr  name=\"Id\"               xs:type=\"long\"     key=\"true\" other:filterable=\"true\"   other:filtername=\"startHistoryId\"    other:supportedoperators=\">\"   description=\"The ID of the mailbox's current history record.\"                                                          />" +
				"    <attr  name=\"MessagesAdded\"    xs:type=\"string\"   other:aggregate=\"history.messagesAdded\"                                                                  description=\"Messages added to the mailbox in this history record.\"     />" +
				"    <attr  name=\"MessagesDeleted\"  xs:type=\"string\"   other:aggregate=\"history.messagesDeleted\"                                                                description=\"Messages deleted (not Trashed) from the mailbox in this history record.\"     />" +
				"    <attr  name=\"LabelsAdded\"      xs:type=\"string\"   other:aggregate=\"history.labelsAdded\"                                                                    description=\"Labels added to messages in this history record.\"     />" +
				"    <attr  name=\"LabelsRemoved\"    xs:type=\"string\"   other:aggregate=\"history.labelsRemoved\"                                                                  description=\"Labels removed from messages in this history record.\"     />" +
				"    " +
				"  </rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/history\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"    \t</rsb:script>");

			// Another new builder, so the Labels text is not appended onto the Filters text
			// already taken from the previous one.
			sb = new StringBuilder();
			// Labels is the only table script in the REST block besides SYS_DATA with a DELETE
			// branch. It also has GET and POST. Id, Type and the four message and thread counters
			// are marked readonly, which leaves Name and the two visibility columns as the
			// writable fields. Rows come from /json/labels.
			sb.Append("<rsb:script>" +
				"  <rsb:info title=\"Labels\"  desc=\"Query Labels in Gmail.\">" +
				"      <attr  name=\"Id\"                     xs:type=\"string\"   key=\"true\" other:filterable=\"true\" other:supportedoperators=\"=\"  readonly=\"true\" description=\"The immutable ID of the label.\"                                                          />" +
				"  <attr  name=\"Name\"                   xs:type=\"string\"                                                                                    description=\"The display name of the label.\"     />" +
				"  <attr  name=\"MessageListVisibility\"  xs:type=\"string\"                                                                                    description=\"The visibility of messages with this label in the message list in the Gmail web interface. Acceptable values: HIDE, SHOW.\"     />" +
				"  <attr  name=\"LabelListVisibility\"    xs:type=\"string\"                                                                                    description=\"The visibility of the label in the label list in the Gmail web interface. Acceptable values: LabelHide, LabelShow, LabelShowIfUnread.\"     />" +
				"  <attr  name=\"Type\"                   xs:type=\"string\"   readonly=\"true\"                                                                  description=\"The owner type for the label.\"     />" +
				"  <attr  name=\"MessagesTotal\"          xs:type=\"long\"     readonly=\"true\"                                                                  description=\"The total number of messages with the label.\t\"     />" +
				"  <attr  name=\"ThreadsTotal\"           xs:type=\"long\"     readonly=\"true\"                                                                  description=\"The total number of threads with the label.\"     />" +
				"  <attr  name=\"MessagesUnread\"         xs:type=\"long\"     readonly=\"true\"                                                                  description=\"The number of unread messages with the label.\"     />" +
				"  <attr  name=\"ThreadsUnread\"          xs:type=\"long\"     readonly=\"true\"                                                                  description=\"The number of unread threads with the label.\"     />" +
				"  " +
				"  </rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/labels\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"  \t\t<rsb:script method=\"POST\">" +
				"\t\t<rsb:call op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"\t<rsb:script method=\"DELETE\">" +
				"\t\t<rsb:call op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"  \t</rsb:script>");
			// The labels text is stored under LABELS.RSD before sb is rebound again.
			dictDSPMAP.Swap("LABELS.RSD", sb.ToString()) ;

			// A new builder for the MessagesInternal script, for the same reason as the earlier
			// ones.
			sb = new StringBuilder();
			// An internal (other:isinternal) message table. From, To, CC and BCC are tagged
			// isEmail and queryFilter. Subject and Date are also isPartialFilter. Date accepts >,
			// >=, <, <= and = and maps to internalDate. Labels and the LabelsFilter input both map
			// to labelIds. MessageFormat maps to format, and RawMessage to raw. Headers aggregates
			// payload.headers. Rows come from /json/messages through GET, and a POST branch also
			// exists.
			sb.Append("<rsb:script>" +
				"  <rsb:info title=\"MessagesInternal\"  desc=\"Query Messages in Gmail.\" other:isinternal=\"true\">" +
				"      <attr  name=\"Id\"               xs:type=\"string\"  key=\"true\"  other:filterable=\"true\"    other:supportedoperators=\"=\"                                                                                                                     description=\"The Id of the message.Automatically assigned when the mail is created.\"   />" +
				"  <attr  name=\"Subject\"          xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"                         other:queryFilter=\"true\"  other:isPartialFilter=\"true\"                                      description=\"The subject of the email.\"     />" +
				"  <attr  name=\"From\"             xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"   other:isEmail=\"true\"  other:queryFilter=\"true\"                                                                    description=\"The address where the email is from.\"     />" +
				"  <attr  name=\"To\"               xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"   other:isEmail=\"true\"  other:queryFilter=\"true\"                                                                    description=\"The address where the email is sent to.\"     />" +
				"  <attr  name=\"CC\"               xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"   other:isEmail=\"true\"  other:queryFilter=\"true\"                                                                    description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"  <attr  name=\"BCC\"              xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"   other:isEmail=\"true\"  other:queryFilter=\"true\"                                                                    description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"  <attr  name=\"Content\"          xs:type=\"string\"                                                                                                                                                                                          description=\"The content of the email.\"     />" +
				"  <attr  name=\"Date\"             xs:type=\"datetime\"            other:filterable=\"true\"    other:supportedoperators=\">,>=,<,<=,=\"               other:queryFilter=\"true\"  other:isPartialFilter=\"true\"  other:internalName=\"internalDate\"   description=\"The date when the email is sent.\" />" +
				"  <attr  name=\"Size\"             xs:type=\"long\"                                                                                                                                                                                            description=\"The size in bytes of the email.\" />" +
				"  <attr  name=\"Labels\"           xs:type=\"string\"                                                                                                                                                      other:internalName=\"labelIds\"       description=\"A comma separated value of labels that the email is part of.\" />" +
				"  <attr  name=\"AttachmentIds\"    xs:type=\"string\"                                                                                                                                                                                          description=\"A comma separated value of the ids of all attachments in the email.\" />" +
				"  <attr  name=\"AttachmentPath\"   xs:type=\"string\"                                                                                                                                                                                          description=\"The path of the attachment.\"  />" +
				"  <attr  name=\"Snippet\"          xs:type=\"string\"                                                                                                                                                                                          description=\"The snippet of the email.\" />" +
				"  <attr  name=\"ThreadId\"         xs:type=\"string\"              other:filterable=\"true\"    other:supportedoperators=\"=\"                                                                                                                     description=\"The thread id of the email.\"  />" +
				"  <attr  name=\"HistoryId\"        xs:type=\"string\"                                                                                                                                                                                          description=\"The history id of the email.\"  />" +
				"  <attr  name=\"Headers\"          xs:type=\"string\"                                                                                              other:aggregate=\"payload.headers\"                                                           description=\"A list of headers of the email.\"  />" +
				"  <attr  name=\"RawMessage\"       xs:type=\"string\"                                                                                                                                                      other:internalName=\"raw\"            description=\"The entire email message in an RFC 2822 formatted and base64url encoded string. Only returned when MessageFormat=raw.\" />" +
				"  <input name=\"IncludeSpamTrash\"                               other:filterable=\"true\"    other:supportedoperators=\"=\"                                                                                                                     description=\"Include messages from SPAM and TRASH in the results. (Default: false)\" />" +
				"   <input name=\"MessageFormat\"                                  other:filterable=\"true\"    other:supportedoperators=\"=\"                                                                                 other:internalName=\"format\"         description=\"The format to return the message in: minimal, full, raw, or metadata. (Default: full)\" />" +
				"   <input name=\"LabelsFilter\"                                   other:filterable=\"true\"    other:supportedoperators=\"=\"                                                                                 other:internalName=\"labelIds\"       description=\"Set this to a comma-separated list of labels that the email should be part of.\"     />" +
				"  " +
				"</rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/messages\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"  \t\t<rsb:script method=\"POST\">" +
				"\t\t<rsb:call op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"  \t</rsb:script>");
			// The message table's text is stored under MESSAGESINTERNAL.RSD. All later REST
			// entries are literals passed to Swap directly.
			dictDSPMAP.Swap("MESSAGESINTERNAL.RSD", sb.ToString()) ;

			// The REST connection test sets operationname testconnection and calls
			// gmailrestadoProviderOperationCaller with no out item and no push.
			dictDSPMAP.Swap("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_connect\" description=\"This is a system table that allows you to test a connection.\">" +
				"  </rsb:info>" +
				"      <rsb:set attr=\"operationname\"     value=\"testconnection\" />" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" />" +
				"    \t</rsb:script>");
			// Has the same four-branch GET, MERGE, POST and DELETE shape as the IMAP SYS_DATA,
			// with each branch setting action to its verb. Every branch calls
			// gmailrestadoProviderOperationCaller instead of gmailadoMailMessages.
			dictDSPMAP.Swap("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"    <rsb:info title=\"sys_data\" description=\"This is a system table which provides data from the specified Gmail mailbox. Normally you do not use this table directly. It is used when you access data from custom lists.\">" +
				"    <input name=\"*\"          desc=\"Input varies depending on the table.\" />" +
				"    <input name=\"Table\"      desc=\"The name of the table.\" required=\"true\" />" +
				"  </rsb:info>" +
				"<!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"     <rsb:set attr=\"action\" value=\"Get\" />" +
				"    <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"action\" value=\"Merge\" />" +
				"    <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"action\" value=\"Post\" />" +
				"    <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"action\" value=\"Delete\" />" +
				"    <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Same text as the IMAP SYS_INDEXES: it pushes the shared coreListIndexes operation,
			// not a REST call.
			dictDSPMAP.Swap("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">" +
				"    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />" +
				"    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />" +
				"    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />" +
				"    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />" +
				"    <attr name=\"TableName\"                    desc=\"The name of the table.\" />" +
				"    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>" +
				"    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />" +
				"    <attr name=\"Type\"                         desc=\"The type of the column.\" />" +
				"    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />" +
				"        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreListIndexes\" />" +
				"</rsb:script>");
			// Adds IsNullable and IsDBGenerated to the column metadata listed by the IMAP version.
			// Instead of a call with a pushed out item, it sets operationName listtablecolumns and
			// pushes gmailrestadoProviderOperationCaller directly.
			dictDSPMAP.Swap("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"    <rsb:info title=\"Sys_TableColumns\"  desc=\"This is a system table that lists the metadata of the table columns.\">" +
				"    <attr name=\"ColumnName\"           desc=\"The name of the column.\" />" +
				"    <attr name=\"IsKey\"                desc=\"Whether or not the column is a key.\"                                xs:type=\"boolean\" />" +
				"    <attr name=\"SystemDataType\"       desc=\"The data type of the column.\" />" +
				"    <attr name=\"IsReadOnly\"           desc=\"Whether or not the column is read-only.\"                            xs:type=\"boolean\" />" +
				"    <attr name=\"IsNullable\"           desc=\"Whether or not the column is nullable.\"                             xs:type=\"boolean\" />" +
				"    <attr name=\"IsDBGenerated\"        desc=\"Whether or not the column will have a default value in Salesforce.\" xs:type=\"string\" />" +
				"    <attr name=\"Description\"          desc=\"The description of the column.\" />" +
				"    <input name=\"TableName\"           desc=\"The name of the table to describe.\" />" +
				"  </rsb:info>" +
				"  " +
				"  <rsb:set attr=\"operationName\" value=\"listtablecolumns\"/>" +
				"  <rsb:push op=\"gmailrestadoProviderOperationCaller\" />" +
				"" +
				"  </rsb:script>");
			// Sets operationName listtables and pushes the REST operation caller directly. It
			// declares the same six columns as the IMAP table list, with descriptions added.
			dictDSPMAP.Swap("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Sys_Tables\"    desc=\"This is a system table that provides a list of tables.\">" +
				"    <attr name=\"Id\"               desc=\"The id of the column.\" />" +
				"    <attr name=\"SchemaName\"       desc=\"The name of the Schema.\" />" +
				"    <attr name=\"CatalogName\"      desc=\"The name of the Catalogue.\" />" +
				"    <attr name=\"Type\"             desc=\"type of columns\"  />" +
				"    <attr name=\"TableName\"        desc=\"The name of the table.\" />" +
				"    <attr name=\"TableType#\"        desc=\"The type of the table.\" />" +
				"  </rsb:info>" +
				"  " +
				"  <rsb:set attr=\"operationName\" value=\"listtables\"/>" +
				"  <rsb:push op=\"gmailrestadoProviderOperationCaller\" />" +
				"" +
				"  </rsb:script>");
			// The threads table keys rows by Id, filterable with = only. The LabelsFilter input
			// maps to labelIds, and IncludeSpamTrash is also filterable with =. Rows come from
			// /json/threads, and only GET is defined.
			dictDSPMAP.Swap("THREADS.RSD", "<rsb:script>" +
				"  <rsb:info title=\"Threads\"  desc=\"Query Threads in Gmail.\">" +
				"  <attr  name=\"Id\"                 xs:type=\"string\"  key=\"true\"  other:filterable=\"true\"   other:supportedoperators=\"=\"                                    description=\"The Id of the thread.\"                                                               />" +
				"  <attr  name=\"HistoryID\"          xs:type=\"string\"                                                                                                        description=\"The Id of the last history record that modified this thread.\"                        />" +
				"  <attr  name=\"Snippet\"            xs:type=\"string\"                                                                                                        description=\"A short part of the message text.\"                                                   />" +
				"  <input name=\"LabelsFilter\"                                     other:filterable=\"true\"   other:supportedoperators=\"=\"   other:internalName=\"labelIds\"    description=\"Set this to a comma-separated list of labels that the thread should be part of.\"     />" +
				"  <input name=\"IncludeSpamTrash\"                                 other:filterable=\"true\"   other:supportedoperators=\"=\"                                    description=\"Include threads from SPAM and TRASH in the results. (Default: false)\"                />" +
				" " +
				"  </rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json/threads\" />" +
				"  <api:set attr=\"other:repeatelementxpathsingle\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"    \t</rsb:script>");
			// The users table declares no key column. It sets only repeatelementxpath, to /json,
			// with no repeatelementxpathsingle, unlike the other REST tables here, so the whole
			// JSON root is treated as the repeated element. Only GET is defined.
			dictDSPMAP.Swap("USERS.RSD", "<rsb:script>" +
				"  <rsb:info title=\"Users\"  desc=\"Query Users in Gmail.\">" +
				"      <attr  name=\"EmailAddress\"           xs:type=\"string\"    description=\"Automatically assigned when the ticket is created.\"                                                          />" +
				"  <attr  name=\"MessagesTotal\"        xs:type=\"string\"      description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"  <attr  name=\"ThreadsTotal\"         xs:type=\"string\"    description=\"The name of the user.\"                                                                                       />" +
				"  <attr  name=\"HistoryId\"         xs:type=\"string\"      description=\"The role of the user. Possible values are end-user, agent, or admin.\"                                        />" +
				"    " +
				" " +
				"</rsb:info>" +
				"  <api:set attr=\"other:repeatelementxpath\" value=\"/json\" />" +
				"  <rsb:script method=\"GET\">" +
				"\t\t<rsb:call  op=\"gmailrestadoProviderOperationCaller\">" +
				"\t\t\t<rsb:push/>" +
				"\t\t</rsb:call>" +
				"\t</rsb:script>" +
				"    \t</rsb:script>");
			// Sets operationname downloadattachment and calls the REST operation caller, pushing
			// each toout item. MessageId is required. FileStream is marked streamoutput and,
			// according to its description, needs AttachmentId as well. Per-attachment outputs
			// include Data in Base64, Size and Filename.
			dictDSPMAP.Swap("DOWNLOADATTACHMENTS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"DownloadAttachments\" description=\"Downloads all the attachments of a single message.\">" +
				"    <input name=\"MessageId\"               desc=\"The ID of the email.\"  required=\"true\"/>" +
				"    <input name=\"DownloadLocation\"        desc=\"The location where the attachments will be saved.\"/>" +
				"    <input   name=\"FileStream\"            desc=\"An instance of an output stream where file data is written to. Only used if DownloadTo is not set.\"                                                streamoutput=\"true\"   />" +
				"    <input name=\"AttachmentId\"            desc='The X-Attachment-Id of the message part header. Needs to be specified when using FileStream'/>" +
				"    <output name=\"Success\"         desc='Shows if the download was successful.'/>" +
				"    <output name=\"MessageId\"       desc='The ID of the email.'/>" +
				"    <output name=\"AttachmentId\"    desc='The X-Attachment-Id of the message part header.'/>" +
				"    <output name=\"Size\"            desc='The size of the attachment.'/>" +
				"    <output name=\"Data\"            desc='The Base64 encoded content of the attachment.'/>" +
				"    <output name=\"Filename\"        desc='The name of the attachment file.'/>" +
				"  </rsb:info>" +
				"    <rsb:set attr=\"operationname\" value=\"downloadattachment\" />" +
				"" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Sets grant_type CODE together with both operationname getoauthaccesstoken and
			// operation googleauthGetOAuthAccessToken, then calls the REST caller. Its default
			// Scope is a space-separated list of several Gmail scopes, where the IMAP version
			// defaults to one mail scope.
			dictDSPMAP.Swap("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
				"    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, capitalization, and trailing forward slash ('/').\" />" +
				"    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://mail.google.com/ https://www.googleapis.com/auth/gmail.modify https://www.googleapis.com/auth/gmail.compose https://www.googleapis.com/auth/gmail.readonly https://www.googleapis.com/auth/gmail.labels https://www.googleapis.com/auth/gmail.addons.current.message.metadata https://www.googleapis.com/auth/gmail.addons.current.message.readonly https://www.googleapis.com/auth/gmail.addons.current.message.action https://www.googleapis.com/auth/gmail.insert\" required=\"true\"/>" +
				"    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permission for the app to connect has been granted.  WEB AuthMode only.\" />" +
				"    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"  </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"operationname\" value=\"getoauthaccesstoken\" />" +
				"  <rsb:set attr=\"operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Sets response_type CODE, operationname getoauthauthorizationurl and operation
			// googleauthGetOAuthAuthorizationURL before calling the REST caller. It returns a
			// single URL output, and its Scope default matches the REST access-token script.
			dictDSPMAP.Swap("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL used for authentication with various Google services.\">" +
				"    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://mail.google.com/ https://www.googleapis.com/auth/gmail.modify https://www.googleapis.com/auth/gmail.compose https://www.googleapis.com/auth/gmail.readonly https://www.googleapis.com/auth/gmail.labels https://www.googleapis.com/auth/gmail.addons.current.message.metadata https://www.googleapis.com/auth/gmail.addons.current.message.readonly https://www.googleapis.com/auth/gmail.addons.current.message.action https://www.googleapis.com/auth/gmail.insert\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />" +
				"    <input name=\"Prompt\"         desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
				"    <output name=\"URL\"           desc='The URL to complete user authentication.'/>" +
				"  </rsb:info>" +
				"  <rsb:set attr=\"response_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"operationname\"     value=\"getoauthauthorizationurl\" />" +
				"  <rsb:set attr=\"operation\"     value=\"googleauthGetOAuthAuthorizationURL\" />" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"</rsb:script>");
			// Shares operation googleauthGetOAuthAccessToken with GETOAUTHACCESSTOKEN. It is told
			// apart by grant_type REFRESH and operationname refreshoauthaccesstoken, and
			// OAuthRefreshToken is its only required input.
			dictDSPMAP.Swap("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"    <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
				"    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required='true' />" +
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\" desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"  </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"REFRESH\" />" +
				"  <rsb:set attr=\"operationname\" value=\"refreshoauthaccesstoken\" />" +
				"  <rsb:set attr=\"operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// This call names the out item "toout", like the other procedures that push it.
			dictDSPMAP.Swap("SENDMAILMESSAGE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"\t<rsb:info title=\"SendMailMessage\" description=\"Sends the message specified to the specified recipient.\">" +
				"\t\t  " +
				"\t   <input  name=\"Subject\"           description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"To\"                description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"From\"              description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"CC\"                description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"BCC\"               description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"Content\"           description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     />" +
				"       <input  name=\"AttachmentPath\"    description=\"The primary email address of the user. Writeable on create only. On update, a secondary email is added.\"     /> " +
				"\t\t\t   <output name=\"Id\" desc=\"The Id for the message as returned by the server.\"/> " +
				"\t</rsb:info>" +
				"\t<rsb:set attr=\"operationname\"     value=\"sendmailmessage\" />" +
				"    <rsb:set attr=\"constraintType\"    value=\"insert\" />" +
				"  <rsb:call op=\"gmailrestadoProviderOperationCaller\" out=\"toout\">" +
				"    <rsb:push item=\"toout\"/>" +
				"  </rsb:call>" +
				"  </rsb:script>");
			// As in the other two tables, the four SYS_ license, cache and extension scripts are
			// repeated here with the same text, so the REST catalog can answer them.
			dictDSPMAP.Swap("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			dictDSPMAP.Swap("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
				"    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreClearMetadataCache\"/>" +
				"</rsb:script>");
			dictDSPMAP.Swap("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
				"    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
				"    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
				"    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreInstallLicense\"/>" +
				"</rsb:script>");
			// The extension column script is the last REST entry. New REST scripts have to be
			// added before the RSD.Swap call that follows.
			dictDSPMAP.Swap("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" +
				"    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" +
				"  </rsb:info>" +
				"</rsb:script>");
			// The REST table goes into RSD after its last script, which completes the three
			// provider keys GMAIL, IMAP and REST that ForProvider can match.
			RSD.Swap("REST", dictDSPMAP);
		}

		#region " Member Functions "

		/// <summary>
		/// This is the constructor for this instance of Built-In Views and is used
		/// for all getter methods.
		/// </summary>
		private ScriptCatalog()
		{
			
		}

		/// <summary>
		/// This function retrieves the schema for the given view in this instance.  
		/// </summary>
		public string GetScript(string view)
		{
			// Stays null unless a matching script is found, so null is the single signal for both
			// a bad name and an unknown name.
			string ret = null;

			// A null or empty name skips the lookup entirely. This also avoids calling
			// ToUpperInvariant on null, which would throw a NullReferenceException.
			if (!string.IsNullOrEmpty(view))
			{
				// Stored keys are written upper-case, extension included. For example,
				// sys_tables.rsd becomes SYS_TABLES.RSD and matches, while sys_tables without its
				// extension matches nothing. Invariant upper-casing makes the result the same
				// under any current culture.
				string viewU = view.ToUpperInvariant();
                  
				// The key is checked first, so a name that is missing leaves ret null without
				// GetItem being called for it.
				if (PROVIDERSP.ContainsKey(viewU))
				{
					// Takes the script text for the name from this instance's provider table.
					ret = PROVIDERSP.GetItem(viewU);
				}
			}

			// Returns the script XML, or null when the name is empty, null or not in this
			// provider's table.
			return ret;
		}

        /// <summary>
        /// This function checks if the given built-in utility table exists.
        /// </summary>
        public bool ContainsScript(string view) {
            // Delegates to GetScript, so it follows the same case-folding and null or empty
            // handling. For example, ContainsScript(null) is false, and
            // ContainsScript("addmailbox.rsb") is true on an IMAP catalog. Every stored value is a
            // non-null literal or builder result, so a null result here can only come from a
            // missing name.
            bool ret = this.GetScript(view) != null;
            return ret;
        }

		/// <summary>
		/// This function retrieves the names of the views in this instance.  
		/// </summary>
		public string[] GetScriptNames()
		{
			// Walks the table's keys through the table's own key enumerator, which is advanced
			// with MoveNext and read with GetCurrent.
			var enumerator = PROVIDERSP.GetKeyList();
			// The array is sized from the table's count before walking the keys, and each key
			// fills the next slot in turn.
			string[] ret = new string[PROVIDERSP.GetCount()];

			// The index only advances inside the body, once per key, and the loop ends when
			// MoveNext returns false. For the REST catalog the names come back as stored,
			// upper-case and with their extensions, such as ATTACHMENTS.RSD or
			// SENDMAILMESSAGE.RSB, in the enumerator's order.
			for (int i = 0;enumerator.MoveNext();){
				// Each key is cast to string, the table's key type.
				ret[i++] = (string)enumerator.GetCurrent();
      }   

      // For a catalog built from an unknown provider, this reflects the table that never had
      // entries added.
      return ret;
		}
		
		/// <summary>
		/// This function retrieves the collection of any built-in views associated with the
		/// Gmail provider.
		/// </summary>
		public static ScriptCatalog ForGmail()
		{
			// Passes "Gmail", which upper-cases to the GMAIL key. That table holds only the four
			// SYS_ license, cache-clearing and extension-column scripts added before the IMAP
			// block. The IMAP and REST scripts are reached through ForProvider("IMAP") or
			// ForProvider("REST").
			return ForProvider("Gmail");
		}

		/// <summary>
		/// This function retrieves the collection of any built-in views associated with the
		/// given provider.
		/// </summary>
		public static ScriptCatalog ForProvider(string provider)
		{
			// Upper-cases with the current culture so that, for example, imap, Imap and IMAP all
			// select the IMAP table. A null provider throws a NullReferenceException here, before
			// any lookup.
			string providerU = provider.ToUpper();

			// Every call builds a new instance. Catalogs are not cached, and each starts with its
			// own empty table until a match replaces it.
			ScriptCatalog ret = new ScriptCatalog();

			// A provider with no key in RSD, for example SMTP, skips the assignment. The catalog
			// then keeps its empty table, and GetScript returns null for every name.
			if (RSD.ContainsKey(providerU)) 
			{
				// The catalog's lookups now read this provider's table, the one the static
				// constructor filled.
				ret.PROVIDERSP = RSD.GetItem(providerU);
			}

			// Never returns null, even for an unknown provider, so callers have to use GetScript
			// or GetScriptNames results to tell whether the provider had any scripts.
			return ret;
		}
		#endregion
	}
}
