/*
 * Holds a fixed, per-provider catalog of script texts keyed by upper-case file names, and hands
 * out lookup objects bound to one provider's catalog. The static constructor fills the shared
 * providers map once. ForProvider, or GetDefault which asks for "OData", then creates an instance
 * whose scripts field points at that provider's entry. Callers fetch scripts through GetScript and
 * HasScript, which upper-case the requested name so lookups ignore case, and can enumerate the
 * stored names with GetScriptNames. An unknown provider yields an instance that keeps its own
 * freshly constructed collection instead of a registered catalog.
 */
using meltevik;

namespace meltevik {
	class EmbeddedScripts {
		/// <summary>
		/// Static map from upper-cased provider name to that provider's name-to-script table. It is
		/// shared by all instances and filled only in the static constructor.
		/// </summary>
		private static XOU<string, XOU<string, string>> providers;

		/// <summary>
		/// The table this instance searches. It starts as the instance's own new collection, and
		/// ForProvider replaces it with the provider's table when the provider is known.
		/// </summary>
		private XOU<string, string> scripts = new XOU<string, string>();

		/// <summary>
		/// Private, so callers must go through ForProvider or GetDefault, which bind the instance
		/// to a provider.
		/// </summary>
		private EmbeddedScripts() {}
	
		/// <summary>
		/// Runs once, before the class is first used, so providers is populated before any
		/// ForProvider call reads it.
		/// </summary>
		static EmbeddedScripts() {
			providers = new XOU<string, XOU<string, string>>();

			XOU<string, string> odataScripts = new XOU<string, string>();
			// The provider key is upper-cased because ForProvider upper-cases its argument before
			// looking it up. "OData" becomes "ODATA", which matches both ForProvider("odata") and
			// ForProvider("OData").
			providers.H("OData".ToUpper(), odataScripts);
			// Script keys are already written in upper case, because GetScript upper-cases the
			// requested name and would never match a mixed-case key. This connection-test script
			// sets an input prefix and calls a single test operation.
			odataScripts.H("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">  </rsb:info>    <rsb:set attr=\"_input.prefix\" value=\"odata\"/>  <rsb:call op=\"odataadoTestConnection\"  in=\"_input\">  </rsb:call></rsb:script>");
// The data script declares Table as a required input and picks its body by request method: GET
// runs a search, MERGE an update, POST an insert and DELETE a delete, and each pushes the
// operation's results.
odataScripts.H("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from custom lists.\">    <attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" />    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />    <input name=\"Filter\" desc=\"An optional custom filter that can be used instead of the one generated from the query.\"/>    <input name=\"QueryOptions\" desc=\"\"/>    <input name=\"InlineColumns\" desc=\"In-line columns to return. In-line columns are entities associated with the row.\"/>    <input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is set, the product will parse this data instead of getting data from the source.\"/>    <input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL.\"/>  </rsb:info>  <rsb:script method=\"GET\">    <rsb:call op=\"odataadoExecuteSearch\" in=\"_input\">      <rsb:push/>    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"odataadoExecuteUpdate\" input=\"_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:call op=\"odataadoExecuteInsert\" input=\"_input\">     <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"odataadoExecuteDelete\" input=\"_input\">      <rsb:push />    </rsb:call>    </rsb:script></rsb:script>");
// Lists the columns of the table named by the TableName input. It copies that name into the global
// scope for the call, and rewrites the reported type to time when the source type is Edm.Time.
odataScripts.H("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\">      <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:set attr=\"global.TableName\" value=\"[_input.TableName]\" />  <rsb:call op=\"odataadoGetColumns\" in=\"global\" output=\"column\" >    <rsb:equals attr=\"column.other:DataSourceDataType\" value=\"Edm.Time\">      <rsb:set attr=\"column.SystemDataType\" value=\"time\"/>    </rsb:equals>    <rsb:push item=column />  </rsb:call></rsb:script>");
// When the connection defines a comma-separated Tables setting, each listed name becomes a row.
// Otherwise the tables come from a listing operation, with name, href and kind copied onto each
// row.
odataScripts.H("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>    <rsb:check attr=\"_connection.Tables\">    <rsb:enum list=\"[_connection.Tables]\" sep=\",\">      <rsb:set attr=\"table.TableName\" value=\"[_value]\" />      <rsb:push item=\"table\" />    </rsb:enum>    <rsb:else>      <rsb:call op=\"odataadoListEntities\"  in=\"_input\">        <rsb:set attr=\"table.TableName\" value=\"[name]\" />        <rsb:set attr=\"table.TableHref\" value=\"[href]\" />        <rsb:set attr=\"table.TableKind\" value=\"[kind]\" />        <rsb:push item=\"table\" />      </rsb:call>    </rsb:else>  </rsb:check></rsb:script>");
// Declares only an info block with a TableName attribute; unlike the other system scripts, it
// makes no operation call.
odataScripts.H("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_views\" description=\"This lists the views (called TableName) available.\">    <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info></rsb:script>");
// Copies SourceTable and DestinationTable into SourceEntitySet and DestinationEntitySet only when
// they are set. It then names the operation and runs it through the generic execute-operation
// call.
odataScripts.H("CREATEASSOCIATION.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"CreateAssociation\" description=\"Creates an association between two entities. This will only work for tables that have in-line columns.\">    <input name=\"SourceId\" description=\"The Id of the entity you are listing associations for.\" required=\"true\"/>\t\t<input name=\"DestinationId\" description=\"The Id of the entity you are associating with the SourceId.\" required=\"true\"/>    <input name=\"SourceTable\" description=\"The table where the SourceId is listed. For example, if the SourceId was from a table called Customers, enter: Customers.\" />    <input name=\"DestinationTable\" description=\"The table where the DestinationId is listed. For example, if the DestinationId comes from a table called Orders, enter: Orders.\" required=\"true\"/>\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>\t\t<rsb:check attr=_input.SourceTable>    <rsb:set attr=_input.SourceEntitySet  value=\"[_input.SourceTable]\" />\t</rsb:check>\t<rsb:check attr=_input.DestinationTable>    <rsb:set attr=_input.DestinationEntitySet  value=\"[_input.DestinationTable]\" />\t</rsb:check>    <rsb:set attr=\"_input.operationname\" value=\"odataCreateAssociation\"/>\t  <rsb:call op=\"odataadoExecuteOperation\" input=_input output=\"out\">    <rsb:push item=out />  </rsb:call></rsb:script>");
// Calls the access-token operation, then exposes token and token_secret as OAuthAccessToken and
// OAuthAccessTokenSecret, defaulting each to an empty string. It removes the original names before
// pushing the row.
odataScripts.H("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the auth token used to authenticate to the service.\">\t\t<input name=\"AuthMode\"           description=\"The type of authentication you are attempting. Use App for a Windows application, or Web for Web-based applications.\" default=\"APP\" />     <input name=\"Verifier\"           description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" />     <input name=\"CallbackUrl\"        description=\"The URL the user will be redirected to after authorizing your application.\"  default=\"http://127.0.0.1/\" />     <input name=\"Other_Options\"      description=\"Other options to control behavior of OAuth.\" />     <!-- v1 -->    <input name=\"Cert\"               description=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" />     <input name=\"Cert_Password\"      description=\"Personal certificate password. Only available for OAuth 1.0.\" />     <input name=\"AuthToken\"          description=\"The request token returned by navigating to the URL returned by OAuthGetUserAuthorizationURL. Available only for OAuth 1.0.\" />     <input name=\"AuthSecret\"         description=\"The request secret key returned by OAuthGetUserAuthorizationURL. Available only for OAuth 1.0.\" />     <input name=\"Sign_Method\"        description=\"The signature method used to calculate the signature for OAuth 1.0.\" values=\"HMAC-SHA1,PLAINTEXT\"  default=\"HMAC-SHA1\"/>    <!-- end v1 -->    <input name=\"Grant_Type\"         description=\"Authorization grant type. Only available for OAuth 2.0.\" values=\"Code,Password,Client,Refresh\" default=\"Code\"/>     <input name=\"Post_Data\"          description=\"The post data to submit, if any.\" />     <input name=\"Param:*\"            description=\"Other parameters may be defined in the format 'param:paramname'.\" />             <output name=\"OAuthAccessToken\"       description=\"The OAuth access token.\"/>    <output name=\"OAuthAccessTokenSecret\" description=\"The OAuth access token secret.\"/>    <output name=\"*\"                      description=\"Other outputs that may be returned by the data source.\"/>\t</rsb:info>\t\t\t<rsb:call op=\"odataadoGetOAuthAccessToken\" output=\"out\">\t  <rsb:set attr=\"out.OAuthAccessToken\" value=\"[out.token | def('')]\"/>    <rsb:set attr=\"out.OAuthAccessTokenSecret\" value=\"[out.token_secret | def('')]\"/>    <rsb:unset attr=\"out.token\"/>    <rsb:unset attr=\"out.token_secret\"/>    \t\t<rsb:push item=out />\t\t\t</rsb:call>\t</rsb:script>");
// Follows the same renaming pattern as the access-token script, but publishes the token and secret
// as AuthToken and AuthSecret alongside the URL output.
odataScripts.H("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t<rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\">    <input name=\"CallbackURL\"        description=\"The URL the user will be redirected to after authorizing your application.\"  default=\"http://127.0.0.1/\" />     <input name=\"Other_Options\"      description=\"Other options to control the behavior of OAuth.\" />     <!-- v1 -->    <input name=\"Cert\"               description=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" />     <input name=\"Cert_Password\"      description=\"Personal certificate password. Only available for OAuth 1.0.\" />     <input name=\"Sign_Method\"        description=\"The signature method used to calculate the signature for OAuth 1.0.\" values=\"HMAC-SHA1,PLAINTEXT\"  default=\"HMAC-SHA1\"/>    <!-- end v1 -->    <input name=\"Param:*\"            description=\"Other parameters may be defined in the format 'param:paramname'.\" />         <output name=\"AuthToken\"    description=\"The authorization token, passed into the GetOAuthAccessToken stored procedure.\"/>    <output name=\"AuthSecret\"   description=\"The authorization secret token, passed into the GetOAuthAccessToken stored procedure.\"/>    <output name=\"URL\"          description=\"The authorization URL. This URL will need to be navigated to so that the user can authorize your application to have access. A verifier may be returned when the CallbackURL is redirected to, which will be used in GetOAuthAccessToken.\"/>    <output name=\"*\"            description=\"Other outputs that may be returned by the data source.\"/>\t</rsb:info>\t\t  \t<rsb:call op=\"odataadoGetOAuthAuthorizationURL\" output=\"out\">\t  <rsb:set attr=\"out.AuthToken\"  value=\"[out.token | def('')]\"/>    <rsb:set attr=\"out.AuthSecret\" value=\"[out.token_secret | def('')]\"/>    <rsb:unset attr=\"out.token\"/>    <rsb:unset attr=\"out.token_secret\"/>    \t\t<rsb:push item=out />\t\t\t</rsb:call>\t</rsb:script>");
// Wraps a single operation that returns a success flag, a CSRF token and a cookie. TokenHeader
// defaults to x-csrf-token.
odataScripts.H("GETSAPCSRFTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"GetSAPCSRFToken\"  description=\"Returns a CSRF token and cookie for authentication to SAP.\">    <input name=\"URL\"          description=\"The base URL of the SAP OData service.\" />     <input name=\"TokenHeader\"  description=\"The name of the HTTP header for the SAP CSRF token.\" default=\"x-csrf-token\" />         <output name=\"Success\"     description=\"Whether or not the request was successful.\" />     <output name=\"CSRFToken\"   description=\"The Cross-Site Request Forgery token to be set in the header for subsequent requests.\" />     <output name=\"Cookie\"      description=\"The SAP cookie to be set in the header for subsequent requests.\" />      </rsb:info>  <rsb:call op=\"odataadoGetSAPCSRFToken\" output=\"out\">    <rsb:push item=out />  </rsb:call>  </rsb:script>");
// Uses the same entity-set copying as the create-association script. It maps every links-prefixed
// output attribute onto an unprefixed one before pushing.
odataScripts.H("LISTASSOCIATIONS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"ListAssociations\" description=\"Lists associations for a given entity Id. This will only work for tables that have in-line columns.\">    <input name=\"SourceId\" description=\"The Id of the entity you are listing associations for.\" required=\"true\"/>    <input name=\"SourceTable\" description=\"The table where the entity comes from that you are listing entities for. For example, if the SourceId was from a table called Customers, set this parameter to: Customers.\"/>    <input name=\"DestinationTable\" description=\"The table you are looking for associations with. For example, if you are looking for associations with the Orders table, set this parameter to: Orders.\" required=\"true\"/>\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>\t<rsb:check attr=_input.SourceTable>    <rsb:set attr=_input.SourceEntitySet  value=\"[_input.SourceTable]\" />\t</rsb:check>\t<rsb:check attr=_input.DestinationTable>    <rsb:set attr=_input.DestinationEntitySet  value=\"[_input.DestinationTable]\" />\t</rsb:check>  <rsb:set attr=\"_input.operationname\" value=\"odataListAssociations\"/>\t  <rsb:call op=\"odataadoExecuteOperation\" input=_input output=\"out\">    <rsb:map from=\"out\" to=\"data\" map=\"* = links:*\"/>    <rsb:push item=data />  </rsb:call></rsb:script>");
// Sets the grant type to Refresh and the auth mode to WEB before calling the access-token
// operation. It then republishes token, secret, refresh token and expiry under their output names,
// with empty-string defaults.
odataScripts.H("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Obtains an updated OAuthAccessToken if passed a token to refresh.\">    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required=true />    <output name=\"OAuthAccessToken\"          desc='The new OAuthAccessToken returned from the service.'/>    <output name=\"OAuthAccessTokenSecret\"    desc='The new OAuthAccessTokenSecret returned from the service.'/>    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>  </rsb:info>  <rsb:set attr=\"grant_type\" value=\"Refresh\" />  <rsb:set attr=\"authMode\" value=\"WEB\"/>  <rsb:set attr=\"refresh_token\" value=\"OAuthRefreshToken\"/>  <rsb:call op=\"odataadoGetOAuthAccessToken\" out=\"toout\">\t  <rsb:set attr=\"out.OAuthAccessToken\" value=\"[out.token | def('')]\"/>    <rsb:set attr=\"out.OAuthAccessTokenSecret\" value=\"[out.token_secret | def('')]\"/>    <rsb:set attr=\"out.OAuthRefreshToken\" value=\"[out.refresh_token | def('')]\"/>    <rsb:set attr=\"out.expiresin\" value=\"[out.expires_in | def('')]\"/>    <rsb:push item=\"out\" />  </rsb:call>\t</rsb:script>");
// Unlike the create and list association scripts, this one copies no table names into entity-set
// attributes; it only names the operation and runs it.
odataScripts.H("REMOVEASSOCIATION.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"RemoveAssociation\" description=\"Removes an association between two entities. This will only work for tables that have in-line columns.\">    <input name=\"SourceId\" description=\"The Id of the entity you are removing an association from.\" required=\"true\"/>\t\t<input name=\"DestinationId\" description=\"The Id of the entity you are removing as an association.\" required=\"true\"/>\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>\t  <rsb:set attr=\"_input.operationname\" value=\"odataRemoveAssociation\"/>    <rsb:call op=\"odataadoExecuteOperation\" input=_input output=\"out\">    <rsb:push item=out />  </rsb:call></rsb:script>");
// Builds its input in the global scope from the Url input, with url type direct, and maps
// properties-prefixed output attributes onto unprefixed ones.
odataScripts.H("SEARCH.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Search\" description=\"Searches OData using the given URL.\">    <input name=\"Url\" description=\"Full URL to use while searching OData.\" required=\"true\"/>\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>    <rsb:set attr=global.url  value=\"[_input.url]\" />\t  <rsb:set attr=global.urltype  value=\"direct\" />\t\t  <rsb:set attr=\"global.operationname\" value=\"odataSearch\"/>    <rsb:call op=\"odataadoExecuteOperation\" input=global output=\"out\">    <rsb:map from=\"out\" to=\"data\" map=\"* = properties:*\"/>    <rsb:push item=data />  </rsb:call></rsb:script>");
		}

