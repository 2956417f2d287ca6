/*
 * Prepares a connection from its property settings and supplies the helpers that run against those
 * settings. Name checks sort property names into password, token, hidden, logging, license and
 * internal groups, and LogConnectionProperties uses them to write each property with its value
 * masked. The initializers do several jobs: fill in a default catalog and schema, build the log
 * target, load extra settings from a protected file and from script rows, resolve permission bits,
 * turn certificate file paths into inline values and create pluggable services from type settings.
 * Most of them read through GetStringSetting or GetBoolSetting and write back through SetProperty,
 * so a value written by one step is what a later step reads. ResolveSelectColumns and MergeColumns
 * build result-column metadata from per-table column collections keyed by lower-case table name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Archiving;

namespace Archiving {
    internal partial class EvdeFenConnection : ConnectionBase2, DbConnection2, IConnectionSource {
        /// <summary>
        /// Returns true as soon as StringUtil.ContainsItem(name, key) matches any key from
        /// DriverSettings.GetPasswordKeys; an empty key list gives false.
        /// </summary>
        public virtual bool IsPasswordProperty(string a) {
            string[] g = DriverSettings.GetPasswordKeys();
            int h = 0;
            while (h < g.Length) {
                if (StringUtil.ContainsItem(a, g[h])) {
                    return true;
                }
                h++;
            }
            return false;
        }

        /// <summary>
        /// Uses the same scan as IsPasswordProperty, against DriverSettings.GetTokenKeys instead.
        /// </summary>
        public virtual bool IsTokenProperty(string a) {
            string[] g = DriverSettings.GetTokenKeys();
            int h = 0;
            while (h < g.Length) {
                if (StringUtil.ContainsItem(a, g[h])) {
                    return true;
                }
                h++;
            }
            return false;
        }

        /// <summary>
        /// A name is hidden if it matches the HideProperties name itself or appears in the
        /// comma-separated list held by the HideProperties setting.
        /// </summary>
        public virtual bool IsHiddenProperty(string a) {
            if (StringUtil.ContainsItem("HideProperties", a)) {
                return true;
            }
            // The split list is cached in hiddenProperties on the first call, and this method
            // reads the setting only while that field is null.
            if (hiddenProperties == null) {
                string g = GetStringSetting("HideProperties");
                if (!StringUtil.IsBlank(g)) {
                    hiddenProperties = StringUtil.Split(g, ",");
                } else {
                    // An empty array, rather than null, keeps later calls from reading the setting
                    // again and gives IndexOfIgnoreCase a non-null list.
                    hiddenProperties = new string[0];
                }
            }
            // The match ignores case, so HideProperties "User,Password" hides "password" as well
            // as "Password".
            return StringUtil.IndexOfIgnoreCase(hiddenProperties, a) > -1;
        }

        /// <summary>
        /// Uses the same scan as IsPasswordProperty, against DriverSettings.GetEmptyKeys.
        /// </summary>
        public virtual bool IsEmptyKeyProperty(string a) {
            string[] g = DriverSettings.GetEmptyKeys();
            int h = 0;
            while (h < g.Length) {
                if (StringUtil.ContainsItem(a, g[h])) {
                    return true;
                }
                h++;
            }
            return false;
        }

        /// <summary>
        /// Checks the fixed set of logging-related names first, then the configurable list stored
        /// under ContextKey.LogPropertyNames.
        /// </summary>
        public virtual bool IsLoggingProperty(string a) {
            if (StringUtil.ContainsItem("Logfile", a) || StringUtil.ContainsItem("LogPrefix", a) || StringUtil.ContainsItem("Verbosity", a)
                || StringUtil.ContainsItem("schemacacheduration", a) || StringUtil.ContainsItem("HideProperties", a) || StringUtil.ContainsItem("CustomizedLog", a)
                || StringUtil.ContainsItem("Other", a)) {
                return true;
            }
            string[] g = GetStringArraySetting(ContextKey.LogPropertyNames);
            int h = 0;
            // The list setting may be absent; with a null list only the fixed names above count as
            // logging properties.
            while (g != null && h < g.Length) {
                if (StringUtil.ContainsItem(a, g[h])) {
                    return true;
                }
                h++;
            }
            return false;
        }

        /// <summary>
        /// Only the two fixed names tested here count as license properties; any other name returns
        /// false.
        /// </summary>
        public virtual bool IsLicenseProperty(string a) {
            if (StringUtil.ContainsItem("rtk", a) || StringUtil.ContainsItem("oemkey", a)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A name counts as internal when its first character is an underscore, so "_x" is
        /// internal; null and empty names return false.
        /// </summary>
        public bool IsInternalProperty(string a) {
            if (a != null && a.Length >= 1 && a[0] == '_') {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when any name from the version provider's GetNames matches, and 1 otherwise;
        /// the ContainsItem arguments here are (listed name, given name), the reverse of the other
        /// checks.
        /// </summary>
        public int GetPropertyScope(string a) {
            TableListBase g = GetVersionProvider();
            string[] h = g.GetNames();
            int i = 0;
            while (i < h.Length) {
                if (StringUtil.ContainsItem(h[i], a)) {
                    return 0;
                }
                i++;
            }
            return 1;
        }

        public Session2 GetSession() {
            Session2 g = session;
            return g;
        }

        /// <summary>
        /// Writes each non-hidden connection property to the log at level 2, with its value masked;
        /// does nothing when there are no properties or no logger.
        /// </summary>
        private void LogConnectionProperties() {
            if (Properties == null || Logger == null) {
                return;
            }
            ParamEnumerator g = Properties.GetKeyEnumerator();
            while (g.MoveNext()) {
                string h = (string)g.GetCurrent();
                if (IsHiddenProperty(h)) {
                    continue;
                }
                object i = Properties.GetValue(h);
                // A null value is logged as an empty string rather than skipped.
                string j = i == null ? "" : StringUtil.ToStringValue(i);
                // Values of "other" and "ssoproperties" first go through MaskConnectionString,
                // then still receive one of the maskings below.
                if (h != null && (StringHelper.EqualsIgnoreCase(h, "other") || StringHelper.EqualsIgnoreCase(h, "ssoproperties"))) {
                    j = MaskConnectionString(j);
                }
                // Called for every property, but LoadProfile builds operationFilter only while it
                // is null, so it is ready for the profilesettings check that follows.
                LoadProfile();
                // The profilesettings value is masked by the loaded profile's MaskSecrets; every
                // other value, or profilesettings when no profile is loaded, is masked by name
                // against the full sensitive-key list.
                if (StringUtil.ContainsItem(h, "profilesettings") && operationFilter != null) {
                    j = operationFilter.MaskSecrets(j, "*****");
                } else {
                    j = StringUtil.MaskSensitiveValue(h, j, DriverSettings.GetAllSensitiveKeys());
                }
                WriteLog(2, LogEntry.InfoConnection, "Connection Property: {0} = {1}", h, j);
            }
        }

        /// <summary>
        /// Fills in catalog and schema from the first entry of the server lists when they are unset
        /// and the NoDefault flags are off, then caches the resolved values.
        /// </summary>
        private void InitializeCatalogAndSchema() {
            if (GetStringSetting("catalog") == null && !GetBoolSettingOr(ContextKey.NoDefaultCatalog, false)) {
                NamedValueSet[] g = this.GetUserViews();
                if (g != null && g.Length > 0) {
                    SetProperty("catalog", g[0].GetName()); // first catalog
                }
            }
            if (GetStringSetting("schema") == null && !GetBoolSettingOr(ContextKey.NoDefaultSchema, false)) {
                // The schema lookup passes GetCatalog, so it runs after a default catalog may have
                // been stored above.
                RoutineInfo[] g = this.GetFilteredViews(GetCatalog());
                if (g != null && g.Length > 0) {
                    SetProperty("schema", g[0].GetName()); // first schema
                }
            }

            // Passing true skips the fallback defaults in both resolvers, so an unset catalog is
            // cached as "" and an unset schema can stay null.
            catalogOverride = ResolveCatalog(true);
            defaultSchema = ResolveSchema(true);
        }

        /// <summary>
        /// Builds Logger from the resolved log target; verbosity is resolved before the try, so a
        /// failure there is not caught below.
        /// </summary>
        private void InitializeLogging() {
            int g = ResolveVerbosity(true);
            // Any exception inside this block is discarded, leaving Logger and the properties as
            // they stood when the failure happened.
            try {
                // Any logger other than the default one is dropped, so when no target resolves
                // below, Logger stays null.
                if (Logger != LogFactory.GetDefault()) {
                    Logger = null;
                }
                // Here the value of GetCatalogOverride is used as the log target.
                string h = GetCatalogOverride();
                string i = GetSchemaOverride();
                string j = GetStringSetting("LogPrefix");

                object custLogObj = GetProperty("CustomizedLog");
                if (StringUtil.IsBlank(h) && profile != null) {
                    h = "SINKEVENT://" + GetVersionTag();
                }

                if (custLogObj != null && !(custLogObj is string)) {
                    h = "CUSTOM://";
                    custLogObj = new LogSink(custLogObj);
                } else {
                    custLogObj = null;
                }

                if (!StringUtil.IsBlank(h)) {
                    // With a profile, the target and the verbosity are written back into the
                    // properties; 3 is the fallback passed to StringUtil.ToInt when Verbosity
                    // cannot be read.
                    if (profile != null) {
                        SetProperty("logfile", h);
                        int k = StringUtil.ToInt(GetStringSetting("Verbosity"), 3);
                        SetProperty("verbosity", StringUtil.FromInt(k));
                    }
                    // When the user connection id is null, "NO_ID" labels the log source instead.
                    MessageSource l = new MessageSource(ConnectionContext.CreateLogTarget(j, h, g, GetMaxLogFileSize(), GetMaxLogFileCount()), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
                    l.SetFooter("MySQL");
                    l.Publish(profile);
                    l.SetSink((LogSink)custLogObj);
                    l.SetCategories(i);
                    l.SetTitle(StringUtil.IsBlank(j) ? null : j);
                    Logger = l;
                }
                if (h == null || h.Equals(GetStringSetting("Logfile"))) {
                    return;
                }
                SetProperty("Logfile", h);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Registers an EncryptionKeyHolder under "fileutil" that carries the OAuthEncryptKey value
        /// and the EncryptTempFiles flag, which defaults to false.
        /// </summary>
        private void InitializeFileEncryption() {
            bool g = GetBoolSetting("EncryptTempFiles", false);
            string h = GetStringSetting("OAuthEncryptKey");
            GetTranslator().Register("fileutil", new EncryptionKeyHolder(h, g));
        }

        /// <summary>
        /// Uses the location setting when it is not blank; otherwise uses the process's current
        /// directory.
        /// </summary>
        private string GetWorkingDirectory() {
            string g = GetLocation();
            string h;
            if (!StringUtil.IsBlank(g)) {
                h = g;
            } else {
                h = System.IO.Directory.GetCurrentDirectory();
            }
            return h;
        }

        /// <summary>
        /// A blank ClientCulture becomes "Invariant" before it is parsed.
        /// </summary>
        private System.Globalization.CultureInfo GetClientCulture() {
            string g = GetStringSetting("ClientCulture");
            if (StringUtil.IsBlank(g)) {
                g = "Invariant";
            }
            System.Globalization.CultureInfo h = DataValue.ParseClientCulture(g);
            return h;
        }

        /// <summary>
        /// Falls back to the DefaultCulture context setting when culture is blank; that fallback is
        /// passed to ParseCulture as-is, even if it is blank too.
        /// </summary>
        private System.Globalization.CultureInfo GetCulture() {
            string g = GetStringSetting("culture");
            if (StringUtil.IsBlank(g)) {
                g = GetStringSetting(ContextKey.DefaultCulture);
            }
            System.Globalization.CultureInfo h = DataValue.ParseCulture(g);
            return h;
        }

        /// <summary>
        /// Returned as raw text; CreateLogTarget receives the string unparsed.
        /// </summary>
        private string GetMaxLogFileSize() {
            string g = GetStringSetting("maxlogfilesize");
            return g;
        }

        /// <summary>
        /// -1 is the value used when maxlogfilecount is not set.
        /// </summary>
        private int GetMaxLogFileCount() {
            int g = GetIntSetting("maxlogfilecount", -1);
            return g;
        }

        /// <summary>
        /// Reads key/value settings from the protected file named by runtimesettings and copies
        /// each one into the properties; a null or empty path does nothing, and a path to a missing
        /// file throws.
        /// </summary>
        private void LoadRuntimeSettings() {
            string g = (string)properties.Get("runtimesettings");
            if (g == null || g.Length <= 0) {
                return;
            }
            ContentDetector h = new ContentDetector(g);
            if (!h.Exists()) {
                throw ErrorFactory3.Create(ErrorCode.General, "Loading runtime settings failed. The file specified does not exist. File: {0}.", g);
            }
            // The file is read through ProtectedFileIO with the connection's key holder rather
            // than as plain text.
            string i = ProtectedFileIO.ReadProtectedFile(ConnectionFactory3.GetKeyHolder(this), g, 2);
            int j;
            // Leaves j at the first non-whitespace character, or at Length when the text is all
            // whitespace.
            for (j = 0; j < i.Length; ++j) {
                char k = i[j];
                if (!char.IsWhiteSpace(k)) {
                    break;
                }
            }
            int l;
            // Scans back from the end to the last non-whitespace character, never going below j;
            // for "  a=1\n", j is 2 and l is 4.
            for (l = i.Length - 1; l > j; --l) {
                char k = i[l];
                if (!char.IsWhiteSpace(k)) {
                    break;
                }
            }
            // CRLF is turned into LF before LF is turned into ';', so no '\r' is left behind;
            // "a=1\r\nb=2" becomes "a=1;b=2", one pair per line.
            i = StringHelper.Substring(i, j, l + 1).Replace("\r\n", "\n").Replace("\n", ";");
            ConnectionSettings m = ConnectionFactory3.ParseSettings(i);
            ParamEnumerator k2 = m.GetKeyEnumerator();
            while (k2.MoveNext()) {
                string key = (string)k2.GetCurrent();
                // A value from the file replaces any existing property with the same key.
                SetProperty(key, (string)m.GetValue(key));
            }
        }

        /// <summary>
        /// Runs only when IncludeScriptProperties is true, and adds script-defined defaults without
        /// overriding any property that is already set.
        /// </summary>
        private void LoadDefaultProperties() {
            if (!GetBoolSettingOr(ContextKey.IncludeScriptProperties, false)) {
                return;
            }
            ItemList2<IConfigSource> g = this.GetConnectionPropertyRows();
            foreach (IConfigSource h in g) {
                string i = h.GetAttribute("info:name");
                if (i != null) {
                    // The name is lower-cased and all whitespace is removed, so "Auth Scheme" is
                    // stored as "authscheme".
                    i = StringUtil.RegexReplace(i.ToLower(), "\\s+", "");
                    if (!properties.ContainsKey(i)) {
                        string j = h.GetAttribute("info:default");
                        // A row with no default value stores "" under its name.
                        properties.Set(i, j == null ? "" : j);
                    }
                }
            }
            // Handle.Refresh runs after all defaults are stored, so it sees the completed property
            // set.
            Handle.Refresh();
        }

        /// <summary>
        /// Loads the rows of sys_connect.rsd and drops those whose info:type matches SUMMARY; the
        /// result is never null.
        /// </summary>
        internal ItemList2<IConfigSource> GetConnectionPropertyRows() {
            ItemList2<IConfigSource> g;
            try {
                ScriptMetadataProvider h = new ScriptMetadataProvider(this, null);
                g = h.LoadScriptRows("sys_connect.rsd", true);
            } catch (LogException) {
                g = null;
            }
            ItemList2<IConfigSource> i = new ItemList2<IConfigSource>();
            if (g != null) {
                foreach (IConfigSource j in g) {
                    string k = j.GetAttribute("info:type");
                    if (!StringUtil.ContainsItem("SUMMARY", k)) {
                        i.Add(j);
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Creates the store on first use, flushes it and logs the elapsed milliseconds; the
        /// success message is written only when nothing threw.
        /// </summary>
        private void ExecuteConnect() {
            long g = Clock.NowMillis();
            try {
                if (Connection == null) {
                    Connection = CreateStore();
                }
                Connection.Flush();
            } catch (Exception h) {
                WriteLog(1, LogEntry.InfoConnection, "Executed connect: Error: {0}", StringUtil.GetExceptionMessage(h));
                if (Logger != null) Logger.LogError(2, LogEntry.InfoGeneral, h);
                if (h is LogException) {
                    // A LogException is rethrown unchanged; any other exception is wrapped with
                    // ErrorCode.General.
                    throw;
                }
                throw ExceptionFactory.WrapWithOption(h, ErrorCode.General);
            }
            long i = Clock.NowMillis();
            WriteLog(4, LogEntry.InfoConnection, "Success: ({0} ms)", i - g);
        }

        /// <summary>
        /// Resets the current store and logs the timing; errors from GetStore or Reset are logged
        /// at levels 1 and 2 and not rethrown.
        /// </summary>
        private void ExecuteDisconnect() {
            long g = Clock.NowMillis();
            ConnectionCore h;
            try {
                h = GetStore();
                h.Reset();
            } catch (Exception i) {
                WriteLog(1, LogEntry.InfoConnection, "Executed sys_disconnect: Error: {0}", StringUtil.GetExceptionMessage(i));
                if (Logger != null) Logger.LogError(2, LogEntry.InfoGeneral, i);
                return;
            }
            long j = Clock.NowMillis();
            WriteLog(4, LogEntry.InfoConnection, "Executed sys_disconnect: Success: ({0} ms)", j - g);
        }

        private void ApplyCustomFunctionSetting() {
            // Custom functions stay disabled unless allowcustomfunctions is set to true.
            commands.SetAllowCustomFunctions(GetBoolSetting("allowcustomfunctions", false));
        }

        /// <summary>
        /// Creates the store only when none exists; a creation failure is logged at level 1 and
        /// Connection stays null.
        /// </summary>
        private void EnsureConnection() {
            if (Connection == null) {
                try {
                    Connection = CreateStore();
                } catch (Exception g) {
                    WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(g), new object[0]);
                }
            }
        }

        /// <summary>
        /// Picks the token store and then decides whether an external refresher is used;
        /// usesExternalRefresher ends up true only when a refresher factory is bound and
        /// OAuthRefreshContext is set.
        /// </summary>
        private void InitializeTokenStore() {
            if (tokenStoreFactory != null) {
                string g = GetStringProperty("TokenStoreContext");
                // A blank TokenStoreContext falls back to GetDefaultTokenContext before the
                // factory is called.
                if (StringUtil.IsBlank(g)) {
                    g = GetDefaultTokenContext();
                }
                tokenStore = tokenStoreFactory.Create(g);
            } else {
                tokenStore = CreateDefaultTokenStore();
            }
            if (refresherFactory != null) {
                string g = GetStringProperty("OAuthRefreshContext");
                if (StringUtil.IsBlank(g)) {
                    usesExternalRefresher = false;
                    WriteLog(1, LogEntry.InfoConnection, "Warning: OAuthRefreshContext was not set, ignoring external refresher.", new object[0]);
                } else {
                    usesExternalRefresher = true;
                }
            } else {
                usesExternalRefresher = false;
                // Without a bound refresher factory, a set OAuthRefreshContext is only warned
                // about and has no other effect.
                string g = GetStringProperty("OAuthRefreshContext");
                if (!StringUtil.IsBlank(g)) {
                    WriteLog(1, LogEntry.InfoConnection, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Replaces certificate settings that point at files with their file contents, so later
        /// code gets inline values.
        /// </summary>
        private void ConvertCertificateFiles() {
            string g = GetStringSetting("");
            if (GetCertificateHelper().IsFilePath(g)) {
                string h = GetStringSetting("OAuthJWTCertType");
                string i = NormalizeCertType(h);
                // The JWT certificate is converted only when its type normalizes to a known BLOB
                // form, e.g. "pfxfile" becomes "PFXBLOB"; with an unknown type the path is left
                // unchanged.
                if (!StringUtil.IsBlank(i)) {
                    SetModifiedProperty("OAuthJWTCertType", i);
                    byte[] j = GetCertificateHelper().ReadFile(g);
                    // The file bytes are stored Base64-encoded, which matches the BLOB type set
                    // just above.
                    SetModifiedProperty("oauthjwtcert", StringUtil.BytesToBase64(j));
                }
            }
            string h2 = GetStringSetting("SSLClientCert");
            if (GetCertificateHelper().IsFilePath(h2)) {
                string i2 = GetStringSetting("SSLClientCertType");
                string j2 = NormalizeCertType(i2);
                // Uses the same rule as the JWT certificate: no recognized SSLClientCertType means
                // no conversion.
                if (!StringUtil.IsBlank(j2)) {
                    SetModifiedProperty("SSLClientCertType", j2);
                    byte[] k = GetCertificateHelper().ReadFile(h2);
                    SetModifiedProperty("SSLClientCert", StringUtil.BytesToBase64(k));
                }
            }
            // The server certificate has no type setting; any value that is a file path is read
            // and stored as text through BytesToString.
            string i3 = GetStringSetting("SSLServerCert");
            if (GetCertificateHelper().IsFilePath(i3)) {
                byte[] j3 = GetCertificateHelper().ReadFile(i3);
                SetModifiedProperty("SSLServerCert", StringUtil.BytesToString(j3));
            }
        }

        /// <summary>
        /// Creates the CertificateHelper once per connection and reuses it on later calls.
        /// </summary>
        private CertificateHelper GetCertificateHelper() {
            CertificateHelper g;
            if (certificateHelper == null) {
                certificateHelper = new CertificateHelper(this);
            }
            g = certificateHelper;
            return g;
        }

        /// <summary>
        /// Maps the FILE and BLOB spelling of each type, ignoring case, to its BLOB name; "JKSFILE"
        /// and "jksblob" both give "JKSBLOB", and any other value gives null.
        /// </summary>
        private static string NormalizeCertType(string a) {
            if (StringHelper.EqualsIgnoreCase(a, "PFXFILE") || StringHelper.EqualsIgnoreCase(a, "PFXBLOB")) {
                return "PFXBLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "JKSFILE") || StringHelper.EqualsIgnoreCase(a, "JKSBLOB")) {
                return "JKSBLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "PEMKEY_FILE") || StringHelper.EqualsIgnoreCase(a, "PEMKEY_BLOB")) {
                return "PEMKEY_BLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "PUBLIC_KEY_FILE") || StringHelper.EqualsIgnoreCase(a, "PUBLIC_KEY_BLOB")) {
                return "PUBLIC_KEY_BLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "SSHPUBLIC_KEY_FILE") || StringHelper.EqualsIgnoreCase(a, "SSHPUBLIC_KEY_BLOB")) {
                return "SSHPUBLIC_KEY_BLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "P7BFILE") || StringHelper.EqualsIgnoreCase(a, "P7BBLOB")) {
                return "P7BBLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "PPKFILE") || StringHelper.EqualsIgnoreCase(a, "PPKBLOB")) {
                return "PPKBLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "XMLFILE") || StringHelper.EqualsIgnoreCase(a, "XMLBLOB")) {
                return "XMLBLOB";
            }
            if (StringHelper.EqualsIgnoreCase(a, "BCFKSFILE") || StringHelper.EqualsIgnoreCase(a, "BCFKSBLOB")) {
                return "BCFKSBLOB";
            }
            return null;
        }

        /// <summary>
        /// Tries three sources in order: a type from the settings created with Activator, then the
        /// raw StatementContext setting, then SqlStatement.GetContext, which is used only when
        /// nothing else supplied a context.
        /// </summary>
        private StatementContext CreateStatementContext() {
            StatementContext g = null;
            try {
                System.Type h = GetSettings().GetStatementContextType();
                if (h != null) {
                    g = (StatementContext)System.Activator.CreateInstance(h);
                }
            } catch (Exception i) {
                // A failure creating the configured type is only logged, so the raw-setting and
                // default sources are still tried.
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(i), new object[0]);
            }
            if (g == null) {
                object j = GetRawSetting(ContextKey.StatementContext);
                if (j is StatementContext) {
                    g = (StatementContext)j;
                } else {
                    // A string setting that contains the fixed marker text selects SqlEncoder; any
                    // other string falls through to the default.
                    if (j is string && StringUtil.ContainsItem("MySQL", (string)j)) {
                        g = new SqlEncoder();
                    }
                }
            }
            if (g == null) {
                g = SqlStatement.GetContext();
            }
            StatementContext k = g;
            return k;
        }

        /// <summary>
        /// Builds a new ServiceRegistry and creates each configured service in its own try, so one
        /// failing type does not stop the rest.
        /// </summary>
        private void InitializeServices() {
            serviceRegistry = new ServiceRegistry();
            try {
                // If the raw setting is not a Type, the cast throws; the error is logged and
                // Client is not assigned.
                System.Type h = (System.Type)GetRawSetting(ContextKey.ClientType);
                IClient i = h == null ? null : (IClient)System.Activator.CreateInstance(h);
                if (i != null) {
                    RegisterService(i);
                    // Initialize is called only after the client has been registered as a service.
                    i.Initialize();
                }
                serviceRegistry.Client = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
            try {
                System.Type h = (System.Type)GetRawSetting(ContextKey.HelperType);
                IHelper i = h == null ? null : (IHelper)System.Activator.CreateInstance(h);
                if (i != null) {
                    RegisterService(i);
                }
                serviceRegistry.Helper = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
            try {
                System.Type h = (System.Type)GetRawSetting(ContextKey.CacheStoreType);
                ICacheStore i = h == null ? null : (ICacheStore)System.Activator.CreateInstance(h);
                RegisterService(i);
                serviceRegistry.CacheStore = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
            try {
                object h = GetRawSetting(ContextKey.CallbackProviderType);
                // The callback and key providers are created only when the raw setting is actually
                // a Type; otherwise the registry entry is left unassigned.
                if (h is System.Type) {
                    System.Type i = (System.Type)h;
                    ICallbackProvider j = i == null ? null : (ICallbackProvider)System.Activator.CreateInstance(i);
                    RegisterService(j);
                    serviceRegistry.CallbackProvider = j;
                }
            } catch (Exception k) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(k), new object[0]);
            }
            try {
                object h = GetRawSetting(ContextKey.KeyProviderType);
                if (h is System.Type) {
                    System.Type i = (System.Type)h;
                    IKeyProvider j = i == null ? null : (IKeyProvider)System.Activator.CreateInstance(i);
                    RegisterService(j);
                    serviceRegistry.KeyProvider = j;
                }
            } catch (Exception k) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(k), new object[0]);
            }
            try {
                System.Type h = (System.Type)GetRawSetting(ContextKey.TableListType);
                TableListBase i = h == null ? null : (TableListBase)System.Activator.CreateInstance(h);
                if (i != null) {
                    RegisterService(i);
                }
                serviceRegistry.TableList = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
            try {
                System.Type h = (System.Type)GetRawSetting(ContextKey.LogManagerType);
                // With no configured type, a plain LogManager is used, so a log manager is created
                // even without configuration; DbLogManager below follows the same rule.
                ILogManager i = (h == null) ? (ILogManager)new LogManager() : (ILogManager)System.Activator.CreateInstance(h);
                if (i != null) {
                    RegisterService(i);
                }
                serviceRegistry.LogManager = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
            try {
                System.Type h = (System.Type)GetRawSetting(ContextKey.DbLogManagerType);
                IDBLogManager i = (h == null) ? (IDBLogManager)new DBLogManager() : (IDBLogManager)System.Activator.CreateInstance(h);
                if (i != null) {
                    RegisterService(i);
                }
                serviceRegistry.DbLogManager = i;
            } catch (Exception j) {
                WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(j), new object[0]);
            }
        }

        /// <summary>
        /// Each mode is parsed only when its key is present; otherwise emptyValueMode and
        /// columnMapper keep their current values.
        /// </summary>
        private void InitializeValueModes() {
            if (properties.ContainsKey("emptyvaluemode")) {
                emptyValueMode = ValueMode.ParseEmpty((string)properties.Get("emptyvaluemode"));
            }
            if (properties.ContainsKey("nullvaluemode")) {
                // The parsed null-value mode is stored in columnMapper.
                columnMapper = ValueMode.ParseNull((string)properties.Get("nullvaluemode"));
            }
        }

        /// <summary>
        /// Builds operationFilter from a .APIP path, checking the profile setting first and the
        /// location second, and does nothing once a filter exists.
        /// </summary>
        private void LoadProfile() {
            if (operationFilter == null) {
                string g = GetStringSetting("profile");
                // The extension check ignores case, so "x.apip" also matches.
                if (StringUtil.EndsWith(g, ".APIP", true)) {
                    operationFilter = new ApiProfile(g);
                } else {
                    g = GetLocation();
                    if (StringUtil.EndsWith(g, ".APIP", true)) {
                        operationFilter = new ApiProfile(g);
                    } else {
                        g = null;
                    }
                }
                if (g != null) {
                    // The filter is already set before this check, so an embedded command builder
                    // skips only the product-settings registration.
                    if (CreateCommandBuilder().IsEmbedded()) {
                        return;
                    }
                    ProductSettings h = DriverSettings.GetProductSettings();
                    if (h != null) {
                        // Stores "PROFILE=" plus the path in slot 2 of the product settings.
                        h.Set(2, "PROFILE=" + g);
                    }
                }
            }
        }

        /// <summary>
        /// Computes allowedOperations, starting from OperationFlags.AllBits and applying the
        /// ProviderPermissions list; it then strips properties or rejects settings that the
        /// resulting bits do not allow.
        /// </summary>
        private void ApplyProviderPermissions() {
            string g = GetStringSetting("ProviderPermissions");
            uint h = OperationFlags.AllBits;
            if (!StringUtil.IsBlank(g)) {
                // The list is parsed with commas as separators; "a,-b" sets the flag for a and
                // clears the flag for b.
                ConnectionStringParser i = new ConnectionStringParser(g);
                i.SetKeywordSeparator(',');
                i.SetOdbcSyntax(true);
                PageTokens j;
                while ((j = i.ParseNext()) != null) {
                    string k = StringUtil.Trim(j.Token);
                    bool l = true;
                    if (k.IndexOf('-') == 0) {
                        l = false;
                        k = StringHelper.Substring(k, 1);
                    }
                    // An unknown permission name maps to 0, the default passed here, so it changes
                    // nothing.
                    uint m = ConnectionFactory3.GetPermissionFlag(k, 0u);
                    if (l) {
                        h |= m;
                        continue;
                    }
                    h &= ~m;
                }
            }
            if (GetBoolSetting("readonly", false)) {
                // readonly clears every bit in ReadOnlyMask after the list is applied, so a listed
                // entry cannot turn those bits back on.
                h &= ~ReadOnlyMask;
            }
            allowedOperations = h;
            string k2 = GetCatalogOverride();
            // Without Bit10, a catalog override that GetTargetKind reports as kind 1 fails the
            // connection with the "Write to logfile" not-allowed message.
            if ((allowedOperations & OperationFlags.Bit10) == 0 && !StringUtil.IsBlank(k2)) {
                int l2 = ConnectionContext.GetTargetKind(k2);
                if (l2 == 1) {
                    throw ErrorFactory3.Create(ErrorCode.General, "The provider does not allow the \"{0}\" operation.", "Write to logfile");
                }
            }
            // Without Bit14, each HTTP test file property that is set is removed.
            if (!HasOperationFlag(OperationFlags.Bit14)) {
                if (!StringUtil.IsBlank(GetStringSetting("HTTPTestFile"))) {
                    RemoveMatchingProperties("HTTPTestFile".ToLower());
                }
                if (!StringUtil.IsBlank(GetStringSetting("GenerateHTTPTestFile"))) {
                    RemoveMatchingProperties("GenerateHTTPTestFile".ToLower());
                }
                if (!StringUtil.IsBlank(GetStringSetting("GenerateHTTPTestFileParams"))) {
                    RemoveMatchingProperties("GenerateHTTPTestFileParams".ToLower());
                }
                if (!StringUtil.IsBlank(GetStringSetting("GenerateHTTPTestFileStreamDir"))) {
                    RemoveMatchingProperties("GenerateHTTPTestFileStreamDir".ToLower());
                }
            }
            if (!HasOperationFlag(OperationFlags.Bit13)) {
                // Without Bit13, the local and file cache drivers refuse cachemetadata and
                // autocache when no cacheconnection is given and the cache location is on disk,
                // meaning not blank and not ":memory:".
                if (LocalCacheDriver.Matches(GetStringSetting("cachedriver")) || FileCacheDriver.Matches(GetStringSetting("cachedriver"))) {
                    if (StringUtil.IsBlank(GetStringSetting("cacheconnection"))) {
                        string l2 = GetStringSetting("cachelocation");
                        if (!StringUtil.IsBlank(l2) && !StringUtil.ContainsItem(l2, ":memory:")) {
                            if (GetBoolSetting("cachemetadata", false)) {
                                throw ErrorFactory3.Create(ErrorCode.General, "Access to the disk is denied.");
                            }
                            if (GetBoolSetting("autocache", false)) {
                                throw ErrorFactory3.Create(ErrorCode.General, "Access to the disk is denied.");
                            }
                        }
                    }
                }
                if (!StringUtil.IsBlank(GetStringSetting("RecordToFile"))) {
                    RemoveMatchingProperties("RecordToFile".ToLower());
                }
            }
        }

        /// <summary>
        /// Reads the catalog from the property named by CatalogPropertyName, or from "catalog" when
        /// no such name is set; a blank result becomes "".
        /// </summary>
        private string ResolveCatalog(bool a) {
            string g;
            string h = GetStringSetting(ContextKey.CatalogPropertyName);
            if (StringUtil.IsBlank(h)) {
                g = GetStringSetting("catalog");
            } else {
                g = GetStringSetting(h);
            }
            // With a false and no value: DefaultCatalogName is used first; failing that, unless
            // NoDefaultCatalog is set, CustomizedDefaultCatalogName; and failing that, a built-in
            // literal.
            if (!a && g == null) {
                string i = GetStringSetting(ContextKey.DefaultCatalogName);
                if (!StringUtil.IsBlank(i)) {
                    g = i;
                } else if (!GetBoolSettingOr(ContextKey.NoDefaultCatalog, false)) {
                    string k = GetStringSetting("CustomizedDefaultCatalogName");
                    if (!StringUtil.IsBlank(k)) {
                        g = k;
                    } else {
                        g = "EvdeFen";
                    }
                }
            }
            if (StringUtil.IsBlank(g)) {
                g = "";
            }
            // When IsUpperCaseIdentifiers is on, the result is upper-cased, so "sales" becomes
            // "SALES".
            if (IsUpperCaseIdentifiers() && g != null) {
                g = g.ToUpper();
            }
            string j = g;
            return j;
        }

        /// <summary>
        /// The profile's schema takes priority, then the property named by SchemaPropertyName or
        /// "schema"; only with a false does a missing schema get the fallback names.
        /// </summary>
        private string ResolveSchema(bool a) {
            string g = GetProfileSchema();
            if (g == null || g.Length <= 0) {
                string h = GetStringSetting(ContextKey.SchemaPropertyName);
                if (StringUtil.IsBlank(h)) {
                    g = GetStringSetting("schema");
                } else {
                    g = GetStringSetting(h);
                }
            }
            if (!a && g == null) {
                string h = GetStringSetting("CustomizedDefaultSchemaName");
                if (!StringUtil.IsBlank(h)) {
                    g = h;
                } else {
                    g = "MySQL";
                }
            }
            // Unlike ResolveCatalog, a blank schema is not turned into "", so with a true this can
            // return null.
            if (IsUpperCaseIdentifiers() && g != null) {
                g = g.ToUpper();
            }
            string i = g;
            return i;
        }

        /// <summary>
        /// Flattens every table's columns into one collection, in the order the key enumerator
        /// gives; a column whose alias and default expression are already present throws.
        /// </summary>
        private ColumnCollection MergeColumns(KeyedStore<string, ColumnCollection> a) {
            ColumnCollection g = new ColumnCollection();
            ParamEnumerator h = a.GetKeyEnumerator();
            while (h.MoveNext()) {
                string i = h.GetCurrent().ToString();
                ColumnCollection j = a.Get(i);
                int k = 0;
                while (k < j.Count()) {
                    ColumnDefinition l = j.GetColumnAt(k);
                    if (!g.ContainsColumn(l.AliasName(), l.DefaultExpression())) {
                        g.AddColumn(l);
                    } else {
                        throw ErrorFactory3.Create(ErrorCode.General, "The column name [{0}] already exists.", l.AliasName());
                    }

                    k++;
                }
            }
            return g;
        }

        /// <summary>
        /// Builds the result column list for a parsed statement by going through its select items;
        /// g maps lower-case table names or aliases to their columns.
        /// </summary>
        private ColumnCollection ResolveSelectColumns(SqlStatement2 a, KeyedStore<string, ColumnCollection> g) {
            ColumnCollection h = new ColumnCollection();
            BufferList<Clause> i = a.GetSelectItems();
            foreach (Clause j in i) {
                // An ArgumentPlaceholder item assigns h rather than adding to it; with no source
                // it uses the main table's columns, or every table merged when that table is not
                // in g.
                if (j is ArgumentPlaceholder) {
                    ObjectName k = j.GetSource();
                    if (k == null) {
                        string l = a.GetTable() == null ? null : a.GetTable().GetName().ToLower();
                        if (l == null || !g.ContainsKey(l)) {
                            h = MergeColumns(g);
                        } else {
                            h = g.Get(l);
                        }
                    } else {
                        // A placeholder whose source names an unknown table leaves h unchanged.
                        if (g.ContainsKey(k.GetName().ToLower())) {
                            h = g.Get(k.GetName().ToLower());
                        }
                    }
                } else if (j is ColumnExpression) {
                    // A plain column is looked up in the main table, or in the table its
                    // qualifier's alias resolves to; a column that is not found adds nothing.
                    ObjectName k = j.GetSource();
                    ColumnDefinition l = null;
                    string m = j.GetName();
                    if (k == null) {
                        string n = a.GetTable() == null ? null : a.GetTable().GetName().ToLower();
                        if (n != null && g.ContainsKey(n)) {
                            ColumnCollection o = g.Get(n);
                            if (((IndexedList<ColumnDefinition>)o).ContainsKey(m)) {
                                l = o.GetColumnByName(m);
                            }
                        }
                    } else {
                        string n = a.ResolveAlias(k.GetName()).ToLower();
                        if (g.ContainsKey(n)) {
                            ColumnCollection o = g.Get(n);
                            if (((IndexedList<ColumnDefinition>)o).ContainsKey(a.CreateColumnRef(k.GetPrefix(), m).GetName())) {
                                l = o.GetColumnByName(a.CreateColumnRef(k.GetPrefix(), m).GetName());
                            }
                        }
                    }
                    if (l != null) {
                        // Copies the found definition and swaps in the select item's alias,
                        // keeping all other metadata.
                        h.AddColumn(new ColumnDefinition(l.Ordinal(), l.Name(), l.TypeName(), l.TableName(), j.GetAlias(), l.Precision(), l.Scale(), l.Length(), l.Digits(), l.Rank(), l.IsUnsigned(), l.IsAutoIncrement(), l.IsKey(), l.IsUnique(), l.IsHidden(), l.IsReadOnly(), l.IsExpression(), l.CollationName(), l.Remarks(), AttributeHelpers.PairsOf(l)));
                    }
                } else {
                    // For any other item, the expression is evaluated against a cursor over the
                    // columns it references, and a column is built with only its alias and the
                    // inferred type, length, digits and rank.
                    ColumnAccessor o = this.GetDefaultSettings().GetAccessor(j);
                    ColumnCollection p = new ColumnFilter(g).Apply(j);
                    CommandCursor q = new CommandCursor(this, a, p.GetAllColumns());
                    ColumnMetadata r = o.Evaluate(q);
                    ColumnDefinition s = new ColumnDefinition(0, null, null, null, j.GetAlias(), TypeCodeMapper.ToDataType(r.DataType), 0, r.Length, r.Digits, r.Rank, false, false, false, false, false, false, false, null, null, (IList<string>)null);
                    h.AddColumn(s);
                }
            }
            return h;
        }
    }
}
