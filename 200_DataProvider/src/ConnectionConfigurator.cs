/*
 * Applies connection settings to a client through small interfaces for firewall, proxy, SSL and
 * raw "Name=value" commands. The AzureBlobSession constructor runs the Configure methods in a
 * fixed order. It also holds path helpers for an IFileSession: ListRemoteFiles, DeleteRemoteFile
 * and ChangeDirectory, which sets the directory and file name. The remaining methods map numeric
 * levels and write log messages, removing sensitive values named by the settings before logging.
 */
using System.IO;

namespace DataProvider
{
    internal sealed class ConnectionConfigurator
    {
        #region Internal Interfaces

        internal interface IFirewallSettings
        {
            void ResetFirewall();

            void SetFirewallHost(string host);

            void SetFirewallPort(int port);

            void SetFirewallUser(string user);

            void SetFirewallPassword(string password);

            void SetFirewallType(int type);
        }

        internal interface IProxySettings : ConnectionConfigurator.ISettingsSink
        {
            void SetProxy(string host, int port);

            void SetProxyScheme(string scheme);

            void SetProxyUser(string user);

            void SetProxyPassword(string password);

            void SetProxySslType(int sslType);

            void SetRaiseReadErrors(bool raise);
        }

        internal interface ISslSettings : ConnectionConfigurator.ISettingsSink
        {
            void SetClientCertificate(int storeType, string store, string password, string subject);

            void LoadServerCertificateBytes(byte[] certificate);

            void LoadServerCertificateFile(string path);

            void SetServerCertificate(int storeType, string store, string password, string subject);

            void SetCertificateStore(int storeType);
        }

        /// <summary>
        /// Text commands such as "KeepAlive=true" are passed through SendCommand; its return value
        /// is used where the session reports a setting back.
        /// </summary>
        internal interface ISettingsSink
        {
            string SendCommand(string command);
        }

        internal interface IFileSession
        {
            void CompleteTransfer();

            void AbortTransfer();

            void BeginUpload(DataStream stream);

            void BeginDownload(DataStream stream);

            void SetCallbackTarget(object target);

            void BeginListing();

            int GetListingCount();

            bool IsDirectoryAt(int index);

            string GetNameAt(int index);

            string GetModifiedTimeAt(int index);

            string GetAccessTimeAt(int index);

            void SetDirectory(string path);

            void SetFileName(string name);

            void ResetListing();

            void Dispose();
        }
        #endregion

        public static FilteredNodeList ListRemoteFiles(IFileSession session, ConnectionSettings4 settings, ConnectionHandler2 handler, string path)
        {
            // The callback target is cleared during listing and restored to the handler in
            // finally, even when listing throws.
            session.SetCallbackTarget(null);
            FilteredNodeList rslt;

            try
            {
                rslt = StorageHelper.U(settings);

                // Make sure the path ends in a trailing slash character
                path = path.EndsWith("/") ? path : path + "/";
                // The session directory gets a leading slash, but item paths are built from the
                // unprefixed path. For "data", the directory is "/data/" and an entry "a.txt"
                // becomes "data/a.txt"; a directory entry "sub" becomes "data/sub/".
                session.SetDirectory(path.StartsWith("/") ? path : "/" + path);

                session.BeginListing();
                int idxBound = session.GetListingCount();

                for (int idx = 0; idx < idxBound; idx++)
                {
                    string name = session.GetNameAt(idx);
                    bool isDirectory = session.IsDirectoryAt(idx);
                    string fullPath = path + name;
                    if (isDirectory)
                    {
                        fullPath = fullPath + "/";
                    }

                    long createTime = StringUtil.vO(session.GetModifiedTimeAt(idx)) ? -1 : DateTimeParser.q(session.GetModifiedTimeAt(idx)).Er();
                    long modTime = StringUtil.vO(session.GetAccessTimeAt(idx)) ? -1 : DateTimeParser.q(session.GetAccessTimeAt(idx)).Er();

                    // The fourth argument is the negation of IsDirectoryAt, so directories are
                    // added with false.
                    rslt.Add(new RemoteItem(settings.I(), fullPath, name, !isDirectory, createTime, modTime));
                }
            }
            finally
            {
                session.SetCallbackTarget(handler);
            }

            return rslt;
        }

