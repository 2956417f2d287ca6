/*
 * Manages a connection's OAuth token. It decides whether OAuth applies, reads a plain or encrypted
 * settings blob from the connection's token store, and judges the token's age. When needed it gets
 * a new or refreshed token through request scripts, then writes the blob back. AuthorizeWithMode
 * is the main path: it holds the static tokenLock for the whole call, and where the store supports
 * an "oauth" entry it also takes the store's lock around a second read. Token values sit on the
 * connection under "_persist_" names and plain names, paired in PersistedParams. The blob is
 * "name=value" lines, optionally wrapped as "encrypted:<algorithm>:<payload>".
 */
using System;

namespace CosmosDb.Metadata {
    internal partial class OAuthManager {
        /// <summary>
        /// Resolved in the constructor from either settings type; setting reads, token stores and
        /// logging all go through it.
        /// </summary>
        protected internal ConnectionHandle connection;

        private OAuthRequestRunner requestRunner;
        /// <summary>
        /// Set to 1 by the constructor; values 2 and 3 need only a client id in AuthorizeWithMode
        /// instead of an id and a secret.
        /// </summary>
        private int grantMode;
        /// <summary>
        /// Auth schemes that send AuthorizeWithMode down the OAuth path; any other scheme except
        /// "auto" makes it return without touching tokens.
        /// </summary>
        private static readonly string[] OAuthSchemes = {"azuread", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "AzureADOpenID", "sharepointoauth", "genericoauth"};
        /// <summary>
        /// Schemes that make GetInitiateMode return 1 whatever InitiateOAuth says, and that make
        /// AuthorizeWithMode treat the grant as needing no client secret.
        /// </summary>
        private static readonly string[] ClientSchemes = {"azuremsi", "azurepassword", "azureserviceprincipal", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2"};
        /// <summary>
        /// Maps each "_persist_&lt;name&gt;" key to its plain &lt;name&gt;; its keys are what
        /// SerializeSettings writes and WriteTokenLocked blanks, and its pairs drive the copies in
        /// PersistSettings and ApplyTokenResponse.
        /// </summary>
        protected internal Dictionary<string, string> PersistedParams = new Dictionary<string, string>();
        /// <summary>
        /// Adds the expires-in and timestamp pairs first, then one pair per row of the "ado"
        /// provider whose column 13 matches "true" by jA, named from column 0 through
        /// ConnectionStringUtil.cr.
        /// </summary>
        private static void AddPersistedParams(Dictionary<string, string> parameters) {
            parameters.s("_persist_oauthexpiresin", "oauthexpiresin");
            parameters.s("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            DataProvider properties = DriverSettings.GetProvider("ado");
            while (properties.A()) {
                string name = ConnectionStringUtil.cr(properties.s(0));
                string persisted = properties.s(13);
                if (ConnectionStringUtil.jA(persisted, "true")) {
                    parameters.s("_persist_" + name, name);
                }
            }
        }

        /// <summary>
        /// Passed with 50 to ConnectionStringUtil.s in AuthorizeWithMode's lease-wait loop; being
        /// static, it is shared by every instance.
        /// </summary>
        private static object waitObject = new object();
        /// <summary>
        /// Pairs of stored prefix and algorithm name: even indexes are matched with StartsWith in
        /// DecryptSettingsFile, the next odd index names the cipher, and the first matching pair
        /// wins.
        /// </summary>
        public static string[] EncryptionPrefixes = {"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};
        /// <summary>
        /// Static, so token reads, checks and writes are serialized across all OAuthManager
        /// instances in the process, not just per connection.
        /// </summary>
        private static object tokenLock = new object();
        /// <summary>
        /// When true, store read or write exceptions are rethrown as CredentialsException; when
        /// false they are dropped, leaving the read settings null or the write not done.
        /// </summary>
        private bool throwOnStoreErrors = true;
        protected internal bool InCheck = false;
        /// <summary>
        /// Read from EncryptOAuthSettings in the constructor; when true and no OAuthEncryptKey is
        /// set, WriteToken encrypts with PASSWORD and EncryptionChanged expects PASSWORD.
        /// </summary>
        protected internal bool EncryptSettings = true;
        /// <summary>
        /// Makes GetTokenState report Missing even when an access token exists; AuthorizeWithMode
        /// clears it once its store work is done.
        /// </summary>
        protected internal bool ForceRefresh = false;
        /// <summary>
        /// The EncryptOAuthSettings read needs connection already assigned, so the type checks must
        /// come first.
        /// </summary>
        public OAuthManager(ConnectionSettings settings) {
            if (settings is ConnectionHandle) {
                connection = (ConnectionHandle) settings;
            } else if (settings is ConnectionContext) {
                connection = ((ConnectionContext)settings).Gb();
            }

            grantMode = 1;
            AddPersistedParams(PersistedParams);

            EncryptSettings = connection.QS("EncryptOAuthSettings", true);
        }

        /// <summary>
        /// AuthorizeWithMode repeats the same check, so ShouldAuthenticate runs twice on this path.
        /// </summary>
        public void RefreshWhenNeeded() {
            if (ShouldAuthenticate()) {
                Authorize();
            }
        }

        /// <summary>
        /// Blanks every "_persist_" key through connection.q and then writes the store with force
        /// set, holding tokenLock and the store's "oauth" lock. The finally releases the store lock
        /// even when the write throws. Nothing happens without a store or when store.Nt("oauth") is
        /// false.
        /// </summary>
        public void WriteTokenLocked() {
            lock (tokenLock) {
                TokenStore store = connection.Y();
                if (store != null && store.Nt("oauth")) {
                    // The connection value is scaled by 1000 before being passed to dJ, so 30
                    // becomes 30000.
                    int timeout = connection.oJ() * 1000;
                    try {
                        long acquireStart = TimeSource.D();
                        store.dJ("oauth", timeout);
                        long acquireEnd = TimeSource.D();
                        connection.t("acquireLock operation took " + (acquireEnd - acquireStart) + " ms", 4, "AUTH", "Messag");
                        KeyCursor keys = PersistedParams.l();
                        while (keys.oI()) {
                            string name = (string) keys.oo();
                            connection.q(name, "");
                        }

                        // force=true writes even when the serialized text is empty, as it is when
                        // no persisted value qualifies and no cipher applies.
                        WriteToken(store, true);
                    } finally {
                        long releaseStart = TimeSource.D();
                        store.Nb("oauth");
                        long releaseEnd = TimeSource.D();
                        connection.t("releaseLock operation took " + (releaseEnd - releaseStart) + " ms", 4, "AUTH", "Messag");
                    }
                }
            }
        }

        /// <summary>
        /// True only when the RAW.zb setting is exactly "*" or "Always" and GetInitiateMode is not
        /// 0; with "*" the GetOAuthAccessToken.rsb resource must also be found. InCheck makes any
        /// nested call during the check return false, and the finally clears it even on exceptions.
        /// </summary>
        protected internal bool ShouldAuthenticate() {
            if (InCheck) {
                return false;
            }

            try {
                InCheck = true;
                string setting = connection.PN(RAW.zb);
                if (!"*".Equals(setting) && !"Always".Equals(setting)) {
                    return false;
                }

                int mode = GetInitiateMode();
                bool result = false;
                if (mode == 0) {
                    result = false;
                } else {
                    result = true;
                }

                // "Always" skips the resource lookup.
                if (result && !"Always".Equals(setting)) {
                    ResourceHandle resource = GetRequestRunner().f("GetOAuthAccessToken.rsb");
                    if (resource == null) {
                        result = false;
                    }
                }

                return result;
            } finally {
                InCheck = false;
            }
        }

        /// <summary>
        /// Loads the stored text, decrypts and parses it, and passes each pair to connection.q.
        /// encryption[0] receives the algorithm found, for EncryptionChanged. With no store, no
        /// "oauth" entry, or text flagged by cI, nothing is loaded and encryption[0] keeps its
        /// value.
        /// </summary>
        private void ReadToken(string[] encryption, TokenStore store) {
            string settings = null;
            if (store == null || !store.Nt("oauth")) {
                return;
            }

            try {
                long readStart = TimeSource.D();
                settings = store.NM("oauth");
                long readEnd = TimeSource.D();
                connection.t("readToken operation took " + (readEnd - readStart) + " ms", 4, "AUTH", "Messag");
            } catch(Exception ex) {
                // With the flag off, the error is dropped and settings stays null.
                if (throwOnStoreErrors) {
                    throw LicenseExceptionFactory.P("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]", ex, ConnectionStringUtil.PY(ex));
                }
            }

            if (!ConnectionStringUtil.cI(settings)) {
                string key = GetSettingValue("OAuthEncryptKey");
                Dictionary<string, string> values = DecryptSettingsFile(settings, key, encryption);
                KeyCursor keys = values.l();
                while (keys.oI()) {
                    string name = (string) keys.oo();
                    connection.q(name, values.B(name));
                }
            }
        }

        /// <summary>
        /// Serializes the persisted values and stores them under "oauth". When a cipher applies,
        /// the text is wrapped as "encrypted:" + cipher.JF() + ":" + payload, the shape
        /// DecryptSettingsFile matches. A cipher applies when EncryptSettings is on or an
        /// OAuthEncryptKey is set. With no key, CreateEncryptor falls back to PASSWORD. Without
        /// force, empty text is not written.
        /// </summary>
        private void WriteToken(TokenStore store, bool force) {
            if (store == null) {
                return;
            }

            string key = GetSettingValue("OAuthEncryptKey");
            CipherProvider cipher = null;
            if (EncryptSettings || !ConnectionStringUtil.cI(key)) {
                cipher = CreateEncryptor("AES256PKNEW", key);
            }

            string settings = SerializeSettings();
            if (cipher != null) {
                try {
                    settings = "encrypted:" + cipher.JF() + ":" + cipher.Up(settings);
                } finally {
                    // In finally so JM runs even when Up throws.
                    cipher.JM();
                }
            }

            try {
                if (settings.Length > 0 || force) {
                    long writeStart = TimeSource.D();
                    store.dU("oauth", settings);
                    long writeEnd = TimeSource.D();
                    connection.t("writeToken operation took " + (writeEnd - writeStart) + " ms", 4, "AUTH", "Messag");
                }
            } catch(Exception ex) {
                if (throwOnStoreErrors) {
                    throw LicenseExceptionFactory.P("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", ex, ConnectionStringUtil.PY(ex));
                }
            }
        }

        /// <summary>
        /// Finds the first prefix pair the text starts with, records its algorithm in
        /// encryption[0], decrypts, then parses. PASSWORD ignores the key and other algorithms use
        /// it. CredentialsException is thrown when the cipher's JF() is PASSWORD for a non-PASSWORD
        /// entry, when decrypted text fails IsPlainSettings, or when Xs flags the text as
        /// "encrypted:" yet no prefix matched. Unprefixed text is parsed as is and encryption[0]
        /// stays unchanged.
        /// </summary>
        public static Dictionary<string, string> DecryptSettingsFile(string settings, string key, string[] encryption) {
            CipherProvider cipher = null;
            for (int index = 0; index < EncryptionPrefixes.Length; index += 2) {
                if (settings.StartsWith(EncryptionPrefixes[index])) {
                    encryption[0] = EncryptionPrefixes[index + 1];
                    if (encryption[0].Equals("PASSWORD")) {
                        cipher = CreateEncryptor(EncryptionPrefixes[index + 1], null);
                    } else {
                        cipher = CreateEncryptor(EncryptionPrefixes[index + 1], key);
                    }

                    break;
                }
            }

            if (cipher != null) {
                if (!encryption[0].Equals("PASSWORD") && cipher.JF().Equals("PASSWORD")) {
                    throw LicenseExceptionFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                }

                try {
                    // Drops the 10 characters of "encrypted:". If the part before the next colon
                    // matches the cipher's JF() by PathHelper.q, it drops that too; e.g.
                    // "encrypted:AES256PKNEW:xyz" leaves "xyz" when JF() gives AES256PKNEW.
                    string body = PathHelper.u(settings, "encrypted:".Length);
                    int separator = body.IndexOf(":");
                    if (separator > -1) {
                        string algorithm = PathHelper.P(body, 0, separator);
                        if (PathHelper.q(algorithm, cipher.JF())) {
                            body = PathHelper.u(body, separator + 1);
                        }
                    }

                    settings = cipher.UN(body);
                    if (!IsPlainSettings(settings)) {
                        throw LicenseExceptionFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                    }
                } finally {
                    cipher.JM();
                }
            } else if (ConnectionStringUtil.Xs(settings, "encrypted:", true)) {
                throw LicenseExceptionFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
            }

            // Splits at whichever of CR or LF comes first, so "\r\n" leaves an empty line with no
            // '=' that is skipped. Each line is trimmed and split at its first '=', e.g.
            // "a=1\r\nb=x=y" gives a="1" and b="x=y". Lines without '=' are ignored, and empty
            // text gives an empty dictionary.
            Dictionary<string, string> values = new Dictionary<string, string>();
            int start = 0;
            int end;
            while (true) {
                int carriageReturn = settings.IndexOf('\r', start);
                int lineFeed = settings.IndexOf('\n', start);
                if (carriageReturn == -1) {
                    end = lineFeed;
                } else if (lineFeed == -1) {
                    end = carriageReturn;
                } else {
                    end = Math.Min(carriageReturn, lineFeed);
                }

                // With no break left, the rest of the text is the last line; once start has
                // reached the end the loop stops.
                if (end == -1) {
                    if (start < settings.Length) {
                        end = settings.Length;
                    } else {
                        break;
                    }
                }

                string line = PathHelper.P(settings, start, end).Trim();
                int equals = line.IndexOf("=");
                if (equals != -1) {
                    string name = PathHelper.P(line, 0, equals);
                    string value = PathHelper.u(line, equals + 1);
                    values.s(name, value);
                }

                start = end + 1;
            }

            return values;
        }

        /// <summary>
        /// Checks that decrypted text looks plausible. Text flagged by cI passes, and so does text
        /// whose characters are all below 128. Text with any character at 128 or above passes only
        /// if it contains "_persist_", which the keys SerializeSettings writes begin with.
        /// </summary>
        public static bool IsPlainSettings(string settings) {
            if (ConnectionStringUtil.cI(settings)) {
                return true;
            }

            bool hasHighChars = false;
            for (int index = 0; index < settings.Length; index++) {
                if (settings[index] >= 128) {
                    hasHighChars = true;
                    break;
                }
            }

            if (hasHighChars) {
                return settings.IndexOf("_persist_") > -1;
            }

            return true;
        }

        /// <summary>
        /// Writes one "key=value" line per PersistedParams key, ended by Environment.NewLine,
        /// skipping keys whose value cI flags; with none left the result is empty.
        /// </summary>
        private string SerializeSettings() {
            StringAccumulator builder = new StringAccumulator();
            string newLine = Environment.NewLine;
            KeyCursor keys = PersistedParams.l();
            while (keys.oI()) {
                string name = (string) keys.oo();
                if (!ConnectionStringUtil.cI(GetSettingValue(name))) {
                    builder.ep(name).ep("=").ep(GetSettingValue(name)).ep(newLine);
                }
            }

            string result = builder.ToString();
            return result;
        }

        public void Authorize() {
            AuthorizeWithMode(AuthTrigger.Y);
        }

        /// <summary>
        /// Returns early when no OAuth is needed. Otherwise, under tokenLock, it reads the stored
        /// token and checks client credentials. It gets or refreshes the token when it is not Valid
        /// or its stored encryption differs from the expected one, then copies persisted values to
        /// their plain names. An empty authscheme counts as "auto". "auto" goes on only when
        /// EnforceOAuth is set, or when no property listed by RAW.h has a value; EnforceOAuth first
        /// blanks user and password.
        /// </summary>
        public void AuthorizeWithMode(AuthTrigger trigger) {
            if (trigger == AuthTrigger.FA || !this.ShouldAuthenticate()) {
                return;
            }

            string scheme = connection.dv("authscheme");
            if (ConnectionStringUtil.cI(scheme)) {
                scheme = "auto";
            }

            if (!IsOAuthScheme(scheme)) {
                if (!ConnectionStringUtil.jA(scheme, "auto")) {
                    return;
                }

                bool enforce = ConnectionStringUtil.jx(GetSettingValue("EnforceOAuth"), false);
                if (!enforce && HasCredentialValues()) {
                    return;
                }

                if (enforce) {
                    connection.ht("user", "");
                    connection.ht("password", "");
                }
            }

            lock (tokenLock) {
                TokenStore store = connection.Y();
                // One-element array used as an out slot that ReadToken and DecryptSettingsFile
                // fill with the algorithm found.
                string[] encryption = {null};
                ReadToken(encryption, store);
                if (GetInitiateMode() == 0) {
                    return;
                }

                string clientId = GetSettingValue("oauthclientid");
                string clientSecret = GetSettingValue("oauthclientsecret");
                bool implicitGrant;
                // A PASSWORD or CLIENT grant type, or a client scheme, marks the grant as needing
                // no secret, which later lets new-token requests run silently.
                if (!ConnectionStringUtil.jD(new string[] {"PASSWORD", "CLIENT"}, GetSettingValue("oauthgranttype")) && !ConnectionStringUtil.jD(new string[] {"PASSWORD", "CLIENT"}, (string) connection.de(RAW.ld)) && !ConnectionStringUtil.jD(ClientSchemes, GetSettingValue(""))) {
                    implicitGrant = ConnectionStringUtil.jA("auto", GetSettingValue("")) && !ConnectionStringUtil.cI(GetSettingValue("")) && !(grantMode == 2);
                } else {
                    implicitGrant = true;
                }

                bool noSecretNeeded = implicitGrant;
                bool hasCredentials = connection.PQ(RAW.ye);
                bool preferPersisted = ConnectionStringUtil.jx(GetSettingValue("PreferPersistedTokens"), false);
                // Grant modes 2 and 3 need only a client id; others need both id and secret,
                // unless RAW.ye credentials exist or no secret is needed. Under "auto" with RAW.h
                // properties configured, a missing id returns quietly instead of throwing.
                if (grantMode != 2 && !(grantMode == 3)) {
                    if (!(clientId.Length > 0 && clientSecret.Length > 0 || hasCredentials || noSecretNeeded)) {
                        if (HasCredentialProperties() && ConnectionStringUtil.jA(scheme, "auto")) {
                            return;
                        }

                        throw LicenseExceptionFactory.Y("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
                    }
                } else {
                    if (!(clientId.Length > 0 || hasCredentials || noSecretNeeded)) {
                        if (HasCredentialProperties() && ConnectionStringUtil.jA(scheme, "auto")) {
                            return;
                        }

                        throw LicenseExceptionFactory.Y("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
                    }
                }

                // E.g. a Valid token stored with PASSWORD while an OAuthEncryptKey is now set
                // still enters this block, so it is rewritten with AES256PKNEW.
                TokenState state = GetTokenState();
                if (state != TokenState.Valid || EncryptionChanged(encryption)) {
                    // Without store locking, the token is acquired and persisted directly;
                    // preferPersisted also copies persisted values to plain names before the
                    // request.
                    if (store == null || !store.Nt("oauth")) {
                        if (preferPersisted) {
                            PersistSettings();
                        }

                        AcquireToken(state, noSecretNeeded, store);
                        PersistSettings();
                        return;
                    }

                    int timeout = connection.oJ() * 1000;
                    // 2000 is the default passed to jP when OAuthTokenLeaseTime is unset.
                    int leaseTime = ConnectionStringUtil.jP(GetSettingValue("OAuthTokenLeaseTime"), 2000);
                    long acquireStart = TimeSource.D();
                    store.dJ("oauth", timeout);
                    long acquireEnd = TimeSource.D();
                    connection.t("acquireLock operation took " + (acquireEnd - acquireStart) + " ms", 4, "AUTH", "Messag");
                    try {
                        // Read again after taking the store lock, so a token saved to the store
                        // meanwhile is counted before deciding to request one.
                        ReadToken(encryption, store);
                        // A token that was Valid and only changed encryption is rewritten with no
                        // request.
                        if (state == TokenState.Valid && EncryptionChanged(encryption)) {
                            WriteToken(store, false);
                        } else {
                            state = GetTokenState();
                            // An Expiring or Unknown token makes this holder wait out leaseTime,
                            // e.g. 2000, in 50-step waits before acting; a value of 0 or less
                            // skips the wait.
                            if ((state == TokenState.Expiring || state == TokenState.Unknown) && leaseTime > 0) {
                                long waitStart = TimeSource.D();
                                while (TimeSource.D() - waitStart < leaseTime) {
                                    ConnectionStringUtil.s(waitObject, 50, true);
                                }
                            }

                            if (state != TokenState.Valid) {
                                if (preferPersisted) {
                                    PersistSettings();
                                }

                                AcquireToken(state, noSecretNeeded, store);
                            }
                        }
                    } finally {
                        long releaseStart = TimeSource.D();
                        store.Nb("oauth");
                        long releaseEnd = TimeSource.D();
                        connection.t("releaseLock operation took " + (releaseEnd - releaseStart) + " ms", 4, "AUTH", "Messag");
                    }
                }

                if (ForceRefresh) {
                    ForceRefresh = false;
                }

                // Reached on every path that gets this far, including Valid tokens, so the plain
                // names get the persisted values.
                PersistSettings();
            }
        }

        /// <summary>
        /// Chooses between refreshing and a new request from the state, the initiate mode and
        /// whether a refresh token exists, then writes the store. Missing or Unknown with a refresh
        /// token refreshes. Missing without one requests a new token in mode 1, or in mode 2 only
        /// when OAuthVerifier is set. Expired or Expiring requests silently when no secret is
        /// needed, else refreshes if it can, else requests in mode 1. Unknown without a refresh
        /// token returns without writing. Other cases, such as a Valid state, make no request but
        /// still write.
        /// </summary>
        private void AcquireToken(TokenState state, bool noSecretNeeded, TokenStore store) {
            int mode = GetInitiateMode();
            string refreshToken = GetRefreshToken();
            if ((state == TokenState.Missing || state == TokenState.Unknown) && refreshToken.Length > 0) {
                RefreshToken(mode);
            } else if (state == TokenState.Missing && (mode == 1 || (mode == 2 && !ConnectionStringUtil.cI(GetSettingValue("OAuthVerifier"))))) {
                RequestNewToken(noSecretNeeded);
            } else if (state == TokenState.Expired || state == TokenState.Expiring) {
                if (noSecretNeeded) {
                    RequestNewToken(true);
                } else if (refreshToken.Length > 0) {
                    RefreshToken(mode);
                } else if (mode == 1) {
                    RequestNewToken(false);
                }
            } else if (state == TokenState.Unknown) {
                return;
            }

            WriteToken(store, false);
        }

        /// <summary>
        /// In mode 1 a failed refresh goes to connection.hZ and the log, then a non-silent
        /// new-token request follows, which PromptMode noprompt can still block; other modes
        /// rethrow.
        /// </summary>
        private void RefreshToken(int mode) {
            try {
                RequestRefresh();
            } catch(Exception e) {
                if (mode == 1) {
                    connection.hZ(e, 1);
                    connection.t("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
                    RequestNewToken(false);
                } else {
                    throw e;
                }
            }
        }

        /// <summary>
        /// These getters prefer the "_persist_" copy and fall back to the plain setting when it is
        /// empty; the result is "" rather than null because GetSettingValue maps null to "".
        /// </summary>
        private string GetAccessToken() {
            string value = GetSettingValue("_persist_oauthaccesstoken");
            if (value.Length <= 0) {
                value = GetSettingValue("oauthaccesstoken");
            }

            return value;
        }

        private string GetExpiresIn() {
            string value = GetSettingValue("_persist_oauthexpiresin");
            if (value.Length <= 0) {
                value = GetSettingValue("oauthexpiresin");
            }

            return value;
        }

        private string GetTokenTimestamp() {
            string value = GetSettingValue("_persist_oauthtokentimestamp");
            if (value.Length <= 0) {
                value = GetSettingValue("oauthtokentimestamp");
            }

            return value;
        }

        private string GetRefreshToken() {
            string value = GetSettingValue("_persist_oauthrefreshtoken");
            if (value.Length <= 0) {
                value = GetSettingValue("oauthrefreshtoken");
            }

            return value;
        }

        /// <summary>
        /// Returns 1 for any client scheme, whatever InitiateOAuth says. Otherwise empty or OFF
        /// gives 0, GETANDREFRESH gives 1 and REFRESH gives 2. Any other value gives 1 only when
        /// ConnectionHelper.W accepts it, else 0. With 0, ShouldAuthenticate returns false and
        /// AuthorizeWithMode returns after reading the token.
        /// </summary>
        protected internal int GetInitiateMode() {
            string initiate = GetSettingValue("initiateoauth");
            string scheme = connection.dv("authscheme");
            if (ConnectionStringUtil.jK(ClientSchemes, scheme) != -1) {
                return 1;
            }

            if (ConnectionStringUtil.cI(initiate) || PathHelper.q(initiate, "OFF")) {
                return 0;
            }

            if (PathHelper.q(initiate, "GETANDREFRESH")) {
                return 1;
            }

            if (PathHelper.q(initiate, "REFRESH")) {
                return 2;
            }

            if (ConnectionHelper.W(initiate)) {
                return 1;
            }

            return 0;
        }

        private string GetVerifier() {
            string value = GetSettingValue("oauthverifier");
            return value;
        }

        /// <summary>
        /// Maps null to "" so callers can read Length without null checks.
        /// </summary>
        protected internal string GetSettingValue(string name) {
            string value = connection.dv(name);
            string result = value == null ? "" : value;
            return result;
        }

        /// <summary>
        /// True when the RAW.h list itself is set, whether or not its listed properties have
        /// values.
        /// </summary>
        private bool HasCredentialProperties() {
            string properties = connection.PN(RAW.h);
            if (!ConnectionStringUtil.cI(properties)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Splits the RAW.h value on commas and returns true as soon as one named property has a
        /// value that is not blank after trimming.
        /// </summary>
        private bool HasCredentialValues() {
            string properties = connection.PN(RAW.h);
            if (!ConnectionStringUtil.cI(properties)) {
                foreach (string name in ConnectionStringUtil.Xl(properties, true, ',')) {
                    if (GetSettingValue(name).Trim().Length > 0) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Throws ConnectionException when CheckPromptMode is on (default true), PromptMode matches
        /// noprompt by PathHelper.q, and the call is not silent; silent calls come from grants that
        /// need no secret.
        /// </summary>
        private void RequestNewToken(bool silent) {
            bool checkPrompt = connection.QS("CheckPromptMode", true);
            string promptMode = ConnectionStringUtil.ji(connection.dv("PromptMode"), "prompt");
            if (checkPrompt && PathHelper.q(promptMode, "noprompt") && !silent) {
                throw LicenseExceptionFactory.Y("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
            }

            RequestToken(1);
        }

        private void RequestRefresh() {
            RequestToken(0);
        }

        /// <summary>
        /// Stamps _persist_oauthtokentimestamp with TimeSource.D() before the request, so token age
        /// counts from the request start. Kind 1 runs GetOAuthAccessToken.rsb in WEB mode when a
        /// verifier exists, otherwise in APP mode, adding AuthToken and AuthKey when set. Kind 0
        /// runs RefreshOAuthAccessToken.rsb with the refresh token. Any other kind runs nothing,
        /// and only the first result row is applied.
        /// </summary>
        private void RequestToken(int kind) {
            KeyIndex parameters = new KeyIndex();
            ResultList<ConnectionProperties> results = null;
            connection.ht("_persist_oauthtokentimestamp", "" + TimeSource.D());
            switch (kind) {
                case 1:
                    if (!ConnectionStringUtil.cI(GetVerifier())) {
                        parameters.l("authmode", "WEB");
                        parameters.l("Verifier", GetVerifier());
                    } else {
                        parameters.l("authmode", "APP");
                    }

                    if (!ConnectionStringUtil.cI(GetSettingValue("authtoken"))) {
                        parameters.l("AuthToken", GetSettingValue("authtoken"));
                    }

                    if (!ConnectionStringUtil.cI(GetSettingValue("authkey"))) {
                        parameters.l("AuthKey", GetSettingValue("authkey"));
                    }

                    results = ExecuteRequest(0, "GetOAuthAccessToken.rsb", parameters, 0, AuthTrigger.Y);
                    break;
                case 0:
                    parameters.l("oauthrefreshtoken", GetRefreshToken());
                    results = ExecuteRequest(0, "RefreshOAuthAccessToken.rsb", parameters, 0, AuthTrigger.Y);
                    break;
            }

            if (results != null && results.Ce() > 0) {
                ApplyTokenResponse(results.UI(0));
            }
        }

        /// <summary>
        /// Copies each "_persist_" value that cI does not flag to its plain name, e.g.
        /// _persist_oauthexpiresin to oauthexpiresin; flagged values leave the plain name as it
        /// was.
        /// </summary>
        private void PersistSettings() {
            KeyCursor keys = PersistedParams.l();
            while (keys.oI()) {
                string name = (string) keys.oo();
                string target = PersistedParams.B(name);
                string value = GetSettingValue(name);
                if (!ConnectionStringUtil.cI(value)) {
                    connection.q(target, value);
                }
            }
        }

        /// <summary>
        /// Reads each plain name from the response row, except that oauthexpiresin comes from the
        /// field "expiresin". A value cI does not flag is written under both the "_persist_" and
        /// the plain name; others leave existing values alone.
        /// </summary>
        private void ApplyTokenResponse(ConnectionProperties response) {
            KeyCursor keys = PersistedParams.l();
            while (keys.oI()) {
                string name = (string) keys.oo();
                string target = PersistedParams.B(name);
                string field = PathHelper.q(target, "oauthexpiresin") ? "expiresin" : target;
                string value = response.rw(field);
                if (!ConnectionStringUtil.cI(value)) {
                    connection.q(name, value);
                    connection.q(target, value);
                }
            }
        }

        /// <summary>
        /// Missing when there is no access token or ForceRefresh is set; otherwise the expires-in
        /// and timestamp values decide.
        /// </summary>
        private TokenState GetTokenState() {
            if (GetAccessToken().Length <= 0) {
                return TokenState.Missing;
            }

            if (ForceRefresh) {
                return TokenState.Missing;
            }

            string expiresIn = GetExpiresIn();
            string timestamp = GetTokenTimestamp();
            return EvaluateTokenState(expiresIn, timestamp);
        }

        /// <summary>
        /// Unknown when either string is empty, and Valid with no expiry when expiresIn is "-1".
        /// Otherwise Expiring once elapsed time passes ratio × lifetime (ratio 0.9 unless the
        /// RAW.vb option sets it) or under 10000 remains, and Expired from lifetime + 2000 on. E.g.
        /// "3600" gives lifetime 3600000: Expiring after 3240000 elapsed, Expired at 3602000. "30"
        /// gives Expiring from 20001 elapsed. Non-numeric strings make long.Parse throw.
        /// </summary>
        public static TokenState EvaluateTokenState(string expiresIn, string timestamp) {
            if (expiresIn.Length > 0 && timestamp.Length > 0) {
                long lifetime = long.Parse(expiresIn);
                if (lifetime == -1) {
                    return TokenState.Valid;
                }

                long issued = long.Parse(timestamp);
                long now = TimeSource.D();
                long elapsed = now - issued;
                long lifetimeMs = lifetime * 1000;
                double ratio = 0.9;
                string ratioSetting = ConnectorSetup.Options.m(RAW.vb);
                if (!ConnectionStringUtil.cI(ratioSetting)) {
                    // A ratio option that fails to parse leaves ratio at 0.9, since the exception
                    // is swallowed before the assignment.
                    try {
                        ratio = ConnectionStringUtil.f(ratioSetting, ratio);
                    } catch(Exception) {
                    }
                }

                if (elapsed > lifetimeMs * ratio || lifetimeMs - elapsed < 10000L) {
                    if (elapsed >= lifetimeMs + 2000) {
                        return TokenState.Expired;
                    }

                    return TokenState.Expiring;
                }
            } else {
                return TokenState.Unknown;
            }

            return TokenState.Valid;
        }

        /// <summary>
        /// Builds an ApiRequest for the script and runs it through a ConnectionSession over an
        /// OAuthResponseSource. It throws the first CancelException that session.f() returns;
        /// otherwise it returns the response's result rows.
        /// </summary>
        protected internal ResultList<ConnectionProperties> ExecuteRequest(int kind, object script, KeyIndex parameters, int flags, AuthTrigger trigger) {
            OperationOptions options = new OperationOptions();
            ApiRequest request = new ApiRequest(null, null, null, kind, script, flags, trigger, parameters);
            OAuthRequestRunner runner = GetRequestRunner();
            RequestContext context = runner.D(request, options);
            IOAuthResponse response = new OAuthResponseSource(runner, context, script, parameters);
            ConnectionSession session = new ConnectionSession(connection, response);
            session.UI();
            ResultList<CancelException> errors = session.f();
            if (errors.Ce() > 0) {
                throw errors.UI(0);
            }

            ResultList<ConnectionProperties> results = response.UL();
            return results;
        }

        protected internal void MarkForceRefresh() {
            this.ForceRefresh = true;
        }

        /// <summary>
        /// Created on first use and reused after; this is passed as host only when the instance
        /// implements IAuthHost.
        /// </summary>
        private OAuthRequestRunner GetRequestRunner() {
            if (requestRunner == null) {
                IAuthHost host = null;
                if (this is IAuthHost) {
                    host = (IAuthHost) this;
                }

                requestRunner = new OAuthRequestRunner(connection, host);
            }

            OAuthRequestRunner runner = requestRunner;
            return runner;
        }

        /// <summary>
        /// When cI flags the key, the requested algorithm is ignored and PASSWORD is used instead,
        /// which is why DecryptSettingsFile rejects a PASSWORD cipher for non-PASSWORD text.
        /// </summary>
        public static CipherProvider CreateEncryptor(string algorithm, string key) {
            CipherProvider cipher;
            if (!ConnectionStringUtil.cI(key)) {
                cipher = CipherProvider.R(algorithm, key);
            } else {
                cipher = CipherProvider.R("PASSWORD", ConnectionStringUtil.Pu(CipherProvider.k));
            }

            return cipher;
        }

        /// <summary>
        /// Expected algorithm mirrors WriteToken: AES256PKNEW with a key, PASSWORD with
        /// EncryptSettings and no key, else null for plain text. True when it differs by jA from
        /// what ReadToken recorded, e.g. stored PASSWORD while a key is now set.
        /// </summary>
        private bool EncryptionChanged(string[] encryption) {
            string expected;
            if (!ConnectionStringUtil.cI(GetSettingValue("OAuthEncryptKey"))) {
                expected = "AES256PKNEW";
            } else if (EncryptSettings) {
                expected = "PASSWORD";
            } else {
                expected = null;
            }

            return !ConnectionStringUtil.jA(expected, encryption[0]);
        }

        private bool IsOAuthScheme(string scheme) {
            return ConnectionStringUtil.jK(OAuthSchemes, scheme) > -1;
        }
    }
}