		public string GetScript(string s) {
			// Stays null for empty input or an unmatched name, so null is the not-found signal
			// that HasScript relies on.
			string result = null;

			// Null and "" both return here, before ToUpperInvariant could be called on a null
			// reference.
			if(string.IsNullOrEmpty(s)) return result;
			// Invariant upper-casing makes the lookup case-insensitive against the upper-case
			// keys, and gives the same result under any current culture. For example,
			// "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds the tables script.
			string su = s.ToUpperInvariant();
			if(scripts.ContainsKey(su)) 
				result = scripts.O(su);
			return result;
		}

		public bool HasScript(string s) {
			// True exactly when GetScript returns non-null, so empty names and unmatched names
			// both give false.
			return GetScript(s) != null;
		}

		/// <summary>
		/// The array is sized before enumeration starts, and i advances by one per item, so names
		/// fill positions 0, 1, 2 and onward in enumeration order. Names come back as stored, in
		/// upper case, not in the case a caller may have used.
		/// </summary>
		public string[] GetScriptNames() {
			XOL enumerator = scripts.y();
			string[] result = new string[scripts.D()];
			int i = 0;
			while(enumerator.qh()) result[i++] = (string)enumerator.qb();
			return result;
		}

		/// <summary>
		/// Shortcut for the OData catalog, the only provider the static constructor registers.
		/// </summary>
		public static EmbeddedScripts GetDefault() {
			return ForProvider("OData");
		}

		public static EmbeddedScripts ForProvider(string s) {
			// ToUpper uses the current culture. The stored key was built the same way with
			// "OData".ToUpper(), so both sides are cased by the same rule. A null s throws
			// NullReferenceException here.
			string su = s.ToUpper();
			// A new instance is created on every call, even for an unknown provider.
			EmbeddedScripts sys = new EmbeddedScripts();

			// For an unknown provider the check fails, and the instance keeps the collection
			// created by its field initializer.
			if(providers.ContainsKey(su))
				sys.scripts = providers.O(su);

			return sys;
		}
	}
}
