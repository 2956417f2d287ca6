/*
 * Configures a connection during startup from its settings. It stores and normalizes connection
 * properties and sorts property names into groups such as hidden, logging, license or auth. It
 * also sets up logging, culture, certificates, token stores and permission flags, and creates
 * pluggable services from configured types. SetConnectionProperty is the main write path for
 * properties and resets OptionFlags for any key not starting with an underscore, so option values
 * read later reflect the change. PathSegments, EventLog and certificateStore are built on first
 * use and reused afterwards. Plugin creation and handle creation in EnsureConnection log their
 * failures, while OpenConnection, LoadRuntimeSettings, GetStatFilePath and
 * ApplyProviderPermissions throw connection errors.
 */
using System;
using System.Globalization;
using System.IO;

namespace QueryRewriting
{
	internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter
	{
		/// <summary>
		/// Fills numbered slots of the license info from settings and returns early when the
		/// metadata reader's W check holds or no license info exists. Slot 5 gets the default
		/// schema only when the LicenseIncludesSchema option is on and the connector row whose
		/// first column matches the schema property name has a value in column 4. Slot 4 gets the
		/// setting string, slot 2 gets PROFILE= plus the profile suffix when a profile is loaded,
		/// and slot 6 gets at most the first 10 characters of the embedded client id.
		/// </summary>
		private void ApplyClientOptions()
		{
			if(this.CreateMetadataReader().W())
			{
				return;
			}
			LicenseInfo license = QueryRewriting.DriverMetadata.GetLicenseInfo();
			if(license == null)
			{
				return;
			}
			if(this.GetBoolOption(OptionKey.LicenseIncludesSchema))
			{
				// When no schema property name is configured, the name Schema is used for the
				// connector lookup.
				string schemaProperty = this.GetStringOption(OptionKey.SchemaPropertyName); if (StringUtil2.CZ(schemaProperty)) {schemaProperty = "Schema";}

				RowReader connector = QueryRewriting.DriverMetadata.FindConnector("ado");
				bool hasSchema = false;
				// Scans connector rows only until the first matching name; a null connector leaves
				// hasSchema false, so slot 5 is not set.
				while(connector != null && connector.MoveNext())
				{
					if(StringUtil2.uQ(schemaProperty, connector.GetValue(0)))
					{
						hasSchema = !(StringUtil2.CZ(connector.GetValue(4)));
						break;
					}
				}
				if(hasSchema){license.U(5, this.GetDefaultSchema());}
			}
			if(!StringUtil2.CZ(this.GetSettingString("")))
			{
				license.U(4, this.GetSettingString(""));
			}

			if(this.EventLog != null)
			{
				license.U(2, "PROFILE=" + this.EventLog.GetSuffix());
			}

			string clientId = this.GetSettingString("_embedded_clientid");
			if (!StringUtil2.CZ(clientId))
			{
				// Math.Min keeps Substring in range for short ids: a 6-character id is used whole,
				// and a 14-character id is cut to its first 10 characters.
				string workspace = clientId.Substring(0, Math.Min(clientId.Length, 10));
				license.U(6, workspace);
			}
		}
		
		/// <summary>
		/// The source stored here is what ApplySettingsToConnection later enumerates and logs.
		/// </summary>
		public void SetSettingsSource(FPS source)
		{
			this.Cursor = source;
		}
		
		/// <summary>
		/// Stores a property under a normalized key: the name goes through Ct and then every match
		/// of WhitespacePattern is removed. A name equal by uQ to the configured catalog or schema
		/// property name is also mirrored under catalog or schema. The user and password aliases
		/// are compared against the raw name with ordinal Equals, not the normalized key, so Uid or
		/// PWD in other casing fall to the generic branch. Empty strings are ignored for those
		/// aliases.
		/// </summary>
		public void SetConnectionProperty(string name, object value)
		{
			string key = StringUtil2.Ct(name);
			key = this.WhitespacePattern.Replace(key, string.Empty);

			if(value != null)
			{
				string catalogProperty = this.GetStringOption(OptionKey.CatalogPropertyName);
				string schemaProperty = this.GetStringOption(OptionKey.SchemaPropertyName);
				if(!StringUtil2.CZ(catalogProperty) && StringUtil2.uQ(key, catalogProperty))
				{
					this.properties.W("catalog", value);
				}
				else if(!StringUtil2.CZ(schemaProperty) && StringUtil2.uQ(key, schemaProperty))
				{
					this.properties.W("schema", value);
				}
				// An alias value is stored twice, under the canonical user or password key and
				// under the name exactly as given.
				if (name.Equals("uid") || name.Equals("user"))
				{
					if (!"".Equals(value))
					{
						this.properties.W("user", value);
						this.properties.W(name, value);
					}
				}
				else if (name.Equals("pwd") || name.Equals("password"))
				{
					if (!"".Equals(value))
					{
						this.properties.W("password", value);
						this.properties.W(name, value);
					}
				}
				else
				{
					this.properties.W(key, value);
				}
			}
			// Keys starting with an underscore leave OptionFlags alone; every other key resets
			// them, including one whose value was null and therefore stored nothing.
			if (!key.StartsWith("_"))
			{
				this.OptionFlags.Reset();
			}
		}
		
		/// <summary>
		/// True when the name matches any sensitive setting key by uQ, or when a loaded profile
		/// accepts the name through IsValidName; without a profile, only the key list decides.
		/// </summary>
		public virtual bool IsProfileProperty(string name)
		{
			string[] keys = QueryRewriting.DriverMetadata.GetSensitiveSettingKeys();

			for(int index = 0;index < keys.Length;index++)
			{
				if(StringUtil2.uQ(name, keys[index]))
				{
					return true;
				}
			}
			return this.EventLog != null && this.EventLog.IsValidName(name);
		}
		
		public virtual bool IsExternalTokenSetting(string name, string value)
		{
			if(StringUtil2.CZ(value))
			{
				return false;
			}
			if(StringUtil2.uQ("OAuthSettingsLocation", name) || StringUtil2.uQ("CredentialsLocation", name))
			{
				if(StringUtil2.UU(value, "externalToken://", true))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Linear scan of the secure setting keys from the driver metadata; the first uQ match
		/// returns true.
		/// </summary>
		public virtual bool IsAuthProperty(string name)
		{
			string[] keys = QueryRewriting.DriverMetadata.GetSecureSettingKeys();

			for(int index = 0;index < keys.Length;index++)
			{
				if(StringUtil2.uQ(name, keys[index]))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Same scan as IsAuthProperty, but over the key list returned by AdoConnector.
		/// </summary>
		public virtual bool IsOAuthProperty(string name)
		{
			string[] keys = QueryRewriting.DriverMetadata.AdoConnector();

			for(int index = 0;index < keys.Length;index++)
			{
				if(StringUtil2.uQ(name, keys[index]))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Hidden names are HideProperties itself plus the names in the HideProperties setting
		/// split on commas by ky. The split list is cached in PathSegments on the first call and
		/// reused while PathSegments is set. An empty setting caches an empty array, so the setting
		/// is not read again.
		/// </summary>
		public virtual bool IsHiddenProperty(string name)
		{
			if(StringUtil2.uQ("HideProperties", name))
			{
				return true;
			}
			if(this.PathSegments == null)
			{
				string hidden = this.GetSettingString("HideProperties");
				if(!StringUtil2.CZ(hidden))
				{
					this.PathSegments = StringUtil2.ky(hidden, ",");
				}
				else
				{
					this.PathSegments = new string[0];
				}
			}
			// A result above -1 from uz counts as hidden.
			return StringUtil2.uz(this.PathSegments, name) > -1;
		}
		
		/// <summary>
		/// Linear scan of the hidden setting keys from the driver metadata; the first uQ match
		/// returns true.
		/// </summary>
		public virtual bool IsInternalProperty(string name)
		{
			string[] keys = QueryRewriting.DriverMetadata.GetHiddenSettingKeys();

			for(int index = 0;index < keys.Length;index++)
			{
				if(StringUtil2.uQ(name, keys[index]))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A fixed set of seven names always counts as logging properties. Further names come from
		/// the LoggingProperties option, and a null array from that option matches nothing.
		/// </summary>
		public virtual bool IsLoggingProperty(string name)
		{
			if(StringUtil2.uQ("Logfile", name) || StringUtil2.uQ("LogPrefix", name) || StringUtil2.uQ("Verbosity", name) || StringUtil2.uQ("schemacacheduration", name) || StringUtil2.uQ("HideProperties", name) || StringUtil2.uQ("CustomizedLog", name) || StringUtil2.uQ("Other", name))
			{
				return true;
			}
			string[] keys = this.GetStringArrayOption(OptionKey.LoggingProperties);

			for(int index = 0;keys != null && index < keys.Length;index++)
			{
				if(StringUtil2.uQ(name, keys[index]))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Only rtk and oemkey, compared by uQ, count as license properties.
		/// </summary>
		public virtual bool IsLicenseProperty(string name)
		{
			if(StringUtil2.uQ("rtk", name) || StringUtil2.uQ("oemkey", name))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the first character is an underscore; null and empty names give false. These
		/// are the keys that SetConnectionProperty stores without resetting OptionFlags.
		/// </summary>
		public bool IsPublicProperty(string name)
		{
			if(name != null && name.Length >= 1 && name[0] == '_')
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns 0 when the name matches, by uQ, one of the include paths of the data type map,
		/// and 1 otherwise, so the result is a match flag rather than a position.
		/// </summary>
		public int FindParameterIndex(string name)
		{
			IPathProvider provider = this.GetDataTypeMap();

			foreach(string path in provider.GetIncludePaths())
			{
				if(StringUtil2.uQ(path, name))
				{
					return 0;
				}
			}
			return 1;
		}

		public Counter GetSession2()
		{
			Counter counter = this.session;
			return counter;
		}

		/// <summary>
		/// Logs each setting from the settings source that IsHiddenProperty rejects at level 2,
		/// then passes it to WarnDeprecatedProperty. Nothing runs unless both a settings source and
		/// ClientIdentity are present. Values of other and ssoproperties go through
		/// GetMaskedConnectionString. A profilesettings value is joined with asterisks by the
		/// loaded profile, and every other value is passed to BV together with all sensitive keys.
		/// </summary>
		private void ApplySettingsToConnection()
		{
			if(this.Cursor == null || this.ClientIdentity == null)
			{
				return;
			}
			Cursor settings = this.Cursor.I();
			while(settings.xi())
			{
				string name = (string)settings.xC();
				if(this.IsHiddenProperty(name))
				{
					continue;
				}
				object raw = this.Cursor.S(name);
				// A null setting value is logged as an empty string.
				string value = raw == null ? "" : StringUtil2.CH(raw);
				if(name != null && (StringHelper.F(name, "other") || StringHelper.F(name, "ssoproperties")))
				{
					value = this.GetMaskedConnectionString(value);
				}
				// Called on each pass so that a profile named by the profile or location setting
				// is loaded before the profilesettings check; it does nothing once EventLog is
				// set.
				this.InitializeProfileSettings();
				if(StringUtil2.uQ(name, "profilesettings") && this.EventLog != null)
				{
					value = this.EventLog.Join(value, "*****");
				}
				else
				{
					value = StringUtil2.BV(name, value, QueryRewriting.DriverMetadata.GetAllSensitiveKeys());
				}
				this.LogMessage(2, LogCategory.InfoConnect, "Connection Property: {0} = {1}", name, value);
				this.WarnDeprecatedProperty(name, value);
			}
		}
		
		/// <summary>
		/// When no catalog setting exists and NoDefaultCatalog is off, the value of the first
		/// visible view becomes the catalog. The schema is filled the same way from the first entry
		/// returned for the default catalog. The catalog step must run first because the schema
		/// lookup depends on GetDefaultCatalog. Both writes go through SetConnectionProperty, so
		/// OptionFlags are reset.
		/// </summary>
		private void LoadDefaultCatalogAndSchema()
		{
			if(this.GetSettingString("catalog") == null)
			{
				if(!this.GetBoolOptionOr(OptionKey.NoDefaultCatalog, false))
				{
					CatalogInfo[] catalogs = this.GetVisibleViews();
					if(catalogs != null && catalogs.Length > 0)
					{
						this.SetConnectionProperty("catalog", catalogs[0].E());
					}
				}
			}
			if(this.GetSettingString("schema") == null)
			{
				if(!this.GetBoolOptionOr(OptionKey.NoDefaultSchema, false))
				{
					SessionInfo[] schemas = this.GetTables(this.GetDefaultCatalog());
					if(schemas != null && schemas.Length > 0)
					{
						this.SetConnectionProperty("schema", schemas[0].GetValue());
					}
				}
			}
			// Both backups take the explicit-only results, so they hold configured or just-filled
			// values and never the fallback names.
			this.BackupSchema = this.GetDefaultCatalog(true);
			this.BackupCatalog = this.GetDefaultSchema(true);
		}
		
		private void InitializeLogging()
		{
			int verbosity = this.ResolveVerbosity(true);
			try
			{
				// Any identity other than the shared NullLogger instance is dropped before a new
				// logger is built.
				if(this.ClientIdentity != NullLogger.Instance())
				{
					this.ClientIdentity = null;
				}
				string logFile = this.GetDatabaseName();
				string modules = this.GetCatalogName();
				string prefix = this.GetSettingString("LogPrefix");
				object customLog = this.LookupSetting("CustomizedLog");
				if(StringUtil2.CZ(logFile) && this.CurrentTrace != null)
				{
					logFile = "SINKEVENT://" + this.GetCustomSchemaName();
				}
				// A string CustomizedLog is discarded; only a non-string object is wrapped in a
				// LogWriter and later added as a listener.
				if(customLog != null && !(customLog is string))
				{
					if(!StringUtil2.UU(logFile, "CUSTOM://", true))
					{
						logFile = "CUSTOM://";
					}
					customLog = new LogWriter(customLog);
				}
				else
				{
					customLog = null;
				}
				if(!StringUtil2.CZ(logFile))
				{
					// With a trace attached, the chosen target and a verbosity are written back as
					// properties. The verbosity is the Verbosity setting read through uB with 3 as
					// its second argument.
					if(this.CurrentTrace != null)
					{
						this.SetConnectionProperty("logfile", logFile);
						int level = StringUtil2.uB(this.GetSettingString("Verbosity"), 3);
						this.SetConnectionProperty("verbosity", StringUtil2.CS(level));
					}

					// Without a profile name, the logger is tagged NO_ID.
					QueryCommand logger = new QueryCommand(LogWriterHandle.Create(prefix, logFile, verbosity, this.GetMaxLogFileSize(), this.GetMaxLogFileCount()) , (this.GetProfileName() == null) ? "NO_ID" : this.GetProfileName());
					logger.SetSourceName("SAPERP");
					logger.AddFilter(this.CurrentTrace);
					logger.AddListener((LogWriter)customLog);
					logger.ParseFilter(modules);
					logger.WriteMessage(StringUtil2.CZ(prefix) ? null : prefix);

					this.ClientIdentity = logger;
				}

				if(logFile != null && !logFile.Equals(this.GetSettingString("Logfile")))
				{
					this.SetConnectionProperty("Logfile", logFile);
				}
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Registers a FileProtection under fileutil, built from OAuthEncryptKey and
		/// EncryptTempFiles, which is read with false as its default.
		/// </summary>
		private void ConfigureFileUtilities()
		{
			bool encrypt = this.GetSettingBool("EncryptTempFiles", false);
			string key = this.GetSettingString("OAuthEncryptKey");
			this.GetNotifier().oz("fileutil", new FileProtection(key, encrypt));
		}
		
		/// <summary>
		/// Falls back to the process current directory when no location is set.
		/// </summary>
		private string GetWorkingDirectory()
		{
			string location = this.GetLocation();
			return (StringUtil2.CZ(location)) ? Directory.GetCurrentDirectory() : location;
		}
		
		/// <summary>
		/// An unset ClientCulture is replaced by Invariant before conversion.
		/// </summary>
		private CultureInfo GetClientCulture()
		{
			string culture = this.GetSettingString("ClientCulture");
			if(StringUtil2.CZ(culture))
			{
				culture = "Invariant";
			}
			return ValueConverter2.GetCurrentCulture(culture);
		}
		
		/// <summary>
		/// An unset culture setting falls back to the DefaultCulture option.
		/// </summary>
		private CultureInfo GetCulture()
		{
			string culture = this.GetSettingString("culture");
			if(StringUtil2.CZ(culture))
			{
				culture = this.GetStringOption(OptionKey.DefaultCulture);
			}
			return ValueConverter2.GetInvariantCulture(culture);
		}
		
		private string GetMaxLogFileSize()
		{
			return this.GetSettingString("maxlogfilesize");
		}
		
		private int GetMaxLogFileCount()
		{
			return this.GetSettingInt("maxlogfilecount", -1);
		}

		/// <summary>
		/// Reads the file named by runtimesettings and applies each entry through
		/// SetConnectionProperty. Nothing happens when that property is missing or empty, and a
		/// file failing the q check raises a connection error. The text is trimmed of leading and
		/// trailing whitespace and line breaks become semicolons. ColumnMapRewriter.F then parses
		/// it into entries whose Description and value are applied, so one setting per line reads
		/// like a connection string.
		/// </summary>
		private void LoadRuntimeSettings()
		{
			string path = (string)this.properties.Y("runtimesettings");
			if(path == null || path.Length <= 0)
			{
				return;
			}
			ConfigPath file = new ConfigPath(path);
			if(!StringUtil2.q(file))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConnectionError, "Loading runtime settings failed. The file specified does not exist. File: {0}.", path);
			}
			string text = ProtectedFile.ReadTextDefault(QueryRewriting.ColumnMapRewriter.BJ(this), path, 2);
			int start = 0;
			while(start < text.Length && Char.IsWhiteSpace(text[start]))
			{
				start++;
			}
			// For the text "  a=1 ", start becomes 2 and end steps back from 5 to 4, so the slice
			// from 2 to 5 is a=1.
			int end = text.Length - 1;
			while(end > start && Char.IsWhiteSpace(text[end]))
			{
				end--;
			}
			// \r\n is replaced first so that a Windows line ending becomes one separator rather
			// than two.
			text = StringHelper.Y(text, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
			RowEnumerator<TokenHolder> settings = QueryRewriting.ColumnMapRewriter.F(text).c();
			try
			{
				while(settings.MoveNext())
				{
					TokenHolder setting = settings.Current;
					this.SetConnectionProperty(setting.Description, setting.GetValueOrEmpty());
				}
			}
			finally
			{
				// The enumerator is disposed even when applying a setting throws.
				if(settings != null)
				{
					((IDisposable)settings).Dispose();
				}
			}
		}
		
		/// <summary>
		/// Runs only when ApplyConnectDefaults is on. Copies each connect metadata row's default
		/// into properties under its name, lowered and passed through Ui with the \s+ pattern. A
		/// default is stored only when no property with that key exists yet, so explicit settings
		/// win, and a missing default is stored as an empty string. OptionFlags are reset once at
		/// the end because properties.W is called directly instead of SetConnectionProperty.
		/// </summary>
		private void ApplyRsdDefaults()
		{
			if(!this.GetBoolOptionOr(OptionKey.ApplyConnectDefaults, false))
			{
				return;
			}
			ResultList<ResultRow> rows = this.GetConnectMetadata();
			RowEnumerator<ResultRow> rowEnumerator = rows.c();
			try
			{
				while (rowEnumerator.MoveNext())
				{
					ResultRow row = rowEnumerator.Current;
					string name = row.Br("info:name");
					if(name != null)
					{
						name = StringUtil2.Ui(name.ToLower(), "\\s+", "");
						if (!this.properties.ContainsKey(name))
						{
							string defaultValue = row.Br("info:default");
							this.properties.W(name, defaultValue == null ? "" : defaultValue);
						}
					}
				}
			}
			finally
			{
				if(rowEnumerator != null)
				{
					((IDisposable)rowEnumerator).Dispose();
				}
			}
			this.OptionFlags.Reset();
		}

		/// <summary>
		/// Loads the rows of the sys_connect.rsd script and returns every row except those whose
		/// info:type equals SUMMARY by uQ. A LogException while loading yields an empty list rather
		/// than null, so callers can enumerate the result without a check.
		/// </summary>
		internal ResultList<ResultRow> GetConnectMetadata()
		{
			ResultList<ResultRow> rows;
			try {
				ScriptMetadataProvider provider = new ScriptMetadataProvider(this, null);
				rows = provider.A("sys_connect.rsd", true);
			}
			catch (LogException) {
				rows = null;
			}
			ResultList<ResultRow> result = new ResultList<ResultRow>();
			if( rows!=null ){
				RowEnumerator<ResultRow> rowEnumerator = rows.c();
				try{
					while (rowEnumerator.MoveNext())
					{
						ResultRow row = rowEnumerator.Current;
						string type = row.Br("info:type");
						if (!StringUtil2.uQ("SUMMARY", type))
						{
							result.Add(row);
						}
					}
				}finally{if(rowEnumerator!=null){((IDisposable)rowEnumerator).Dispose();}}
			}
			return result;
		}
		
		/// <summary>
		/// Creates the connection handle when absent, calls Close on it, and logs the difference of
		/// two ArrayCopier.E readings as milliseconds. On failure, the error is logged at level 1
		/// and handed to ClientIdentity. A LogException is then rethrown unchanged, and any other
		/// exception is converted to a connection error with context.
		/// </summary>
		private void OpenConnection()
		{
			long started = ArrayCopier.E();

			try
			{
				if (this.Handle == null)
				{
					this.Handle = this.CreateConnectionHandle();
				}
				this.Handle.Close();
			}
			catch (Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, "Executed connect: Error: {0}", StringUtil2.xq(ex));
				if (this.ClientIdentity != null) this.ClientIdentity.Log(2, LogCategory.InfoGeneral, ex);
				if (ex is LogException)
				{
					throw;
				}
				throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.ConnectionError);
			}
			long finished = ArrayCopier.E();
			this.LogMessage(4, LogCategory.InfoConnect, "Success: ({0} ms)", finished - started);
		}
		
		/// <summary>
		/// Calls Begin on the connection handle and logs the outcome as sys_disconnect. Unlike
		/// OpenConnection, errors are only logged and the method returns without throwing or
		/// logging a success time.
		/// </summary>
		private void CloseConnection()
		{
			long started = ArrayCopier.E();

			try
			{
				IQuerySource handle = this.GetConnectionHandle();
				handle.Begin();
			}
			catch (Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, "Executed sys_disconnect: Error: {0}", StringUtil2.xq(ex));
				if (this.ClientIdentity != null) this.ClientIdentity.Log(2, LogCategory.InfoGeneral, ex);
				return;
			}
			long finished = ArrayCopier.E();
			this.LogMessage(4, LogCategory.InfoConnect, "Executed sys_disconnect: Success: ({0} ms)", finished - started);
		}

		/// <summary>
		/// allowcustomfunctions is read with false as its default.
		/// </summary>
		private void ApplyCustomFunctionSetting()
		{
			this.Dispatcher.SetIncludeRegistered(this.GetSettingBool("allowcustomfunctions", false));
		}
		
		/// <summary>
		/// Creates the handle only when it is missing; a creation failure is logged and leaves
		/// Handle null.
		/// </summary>
		private void EnsureConnection()
		{
			if (this.Handle == null)
			{
				try
				{
					this.Handle = this.CreateConnectionHandle();
				}
				catch (Exception ex)
				{
					this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
				}
			}
		}
		
		/// <summary>
		/// Chooses the resource owner. With bit bound, bit.R receives the TokenStoreContext
		/// setting, or the ResolveExternalCredentials result when that setting passes the CZ check;
		/// otherwise BuildCredentialsSettings is used. usesExternalRefresher is true only when a
		/// refresher factory is bound and OAuthRefreshContext is set, and either mismatch logs a
		/// warning.
		/// </summary>
		private void InitializeTokenStores()
		{
			if(bit != null)
			{
				string context = this.GetSettingValue("TokenStoreContext");
				if(StringUtil2.CZ(context))
				{
					context = this.ResolveExternalCredentials();
				}
				this.ResourceOwner = bit.R(context);
			}
			else
			{
				this.ResourceOwner = this.BuildCredentialsSettings();
			}

			if(refresherFactory != null)
			{
				string refreshContext = this.GetSettingValue("OAuthRefreshContext");
				if(StringUtil2.CZ(refreshContext))
				{
					this.usesExternalRefresher = false;
					this.LogMessage(1, LogCategory.InfoConnect, "Warning: OAuthRefreshContext was not set, ignoring external refresher.");
				}
				else
				{
					this.usesExternalRefresher = true;
				}
			}
			else
			{
				this.usesExternalRefresher = false;
				string refreshContext = this.GetSettingValue("OAuthRefreshContext");
				if(!StringUtil2.CZ(refreshContext))
				{
					this.LogMessage(1, LogCategory.InfoConnect, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.");
				}
			}
		}

		/// <summary>
		/// Handles the JWT, client and server certificate settings whose value passes IsS3Url: it
		/// downloads the content and replaces the setting with it. For the JWT and client
		/// certificates, the type is first rewritten to its blob form, and nothing changes when the
		/// type has no blob mapping. The server certificate needs no type and is stored through xy
		/// instead of vq.
		/// </summary>
		private void LoadCertificates()
		{
			string jwtCert = this.GetSettingString("");
			{
				if(this.GetCertificateStore().IsS3Url(jwtCert))
				{
					string certType = this.GetSettingString("OAuthJWTCertType");
					string blobType = GetCertificateBlobType(certType);
					if(!StringUtil2.CZ(blobType))
					{
						this.ApplyModifySetting("OAuthJWTCertType", blobType);
						byte[] content = this.GetCertificateStore().DownloadObject(jwtCert);
						this.ApplyModifySetting("oauthjwtcert", StringUtil2.vq(content));
					}
				}
			}
			{
				string clientCert = this.GetSettingString("SSLClientCert");
				if(this.GetCertificateStore().IsS3Url(clientCert))
				{
					string certType = this.GetSettingString("SSLClientCertType");
					string blobType = GetCertificateBlobType(certType);
					if(!StringUtil2.CZ(blobType))
					{
						this.ApplyModifySetting("SSLClientCertType", blobType);
						byte[] content = this.GetCertificateStore().DownloadObject(clientCert);
						this.ApplyModifySetting("SSLClientCert", StringUtil2.vq(content));
					}
				}
			}
			{
				string serverCert = this.GetSettingString("SSLServerCert");
				if(this.GetCertificateStore().IsS3Url(serverCert))
				{
					byte[] content = this.GetCertificateStore().DownloadObject(serverCert);
					this.ApplyModifySetting("SSLServerCert", StringUtil2.xy(content));
				}
			}
		}

		/// <summary>
		/// Created on first use and reused for every later certificate lookup and download.
		/// </summary>
		private CertificateStore GetCertificateStore()
		{
			if(this.certificateStore == null)
			{
				this.certificateStore = new CertificateStore(this);
			}
			return this.certificateStore;
		}

		/// <summary>
		/// Maps a file or blob certificate type to its blob form, compared with StringHelper.F; for
		/// example, PFXFILE and PFXBLOB both give PFXBLOB. Any other type returns null, so the
		/// caller leaves that certificate setting untouched.
		/// </summary>
		private static string GetCertificateBlobType(string certType)
		{
			if(StringHelper.F(certType, "PFXFILE") || StringHelper.F(certType, "PFXBLOB"))
			{
				return "PFXBLOB";
			}
			else if(StringHelper.F(certType, "JKSFILE") || StringHelper.F(certType, "JKSBLOB"))
			{
				return "JKSBLOB";
			}
			else if(StringHelper.F(certType, "PEMKEY_FILE") || StringHelper.F(certType, "PEMKEY_BLOB"))
			{
				return "PEMKEY_BLOB";
			}
			else if(StringHelper.F(certType, "PUBLIC_KEY_FILE") || StringHelper.F(certType, "PUBLIC_KEY_BLOB"))
			{
				return "PUBLIC_KEY_BLOB";
			}
			else if(StringHelper.F(certType, "SSHPUBLIC_KEY_FILE") || StringHelper.F(certType, "SSHPUBLIC_KEY_BLOB"))
			{
				return "SSHPUBLIC_KEY_BLOB";
			}
			else if(StringHelper.F(certType, "P7BFILE") || StringHelper.F(certType, "P7BBLOB"))
			{
				return "P7BBLOB";
			}
			else if(StringHelper.F(certType, "PPKFILE") || StringHelper.F(certType, "PPKBLOB"))
			{
				return "PPKBLOB";
			}
			else if(StringHelper.F(certType, "XMLFILE") || StringHelper.F(certType, "XMLBLOB"))
			{
				return "XMLBLOB";
			}
			else if(StringHelper.F(certType, "BCFKSFILE") || StringHelper.F(certType, "BCFKSBLOB"))
			{
				return "BCFKSBLOB";
			}
			return null;
		}

		/// <summary>
		/// Resolves the options object in order. First comes an instance of the type returned by
		/// the connection string builder's W. Next is the SqlDialect option when it already is a
		/// ConnectionOptions. Then comes a BaseSyntax when that option is the string MySQL by uQ,
		/// and finally ICommandText.S. An activation error is logged and falls through to the later
		/// choices.
		/// </summary>
		private ConnectionOptions CreateProviderInstance()
		{
			ConnectionOptions options = null;
			try
			{
				Type optionsType = this.GetConnectionStringBuilder().W();
				if(optionsType != null)
				{
					options = (ConnectionOptions)Activator.CreateInstance(optionsType);
				}
			}catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			if(options == null)
			{
				object configured = this.GetRawOption(OptionKey.SqlDialect);
				if(configured is ConnectionOptions)
				{
					options = (ConnectionOptions)configured;
				}
				else if(configured is string)
				{
					if(StringUtil2.uQ("MySQL", (string)configured))
					{
						options = new BaseSyntax();
					}
				}
			}
			if(options == null)
			{
				options = ICommandText.S();
			}
			return options;
		}
		
		/// <summary>
		/// Creates the SessionHandlerType, applies deferred settings, resets it and stores it in
		/// Services.client. An unset type stores null, and an activation or cast failure is logged
		/// and leaves Services.client unchanged.
		/// </summary>
		private void CreateAuthenticator()
		{
			try
			{
				Type handlerType = (Type)this.GetRawOption(OptionKey.SessionHandlerType);
				ISessionHandler handler = handlerType == null ? null : (ISessionHandler)Activator.CreateInstance(handlerType);
				if(handler != null)
				{
					this.ApplyDeferred(handler);
					handler.Reset();
				}
				this.Services.client = handler;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
		}
		
		/// <summary>
		/// Builds each pluggable service from its configured type option in a separate try block,
		/// so one failing plugin does not stop the rest; a failure is logged and leaves that
		/// Services slot unchanged. The function provider, column list writer and session factory
		/// fall back to built-in classes when no type is set, while the other slots receive null.
		/// ColumnProviderType and SplitterType are only used when the option value is a Type;
		/// otherwise their slots are not touched.
		/// </summary>
		private void InitializePlugins()
		{
			Type pluginType;
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.RecordResolverType);
				IRecordResolver resolver = pluginType == null ? null : (IRecordResolver)Activator.CreateInstance(pluginType);
				if(resolver != null)
				{
					this.ApplyDeferred(resolver);
				}
				this.Services.logger = resolver;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.FunctionProviderType);
				ForwardingFunctionProvider functionProvider;
				if(pluginType != null)
				{
					functionProvider = (ForwardingFunctionProvider)Activator.CreateInstance(pluginType);
				}
				else
				{
					functionProvider = new ForwardingFunctionProvider();
				}
				// The function provider receives this connection as its handle before deferred
				// settings are applied.
				functionProvider.SetHandle(this);
				this.ApplyDeferred(functionProvider);
				this.Services.cache = functionProvider;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.QueryBuilderType);
				IQueryBuilder queryBuilder = pluginType == null ? null : (IQueryBuilder)Activator.CreateInstance(pluginType);
				this.ApplyDeferred(queryBuilder);
				this.Services.session = queryBuilder;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				object configured = this.GetRawOption(OptionKey.ColumnProviderType);
				if(configured is Type)
				{
					pluginType = (Type)configured;
					IColumnProvider columnProvider = pluginType == null ? null : (IColumnProvider)Activator.CreateInstance(pluginType);
					this.ApplyDeferred(columnProvider);
					this.Services.credentials = columnProvider;
				}
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				object configured = this.GetRawOption(OptionKey.SplitterType);
				if(configured is Type)
				{
					pluginType = (Type)configured;
					ISplitter splitter = pluginType == null ? null : (ISplitter)Activator.CreateInstance(pluginType);
					this.ApplyDeferred(splitter);
					this.Services.serializer = splitter;
				}
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.PathProviderType);
				IPathProvider pathProvider = pluginType == null ? null : (IPathProvider)Activator.CreateInstance(pluginType);
				if(pathProvider != null)
				{
					this.ApplyDeferred(pathProvider);
				}
				this.Services.tokenProvider = pathProvider;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.ColumnListWriterType);
				HE columnListWriter = pluginType == null ? new ColumnListWriter() : (HE)Activator.CreateInstance(pluginType);
				if(columnListWriter != null)
				{
					this.ApplyDeferred(columnListWriter);
				}
				this.Services.transport = columnListWriter;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
			
			try
			{
				pluginType = (Type)this.GetRawOption(OptionKey.SessionFactoryType);
				ISessionFactory sessionFactory = pluginType == null ? new ColumnListBuilder() : (ISessionFactory)Activator.CreateInstance(pluginType);
				if(sessionFactory != null)
				{
					this.ApplyDeferred(sessionFactory);
				}
				this.Services.sink = sessionFactory;
			}
			catch(Exception ex)
			{
				this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
			}
		}
		
		private void InitializeValueModes()
		{
			if(this.properties.ContainsKey("emptyvaluemode"))
			{
				this.DefaultIsolation = ValueMode.c((string)this.properties.Y("emptyvaluemode"));
			}
			if(this.properties.ContainsKey("nullvaluemode"))
			{
				this.CurrentIsolation = ValueMode.R((string)this.properties.Y("nullvaluemode"));
			}
		}
		
		private void InitializeProfileSettings()
		{
			if(this.EventLog == null)
			{
				string profile = this.GetSettingString("profile");
				if(StringUtil2.UB(profile, ".APIP", true))
				{
					this.EventLog = new ProfilePackage(profile);
				}
				else
				{
					profile = this.GetLocation();
					if(StringUtil2.UB(profile, ".APIP", true))
					{
						this.EventLog = new ProfilePackage(profile);
					}
				}
			}
		}

		private void ApplyProviderPermissions()
		{
			string permissions = this.GetSettingString("ProviderPermissions");
			uint flags = TraceFlags.AllCategories;
			if(!StringUtil2.CZ(permissions))
			{
				ConnectionStringParser parser = new ConnectionStringParser(permissions);
				parser.SetKeySeparator(',');
				parser.SetStrictMode(true);
				TokenHolder entry;
				while((entry = parser.ParseNext()) != null)
				{
					string permission = StringUtil2.Ct(entry.Key);
					bool grant = true;
					if(permission.IndexOf('-') == 0)
					{
						grant = false;
						permission = StringHelper.N(permission, 1);
					}
					// The flag from My is ORed in or masked out. Entries apply in order, so for
					// the same flag the last entry wins; for example, X followed by -X leaves X
					// cleared.
					uint flag = QueryRewriting.ColumnMapRewriter.My(permission, 0);
					if(grant)
					{
						flags |= flag;
					}
					else
					{
						flags &= ~flag;
					}
				}
			}

			// readonly clears every Features bit, whatever ProviderPermissions granted.
			if(this.GetSettingBool("readonly", false))
			{
				flags &= ~Connection.Features;
			}

			this.Flags = flags;
			string logFile = this.GetDatabaseName();
			if(!StringUtil2.CZ(logFile))
			{
				// Only sink type 1 is reported as writing to a log file.
				int sinkType = LogWriterHandle.GetSinkType(logFile);
				if(sinkType == 1)
				{
					this.ReportEvent(TraceFlags.LoggingToFile, "Write to logfile");
				}
			}
			
			// When the HttpTestFile flag is cleared, c is called with the lowered name of each
			// HTTP test setting that is set.
			if(!this.HasFlag(TraceFlags.HttpTestFile))
			{
				if(!StringUtil2.CZ(this.GetSettingString("HTTPTestFile")))
				{
					this.c("HTTPTestFile".ToLower());
				}
				if(!StringUtil2.CZ(this.GetSettingString("GenerateHTTPTestFile")))
				{
					this.c("GenerateHTTPTestFile".ToLower());
				}
				if(!StringUtil2.CZ(this.GetSettingString("GenerateHTTPTestFileParams")))
				{
					this.c("GenerateHTTPTestFileParams".ToLower());
				}
				if(!StringUtil2.CZ(this.GetSettingString("GenerateHTTPTestFileStreamDir")))
				{
					this.c("GenerateHTTPTestFileStreamDir".ToLower());
				}
			}
			// When the DiskIo flag is cleared, a cache connection with a cache location other than
			// :memory: throws if cachemetadata or autocache is on. This check applies only when
			// XU.p accepts cachedriver, and RecordToFile is passed to c when set.
			if(!this.HasFlag(TraceFlags.DiskIo))
			{
				if(XU.p(this.GetSettingString("cachedriver")))
				{
					if(!StringUtil2.CZ(this.GetSettingString("cacheconnection")))
					{
						string cacheLocation = this.GetSettingString("cachelocation");
						if(!StringUtil2.CZ(cacheLocation) && !StringUtil2.uQ(cacheLocation, ":memory:"))
						{
							if(this.GetSettingBool("cachemetadata", false))
							{
								throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConnectionError, "Access to the disk is denied.");
							}
							if(this.GetSettingBool("autocache", false))
							{
								throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConnectionError, "Access to the disk is denied.");
							}
						}
					}
				}
				if(!StringUtil2.CZ(this.GetSettingString("RecordToFile")))
				{
					this.c("RecordToFile".ToLower());
				}
			}
		}
		
		/// <summary>
		/// Returns the path of stat.txt next to the location, built from H() when F holds for the
		/// path and from D() otherwise. With LocationRedirected and a final part from I() equal to
		/// schema, the path from D() becomes the location first. An existing stat.txt must open for
		/// read and write, and a missing one must pass l; failing either throws a connection error
		/// naming the location.
		/// </summary>
		public string GetStatFilePath()
		{
			string location = this.GetLocation();
			bool writable = false;ConfigPath statFile = null;
			if(!StringUtil2.CZ(location))
			{
				ConfigPath locationPath = new ConfigPath(location);
				if(this.LocationRedirected && StringUtil2.uQ(locationPath.I(), "schema"))
				{
					locationPath = new ConfigPath(locationPath.D());
				}
				if(locationPath.F())
				{
					statFile = new ConfigPath(locationPath.H(), "stat.txt");
				}
				else
				{
					statFile = new ConfigPath(locationPath.D(), "stat.txt");
				}
				if(StringUtil2.q(statFile))
				{
					try
					{
						// Opening and disposing at once only tests read-write access; the file
						// content is not changed.
						new FileStream(statFile.H(), System.IO.FileMode.Open , System.IO.FileAccess.ReadWrite).Dispose();
						writable = true;
					}
					catch
					{
						writable = false;
					}
				}
				else
				{
					try
					{
						writable = statFile.l();
					}
					catch (IOException ex)
					{
						writable = false;
						this.LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
					}
				}
				if(!writable && statFile != null)
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConnectionError, "The file or the folder provided in the connection string is not writable. Please create a path where the driver can write files. Location: {0}", location);
				}
			}
			return statFile.H();
		}
		
		private void InitializeEnvironment()
		{
			this.ResultSink = LimiterFactory.CreateLimiter(this);
		}

		/// <summary>
		/// Reads the catalog from the setting named by CatalogPropertyName, or from catalog when no
		/// name is configured. When explicitOnly is false and nothing is set, it falls back to the
		/// DefaultCatalogName option. Unless NoDefaultCatalog is on, it then tries
		/// CustomizedDefaultCatalogName and finally the literal EvdeFen. A value passing the CZ
		/// check becomes an empty string. The result is upper-cased when IsUpperCaseIdentifiers is
		/// true, so sales becomes SALES.
		/// </summary>
		private string GetDefaultCatalog(bool explicitOnly)
		{
			string catalog;
			string catalogProperty = this.GetStringOption(OptionKey.CatalogPropertyName);
			if(StringUtil2.CZ(catalogProperty))
			{
				catalog = this.GetSettingString("catalog");
			}
			else
			{
				catalog = this.GetSettingString(catalogProperty);
			}
			if(!explicitOnly && catalog == null)
			{
				string defaultName = this.GetStringOption(OptionKey.DefaultCatalogName);
				if(!StringUtil2.CZ(defaultName))
				{
					catalog = defaultName;
				}
				else if(!this.GetBoolOptionOr(OptionKey.NoDefaultCatalog, false))
				{
					string customName = this.GetSettingString("CustomizedDefaultCatalogName");
					if(!StringUtil2.CZ(customName))
					{
						catalog = customName;
					}
					else
					{
						catalog = "EvdeFen";
					}
				}
			}
			if(StringUtil2.CZ(catalog))
			{
				catalog = "";
			}
			if(this.IsUpperCaseIdentifiers() && catalog != null)
			{
				catalog = catalog.ToUpper();
			}
			return catalog;
		}

		/// <summary>
		/// A non-empty profile schema takes precedence over the schema setting, which is read from
		/// the name in SchemaPropertyName or from schema. When explicitOnly is false and no schema
		/// results, CustomizedDefaultSchemaName is used, else a fixed fallback name. Unlike the
		/// catalog, there is no NoDefaultSchema check and no conversion to an empty string, so the
		/// explicit-only result can be null. Upper-casing follows IsUpperCaseIdentifiers.
		/// </summary>
		private string GetDefaultSchema(bool explicitOnly)
		{
			string schema = this.GetProfileSchema();
			if(schema == null || schema.Length <= 0)
			{
				string schemaProperty = this.GetStringOption(OptionKey.SchemaPropertyName);
				if(StringUtil2.CZ(schemaProperty))
				{
					schema = this.GetSettingString("schema");
				}
				else
				{
					schema = this.GetSettingString(schemaProperty);
				}
			}
			if(!explicitOnly && schema == null)
			{
				string customName = this.GetSettingString("CustomizedDefaultSchemaName");
				if(!StringUtil2.CZ(customName))
				{
					schema = customName;
				}
				else
				{
					schema = "SAPERP";
				}
			}
			if(this.IsUpperCaseIdentifiers() && schema != null)
			{
				schema = schema.ToUpper();
			}
			return schema;
		}
	}
}
