/*
 * Manages OAuth tokens for a connection. It decides whether OAuth applies, reads a stored 'oauth'
 * entry under a process-wide lock, judges the token's age, and runs the GetOAuthAccessToken.rsb or
 * RefreshOAuthAccessToken.rsb script when a token must be fetched or renewed. Authenticate is the
 * main path: it checks the scheme and initiate mode, loads the persisted settings through
 * ReadStoredSettings and grades them with GetTokenState. AcquireToken then picks a refresh, a new
 * request or no request and writes the store back. Values move between plain keys and their
 * '_persist_' counterparts through CopySettings, driven by the persistedKeys map and the
 * IValueSource adapters.
 */
using System;
using System.Collections;

namespace ConnectionProperties {
    internal class OAuthManager : IDictionaryReader {
        /// <summary>
        /// Static object that WaitForTokenLease hands to StringUtil2.k on each pass of its loop;
        /// nothing else in this class uses it.
        /// </summary>
        private static Object WaitMonitor;
        /// <summary>
        /// Adapts this manager's own settings to IValueSource, so CopySettings can read plain or
        /// '_persist_' keys through GetSetting; a missing setting comes back as an empty string,
        /// never null.
        /// </summary>
        public sealed class SettingsValueSource : IValueSource {
            private OAuthManager owner;
            public SettingsValueSource(OAuthManager manager) : base() {
                owner = manager;
            }

            public string GetValue(string name) {
                string value = owner.GetSetting(name);
                return value;
            }
        }

        /// <summary>
        /// Adapts the first result row of a token script to IValueSource; RequestToken and
        /// ReadDictionary wrap rows.Kf(0) in it before CopySettings reads the response fields.
        /// </summary>
        public sealed class ResponseValueSource : IValueSource {
            private IStringList row;
            public ResponseValueSource(IStringList response) : base() {
                row = response;
            }

            public string GetValue(string name) {
                string value = row.UE(name);
                return value;
            }
        }

        /// <summary>
        /// Adapts an IDictionary to IValueSource; each value is cast to string, so a non-string
        /// entry throws InvalidCastException in GetValue.
        /// </summary>
        public sealed class DictionaryValueSource : IValueSource {
            private IDictionary values;
            public DictionaryValueSource(IDictionary source) : base() {
                values = source;
            }

            public string GetValue(string name) {
                string value = (string)values[name];
                return value;
            }
        }


        /// <summary>
        /// Name lookup that CopySettings pulls values from; the three nested adapters implement it,
        /// and ReadDictionary returns one of them.
        /// </summary>
        public interface IValueSource {
            string GetValue(string name);
        }

        /// <summary>
        /// Pairs of (header, algorithm name): each even slot holds text a stored entry may start
        /// with, and the next odd slot holds the algorithm that ParseSettings hands to
        /// CreateCipher.
        /// </summary>
        public static String[] EncryptionPrefixes;
        /// <summary>
        /// Static lock, so Authenticate and ResetStoredToken are serialized across every
        /// OAuthManager instance in the process, not just per connection.
        /// </summary>
        static private Object SyncRoot;
        /// <summary>
        /// Lists filled by the static constructor: IsOAuthScheme consults OAuthSchemes,
        /// UsesAutomaticAuth consults AutomaticSchemes and AutomaticGrantTypes, and Authenticate
        /// also checks grant types against AutomaticGrantTypes.
        /// </summary>
        static private readonly String[] OAuthSchemes;
        static private readonly String[] AutomaticSchemes;
        static private readonly String[] AutomaticGrantTypes;
        protected internal DataConnection connection;
        private MetadataSource metadataSource;
        /// <summary>
        /// Store read and write errors are always reported; an exception is thrown only when both
        /// this flag and throwOnStoreError are true, otherwise the failure stays a warning and
        /// processing continues.
        /// </summary>
        private Boolean storeErrorsEnabled = true;
        private Boolean throwOnStoreError = true;
        /// <summary>
        /// Set to 1 by the constructor; Authenticate asks only for a client id when it is 2, 3 or
        /// 4, and for both id and secret otherwise.
        /// </summary>
        private int oauthFlow;
        /// <summary>
        /// Registers persisted/plain key pairs through w: the expiry and timestamp pairs always,
        /// then one '_persist_'-prefixed pair per entry of the 'ado' handle whose p(13) value gets
        /// a gM match with 'true', named from p(0) after StringUtil2.Mo.
        /// </summary>
        static private void RegisterPersistedKeys(ConnectionProperties2<System.String, System.String> keys) {
            keys.w("_persist_oauthexpiresin", "oauthexpiresin");
            keys.w("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            for (ProviderHandle handle = DriverConfig.OpenHandle("ado"); handle.a(); ) {
                String name = StringUtil2.Mo(handle.p(0));
                String persisted = handle.p(13);
                if (StringUtil2.gM(persisted, "true")) {
                    keys.w("_persist_" + name, name);
                }
            }
        }

