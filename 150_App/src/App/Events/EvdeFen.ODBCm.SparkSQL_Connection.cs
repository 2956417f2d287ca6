/*
 * Holds the per-connection services and settings for a data connection. Values reach
 * connectionParameters through SetProperty, and options come from the dialect container (bit) or
 * from DialectSetup.Options. Many getters build a helper once and cache it in a field, and
 * ResetState clears those fields along with the parameters. InitializeConnection applies the
 * settings blocks, validates the location, and then runs the setup calls in a fixed order.
 * CreateBatchCommand uses the capability mask (bim) and the list of bulk operations to pick a
 * command type.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;


using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Threading;

namespace App.Events {
	internal partial class DataConnection : ConnectionBase, IConnectionNotifier, ITraceListener
	{

	#region Singleton Implementation

		public SessionState GetSessionState()
		{
			return (SessionState)this.sessionState;
		}

	#endregion

	#region Internal Objects

		/// <summary>
		/// settings.A(this) runs before the settings object is handed out, just as it does before
		/// the reads in GetUser, GetPassword, GetOptionalFlag and GetAllowFeature.
		/// </summary>
		internal ConnectionSettings GetSettings()
		{
			this.settings.A(this);

			return (ConnectionSettings)this.settings;
		}

		/// <summary>
		/// Returns null when no user views object (bil) is set.
		/// </summary>
		public LookupTable<string,string> GetUserViewMap()
		{ 
			if (bil != null)
				return bil.qL();
	
			return null;
		}

		public uint GetCapabilities()
		{
			return this.bim;
		}

		/// <summary>
		/// True only when every bit in flags is set in bim. With bim = 0b0110, flags 0b0010 gives
		/// true and 0b0011 gives false. Flags of 0 always pass. ResetState sets bim to
		/// uint.MaxValue, so every check passes until it is set again.
		/// </summary>
		public bool HasCapability(uint flags)
		{
			return ((this.bim & flags) == flags);
		}

	#endregion

	#region Protected Data

		public void SetProperties(PropertyBag properties)
		{
			g = properties;
		}

		/// <summary>
		/// name is the key after LicenseText.gs and after bji matches are removed. A null value
		/// stores nothing, but settings.y() can still run.
		/// </summary>
		public void SetProperty(string key, object value)
		{
			var name = LicenseText.gs(key);

			name = bji.Replace(name, string.Empty);

			if (value != null)
			{
				var catalogProperty = GetOptionString(OptionKey.CatalogPropertyName);
				var schemaProperty = GetOptionString(OptionKey.SchemaPropertyName);
				
				// Unwrapped, this reads: gx(catalogProperty) is false and EN(name,
				// catalogProperty) is true. The value is then copied under "catalog" as well, and
				// the schema alias is tried only when the catalog alias did not match.
				if (!(LicenseText.gx(catalogProperty) || !LicenseText.EN(name, catalogProperty)))
					connectionParameters.D("catalog", value);
				else if (!(LicenseText.gx(schemaProperty) || !LicenseText.EN(name, schemaProperty)))
					connectionParameters.D("schema", value);

				// These tests use the raw key with case-sensitive Equals, not the cleaned name. An
				// empty string value is stored neither under the alias nor under the key.
				if (key.Equals("uid") || key.Equals("user"))
				{
					if ("".Equals(value) == false)
					{
						connectionParameters.D("user", value);
						connectionParameters.D(key, value);
					}
				}
				else if (key.Equals("pwd") || key.Equals("password"))
				{
					if ("".Equals(value) == false)
					{
						connectionParameters.D("password", value);
						connectionParameters.D(key, value);
					}
				}
				else
					connectionParameters.D(name, value);
			}

			// Runs for every name not starting with an underscore, including when the value was
			// null.
			if (!(name.StartsWith("_")))
				settings.y();
		}

		/// <summary>
		/// The names from n.K() are checked first; only when none matches does the answer come from
		/// bil.kL, and false when bil is null.
		/// </summary>
		public virtual bool IsReservedName(string value)
		{
			var names = App.Events.n.K();
			
			for (int i = 0; i < names.Length; i++)
				if (LicenseText.EN(value, names[i]))
					return true;
			
			if (bil != null)
				return bil.kL(value);

			return false;
		}

		public virtual bool IsExternalTokenLocation(string key, string url)
		{
			if (LicenseText.gx(url))
				return false;
			if (LicenseText.EN("OAuthSettingsLocation", key) || LicenseText.EN("CredentialsLocation", key))
			{
				if (LicenseText.K(url, "externalToken://", true))
					return true;
			}

			return false;
		}

		public void SetTraceListener(ITraceListener listener)
		{
			bjg = listener;
		}

		/// <summary>
		/// Forwards to the listener set by SetTraceListener; with no listener the call is dropped.
		/// </summary>
		public void Yt(string instanceId, int conntime, string mnemonic, bool cached)
		{
			if (null != bjg)
				bjg.Yt(instanceId, conntime, mnemonic, cached);
		}

		/// <summary>
		/// bic and bid are filled on first use from the connection properties, with fallback names,
		/// and stay cached until ResetState nulls them. A null catalog matches any catalog, but the
		/// schema must always match.
		/// </summary>
		internal bool IsUserViewSchema(string catalog, string schema)
		{
			if (LicenseText.gx(bic))
			{
				bic = ud("CustomizedDefaultCatalogName");
				if (LicenseText.gx(bic))
					bic = @"EvdeFen";
			}

			if (LicenseText.gx(bid))
			{
				bid = ud("UserViewsSchemaName");
				if (LicenseText.gx(bid))
					bid = @"UserViews";
			}

			return ((catalog == null || LicenseText.EN(catalog, bic)) && (LicenseText.EN(schema, bid)));
		}

	#endregion

	#region Protected User Actions

		/// <summary>
		/// Looks up a TimeSource through Lookup (bit.bjq) and falls back to JVm. ResetState does
		/// not clear biv, so it survives a reset.
		/// </summary>
		public TimeSource GetTimeSource()
		{
			if (null == biv)
			{
				this.biv = (TimeSource)this.Lookup(typeof(TimeSource));
				if (null == this.biv)
					this.biv = new JVm();
			}
			return this.biv;
		}

		public ConnectionLogger GetConnectionLogger()
		{
			// A new Ge is built only when bib is null or equals eC.A(), and only if bij is set;
			// otherwise bib is returned as it is. The id falls back to "NO_ID" when CE() returns
			// null.
			if ((null == bib || bib == eC.A()) && bij != null)
				bib = new Ge(bij, GetVerbosity(), (null == CE()) ? "NO_ID" : CE());
			return bib;
		}

		public QueryBuilder GetCatalogQuery()
		{
			// Built once from configurationStore.n() with the connection logger; ResetState nulls
			// O so the next call rebuilds it. GetSchemaQuery does the same with
			// configurationStore.U() and biq.
			if (null == O)
			{
				O = QueryBuilder.C(this);
				O.Ch(configurationStore.n());
				O.Ci(GetConnectionLogger());
			}
			return O;
		}

		public QueryBuilder GetSchemaQuery()
		{
			if (null == biq)
			{
				biq = QueryBuilder.E(this);
				biq.Ch(configurationStore.U());
				biq.Ci(GetConnectionLogger());
			}
			return biq;
		}

		public QueryBuilder GetDefaultQuery()
		{
			if (null == u)
			{
				u = QueryBuilder.bnk.w();
			}
			return u;
		}

		public UserViews GetUserViews()
		{
			return bil;
		}

		public void Dispatch(JiK toolbar)
		{
			bip.H(toolbar);
		}

		/// <summary>
		/// A new extension is made on every call. The SessionExtensionType option must name a type
		/// with a public parameterless constructor that is castable to JDq, or Activator or the
		/// cast throws. With no type set, JDo is used.
		/// </summary>
		public JDq CreateSessionExtension()
		{
			var extensionType = (System.Type)this.GetOption(OptionKey.SessionExtensionType);
			var extension = (extensionType == null) ? null : (JDq)Activator.CreateInstance(extensionType);
			if (null == extension)
				extension = new JDo();
			extension.Wu(this);
			return extension;
		}

		public ChangeListener GetChangeListener()
		{
			return this.bif;
		}

		public void SetChangeListener(ChangeListener value)
		{
			this.bif = value;
		}

		public void SetIdentifier(string value)
		{
			this.bix = value;
		}

		public string GetDisplayName()
		{
			return this.R;
		}

		public void SetDisplayName(string value)
		{
			this.R = value;
		}

		public string BuildConnectionString()
		{	
			if (LicenseText.gx(I))
			{
				var digest = new JyU();
				var builder = new qfn();

				var keys = connectionParameters.Q();

				try
				{
					while (keys.Mt())
					{
						var key = (string)keys.Mu();
						if (LicenseText.gx(key)) continue;
						if (Vc(key)) continue;
						if (VA(key) || LicenseText.EN(key, "URL") || LicenseText.EN(key, "URI")) continue;
						var value = connectionParameters.s(key);
						if (!(value is string)) continue;
						if (LicenseText.gx((string)value)) continue;
						builder.XY(key).XY("=").XY((string)value).XY(";");
						digest.x(key);
						digest.x((string)value);
					}

					I = builder.XY(digest.w()).ToString();
				}
				catch (Exception e)
				{
					throw new HiveException("CoreException", LicenseText.pj(e), e);
				}
			}
			return I;
		}

		public FileSystem GetFileSystem()
		{
			return bik;
		}

		/// <summary>
		/// Built once; ResetState calls bis.qe() but keeps the instance.
		/// </summary>
		public QueryFormatter GetQueryFormatter()
		{
			if (null == this.bis)
				this.bis = new JVf(this.GetConnectionLogger());
			return this.bis;
		}

		/// <summary>
		/// primary and secondary both read OptionKey.AuthType and differ only in their defaults, so
		/// they differ only when that option is neither a string nor a string[]. The result is
		/// cached in biw and not cleared by ResetState.
		/// </summary>
		public AuthOptions GetAuthOptions()
		{
			if (null == this.biw)
			{
				string primary, secondary, user, service;
				primary = this.GetOptionString(OptionKey.AuthType, Dhm.p.D);
				secondary = this.GetOptionString(OptionKey.AuthType, Dqm.B.b);
				user = this.GetOptionString(OptionKey.AuthUser, null);
				service = this.GetOptionString(OptionKey.AuthService, null);
				this.biw = new AuthOptions(primary, secondary, user, service);
			}
			return this.biw;
		}

		public Gq GetMetadataSession()
		{
			if (null == bio)
				bio = new MetadataSession(this, null, null);
			return bio;
		}

		public JCf CreateSchemaList()
		{
			// A missing option casts to null, while an option of another type makes the cast throw
			// InvalidCastException.
			string[] schemas = (string[])GetOption(OptionKey.SchemaList);
			JCf schemaList = JCf.V(schemas);
			return schemaList;
		}

		public Ae GetDefaultSink()
		{
			return Af.n;
		}

		internal QueryConfig GetUrlFormatter()
		{
			if (null == this.big)
			{
				this.big = QueryConfig.cee.w();

				var prefix = GetOptionString(OptionKey.UrlPrefix, null);
				var suffix = GetOptionString(OptionKey.UrlSuffix, null);

				// The template is set only when both prefix and suffix are non-null. For example,
				// "pre-" and "-post" give "pre-{0}-post", where {0} is the composite format slot
				// for the value.
				if (!(null == prefix || null == suffix))
					this.big.i(prefix + "{0}" + suffix);
			}

			return big;
		}

		/// <summary>
		/// Falls back to 15 when reading or parsing "Timeout" throws; a parsed value is used
		/// without any range check.
		/// </summary>
		internal int GetTimeout()
		{
			int timeout = 15;
			try
			{
				var value = P("Timeout");
				timeout = ooK.s(value);
			}
			catch (Exception)
			{
			}
			return timeout;
		}

		/// <summary>
		/// An empty Location gives "". A "file" scheme value first goes through LicenseText.D,
		/// every value then goes through Lm, and a null result becomes "".
		/// </summary>
		public string GetLocationPath()
		{
			var location = ud("Location");

			if (LicenseText.gx(location))
				return "";

			var scheme = LicenseText.Li(location);
			if (LicenseText.EN("file", scheme))
			{
				location = LicenseText.D(location); 
			}
			location = LicenseText.Lm(location);

			return (null == location) ? "" : location;
		}

		public string GetUserDefinedViewsPath()
		{
			// null marks "not computed", so a null result is worked out again on each call.
			// Without a UserDefinedViews property, the path is UserDefinedViews.json joined to the
			// location, or null when there is no location.
			if (null == biz)
			{
				biz = ud("UserDefinedViews");

				if (LicenseText.gx(biz))
				{
					var location = GetLocationPath();
					if (LicenseText.gx(location))
						biz = null;
					else
						biz = LicenseText.o(location, "UserDefinedViews.json");
				}
			}
			return biz;
		}

		public bool GetOptionalFlag()
		{
			this.settings.A(this);

			// An unset bjl counts as false. This flag selects the reserved word override and gates
			// the check in ValidateUserDefinedViews.
			return (settings.bjl.HasValue ? settings.bjl.Value : false);
		}

		public int GetVerbosity()
		{
			try
			{
				// Calls ReadVerbosity without validation, so bad values do not throw here; any
				// other exception gives 1.
				return this.ReadVerbosity(false);
			}
			catch (Exception) { return 1; }
		}

		/// <summary>
		/// The environment variable EVDEFEN_LOG_VERBOSITY takes precedence over the Verbosity
		/// property. The result is clamped to 1..5 and cached in settings.F, so later changes are
		/// ignored until the settings are cleared. For example, "9" becomes 5, and an unparsable
		/// value becomes 1.
		/// </summary>
		private int ReadVerbosity(bool validate)
		{		
			if (!settings.F.HasValue)
			{
				var verbosity = Kh.P("EVDEFEN_LOG_VERBOSITY", null, null);
				if (LicenseText.gx(verbosity))
				{
					verbosity = ud("Verbosity");
				}

				// Validation happens only when asked for, and it runs before the clamp, so "9"
				// throws here only if gA rejects it.
				if (validate && !(LicenseText.gx(verbosity) || LicenseText.gA(verbosity)))
				{
					throw LicenseErrors.C("ConnectionException",
								   "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", verbosity);
				}

				settings.F = Math.Min(Math.Max(LicenseText.ED(verbosity, 1), 1), 5);
			}

			return settings.F.Value;
		}

		public bool GetAllowFeature()
		{
			this.settings.A(this);

			return (settings.bjk.HasValue ? settings.bjk.Value : false);
		}	

		public Un CreateHelper()
		{
			return new Un(this);
		}
	
		/// <summary>
		/// Matches on exact Type equality, so a derived type or interface that is not listed gets
		/// null, as does any type when bit is null.
		/// </summary>
		public object Lookup(Type serviceType)
		{
			if (null == this.bit)
				return null;
			if (serviceType == typeof(JJU))
				return this.bit.A;
			if (serviceType == typeof(JeJ))
				return this.bit.j;
			if (serviceType == typeof(JbS))
				return this.bit.w;
			if (serviceType == typeof(JDS))
				return this.bit.B;
			if (serviceType == typeof(TimeSource))
				return this.bit.bjq;
			if (serviceType == typeof(JDe))
				return this.bit.bjr;
			if (serviceType == typeof(JDh))
				return this.bit.f;
			return null;
		}

		public void Flush()
		{
			// Does nothing when no transaction handles are found.
			var transactions = this.GetTransactionGroup();
			if (null != transactions)
				transactions.tg();
		}

		public void AddNameFilter(string value, string format, string pattern)
		{
			// When value is empty, both the name and the filter come from uB() and uY(), and
			// format is ignored; pattern is always passed through.
			var name = (LicenseText.gx(value)) ? uB() : value;
			var filter = (LicenseText.gx(value)) ? uY() : format;
			var transactions = GetTransactionGroup();
			if (null != transactions)
				transactions.tq(IColumnDescriptor.s(name, filter, pattern).E());
		}

		/// <summary>
		/// Walks the handle chain from mU() through dq(). A JxA handle contributes its s(), a tr
		/// handle contributes itself, and other handles are skipped while the walk continues. JxA
		/// is tested first. Returns null when nothing was collected; otherwise a new
		/// TransactionGroup is built on each call.
		/// </summary>
		public tr GetTransactionGroup()
		{
			var handle = this.mU();
			var groups = new RecordList<tr>();

			while (null != handle)
			{
				if (handle is JxA)
					groups.Add(((JxA)handle).s());
				else if (handle is tr)
					groups.Add((tr)handle);
				handle = handle.dq();
			}
			if (groups.cq() == 0)
				return null;

			return new TransactionGroup(groups);
		}

		/// <summary>
		/// These three accessors return null when there is no dialect container (bit).
		/// </summary>
		public JJU GetNetworkChannel()
		{
			if (null == this.bit)
				return null;
			return this.bit.A;
		}

		public JDS GetFileSystemChannel()
		{
			if (null == this.bit)
				return null;
			return this.bit.B;
		}

		public Zm GetDialect()
		{
			if (null == this.bit)
				return null;
			return this.bit.bjp;
		}

		public JVb GetTableInfo(string catalog, string schema, string table, bool rep)
		{
			// options.g comes from IncludeMetadataDetails, default true. The results of D and P
			// are merged into one JVb, and any exception is rethrown as a ConnectionException.
			var options = new CP();
			options.g = GetOptionFlag(OptionKey.IncludeMetadataDetails, true);
			options.M = rep;
			options.j = false;
			options.T = true;

			try
			{
				var result = new JVb();
				result.s(this.D(catalog, schema, table, options));
				result.s(this.P(catalog, schema, table, options));
				return result;
			}
			catch (Exception e)
			{
				throw new HiveException("ConnectionException", qVS.o(e), e);
			}
		}

		internal string GetDefaultSchema()
		{
			// Returns the location alone when SchemaSubfolders is off, when the schema is null, or
			// when it equals "SparkSQL" or the customized default name. Otherwise the schema is
			// joined onto the location with LicenseText.x.
			if (!GetOptionFlag(OptionKey.SchemaSubfolders))
				return this.GetLocationPath(); 
			
			var schema = uY();
			if (null == schema || LicenseText.EN(schema, "SparkSQL") || LicenseText.EN(schema, ud("CustomizedDefaultSchemaName")))
				return this.GetLocationPath();
			
			return LicenseText.x(this.GetLocationPath(), schema, false);
		}

		/// <summary>
		/// Returns "" when schemas are not supported. Otherwise it uses the schema property, or
		/// else the profile. A ".apip" profile is passed through K and then iF with ".apip" and "",
		/// and falls back to the raw profile on any exception. The result can be null when neither
		/// property is set.
		/// </summary>
		internal string GetSchemaName()
		{
			if (!GetOptionFlag(OptionKey.SupportsSchemas))
				return "";
			var schema = ud("schema");
			if (null == schema || schema.Length <= 0)
			{
				var profile = ud("profile");
				if (LicenseText.r(profile, ".apip", true))
				{
					try
					{
						schema = LicenseText.iF(LicenseText.K(profile), ".apip", "");
					}
					catch (Exception)
					{
						schema = profile;
					}
				}
				else
				{
					schema = profile;
				}
			}
			return schema;
		}

		/// <summary>
		/// Returns "" instead of null when no user is stored; GetPassword does the same for the
		/// password.
		/// </summary>
		internal string GetUser()
		{
			this.settings.A(this);

			if (null != settings.V)
				return settings.V;

			return "";
		}

		internal bool IsUpperCaseIdentifiers()
		{
			return jB("UpperCaseIdentifiers", false);
		}

		public string GetPassword()
		{
			this.settings.A(this);

			if (settings.r != null)
				return settings.r;

			return "";
		}

		internal void ApplyDefaultSettings()
		{
			// "other" is applied first, so values in the application and profile blocks override
			// it. Each block must be a string, or the cast throws.
			if(connectionParameters.ContainsKey(@"other"))
				ApplySettings((string)connectionParameters.s(@"other"));
			if(connectionParameters.ContainsKey(@"applicationsettings"))
				ApplySettings((string)connectionParameters.s(@"applicationsettings"));//need to do applicationsettings first so that a value in profilesettings will take precedence
			if(connectionParameters.ContainsKey(@"profilesettings"))
				ApplySettings((string)connectionParameters.s(@"profilesettings"));//need to do profilesettings last so that a value in profilesettings will take precedence
		}

		/// <summary>
		/// Each parsed key goes through SetProperty, so the alias copies and settings.y() apply per
		/// key, and a later key overwrites an earlier one.
		/// </summary>
		internal void ApplySettings(string value)
		{
			var properties = Kh.T(value);
			var keys = properties.Q();
			while(keys.Mt())
			{
				var key = (string)keys.Mu();
				SetProperty(key, (object)(string)properties.i(key));
			}
		}

		internal string GetClientName()
		{
			return bhz;
		}

		internal string GetReservedWordList()
		{
			// When GetOptionalFlag is true, DialectSetup.Options.H may replace this default list
			// for OptionKey.ReservedWords.
			string words = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			if (this.GetOptionalFlag())
				words = DialectSetup.Options.H(OptionKey.ReservedWords, words);
			return words;
		}

		/// <summary>
		/// Built only when ShowAPICallColumn is true, from the sys_extensionColumns.rsd script. It
		/// stays null when the script is missing or has no columns, in which case the next call
		/// tries again. ResetState does not clear biu.
		/// </summary>
		internal ExtensionColumns GetApiCallColumns()
		{
			if (jB("ShowAPICallColumn", false))
			{
				if (biu == null)
				{
					UZ scripts = mj();
					Gh script = scripts.J("sys_extensionColumns.rsd");
					if (script != null)
					{
						RecordList<qyA> columns = scripts.o(script);
						if (columns.cq() > 0)
							biu = JyW.E(columns, this);
					}
				}
			}
			return biu;
		}

		/// <summary>
		/// Each call builds fresh options, with options.c always false. Failures are rethrown as a
		/// ConnectionException.
		/// </summary>
		internal ExtensionColumns GetExtensionColumns(string catalog, string schema, string table, bool includeHidden, bool includeSystem)
		{
			var options = new Ce();
			options.c = false;
			options.V = includeHidden;
			options.A = includeSystem;
			try
			{
				return new ExtensionColumns(z(catalog, schema, table, options));
			}
			catch (Exception e)
			{
				throw new HiveException("ConnectionException", qVS.o(e), e);
			}
		}

		internal JfU GetKeyColumns(string catalog, string schema, string table, bool unique)
		{
			var options = new GetLocation();
			options.a = false;
			options.g = unique;
			// IncludeKeyDetails is read from DialectSetup.Options directly, not through GetOption,
			// so the dialect container's options are not consulted here.
			options.j = DialectSetup.Options.b(OptionKey.IncludeKeyDetails, true);
			try
			{
				return new JfU(hX(catalog, schema, table, options));
			}
			catch (Exception e)
			{
				throw new HiveException("ConnectionException", qVS.o(e), e);
			}
		}

		/// <summary>
		/// An empty value becomes null, and GetCacheSchema does the same for "cacheschema".
		/// </summary>
		protected internal string GetCacheCatalog()
		{
			var catalog = ud("cachecatalog");
			return LicenseText.gx(catalog) ? null : catalog;
		}

		protected internal string GetCacheSchema()
		{
			var schema = ud("cacheschema");
			return LicenseText.gx(schema) ? null : schema;
		}

	#endregion
	
	#region Protected Helper Actions

		public void LogEnvironmentVariable(string name)
		{
			// Logs at level 1, and only when the variable has a non-empty value.
			var value = Kh.P(name, null, null);
			if (!LicenseText.gx(value)) 
			{	
				Yu(1, fm.A, Gf.Q("Environment Variable: {0}={1}", name, value));
			}
		}

		public string BuildInternalConnectionString()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			const int options = 8193;
			builder.m(options);
			return builder.C();
		}

		public string GetMaskedConnectionString()
		{
			return this.MaskConnectionString(null);
		}

		/// <summary>
		/// With HideConnectionStringInLog set, the fixed placeholder is returned whatever value is
		/// passed. Otherwise masking is on by default and adds 32, 16, 1024 and 4096 to 8449,
		/// giving 13617. A null value builds from this connection's own parameters.
		/// </summary>
		public string MaskConnectionString(string value)
		{
			if (this.jB("HideConnectionStringInLog", false))
				return ("***connection string masked***");

			bool maskSensitive = jB("MaskSensitiveConnectionProperties", true);
			int options = 8449;
			if (maskSensitive)
			{
				options |= 32;
				options |= 16;
				options |= 1024;
				options |= 4096;
			}

			ConnectionStringBuilder builder = (null == value) ? new ConnectionStringBuilder(this) : new ConnectionStringBuilder(this, value);
			builder.m(options);
			return builder.C();
		}

		public string BuildOAuthConnectionString()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			const int options = 2817;
			builder.m(options);
			// Only when initiateoauth equals "OFF" is each name from n.C() passed to builder.C
			// before rendering.
			if (LicenseText.EN("OFF", ud("initiateoauth")))
			{
				var names = App.Events.n.C();
				foreach (var name in names)
					builder.C(name);
			}
			return builder.C();
		}

		public string GetSessionId()
		{
			return sessionState.G();
		}

		/// <summary>
		/// When the container has an options object, its answer is returned even if that answer is
		/// null; DialectSetup.Options is used only when bit or bit.j is null.
		/// </summary>
		public object GetOption(OptionKey key)
		{
			if (this.bit != null)
			{
				JeJ options = this.bit.j;
				if (options != null)
					return options.qq(key);
			}
			return DialectSetup.Options.s(key);
		}

		public string GetOptionString(OptionKey key)
		{
			return GetOptionString(key, "");
		}

		/// <summary>
		/// A string[] option is joined with "," through LicenseText.iH; any other non-string type
		/// gives the default.
		/// </summary>
		public string GetOptionString(OptionKey key, string value)
		{
			object option = GetOption(key);
			if (option is string)
				return (string)option;
			if (option is string[])
				return LicenseText.iH(",", (string[])option, true);
			return value;
		}

		public string[] GetOptionArray(OptionKey key)
		{
			return GetOptionArray(key, new String[0]);
		}

		/// <summary>
		/// Only a string[] counts here: a plain string option gives the default. GetOptionFlag and
		/// GetOptionInt likewise need an exact bool or int.
		/// </summary>
		public string[] GetOptionArray(OptionKey key, string[] value)
		{
			var option = GetOption(key);
			if (option is string[])
				return (string[])option;
			return value;
		}

		public bool GetOptionFlag(OptionKey key)
		{
			return this.GetOptionFlag(key, false);
		}

		public bool GetOptionFlag(OptionKey key, bool value)
		{
			var option = this.GetOption(key);
			if (option is bool)
				return (bool)option;
			return value;
		}

		public int GetOptionInt(OptionKey key, int value)
		{
			var option = this.GetOption(key);
			if (option is int)
				return ((int)option);
			return value;
		}

		public object GetOptionValue(OptionKey key)
		{
			return this.GetOptionValue(key, null);
		}

		/// <summary>
		/// Only a null option falls back to the default; values of any type pass through.
		/// </summary>
		public object GetOptionValue(OptionKey key, object value)
		{
			var option = this.GetOption(key);
			return (null == option) ? value : option;
		}

		/// <summary>
		/// Double-checked lazy build under the bhq lock. The table is filled completely before it
		/// is assigned to v, so readers outside the lock never see it half built. It is not cleared
		/// by ResetState.
		/// </summary>
		public bool IsSupportedFeature(string value)
		{
			if (v == null)
			{
				bool lockTaken = false;

				try
				{
					Monitor.Enter(bhq, ref lockTaken);

					if (v == null)
					{
						var features = new LookupTable<string, bool>();
						var names = LicenseText.I(App.Events.n.A(), true, ",",true);
						if (null != names)
							foreach (var name in names)
								features.D(name, true);
						v = features;
					}
				}
				finally
				{
					// Monitor.Exit runs only if Enter actually took the lock, which the lockTaken
					// flag records.
					if (lockTaken)
						Monitor.Exit(bhq);
				}
			}
			
			return v.ContainsKey(value);
		}

		public bool IsListedName(string value)
		{
			return LicenseText.EI(App.Events.n.b(), value);
		}

	#endregion

	#region Command Creation (incl. Batch, (Bulk))

		/// <summary>
		/// Each of the four operation types first needs its capability bit; other operation types
		/// are not checked. A BatchMode of "General" always gives JJK. Otherwise the bulk list
		/// decides: for example, an insert (JGx) whose list contains BULK_INSERT gets Joq, and one
		/// without it gets JfC.
		/// </summary>
		public bh CreateBatchCommand(JCK operation)
		{
			if (operation is JGx)
			{
				if (!HasCapability(UU.r))
					throw LicenseErrors.C("Batch", "The provider does not allow the \"{0}\" operation.", "INSERT");
			}
			else if (operation is DhP)
			{
				if (!HasCapability(UU.p))
					throw LicenseErrors.C("Batch", "The provider does not allow the \"{0}\" operation.", "UPDATE");
			}
			else if (operation is JGq)
			{
				if (!HasCapability(UU.k))
					throw LicenseErrors.C("Batch", "The provider does not allow the \"{0}\" operation.", "DELETE");
			}
			else if (operation is Dhe)
			{
				if (!HasCapability(UU.b))
					throw LicenseErrors.C("Batch", "The provider does not allow the \"{0}\" operation.", "UPSERT");
			}

			bh command;
			if (LicenseText.EN("General", GetOptionString(OptionKey.BatchMode)))
			{
				command = new JJK(this);
			}
			else
			{
				var bulkOperations = GetBulkOperations(operation);
				bool useBulk = false;

				if (bulkOperations != null && bulkOperations.Length > 0)
				{
					if (operation is JGx)
					{
						if (LicenseText.EI(bulkOperations, "BULK_INSERT"))
							useBulk = true;
					}
					else if (operation is DhP)
					{
						if (LicenseText.EI(bulkOperations, "BULK_UPDATE"))
							useBulk = true;
					}
					else if (operation is JGq)
					{
						if (LicenseText.EI(bulkOperations, "BULK_DELETE"))
							useBulk = true;
					}
					else if (operation is Dhe)
					{
						if (LicenseText.EI(bulkOperations, "BULK_UPSERT"))
							useBulk = true;
					}
				}

				if (useBulk)
				{
					command = new Joq(this);
				} 
				else
				{
				  	command = new JfC(this);
				}
			}

			// Commands of type JoD get two entries from Joy.P, keyed 1 and 2.
			if (command is JoD)
			{
				((JoD)command).Sv(1, Joy.P(this, 1));
				((JoD)command).Sv(2, Joy.P(this, 2));
			}

			return command;
		}

		/// <summary>
		/// With a dialect, the result is null unless the operation and its table are both non-null.
		/// An empty catalog or schema on the table is replaced by the connection property named in
		/// CatalogPropertyName or SchemaPropertyName. Without a dialect, the list comes from
		/// feature names; for example, features "bulkinsert" and "bulkdelete" give ["BULK_INSERT",
		/// "BULK_DELETE"].
		/// </summary>
		public string[] GetBulkOperations(JCK operation)
		{
			string[] operations = null;
			Zm dialect = GetDialect();

			if (dialect != null)
			{
				if (operation != null && operation.Nc() != null)
				{
					var table = operation.Nc();
					var catalog = table.y();
					if (LicenseText.gx(catalog))
					{
						var catalogProperty = GetOptionString(OptionKey.CatalogPropertyName, null);
						if (!LicenseText.gx(catalogProperty))
							catalog = ud(catalogProperty);
					}
						
					var schema = table.E();
					if (LicenseText.gx(schema))
					{
						var schemaProperty = GetOptionString(OptionKey.SchemaPropertyName, null);
						if (!LicenseText.gx(schemaProperty))
							schema = ud(schemaProperty);
					}

					operations = dialect.de(catalog, schema, table.K());
				}
			}
			else
			{
				var names = new RecordList<string>();
				if (IsSupportedFeature("bulkinsert"))
					names.Add("BULK_INSERT");
				if (IsSupportedFeature("bulkupdate"))
					names.Add("BULK_UPDATE");
				if (IsSupportedFeature("bulkdelete"))
					names.Add("BULK_DELETE");
				if (IsSupportedFeature("bulkupsert"))
					names.Add("BULK_UPSERT");
				operations = names.Q();
			}
			return operations;
		}

	#endregion

	#region Constraints

		/// <summary>
		/// A null list passes. Each comma-separated name is turned into flags by Kh.U with UU.W as
		/// the fallback, and every one of those bits must be present in bim.
		/// </summary>
		public void CheckConstraint(string constraints, string operation)
		{
			if (constraints != null) 
			{
				var names = LicenseText.HM(constraints, ",");
				foreach (var name in names)
				{
					if (!this.HasCapability(Kh.U(name, UU.W)))
						throw LicenseErrors.C("CheckConstraint", "The provider does not allow the \"{0}\" operation.", operation);
				}
			}
		}

	#endregion

	#region PseudoColumns

		public PseudoColumnList GetPseudoColumns()
		{
			// Parsed once from the PseudoColumns property; ResetState nulls f so it is parsed
			// again afterwards.
			if (null == f)
			{
				var columns = ud("PseudoColumns");
				f = PseudoColumnList.H(columns);
			}
			return this.f;
		}

	#endregion
	
	#region Public Helper Actions

		public DataConnection GetSelf()
		{
			return (DataConnection)this;
		}

	#endregion

	#region Connection Actions

		internal void ResetState()
		{
			// When CreateHelper().D() is false, the license object from n.N() is notified with
			// code 3 before anything is cleared.
			if (!this.CreateHelper().D())
			{
				var license = App.Events.n.N();
				if (null != license) 
					license.b((IConnectionNotifier)this, 3);
			}

			// The teardown calls run while the objects they use are still referenced; the fields
			// are nulled only after them.
			var state = this.uO();
			state.n();
			this.sessionState.A();

			if (null != this.bis)
				this.bis.qe();

			if (null != q)
				this.q.Q();
				
			if (null != this.bil)
				this.bil.qX();

			if (null != this.bjf)
				this.bjf.C();

			if (bjb is tb)
				((tb)bjb).tM();

			Jfe.H(this);

			// A new empty table drops every value set through SetProperty. biv, biw, bis, bio,
			// big, biu and v are not cleared here.
			this.connectionParameters = new LookupTable<string, object>();
			I = null;
			this.f = null;
			this.bih = false;
			Y = null;
			bjf = null;
			O = null;
			biq = null;
			u = null;
			q = null;
			bim = uint.MaxValue;
			channelPool = null;
			biy = null;
			t = null;
			biz = null;
			k = null;
			g = null;
			bic = null;
			bid = null;
			bjb = null;
		}

		public virtual Jqe CreateResponseHandler()
		{
			return new JWW();
		}

		internal void ValidateLocation()
		{
			var location = GetLocationPath();
			var scheme = LicenseText.Li(location);
			
			// An http location returns at once, without being written back through SetProperty.
			if (LicenseText.EN("http", scheme))
			{
				return;
			}

			var isDefault = false;
			var defaultLocation = App.Events.n.O("DefaultLocation");
			defaultLocation = LicenseText.Lm(defaultLocation);
			// Compares against the default location after the same Lm step. If the default
			// location fails LicenseText.s and H on it throws, Location is emptied.
			if (!LicenseText.gx(location) && location.Equals(defaultLocation))
				isDefault = true;

			if (isDefault && !(LicenseText.s(location)))
			{
				try
				{
					LicenseText.H(defaultLocation);
				}
				catch (Exception)
				{
					location = "";
				}
			}
			SetProperty("Location", location);

			var defaultSchema = GetDefaultSchema();
			// The schema folder is used only when schemas are supported and Ej(defaultSchema,
			// location) is false. The folder is passed to H only for the default location, and
			// only when LicenseText.s reports false for it.
			var useSchema = GetOptionFlag(OptionKey.SupportsSchemas) && !LicenseText.Ej(defaultSchema, location);
			
			if (!LicenseText.gx(location))
			{
				var folder = LicenseText.gL(useSchema ? defaultSchema : location);

				if (!LicenseText.s(folder))
					if (isDefault)
						LicenseText.H(folder);
			}
		}

		internal void ValidateUserDefinedViews()
		{
			var path = GetUserDefinedViewsPath();

			// Throws only when the path is set, LicenseText.s accepts it, and GetOptionalFlag is
			// true.
			if (path != null && LicenseText.s(path) && GetOptionalFlag())
			{
				throw LicenseErrors.C("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", path);
			}
		}

		private void InitializeConnection(bool skipSetup)
		{
			// mA runs even when setup is skipped, and the rest of the steps do not.
			this.mA();
			if (skipSetup)
			{
				return;			
			}

			// The settings blocks are applied first, so EnableFIPSMode and the later property
			// reads see their values.
			ApplyDefaultSettings();
			if (jB("EnableFIPSMode", false))
				App.Events.n.i();
			configurationStore.m(EW());
			configurationStore.s(Ef());
			// ValidateLocation may rewrite Location. GetUserDefinedViewsPath caches its result in
			// biz, so the validation runs first to keep that path from being built from the
			// unvalidated location.
			ValidateLocation();
			ValidateUserDefinedViews();

			EZ();
			mY();
			mh();

			bjf = new LifecycleManager(this);
			this.sessionState.w();
			bip.V();
			bhy = mk();
			mB();
			mn();
			EX();
			ET();
			mQ();
			mR();
			ED();

			// mE and Ej run only when TransportConnectOnOpen is on, which it is by default.
			if (jB("TransportConnectOnOpen", true))
			{
				this.mE();
				Ej();
			}

			mG();

			mp();

			// Set only after every step succeeds, so an exception leaves bih false; ResetState
			// also sets it back to false.
			bih = true;
		}

	#endregion
	}
}
