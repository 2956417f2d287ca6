using rjo150g.lib.melmetro;
using melmetro;

namespace rjo150g {
  /// <summary>
  /// Summary description for OAuth.
  /// </summary>
  internal partial class vs {
    private Te connection;
    private string settingsLocation = null;
    private bool throwErrors = true;

    public vs(Te connection) {
      this.connection = connection;
      var initiateOAuth = this.connection.w("initiateoauth");
      var isEmpty = string.IsNullOrEmpty(initiateOAuth);
      if (isEmpty) {
        this.connection.m("initiateoauth", "true");
      }
    }

    public bool s() {
      var useOAuth = XWi.l.f("useoauth");
      if ("*".Equals(useOAuth)) {
        var mode = GetInitiateMode();
        var result = false;
        if (mode != 0) {
          result = true;
        }
        else {
          result = false;
        }

        if (result) {
          var tokenMethods = connection.mZ("GetOAuthAccessToken");
          if (tokenMethods.C() == 0) {
            result = false;
          }
        }

        return result;
      }

      return false;
    }

    /// <summary>
    /// Reads the OAuthSettings.txt file to populate in the connection. This allows the user to directly
    /// edit the file and allows the connector to make programmatic changes to it (such as when setting
    /// the Access token/token secret in OAuth 1a)
    /// </summary>
    private void LoadSettings() {
      settingsLocation = GetSettingsLocation();

      if (settingsLocation.StartsWith("%APPDATA%")) {
        // We need to make sure we resolve %APPDATA% so that when checking exists - that doesn't throw an exception.
        settingsLocation = Xor.P(settingsLocation, "%APPDATA%", lv.s());
      }

      if (settingsLocation.Contains("/") && XmH.n() == "\\") {
        settingsLocation = Xor.P(settingsLocation, "/", "\\");
      }

      if (settingsLocation.Length > 0) {
        var fileLocation = settingsLocation;
        var deleteAfterRead = false;
        if (settingsLocation.Equals(lv.s() + "\\EvdeFen\\LDAP Data Provider\\OAuthSettings.txt")) {
          XmH settingsFile = new XmH(settingsLocation);
          if (!settingsFile.v()) {
            // let's see if there is an existing file in the common application data folder
            XmH commonFile = new XmH(Xor.v(lv.X(), "OAuthSettings.txt"));
            if (commonFile.v()) {
              fileLocation = Xor.v(lv.X(), "OAuthSettings.txt");
              deleteAfterRead = true;
            }
          }
        }
        else {
          XmH location = new XmH(settingsLocation);
          // If the path already exists and is a directory - let's goto the default
          //  OAuth Setting name in that directory.
          if (location.v() && !location.R()) {
            settingsLocation = Xor.v(settingsLocation, "OAuthSettings.txt");
            fileLocation = settingsLocation;
          }
        }

        XmH file = new XmH(fileLocation);
        if (file.v()) {
          System.IO.StreamReader reader = null;
          try {
            reader = new System.IO.StreamReader(fileLocation);
            string line;
            while ((line = reader.ReadLine()) != null) {
              string trimmed = line.Trim();
              var separator = trimmed.IndexOf("=");
              if (separator != -1) {
                var name = Xry.P(trimmed, 0, separator);
                string value = Xry.a(trimmed, separator + 1);
                connection.m(name, value);
              }
            }
          }
          catch (System.Exception ex) {
            if (throwErrors) {
              throw WX.c("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", Xor.Ek(ex));
            }
          }
          finally {
            if (reader != null) {
              try {
                reader.Close();
              }
              catch (System.Exception) {
              }
            }

            if (deleteAfterRead) {
              try {
                file.d();
              }
              catch (System.Exception) {
              }
            }
          }
        }
      }
    }

