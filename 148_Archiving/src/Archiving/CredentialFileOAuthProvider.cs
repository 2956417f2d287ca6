/*
 * Wraps a parent data source so that most calls first bring OAuth credentials up to date, and
 * retries a call when the parent fails with an encryption-related error while the authenticator is
 * active. Credentials live as connection properties and can be shared through a TokenStore entry
 * named "credentials". SynchronizeCredentials reads that entry, classifies the cached token with
 * GetAuthState, and under a store lock refreshes or fetches tokens and writes them back, encrypted
 * by default. A static lock serializes synchronization across all instances, and PersistKeyMap
 * links persisted property names to the token-response fields that fill them.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Archiving {
  partial class CredentialFileOAuthProvider : DataProviderBase, CreateProvider {
    public CredentialFileOAuthProvider(DbConnection2 i_connection, ConnectionCore i_logger, OAuthClient i_authenticator) : base(i_connection, i_logger) {
      authenticator = i_authenticator;
      // When EncryptOAuthSettings is true (the default), persisted credentials are encrypted even
      // if no OAuthEncryptKey is set.
      encryptSettings = connection.GetBoolSetting("EncryptOAuthSettings", true);
      // Keys are persisted property names and values are the response fields they are filled from;
      // the timestamp entry maps to itself.
      PersistKeyMap = new KeyedStore<string, string>();
      PersistKeyMap.Put("_persist_credentialstoken", "credentialstoken");
      PersistKeyMap.Put("_persist_expiresin", "credentialsexpiresin");
      PersistKeyMap.Put("_persist_credentials_timestamp", "_persist_credentials_timestamp");
    }

    /// <summary>
    /// A retry happens only when the exception carries an encryption error and OAuth is active.
    /// Setting credentialsexpiresin to "1" gives GetAuthState, which reads that property first, a
    /// 1000 ms lifetime once a timestamp is stored. The test 1000 - elapsed &lt; 10000 then always
    /// holds, so the token is Expired when under 3000 ms old and Invalid otherwise. Either way, the
    /// next ValidateState refreshes it.
    /// </summary>
    private bool IsAuthenticating(LogException i_e) {
      bool result;
      if (ExceptionFactory.GetEncryptionException(i_e) != null && authenticator.IsActive(connection)) {
        connection.SetProperty("credentialsexpiresin", "1");
        result = true;
      }
      else {
        result = false;
      }
      return result;
    }

    public override bool IsConnected() {
      ValidateState(AuthRequestMode.MetaData);

      try {
        // With no parent source, the wrapper reports itself connected.
        if (parentSource != null) {
          return parentSource.IsConnected();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          // This retry revalidates and calls the parent directly instead of recursing, so a second
          // failure propagates to the caller.
          ValidateState(AuthRequestMode.MetaData);
          return parentSource.IsConnected();
        }

        throw;
      }

      return true;
    }

    public override void SetAutoCommit(bool i_is_default_catalog) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          parentSource.SetAutoCommit(i_is_default_catalog);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          // Recursing re-runs ValidateState, which resynchronizes the credentials that
          // IsAuthenticating just marked as expiring; a further failure goes through the same
          // check again.
          SetAutoCommit(i_is_default_catalog);
        }
        else {
          throw;
        }
      }
    }

    public override void Open() {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          parentSource.Open();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          Open();
        }
        else {
          throw;
        }
      }
    }

    public override void Close() {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          parentSource.Close();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          Close();
        }
        else {
          throw;
        }
      }
    }

    public override void Commit() {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          parentSource.Commit();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          Commit();
        }
        else {
          throw;
        }
      }
    }

    public override int GetTransactionLevel() {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetTransactionLevel();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetTransactionLevel();
        }

        throw;
      }

      // -1 stands for "no parent source".
      return -1;
    }

    public override void SetIsolationLevel(int i_timeout) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          parentSource.SetIsolationLevel(i_timeout);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          SetIsolationLevel(i_timeout);
        }
        else {
          throw;
        }
      }
    }

    public override void Rollback() {
    }

    /// <summary>
    /// Procedure and table listings validate credentials but are not retried on an encryption
    /// failure.
    /// </summary>
    public override NamedValueSet[] GetProcedures() {
      ValidateState(AuthRequestMode.MetaData);

      if (parentSource != null) {
        return parentSource.GetProcedures();
      }

      return new NamedValueSet[0];
    }

    public override RoutineInfo[] GetTables(string i_table_catalog) {
      ValidateState(AuthRequestMode.MetaData);

      if (parentSource != null) {
        return parentSource.GetTables(i_table_catalog);
      }

      return new RoutineInfo[0];
    }

    public override TableInfo[] GetColumns(string i_table_catalog, string i_table_schema,
                        string i_table_name, string[] i_table_types) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetColumns(i_table_catalog, i_table_schema,
                                   i_table_name, i_table_types);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetColumns(i_table_catalog, i_table_schema,
                    i_table_name, i_table_types);
        }

        throw;
      }

      return new TableInfo[0];
    }

    public override ColumnDefinition[] GetIndexes(string i_table_catalog, string i_table_schema,
                        string i_table_name, string i_column_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetIndexes(i_table_catalog, i_table_schema,
                                   i_table_name, i_column_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetIndexes(i_table_catalog, i_table_schema,
                    i_table_name, i_column_name);
        }

        throw;
      }

      return new ColumnDefinition[0];
    }

    /// <summary>
    /// Key lookups skip ValidateState and the retry, and return null rather than an empty array
    /// when there is no parent.
    /// </summary>
    public override KeyInfo[] GetPrimaryKeys(string i_table_catalog, string i_table_schema,
                        string i_table_name) {
      if (parentSource != null) {
        return parentSource.GetPrimaryKeys(i_table_catalog, i_table_schema,
                                     i_table_name);
      }

      return null;
    }

    public override ColumnMetadata2[] GetForeignKeys(string i_table_catalog, string i_table_schema,
                        string i_table_name,
                        int i_ordinal_position) {
      if (parentSource != null) {
        return parentSource.GetForeignKeys(i_table_catalog, i_table_schema,
                                     i_table_name, i_ordinal_position);
      }

      return null;
    }

    public override TableSchema[] GetViews(string i_table_catalog, string i_table_schema,
                        string i_table_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetViews(i_table_catalog, i_table_schema,
                                   i_table_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetViews(i_table_catalog, i_table_schema, i_table_name);
        }

        throw;
      }

      return new TableSchema[0];
    }

    public override ProcedureInfo[] GetProcedureColumns(string i_globalname_catalog,
                        string i_globalname_schema,
                        string i_globalname_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetProcedureColumns(i_globalname_catalog,
                                   i_globalname_schema,
                                   i_globalname_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetProcedureColumns(i_globalname_catalog,
                    i_globalname_schema, i_globalname_name);
        }

        throw;
      }

      return new ProcedureInfo[0];
    }

    public override ParameterInfo2[] GetTablePrivileges(string i_globalname_catalog,
                        string i_globalname_schema,
                        string i_globalname_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetTablePrivileges(i_globalname_catalog,
                                   i_globalname_schema,
                                   i_globalname_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetTablePrivileges(i_globalname_catalog,
                    i_globalname_schema, i_globalname_name);
        }

        throw;
      }

      return new ParameterInfo2[0];
    }

    public override ProcedureInfo[] GetColumnPrivileges(string i_globalname_catalog,
                        string i_globalname_schema,
                        string i_globalname_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetColumnPrivileges(i_globalname_catalog,
                                   i_globalname_schema,
                                   i_globalname_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetColumnPrivileges(i_globalname_catalog,
                    i_globalname_schema, i_globalname_name);
        }

        throw;
      }

      return new ProcedureInfo[0];
    }

    public override ParameterInfo2[] GetSpecialColumns(string i_globalname_catalog,
                        string i_globalname_schema,
                        string i_globalname_name) {
      ValidateState(AuthRequestMode.MetaData);

      try {
        if (parentSource != null) {
          return parentSource.GetSpecialColumns(i_globalname_catalog,
                                   i_globalname_schema,
                                   i_globalname_name);
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return GetSpecialColumns(i_globalname_catalog,
                    i_globalname_schema, i_globalname_name);
        }

        throw;
      }

      return new ParameterInfo2[0];
    }

    public override CacheReader CreateCommand(QueryRequest i_command_text, CommandParameterList i_column_info,
                        int i_records_to_read) {
      // Statement mode differs from MetaData only in its name; ValidateState treats every mode
      // except None alike.
      ValidateState(AuthRequestMode.Statement);

      try {
        if (parentSource != null) {
          CacheReader reader = parentSource.CreateCommand(i_command_text,
                                        i_column_info, i_records_to_read);
          // The reader is given this wrapper, not the parent, as its provider.
          reader.SetProvider(this);
          return reader;
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          return CreateCommand(i_command_text, i_column_info,
                    i_records_to_read);
        }

        throw;
      }

      return null;
    }

    public override void BeginTransaction() {
      ValidateState(AuthRequestMode.Statement);

      try {
        if (parentSource != null) {
          parentSource.BeginTransaction();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          BeginTransaction();
        }
        else {
          throw;
        }
      }
    }

    /// <summary>
    /// EnsureTokenValid behaves like ValidateState without the mode test.
    /// </summary>
    public override void Flush() {
      EnsureTokenValid();

      try {
        if (parentSource != null) {
          parentSource.Flush();
        }
      }
      catch (LogException e) {
        if (IsAuthenticating(e)) {
          Flush();
        }
        else {
          throw;
        }
      }
    }

    public override void Reset() {
      if (parentSource != null) {
        parentSource.Reset();
      }
    }

    public void EnsureTokenValid() {
      if (IsTokenCurrent()) {
        SynchronizeCredentials();
      }
    }

    public override void ApplyPagingToken(object i_value) {
      base.ApplyPagingToken(i_value);

      // After the base class applies the value, credentials are resynchronized whenever OAuth is
      // active.
      if (authenticator.IsActive(connection)) {
        SynchronizeCredentials();
      }
    }

    public void ClearState(CommandState i_v) {
    }

    public void ValidateState(AuthRequestMode i_operation) {
      if (i_operation != AuthRequestMode.None && IsTokenCurrent()) {
        SynchronizeCredentials();
      }
    }

    /// <summary>
    /// Reports only whether the authenticator is active for the connection; the token's age is
    /// judged separately by GetAuthState. It is virtual, so subclasses can change when
    /// synchronization runs.
    /// </summary>
    protected internal virtual bool IsTokenCurrent() {
      bool result = authenticator.IsActive(connection);
      return result;
    }

    /// <summary>
    /// A missing store, or one that cannot hold "credentials", makes this a silent no-op. Read
    /// errors become an IOError while failOnFileError is set; otherwise they leave the token empty.
    /// Each name/value pair decoded with OAuthEncryptKey overwrites the matching connection
    /// property, so stored values replace those in memory.
    /// </summary>
    private void ReadCredentials(TokenStore i_lock) {
      if (i_lock == null || !i_lock.CanStore("credentials")) {
        return;
      }

      string encodedToken = null;
      try {
        long start = Clock.CurrentTimeMillis();
        encodedToken = i_lock.ReadToken("credentials");
        long end = Clock.CurrentTimeMillis();
        connection.WriteLog(4, LogEntry.AuthMessage, "readToken operation took {0} ms", end - start);
      }
      catch (Exception e) {
        if (failOnFileError) {
          throw ErrorFactory3.CreateError(ErrorCode.IOError, e, "An error was encountered when reading the credentials file: [{0}]", StringUtil.GetExceptionMessage(e));
        }
      }

      if (StringUtil.IsBlank(encodedToken)) {
        return;
      }

      string key = ReadProperty("OAuthEncryptKey");
      string[] error = new string[1];
      KeyedStore<string, string> parsedCredentials = OAuthTokenManager.LoadCredentials(encodedToken, key, error);
      ParamEnumerator currentCredentialItem = parsedCredentials.GetKeys();
      while (currentCredentialItem.HasNext()) {
        string name = (string)currentCredentialItem.Next();
        connection.SetProperty(name, parsedCredentials.Get(name));
      }
    }

    private void WriteCredentials(TokenStore i_lock) {
      if (i_lock == null || !i_lock.CanStore("credentials")) {
        return;
      }

      string encryptionKey = ReadProperty("OAuthEncryptKey");
      EncryptionCipher encryptor = null;
      // Encryption applies when the setting is on or a key is set, so plain text is stored only
      // with the setting off and no key.
      if (encryptSettings || !StringUtil.IsBlank(encryptionKey)) {
        encryptor = OAuthTokenManager.CreateCipher("AES256PKNEW", encryptionKey);
      }

      string credentialsToken = ExtractEncodedCredentials();

      if (encryptor != null) {
        try {
          // The stored form is encrypted:<IV>:<ciphertext>. Because of the prefix, an encrypted
          // payload always passes the length check below.
          credentialsToken = "encrypted:" + encryptor.GetIV() + ":" + encryptor.Encrypt(credentialsToken);
        } finally {
          encryptor.Release();
        }
      }

      try {
        // Unencrypted, an empty string means no persisted property had a value, and nothing is
        // written.
        if (credentialsToken.Length > 0) {
          long start = Clock.CurrentTimeMillis();
          i_lock.WriteToken("credentials", credentialsToken);
          long end = Clock.CurrentTimeMillis();
          connection.WriteLog(4, LogEntry.AuthMessage, "writeToken operation took {0} ms", end - start);
        }
      }
      catch (Exception e) {
        if (failOnFileError) {
          throw ErrorFactory3.CreateError(ErrorCode.IOError, e, "An error was encountered when writing the credentials file to disk: [{0}]", StringUtil.GetExceptionMessage(e));
        }
      }
    }

    /// <summary>
    /// Each non-blank persisted property is written as name=value plus the platform newline, in the
    /// map's key order. For example, a token "a=1;b=2" and expiry 3600 give the lines
    /// "_persist_credentialstoken=a=1;b=2" and "_persist_expiresin=3600".
    /// </summary>
    private string ExtractEncodedCredentials() {
      // Write credentials as a string
      HtmlWriter credentialsBuilder = new HtmlWriter();
      String credentialsSeparator = Environment.NewLine;
      ParamEnumerator credentialsValue = PersistKeyMap.GetKeys();
      while (credentialsValue.HasNext()) {
        String persistName = (String)credentialsValue.Next();
        if (!StringUtil.IsBlank(ReadProperty(persistName))) {
          credentialsBuilder.Append(persistName).Append("=").Append(ReadProperty(persistName)).Append(credentialsSeparator);
        }
      }

      String fileCredentialsTokenString = credentialsBuilder.ToString();
      return fileCredentialsTokenString;
    }

    public void SynchronizeCredentials() {
      // syncLock is static, so synchronization is serialized across every provider instance in the
      // process.
      lock (syncLock) {
        TokenStore currentLock = connection.GetTokenStore();
        ReadCredentials(currentLock);
        var status = GetAuthState();
        if (status != CredentialsStatus.Valid) {
          // Without a usable store, the credentials are renewed locally and the method returns
          // early, skipping the token split below; StoreResponse has already set those properties
          // there.
          if (currentLock == null || !currentLock.CanStore("credentials")) {
            RefreshCredentialsDueToStatus(status, currentLock);
            return;
          }

          // The lease is the connection timeout times 1000, so a timeout of 30 gives 30000. The
          // post-lock wait comes from CredentialFileLeaseTime and defaults to 2000 ms.
          int leaseTime = connection.GetTimeout() * 1000;
          int refreshWaitTime = StringUtil.ParseInt(ReadProperty("CredentialFileLeaseTime"), 2000);

          long lockTimeStart = Clock.CurrentTimeMillis();
          currentLock.AcquireLock("credentials", leaseTime);
          long lockTimeEnd = Clock.CurrentTimeMillis();
          connection.WriteLog(4, LogEntry.AuthMessage, "acquireLock operation took {0} ms", lockTimeEnd - lockTimeStart);
          try {
            // The state is read again under the lock because another connection or process may
            // have renewed the token while this one waited.
            ReadCredentials(currentLock);
            status = GetAuthState();

            // For Expired or Unknown, the thread waits out refreshWaitTime in 50 ms steps on
            // waitLock; a value of 0 or less skips the wait. The decision below uses the state
            // read before the wait.
            if ((status == CredentialsStatus.Expired ||
                status == CredentialsStatus.Unknown) && refreshWaitTime > 0) {
              long sleepStart = Clock.CurrentTimeMillis();
              while (Clock.CurrentTimeMillis() - sleepStart < refreshWaitTime) {
                StringUtil.Wait(waitLock, 50, true);
              }
            }

            if (status != CredentialsStatus.Valid) {
              RefreshCredentialsDueToStatus(status, currentLock);
            }
          }
          finally {
            long releaseTimeStart = Clock.CurrentTimeMillis();
            currentLock.ReleaseLock("credentials");
            long releaseTimeEnd = Clock.CurrentTimeMillis();
            connection.WriteLog(4, LogEntry.AuthMessage, "releaseLock operation took {0} ms", releaseTimeEnd - releaseTimeStart);
          }
        }

        // Each semicolon-separated item is split at its first '=', so "user=a;pwd=b=c" sets user
        // to "a" and pwd to "b=c".
        string cachedCredentialProperties = ReadProperty("_persist_credentialstoken");
        if (cachedCredentialProperties.Length > 0) {
          String[] credentials = StringUtil.Split(cachedCredentialProperties, true, ';');
          foreach (string credential in credentials) {
            string credentialName = StringHelper.Substring(credential, 0, credential.IndexOf('='));
            string credentialValue = StringHelper.Substring(credential, credential.IndexOf('=') + 1);
            connection.SetProperty(credentialName, credentialValue);
          }
        }
      }
    }

    /// <summary>
    /// Nonexistent fetches new tokens. Invalid or Expired uses the refresh request when one exists,
    /// falling back to a full token request if refreshing throws. Unknown returns without writing.
    /// Every other path ends by writing the credentials to the store.
    /// </summary>
    private void RefreshCredentialsDueToStatus(CredentialsStatus i_status, TokenStore i_lock) {
      if (i_status == CredentialsStatus.Nonexistent) {
        GetTokens();
      }
      else if (i_status == CredentialsStatus.Invalid || i_status == CredentialsStatus.Expired) {
        if (authenticator.GetRefreshRequest() != null) {
          try {
            RefreshAccessToken();
          }
          catch (Exception e) {
            connection.GetTracer().WriteException(1, LogEntry.AuthMessage, e);
            connection.WriteLog(1, LogEntry.AuthMessage, "Failed refreshing access token, attempting to get a new token.");
            GetTokens();
          }
        }
        else {
          GetTokens();
        }
      }
      else if (i_status == CredentialsStatus.Unknown) {
        return;
      }

      WriteCredentials(i_lock);
    }

    private string ExtractAccessToken() {
      string accessToken = ReadProperty("_persist_credentialstoken");
      return accessToken;
    }

    /// <summary>
    /// Prefers the live value, which IsAuthenticating may have shortened; otherwise it copies the
    /// persisted expiry into it.
    /// </summary>
    private string ExtractExpiresIn() {
      String expiresIn = ReadProperty("credentialsexpiresin");
      if (expiresIn.Length <= 0) {
        expiresIn = ReadProperty("_persist_expiresin");
        connection.SetProperty("credentialsexpiresin", expiresIn);
      }
      return expiresIn;
    }

    /// <summary>
    /// Missing settings read as "", so callers test Length rather than null.
    /// </summary>
    private string ReadProperty(string i_key) {
      string value = connection.GetStringSetting(i_key);
      String r = (value == null) ? "" : value;
      return r;
    }

    private void GetTokens() {
      StorePropertyResponse(authenticator.GetTokenRequest());
    }

    private void RefreshAccessToken() {
      StorePropertyResponse(authenticator.GetRefreshRequest());
    }

    /// <summary>
    /// The timestamp is recorded before the request runs, so a token's age counts from when it was
    /// requested. Only the first returned row is stored; an empty result changes nothing but the
    /// timestamp.
    /// </summary>
    private void StorePropertyResponse(IRequestHandler i_response) {
      ItemList2<IConfigSource> response = null;
      connection.SetModifiedProperty("_persist_credentials_timestamp",
                     "" + Clock.CurrentTimeMillis());
      response = ExecuteSelect(null, null, null, 0, i_response,
                   new ConnectionSettings(), 0, AuthRequestMode.Statement);
      if (response.GetLength() > 0) {
       StoreResponse(response.GetItem(0));
      }
    }

    /// <summary>
    /// Each non-blank response field is stored under its persisted name. Every field except
    /// credentialstoken is also stored under its own name; the token is instead split into
    /// individual name=value properties. A blank field keeps the earlier value, and a timestamp
    /// field in the response replaces the one StorePropertyResponse set.
    /// </summary>
    private void StoreResponse(IConfigSource i_response) {
      ParamEnumerator keyValue = PersistKeyMap.GetKeys();
      while (keyValue.HasNext()) {
        string dataKey = (string)keyValue.Next();
        string propertyName = PersistKeyMap.Get(dataKey);
        string dataValueString = i_response.GetValue(propertyName);
        if (!StringUtil.IsBlank(dataValueString)) {
          connection.SetProperty(dataKey, dataValueString);
          if (!"credentialstoken".Equals(propertyName)) {
            connection.SetProperty(propertyName, dataValueString);
          }
          else {
            string[] credentials = StringUtil.Split(dataValueString, true, ';');
            foreach (string credential in credentials) {
              string credentialName = StringHelper.Substring(credential, 0, credential.IndexOf('='));
              string credentialValue = StringHelper.Substring(credential, credential.IndexOf('=') + 1);
              connection.SetProperty(credentialName, credentialValue);
            }
          }
        }
      }
    }

    /// <summary>
    /// No token gives Nonexistent, a missing expiry or timestamp gives Unknown, and an expiry of -1
    /// never expires. Otherwise the token is renewed once 90% of its lifetime has passed or fewer
    /// than 10 s remain. With expiry 3600 the lifetime is 3600000 ms: 3000000 ms elapsed is Valid,
    /// 3300000 is Expired, and anything past 3602000 is Invalid. Lifetimes of 10 s or less are
    /// never Valid.
    /// </summary>
    protected internal virtual CredentialsStatus GetAuthState() {
      string accessToken = ExtractAccessToken();
      if (accessToken.Length <= 0) {
        return CredentialsStatus.Nonexistent;
      }

      string expiresIn = ExtractExpiresIn();
      string timestamp = ReadProperty("_persist_credentials_timestamp");

      if (expiresIn.Length <= 0 || timestamp.Length <= 0) {
        return CredentialsStatus.Unknown;
      }

      // Non-numeric expiry or timestamp text makes long.Parse throw FormatException.
      long expiresInValue = long.Parse(expiresIn);
      if (expiresInValue == -1) {
        return CredentialsStatus.Valid;
      }

      long fileTime = long.Parse(timestamp);

      long currentTime = Clock.CurrentTimeMillis();

      long timeElapsed = currentTime - fileTime;
      long slack = expiresInValue * 1000;

      if (timeElapsed > slack * 0.9 || slack - timeElapsed < 10 * 1000) {
        // A 2000 ms grace past expiry separates Expired from Invalid;
        // RefreshCredentialsDueToStatus handles both alike.
        if (timeElapsed < slack + 2*1000) {
          return CredentialsStatus.Expired;
        }
        else {
          return CredentialsStatus.Invalid;
        }
      }

      return CredentialsStatus.Valid;
    }

    protected internal KeyedStore<string, string> PersistKeyMap;
    /// <summary>
    /// Decides whether credential-store read and write errors are raised as IOError or ignored.
    /// </summary>
    private bool failOnFileError = true;
    private bool encryptSettings = true;
    private OAuthClient authenticator = null;

    private static object waitLock = new object();
    private static object syncLock = new object();

    public static KeyedStore<string, string> SharedPersistMap = new KeyedStore<string, string>();
  }
}
