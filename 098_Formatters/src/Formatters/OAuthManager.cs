/*
 * Gets and keeps OAuth tokens for a HubSpot connection, holding every value as a connection
 * property. Authenticate is the entry point. It loads persisted values from an optional settings
 * file and judges the access token as Missing, Unknown, Expired or Valid. If needed, it requests
 * or refreshes a token through the connection's .rsb requests. Values that should survive are
 * mirrored under _persist_ names and written back to the file. A lock file next to the settings
 * file orders updates between processes.
 */
using System;
using System.IO;

namespace Formatters
{
    internal partial class OAuthManager
    {
        /// <summary>
        /// Every live and persisted value is read from and written to this connection's properties.
        /// </summary>
        private HubSpotConnection connection;
        /// <summary>
        /// Null before LoadSettings runs. An empty value means no file is used: SaveSettings then
        /// does nothing and Authenticate skips locking.
        /// </summary>
        private string settingsPath = null;
        /// <summary>
        /// While true, file read and write errors surface as OauthException instead of being
        /// swallowed.
        /// </summary>
        private bool throwOnError = true;
        /// <summary>
        /// Shared by all instances and used only as the object waited on between lock attempts.
        /// </summary>
        private static object fileLock = new object();

        /// <summary>
        /// Defaults initiateoauth to true, which GetInitiateMode reads as mode 1.
        /// </summary>
        public OAuthManager(HubSpotConnection connection)
        {
            this.connection = connection;
            string initiate = this.connection.GetConnectionProperty("initiateoauth");
            if (string.IsNullOrEmpty(initiate))
            {
                this.connection.SetProperty("initiateoauth", "true");
            }
        }

