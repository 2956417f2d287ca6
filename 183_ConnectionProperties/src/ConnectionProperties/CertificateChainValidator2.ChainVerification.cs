/*
 * Checks a server certificate and the chain that came with it, returning a numeric result code and
 * writing a readable message into messages[0] (and errors[0] on an unexpected exception).
 * VerifyChain runs the steps in order: the validity period, building one PEM chain and checking it
 * with CertificateChainValidator, optional OCSP and CRL revocation checks, the server name, and
 * the certificate's signature algorithm against an allowed list. CheckCrl and CheckOcsp report
 * failure by throwing PgpException, which VerifyChain turns into its result and message. They look
 * for an issuer first in the chain target, then in the trusted certificates, and CheckOcsp can
 * also download it. OrderChain and SortChainLinks reorder certificate lists by linking each
 * certificate's issuer and subject names through FindNextLink.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties
{
    internal sealed partial class CertificateChainValidator2
    {
        /// <summary>
        /// Returns ErrorCodeZero with messages[0] left as "OK" when every check passes; otherwise
        /// it returns the code of the last failing step. The algorithm check can also return 280
        /// directly. messages and errors are output slots, so each needs at least one element. A
        /// later step can overwrite both the code and the message set by an earlier one.
        /// </summary>
        public static uint VerifyChain (Certificate certificate, ObjectList chain, string trustedCertificates, string acceptedRoots, string trustStore, int options, string serverName, string signatureAlgorithms, string[] errors, string[] messages, int revocationFlags, bool useSystemStore, string validationTime)
        {
            uint result = TlsUtilities.ErrorCodeZero;
            messages[0] = "OK";
            // Bit 1 of options turns off the validity-period check. The other bits are passed
            // unchanged to the validator's U call.
            bool skip = (options & 1) != 0;
            if (!skip) 
            {
                // A non-zero result from U means the certificate fails the validity check at
                // validationTime. Setting result here makes the later ErrorCodeZero test skip the
                // trust and revocation checks.
                int validity = certificate.U(validationTime);
                skip = validity == 0;
                if (!skip) 
                {
                    messages[0] = "A required certificate is not within its validity period.";
                    result = TlsUtilities.ErrorCodeBase;
                }
            }
            string chainPem = "";
            bool excludeLast = false;
            // acceptedRoots is a comma list of identifiers taken apart by Dm. The last chain entry
            // is compared through hL with each identifier. On a match that entry is left out of
            // the PEM chain. An empty chain, or an acceptedRoots value that qR accepts, skips this
            // step.
            skip = chain.Count <= 0 || StringUtil.qR(acceptedRoots);
            if (!skip) 
            {
                string[] rootIds = StringUtil.Dm(acceptedRoots, ",");
                Certificate lastCert = new Certificate(9, (string) chain[chain.Count - 1], "", "*");
                int rootIndex;
                for (rootIndex = 0; rootIndex < rootIds.Length; rootIndex++) 
                {
                    skip = !lastCert.hL().Equals(rootIds[rootIndex]);
                    if (!skip) 
                    {
                        excludeLast = true;
                        break;
                    }
                }
            }
            int chainIndex;
            // Joins the chain entries with CRLF into one PEM text, stopping before the last entry
            // when it matched an accepted root. Example: three entries with a matching last one
            // give entry0 + "\r\n" + entry1.
            for (chainIndex = 0; chainIndex < chain.Count; chainIndex++) 
            {
                skip = chainIndex != chain.Count - 1 || !excludeLast;
                if (!skip) 
                {
                    break;
                }
                skip = chainPem.Length <= 0;
                if (!skip) 
                {
                    chainPem += "\r\n";
                }
                chainPem += (string)chain[chainIndex];
            }
            try 
            {
                // Everything from building the validator to the revocation checks runs inside this
                // try. An unexpected exception therefore ends as result 275 rather than leaving
                // the method.
                CertificateChainValidator validator = new CertificateChainValidator();
                validator.P(useSystemStore);
                Certificate target = certificate;
                // A chain with only one entry, or a PEM text left empty because the only entry was
                // an accepted root, falls back to the certificate itself as the target to
                // validate.
                skip = chain.Count <= 1 || !(chainPem.Length > 0);
                if (!skip) 
                {
                    target = new Certificate(9, chainPem, "", certificate.KR());
                }
                // Trust and revocation checks run only while no earlier step has moved result away
                // from ErrorCodeZero.
                skip = result != TlsUtilities.ErrorCodeZero;
                if (!skip) 
                {
                    // Trusted certificates must be handed to the validator through g before U runs
                    // so it can use them during validation. qR on the string skips this.
                    skip = StringUtil.qR(trustedCertificates);
                    if (!skip) 
                    {
                        string[] trustedPems = CertificateChainValidator2.ExtractCertificates(trustedCertificates);
                        ObjectList trustedList = new ObjectList();
                        int trustedIndex;
                        for (trustedIndex = 0; trustedIndex < trustedPems.Length; trustedIndex++) 
                        {
                            Certificate trustedCert = new Certificate(7, trustedPems[trustedIndex], "", "*");
                            trustedList.Add (trustedCert);
                        }
                        validator.g(trustedList);
                    }
                    // A non-zero answer from U records ErrorCodeAlternate and the untrusted-root
                    // message. Revocation checks still run after it, and a revocation failure can
                    // replace both.
                    skip = validator.U(target, trustStore, options, validationTime) == 0;
                    if (!skip) 
                    {
                        result = TlsUtilities.ErrorCodeAlternate;
                        messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                    }
                    try
                    {
                        // In revocationFlags, bits 4 and 8 turn on OCSP and bits 1 and 2 turn on
                        // CRL, and the higher bit of each pair makes that check required. Example:
                        // 6 runs OCSP as optional (4) and CRL as required (2).
                        skip = (revocationFlags & 4) == 0 && (revocationFlags & 8) == 0;
                        if (!skip) 
                        {
                            bool ocspRequired = (revocationFlags & 8) != 0;
                            CertificateChainValidator2.CheckOcsp(certificate, target, chain, trustedCertificates, ocspRequired, validationTime);
                        }
                        skip = (revocationFlags & 1) == 0 && (revocationFlags & 2) == 0;
                        if (!skip) 
                        {
                            bool crlRequired = (revocationFlags & 2) != 0;
                            // Only the server certificate, at issuer search index 0, gets the
                            // required CRL setting. Each later chain entry is checked with
                            // required false, passing its own chain index as the start of the
                            // issuer search.
                            CertificateChainValidator2.CheckCrl(certificate, 0, target, chain, trustedCertificates, crlRequired, validationTime);
                            int index;
                            for (index = 1; index < chain.Count; index++) 
                            {
                                Certificate chainCert = new Certificate(9, (string)chain[index], "", "*");
                                CertificateChainValidator2.CheckCrl(chainCert, index, target, chain, trustedCertificates, false, validationTime);
                            }
                            // Each trusted certificate is also checked against its own CRL, always
                            // as optional, with its position in the trusted list passed as
                            // issuerIndex.
                            skip = StringUtil.qR(trustedCertificates);
                            if (!skip) 
                            {
                                string[] trustedCrlPems = CertificateChainValidator2.ExtractCertificates(trustedCertificates);
                                for (index = 0; index < trustedCrlPems.Length; index++) 
                                {
                                    Certificate trustedCrlCert = new Certificate(9, trustedCrlPems[index], "", "*");
                                    CertificateChainValidator2.CheckCrl(trustedCrlCert, index, target, chain, trustedCertificates, false, validationTime);
                                }
                            }
                        }
                    } 
                    catch (PgpException revocationError) 
                    {
                        // A PgpException thrown by CheckOcsp or CheckCrl supplies the final code
                        // and message through w and N. It replaces an ErrorCodeAlternate set just
                        // before.
                        result = (uint)revocationError.w();
                        messages[0] = revocationError.N();
                    }
                }
            } 
            catch (Exception error) 
            {
                // Only errors[0] is written here, so messages[0] keeps whatever an earlier step
                // put there. For example, it stays "OK" if nothing had failed before the
                // exception.
                errors[0] = "Error verifying certificate chain: " + PgpException.c(error);
                result = 275u;
            }
            // The name check is only reached when every earlier step succeeded, so it never hides
            // an earlier failure code.
            skip = !(result == TlsUtilities.ErrorCodeZero);
            if (!skip) 
            {
                // An empty serverName, as judged by qR, skips the check. Otherwise a match on
                // either the KR value or the Kb value is enough, and the check fails only when
                // both miss.
                skip = StringUtil.qR(serverName) || TlsUtilities.CommonNameMatches(certificate.KR(), serverName) || TlsUtilities.SubjectAltNameMatches(certificate.Kb(), serverName);
                if (!skip) 
                {
                    result = 275u;
                    messages[0] = "Server name does not match server certificate";
                }
            }
            // Unlike the server name check, this runs whatever result holds, and a failure returns
            // 280 at once. It needs a non-empty allowed list, a certificate, and a non-null hT
            // value.
            skip = StringUtil.qR(signatureAlgorithms) || certificate == null || certificate.hT() == null;
            if (!skip) 
            {
                // The trimmed algorithm text is tested with DP against each known label in turn.
                // The first label that matches picks the hash and key names passed to
                // MatchesAlgorithms, so the order of tests decides which pair is used.
                string algorithm = certificate.hT().Trim();
                bool supported = true;
                skip = !StringUtil.DP(algorithm, "sha1RSA");
                if (!skip) 
                {
                    supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha1", "rsa");
                } 
                else 
                {
                    skip = !StringUtil.DP(algorithm, "DATA_STRUCTURE");
                    if (!skip) 
                    {
                        supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha1", "dsa");
                    } 
                    else 
                    {
                        skip = !StringUtil.DP(algorithm, "dsa-with-sha256");
                        if (!skip) 
                        {
                            supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha256", "dsa");
                        } 
                        else 
                        {
                            skip = !StringUtil.DP(algorithm, "RSA_MD5");
                            if (!skip) 
                            {
                                supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "md5", "rsa");
                            } 
                            else 
                            {
                                skip = !StringUtil.DP(algorithm, "RSA_MD5RSA");
                                if (!skip) 
                                {
                                    supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "md5", "rsa");
                                } 
                                else 
                                {
                                    skip = !StringUtil.DP(algorithm, "RSA_SHA1RSA");
                                    if (!skip) 
                                    {
                                        supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha1", "rsa");
                                    } 
                                    else 
                                    {
                                        skip = !StringUtil.DP(algorithm, "RSA_SHA256RSA");
                                        if (!skip) 
                                        {
                                            supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha256", "rsa");
                                        } 
                                        else 
                                        {
                                            skip = !StringUtil.DP(algorithm, "RSA_SHA384RSA");
                                            if (!skip) 
                                            {
                                                supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha384", "rsa");
                                            } 
                                            else 
                                            {
                                                skip = !StringUtil.DP(algorithm, "RSA_SHA512RSA");
                                                if (!skip) 
                                                {
                                                    supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha512", "rsa");
                                                } 
                                                else 
                                                {
                                                    skip = !StringUtil.DP(algorithm, "RSA_SHA224RSA");
                                                    if (!skip) 
                                                    {
                                                        supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha224", "rsa");
                                                    } 
                                                    else 
                                                    {
                                                        skip = !StringUtil.DP(algorithm, "ECDSA_SHA1");
                                                        if (!skip) 
                                                        {
                                                            supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha1", "ecdsa");
                                                        } 
                                                        else 
                                                        {
                                                            skip = !StringUtil.DP(algorithm, "ECDSA_SHA224");
                                                            if (!skip) 
                                                            {
                                                                supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha224", "ecdsa");
                                                            } 
                                                            else 
                                                            {
                                                                skip = !StringUtil.DP(algorithm, "ECDSA_SHA256");
                                                                if (!skip) 
                                                                {
                                                                    supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha256", "ecdsa");
                                                                } 
                                                                else 
                                                                {
                                                                    skip = !StringUtil.DP(algorithm, "ECDSA_SHA384");
                                                                    if (!skip) 
                                                                    {
                                                                        supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha384", "ecdsa");
                                                                    } 
                                                                    else 
                                                                    {
                                                                        skip = !StringUtil.DP(algorithm, "ECDSA_SHA512");
                                                                        if (!skip) 
                                                                        {
                                                                            supported = CertificateChainValidator2.MatchesAlgorithms(signatureAlgorithms, "sha512", "ecdsa");
                                                                        } 
                                                                        else 
                                                                        {
                                                                            // An algorithm text that matches none of the labels
                                                                            // fails outright, even if signatureAlgorithms would
                                                                            // accept every pair.
                                                                            messages[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
                                                                            return 280u;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // supported stays true only when the matched label's hash and key pass
                // MatchesAlgorithms. The failure message lists the full allowed list unchanged.
                skip = supported;
                if (!skip) 
                {
                    messages[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + signatureAlgorithms;
                    return 280u;
                }
            }
            // Reached when the algorithm was accepted, or when the algorithm check was skipped.
            // The code then reflects the earlier steps.
            return result;
        }

        /// <summary>
        /// Checks one certificate against the CRLs named in its KU list. It returns false when the
        /// check could not be done and was optional, and true otherwise. Every failure that counts,
        /// including a revocation, is thrown as PgpException 280. issuerIndex sets where the search
        /// for the CRL issuer starts within the target's v list.
        /// </summary>
        public static bool CheckCrl (Certificate certificate, int issuerIndex, Certificate target, ObjectList chain, string trustedCertificates, bool required, string validationTime)
        {
            ObjectList distributionPoints = certificate.KU();
            // A certificate whose KU list is empty cannot be checked: required makes that an
            // error, otherwise the caller gets false.
            bool skip = distributionPoints.Count != 0;
            if (!skip) 
            {
                skip = !required;
                if (!skip) 
                {
                    throw new PgpException(280, "CRL check failed: CRL is not supported by the certificate.");
                }
                return false;
            }
            int pointIndex;
            for (pointIndex = 0; pointIndex < distributionPoints.Count; pointIndex++) 
            {
                string url = ((string)distributionPoints[pointIndex]).Trim();
                skip = !(url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal));
                if (!skip) 
                {
                    CrlInfo crl = new CrlInfo();
                    byte[] crlData = CertificateChainValidator2.DownloadBytes(url, null, null);
                    // A null or empty download ends the whole method, in the same way as a
                    // certificate without CRL entries. Later distribution points are not tried.
                    skip = crlData != null && crlData.Length != 0;
                    if (!skip) 
                    {
                        skip = !required;
                        if (!skip) 
                        {
                            throw new PgpException(280, "Failed to get a valid response from the CRL server: " + url);
                        }
                        return false;
                    }
                    // c loads the downloaded bytes into crl. Its r value is then compared with
                    // candidate issuer names, and its B and O lists are read in step by index.
                    crl.c(crlData);
                    Certificate issuer = null;
                    // The chain search needs more than one chain entry. It compares crl.r with the
                    // Oj form of each candidate's KR value, starting at issuerIndex. A match is
                    // rebuilt as a new Certificate from the candidate's Ke value.
                    skip = chain.Count <= 1;
                    if (!skip) 
                    {
                        Certificate[] chainCerts = target.v();
                        int candidateIndex;
                        for (candidateIndex = issuerIndex; candidateIndex < chainCerts.Length; candidateIndex++) 
                        {
                            Certificate candidate = chainCerts[candidateIndex];
                            string candidateSubject = CertificateChainValidator2.Oj(candidate.KR());
                            skip = !crl.r.Equals(candidateSubject);
                            if (!skip) 
                            {
                                issuer = new Certificate(7, candidate.Ke(), "", "*");
                                break;
                            }
                        }
                    }
                    // Trusted certificates are searched only when the chain did not give an
                    // issuer.
                    skip = issuer != null || StringUtil.qR(trustedCertificates);
                    int index;
                    if (!skip) 
                    {
                        string[] trustedPems = CertificateChainValidator2.ExtractCertificates(trustedCertificates);
                        for (index = 0; index < trustedPems.Length; index++) 
                        {
                            Certificate trustedCert = new Certificate(7, trustedPems[index], "", "*");
                            string trustedSubject = CertificateChainValidator2.Oj(trustedCert.KR());
                            skip = !crl.r.Equals(trustedSubject);
                            if (!skip) 
                            {
                                issuer = trustedCert;
                                break;
                            }
                        }
                    }
                    // Without an issuer, a required check fails here, while an optional one goes
                    // on to the serial lookup without verifying the CRL signature.
                    skip = issuer != null || !required;
                    if (!skip) 
                    {
                        throw new PgpException(280, "CRL check failed: the issuer of the CRL could not be found.");
                    }
                    // With an issuer found, E must accept the CRL's gnt, gns and a values against
                    // that issuer, or the check fails as a signature mismatch.
                    skip = issuer == null || CertificateChainValidator2.E(crl.gnt, crl.gns, crl.a, issuer);
                    if (!skip) 
                    {
                        throw new PgpException(280, "Server CRL cert signature mismatched.");
                    }
                    skip = crl.B.Count == 0;
                    if (!skip) 
                    {
                        // The certificate's hK value is converted by nw into bytes and compared
                        // with each entry of crl.B in turn.
                        byte[] serial = StringUtil.nw(certificate.hK());
                        for (index = 0; index < crl.B.Count; index++) 
                        {
                            skip = !CertificateChainValidator2.BytesEqual((byte[])crl.B[index], serial);
                            if (!skip) 
                            {
                                // With no validationTime every listed serial is a revocation. With
                                // one, only a revocation date at or before that time counts.
                                skip = StringUtil.qR(validationTime);
                                if (!skip) 
                                {
                                    System.DateTime checkTime = DateFormatter.F(validationTime);
                                    System.DateTime revokedTime = DateFormatter.b((string) crl.O[index], new string[] {"yyyyMMddHHmmss"}, true);
                                    // Example: a listed date later than validationTime means the
                                    // certificate was still valid then, so the method returns true
                                    // at once without checking further entries or points.
                                    skip = revokedTime.CompareTo(checkTime) <= 0;
                                    if (!skip) 
                                    {
                                        return true;
                                    }
                                }
                                // Reached either when no validationTime was given or when the
                                // revocation date is not after it. An equal time counts as
                                // revoked.
                                throw new PgpException(280, "The certificate was revoked. The revocation date is: " + crl.O[index]);
                            }
                        }
                    }
                }
            }
            // True means every fetched CRL was processed without finding a revocation that counts.
            return true;
        }
        /// <summary>
        /// Decides whether an allowed list such as "sha256-rsa,sha1-ecdsa" permits the given hash
        /// and key names. The hash and key flags are kept separately across entries, so one entry
        /// can supply the hash and another the key. Example: "sha1-dsa,sha256-rsa" with sha1 and
        /// rsa gives true.
        /// </summary>
        private static bool MatchesAlgorithms (string allowed, string hashName, string keyName) 
        {
            string[] entries = StringUtil.P(allowed, ",", true, true);
            bool hashMatched = false;
            bool keyMatched = false;
            int entryIndex;
            for (entryIndex = 0; entryIndex < entries.Length; entryIndex++) 
            {
                // Only entries that P splits on '-' into exactly two parts count. An entry such as
                // "rsa" is ignored.
                string[] parts = StringUtil.P(entries[entryIndex], "-", true, true);
                bool skip = parts.Length != 2;
                if (!skip) 
                {
                    // Both parts are trimmed and lowercased with the invariant culture, so
                    // "SHA256-RSA" matches. hashName and keyName are compared as given, so callers
                    // pass lowercase.
                    string hashPart = parts[0].Trim().ToLower(CultureInfo.InvariantCulture);
                    string keyPart = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
                    // Once a hash has matched, later entries are not tested for it again.
                    skip = hashMatched;
                    if (!skip) 
                    {
                        // A named hash counts only when the entry names one of the listed hashes
                        // and it equals hashName. Any other name, such as "sha3", matches nothing.
                        skip = !hashPart.Equals("none") || !hashPart.Equals(hashName);
                        if (!skip) 
                        {
                            hashMatched = true;
                        } 
                        else 
                        {
                            skip = !hashPart.Equals("md5") || !hashPart.Equals(hashName);
                            if (!skip) 
                            {
                                hashMatched = true;
                            } 
                            else 
                            {
                                skip = !hashPart.Equals("sha1") || !hashPart.Equals(hashName);
                                if (!skip) 
                                {
                                    hashMatched = true;
                                } 
                                else 
                                {
                                    skip = !hashPart.Equals("sha224") || !hashPart.Equals(hashName);
                                    if (!skip) 
                                    {
                                        hashMatched = true;
                                    } 
                                    else 
                                    {
                                        skip = !hashPart.Equals("sha256") || !hashPart.Equals(hashName);
                                        if (!skip) 
                                        {
                                            hashMatched = true;
                                        } 
                                        else 
                                        {
                                            skip = !hashPart.Equals("sha384") || !hashPart.Equals(hashName);
                                            if (!skip) 
                                            {
                                                hashMatched = true;
                                            } 
                                            else 
                                            {
                                                skip = !hashPart.Equals("sha512") || !hashPart.Equals(hashName);
                                                if (!skip) 
                                                {
                                                    hashMatched = true;
                                                } 
                                                else 
                                                {
                                                    // "all" in the hash position accepts any hashName.
                                                    skip = !hashPart.Equals("all");
                                                    if (!skip) 
                                                    {
                                                        hashMatched = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Key matching follows the same rules, with "all" accepting any keyName.
                    skip = keyMatched;
                    if (!skip) 
                    {
                        skip = !keyPart.Equals("anonymous") || !keyPart.Equals(keyName);
                        if (!skip) 
                        {
                            keyMatched = true;
                        } 
                        else 
                        {
                            skip = !keyPart.Equals("rsa") || !keyPart.Equals(keyName);
                            if (!skip) 
                            {
                                keyMatched = true;
                            } 
                            else 
                            {
                                skip = !keyPart.Equals("dsa") || !keyPart.Equals(keyName);
                                if (!skip) 
                                {
                                    keyMatched = true;
                                } 
                                else 
                                {
                                    skip = !keyPart.Equals("ecdsa") || !keyPart.Equals(keyName);
                                    if (!skip) 
                                    {
                                        keyMatched = true;
                                    } 
                                    else 
                                    {
                                        skip = !keyPart.Equals("all");
                                        if (!skip) 
                                        {
                                            keyMatched = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The loop stops at the first entry after which both flags are set, and
                    // otherwise moves on.
                    skip = hashMatched && keyMatched;
                    if (!skip) 
                    {
                        continue;
                    }
                    break;
                }
            }
            // An empty list, or one with no two-part entries, gives false.
            bool matched = hashMatched && keyMatched;
            return matched;
        }
        /// <summary>
        /// Checks one certificate by OCSP. Its OCSP responder and issuer URLs come from the Kp
        /// list, the issuer is found in the chain, the trusted certificates or by download, and the
        /// responder is asked about the certificate. It returns false when the check could not be
        /// done and was optional. Revocations and other failures that count are thrown as
        /// PgpException 280.
        /// </summary>
        public static bool CheckOcsp (Certificate certificate, Certificate target, ObjectList chain, string trustedCertificates, bool required, string validationTime) {
            ObjectList accessEntries = certificate.Kp();
            bool skip = accessEntries.Count != 0;
            if (!skip) 
            {
                skip = !required;
                if (!skip) 
                {
                    throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                }
                return false;
            }
            string ocspUrl = "";
            string issuerUrl = "";
            int index;
            for (index = 0; index < accessEntries.Count; index += 2) 
            {
                string method = (string)accessEntries[index];
                AuthorityInfoAccess access = (AuthorityInfoAccess)accessEntries[index + 1];
                skip = !method.Equals("1.3.6.1.5.5.7.48.1") || !access.B.StartsWith("http://", StringComparison.Ordinal) && !access.B.StartsWith("https://", StringComparison.Ordinal);
                if (!skip) 
                {
                    ocspUrl = access.B;
                } 
                else 
                {
                    skip = !method.Equals("1.3.6.1.5.5.7.48.2") || !access.B.StartsWith("http://", StringComparison.Ordinal) && !access.B.StartsWith("https://", StringComparison.Ordinal);
                    if (!skip) 
                    {
                        issuerUrl = access.B;
                    }
                }
                // Scanning stops once both URLs are known. Until then a later matching pair
                // replaces an earlier one.
                skip = ocspUrl.Length > 0 && issuerUrl.Length > 0;
                if (!skip) 
                {
                    continue;
                }
                break;
            }
            // Access entries without a usable responder URL are treated like having none.
            skip = ocspUrl.Length != 0;
            if (!skip) 
            {
                skip = !required;
                if (!skip) 
                {
                    throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                }
                return false;
            }
            // The wanted issuer name is the Oj form of the certificate's KS value. Candidates are
            // matched on the Oj form of their KR value.
            string issuerName = CertificateChainValidator2.Oj(certificate.KS());
            Certificate issuer = null;
            // The chain target is searched from its first entry, unlike CheckCrl, and only when
            // the chain has more than one entry.
            skip = chain.Count <= 1;
            if (!skip) 
            {
                Certificate[] chainCerts = target.v();
                int chainIndex;
                for (chainIndex = 0; chainIndex < chainCerts.Length; chainIndex++) 
                {
                    Certificate candidate = chainCerts[chainIndex];
                    string candidateSubject = CertificateChainValidator2.Oj(candidate.KR());
                    skip = !issuerName.Equals(candidateSubject);
                    if (!skip) 
                    {
                        issuer = candidate;
                        break;
                    }
                }
            }
            skip = issuer != null || StringUtil.qR(trustedCertificates);
            if (!skip) 
            {
                string[] trustedPems = CertificateChainValidator2.ExtractCertificates(trustedCertificates);
                for (index = 0; index < trustedPems.Length; index++) 
                {
                    Certificate trustedCert = new Certificate(7, trustedPems[index], "", "*");
                    string trustedSubject = CertificateChainValidator2.Oj(trustedCert.KR());
                    skip = !issuerName.Equals(trustedSubject);
                    if (!skip) 
                    {
                        issuer = trustedCert;
                        break;
                    }
                }
            }
            // Downloading the issuer is the last resort, used only when neither search found it
            // and an issuer URL exists.
            skip = issuer != null || !(issuerUrl.Length > 0);
            if (!skip) 
            {
                byte[] issuerData = CertificateChainValidator2.DownloadBytes(issuerUrl, null, null);
                skip = issuerData != null && issuerData.Length != 0;
                if (!skip) 
                {
                    skip = !required;
                    if (!skip) 
                    {
                        throw new PgpException(280, "Failed to get the Issuer from the url: " + issuerUrl);
                    }
                    return false;
                }
                issuer = new Certificate(7, issuerData, "", "*");
            }
            // A missing issuer at this point always throws, even when the check is optional.
            skip = issuer != null;
            if (!skip) 
            {
                throw new PgpException(280, "Failed to find the Issuer of the certificate: " + certificate.KR());
            }
            // The request is built from the issuer's and the certificate's KT values. It is also
            // used to read the response, so the same object has to receive the reply through s.
            OcspRequest request = new OcspRequest();
            request.i(issuer.KT());
            request.H(certificate.KT());
            byte[] requestData = request.a();
            // The headers list holds a name followed by its value. The request bytes are sent as
            // the body to the responder URL.
            ObjectList headers = new ObjectList();
            headers.Add ("Content-Type");
            headers.Add ("application/ocsp-request");
            byte[] responseData = CertificateChainValidator2.DownloadBytes(ocspUrl, headers, requestData);
            // An empty or missing reply fails a required check and otherwise returns false.
            skip = responseData != null && responseData.Length != 0;
            if (!skip) 
            {
                skip = !required;
                if (!skip) 
                {
                    throw new PgpException(280, "Failed to get a valid response from the OCSP server: " + ocspUrl);
                }
                return false;
            }
            request.s(responseData);
            ObjectList responses = request.P();
            // Exactly one response is accepted, and any other count is reported as a mismatch.
            skip = responses.Count == 1;
            if (!skip) 
            {
                throw new PgpException(280, "OCSP response doesn't match request");
            }
            OcspResponse response = (OcspResponse)responses[0];
            // A K value of 0 returns true at once. A value of 1 goes through the same time test as
            // a CRL revocation, and a value of 2 throws "Unknown certificate".
            skip = response.K == 0;
            if (!skip) 
            {
                skip = response.K != 1;
                if (!skip) 
                {
                    skip = StringUtil.qR(validationTime);
                    if (!skip) 
                    {
                        // As in CheckCrl, a revocation date after validationTime returns true,
                        // while an equal or earlier date, or no validationTime, throws with the
                        // date and the Q reason.
                        System.DateTime checkTime = DateFormatter.F(validationTime);
                        System.DateTime revokedTime = DateFormatter.b(response.G, new string[] {"yyyyMMddHHmmss"}, true);
                        skip = revokedTime.CompareTo(checkTime) <= 0;
                        if (!skip) 
                        {
                            return true;
                        }
                    }
                    throw new PgpException(280, "The certificate was revoked. The revocation date is: " + response.G + ". Reason: " + response.Q);
                }
                skip = response.K != 2;
                if (!skip) 
                {
                    throw new PgpException(280, "Unknown certificate");
                }
            }
            // Also reached for K values other than 0, 1 and 2, which are not treated as failures.
            return true;
        }
        /// <summary>
        /// Reorders CertificateEntry items by their certificates. It copies each entry and its
        /// Certificate, sorts the certificates with SortChainLinks, then passes each original entry
        /// and its certificate's new position to R. It relies on IndexOf finding each certificate
        /// in the sorted list.
        /// </summary>
        public static void OrderChain (ObjectList entries) 
        {
            ObjectList originals = new ObjectList();
            ObjectList certificates = new ObjectList();
            int index;
            for (index = 0; index < entries.Count; index++) 
            {
                certificates.Add (((CertificateEntry)entries[index]).Certificate);
                originals.Add(entries[index]);
            }
            CertificateChainValidator2.SortChainLinks(certificates);
            for (index = 0; index < entries.Count; index++) 
            {
                int position = certificates.IndexOf(((CertificateEntry)originals[index]).Certificate);
                entries.R (originals[index], position);
            }
        }

        /// <summary>
        /// Reorders links in place into a chain by issuer and subject names, starting from the
        /// first element as the seed. Lists with zero or one element are left as they are. Elements
        /// that link to nothing are kept and appended after the chain in their remaining order.
        /// </summary>
        public static void SortChainLinks (ObjectList links) 
        {
            bool skip = links.Count <= 1;
            if (!skip) 
            {
                ObjectList ordered = new ObjectList();
                // The seed is taken out of links first so that FindNextLink can never return it to
                // itself.
                CertNode current = (CertNode) links[0];
                links.RemoveAt (0);
                ordered.Add (current);
                while (true) 
                {
                    // This first walk repeatedly asks for a candidate issued by the current node
                    // and passes it to ordered.hp with position 0. It stops when no candidate
                    // links.
                    CertNode previous = CertificateChainValidator2.FindNextLink(current, links, true);
                    skip = previous == null;
                    if (!skip) 
                    {
                        current = previous;
                        ordered.hp (current, 0);
                        links.Remove (previous);
                    } 
                    else 
                    {
                        break;
                    }
                }
                // The second walk starts from ordered's last element and repeatedly appends the
                // candidate that issued the current node.
                current = (CertNode) ordered[ordered.Count - 1];
                while (true) 
                {
                    CertNode next = CertificateChainValidator2.FindNextLink(current, links, false);
                    skip = next == null;
                    if (!skip) 
                    {
                        current = next;
                        ordered.Add (current);
                        links.Remove (next);
                    } 
                    else 
                    {
                        break;
                    }
                }
                int index;
                for (index = 0; index < links.Count; index++) 
                {
                    ordered.Add(links[index]);
                }
                // links is emptied and refilled rather than replaced, so callers holding the same
                // list object see the new order.
                links.Clear();
                for (index = 0; index < ordered.Count; index++) 
                {
                    links.Add (ordered[index]);
                }
            }
        }

        /// <summary>
        /// Returns the first candidate linked to node by name and removes it from candidates, or
        /// null when none links. Names are compared as built by FormatDistinguishedName from the
        /// h.F.f.M and h.F.m.M values, with exact string equality.
        /// </summary>
        private static CertNode FindNextLink (CertNode node, ObjectList candidates, bool findIssued) 
        {
            string issuerName = CertificateChainValidator2.FormatDistinguishedName(node.h.F.f.M);
            string subjectName = CertificateChainValidator2.FormatDistinguishedName(node.h.F.m.M);
            // With findIssued true, a candidate links when its f-side name equals node's m-side
            // name. With false, a candidate links when its m-side name equals node's f-side name.
            bool skip = !findIssued;
            if (!skip) 
            {
                int index;
                for (index = 0; index < candidates.Count; index++) 
                {
                    CertNode candidate = (CertNode) candidates[index];
                    string candidateIssuer = CertificateChainValidator2.FormatDistinguishedName(candidate.h.F.f.M);
                    skip = !subjectName.Equals(candidateIssuer);
                    if (!skip) 
                    {
                        // The match is removed here before it is returned, so each candidate can
                        // be used only once.
                        candidates.RemoveAt (index);
                        return candidate;
                    }
                }
            } 
            else 
            {
                int index;
                for (index = 0; index < candidates.Count; index++) 
                {
                    CertNode candidate = (CertNode) candidates[index];
                    string candidateSubject = CertificateChainValidator2.FormatDistinguishedName(candidate.h.F.m.M);
                    skip = !issuerName.Equals(candidateSubject);
                    if (!skip) 
                    {
                        candidates.RemoveAt(index);
                        return candidate;
                    }
                }
            }
            return null;
        }
    }
}
