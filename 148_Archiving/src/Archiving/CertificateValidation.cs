/*
 * Validates TLS server certificates against a configured "sslcert" setting, logs the outcome, and
 * loads a server certificate into a key store. ValidateCertificate and ValidateSslCertificate both
 * end in ValidateCertificateAgainst. That method keeps the caller's accepted flag when the setting
 * is empty or "trusted", accepts anything for "*", and otherwise collects the presented chain
 * through a KeyStore with a CertificateCollector listener and compares it with thumbprints or a
 * PEM RSA public key. The instance members serve as a callback target: ValidatePeerCertificate
 * runs that check only when Validator is inactive, then always passes the result on to Validator.
 * The static logging helpers catch every exception, so a logging failure cannot change a
 * validation result.
 */
namespace Archiving
{
    using System;

    internal class CertificateValidation
    {
        /// <summary>
        /// Debug messages from AddDebugMessage collect here, whether or not they could also be
        /// written to the logger.
        /// </summary>
        protected internal ParameterList Events = new ParameterList();
        /// <summary>
        /// Supplies the "sslcert", "logger" and "connectionid" values. Instance methods read it
        /// without a null check and rely on their own catch blocks when it is null.
        /// </summary>
        protected internal ActionContext Connection = null;
        /// <summary>
        /// Set only on the ValidatePeerCertificate path that runs the built-in check, and only if
        /// that check does not throw.
        /// </summary>
        protected internal byte[] CertificateBytes = null;
        /// <summary>
        /// Messages from AddMessage collect here; the numeric code is dropped.
        /// </summary>
        protected internal ParameterList LogEntries = new ParameterList();
        protected internal bool IsEnabled = true;
        /// <summary>
        /// Defaults to NullCertificateValidator.Instance. ValidatePeerCertificate runs the built-in
        /// check only while IsActive() returns false.
        /// </summary>
        public AuthenticationHandler Validator = NullCertificateValidator.Instance;
        /// <summary>
        /// Passed unchanged to Validator.Validate as its context argument.
        /// </summary>
        public object Context = null;

