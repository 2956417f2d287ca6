/*
 * Decides whether a server certificate is accepted by comparing it with a configured "sslcert"
 * setting, and reports each decision through a CertificateStore created from a "logfile" path.
 * OnCertificateValidated is the entry point: it calls ValidateWithContext, which reads both
 * settings from the RequestContext field and passes them to IsCertificateTrusted, then stores the
 * verdict in accept[0] and IsValid. The setting can be empty or "trusted" (keep the caller's
 * verdict), "*" (accept anything), a value that StringHelper.M matches against the parsed key's
 * G() or Q(), PEM text, or other text given to PublicKeyInfo.F and compared byte by byte. AddError
 * and AddMessage collect text in two MessageList fields.
 */
namespace CertificateHelpers
{
    using System;

    internal class CertificateValidator
    {
        public static void LogCertificate(string logFile, string trustedCertificate, byte[] certificate, bool accepted)
        {
            // Every exception raised while logging is caught here, so a logging failure cannot
            // change or abort the certificate decision.
            try
            {
                if (!ValueHelper.xD(logFile))
                {
                    CertificateStore store = CertificateStore.n(logFile);
                    if (store != null)
                    {
                        store.G(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] {trustedCertificate, ValueHelper.jI(certificate), ValueHelper.xL(accepted)});
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool ValidateWithContext(RequestContext context, byte[] certificate, bool accepted)
        {
            string trustedCertificate;
            string logFile;
            // With no context there is no setting to check, so the caller's verdict is returned
            // unchanged and nothing is logged.
            if (context == null)
            {
                return accepted;
            }
            trustedCertificate = context.pJ("sslcert");
            logFile = context.pJ("logfile");
            return IsCertificateTrusted(trustedCertificate, logFile, certificate, accepted);
        }

        public static bool IsCertificateTrusted(string trustedCertificate, string logFile, byte[] certificate, bool accepted)
        {
            string setting = "";
            PublicKeyInfo keyInfo;
            string pem;
            byte[] pemBytes;
            try
            {
                setting = trustedCertificate;
                // A null, empty or "trusted" setting leaves the decision to the caller's accepted
                // flag; ToLower makes "Trusted" or "TRUSTED" count as well.
                if ((setting == null) || (setting.Length == 0) || setting.ToLower().Equals("trusted"))
                {
                    LogCertificate(logFile, setting, certificate, accepted);
                    return accepted;
                }
                // Only the exact value "*" accepts every certificate, even one the caller
                // rejected.
                if (setting.Equals("*"))
                {
                    LogCertificate(logFile, setting, certificate, true);
                    return true;
                }
                // From here on the caller's accepted value is replaced by the result of whichever
                // branch runs, and an exception in any of them rejects.
                keyInfo = new PublicKeyInfo();
                keyInfo.Q(certificate);
                if (StringHelper.M(setting, keyInfo.G()))
                {
                    accepted = true;
                }
                else if (StringHelper.M(setting, keyInfo.Q()))
                {
                    accepted = true;
                }
                else if (setting.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
                {
                    // Spaces are turned back into CRLF line breaks, then the spaces inside the
                    // markers are restored: "-----BEGIN RSA PUBLIC KEY----- AAA -----END RSA
                    // PUBLIC KEY-----" becomes "-----BEGIN RSA PUBLIC KEY-----\r\nAAA\r\n-----END
                    // RSA PUBLIC KEY-----".
                    pem = setting.Replace(" ", "\r\n");
                    pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
                    // A leading CR and then a leading LF are removed and a trailing CRLF is added
                    // if missing, so the rebuilt text starts at the marker and ends with CRLF
                    // before the exact comparison.
                    if (pem.StartsWith("\r"))
                    {
                        pem = StringHelper.j(pem, 1);
                    }
                    if (pem.StartsWith("\n"))
                    {
                        pem = StringHelper.j(pem, 1);
                    }
                    if (!pem.EndsWith("\r\n"))
                    {
                        pem = pem + "\r\n";
                    }
                    // Only an exact string match with keyInfo.s() accepts; any other difference,
                    // including whitespace, rejects.
                    accepted = false;
                    if (keyInfo.s().Equals(pem))
                    {
                        accepted = true;
                    }
                }
                else if (setting.StartsWith("-----BEGIN CERTIFICATE-----"))
                {
                    // The same rebuilding for a certificate block rejoins "BEGIN CERTIFICATE" and
                    // "END CERTIFICATE"; the text is then compared as ASCII bytes with the raw
                    // certificate bytes, so it matches only when the certificate was supplied in
                    // exactly this PEM form.
                    pem = setting.Replace(" ", "\r\n");
                    pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
                    if (pem.StartsWith("\r"))
                    {
                        pem = StringHelper.j(pem, 1);
                    }
                    if (pem.StartsWith("\n"))
                    {
                        pem = StringHelper.j(pem, 1);
                    }
                    if (!pem.EndsWith("\r\n"))
                    {
                        pem = pem + "\r\n";
                    }
                    pemBytes = new System.Text.ASCIIEncoding().GetBytes(pem);
                    accepted = true;
                    // Lengths are compared first, so the loop never indexes past the end of
                    // pemBytes.
                    if (pemBytes.Length != certificate.Length)
                    {
                        accepted = false;
                    }
                    else
                    {
                        for (int index = 0; index < certificate.Length; index++)
                        {
                            if (certificate[index] != pemBytes[index])
                            {
                                accepted = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Any other setting is given to a fresh PublicKeyInfo through F, and the bytes
                    // returned by F() must equal the certificate byte for byte; the length test
                    // again keeps the loop inside both arrays.
                    accepted = true;
                    keyInfo = new PublicKeyInfo();
                    keyInfo.F(setting);
                    if (keyInfo.F().Length != certificate.Length)
                    {
                        accepted = false;
                    }
                    else
                    {
                        for (int index = 0; index < certificate.Length; index++)
                        {
                            if (certificate[index] != keyInfo.F()[index])
                            {
                                accepted = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure while parsing or comparing rejects the certificate, and the rejection
                // is still logged below.
                accepted = false;
            }
            // Every path except the two early returns reaches this single log call with the final
            // verdict.
            LogCertificate(logFile, setting, certificate, accepted);
            return accepted;
        }

        public void Log(string message, int level, string detail)
        {
        }

        public void Warn(string code, string message)
        {
        }

        public void SetLevel(int level)
        {
        }

        public void SetRetryCount(int count)
        {
        }

        /// <summary>
        /// The level argument is not used; the message is only appended to Messages.
        /// </summary>
        public void AddMessage(int level, string message)
        {
            Messages.Add(message);
        }

        public void OnCertificateValidated(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            try
            {
                // accept works as a one-element in/out argument: the verdict is written back to
                // accept[0] and mirrored in IsValid. A null or empty accept array throws before
                // anything is assigned, and the catch leaves IsValid and Certificate as they were.
                this.IsValid = (accept[0] = ValidateWithContext(RequestContext, certificate, accept[0]));
                Certificate = certificate;
            }
            catch (Exception)
            {
            }
        }

        public void AddError(string message)
        {
            Errors.Add(message);
        }

        protected internal MessageList Errors = new MessageList();
        protected internal RequestContext RequestContext = null;
        protected internal byte[] Certificate = null;
        protected internal MessageList Messages = new MessageList();
        /// <summary>
        /// Starts as true, so the object reads as valid until OnCertificateValidated records a
        /// verdict.
        /// </summary>
        protected internal bool IsValid = true;
    }
}
