/*
 * Provides three independent helpers for a messaging data provider, and none of them calls
 * another. ScriptCatalog keeps a static, provider-keyed table of script texts and hands out
 * per-provider views that look scripts up by name. DpapiProtector turns a string into Base64 text
 * sealed with the Windows data protection API, and turns that text back into the string.
 * SchemaTable is a DataTable whose columns follow the layout of a data reader's schema table: the
 * standard System.Data names plus some extra ones. Each column has a type and, for the flag and
 * size columns, a default value.
 */
using System.Collections.Generic;
using System;

using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;



using System.Web;

namespace App.Messaging {
	/// <summary>
	/// Read-only registry of script texts grouped by provider. An instance is only a view over one
	/// provider's name-to-script dictionary. Instances come from ForProvider or ForGoogleSheets,
	/// because the constructor is private.
	/// </summary>
	class ScriptCatalog {
		/// <summary>
		/// Outer key is the upper-cased provider name, and the inner key is the upper-cased script
		/// name with its extension. It is filled once by the static constructor and only read
		/// afterwards.
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> providerScripts;
		/// <summary>
		/// Starts as an empty dictionary owned by this instance. ForProvider replaces it with the
		/// shared provider dictionary when the provider is known, so an unknown provider still
		/// leaves a usable, empty catalog.
		/// </summary>
		private Dictionary<string, string> scripts = new Dictionary<string, string>();
		/// <summary>
		/// Empty on purpose: the only field set after construction is scripts, and ForProvider does
		/// that.
		/// </summary>
		private ScriptCatalog(){
		}
		/// <summary>
		/// Every key here is upper-case, and both lookups (ForProvider and GetScript) upper-case
		/// their argument. A new key added in mixed case could never be found. Script
		/// names keep their extension, so ".RSD" table scripts and ".RSB" procedure scripts can
		/// share a base name without colliding.
		/// </summary>
		static ScriptCatalog(){
			// Runs once, before the first static member access or the first instance. By the time
			// ForProvider reads providerScripts, every entry below is already in place.
			providerScripts = new Dictionary<string, Dictionary<string,string>>();
			Dictionary<string, string> sheetsScripts = new Dictionary<string, string>();
			// The inner dictionary is registered before it is filled. This works because the outer
			// dictionary holds a reference to it, so the Add calls that follow are visible through
			// providerScripts.
			providerScripts.Add("GoogleSheets".ToUpper(), sheetsScripts);
			// Dictionary.Add throws ArgumentException on a repeated key. A duplicate script name
			// here would make the static constructor fail, and every later use of ScriptCatalog
			// would then throw TypeInitializationException.
			sheetsScripts.Add("SPREADSHEETS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Spreadsheets\" description=\"Returns a list of a user's spreadsheets and their relevant information.\">    <!-- Column definitions -->    <attr name=\"Id\"          xs:type=\"string\" readonly=\"true\" key=\"true\"      desc=\"The assigned Id of the spreadsheet.\" />    <attr name=\"Name\"        xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"The name of this spreadsheet.\"/>    <attr name=\"FeedLink\"    xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"The feed link of the spreadsheet.\"/>    <attr name=\"AuthorName\"  xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"The name of the author of this spreadsheet.\"/>    <attr name=\"AuthorEmail\" xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"The email of the author of this spreadsheet.\"/>    <attr name=\"Updated\"     xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"The last updated date and time of this spreadsheet.\"/>    <attr name=\"Weblink\"     xs:type=\"string\" readonly=\"true\" required=\"true\" desc=\"Link to the spreadsheet.\"/>    </rsb:info>    <!-- Operation definitions -->  <rsb:script method=\"GET\">    <rsb:set attr=\"operation\" value=\"googleSheetListSpreadsheets\" />    <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>    </rsb:call>  </rsb:script>  </rsb:script>");
			sheetsScripts.Add("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </rsb:info>    <rsb:set attr=\"Operation\" value=\"googleSheetListSpreadsheets\" />  <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\"/>    \t</rsb:script>");
			sheetsScripts.Add("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Google spreadsheet. Normally you do not use this table directly. It is used when you access data from custom lists.\">    <input name=\"*\"          desc=\"Input varies depending on the table.\" />    <input name=\"Table\"      desc=\"The name of the table.\" required=\"true\" />  </rsb:info><!-- Operation definitions -->  <rsb:script method=\"GET\">     <rsb:set attr=\"action\" value=\"Get\" />    <rsb:call op=\"googlesheetsadoSysData\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:set attr=\"action\" value=\"Merge\" />    <rsb:call op=\"googlesheetsadoSysData\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:set attr=\"action\" value=\"Post\" />    <rsb:call op=\"googlesheetsadoSysData\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:set attr=\"action\" value=\"Delete\" />    <rsb:call op=\"googlesheetsadoSysData\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>    </rsb:call>  </rsb:script></rsb:script>");
			sheetsScripts.Add("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\">    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:call op=\"googlesheetsadoSysTableColumns\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\"/>  </rsb:call></rsb:script>");
			sheetsScripts.Add("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"Lists the name of all worksheets contained within all spreadsheets.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>  <rsb:call op=\"googlesheetsadoSysTables\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\"/>  </rsb:call></rsb:script>");
			sheetsScripts.Add("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"TODO\">    <input name=\"TableName\" desc=\"The name of the table to filter.\" />  </rsb:info></rsb:script>");
			// The ".RSB" entries follow the same shape as the table scripts. Each declares its
			// inputs and outputs in an info block, sets an Operation attribute, and calls an op
			// whose output is pushed as the result.
			sheetsScripts.Add("ADDWORKSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Add Worksheet\" description=\"Add a worksheet to an existing Google spreadsheet.\">\t    <input  name=\"Worksheet\"  desc=\"The name for the newly created worksheet.\" required=\"true\"/>    <input  name=\"NumColumns\" desc=\"Indicates the number of columns to be created in the worksheet.\" default=\"10\"/>    <input  name=\"NumRows\"    desc=\"Indicates the number of rows to be created in the worksheet.\"    default=\"10\"/>        <output name=\"Success\" desc=\"This value shows whether the operation was successful or not.\" /> \t  </rsb:info>   \t<rsb:set attr=\"Operation\" value=\"googleSheetAddWorksheet\" />    <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>   \t</rsb:call>\t</rsb:script>");
			sheetsScripts.Add("AUTHENTICATE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title=\"Authenticate\" description=\"Authenticate to the Google Spreadsheets service.\">\t\t<input name=\"User\" description=\"The username used to authenticate with Google.\" required=true /> \t\t<input name=\"Password\" description=\"The password used to authenticate with Google.\" required=true /> \t\t<input name=\"Service\" description=\"The service identifier to authenticate with (e.g., Blogger, Calendar, Docs, or Spreadsheets).\" required=true /> \t\t\t\t<output name=\"AuthToken\" desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\"/> \t</rsb:info>\t<rsb:set attr=\"Operation\" value=\"googleAuth\" />  <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\" />  </rsb:call></rsb:script>");
			sheetsScripts.Add("CREATESPREADSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Create Spreadsheet\" description=\"Allows you to create a new spreadsheet in you Google Documents. The Spreadsheets API must be enabled in the APIs console.\">\t    <input name=\"Name\"       desc=\"Name assigned to the new document on Google.\" required=\"true\" />    <input name=\"FolderName\" desc=\"Name of the folder where the document is to be located.\" />    <output name=\"Success\"   desc=\"Indication that the operation was successfully completed.\"  />    <output name=\"Id\"        desc=\"The Id assigned to the document.\" />    <output name=\"Title\"     desc=\"The title for the document.\" />    <output name=\"Kind\"      desc=\"The type of document (document, spreadsheet, presentation, or pdf).\" />    <output name=\"Label\"     desc=\"Label associated with the document (e.g., starred).\" />    <output name=\"ACLLink\"   desc=\"Link to the document&apos;s ACL feed.\" />    <output name=\"PDFLink\"   desc=\"Link to the PDF version of the file.\" />    <output name=\"WebLink\"   desc=\"The URL that represents a Web link to this document.\" />\t  </rsb:info>\t  <rsb:set attr=\"type\" value=\"Spreadsheet\" />  <rsb:set attr=\"Operation\" value=\"googleDocsCreate\" />  <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\"/>  </rsb:call>\t</rsb:script>");
			sheetsScripts.Add("DELETEWORKSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"DeleteWorksheet\" description=\"Deletes a worksheet in an existing Google spreadsheet.\">\t    <input  name=\"Worksheet\"  desc=\"The name for the newly created worksheet.\" required=\"true\"/>        <output name=\"Success\" desc=\"This value shows whether the operation was successful or not.\" /> \t  </rsb:info>   \t<rsb:set attr=\"Operation\" value=\"googleSheetDeleteWorksheet\" />    <rsb:set attr=\"SheetName\" value=\"[_input.Worksheet | def('')]\" />    <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">      <rsb:push item=\"toout\"/>   \t</rsb:call>\t</rsb:script>");
			// Inside this script, format takes the caller's DocumentType when one is given and
			// falls back to PDF otherwise.
			sheetsScripts.Add("DOWNLOADDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title=\"Download Document\" description=\"Google Docs: Download a document in a specific format.\">\t\t\t<input name=\"ID\" description=\"The Id  of the document to be downloaded. This value is returned from the Docs table or the UploadDocuments stored procedure.  Providing this instead of 'Name' saves on traffic to the Google server.\" /> \t\t<input name=\"Title\" description=\"The name of the document. Required if Id is not specified.\" /> \t\t<input name=\"DocumentType\" description=\"The type of the downloaded file.  Values include: CSV, DOC, HTML, ODS, ODT, PDF, PPT, RTF, PNG, SWF, TSV, TXT, XLS, and ZIP.  Defaults to PDF.\" default=\"PDF\" /> \t\t<input name=\"PDFLink\" description=\"Specify this value only if downloading a PDF document.\" /> \t\t<input name=\"LocalFile\" description=\"The path where the downloaded file will be stored.\" /> \t\t<input name=\"Sheet\" description=\"The # of the sheet to be downloaded. This is required when exporting a spreadsheet in either CSV or TSV format. This is a 0-based index.\" default=\"0\" /> \t\t\t\t<output name=\"Format\" desc=\"The format of the downloaded file.\"/> \t\t<output name=\"LocalFile\" desc=\"The path where the downloaded file is stored.\"/> \t\t<output name=\"Size\" desc=\"The size of the downloaded document.\" xs:type=long/> \t\t<output name=\"Success\" desc=\"Indication that the operation was successfully completed.\"/> \t\t</rsb:info>    <rsb:check attr='_input.DocumentType'>    <rsb:set attr='format' value='[_input.DocumentType]' />    <rsb:else>      <rsb:set attr='format' value='PDF' />    </rsb:else>  </rsb:check>\t\t<rsb:set attr=\"Operation\" value=\"googleDocsExport\" />  <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\"/>\t</rsb:call>\t</rsb:script>");
			sheetsScripts.Add("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Get OAuth Access Token\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=true/>    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permissions have been granted for the app to connect.  WEB AuthMode only.\" />    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://spreadsheets.google.com/feeds https://docs.google.com/feeds\" required=true/>    <input name=\"CallbackURL\"    desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the HTTP or HTTPS schemes, capitalization, and trailing '/').\" />    <input name=\"ApprovalPrompt\" desc=\"Indicates if the user should be re-prompted for consent. The default is AUTO, so a given user should only see the consent page for a given set of scopes the first time through the sequence. If the value is FORCE, then the user sees a consent page even if they have previously given consent to your application for a given set of scopes.\" values=\"AUTO,FORCE\" default=\"AUTO\" required=true/>    <input name=\"AccessType\"     desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"ONLINE\" required=true />    <input name=\"State\"          desc=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>      </rsb:info>  <rsb:set attr=\"grant_type\" value=\"CODE\" />  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />  <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\" />  </rsb:call>\t</rsb:script>");
			sheetsScripts.Add("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Get OAuth Authorization URL\" description=\"Obtains the OAuth authorization URL for authentication with various Google services.\">      <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://docs.google.com/feeds/ https://spreadsheets.google.com/feeds\" required=true/>    <input name=\"CallbackURL\"    desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the HTTP or HTTPS schemes, capitalization, and trailing '/').\" />    <input name=\"ApprovalPrompt\" desc=\"Indicates if the user should be re-prompted for consent. The default is AUTO, so a given user should only see the consent page for a given set of scopes the first time through the sequence. If the value is FORCE, then the user sees a consent page even if they have previously given consent to your application for a given set of scopes.\" values=\"AUTO,FORCE\" default=\"AUTO\" required=true/>    <input name=\"AccessType\"     desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"ONLINE\" required=true />    <input name=\"State\"          desc=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" />    <output name=\"URL\"           desc='The URL to complete user authentication.'/>      </rsb:info>  <rsb:set attr=\"response_type\" value=\"CODE\" />  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAuthorizationURL\" />  <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\" />  </rsb:call>\t</rsb:script>");
			// Refreshing reuses the same Operation value as the access-token script; only
			// grant_type differs (REFRESH instead of CODE).
			sheetsScripts.Add("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Refresh OAuth Access Token\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required=true />    <output name=\"OAuthAuthToken\"    desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>  </rsb:info>  <rsb:set attr=\"grant_type\" value=\"REFRESH\" />  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />  <rsb:call op=\"googlesheetsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\" />  </rsb:call>\t</rsb:script>");
			sheetsScripts.Add("RENAMEWORKSHEET.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Rename Worksheet\" description=\"Rename a worksheet in an existing Google spreadsheet.\">\t    <input  name=\"OldName\"    desc=\"The old name of the worksheet.\" required=\"true\"/>    <input  name=\"NewName\"    desc=\"The new name for the worksheet.\" required=\"true\"/>        <output name=\"Success\" desc=\"Whether the operation was successful or not.\" /> \t  </rsb:info>   \t<rsb:set attr=\"Operation\" value=\"googleSheetRenameWorksheet\" />    <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl,rss\">      <rsb:push item=\"toout\"/>   \t</rsb:call>\t</rsb:script>");
			sheetsScripts.Add("UPLOADDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title=\"Upload Document\" description=\"Google Docs: Uploads a document to Google Docs.\">\t\t\t<input name=\"Data\"         desc=\"The data to upload, overrides the LocalFile parameter.\" /> \t\t<input name=\"LocalFile\"    desc=\"Path to the local file to upload.\" /> \t\t<input name=\"Title\"        desc=\"Title of the new document on Google. If not specified, the name of the local file will be used.\" /> \t\t<input name=\"DocumentType\" desc=\"Type of document (CSV, DOC, DOCX, HTM, HTML, ODS, ODT, PDF, PPS, PPT, RTF, SXW, TAB, TSV, TXT, XLS, or XLSX). If not specified, the file extension is used.\" />     <input name=\"FolderId\"     desc=\"The Id of the folder to  upload the document to.\" />     <input name=\"FolderName\"   desc=\"The name of the folder to upload the document to.\" /> \t\t\t\t<output name=\"ID\"            desc=\"The identifier of the entry.\"/> \t\t<output name=\"Title\"         desc=\"The title of the entry.\"/> \t\t<output name=\"ACLlink\"       desc=\"Link to the document's ACL feed.\"/> \t\t<output name=\"DocumentType\"  desc=\"The type of document (document, spreadsheet, presentation, pdf).\"/> \t\t<output name=\"PDFlink\"       desc=\"Link to the PDF version of the file.\"/> \t\t<output name=\"Success\"       desc=\"Indication that the operation was successfully completed.\"/>\t\t<output name=\"Weblink\"       desc=\"The URL that represents a Web link to this document.\"/> \t\t<output name=\"SpreadsheetID\" desc=\"The spreadsheet identifier. This is the same as the Id in the Spreadsheets view and is used in all Spreadsheet stored procedures.\"/> \t\t\t</rsb:info>\t\t<rsb:set attr=\"Operation\" value=\"googleDocsUpload\" />  <rsb:call op=\"googlesheetsadoGoogleSheetsAdoCore\" out=\"toout\" ignoreprefix=\"ggl\">    <rsb:push item=\"toout\"/>\t</rsb:call>\t</rsb:script>");
		}
		/// <summary>
		/// Returns the stored script text for a name, or null when the name is null, empty or
		/// unknown. It never throws for a missing entry.
		/// </summary>
		public string GetScript(string name) {
			string script = null;
			if (!string.IsNullOrEmpty(name)) {
				// Upper-casing makes the lookup case-insensitive against the upper-case keys. For
				// example, "sys_tables.rsd" becomes "SYS_TABLES.RSD" and is found, while
				// "sys_tables" without the extension is not.
				string key = name.ToUpperInvariant();
				// The ContainsKey check comes before the indexer because the indexer would throw
				// KeyNotFoundException on a miss; this way a miss leaves script as null.
				if (scripts.ContainsKey(key)) {
					script = scripts[key];
				}
			}
			return script;
		}
		/// <summary>
		/// True exactly when GetScript finds an entry, so it inherits the same upper-casing and the
		/// same null and empty handling.
		/// </summary>
		public bool HasScript(string name) {
			return GetScript(name) != null;
		}
		/// <summary>
		/// Copies the keys into a new array. Callers can keep or change the result without touching
		/// the catalog.
		/// </summary>
		public string[] GetScriptNames() {
			// The array is sized from Count before enumeration. Every key is written once, so an
			// unchanged dictionary fills the array exactly; a provider with no scripts yields an
			// empty array.
			IEnumerator<string> keys = scripts.Keys.GetEnumerator();
			string[] names = new string[scripts.Count];
			int index = 0;
			while (keys.MoveNext()) {
				// Names come back in their stored upper-case form with extension and in dictionary
				// enumeration order, not sorted.
				names[index++] = keys.Current;
			}
			return names;
		}
		/// <summary>
		/// Shortcut for the one provider registered by the static constructor.
		/// </summary>
		public static ScriptCatalog ForGoogleSheets() {
			return ForProvider("GoogleSheets");
		}
		/// <summary>
		/// Builds a fresh catalog on every call. The name-to-script dictionary behind it is shared,
		/// not copied.
		/// </summary>
		public static ScriptCatalog ForProvider(string provider) {
			// A null provider throws NullReferenceException here, before any lookup.
			string key = provider.ToUpper();
			ScriptCatalog catalog = new ScriptCatalog();
			if (providerScripts.ContainsKey(key)) {
				// Every catalog for the same provider points at the same static dictionary, so
				// they all see identical entries.
				catalog.scripts = providerScripts[key];
			}
			// For a provider that is not registered, the catalog keeps its own empty dictionary.
			// GetScript then returns null and GetScriptNames returns an empty array.
			return catalog;
		}
	}
	/// <summary>
	/// Static wrappers around ProtectedData. Protect and Unprotect are inverses only when both get
	/// the same entropy string and the same localMachine flag.
	/// </summary>
	class DpapiProtector {
		/// <summary>
		/// Flow is UTF-8 bytes of value, then DPAPI protection with UTF-8 bytes of entropy as extra
		/// input, then Base64 text of the protected bytes.
		/// </summary>
		public static string Protect(string value, string entropy, bool localMachine) {
			try {
				// A null value or entropy makes GetBytes throw ArgumentNullException. The catch
				// below reports it like any other failure.
				byte[] data = System.Text.Encoding.UTF8.GetBytes(value);
				byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
				// With LocalMachine scope, any account on the same machine can unprotect the
				// result; with CurrentUser scope, only the same user account can. The flag passed
				// to Unprotect must match this one.
				byte[] protectedData = System.Security.Cryptography.ProtectedData.Protect(data, entropyBytes, localMachine ? (System.Security.Cryptography.DataProtectionScope.LocalMachine) : (System.Security.Cryptography.DataProtectionScope.CurrentUser));
				// Base64 keeps the binary blob as plain text. An n-byte blob becomes 4 × ceil(n /
				// 3) characters, so for example 230 bytes become 308 characters.
				return System.Convert.ToBase64String(protectedData);
			} catch (System.Exception ex) {
				throw new System.Exception("Unable to encrypt value: " + ex.Message);
			}
		}
		/// <summary>
		/// Reverses Protect: Base64 decoding, then DPAPI unprotection with the same entropy, then
		/// UTF-8 decoding back to the original string.
		/// </summary>
		public static string Unprotect(string value, string entropy, bool localMachine) {
			try {
				// Text that is not valid Base64 throws FormatException, and a null value throws
				// ArgumentNullException. Both end up in the catch below.
				byte[] data = System.Convert.FromBase64String(value);
				// The entropy must be the same string given to Protect, since its UTF-8 bytes must
				// match exactly or unprotection fails.
				byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
				// A wrong scope, a different user or machine, or altered data makes Unprotect
				// throw CryptographicException, which is wrapped like other failures.
				byte[] plainData = System.Security.Cryptography.ProtectedData.Unprotect(data, entropyBytes, localMachine ? (System.Security.Cryptography.DataProtectionScope.LocalMachine) : (System.Security.Cryptography.DataProtectionScope.CurrentUser));
				return System.Text.Encoding.UTF8.GetString(plainData);
			} catch (System.Exception ex) {
				throw new System.Exception("Unable to encrypt value: " + ex.Message);
			}
		}
	}
	/// <summary>
	/// DataTable describing result columns, one row per column, in the shape used by data reader
	/// schema tables. Column names come from the static fields below.
	/// </summary>
	sealed class SchemaTable : System.Data.DataTable {
		/// <summary>
		/// The columns exist as soon as the table is constructed, so rows can be added right away.
		/// </summary>
		internal SchemaTable() {
			BuildColumns();
		}
		/// <summary>
		/// Adds every column, then sets the key and the defaults. The lookups by name at the end
		/// depend on the Add calls having run first. A second call would hit names already in the
		/// collection, and DataColumnCollection.Add throws DuplicateNameException for those.
		/// </summary>
		internal void BuildColumns() {
			// The order of these Add calls fixes each column's index: ColumnName is at 0,
			// ColumnOrdinal at 1, TableName at 2, and so on to COLUMN_NAME at 24.
			this.Columns.Add(new System.Data.DataColumn(ColumnName, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(Ordinal, typeof(int)));
			this.Columns.Add(new System.Data.DataColumn(TableNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(BaseServerNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(BaseSchemaNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(BaseCatalogNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(BaseTableNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(BaseColumnNameColumn, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(IsAutoIncrement, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(ColumnSize, typeof(int)));
			this.Columns.Add(new System.Data.DataColumn(IsUnique, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(IsLong, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(IsKey, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(IsRowVersion, typeof(bool)));
			// The DataType, NonVersionedProviderType and ProviderType columns hold System.Type
			// objects, not type names. Code reading them should cast to Type.
			this.Columns.Add(new System.Data.DataColumn(DataType, typeof(System.Type)));
			this.Columns.Add(new System.Data.DataColumn(NonVersionedProviderType, typeof(System.Type)));
			this.Columns.Add(new System.Data.DataColumn(AllowDBNull, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(ProviderType, typeof(System.Type)));
			this.Columns.Add(new System.Data.DataColumn(IsExpression, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(IsHidden, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(IsReadOnly, typeof(bool)));
			this.Columns.Add(new System.Data.DataColumn(Description, typeof(string)));
			// Stored as an int, next to the Type-valued columns above.
			this.Columns.Add(new System.Data.DataColumn(CompactDataType, typeof(int)));
			// TABLE_NAME and COLUMN_NAME are separate columns from TableName and the schema
			// ColumnName column. Values set in one are not copied into the other.
			this.Columns.Add(new System.Data.DataColumn(TableNameKey, typeof(string)));
			this.Columns.Add(new System.Data.DataColumn(ColumnNameKey, typeof(string)));
			// Making ColumnName the primary key forbids null there and rejects a second row with
			// the same column name by throwing ConstraintException. Each described column must
			// therefore have a distinct name within one table.
			this.PrimaryKey = new System.Data.DataColumn[1] { this.Columns[ColumnName] };
			// Rows added without a size get 2000. Ordinal, the type columns, the name columns and
			// Description have no default and stay DBNull until set.
			this.Columns[ColumnSize].DefaultValue = 2000;
			this.Columns[IsKey].DefaultValue = false;
			this.Columns[IsLong].DefaultValue = false;
			this.Columns[IsExpression].DefaultValue = false;
			this.Columns[IsRowVersion].DefaultValue = false;
			this.Columns[IsHidden].DefaultValue = false;
			this.Columns[IsUnique].DefaultValue = false;
			// Columns are nullable by default unless a row says otherwise.
			this.Columns[AllowDBNull].DefaultValue = true;
			// Columns are read-only by default; a row must set IsReadOnly to false to mark a
			// column writable.
			this.Columns[IsReadOnly].DefaultValue = true;
			this.Columns[IsAutoIncrement].DefaultValue = false;
		}
		/// <summary>
		/// These names are read by BuildColumns and are needed by any code that reads or fills the
		/// table's cells by name. As static readonly fields they are initialized before the first
		/// SchemaTable is constructed.
		/// </summary>
		public static readonly string TableNameKey = "TABLE_NAME";
		public static readonly string ColumnNameKey = "COLUMN_NAME";
		public static readonly string TableNameColumn = "TableName";
		public static readonly string BaseServerNameColumn = "BaseServerName";
		public static readonly string BaseSchemaNameColumn = "BaseSchemaName";
		public static readonly string BaseCatalogNameColumn = "BaseCatalogName";
		public static readonly string BaseTableNameColumn = "BaseTableName";
		/// <summary>
		/// Names taken from System.Data.Common.SchemaTableColumn match the standard schema-table
		/// column names. Tools that read schema tables by those names can find them here.
		/// </summary>
		public static readonly string ColumnName = System.Data.Common.SchemaTableColumn.ColumnName;
		public static readonly string BaseColumnNameColumn = "BaseColumnName";
		public static readonly string Ordinal = System.Data.Common.SchemaTableColumn.ColumnOrdinal;
		public static readonly string DataType = System.Data.Common.SchemaTableColumn.DataType;
		public static readonly string ProviderType = System.Data.Common.SchemaTableColumn.ProviderType;
		public static readonly string NonVersionedProviderType = System.Data.Common.SchemaTableColumn.NonVersionedProviderType;
		/// <summary>
		/// The remaining plain literals are names outside SchemaTableColumn; they are used exactly
		/// as written.
		/// </summary>
		public static readonly string CompactDataType = "CompactDataType";
		public static readonly string ColumnSize = System.Data.Common.SchemaTableColumn.ColumnSize;
		public static readonly string Description = "Description";
		public static readonly string IsLong = System.Data.Common.SchemaTableColumn.IsLong;
		public static readonly string IsKey = System.Data.Common.SchemaTableColumn.IsKey;
		public static readonly string IsUnique = System.Data.Common.SchemaTableColumn.IsUnique;
		public static readonly string IsRowVersion = "IsRowVersion";
		public static readonly string IsExpression = System.Data.Common.SchemaTableColumn.IsExpression;
		public static readonly string IsHidden = "IsHidden";
		public static readonly string AllowDBNull = System.Data.Common.SchemaTableColumn.AllowDBNull;
		public static readonly string IsReadOnly = "IsReadOnly";
		public static readonly string IsAutoIncrement = "IsAutoIncrement";
	}
}
