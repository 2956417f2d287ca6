/*
 * Implements Office 365 table operations as IAction classes that turn connector requests into REST
 * calls against an OData service. Most operations first call Initialize, which stores the
 * ActionContext, loads the _connection and _query settings and layers OAuth values with fallbacks
 * onto RequestSettings. They then derive a resource URL from the table name and inputs such as id,
 * groupid or userid, set url, requesttype and sometimes postdata, and hand RequestSettings to
 * RestRequestAction. Insert and update bodies come either from column metadata fetched through
 * LegacyGetColumnsOperation or from a hand-built conversation payload. OAuthQueryRewriter rejects
 * LIKE filters, and ConnectorRegistry maps operation keys to these classes in its static
 * constructor.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Resources;
using ODataConnector;
 namespace ODataConnector {internal class ConnectionTestOperation : ODataQueryBuilder, IAction, IConfigurable {public void Execute(ActionContext e) {Initialize(e);TestConnection(e);}public void TestConnection(ActionContext e) {e.nA(new ListEntityNamesCommand(),QueryParams,this);bool f = !(this.EntityRecords.m()==0);if (!f) {
		// Reached when EntityRecords is still empty after the nA call; AddResult is the method
		// here that fills it, so an empty listing fails the test before any table check runs.
		throw LocalizedMessages.CreateException("Test Connection","Unrecognized response from the server.",new object[0]);
	}
	// Runs only once at least one record is present, so VerifyTables never starts on an empty
	// EntityRecords.
	this.VerifyTables(e);
	}public void VerifyTables(ActionContext e) {for (int f = 0; f<this.EntityRecords.m(); f++) {
		DataRecord h = (DataRecord)this.EntityRecords.B(f);
		ObjectList j = h.X(e.TJ("prefix")+":*");
		for (int k = 0; k<j.m(); k++) {
			// The check is made against the whole result list, so it gives the same answer on each
			// pass; a record whose result list is empty passes without any check.
			bool p = j.Contains(e.TJ("prefix")+":href");
			if (!p) {
				throw LocalizedMessages.CreateException("Test Connection","The server did not return any tables.",new object[0]);
			}
		}
	}}public string GetDescription() {DescriptionBuilder e = new DescriptionBuilder();e.gL("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");e.gL("<input name='*'               desc='All inputs are available.' />");e.gL("<output name='success'        desc='Whether the test was successful or not.' />");e.gL("</rsb:info>");string f = e.ToString();return f;}public void AddResult(ConnectionInfo e) {DataRecord f = ((EntityWrapper)((object)e)).t();this.EntityRecords.Add(f);}
public ConnectionTestOperation() {}}
 internal class OAuthSettingsBuilder {private OAuthSettingsBuilder() {}
 /// <summary>
 /// Copies OAuth and endpoint settings from the connection settings d onto the request settings e
 /// after PayloadUtil.XI(e,d) runs. Each target key is set from its source only when PayloadUtil.IB
 /// returns false for that source; callback_url, access_token_url, authorize_url, Url and version
 /// fall back to hard-coded defaults, while Version, AccessToken, client_id and client_secret have
 /// no default and stay unset. callback_url prefers a value already on e, then one on d, then the
 /// built-in default.
 /// </summary>
 public static void ApplyOAuthSettings(ActionContext a, ConnectionInfo d, ConnectionInfo e) {PayloadUtil.XI(e,d);string f;bool g = PayloadUtil.IB(d.WZ("Version"));if (!g) {e.kg("Version",d.WZ("Version"));}g = PayloadUtil.IB(d.WZ("AuthScheme"));if (!g) {f = d.WZ("").ToUpper();g = !f.Equals("KERBEROSDELEGATION");if (!g) {f = "PROPRIETARY";}e.kg("",f);}g = PayloadUtil.IB(d.WZ("OAuthAccessToken"));if (!g) {e.kg("AccessToken",d.WZ("OAuthAccessToken"));}g = PayloadUtil.IB(e.WZ("OAuthCallbackURL"));if (!g) {e.kg("callback_url",e.WZ("OAuthCallbackURL"));}else {g = PayloadUtil.IB(d.WZ("OAuthCallbackURL"));if (!g) {e.kg("callback_url",d.WZ("OAuthCallbackURL"));}else {e.kg("callback_url","http://localhost:33333");}}g = PayloadUtil.IB(d.WZ("OAuthClientId"));if (!g) {e.kg("client_id",d.WZ("OAuthClientId"));}g = PayloadUtil.IB(d.WZ("OAuthClientSecret"));if (!g) {e.kg("client_secret",d.WZ("OAuthClientSecret"));}g = PayloadUtil.IB(d.WZ("OAuthAccessTokenURL"));if (!g) {e.kg("access_token_url",d.WZ("OAuthAccessTokenURL"));}else {e.kg("access_token_url","https://login.microsoftonline.com/common/oauth2/token");}g = PayloadUtil.IB(d.WZ("OAuthAuthorizationURL"));if (!g) {e.kg("authorize_url",d.WZ("OAuthAuthorizationURL"));}else {e.kg("authorize_url","https://login.microsoftonline.com/common/oauth2/authorize");}g = PayloadUtil.IB(d.WZ("Url"));if (!g) {e.kg("Url",d.WZ("Url"));}else {e.kg("Url","https://graph.microsoft.com/beta/");}g = PayloadUtil.IB(d.WZ("OAuthVersion"));if (!g) {e.kg("version",d.WZ("OAuthVersion"));}else {e.kg("version","2.0");}}}
 /// <summary>
 /// Gives url, odataversion, version, the two OAuth endpoint URLs and format fixed defaults (OData
 /// 4.0, version 2.0, JSON) only where PayloadUtil.IB is true for the current value, so configured
 /// values are kept. It is static so the search, column and entity operations, which derive from
 /// other bases, can apply it to their QueryParams.
 /// </summary>
 internal class ODataOperationBase {protected internal static void ApplyDefaults(ActionContext a, ConnectionInfo d) {bool f = !PayloadUtil.IB(d.WZ("url"));if (!f) {d.kg("url","https://graph.microsoft.com/beta/");}f = !PayloadUtil.IB(d.WZ("odataversion"));if (!f) {d.kg("odataversion","4.0");}f = !PayloadUtil.IB(d.WZ("version"));if (!f) {d.kg("version","2.0");}f = !PayloadUtil.IB(d.WZ("OAuthAuthorizationUrl"));if (!f) {d.kg("OAuthAuthorizationUrl","https://login.microsoftonline.com/common/oauth2/authorize");}f = !PayloadUtil.IB(d.WZ("OAuthAccessTokenUrl"));if (!f) {d.kg("OAuthAccessTokenUrl","https://login.microsoftonline.com/common/oauth2/token");}f = !PayloadUtil.IB(d.WZ("format"));if (!f) {d.kg("format","JSON");}}
 /// <summary>
 /// Must run before QueryRows, BuildJsonPayload or BuildMessagePayload, because they use Context
 /// and RequestSettings set here. RequestSettings is created from the context only while still
 /// null, so a second call on the same instance reuses and adds to the existing object; the OAuth
 /// values from ConnectionSettings are applied last and override earlier keys of the same name.
 /// </summary>
 protected internal void Initialize(ActionContext a) {Context=a;ConnectionService d = (ConnectionService)a.Wn("language.service");ConnectionSettings=d.TL("_connection");QuerySettings=d.TL("_query");bool f = !(RequestSettings == null);if (!f) {RequestSettings = a.TW();}PayloadUtil.UA(a.Tk(),RequestSettings,false);OAuthSettingsBuilder.ApplyOAuthSettings(a,ConnectionSettings,RequestSettings);}
 /// <summary>
 /// Fetches the column metadata rows of table a by running LegacyGetColumnsOperation with
 /// RequestSettings; the query:table, sysresults and connectionobject keys set here remain on
 /// RequestSettings, which insert and update later send to RestRequestAction.
 /// </summary>
 protected internal ConnectionInfo[] QueryRows(string a) {RequestSettings.kg("query:table",a);RequestSettings.kg("sysresults","TRUE");RequestSettings.kg("connectionobject",ConnectionSettings.WZ("connectionobject"));ConnectionInfo[] d = Context.Ms(new LegacyGetColumnsOperation(),RequestSettings);return d;}
 /// <summary>
 /// Builds the request body from the columns of table a: each writable column with an input value
 /// becomes a property at /json/ plus its name or xpath, typed by GetColumnType and converted by
 /// ConvertValue. For example a boolean column IsRead with input true is written at /json/IsRead as
 /// true with ContentFormat.f.
 /// </summary>
 protected internal string BuildJsonPayload(string a) {ConnectionInfo[] d = this.QueryRows(a);JsonBodyBuilder f = new JsonBodyBuilder();f.E(false);for (int g = 0; g<d.Length; g++) {
		// The input value is looked up in the context under the column's name.
		string h = Context.TJ(d[g].WZ("columnname"));
		// Columns flagged read-only, or whose input makes PayloadUtil.IB true, are left out of the
		// body.
		bool p = PayloadUtil.G(d[g].WZ("isreadonly"),false) || PayloadUtil.IB(h);
		if (!p) {
			string k = d[g].WZ("columnname");
			string l = d[g].WZ("datatype");
			// A present other:aggregate marker turns the type into aggregate, which GetColumnType
			// maps to ContentFormat.H and ConvertValue leaves unchanged.
			p = PayloadUtil.IB(d[g].WZ("other:aggregate"));
			if (!p) {
				l = "aggregate";
			}
			// A present other:xpath replaces the column name as the property path under /json/.
			p = PayloadUtil.IB(d[g].WZ("other:xpath"));
			if (!p) {
				k = d[g].WZ("other:xpath");
			}
			int n = GetColumnType(l);
			h = this.ConvertValue(h,l);
			// For the files table the parent reference id column is never written into the body;
			// insert carries it in the URL instead.
			p = PayloadUtil.z(a,"files") && PayloadUtil.z(k,"/parentreference/id");
			if (!p) {
				// The Name property is lowercased when the table argument matches Files, giving
				// /json/name.
				p = !PayloadUtil.z(k,"Name") || !PayloadUtil.z(a,"Files");
				if (!p) {
					k = k.ToLower();
				}
				f.q("/json/"+k,h,n,false);
			}
		}
	}string o = f.ToString();return o;}
 /// <summary>
 /// Builds the conversation JSON by string concatenation, escaping every value through
 /// EscapeJsonString. topic is required and its absence raises error 500; the threads/posts block
 /// is added only when content or newparticipants is present, and the comma after body is written
 /// only when participants follow, so the JSON stays valid.
 /// </summary>
 protected internal string BuildMessagePayload() {DescriptionBuilder a = new DescriptionBuilder();string d = Context.TJ("content");string f = Context.TJ("newparticipants");string g = Context.TJ("topic");bool o = !PayloadUtil.IB(g);if (!o) {
		string t = "500";
		string v = "Column {0} is required";
		object[] p = new object[1];
		p[0] = "Topic";
		throw ErrorMessages.CreateException(t,v,p);
	}a.gL("{\n\"topic\": \""+EscapeJsonString(g)+"\"");o = PayloadUtil.IB(d) && PayloadUtil.IB(f);if (!o) {a.gL(",\n\"threads\": [{\n \"posts\": [{");o = PayloadUtil.IB(d);if (!o) {a.gL("\n \"body\": {\n  \"content\": \""+EscapeJsonString(d)+"\"\n  }"+(PayloadUtil.IB(f) ? "" : ","));}o = PayloadUtil.IB(f);if (!o) {a.gL("\n \"newParticipants\": [");string[] h = PayloadUtil.Xo(f,";");string[] q = h;
	// newparticipants is split with ';' and each entry with ',' through PayloadUtil.Xo; for
	// example "Ann,addrA;Bob,addrB" yields two emailAddress objects.
	for (int r = 0; r<q.Length; r++) {
			string k = q[r];
			// Each entry needs at least two comma-separated parts, since index 0 becomes the name
			// and index 1 the address.
			string[] l = PayloadUtil.Xo(k,",");
			// Comma only between entries, never before the first.
			if (r > 0) {a.gL(",");}
			a.gL("{\n  \"emailAddress\": {\n\t\"name\": \""+EscapeJsonString(l[0])+"\", \n\t \"address\": \""+EscapeJsonString(l[1])+"\"\n\t}\n  }");
	}a.gL("]");}a.gL("\n  }]\n }]");}a.gL("\n}");string n = a.ToString();return n;}
 private static string EscapeJsonString(string s) {
	if (s == null) {return s;}
	System.Text.StringBuilder b = new System.Text.StringBuilder(s.Length);
	foreach (char c in s) {
		switch (c) {
			case '"': b.Append("\\\""); break;
			case '\\': b.Append("\\\\"); break;
			case '\n': b.Append("\\n"); break;
			case '\r': b.Append("\\r"); break;
			case '\t': b.Append("\\t"); break;
			case '\b': b.Append("\\b"); break;
			case '\f': b.Append("\\f"); break;
			default:
				if (c < 0x20) {b.Append("\\u").Append(((int)c).ToString("x4"));}
				else {b.Append(c);}
				break;
		}
	}
	return b.ToString();}
 /// <summary>
 /// Only the exact, case-sensitive datatype boolean is rewritten: PayloadUtil.G with false as its
 /// fallback argument picks the literal true or false. Every other type returns the input
 /// unchanged.
 /// </summary>
 protected internal string ConvertValue(string a,string d) {string f;bool g = !d.Equals("boolean");if (!g) {a = PayloadUtil.G(a,false)?"true":"false";}f = a;return f;}
 /// <summary>
 /// Maps a datatype name to a ContentFormat code for the JSON builder: aggregate to H, boolean to
 /// f, decimal, double, integer and long to a, and datetime, date or any unmatched name to the
 /// default P. Comparisons are exact and case-sensitive, so Boolean falls through to P.
 /// </summary>
 protected internal int GetColumnType(string a) {int d = ContentFormat.P;bool f = !a.Equals("aggregate");if (!f) {d = ContentFormat.H;}else{f = !a.Equals("boolean");if (!f) {d = ContentFormat.f;}else{f = !a.Equals("decimal") && !a.Equals("double") && !a.Equals("integer") && !a.Equals("long");if (!f) {
				d = ContentFormat.a;
			}else{
		f = !a.Equals("datetime") && !a.Equals("date");if (!f) {d = ContentFormat.P;}}}}int g = d;return g;}
 /// <summary>
 /// State filled by Initialize and shared by the payload builders: RequestSettings is the object
 /// sent to RestRequestAction, ConnectionSettings and QuerySettings come from the language service,
 /// and Context is the current action context.
 /// </summary>
 protected internal ConnectionInfo RequestSettings = null;protected internal ConnectionInfo ConnectionSettings = null;protected internal ConnectionInfo QuerySettings = null;protected internal ActionContext Context = null;
public ODataOperationBase() {}}
 /// <summary>
 /// Deletes one item by the id input with a DELETE request. The URL depends on the table: files
 /// gives Url plus me/drive/items/{id}, conversations gives Url plus
 /// groups/{groupid}/conversations/{id}, and any other table gives Url plus me/{table}/{id}; for
 /// example table events with id 42 ends in me/events/42.
 /// </summary>
 internal class DeleteOperation : ODataOperationBase, IAction {public void Execute(ActionContext a) {Initialize(a);ConnectionService d = (ConnectionService)a.Wn("language.service");ConnectionInfo f = d.TL("_query");string g = f.WZ("table");ConnectionInfo h = a.Tk();string k = h.WZ("id");string l = "";string n = this.RequestSettings.WZ("Url");string o;bool p = !PayloadUtil.z(g,"files");if (!p) {l = "drive/items";o = n+"me/"+l+"/"+k;}else{p = !PayloadUtil.z(g,"conversations");if (!p) {string q = a.TJ("groupid");o = n+"groups/"+q+"/"+g+"/"+k;}else{o = n+"me/"+g+"/"+k;}}this.RequestSettings.kg("url",o);this.RequestSettings.kg("requesttype","DELETE");this.Context.MO(new RestRequestAction(),this.RequestSettings);}public string GetDescription() {DescriptionBuilder a = new DescriptionBuilder();a.gL("<rsb:info                     desc='Executes a request against Hubspot.'>");a.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");a.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");a.gL("</rsb:info>");string d = a.ToString();return d;}
public DeleteOperation() {}}
 /// <summary>
 /// Dispatches on the operationName input to one of six actions, each run with RequestSettings
 /// after Initialize; names are tested in order through PayloadUtil.z, and an unmatched name does
 /// nothing beyond Initialize.
 /// </summary>
 internal class ExecuteOperation : ODataOperationBase, IAction {public void Execute(ActionContext a) {Initialize(a);string d = a.TJ("operationName");bool f = !PayloadUtil.z(d,"sendmail");if (!f) {a.MO(new SendMailAction(),this.RequestSettings);}else{f = !PayloadUtil.z(d,"forwardmail");if (!f) {a.MO(new ForwardMessageAction(),this.RequestSettings);}else{f = !PayloadUtil.z(d,"movemail");if (!f) {a.MO(new MoveMessageAction(),this.RequestSettings);}else{f = !PayloadUtil.z(d,"refreshtoken");if (!f) {a.MO(new RefreshTokenAction(),this.RequestSettings);}else{f = !PayloadUtil.z(d,"GetOAuthAccessToken");if (!f) {a.MO(new AuthorizeOffice365Action(),this.RequestSettings);}else{f = !PayloadUtil.z(d,"GetOAuthAuthorizationURL");if (!f) {a.MO(new GenerateAuthUrlAction(),this.RequestSettings);}}}}}}}public string GetDescription() {string a = "";return a;}
public ExecuteOperation() {}}
 /// <summary>
 /// Runs the query builder's Initialize, applies the shared defaults to QueryParams and loads the
 /// _query settings, then asks them for OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE and, unless
 /// ODataFilter contains startswith, OFFICE365_SELECT, discarding both values. UseIdUrl is turned
 /// off before the final unqualified Initialize call.
 /// </summary>
 internal class ExecuteSearchOperation : SearchCommand, IAction {public void ExecuteSearch(ActionContext f) {((ODataQueryBuilder)this).Initialize(f);ODataOperationBase.ApplyDefaults(f,QueryParams);ConnectionService h = (ConnectionService)f.Wn("language.service");this.SearchQuery = h.TL("_query");this.SearchQuery.WZ("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");this.UseIdUrl=false;string j = this.SearchQuery.WZ("ODataFilter");bool k = j.Contains("startswith");if (!k) {this.SearchQuery.WZ("OFFICE365_SELECT");}Initialize(f);}protected internal ConnectionInfo SearchQuery = null;
public ExecuteSearchOperation() {}}
 /// <summary>
 /// Returns column metadata for a table; the shared defaults are applied and UseIdUrl is turned off
 /// before LoadColumns runs.
 /// </summary>
 internal class GetColumnsOperation : GetColumnsCommand, IAction {public void Execute(ActionContext e) {Initialize(e);ODataOperationBase.ApplyDefaults(e,QueryParams);this.UseIdUrl=false;LoadColumns(e);}public string Describe() {DescriptionBuilder e = new DescriptionBuilder();e.gL("<rsb:info                     desc='Returns the columns for a specified table.'>");e.gL("<input name='tablename'       desc='The name of the table being searched.' required='true' />");e.gL("<input name='*'               desc='Various connection string properties, which may change.' />");e.gL("<output name='EntityName'                 desc='The underlying entity name.' />");e.gL("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");e.gL("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");e.gL("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");e.gL("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");e.gL("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");e.gL("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");e.gL("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");e.gL("<output name='Description'                desc='The description of the column.' />");e.gL("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");e.gL("</rsb:info>");string f = e.ToString();return f;}
public GetColumnsOperation() {}}
 /// <summary>
 /// Creates an item with a table-specific URL and method. files needs parentreference_id and sends
 /// the Content input with PUT; conversations needs groupid and POSTs the BuildMessagePayload body
 /// to groups/{groupid}/conversations; every other table POSTs a BuildJsonPayload body to
 /// me/{table}. A missing required id raises error 500 before any request is made.
 /// </summary>
 internal class InsertOperation : ODataOperationBase, IAction {public void Execute(ActionContext a) {Initialize(a);string d = this.RequestSettings.WZ("Url");ConnectionService f = (ConnectionService)a.Wn("language.service");ConnectionInfo g = f.TL("_query");string h = g.WZ("table");string k = d;bool p = !PayloadUtil.z(h,"files");if (!p) {
			string l = a.TJ("parentreference_id");
			p = !PayloadUtil.IB(l);
			if (!p) {
				string v = "500";
				string w = "Column {0} is required";
				object[] q = new object[1];
				q[0] = "ParentReference_Id";
				throw ErrorMessages.CreateException(v,w,q);
			}
			string n = a.TJ("Name");
			string r = k;
			// For example parent p1 and Name a.txt give Url plus
			// me/drive/items/p1/children/a.txt/content.
			k = r+"me/drive/items/"+l+"/children/"+n+"/content";
			this.RequestSettings.kg("requesttype","PUT");
			this.RequestSettings.kg("postdata",a.TJ("Content"));
		}
		else{p = !PayloadUtil.z(h,"conversations");if (!p) {
				string o = a.TJ("groupid");
				p = !PayloadUtil.IB(o);
				if (!p) {
					string x = "500";
					string y = "Column {0} is required";
					object[] q = new object[1];
					q[0] = "GroupID";
					throw ErrorMessages.CreateException(x,y,q);
				}
				object t = k;
				k = t+"groups/"+o+"/"+h;
				this.RequestSettings.kg("postdata",BuildMessagePayload());
			}
			else{k = k+"me/"+h;
				this.RequestSettings.kg("postdata",this.BuildJsonPayload(h));
			}
			// Set only on the non-files branches; the files branch has already chosen PUT.
			this.RequestSettings.kg("requesttype","POST");
		}
		// All branches meet here, so url, requesttype and postdata are in place before the single
		// REST call.
		this.RequestSettings.kg("url",k);
		this.Context.MO(new RestRequestAction(),this.RequestSettings);
	}public string GetDescription() {DescriptionBuilder a = new DescriptionBuilder();a.gL("<rsb:info                     desc='Executes a request against Hubspot.'>");a.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");a.gL("<output name='id'             desc='Id of the returned entity.' />");a.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");a.gL("</rsb:info>");string d = a.ToString();return d;}
public InsertOperation() {}}
 /// <summary>
 /// Lists entities with UseEntityKind on and the shared defaults applied to QueryParams before
 /// ListEntities runs.
 /// </summary>
 internal class ListEntitiesOperation : ListEntitiesCommand, IAction {public void Execute(ActionContext e) {Initialize(e);this.UseEntityKind=true;ODataOperationBase.ApplyDefaults(e,QueryParams);ListEntities(e);}public string Describe() {DescriptionBuilder e = new DescriptionBuilder();e.gL("<rsb:info               desc='Lists the entities in OData.'>");e.gL("<input name='*'         desc='There may be several inputs.' />");e.gL("<output name='name'     desc='The name of the item.' />");e.gL("<output name='href'     desc='The URL to the item.' />");e.gL("<output name='kind'     desc='The kind of item.' />");e.gL("</rsb:info>");string f = e.ToString();return f;}
public ListEntitiesOperation() {}}
 /// <summary>
 /// Forwards both the supported-option list and option resolution to its own OAuthQueryRewriter, so
 /// the rewriter's flag lives as long as this provider.
 /// </summary>
 internal class OAuthSchemaProvider : ProviderBase {public override ItemList2<string> GetSupportedTypes() {ItemList2<string> a = rewriter.GetSupportedOptions();return a;}public override string ResolveValue(string a,QueryContext d) {string e = rewriter.GetQueryOption(a,d);return e;}private OAuthQueryRewriter rewriter = new OAuthQueryRewriter();
public OAuthSchemaProvider() {}}
 internal class SelectOperation : SearchCommand, IAction {
/// <summary>
/// Per-thread list of query options, rebuilt at the start of every ExecuteSearch and read by
/// BuildQueryString; ThreadStatic keeps searches on different threads apart, and the list is null
/// on a thread until ExecuteSearch assigns it.
/// </summary>
[ThreadStatic]
internal static ItemList2<SelectOperation.QueryParameter> QueryParameters;
/// <summary>
/// Joins QueryParameters into a query string: empty for an empty list, otherwise ? followed by
/// name=value pairs separated by &amp;, with no &amp; after the last. For example $top 10 and $skip
/// 20 give ?$top=10&amp;$skip=20; values are appended as stored when added.
/// </summary>
static private string BuildQueryString() {DescriptionBuilder f = new DescriptionBuilder();int h = SelectOperation.QueryParameters.d();bool p = h<=0;if (!p) {f.gL('?');}for (int j = 0; j<h; j++) {
		f.gL(SelectOperation.QueryParameters.H(j).Name+"="+SelectOperation.QueryParameters.H(j).Value);
		p = j==h-1;
		if (!p) {f.gL('&');}
	}string k = f.ToString();return k;}public void ExecuteSearch(ActionContext f) {((ODataQueryBuilder)this).Initialize(f);((ODataQueryBuilder)this).Initialize(f);ODataOperationBase.ApplyDefaults(f,QueryParams);ConnectionService h = (ConnectionService)f.Wn("language.service");ConnectionInfo j = h.TL("_query");string k = j.WZ("table");DescriptionBuilder p = new DescriptionBuilder();SelectOperation.QueryParameters = new ItemList2<SelectOperation.QueryParameter>();int z = -1;int aa = -1;string ab = "0";string ac = "";string ae = "";string af = "";string ah = "";string ai = "";string aj = "";string ak = "";bool al = false;bool aq = !PayloadUtil.z(k,"messages") && !PayloadUtil.z(k,"files") && !PayloadUtil.z(k,"conversations") && !PayloadUtil.z(k,"events");if (!aq) {al = true;}aq = !al;if (!aq) {aq = !PayloadUtil.z(k,"files");if (!aq) {aq = PayloadUtil.IB(this.Engine.TJ("userid"));if (!aq) {aj = this.Engine.TJ("userid");ah = "users/"+aj+"/drive/root/children";}else{aq = PayloadUtil.IB(this.Engine.TJ("id"));if (!aq) {ak = this.Engine.TJ("id");ah = "me/drive/items/";}else{ah = "me/drive/root/children";}}}else{aq = PayloadUtil.IB(this.Engine.TJ("userid"));if (!aq) {aj = this.Engine.TJ("userid");ah = "users/"+aj+"/"+k;}else{aq = PayloadUtil.IB(this.Engine.TJ("groupid"));if (!aq) {ak = this.Engine.TJ("groupid");ah = "groups/";ai = "/"+k;aq = PayloadUtil.IB(this.Engine.TJ("id"));if (!aq) {ai = ai+"/"+this.Engine.TJ("id");}}else{aq = PayloadUtil.IB(this.Engine.TJ("parentfolderid"));if (!aq) {ak = this.Engine.TJ("parentfolderid");ah = "me/mailfolders/";ai = "/"+k;}else{aq = PayloadUtil.IB(this.Engine.TJ("id"));if (!aq) {ak = "/"+this.Engine.TJ("id");}ah = "me/"+k;aq = !PayloadUtil.z(k,"conversations");if (!aq) {
			// Reached only for conversations when no userid, groupid or parentfolderid was given.
			// The path chosen above checks userid, then groupid with an optional id after the
			// table, then parentfolderid, then falls back to me/{table}; for example messages with
			// parentfolderid inbox gives the url setting plus me/mailfolders/inbox/messages.
			string au = "500";
			string av = "Column {0} is required";
			object[] ar = new object[1];
			ar[0] = "GroupId";
			throw ErrorMessages.CreateException(au,av,ar);
		}}}}}p.gL(this.QueryParams.WZ("url")+ah+ak+ai);this.BaseUrl = p.ToString();}aq = PayloadUtil.IB(this.Engine.TJ("rows@next"));if (!aq) {string[] am = PayloadUtil.Xo(this.Engine.TJ("rows@next"),"|");ab = am[1];p = new DescriptionBuilder();p.gL(am[0]);}else{aq = !al;if (!aq) {aq = PayloadUtil.IB(j.WZ("Limit"));if (!aq) {z = int.Parse(j.WZ("Limit"));}aq = PayloadUtil.IB(j.WZ("Offset"));if (!aq) {aa = int.Parse(j.WZ("Offset"));}ac = j.WZ("ODataSelect");j.WZ("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");ae = j.WZ("ODataFilter");af = j.WZ("ODataOrderBy");aq = z==-1;if (!aq) {SelectOperation.QueryParameters.Add(new SelectOperation.QueryParameter("$top",PayloadUtil.IW(""+z)));}aq = aa==-1;if (!aq) {SelectOperation.QueryParameters.Add(new SelectOperation.QueryParameter("$skip",PayloadUtil.IW(""+aa)));}aq = PayloadUtil.IB(ac);if (!aq) {SelectOperation.QueryParameters.Add(new SelectOperation.QueryParameter("$select",PayloadUtil.IW(ac)));}aq = PayloadUtil.IB(ae);if (!aq) {aq = !PayloadUtil.z(k,"messages") && !PayloadUtil.z(k,"conversations") && !ae.Contains("endswith");if (!aq) {j.WZ("OFFICE365_SELECT");}else{aq = !PayloadUtil.z(k,"files") || !ae.Contains("contains");if (!aq) {j.WZ("OFFICE365_SELECT");}else{SelectOperation.QueryParameters.Add(new SelectOperation.QueryParameter("$filter",PayloadUtil.IW(ae)));}}}aq = PayloadUtil.IB(af);if (!aq) {SelectOperation.QueryParameters.Add(new SelectOperation.QueryParameter("$orderby",PayloadUtil.IW(af)));}}}aq = !al;if (!aq) {this.QueryParams.kg("query:table",k);this.QueryParams.kg("sysresults","TRUE");this.QueryParams.kg("connectionobject",this.Connection.WZ("connectionobject"));ConnectionInfo[] an = this.Engine.Ms(new LegacyGetColumnsOperation(),this.QueryParams);for (int ao = 0; ao<an.Length; ao++) {
				// Only messages, files, conversations and events reach this block; other tables go
				// to the inherited Initialize. Each column with an other:aggregate xpath is
				// recorded under aggregatexpaths# and its name under aggregatenames#.
				string ap = an[ao].WZ("other:aggregate");
				aq = PayloadUtil.IB(ap);
				if (!aq) {
					this.QueryParams.kg("aggregatexpaths#",ap);
					this.QueryParams.kg("aggregatenames#",an[ao].WZ("columnname"));
				}
			}this.QueryParams.kg("queryById",ak);
		// The options added above are $top and $skip from Limit and Offset, then $select, $filter
		// and $orderby; $filter is left out for messages and conversations, for filters using
		// endswith and for files filters using contains. When rows@next is present the list stays
		// empty, so the link before its | is sent as is.
		p.gL(SelectOperation.BuildQueryString());
		this.QueryParams.kg("url",p.ToString());
		// 0 on a first page; on a continuation it is the part after the | in rows@next.
		this.QueryParams.kg("resultsSoFar",ab);
		// -1 when no Limit was given or on a continuation page.
		this.QueryParams.kg("limit",""+z);
		this.QueryParams.kg("requesttype","GET");
		this.Engine.MO(new RestRequestAction(),this.QueryParams);
	}else{Initialize(f);}}public sealed class QueryParameter {
/// <summary>
/// Name/value pair stored exactly as given.
/// </summary>
public string Name;public string Value;public QueryParameter(string f,string h) {Name = f;Value = h;}}
public SelectOperation() {}}
 /// <summary>
 /// Sends a GET to a fixed contacts URL with the connection's OAuth settings; ConnectorRegistry
 /// registers this class under the TESTCONNECTION key.
 /// </summary>
 internal class GetContactsOperation : ODataOperationBase, IAction {public void Execute(ActionContext a) {Initialize(a);this.RequestSettings.kg("requesttype","GET");this.RequestSettings.kg("url","https://graph.microsoft.com/beta/contacts");a.Ms(new RestRequestAction(),this.RequestSettings);}public string GetDescription() {DescriptionBuilder a = new DescriptionBuilder();a.gL("<rsb:info                     desc='Executes a request against Office365.'>");a.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");a.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");a.gL("</rsb:info>");string d = a.ToString();return d;}
public GetContactsOperation() {}}
 /// <summary>
 /// Updates one item with PATCH. The default URL is Url plus me/{table}/{id}; files switches it to
 /// me/drive/items/{id}; conversations needs both id and groupid, else error 500, and uses
 /// groups/{groupid}/conversations/{id} with a BuildMessagePayload body, while every other table
 /// sends a BuildJsonPayload body. For example table contacts with id 7 PATCHes Url plus
 /// me/contacts/7.
 /// </summary>
 internal class UpdateOperation : ODataOperationBase, IAction {public void Execute(ActionContext a) {Initialize(a);ConnectionService d = (ConnectionService)a.Wn("language.service");ConnectionInfo f = d.TL("_query");string g = f.WZ("table");ConnectionInfo h = a.Tk();string k = h.WZ("id");string l = "";string n = "PATCH";string o = this.RequestSettings.WZ("Url");string p = o+"me/"+g+"/"+k;bool s = !PayloadUtil.z(g,"conversations");if (!s) {string q = a.TJ("groupid");s = !PayloadUtil.IB(k) && !PayloadUtil.IB(q);if (!s) {throw ErrorMessages.CreateException("500","Not enough parameters in the condition",new object[0]);}p = o+"groups/"+q+"/"+g+"/"+k;this.RequestSettings.kg("postdata",BuildMessagePayload());}else{s = !PayloadUtil.z(g,"files");if (!s) {l = "drive/items";p = o+"me/"+l+"/"+k;}this.RequestSettings.kg("postdata",this.BuildJsonPayload(g));}this.RequestSettings.kg("url",p);this.RequestSettings.kg("requesttype",n);this.Context.MO(new RestRequestAction(),this.RequestSettings);}public string GetDescription() {DescriptionBuilder a = new DescriptionBuilder();a.gL("<rsb:info                     desc='Executes a request against Hubspot.'>");a.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");a.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");a.gL("</rsb:info>");string d = a.ToString();return d;}
public UpdateOperation() {}}
 /// <summary>
 /// HandleCustomOption returns an empty string on every path, so GetQueryOption always ends in the
 /// base translator; the custom names act only through side effects.
 /// OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE clears emitBooleanEquality on this instance, and
 /// OFFICE365_SELECT checks the filter of the first non-null options node. ValidateFilter recurses
 /// through both sides of each LogicalFilter, so a LIKE anywhere in the tree is found.
 /// </summary>
 internal class OAuthQueryRewriter : ODataQueryTranslator {public override ItemList2<string> GetSupportedOptions() {ItemList2<string> d = base.GetSupportedOptions();ItemList2<string> e = d;return e;}public override string GetQueryOption(string d,QueryContext e) {string f = HandleCustomOption(d,e);string h;bool j = f != null && f.Length>0;if (!j) {f = base.GetQueryOption(d,e);}h = f;return h;}private string HandleCustomOption(string d,QueryContext e) {QueryOptionsNode f = e.y.C();bool j = !(f == null);if (!j) {f = e.y.X();j = !(f == null);if (!j) {f = e.y.i();j = !(f == null);if (!j) {f = e.y.j();}}}j = !StringUtil.F(d,"OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");if (!j) {this.emitBooleanEquality=false;}j = !StringUtil.F(d,"OFFICE365_SELECT");string h;if (!j) {h = this.ValidateFilterNode(f,e);}else{h = "";}return h;}private string ValidateFilterNode(QueryOptionsNode d,QueryContext e) {bool h = d.bit == null;if (!h) {this.ValidateFilter(d.bit,e.k);}string f = "";return f;}public void ValidateFilter(FilterExpression d,ItemList2<ColumnInfo> e) {bool n = !((object)d is LogicalFilter);if (!n) {LogicalFilter f = (LogicalFilter)((object)d);this.ValidateFilter(f.q,e);this.ValidateFilter(f.c,e);}else{ComparisonFilter h = (ComparisonFilter)((object)d);string j = h.I;n = !j.ToUpper().Equals("LIKE");if (!n) {
			// LIKE in any letter case is rejected, and the message names startswith, contains and
			// endswith instead.
			string s = "500";
			string w = "Operator {0} not supported";
			object[] p = new object[1];
			p[0] = "'startswith', 'contains', or 'endswith'";
			throw ErrorMessages.CreateException(s,w,p);
		}}}
public OAuthQueryRewriter() {}}
 /// <summary>
 /// Returns a new OAuthSchemaProvider, and with it a new rewriter, on each call.
 /// </summary>
 internal sealed class OAuthProviderFactory : dJ {public override ProviderBase CreateProvider() {ProviderBase a = new OAuthSchemaProvider();return a;}
public OAuthProviderFactory() {}}
 /// <summary>
 /// Static configuration shared by all users of the connector.
 /// </summary>
 internal class ConnectorRegistry {public static bool IsLegacyMode = false;public static bool UseCache = true;public static string[] ExcludedColumns = null;public static string[] IgnoredColumns = new string[0];
/// <summary>
/// Maps operation keys to the classes that handle them; filled by the static constructor.
/// </summary>
static public MessageMap<string,System.Type> OperationTypes = new MessageMap<string,System.Type>();
static public MessageMap<string,System.Type> Overrides = null;
static public Rc ConnectionProperties = new Rc();
/// <summary>
/// Runs once before the first use of ConnectorRegistry: registers the provider factory through
/// dS.t, adds the two OAuth connection properties and maps nine operation keys. TESTCONNECTION maps
/// to GetContactsOperation, so ConnectionTestOperation has no entry in this map.
/// </summary>
static ConnectorRegistry() {dS.t(new OAuthProviderFactory());ConnectionProperties.K("UseOAuth=*");ConnectionProperties.K("UseOAuthForSchemaQuery=true");OperationTypes.w("MELMETRO.OFFICE365ADOOPS.SELECT",typeof(SelectOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.INSERT",typeof(InsertOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.DELETE",typeof(DeleteOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.UPDATE",typeof(UpdateOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.TESTCONNECTION",typeof(GetContactsOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.EXECUTEOPERATION",typeof(ExecuteOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.EXECUTESEARCH",typeof(ExecuteSearchOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.GETCOLUMNS",typeof(GetColumnsOperation));OperationTypes.w("MELMETRO.OFFICE365ADOOPS.LISTENTITIES",typeof(ListEntitiesOperation));}
public ConnectorRegistry() {}}
 }
