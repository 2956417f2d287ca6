/*
 * Runs the OAuth token lifecycle for one DataConnection and keeps every token value as a property
 * on that connection. Authenticate is the entry point. It loads persisted values from
 * OAuthSettings.txt, judges the token with GetTokenState and, when the token is not valid, waits
 * on a lock path derived from that file. It then reloads the settings, requests or refreshes a
 * token through connection scripts and writes the persisted values back. Properties prefixed
 * _persist_ are the ones saved to and read from the file; the plain names such as oauthaccesstoken
 * are live values, and the getters fall back from them to the persisted ones. LoadSettings must
 * run before SaveSettings, because it sets the settingsLocation field that SaveSettings writes
 * under.
 */
using System;
using System.IO;

namespace App.Messaging {

  internal class OAuthManager {

    /// <summary>
    /// The owning connection. Every token, setting and flag that this class reads or writes is a
    /// property on it.
    /// </summary>
    private DataConnection connection = null;
    /// <summary>
    /// Set by LoadSettings from OAuthSettingsLocation, or from DataTypes.j() when that is empty.
    /// SaveSettings writes under this field, so LoadSettings must have run first.
    /// </summary>
    private string settingsLocation = null;
    /// <summary>
    /// Flag for deciding whether or not to throw exceptions.
    /// </summary>
    private bool throwOnError = true;

    /// <summary>
    /// When the connection has no initiateoauth value, it is set to "true", so ShouldUseOAuth then
    /// reads "true" instead of an empty value.
    /// </summary>
    public OAuthManager(DataConnection owner) {
      connection = owner;
      string initiate = connection.r("initiateoauth");
      bool hasValue = !string.IsNullOrEmpty(initiate);
      if(!hasValue) {
        connection.SetProperty("initiateoauth", "true");
      }
    }

    /// <summary>
    /// The result can be true only when the global useoauth setting is exactly "*" and the
    /// initiateoauth value converts to true. Even then, a GetOAuthAccessToken procedure lookup
    /// whose F() is 0 forces the result to false.
    /// </summary>
    public bool ShouldUseOAuth() {
      string useOAuth = GlobalConfig.DefaultSettings.V("useoauth");
      bool initiate;
      string value;
      ResultList<AttributeBag> procedures;
      bool result;
      bool t = "*".Equals(useOAuth);
      if(!t) {
        result = false;
      } else {
        initiate = false;
        // A ConnectorException2 raised here is swallowed and leaves initiate false, so OAuth is
        // reported off instead of the error surfacing. An empty value also leaves initiate false.
        try {
          value = GetProperty("initiateoauth");
          t = value.Length <= 0;
          if(!t) {
            initiate = ValueConverter.l(value);
          }
        } catch(ConnectorException2) {
        }
        t = !initiate;
        if(!t) {
          procedures = connection.GetProcedures("GetOAuthAccessToken");
          t = !(procedures.F() == 0);
          if(!t) {
            initiate = false;
          }
        }
        result = initiate;
      }
      return result;
    }

