/*
 * Decides whether a server certificate is accepted by matching its bytes against the sslcert value
 * held for a request, and logs every verdict through a FileLogger. UpdateCertificate passes
 * executionContext and the caller's default verdict to ValidateCertificate, which reads sslcert
 * and logfile from the context and hands them to CheckCertificate. CheckCertificate tries, in
 * order, the pass-through values, the match-all value '*', two comparisons through
 * CertificateInfo, a PEM public key, a PEM certificate and a value loaded with CertificateInfo.I.
 * Warning and error texts are collected in two lists on the instance.
 */
using System;

namespace NetSuiteConnector
{
    internal class CertificateValidator
    {
        protected internal ColumnList messages = new ColumnList();
        /// <summary>
        /// Context read by UpdateCertificate; while it is null the caller's default verdict is kept
        /// as the result.
        /// </summary>
        protected internal RequestContext executionContext = null;
        protected internal byte[] certificate = null;
        /// <summary>
        /// Texts appended by AddErrorMessage; the numeric code passed with them is not stored.
        /// </summary>
        protected internal ColumnList errors = new ColumnList();
        /// <summary>
        /// Starts true and is overwritten by each UpdateCertificate call that gets a verdict back.
        /// </summary>
        protected internal bool isValid = true;
        private bool accepted = true;

        public void SetAccepted(bool value)
        {
            this.accepted = value;
        }

        /// <summary>
        /// Writes one level-4 entry to the logger from FileLogger.r with the expected value, the
        /// server bytes passed through ValueHelper.FC and the verdict. Nothing is written when
        /// ValueHelper.sR holds for logFile or no logger comes back, and any exception is
        /// swallowed, so logging can never change the verdict.
        /// </summary>
        public static void LogCertificate(string logFile, string sslCert, byte[] serverCert, bool isAccepted)
        {
            try {
                bool noLog = ValueHelper.sR(logFile);
                FileLogger logger;
                if (!noLog) {
                    logger = FileLogger.r(logFile);
                    noLog = logger == null;
                    if (!noLog) {
                        logger.L(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] { sslCert, ValueHelper.FC(serverCert), ValueHelper.sA(isAccepted) });
                    }
                }
            } catch(System.Exception) {
            }
        }

        /// <summary>
        /// With no context the default verdict is returned unchanged and nothing is logged.
        /// </summary>
        public static bool ValidateCertificate(RequestContext context, byte[] serverCert, bool defaultResult)
        {
            bool result = defaultResult;
            bool hasContext = context != null;
            bool isAccepted;
            string sslCert;
            string logFile;
            if (!hasContext) {
                isAccepted = result;
            } else {
                sslCert = context.oS("sslcert");
                logFile = context.oS("logfile");
                isAccepted = CertificateValidator.CheckCertificate(sslCert, logFile, serverCert, defaultResult);
            }

            return isAccepted;
        }