        /// <summary>
        /// Any failure is swallowed, including a null context or a "logger" value that is not an
        /// ILogger, so callers can log without a try block.
        /// </summary>
        public static void LogCertificateSafely(ActionContext context, string sslCert, byte[] certificate, bool accepted)
        {
            try
            {
                ILogger logger = (ILogger)context.oo("logger");
                CertificateValidation.LogServerCertificate(logger, sslCert, certificate, accepted);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes at level 2 with no Wh check first. Callers use it to describe each chain
        /// certificate when the caller has not accepted the chain.
        /// </summary>
        public static void LogValidationResult(string connectionId, ILogger logger, string description, bool accepted)
        {
            try
            {
                if (logger != null)
                {
                    ILogger target = logger;
                    int level = 2;
                    // A null connectionId is passed straight to WithNode, which is what the
                    // connectionId-free paths rely on.
                    CertificateInfo category = LogEntry.SslCertificate.WithNode(connectionId);
                    string format = "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}";
                    object[] args = new object[2];
                    args[0] = description;
                    args[1] = StringUtil2.lh(accepted);
                    target.dd(level, category, format, args);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The same as LogUserAuthorizedCertificate with no connection id.
        /// </summary>
        public static void LogServerCertificate(ILogger logger, string sslCert, byte[] certificate, bool accepted)
        {
            CertificateValidation.LogUserAuthorizedCertificate(null, logger, sslCert, certificate, accepted);
        }

        public static void LogUserAuthorizedCertificate(string connectionId, ILogger logger, string sslCert, byte[] certificate, bool accepted)
        {
            try
            {
                if (logger != null)
                {
                    // The level-4 check comes before building the arguments, so StringUtil2.Sl
                    // does not run on the certificate bytes when that level is off.
                    if (logger.Wh(4, LogEntry.SslCertificate))
                    {
                        ILogger target = logger;
                        int level = 4;
                        CertificateInfo category = LogEntry.SslCertificate.WithNode(connectionId);
                        string format = "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
                        object[] args = new object[3];
                        args[0] = sslCert;
                        args[1] = StringUtil2.Sl(certificate);
                        args[2] = StringUtil2.lh(accepted);
                        target.dd(level, category, format, args);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds one multi-line entry: a header line, then one line per certificate. For two
        /// server certificates the lines start "Server Certs:", "Server Cert" with index 0, and
        /// "Server Cert" with index 1. A null list writes nothing.
        /// </summary>
        public static void LogCertificateChain(ILogger logger, ItemList2<byte[]> certificates, bool isServer)
        {
            try
            {
                if (logger != null)
                {
                    if (logger.Wh(5, LogEntry.SslCertificate))
                    {
                        if (certificates != null)
                        {
                            TextBuilder2 text = new TextBuilder2();
                            if (isServer)
                            {
                                text.pF("Server Certs:\r\n");
                            }
                            else
                            {
                                text.pF("Client Certs:\r\n");
                            }

                            int index = 0;
                            while (index < certificates.GetLength())
                            {
                                if (isServer)
                                {
                                    text.pF("Server Cert");
                                }
                                else
                                {
                                    text.pF("Client Cert");
                                }

                                TextBuilder2 target = text;
                                string format = "{0}: [{1}]\r\n";
                                string[] args = new string[2];
                                // string.Concat on an int gives its decimal text, so index 0
                                // becomes "0".
                                args[0] = string.Concat(index);
                                args[1] = StringUtil2.Sl(certificates.GetItem(index));
                                target.pF(StringUtil2.lk(format, args));
                                index++;
                            }
                            // The built text goes in as the format with no arguments.
                            logger.dd(5, LogEntry.SslCertificate, text.ToString(), new object[0]);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// With a null context, returns the incoming accepted flag unchanged. Otherwise it reads
        /// "sslcert" and "logger" from the context and delegates with no connection id.
        /// </summary>
        public static bool ValidateCertificate(ActionContext context, byte[] certificate, bool accepted)
        {
            bool result = accepted;
            if (context != null)
            {
                string sslCert = context.oC("sslcert");
                ILogger logger = (ILogger)context.oo("logger");
                bool valid = CertificateValidation.ValidateCertificateAgainst(null, sslCert, logger, certificate, accepted);
                return valid;
            }
            return result;
        }

        public static bool ValidateSslCertificate(string sslCert, ILogger logger, byte[] certificate, bool accepted)
        {
            bool valid = CertificateValidation.ValidateCertificateAgainst(null, sslCert, logger, certificate, accepted);
            return valid;
        }

        /// <summary>
        /// Returns true only from an explicit match branch, or the caller's flag in the
        /// empty/"trusted" branch. Every other path, including any exception, ends with result
        /// false, and logs the collected chain when one was gathered.
        /// </summary>
        public static bool ValidateCertificateAgainst(string connectionId, string sslCert, ILogger logger, byte[] certificate, bool accepted)
        {
            bool result = false;
            string expected = sslCert;
            ItemList2<byte[]> serverCerts = null;
            try
            {
                // An empty, null or case-insensitive "trusted" setting defers to the accepted
                // flag. In that case the chain is parsed only to log it, and only when the flag is
                // false.
                if (expected == null || expected.Length == 0 || expected.ToLower().Equals("trusted"))
                {
                    if (!accepted)
                    {
                        CertificateValidation.CertificateCollector logCollector = new CertificateValidation.CertificateCollector();
                        KeyStore logStore = new KeyStore(logCollector);
                        // Flag 9 and the raw bytes are set before GetChainHandle. The collector's
                        // list is filled through listener callbacks during that call.
                        logStore.SetStoreFlags(9);
                        logStore.SetStoreData(certificate);
                        logStore.GetChainHandle();
                        // If no certificate was reported, this is null, GetLength throws, and the
                        // outer catch turns the result into false even in this branch.
                        serverCerts = logCollector.GetCertificates();
                        int logIndex = 0;
                        while (logIndex < serverCerts.GetLength())
                        {
                            logStore.LoadFromBytes(serverCerts.GetItem(logIndex));
                            string logDescription = CertificateValidation.FormatCertificate(logStore);
                            CertificateValidation.LogValidationResult(connectionId, logger, logDescription, accepted);
                            logIndex++;
                        }
                    }
                    CertificateValidation.LogUserAuthorizedCertificate(connectionId, logger, expected, certificate, accepted);
                    return accepted;
                }
                // A literal "*" accepts any certificate, even one the caller rejected, and is
                // logged as accepted.
                if (expected.Equals("*"))
                {
                    CertificateValidation.LogUserAuthorizedCertificate(connectionId, logger, expected, certificate, true);
                    return true;
                }
                CertificateValidation.CertificateCollector chainCollector = new CertificateValidation.CertificateCollector();
                KeyStore chainStore = new KeyStore(chainCollector);
                chainStore.SetStoreFlags(9);
                chainStore.SetStoreData(certificate);
                chainStore.GetChainHandle();
                serverCerts = chainCollector.GetCertificates();
                string normalized = "";
                // Spaces and colons are dropped so formatted thumbprints compare as bare hex. For
                // example, "AB:CD EF" becomes "ABCDEF".
                normalized = expected.Replace(" ", "").Replace(":", "");
                KeyStore matchStore = new KeyStore();
                string[] patterns;
                // With a semicolon, the list comes from StringHelper.H; without one, the whole
                // normalized string is the single pattern.
                if (normalized.IndexOf(";") > -1)
                {
                    patterns = StringHelper.H(normalized, ";");
                }
                else
                {
                    string[] single = new string[1];
                    single[0] = normalized;
                    patterns = single;
                }

                string[] candidates = patterns;
                int patternIndex = 0;
                // Each pattern is tried against every chain certificate, MD5 thumbprint before
                // SHA1, and the first hit returns true. With several patterns, each certificate is
                // reloaded and, when not accepted, logged again for every pattern.
                while (patternIndex < candidates.Length)
                {
                    string candidate = candidates[patternIndex];
                    int certIndex = 0;
                    while (certIndex < serverCerts.GetLength())
                    {
                        // Handles from the previous certificate are released before the store is
                        // reused for the next one.
                        matchStore.ReleaseHandles();
                        matchStore.LoadFromBytes(serverCerts.GetItem(certIndex));
                        string description = CertificateValidation.FormatCertificate(matchStore);
                        if (!accepted)
                        {
                            CertificateValidation.LogValidationResult(connectionId, logger, description, accepted);
                        }
                        if (StringHelper.w(candidate, matchStore.GetThumbprintMD5()))
                        {
                            CertificateValidation.LogUserAuthorizedCertificate(connectionId, logger, expected, certificate, true);
                            return true;
                        }
                        if (StringHelper.w(candidate, matchStore.GetThumbprintSHA1()))
                        {
                            CertificateValidation.LogUserAuthorizedCertificate(connectionId, logger, expected, certificate, true);
                            return true;
                        }
                        certIndex++;
                    }
                    patternIndex++;
                }
                // The PEM check uses the original expected text, not the normalized one. It runs
                // only after no thumbprint pattern matched.
                if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
                {
                    CertificateValidation.CertificateCollector keyCollector = new CertificateValidation.CertificateCollector();
                    matchStore.ReleaseHandles();
                    // The same matchStore is repointed at a fresh collector, so the certificates
                    // reported while loading the PEM text land in keys.
                    matchStore.SetListener(keyCollector);
                    matchStore.SetStoreFlags(9);
                    matchStore.SetStoreDataText(expected);
                    matchStore.GetChainHandle();
                    ItemList2<byte[]> keys = keyCollector.GetCertificates();
                    int serverIndex = 0;
                    while (serverIndex < serverCerts.GetLength())
                    {
                        int keyIndex = 0;
                        while (keyIndex < keys.GetLength())
                        {
                            // Every chain entry is compared with every collected key through
                            // StringUtil2.fW. The first true result accepts, and is logged without
                            // the connection id.
                            if (StringUtil2.fW(serverCerts.GetItem(serverIndex), keys.GetItem(keyIndex)))
                            {
                                CertificateValidation.LogServerCertificate(logger, expected, certificate, true);
                                return true;
                            }
                            keyIndex++;
                        }
                        serverIndex++;
                    }
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
            // A null serverCerts means parsing never finished or the deferred branch did not
            // parse, so there is no chain to log.
            if (serverCerts != null)
            {
                CertificateValidation.LogCertificateChain(logger, serverCerts, true);
            }
            return result;
        }

        /// <summary>
        /// Loads the primary certificate when StringUtil2.TW accepts the input, falling back to the
        /// text returned by StringUtil2.Nl. It then registers the same text as CA certificates.
        /// Primary-load failures are logged at level 4 and rethrown with the inner exception text;
        /// CA registration failures are only logged.
        /// </summary>
        public static void SetServerCertificate(string certificate, ManagedKeyStore store, ILogger logger, string connectionId)
        {
            bool loaded = false;
            string content = null;
            if (StringUtil2.TW(certificate))
            {
                try
                {
                    store.LoadPrimary(certificate);
                    loaded = true;
                }
                catch (System.Exception error)
                {
                    if (logger != null)
                    {
                        logger.dd(4, LogEntry.TcpGeneral.WithNode(connectionId).WithDetail("SSLServerCert File"), StringUtil2.GetExceptionMessage(error), new object[0]);
                    }
                    // string.Concat with the exception object appends its ToString output, stack
                    // trace included.
                    throw new System.Exception(string.Concat("Set SSL server certificate failed: ", error));
                }
            }
            try
            {
                content = StringUtil2.Nl(certificate, false);
            }
            catch (System.Exception)
            {
                throw;
            }
            if (!StringUtil2.IsBlank(content))
            {
                int begin = content.IndexOf("-----BEGIN");
                if (begin != -1)
                {
                    // The search starts five characters past the marker, so an "-----END" has to
                    // follow the BEGIN line. For example, "-----BEGIN CERTIFICATE-----" with no
                    // trailer throws here, before anything is loaded from the content.
                    int end = content.IndexOf("-----END", begin + 5);
                    if (end == -1)
                    {
                        throw new System.Exception("Invalid certificate, could not find trailer after -----BEGIN");
                    }
                }
            }
            // The encoded-text load runs only when the first load did not succeed or was skipped.
            if (!loaded && content != null && content.Length > 0)
            {
                try
                {
                    store.LoadPrimaryEntry(9, content, "", "*");
                }
                catch (System.Exception error)
                {
                    if (logger != null)
                    {
                        logger.dd(4, LogEntry.TcpGeneral.WithNode(connectionId).WithDetail("SSLServerCert Encoded"), StringUtil2.GetExceptionMessage(error), new object[0]);
                    }
                    throw new System.Exception(string.Concat("Set SSL server certificate failed: ", error));
                }
            }
            try
            {
                if (content != null && content.Length > 0)
                {
                    // The content is prefixed with "SSLServerCACerts=" for FindNativeFingerprint.
                    // Any exception here is logged and not rethrown, so the method can still
                    // finish after a primary certificate was loaded.
                    store.FindNativeFingerprint("SSLServerCACerts=" + content);
                }
            }
            catch (System.Exception error)
            {
                if (logger != null)
                {
                    logger.dd(4, LogEntry.TcpGeneral.WithNode(connectionId).WithDetail("SSLServerCACert"), StringUtil2.GetExceptionMessage(error), new object[0]);
                }
            }
        }

        /// <summary>
        /// Fills the four labelled slots from the common name, organization, key usage and issuer,
        /// in that order.
        /// </summary>
        public static string FormatCertificate(KeyStore store)
        {
            string format = "Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}";
            string text;
            string[] args = new string[4];
            args[0] = store.GetCommonName();
            args[1] = store.GetOrganization();
            args[2] = store.GetKeyUsage();
            args[3] = store.GetIssuer();
            text = StringUtil2.lk(format, args);
            return text;
        }

        public void OnConnectionInfo(string name, string value)
        {
        }

        public void OnStatusCode(int code)
        {
        }

        public void OnRetryCount(int count)
        {
        }

        public void AddMessage(int code, string message)
        {
            this.LogEntries.Add(message);
        }

        /// <summary>
        /// accepted is a one-element array that serves as an in/out flag, so both the built-in
        /// check and Validator can change accepted[0]. The built-in check runs only when Validator
        /// is inactive and the flag is still false; otherwise the certificate is only logged.
        /// </summary>
        public void ValidatePeerCertificate(byte[] certificate, string encoded, string subject, string issuer, bool[] accepted)
        {
            if (!this.Validator.IsActive() && !accepted[0])
            {
                try
                {
                    // CertificateBytes is set after the check, so an exception leaves both the
                    // flag and the stored bytes unchanged.
                    accepted[0] = CertificateValidation.ValidateCertificate(this.Connection, certificate, accepted[0]);
                    this.CertificateBytes = certificate;
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                try
                {
                    CertificateValidation.LogCertificateSafely(this.Connection, this.Connection.oC("sslcert"), certificate, accepted[0]);
                }
                catch (System.Exception)
                {
                }
            }
            try
            {
                // This runs on both branches, after the built-in check, so Validator sees and may
                // change the updated flag. With a null Connection the lookup throws, and the catch
                // skips Validator entirely.
                this.Validator.Validate((ILogger)this.Connection.oo("logger"), certificate, this.Context, accepted);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The message is stored before logging, so it is kept even when the logger call fails.
        /// Only LogException is caught, so a null Connection or a non-ILogger "logger" value
        /// reaches the caller.
        /// </summary>
        public void AddDebugMessage(string message)
        {
            this.Events.Add(message);
            try
            {
                ILogger logger = (ILogger)this.Connection.oo("logger");
                if (logger != null)
                {
                    logger.dd(5, LogEntry.SslCertificate.WithNode(this.Connection.oC("connectionid")), message, new object[0]);
                }
            }
            catch (LogException)
            {
            }
        }

        protected virtual void Configure(ActionContext context)
        {
        }

        /// <summary>
        /// Gathers the certificate bytes reported through AddCertificate during
        /// KeyStore.GetChainHandle. The other callbacks are ignored.
        /// </summary>
        private sealed class CertificateCollector : CertificateHandler
        {
            private ItemList2<byte[]> certificates;

            /// <summary>
            /// Returns null, not an empty list, when AddCertificate was never called.
            /// </summary>
            public ItemList2<byte[]> GetCertificates()
            {
                ItemList2<byte[]> result = this.certificates;
                return result;
            }

            public void OnDataBlock(byte[] data, string encoded, string subject, string issuer, int offset, int length)
            {
            }

            /// <summary>
            /// The list is created on the first certificate. Order follows the callbacks, and
            /// duplicates are kept.
            /// </summary>
            public void AddCertificate(byte[] certificate, string encoded, string subject, string issuer, bool accept)
            {
                if (this.certificates == null)
                {
                    this.certificates = new ItemList2<byte[]>();
                }
                this.certificates.Add(certificate);
            }

            public void OnErrorText(int code, string text)
            {
            }

            public void OnCallbackStart(string name, int index, string value, int flags)
            {
            }

            public void OnWarning(string text)
            {
            }

            public void OnEnd(int code, string name, string value)
            {
            }
        }
    }
}
