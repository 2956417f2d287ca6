/*
 * A connection string builder that keeps each setting in several places at once: a per-platform
 * property manager (gh), the base DbConnectionStringBuilder dictionary under display names, and a
 * raw-input record (JAC). Names the manager rejects can still be kept in a separate string
 * dictionary if they are on a fixed lowercase list or start with "_persist_". Assigning
 * ConnectionString reads a platform name from the raw text and builds a fresh manager for it. The
 * text is then rewritten through ConnectionStringReader/ConnectionStringWriter and handed to the
 * base setter, which replays each pair through the indexer. Reading ConnectionString serializes
 * the manager's keywords first, then the stored undocumented values. Every lookup strips
 * whitespace and lowercases the key, so "Auth Scheme" and "authscheme" address the same setting.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.Versioning;
using System.Windows.Forms.Design;
using System.Web.UI.Design;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using dwo240f;


namespace ZenraRa { 
	/// <summary>
	/// Designers get property descriptors through RESTConnectionStringBuilderPropertySorter.
	/// DefaultProperty makes AuthScheme the property a grid selects first.
	/// </summary>
	[TypeConverter(typeof(RESTConnectionStringBuilderPropertySorter))]
	[DefaultProperty("AuthScheme")]
	public class RESTConnectionStringBuilder : DbConnectionStringBuilder { 
		/// <summary>
		/// Delegates to the string constructor with an empty string. Construction therefore takes
		/// the setter's empty branch: the base builder is cleared, and the Clear override then
		/// creates a default manager through PropertyManagerInternal.
		/// </summary>
		public RESTConnectionStringBuilder() : this("") {
		} 

		/// <summary>
		/// Per-platform manager holding the typed values that every public property reads and
		/// writes. A non-empty ConnectionString assignment replaces it. Otherwise it is created
		/// lazily with a null platform.
		/// </summary>
		private gh _platPropertyManager ; 
		/// <summary>
		/// Holds values for names the manager rejects but TrySetValue still accepts: listed names
		/// and "_persist_" keys. Values are stored as strings under lowercase, whitespace-free
		/// keys. The field is null until first use and set back to null by Clear.
		/// </summary>
		private Dictionary<string,string> _undocumentedProperties; 
		/// <summary>
		/// Record of the raw values passed through SetValue, keyed by the normalized name, so "Auth
		/// Scheme" is recorded as "authscheme". Clear drops it and the accessor below recreates it
		/// on demand.
		/// </summary>
		private JAC _userInputProperties ; 
		
		/// <summary>
		/// Hidden from property grids. Every property getter and setter goes through here, so a
		/// manager exists before any value is touched. The first access builds one with a null
		/// platform; a non-empty ConnectionString assignment later replaces it with one built for
		/// the detected platform.
		/// </summary>
		[Browsable(false)]
		internal gh PropertyManagerInternal {
			get { 
				if (_platPropertyManager == null)
					_platPropertyManager = gh.p(null) ; 
				return _platPropertyManager;
			} 
		} 

		/// <summary>
		/// Static and shared by all instances. It matches any run of whitespace, so "Cache
		/// Tolerance" and "CacheTolerance" reduce to the same key once lowercased.
		/// </summary>
		private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+"); 
		/// <summary>
		/// Cache for the Keys property, filled on its first read and reused afterwards.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null; 
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Assigns through the ConnectionString setter, so platform detection and per-pair
		/// validation happen during construction. An unsupported keyword in connString makes the
		/// constructor throw ArgumentException.
		/// </summary>
		public RESTConnectionStringBuilder(string connString) {
			ConnectionString = connString; 
		} 

		/// <summary>
		/// Declared with the same name as the base property, so it hides it rather than overriding
		/// it. Code holding a DbConnectionStringBuilder reference reaches the base getter and
		/// setter, not these.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// The writer collects pairs in the order they are added. Documented settings
				// therefore come out in the order of Keys, followed by the undocumented ones.
				ConnectionStringWriter builder = new dwo240f.ConnectionStringWriter();
				foreach (string keyword in Keys)
				{
					// Keywords are lowercased before lookup and output, so the emitted names are
					// lowercase whatever case Keys returns them in.
					string lowerKey = keyword.ToLowerInvariant();
					object value;
					// A pair is written only when ShouldSerialize agrees and TryGetValue resolves
					// the key. The value is then read again through the indexer and converted with
					// the invariant culture, so a bool is written as "True" or "False" and numbers
					// carry no culture-specific formatting.
					if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out value))
					{
						builder.o(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey],
							CultureInfo.InvariantCulture));
					}
				}
				// Undocumented names are emitted in the fixed list's order, and only when a value
				// was stored. "_persist_" keys are not on that list, so they are never written by
				// this getter.
				foreach (string keyword in ProviderUndocumentedPropertyList)
				{
					string lowerKey = keyword.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(lowerKey))
					{
						builder.o(lowerKey, UndocumentedProperties[lowerKey]);
					}
				} 
				// The string is rebuilt from current values on every read; nothing is cached
				// between reads.
				return builder.K();
			}
			set
			{
				// A null or empty string skips platform detection and keeps the current manager.
				// The base setter still clears every entry, which runs the Clear override on that
				// manager.
				if ((string.IsNullOrEmpty(value)))
				{
					base.ConnectionString = value;
					return;
				} 
				// The manager is rebuilt before any pair is applied, so the pairs that follow are
				// checked against the platform named in this string rather than the previous one.
				_platPropertyManager = gh.p(GetPlatform(value)); 
				// Each pair the reader yields is passed straight to the writer with its two parts
				// as read. The loop ends when the reader returns null. The rewritten text, not the
				// caller's raw string, is what the base class parses.
				ConnectionStringReader p = new ConnectionStringReader(value) ; 
				ConnectionStringWriter q = new ConnectionStringWriter() ; 
				ConnectionStringPair xt ; 
				while ((xt = p.a()) != null) q.o(xt.B, xt.S);
				// The base setter clears the builder, which runs the Clear override. It then
				// assigns each parsed pair through this class's indexer. One unsupported keyword
				// therefore makes the whole assignment throw ArgumentException.
				base.ConnectionString = q.K();
			}
		}

		/// <summary>
		/// Picks the platform name out of a raw connection string before any parsing, so the
		/// property manager can be built for that platform. The search for "EvdeFenApp" is
		/// case-sensitive and stops at the first match. The character right after the name must be
		/// a space or '='. That keeps a longer key that merely starts with the same letters from
		/// matching. If the name is absent, ends the string, or has nothing after '=', the result
		/// stays "odbc". Example: "User=a;EvdeFenApp=excel;Format=CSV" gives "excel".
		/// "EvdeFenApp=;User=a" gives "odbc".
		/// </summary>
		private static string GetPlatform(string connString) { 
			// Fallback platform, used whenever no usable "EvdeFenApp" value is found.
			string platform = "odbc"; 
			// Only the first occurrence is examined. If it fails the next-character check, for
			// example inside "EvdeFenAppX=...", later occurrences are not tried and the result
			// stays "odbc".
			int pIndex = connString.IndexOf ("EvdeFenApp"); 
			int pLength = "EvdeFenApp".Length ; 
			// The bounds check comes before the index read, so a string ending exactly in
			// "EvdeFenApp" returns "odbc" instead of throwing IndexOutOfRangeException.
			if (pIndex > -1 && pIndex + pLength < connString.Length && (connString[pIndex + pLength] == ' ' || connString[pIndex + pLength] == '=')) {
				// The search for ';' starts at the key, so the segment ends at the first semicolon
				// after it. A value containing ';' is cut at that point.
				int sIndex = connString.IndexOf(";", pIndex);
				string temp = string.Empty; 
				if (sIndex > -1) {
					temp = connString.Substring(pIndex, sIndex - pIndex);
				} 
				else {
					// No semicolon follows the key, so the segment runs to the end of the string.
					temp = connString.Substring(pIndex);
				} 
				// The first '=' inside the segment splits key from value. Whitespace around the
				// '=' is kept: "EvdeFenApp = x" yields " x", with its leading space.
				int eIndex = temp.IndexOf("=");
				// This check rejects a segment that ends right after '='. For "EvdeFenApp=json"
				// the '=' is at index 10 and the platform becomes "json", with no trimming or case
				// change.
				if (eIndex > -1 && eIndex + 1 < temp.Length) {
					platform = temp.Substring(eIndex + 1);
				} 
			} 
			return platform; 
		} 

		/// <summary>
		/// Builds the exception but does not throw it; the indexer's getter and setter throw it.
		/// The message comes from hN.j, given the format string and the keyword as its only
		/// argument.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException (hN.j("Keyword not supported: '{0}'", new object [] { keyword }));
		}

		/// <summary>
		/// Called by every public property setter with that property's display name, and by
		/// TrySetValue with the name the manager maps to. Property setters call it directly, so
		/// they skip the LA.Gh rejection that TrySetValue applies.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// A null value is stored as null rather than the empty string Convert.ToString would
			// return. Other values use the culture-sensitive Convert.ToString, so 600 becomes
			// "600" and true becomes "True".
			base[key] = value == null ? null : Convert.ToString(value); 
			// The input record is keyed by the normalized display name: "OAuth JWT Cert Type"
			// becomes "oauthjwtcerttype".
			string tmpKey = regex.Replace(key, string.Empty).ToLowerInvariant(); 
			// The raw, unconverted value is recorded. An int therefore stays a boxed int here,
			// while the base dictionary holds its string form.
			UserInputProperties.j(tmpKey, value); 
		}

		/// <summary>
		/// Lookup order is the manager, then the fixed undocumented list, then the "_persist_"
		/// prefix. The first source that recognizes the key wins, even if a later source also holds
		/// a value under that name.
		/// </summary>
		public override bool TryGetValue(string key, out object value) 
		{
			// Normalization runs before any source is consulted. A null key makes Regex.Replace
			// throw ArgumentNullException.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// When the manager recognizes the key, its out value is returned, whatever the
			// undocumented dictionary holds under the same name.
			if (PropertyManagerInternal.D(key, out value))
				return true;
			// A listed name counts as supported even when nothing is stored for it, so the indexer
			// returns null for it instead of throwing.
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}
				return true;
			}
			// Any key with this prefix is accepted.
			if (key.StartsWith("_persist_"))
			{
				// As with listed names, an unset "_persist_" key returns true with a null value,
				// so every such key reads as present.
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			// False here makes the indexer getter throw the "Keyword not supported" exception.
			return false;
		} 

		internal Dictionary<string,string> UndocumentedProperties { 
			get { 
				// Created on first access, so callers never see null, even right after Clear.
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>(); 
				}
				return _undocumentedProperties; } 
		} 
		
		internal JAC UserInputProperties { 
			get { 
				// Recreated lazily in the same way after Clear sets the field to null.
				if (_userInputProperties == null) {
					_userInputProperties = new JAC(); 
				} 
				return _userInputProperties ; } 
		} 
		
		private List<string> _providerUndocumentedPropertyList ; 
		private List<string> ProviderUndocumentedPropertyList {
			get { 
				// Built once per instance on first use. Clear does not reset it, since its
				// contents are fixed.
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				} 
				return _providerUndocumentedPropertyList ; } 
		} 

		/// <summary>
		/// Returns a new list on each call. Every name is lowercase and contains no whitespace,
		/// matching the normalized keys it is compared with; "serialization.format" keeps its dot,
		/// because normalization only strips whitespace. C# rejects an array whose declared length
		/// (159) differs from its initializer count, so adding a name also means raising that
		/// number.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			List<string> list = new List<string>(); 
			string[] undocumentedProperties = new string[159] { "accept", "acceptcontenttype", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "azureaccount", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "checkpromptmode", "class", "columnprefixdelimiter", "connectiontype", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepaging", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "encodepostdata", "errormsgxpath", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "followredirects", "generateschemaoptions", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignorecontenttype", "ignoretypeerrors", "includeresourcecolumns", "includesubdirectories", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "keycolumnname", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pathdelimiter", "pli", "preferreddateformats", "preferredtimeformats", "prefixcolumns", "preloaddatalocation", "profile", "profilesettings", "prompt", "providerpermissions", "pushkeycolumn", "pushrowsfornullrepeat", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "resultcodexpath", "resultsuccesscode", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sharepointurl", "sorttablecolumns", "sorttablecolumnsordinal", "sqldbmsname", "sslcert", "ssopassword", "ssoprovider", "ssouser", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "tableidentificationoptions", "tablename", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "urirequestbody", "urirequestcontenttype", "urirequestmethod", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useec2roles", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "usesso", "validatestoredprocedureparameters", "webservertimeout" } ; 
			// The list is built from a copy of the array's elements, so changing one returned list
			// does not affect later calls.
			list = new List<string>(undocumentedProperties) ; 
			return list; 
		} 
		
		/// <summary>
		/// Accepts a key in three ways, mirroring TryGetValue: through the manager, through the
		/// fixed list, or through the "_persist_" prefix. A false result leads the indexer setter
		/// to throw.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant(); 
			// When the manager accepts the key and value, W supplies the name used for both the
			// base dictionary and the input record.
			if (PropertyManagerInternal.J(key, value)) {
				string tmpKey = PropertyManagerInternal.W(key); 
				// If LA.Gh returns true for the mapped name, the set is refused and the indexer
				// throws, even though J has already accepted the value. SetValue is not reached in
				// that case.
				if (LA.Gh(tmpKey))
				{
					return false; 
				}
				SetValue(tmpKey, value);
				return true;
			} 
			else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
				// Values are stored as strings. A repeated key overwrites the earlier value, and a
				// null value becomes the empty string through Convert.ToString.
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value); 
				} 
				else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				} 
				return true; 
			} 
			return false; 
		} 

		/// <summary>
		/// The getter and setter both throw ArgumentException ("Keyword not supported") for a key
		/// that is neither a platform key, an undocumented name nor a "_persist_" key.
		/// </summary>
		public override object this[string key] {
			// Reads go through TryGetValue, so any spelling that normalizes alike ("Auth Scheme",
			// "authscheme", "AUTH SCHEME") reaches the same setting.
			get { 
				object propVal = null; 
				if (TryGetValue(key, out propVal)) return propVal; 
				throw InvalidKeyword(key); 
			} 
			set { 
				// Writes go through TrySetValue. The base ConnectionString setter uses this same
				// path for each parsed pair.
				if (!TrySetValue (key, value)) throw InvalidKeyword(key) ; 		
			} 
		} 
		
		/// <summary>
		/// Only the manager's keywords are listed here. Undocumented and "_persist_" names never
		/// appear, though the indexer accepts them.
		/// </summary>
		public override System.Collections.ICollection Keys {
			get { 
				// Built from whichever manager exists at the first read and then kept for the
				// instance. Later ConnectionString assignments that replace the manager do not
				// rebuild it.
				if(_validKeyWords == null) { 
					List<string> validKeyWords = PropertyManagerInternal.B() ; 
					// The read-only wrapper sits over an array copy of B()'s list, so later
					// changes to that list do not show through Keys.
					_validKeyWords = new ReadOnlyCollection<string>(validKeyWords.ToArray()) ; 
				} 
				return _validKeyWords; }
		} 

		public override void Clear() {
			// The base dictionary is emptied first, then the manager's u() runs, then both side
			// stores are dropped for lazy recreation. The manager object and the Keys cache are
			// kept.
			base.Clear();
			PropertyManagerInternal.u(); 
			_undocumentedProperties = null; 
			_userInputProperties = null;
		} 
		public override bool Remove(string key)
		{
			// Undocumented entries are checked first. A name held there is removed from that
			// dictionary only, and the base dictionary and manager are left untouched.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// For manager keys, W maps the normalized name to the name SetValue stored under. If
			// there is no mapping, the caller's raw key is used as given, not its normalized form.
			string displayName = PropertyManagerInternal.W(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// J is called only if the base dictionary actually removed the key. The method returns
			// true only when both steps succeed.
			if (base.Remove(key) && PropertyManagerInternal.J(key))
			{
				return true;
			} 
			return false;
		}
		public override bool ContainsKey(string keyword)
		{
			// The manager is asked with the keyword exactly as given, without the whitespace and
			// case normalization the other members apply. Values held only in the undocumented
			// dictionary are not consulted.
			if (PropertyManagerInternal.V(keyword))
			{
				return true;
			}
			return base.ContainsKey(keyword);
		} 
		
		/// <summary>
		/// RefreshProperties.All makes a property grid re-read every property after this one
		/// changes. DefaultValue lets the grid tell an edited value from the default.
		/// </summary>
		[CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Access Key")]
		[DescriptionAttribute("Your account access key. This value is accessible from your security credentials page.")]
		[DefaultValueAttribute("")]
		[RefreshProperties(RefreshProperties.All)]
		public string AccessKey {
			get { return PropertyManagerInternal.U; } 
			// The manager field is written first and SetValue second. If the manager assignment
			// throws, the base dictionary and the input record keep their old values.
			set { PropertyManagerInternal.U = value; SetValue("Access Key", value);}
		}
		[DescriptionAttribute("The API Key used to identify the user to IBM Cloud.")]
		[DisplayNameAttribute("Api Key")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Authentication")]
		public string ApiKey {
			get { return PropertyManagerInternal.ra; } 
			// The getter reads the manager field, not the base dictionary, so the value returned
			// is whatever the manager holds after a ConnectionString assignment.
			set { PropertyManagerInternal.ra = value; SetValue("Api Key", value);}
		}
		[CategoryAttribute("OAuth")]
		[DisplayNameAttribute("Auth Key")]
		[DescriptionAttribute("The authentication secret used to request and obtain the OAuth Access Token.")]
		[DefaultValueAttribute("")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthKey {
			get { return PropertyManagerInternal.i; } 
			// Recorded in the input record under "authkey", and in the base dictionary under the
			// display name "Auth Key".
			set { PropertyManagerInternal.i = value; SetValue("Auth Key", value);}
		}
		[CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Authorization Header Prefix")]
		[DescriptionAttribute("Value that will be prepended to the secret for the Authorization header.")]
		[DefaultValueAttribute("")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthorizationHeaderPrefix {
			get { return PropertyManagerInternal.v; } 
			// Normalized key "authorizationheaderprefix". The string is forwarded unchanged,
			// including any trailing space the caller supplies.
			set { PropertyManagerInternal.v = value; SetValue("Authorization Header Prefix", value);}
		}
		[CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Auth Scheme")]
		[DescriptionAttribute("The type of authentication to use when connecting to remote services.")]
		[DefaultValueAttribute("")]
		[CandidateValueAttribute("AwsRootKeys,AwsEC2Roles,AwsIAMRoles,ADFS,Okta,PingFederate,AwsTempCredentials,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert,AccessKey,AzureStorageSAS,HMAC,OAuth,Basic,OneLogin,SFTP,None,Negotiate,OAuthClient,OAuthJWT,OAuthPKCE,GCPInstanceAccount,Digest,OAuthPassword,")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string AuthScheme {
			get { return PropertyManagerInternal.j; } 
			// The setter applies no check of its own against the candidate list; any string, such
			// as "Basic", is forwarded as given. Only the designer converter offers the listed
			// choices.
			set { PropertyManagerInternal.j = value; SetValue("Auth Scheme", value);}
		}
		[DisplayNameAttribute("Auth Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The authentication token used to request and obtain the OAuth Access Token.")]
		[DefaultValueAttribute("")]
		public string AuthToken {
			get { return PropertyManagerInternal.H; } 
			// Input-record key "authtoken". A null assignment leaves null in the base dictionary
			// rather than an empty string.
			set { PropertyManagerInternal.H = value; SetValue("Auth Token", value);}
		}
		[DisplayNameAttribute("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValueAttribute(false)]
		public bool AutoCache {
			get { return PropertyManagerInternal.rb; } 
			// A bool: SetValue stores "True" or "False" under "Auto Cache", while the input record
			// keeps the boxed bool under "autocache".
			set { PropertyManagerInternal.rb = value; SetValue("Auto Cache", value);}
		}
		[DisplayNameAttribute("AWS Access Key")]
		[RefreshProperties(RefreshProperties.All)]
		[DescriptionAttribute("Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[MyBrowsable()]
		[CategoryAttribute("AWS Authentication")]
		[DefaultValueAttribute("")]
		public string AWSAccessKey {
			get { return PropertyManagerInternal.X; } 
			// Normalized key "awsaccesskey". MyBrowsable is a custom attribute applied to a subset
			// of properties; this setter behaves like the rest.
			set { PropertyManagerInternal.X = value; SetValue("AWS Access Key", value);}
		}
		[DisplayNameAttribute("AWS Credentials File")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("The path to the AWS Credentials File to be used for authentication.")]
		[DefaultValueAttribute("")]
		public string AWSCredentialsFile {
			get { return PropertyManagerInternal.d; } 
			// FileSelector only affects design-time editing. The setter forwards whatever path
			// string it gets, with no existence check in this class.
			set { PropertyManagerInternal.d = value; SetValue("AWS Credentials File", value);}
		}
		[DisplayNameAttribute("AWS Credentials File Profile")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The name of the profile to be used from the supplied AWSCredentialsFile.")]
		[DefaultValueAttribute("default")]
		public string AWSCredentialsFileProfile {
			get { return PropertyManagerInternal.R; } 
			// The declared default is "default". Assigning an empty string still forwards the
			// empty string, because the default attribute does not change the setter's behaviour.
			set { PropertyManagerInternal.R = value; SetValue("AWS Credentials File Profile", value);}
		}
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[MyBrowsable()]
		[DisplayNameAttribute("AWS External Id")]
		[DescriptionAttribute("A unique identifier that might be required when you assume a role in another account.")]
		[DefaultValueAttribute("")]
		public string AWSExternalId {
			get { return PropertyManagerInternal.a; } 
			// Input-record key "awsexternalid". The value passes through SetValue's
			// culture-sensitive conversion, which leaves a string unchanged.
			set { PropertyManagerInternal.a = value; SetValue("AWS External Id", value);}
		}
		[DisplayNameAttribute("AWS Principal ARN")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The ARN of the SAML Identity provider in your AWS account.")]
		[DefaultValueAttribute("")]
		public string AWSPrincipalARN {
			get { return PropertyManagerInternal.S; } 
			// Normalized key "awsprincipalarn". The value reaches the manager before the base
			// dictionary sees it.
			set { PropertyManagerInternal.S = value; SetValue("AWS Principal ARN", value);}
		}
		[DisplayNameAttribute("AWS Region")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[MyBrowsable()]
		[DescriptionAttribute("The hosting region for your Amazon Web Services.")]
		[DefaultValueAttribute("NORTHERNVIRGINIA")]
		[CandidateValueAttribute("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string AWSRegion {
			get { return PropertyManagerInternal.t; } 
			// The candidate list and converter serve the designer only; this setter forwards any
			// region string unchanged, for example "OREGON".
			set { PropertyManagerInternal.t = value; SetValue("AWS Region", value);}
		}
		[DisplayNameAttribute("AWS Role ARN")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The Amazon Resource Name of the role to use when authenticating.")]
		[DefaultValueAttribute("")]
		public string AWSRoleARN {
			get { return PropertyManagerInternal.P; } 
			// Normalized key "awsrolearn". Like the other string properties, a null value reaches
			// the manager field as null.
			set { PropertyManagerInternal.P = value; SetValue("AWS Role ARN", value);}
		}
		[DisplayNameAttribute("AWS Secret Key")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[DefaultValueAttribute("")]
		public string AWSSecretKey {
			get { return PropertyManagerInternal.y; } 
			// Stored in plain form in the base dictionary under "AWS Secret Key", with
			// input-record key "awssecretkey".
			set { PropertyManagerInternal.y = value; SetValue("AWS Secret Key", value);}
		}
		[DisplayNameAttribute("AWS Session Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("Your AWS session token.")]
		[DefaultValueAttribute("")]
		public string AWSSessionToken {
			get { return PropertyManagerInternal.w; } 
			// Input-record key "awssessiontoken". The getter returns the manager's current field
			// value.
			set { PropertyManagerInternal.w = value; SetValue("AWS Session Token", value);}
		}
		[DisplayNameAttribute("AWS Web Identity Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.")]
		[DefaultValueAttribute("")]
		public string AWSWebIdentityToken {
			get { return PropertyManagerInternal.K; } 
			// Normalized key "awswebidentitytoken". The display name contains spaces, but the
			// input record stores it without them.
			set { PropertyManagerInternal.K = value; SetValue("AWS Web Identity Token", value);}
		}
		[DisplayNameAttribute("Azure Access Key")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("The storage key associated with your Azure account.")]
		[DefaultValueAttribute("")]
		public string AzureAccessKey {
			get { return PropertyManagerInternal.Q; } 
			// Input-record key "azureaccesskey". The base dictionary receives the same string.
			set { PropertyManagerInternal.Q = value; SetValue("Azure Access Key", value);}
		}
		[DisplayNameAttribute("Azure Environment")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
		[CandidateValueAttribute("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		[DefaultValueAttribute("GLOBAL")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string AzureEnvironment {
			get { return PropertyManagerInternal.l; } 
			// The declared default is "GLOBAL". The setter itself accepts values outside the
			// candidate list and forwards them.
			set { PropertyManagerInternal.l = value; SetValue("Azure Environment", value);}
		}
		[DisplayNameAttribute("Azure Shared Access Signature")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("A shared access key signature that may be used for authentication.")]
		[DefaultValueAttribute("")]
		public string AzureSharedAccessSignature {
			get { return PropertyManagerInternal.f; } 
			// Normalized key "azuresharedaccesssignature". The value is kept as the caller gave
			// it.
			set { PropertyManagerInternal.f = value; SetValue("Azure Shared Access Signature", value);}
		}
		[DisplayNameAttribute("Azure Storage Account")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("The name of your Azure storage account.")]
		[DefaultValueAttribute("")]
		public string AzureStorageAccount {
			get { return PropertyManagerInternal.G; } 
			// Input-record key "azurestorageaccount".
			set { PropertyManagerInternal.G = value; SetValue("Azure Storage Account", value);}
		}
		[DisplayNameAttribute("Azure Tenant")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("Identifies the REST tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
		[DefaultValueAttribute("")]
		public string AzureTenant {
			get { return PropertyManagerInternal.o; } 
			// Normalized key "azuretenant". The tenant string is stored without change.
			set { PropertyManagerInternal.o = value; SetValue("Azure Tenant", value);}
		}
		[DisplayNameAttribute("Backwards Compatibility Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Set BackwardsCompatibilityMode to true to use the XML/JSON functionality and features available in the 2017 version.")]
		[DefaultValueAttribute(false)]
		public bool BackwardsCompatibilityMode {
			get { return PropertyManagerInternal.c; } 
			// A bool written as "True" or "False" by SetValue. In ConnectionString output it
			// appears under its lowercased keyword, provided Keys lists it.
			set { PropertyManagerInternal.c = value; SetValue("Backwards Compatibility Mode", value);}
		}
		[DisplayNameAttribute("Batch Size")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[DefaultValueAttribute(0)]
		public int BatchSize {
			get { return PropertyManagerInternal.re; } 
			// An int. 0 is the declared default and is stored as "0"; negative values are
			// converted by the culture-sensitive Convert.ToString.
			set { PropertyManagerInternal.re = value; SetValue("Batch Size", value);}
		}
		[DisplayNameAttribute("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Schema")]
		[DescriptionAttribute("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[DefaultValueAttribute("")]
		public string BrowsableSchemas {
			get { return PropertyManagerInternal.N; } 
			// Normalized key "browsableschemas". A comma list such as "SchemaA,SchemaB" is stored
			// as a single string.
			set { PropertyManagerInternal.N = value; SetValue("Browsable Schemas", value);}
		}
		[DisplayNameAttribute("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("The connection string for the specified cache database.")]
		[DefaultValueAttribute("")]
		public string CacheConnection {
			get { return PropertyManagerInternal.M; } 
			// The value is itself a connection string. Stored as given, it keeps its inner ';' and
			// '=' characters in both stores.
			set { PropertyManagerInternal.M = value; SetValue("Cache Connection", value);}
		}
		[DisplayNameAttribute("Cache Driver")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DefaultValueAttribute("")]
		public string CacheDriver {
			get { return PropertyManagerInternal.rj; } 
			// Input-record key "cachedriver".
			set { PropertyManagerInternal.rj = value; SetValue("Cache Driver", value);}
		}
		[DisplayNameAttribute("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
		[DefaultValueAttribute("%APPDATA%\\EvdeFen\\REST Data Provider")]
		public string CacheLocation {
			get { return PropertyManagerInternal.E; } 
			// FolderSelector is for design-time editing. The default text keeps "%APPDATA%"
			// unexpanded, and the setter does no expansion either.
			set { PropertyManagerInternal.E = value; SetValue("Cache Location", value);}
		}
		[DisplayNameAttribute("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("Determines whether the provider caches table metadata to a file-based cache database.")]
		[DefaultValueAttribute(false)]
		public bool CacheMetadata {
			get { return PropertyManagerInternal.rn; } 
			// A bool stored as "True" or "False" under "Cache Metadata", with input-record key
			// "cachemetadata".
			set { PropertyManagerInternal.rn = value; SetValue("Cache Metadata", value);}
		}
		[DisplayNameAttribute("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[DefaultValueAttribute("")]
		public string CacheProvider {
			get { return PropertyManagerInternal.Z; } 
			// Normalized key "cacheprovider".
			set { PropertyManagerInternal.Z = value; SetValue("Cache Provider", value);}
		}
		[DisplayNameAttribute("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("The tolerance, in seconds, for stale data in the specified cache database.")]
		[DefaultValueAttribute(600)]
		public int CacheTolerance {
			get { return PropertyManagerInternal.rt; } 
			// An int whose declared default is 600. Assigning 600 stores "600" in the base
			// dictionary and the boxed int 600 in the input record.
			set { PropertyManagerInternal.rt = value; SetValue("Cache Tolerance", value);}
		}
		[DisplayNameAttribute("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The URL users return to after authenticating to REST via OAuth.")]
		[DefaultValueAttribute("")]
		public string CallbackURL {
			get { return PropertyManagerInternal.BU; } 
			// Normalized key "callbackurl". The URL is stored verbatim.
			set { PropertyManagerInternal.BU = value; SetValue("Callback URL", value);}
		}
		[DisplayNameAttribute("Charset")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the session character set for encoding and decoding character data transferred to and from the REST file. The default value is UTF-8.")]
		[DefaultValueAttribute("UTF-8")]
		public string Charset {
			get { return PropertyManagerInternal.BB; } 
			// The declared default is "UTF-8". Any charset name passes through the setter without
			// validation here.
			set { PropertyManagerInternal.BB = value; SetValue("Charset", value);}
		}
		[DisplayNameAttribute("Client Culture")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
		[DefaultValueAttribute("")]
		public string ClientCulture {
			get { return PropertyManagerInternal.Bi; } 
			// Input-record key "clientculture". The value is held as a string; this class never
			// parses it as a culture.
			set { PropertyManagerInternal.Bi = value; SetValue("Client Culture", value);}
		}
		[DisplayNameAttribute("Credentials Location")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("The location of the settings file where MFA credentials are saved.")]
		[DefaultValueAttribute("%APPDATA%\\EvdeFen\\REST Data Provider\\CredentialsFile.txt")]
		public string CredentialsLocation {
			get { return PropertyManagerInternal.Bv; } 
			// FileSelector applies at design time only. The default path text is stored without
			// expansion.
			set { PropertyManagerInternal.Bv = value; SetValue("Credentials Location", value);}
		}
		[DisplayNameAttribute("Culture")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
		[DefaultValueAttribute("")]
		public string Culture {
			get { return PropertyManagerInternal.Bj; } 
			// Normalized key "culture". Like ClientCulture, it is kept as plain text in this
			// class.
			set { PropertyManagerInternal.Bj = value; SetValue("Culture", value);}
		}
		[DisplayNameAttribute("Custom Headers")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies additional HTTP headers to append to the request headers created from other properties, such as ContentType and From. Use this property to customize requests for specialized or nonstandard APIs.")]
		[DefaultValueAttribute("")]
		public string CustomHeaders {
			get { return PropertyManagerInternal.BH; } 
			// MultilineStringEditor lets the designer enter several lines. Embedded line breaks
			// are kept in the stored string.
			set { PropertyManagerInternal.BH = value; SetValue("Custom Headers", value);}
		}
		[DisplayNameAttribute("Custom Url Params")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("A string of custom URL parameters to be included with the HTTP request, in the form field1=value1&field2=value2&field3=value3.")]
		[DefaultValueAttribute("")]
		public string CustomUrlParams {
			get { return PropertyManagerInternal.BX; } 
			// An '&'-joined string such as "field1=value1&field2=value2" is stored as one value
			// under "customurlparams".
			set { PropertyManagerInternal.BX = value; SetValue("Custom Url Params", value);}
		}
		[DisplayNameAttribute("Data Model")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Specifies the data model to use when parsing XML/JSON documents and generating the database metadata.")]
		[DefaultValueAttribute("Document")]
		[CandidateValueAttribute("Document,FlattenedDocuments,Relational")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string DataModel {
			get { return PropertyManagerInternal.Bd; } 
			// The declared default is "Document". The setter forwards any model name without
			// checking the candidate list.
			set { PropertyManagerInternal.Bd = value; SetValue("Data Model", value);}
		}
		[DisplayNameAttribute("Data Source")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[MyBrowsable()]
		[DescriptionAttribute("This property specifies a URI for the resource location.")]
		[DefaultValueAttribute("")]
		public string DataSource {
			get { return PropertyManagerInternal.BR; } 
			// FileSelector only shapes design-time editing. The input-record key is "datasource",
			// with the space removed.
			set { PropertyManagerInternal.BR = value; SetValue("Data Source", value);}
		}
		[DisplayNameAttribute("Default Domain")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property is used for the Oracle Database Gateway for ODBC.")]
		[DefaultValueAttribute("")]
		public string DefaultDomain {
			get { return PropertyManagerInternal.Ba; } 
			// Normalized key "defaultdomain".
			set { PropertyManagerInternal.Ba = value; SetValue("Default Domain", value);}
		}
		[DisplayNameAttribute("Directory Retrieval Depth")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Limit the subfolders recursively scanned when IncludeSubdirectories is enabled.")]
		[DefaultValueAttribute("-1")]
		public string DirectoryRetrievalDepth {
			get { return PropertyManagerInternal.BS; } 
			// A string property whose declared default is "-1". It is stored as text, so "-1" and
			// numeric values alike go through unchanged.
			set { PropertyManagerInternal.BS = value; SetValue("Directory Retrieval Depth", value);}
		}
		[DisplayNameAttribute("Enable Foreign Key Detection")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Whether to detect the foreign keys in ODBC.")]
		[DefaultValueAttribute(false)]
		public bool EnableForeignKeyDetection {
			get { return PropertyManagerInternal.rx; } 
			// A bool stored as "True" or "False" under its display name, with input-record key
			// "enableforeignkeydetection".
			set { PropertyManagerInternal.rx = value; SetValue("Enable Foreign Key Detection", value);}
		}
		[DisplayNameAttribute("Exclude Files")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Comma-separated list of file extensions to exclude from the set of the files modeled as tables.")]
		[DefaultValueAttribute("")]
		public string ExcludeFiles {
			get { return PropertyManagerInternal.Bt; } 
			// Normalized key "excludefiles". The comma list is not split here.
			set { PropertyManagerInternal.Bt = value; SetValue("Exclude Files", value);}
		}
		[DisplayNameAttribute("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DescriptionAttribute("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
			get { return PropertyManagerInternal.BP; } 
			// PasswordPropertyText masks the value in a property grid. The base dictionary and
			// input record still hold it unmasked.
			set { PropertyManagerInternal.BP = value; SetValue("Firewall Password", value);}
		}
		[DisplayNameAttribute("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DescriptionAttribute("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValueAttribute(0)]
		public int FirewallPort {
			get { return PropertyManagerInternal.rz; } 
			// An int with declared default 0, stored as "0".
			set { PropertyManagerInternal.rz = value; SetValue("Firewall Port", value);}
		}
		[DisplayNameAttribute("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DescriptionAttribute("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[DefaultValueAttribute("")]
		public string FirewallServer {
			get { return PropertyManagerInternal.By; } 
			// Input-record key "firewallserver".
			set { PropertyManagerInternal.By = value; SetValue("Firewall Server", value);}
		}
		[DisplayNameAttribute("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DescriptionAttribute("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[DefaultValueAttribute("NONE")]
		[CandidateValueAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string FirewallType {
			get { return PropertyManagerInternal.Bw; } 
			// The declared default is "NONE". The candidate values "NONE", "TUNNEL", "SOCKS4" and
			// "SOCKS5" are offered by the converter, not enforced by this setter.
			set { PropertyManagerInternal.Bw = value; SetValue("Firewall Type", value);}
		}
		[DisplayNameAttribute("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DescriptionAttribute("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DefaultValueAttribute("")]
		public string FirewallUser {
			get { return PropertyManagerInternal.BK; } 
			// Normalized key "firewalluser".
			set { PropertyManagerInternal.BK = value; SetValue("Firewall User", value);}
		}
		[DisplayNameAttribute("Flatten Arrays")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("By default, nested arrays are returned as strings of XML/JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
		[DefaultValueAttribute("")]
		public string FlattenArrays {
			get { return PropertyManagerInternal.BQ; } 
			// A string property: a count such as "2" is kept as text, so a non-numeric value is
			// not rejected in this class.
			set { PropertyManagerInternal.BQ = value; SetValue("Flatten Arrays", value);}
		}
		[DisplayNameAttribute("Flatten Objects")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of XML/JSON.")]
		[DefaultValueAttribute(true)]
		public bool FlattenObjects {
			get { return PropertyManagerInternal.th; } 
			// A bool whose declared default is true. Setting false stores "False" under "Flatten
			// Objects".
			set { PropertyManagerInternal.th = value; SetValue("Flatten Objects", value);}
		}
		[DisplayNameAttribute("FMT")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("CSV")]
		[DescriptionAttribute("The format used to parse all CSV files.")]
		[DefaultValueAttribute("CsvDelimited")]
		public string FMT {
			get { return PropertyManagerInternal.Bl; } 
			// The display name "FMT" normalizes to "fmt".
			set { PropertyManagerInternal.Bl = value; SetValue("FMT", value);}
		}
		[DisplayNameAttribute("Folder Id")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("The ID of a folder in Google Drive. If set, the resource location specified by the URI is relative to the Folder ID for all operations.")]
		[DefaultValueAttribute("")]
		public string FolderId {
			get { return PropertyManagerInternal.Bf; } 
			// Normalized key "folderid".
			set { PropertyManagerInternal.Bf = value; SetValue("Folder Id", value);}
		}
		[DisplayNameAttribute("Format")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The Format property specifies the format reported by the data source.")]
		[DefaultValueAttribute("JSON")]
		[CandidateValueAttribute("XML,JSON,CSV")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string Format {
			get { return PropertyManagerInternal.BG; } 
			// The declared default is "JSON". The setter forwards whatever string it is given,
			// whether or not it is in the list.
			set { PropertyManagerInternal.BG = value; SetValue("Format", value);}
		}
		[DisplayNameAttribute("Generate Schema Files")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Indicates the user preference as to when schemas should be generated and saved.")]
		[DefaultValueAttribute("Never")]
		[CandidateValueAttribute("Never,OnUse,OnStart,OnCreate")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string GenerateSchemaFiles {
			get { return PropertyManagerInternal.Bo; } 
			// The declared default is "Never". The candidate list is applied by the designer
			// converter only.
			set { PropertyManagerInternal.Bo = value; SetValue("Generate Schema Files", value);}
		}
		[DisplayNameAttribute("Impersonate User Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Authentication")]
		[DescriptionAttribute("Specify the type of the user impersonation. It should be whether the User mode or the Admin mode.")]
		[DefaultValueAttribute("User")]
		[CandidateValueAttribute("User,Admin")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string ImpersonateUserMode {
			get { return PropertyManagerInternal.BN; } 
			// Input-record key "impersonateusermode".
			set { PropertyManagerInternal.BN = value; SetValue("Impersonate User Mode", value);}
		}
		[DisplayNameAttribute("Include Column Headers")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("CSV")]
		[DescriptionAttribute("Whether to get column names from the first line of CSV files.")]
		[DefaultValueAttribute(true)]
		public bool IncludeColumnHeaders {
			get { return PropertyManagerInternal.F; } 
			// A bool whose declared default is true. Assigning false records "False" in the base
			// dictionary.
			set { PropertyManagerInternal.F = value; SetValue("Include Column Headers", value);}
		}
		[DisplayNameAttribute("Include Dropbox Team Resources")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Indicates if you want to include Dropbox team files and folders.")]
		[DefaultValueAttribute(false)]
		public bool IncludeDropboxTeamResources {
			get { return PropertyManagerInternal.x; } 
			// A bool stored as "True" or "False"; normalized key "includedropboxteamresources".
			set { PropertyManagerInternal.x = value; SetValue("Include Dropbox Team Resources", value);}
		}
		[DisplayNameAttribute("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValueAttribute(false)]
		public bool IncludeDualTable {
			get { return PropertyManagerInternal.ti; } 
			// A bool; input-record key "includedualtable".
			set { PropertyManagerInternal.ti = value; SetValue("Include Dual Table", value);}
		}
		[DisplayNameAttribute("Include Files")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Comma-separated list of file extensions to include into the set of the files modeled as tables.")]
		[DefaultValueAttribute("")]
		public string IncludeFiles {
			get { return PropertyManagerInternal.BM; } 
			// Normalized key "includefiles". Like ExcludeFiles, the comma list is stored unsplit.
			set { PropertyManagerInternal.BM = value; SetValue("Include Files", value);}
		}
		[DisplayNameAttribute("Include Items From All Drives")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Whether Google Drive shared drive items should be included in results. If not present or set to false, then shared drive items are not returned.")]
		[DefaultValueAttribute(false)]
		public bool IncludeItemsFromAllDrives {
			get { return PropertyManagerInternal.tj; } 
			// A bool; normalized key "includeitemsfromalldrives".
			set { PropertyManagerInternal.tj = value; SetValue("Include Items From All Drives", value);}
		}
		[DisplayNameAttribute("Initiate OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[DefaultValueAttribute("GETANDREFRESH")]
		[CandidateValueAttribute("OFF,REFRESH,GETANDREFRESH")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string InitiateOAuth {
			get { return PropertyManagerInternal.Bc; } 
			// The declared default is "GETANDREFRESH". Values outside the candidate list are still
			// forwarded to the manager.
			set { PropertyManagerInternal.Bc = value; SetValue("Initiate OAuth", value);}
		}
		[DisplayNameAttribute("JSON Format")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Specifies the format of the JSON document. Only has an effect when Format is set to JSON.")]
		[DefaultValueAttribute("JSON")]
		[CandidateValueAttribute("JSON,JSONRows,LDJSON")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string JSONFormat {
			get { return PropertyManagerInternal.BE; } 
			// Input-record key "jsonformat". The value is not checked against "JSON", "JSONRows"
			// or "LDJSON" here.
			set { PropertyManagerInternal.BE = value; SetValue("JSON Format", value);}
		}
		[DisplayNameAttribute("Kerberos KDC")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[DefaultValueAttribute("")]
		public string KerberosKDC {
			get { return PropertyManagerInternal.BZ; } 
			// Normalized key "kerberoskdc".
			set { PropertyManagerInternal.BZ = value; SetValue("Kerberos KDC", value);}
		}
		[DisplayNameAttribute("Kerberos Keytab File")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[DefaultValueAttribute("")]
		public string KerberosKeytabFile {
			get { return PropertyManagerInternal.iU; } 
			// Input-record key "kerberoskeytabfile". This property has no file editor attribute,
			// so the designer shows a plain text field.
			set { PropertyManagerInternal.iU = value; SetValue("Kerberos Keytab File", value);}
		}
		[DisplayNameAttribute("Kerberos Realm")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The Kerberos Realm used to authenticate the user.")]
		[DefaultValueAttribute("")]
		public string KerberosRealm {
			get { return PropertyManagerInternal.iB; } 
			// Normalized key "kerberosrealm".
			set { PropertyManagerInternal.iB = value; SetValue("Kerberos Realm", value);}
		}
		[DisplayNameAttribute("Kerberos Service KDC")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The Kerberos KDC of the service.")]
		[DefaultValueAttribute("")]
		public string KerberosServiceKDC {
			get { return PropertyManagerInternal.ii; } 
			// Input-record key "kerberosservicekdc".
			set { PropertyManagerInternal.ii = value; SetValue("Kerberos Service KDC", value);}
		}
		[DisplayNameAttribute("Kerberos Service Realm")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The Kerberos realm of the service.")]
		[DefaultValueAttribute("")]
		public string KerberosServiceRealm {
			get { return PropertyManagerInternal.iv; } 
			// Normalized key "kerberosservicerealm".
			set { PropertyManagerInternal.iv = value; SetValue("Kerberos Service Realm", value);}
		}
		[DisplayNameAttribute("Kerberos SPN")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The service principal name (SPN) for the Kerberos Domain Controller.")]
		[DefaultValueAttribute("")]
		public string KerberosSPN {
			get { return PropertyManagerInternal.ij; } 
			// The display name "Kerberos SPN" normalizes to "kerberosspn".
			set { PropertyManagerInternal.ij = value; SetValue("Kerberos SPN", value);}
		}
		[DisplayNameAttribute("Kerberos Ticket Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The full file path to an MIT Kerberos credential cache file.")]
		[DefaultValueAttribute("")]
		public string KerberosTicketCache {
			get { return PropertyManagerInternal.iH; } 
			// Input-record key "kerberosticketcache". The path is stored as text, with no check in
			// this class.
			set { PropertyManagerInternal.iH = value; SetValue("Kerberos Ticket Cache", value);}
		}
		[DisplayNameAttribute("Kerberos User")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Kerberos")]
		[DescriptionAttribute("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		[DefaultValueAttribute("")]
		public string KerberosUser {
			get { return PropertyManagerInternal.iX; } 
			// Normalized key "kerberosuser". A value like "host/user@realm" is kept verbatim.
			set { PropertyManagerInternal.iX = value; SetValue("Kerberos User", value);}
		}
		[DisplayNameAttribute("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("The maximum length of a primary key column.")]
		[DefaultValueAttribute(255)]
		public int LimitKeySize {
			get { return PropertyManagerInternal.Y; } 
			// An int whose declared default is 255, stored as "255".
			set { PropertyManagerInternal.Y = value; SetValue("Limit Key Size", value);}
		}
		[DisplayNameAttribute("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Schema")]
		[Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[DefaultValueAttribute("%APPDATA%\\EvdeFen\\REST Data Provider\\Schema")]
		public string Location {
			get { return PropertyManagerInternal.id; } 
			// FolderSelector is for design-time editing. The default path keeps "%APPDATA%"
			// unexpanded.
			set { PropertyManagerInternal.id = value; SetValue("Location", value);}
		}
		[DisplayNameAttribute("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Logging")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[DefaultValueAttribute("")]
		public string Logfile {
			get { return PropertyManagerInternal.iR; } 
			// The display name "Logfile" is a single word, so the normalized key is "logfile".
			set { PropertyManagerInternal.iR = value; SetValue("Logfile", value);}
		}
		[DisplayNameAttribute("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Logging")]
		[DescriptionAttribute("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[DefaultValueAttribute("")]
		public string LogModules {
			get { return PropertyManagerInternal.ia; } 
			// A semicolon-separated module list stored as one string. In ConnectionString output,
			// its embedded ';' characters are left for the writer to handle.
			set { PropertyManagerInternal.ia = value; SetValue("Log Modules", value);}
		}
		[DisplayNameAttribute("Map Bigint To Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValueAttribute(false)]
		public bool MapBigintToVarchar {
			get { return PropertyManagerInternal.n; } 
			// A bool; input-record key "mapbiginttovarchar".
			set { PropertyManagerInternal.n = value; SetValue("Map Bigint To Varchar", value);}
		}
		[DisplayNameAttribute("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValueAttribute(false)]
		public bool MapToInt {
			get { return PropertyManagerInternal.ve; } 
			// A bool; normalized key "maptoint".
			set { PropertyManagerInternal.ve = value; SetValue("Map To Int", value);}
		}
		[DisplayNameAttribute("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValueAttribute("-1")]
		public string MapToLongVarchar {
			get { return PropertyManagerInternal.iS; } 
			// A string property with declared default "-1", stored as text.
			set { PropertyManagerInternal.iS = value; SetValue("Map To Long Varchar", value);}
		}
		[DisplayNameAttribute("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[DefaultValueAttribute(true)]
		public bool MapToWVarchar {
			get { return PropertyManagerInternal.ws; } 
			// A bool whose declared default is true. Setting it stores "True" or "False" under
			// "Map To WVarchar".
			set { PropertyManagerInternal.ws = value; SetValue("Map To WVarchar", value);}
		}
		[DisplayNameAttribute("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("The maximum column size.")]
		[DefaultValueAttribute(16000)]
		public int MaximumColumnSize {
			get { return PropertyManagerInternal.xa; } 
			// An int with declared default 16000, stored as "16000".
			set { PropertyManagerInternal.xa = value; SetValue("Maximum Column Size", value);}
		}
		[DisplayNameAttribute("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Logging")]
		[DescriptionAttribute("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[DefaultValueAttribute(-1)]
		public int MaxLogFileCount {
			get { return PropertyManagerInternal.xb; } 
			// An int with declared default -1. Negative numbers go through the culture-sensitive
			// Convert.ToString.
			set { PropertyManagerInternal.xb = value; SetValue("Max Log File Count", value);}
		}
		[DisplayNameAttribute("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Logging")]
		[DescriptionAttribute("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[DefaultValueAttribute("100MB")]
		public string MaxLogFileSize {
			get { return PropertyManagerInternal.it; } 
			// The declared default is "100MB". Sizes are held as text, so "10 MB" and "100MB" are
			// stored as given.
			set { PropertyManagerInternal.it = value; SetValue("Max Log File Size", value);}
		}
		[DisplayNameAttribute("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DefaultValueAttribute(-1)]
		public int MaxRows {
			get { return PropertyManagerInternal.e; } 
			// An int with declared default -1, stored as "-1". Input-record key "maxrows".
			set { PropertyManagerInternal.e = value; SetValue("Max Rows", value);}
		}
		[DisplayNameAttribute("Metadata Discovery URI")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Used when aggregating multiple files into one table, this property specifies a specific file to read to determined the aggregated table schema.")]
		[DefaultValueAttribute("")]
		public string MetadataDiscoveryURI {
			get { return PropertyManagerInternal.iP; } 
			// Normalized key "metadatadiscoveryuri".
			set { PropertyManagerInternal.iP = value; SetValue("Metadata Discovery URI", value);}
		}
		[DisplayNameAttribute("MFA Serial Number")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The serial number of the MFA device if one is being used.")]
		[DefaultValueAttribute("")]
		public string MFASerialNumber {
			get { return PropertyManagerInternal.iy; } 
			// Input-record key "mfaserialnumber".
			set { PropertyManagerInternal.iy = value; SetValue("MFA Serial Number", value);}
		}
		[DisplayNameAttribute("MFA Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("The temporary token available from your MFA device.")]
		[DefaultValueAttribute("")]
		public string MFAToken {
			get { return PropertyManagerInternal.iw; } 
			// The display name "MFA Token" normalizes to "mfatoken".
			set { PropertyManagerInternal.iw = value; SetValue("MFA Token", value);}
		}
		[DisplayNameAttribute("OAuth Access Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[DefaultValueAttribute("")]
		public string OAuthAccessToken {
			get { return PropertyManagerInternal.iK; } 
			// Input-record key "oauthaccesstoken". The token is kept verbatim in both stores.
			set { PropertyManagerInternal.iK = value; SetValue("OAuth Access Token", value);}
		}
		[DisplayNameAttribute("OAuth Access Token Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The OAuth access token secret for connecting using OAuth.")]
		[DefaultValueAttribute("")]
		public string OAuthAccessTokenSecret {
			get { return PropertyManagerInternal.iQ; } 
			// Normalized key "oauthaccesstokensecret".
			set { PropertyManagerInternal.iQ = value; SetValue("OAuth Access Token Secret", value);}
		}
		[DisplayNameAttribute("OAuth Access Token URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The URL to retrieve the OAuth access token from.")]
		[DefaultValueAttribute("")]
		public string OAuthAccessTokenURL {
			get { return PropertyManagerInternal.il; } 
			// Input-record key "oauthaccesstokenurl".
			set { PropertyManagerInternal.il = value; SetValue("OAuth Access Token URL", value);}
		}
		[DisplayNameAttribute("OAuth Authorization URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The authorization URL for the OAuth service.")]
		[DefaultValueAttribute("")]
		public string OAuthAuthorizationURL {
			get { return PropertyManagerInternal.@if; } 
			// The manager member is named "if", a C# keyword, so the verbatim prefix @ is needed
			// to use it as an identifier.
			set { PropertyManagerInternal.@if = value; SetValue("OAuth Authorization URL", value);}
		}
		[DisplayNameAttribute("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[DefaultValueAttribute("")]
		public string OAuthClientId {
			get { return PropertyManagerInternal.iG; } 
			// Normalized key "oauthclientid".
			set { PropertyManagerInternal.iG = value; SetValue("OAuth Client Id", value);}
		}
		[DisplayNameAttribute("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[DefaultValueAttribute("")]
		public string OAuthClientSecret {
			get { return PropertyManagerInternal.io; } 
			// Input-record key "oauthclientsecret". This property has no PasswordPropertyText, so
			// a grid shows it unmasked.
			set { PropertyManagerInternal.io = value; SetValue("OAuth Client Secret", value);}
		}
		[DisplayNameAttribute("OAuth Expires In")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[DefaultValueAttribute("")]
		public string OAuthExpiresIn {
			get { return PropertyManagerInternal.iN; } 
			// A string property, so a duration like "3600" is stored as text, not an int.
			set { PropertyManagerInternal.iN = value; SetValue("OAuth Expires In", value);}
		}
		[DisplayNameAttribute("OAuth Grant Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
		[DefaultValueAttribute("CODE")]
		[CandidateValueAttribute("CODE,CLIENT,PASSWORD")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthGrantType {
			get { return PropertyManagerInternal.iM; } 
			// The declared default is "CODE". The setter forwards values outside "CODE", "CLIENT"
			// and "PASSWORD" as well.
			set { PropertyManagerInternal.iM = value; SetValue("OAuth Grant Type", value);}
		}
		[DisplayNameAttribute("OAuth Include Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Whether to include the callback URL in an access token request.")]
		[DefaultValueAttribute(true)]
		public bool OAuthIncludeCallbackURL {
			get { return PropertyManagerInternal.xd; } 
			// A bool whose declared default is true; normalized key "oauthincludecallbackurl".
			set { PropertyManagerInternal.xd = value; SetValue("OAuth Include Callback URL", value);}
		}
		[DisplayNameAttribute("OAuth JWT Audience")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("A space-separated list of entities that may use the JWT.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTAudience {
			get { return PropertyManagerInternal.ic; } 
			// A space-separated list stored as a single string under "oauthjwtaudience".
			set { PropertyManagerInternal.ic = value; SetValue("OAuth JWT Audience", value);}
		}
		[DisplayNameAttribute("OAuth JWT Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("The JWT Certificate store.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTCert {
			get { return PropertyManagerInternal.iE; } 
			// MultilineStringEditor allows pasting multi-line certificate text, and its line
			// breaks are kept.
			set { PropertyManagerInternal.iE = value; SetValue("OAuth JWT Cert", value);}
		}
		[DisplayNameAttribute("OAuth JWT Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string OAuthJWTCertPassword {
			get { return PropertyManagerInternal.iZ; } 
			// Masked in a property grid by PasswordPropertyText but stored unmasked. Input-record
			// key "oauthjwtcertpassword".
			set { PropertyManagerInternal.iZ = value; SetValue("OAuth JWT Cert Password", value);}
		}
		[DisplayNameAttribute("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		[DefaultValueAttribute("*")]
		public string OAuthJWTCertSubject {
			get { return PropertyManagerInternal.vU; } 
			// The declared default is "*". The setter stores whatever subject pattern is given.
			set { PropertyManagerInternal.vU = value; SetValue("OAuth JWT Cert Subject", value);}
		}
		[DisplayNameAttribute("OAuth JWT Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The type of key store containing the JWT Certificate.")]
		[DefaultValueAttribute("USER")]
		[CandidateValueAttribute("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB,GOOGLEJSON,GOOGLEJSONBLOB,BOXJSON,BOXJSONBLOB")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthJWTCertType {
			get { return PropertyManagerInternal.vB; } 
			// The declared default is "USER". The long candidate list is offered by the converter
			// and not enforced here.
			set { PropertyManagerInternal.vB = value; SetValue("OAuth JWT Cert Type", value);}
		}
		[DisplayNameAttribute("OAuth JWT Encryption")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The encryption algorithm to be used in JWT authentication.")]
		[DefaultValueAttribute("RS256")]
		[CandidateValueAttribute("RS256,RS384,RS512,ES256,ES384,ES512,HS256,HS384,HS512")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthJWTEncryption {
			get { return PropertyManagerInternal.vi; } 
			// The declared default is "RS256". Any algorithm name is forwarded as given.
			set { PropertyManagerInternal.vi = value; SetValue("OAuth JWT Encryption", value);}
		}
		[DisplayNameAttribute("OAuth JWT Encryption Key")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The key used used for HMAC signatures with JWT tokens.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string OAuthJWTEncryptionKey {
			get { return PropertyManagerInternal.vv; } 
			// Masked in property grids, stored in plain form. Normalized key
			// "oauthjwtencryptionkey".
			set { PropertyManagerInternal.vv = value; SetValue("OAuth JWT Encryption Key", value);}
		}
		[DisplayNameAttribute("OAuth JWT Headers")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("A collection of extra headers to include in the JWT.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTHeaders {
			get { return PropertyManagerInternal.vj; } 
			// Input-record key "oauthjwtheaders".
			set { PropertyManagerInternal.vj = value; SetValue("OAuth JWT Headers", value);}
		}
		[DisplayNameAttribute("OAuth JWT Issuer")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The issuer of the Java Web Token.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTIssuer {
			get { return PropertyManagerInternal.vH; } 
			// Normalized key "oauthjwtissuer".
			set { PropertyManagerInternal.vH = value; SetValue("OAuth JWT Issuer", value);}
		}
		[DisplayNameAttribute("OAuth JWT Public Key Id")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The Id of the public key for JWT.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTPublicKeyId {
			get { return PropertyManagerInternal.vX; } 
			// Input-record key "oauthjwtpublickeyid".
			set { PropertyManagerInternal.vX = value; SetValue("OAuth JWT Public Key Id", value);}
		}
		[DisplayNameAttribute("OAuth JWT Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The user subject for which the application is requesting delegated access.")]
		[DefaultValueAttribute("")]
		public string OAuthJWTSubject {
			get { return PropertyManagerInternal.vd; } 
			// Normalized key "oauthjwtsubject".
			set { PropertyManagerInternal.vd = value; SetValue("OAuth JWT Subject", value);}
		}
		[DisplayNameAttribute("OAuth JWT Subject Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("The SubType for the JWT authentication.")]
		[DefaultValueAttribute("enterprise")]
		[CandidateValueAttribute("enterprise,user")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthJWTSubjectType {
			get { return PropertyManagerInternal.vR; } 
			// The declared default is "enterprise". The setter does not restrict the value to
			// "enterprise" or "user".
			set { PropertyManagerInternal.vR = value; SetValue("OAuth JWT Subject Type", value);}
		}
		[DisplayNameAttribute("OAuth JWT Validity Time")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JWT OAuth")]
		[DescriptionAttribute("How long the JWT should remain valid, in seconds.")]
		[DefaultValueAttribute(3600)]
		public int OAuthJWTValidityTime {
			get { return PropertyManagerInternal.xe; } 
			// An int with declared default 3600, stored as "3600".
			set { PropertyManagerInternal.xe = value; SetValue("OAuth JWT Validity Time", value);}
		}
		[DisplayNameAttribute("OAuth Params")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
		[DefaultValueAttribute("")]
		public string OAuthParams {
			get { return PropertyManagerInternal.va; } 
			// Input-record key "oauthparams". The comma list is kept as one string.
			set { PropertyManagerInternal.va = value; SetValue("OAuth Params", value);}
		}
		[DisplayNameAttribute("OAuth Password Grant Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies how the OAuth Client Id and Client Secret should be passed. Supported options: BASIC and POST.")]
		[DefaultValueAttribute("Post")]
		[CandidateValueAttribute("Post,Basic")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthPasswordGrantMode {
			get { return PropertyManagerInternal.vS; } 
			// The declared default is "Post", with a mixed-case spelling. The setter preserves
			// whatever case the caller uses.
			set { PropertyManagerInternal.vS = value; SetValue("OAuth Password Grant Mode", value);}
		}
		[DisplayNameAttribute("OAuth Refresh Token")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Gets and refreshes the currently-active OAuth Access Token.")]
		[DefaultValueAttribute("")]
		public string OAuthRefreshToken {
			get { return PropertyManagerInternal.vt; } 
			// Normalized key "oauthrefreshtoken".
			set { PropertyManagerInternal.vt = value; SetValue("OAuth Refresh Token", value);}
		}
		[DisplayNameAttribute("OAuth Refresh Token URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The URL to refresh the OAuth token from.")]
		[DefaultValueAttribute("")]
		public string OAuthRefreshTokenURL {
			get { return PropertyManagerInternal.vP; } 
			// Input-record key "oauthrefreshtokenurl".
			set { PropertyManagerInternal.vP = value; SetValue("OAuth Refresh Token URL", value);}
		}
		[DisplayNameAttribute("OAuth Request Token URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
		[DefaultValueAttribute("")]
		public string OAuthRequestTokenURL {
			get { return PropertyManagerInternal.vy; } 
			// Normalized key "oauthrequesttokenurl".
			set { PropertyManagerInternal.vy = value; SetValue("OAuth Request Token URL", value);}
		}
		[DisplayNameAttribute("OAuth Settings Location")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[DefaultValueAttribute("registry://%DSN%")]
		public string OAuthSettingsLocation {
			get { return PropertyManagerInternal.vw; } 
			set { PropertyManagerInternal.vw = value; SetValue("OAuth Settings Location", value);}
		}
		[DisplayNameAttribute("OAuth Token Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[DefaultValueAttribute("")]
		public string OAuthTokenTimestamp {
			get { return PropertyManagerInternal.vK; } 
			// A string property, so a millisecond timestamp is held as text.
			set { PropertyManagerInternal.vK = value; SetValue("OAuth Token Timestamp", value);}
		}
		[DisplayNameAttribute("OAuth Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[DefaultValueAttribute("")]
		public string OAuthVerifier {
			get { return PropertyManagerInternal.vQ; } 
			// Input-record key "oauthverifier".
			set { PropertyManagerInternal.vQ = value; SetValue("OAuth Verifier", value);}
		}
		[DisplayNameAttribute("OAuth Version")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The version of OAuth being used.")]
		[DefaultValueAttribute("2.0")]
		[CandidateValueAttribute("1.0,2.0")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string OAuthVersion {
			get { return PropertyManagerInternal.vl; } 
			// The declared default is "2.0". The value is a string, not a number, so "2.0" and "2"
			// are different values here.
			set { PropertyManagerInternal.vl = value; SetValue("OAuth Version", value);}
		}
		[DisplayNameAttribute("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("Get the data from the specified cache database instead of live REST data.")]
		[DefaultValueAttribute(false)]
		public bool Offline {
			get { return PropertyManagerInternal.xn; } 
			// A bool; normalized key "offline".
			set { PropertyManagerInternal.xn = value; SetValue("Offline", value);}
		}
		[DisplayNameAttribute("Oracle Namespace")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The Oracle Cloud Object Storage namespace to use.")]
		[DefaultValueAttribute("")]
		public string OracleNamespace {
			get { return PropertyManagerInternal.vf; } 
			// Input-record key "oraclenamespace".
			set { PropertyManagerInternal.vf = value; SetValue("Oracle Namespace", value);}
		}
		[DisplayNameAttribute("Other")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValueAttribute("")]
		public string Other {
			get { return PropertyManagerInternal.vG; } 
			// A semicolon-separated list kept as a single value under "other". This class does not
			// split it into separate keys.
			set { PropertyManagerInternal.vG = value; SetValue("Other", value);}
		}
		[DisplayNameAttribute("Pagesize")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the maximum number of results to return from REST, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[DefaultValueAttribute(1000)]
		public int Pagesize {
			get { return PropertyManagerInternal.xo; } 
			// An int with declared default 1000; the display name "Pagesize" normalizes to
			// "pagesize".
			set { PropertyManagerInternal.xo = value; SetValue("Pagesize", value);}
		}
		[DisplayNameAttribute("Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Authentication")]
		[MyBrowsable()]
		[DescriptionAttribute("The password used to authenticate the user.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string Password {
			get { return PropertyManagerInternal.vo; } 
			// Masked in a property grid, but stored unmasked in both stores. Input-record key
			// "password".
			set { PropertyManagerInternal.vo = value; SetValue("Password", value);}
		}
		[DisplayNameAttribute("PKCE Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.")]
		[DefaultValueAttribute("")]
		public string PKCEVerifier {
			get { return PropertyManagerInternal.vN; } 
			// Normalized key "pkceverifier".
			set { PropertyManagerInternal.vN = value; SetValue("PKCE Verifier", value);}
		}
		[DisplayNameAttribute("Project Id")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The Id of the project where your Google Cloud Storage instance resides.")]
		[DefaultValueAttribute("")]
		public string ProjectId {
			get { return PropertyManagerInternal.vM; } 
			// Input-record key "projectid".
			set { PropertyManagerInternal.vM = value; SetValue("Project Id", value);}
		}
		[DisplayNameAttribute("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[DefaultValueAttribute("BASIC")]
		[CandidateValueAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string ProxyAuthScheme {
			get { return PropertyManagerInternal.vc; } 
			// The declared default is "BASIC". The candidate list is applied by the converter
			// only.
			set { PropertyManagerInternal.vc = value; SetValue("Proxy Auth Scheme", value);}
		}
		[DisplayNameAttribute("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DefaultValueAttribute(true)]
		public bool ProxyAutoDetect {
			get { return PropertyManagerInternal.xv; } 
			// A bool whose declared default is true; input-record key "proxyautodetect".
			set { PropertyManagerInternal.xv = value; SetValue("Proxy Auto Detect", value);}
		}
		[DisplayNameAttribute("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DefaultValueAttribute("")]
		public string ProxyExceptions {
			get { return PropertyManagerInternal.vE; } 
			// Normalized key "proxyexceptions". The semicolon list is stored as one string.
			set { PropertyManagerInternal.vE = value; SetValue("Proxy Exceptions", value);}
		}
		[DisplayNameAttribute("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("The password associated with the user specified in the ProxyUser connection property.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
			get { return PropertyManagerInternal.vZ; } 
			// Masked by PasswordPropertyText only in designers. The base dictionary holds the
			// plain text.
			set { PropertyManagerInternal.vZ = value; SetValue("Proxy Password", value);}
		}
		[DisplayNameAttribute("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DefaultValueAttribute(80)]
		public int ProxyPort {
			get { return PropertyManagerInternal.xz; } 
			// An int with declared default 80, stored as "80".
			set { PropertyManagerInternal.xz = value; SetValue("Proxy Port", value);}
		}
		[DisplayNameAttribute("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[DefaultValueAttribute("")]
		public string ProxyServer {
			get { return PropertyManagerInternal.jU; } 
			// Input-record key "proxyserver".
			set { PropertyManagerInternal.jU = value; SetValue("Proxy Server", value);}
		}
		[DisplayNameAttribute("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[DefaultValueAttribute("AUTO")]
		[CandidateValueAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string ProxySSLType {
			get { return PropertyManagerInternal.jB; } 
			// The declared default is "AUTO". The setter forwards values outside the candidate
			// list.
			set { PropertyManagerInternal.jB = value; SetValue("Proxy SSL Type", value);}
		}
		[DisplayNameAttribute("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Proxy")]
		[DescriptionAttribute("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DefaultValueAttribute("")]
		public string ProxyUser {
			get { return PropertyManagerInternal.ji; } 
			// Normalized key "proxyuser".
			set { PropertyManagerInternal.ji = value; SetValue("Proxy User", value);}
		}
		[DisplayNameAttribute("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DefaultValueAttribute("")]
		public string PseudoColumns {
			get { return PropertyManagerInternal.jv; } 
			// A "TableName=ColumnName;..." string is kept whole. Its '=' and ';' characters are
			// not parsed by this class.
			set { PropertyManagerInternal.jv = value; SetValue("Pseudo Columns", value);}
		}
		[DisplayNameAttribute("Qualify Columns")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Controls whether the provider will use relative column names.")]
		[DefaultValueAttribute("none")]
		[CandidateValueAttribute("none,parent,full")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string QualifyColumns {
			get { return PropertyManagerInternal.jj; } 
			// The declared default is "none", in lowercase. The setter keeps the caller's case.
			set { PropertyManagerInternal.jj = value; SetValue("Qualify Columns", value);}
		}
		[DisplayNameAttribute("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Toggles read-only access to REST from the provider.")]
		[DefaultValueAttribute(false)]
		public bool Readonly {
			get { return PropertyManagerInternal.ya; } 
			// A bool; the display name "Readonly" normalizes to "readonly".
			set { PropertyManagerInternal.ya = value; SetValue("Readonly", value);}
		}
		[DisplayNameAttribute("Region")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The hosting region for your S3-like Web Services.")]
		[DefaultValueAttribute("")]
		public string Region {
			get { return PropertyManagerInternal.jH; } 
			// Input-record key "region". This is a separate setting from AWSRegion, which uses
			// "awsregion".
			set { PropertyManagerInternal.jH = value; SetValue("Region", value);}
		}
		[DisplayNameAttribute("Row Scan Depth")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("The number of rows to scan when dynamically determining columns for the table.")]
		[DefaultValueAttribute("100")]
		public string RowScanDepth {
			get { return PropertyManagerInternal.jX; } 
			// A string property with declared default "100", so the scan depth is held as text.
			set { PropertyManagerInternal.jX = value; SetValue("Row Scan Depth", value);}
		}
		[DisplayNameAttribute("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[DefaultValueAttribute("")]
		public string RTK {
			get { return PropertyManagerInternal.jd; } 
			// The display name "RTK" normalizes to "rtk".
			set { PropertyManagerInternal.jd = value; SetValue("RTK", value);}
		}
		[DisplayNameAttribute("Scope")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("Specifies the scope of the authenticating user's access to the application.  Generally specified at the time the custom OAuth application is created (if necessary), so that the authenticating user can obtain the the level of access appropriate to their credentials.")]
		[DefaultValueAttribute("")]
		public string Scope {
			get { return PropertyManagerInternal.jR; } 
			// Normalized key "scope".
			set { PropertyManagerInternal.jR = value; SetValue("Scope", value);}
		}
		[DisplayNameAttribute("Secret Key")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Authentication")]
		[DescriptionAttribute("Your account secret key. This value is accessible from your security credentials page.")]
		[DefaultValueAttribute("")]
		public string SecretKey {
			get { return PropertyManagerInternal.ja; } 
			// Input-record key "secretkey". This is distinct from AWSSecretKey's "awssecretkey".
			set { PropertyManagerInternal.ja = value; SetValue("Secret Key", value);}
		}
		[DisplayNameAttribute("Server Side Encryption")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
		[DefaultValueAttribute("OFF")]
		[CandidateValueAttribute("OFF,S3-Managed Keys,Key Management Service Keys")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string ServerSideEncryption {
			get { return PropertyManagerInternal.jS; } 
			// The declared default is "OFF". Candidate values containing spaces, such as
			// "S3-Managed Keys", are stored with their spaces, though the input-record key
			// "serversideencryption" has none.
			set { PropertyManagerInternal.jS = value; SetValue("Server Side Encryption", value);}
		}
		[DisplayNameAttribute("Share Point Edition")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Authentication")]
		[MyBrowsable()]
		[DescriptionAttribute("The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
		[DefaultValueAttribute("SharePointOnline")]
		[CandidateValueAttribute("SharePointOnline,SharePointOnPremise")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SharePointEdition {
			get { return PropertyManagerInternal.jt; } 
			// The declared default is "SharePointOnline". The setter does not limit the value to
			// the two listed choices.
			set { PropertyManagerInternal.jt = value; SetValue("Share Point Edition", value);}
		}
		[DisplayNameAttribute("Simple Upload Limit")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
		[DefaultValueAttribute("")]
		public string SimpleUploadLimit {
			get { return PropertyManagerInternal.jP; } 
			// A string property, so a byte threshold is stored as text.
			set { PropertyManagerInternal.jP = value; SetValue("Simple Upload Limit", value);}
		}
		[DisplayNameAttribute("SSE Context")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("A BASE64-encoded UTF-8 string holding JSON which represents a string-string (key-value) map.")]
		[DefaultValueAttribute("")]
		public string SSEContext {
			get { return PropertyManagerInternal.jy; } 
			// Input-record key "ssecontext". The encoded text is stored without decoding.
			set { PropertyManagerInternal.jy = value; SetValue("SSE Context", value);}
		}
		[DisplayNameAttribute("SSE Enable S3 Bucket Keys")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("Configuration to use an S3 Bucket Key at the object level when encrypting data with AWS KMS. Enabling this will reduce the cost of server-side encryption by lowering calls to AWS KMS.")]
		[DefaultValueAttribute(false)]
		public bool SSEEnableS3BucketKeys {
			get { return PropertyManagerInternal.ye; } 
			// A bool; the display name normalizes to "sseenables3bucketkeys".
			set { PropertyManagerInternal.ye = value; SetValue("SSE Enable S3 Bucket Keys", value);}
		}
		[DisplayNameAttribute("SSE Key")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DescriptionAttribute("A symmetric encryption KeyManagementService key, that is used to protect the data when using ServerSideEncryption.")]
		[DefaultValueAttribute("")]
		public string SSEKey {
			get { return PropertyManagerInternal.jw; } 
			// Normalized key "ssekey".
			set { PropertyManagerInternal.jw = value; SetValue("SSE Key", value);}
		}
		[DisplayNameAttribute("SSH Auth Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The authentication method used when establishing an SSH Tunnel to the service.")]
		[DefaultValueAttribute("Password")]
		[CandidateValueAttribute("None,Password,Public_Key")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SSHAuthMode {
			get { return PropertyManagerInternal.jK; } 
			// The declared default is "Password". Values outside "None", "Password" and
			// "Public_Key" still pass through.
			set { PropertyManagerInternal.jK = value; SetValue("SSH Auth Mode", value);}
		}
		[DisplayNameAttribute("SSH Client Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("A certificate to be used for authenticating the SSHUser.")]
		[DefaultValueAttribute("")]
		public string SSHClientCert {
			get { return PropertyManagerInternal.jQ; } 
			// MultilineStringEditor allows multi-line input; line breaks survive in the stored
			// value.
			set { PropertyManagerInternal.jQ = value; SetValue("SSH Client Cert", value);}
		}
		[DisplayNameAttribute("SSH Client Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The password of the SSHClientCert key if it has one.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string SSHClientCertPassword {
			get { return PropertyManagerInternal.jl; } 
			// Masked in grids by PasswordPropertyText, plain in storage. Input-record key
			// "sshclientcertpassword".
			set { PropertyManagerInternal.jl = value; SetValue("SSH Client Cert Password", value);}
		}
		[DisplayNameAttribute("SSH Client Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The subject of the SSH client certificate.")]
		[DefaultValueAttribute("*")]
		public string SSHClientCertSubject {
			get { return PropertyManagerInternal.jf; } 
			// The declared default is "*". Normalized key "sshclientcertsubject".
			set { PropertyManagerInternal.jf = value; SetValue("SSH Client Cert Subject", value);}
		}
		[DisplayNameAttribute("SSH Client Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The type of SSHClientCert private key.")]
		[DefaultValueAttribute("PEMKEY_FILE")]
		[CandidateValueAttribute("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SSHClientCertType {
			get { return PropertyManagerInternal.jG; } 
			// The declared default is "PEMKEY_FILE". The candidate list is offered, not enforced,
			// by this class.
			set { PropertyManagerInternal.jG = value; SetValue("SSH Client Cert Type", value);}
		}
		[DisplayNameAttribute("SSH Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The SSH password.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string SSHPassword {
			get { return PropertyManagerInternal.jo; } 
			// Masked in a property grid; stored as given under "SSH Password".
			set { PropertyManagerInternal.jo = value; SetValue("SSH Password", value);}
		}
		[DisplayNameAttribute("SSH User")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSH")]
		[DescriptionAttribute("The SSH user.")]
		[DefaultValueAttribute("")]
		public string SSHUser {
			get { return PropertyManagerInternal.jN; } 
			// Input-record key "sshuser".
			set { PropertyManagerInternal.jN = value; SetValue("SSH User", value);}
		}
		[DisplayNameAttribute("SSL Client Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		[DefaultValueAttribute("")]
		public string SSLClientCert {
			get { return PropertyManagerInternal.jM; } 
			// Multi-line certificate text is kept as entered. Normalized key "sslclientcert".
			set { PropertyManagerInternal.jM = value; SetValue("SSL Client Cert", value);}
		}
		[DisplayNameAttribute("SSL Client Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[DescriptionAttribute("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[DefaultValueAttribute("")]
		[PasswordPropertyText(true)]
		public string SSLClientCertPassword {
			get { return PropertyManagerInternal.jc; } 
			// Masked in designers, unmasked in the base dictionary and input record.
			set { PropertyManagerInternal.jc = value; SetValue("SSL Client Cert Password", value);}
		}
		[DisplayNameAttribute("SSL Client Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[DescriptionAttribute("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		[DefaultValueAttribute("*")]
		public string SSLClientCertSubject {
			get { return PropertyManagerInternal.jE; } 
			// The declared default is "*". A comma-separated subject such as "CN=x, C=US" is
			// stored as one string.
			set { PropertyManagerInternal.jE = value; SetValue("SSL Client Cert Subject", value);}
		}
		[DisplayNameAttribute("SSL Client Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[DescriptionAttribute("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[DefaultValueAttribute("USER")]
		[CandidateValueAttribute("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SSLClientCertType {
			get { return PropertyManagerInternal.jZ; } 
			// The declared default is "USER". The converter lists the choices; the setter accepts
			// any string.
			set { PropertyManagerInternal.jZ = value; SetValue("SSL Client Cert Type", value);}
		}
		[DisplayNameAttribute("SSL Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[MyBrowsable()]
		[DescriptionAttribute("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
		[DefaultValueAttribute("AUTOMATIC")]
		[CandidateValueAttribute("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SSLMode {
			get { return PropertyManagerInternal.HU; } 
			// The declared default is "AUTOMATIC". Input-record key "sslmode".
			set { PropertyManagerInternal.HU = value; SetValue("SSL Mode", value);}
		}
		[DisplayNameAttribute("SSL Server Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSL")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DefaultValueAttribute("")]
		public string SSLServerCert {
			get { return PropertyManagerInternal.HB; } 
			// Multi-line text is allowed by the editor and kept verbatim. Normalized key
			// "sslservercert".
			set { PropertyManagerInternal.HB = value; SetValue("SSL Server Cert", value);}
		}
		[DisplayNameAttribute("SSO Exchange Url")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSO")]
		[DescriptionAttribute("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
		[DefaultValueAttribute("")]
		public string SSOExchangeUrl {
			get { return PropertyManagerInternal.Hi; } 
			// Input-record key "ssoexchangeurl".
			set { PropertyManagerInternal.Hi = value; SetValue("SSO Exchange Url", value);}
		}
		[DisplayNameAttribute("SSO Login URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSO")]
		[DescriptionAttribute("The identity provider's login URL.")]
		[DefaultValueAttribute("")]
		public string SSOLoginURL {
			get { return PropertyManagerInternal.Hv; } 
			// Normalized key "ssologinurl".
			set { PropertyManagerInternal.Hv = value; SetValue("SSO Login URL", value);}
		}
		[DisplayNameAttribute("SSO Properties")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("SSO")]
		[DescriptionAttribute("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
		[DefaultValueAttribute("")]
		public string SSOProperties {
			get { return PropertyManagerInternal.Hj; } 
			// A semicolon-separated list held as one string under "ssoproperties".
			set { PropertyManagerInternal.Hj = value; SetValue("SSO Properties", value);}
		}
		[DisplayNameAttribute("Storage Base URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The URL of a cloud storage service provider.")]
		[DefaultValueAttribute("")]
		public string StorageBaseURL {
			get { return PropertyManagerInternal.HH; } 
			// Input-record key "storagebaseurl".
			set { PropertyManagerInternal.HH = value; SetValue("Storage Base URL", value);}
		}
		[DisplayNameAttribute("Subject Id")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The user subject for which the application is requesting delegated access.")]
		[DefaultValueAttribute("")]
		public string SubjectId {
			get { return PropertyManagerInternal.HX; } 
			// Normalized key "subjectid".
			set { PropertyManagerInternal.HX = value; SetValue("Subject Id", value);}
		}
		[DisplayNameAttribute("Subject Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		[DescriptionAttribute("The Subject Type for the Client Credentials authentication.")]
		[DefaultValueAttribute("enterprise")]
		[CandidateValueAttribute("enterprise,user")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string SubjectType {
			get { return PropertyManagerInternal.Hd; } 
			// The declared default is "enterprise". Like OAuthJWTSubjectType, its value is not
			// restricted by the setter.
			set { PropertyManagerInternal.Hd = value; SetValue("Subject Type", value);}
		}
		[DisplayNameAttribute("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Schema")]
		[DescriptionAttribute("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[DefaultValueAttribute("")]
		public string Tables {
			get { return PropertyManagerInternal.HR; } 
			// A comma list such as "TableA,TableB" is stored unsplit under "tables".
			set { PropertyManagerInternal.HR = value; SetValue("Tables", value);}
		}
		[DisplayNameAttribute("Temporary Token Duration")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[MyBrowsable()]
		[DescriptionAttribute("The amount of time (in seconds) a temporary token will last.")]
		[DefaultValueAttribute("3600")]
		public string TemporaryTokenDuration {
			get { return PropertyManagerInternal.Ha; } 
			// A string property with declared default "3600", so the duration is kept as text
			// rather than an int.
			set { PropertyManagerInternal.Ha = value; SetValue("Temporary Token Duration", value);}
		}
		[DisplayNameAttribute("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DefaultValueAttribute(60)]
		public int Timeout {
			get { return PropertyManagerInternal.A; } 
			// An int with declared default 60. Assigning 0 stores "0".
			set { PropertyManagerInternal.A = value; SetValue("Timeout", value);}
		}
		[DisplayNameAttribute("Type Detection Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Determines how to determine the data types of columns.")]
		[DefaultValueAttribute("RowScan")]
		[CandidateValueAttribute("None,RowScan")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string TypeDetectionScheme {
			get { return PropertyManagerInternal.HS; } 
			// The declared default is "RowScan". Any value is forwarded to the manager.
			set { PropertyManagerInternal.HS = value; SetValue("Type Detection Scheme", value);}
		}
		[DisplayNameAttribute("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValueAttribute(false)]
		public bool UpperCaseIdentifiers {
			get { return PropertyManagerInternal.L; } 
			// A bool; input-record key "uppercaseidentifiers".
			set { PropertyManagerInternal.L = value; SetValue("Upper Case Identifiers", value);}
		}
		[DisplayNameAttribute("URI")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DescriptionAttribute("The Uniform Resource Identifier (URI) for the XML/JSON/CSV resource location.")]
		[DefaultValueAttribute("")]
		public string URI {
			get { return PropertyManagerInternal.Ht; } 
			// FileSelector provides a picker at design time. A URL typed by hand is stored the
			// same way, under "uri".
			set { PropertyManagerInternal.Ht = value; SetValue("URI", value);}
		}
		[DisplayNameAttribute("URI Separator")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("A delimiter used to separate different values in the URI property.")]
		[DefaultValueAttribute(",")]
		public string URISeparator {
			get { return PropertyManagerInternal.HP; } 
			// The declared default is ",". The separator is stored as given, including
			// multi-character strings.
			set { PropertyManagerInternal.HP = value; SetValue("URI Separator", value);}
		}
		[DisplayNameAttribute("Use Lake Formation")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.")]
		[DefaultValueAttribute(false)]
		public bool UseLakeFormation {
			get { return PropertyManagerInternal.k; } 
			// A bool; normalized key "uselakeformation".
			set { PropertyManagerInternal.k = value; SetValue("Use Lake Formation", value);}
		}
		[DisplayNameAttribute("User")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Authentication")]
		[MyBrowsable()]
		[DescriptionAttribute("The user account used to authenticate.")]
		[DefaultValueAttribute("")]
		public string User {
			get { return PropertyManagerInternal.Hy; } 
			// Input-record key "user". This is distinct from the undocumented list's "username"
			// and "uid" names, which are kept in a separate dictionary.
			set { PropertyManagerInternal.Hy = value; SetValue("User", value);}
		}
		[DisplayNameAttribute("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[DefaultValueAttribute("")]
		public string UserDefinedViews {
			get { return PropertyManagerInternal.Hw; } 
			// Normalized key "userdefinedviews". The file path is not checked here.
			set { PropertyManagerInternal.Hw = value; SetValue("User Defined Views", value);}
		}
		[DisplayNameAttribute("Use Virtual Hosting")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
		[DefaultValueAttribute(true)]
		public bool UseVirtualHosting {
			get { return PropertyManagerInternal.yk; } 
			// A bool whose declared default is true. Setting false stores "False" under "Use
			// Virtual Hosting".
			set { PropertyManagerInternal.yk = value; SetValue("Use Virtual Hosting", value);}
		}
		[DisplayNameAttribute("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Logging")]
		[DescriptionAttribute("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValueAttribute("1")]
		public string Verbosity {
			get { return PropertyManagerInternal.HK; } 
			// A string property with declared default "1", so "5" and other levels are held as
			// text without range checks in this class.
			set { PropertyManagerInternal.HK = value; SetValue("Verbosity", value);}
		}
		[DisplayNameAttribute("Views")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("Schema")]
		[DescriptionAttribute("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[DefaultValueAttribute("")]
		public string Views {
			get { return PropertyManagerInternal.HQ; } 
			// A comma list stored whole under "views".
			set { PropertyManagerInternal.HQ = value; SetValue("Views", value);}
		}
		[DisplayNameAttribute("XML Format")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("Specifies the format of the XML document.")]
		[DefaultValueAttribute("XML")]
		[CandidateValueAttribute("XML,XMLTABLE")]
		[TypeConverter(typeof(RESTConnectionStringBuilderConverter))]
		public string XMLFormat {
			get { return PropertyManagerInternal.Hl; } 
			// The declared default is "XML". The setter accepts values outside "XML" and
			// "XMLTABLE".
			set { PropertyManagerInternal.Hl = value; SetValue("XML Format", value);}
		}
		[DisplayNameAttribute("XPath")]
		[RefreshProperties(RefreshProperties.All)]
		[CategoryAttribute("JSON and XML")]
		[DescriptionAttribute("The XPath of an element that repeats at the same height within the XML/JSON document (used to split the document into multiple rows).")]
		[DefaultValueAttribute("")]
		public string XPath {
			get { return PropertyManagerInternal.Hf; } 
			// Normalized key "xpath". The expression is stored verbatim, as with every string
			// property in this builder.
			set { PropertyManagerInternal.Hf = value; SetValue("XPath", value);}
		}
	}
}