        public static void DeleteRemoteFile(IFileSession session, ConnectionHandler2 handler, RemoteItem item)
        {
            try
            {
                // The trailing slash is removed first, so ChangeDirectory finds a non-empty file
                // name for paths like "a/b.txt/".
                ChangeDirectory(session, TrimTrailingSlash(item.GetFullPath()));
                session.SetCallbackTarget(handler);
                session.CompleteTransfer();
            }
            catch (System.Exception e)
            {
                // The error text is lower-cased before the check, so any casing of "please specify
                // a remote file" becomes the "Remote file was not found." error. Every other
                // failure is rethrown as a DetailedException with StringUtil.xB's text.
                if (StringUtil.xB(e).ToLower().Contains("please specify a remote file"))
                {
                    throw new DetailedException("", "Remote file was not found.");
                }
                else
                {
                    throw new DetailedException("", StringUtil.xB(e));
                }
            }
        }

        public static void ChangeDirectory(IFileSession session, string path)
        {

            string remotePath = "/", remoteFile = path;
            // Splits at the last slash. For "a/b/c.txt", remotePath comes from
            // StringSlicer.g(path, 0, 4) and remoteFile from StringSlicer.j(path, 5). A path
            // ending in "/" gets an empty file name, and a path without a slash keeps "/" as its
            // directory.
            if (path.Contains("/"))
            {
                int pos = path.LastIndexOf("/");
                remotePath = StringSlicer.g(path, 0, pos);
                remoteFile = (pos == path.Length - 1) ? "" : StringSlicer.j(path, pos + 1);
            }

            // A leading slash is added when missing, so the directory set on the session always
            // starts with "/".
            if (!remotePath.StartsWith("/"))
            {
                remotePath = "/" + remotePath;
            }

            session.SetDirectory(remotePath);
            session.SetFileName(remoteFile);
        }

        public static void ConfigureFirewall(IFirewallSettings firewall, ConnectionSettings4 settings)
        {
            string proxyServer = settings.I("firewall_server");
            // Nothing is changed when no firewall_server is set. Otherwise the firewall is reset
            // before host and port are applied.
            if (!StringUtil.vO(proxyServer))
            {
                int proxyServerPort = settings.m("firewall_port", 0);
                string proxyUsername = settings.I("firewall_user");
                string proxyPassword = settings.I("firewall_password");
                string proxyType = settings.n("firewall_type", "");

                firewall.ResetFirewall();
                firewall.SetFirewallHost(proxyServer);
                firewall.SetFirewallPort(proxyServerPort);

                // The password is applied only together with a user name; a password without a
                // user is ignored.
                if (!StringUtil.vO(proxyUsername))
                {
                    firewall.SetFirewallUser(proxyUsername);
                    firewall.SetFirewallPassword(proxyPassword);
                }

                // The names none, tunnel, socks4 and socks5 map to 0 to 3. Any other firewall_type
                // leaves the type as ResetFirewall left it.
                if (StringSlicer.I(proxyType, "none"))
                {
                    firewall.SetFirewallType(0);
                }
                else if (StringSlicer.I(proxyType, "tunnel"))
                {
                    firewall.SetFirewallType(1);
                }
                else if (StringSlicer.I(proxyType, "socks4"))
                {
                    firewall.SetFirewallType(2);
                }
                else if (StringSlicer.I(proxyType, "socks5"))
                {
                    firewall.SetFirewallType(3);
                }
            }
        }

        public static void ConfigureInternalSecurity(ISettingsSink sink, ConnectionSettings4 settings)
        {
            // UseInternalSecurityAPI takes precedence; UseManagedSecurityAPI is sent only when the
            // internal option is not enabled.
            if (StringUtil.tX(settings.I("UseInternalSecurityAPI"), false))
            {
                sink.SendCommand("UseInternalSecurityAPI=true");
            }
            else if (StringUtil.tX(settings.I("UseManagedSecurityAPI"), false))
            {
                sink.SendCommand("UseManagedSecurityAPI=true");
            }

            int logLevel = StringUtil.tk(settings.I("Verbosity"), -1);
            // Only values above -1 are sent, after mapping. Verbosity 2 gives "LogLevel=1", and 4
            // gives "LogLevel=3".
            if (logLevel > -1)
            {
                sink.SendCommand("LogLevel=" + MapVerbosity(logLevel));
            }

            int internalConfigCount = settings.s("InternalConfig");
            // Each InternalConfig entry is sent as a raw command, in index order.
            for (int i = 0; i < internalConfigCount; i++)
            {
                sink.SendCommand(settings.j("InternalConfig", i));
            }
        }