        /// <summary>
        /// Returns true only when the registry's useoauth value is exactly *, the initiate mode is
        /// not 0, and the connection lists a GetOAuthAccessToken stored procedure.
        /// </summary>
        public bool ShouldUseOAuth()
        {
            string useOAuth = HubSpotRegistry.ConnectionProperties.GetValue("useoauth");
            if (!"*".Equals(useOAuth))
            {
                return false;
            }
            bool result = GetInitiateMode() != 0;
            if (result)
            {
                ResultSet<ConnectorAttributes> procedures = connection.GetStoredProcedures("GetOAuthAccessToken");
                if (procedures.Size() == 0)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Expands a leading %APPDATA% and turns / into \ where that is the path separator. A path
        /// naming an existing directory gets OAuthSettings.txt appended. Each trimmed line is split
        /// at its first =, so a=b=c sets a to b=c, and lines without = are skipped. A missing file
        /// is not an error.
        /// </summary>
        private void LoadSettings()
        {
            settingsPath = GetSettingsLocation();
            if (settingsPath.StartsWith("%APPDATA%"))
            {
                settingsPath = HttpUtil.Replace(settingsPath, "%APPDATA%", ConfigReader.GetAppDataFolder());
            }
            if (settingsPath.Contains("/") && SettingsFile.GetSeparator() == "\\")
            {
                settingsPath = HttpUtil.Replace(settingsPath, "/", "\\");
            }
            // An empty location means no file; settingsPath stays empty for the rest of the flow.
            if (settingsPath.Length <= 0)
            {
                return;
            }
            string path = settingsPath;
            bool deleteAfterRead = false;
            // At the default location only: if no file exists there but one exists in the
            // application folder, that file is read and then deleted. Later saves then go to the
            // default path.
            if (settingsPath.Equals(ConfigReader.GetAppDataFolder() + "\\EvdeFen\\HubSpot Data Provider\\OAuthSettings.txt"))
            {
                SettingsFile defaultFile = new SettingsFile(settingsPath);
                if (!defaultFile.Exists())
                {
                    SettingsFile legacyFile = new SettingsFile(HttpUtil.Combine(ConfigReader.GetAppFolder(), "OAuthSettings.txt"));
                    if (legacyFile.Exists())
                    {
                        path = HttpUtil.Combine(ConfigReader.GetAppFolder(), "OAuthSettings.txt");
                        deleteAfterRead = true;
                    }
                }
            }
            else
            {
                SettingsFile location = new SettingsFile(settingsPath);
                if (location.Exists() && !location.IsFile())
                {
                    settingsPath = HttpUtil.Combine(settingsPath, "OAuthSettings.txt");
                    path = settingsPath;
                }
            }
            SettingsFile file = new SettingsFile(path);
            if (!file.Exists())
            {
                return;
            }
            StreamReader reader = null;
            try
            {
                try
                {
                    reader = new StreamReader(path);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string trimmed = line.Trim();
                        int separator = trimmed.IndexOf("=");
                        if (separator != -1)
                        {
                            string name = StringUtil.Substring(trimmed, 0, separator);
                            string value = StringUtil.SubstringFrom(trimmed, separator + 1);
                            connection.SetProperty(name, value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (throwOnError)
                    {
                        throw ErrorFactory.Create("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", new object[] { HttpUtil.GetErrorMessage(ex) });
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                // The delete runs even if reading failed, and its errors are ignored.
                if (deleteAfterRead)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Recreates the file from scratch. The parent folder is created if missing, the old file
        /// is deleted, and only the non-empty _persist_ values are written as name=value lines. The
        /// server URL line comes last, with no trailing newline.
        /// </summary>
        private void SaveSettings()
        {
            if (HttpUtil.IsNullOrEmpty(settingsPath))
            {
                return;
            }
            SettingsFile file = new SettingsFile(settingsPath);
            string folder = file.GetParent();
            SettingsFile directory = new SettingsFile(folder);
            if (!directory.Exists())
            {
                directory.CreateDirectories();
            }
            if (file.Exists())
            {
                file.Delete();
            }
            try
            {
                LogBuilder content = new LogBuilder();
                string newLine = Environment.NewLine;
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_token_timestamp")))
                {
                    content.Append("_persist_token_timestamp").Append("=").Append(GetSetting("_persist_token_timestamp")).Append(newLine);
                }
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_oauthexpiresin")))
                {
                    content.Append("_persist_oauthexpiresin").Append("=").Append(GetSetting("_persist_oauthexpiresin")).Append(newLine);
                }
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_oauthaccesstoken")))
                {
                    content.Append("_persist_oauthaccesstoken").Append("=").Append(GetSetting("_persist_oauthaccesstoken")).Append(newLine);
                }
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_oauthrefreshtoken")))
                {
                    content.Append("_persist_oauthrefreshtoken").Append("=").Append(GetSetting("_persist_oauthrefreshtoken")).Append(newLine);
                }
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_oauthaccesstokensecret")))
                {
                    content.Append("_persist_oauthaccesstokensecret").Append("=").Append(GetSetting("_persist_oauthaccesstokensecret")).Append(newLine);
                }
                if (!HttpUtil.IsNullOrEmpty(GetSetting("_persist_oauthserverurl")))
                {
                    content.Append("_persist_oauthserverurl").Append("=").Append(GetSetting("_persist_oauthserverurl"));
                }
                HttpUtil.WriteFile(content.ToString(), settingsPath);
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw ErrorFactory.Create("OauthException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", new object[] { HttpUtil.GetErrorMessage(ex) });
                }
            }
        }

        /// <summary>
        /// External auth values short-circuit all OAuth work. Settings load before the mode check,
        /// so the file can supply initiateoauth. The credentials are then checked, the token is
        /// updated if it is not Valid, and the result is copied to the live token, secret and
        /// server URL properties.
        /// </summary>
        public void Authenticate()
        {
            if (HasExternalAuthValues())
            {
                return;
            }
            LoadSettings();
            if (GetInitiateMode() == 0)
            {
                return;
            }
            string clientId = GetSetting("oauthclientid");
            string clientSecret = GetSetting("oauthclientsecret");
            bool forceNewToken = !HttpUtil.IsNullOrEmpty(GetSetting(""));
            bool hasEmbeddedToken = HubSpotRegistry.ConnectionProperties.GetFlag("HasEmbeddedOAuthToken");
            // Continues when client id and secret are both set, when an embedded token is flagged,
            // or when forceNewToken is set. Otherwise it returns quietly if external auth
            // properties are declared, and raises an error if they are not.
            if (!(clientId.Length > 0 && clientSecret.Length > 0 || hasEmbeddedToken || forceNewToken))
            {
                if (HasExternalAuthProperties())
                {
                    return;
                }
                throw ErrorFactory.Create("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
            }
            TokenState state = GetTokenState();
            if (state != TokenState.Valid)
            {
                if (settingsPath.Length <= 0)
                {
                    UpdateToken(state, forceNewToken);
                }
                else
                {
                    // The loop treats an empty result from CreateLockFile as the lock not being
                    // taken.
                    string lockFile = HttpUtil.CreateLockFile(null, settingsPath);
                    try
                    {
                        long startTime = Clock.NowMillis();
                        // The timeout is taken as seconds, so 60 gives a 60000 ms window.
                        long timeout = connection.GetTimeout() * 1000;
                        // A lock file not touched since before the window began is treated as
                        // abandoned and removed at once.
                        if (HttpUtil.GetLastModified(settingsPath + ".lock") < startTime - timeout)
                        {
                            HttpUtil.DeleteFile(settingsPath + ".lock");
                        }
                        // Polls every 50 ms. After the window passes, a lock touched since
                        // startTime restarts the timer; otherwise that lock is deleted so the next
                        // attempt can take it.
                        while (lockFile.Equals(""))
                        {
                            HttpUtil.Wait(fileLock, 50, true);
                            if (Clock.NowMillis() > startTime + timeout)
                            {
                                if (HttpUtil.GetLastModified(settingsPath + ".lock") > startTime)
                                {
                                    startTime = Clock.NowMillis();
                                }
                                else
                                {
                                    HttpUtil.DeleteFile(settingsPath + ".lock");
                                }
                            }
                            lockFile = HttpUtil.CreateLockFile(null, settingsPath);
                        }
                        // Reloading and rechecking after the lock is taken reuses a token that the
                        // previous holder already stored, so no second request is made.
                        LoadSettings();
                        state = GetTokenState();
                        if (state != TokenState.Valid)
                        {
                            UpdateToken(state, forceNewToken);
                        }
                    }
                    finally
                    {
                        // Releases the lock even when the update throws.
                        HttpUtil.DeleteFile(lockFile);
                    }
                }
            }
            string accessToken = GetAccessToken();
            if (accessToken.Length > 0)
            {
                connection.SetProperty("oauthaccesstoken", accessToken);
            }
            string tokenSecret = GetSetting("_persist_oauthaccesstokensecret");
            if (tokenSecret.Length > 0)
            {
                connection.SetProperty("oauthaccesstokensecret", tokenSecret);
            }
            string serverUrl = GetSetting("_persist_oauthserverurl");
            if (serverUrl.Length > 0)
            {
                connection.SetProperty("oauthserverurl", serverUrl);
            }
        }

        /// <summary>
        /// Missing in mode 1 requests a new token. Expired requests a new token if forced,
        /// otherwise refreshes if a refresh token exists, otherwise requests a new token in mode 1.
        /// Missing (when the mode is not 1) or Unknown refreshes if a refresh token exists. The
        /// settings are saved in every case, even when no request is made.
        /// </summary>
        private void UpdateToken(TokenState state, bool forceNewToken)
        {
            int mode = GetInitiateMode();
            string refreshToken = GetRefreshToken();
            if (state == TokenState.Missing && mode == 1)
            {
                RequestNewToken();
            }
            else if (state == TokenState.Expired)
            {
                if (forceNewToken)
                {
                    RequestNewToken();
                }
                else if (refreshToken.Length > 0)
                {
                    RefreshAccessToken();
                }
                else if (mode == 1)
                {
                    RequestNewToken();
                }
            }
            else if ((state == TokenState.Missing || state == TokenState.Unknown) && refreshToken.Length > 0)
            {
                RefreshAccessToken();
            }
            SaveSettings();
        }

        private string GetSettingsLocation()
        {
            string location = GetSetting("OAuthSettingsLocation");
            return location;
        }

        /// <summary>
        /// The live oauthaccesstoken takes priority over the persisted copy.
        /// </summary>
        private string GetAccessToken()
        {
            string token = GetSetting("oauthaccesstoken");
            if (token.Length <= 0)
            {
                token = GetSetting("_persist_oauthaccesstoken");
            }
            return token;
        }

        /// <summary>
        /// When the live value is empty, the persisted copy is written into expiresin, even if that
        /// copy is empty too. GetRefreshToken below does the same for the refresh token.
        /// </summary>
        private string GetExpiresIn()
        {
            string expiresIn = GetSetting("expiresin");
            if (expiresIn.Length <= 0)
            {
                expiresIn = GetSetting("_persist_oauthexpiresin");
                connection.SetProperty("expiresin", expiresIn);
            }
            return expiresIn;
        }

        private string GetRefreshToken()
        {
            string token = GetSetting("oauthrefreshtoken");
            if (token.Length <= 0)
            {
                token = GetSetting("_persist_oauthrefreshtoken");
                connection.SetProperty("oauthrefreshtoken", token);
            }
            return token;
        }

        /// <summary>
        /// Ignoring case: empty or OFF is 0, GETANDREFRESH is 1, REFRESH is 2, any other value
        /// accepted by ConfigReader.IsTrue is 1, and anything else is 0.
        /// </summary>
        private int GetInitiateMode()
        {
            string value = GetSetting("initiateoauth");
            if (HttpUtil.IsNullOrEmpty(value) || StringUtil.EqualsIgnoreCase(value, "OFF"))
            {
                return 0;
            }
            if (StringUtil.EqualsIgnoreCase(value, "GETANDREFRESH"))
            {
                return 1;
            }
            if (StringUtil.EqualsIgnoreCase(value, "REFRESH"))
            {
                return 2;
            }
            if (ConfigReader.IsTrue(value))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// A missing property reads as an empty string, so callers can test Length without a null
        /// check.
        /// </summary>
        private string GetSetting(string name)
        {
            string value = connection.GetConnectionProperty(name);
            return value == null ? "" : value;
        }

        /// <summary>
        /// True whenever names are declared, whether or not they have values.
        /// </summary>
        private bool HasExternalAuthProperties()
        {
            string properties = HubSpotRegistry.ConnectionProperties.GetValue("xauthproperties");
            return properties.Length > 0;
        }

        /// <summary>
        /// Returns true when any name in the registry's comma-separated xauthproperties list has a
        /// non-empty value on this connection.
        /// </summary>
        private bool HasExternalAuthValues()
        {
            string properties = HubSpotRegistry.ConnectionProperties.GetValue("xauthproperties");
            if (properties.Length > 0)
            {
                string[] names = HttpUtil.Split(properties, true, ',');
                for (int i = 0; i < names.Length; i++)
                {
                    if (GetSetting(names[i]).Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void RequestNewToken()
        {
            RequestToken(1);
        }

        private void RefreshAccessToken()
        {
            RequestToken(0);
        }

        /// <summary>
        /// Mode 1 asks for a new token with authmode APP; mode 0 refreshes with the current refresh
        /// token. The timestamp is stored before the request, so the token's age counts from the
        /// request. Only the first row is read. Each non-empty field is stored under both its live
        /// name and its _persist_ name, and empty fields keep their earlier values.
        /// </summary>
        private void RequestToken(int mode)
        {
            NameMap parameters = new NameMap();
            ResultSet<ConnectorAttributes> result = null;
            connection.SetProperty("_persist_token_timestamp", Clock.NowMillis().ToString());
            switch (mode)
            {
                case 1:
                    parameters.Set("authmode", "APP");
                    result = connection.ExecuteRequest("GetOAuthAccessToken.rsb", parameters, 0, OperationKind.Execute);
                    break;
                case 0:
                    parameters.Set("oauthrefreshtoken", GetRefreshToken());
                    result = connection.ExecuteRequest("RefreshOAuthAccessToken.rsb", parameters, 0, OperationKind.Execute);
                    break;
            }
            if (result.Size() > 0)
            {
                ConnectorAttributes row = result.ItemAt(0);
                string value = row.GetAttr("oauthaccesstoken");
                if (!HttpUtil.IsNullOrEmpty(value))
                {
                    connection.SetProperty("oauthaccesstoken", value);
                    connection.SetProperty("_persist_oauthaccesstoken", value);
                }
                value = row.GetAttr("oauthaccesstokensecret");
                if (!HttpUtil.IsNullOrEmpty(value))
                {
                    connection.SetProperty("oauthaccesstokensecret", value);
                    connection.SetProperty("_persist_oauthaccesstokensecret", value);
                }
                value = row.GetAttr("oauthrefreshtoken");
                if (!HttpUtil.IsNullOrEmpty(value))
                {
                    connection.SetProperty("oauthrefreshtoken", value);
                    connection.SetProperty("_persist_oauthrefreshtoken", value);
                }
                value = row.GetAttr("expiresin");
                if (!HttpUtil.IsNullOrEmpty(value))
                {
                    connection.SetProperty("expiresin", value);
                    connection.SetProperty("_persist_oauthexpiresin", value);
                }
            }
        }

        /// <summary>
        /// Returns Missing with no access token and Unknown when expiresin or the timestamp is
        /// empty. An expiresin of -1 means Valid indefinitely. Otherwise the token expires after
        /// 90% of its life: 3600 gives 3600000 ms, so it is Expired after 3240000 ms. A non-numeric
        /// stored value makes long.Parse throw.
        /// </summary>
        private TokenState GetTokenState()
        {
            if (GetAccessToken().Length <= 0)
            {
                return TokenState.Missing;
            }
            string expiresIn = GetExpiresIn();
            string timestamp = GetSetting("_persist_token_timestamp");
            if (!(expiresIn.Length > 0 && timestamp.Length > 0))
            {
                return TokenState.Unknown;
            }
            long expiresInSeconds = long.Parse(expiresIn);
            if (expiresInSeconds == -1L)
            {
                return TokenState.Valid;
            }
            long issuedAt = long.Parse(timestamp);
            long elapsed = Clock.NowMillis() - issuedAt;
            long lifetime = expiresInSeconds * 1000L;
            if (elapsed > lifetime * 0.9)
            {
                return TokenState.Expired;
            }
            return TokenState.Valid;
        }
    }
}
