/*
 * Prepares a connection before and around connecting: it sorts property names into groups (hidden,
 * masked, reserved, restricted), merges runtime and default settings into Parameters, builds the
 * logger, token stores, certificates, components and permission flags, and resolves the default
 * catalog and schema. Several helpers fill a field on first use and reuse it afterwards, among
 * them HiddenProperties, ProfileSettings and CertificateStore. Connect and EnsureConnected share
 * ActiveConnection and call CreateDriver only while it is null. The last two methods derive result
 * column metadata for a parsed statement from per-table column collections keyed by lower-case
 * table name.
 */
using System;

namespace NetSuiteConnector
{
	internal partial class DataConnection : IConnectable, Connection, ILogSink
	{
		public virtual bool IsExternalTokenFile(string name, string value) {
			if (StringUtil.IsNullOrEmpty(value)) {
				return false;
			}
			if (!StringUtil.EqualsIgnoreCase("OAuthSettingsLocation", name) && !StringUtil.EqualsIgnoreCase("CredentialsLocation", name)) {
				return false;
			}
			return StringUtil.StartsWith(value, "externalToken://", true);
		}
		
		/// <summary>
		/// Case-insensitive linear search of the names from DriverMetadata.GetMaskedProperties. An
		/// empty array gives false.
		/// </summary>
		public virtual bool IsInAuthKeys(string name) {
			string[] keys = DriverMetadata.GetMaskedProperties();
			for (int i = 0; i < keys.Length; i++) {
				if (StringUtil.EqualsIgnoreCase(name, keys[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same case-insensitive search, here against DriverMetadata.GetOAuthProperties.
		/// </summary>
		public virtual bool IsInDefaultKeys(string name) {
			string[] keys = DriverMetadata.GetOAuthProperties();
			for (int i = 0; i < keys.Length; i++) {
				if (StringUtil.EqualsIgnoreCase(name, keys[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// HideProperties always counts as hidden itself. The comma-separated list is read once and
		/// cached in HiddenProperties. A missing or empty setting caches an empty array, so the
		/// property is not read again, and later changes to HideProperties are not seen.
		/// </summary>
		public virtual bool IsHiddenProperty(string name) {
			if (StringUtil.EqualsIgnoreCase("HideProperties", name)) {
				return true;
			}
			if (HiddenProperties == null) {
				string hidden = GetStringProperty("HideProperties");
				if (!StringUtil.IsNullOrEmpty(hidden)) {
					HiddenProperties = StringUtil.Split(hidden, ",");
				} else {
					HiddenProperties = new string[0];
				}
			}
			return StringUtil.IndexOf(HiddenProperties, name) > -1;
		}

		/// <summary>
		/// Same case-insensitive search, here against DriverMetadata.GetExcludedNames.
		/// </summary>
		public virtual bool IsInSecretKeys(string name) {
			string[] keys = DriverMetadata.GetExcludedNames();
			for (int i = 0; i < keys.Length; i++) {
				if (StringUtil.EqualsIgnoreCase(name, keys[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks a fixed set of logging and general names first, then the ReservedProperties
		/// feature setting. That setting may be null, in which case it adds no names.
		/// </summary>
		public virtual bool IsReservedProperty(string name) {
			if (StringUtil.EqualsIgnoreCase("Logfile", name) || StringUtil.EqualsIgnoreCase("LogPrefix", name) || StringUtil.EqualsIgnoreCase("Verbosity", name) || StringUtil.EqualsIgnoreCase("schemacacheduration", name) || StringUtil.EqualsIgnoreCase("HideProperties", name) || StringUtil.EqualsIgnoreCase("CustomizedLog", name) || StringUtil.EqualsIgnoreCase("Other", name)) {
				return true;
			}
			string[] reserved = GetStringArraySetting(ConnectionFeature.ReservedProperties);
			for (int i = 0; reserved != null && i < reserved.Length; i++) {
				if (StringUtil.EqualsIgnoreCase(name, reserved[i])) {
					return true;
				}
			}
			return false;
		}
		
		public virtual bool IsRestrictedKey(string name) {
			return StringUtil.EqualsIgnoreCase("rtk", name) || StringUtil.EqualsIgnoreCase("oemkey", name);
		}
		
		/// <summary>
		/// Only names whose first character is an underscore qualify; null or empty names give
		/// false.
		/// </summary>
		public bool IsPublicName(string name) {
			return name != null && name.Length >= 1 && name[0] == '_';
		}
		
		/// <summary>
		/// Returns an int, not a bool: 0 when the reader's property names contain the name
		/// (case-insensitive) and 1 otherwise. GetReader must return a reader, because its names
		/// are read without a null check.
		/// </summary>
		public int IsNotSupportedProperty(string name) {
			MetadataComponent2 reader = GetReader();
			string[] names = reader.GetPropertyNames();
			for (int i = 0; i < names.Length; i++) {
				if (StringUtil.EqualsIgnoreCase(names[i], name)) {
					return 0;
				}
			}
			return 1;
		}
		
		/// <summary>
		/// Writes one level-2 Info entry per connection property and skips hidden ones. Without
		/// Properties or a LogWriter it does nothing.
		/// </summary>
		private void LogConnectionProperties() {
			if (Properties == null || LogWriter == null) {
				return;
			}
			ConnectionStringCursor keys = Properties.GetKeys();
			while (keys.MoveNext()) {
				string key = (string) keys.GetCurrent();
				if (IsHiddenProperty(key)) {
					continue;
				}
				object value = Properties.Get(key);
				string text = value == null ? "" : StringUtil.ToInvariantString(value);
				// The other and ssoproperties values hold connection strings of their own, so they
				// are masked pair by pair with BuildMaskedConnectionString before general masking.
				if (key != null && (TextSlicer.EqualsIgnoreCase(key, "other") || TextSlicer.EqualsIgnoreCase(key, "ssoproperties"))) {
					text = BuildMaskedConnectionString(text);
				}
				// Runs on every iteration but returns at once after ProfileSettings has been set,
				// so a profile loaded on the first pass is reused.
				InitializeProfile();
				// The profilesettings value is masked by the loaded profile with five asterisks.
				// Every other key goes through MaskSecret with the full list of secret property
				// names.
				if (StringUtil.EqualsIgnoreCase(key, "profilesettings") && ProfileSettings != null) {
					text = ProfileSettings.MaskSecrets(text, "*****");
				} else {
					text = StringUtil.MaskSecret(key, text, DriverMetadata.GetAllSecretProperties());
				}
				Log(2, LogCategory.Info, "Connection Property: {0} = {1}", key, text);
			}
		}
		
		/// <summary>
		/// When no catalog property exists and NoDefaultCatalog is off, the first catalog from
		/// GetCatalogs becomes the catalog parameter. The schema step then queries schemas of the
		/// catalog just chosen, so catalog must be resolved before schema.
		/// </summary>
		private void ResolveCatalogAndSchema() {
			if (GetStringProperty("catalog") == null && !GetBoolSettingOrDefault(ConnectionFeature.NoDefaultCatalog, false)) {
				CatalogInfo[] catalogs = GetCatalogs();
				if (catalogs != null && catalogs.Length > 0) {
					SetParameter("catalog", catalogs[0].GetName());
				}
			}
			
			if (GetStringProperty("schema") == null && !GetBoolSettingOrDefault(ConnectionFeature.NoDefaultSchema, false)) {
				TableMetadata[] schemas = GetSchemas(GetCatalogName());
				if (schemas != null && schemas.Length > 0) {
					SetParameter("schema", schemas[0].GetName());
				}
			}
			
			// Passing true skips the fixed fallback names, so Catalog holds only what the
			// properties now contain, or an empty string. Schema may stay null.
			Catalog = GetDefaultCatalog(true);
			Schema = GetDefaultSchema(true);
		}
		
		private void InitializeLogging() {
			// Verbosity is parsed before the try block. Any exception inside the block is caught
			// and ignored, so a logging failure never stops initialization but can leave logging
			// partly configured.
			int verbosity = ParseVerbosity(true);
			try {
				// Any writer other than the default one is dropped. If no log target is found
				// below, LogWriter stays null, or stays the default writer.
				if (LogWriter != LogSource.GetDefaultWriter()) {
					LogWriter = null;
				}
				// The log target and the module list come from GetCatalogSeparator and
				// GetSchemaSeparator.
				string logFile = GetCatalogSeparator();
				string modules = GetSchemaSeparator();
				string prefix = GetStringProperty("LogPrefix");
				object customLog = GetPropertyValue("CustomizedLog");
				if (StringUtil.IsNullOrEmpty(logFile) && Tracer != null) {
					logFile = "SINKEVENT://" + GetCurrentView();
				}
				if (customLog != null && !(customLog is string)) {
					logFile = "CUSTOM://";
					customLog = new CustomLogTarget(customLog);
				} else {
					customLog = null;
				}
				if (!StringUtil.IsNullOrEmpty(logFile)) {
					// With a Tracer, the resolved target and verbosity are written back as
					// parameters. The Verbosity text is parsed with 3 as the ParseInt default.
					if (Tracer != null) {
						SetParameter("logfile", logFile);
						int level = StringUtil.ParseInt(GetStringProperty("Verbosity"), 3);
						SetParameter("verbosity", StringUtil.FromInt(level));
					}
					// The writer is tagged with the user connection id, or with NO_ID when there
					// is none.
					LogEntryWriter writer = new LogEntryWriter(LogFactory.Create(prefix, logFile, verbosity, GetMaxLogFileSize(), GetMaxLogFileCount()), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
					writer.SetProductName("NetSuite");
					writer.SetTracer(Tracer);
					writer.SetCustomTarget((CustomLogTarget) customLog);
					writer.SetModules(modules);
					writer.SetPrefix(StringUtil.IsNullOrEmpty(prefix) ? null : prefix);
					LogWriter = writer;
				}
				
				// Stores the final target in Logfile only when it differs from the current value,
				// so a SINKEVENT or CUSTOM target becomes visible as a property.
				if (logFile != null && !logFile.Equals(GetStringProperty("Logfile"))) {
					SetParameter("Logfile", logFile);
				}
			} catch (Exception) {}
		}
		
		/// <summary>
		/// Registers a FileUtilityRegistration under the fileutil key, carrying the OAuthEncryptKey
		/// value and the EncryptTempFiles flag (false by default).
		/// </summary>
		private void RegisterFileUtility() {
			bool encrypt = GetBoolSetting("EncryptTempFiles", false);
			
			string key = GetStringProperty("OAuthEncryptKey");
			GetCacheStore().Register("fileutil", new FileUtilityRegistration(key, encrypt));
		}
		
		/// <summary>
		/// Uses the configured location and falls back to the process's current working directory
		/// when it is empty.
		/// </summary>
		private string GetTempDirectory() {
			string location = GetLocation();
			if (!StringUtil.IsNullOrEmpty(location)) {
				return location;
			}
			return System.IO.Directory.GetCurrentDirectory();
		}
		
		/// <summary>
		/// An empty ClientCulture property is replaced by "Invariant" before it is resolved.
		/// </summary>
		private System.Globalization.CultureInfo GetClientCulture() {
			string culture = GetStringProperty("ClientCulture");
			if (StringUtil.IsNullOrEmpty(culture)) {
				culture = "Invariant";
			}
			return CultureResolver.ResolveClientCulture(culture);
		}
		
		/// <summary>
		/// The culture property wins. Without it, the DefaultCulture feature setting is passed to
		/// the resolver, even if that setting is empty too.
		/// </summary>
		private System.Globalization.CultureInfo GetCulture() {
			string culture = GetStringProperty("culture");
			if (StringUtil.IsNullOrEmpty(culture)) {
				culture = GetStringSetting(ConnectionFeature.DefaultCulture);
			}
			return CultureResolver.ResolveCulture(culture);
		}
		
		private string GetMaxLogFileSize() {
			return GetStringProperty("maxlogfilesize");
		}
		
		/// <summary>
		/// Returns -1 when maxlogfilecount is not set.
		/// </summary>
		private int GetMaxLogFileCount() {
			return GetIntSetting("maxlogfilecount", -1);
		}
		
		private void LoadRuntimeSettings() {
			// Without a runtimesettings path, nothing is loaded. A path that does not exist throws
			// a ConnectionException naming that path.
			string path = (string) Parameters.Get("runtimesettings");
			if (path == null || path.Length == 0) {
				return;
			}
			
			PathHelper file = new PathHelper(path);
			if (!file.Exists()) {
				throw MessageFormatter.CreateException("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", path);
			}
			
			// The file is decrypted with the key TypeMapper derives for this connection before it
			// is parsed.
			string content = Cryptography.DecryptFile(TypeMapper.GetEncryptionKey(this), path, 2);
			
			// Trims surrounding whitespace by hand. For "  a=1\r\nb=2\n", start becomes 2 and end
			// stops on the final '2', so the slice is "a=1\r\nb=2". Empty content gives start 0
			// and end -1, so the slice is empty.
			int start = 0;
			while (start < content.Length && char.IsWhiteSpace(content[start])) {
				start++;
			}
			
			int end = content.Length - 1;
			while (end > start && char.IsWhiteSpace(content[end])) {
				end--;
			}
			
			// CRLF is replaced before LF so no stray carriage returns remain. Each line then
			// becomes one pair of the connection string, for example "a=1\nb=2" becomes "a=1;b=2".
			content = TextSlicer.Slice(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
			ConnectionStringDictionary settings = TypeMapper.ParseConnectionString(content);
			ConnectionStringCursor keys = settings.GetKeys();
			while (keys.MoveNext()) {
				string key = (string) keys.GetCurrent();
				SetParameter(key, (string) settings.Get(key));
			}
		}
		
		/// <summary>
		/// Runs only when the LoadConnectDefaults feature is on. It fills gaps in Parameters from
		/// the connect records and never overrides values that are already set.
		/// </summary>
		private void LoadDefaultSettings() {
			if (!GetBoolSettingOrDefault(ConnectionFeature.LoadConnectDefaults, false)) {
				return;
			}
			ItemList<SearchRow> records = LoadConnectRecords();
			StringEnumerator<SearchRow> rows = records.GetEnumerator();
			try {
				while (rows.MoveNext()) {
					SearchRow row = rows.Current;
					string name = row.GetValue("info:name");
					if (name != null) {
						// Names are lower-cased and stripped of all whitespace, so "Auth Scheme"
						// becomes the key "authscheme". A null default is stored as an empty
						// string.
						name = StringUtil.RegexReplace(name.ToLower(), "\\s+", "");
						if (!Parameters.ContainsKey(name)) {
							string value = row.GetValue("info:default");
							Parameters.Put(name, value == null ? "" : value);
						}
					}
				}
			} finally {
				if (rows != null) {
					((IDisposable) rows).Dispose();
				}
			}
			// Options are refreshed once, after all defaults are in Parameters.
			Options.Refresh();
		}
		
		/// <summary>
		/// Runs sys_connect.rsd. A ConnectorException2 is treated as no records, so the method
		/// returns an empty list rather than failing. Rows whose info:type is SUMMARY are left out.
		/// The returned list is never null.
		/// </summary>
		internal ItemList<SearchRow> LoadConnectRecords() {
			ItemList<SearchRow> records;
			try {
				ErrorHandler handler = new ErrorHandler(this, null);
				records = handler.Execute("sys_connect.rsd", true);
			} catch (ConnectorException2) {
				records = null;
			}
			
			ItemList<SearchRow> result = new ItemList<SearchRow>();
			if (records != null) {
				StringEnumerator<SearchRow> rows = records.GetEnumerator();
				try {
					while (rows.MoveNext()) {
						SearchRow row = rows.Current;
						string type = row.GetValue("info:type");
						if (!StringUtil.EqualsIgnoreCase("SUMMARY", type)) {
							result.Add(row);
						}
					}
				} finally {
					if (rows != null) {
						((IDisposable) rows).Dispose();
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Creates the driver only if none exists, then connects it. Any failure is logged at level
		/// 1 with its message and at level 2 as an exception. A ConnectorException2 is rethrown as
		/// is, and any other exception is wrapped in one, keeping the original as the inner
		/// exception. Elapsed time is logged at level 4 only on success.
		/// </summary>
		private void Connect() {
			long start = Clock.Now();
			try {
				if (ActiveConnection == null) {
					ActiveConnection = CreateDriver();
				}
				ActiveConnection.Connect();
			} catch (Exception ex) {
				Log(1, LogCategory.Info, "Executed connect: Error: {0}", StringUtil.GetMessage(ex));
				if (LogWriter != null) LogWriter.Log(2, LogCategory.Exception, ex);
				if (ex is ConnectorException2) {
					throw;
				}
				throw new ConnectorException2("", ErrorMessages.GetMessage(ex), ex);
			}
			
			long end = Clock.Now();
			Log(4, LogCategory.Info, "Success: ({0} ms)", end - start);
		}
		
		/// <summary>
		/// Errors during disconnect are logged and swallowed; the success line with elapsed time is
		/// then not written.
		/// </summary>
		private void Disconnect() {
			long start = Clock.Now();
			try {
				WarningNode driver = GetDriver();
				driver.Disconnect();
			} catch (Exception ex) {
				Log(1, LogCategory.Info, "Executed sys_disconnect: Error: {0}", StringUtil.GetMessage(ex));
				if (LogWriter != null) LogWriter.Log(2, LogCategory.Exception, ex);
				return;
			}
			
			long end = Clock.Now();
			Log(4, LogCategory.Info, "Executed sys_disconnect: Success: ({0} ms)", end - start);
		}
		
		private void ApplyCustomFunctions() {
			// Custom functions stay disabled unless allowcustomfunctions is true.
			CustomFunctions.SetEnabled(GetBoolSetting("allowcustomfunctions", false));
		}
		
		/// <summary>
		/// Creates the driver if missing. A failure is only logged, so ActiveConnection can remain
		/// null and callers must allow for that.
		/// </summary>
		private void EnsureConnected() {
			if (ActiveConnection == null) {
				try {
					ActiveConnection = CreateDriver();
				} catch (Exception ex) {
					Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
				}
			}
		}
		
		/// <summary>
		/// A bound TokenStoreFactory gets the TokenStoreContext value, or the connection context
		/// when that value is empty. Without a factory, the default token store is used.
		/// </summary>
		private void InitializeTokenStores() {
			string context;
			if (TokenStoreFactory != null) {
				context = GetStringValue("TokenStoreContext");
				if (StringUtil.IsNullOrEmpty(context)) {
					context = GetConnectionContext();
				}
				TokenStore = TokenStoreFactory.Create(context);
			} else {
				TokenStore = CreateDefaultTokenStore();
			}
			
			// An external refresher is used only when a factory is bound and OAuthRefreshContext
			// is set. Either mismatch (factory without context, or context without factory) logs a
			// level-1 warning and uses the internal refresher.
			if (OAuthRefresherFactory != null) {
				context = GetStringValue("OAuthRefreshContext");
				if (StringUtil.IsNullOrEmpty(context)) {
					UsesExternalRefresher = false;
					Log(1, LogCategory.Info, "Warning: OAuthRefreshContext was not set, ignoring external refresher.");
				} else {
					UsesExternalRefresher = true;
				}
			} else {
				UsesExternalRefresher = false;
				context = GetStringValue("OAuthRefreshContext");
				if (!StringUtil.IsNullOrEmpty(context)) {
					Log(1, LogCategory.Info, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.");
				}
			}
		}
		
		private void EncodeCertificates() {
			string jwtCert = GetStringProperty("");
			
			// When the value is a file path, the file's bytes replace it as a Base64 internal
			// property, and the *FILE type becomes its *BLOB form. This happens only if
			// GetCertificateType recognizes the type.
			if (GetCertificateStore().IsFilePath(jwtCert)) {
				string jwtCertType = GetCertificateType(GetStringProperty("OAuthJWTCertType"));
				if (!StringUtil.IsNullOrEmpty(jwtCertType)) {
					SetInternalProperty("OAuthJWTCertType", jwtCertType);
					byte[] data = GetCertificateStore().ReadBytes(jwtCert);
					SetInternalProperty("oauthjwtcert", StringUtil.ToBase64(data));
				}
			}
			
			string clientCert = GetStringProperty("SSLClientCert");
			// The same file-to-Base64 conversion as above, for the SSL client certificate and its
			// type.
			if (GetCertificateStore().IsFilePath(clientCert)) {
				string clientCertType = GetCertificateType(GetStringProperty("SSLClientCertType"));
				if (!StringUtil.IsNullOrEmpty(clientCertType)) {
					SetInternalProperty("SSLClientCertType", clientCertType);
					byte[] data = GetCertificateStore().ReadBytes(clientCert);
					SetInternalProperty("SSLClientCert", StringUtil.ToBase64(data));
				}
			}
			
			// The server certificate has no type property; a file path is replaced by the file's
			// contents converted with ToPemString.
			string serverCert = GetStringProperty("SSLServerCert");
			if (GetCertificateStore().IsFilePath(serverCert)) {
				byte[] data = GetCertificateStore().ReadBytes(serverCert);
				SetInternalProperty("SSLServerCert", StringUtil.ToPemString(data));
			}
		}
		
		/// <summary>
		/// Creates the CertificateHelper on first use and reuses it for the life of this
		/// connection.
		/// </summary>
		private CertificateHelper GetCertificateStore() {
			if (CertificateStore == null) {
				CertificateStore = new CertificateHelper(this);
			}
			return CertificateStore;
		}
		
		/// <summary>
		/// Maps each FILE or BLOB spelling to its BLOB name, case-insensitively; for example
		/// "pfxfile" and "PfxBlob" both give "PFXBLOB". Any other value gives null, which makes
		/// EncodeCertificates leave that certificate as it is.
		/// </summary>
		private static string GetCertificateType(string type) {
			if (TextSlicer.EqualsIgnoreCase(type, "PFXFILE") || TextSlicer.EqualsIgnoreCase(type, "PFXBLOB")) {
				return "PFXBLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "JKSFILE") || TextSlicer.EqualsIgnoreCase(type, "JKSBLOB")) {
				return "JKSBLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "PEMKEY_FILE") || TextSlicer.EqualsIgnoreCase(type, "PEMKEY_BLOB")) {
				return "PEMKEY_BLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "PUBLIC_KEY_FILE") || TextSlicer.EqualsIgnoreCase(type, "PUBLIC_KEY_BLOB")) {
				return "PUBLIC_KEY_BLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "SSHPUBLIC_KEY_FILE") || TextSlicer.EqualsIgnoreCase(type, "SSHPUBLIC_KEY_BLOB")) {
				return "SSHPUBLIC_KEY_BLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "P7BFILE") || TextSlicer.EqualsIgnoreCase(type, "P7BBLOB")) {
				return "P7BBLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "PPKFILE") || TextSlicer.EqualsIgnoreCase(type, "PPKBLOB")) {
				return "PPKBLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "XMLFILE") || TextSlicer.EqualsIgnoreCase(type, "XMLBLOB")) {
				return "XMLBLOB";
			}
			if (TextSlicer.EqualsIgnoreCase(type, "BCFKSFILE") || TextSlicer.EqualsIgnoreCase(type, "BCFKSBLOB")) {
				return "BCFKSBLOB";
			}
			return null;
		}
		
		/// <summary>
		/// Tries in order: the provider type from settings, then the DataProvider feature setting
		/// (a provider instance, or the string "MySQL"), then SqlParser's default. A failure
		/// creating the first is logged and falls through to the next source.
		/// </summary>
		private DataProvider CreateDataProvider() {
			DataProvider provider = null;
			
			try {
				Type providerType = GetSettings().GetProviderType();
				if (providerType != null) {
					provider = (DataProvider) Activator.CreateInstance(providerType);
				}
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			if (provider == null) {
				object setting = GetRawSetting(ConnectionFeature.DataProvider);
				if (setting is DataProvider) {
					provider = (DataProvider) setting;
				} else if (setting is string && StringUtil.EqualsIgnoreCase("MySQL", (string) setting)) {
					provider = new MySqlProvider();
				}
			}
			if (provider == null) {
				provider = SqlParser.CreateDefaultProvider();
			}
			return provider;
		}
		
		/// <summary>
		/// Each component is built in its own try block, so a failure is logged without stopping
		/// the rest. A null type setting leaves that slot null, except that the value and null
		/// handlers get their default implementations. The runtime component is attached before
		/// Initialize is called. The provider and type components are set only when their setting
		/// is a Type.
		/// </summary>
		private void CreateComponents() {
			Components = new ComponentSet();
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.RuntimeComponentType);
				RuntimeComponent runtime = type == null ? null : (RuntimeComponent) Activator.CreateInstance(type);
				if (runtime != null) {
					AttachComponent(runtime);
					runtime.Initialize();
				}
				Components.Runtime = runtime;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.ConnectionComponentType);
				ConnectionComponent connection = type == null ? null : (ConnectionComponent) Activator.CreateInstance(type);
				if (connection != null) {
					AttachComponent(connection);
				}
				Components.Connection = connection;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.MetadataComponentType);
				MetadataComponent metadata = type == null ? null : (MetadataComponent) Activator.CreateInstance(type);
				AttachComponent(metadata);
				Components.Metadata = metadata;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				object setting = GetRawSetting(ConnectionFeature.ProviderComponentType);
				if (setting is Type) {
					Type type = (Type) setting;
					ProviderBase provider = type == null ? null : (ProviderBase) Activator.CreateInstance(type);
					AttachComponent(provider);
					Components.Provider = provider;
				}
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				object setting = GetRawSetting(ConnectionFeature.TypeComponentType);
				if (setting is Type) {
					Type type = (Type) setting;
					TypeComponent typeHandler = type == null ? null : (TypeComponent) Activator.CreateInstance(type);
					AttachComponent(typeHandler);
					Components.TypeHandler = typeHandler;
				}
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.ReaderComponentType);
				MetadataComponent2 reader = type == null ? null : (MetadataComponent2) Activator.CreateInstance(type);
				if (reader != null) {
					AttachComponent(reader);
				}
				Components.Reader = reader;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.ValueComponentType);
				ValueComponent valueHandler = type == null ? new DefaultValueComponent() : (ValueComponent) Activator.CreateInstance(type);
				if (valueHandler != null) {
					AttachComponent(valueHandler);
				}
				Components.ValueHandler = valueHandler;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
			
			try {
				Type type = (Type) GetRawSetting(ConnectionFeature.NullComponentType);
				NullComponent nullHandler = type == null ? new DefaultNullComponent() : (NullComponent) Activator.CreateInstance(type);
				if (nullHandler != null) {
					AttachComponent(nullHandler);
				}
				Components.NullHandler = nullHandler;
			} catch (Exception ex) {
				Log(1, LogCategory.Info, StringUtil.GetMessage(ex));
			}
		}
		
		private void ParseValueModes() {
			// Each mode is parsed only when its key is present; otherwise EmptyValueMode and
			// NullValueMode keep their current values.
			if (Parameters.ContainsKey("emptyvaluemode")) {
				EmptyValueMode = ValueMode.ParseEmptyMode((string) Parameters.Get("emptyvaluemode"));
			}
			
			if (Parameters.ContainsKey("nullvaluemode")) {
				NullValueMode = ValueMode.ParseNullMode((string) Parameters.Get("nullvaluemode"));
			}
		}
		
		/// <summary>
		/// Loads a profile from the profile property when it ends in .APIP, otherwise from the
		/// location when that ends in .APIP. If neither matches, ProfileSettings stays null and the
		/// lookup repeats on every call.
		/// </summary>
		private void InitializeProfile() {
			if (ProfileSettings != null) {
				return;
			}
			string profile = GetStringProperty("profile");
			
			if (StringUtil.EndsWith(profile, ".APIP", true)) {
				ProfileSettings = new ProfileLoader(profile);
			} else {
				profile = GetLocation();
				if (StringUtil.EndsWith(profile, ".APIP", true)) {
					ProfileSettings = new ProfileLoader(profile);
				}
			}
			
			// An embedded query builder skips the product-setting update.
			if (CreateQueryBuilder().IsEmbedded()) {
				return;
			}
			
			ProductSettings settings = DriverMetadata.GetProductSettings();
			if (settings != null) {
				// The value written can be the location rather than the profile property, because
				// profile is reassigned in the else branch above.
				settings.SetValue(2, "PROFILE=" + profile);
			}
		}
		
		/// <summary>
		/// Starts from all operations and applies comma-separated, trimmed entries in order. A
		/// leading '-' revokes an operation; for example "-Write" clears the Write bits. Granting
		/// adds only bits that AllOperations lacks, and names that ParsePermission maps to 0 change
		/// nothing.
		/// </summary>
		private void ParseProviderPermissions() {
			string permissions = GetStringProperty("ProviderPermissions");
			
			uint allowed = OperationTarget.AllOperations;
			
			if (!StringUtil.IsNullOrEmpty(permissions)) {
				ConnectionStringNavigator navigator = new ConnectionStringNavigator(permissions);
				navigator.SetSeparator(',');
				navigator.SetTrim(true);
				ConnectionStringNode node;
				while ((node = navigator.Next()) != null) {
					string operationName = StringUtil.Trim(node.Value);
					bool grant = true;
					if (operationName.IndexOf('-') == 0) {
						grant = false;
						operationName = TextSlicer.Substring(operationName, 1);
					}
					
					uint operation = TypeMapper.ParsePermission(operationName, 0u);
					if (grant) {
						allowed |= operation;
					} else {
						allowed &= ~operation;
					}
				}
			}
			
			// Read-only mode clears the DefaultFlags bits after the permission list has been
			// applied.
			if (GetBoolSetting("readonly", false)) {
				allowed &= ~DefaultFlags;
			}
			
			flags = allowed;
			
			string logFile = GetCatalogSeparator();
			
			// Without write permission, a log target whose LogFactory target type is 1 raises an
			// error naming the "Write to logfile" operation.
			if ((flags & OperationTarget.Write) == 0 && !StringUtil.IsNullOrEmpty(logFile)) {
				if (LogFactory.GetTargetType(logFile) == 1) {
					throw MessageFormatter.CreateException("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", "Write to logfile");
				}
			}
		}
		
		/// <summary>
		/// Reads the catalog from the property named by CatalogPropertyName, or from catalog when
		/// no name is set. With ignoreDefaults false and no value, it uses DefaultCatalogName
		/// first, then, unless NoDefaultCatalog is set, CustomizedDefaultCatalogName, then a
		/// built-in name. The result is never null: a null or empty catalog becomes an empty
		/// string, upper-cased when identifiers are upper case.
		/// </summary>
		private string GetDefaultCatalog(bool ignoreDefaults) {
			string catalog;
			string propertyName = GetStringSetting(ConnectionFeature.CatalogPropertyName);
			if (StringUtil.IsNullOrEmpty(propertyName)) {
				catalog = GetStringProperty("catalog");
			} else {
				catalog = GetStringProperty(propertyName);
			}
			
			if (!ignoreDefaults && catalog == null) {
				string fixedCatalog = GetStringSetting(ConnectionFeature.DefaultCatalogName);
				if (!StringUtil.IsNullOrEmpty(fixedCatalog)) {
					catalog = fixedCatalog;
				} else if (!GetBoolSettingOrDefault(ConnectionFeature.NoDefaultCatalog, false)) {
					string customName = GetStringProperty("CustomizedDefaultCatalogName");
					if (!StringUtil.IsNullOrEmpty(customName)) {
						catalog = customName;
					} else {
						catalog = "EvdeFen";
					}
				}
			}
			
			if (StringUtil.IsNullOrEmpty(catalog)) {
				catalog = "";
			}
			
			if (IsUpperCaseIdentifiers() && catalog != null) {
				catalog = catalog.ToUpper();
			}
			return catalog;
		}
		
		private string GetDefaultSchema(bool ignoreDefaults) {
			// A non-empty API profile name takes precedence over the schema property. Fallback
			// names apply only when the schema is null, so an empty string is kept. Unlike the
			// catalog, the result can be null when ignoreDefaults is true.
			string schema = GetApiProfileName();
			
			if (schema == null || schema.Length <= 0) {
				string propertyName = GetStringSetting(ConnectionFeature.SchemaPropertyName);
				if (StringUtil.IsNullOrEmpty(propertyName)) {
					schema = GetStringProperty("schema");
				} else {
					schema = GetStringProperty(propertyName);
				}
			}
			
			if (!ignoreDefaults && schema == null) {
				string customName = GetStringProperty("CustomizedDefaultSchemaName");
				if (!StringUtil.IsNullOrEmpty(customName)) {
					schema = customName;
				} else {
					schema = "NetSuite";
				}
			}
			
			if (IsUpperCaseIdentifiers() && schema != null) {
				schema = schema.ToUpper();
			}
			return schema;
		}
		
		/// <summary>
		/// Merges the columns of all tables into one collection in key order. A name and qualifier
		/// pair that appears twice throws an "already exists" error. Empty input gives an empty
		/// collection.
		/// </summary>
		private ColumnCollection BuildColumnCollection(LookupTable<string, ColumnCollection> tables) {
			ColumnCollection result = new ColumnCollection();
			ConnectionStringCursor keys = tables.GetKeys();
			while (keys.MoveNext()) {
				string key = keys.GetCurrent().ToString();
				ColumnCollection columns = tables.Get(key);
				for (int i = 0; i < columns.Count(); i++) {
					ColumnDefinition2 column = columns.GetColumn(i);
					if (!result.Contains(column.GetName(), column.GetQualifier())) {
						result.AddColumn(column);
					} else {
						throw new ErrorMessages(MessageFormatter.Format("The column name [{0}] already exists.", column.GetName()));
					}
				}
			}
			return result;
		}
		
		private ColumnCollection MapResultColumns(StatementMetadata statement, LookupTable<string, ColumnCollection> tables) {
			ColumnCollection result = new ColumnCollection();
			
			ExpressionList<Formula> selectList = statement.GetSelectList();
			ColumnEnumerator<Formula> items = selectList.GetEnumerator();
			try {
				while (items.MoveNext()) {
					Formula item = items.Current;
					// A wildcard sets result to a table's collection instead of adding to it. An
					// unqualified wildcard uses the main table's collection when it is known,
					// otherwise the merged collection of all tables; a qualified wildcard for an
					// unknown table changes nothing.
					if (item is WildcardColumn) {
						ColumnDescriptor table = item.GetTable();
						if (table == null) {
							string mainTable = statement.GetMainTable() == null ? null : statement.GetMainTable().GetName().ToLower();
							if (mainTable == null || !tables.ContainsKey(mainTable)) {
								result = BuildColumnCollection(tables);
							} else {
								result = tables.Get(mainTable);
							}
						} else if (tables.ContainsKey(table.GetName().ToLower())) {
							result = tables.Get(table.GetName().ToLower());
						}
					} else if (item is ColumnReference) {
						ColumnDescriptor table = item.GetTable();
						ColumnDefinition2 source = null;
						string columnName = item.GetColumnName();
						if (table == null) {
							string mainTable = statement.GetMainTable() == null ? null : statement.GetMainTable().GetName().ToLower();
							if (mainTable != null && tables.ContainsKey(mainTable)) {
								ColumnCollection columns = tables.Get(mainTable);
								if (columns.ContainsColumn(columnName)) {
									source = columns.GetColumn(columnName);
								}
							}
						} else {
							string tableName = statement.ResolveTableName(table.GetName()).ToLower();
							if (tables.ContainsKey(tableName)) {
								ColumnCollection columns = tables.Get(tableName);
								if (columns.ContainsColumn(statement.ResolveColumn(table.GetAlias(), columnName).GetColumnName())) {
									source = columns.GetColumn(statement.ResolveColumn(table.GetAlias(), columnName).GetColumnName());
								}
							}
						}
						if (source != null) {
							// Copies the source column's metadata but uses the select item's alias
							// as the column name.
							result.AddColumn(new ColumnDefinition2(source.GetOrdinal(), source.GetCatalog(), source.GetSchema(), source.GetTableName(), item.GetAlias(), source.GetDataType(), source.GetLength(), source.GetSize(), source.GetPrecision(), source.GetScale(), source.IsKey(), source.IsReadOnly(), source.IsAutoIncrement(), source.IsNullable(), source.IsUnique(), source.IsHidden(), source.IsLong(), source.GetDescription(), source.GetDefaultValue(), ColumnValueHelper.GetAllowedValues(source)));
						}
					} else {
						// Any other expression is typed by the dialect's evaluator against the
						// columns it references. The new column has ordinal 0 and no table, and
						// carries only its name, data type, size, precision and scale.
						ExpressionEvaluator evaluator = GetDefaultDialect().GetEvaluator(item);
						ColumnCollection columns = new ColumnMapper(tables).Map(item);
						EvaluationContext context = new EvaluationContext(this, statement, columns.GetColumns());
						EvaluatedType type = evaluator.Evaluate(context);
						ColumnDefinition2 column = new ColumnDefinition2(0, null, null, null, item.GetAlias(), DataTypeNames.GetName(type.DataType), 0, type.Size, type.Precision, type.Scale, false, false, false, false, false, false, false, null, null, null);
						result.AddColumn(column);
					}
				}
			} finally {
				if (items != null) {
					((IDisposable) items).Dispose();
				}
			}
			return result;
		}
	}
}
