using System;
using System.IO;

namespace QueryEngine {
/// <summary>
/// Wraps a parent handler so every call first ensures a usable OAuth token and, when the parent
/// rejects the call as unauthenticated, forces a token renewal and repeats the call.
/// </summary>
internal class OAuthConnection : QueryHandlerBase, ICompletable {

	/// <summary>
	/// NOACCESS means no access token at all, INVALIDFORMAT means a token exists without an expiry
	/// or timestamp, REFRESH means it is within the last tenth of its lifetime, and INVALID means
	/// it has expired.
	/// </summary>
	internal enum TokenState { VALID = 0, INVALID = 1, REFRESH = 2, INVALIDFORMAT = 3, NOACCESS = 4 }

	private static readonly object sleepLock;
	private static readonly object oauthLock;
	private string oauthSettingsPath;
	private bool reportSettingsErrors;
	private bool checkingOAuth;
	private bool retryingAuth;

	public override void SetConnection(ITableStore prop) {
		// With no value set, OAuth defaults to "getandrefresh", so a fresh connection can both
		// obtain and renew tokens.
		string initiate = prop.GetStringSetting("initiateoauth"); 
		if(String.IsNullOrEmpty(initiate)) { prop.TrySetSetting("initiateoauth", "getandrefresh"); }
		base.SetConnection(prop);
	}

	public override bool IsReady() {
		CheckStateAndPersist(LoadOptions.Read);
		bool isconnected;
		try {	if (ParentHandler != null) { isconnected = ParentHandler.IsReady(); } else { isconnected = true; } }
        catch(NotAuthenticatedException ex) {
			// With OAuth off there is no way to renew the token, so the error goes to the caller
			// unchanged.
			if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			// Setting expiresin to 1 second makes the cached token look expired, so the recursive
			// call's CheckStateAndPersist renews it; the call is repeated once, and a second
			// rejection goes to the caller.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return IsReady(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
		}
		return isconnected;
	}

