/*
 * Certificate helpers for KeyFormatter. ParsePemCertificates splits PEM text at each BEGIN
 * CERTIFICATE marker into Certificate objects. The Validate methods funnel into
 * ValidateWithPolicy, which maps revocation options to a mode mask and runs a
 * CertificateChainValidator. GetSystemCertificates gathers roots by platform, and
 * GetChainErrorMessage turns two chain codes into text. OrderChainByIssuer and BuildChainOrder
 * reorder a list into an issuer chain, with FindIssuer comparing issuer and subject text produced
 * by ToPemString.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    internal sealed partial class KeyFormatter {
        public static int[] KeyUsageBits = { 0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1 };
        public static string[] KeyUsageNames = { "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only" };

        /// <summary>
        /// With no marker, the whole text becomes one piece. If the first marker is not at position
        /// 0, the text before it also becomes a piece.
        /// </summary>
        public static System.Collections.Generic.List<Certificate> ParsePemCertificates(string e) {
            if (StringHelper2.Ha(e))
                return new System.Collections.Generic.List<Certificate>();
            List<string> certs = new List<string>();
            int start = 0;
            int pos = 0;
            while (true) {
                pos = e.IndexOf("-----BEGIN CERTIFICATE-----", pos, StringComparison.Ordinal);
                // Trace with markers at 0 and 100: the match at 0 equals start and only advances
                // pos. The match at 100 hands span 0..100 to StringHelper2.Cg and moves start, and
                // the next search fails and ends the loop.
                if (pos > start)
                    certs.Add(StringHelper2.Cg(e, start, pos));
                else if (pos < 0)
                    break;
                start = pos;
                pos++;
            }

            // start never goes negative, so the span from the last marker on is always added.
            if (start >= 0)
                certs.Add(StringHelper2.Gb(e, start));

            List<Certificate> certData = new List<Certificate>();
            for (int i = 0; i < certs.Count; i++)
                certData.Add(new Certificate(7, certs[i], "", "*"));
            return certData;
        }

        public static string DecryptFailureMessage = "Error decoding key: The specified password is not correct.";

        /// <summary>
        /// Passes revocation options 0; ValidateCertificateCore then adds no custom store, system
        /// roots on and no hostname.
        /// </summary>
        public static uint ValidateCertificate(Certificate certData, string rootsPath, string intermediatesPath, string systemStorePath, int validationFlags, string[] usage, string[] extendedUsage) {
            return ValidateCertificateCore(certData, rootsPath, intermediatesPath, systemStorePath, validationFlags, usage, extendedUsage, 0);
        }

        public static uint ValidateCertificateCore(Certificate certData, string rootsPath, string intermediatesPath, string systemStorePath, int validationFlags, string[] usage, string[] extendedUsage, int revocationOptions) {
            return ValidateWithPolicy(certData, rootsPath, intermediatesPath, "", systemStorePath, validationFlags, usage, extendedUsage, revocationOptions, true, "");
        }

        public static uint ValidateWithPolicy(Certificate certData, string rootsPath, string intermediatesPath, string customStorePath, string systemStorePath, int validationFlags, string[] usage, string[] extendedUsage, int revocationOptions, bool useSystemRoots, string hostname) {
            int num = 0;
            // Bit 1 beats bit 2, and bit 4 beats bit 8. For example, options 3 give 0x100, options
            // 6 give 0x200 | 0x400 = 0x600, and 0 gives none.
            if ((revocationOptions & 1) != 0)
                num |= 0x100;
            else if ((revocationOptions & 2) != 0)
                num |= 0x200;
            if ((revocationOptions & 4) != 0)
                num |= 0x400;
            else if ((revocationOptions & 8) != 0)
                num |= 0x800;
            CertificateChainValidator validator = new CertificateChainValidator();
            validator.SetRootsPath(rootsPath);
            validator.SetIntermediatesPath(intermediatesPath);
            validator.SetCustomStorePath(customStorePath);
            validator.SetSystemStorePath(systemStorePath);
            validator.SetValidationFlags(validationFlags);
            validator.SetRevocationMode(num);
            validator.SetUseSystemRoots(useSystemRoots);
            validator.SetHostname(hostname);
            validator.SetStrictMode(CryptoSettings.y);
            return validator.ValidateCertificate(certData, usage, extendedUsage);
        }

        public static System.Collections.Generic.List<Certificate> GetSystemCertificates(string certStore, bool debugMsgs) {
            System.Collections.Generic.List<Certificate> list = new System.Collections.Generic.List<Certificate>();
            // When CryptoSettings.N() is true, GetTrustedRootCertificates supplies the list;
            // otherwise, when m() is true, the list stays empty. Otherwise, on Unix,
            // LoadCertificatesCached reads certStore unless StringHelper2.Ha returns true for it.
            // Anything else returns an empty list.
            if (CryptoSettings.N())
                list = GetTrustedRootCertificates(debugMsgs);
            else if (CryptoSettings.m()) {
            } else if (Environment.OSVersion.Platform == PlatformID.Unix) {
                if (!StringHelper2.Ha(certStore))
                    list = LoadCertificatesCached(certStore);
            }
            return list;
        }

        public static string DefaultText = "Cannot open certificate store: PPK version 3 is not supported in FIPS compliance mode.";

        public static string PlatformApiVersion3Error = "Cannot open certificate store: PPK version 3 is not supported with platform crypto API.";

        public static int DefaultChainIndex = 0;

        public static string GetChainErrorMessage(uint errors) {
            string s = "";
            // Both tests check the whole value for equality, so a code equal to neither constant
            // gives an empty string. The CRLF joins two messages only if both constants are equal.
            if ((long)errors == TlsUtilities.ErrorCodeBase)
                s += "The certificate or one of the certificates in the certificate chain has expired.";
            if ((long)errors == TlsUtilities.ErrorCodeBaseAlt) {
                if (s.Length > 0)
                    s += "\r\n";
                s += "The certificate or certificate chain is based on an untrusted root.";
            }
            return s;
        }

        private static object SyncRoot = new object();

        /// <summary>
        /// Items must be CertificateEntry2 with PrivateKeyInfo hwn values, since BuildChainOrder
        /// casts them. The hwn list is ordered, then each certificate goes to certs.I with its
        /// hwn's new position.
        /// </summary>
        public static void OrderChainByIssuer(ObjectList2 certs) {
            ObjectList2 tmpCerts = new ObjectList2();
            ObjectList2 certSubjects = new ObjectList2();
            for (int i = 0; i < certs.Count; i++) {
                certSubjects.Add(((CertificateEntry2)certs[i]).hwn);
                tmpCerts.Add(certs[i]);
            }

            BuildChainOrder(certSubjects);

            for (int i = 0; i < certs.Count; i++) {
                int indexOf = certSubjects.IndexOf(((CertificateEntry2)tmpCerts[i]).hwn);
                certs.I(tmpCerts[i], indexOf);
            }
        }

        /// <summary>
        /// Zero or one item is left as is. From the first item, one loop follows issuers and the
        /// other follows subjects from neway's last item. Each round takes an item out of certs, so
        /// both loops end, and unmatched leftovers are appended in their remaining order.
        /// </summary>
        public static void BuildChainOrder(ObjectList2 certs) {
            if (certs.Count <= 1)
                return;

            ObjectList2 neway = new ObjectList2();
            PrivateKeyInfo requested = (PrivateKeyInfo)certs[0];
            certs.RemoveAt(0);
            neway.Add(requested);

            while (true) {
                PrivateKeyInfo cert = FindIssuer(requested, certs, true);
                if (cert != null) {
                    requested = cert;
                    neway.TC(requested, 0);
                    certs.Remove(cert);
                } else
                    break;
            }

            requested = (PrivateKeyInfo)neway[neway.Count - 1];

            while (true) {
                PrivateKeyInfo cert = FindIssuer(requested, certs, false);
                if (cert != null) {
                    requested = cert;
                    neway.Add(requested);
                    certs.Remove(cert);
                } else
                    break;
            }

            for (int i = 0; i < certs.Count; i++)
                neway.Add(certs[i]);

            certs.Clear();
            for (int i = 0; i < neway.Count; i++)
                certs.Add(neway[i]);
        }

        /// <summary>
        /// Each item must be a Certificate, or the cast throws InvalidCastException.
        /// </summary>
        public static Certificate[] ToCertificateArray(ObjectList2 certs) {
            Certificate[] result = new Certificate[certs.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (Certificate)certs[i];
            return result;
        }

        /// <summary>
        /// With isIssuer true, takes the first candidate whose subject text equals current's issuer
        /// text; with false, the first whose issuer text equals current's subject text. The match
        /// is removed from certs, and null means none was found.
        /// </summary>
        private static PrivateKeyInfo FindIssuer(PrivateKeyInfo current, ObjectList2 certs, bool isIssuer) {
            string currentSubject = ToPemString(current.iey.T.M.c);
            string currentIssuer = ToPemString(current.iey.T.ier.c);
            if (isIssuer) {
                for (int i = 0; i < certs.Count; i++) {
                    PrivateKeyInfo issuer = (PrivateKeyInfo)certs[i];
                    string issuerSubject = ToPemString(issuer.iey.T.M.c);
                    if (currentIssuer.Equals(issuerSubject)) {
                        certs.RemoveAt(i);
                        return issuer;
                    }
                }
            } else {
                for (int i = 0; i < certs.Count; i++) {
                    PrivateKeyInfo subject = (PrivateKeyInfo)certs[i];
                    string subjectIssuer = ToPemString(subject.iey.T.ier.c);
                    if (currentSubject.Equals(subjectIssuer)) {
                        certs.RemoveAt(i);
                        return subject;
                    }
                }
            }
            return null;
        }

        private static ResponseCache Cache = new ResponseCache();
    }
}