        public static void ConfigureSsl(ISslSettings ssl, ConnectionSettings4 settings)
        {
            ssl.SendCommand("SSLIncludeCertChain=true");

            // The value comes from SSLServerCert, with SSLCert passed to StringUtil.tQ as the
            // alternative.
            string certSetting = StringUtil.tQ(settings.I("SSLServerCert"), settings.I("SSLCert"));
            if (!StringUtil.vO(certSetting))
            {
                // A value of "*" turns off server certificate checking, and none of the other
                // server-certificate steps run.
                if (certSetting.Equals("*"))
                {
                    ssl.SendCommand("AcceptAnyServerCert=true");
                }
                else
                {
                    // certAdded starts as true, so the encoded-certificate path below runs only
                    // after a file load was attempted and failed.
                    bool certAdded = true;
                    if (StringUtil.Y(certSetting))
                    {
                        try
                        {
                            ssl.LoadServerCertificateFile(certSetting);
                        }
                        catch (System.Exception x)
                        {
                            certAdded = false;
                            if (settings.bU() != null) settings.bU().a(4, LogEntry.SslCertificateLog, "SSLServerCert File: " + StringUtil.xB(x));
                        }
                    }
                    if (!certAdded)
                    {
                        try
                        {
                            ssl.SetServerCertificate(9, StringUtil.tU(certSetting, false), "", "*");
                        }
                        catch (System.Exception x)
                        {
                            if (settings.bU() != null) settings.bU().a(4, LogEntry.SslCertificateLog, "SSLServerCert Encoded: " + StringUtil.xB(x));
                        }
                    }
                    // SSLServerCACerts is sent whatever happened above. Failures in this and the
                    // earlier steps are only logged at level 4, never thrown.
                    try
                    {
                        ssl.SendCommand("SSLServerCACerts=" + StringUtil.tU(certSetting, false));
                    }
                    catch (System.Exception x)
                    {
                        if (settings.bU() != null) settings.bU().a(4, LogEntry.SslCertificateLog, "SSLServerCACert: " + StringUtil.xB(x));
                    }
                }
            }

            if (!StringUtil.vO(settings.I("SSLClientCert")))
            {
                int certStoreType = StringUtil.xA(settings.I("SSLClientCertType"));
                string certStore = settings.I("SSLClientCert");
                string certPassword = settings.n("SSLClientCertPassword", "");
                string certSubject = settings.n("SSLClientCertSubject", "*");
                // A client certificate type that StringUtil.xA maps to -1 stops configuration with
                // a DetailedException naming the raw value.
                if (certStoreType == -1)
                {
                    throw new DetailedException("", "The SSLClientCertType value '" + settings.I("SSLClientCertType") + "' is invalid.");
                }

                // The password falls back to "" and the subject to "*" when not set.
                ssl.SetClientCertificate(certStoreType, certStore, certPassword, certSubject);
            }
        }

        public static void ConfigureProxy(IProxySettings proxy, ConnectionSettings4 settings)
        {
            string proxySSLType = "auto";
            string proxyServer = settings.I("proxy_server");
            // The flag is lower-cased, so "TRUE" or "True" also select automatic proxy detection.
            string addlProxyAuto = settings.n("proxy_auto", "false").ToLower();

            // Explicit proxy settings are applied only when a server is given and automatic
            // detection is off; with both set, the server is ignored.
            if (!StringUtil.vO(proxyServer) && !addlProxyAuto.Equals("true"))
            {
                string proxyUsername = settings.I("proxy_user");
                string proxyPassword = settings.I("proxy_password");
                string proxyAuthToken = settings.I("proxy_authtoken");
                string proxyAuthScheme = settings.I("");
                string sslServerType = settings.I("proxy_ssltype");

                if (sslServerType != null)
                {
                    // Without proxy_ssltype the type stays "auto", which ParseProxySslType turns
                    // into 0.
                    proxySSLType = sslServerType;
                }

                proxy.SetProxy(proxyServer, settings.m("proxy_port", 0));

                if (!StringUtil.vO(proxyAuthScheme))
                {
                    proxy.SetProxyScheme(proxyAuthScheme.ToUpper());
                }

                if (!StringUtil.vO(proxyUsername))
                {
                    proxy.SetProxyUser(proxyUsername);
                }

                if (!StringUtil.vO(proxyPassword))
                {
                    proxy.SetProxyPassword(proxyPassword);
                }

                if (!StringUtil.vO(proxyAuthToken))
                {
                    // The auth token is sent as a raw ProxyAuthorization command rather than
                    // through the user and password setters.
                    proxy.SendCommand("ProxyAuthorization=" + proxyAuthToken);
                }

                proxy.SetProxySslType(ParseProxySslType(proxySSLType));
            }

            if (addlProxyAuto.Equals("true"))
            {
                // RaiseProxyReadErrors=false is sent before SetRaiseReadErrors(true), so the
                // setter call is the later of the two.
                proxy.SendCommand("RaiseProxyReadErrors=false");
                proxy.SetRaiseReadErrors(true);
            }
        }

