/*
 * Gives a data connection its configuration and helper objects: option lookups, connection
 * strings, batch handlers, and the open and release steps. Most getters build their object on
 * first use, keep it in a field and return it on later calls. ReleaseResources clears many of
 * those fields, so the next call builds them again from the current properties. Option reads go
 * through GetOption, which asks the registry's IHandleHolder first and falls back to
 * ProviderSettings.Properties. InitializeConnection sets everything up in a fixed order and sets
 * isOpen only at its end.
 */
using System;

namespace ConnectionProperties
{
	internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter
	{
		/// <summary>
		/// A null context returns customFunctionSwitch itself. Any other context is handed to the
		/// switch's t method, and that result is returned.
		/// </summary>
		public IExpressionFactory GetStatement(CommandContext c)
		{
			return c == null ? this.customFunctionSwitch : this.customFunctionSwitch.t(c);
		}

		/// <summary>
		/// Virtual, so a subclass can supply its own reader. The base version creates a
		/// SqlMetadataReader once and keeps it in Context. ReleaseResources sets Context to null,
		/// so the next call after a release builds a new reader.
		/// </summary>
		public virtual MetadataReader GetSchemaProvider()
		{
			if (this.Context == null)
			{
				this.Context = new SqlMetadataReader(this);
			}
			MetadataReader c = this.Context;
			return c;
		}

		/// <summary>
		/// The dialect is resolved once. The IStringArrays service from GetService is tried first;
		/// if that is null, for example because ServiceRegistry is null, a DefaultSqlDialect is
		/// used. Either result is cached and never reset here.
		/// </summary>
		public IStringArrays GetDialect()
		{
			if (this.dialect == null)
			{
				this.dialect = (IStringArrays)this.GetService(typeof(IStringArrays));
				if (this.dialect == null)
				{
					this.dialect = new DefaultSqlDialect();
				}
			}
			return this.dialect;
		}

		public ILogSink2 GetLogger()
		{
			// The logger is rebuilt when LogWriter is null or is the same instance tK.i() returns,
			// but only if logConfig is set. Otherwise the current LogWriter is returned as is, and
			// that may be null. An empty EE() result is replaced by the tag "NO_ID".
			if ((this.LogWriter == null || (object)this.LogWriter == (object)tK.i()) && this.logConfig != null)
			{
				this.LogWriter = new ConnectionLogger(this.logConfig, this.GetVerbosity(), EE() == null ? "NO_ID" : EE());
			}
			return this.LogWriter;
		}

		/// <summary>
		/// Created once with DatabaseFlags.V() and the logger in effect at that moment.
		/// ReleaseResources sets it back to null, so it is rebuilt on the next call.
		/// </summary>
		public QueryCommand GetBulkCommand()
		{
			if (this.bulkCommand == null)
			{
				this.bulkCommand = QueryCommand.a((BaseConnection)this);
				this.bulkCommand.dF(this.DatabaseFlags.V());
				this.bulkCommand.dH(this.GetLogger());
			}
			return this.bulkCommand;
		}

		/// <summary>
		/// Same lazy pattern as GetBulkCommand, but built with QueryCommand.o and
		/// DatabaseFlags.t(). The logger is attached only when the command is first created.
		/// </summary>
		public QueryCommand GetCommand()
		{
			if (this.command == null)
			{
				this.command = QueryCommand.o((BaseConnection)this);
				this.command.dF(this.DatabaseFlags.t());
				this.command.dH(this.GetLogger());
			}
			return this.command;
		}

		public QueryCommand GetDefaultCommand()
		{
			if (this.emptyCommand == null)
			{
				this.emptyCommand = QueryCommand.bne.S();
			}
			return this.emptyCommand;
		}

		public IStringTable GetRowCache()
		{
			return this.ProfileSettings;
		}

		public void ExecuteRequest(IExpressionEvaluator c)
		{
			this.customFunctionSwitch.F(c);
		}

		/// <summary>
		/// Builds a new mapper on every call; nothing is cached. When the TypeMapperType option
		/// holds a Type, Activator.CreateInstance needs a public parameterless constructor, and the
		/// cast throws InvalidCastException if the type does not implement INodeLocator. With no
		/// type configured, TypeMapper is used. Both paths get this connection through SetRoot.
		/// </summary>
		public INodeLocator CreateTypeMapper()
		{
			System.Type c = (System.Type)this.GetOption(ConfigOption.TypeMapperType);
			INodeLocator q = c == null ? null : (INodeLocator)Activator.CreateInstance(c);
			if (q == null)
			{
				q = new TypeMapper();
			}
			q.SetRoot(this);
			return q;
		}

		public IEventSink GetListener()
		{
			return this.listener;
		}

		public void SetListener(IEventSink c)
		{
			this.listener = c;
		}

		public void SetDataSourceName(String c)
		{
			this.bit = c;
		}

		public void SetDatabaseName(String c)
		{
			this.cachedLocation = c;
		}

		/// <summary>
		/// The result is cached in connectionString and rebuilt only when vI_IsEmpty reports the
		/// cached value. ReleaseResources clears it. Each remaining property is written as
		/// key=value; pairs, and key and value are also both handed to the SegmentBuilder, whose
		/// m() output is appended after all the pairs. For example, Location "/data" and an Int32
		/// Timeout give "Location=/data;" followed by the builder output, because only String
		/// values are kept.
		/// </summary>
		public String BuildConnectionString()
		{
			if (vI_IsEmpty(this.connectionString))
			{
				SegmentBuilder c = new SegmentBuilder();
				SqlBuilder q = new SqlBuilder();
				IBoxedSource aa = this.ConnectionProperties.k();
				try
				{
					while (aa.HasValue())
					{
						String ab = (String)aa.GetBoxed();
						if (StringUtil2.Ak(ab))
						{
							continue;
						}
						// Keys that IsVisibleProperty or IsLogSetting accept, or that
						// StringUtil2.gM matches against "URL" or "URI", are left out of the
						// string.
						if (this.IsVisibleProperty(ab) || this.IsLogSetting(ab) || StringUtil2.gM(ab, "URL") || StringUtil2.gM(ab, "URI"))
						{
							continue;
						}
						Object ac = this.ConnectionProperties.t(ab);
						if (!(ac is String) || StringUtil2.Ak((String)ac))
						{
							continue;
						}
						q.Av(ab).Av("=").Av((String)ac).Av(";");
						c.u(ab);
						c.u((String)ac);
					}
					this.connectionString = q.Av(c.m()).ToString();
				}
				catch (Exception e)
				{
					// Any failure while walking the properties is rethrown as a ProviderException
					// with category "CoreException". The original exception is kept as the inner
					// exception.
					throw new ProviderException("CoreException", StringUtil2.IY(e), e);
				}
			}
			return this.connectionString;
		}

		private static bool vI_IsEmpty(String c)
		{
			return StringUtil2.Ak(c);
		}

		public IStringListSource GetProviderConfig()
		{
			return this.config;
		}

		public IKeyStore GetPropertyManager()
		{
			if (this.propertyManager == null)
			{
				this.propertyManager = new PropertyManager(this.GetLogger());
			}
			return this.propertyManager;
		}

		/// <summary>
		/// Built once from four option reads and kept for the object's lifetime; ReleaseResources
		/// does not clear it. The first two arguments both read AuthScheme and differ only in the
		/// fallback used when the option is not a string. The user and secret keys fall back to
		/// null.
		/// </summary>
		public Credentials GetCredentials()
		{
			if (this.credentials == null)
			{
				String c = this.GetStringOptionOrDefault(ConfigOption.AuthScheme, ProviderDefaults.P.J);
				String q = this.GetStringOptionOrDefault(ConfigOption.AuthScheme, Use.n.w);
				String aa = this.GetStringOptionOrDefault(ConfigOption.AuthUserKey, null);
				String ab = this.GetStringOptionOrDefault(ConfigOption.AuthSecretKey, null);
				this.credentials = new Credentials(c, q, aa, ab);
			}
			return this.credentials;
		}

		public ISessionHandler GetSessionHandler()
		{
			if (this.sessionManager == null)
			{
				this.sessionManager = new SessionManager(this, null, null);
			}
			return this.sessionManager;
		}

		public NameFilter GetNameFilter()
		{
			// Read fresh on every call. A TableNameFilters value that is not a String[] makes this
			// cast throw InvalidCastException.
			String[] c = (String[])this.GetOption(ConfigOption.TableNameFilters);
			return NameFilter.G(c);
		}

		public OptionSet GetDefaultOptions()
		{
			return EmptyOptions.a;
		}

		internal DataConnection.ConnectionSettings GetSettings()
		{
			// ConnectionInfo.Q(this) runs before every read of ConnectionInfo in this class. The
			// settings object is updated from the connection first, then returned.
			this.ConnectionInfo.Q(this);
			return this.ConnectionInfo;
		}

		public ConnectionTransport GetTransport()
		{
			return this.transport;
		}

		/// <summary>
		/// Created once. A quoting pattern is applied only when both the prefix and suffix options
		/// are present. For example, prefix "[" and suffix "]" give "[{0}]". If only one is set,
		/// the formatter keeps its defaults.
		/// </summary>
		internal IdentifierFormatter GetIdentifierFormatter()
		{
			if (this.identifierFormat == null)
			{
				this.identifierFormat = IdentifierFormatter.k.V();
				String q = this.GetStringOptionOrDefault(ConfigOption.IdentifierQuotePrefix, null);
				String aa = this.GetStringOptionOrDefault(ConfigOption.IdentifierQuoteSuffix, null);
				if (q != null && aa != null)
				{
					this.identifierFormat.o(q + "{0}" + aa);
				}
			}
			return this.identifierFormat;
		}

		internal int GetTimeout()
		{
			// 15 is the fallback. Any exception from reading or parsing "Timeout" is swallowed, so
			// a missing or non-numeric value yields 15.
			int timeout = 15;
			try
			{
				timeout = ValueParser.ParseInt(this.G("Timeout"));
			}
			catch (Exception)
			{
			}
			return timeout;
		}

		/// <summary>
		/// An empty Location, or a null result from StringUtil2.nd, is turned into "" so callers
		/// never get null. When StringUtil2.nr's result for Location matches "file", the value
		/// first goes through StringUtil2.u.
		/// </summary>
		public String GetLocalPath()
		{
			String q;
			String Location = Mx("Location");
			if (StringUtil2.Ak(Location))
			{
				q = "";
			}
			else
			{
				String c = StringUtil2.nr(Location);
				if (StringUtil2.gM("file", c))
				{
					Location = StringUtil2.u(Location);
				}
				Location = StringUtil2.nd(Location);
				q = Location == null ? "" : Location;
			}
			return q;
		}

		/// <summary>
		/// The cache is filled only while it stays non-null. When neither UserDefinedViews nor a
		/// local path is available, the field stays null and the lookup is repeated on the next
		/// call. Otherwise the default is "UserDefinedViews.json" joined onto the local path.
		/// </summary>
		public String GetUserViewsFile()
		{
			if (this.userViewsPath == null)
			{
				this.userViewsPath = Mx("UserDefinedViews");
				if (StringUtil2.Ak(this.userViewsPath))
				{
					String Location = GetLocalPath();
					if (StringUtil2.Ak(Location))
					{
						this.userViewsPath = null;
					}
					else
					{
						this.userViewsPath = StringUtil2.i(Location, "UserDefinedViews.json");
					}
				}
			}
			return this.userViewsPath;
		}

		/// <summary>
		/// An unset flag in ConnectionInfo counts as false.
		/// </summary>
		public Boolean IsQueryPassthrough()
		{
			this.ConnectionInfo.Q(this);
			Boolean ret;
			if (this.ConnectionInfo.bjm.HasValue)
			{
				ret = this.ConnectionInfo.bjm.Value;
			}
			else
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Never throws. ResolveVerbosity is called without validation, and any exception falls
		/// back to level 1.
		/// </summary>
		public int GetVerbosity()
		{
			try
			{
				return this.ResolveVerbosity(false);
			}
			catch (Exception)
			{
				return 1;
			}
		}

		/// <summary>
		/// The level is computed once and stored in ConnectionInfo.C. The value for
		/// EVDEFEN_LOG_VERBOSITY is used first, and the "Verbosity" property only when that value
		/// is reported by StringUtil2.Ak. Whatever StringUtil2.gK yields is clamped into 1..5, so 0
		/// becomes 1 and 9 becomes 5. With c true, a value that StringUtil2.Mh rejects throws
		/// instead of being clamped.
		/// </summary>
		private int ResolveVerbosity(bool c)
		{
			if (!this.ConnectionInfo.C.HasValue)
			{
				String Verbosity = ConfigReader.j("EVDEFEN_LOG_VERBOSITY", null, null);
				if (StringUtil2.Ak(Verbosity))
				{
					Verbosity = Mx("Verbosity");
				}
				if (c && !StringUtil2.Ak(Verbosity) && !StringUtil2.Mh(Verbosity))
				{
					throw Resources2.X("ConnectionException", "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", Verbosity);
				}
				this.ConnectionInfo.C = Math.Min(Math.Max(StringUtil2.gK(Verbosity, 1), 1), 5);
			}
			return this.ConnectionInfo.C.Value;
		}

		public Boolean IsTransactional()
		{
			this.ConnectionInfo.Q(this);
			Boolean ret;
			if (this.ConnectionInfo.m.HasValue)
			{
				ret = this.ConnectionInfo.m.Value;
			}
			else
			{
				ret = false;
			}
			return ret;
		}

		public CommandBuilder CreateCommandBuilder()
		{
			return new CommandBuilder(this);
		}

		/// <summary>
		/// Maps each supported interface type to one registry slot. Any other type, or a missing
		/// ServiceRegistry, yields null, which callers such as GetDialect rely on to pick their
		/// fallback.
		/// </summary>
		public Object GetService(System.Type c)
		{
			if (this.ServiceRegistry == null)
			{
				return null;
			}
			if (c == typeof(IAttributeReader))
			{
				return this.ServiceRegistry.D;
			}
			if (c == typeof(IHandleHolder))
			{
				return this.ServiceRegistry.m;
			}
			if (c == typeof(IExpressionFactory))
			{
				return this.ServiceRegistry.L;
			}
			if (c == typeof(IArrayProvider))
			{
				return this.ServiceRegistry.bjr;
			}
			if (c == typeof(IStringArrays))
			{
				return this.ServiceRegistry.bjs;
			}
			if (c == typeof(IQueryFactory))
			{
				return this.ServiceRegistry.g;
			}
			return c == typeof(IQueryRunner) ? this.ServiceRegistry.h : null;
		}

		/// <summary>
		/// Does nothing when GetHandlerChain finds no writers.
		/// </summary>
		public void FlushLogs()
		{
			ISelectionWriter q = GetHandlerChain();
			if (q != null)
			{
				q.ClearSelection();
			}
		}

		public void SetSchemaFilter(String c, String q, String aa)
		{
			// Blank catalog or schema arguments are replaced by qZ() and MO() before the filter is
			// built and sent to every writer in the chain.
			String e = StringUtil2.Ak(c) ? qZ() : c;
			String f = StringUtil2.Ak(q) ? MO() : q;

			ISelectionWriter Passthrough_conn = GetHandlerChain();
			if (Passthrough_conn != null)
			{
				Passthrough_conn.SelectAll(FilterBuilder.V(e, f, aa).G());
			}
		}

		/// <summary>
		/// Walks from the session context through successive Clone() results until null. A wrapper
		/// contributes its G() writer and a bare ISelectionWriter is added directly. Any other link
		/// is skipped, but the walk goes on past it. A new chain is built on every call. When
		/// SCLIST.fs() is 0, null is returned instead, so callers test for null.
		/// </summary>
		public ISelectionWriter GetHandlerChain()
		{
			ITokenReader q = this.GetSessionContext();
			ISelectionWriter ob;
			ElementList<ISelectionWriter> SCLIST = new ElementList<ISelectionWriter>();
			while (q != null)
			{
				if (q is IHandlerWrapper)
				{
					SCLIST.Add(((IHandlerWrapper)q).G());
				} else
				if (q is ISelectionWriter)
				{
					SCLIST.Add((ISelectionWriter)q);
				}
				q = q.Clone();
			}
			ob = SCLIST.fs() == 0 ? null : new HandlerChain(SCLIST);
			return ob;
		}

		public IAttributeReader GetFactory()
		{
			IAttributeReader c;
			if (this.ServiceRegistry == null)
			{
				c = null;
			}
			else
			{
				c = this.ServiceRegistry.D;
			}
			return c;
		}

		public IArrayProvider GetNameMapper()
		{
			IArrayProvider c;
			if (this.ServiceRegistry == null)
			{
				c = null;
			}
			else
			{
				c = this.ServiceRegistry.bjr;
			}
			return c;
		}

		public IRowReader GetSchemaCache()
		{
			IRowReader c;
			if (this.ServiceRegistry == null)
			{
				c = null;
			}
			else
			{
				c = this.ServiceRegistry.J;
			}
			return c;
		}

		/// <summary>
		/// With SharedLocation on, the local path is used as it is. Otherwise a non-null MO() value
		/// that matches neither "Teradata" nor the CustomizedDefaultSchemaName property also gives
		/// the plain local path. Only a null or matching value is combined with the path through
		/// StringUtil2.i.
		/// </summary>
		internal String GetDefaultSchema()
		{
			String q;
			if (GetBoolOption(ConfigOption.SharedLocation))
			{
				q = GetLocalPath();
			}
			else
			{
				String s = MO();
				if (s != null && !StringUtil2.gM(s, "Teradata") && !StringUtil2.gM(s, Mx("CustomizedDefaultSchemaName")))
				{
					q = GetLocalPath();
				}
				else
				{
					q = StringUtil2.i(GetLocalPath(), s, false);
				}
			}
			return q;
		}

		/// <summary>
		/// Profiles off always gives "". A non-empty "schema" property wins. Otherwise the
		/// "profile" value is used, and when StringUtil2.Q matches it against ".apip" it is
		/// transformed by k and gm. If that throws, the raw profile value is used instead.
		/// </summary>
		internal String GetProfileName()
		{
			if (!GetBoolOption(ConfigOption.UseProfiles))
			{
				return "";
			}
			String q = Mx("schema");
			if (q == null || q.Length <= 0)
			{
				String c = Mx("profile");
				if (StringUtil2.Q(c, ".apip", true))
				{
					try
					{
						q = StringUtil2.gm(StringUtil2.k(c), ".apip", "");
					}
					catch (Exception)
					{
						q = c;
					}
				}
				else
				{
					q = c;
				}
			}
			return q;
		}

		/// <summary>
		/// A null setting is returned as "", so callers never see null.
		/// </summary>
		internal String GetSettingText()
		{
			this.ConnectionInfo.Q(this);
			String M1;
			if (this.ConnectionInfo.M != null)
			{
				M1 = this.ConnectionInfo.M;
			}
			else
			{
				M1 = "";
			}
			return M1;
		}

		public String GetAlternateText()
		{
			this.ConnectionInfo.Q(this);
			String k;
			if (this.ConnectionInfo.bjl != null)
			{
				k = this.ConnectionInfo.bjl;
			}
			else
			{
				k = "";
			}
			return k;
		}

		internal bool UsesUpperCaseIdentifiers()
		{
			bool UpperCaseIdentifiers = this.JZ("UpperCaseIdentifiers", false);
			return UpperCaseIdentifiers;
		}

		/// <summary>
		/// The three sections are applied in a fixed order: other, applicationsettings,
		/// profilesettings. A section value that is not a String makes its cast throw.
		/// </summary>
		internal void ApplyConfigSections()
		{
			if (this.ConnectionProperties.ContainsKey("other"))
			{
				this.ApplySection((String)this.ConnectionProperties.t("other"));
			}
			if (this.ConnectionProperties.ContainsKey("applicationsettings"))
			{
				this.ApplySection((String)this.ConnectionProperties.t("applicationsettings"));
			}
			if (this.ConnectionProperties.ContainsKey("profilesettings"))
			{
				this.ApplySection((String)this.ConnectionProperties.t("profilesettings"));
			}
		}

		/// <summary>
		/// Each key from the parsed section goes through SetConnectionProperty, so the same key
		/// cleanup and catalog, schema and credential handling apply as for direct sets.
		/// </summary>
		internal void ApplySection(String c)
		{
			ParameterSet q = ConfigReader.t(c);
			IBoxedSource it = q.w();
			while (it.HasValue())
			{
				String h = (String)it.GetBoxed();
				this.SetConnectionProperty(h, (String)q.V(h));
			}
		}

		internal String GetOriginalName()
		{
			return this.databaseVersion;
		}

		public void LogEnvironmentVariable(String c)
		{
			// Only values that StringUtil2.Ak does not flag are logged, at level 1.
			String row = ConfigReader.j(c, null, null);
			if (!StringUtil2.Ak(row))
			{
				YM(1, LogCategory.D, Formatter.D("Environment Variable: {0}={1}", c, (Object)row), new Object[0]);
			}
		}

		public String BuildRawString()
		{
			DataConnection.ConnectionStringBuilder q = new DataConnection.ConnectionStringBuilder(this);
			int c = 8193;
			q.m(c);
			return q.k();
		}

		public String GetMaskedConnectionString()
		{
			return this.MaskConnectionString(null);
		}

		/// <summary>
		/// When HideConnectionStringInLog is on, a fixed placeholder is returned and nothing is
		/// built. Otherwise the base flags 8449 are passed to the builder. With
		/// MaskSensitiveConnectionProperties on, which is the default, bits 32, 16, 1024 and 4096
		/// are added, giving 13617. A null argument builds from this connection's own properties; a
		/// non-null one builds from that string.
		/// </summary>
		public String MaskConnectionString(String c)
		{
			if (this.JZ("HideConnectionStringInLog", false))
			{
				return "***connection string masked***";
			}
			bool q = this.JZ("MaskSensitiveConnectionProperties", true);
			int aa = 8449;
			if (q)
			{
				aa |= 32;
				aa |= 16;
				aa |= 1024;
				aa |= 4096;
			}
			DataConnection.ConnectionStringBuilder d;
			if (c == null)
			{
				d = new DataConnection.ConnectionStringBuilder(this);
			}
			else
			{
				d = new DataConnection.ConnectionStringBuilder(this, c);
			}
			d.m(aa);
			return d.k();
		}

		public String BuildOAuthString()
		{
			DataConnection.ConnectionStringBuilder q = new DataConnection.ConnectionStringBuilder(this);
			int c = 2817;
			q.m(c);
			// Only when initiateoauth matches "OFF" is each key from DriverConfig.GetIgnoredKeys
			// handed to the builder's p before the string is produced.
			if (StringUtil2.gM("OFF", Mx("initiateoauth")))
			{
				String[] aa = DriverConfig.GetIgnoredKeys();
				for (int ab = 0; ab < aa.Length; ab++)
				{
					q.p(aa[ab]);
				}
			}
			return q.k();
		}

		public String GetSessionId()
		{
			return this.transport.F();
		}

		/// <summary>
		/// Tables and then views for the same filter are merged into one result. System tables are
		/// included unless IncludeSystemTables says otherwise. Any failure is rethrown as a
		/// ProviderException with category "ConnectionException".
		/// </summary>
		public MetadataTables ReadMetadataTables(String catalog, String schema, String table, bool addDefaultSchema)
		{
			ConnectionOptions q = new ConnectionOptions();
			q.I = this.GetBoolOptionOrDefault(ConfigOption.IncludeSystemTables, true);
			q.O = addDefaultSchema;
			q.t = false;
			q.a = true;
			try
			{
				MetadataTables ret = new MetadataTables();
				ret.S(this.GetTables(catalog, schema, table, q));
				ret.S(this.GetViews(catalog, schema, table, q));
				return ret;
			}
			catch (Exception e)
			{
				throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
			}
		}

		/// <summary>
		/// When the registry has an IHandleHolder, its answer is returned even if it is null.
		/// ProviderSettings.Properties is consulted only when there is no registry or no holder.
		/// </summary>
		public Object GetOption(ConfigOption c)
		{
			if (this.ServiceRegistry != null)
			{
				IHandleHolder q = this.ServiceRegistry.m;
				if (q != null)
				{
					return q.Get(c);
				}
			}
			return ProviderSettings.Properties.t(c);
		}

		public String GetStringOption(ConfigOption c)
		{
			return this.GetStringOptionOrDefault(c, "");
		}

		/// <summary>
		/// A String is returned as is. A String[] is passed to StringUtil2.gl with a comma
		/// separator. Any other type, or null, yields the default, so a Boolean-valued option
		/// returns q.
		/// </summary>
		public String GetStringOptionOrDefault(ConfigOption c, String q)
		{
			Object aa = this.GetOption(c);
			String ret;
			if (aa is String)
			{
				ret = (String) aa;
			}
			else if (aa is String[])
			{
				ret = StringUtil2.gl(",", (String[]) aa, true);
			}
			else
			{
				ret = q;
			}
			return ret;
		}

		public String[] GetStringArrayOption(ConfigOption c)
		{
			return this.GetStringArrayOptionOrDefault(c, new String[0]);
		}

		/// <summary>
		/// Only a String[] counts. A single String value also falls back to the default.
		/// </summary>
		public String[] GetStringArrayOptionOrDefault(ConfigOption c, String[] q)
		{
			Object aa = this.GetOption(c);
			String[] ret;
			if (aa is String[])
			{
				ret = (String[]) aa;
			}
			else
			{
				ret = q;
			}
			return ret;
		}

		public bool GetBoolOption(ConfigOption c)
		{
			return this.GetBoolOptionOrDefault(c, false);
		}

		/// <summary>
		/// Only a boxed bool is accepted. A string such as "true" returns the default.
		/// </summary>
		public bool GetBoolOptionOrDefault(ConfigOption c, bool q)
		{
			Object aa = this.GetOption(c);
			bool ret;
			if (aa is bool)
			{
				ret = (bool) aa;
			}
			else
			{
				ret = q;
			}
			return ret;
		}

		/// <summary>
		/// Only a boxed Int32 is accepted. Other numeric types such as long return the default.
		/// </summary>
		public int GetIntOptionOrDefault(ConfigOption c, int q)
		{
			Object aa = this.GetOption(c);
			int ret;
			if (aa is Int32)
			{
				ret = (int) aa;
			}
			else
			{
				ret = q;
			}
			return ret;
		}

		public Object GetRawOption(ConfigOption c)
		{
			return this.GetOption(c);
		}

		public Object GetOptionOrDefault(ConfigOption c, Object q)
		{
			Object aa = this.GetOption(c);
			Object ret;
			if (aa == null)
			{
				ret = q;
			}
			else
			{
				ret = aa;
			}
			return ret;
		}

		/// <summary>
		/// The keyword map is built once under a lock on Sentinel, with a second null check inside
		/// the lock. Later calls read it without locking. If DriverConfig.GetKeywords yields no
		/// entries, the map is empty and every lookup is false.
		/// </summary>
		public Boolean IsBulkSupported(String c)
		{
			if (supportedOptions == null)
			{
				lock (Sentinel)
				{
					if (supportedOptions == null)
					{
						ConnectionProperties2<String, bool> q = new ConnectionProperties2<String, bool>();
						String[] aa = StringUtil2.b(DriverConfig.GetKeywords(), true, ",", true);
						if (aa != null)
						{
							String[] ab = aa;
							foreach (String ac in ab)
							{
								q.w(ac, true);
							}
						}
						supportedOptions = q;
					}
				}
			}
			return supportedOptions.ContainsKey(c);
		}

		public Boolean IsReservedWord(String c)
		{
			Boolean ret = StringUtil2.gF(DriverConfig.GetOperators(), c);
			return ret;
		}

		public DataConnection GetSelf()
		{
			return this;
		}

		/// <summary>
		/// Each request type is checked against its own feature bit before any handler is built. A
		/// context that is none of the four types skips these checks. In BatchMode "General" the
		/// non-bulk handler is always used. Otherwise the bulk handler is chosen only when the bulk
		/// name list holds the entry for this request's type. For example, an update request with
		/// only "BULK_INSERT" in the list gets a RowRequestHandler.
		/// </summary>
		public IBatchRunner CreateBatchCommand(CommandContext c)
		{
			if (c is BatchInsertRequest)
			{
				if (!this.HasFeature(ProviderFeatures.u))
				{
					throw Resources2.X("Batch", "The provider does not allow the \"{0}\" operation.", "INSERT");
				}
			}
			else if (c is BatchUpdateRequest)
			{
				if (!this.HasFeature(ProviderFeatures.y))
				{
					throw Resources2.X("Batch", "The provider does not allow the \"{0}\" operation.", "UPDATE");
				}
			}
			else if (c is BatchDeleteRequest)
			{
				if (!this.HasFeature(ProviderFeatures.O))
				{
					throw Resources2.X("Batch", "The provider does not allow the \"{0}\" operation.", "DELETE");
				}
			}
			else if (c is BatchUpsertRequest)
			{
				if (!this.HasFeature(ProviderFeatures.C))
				{
					throw Resources2.X("Batch", "The provider does not allow the \"{0}\" operation.", "UPSERT");
				}
			}
			IBatchRunner q;
			if (StringUtil2.gM("General", this.GetStringOption(ConfigOption.BatchMode)))
			{
				q = new NoBulkRequestHandler(this);
			}
			else
			{
				String[] row = this.GetBulkOperationNames(c);
				bool modeImpliesBulkMode = false;
				if (row != null && row.Length > 0)
				{
					if (c is BatchInsertRequest && StringUtil2.gF(row, "BULK_INSERT"))
					{
						modeImpliesBulkMode = true;
					}
					else if (c is BatchUpdateRequest && StringUtil2.gF(row, "BULK_UPDATE"))
					{
						modeImpliesBulkMode = true;
					}
					else if (c is BatchDeleteRequest && StringUtil2.gF(row, "BULK_DELETE"))
					{
						modeImpliesBulkMode = true;
					}
					else if (c is BatchUpsertRequest && StringUtil2.gF(row, "BULK_UPSERT"))
					{
						modeImpliesBulkMode = true;
					}
				}
				if (modeImpliesBulkMode)
				{
					q = new BulkRequestHandler(this);
				}
				else
				{
					q = new RowRequestHandler(this);
				}
			}
			// Handlers that accept ranges get slots 1 and 2 filled from BatchOptionResolver.
			if (q is IRangeSetter)
			{
				((IRangeSetter) q).qc(1, BatchOptionResolver.r(this, 1));
				((IRangeSetter) q).qc(2, BatchOptionResolver.r(this, 2));
			}
			return q;
		}

		/// <summary>
		/// With a schema cache, names come from it only when the context and its filter are
		/// present; otherwise null is returned. A blank catalog or schema from the filter is
		/// replaced by the property named in CatalogPropertyName or SchemaPropertyName. Without a
		/// cache, the list is built from driver keywords such as "bulkinsert" through
		/// IsBulkSupported.
		/// </summary>
		public String[] GetBulkOperationNames(CommandContext c)
		{
			String[] q = null;
			IRowReader s = this.GetSchemaCache();
			if (s != null)
			{
				if (c != null && c.WI() != null)
				{
					FilterBuilder osc = c.WI();
					String N1 = osc.N();
					if (StringUtil2.Ak(N1))
					{
						String aa = GetStringOptionOrDefault(ConfigOption.CatalogPropertyName, null);
						if (!StringUtil2.Ak(aa))
						{
							N1 = Mx(aa);
						}
					}
					String Q1 = osc.Q();
					if (StringUtil2.Ak(Q1))
					{
						String ab = GetStringOptionOrDefault(ConfigOption.SchemaPropertyName, null);
						if (!StringUtil2.Ak(ab))
						{
							Q1 = Mx(ab);
						}
					}
					q = s.GetRows(N1, Q1, osc.m());
				}
			}
			else
			{
				ElementList<String> list = new ElementList<String>();
				if (this.IsBulkSupported("bulkinsert"))
				{
					list.Add("BULK_INSERT");
				}
				if (this.IsBulkSupported("bulkupdate"))
				{
					list.Add("BULK_UPDATE");
				}
				if (this.IsBulkSupported("bulkdelete"))
				{
					list.Add("BULK_DELETE");
				}
				if (this.IsBulkSupported("bulkupsert"))
				{
					list.Add("BULK_UPSERT");
				}
				q = list.G();
			}
			String[] ret = q;
			return ret;
		}

		public uint GetFeatureFlags()
		{
			return this.featureFlags;
		}

		/// <summary>
		/// Every bit of c must be set. With flags 0b0110, mask 0b0100 passes and 0b0101 fails. A
		/// mask of 0 always passes, and after ReleaseResources sets the flags to uint.MaxValue
		/// every mask passes.
		/// </summary>
		public Boolean HasFeature(uint c)
		{
			bool q = (this.featureFlags & c) == c;
			return q;
		}

		/// <summary>
		/// A null list checks nothing. Each comma-separated entry is mapped to a feature mask by
		/// ConfigReader.w, and the first entry the provider lacks throws. q is used only in the
		/// message.
		/// </summary>
		public void ValidateCheckConstraints(String c, String q)
		{
			if (c != null)
			{
				String[] aa = StringUtil2.oo(c, ",");
				String[] ab = aa;
				foreach (String ac in ab)
				{
					uint c1 = ConfigReader.w(ac, ProviderFeatures.J);
					if (!this.HasFeature(c1))
					{
						throw Resources2.X("CheckConstraint", "The provider does not allow the \"{0}\" operation.", q);
					}
				}
			}
		}

		/// <summary>
		/// Parsed once from the "PseudoColumns" property into the context field. ReleaseResources
		/// sets that field to null, so it is parsed again afterwards.
		/// </summary>
		public PseudoColumnSet GetPseudoColumns()
		{
			PseudoColumnSet q;
			if (this.context == null)
			{
				String c = Mx("PseudoColumns");
				this.context = PseudoColumnSet.V(c);
			}
			q = this.context;
			return q;
		}

		public void SetMessageSink(IIndexWriter c)
		{
			this.messageSink = c;
		}

		/// <summary>
		/// When no sink has been set, the entry is dropped without error.
		/// </summary>
		public void WriteIndexEntry(String c, int q, String aa, Boolean ab)
		{
			if (this.messageSink != null)
			{
				this.messageSink.WriteIndexEntry(c, q, aa, ab);
			}
		}

		/// <summary>
		/// Fills the defaults once, from properties or the fallbacks "EvdeFen" and "UserViews". A
		/// null catalog matches any catalog; the schema must always match.
		/// </summary>
		internal bool MatchesDefaultNames(String c, String q)
		{
			// Each default is cached only once it holds a value that StringUtil2.Ak does not flag.
			// ReleaseResources clears both, so they are read again from the properties after a
			// release.
			if (StringUtil2.Ak(this.defaultCatalog2))
			{
				this.defaultCatalog2 = Mx("CustomizedDefaultCatalogName");
				if (StringUtil2.Ak(this.defaultCatalog2))
				{
					this.defaultCatalog2 = "EvdeFen";
				}
			}
			if (StringUtil2.Ak(this.defaultCatalog))
			{
				this.defaultCatalog = Mx("UserViewsSchemaName");
				if (StringUtil2.Ak(this.defaultCatalog))
				{
					this.defaultCatalog = "UserViews";
				}
			}
			bool ret = (c == null || StringUtil2.gM(c, defaultCatalog2)) && StringUtil2.gM(q, this.defaultCatalog);
			return ret;
		}

		internal String GetReservedWords()
		{
			String ReservedWords = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			String q;
			// Only in passthrough mode may the ReservedWords setting in
			// ProviderSettings.Properties replace the built-in list; otherwise the list is used
			// unchanged.
			if (this.IsQueryPassthrough())
			{
				q = ProviderSettings.Properties.Q(ConfigOption.ReservedWords, ReservedWords);
			}
			else
			{
				q = ReservedWords;
			}
			return q;
		}

		internal ColumnMetadataSet GetExtensionColumns()
		{
			// Loaded at most once, from sys_extensionColumns.rsd, and only while ShowAPICallColumn
			// is on. A missing resource, or one that yields no entries, leaves ColumnSet unset.
			// With the flag off, the current ColumnSet field is returned unchanged.
			if (JZ("ShowAPICallColumn", false))
			{
				if (this.ColumnSet == null)
				{
					MetadataSource oz = this.GetResourceStore();
					RequestHandle slice = oz.y("sys_extensionColumns.rsd");
					if (slice != null)
					{
						ElementList<IStringList> al = oz.C(slice);
						if (al.fs() > 0)
						{
							this.ColumnSet = ExtensionColumnFactory.r(al, this);
						}
					}
				}
			}
			return this.ColumnSet;
		}

		/// <summary>
		/// Lists columns for the given names with the two flags passed through. Any failure is
		/// rethrown as a ProviderException with category "ConnectionException".
		/// </summary>
		internal ColumnMetadataSet CreateExecutor(String c, String q, String aa, bool ab, bool ac)
		{
			QueryOptions h = new QueryOptions();
			h.w = false;
			h.T = ab;
			h.m = ac;
			try
			{
				return new ColumnMetadataSet(this.GetTableColumns(c, q, aa, h));
			}
			catch (Exception e)
			{
				throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
			}
		}

		internal RowReader CreateRowReader(String c, String q, String aa, bool ab)
		{
			ReaderOptions h = new ReaderOptions();
			h.y = false;
			h.n = ab;
			// ProcedureMetadata defaults to true here. Failures below are rethrown as a
			// ProviderException with category "ConnectionException".
			h.e = ProviderSettings.Properties.w(ConfigOption.ProcedureMetadata, true);
			try
			{
				return new RowReader(this.GetProcedures(c, q, aa, h));
			}
			catch (Exception e)
			{
				throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
			}
		}

		protected internal string GetCacheCatalog()
		{
			String c = Mx("cachecatalog");
			// A value that StringUtil2.Ak flags is reported as null, so callers can test for null.
			String q = StringUtil2.Ak(c) ? null : c;
			return q;
		}

		protected internal string GetCacheSchema()
		{
			String c = Mx("cacheschema");
			String q = StringUtil2.Ak(c) ? null : c;
			return q;
		}

		/// <summary>
		/// Releases helpers first, then resets cached state so the next open or getter call
		/// rebuilds it. The properties map is replaced with a new empty one. featureFlags becomes
		/// uint.MaxValue, so HasFeature passes every mask until it is set again. Credentials,
		/// dialect, sessionManager, identifierFormat, LogWriter and ColumnSet are not reset here.
		/// propertyManager is cleared but kept.
		/// </summary>
		internal void ReleaseResources()
		{
			// The session settings hook runs with argument 3 only when the command builder's y()
			// is true and DriverConfig supplies one.
			if (CreateCommandBuilder().y())
			{
				ResourceCleaner rf = DriverConfig.GetSessionSettings();
				if (rf != null)
				{
					rf.N(this, 3);
				}
			}
			ResultFetcher eg = MP();
			eg.fs();
			transport.H();
			if (propertyManager != null)
			{
				propertyManager.Clear();
			}
			if (pool != null)
			{
				pool.o();
			}
			if (ProfileSettings != null)
			{
				ProfileSettings.Clear();
			}
			if (contextFactory != null)
			{
				contextFactory.w();
			}
			if (resourceHolder is IWriterCloser)
			{
				((IWriterCloser)resourceHolder).CloseWriter();
			}
			IteratorStore.o(this);
			this.ConnectionProperties = new ConnectionProperties2<string, object>();
			this.connectionString = null;
			this.context = null;
			this.isOpen = false;
			this.ActiveSession = null;
			this.contextFactory = null;
			this.bulkCommand = this.command = this.emptyCommand = null;
			this.pool = null;
			this.featureFlags = uint.MaxValue;
			this.Context = null;
			this.dataSourceName = null;
			this.cachedPath = null;
			this.userViewsPath = null;
			this.cachedNames = null;
			this.PropertyBag = null;
			this.defaultCatalog2 = null;
			this.defaultCatalog = null;
			this.resourceHolder = null;
		}

		public virtual IRowFactory CreateQueryBuilder()
		{
			IRowFactory q = new MetaCommandFactory();
			return q;
		}

		/// <summary>
		/// Locations whose scheme matches "http" are left alone. When the location equals the
		/// configured default and StringUtil2.j rejects it, StringUtil2.e is tried on the default.
		/// If that throws, the location becomes "". The result is stored back as "Location". With
		/// profiles on and a default schema that differs from the location, the schema path is used
		/// instead for the last StringUtil2.e step, which runs only for the default location.
		/// </summary>
		internal void EnsureLocation()
		{
			String loc = GetLocalPath();
			String scheme = StringUtil2.nr(loc);
			if (!StringUtil2.gM("http", scheme))
			{
				bool isDefaultLocation = false;
				String defaultLocation = DriverConfig.GetSettingValue("DefaultLocation");
				defaultLocation = StringUtil2.nd(defaultLocation);
				if (!StringUtil2.Ak(loc) && loc.Equals(defaultLocation))
				{
					isDefaultLocation = true;
				}
				if (isDefaultLocation && !StringUtil2.j(loc))
				{
					try
					{
						StringUtil2.e(defaultLocation);
					}
					catch (Exception)
					{
						loc = "";
					}
				}
				this.SetConnectionProperty("Location", loc);
				String s = GetDefaultSchema();
				bool bt = GetBoolOption(ConfigOption.UseProfiles) && !StringUtil2.ge(s, loc);
				if (!StringUtil2.Ak(loc))
				{
					String ML = StringUtil2.ML(bt ? s : loc);
					if (!StringUtil2.j(ML) && isDefaultLocation)
					{
						StringUtil2.e(ML);
					}
				}
			}
		}

		/// <summary>
		/// Passthrough is refused when a user views file name is known and StringUtil2.j accepts
		/// it.
		/// </summary>
		internal void ValidatePassthroughSetting()
		{
			String file = GetUserViewsFile();
			if (file != null && StringUtil2.j(file) && IsQueryPassthrough())
			{
				throw Resources2.X("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", file);
			}
		}

		/// <summary>
		/// With c true, only the services are created and the connection is not marked open.
		/// Otherwise the config sections are applied before any option is read, and EnsureLocation
		/// stores the adjusted Location before ValidatePassthroughSetting looks for the user views
		/// file. The transport connects and default catalog and schema are loaded only when
		/// TransportConnectOnOpen is on, which is the default. isOpen is set last, so any throw
		/// along the way leaves it false.
		/// </summary>
		private void InitializeConnection(bool c)
		{
			this.CreateServices();
			if (c)
			{
				return;
			}
			this.ApplyConfigSections();
			if (this.JZ("EnableFIPSMode", false))
			{
				DriverConfig.EnableFips();
			}
			this.DatabaseFlags.e(this.GetClientCulture());
			this.DatabaseFlags.X(this.GetCulture());
			this.EnsureLocation();
			this.ValidatePassthroughSetting();
			this.LoadRuntimeSettings();
			this.LoadInfoProperties();
			this.LoadCertificates();
			this.contextFactory = new ConnectionLifecycle(this);
			this.transport.S();
			this.customFunctionSwitch.k();

			this.DataProvider = CreateAuthenticator();
			this.ApplyProviderPermissions();
			this.ConfigureValueModes();
			this.InitializeLogging();
			this.RegisterFileUtility();
			this.InitializeTokenStore();
			this.EnsureConnection();
			this.LogConnectionProperties();
			if (this.JZ("TransportConnectOnOpen", true))
			{
				this.Connect();
				this.LoadDefaultCatalogAndSchema();
			}
			this.ConfigureCustomFunctions();
			this.LoadProfile();
			this.isOpen = true;
		}

		public void SetEventBus(ParameterSet c)
		{
			this.PropertyBag = c;
		}

		/// <summary>
		/// The key goes through StringUtil2.Mo and then invalidCharPattern.Replace. A null value
		/// stores nothing, but ConnectionInfo.k() still runs. A key matching CatalogPropertyName or
		/// SchemaPropertyName is also stored as "catalog" or "schema".
		/// </summary>
		public void SetConnectionProperty(String c, Object q)
		{
			String n = StringUtil2.Mo(c);
			n = this.invalidCharPattern.Replace(n, String.Empty);
			if (q != null)
			{
				String P1 = GetStringOption(ConfigOption.CatalogPropertyName);
				String p = GetStringOption(ConfigOption.SchemaPropertyName);
				if (!StringUtil2.Ak(P1) && StringUtil2.gM(n, P1))
				{
					this.ConnectionProperties.w("catalog", q);
				}
				else if (!StringUtil2.Ak(p) && StringUtil2.gM(n, p))
				{
					this.ConnectionProperties.w("schema", q);
				}
				// Credential keys are compared on the raw key, not the cleaned one, and
				// case-sensitively. An empty value is ignored. "uid" with "bob" stores both "user"
				// and "uid" as "bob". ("pwd", "") stores nothing.
				if ("uid".Equals(c) || "user".Equals(c))
				{
					if (!"".Equals(q))
					{
						this.ConnectionProperties.w("user", q);
						this.ConnectionProperties.w(c, q);
					}
				}
				else if ("pwd".Equals(c) || "password".Equals(c))
				{
					if (!"".Equals(q))
					{
						this.ConnectionProperties.w("password", q);
						this.ConnectionProperties.w(c, q);
					}
				}
				else
				{
					this.ConnectionProperties.w(n, q);
				}
			}
			// Keys whose cleaned form starts with "_" skip the ConnectionInfo.k() call that every
			// other set triggers, null values included.
			if (!n.StartsWith("_"))
			{
				ConnectionInfo.k();
			}
		}
	}
}