        private String[] extraOAuthSchemes = null;
        /// <summary>
        /// Persisted-to-plain key map built once per instance; SerializeSettings, ResetStoredToken
        /// and CopySettings all walk it, so only keys registered here are saved, cleared or copied.
        /// </summary>
        protected internal ConnectionProperties2<String, String> persistedKeys;
        /// <summary>
        /// Re-entry guard for IsOAuthEnabled: while it is set, a nested call reports OAuth as
        /// disabled instead of running the check again.
        /// </summary>
        protected internal Boolean inInitiateCheck = false;
        /// <summary>
        /// When true, WriteStoredSettings encrypts even without an OAuthEncryptKey, and
        /// NeedsReencryption expects a PASSWORD-cipher file.
        /// </summary>
        protected internal Boolean encryptSettings = true;
        /// <summary>
        /// Set by ForceRefresh; makes GetTokenState report Missing even when an access token
        /// exists, and the locked part of Authenticate clears it near its end.
        /// </summary>
        protected internal Boolean forceRefresh = false;
        /// <summary>
        /// Resolves the data connection from either handle type, then builds the persisted-key map
        /// and reads the encryption, store-error and extra-scheme options; connection must be
        /// assigned before those option reads.
        /// </summary>
        public OAuthManager(ConnectionHandle handle) : base() {
            if ((handle is DataConnection)) {
                connection = (DataConnection)handle;
            }
            else if ((handle is BaseConnection)) {
                connection = ((BaseConnection)handle).Mc();
            }
            oauthFlow = 1;
            persistedKeys = new ConnectionProperties2<String, String>();
            RegisterPersistedKeys(persistedKeys);
            encryptSettings = connection.JZ("EncryptOAuthSettings", true);
            throwOnStoreError = connection.JZ("ThrowsTokenStoreException", connection.GetBoolOption((ConfigOption)193));
            extraOAuthSchemes = connection.GetStringArrayOptionOrDefault((ConfigOption)43, null);
        }
        /// <summary>
        /// Runs Authenticate only when IsOAuthEnabled agrees; Authenticate repeats that check
        /// itself.
        /// </summary>
        public void RefreshIfNeeded() {
            if (IsOAuthEnabled()) {
                Authenticate();
            }
        }
        /// <summary>
        /// Wipes the persisted token state: under SyncRoot and the store's 'oauth' lock, every
        /// registered '_persist_' key is set to an empty string and the store is rewritten with
        /// force. Does nothing when there is no store or no 'oauth' entry.
        /// </summary>
        public void ResetStoredToken() {
            lock (SyncRoot) {
                IPathStore store = connection.G();
                if (store == null || !store.Contains("oauth")) {
                    return;
                }
                // GetTimeout is scaled by 1000 before it is passed to SetCount; for example, a
                // timeout of 30 becomes 30000.
                Int32 timeout = connection.GetTimeout() * 1000;
                try {
                    Int64 lockStart = Clock.a();
                    store.SetCount("oauth", timeout);
                    Int64 lockEnd = Clock.a();
                    connection.YM(4, LogCategory.y, "acquireLock operation took {0} ms", new Object[]{lockEnd - lockStart});
                    IBoxedSource keys = persistedKeys.k();
                    while (keys.HasValue()) {
                        String key = (String)keys.GetBoxed();
                        connection.SetConnectionProperty(key, "");
                    }
                    // force=true makes WriteStoredSettings write even when the serialized content
                    // has zero length, so the old entry is always overwritten.
                    WriteStoredSettings(store, true);
                } finally {
                    // The release runs in finally, so the entry taken by SetCount (the call timed
                    // as acquireLock) is released even if clearing or writing throws.
                    Int64 releaseStart = Clock.a();
                    store.Remove("oauth");
                    Int64 releaseEnd = Clock.a();
                    connection.YM(4, LogCategory.y, "releaseLock operation took {0} ms", new Object[]{releaseEnd - releaseStart});
                }
            }
        }

        /// <summary>
        /// OAuth applies only when option 178 reads '*' or 'Always' and GetInitiateMode is
        /// non-zero. With '*', the metadata source must also find GetOAuthAccessToken.rsb. Any
        /// other mode returns false.
        /// </summary>
        protected internal Boolean IsOAuthEnabled() {
            // A call made while a check is already in progress returns false at once instead of
            // re-running the check.
            if (inInitiateCheck) {
                return false;
            }
            try {
                inInitiateCheck = true;
                String mode = connection.GetStringOption((ConfigOption)178);
                if (("*".Equals(mode) || "Always".Equals(mode))) {
                    Int32 initiate = GetInitiateMode();
                    Boolean enabled = false;
                    if (initiate != 0) {
                        enabled = true;
                    }
                    if (enabled && !"Always".Equals(mode)) {
                        RequestHandle script = GetMetadataSource().y("GetOAuthAccessToken.rsb");
                        if (script == null) {
                            enabled = false;
                        }
                    }
                    return enabled;
                }
            } finally {
                // Cleared in finally, so a throw from GetInitiateMode (an invalid InitiateOAuth
                // value) does not leave the guard stuck on.
                inInitiateCheck = false;
            }
            return false;
        }

        /// <summary>
        /// Reads the 'oauth' entry, parses and decrypts it, and sets every parsed key on the
        /// connection; cipherName[0] receives the algorithm found in the header. Returns null when
        /// there is no store or no entry, or when the content fails the Ak check.
        /// </summary>
        private ConnectionProperties2<String, String> ReadStoredSettings(String[] cipherName, IPathStore store) {
            if (store == null || !store.Contains("oauth")) {
                return null;
            }
            String content = null;
            try {
                Int64 readStart = Clock.a();
                content = store.GetValue("oauth");
                Int64 readEnd = Clock.a();
                connection.YM(4, LogCategory.y, "readToken operation took {0} ms", new Object[]{readEnd - readStart});
            } catch (System.Exception error) {
                connection.YM(2, LogCategory.y, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new Object[]{StringUtil2.IY(error)});
                // On a read error the content stays null and goes on to the Ak check below, unless
                // both error flags make this throw.
                if (storeErrorsEnabled && throwOnStoreError) {
                    throw Resources2.o("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", error, new Object[]{StringUtil2.IY(error)});
                }
            }
            if (!StringUtil2.Ak(content)) {
                String encryptKey = GetSetting("OAuthEncryptKey");
                ConnectionProperties2<System.String, System.String> settings = ParseOAuthSettings(content, encryptKey, cipherName);
                IBoxedSource keys = settings.k();
                while (keys.HasValue()) {
                    String key = (String)keys.GetBoxed();
                    // Each parsed pair is set on the connection as well as being returned to the
                    // caller.
                    connection.SetConnectionProperty(key, settings.t(key));
                }
                return settings;
            }
            return null;
        }
        /// <summary>
        /// Serializes the registered persisted keys and writes them to the 'oauth' entry.
        /// Encryption applies when encryptSettings is on or an OAuthEncryptKey passes the Ak check,
        /// and always asks CreateCipher for AES256PKNEW. CreateCipher switches to its PASSWORD
        /// cipher when the key fails its check.
        /// </summary>
        private void WriteStoredSettings(IPathStore store, Boolean force) {
            if (store == null) {
                return;
            }
            String encryptKey = GetSetting("OAuthEncryptKey");
            cve cipher = null;
            if (encryptSettings || !StringUtil2.Ak(encryptKey)) {
                cipher = CreateCipher("AES256PKNEW", encryptKey);
            }
            String content = SerializeSettings();
            if (cipher != null) {
                try {
                    // The header has the same 'encrypted:<name>:' shape as the EncryptionPrefixes
                    // entries, with the name taken from fK, so ParseSettings can pick the
                    // algorithm when reading back; ff runs in finally even if KE throws.
                    content = "encrypted:" + cipher.fK() + ":" + cipher.KE(content);
                } finally {
                    cipher.ff();
                }
            }
            try {
                // Without force, zero-length content is not written, and any existing entry stays
                // in place.
                if (content.Length > 0 || force) {
                    Int64 writeStart = Clock.a();
                    store.SetValue("oauth", content);
                    Int64 writeEnd = Clock.a();
                    connection.YM(4, LogCategory.y, "writeToken operation took {0} ms", new Object[]{writeEnd - writeStart});
                }
            } catch (System.Exception error) {
                connection.YM(2, LogCategory.y, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new Object[]{StringUtil2.IY(error)});
                // Same policy as reading: the error is always reported, and thrown only when both
                // error flags are true.
                if (storeErrorsEnabled && throwOnStoreError) {
                    throw Resources2.o("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", error, new Object[]{StringUtil2.IY(error)});
                }
            }
        }