        /// <summary>
        /// Maps a verbosity to a log level: 1 or less gives 0, 2 gives 1, and anything higher gives
        /// 3.
        /// </summary>
        public static int MapVerbosity(int i)
        {
            if (i <= 1)
            {
                return 0;
            }
            else if (i == 2)
            {
                return 1;
            }

            return 3;
        }

        /// <summary>
        /// Maps a level used by LogRequest: 0 or less gives 1, 1 gives 2, and anything higher gives
        /// 3.
        /// </summary>
        public static int MapRetryMode(int i)
        {
            if (i <= 0)
            {
                return 1;
            }
            else if (i == 1)
            {
                return 2;
            }

            return 3;
        }

        public static void WriteLog(Logger logger, int level, string message)
        {
            // Level 0 selects the client log and 1 the server log; every other level uses the info
            // log. All messages are written at logger level 3.
            IStringBuilderChain logType = LogEntry.FtpInfoLog;
            if (level == 0) logType = LogEntry.FtpClientLog;
            else if (level == 1) logType = LogEntry.FtpServerLog;

            if (logger != null)
            {
                logger.a(3, logType, message);
            }
        }

        public static void LogRequest(ConnectionSettings4 settings, RecordList2<string> sensitiveParams, Logger logger, int level, string message, string messageType)
        {
            if (logger == null) return;
            string logMessage = message;

            try
            {
                bool hidingRequest = StringUtil.tX(settings.x("hidingrequest"), false);
                bool hidingResponse = StringUtil.tX(settings.x("hidingresponse"), false);
                // Request bodies are dropped when hidingrequest is on, and response bodies when
                // hidingresponse is on.
                if ((hidingRequest && StringUtil.tA(messageType, "RequestBody")) || (hidingResponse && StringUtil.tA(messageType, "ResponseBody")))
                {
                    return;
                }
                bool encodingSensitiveAttributes = StringUtil.tX(settings.x("encodingsensitiveattributes"), false);
                bool encodingSensitivePostData = StringUtil.tX(settings.x("encodingsensitivepostdata"), false);

                // Info and header messages are always redacted. Bodies are redacted only when
                // their encoding option is on; otherwise they are logged as received.
                bool scrubLogMessage = StringUtil.tA(messageType, "Info")
                    || StringUtil.tA(messageType, "RequestHeaders")
                    || StringUtil.tA(messageType, "ResponseHeaders")
                    || (StringUtil.tA(messageType, "RequestBody") && encodingSensitivePostData)
                    || (StringUtil.tA(messageType, "ResponseBody") && encodingSensitiveAttributes);

                if (scrubLogMessage)
                {
                    RedactionRules scrubber = new RedactionRules();
                    scrubber.AddKeys(sensitiveParams);
                    // Redaction uses the configured sensitive URL parameter names together with
                    // RedactionRules.AuthHeaderNames.
                    logMessage = scrubber.RedactWithKeys(logMessage, null, RedactionRules.AuthHeaderNames);
                }

                // The numeric level is mapped by MapRetryMode before writing. For example, level 0
                // is written at logger level 1.
                logger.a(MapRetryMode(level), LogEntry.HttpLog, logMessage);
            }
            catch (DetailedException)
            {
                // If there's any issues evaluating the config values,
                // or initializing the scrubber with default scrubbing settings,
                // just don't log the message.
            }
        }

        public static RecordList2<string> BuildSensitiveParams(ConnectionSettings4 settings)
        {
            // sensitiveurlparams is a comma-separated list. When it is unset, an empty list is
            // returned, so only the auth header names are redacted.
            if (!StringUtil.vO(settings.I("sensitiveurlparams")))
                return StringUtil.Iw(StringUtil.UX(settings.I("sensitiveurlparams"), ","));
            else
                return new RecordList2<string>();
        }