    private void LoadSettings() {
      this.settingsLocation = GetSettingsLocation();
      string settingsPath;
      SettingsFile settingsFile;
      System.IO.StreamReader reader;
      string line;
      string[] parts;
      // An empty OAuthSettingsLocation is replaced by DataTypes.j(). If that is also empty, the
      // method reads nothing and the connection keeps its current values.
      bool u = this.settingsLocation.Length > 0;
      if(!u) {
        this.settingsLocation = DataTypes.j();
        //no throw exceptions if OAuthSettingsLocation is explictly set to ""
        throwOnError = false;
      }
      u = this.settingsLocation.Length <= 0;
      if(!u) {
        settingsPath = FormatHelpers.E(this.settingsLocation, "OAuthSettings.txt");
        settingsFile = new SettingsFile(settingsPath);
        // The file is opened only when settingsFile.E() is true.
        u = !settingsFile.E();
        if(!u) {
          reader = null;
          try {
            reader = new System.IO.StreamReader(settingsPath);
            while((line = reader.ReadLine()) != null) {
              // Each line is trimmed and passed to FormatHelpers.c with '='. When that gives fewer
              // than two parts the line is skipped; otherwise parts[0] becomes the property name
              // and parts[1] its value, and any further parts are dropped.
              parts = FormatHelpers.c(line.Trim(), true, '=');
              u = parts.Length <= 1;
              if(!u) {
                connection.SetProperty(parts[0], parts[1]);
              }
            }
          } catch(System.Exception ex) {
            // An error while opening or reading becomes an OauthException, with
            // FormatHelpers.oC(ex) as its argument, only while throwOnError is set. Otherwise
            // reading stops quietly, and the lines already applied stay on the connection.
            u = !throwOnError;
            if(!u) {
              string code = "OauthException";
              string message = "An error was encountered when reading the OAuthSettings: [{0}]";
              object[] args = new object[1];
              args[0] = FormatHelpers.oC(ex);
              throw ConnectionErrors.V(code, message, args);
            }
          } finally {
            // The reader is closed whether or not reading failed. An error from Close is swallowed
            // so it cannot replace the earlier exception.
            u = reader == null;
            if(!u) {
              try { reader.Close(); }
              catch(System.Exception) {}
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes the persisted _persist_ values back to OAuthSettings.txt under settingsLocation, as
    /// name=value text that LoadSettings reads back.
    /// </summary>
    private void SaveSettings() {
      System.IO.DirectoryInfo directory;
      string settingsPath;
      SettingsFile settingsFile;
      XmlBuilder content;
      string newLine;
      // Nothing is written when OAuthSettingsLocation is empty, even if LoadSettings chose the
      // DataTypes.j() location, so this class only ever reads that fallback location.
      bool t = GetSettingsLocation().Length > 0;
      if(!t) {
        return;
      }
      t = !FormatHelpers.jY(this.settingsLocation);
      if(!t) {
        return;
      }

      // A missing directory is created before the file is written, so the first save to a new
      // location can succeed.
      directory = new System.IO.DirectoryInfo(this.settingsLocation);
      t = directory.Exists;
      if(!t) {
        directory.Create();
      }

      settingsPath = FormatHelpers.E(this.settingsLocation, "OAuthSettings.txt");
      settingsFile = new SettingsFile(settingsPath);
      // settingsFile.W() runs only when settingsFile.E() is true, and always before the new
      // content is written.
      t = !settingsFile.E();
      if(!t) {
        settingsFile.W();
      }

      try {
        content = new XmlBuilder();
        newLine = System.Environment.NewLine;

        // Each of the six properties is added only when FormatHelpers.jY returns false for its
        // value. It is added as four pieces: the key, "=", the value and a newline. The server URL
        // comes last and gets no trailing newline.
        t = FormatHelpers.jY(GetProperty("_persist_token_timestamp"));
        if(!t) {
          content.wN("_persist_token_timestamp").wN("=").wN(GetProperty("_persist_token_timestamp")).wN(newLine);
        }

        t = FormatHelpers.jY(GetProperty("_persist_oauthexpiresin"));
        if(!t) {
          content.wN("_persist_oauthexpiresin").wN("=").wN(GetProperty("_persist_oauthexpiresin")).wN(newLine);
        }

        t = FormatHelpers.jY(GetProperty("_persist_oauthaccesstoken"));
        if(!t) {
          content.wN("_persist_oauthaccesstoken").wN("=").wN(GetProperty("_persist_oauthaccesstoken")).wN(newLine);
        }

        t = FormatHelpers.jY(GetProperty("_persist_oauthrefreshtoken"));
        if(!t) {
          content.wN("_persist_oauthrefreshtoken").wN("=").wN(GetProperty("_persist_oauthrefreshtoken")).wN(newLine);
        }

        t = FormatHelpers.jY(GetProperty("_persist_oauthaccesstokensecret"));
        if(!t) {
          content.wN("_persist_oauthaccesstokensecret").wN("=").wN(GetProperty("_persist_oauthaccesstokensecret")).wN(newLine);
        }

        t = FormatHelpers.jY(GetProperty("_persist_oauthserverurl"));
        if(!t) {
          content.wN("_persist_oauthserverurl").wN("=").wN(GetProperty("_persist_oauthserverurl"));
        }

        // Any failure in this block, including inside FormatHelpers.T, becomes an OauthException
        // only while throwOnError is set; otherwise it is ignored.
        FormatHelpers.T(content.ToString(), settingsPath);
      } catch(System.Exception ex) {
        t = !throwOnError;
        if(!t) {
          string code = "OauthException";
          string message = "An error was encountered when writing the OAuthSettings to disk: [{0}]";
          object[] args = new object[1];
          args[0] = FormatHelpers.oC(ex);
          throw ConnectionErrors.V(code, message, args);
        }
      }
    }

    public void Authenticate() {
      string clientId, clientSecret;
      bool hasPresetToken, hasEmbeddedToken, hasExternalAuth;
      string accessToken;
      OAuthManager.TokenState state;
      string settingsPath, lockPath;
      long startTime, timeout;
      string tokenSecret, serverUrl;
      // When any property named in the global xauthproperties list has a non-empty value, OAuth is
      // skipped entirely.
      bool ak = !IsExternallyAuthenticated();
      if(!ak) {
        return;
      }
      // Persisted values must be loaded before the credential and token checks below, because
      // those checks fall back to the _persist_ properties.
      LoadSettings();
      clientId = GetProperty("oauthclientid");
      clientSecret = GetProperty("oauthclientsecret");
      hasPresetToken = !FormatHelpers.jY(GetProperty(""));
      hasEmbeddedToken = GlobalConfig.DefaultSettings.T("HasEmbeddedOAuthToken");
      // To proceed, the connection needs a client id together with a client secret, or the
      // HasEmbeddedOAuthToken flag, or hasPresetToken. Lacking all of them returns quietly when
      // xauthproperties is configured and throws an OauthException otherwise.
      ak = (clientId.Length > 0 && clientSecret.Length > 0) || hasEmbeddedToken || hasPresetToken;
      if(!ak) {
        hasExternalAuth = HasExternalAuthProperties();
        ak = !hasExternalAuth;
        if(!ak) {
          return;
        }
        throw ConnectionErrors.V("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
      }
      // A valid token skips the lock and request steps and goes straight to copying values onto
      // the connection.
      state = GetTokenState();
      ak = state == OAuthManager.TokenState.Valid;
      if(!ak) {
        settingsPath = FormatHelpers.E(this.settingsLocation, "OAuthSettings.txt");
        // The lock path comes from FormatHelpers.x applied to the settings file, and the loop
        // below repeats for as long as that path is empty.
        lockPath = FormatHelpers.x((string)null, settingsPath);
        try {
          startTime = TimeProvider.n();
          // The wait limit is connection.j() multiplied by 1000, the same scaling GetTokenState
          // applies to expiresin against TimeProvider.n readings.
          timeout = connection.j() * 1000;
          // Before the wait starts, the .lock entry is handed to FormatHelpers.H when its
          // FormatHelpers.m value is older than startTime minus timeout.
          ak = FormatHelpers.m(settingsPath + ".lock") >= startTime - timeout;
          if(!ak) {
            FormatHelpers.H(settingsPath + ".lock");
          }
          // Each pass calls FormatHelpers.i with LockObject and 50. Once the timeout has passed,
          // the .lock entry goes to H if its m value is not after startTime; otherwise the timer
          // restarts from the current time.
          while(lockPath.Equals("")) {
            FormatHelpers.i(LockObject, 50, true);
            ak = TimeProvider.n() <= startTime + timeout;
            if(!ak) {
              ak = FormatHelpers.m(settingsPath + ".lock") <= startTime;
              if(!ak) {
                startTime = TimeProvider.n();
              } else {
                FormatHelpers.H(settingsPath + ".lock");
              }
            }
            lockPath = FormatHelpers.x((string)null, settingsPath);
          }
          // The settings are read again once the loop ends, so a token written to the file in the
          // meantime is used instead of requesting another one.
          LoadSettings();
          state = GetTokenState();
          ak = state == OAuthManager.TokenState.Valid;
          if(!ak) {
            RefreshToken(state, hasPresetToken);
          }
        } finally {
          // Runs whether the steps above succeed or throw, including when RefreshToken fails.
          FormatHelpers.H(lockPath);
        }
      }
      // The token comes from oauthaccesstoken or, when that is empty, from
      // _persist_oauthaccesstoken, so a token loaded from the file reaches the live property.
      accessToken = this.GetAccessToken();
      ak = accessToken.Length <= 0;
      if(!ak) {
        connection.SetProperty("oauthaccesstoken", accessToken);
      }
      tokenSecret = GetProperty("_persist_oauthaccesstokensecret");
      ak = tokenSecret.Length <= 0;
      if(!ak) {
        connection.SetProperty("oauthaccesstokensecret", tokenSecret);
      }
      serverUrl = GetProperty("_persist_oauthserverurl");
      ak = serverUrl.Length <= 0;
      if(!ak) {
        connection.SetProperty("oauthserverurl", serverUrl);
      }
    }

    /// <summary>
    /// Missing state requests a new token. Any other state is computed again, and only Expired
    /// leads to a request: forceNewToken asks for a new token, a non-empty refresh token triggers a
    /// refresh, and an empty one falls back to a new request. Settings are saved on every path,
    /// including Unknown and Valid, where no request is made.
    /// </summary>
    private void RefreshToken(OAuthManager.TokenState state, bool forceNewToken) {
      string refreshToken;
      bool m = !(state == OAuthManager.TokenState.Missing);
      if(!m) {
        RequestNewToken();
      } else {
        m = !(GetTokenState() == OAuthManager.TokenState.Expired);
        if(!m) {
          m = !forceNewToken;
          if(!m) {
            RequestNewToken();
          } else {
            refreshToken = GetRefreshToken();
            m = refreshToken.Length <= 0;
            if(!m) {
              this.RefreshAccessToken();
            } else {
              RequestNewToken();
            }
          }
        }
      }

      this.SaveSettings();
    }

    /// <summary>
    /// Returns the raw OAuthSettingsLocation, which is empty when unset. This method never applies
    /// the fallback that LoadSettings uses.
    /// </summary>
    private string GetSettingsLocation() {
      string location = GetProperty("OAuthSettingsLocation");

      return location;
    }

    /// <summary>
    /// Prefers the live oauthaccesstoken and falls back to the persisted copy without writing that
    /// copy back.
    /// </summary>
    private string GetAccessToken() {
      string token = GetProperty("oauthaccesstoken");
      string result;
      bool g = token.Length > 0;
      if(!g) {
        token = GetProperty("_persist_oauthaccesstoken");
      }

      result = token;

      return result;
    }

    /// <summary>
    /// Unlike GetAccessToken, the fallback value is copied into expiresin, so later calls find it
    /// on the live property, even when the copied value is empty.
    /// </summary>
    private string GetExpiresIn() {
      string expiresIn = GetProperty("expiresin");
      string result;
      bool g = expiresIn.Length > 0;
      if(!g) {
        expiresIn = GetProperty("_persist_oauthexpiresin");
        connection.SetProperty("expiresin", expiresIn);
      }

      result = expiresIn;

      return result;
    }

    /// <summary>
    /// Uses the same fallback-and-copy pattern as GetExpiresIn, applied to the refresh token.
    /// </summary>
    private string GetRefreshToken() {
      string refreshToken = GetProperty("oauthrefreshtoken");
      string result;
      bool g = refreshToken.Length > 0;
      if(!g) {
        refreshToken = GetProperty("_persist_oauthrefreshtoken");
        connection.SetProperty("oauthrefreshtoken", refreshToken);
      }

      result = refreshToken;

      return result;
    }

    /// <summary>
    /// Turns a null result from connection.r into "", which lets every caller in this class use
    /// Length without a null check.
    /// </summary>
    private string GetProperty(string name) {
      string value = connection.r(name);
      string result = value == null ? "" : value;

      return result;
    }

    /// <summary>
    /// True when the global xauthproperties setting is non-empty, whether or not any property it
    /// names has a value.
    /// </summary>
    private bool HasExternalAuthProperties() {
      string properties = GlobalConfig.DefaultSettings.V("xauthproperties");
      bool result = properties.Length > 0;

      return result;
    }

    /// <summary>
    /// The names come from FormatHelpers.c applied to the global list with ','. Each name is looked
    /// up on the connection, and the first one with a non-empty value returns true.
    /// </summary>
    private bool IsExternallyAuthenticated() {
      string properties = GlobalConfig.DefaultSettings.V("xauthproperties");
      bool m = properties.Length <= 0;
      if(!m) {
        string[] names = FormatHelpers.c(properties, true, ',');
        for(int index = 0; index < names.Length; index++) {
          string name = names[index];
          m = GetProperty(name).Length <= 0;
          if(!m) {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Mode 1 runs the GetOAuthAccessToken.rsb script with authmode set to APP.
    /// </summary>
    private void RequestNewToken() {
      RequestToken(1);
    }

    /// <summary>
    /// Mode 0 runs the RefreshOAuthAccessToken.rsb script with the current refresh token from
    /// GetRefreshToken.
    /// </summary>
    private void RefreshAccessToken() {
      RequestToken(0);
    }

    private void RequestToken(int mode) {
      QueryParameters parameters = new QueryParameters();
      ResultList<AttributeBag> results = null;
      // The timestamp is recorded before the request is sent, so GetTokenState measures the
      // token's age from the start of the request.
      connection.SetProperty("_persist_token_timestamp", "" + TimeProvider.n());
      switch(mode) {
        case 1: {
          parameters.D("authmode", "APP");
          results = connection.SendRequest("GetOAuthAccessToken.rsb", parameters, 0, CommandKind.Script);
          break;
        }
        case 0: {
          parameters.D("oauthrefreshtoken", GetRefreshToken());
          results = connection.SendRequest("RefreshOAuthAccessToken.rsb", parameters, 0, CommandKind.Script);
          break;
        }
      }
      // Only the first result row is used. Each of the four fields is set on both the live
      // property and its _persist_ twin, unless FormatHelpers.jY returns true for it, so that
      // SaveSettings writes the new value out. A field that is skipped keeps its old values; for
      // example, a refresh that returns no new refresh token keeps the old one.
      bool t = results.F() <= 0;
      if(!t) {
        AttributeBag row = results.V(0);
        string value = row.GetAttr("oauthaccesstoken");
        t = FormatHelpers.jY(value);
        if(!t) {
          connection.SetProperty("oauthaccesstoken", value);
          connection.SetProperty("_persist_oauthaccesstoken", value);
        }

        value = row.GetAttr("oauthaccesstokensecret");
        t = FormatHelpers.jY(value);
        if(!t) {
          connection.SetProperty("oauthaccesstokensecret", value);
          connection.SetProperty("_persist_oauthaccesstokensecret", value);
        }

        value = row.GetAttr("oauthrefreshtoken");
        t = FormatHelpers.jY(value);
        if(!t) {
          connection.SetProperty("oauthrefreshtoken", value);
          connection.SetProperty("_persist_oauthrefreshtoken", value);
        }

        value = row.GetAttr("expiresin");
        t = FormatHelpers.jY(value);
        if(!t) {
          connection.SetProperty("expiresin", value);
          connection.SetProperty("_persist_oauthexpiresin", value);
        }
      }
    }

    /// <summary>
    /// The state is Missing when there is no access token, Unknown when expiresin or the timestamp
    /// is empty, and Valid when expiresin is -1. Otherwise it becomes Expired once 90% of the
    /// lifetime has passed. Example: expiresin 3600 gives a lifetime of 3,600,000, so with a
    /// timestamp of 1,000,000 the state turns Expired once TimeProvider.n exceeds 4,240,000. A
    /// non-numeric value makes long.Parse throw a FormatException.
    /// </summary>
    private OAuthManager.TokenState GetTokenState() {
      string expiresIn, timestamp;
      long expires, issued, now, elapsed, lifetime;
      OAuthManager.TokenState state;
      bool w = this.GetAccessToken().Length > 0;
      if(!w) {
        state = OAuthManager.TokenState.Missing;
      } else {
        expiresIn = GetExpiresIn();
        timestamp = GetProperty("_persist_token_timestamp");
        w = expiresIn.Length > 0 && timestamp.Length > 0;
        if(!w) {
          state = OAuthManager.TokenState.Unknown;
        } else {
          expires = long.Parse(expiresIn);
          w = expires != -1L;
          if(!w) {
            state = OAuthManager.TokenState.Valid;
          } else {
            issued = long.Parse(timestamp);
            now = TimeProvider.n();
            elapsed = now - issued;
            lifetime = expires * 1000L;
            w = !(elapsed > lifetime * 0.9);
            if(!w) {
              state = OAuthManager.TokenState.Expired;
            } else {
              state = OAuthManager.TokenState.Valid;
            }
          }
        }
      }

      return state;
    }

    /// <summary>
    /// Unknown is neither refreshed nor renewed by RefreshToken. It still sends Authenticate down
    /// the lock path and causes the settings to be saved.
    /// </summary>
    private enum TokenState {
      Valid,
      Expired,
      Unknown,
      Missing
    }

    /// <summary>
    /// Shared by every instance and passed to FormatHelpers.i while waiting for a non-empty lock
    /// path.
    /// </summary>
    private static object LockObject = new object();
  }
}
