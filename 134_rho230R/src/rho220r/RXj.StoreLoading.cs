/*
 * Loads keys and certificates into a store from a byte blob, or from a file when the blob is short
 * enough to be a path the Ruv check accepts. Formats are tried in a fixed order: PEM blocks first;
 * then, if the RiE.Q check passes, ASN.1 containers (after the text is run through Ruc.G when it
 * looks like base64); then XML, PuTTY key text, JWK and the SSH public key forms. Most successful
 * parses wrap the parsed object in a new RXR entry, set its G bytes and add it with store.Q. An
 * optional one-element int array reports a format code that kN turns into a name. Helpers check
 * PPK field sets, test text for base64 shape, split concatenated certificate PEM text and fetch
 * bytes over HTTP.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;

namespace rho220r
{
    internal sealed partial class RXj
    {
        /// <summary>
        /// Reads PuTTY key text into name/value pairs in fields and the joined base64 lines into
        /// blocks under "Public" and "Private", then returns whether the pairs form a valid version
        /// 1, 2 or 3 header. Both tables are filled even when the result is false.
        /// </summary>
        public static bool G(string text, Hashtable fields, Hashtable blocks) {
            // PuTTY is a free implementation of SSH, Secure Shell, originally done for Windows.
            // That is what the ppk format is, a PuTTY Private Key, using SSH2 private key format.
            int pos = 0;
            int length = text.Length;
            // A one-element array, so that H can hand back the line it read while its return value
            // gives the new position in text.
            string[] line = { "" };
            while (pos < length) {
                pos = H(text, pos, line);
                line[0] = line[0].Trim();
                // Only lines with a colon become fields; blank lines and anything else without a
                // colon are passed over.
                if (line[0].Contains(":")) {
                    // The split is at the first colon, so "Comment: a:b" yields the name "Comment"
                    // and the value "a:b".
                    int colon = line[0].IndexOf(":", System.StringComparison.Ordinal);
                    string name = line[0].Substring(0, colon).Trim();
                    string value = line[0].Substring(colon + 1).Trim();
                    Ruh.k(fields, name, value);
                    // The value is the count of lines that follow, which are read and trimmed here
                    // rather than by the outer loop. For example, "Public-Lines: 2" followed by
                    // "AAAA" and "BBBB" stores "AAAABBBB" under "Public". int.Parse throws on a
                    // non-numeric count.
                    if (name.Equals("Public-Lines")) {
                        int lineCount = int.Parse(value);
                        string joined = "";
                        int k = 0;
                        while (k < lineCount) {
                            pos = H(text, pos, line);
                            line[0] = line[0].Trim();
                            joined += line[0];
                            k++;
                        }
                        Ruh.k(blocks, "Public", joined);
                    }

                    // Same consumption as the Public-Lines block; the trimmed lines are joined
                    // with no separator and stored under "Private".
                    if (name.Equals("Private-Lines")) {
                        int lineCount = int.Parse(value);
                        string joined = "";
                        int k = 0;
                        while (k < lineCount) {
                            pos = H(text, pos, line);
                            line[0] = line[0].Trim();
                            joined += line[0];
                            k++;
                        }
                        Ruh.k(blocks, "Private", joined);
                    }
                }
            }

            // Version 3 is checked first, so a text carrying several version headers is judged by
            // the version 3 rules.
            if (fields.ContainsKey("PuTTY-User-Key-File-3")) {
                string keyType;
                string encryption;
                bool valid;
                // All three version branches require these five fields; any one missing makes the
                // file invalid before the key type is looked at.
                if (!fields.ContainsKey("Encryption") || !fields.ContainsKey("Comment") || !fields.ContainsKey("Public-Lines") || !fields.ContainsKey("Private-Lines") || !fields.ContainsKey("Private-MAC")) {
                    valid = false;
                } else {
                    keyType = (string) Ruh.a(fields, "PuTTY-User-Key-File-3");
                    // The header's value is the key algorithm and must match one of these eight
                    // names exactly; the comparison is case-sensitive.
                    if (!keyType.Equals("ssh-rsa") && !keyType.Equals("ssh-dsa") && !keyType.Equals("ssh-dss") && !keyType.Equals("ssh-ed25519") && !keyType.Equals("ssh-ed448") && !keyType.Equals("ecdsa-sha2-nistp256") && !keyType.Equals("ecdsa-sha2-nistp384") && !keyType.Equals("ecdsa-sha2-nistp521")) {
                        valid = false;
                    } else        // type is valid
                    {
                        encryption = (string) Ruh.a(fields, "Encryption"); // encryption type
                        // In version 3 an encrypted key must also name its key derivation and all
                        // four Argon2 settings; "none" needs nothing more, and any other cipher is
                        // rejected.
                        if (encryption.Equals("aes256-cbc")) {
                            valid = fields.ContainsKey("Key-Derivation") && fields.ContainsKey("Argon2-Memory") && fields.ContainsKey("Argon2-Passes") && fields.ContainsKey("Argon2-Parallelism") && fields.ContainsKey("Argon2-Salt");
                        } else if (encryption.Equals("none")) {
                            valid = true;
                        } else {
                            valid = false;
                        }
                    }
                }

                return valid;
            }
            else if (fields.ContainsKey("PuTTY-User-Key-File-1") || fields.ContainsKey("PuTTY-User-Key-File-2")) {
                string keyType;
                string encryption;
                bool valid;
                if (!fields.ContainsKey("Encryption") || !fields.ContainsKey("Comment") || !fields.ContainsKey("Public-Lines") || !fields.ContainsKey("Private-Lines") || !fields.ContainsKey("Private-MAC")) {
                    valid = false;
                } else {
                    // When both older headers are present, the version 1 value is the one used as
                    // the key type.
                    keyType = fields.ContainsKey("PuTTY-User-Key-File-1") ? (string) Ruh.a(fields, "PuTTY-User-Key-File-1") : (string) Ruh.a(fields, "PuTTY-User-Key-File-2");

                    if (!keyType.Equals("ssh-rsa") && !keyType.Equals("ssh-dsa") && !keyType.Equals("ssh-dss") && !keyType.Equals("ssh-ed25519") && !keyType.Equals("ssh-ed448") && !keyType.Equals("ecdsa-sha2-nistp256") && !keyType.Equals("ecdsa-sha2-nistp384") && !keyType.Equals("ecdsa-sha2-nistp521")) {
                        valid = false;
                    } else        // type is valid
                    {
                        encryption = (string) Ruh.a(fields, "Encryption"); // encryption type
                        valid = encryption.Equals("aes256-cbc") || encryption.Equals("none");
                    }
                }

                return valid;
            }
            else {
                // Text with no recognised version header is never valid.
                return false;
            }
        }

        /// <summary>
        /// Loads with no log and no output flags; the recursive PEM-to-PFX step in U uses this
        /// overload.
        /// </summary>
        public static void m(RXs store, byte[] data, string password) {
            U(store, data, password, (Rtz) null, (bool[]) null, (int[]) null);
        }

        /// <summary>
        /// Fills store from data. loadedFromFile[0] reports whether the bytes were read from a
        /// path, and storeType[0] receives a kN format code; both arrays are optional and only
        /// index 0 is written.
        /// </summary>
        public static void U(RXs store, byte[] data, string password, Rtz log, bool[] loadedFromFile, int[] storeType) {
            // try to parse the certificate store data
            store.yc();
            // Selects between the two codes of each format pair. For example, PEM is 7 for blob
            // input and 6 for file input, and kN maps both to "PEM".
            bool fromBlob = true;
            // Reset first so a caller never sees stale values when no format matches.
            if (loadedFromFile != null) {
                loadedFromFile[0] = false;
            }
            if (storeType != null) {
                storeType[0] = 0;
            }
            // Only inputs under 1024 bytes are read as a path. When the Ruv check on that path
            // succeeds, the bytes are replaced by kk's result, and the later format codes use the
            // file variant.
            if (data.Length < 1024) {
                string path = Ruc.PB(data);
                if (new Ruv(path).U()) {
                    if (log != null) {
                        log.t("Input data is in file format.\r\n");
                    }
                    data = kk(path);
                    if (loadedFromFile != null) {
                        loadedFromFile[0] = true;
                    }
                    fromBlob = false;
                }
            }

            // The text form is used by the PEM, XML, PPK, JWK and OpenSSH attempts, and data by
            // the ASN.1 and headerless SSH attempts.
            string text = Ruc.Pn(data);
            RiN xmlCertificates = new RiN();
            RiN xmlKeys = new RiN();
            RiN tags = new RiN();
            RiN headers = new RiN();
            RiN bodies = new RiN();
            // f fills the three lists in parallel, one tag, header table and body per PEM block at
            // the same index. When it succeeds, only this branch runs and the method returns after
            // the loop.
            if (f(text, tags, headers, bodies)) {
                if (log != null) {
                    log.t("Parsed PEM input data successfully.\r\n");
                }
                // These remember the most recent certificate and private key, so that a single
                // pair can be combined into a PFX after the loop.
                RXo lastCertificate = null;
                RXN lastPrivateKey = null;
                for (int i = 0; i < tags.G(); i++) {
                    // A fresh key object is made for every block, even for tags that never use it.
                    RXN key = new RXN();
                    string tag = (string) tags.t(i);
                    Hashtable headerFields = (Hashtable) headers.t(i);
                    byte[] body = (byte[]) bodies.t(i);
                    if (log != null) {
                        log.t("current tag: " + tag + "\r\n");
                    }

                    // A PKCS7 block keeps the whole input as its G bytes, not just the block body.
                    if (tag.Equals("PKCS7")) {
                        RXQ pkcs7 = new RXQ();
                        pkcs7.O(body);
                        if (storeType != null) {
                            // storeType is overwritten by each block, so after several blocks it
                            // holds the code set by the last handled tag.
                            storeType[0] = fromBlob ? 12 : 11;
                        }

                        RXR entry = new RXR();
                        entry.f = pkcs7;
                        entry.G = data;
                        store.Q(entry);
                    }
                    else if (tag.Equals("CERTIFICATE")) {
                        RXo certificate = new RXo(body);
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR certEntry = new RXR();
                        certEntry.D = certificate;
                        // The DER body is stored again under the CERTIFICATE label as the entry's
                        // bytes.
                        certEntry.G = Ruc.k(body, "CERTIFICATE");
                        store.Q(certEntry);
                        lastCertificate = certificate;
                    }
                    else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
                        // The password is passed here because the SSH2 encrypted form needs it to
                        // decrypt the body.
                        v(key, body, password);
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR entry = new RXR();
                        entry.i = key;
                        // Key entries store the output of km passed through Ruc.Pf, the same
                        // pattern used by every key branch below.
                        entry.G = Ruc.Pf(km(key));
                        store.Q(entry);
                    }
                    else if (tag.Equals("SSH2 PUBLIC KEY")) {
                        aQ(key, body);
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR entry = new RXR();
                        entry.i = key;
                        entry.G = Ruc.Pf(km(key));
                        store.Q(entry);
                    }
                    else if (tag.Equals("OPENSSH PRIVATE KEY")) {
                        Q(key, body, password);
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR entry = new RXR();
                        entry.i = key;
                        entry.G = Ruc.Pf(km(key));
                        store.Q(entry);
                    }
                    else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
                        p(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR entry = new RXR();
                        entry.i = key;
                        entry.G = Ruc.Pf(km(key));
                        store.Q(entry);
                        lastPrivateKey = key;
                    }
                    else if (tag.Equals("PUBLIC KEY")) {
                        // The body is turned back into labelled text with Ruc.k and Ruc.Pn before
                        // aC parses it, so aC always sees the PEM text form.
                        aC(key, Ruc.Pn(Ruc.k(body, "PUBLIC KEY")));
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 7 : 6;
                        }

                        RXR entry = new RXR();
                        entry.i = key;
                        entry.G = Ruc.Pf(km(key));
                        store.Q(entry);
                    }
                    else {
                        // Legacy PEM keys describe their cipher in a DEK-Info header. Both values
                        // stay null when it is absent, and they are passed to a that way.
                        string cipherName = null;
                        byte[] iv = null;
                        if (headerFields != null && Ruh.a(headerFields, "DEK-Info") != null) {
                            // The header must hold at least two comma-separated parts: the first
                            // is the cipher name, and the second goes through Ruc.PR and Ruc.c
                            // with 8 to form the IV.
                            string[] dekParts = Ruc.G((string) Ruh.a(headerFields, "DEK-Info"), ",", true);
                            cipherName = dekParts[0];
                            iv = Ruc.c(8, Ruc.PR(dekParts[1]));
                        }

                        // The three traditional private key tags share one flow: run the body
                        // through a with the DEK-Info values, then give it to O with 1 for RSA, 2
                        // for DSA and 3 for EC.
                        if (tag.Equals("RSA PRIVATE KEY")) {
                            body = a(body, password, cipherName, iv, false);
                            O(key, 1, body);
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                            lastPrivateKey = key;
                        }
                        else if (tag.Equals("DSA PRIVATE KEY")) {
                            body = a(body, password, cipherName, iv, false);
                            O(key, 2, body);
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                            lastPrivateKey = key;
                        }
                        else if (tag.Equals("EC PRIVATE KEY")) {
                            body = a(body, password, cipherName, iv, false);
                            O(key, 3, body);
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                            lastPrivateKey = key;
                        }
                        else if (tag.Equals("RSA PUBLIC KEY")) {
                            aC(key, Ruc.Pn(Ruc.k(body, "RSA PUBLIC KEY")));
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                        }
                        else if (tag.Equals("DSA PUBLIC KEY")) {
                            aC(key, Ruc.Pn(Ruc.k(body, "DSA PUBLIC KEY")));
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                        }
                        else if (tag.Equals("EC PUBLIC KEY")) {
                            aC(key, Ruc.Pn(Ruc.k(body, "EC PUBLIC KEY")));
                            if (storeType != null) {
                                storeType[0] = fromBlob ? 7 : 6;
                            }

                            RXR entry = new RXR();
                            entry.i = key;
                            entry.G = Ruc.Pf(km(key));
                            store.Q(entry);
                        }
                        else if (tag.Equals("SECURITY KEY")) {
                            RXb securityKey = new RXb();
                            // Unlike the other branches, the security key parser receives the
                            // whole input text and the password rather than this block's body.
                            securityKey.n(text, password);
                            if (storeType != null) {
                                // Code 22 is set whether or not the input came from a file, and kN
                                // has no case for it, so kN reports "Unknown".
                                storeType[0] = 22;
                            }

                            RXR entry = new RXR();
                            entry.H = securityKey;
                            entry.G = data;
                            store.Q(entry);
                        }
                        else if (log != null) {
                            log.t("Unknown PEM tag (" + tag + ") was ignored.\r\n");
                        }
                    }
                }

                // This applies only when the input held exactly two blocks, one a certificate and
                // one a private key. They are packed into PFX bytes with c and loaded again
                // through m, which runs the whole detection in U on those bytes.
                if (tags.G() == 2 && lastCertificate != null && lastPrivateKey != null) {
                    byte[] pfxData = c(lastCertificate.t.H, password, lastPrivateKey, (RXX) null);
                    m(store, pfxData, password);
                    if (storeType != null) {
                        // Set after the nested load because m passes no storeType array, so the
                        // reported code is still PEM.
                        storeType[0] = fromBlob ? 7 : 6;
                    }
                }

                return;
            }

            // Text that kY accepts as base64 is replaced by the result of Ruc.G before the ASN.1
            // check; other input keeps its bytes unchanged.
            if (kY(text)) {
                data = Ruc.G(text);
            }

            // The four ASN.1 formats are tried only when RiE.Q accepts the bytes. Otherwise
            // detection goes straight on to the text formats.
            if (RiE.Q(data, true)) {
                try {
                    RXt pfx = new RXt();
                    // The password goes to the PFX parser. If it throws, the attempt is logged
                    // and, unless the special case below applies, the next format is tried.
                    pfx.t(data, password);
                    if (storeType != null) {
                        storeType[0] = fromBlob ? 3 : 2;    // PFX certificate
                    }

                    RXR entry = new RXR();
                    entry.L = pfx;
                    entry.G = data;
                    store.Q(entry);

                    if (log != null) {
                        log.t("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex) {
                    if (log != null) {
                        log.t("Parsing ASN.1 input data as PFX certificate failed: " + RbQ.a(ex) + "\r\n");
                    }

                    // An RbQ error with code 500 stops all further attempts. The format code is
                    // still set to PFX, but no entry is added.
                    if (ex is RbQ && ((RbQ) ex).a() == 500) {
                        if (storeType != null) {
                            storeType[0] = fromBlob ? 3 : 2;
                        } // PFX certificate

                        return;
                    }
                }

                // The raw bytes are tried as a single X.509 certificate; its entry gets the
                // labelled CERTIFICATE form as its G bytes.
                try {
                    RXo certificate = new RXo(data);
                    if (storeType != null) {
                        storeType[0] = fromBlob ? 7 : 6;    // PEM
                    }

                    RXR entry = new RXR();
                    entry.D = certificate;
                    entry.G = Ruc.k(data, "CERTIFICATE");
                    store.Q(entry);
                    if (log != null) {
                        log.t("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex) {
                    if (log != null) {
                        log.t("Parsing ASN.1 input data as X509 certificate failed: " + RbQ.a(ex) + "\r\n");
                    }
                }

                // The raw bytes are tried as a PKCS7 bundle, with the same codes as a PKCS7 PEM
                // block.
                try {
                    RXQ pkcs7 = new RXQ();
                    pkcs7.O(data);
                    if (storeType != null) {
                        storeType[0] = fromBlob ? 12 : 11;    // P7B
                    }

                    RXR entry = new RXR();
                    entry.f = pkcs7;
                    entry.G = data;
                    store.Q(entry);
                    if (log != null) {
                        log.t("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex) {
                    if (log != null) {
                        log.t("Parsing ASN.1 input data as P7B certificate failed: " + RbQ.a(ex) + "\r\n");
                    }
                }

                // BCFKS is the last ASN.1 attempt and needs the password. If it also fails,
                // control falls through to the text formats.
                try {
                    RXD bcfks = new RXD();
                    bcfks.w(data, password);
                    if (storeType != null) {
                        storeType[0] = fromBlob ? 21 : 20;    // BCFKS
                    }

                    RXR entry = new RXR();
                    entry.l = bcfks;
                    entry.G = data;
                    store.Q(entry);
                    if (log != null) {
                        log.t("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex) {
                    if (log != null) {
                        log.t("Parsing ASN.1 input data as BCFKS certificate failed: " + RbQ.a(ex) + "\r\n");
                    }
                }
            }

            try {
                // c fills both lists from the XML text. If it does not throw, detection ends here,
                // even when both lists come back empty.
                c(text, xmlCertificates, xmlKeys);
                if (storeType != null) {
                    storeType[0] = fromBlob ? 17 : 16;
                } // XML

                for (int i = 0; i < xmlCertificates.G(); i++) {
                    RXR entry = new RXR();
                    entry.D = (RXo) xmlCertificates.t(i);
                    // XML certificates take their G bytes from the certificate's B output,
                    // labelled as CERTIFICATE.
                    entry.G = Ruc.k(entry.D.B(), "CERTIFICATE");
                    store.Q(entry);
                }

                for (int i = 0; i < xmlKeys.G(); i++) {
                    RXR entry = new RXR();
                    entry.i = (RXN) xmlKeys.t(i);
                    entry.G = Ruc.Pf(km(entry.i));
                    store.Q(entry);
                }

                if (log != null) {
                    log.t("Successfully parsed ASCII input data as XML.\r\n");
                }
                return;
            }
            catch (Exception ex) {
                if (log != null) {
                    log.t("Parsing input data as XML failed: " + RbQ.a(ex) + "\r\n");
                }
            }

            try {
                RXN key = new RXN();
                // s parses the text as a PuTTY key, using the password when needed.
                s(key, text, password);
                if (storeType != null) {
                    storeType[0] = fromBlob ? 15 : 14;
                }

                RXR entry = new RXR();
                entry.i = key;
                entry.G = Ruc.Pf(km(key));
                store.Q(entry);
                if (log != null) {
                    log.t("Successfully parsed ASCII input data as PPK.\r\n");
                }
                return;
            }
            catch (Exception ex) {
                if (log != null) {
                    log.t("Parsing input data as PPK failed: " + RbQ.a(ex) + "\r\n");
                }

                // A failure whose message equals dzy stops detection with the PPK code set, even
                // though no entry is added.
                if (RbQ.a(ex).Equals(dzy)) {
                    if (storeType != null) {
                        storeType[0] = fromBlob ? 15 : 14;
                    }

                    return;
                }
            }

            try {
                RXN key = new RXN();
                // aW parses JWK text; no password is involved.
                aW(key, text);
                if (storeType != null) {
                    storeType[0] = fromBlob ? 19 : 18;
                }

                RXR entry = new RXR();
                entry.i = key;
                entry.G = Ruc.Pf(km(key));
                store.Q(entry);
                if (log != null) {
                    log.t("Successfully parsed ASCII input data as JWK.\r\n");
                }
                return;
            }
            catch (Exception ex) {
                if (log != null) {
                    log.t("Parsing input data as JWK failed: " + RbQ.a(ex) + "\r\n");
                }
            }

            try {
                RXN key = new RXN();
                ab(key, text);
                if (storeType != null) {
                    // The pair here is 10 for a blob and 13 for a file, and kN maps both to "SSH
                    // Public Key".
                    storeType[0] = fromBlob ? 10 : 13;
                }

                RXR entry = new RXR();
                entry.i = key;
                entry.G = Ruc.Pf(km(key));
                store.Q(entry);
                if (log != null) {
                    log.t("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
                }
                return;
            }
            catch (Exception ex) {
                if (log != null) {
                    log.t("Parsing input data as OpenSSH public key failed: " + RbQ.a(ex) + "\r\n");
                }
            }

            try {
                RXN key = new RXN();
                // This last attempt passes the raw bytes rather than the text, and reports the
                // same codes as the OpenSSH attempt.
                aQ(key, data);
                if (storeType != null) {
                    storeType[0] = fromBlob ? 10 : 13;
                }

                RXR entry = new RXR();
                entry.i = key;
                entry.G = Ruc.Pf(km(key));
                store.Q(entry);
                if (log != null) {
                    log.t("Successfully parsed ASCII input data as SSH public key without header.\r\n");
                }
                return;
            }
            catch (Exception ex) {
                if (log != null) {
                    log.t("Parsing input data as SSH public key without header failed: " + RbQ.a(ex) + "\r\n");
                }
            }

            // When every attempt fails, nothing is added, and storeType[0] keeps whatever an
            // earlier step set, which is 0 when none did.
            if (log != null) {
                log.t("All attempts to parse the input data failed.\n");
            }
        }

        /// <summary>
        /// Returns true when text has base64 shape: alphabet characters in groups separated only by
        /// whitespace runs that contain a line break, at most two trailing '=' signs, and a total
        /// count divisible by 4. yg is applied at both ends.
        /// </summary>
        public static bool kY(string text) {
            int pos = 0;
            int length = text.Length;
            char ch = ' ';
            pos = yg(text, pos);
            if (pos >= length) {
                return false; // base64 data cannot be empty
            }
            // Counts the alphabet characters plus the padding characters.
            int count = 0;
            bool sawNewline = false;
            while (true) {
                while (pos < length) {
                    ch = text[pos];
                    // Only '+', '/', digits and ASCII letters are accepted, so URL-safe characters
                    // such as '-' or '_' end the run and lead to false.
                    if (ch != '+' && ch != '/' && (ch < '0' || ch > '9') && (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z')) {
                        break;
                    }
                    ++pos;
                    ++count;
                }

                if (pos >= length) {
                    break;
                }

                // A whitespace run is allowed only if it contains CR or LF. For example, "QUJD
                // RA==" fails at the space, while "QUJD\nRA==" passes.
                if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n') {
                    sawNewline = false;
                    while (pos < length && (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')) {
                        sawNewline = sawNewline || ch == '\r' || ch == '\n';
                        ++pos;
                        if (pos < length) {
                            ch = text[pos];
                        }
                    }

                    if (pos >= length) {
                        break;
                    }

                    // A gap made only of spaces or tabs in the middle of the data rejects the
                    // text.
                    if (!sawNewline) {
                        return false;
                    }
                }
                else {
                    // Any other character ends the data. Only '=' is accepted, and at most two are
                    // consumed before the scan stops.
                    if (ch != '=') {
                        return false;
                    }

                    ++pos;
                    ++count;
                    if (pos < length && text[pos] == '=') {
                        ++pos;
                        ++count;
                    }

                    break;
                }
            }

            pos = yg(text, pos);
            // For example, "QUJD\nRA==" counts 4 + 2 + 2 = 8 characters, and 8 % 4 == 0, so it
            // passes; "QUJDRA=" counts 7 and fails.
            return pos >= length && count > 0 && count % 4 == 0;
        }

        /// <summary>
        /// Maps a format code from U to a display name. Most formats own an adjacent pair of codes,
        /// one for file input and one for blob input.
        /// </summary>
        public static string kN(int storeType) {
            string name;
            switch (storeType) {
                case 0:
                    name = "User";
                    break;
                case 1:
                    name = "Machine";
                    break;
                case 2:
                case 3:
                    name = "PFX";
                    break;
                case 4:
                case 5:
                    name = "JKS";
                    break;
                case 6:
                case 7:
                    name = "PEM";
                    break;
                case 8:
                case 9:
                    name = "Public Key";
                    break;
                case 11:
                case 12:
                    name = "P7B";
                    break;
                case 10:
                case 13:
                    name = "SSH Public Key";
                    break;
                case 14:
                case 15:
                    name = "PPK";
                    break;
                case 16:
                case 17:
                    name = "XML";
                    break;
                case 18:
                case 19:
                    name = "JWK";
                    break;
                case 20:
                case 21:
                    name = "BCFKS";
                    break;
                case 99:
                    name = "Auto";
                    break;
                // Any code without a case here, such as 22, yields "Unknown".
                default:
                    name = "Unknown";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Splits text into pieces, each starting at a "-----BEGIN CERTIFICATE-----" marker, plus
        /// any text before the first marker as its own piece. Text with no marker comes back as a
        /// single piece.
        /// </summary>
        public static string[] kC(string text) {
            RuY parts = new RuY();
            int start = 0;
            int index;
            for (index = 0; true; ++index) {
                index = text.IndexOf("-----BEGIN CERTIFICATE-----", index, System.StringComparison.Ordinal);
                // A marker found exactly at start adds nothing; the loop's ++index moves the
                // search past it. For example, with "x" followed by two certificates, the pieces
                // are "x", the first certificate and the second certificate.
                if (index > start) {
                    parts.H(Ruc.x(text, start, index));
                    start = index;
                }
                else if (index < 0) {
                    if (start >= 0) {
                        parts.H(Ruc.LB(text, start));
                    }

                    break;
                }
            }

            return parts.c();
        }

        /// <summary>
        /// Downloads the body of an HTTP GET on url. Any exception is swallowed, so the result is
        /// whatever was buffered: empty on failure, and possibly partial if reading stops midway.
        /// </summary>
        private static byte[] kB(string url) {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            MemoryStream buffer = new MemoryStream();
            try
            {
                request = (HttpWebRequest) WebRequest.Create(url);
                request.Method = "GET";
                // Redirects are followed, and the body is copied only for a 200 status; other
                // success statuses return an empty array.
                request.AllowAutoRedirect = true;
                response = (HttpWebResponse) request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream stream = response.GetResponseStream();
                    byte[] chunk = new byte[4096];
                    // Reads in 4096-byte chunks until Read returns 0.
                    int read = stream.Read(chunk, 0, chunk.Length);
                    while (read > 0)
                    {
                        buffer.Write(chunk, 0, read);
                        read = stream.Read(chunk, 0, chunk.Length);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Closing the response also releases its stream, whether or not an exception
                // occurred.
                if (response != null)
                {
                    response.Close();
                }
            }

            byte[] result = buffer.ToArray();
            return result;
        }

        /// <summary>
        /// Passes every argument unchanged to the G overload, with false as its final argument.
        /// </summary>
        public static uint o(RXX key, RiN entries, string first, string second, int mode, string third, string fourth, string[] firstList, string[] secondList) {
            uint result = G(key, entries, first, second, mode, third, fourth, firstList, secondList, false);
            return result;
        }
    }
}