        /// <summary>
        /// Returns defaultResult (still logged) when sslCert is null, empty or 'trusted' in any
        /// letter case, and true for '*'. Any other value must match the server certificate through
        /// one of the checks below. An exception while checking makes the verdict false, and each
        /// call makes exactly one LogCertificate call.
        /// </summary>
        public static bool CheckCertificate(string sslCert, string logFile, byte[] serverCert, bool defaultResult)
        {
            bool isAccepted = defaultResult;
            string expected = "";
            try {
                expected = sslCert;
                bool check = expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted");
                if (!check) {
                    CertificateValidator.LogCertificate(logFile, expected, serverCert, isAccepted);
                    return isAccepted;
                }

                check = !expected.Equals("*");
                if (!check) {
                    CertificateValidator.LogCertificate(logFile, expected, serverCert, true);
                    return true;
                }

                // Both CertificateInfo comparisons run against a CertificateInfo loaded with the
                // server bytes; either match accepts.
                CertificateInfo info = new CertificateInfo();
                info.s(serverCert);
                string pem;
                byte[] pemBytes;
                int index;
                check = !StringHelper.X(expected, info.I());
                if (!check) {
                    isAccepted = true;
                } else {
                    check = !StringHelper.X(expected, info.j());
                    if (!check) {
                        isAccepted = true;
                    } else {
                        // A key pasted on one line uses spaces for line breaks, so spaces become
                        // CRLF and the header words split by that step are rejoined. One leading
                        // CR and one leading LF each go to StringHelper.L, and a trailing CRLF is
                        // added when missing, before the text is compared with info.a().
                        check = !expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----");
                        if (!check) {
                            pem = expected.Replace(" ", "\r\n");
                            pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
                            check = !pem.StartsWith("\r");
                            if (!check) {
                                pem = StringHelper.L(pem, 1);
                            }

                            check = !pem.StartsWith("\n");
                            if (!check) {
                                pem = StringHelper.L(pem, 1);
                            }

                            check = pem.EndsWith("\r\n");
                            if (!check) {
                                pem += "\r\n";
                            }

                            check = !info.a().Equals(pem);
                            isAccepted = false;
                            if (!check) {
                                isAccepted = true;
                            }
                        } else {
                            // Example: '-----BEGIN CERTIFICATE----- MIIB -----END
                            // CERTIFICATE-----' becomes
                            // '-----BEGIN\r\nCERTIFICATE-----\r\nMIIB\r\n-----END\r\nCERTIFICATE-----'
                            // after the first Replace, and the second restores '-----BEGIN
                            // CERTIFICATE-----' and '-----END CERTIFICATE-----'.
                            check = !expected.StartsWith("-----BEGIN CERTIFICATE-----");
                            if (!check) {
                                pem = expected.Replace(" ", "\r\n");
                                pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
                                check = !pem.StartsWith("\r");
                                if (!check) {
                                    pem = StringHelper.L(pem, 1);
                                }

                                check = !pem.StartsWith("\n");
                                if (!check) {
                                    pem = StringHelper.L(pem, 1);
                                }

                                check = pem.EndsWith("\r\n");
                                if (!check) {
                                    pem += "\r\n";
                                }

                                // The text is compared as ASCII bytes with serverCert: a length
                                // difference rejects at once, otherwise the first differing byte
                                // rejects and a full match accepts.
                                pemBytes = new System.Text.ASCIIEncoding().GetBytes(pem);
                                isAccepted = true;
                                check = pemBytes.Length == serverCert.Length;
                                if (!check) {
                                    isAccepted = false;
                                } else {
                                    index = 0;
                                    while (index < serverCert.Length) {
                                        if (serverCert[index] != pemBytes[index]) {
                                            isAccepted = false;
                                            break;
                                        }

                                        index++;
                                    }
                                }
                            } else {
                                // Any other value is loaded into a fresh CertificateInfo through
                                // I(expected), and the bytes from its X() must equal serverCert
                                // byte for byte.
                                isAccepted = true;
                                info = new CertificateInfo();
                                info.I(expected);
                                check = info.X().Length == serverCert.Length;
                                if (!check) {
                                    isAccepted = false;
                                } else {
                                    index = 0;
                                    while (index < serverCert.Length) {
                                        if (serverCert[index] != info.X()[index]) {
                                            isAccepted = false;
                                            break;
                                        }

                                        index++;
                                    }
                                }
                            }
                        }
                    }
                }
            } catch(System.Exception) {
                isAccepted = false;
            }

            CertificateValidator.LogCertificate(logFile, expected, serverCert, isAccepted);
            return isAccepted;
        }

        public void NotifyStatus(string message, int code, string detail) { }
        public void NotifyMessage(string message, string detail) { }
        public void NotifyCount(int count) { }
        public void NotifyIndex(int index) { }
        public void AddErrorMessage(int code, string message)
        {
            this.errors.Add(message);
        }

        /// <summary>
        /// Stores the verdict in both accept[0] and isValid, with accept[0] as the default, and
        /// keeps the bytes in certificate. A null or empty accept array throws before anything is
        /// stored, and the catch leaves the earlier state in place.
        /// </summary>
        public void UpdateCertificate(byte[] serverCert, string subject, string issuer, string status, bool[] accept)
        {
            try {
                this.isValid = accept[0] = CertificateValidator.ValidateCertificate(this.executionContext, serverCert, accept[0]);
                this.certificate = serverCert;
            } catch(System.Exception) {
            }
        }

        public void AddWarning(string message)
        {
            this.messages.Add(message);
        }
    }
}
