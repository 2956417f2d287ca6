namespace QueryRewriting
{
    using System;
    
    /// <summary>
    /// Downloads objects from S3 locations.
    /// </summary>
    internal sealed class S3ObjectFetcher : ICredentialHost, ICredentialProvider
    {
        
        /// <summary>
        /// The configuration settings.
        /// </summary>
        private ConfigReader settings;

        /// <summary>
        /// The AmazonS3 connection to use for s3 URIs.
        /// </summary>
        private LegacyLdapConnection connection;

        /// <summary>
        /// The context used for logging.
        /// </summary>
        private CommandContext logger;

        public S3ObjectFetcher(ConfigReader settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// This method gets the data for the specified URL.
        /// </summary>
        public byte[] Download(string url)
        {
            S3Location location;
            string text;
            Exception ex;
            try
            {
                // The connection is built on the first Download and reused afterwards, so the
                // settings are read only once per instance.
                bool init = this.connection == null;
                if (init)
                {
                    this.InitializeConnection();
                }

                location = S3Location.Parse(url);
                this.connection.G(location.GetBucket());
                try
                {
                    // If jt throws, a connection option is set with ps and jt is tried a second
                    // time. A second failure goes to the outer handler.
                    text = this.connection.jt();
                }
                catch (Exception)
                {
                    this.connection.ps("IMDSVersion=1");
                    text = this.connection.jt();
                }

                this.connection.TC(text);
                this.connection.pF(location.GetKey());
                byte[] result = this.connection.iO();
                return result;
            }
            catch (Exception error)
            {
                ex = error;
                // The failure is always logged through ExceptionScope. It is also logged at level
                // 0 in Auth when a logger was obtained during initialization.
                ExceptionScope.Log(ex);
                bool init = this.logger != null;
                if (init)
                {
                    this.logger.VK(0, LogCategory.Auth, ex);
                }

                throw ExceptionFactory.G(ex, ErrorCode.RequestFailed);
            }
        }

        public bool IsS3Location(string url)
        {
            bool result;
            // Input for which StringUtil.uu is true gives false without checking prefixes.
            // Otherwise the URL must start with an entry of S3Prefixes and have text after it.
            if (StringUtil.uu(url))
            {
                result = false;
            }
            else
            {
                result = S3Location.StartsWithAnyPrefix(url, S3Location.S3Prefixes);
            }

            return result;
        }

        private void InitializeConnection()
        {
            // The fetcher passes itself as the ICredentialHost. AF(true) and credential setup run
            // even when settings is null.
            this.connection = new LegacyLdapConnection((ICredentialHost)this);
            this.connection.AF(true);
            this.ConfigureCredentials();
            // Without settings, no logger is obtained and none of the optional firewall, proxy or
            // timeout values are applied.
            bool init = this.settings == null;
            if (!init)
            {
                this.logger = this.settings.UO();
                string firewallServer = this.settings.GetLocalProperty("FirewallServer");
                init = firewallServer != null && firewallServer.Length > 0;
                if (init)
                {
                    this.connection.z(firewallServer);
                }

                string firewallType = this.settings.GetLocalProperty("FirewallType");
                // Each optional property is applied only when it is non-empty. FirewallType is
                // also skipped when it equals NONE.
                init = firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE");
                if (init)
                {
                    this.connection.ZZ(firewallType);
                }

                string firewallUser = this.settings.GetLocalProperty("FirewallUser");
                init = firewallUser != null && firewallUser.Length > 0;
                if (init)
                {
                    this.connection.AT(firewallUser);
                }

                string firewallPassword = this.settings.GetLocalProperty("FirewallPassword");
                init = firewallPassword != null && firewallPassword.Length > 0;
                if (init)
                {
                    this.connection.An(firewallPassword);
                }

                string firewallPort = this.settings.GetLocalProperty("FirewallPort");
                init = firewallPort != null && firewallPort.Length > 0;
                if (init)
                {
                    // If nJ throws a CodedException, the error is logged and setup continues.
                    // ProxyAutoDetect, ProxyPort and Timeout are handled the same way.
                    try
                    {
                        this.connection.AA(StringUtil.nJ(firewallPort, 0));
                    }
                    catch (CodedException error)
                    {
                        init = this.logger != null;
                        if (init)
                        {
                            this.logger.VK(0, LogCategory.Auth, error);
                        }
                    }
                }

                string proxyAutoDetect = this.settings.GetLocalProperty("ProxyAutoDetect");
                init = proxyAutoDetect != null && proxyAutoDetect.Length > 0;
                if (init)
                {
                    try
                    {
                        this.connection.TG(StringUtil.nw(proxyAutoDetect, false));
                    }
                    catch (CodedException error)
                    {
                        init = this.logger != null;
                        if (init)
                        {
                            this.logger.VK(0, LogCategory.Auth, error);
                        }
                    }
                }

                string proxyAuthScheme = this.settings.GetLocalProperty("ProxyAuthScheme");
                init = proxyAuthScheme != null && proxyAuthScheme.Length > 0;
                if (init)
                {
                    this.connection.VTV(proxyAuthScheme);
                }

                string proxySslType = this.settings.GetLocalProperty("ProxySSLType");
                init = proxySslType != null && proxySslType.Length > 0;
                if (init)
                {
                    // The value AUTO is passed on as AUTOMATIC; any other value is passed
                    // unchanged.
                    init = !proxySslType.Equals("AUTO");
                    if (!init)
                    {
                        this.connection.VTK("AUTOMATIC");
                    }
                    else
                    {
                        this.connection.VTK(proxySslType);
                    }
                }

                string proxyServer = this.settings.GetLocalProperty("ProxyServer");
                init = proxyServer != null && proxyServer.Length > 0;
                if (init)
                {
                    this.connection.TI(proxyServer);
                }

                string proxyUser = this.settings.GetLocalProperty("ProxyUser");
                init = proxyUser != null && proxyUser.Length > 0;
                if (init)
                {
                    this.connection.TX(proxyUser);
                }

                string proxyPassword = this.settings.GetLocalProperty("ProxyPassword");
                init = proxyPassword != null && proxyPassword.Length > 0;
                if (init)
                {
                    this.connection.TJ(proxyPassword);
                }

                string proxyPort = this.settings.GetLocalProperty("ProxyPort");
                init = proxyPort != null && proxyPort.Length > 0;
                if (init)
                {
                    try
                    {
                        this.connection.To(StringUtil.nJ(proxyPort, 0));
                    }
                    catch (CodedException error)
                    {
                        init = this.logger != null;
                        if (init)
                        {
                            this.logger.VK(0, LogCategory.Auth, error);
                        }
                    }
                }

                string timeout = this.settings.GetLocalProperty("Timeout");
                init = timeout != null && timeout.Length > 0;
                if (init)
                {
                    try
                    {
                        // Timeout is multiplied by 1000 before it is handed to pA, so a setting of
                        // 30 becomes 30000.
                        this.connection.pA(StringUtil.nJ(timeout, 0) * 1000);
                    }
                    catch (CodedException error)
                    {
                        init = this.logger != null;
                        if (init)
                        {
                            this.logger.VK(0, LogCategory.Auth, error);
                        }
                    }
                }
            }
        }

        private void ConfigureCredentials()
        {
            // With useInstanceRole false, the credentials depend on AWS_EXECUTION_ENV. When it is
            // present and aQ matches AWS_Lambda, UseEC2RoleCreds=false is set. The access key,
            // secret key and session token are then read by KJ under their AWS names and set on
            // the connection. In every other case UseEC2RoleCreds=true is set.
            this.connection.VTd("AMAZON_S3");
            bool init = S3ObjectFetcher.useInstanceRole;
            if (!init)
            {
                string awsExecutionEnv = DataTypeConverter.KJ("AWS_EXECUTION_ENV", null, this.logger);
                init = StringUtil.uu(awsExecutionEnv) || !StringUtil.aQ(awsExecutionEnv, "AWS_Lambda", true);
                if (!init)
                {
                    this.connection.ps("UseEC2RoleCreds=false");
                    string awsAccessKeyId = DataTypeConverter.KJ("AWS_ACCESS_KEY_ID", null, this.logger);
                    string awsSecretAccessKey = DataTypeConverter.KJ("AWS_SECRET_ACCESS_KEY", null, this.logger);
                    string awsSessionToken = DataTypeConverter.KJ("AWS_SESSION_TOKEN", null, this.logger);
                    this.connection.A(awsAccessKeyId);
                    this.connection.TY(awsSecretAccessKey);
                    this.connection.ps("SessionToken=" + awsSessionToken);
                }
                else
                {
                    this.connection.ps("UseEC2RoleCreds=true");
                }
            }
            else
            {
                // When useInstanceRole is set, role credentials are requested together with
                // UseFirewallForEC2CredsRetrieval=true.
                this.connection.ps("UseEC2RoleCreds=true");
                this.connection.ps("UseFirewallForEC2CredsRetrieval=true");
            }
        }

        /// <summary>
        /// The callbacks with empty bodies are ignored by this class. Only UK, KZ and Ra forward
        /// their message to the logger.
        /// </summary>
        public void VZ(string name, string value, string path, string domain)
        {
        }
        public void Rm(int code)
        {
        }
        public void UK(int code, string message)
        {
            // UK logs at level 0, while KZ and Ra log at level 5. All three do nothing without a
            // logger.
            bool init = this.logger == null;
            if (!init)
            {
                this.logger.VV(0, LogCategory.Auth, message, new object[0]);
            }
        }
        public void KH(int first, int second, bool[] flags)
        {
        }
        public void Ud(string name, string value)
        {
        }
        public void KZ(int code, string message, string detail)
        {
            bool init = this.logger == null;
            if (!init)
            {
                this.logger.VV(5, LogCategory.Auth, message, new object[0]);
            }
        }
        public void UO(string name, string value)
        {
        }
        public void T(string name, string owner, string group, long size, string modified, string created, string type, string etag, string storageClass, bool isDirectory, bool isLatest)
        {
        }
        public void K(int index, string name, string value, long size, string first, string second, string third)
        {
        }
        public void UU(string name, string value)
        {
        }
        public void KT(int direction, long bytesTransferred, long total, int percentDone)
        {
        }
        public void VR(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
        }
        public void Ra(string message)
        {
            bool init = this.logger == null;
            if (!init)
            {
                this.logger.VV(5, LogCategory.Auth, message, new object[0]);
            }
        }
        public void Rc(int code)
        {
        }
        public void KV(int direction, long offset, int length, byte[] data)
        {
        }

        /// <summary>
        /// Starts false, and no code in this class assigns it.
        /// </summary>
        private static bool useInstanceRole = false;
    }
}