        private static int ParseProxySslType(string value)
        {
            value = value.ToLower();
            // Matching is case-insensitive because the value is lower-cased first. Unknown values
            // fall back to 0, the same result as "auto".
            if (value.Equals("auto"))
            {
                return 0;
            }
            else if (value.Equals("always"))
            {
                return 1;
            }
            else if (value.Equals("never"))
            {
                return 2;
            }
            else if (value.Equals("tunnel"))
            {
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// At most one trailing slash is handled; "a//" is passed to StringSlicer.g with length 2.
        /// </summary>
        public static string TrimTrailingSlash(string path)
        {
            return path.EndsWith("/") ? StringSlicer.g(path, 0, path.Length - 1) : path;
        }
    }

    /// <summary>
    /// Wraps the client session and configures it fully in its constructor, using the settings and
    /// the ConnectionConfigurator helpers. It forwards session events either to an attached
    /// ISchemaWriter and IEventWriter or to redacted logging.
    /// </summary>
    internal sealed class AzureBlobSession : ClientSessionWrapper, ConnectionConfigurator.IFirewallSettings, ConnectionConfigurator.IProxySettings, ConnectionConfigurator.ISslSettings, ConnectionConfigurator.ISettingsSink
    {
        public AzureBlobSession(ConnectionSettings4 settings)
        {
            this.settings = settings;
            logger = settings.bU();
            certificateVerifier = new CertificateVerifier(this, settings);
            sensitiveParams = ConnectionConfigurator.BuildSensitiveParams(settings);

            // These defaults are sent first, so pass-through options and later configuration steps
            // can override the same names.
            SendCommand("FollowRedirects=1");
            SendCommand("KeepAlive=" + StringUtil.vI(StringUtil.tX(settings.x("UseHTTPKeepAlive"), true)));
            SendCommand("SimpleUploadLimit=-1");

            // Every custom option name not excluded by IsPassThroughOption is forwarded as
            // "name=value", with "" when settings.d has no value.
            ItemEnumerator<string> customOptionNames = settings.C().CreateEnumerator();
            try
            {
                while (customOptionNames.MoveNext())
                {
                    string customOptionName = customOptionNames.Current;
                    if (IsPassThroughOption(customOptionName))
                    {
                        SendCommand(customOptionName + "=" + settings.d(customOptionName, ""));
                    }
                }
            }
            finally
            {
                if (customOptionNames != null)
                {
                    ((System.IDisposable)customOptionNames).Dispose();
                }
            }

            // The Timeout setting, or 60 when absent, is handed to SetRetryCount.
            SetRetryCount(settings.m("Timeout", 60));
            SendCommand("TransferredDataLimit=10000000");

            // Authentication needs the endpoint already set. The SSL step runs last and can change
            // certificate handling from the earlier steps.
            ConfigureEndpoint(this, settings);
            ConfigureAuthentication(this, settings);
            ConnectionConfigurator.ConfigureInternalSecurity(this, settings);
            ConnectionConfigurator.ConfigureProxy((ConnectionConfigurator.IProxySettings)this, settings);
            ConnectionConfigurator.ConfigureFirewall(this, settings);
            ConnectionConfigurator.ConfigureSsl(this, settings);
        }

        public void SetCallbackTarget(object target)
        {
            // A target may implement both interfaces and fill both fields. A null or unrelated
            // target matches neither, so the previous listener and status writer stay in place.
            if (target is ISchemaWriter)
            {
                listener = (ISchemaWriter)target;
                this.SetListener((ISchemaWriter)target);
            }

            if (target is IEventWriter)
            {
                statusWriter = (IEventWriter)target;
            }
        }

        public override void NotifyEntry(int code, string message, string messageType)
        {
            // With a listener attached, messages go only to it; the redacting LogRequest path is
            // used only when no listener is set.
            if (listener != null)
            {
                listener.WriteTriple(code, message, messageType);
            }
            else
            {
                // Do custom logging
                ConnectionConfigurator.LogRequest(settings, sensitiveParams, logger, code, message, messageType);
            }
        }

        public override void NotifyCode(int code)
        {
            try
            {
                if (statusWriter != null)
                {
                    // Get the status line and response code 
                    string statusLine = SendCommand("StatusLine");
                    if (!StringUtil.vO(statusLine))
                    {
                        // statusParts[0] and statusParts[1] are passed separately, and parts from
                        // index 2 onward go in as the third argument. A status line with too few
                        // parts throws, and the catch below swallows it.
                        string[] statusParts = StringUtil.E(statusLine, false, ' ', false);
                        statusWriter.WriteEncoded(statusParts[0], StringUtil.Sw(statusParts[1]), StringUtil.H(" ", statusParts, 2, statusParts.Length));
                    }
                }
            }
            catch (System.Exception)
            {
                // Ignore exceptions related to logging of the status line.  This is not considered a critical error
            }

            // Progress reaches the listener even when status-line handling failed.
            if (listener != null)
            {
                listener.OnProgress(code);
            }
        }

        public override void OnEnvelope(byte[] data, string dataType, string path, string progressString, bool[] cancel)
        {
            // The cancel array is passed through, so the verifier can set a value the caller reads
            // after this returns.
            certificateVerifier.Verify(data, dataType, path, progressString, cancel);
        }

        private static void ConfigureAuthentication(AzureBlobSession session, ConnectionSettings4 settings)
        {
            string user = settings.I("user");
            string account = settings.n("account", user);
            string accessKey = settings.I("accesskey");
            string azureSAS = settings.I("AzureSharedAccessSignature");
            string oAuthToken = settings.I("token");
            string authScheme = settings.I("");

            // The account falls back to the user setting. When both are absent, connecting fails
            // before any credential is checked.
            if (StringUtil.vO(account))
            {
                throw new ParseException("AzureStorageAccount is required to connect to Azure Blob Storage.");
            }
            else
            {
                session.SetPassword(account);
            }

            bool authSchemeIsOAuth = StringUtil.tg<string>(new[] { "AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert", "AzureStorageSAS", "AccessKey" }, authScheme, true);

            // Credentials are checked in order: access key, then shared access signature, then
            // OAuth token. The first match wins; when none applies, a ParseException lists the
            // three options.
            if (OAuthUrlBuilder.CheckConsentRequired(authSchemeIsOAuth, "AccessKey", authScheme, accessKey))
            {
                OAuthUrlBuilder.RequireNonEmpty(accessKey, "AzureAccessKey");
                try
                {
                    // An exception from StringUtil.IG rejects the key before it reaches the
                    // session, and the error is reported as a Base-64 problem.
                    StringUtil.IG(accessKey);
                    session.SetDomain(accessKey);
                }
                catch (System.Exception)
                {
                    throw new ParseException("The provided AzureAccessKey is not a valid Base-64 string.");
                }
            }
            else if (OAuthUrlBuilder.CheckConsentRequired(authSchemeIsOAuth, "AzureStorageSAS", authScheme, azureSAS))
            {
                OAuthUrlBuilder.RequireNonEmpty(azureSAS, "SharedAccessSignature");
                session.SendCommand("SharedAccessSignature=" + azureSAS);
            }
            else if (OAuthUrlBuilder.IsConsentRequired(authSchemeIsOAuth, new[] { "AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert" }, authScheme, oAuthToken))
            {
                OAuthUrlBuilder.RequireNonEmpty(oAuthToken, "OAuthToken");
                // The token is set with the "Bearer " prefix added here, so the setting must hold
                // the bare token.
                session.SetUserName("Bearer " + oAuthToken);
            }
            else
            {
                throw new ParseException("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature\r\nOAuthAccessToken");
            }
        }

        private static void ConfigureEndpoint(AzureBlobSession session, ConnectionSettings4 settings)
        {
            // Get the environment
            string env = StringUtil.tQ(settings.I("AzureEnvironment"), "GLOBAL");
            string endpoint = ".core.windows.net";
            // USGOVT and USGOVTDOD share the US government endpoint. Any unlisted environment,
            // including the default GLOBAL, keeps ".core.windows.net".
            if (StringUtil.tA(env, "USGOVT") || StringUtil.tA(env, "USGOVTDOD"))
            {
                endpoint = ".core.usgovcloudapi.net";
            }
            else if (StringUtil.tA(env, "GERMANY"))
            {
                endpoint = ".core.cloudapi.de";
            }
            else if (StringUtil.tA(env, "CHINA"))
            {
                endpoint = ".core.chinacloudapi.cn";
            }

            session.SendCommand("Endpoint=" + endpoint);
        }

        private bool IsPassThroughOption(string name)
        {
            // These names are excluded from the generic pass-through and are left to their own
            // handling elsewhere.
            string[] array = new[] { "AccessKey", "SecretKey", "RemotePath", "User", "Password", "URL", "StorageBaseURL", "RemoteFile" };
            return !StringUtil.tg<string>(array, name, true);
        }

        private readonly Logger logger;

        private readonly ConnectionSettings4 settings;

        private readonly RecordList2<string> sensitiveParams;
        private readonly CertificateVerifier certificateVerifier;

        private ISchemaWriter listener;

        private IEventWriter statusWriter;
    }
}