    private void SaveSettings() {
      if (Xor.Xk(settingsLocation)) {
        return;
      }

      XmH file = new XmH(settingsLocation);
      var parentPath = file.s();
      XmH parent = new XmH(parentPath);
      if (!parent.v()) {
        parent.I();
      }

      if (file.v()) {
        file.d();
      }

      try {
        Xra content = new Xra();
        string newLine = System.Environment.NewLine;
        if (!Xor.Xk(this.GetProperty("_persist_token_timestamp"))) {
          content.pW("_persist_token_timestamp").pW("=").pW(this.GetProperty("_persist_token_timestamp")).pW(newLine);
        }

        if (!Xor.Xk(this.GetProperty("_persist_oauthexpiresin"))) {
          content.pW("_persist_oauthexpiresin").pW("=").pW(this.GetProperty("_persist_oauthexpiresin")).pW(newLine);
        }

        if (!Xor.Xk(this.GetProperty("_persist_oauthaccesstoken"))) {
          content.pW("_persist_oauthaccesstoken").pW("=").pW(this.GetProperty("_persist_oauthaccesstoken")).pW(newLine);
        }

        if (!Xor.Xk(this.GetProperty("_persist_oauthrefreshtoken"))) {
          content.pW("_persist_oauthrefreshtoken").pW("=").pW(this.GetProperty("_persist_oauthrefreshtoken")).pW(newLine);
        }

        if (!Xor.Xk(this.GetProperty("_persist_oauthaccesstokensecret"))) {
          content.pW("_persist_oauthaccesstokensecret").pW("=").pW(this.GetProperty("_persist_oauthaccesstokensecret")).pW(newLine);
        }

        if (!Xor.Xk(this.GetProperty("_persist_oauthserverurl"))) {
          content.pW("_persist_oauthserverurl").pW("=").pW(this.GetProperty("_persist_oauthserverurl"));
        }

        Xor.n(content.ToString(), settingsLocation);
      }
      catch (System.Exception ex1) {
        if (this.throwErrors) {
          throw WX.c("OauthException", "An error was encountered when writing " +
                                       "the OAuthSettings to disk: [{0}]",
            Xor.Ek(ex1));
        }
      }
    }

