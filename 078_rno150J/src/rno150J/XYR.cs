/*
 * Decides whether a server certificate is accepted by comparing it with the sslcert setting, and
 * logs every decision. E reads sslcert and logfile from the settings and hands off to i. i picks a
 * matching rule from the form of the configured value. X writes the outcome to the log file.
 */
using System.Runtime.CompilerServices;
using rno150F;



namespace rno150J
{
    internal class XYR
    {
        protected internal XAZ O = new XAZ();
        protected internal XqY e = null;
        protected internal byte[] C = null;
        protected internal XAZ G = new XAZ();
        protected internal bool o = true;

        public XYR()
        {
        }

        /// <summary>
        /// Writes one log line at level 4 with the configured value, the server certificate
        /// rendered by XUG.WI and the decision; any failure while logging is swallowed so it never
        /// changes the result.
        /// </summary>
        public static void X(string logFile, string configuredCert, byte[] serverCert, bool accepted)
        {
            try
            {
                if (!XUG.DB(logFile))
                {
                    XbA logger = XbA.f(logFile);
                    if (logger != null)
                    {
                        string[] values = new string[3];
                        values[0] = configuredCert;
                        values[1] = XUG.WI(serverCert);
                        values[2] = XUG.DL(accepted);
                        logger.c(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", values);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static bool E(XqY settings, byte[] serverCert, bool defaultResult)
        {
            // Without settings there is nothing to compare against, so the caller's default
            // stands.
            if (settings == null)
            {
                return defaultResult;
            }
            string sslCert = settings.Bg("sslcert");
            string logFile = settings.Bg("logfile");
            return i(sslCert, logFile, serverCert, defaultResult);
        }

        public static bool i(string sslCert, string logFile, byte[] serverCert, bool defaultResult)
        {
            bool accepted = defaultResult;
            string expected = "";
            try
            {
                expected = sslCert;
                // A missing or empty value, or "trusted" in any case, leaves the caller's default
                // in place.
                if (expected == null || expected.Length == 0 || expected.ToLower().Equals("trusted"))
                {
                    X(logFile, expected, serverCert, accepted);
                    return accepted;
                }
                // A lone asterisk accepts any certificate.
                if (expected.Equals("*"))
                {
                    X(logFile, expected, serverCert, true);
                    return true;
                }
                ii cert = new ii();
                cert.S(serverCert);
                // Next the value is matched through XFY.i against two values taken from the parsed
                // certificate, first cert.i() and then cert.G().
                if (XFY.i(expected, cert.i()))
                {
                    accepted = true;
                }
                else if (XFY.i(expected, cert.G()))
                {
                    accepted = true;
                }
                else if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
                {
                    // Spaces stand for line breaks, so each becomes CRLF and the header words are
                    // rejoined: "-----BEGIN RSA PUBLIC KEY----- AAA -----END RSA PUBLIC KEY-----"
                    // becomes "-----BEGIN RSA PUBLIC KEY-----\r\nAAA\r\n-----END RSA PUBLIC
                    // KEY-----", and then a trailing CRLF is added.
                    string pem = expected.Replace(" ", "\r\n");
                    pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
                    // A leading space would have turned into CRLF, so one \r and then one \n are
                    // stripped.
                    if (pem.StartsWith("\r"))
                    {
                        pem = XFY.A(pem, 1);
                    }
                    if (pem.StartsWith("\n"))
                    {
                        pem = XFY.A(pem, 1);
                    }
                    if (!pem.EndsWith("\r\n"))
                    {
                        pem += "\r\n";
                    }
                    accepted = false;
                    if (cert.Q().Equals(pem))
                    {
                        accepted = true;
                    }
                }
                else if (expected.StartsWith("-----BEGIN CERTIFICATE-----"))
                {
                    // Same normalisation for a certificate PEM, but here the text is compared byte
                    // for byte with serverCert, so this branch only matches when the server
                    // certificate bytes are that exact ASCII PEM text.
                    string pem = expected.Replace(" ", "\r\n");
                    pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
                    if (pem.StartsWith("\r"))
                    {
                        pem = XFY.A(pem, 1);
                    }
                    if (pem.StartsWith("\n"))
                    {
                        pem = XFY.A(pem, 1);
                    }
                    if (!pem.EndsWith("\r\n"))
                    {
                        pem += "\r\n";
                    }
                    byte[] pemBytes = new System.Text.ASCIIEncoding().GetBytes(pem);
                    accepted = true;
                    if (pemBytes.Length != serverCert.Length)
                    {
                        accepted = false;
                    }
                    else
                    {
                        for (int index = 0; index < serverCert.Length; index++)
                        {
                            if (serverCert[index] != pemBytes[index])
                            {
                                accepted = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Any other value is loaded into a fresh ii via j, and the bytes from o() must
                    // equal serverCert exactly in length and content.
                    accepted = true;
                    cert = new ii();
                    cert.j(expected);
                    if (cert.o().Length != serverCert.Length)
                    {
                        accepted = false;
                    }
                    else
                    {
                        for (int index = 0; index < serverCert.Length; index++)
                        {
                            if (serverCert[index] != cert.o()[index])
                            {
                                accepted = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // A failure while parsing or comparing rejects the certificate.
                accepted = false;
            }
            // Every path except the two early returns logs here; those two log before returning.
            X(logFile, expected, serverCert, accepted);
            return accepted;
        }
    }
}