	public override void SetReady(bool closeChannel) {
		CheckStateAndPersist(LoadOptions.Read);
        try {	if (ParentHandler != null) { ParentHandler.SetReady(closeChannel); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { SetReady(closeChannel); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
	}

	public override void Begin() {
		CheckStateAndPersist(LoadOptions.Read);
		try {	if (ParentHandler !=  null) { ParentHandler.Begin(); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { this.Begin(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
	}

	public override void Commit() {
		CheckStateAndPersist(LoadOptions.Read);
		try {	if(ParentHandler != null) { ParentHandler.Commit(); }	}
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { this.Commit(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
	}

	public override void Rollback() {
		CheckStateAndPersist(LoadOptions.Read);
		try {	if (ParentHandler != null) { ParentHandler.Rollback(); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { Rollback(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
    }

	public override int GetRowCount() {
		CheckStateAndPersist(LoadOptions.Read);
		// This asks the parent for its row count, and the method returns -1 when there is no
		// parent.
		try { if (ParentHandler != null) { return ParentHandler.GetRowCount(); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return GetRowCount(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
		}
		return -1;
	}

	public override void SetRowCount(int iBatchSize) {
		CheckStateAndPersist(LoadOptions.Read);
		try {	if (ParentHandler != null) { ParentHandler.SetRowCount(iBatchSize); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { SetRowCount(iBatchSize); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
    }

	public override string[] GetColumnNames() {
        if (ParentHandler != null) { return ParentHandler.GetColumnNames(); }
        return new string[0];
    }

    public override AttributeSet[] GetFields(string databaseName) {
        if (ParentHandler != null) { return ParentHandler.GetFields(databaseName); }
        return new AttributeSet[0];
    }

	public override SchemaObject[] GetTables(string catalog, string tableName) {

		CheckStateAndPersist(LoadOptions.Read);
        try {	if (ParentHandler != null) { return ParentHandler.GetTables(catalog, tableName); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return GetTables(catalog, tableName); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return new SchemaObject[0];
    }

	public override SchemaObject[] GetViews(string catalog, string procName) {
		CheckStateAndPersist(LoadOptions.Read);
        try {	if (ParentHandler != null) { return ParentHandler.GetViews(catalog, procName); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return GetViews(catalog, procName); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return new SchemaObject[0];
    }

	public override ColumnInfo[] GetRows(string databaseName, string tableName, string schemaName) {

		CheckStateAndPersist(LoadOptions.Read);
        try {   if (ParentHandler != null) { return ParentHandler.GetRows(databaseName, tableName, schemaName); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return this.GetRows(databaseName, tableName, schemaName); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return new ColumnInfo[0];
    }

	public override TableReference[] GetProcedures(string databaseName, string tableName) {

		CheckStateAndPersist(LoadOptions.Read);
        try {	if (ParentHandler != null) { return ParentHandler.GetProcedures(databaseName, tableName); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return GetProcedures(databaseName, tableName); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return new TableReference[0];
	}

	public override ColumnSpec[] GetParameters(string catalog, string tableName, string schemaName) {

		CheckStateAndPersist(LoadOptions.Read);
        try {	if (ParentHandler != null) { return ParentHandler.GetParameters(catalog, tableName, schemaName); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return GetParameters(catalog, tableName, schemaName); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return new ColumnSpec[0];
    }

	public override IRowSet CreateWriter(ExpressionContext psql, ResultList<QueryParameter> parameters, int iBatchSize) {

		// Writers and Open check the token in Write mode, while read and metadata calls use Read
		// mode.
		CheckStateAndPersist(LoadOptions.Write);
        try {
			if (ParentHandler != null) {
				IRowSet ps = ParentHandler.CreateWriter(psql, parameters, iBatchSize);
				// The writer is handed this handler, so its later calls can pass through the same
				// token handling.
				ps.Accept(this);
				return ps;
			}
        } catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { return CreateWriter(psql, parameters, iBatchSize); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
        return null;
	}

	public override void Open() {
		CheckStateAndPersist(LoadOptions.Write);
		try { if(ParentHandler != null) { ParentHandler.Open(); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { this.Open(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
	}

	public override void Close() {
        // Tokens are checked and saved before the parent is closed; PersistTokens closes the
        // parent as well, so the parent's Close runs twice.
        this.PersistTokens();
        try {	if (ParentHandler != null) { ParentHandler.Close(); } }
        catch (NotAuthenticatedException ex) {
            if((GetInitiateOAuth() == 0)) {  throw; } //Only retry if we can refresh the token.
			if (retryingAuth) { throw; } Connection.SetSetting("expiresin", "1"); retryingAuth = true; try { this.Close(); } finally { retryingAuth = false; } //The cached access token was probably invalidated.
        }
	}
	public override void Dispose2() {
		if(ParentHandler != null) { ParentHandler.Dispose2(); }
	}

    public void PersistTokens() {
        if (check_current()) {
            Authorize();
            // The trace hides the token values and logs only the timestamp and expiry.
            Connection.WriteTrace("_persist_oauthaccesstoken: [*****], " +
              "_persist_oauthaccesstokensecret: [*****], " +
              "_persist_token_timestamp: [" + GetProperty("_persist_token_timestamp") + "], " +
              "_persist_oauthexpiresin: [" + GetProperty("_persist_oauthexpiresin") + "], " +
              "_persist_oauthrefreshtoken: [*****]", 5);
        }
        if(ParentHandler != null) { ParentHandler.Close(); }
    }

    /// <summary>Initiate OAuth authentication.</summary>
    public void Complete() {
		// Authorization runs when "_nextpage_ensureoauth" is unset, because true is passed as the
		// default.
		if(MetadataHelper.B(this.GetProperty("_nextpage_ensureoauth"), true)) { this.Authorize(); }
    }

    /// <summary>Initiate OAuth authentication when it is required for the given mode.</summary>
    public void CheckStateAndPersist(LoadOptions mode) {
        // Offline and Schema modes never trigger authorization.
        if (mode != LoadOptions.Offline && mode != LoadOptions.Schema && this.check_current()) {
            this.Authorize();
            Connection.WriteTrace("_persist_oauthaccesstoken: [*****], " +
            "_persist_oauthaccesstokensecret: [*****], " +
            "_persist_token_timestamp: [" + this.GetProperty("_persist_token_timestamp") + "], " +
            "_persist_oauthexpiresin: [" + this.GetProperty("_persist_oauthexpiresin") + "], " +
            "_persist_oauthrefreshtoken: [*****]", 5);
        }
    }

	private bool check_current(){
		// This guard stops reentry, because the procedure lookup below may call back into this
		// handler.
		if (checkingOAuth) { return false; }

		try {
			checkingOAuth = true;
			var s = ConnectorRegistry.Settings.r(SettingKey.OAuthSupport);
			// OAuth is checked only when the registry reports "*" for OAuth support.
			if (!"*".Equals(s)) { return false; }
			bool required = GetInitiateOAuth() != 0;
			if (required) {
				ItemCollection procs = Connection.GetProcedures(null, null, "GetOAuthAccessToken");
				// When no GetOAuthAccessToken procedure exists, there is nothing to call, so OAuth
				// is treated as not required.
				if (procs.CountItems() == 0) { required = false; }
			}
			return required;
		}finally{
			checkingOAuth = false;
		}
	}

// The below functions are specifically for OAuth.
	private void LoadOAuthSettings() {
		oauthSettingsPath = GetOAuthSettingsLocation();
		// check if OAuthSettings was located in user profile
		if (oauthSettingsPath.StartsWith("%APPDATA%")) {
            // A leading %APPDATA% is replaced with the user profile folder.
            oauthSettingsPath = MetadataHelper.j(oauthSettingsPath, "%APPDATA%", IntParser.B());
		}

		// normalize path slashes
		if (oauthSettingsPath.Contains("/") && ("\\" == LocationResolver.D())) { oauthSettingsPath = MetadataHelper.j(oauthSettingsPath, "/", "\\"); }
		if (oauthSettingsPath.Length > 0) {
			String oauthfname = oauthSettingsPath;
			// track whether we are doing a just in time migration
			bool migration_did_just_occur = false;

			// cover migration by:
			// 1. Was the old version location specified (the default).
			if (oauthSettingsPath.Equals(IntParser.B() + "\\EvdeFen\\Bing Data Provider\\OAuthSettings.txt")) {
				// 2. Check that the old version location doesn't exist, and the new one does.
				LocationResolver sfile_oauthfnameOld = new LocationResolver(oauthSettingsPath);
				// Migration happens only when the default file at the old location is missing and
				// a file exists at the new location; the old file is deleted once it has been
				// read.
				if (!sfile_oauthfnameOld.T()) {
					LocationResolver sfile_oauthfnameNew = new LocationResolver(MetadataHelper.y(IntParser.n(), "OAuthSettings.txt"));
					if (sfile_oauthfnameNew.T()) {  // if the newer version exists, migrate to new version:
						oauthfname = MetadataHelper.y(IntParser.n(), "OAuthSettings.txt");
						migration_did_just_occur = true;
					}
				}
			} else {
				LocationResolver fInfo = new LocationResolver(oauthSettingsPath);
				// A path that exists but is not a file is taken to be a folder, and
				// OAuthSettings.txt is appended to it.
				if (fInfo.T() && !fInfo.IL()) { // ensure the OAuthSettings filename
					oauthSettingsPath = MetadataHelper.y(oauthSettingsPath, "OAuthSettings.txt");
					oauthfname = oauthSettingsPath;
				}
			}

			LocationResolver fi = new LocationResolver(oauthfname);
			if (fi.T()) {
				StreamReader reader = null;
				try {
                    reader = new StreamReader(oauthfname);
                    string l;
                    while ((l = reader.ReadLine()) != null) {
						string line = l.Trim();
						// Each line holds a key=value pair split at the first '='; lines without
						// '=' are skipped, and each value overwrites the in-memory setting with
						// the same name.
						int nEq = line.IndexOf("=");
						if (nEq != -1) {
							String key = StringUtil2.q(line, 0, nEq);
							String value = StringUtil2.s(line, nEq+1);
							// Store the values read in memory.
							Connection.SetSetting(key, value);
						}
                    }
                } catch (Exception ex) {
				// Fail silently.
					if (reportSettingsErrors) { throw ErrorFactory.w("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", MetadataHelper.QN(ex)); }
				} finally {
					if (reader != null) {
						try { reader.Close(); } catch (Exception ignore) { }
					}
					// if the migration did occur, remove previous version of file
					if(migration_did_just_occur) {
						try {
							PersistOAuthSettings();
							fi.a();
						} catch (Exception ignore) { }
					}
				}
			}
		}
		
	}
	private void PersistOAuthSettings() {
		// Nothing is written when no settings path is set.
		if (MetadataHelper.Hs(oauthSettingsPath)) {
			return;
		}

		// Create directory if needed
		LocationResolver fl = new LocationResolver(oauthSettingsPath);
		string folder = fl.r();
		LocationResolver rpt = new LocationResolver(folder);
		if (!rpt.T()) { rpt.IY(); }

        // Delete before writing in case it already exists.
		if (fl.T()) { fl.a(); }

		try {
			SqlBuilder sb = new SqlBuilder();

			string nl = Environment.NewLine;

			// Only non-empty values are written, each on its own line.
			if (!MetadataHelper.Hs(this.GetProperty("_persist_token_timestamp"))) {
				sb.eW("_persist_token_timestamp").eW("=").eW(this.GetProperty("_persist_token_timestamp")).eW(nl);
			}

			if (!MetadataHelper.Hs(this.GetProperty("_persist_oauthexpiresin"))) {
				sb.eW("_persist_oauthexpiresin").eW("=").eW(this.GetProperty("_persist_oauthexpiresin")).eW(nl);
			}

            if (!MetadataHelper.Hs(this.GetProperty("_persist_oauthaccesstoken"))) {
                sb.eW("_persist_oauthaccesstoken").eW("=").eW(this.GetProperty("_persist_oauthaccesstoken")).eW(nl);
            }

            if (!MetadataHelper.Hs(this.GetProperty("_persist_oauthrefreshtoken"))) {
                sb.eW("_persist_oauthrefreshtoken").eW("=").eW(this.GetProperty("_persist_oauthrefreshtoken")).eW(nl);
            }

            if (!MetadataHelper.Hs(this.GetProperty("_persist_oauthaccesstokensecret"))) {
                sb.eW("_persist_oauthaccesstokensecret").eW("=").eW(this.GetProperty("_persist_oauthaccesstokensecret")).eW(nl);
            }

            if (!MetadataHelper.Hs(this.GetProperty("_persist_oauthserverurl"))) {
                sb.eW("_persist_oauthserverurl").eW("=").eW(this.GetProperty("_persist_oauthserverurl")).eW(nl);
            }

            if (!MetadataHelper.Hs(this.GetProperty("_persist_companyid"))) {
                sb.eW("_persist_companyid").eW("=").eW(this.GetProperty("_persist_companyid")).eW(nl);
            }

             if (!MetadataHelper.Hs(this.GetProperty("_persist_instance_url"))) {
                sb.eW("_persist_instance_url").eW("=").eW(this.GetProperty("_persist_instance_url")).eW(nl);
            }
			MetadataHelper.G(sb.ToString(), oauthSettingsPath);
		} catch (Exception ex) {
			if (reportSettingsErrors) { throw ErrorFactory.w ("OauthException",
				"An error was encountered when writing the OAuthSettings to disk: [{0}]", MetadataHelper.QN(ex)); }
		}
	}

	/// <summary>Initiate OAuth authentication.</summary>
	public void Authorize()
	{
		// When any alternate credential property is set, OAuth is skipped entirely.
		if (check_addtoinstance()) {
			return;
		}
		
		// The process-wide lock serializes authorization between connections in this process; the
		// lock file below does the same across processes.
		lock (oauthLock) {
			LoadOAuthSettings();
			if (GetInitiateOAuth()==0) {
				return;
			}

			// Check if OAuth is necessary. Requirements are to have a client ID & secret or JWT parameters.
			string clientId = this.GetProperty("oauthclientid");
			string clientSecret = this.GetProperty("oauthclientsecret");
			bool token_prefix_specified = !MetadataHelper.Hs(this.GetProperty("oauthjwtcert"));
			bool jwtmode = ConnectorRegistry.Settings.E(SettingKey.OAuthJwtMode);
			// Going ahead needs both the client ID and secret, JWT mode, or a JWT certificate;
			// otherwise the call returns quietly when alternate keys are configured and throws
			// when they are not.
			if (!((!string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(clientSecret)) || jwtmode || token_prefix_specified)) {
				if (GetRefreshKeyPresent()) {
					return;
				}
				// Throw an exception if OAuth may be required and the necessary parameters are missing.
				throw ErrorFactory.w("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
			}
			// Determine if there is a value stored already.
			TokenState status = GetTokenStatus();

            if (status != TokenState.VALID) {
                // We are using the filesystem as our MUTEX, we need to load the settings to determine where to create the MUTEX.
                if (!string.IsNullOrEmpty(oauthSettingsPath)) {
                    // Using a Mutex, we will block any ability for multiple instances of the driver to perform OAuth simultaneously for the same token.
                    String mt = MetadataHelper.f((string)null, oauthSettingsPath);
                    try {
                        long start = Clock.l();
                        // The lease is the connection timeout in milliseconds, raised to
                        // OAuthTokenLeaseTime when that is larger; that value has a minimum of
                        // 1000 ms. For example, a 30 s timeout gives a 30000 ms lease.
                        long leasetime = Connection.GetTimeout() * 1000;
                        // The OAuthTokenLeaseTime timeout setting should be at least 1 second if set.
                        int timeout = MetadataHelper.s(this.GetProperty("OAuthTokenLeaseTime"), 1000);
                        if (timeout < 1000) { timeout = 1000; } // Default to 1 second.
                        if (leasetime < timeout) { leasetime = timeout; } // Increase the leasetime if the user specified a higher timeout.
                        string lock_file = oauthSettingsPath + ".lock";
                        // A lock file whose timestamp is older than one lease is treated as left
                        // behind and removed before waiting.
                        if (MetadataHelper.f(lock_file) < (start - leasetime)) { MetadataHelper.G(lock_file); }  // Delete the lock file if it's older than the leasetime.
                        // An empty string means the lock was not acquired; the loop polls every 50
                        // ms until it is.
                        while (mt.Equals("")) {
                            // We set the mutex using a lock file, we need to ensure that another instance didn't just do OAuth it before we do.
                            // In case a program terminates abruptly, or is naughty and doesn't close connections we need to forcibly close the lock file.
                            MetadataHelper.M(sleepLock, 50, true);
                            if ((Clock.l() > (start + leasetime))) {
                                // A lock file touched after the wait began means another instance
                                // is still working, so the lease window restarts instead of the
                                // lock being broken.
                                if (MetadataHelper.f(lock_file) > start) {
                                    start = Clock.l(); // The stream was changed, meaning another instance is doing oauth - update the start time.
                                } else {
                                    MetadataHelper.G(lock_file);  // The lock has been held for longer than the standard token duration, force close the lock.
                                }
                            }
                            mt = MetadataHelper.f((string)null, oauthSettingsPath);
                        }
                        // OAuth initiation from another instance should be complete.  Load the settings.
                        LoadOAuthSettings();
                        status = GetTokenStatus();
					// A token that is near expiry or has no timestamp after the wait leads to a
					// full timeout pause before renewing.
					if (timeout > 0 && (status == TokenState.REFRESH || status == TokenState.INVALIDFORMAT)) {
                            // Busy wait for the timeout.
                            long start2 = Clock.l();
                            while ((Clock.l() - start2) < timeout) {
                                MetadataHelper.M(sleepLock, 50, true);
                            }
                        }
                        // Update OAuth credentials if still necessary.
                        if (status != TokenState.VALID) { UpdateOAuthTokens(status, token_prefix_specified); }
                    } finally {
                        // The lock is released even when the token update throws.
                        MetadataHelper.G(mt); // Release the lock.
                    }
                } else {
                    // No settings location was specified, update OAuth credentials.
                    UpdateOAuthTokens(status, token_prefix_specified);
                }
            }

            // Set the OAuth credentials on the connection.
			string oauthaccesstoken = GetAccessToken();
			// Empty values are never copied over, so existing connection settings stay in place.
			if  (oauthaccesstoken.Length > 0) { Connection.SetSetting("oauthaccesstoken", oauthaccesstoken); }
			
			string oauthaccesstokensecret = this.GetProperty("_persist_oauthaccesstokensecret");
			if  (oauthaccesstokensecret.Length > 0) { Connection.SetSetting("oauthaccesstokensecret", oauthaccesstokensecret); }
			
			string oauthserverurl = this.GetProperty("_persist_oauthserverurl");
			if  (oauthserverurl.Length > 0) { Connection.SetSetting("oauthserverurl", oauthserverurl); }
			
			string companyid = this.GetProperty("_persist_companyid");
			if  (companyid.Length > 0) { Connection.SetSetting("companyid", companyid); }

			String instance_url = this.GetProperty("_persist_instance_url");
			if  (instance_url.Length > 0) { Connection.SetSetting("instance", instance_url); }
		}
	}

	private void UpdateOAuthTokens(TokenState s, bool token_prefix_specified) {
        int initiateoauth = GetInitiateOAuth();
        string refreshtoken = GetRefreshToken();
        // Getting a fresh token when none exists needs mode 1 (get and refresh); mode 2 can only
        // refresh.
        if (s == TokenState.NOACCESS && initiateoauth == 1) {
            SetOAuthStatus(token_prefix_specified);
        } else if (s == TokenState.INVALID || s == TokenState.REFRESH) {
            if (token_prefix_specified) {
                // With a JWT certificate, a new token is always requested, because a JWT
                // certificate does not use the refresh token.
                SetOAuthStatus(token_prefix_specified);
            } else if (!string.IsNullOrEmpty(refreshtoken)) {
                SetOAuthRefreshStatus();
            } else if (initiateoauth == 1) {
                SetOAuthStatus(token_prefix_specified);
            }
		} else if ((s == TokenState.NOACCESS || s == TokenState.INVALIDFORMAT) && !string.IsNullOrEmpty(refreshtoken)) {
            SetOAuthRefreshStatus(); // Update using the refresh token if available.
		}
		PersistOAuthSettings();
	}
	
	private string GetOAuthSettingsLocation() {
		String oauthfilename = this.GetProperty("OAuthSettingsLocation");
		return oauthfilename;
	}

	private string GetAccessToken() {
		String accesstoken = this.GetProperty("oauthaccesstoken");
		// Explicit connection settings take precedence over the values loaded from the settings
		// file.
		if (accesstoken.Length <= 0) {
			accesstoken = this.GetProperty("_persist_oauthaccesstoken");
		}
		return accesstoken;
	}
	
	private string GetExpiresIn() {
		String expiresin = this.GetProperty("expiresin");
		if (expiresin.Length <= 0) {
				expiresin = this.GetProperty("_persist_oauthexpiresin");
			// The persisted value is copied into the live setting, so the next read takes it
			// directly.
			Connection.SetSetting("expiresin", expiresin);
		}
		return expiresin;
	}

	private string GetRefreshToken() {
			String refreshtoken = this.GetProperty("oauthrefreshtoken");
			if (refreshtoken.Length <= 0) {
				refreshtoken = this.GetProperty("_persist_oauthrefreshtoken");
				Connection.SetSetting("oauthrefreshtoken", refreshtoken);
			}
		return refreshtoken;
	}

	private int GetInitiateOAuth() {
		String initiateoauth_str = this.GetProperty("initiateoauth");
		// Matching appears to ignore case: "OFF" gives 0, "GETANDREFRESH" gives 1, "REFRESH" gives
		// 2, a true-like value gives 1, and anything else gives 0. GETANDREFRESH is tested before
		// REFRESH.
		if (MetadataHelper.Hs(initiateoauth_str) || StringUtil2.n(initiateoauth_str, "OFF")) {
			return 0;
		} else if (StringUtil2.n(initiateoauth_str, "GETANDREFRESH")) {
			return 1;
		} else if (StringUtil2.n(initiateoauth_str, "REFRESH")) {
			return 2;
		} else if (IntParser.s(initiateoauth_str)) {
			return 1; // Reponds equally to 1 or true
		} else {
			return 0;
		}
	}

    private string GetProperty(string key) {
        var v = Connection.GetStringSetting(key);
        return (v == null) ? "" : v;
    }
	private Boolean GetRefreshKeyPresent() {
        var rt = ConnectorRegistry.Settings.r(SettingKey.OAuthAlternateKeys);
		return !MetadataHelper.Hs(rt) ? true : false;
	}

	/// <summary>Determine if one of the alternative credential properties is set.</summary>
	/// <returns>True if OAuth verification should be skipped.</returns>
	private Boolean check_addtoinstance() {
        var rt = ConnectorRegistry.Settings.r(SettingKey.OAuthAlternateKeys);
		if (!MetadataHelper.Hs(rt)) {
            foreach (String aa in MetadataHelper.v(rt, true, ',')) { if (this.GetProperty(aa).Length > 0) {
					return true;
				} }
		}
		return false;
	}

	/// <summary>Request a new OAuth access token, unless prompting is not allowed.</summary>
	private void SetOAuthStatus(bool prompt) {
		bool isasp = Connection.GetBoolSetting("CheckPromptMode", true);
        // A new token needs a user prompt, which is refused when prompt checking is on and the
        // connection builder reports 0, unless a JWT certificate is in use.
        if (isasp && Connection.GetConnectionStringBuilder().w() == 0 && !prompt) {
            throw ErrorFactory.w("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
        }
        UpdateTokenSetting(1);
	}
	/// <summary>Refresh the OAuth access token.</summary>
	private void SetOAuthRefreshStatus() {
		UpdateTokenSetting(0);
	}

	private void UpdateTokenSetting(int modetype) {
        ColumnOptions qp = new ColumnOptions();
        // The timestamp is taken before the request, so the computed lifetime errs on the short
        // side.
        Connection.TrySetSetting("_persist_token_timestamp", "" + Clock.l());
        ResultList<IRequestParameters> oauthRS = null;
        switch (modetype) {
            case 1:
                qp.r("authmode", "APP");
                oauthRS = ExecuteCommand("GetOAuthAccessToken.rsb", qp, 0, LoadOptions.Write);
                break;
            case 0:
                qp.r("oauthrefreshtoken", GetRefreshToken());
                oauthRS = ExecuteCommand("RefreshOAuthAccessToken.rsb", qp, 0, LoadOptions.Write);
                break;
        }
        // This dereferences oauthRS, which stays null for any modetype other than 0 or 1.
        if (oauthRS.h() > 0) {
            IRequestParameters oauthresp = oauthRS.Ru(0);
            string temptoken = oauthresp.GetText("oauthaccesstoken");
            // Each returned value is stored twice: as the live setting and as the _persist_ copy
            // that gets written to disk.
            if (!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("oauthaccesstoken", temptoken); Connection.SetSetting("_persist_oauthaccesstoken", temptoken); } //1. cache in prop, 2. save to persist object
            temptoken = oauthresp.GetText("oauthaccesstokensecret");
            if (!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("oauthaccesstokensecret", temptoken); Connection.SetSetting("_persist_oauthaccesstokensecret", temptoken); }
            temptoken = oauthresp.GetText("oauthrefreshtoken");
            //The refresh token can stay the same or change
            if(!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("oauthrefreshtoken", temptoken); Connection.SetSetting("_persist_oauthrefreshtoken", temptoken); }
            temptoken = oauthresp.GetText("expiresin");
            if (!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("expiresin", temptoken); Connection.SetSetting("_persist_oauthexpiresin", temptoken); }
            temptoken = oauthresp.GetText("companyid");
            if (!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("companyid", temptoken); Connection.SetSetting("_persist_companyid", temptoken); }
            temptoken = oauthresp.GetText("instance");
            if (!MetadataHelper.Hs(temptoken)) { Connection.SetSetting("instance", temptoken); Connection.SetSetting("_persist_instance_url", temptoken); }
        }
    }


	private TokenState GetTokenStatus() {
		if (GetAccessToken().Length <= 0) {
			// No need to check anything else, we have no access token so we need to fetch one.
			return TokenState.NOACCESS; 
		}
		
		String expiresin_str = this.GetExpiresIn();
		
		// Check if our token was assigned a timestamp, if not it was never set by the driver.
		String timestamp_str = this.GetProperty("_persist_token_timestamp");
		if (expiresin_str.Length <= 0 || timestamp_str.Length <= 0) {
			return TokenState.INVALIDFORMAT; // Unable to verify that we have a valid token to start - format is invalid.
		}

		// Check if the token is valid...
		Int64 expiresin = Int64.Parse(expiresin_str);
		if (expiresin == -1) {
			return TokenState.VALID; // The token does not expire.
		}
		long timestamp = long.Parse(timestamp_str);
		long current_timestamp = Clock.l();
		long timetolive = current_timestamp - timestamp;
		long totaltime = expiresin * 1000L;
		// Times are in milliseconds. With expiresin=3600, an age over 3240000 ms gives REFRESH,
		// and an age of 3601000 ms or more gives INVALID.
		if (timetolive > (0.9 * totaltime)) { // 10% or less to live until it's invalid?
			if (timetolive < totaltime + 1000L) {
				return TokenState.REFRESH; // We should attempt refreshing it since it's just about to expire.
			} else {
				return TokenState.INVALID;
			}
		}
		return TokenState.VALID; // The token is currently still valid.
	}
	static OAuthConnection() {
		sleepLock = new object();
		oauthLock = new object();
	}
}

}