    /// <summary>
    /// Examine the settings and determine if we need to obtain a token fresh, call the refresh procedure, or simply reuse
    /// the existing token.
    /// </summary>
    public void v() {
        if (XAuthPropertiesSet()) {
            return;
        }

        LoadSettings();

        if (this.GetInitiateMode() == 0) {
            return; // we didn't use OAuth we are done.
        }

        string clientId = this.GetProperty("oauthclientid");
        string clientSecret = this.GetProperty("oauthclientsecret");
        bool hasToken = !Xor.Xk(this.GetProperty(""));
        bool hasEmbeddedToken = XWi.l.C("HasEmbeddedOAuthToken");
        if (!((clientId.Length > 0 && clientSecret.Length > 0) || hasEmbeddedToken || hasToken)) {
            if (HasXAuthProperties()) {
                return; // in this case we have xauth properties
            }

            throw WX.c("OauthException",
                "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
        }

        var tokenState = this.GetTokenState();
        if (tokenState != jT.Valid) {
            if (this.settingsLocation.Length > 0) {
                string fileLock = Xor.E(null, settingsLocation);
                try
                {
                    long time = Xmy.I();
                    long timeout = this.connection.O() * 1000;
                    // if the lock is older than the connection timeout then we are cleaning up a stale lock
                    // try to delete it once.
                    if (Xor.a(this.settingsLocation + ".lock") < time - timeout) {
                        Xor.U(this.settingsLocation + ".lock");
                    }

                    while (fileLock.Equals(""))
                    {
                        Xor.X(lockObject, 50, true);
                        // Limit the Lock interval to connection timeout to avoid infinite loops
                        if (Xmy.I() > time + timeout)
                        {
                            // If the lock was renewed in the meantime keep waiting,
                            //  otherwise remove the lock that was left behind.
                            if (Xor.a(this.settingsLocation + ".lock") > time)
                            {
                                time = Xmy.I();
                            }
                            else
                            {
                                Xor.U(this.settingsLocation + ".lock");
                            }
                        }

                        fileLock = Xor.E(null, settingsLocation);
                    }

                    this.LoadSettings(); // make sure we pick up everything possibly in the file

                    tokenState = this.GetTokenState();
                    // only do this if we still need to hit the internet
                    if (tokenState != jT.Valid) {
                        this.UpdateTokens(tokenState, hasToken);
                    }
                }
                finally
                {
                    Xor.U(fileLock);
                }
            }
            else {
                this.UpdateTokens(tokenState, hasToken);
            }
        }

        String accessToken = this.GetAccessToken();

        if (accessToken.Length > 0) {
            this.connection.m("oauthaccesstoken", accessToken);
        }

        string fixedSecret = this.GetProperty("_persist_oauthaccesstokensecret");

        if (fixedSecret.Length > 0) {
            this.connection.m("oauthaccesstokensecret", fixedSecret);
        }

        String serverUrl = this.GetProperty("_persist_oauthserverurl");
        if (serverUrl.Length > 0) {
            this.connection.m("oauthserverurl", serverUrl);
        }
    }

    /// <summary>
    /// When we can't establish a stale token - we need to determine if the Access + refresh token
    /// should be updated.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="hasToken"></param>
    private void UpdateTokens(jT state, bool hasToken) {
        int mode = this.GetInitiateMode();
        String refreshToken = this.GetRefreshToken();
        if (state == jT.Missing && mode == 1) {
            this.GetNewToken();
        }
        else {
            if (state == jT.Expiring) {
                if (hasToken) {
                    this.GetNewToken();
                }
                else {
                    if (refreshToken.Length > 0) {
                        // we have a refresh token, try to use it
                        this.RefreshToken();
                    }
                    else {
                        // we don't have an OAuth Refresh token, just re-apply
                        if (mode == 1) {
                            this.GetNewToken(); // apply app token
                        }
                    }
                }
            }
            else {
                if ((state == jT.Missing || state == jT.Unknown) && refreshToken.Length > 0) {
                    this.RefreshToken();
                }
                // else do nothing, no need to hit the internet.
            }
        }

        this.SaveSettings();
    }

    private string GetSettingsLocation() {
        return this.GetProperty("OAuthSettingsLocation");
    }

    private String GetAccessToken() {
        String accessToken = this.GetProperty("oauthaccesstoken");
        if (accessToken.Length <= 0) {
            accessToken = this.GetProperty("_persist_oauthaccesstoken");
        }

        return accessToken;
    }

    private String GetExpiresIn() {
        String expiresIn = this.GetProperty("expiresin");
        if (expiresIn.Length <= 0) {
            expiresIn = this.GetProperty("_persist_oauthexpiresin");
            this.connection.m("expiresin", expiresIn);
        }

        return expiresIn;
    }

    private String GetRefreshToken() {
        String refreshToken = this.GetProperty("oauthrefreshtoken");
        if (refreshToken.Length <= 0) {
            refreshToken = this.GetProperty("_persist_oauthrefreshtoken");
            this.connection.m("oauthrefreshtoken", refreshToken);
        }

        return refreshToken;
    }

    /// <summary>
    /// Retrieve the OAuth state the connection was set up in.
    /// </summary>
    /// <returns></returns>
    private int GetInitiateMode() {
        String initiateoauth = this.GetProperty("initiateoauth");
        if (Xor.Xk(initiateoauth) || Xry.K(initiateoauth, "OFF")) {
            return 0;
        }

        if (Xry.K(initiateoauth, "GETANDREFRESH")) {
            return 1;
        }

        if (Xry.K(initiateoauth, "REFRESH")) {
            return 2;
        }

        if (lv.n(initiateoauth)) {
            return 1;
        }

        return 0;
    }

    private string GetProperty(string name) {
        string value = connection.w(name);
        return value == null ? "" : value;
    }

    /// <summary>
    /// XAUTH_PROPERTIES refers to properties passed as the username/password ("consumer_key"/"consumer_secret" esp.)
    /// to OAuth Connector. In OAuth Connectors, we define a custom username/password and those values are translated
    /// if the XAUTH_PROPERTIES are set.
    /// </summary>
    /// <returns></returns>
    private bool HasXAuthProperties() {
        string s = XWi.l.f("xauthproperties");
        return s.Length > 0;
    }

    private bool XAuthPropertiesSet() {
        string s = XWi.l.f("xauthproperties");
        if (s.Length > 0) {
            string[] strs = Xor.b(s, true, ',');
            for (int i = 0; i < strs.Length; i++) {
                string str = strs[i];
                if (this.GetProperty(str).Length > 0) {
                    return true;
                }
            }
        }

        return false;
    }

    private void GetNewToken() {
        this.RequestToken(1);
    }

    private void RefreshToken() {
        this.RequestToken(0);
    }

    /// <summary>
    /// Obtains a new access token from the OAuth server, or refreshes the current one.
    /// </summary>
    /// <param name="mode"></param>
    private void RequestToken(int mode) {
        Xmn input = new Xmn();
        XmT<Xaa> results = null;

        connection.m("_persist_token_timestamp", Xmy.I() + "");

        switch (mode) {
            case 1: // get (and refresh)
                input.g("authmode", "APP"); // indicate we're in app mode, don't authenticate the user
                results = connection.a("GetOAuthAccessToken.rsb", input, 0, Ty.F);
                break;
            case 0: // refresh 
                input.g("oauthrefreshtoken", this.GetRefreshToken());
                results = connection.a("RefreshOAuthAccessToken.rsb", input, 0, Ty.F);
                break;
        }

        if (results.C() > 0) {
            var result = results.d(0);
            var value = result.Qh("oauthaccesstoken");
            if (!Xor.Xk(value)) {
                connection.m("oauthaccesstoken", value);
                connection.m("_persist_oauthaccesstoken", value);
            }

            value = result.Qh("oauthaccesstokensecret");
            if (!Xor.Xk(value)) {
                connection.m("oauthaccesstokensecret", value);
                connection.m("_persist_oauthaccesstokensecret", value);
            }

            value = result.Qh("oauthrefreshtoken");
            if (!Xor.Xk(value)) {
                connection.m("oauthrefreshtoken", value);
                connection.m("_persist_oauthrefreshtoken", value);
            }

            value = result.Qh("expiresin");
            if (!Xor.Xk(value)) {
                connection.m("expiresin", value);
                connection.m("_persist_oauthexpiresin", value);
            }
        }
    }
    
    private jT GetTokenState() {
        String accessToken = this.GetAccessToken();
        if (accessToken.Length <= 0) {
            return jT.Missing; // NO ACCESS TOKEN
        }

        string expiresIn = this.GetExpiresIn();
        string timestamp = GetProperty("_persist_token_timestamp");
        if (expiresIn.Length <= 0 || timestamp.Length <= 0) {
            return jT.Unknown; // EXPIRES IN OR TOKEN TIMESTAMP IS MISSING
        }

        long expires = long.Parse(expiresIn); // this is in seconds remaining from when the previous token was set.
        if (expires == -1) {
            return jT.Valid; // DOES NOT EXPIRE
        }

        long tokenTime = long.Parse(timestamp);
        long now = Xmy.I();
        long elapsed = now - tokenTime; // time in ms since
        long lifetime = expires * 1000; // time in ms till expires
        if (elapsed > (lifetime * 0.9)) {
            return jT.Expiring; // NEAR EXPIRING
        }

        return jT.Valid; // NOT NEAR EXPIRING - WE'RE GOOD TO GO
    }

    private static object lockObject = new object();
  }
}