        /// <summary>
        /// Public wrappers over ParseSettings; they differ only in the file label shown in the
        /// decryption error message.
        /// </summary>
        public static ConnectionProperties2<String, String> ParseOAuthSettings(String content, String key, String[] cipherName) {
            ConnectionProperties2<System.String, System.String> settings = ParseSettings(content, key, cipherName, "OAuthSettings");
            return settings;
        }
        public static ConnectionProperties2<String, String> ParseCredentials(String content, String key, String[] cipherName) {
            ConnectionProperties2<System.String, System.String> settings = ParseSettings(content, key, cipherName, "Credentials");
            return settings;
        }
        /// <summary>
        /// Decrypts the content when it starts with a known header, then parses it as key=value
        /// lines into a new map. cipherName is an out slot: cipherName[0] gets the matched
        /// algorithm and is left untouched when no header matches.
        /// </summary>
        private static ConnectionProperties2<String, String> ParseSettings(String content, String key, String[] cipherName, String fileLabel) {
            cve cipher = null;
            // Headers differ right after the algorithm name: 'encrypted:AES256:' cannot match
            // 'encrypted:AES256PK:...' because ':' meets 'P'. At most one entry matches, and the
            // loop stops there. PASSWORD files are opened without the supplied key.
            for (Int32 i = 0; i < EncryptionPrefixes.Length; i += 2) {
                if (content.StartsWith(EncryptionPrefixes[i])) {
                    cipherName[0] = EncryptionPrefixes[i + 1];
                    if (cipherName[0].Equals("PASSWORD")) {
                        cipher = CreateCipher(EncryptionPrefixes[i + 1], (String)null);
                    }
                    else {
                        cipher = CreateCipher(EncryptionPrefixes[i + 1], key);
                    }
                    break;
                }
            }
            if (cipher != null) {
                // The header named a keyed algorithm, but the cipher's fK reports PASSWORD, as
                // after CreateCipher's PASSWORD branch. The error is raised before any decryption
                // is tried.
                if (!cipherName[0].Equals("PASSWORD") && cipher.fK().Equals("PASSWORD")) {
                    throw Resources2.X("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new Object[]{fileLabel});
                }
                try {
                    String encrypted = StringSlicer.S(content, "encrypted:".Length);
                    // Looks for the ':' after the marker; when the text before it gets a
                    // StringSlicer.C match with the cipher's fK, only the part after that colon
                    // goes to Kc.
                    Int32 separator = encrypted.IndexOf(":");
                    if (separator > -1) {
                        String prefix = StringSlicer.G(encrypted, 0, separator);
                        if (StringSlicer.C(prefix, cipher.fK())) {
                            encrypted = StringSlicer.S(encrypted, separator + 1);
                        }
                    }
                    // A wrong key can still yield text, so IsValidDecryption screens the result;
                    // ff runs in finally either way.
                    content = cipher.Kc(encrypted);
                    if (!IsValidDecryption(content)) {
                        throw Resources2.X("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new Object[]{fileLabel});
                    }
                } finally {
                    cipher.ff();
                }
            }
            else if (StringUtil2.S(content, "encrypted:", true)) {
                // Content that gets a StringUtil2.S match with 'encrypted:' but matched none of
                // the known headers is rejected with the same error.
                throw Resources2.X("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new Object[]{fileLabel});
            }
            ConnectionProperties2<System.String, System.String> settings = new ConnectionProperties2<System.String, System.String>();
            Int32 lineStart = 0;
            Int32 lineEnd = lineStart;
            // Splits on whichever of '\r' or '\n' comes first, so '\n', '\r' and '\r\n' endings
            // all work; a '\r\n' pair yields an empty line between them, which has no '=' and is
            // skipped.
            while (true) {
                Int32 carriageReturn = content.IndexOf('\r', lineStart);
                Int32 lineFeed = content.IndexOf('\n', lineStart);
                if (carriageReturn == -1) {
                    lineEnd = lineFeed;
                }
                else if (lineFeed == -1) {
                    lineEnd = carriageReturn;
                }
                else {
                    lineEnd = System.Math.Min(carriageReturn, lineFeed);
                }
                // No terminator is left: the remaining tail becomes the last line, or the loop
                // ends once lineStart has reached the end.
                if (lineEnd == -1) {
                    if (lineStart < content.Length) {
                        lineEnd = content.Length;
                    }
                    else {
                        break;
                    }
                }
                String line = StringSlicer.G(content, lineStart, lineEnd).Trim();
                // The split point is the first '=' of the trimmed line; lines without '=' add
                // nothing.
                Int32 equals = line.IndexOf("=");
                if (equals != -1) {
                    String name = StringSlicer.G(line, 0, equals);
                    String value = StringSlicer.S(line, equals + 1);
                    settings.w(name, value);
                }
                // lineEnd + 1 steps past one terminator character; the loop ends only through the
                // break above.
                lineStart = lineEnd + 1;
            }
            return settings;
        }
        /// <summary>
        /// Screens decrypted text. Content that passes the Ak check is accepted, and so is content
        /// below U+0080. Content with any character at or above U+0080 is accepted only if it
        /// contains '_persist_'. For example, 'k=v' passes, while text with a U+00E9 and no
        /// '_persist_' fails.
        /// </summary>
        public static Boolean IsValidDecryption(String content) {
            if (StringUtil2.Ak(content)) {
                return true;
            }
            Boolean hasHighChars = false;
            for (Int32 i = 0; i < content.Length; i++) {
                if ((content[i] >= '\u0080')) {
                    hasHighChars = true;
                    break;
                }
            }
            if (hasHighChars) {
                return content.IndexOf("_persist_") > -1;
            }
            else {
                return true;
            }
        }
        /// <summary>
        /// Builds one 'key=value' line per registered persisted key whose current setting passes
        /// the Ak check, each ended with Environment.NewLine; ParseSettings accepts those line
        /// endings when reading back.
        /// </summary>
        private String SerializeSettings() {
            SqlBuilder builder = new SqlBuilder();
            String newLine = System.Environment.NewLine;
            IBoxedSource keys = persistedKeys.k();
            while (keys.HasValue()) {
                String key = (String)keys.GetBoxed();
                if (!StringUtil2.Ak(GetSetting(key))) {
                    builder.Av(key).Av("=").Av(GetSetting(key)).Av(newLine);
                }
            }
            return builder.ToString();
        }
        public void Authenticate() {
            Authenticate((RequestFlags)2);
        }
        /// <summary>
        /// Returns early for flags 3, when OAuth is off, and for non-OAuth schemes other than
        /// 'auto'. It also returns for 'auto' when alternate credentials exist and EnforceOAuth is
        /// off. Otherwise, under SyncRoot, it reads the store and checks the client settings. It
        /// fetches or rewrites only when the token is not Valid, REFRESH mode needs seeding, or the
        /// stored cipher is outdated.
        /// </summary>
        public void Authenticate(RequestFlags flags) {
            if (flags == (RequestFlags)3 || !IsOAuthEnabled()) {
                return;
            }
            String scheme = connection.Mx("");
            if (StringUtil2.Ak(scheme)) {
                scheme = "auto";
            }
            if (!IsOAuthScheme(scheme)) {
                if (!StringUtil2.gM(scheme, "auto")) {
                    return;
                }
                // EnforceOAuth defaults to false; when it is set, OAuth goes ahead under 'auto'
                // even with alternate credentials present, and empty user and password values are
                // passed to JR first.
                Boolean enforce = StringUtil2.ga(GetSetting("EnforceOAuth"), false);
                if (!enforce && HasAlternateCredentials()) {
                    return;
                }
                if (enforce) {
                    connection.JR("user", "");
                    connection.JR("password", "");
                }
            }
            // Everything from reading the stored entry to writing it back runs under the
            // process-wide SyncRoot lock.
            lock (SyncRoot) {
                IPathStore store = connection.G();
                String[] cipherName = new String[1];
                // First read, outside the store lock; its cipherName feeds NeedsReencryption
                // below, and its result decides whether REFRESH mode must seed the store.
                ConnectionProperties2<System.String, System.String> stored = ReadStoredSettings(cipherName, store);
                Int32 initiate = GetInitiateMode();
                // InitiateOAuth OFF (mode 0) ends here, after the stored values have already been
                // set on the connection.
                if (initiate == 0) {
                    return;
                }
                String clientId = GetSetting("oauthclientid");
                String clientSecret = GetSetting("oauthclientsecret");
                // A flow counts as automatic when the grant-type setting or option 81 gets a gF
                // hit in AutomaticGrantTypes, or UsesAutomaticAuth agrees. Automatic flows need no
                // client id or secret, and once Expired or ExpiringSoon they get a promptless new
                // token rather than a refresh.
                Boolean automatic = StringUtil2.gF(AutomaticGrantTypes, GetSetting("oauthgranttype")) || StringUtil2.gF(AutomaticGrantTypes, (String)connection.GetOption((ConfigOption)81)) || UsesAutomaticAuth((ConnectionHandle)connection) || (StringUtil2.gM("auto", GetSetting("")) && (!StringUtil2.Ak(GetSetting("")) && oauthFlow != 2));
                Boolean clientOptional = connection.GetBoolOption((ConfigOption)65);
                Boolean preferPersisted = StringUtil2.ga(GetSetting("PreferPersistedTokens"), false);
                SettingsValueSource settings = new SettingsValueSource(this);
                // Flows 2 to 4 need only a client id, and other flows need both id and secret. In
                // either case clientOptional (option 65) or an automatic flow waives the
                // requirement. Under 'auto', a configured alternate-credential list turns the
                // failure into a silent return instead of an exception.
                if (oauthFlow == 2 || oauthFlow == 3 || oauthFlow == 4) {
                    if (!(clientId.Length > 0 || clientOptional || automatic)) {
                        Boolean hasAlternate = HasAlternateCredentialKeys();
                        if (hasAlternate && StringUtil2.gM(scheme, "auto")) {
                            return;
                        }
                        throw Resources2.X("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new Object[0]);
                    }
                }
                else if (!(clientId.Length > 0 && clientSecret.Length > 0 || clientOptional || automatic)) {
                    Boolean hasAlternate = HasAlternateCredentialKeys();
                    if (hasAlternate && StringUtil2.gM(scheme, "auto")) {
                        return;
                    }
                    throw Resources2.X("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new Object[0]);
                }
                // REFRESH mode (initiate 2) with nothing stored copies the plain OAuth settings
                // into their '_persist_' keys, so the values given as settings become the
                // persisted state.
                Boolean initialize = (stored == null || stored.j() == 0) && initiate == 2;
                if (initialize) {
                    CopySettings(settings, CopyMode.ToPersisted);
                }
                TokenState state = GetTokenState();
                connection.YM(5, LogCategory.y, "AuthToken is {0}, created at {1}, expired in {2} s.", new Object[]{state, GetTokenTimestamp(), GetExpiresIn()});
                // The refresh path is skipped only when the token is Valid, no seeding was needed
                // and the stored cipher already matches the current encryption settings.
                if (!(state == TokenState.Valid && !initialize && !NeedsReencryption(cipherName))) {
                    // With no store or no 'oauth' entry there is nothing to lock, so the token is
                    // acquired directly without lease waiting, and the persisted values are copied
                    // back to the plain keys.
                    if (store == null || !store.Contains("oauth")) {
                        if (preferPersisted) {
                            CopySettings(settings, CopyMode.FromPersisted);
                        }
                        AcquireToken(state, automatic, false, store);
                        CopySettings(settings, CopyMode.FromPersisted);
                        return;
                    }
                    // Same scaling as ResetStoredToken; for example, a timeout of 15 gives 15000
                    // for SetCount.
                    Int32 timeout = connection.GetTimeout() * 1000;
                    Int64 lockStart = Clock.a();
                    store.SetCount("oauth", timeout);
                    Int64 lockEnd = Clock.a();
                    connection.YM(5, LogCategory.y, "AuthToken is {0}, created at {1}, expired in {2} s.", new Object[]{state, GetTokenTimestamp(), GetExpiresIn()});
                    try {
                        // Re-read under the store lock, because the entry may have changed between
                        // the first read and taking the lock; the seeding decision is made again
                        // from this copy.
                        stored = ReadStoredSettings(cipherName, store);
                        initialize = (stored == null || stored.j() == 0) && initiate == 2;
                        if (initialize) {
                            CopySettings(settings, CopyMode.ToPersisted);
                        }
                        // A Valid token stored under an outdated cipher is only rewritten with the
                        // current encryption; no token request is made.
                        if (state == TokenState.Valid && NeedsReencryption(cipherName)) {
                            initialize = false;
                            WriteStoredSettings(store, false);
                        }
                        else {
                            // The state is re-evaluated from the values just re-read; if it is
                            // still not Valid, AcquireToken runs with lease waiting on.
                            state = GetTokenState();
                            connection.YM(5, LogCategory.y, "AuthToken created at {}, expired in {}", new Object[]{GetTokenTimestamp(), GetExpiresIn()});
                            if (state != TokenState.Valid) {
                                if (preferPersisted) {
                                    CopySettings(settings, CopyMode.FromPersisted);
                                }
                                initialize = false;
                                AcquireToken(state, automatic, true, store);
                            }
                        }
                        // Reached only when seeding happened and the re-read token is Valid;
                        // AcquireToken then makes no request and just writes the seeded values.
                        if (initialize) {
                            AcquireToken(state, automatic, false, store);
                        }
                    } finally {
                        // The release runs in finally, so the store entry is released even when a
                        // token request throws.
                        Int64 releaseStart = Clock.a();
                        store.Remove("oauth");
                        Int64 releaseEnd = Clock.a();
                        connection.YM(4, LogCategory.y, "releaseLock operation took {0} ms", new Object[]{releaseEnd - releaseStart});
                    }
                }
                // Clears a pending ForceRefresh flag at the end of the locked path.
                if (forceRefresh) {
                    forceRefresh = false;
                }
                // Final copy from '_persist_' keys to plain keys, so plain settings show the
                // current token whether or not a request ran.
                CopySettings(settings, CopyMode.FromPersisted);
            }
        }
        /// <summary>
        /// Waits for OAuthTokenLeaseTime (default 2000), measured as a difference of Clock.a
        /// values, repeating the WaitMonitor call until that much has passed; zero or below skips
        /// the wait.
        /// </summary>
        private void WaitForTokenLease() {
            Int32 leaseTime = StringUtil2.gK(GetSetting("OAuthTokenLeaseTime"), 2000);
            if (leaseTime <= 0) {
                return;
            }
            Int64 start = Clock.a();
            while (Clock.a() - start < leaseTime) {
                StringUtil2.k(WaitMonitor, 50, true);
            }
        }
        /// <summary>
        /// Missing or Unknown with a refresh token refreshes. Missing without one requests a new
        /// token if allowed. Expired or ExpiringSoon tries, in order, a promptless request for
        /// automatic flows, a refresh token, then a prompting request in GETANDREFRESH mode. Every
        /// case but the one returning early ends with a store write.
        /// </summary>
        private void AcquireToken(TokenState state, Boolean automatic, Boolean waitForLease, IPathStore store) {
            Int32 initiate = GetInitiateMode();
            String refreshToken = GetRefreshToken();
            // A new token may be requested in GETANDREFRESH mode, or in REFRESH mode only when an
            // OAuthVerifier setting is present.
            Boolean canRequest = (initiate == 1 || initiate == 2 && !StringUtil2.Ak(GetSetting("OAuthVerifier")));
            if ((state == TokenState.Missing || state == TokenState.Unknown) && refreshToken.Length > 0) {
                // Lease waiting happens only on the locked path (waitForLease true), and only for
                // Unknown here and ExpiringSoon below, never for Missing or Expired.
                if (waitForLease && state == TokenState.Unknown) {
                    WaitForTokenLease();
                }
                RefreshOrRenew(initiate);
            }
            else if (state == TokenState.Missing && canRequest) {
                RequestNewToken(automatic);
            }
            else if (state == TokenState.Expired || state == TokenState.ExpiringSoon) {
                Boolean wait = waitForLease && state == TokenState.ExpiringSoon;
                if (automatic) {
                    if (wait) {
                        WaitForTokenLease();
                    }
                    RequestNewToken(true);
                }
                else if (refreshToken.Length > 0) {
                    if (wait) {
                        WaitForTokenLease();
                    }
                    RefreshOrRenew(initiate);
                }
                else if (initiate == 1) {
                    if (wait) {
                        WaitForTokenLease();
                    }
                    RequestNewToken(false);
                }
            }
            else if (state == TokenState.Unknown) {
                // Unknown with no refresh token returns without touching the store; Valid, and
                // states where no branch acts, fall through to the write below.
                return;
            }
            WriteStoredSettings(store, false);
        }
        /// <summary>
        /// Refreshes the token. In GETANDREFRESH mode (1), a refresh failure is followed by a new
        /// token request; otherwise the exception is rethrown with its stack intact.
        /// </summary>
        private void RefreshOrRenew(Int32 initiate) {
            try {
                RefreshToken();
            } catch (System.Exception error) {
                if (initiate == 1) {
                    connection.GetLogger().YO(1, LogCategory.y, error);
                    connection.YM(1, LogCategory.y, "Failed refreshing access token, attempting to get a new token.", new Object[0]);
                    RequestNewToken(false);
                }
                else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Prefers the '_persist_' key and falls back to the plain key when the persisted value has
        /// zero length; GetSetting maps null to an empty string, so the Length check never meets
        /// null.
        /// </summary>
        private String GetPersistedOrPlain(String persistedKey, String plainKey) {
            String value = GetSetting(persistedKey);
            if (value.Length <= 0) {
                value = GetSetting(plainKey);
            }
            return value;
        }
        private String GetAccessToken() {
            String value = GetPersistedOrPlain("_persist_oauthaccesstoken", "oauthaccesstoken");
            return value;
        }
        private String GetExpiresIn() {
            String value = GetPersistedOrPlain("_persist_oauthexpiresin", "oauthexpiresin");
            return value;
        }
        private String GetTokenTimestamp() {
            String value = GetPersistedOrPlain("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            return value;
        }
        private String GetRefreshToken() {
            String value = GetPersistedOrPlain("_persist_oauthrefreshtoken", "oauthrefreshtoken");
            return value;
        }
        private String GetRefreshContext() {
            String value = GetPersistedOrPlain("_persist_oauthrefreshcontext", "oauthrefreshcontext");
            return value;
        }
        /// <summary>
        /// Maps InitiateOAuth to 0 (off), 1 (get and refresh) or 2 (refresh only). Automatic
        /// authentication forces 1. Otherwise, in order: Ak or OFF gives 0, GETANDREFRESH 1,
        /// REFRESH 2, '1'/'y'/'yes'/'true' 1, '0'/'n'/'no'/'false' 0, and any other value throws
        /// ConnectionException.
        /// </summary>
        protected internal Int32 GetInitiateMode() {
            String mode = GetSetting("initiateoauth");
            if (UsesAutomaticAuth((ConnectionHandle)connection)) {
                return 1;
            }
            if (StringUtil2.Ak(mode) || StringSlicer.C(mode, "OFF")) {
                return 0;
            }
            if (StringSlicer.C(mode, "GETANDREFRESH")) {
                return 1;
            }
            if (StringSlicer.C(mode, "REFRESH")) {
                return 2;
            }
            if (StringSlicer.C(mode, "1") || StringSlicer.C(mode, "y") || StringSlicer.C(mode, "yes") || StringSlicer.C(mode, "true")) {
                return 1;
            }
            else if (mode.Equals("0") || StringSlicer.C(mode, "n") || StringSlicer.C(mode, "no") || StringSlicer.C(mode, "false")) {
                // '0' is matched with plain Equals, while the other values go through
                // StringSlicer.C.
                return 0;
            }
            else {
                throw Resources2.X("ConnectionException", "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", new Object[]{mode});
            }
        }
        private String GetVerifier() {
            String value = GetSetting("oauthverifier");
            return value;
        }
        /// <summary>
        /// Central setting lookup: a null from Mx becomes an empty string, so callers can use
        /// Length without null checks.
        /// </summary>
        protected internal String GetSetting(String name) {
            String value = connection.Mx(name);
            String result = (value == null) ? "" : value;
            return result;
        }
        /// <summary>
        /// Only asks whether option 190 passes the Ak check; HasAlternateCredentials goes further
        /// and looks at the settings it lists.
        /// </summary>
        private Boolean HasAlternateCredentialKeys() {
            String keys = connection.GetStringOption((ConfigOption)190);
            return !StringUtil2.Ak(keys);
        }
        /// <summary>
        /// The names gD yields from option 190 with ',' are checked in order; the first whose
        /// setting has non-whitespace text makes this true.
        /// </summary>
        private Boolean HasAlternateCredentials() {
            String keys = connection.GetStringOption((ConfigOption)190);
            if (!StringUtil2.Ak(keys)) {
                String[] names = StringUtil2.gD(keys, true, ',');
                for (Int32 i = 0; i < names.Length; i++) {
                    String name = names[i];
                    if (GetSetting(name).Trim().Length > 0) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// With CheckPromptMode on (default true) and a StringSlicer.C match of PromptMode with
        /// 'noprompt', only promptless requests go ahead and the rest throw ConnectionException.
        /// </summary>
        private void RequestNewToken(Boolean promptless) {
            Boolean checkPrompt = connection.JZ("CheckPromptMode", true);
            String promptMode = StringUtil2.gR(connection.Mx("PromptMode"), "prompt");
            if ((checkPrompt && StringSlicer.C(promptMode, "noprompt"))) {
                if (!promptless) {
                    throw Resources2.X("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new Object[0]);
                }
            }
            RequestToken(1);
        }
        private void RefreshToken() {
            RequestToken(0);
        }
        /// <summary>
        /// Mode 1 runs GetOAuthAccessToken.rsb; mode 0 sends the refresh token and context through
        /// an IDictionaryReader. Either way the response is copied with CopyMode.FromResponse, and
        /// an empty response copies nothing.
        /// </summary>
        private void RequestToken(Int32 mode) {
            // The clock value is passed to JR under '_persist_oauthtokentimestamp' before either
            // branch runs; that is the key GetTokenTimestamp reads first.
            connection.JR("_persist_oauthtokentimestamp", System.Convert.ToString(Clock.a()));
            switch (mode) {
                case 1:
                    ParameterSet parameters = new ParameterSet();
                    // A verifier selects WEB auth mode and is sent along; without one the script
                    // runs in APP mode.
                    if (!StringUtil2.Ak(GetVerifier())) {
                        parameters.V("authmode", "WEB");
                        parameters.V("Verifier", GetVerifier());
                    }
                    else {
                        parameters.V("authmode", "APP");
                    }
                    if (!StringUtil2.Ak(GetSetting("authtoken"))) {
                        parameters.V("AuthToken", GetSetting("authtoken"));
                    }
                    if (!StringUtil2.Ak(GetSetting("authkey"))) {
                        parameters.V("AuthKey", GetSetting("authkey"));
                    }
                    using (TraceSpan span = Tracer.s.j(SpanNames.T + ".oauth.getaccesstoken")) {
                        span.D();
                        ElementList<IStringList> rows = RunScript(0, "GetOAuthAccessToken.rsb", parameters, 0, (RequestFlags)2);
                        if (rows.fs() > 0) {
                            CopySettings(new ResponseValueSource(rows.Kf(0)), CopyMode.FromResponse);
                        }
                    }
                    break;
                case 0:
                    IDictionaryReader reader = connection.S();
                    // The connection may supply its own reader through S; otherwise this manager's
                    // ReadDictionary runs the refresh script.
                    if (reader == null) {
                        reader = this;
                    }
                    ParameterSet refreshParameters = new ParameterSet();
                    refreshParameters.V("oauthrefreshtoken", GetRefreshToken());
                    refreshParameters.V("oauthrefreshcontext", GetRefreshContext());
                    IValueSource response = reader.ReadDictionary(refreshParameters);
                    if (response != null) {
                        CopySettings(response, CopyMode.FromResponse);
                    }
                    break;
            }
        }
        /// <summary>
        /// Default refresh reader. It expects a ParameterSet, so the cast throws for anything else.
        /// It removes oauthrefreshcontext from the caller's set, runs RefreshOAuthAccessToken.rsb,
        /// and returns the first row, or null when there are no rows.
        /// </summary>
        public IValueSource ReadDictionary(IDictionary values) {
            ParameterSet parameters = (ParameterSet)values;
            values.Remove("oauthrefreshcontext");
            using (TraceSpan span = Tracer.s.j(SpanNames.T + ".oauth.refreshaccesstoken")) {
                span.D();
                ElementList<IStringList> rows = RunScript(0, "RefreshOAuthAccessToken.rsb", parameters, 0, (RequestFlags)2);
                if (rows.fs() == 0) {
                    return null;
                }
                return new ResponseValueSource(rows.Kf(0));
            }
        }
        /// <summary>
        /// FromPersisted reads '_persist_' keys into plain keys, and ToPersisted reads plain keys
        /// into '_persist_' keys. FromResponse reads plain names from a response and writes both
        /// the '_persist_' and the plain key. Values failing the Ak check are skipped, so the
        /// target keeps its old value.
        /// </summary>
        private void CopySettings(IValueSource source, CopyMode mode) {
            IBoxedSource keys = persistedKeys.k();
            while (keys.HasValue()) {
                String persistedKey = (String)keys.GetBoxed();
                String plainKey = persistedKeys.t(persistedKey);
                String sourceKey;
                String targetKey;
                if (mode == CopyMode.FromPersisted) {
                    sourceKey = persistedKey;
                    targetKey = plainKey;
                }
                else {
                    // Responses carry the lifetime as 'expiresin', so oauthexpiresin is read under
                    // that name, in FromResponse mode only.
                    if (mode == CopyMode.FromResponse && StringSlicer.C(plainKey, "oauthexpiresin")) {
                        sourceKey = "expiresin";
                    }
                    else {
                        sourceKey = plainKey;
                    }
                    targetKey = persistedKey;
                }
                String value = source.GetValue(sourceKey);
                if (!StringUtil2.Ak(value)) {
                    connection.SetConnectionProperty(targetKey, value);
                    if (mode == CopyMode.FromResponse) {
                        connection.SetConnectionProperty(plainKey, value);
                    }
                }
            }
        }
        /// <summary>
        /// Returns Missing when there is no access token or a refresh is forced; otherwise the
        /// expiry and timestamp strings decide through EvaluateTokenState.
        /// </summary>
        private TokenState GetTokenState() {
            if (GetAccessToken().Length <= 0) {
                return TokenState.Missing;
            }
            if (forceRefresh) {
                return TokenState.Missing;
            }
            String expiresIn = GetExpiresIn();
            String timestamp = GetTokenTimestamp();
            return EvaluateTokenState(expiresIn, timestamp);
        }
        /// <summary>
        /// Either string empty gives Unknown, and expiresIn -1 gives Valid. Otherwise the token is
        /// due once the elapsed time passes refreshFactor of the lifetime (default 0.9) or less
        /// than minRemaining (default 10000) is left. A due token is ExpiringSoon until 2000 past
        /// the lifetime, then Expired. Non-numeric text makes Int64.Parse throw.
        /// </summary>
        public static TokenState EvaluateTokenState(String expiresIn, String timestamp) {
            if (!(expiresIn.Length > 0 && timestamp.Length > 0)) {
                return TokenState.Unknown;
            }
            Int64 lifetimeSeconds = Int64.Parse(expiresIn);
            if (lifetimeSeconds == -1L) {
                return TokenState.Valid;
            }
            Int64 createdAt = Int64.Parse(timestamp);
            Int64 now = Clock.a();
            Int64 elapsed = now - createdAt;
            // Example with the defaults: expiresIn 3600 gives a lifetime of 3600000. Elapsed
            // 3000000 is under 3240000 and leaves 600000, so the token is Valid. Elapsed 3300000
            // gives ExpiringSoon. Elapsed 3700000 is past 3602000, so Expired.
            Int64 lifetime = lifetimeSeconds * 1000L;
            Double refreshFactor = 0.9;
            // Provider-wide overrides for the factor and the minimum; a parse failure is swallowed
            // and the default kept.
            String factorSetting = ProviderSettings.Properties.G((ConfigOption)82);
            if (!StringUtil2.Ak(factorSetting)) {
                try {
                    refreshFactor = StringUtil2.l(factorSetting, refreshFactor);
                } catch (System.Exception) {
                }
            }
            Int32 minRemaining = 10000;
            String remainingSetting = ProviderSettings.Properties.G((ConfigOption)83);
            if (!StringUtil2.Ak(remainingSetting)) {
                try {
                    minRemaining = StringUtil2.gK(remainingSetting, minRemaining);
                } catch (System.Exception) {
                }
            }
            // The ratio test runs in double. The minRemaining test catches short lifetimes:
            // expiresIn 5 gives 5000, already under 10000, so the token is due at once and is
            // ExpiringSoon until elapsed reaches 7000.
            if (elapsed > lifetime * refreshFactor || lifetime - elapsed < minRemaining) {
                if (elapsed < lifetime + 2000L) {
                    return TokenState.ExpiringSoon;
                }
                else {
                    return TokenState.Expired;
                }
            }
            else {
                return TokenState.Valid;
            }
        }
        /// <summary>
        /// Runs a metadata script with the given parameters on this connection and returns the
        /// table's rows after runner.Lh; the first item in the runner's error list, if any, is
        /// thrown instead.
        /// </summary>
        protected internal ElementList<IStringList> RunScript(Int32 kind, Object script, ParameterSet parameters, Int32 options, RequestFlags flags) {
            cgF context = new cgF();
            SystemRequest request = new SystemRequest(null, null, null, kind, script, options, flags, parameters);
            MetadataSource source = GetMetadataSource();
            IDocumentAccessor document = source.w(request, context);
            IStateTable table = new cFy(source, document, script, parameters);
            QueryRunner runner = new QueryRunner((ConnectionHandle)connection, table);
            runner.Lh();
            ElementList<ConfigRule> errors = runner.S();
            if (errors.fs() > 0) {
                throw errors.Kf(0);
            }
            return table.GetStates();
        }
        protected internal void ForceRefresh() {
            forceRefresh = true;
        }
        /// <summary>
        /// Created on first use and cached; this instance is passed as the ITokenReader when the
        /// class implements that interface, and null otherwise.
        /// </summary>
        private MetadataSource GetMetadataSource() {
            if (metadataSource == null) {
                ITokenReader reader = null;
                if ((this is ITokenReader)) {
                    reader = (ITokenReader)this;
                }
                metadataSource = new MetadataSource(connection, reader);
            }
            return metadataSource;
        }
        /// <summary>
        /// True when the scheme gets a gF hit in AutomaticSchemes or option 81 in
        /// AutomaticGrantTypes. For a DataConnection only, option 44 may add more schemes; other
        /// handle types get no extra list.
        /// </summary>
        static public Boolean UsesAutomaticAuth(ConnectionHandle handle) {
            String scheme = handle.Mx("");
            String grantType = (String)handle.MM((ConfigOption)81);
            if (StringUtil2.gF(AutomaticSchemes, scheme) || StringUtil2.gF(AutomaticGrantTypes, grantType)) {
                return true;
            }
            String[] extraSchemes = null;
            if ((handle is DataConnection)) {
                extraSchemes = ((DataConnection)handle).GetStringArrayOptionOrDefault((ConfigOption)44, null);
            }
            if ((extraSchemes == null)) {
                return false;
            }
            else {
                return StringUtil2.gF(extraSchemes, scheme);
            }
        }
        /// <summary>
        /// A key that passes the Ak check builds the requested algorithm; otherwise the requested
        /// algorithm is ignored, and a PASSWORD cipher is built with StringUtil2.IS(cve.J).
        /// </summary>
        static public cve CreateCipher(String algorithm, String key) {
            if (!StringUtil2.Ak(key)) {
                return cve.V(algorithm, key);
            }
            else {
                return cve.V("PASSWORD", StringUtil2.IS(cve.J));
            }
        }
        /// <summary>
        /// True when the stored cipher in cipherName[0] differs, by gM, from what the current
        /// settings would write. Without an OAuthEncryptKey, the expected name is PASSWORD if
        /// encryptSettings is on and null otherwise. With a key, only AES256PKNEW or AES256PK count
        /// as current.
        /// </summary>
        private Boolean NeedsReencryption(String[] cipherName) {
            if (StringUtil2.Ak(GetSetting("OAuthEncryptKey"))) {
                String expected = encryptSettings ? "PASSWORD" : null;
                return !StringUtil2.gM(expected, cipherName[0]);
            }
            return !(StringUtil2.gM(cipherName[0], "AES256PKNEW") || StringUtil2.gM(cipherName[0], "AES256PK"));
        }
        /// <summary>
        /// Accepts the built-in OAuth schemes plus the extra list read from option 43 at
        /// construction.
        /// </summary>
        private Boolean IsOAuthScheme(String scheme) {
            if (StringUtil2.gF(OAuthSchemes, scheme)) {
                return true;
            }
            if ((extraOAuthSchemes == null)) {
                return false;
            }
            return StringUtil2.gF(extraOAuthSchemes, scheme);
        }
        /// <summary>
        /// Sets up the static lock objects and lookup tables once per process; slots are filled by
        /// index, so each array's size must equal its entry count: 8 prefix slots, 25 schemes and
        /// 11 automatic schemes.
        /// </summary>
        static OAuthManager() {
            WaitMonitor = new Object();
            // Each even slot holds header text and the following odd slot its algorithm name;
            // ParseSettings reads them two at a time.
            String[] prefixes = new String[8];
            prefixes[0] = "encrypted:AES256:";
            prefixes[1] = "AES256";
            prefixes[2] = "encrypted:AES256PK:";
            prefixes[3] = "AES256PK";
            prefixes[4] = "encrypted:AES256PKNEW:";
            prefixes[5] = "AES256PKNEW";
            prefixes[6] = "encrypted:PASSWORD:";
            prefixes[7] = "PASSWORD";
            EncryptionPrefixes = prefixes;
            SyncRoot = new Object();
            String[] schemes = new String[25];
            schemes[0] = "azuread";
            schemes[1] = "azureadpkce";
            schemes[2] = "awsazuread";
            schemes[3] = "azuremsi";
            schemes[4] = "azurepassword";
            schemes[5] = "oauth";
            schemes[6] = "oauth2";
            schemes[7] = "oauthclient";
            schemes[8] = "oauthimplicit";
            schemes[9] = "oauthjwt";
            schemes[10] = "oauthpassword";
            schemes[11] = "oauthpkce";
            schemes[12] = "oauthsaml1";
            schemes[13] = "oauthsaml2";
            schemes[14] = "pkce";
            schemes[15] = "gcpinstanceaccount";
            schemes[16] = "azureserviceprincipal";
            schemes[17] = "azureserviceprincipalcert";
            schemes[18] = "AzureADOpenID";
            schemes[19] = "sharepointoauth";
            schemes[20] = "genericoauth";
            schemes[21] = "genericoauthclient";
            schemes[22] = "gcpserviceaccount";
            schemes[23] = "companylevelauth";
            schemes[24] = "sapbtp";
            OAuthSchemes = schemes;
            String[] automatic = new String[11];
            automatic[0] = "azuremsi";
            automatic[1] = "azurepassword";
            automatic[2] = "azureserviceprincipal";
            automatic[3] = "azureserviceprincipalcert";
            automatic[4] = "gcpinstanceaccount";
            automatic[5] = "oauthclient";
            automatic[6] = "oauthjwt";
            automatic[7] = "oauthpassword";
            automatic[8] = "oauthsaml1";
            automatic[9] = "oauthsaml2";
            automatic[10] = "gcpserviceaccount";
            AutomaticSchemes = automatic;
            // Grant types that count as automatic in both UsesAutomaticAuth and Authenticate.
            String[] grantTypes = new String[]{"password", "client"};
            AutomaticGrantTypes = grantTypes;
        }

        /// <summary>
        /// Valid is usable. ExpiringSoon and Expired are past the refresh point, before or after
        /// the 2000 grace. Unknown means the expiry or timestamp is missing. Missing means there is
        /// no access token or a refresh was forced.
        /// </summary>
        public enum TokenState {
            Valid, Expired, ExpiringSoon, Unknown, Missing
        }

        /// <summary>
        /// Direction for CopySettings: FromPersisted and ToPersisted move values between
        /// '_persist_' and plain keys, and FromResponse writes a response into both.
        /// </summary>
        public enum CopyMode {
            FromPersisted, ToPersisted, FromResponse
        }
    }
}
