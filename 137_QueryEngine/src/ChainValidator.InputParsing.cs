/*
 * Turns raw certificate and key input into entries in a CertificateStore. ParseInputData is the
 * main path. It treats short input as a possible file path. It then tries PEM blocks, then binary
 * ASN.1 formats after an optional Base64 decode, then text formats in a fixed order, where each
 * failure falls through to the next attempt. It reports the chosen format as a numeric code that
 * FormatName turns into a label. TryParseHeaders and IsBase64 are text checks, PostRequest fetches
 * bytes over HTTP, and the two checksum methods forward to VerifyChain.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;

namespace QueryEngine {
    internal sealed partial class ChainValidator {
        /// <summary>
        /// Reads a colon-separated key file into two tables: every header line goes into headers,
        /// and the lines counted by Public-Lines and Private-Lines go into sections. It then
        /// reports whether the header set is complete for the format version. Both tables are
        /// filled even when the method returns false, so callers can inspect what was read.
        /// </summary>
        public static bool TryParseHeaders(string text, Hashtable headers, Hashtable sections) {
            int position = 0;
            int length = text.Length;
            string[] line;
            int colon;
            string name;
            string value;
            int lineCount;
            string joined;
            int index;
            string keyType;
            string encryption;
            bool result;

            // A one-element array lets ReadPemLine hand back the line it read, while its return
            // value carries the advanced position.
            line = new string[] { "" };
            while (position < length) {
                position = ReadPemLine(text, position, line);
                line[0] = line[0].Trim();
                // Lines without a colon are skipped. Body lines are consumed inside the count
                // loops below, so they are never examined as headers.
                if (line[0].Contains(":")) {
                    colon = line[0].IndexOf(":", StringComparison.Ordinal);
                    name = ByteStringHelper.k(line[0], 0, colon).Trim();
                    value = ByteStringHelper.CU(line[0], colon + 1).Trim();
                    SystemUtils.SyncSet(headers, name, value);
                    if (name.Equals("Public-Lines")) {
                        // The header value is the number of body lines that follow. A non-numeric
                        // value makes int.Parse throw. Zero stores an empty section, and a
                        // negative count skips the loop the same way.
                        lineCount = int.Parse(value);
                        joined = "";
                        index = 0;
                        while (index < lineCount) {
                            position = ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            // Trimmed lines are joined with no separator, so "AAAA" followed by
                            // "BBBB" gives "AAAABBBB" as one continuous section.
                            joined += line[0];
                            index++;
                        }
                        SystemUtils.SyncSet(sections, "Public", joined);
                    }
                    if (name.Equals("Private-Lines")) {
                        lineCount = int.Parse(value);
                        joined = "";
                        index = 0;
                        while (index < lineCount) {
                            position = ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            joined += line[0];
                            index++;
                        }
                        SystemUtils.SyncSet(sections, "Private", joined);
                    }
                }
            }
            // The -File-3 header is checked first, so if several version headers are present,
            // version 3 rules apply. It needs five common headers and a listed key type. With
            // aes256-cbc it also needs the five Argon2 derivation headers, while "none" needs
            // nothing more.
            if (headers.ContainsKey("PuTTY-User-Key-File-3")) {
                if (headers.ContainsKey("Encryption") && headers.ContainsKey("Comment") && headers.ContainsKey("Public-Lines") && headers.ContainsKey("Private-Lines") && headers.ContainsKey("Private-MAC")) {
                    keyType = (string)SystemUtils.SyncGet(headers, "PuTTY-User-Key-File-3");
                    // The comparison is ordinal and case-sensitive. Any key type outside these
                    // eight strings returns false.
                    if (keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals("ssh-ed448") || keyType.Equals("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521")) {
                        encryption = (string)SystemUtils.SyncGet(headers, "Encryption");
                        if (encryption.Equals("aes256-cbc")) {
                            // Example: an encrypted file missing only Argon2-Salt yields false,
                            // even though all other headers are present.
                            result = headers.ContainsKey("Key-Derivation") && headers.ContainsKey("Argon2-Memory") && headers.ContainsKey("Argon2-Passes") && headers.ContainsKey("Argon2-Parallelism") && headers.ContainsKey("Argon2-Salt");
                        } else if (encryption.Equals("none")) {
                            result = true;
                        } else {
                            result = false;
                        }
                    } else {
                        result = false;
                    }
                } else {
                    result = false;
                }
            } else if (headers.ContainsKey("PuTTY-User-Key-File-1") || headers.ContainsKey("PuTTY-User-Key-File-2")) {
                if (headers.ContainsKey("Encryption") && headers.ContainsKey("Comment") && headers.ContainsKey("Public-Lines") && headers.ContainsKey("Private-Lines") && headers.ContainsKey("Private-MAC")) {
                    // If both the version 1 and version 2 headers exist, the version 1 value
                    // supplies the key type.
                    keyType = headers.ContainsKey("PuTTY-User-Key-File-1") ? (string)SystemUtils.SyncGet(headers, "PuTTY-User-Key-File-1") : (string)SystemUtils.SyncGet(headers, "PuTTY-User-Key-File-2");
                    if (keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals("ssh-ed448") || keyType.Equals("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521")) {
                        encryption = (string)SystemUtils.SyncGet(headers, "Encryption");
                        if (encryption.Equals("aes256-cbc") || encryption.Equals("none")) {
                            result = true;
                        } else {
                            result = false;
                        }
                    } else {
                        result = false;
                    }
                } else {
                    result = false;
                }
            } else {
                // Text with no version header is rejected outright, whatever other headers it
                // holds.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Convenience form with no log and no output slots. It is also used for the re-parse of a
        /// generated PFX further down.
        /// </summary>
        public static void ParseInput(CertificateStore store, byte[] data, string password) {
            ParseInputData(store, data, password, null, null, null);
        }

        /// <summary>
        /// isFile and format are optional one-element arrays that act as output slots; passing null
        /// skips them. Every recognised item becomes a CertificateEntry added to store. A failed
        /// parse raises nothing here: it only logs, and the search moves on.
        /// </summary>
        public static void ParseInputData(CertificateStore store, byte[] data, string password, PemLineBuffer log, bool[] isFile, int[] format) {
            ExtensionList xmlCertificates;
            ExtensionList xmlKeys;
            ExtensionList tags;
            ExtensionList headers;
            ExtensionList bodies;
            string text;
            string path;

            // The store is cleared first, so each call replaces earlier contents. The recursive
            // ParseInput call below clears it again.
            store.Reset();
            // fromBlob chooses between the two codes of each format pair. For example, PEM gets 7
            // for in-memory data and 6 for data loaded from a file.
            bool fromBlob = true;
            if (isFile != null) {
                isFile[0] = false;
            }
            if (format != null) {
                format[0] = 0;
            }
            // Only inputs shorter than 1024 bytes are tried as a path. When the path check passes,
            // data is replaced by ml(path) and fromBlob becomes false.
            if (data.Length < 1024) {
                path = ByteStringHelper.Ak(data);
                if (new LocalFileUtil(path).T()) {
                    if (log != null) {
                        log.d("Input data is in file format.\r\n");
                    }
                    data = ml(path);
                    if (isFile != null) {
                        isFile[0] = true;
                    }
                    fromBlob = false;
                }
            }
            // text is built after any replacement, so the PEM and text parsers see the loaded
            // content rather than the path.
            text = ByteStringHelper.Aw(data);
            // The two xml lists are only filled by the XML attempt in the non-PEM branch.
            xmlCertificates = new ExtensionList();
            xmlKeys = new ExtensionList();
            tags = new ExtensionList();
            headers = new ExtensionList();
            bodies = new ExtensionList();

            // ReadPemBlocks fills three parallel lists sharing one index: tag, header table (which
            // may be null, hence the check further down) and body bytes. A false result sends
            // control to the non-PEM attempts.
            if (ReadPemBlocks(text, tags, headers, bodies)) {
                if (log != null) {
                    log.d("Parsed PEM input data successfully.\r\n");
                }
                // These hold the last certificate and the last private key seen, which are used to
                // pair them after the loop.
                CertificateData certificate = null;
                KeyMaterial privateKey = null;
                int i = 0;
                while (i < tags.Count) {
                    // A fresh KeyMaterial is made for every block, even for tags that never use
                    // it.
                    KeyMaterial key = new KeyMaterial();
                    string tag = (string)tags[i];
                    Hashtable tagHeaders = (Hashtable)headers[i];
                    byte[] body = (byte[])bodies[i];
                    if (log != null) {
                        log.d("current tag: " + tag + "\r\n");
                    }
                    // A PKCS7 block stores the whole input as RawData, not just this block's body.
                    if (tag.Equals("PKCS7")) {
                        CertificateRecord pkcs7 = new CertificateRecord();
                        pkcs7.S(body);
                        if (format != null) {
                            format[0] = fromBlob ? 12 : 11;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.SecondaryEntry = pkcs7;
                        entry.RawData = data;
                        store.AddEntry(entry);
                    } else if (tag.Equals("CERTIFICATE")) {
                        certificate = new CertificateData(body);
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.Certificate = certificate;
                        entry.RawData = ByteStringHelper.M(body, "CERTIFICATE");
                        store.AddEntry(entry);
                    } else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
                        // Like the OPENSSH PRIVATE KEY case, this key is added to the store but
                        // not recorded in privateKey, so it never triggers the pairing step.
                        X(key, body, password);
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        store.AddEntry(entry);
                    } else if (tag.Equals("SSH2 PUBLIC KEY")) {
                        eT(key, body);
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        entry.KeyMaterial.R(ByteStringHelper.g(body));
                        store.AddEntry(entry);
                    } else if (tag.Equals("OPENSSH PRIVATE KEY")) {
                        M(key, body, password);
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        store.AddEntry(entry);
                    } else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
                        S(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        store.AddEntry(entry);
                        privateKey = key;
                    } else if (tag.Equals("PUBLIC KEY")) {
                        el(key, ByteStringHelper.Aw(ByteStringHelper.M(body, "PUBLIC KEY")));
                        if (format != null) {
                            format[0] = fromBlob ? 7 : 6;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        entry.KeyMaterial.R(ByteStringHelper.g(body));
                        store.AddEntry(entry);
                    } else {
                        // Legacy blocks may carry a DEK-Info header, which is split on commas. The
                        // first part is the cipher name and the second part yields iv. Without the
                        // header, cipher and iv stay null when passed to J.
                        string cipher = null;
                        byte[] iv = null;
                        if (tagHeaders != null && SystemUtils.SyncGet(tagHeaders, "DEK-Info") != null) {
                            string[] dekInfo = ByteStringHelper.L((string)SystemUtils.SyncGet(tagHeaders, "DEK-Info"), ",", true);
                            cipher = dekInfo[0];
                            iv = ByteStringHelper.U(8, ByteStringHelper.AJ(dekInfo[1]));
                        }
                        // The second argument of q differs per tag: 1 for RSA, 2 for DSA and 3 for
                        // EC. J runs first so that q receives the body after the password, cipher
                        // and iv have been applied.
                        if (tag.Equals("RSA PRIVATE KEY")) {
                            body = J(body, password, cipher, iv, false);
                            q(key, 1, body);
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            store.AddEntry(entry);
                            privateKey = key;
                        } else if (tag.Equals("DSA PRIVATE KEY")) {
                            body = J(body, password, cipher, iv, false);
                            q(key, 2, body);
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            store.AddEntry(entry);
                            privateKey = key;
                        } else if (tag.Equals("EC PRIVATE KEY")) {
                            body = J(body, password, cipher, iv, false);
                            q(key, 3, body);
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            store.AddEntry(entry);
                            privateKey = key;
                        } else if (tag.Equals("RSA PUBLIC KEY")) {
                            el(key, ByteStringHelper.Aw(ByteStringHelper.M(body, "RSA PUBLIC KEY")));
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            entry.KeyMaterial.R(ByteStringHelper.g(body));
                            store.AddEntry(entry);
                        } else if (tag.Equals("DSA PUBLIC KEY")) {
                            el(key, ByteStringHelper.Aw(ByteStringHelper.M(body, "DSA PUBLIC KEY")));
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            entry.KeyMaterial.R(ByteStringHelper.g(body));
                            store.AddEntry(entry);
                        } else if (tag.Equals("EC PUBLIC KEY")) {
                            el(key, ByteStringHelper.Aw(ByteStringHelper.M(body, "EC PUBLIC KEY")));
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            entry.KeyMaterial.R(ByteStringHelper.g(body));
                            store.AddEntry(entry);
                        } else if (tag.Equals("SECURITY KEY")) {
                            // Unlike the other tags, this one hands the entire input text to the
                            // parser and stores the whole input as RawData. It sets format 20
                            // whatever fromBlob is.
                            DictionarySerializer securityKey = new DictionarySerializer();
                            securityKey.g(text, password);
                            if (format != null) {
                                format[0] = 20;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.Extension = securityKey;
                            entry.RawData = data;
                            store.AddEntry(entry);
                        } else {
                            // Unknown tags are only logged. The loop continues with the next block
                            // and adds nothing.
                            if (log != null) {
                                log.d("Unknown PEM tag (" + tag + ") was ignored.\r\n");
                            }
                        }
                    }
                    i++;
                }
                // Exactly two blocks, one of them a certificate and one a private key, are bundled
                // into a PFX and re-parsed. ParseInput resets the store, so the two separate
                // entries are replaced by the result of parsing that PFX. The re-parse gets no
                // format slot, so the PEM code is written afterwards.
                if (tags.Count == 2 && certificate != null && privateKey != null) {
                    byte[] pfx = BuildPfx(certificate.H.y, password, privateKey, null);
                    ParseInput(store, pfx, password);
                    if (format != null) {
                        format[0] = fromBlob ? 7 : 6;
                    }
                } else {
                    // With more blocks, a certificate and a private key are linked inside the
                    // store instead. Format is rewritten only when linking reports success;
                    // otherwise it keeps the code of the last block handled.
                    bool hasPair = certificate != null && privateKey != null;
                    if (hasPair) {
                        bool linked = store.LinkMatchingKeys();
                        if (linked) {
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                        }
                    }
                }
            } else {
                // Not PEM, check other formats
                bool isBase64 = IsBase64(text);
                // If the whole text passes the Base64 check, data becomes the decoded bytes. The
                // binary attempts and the final headerless attempt use data, but the XML, PPK, JWK
                // and SSH line attempts still read the original text.
                if (isBase64) {
                    data = ByteStringHelper.B(text);
                }

                // When the ASN.1 probe passes, four binary formats are tried in turn, and the
                // first success returns at once. If the probe fails, control goes straight to the
                // XML attempt.
                bool isAsn1 = Asn1Reader.P(data, true);
                if (isAsn1) {
                    // Try PFX
                    try {
                        // A parsed PFX is stored as a whole store entry, with the raw bytes kept
                        // alongside.
                        CertStore pfxStore = new CertStore();
                        pfxStore.d(data, password);
                        if (format != null) {
                            format[0] = fromBlob ? 3 : 2;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.StoreEntry = pfxStore;
                        entry.RawData = data;
                        store.AddEntry(entry);
                        if (log != null) {
                            log.d("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                        }
                        return;
                    } catch (Exception pfxError) {
                        if (log != null) {
                            log.d("Parsing ASN.1 input data as PFX certificate failed: " + CertificateException.T(pfxError) + "\r\n");
                        }
                        // A CertificateException whose e() is 500 ends the whole search here. The
                        // PFX code is set, and nothing is added to the store.
                        if (pfxError is CertificateException && ((CertificateException)pfxError).e() == 500) {
                            if (format != null) {
                                format[0] = fromBlob ? 3 : 2;
                            }
                            return;
                        }
                        // Try X509 certificate
                        try {
                            // Second binary attempt: the bytes are read directly as a single
                            // certificate.
                            CertificateData certificate = new CertificateData(data);
                            if (format != null) {
                                format[0] = fromBlob ? 7 : 6;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.Certificate = certificate;
                            entry.RawData = ByteStringHelper.M(data, "CERTIFICATE");
                            store.AddEntry(entry);
                            if (log != null) {
                                log.d("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
                            }
                            return;
                        } catch (Exception certificateError) {
                            if (log != null) {
                                log.d("Parsing ASN.1 input data as X509 certificate failed: " + CertificateException.T(certificateError) + "\r\n");
                            }
                            // Try P7B
                            try {
                                CertificateRecord pkcs7 = new CertificateRecord();
                                pkcs7.S(data);
                                if (format != null) {
                                    format[0] = fromBlob ? 12 : 11;
                                }
                                CertificateEntry entry = new CertificateEntry();
                                entry.SecondaryEntry = pkcs7;
                                entry.RawData = data;
                                store.AddEntry(entry);
                                if (log != null) {
                                    log.d("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
                                }
                                return;
                            } catch (Exception pkcs7Error) {
                                if (log != null) {
                                    log.d("Parsing ASN.1 input data as P7B certificate failed: " + CertificateException.T(pkcs7Error) + "\r\n");
                                }
                                // Try BCFKS
                                try {
                                    // Last binary attempt. If it also throws, control leaves the
                                    // ASN.1 block and continues with the text attempts below.
                                    BcfksStore bcfks = new BcfksStore();
                                    bcfks.M(data, password);
                                    if (format != null) {
                                        format[0] = fromBlob ? 22 : 21;
                                    }
                                    CertificateEntry entry = new CertificateEntry();
                                    entry.ReferenceEntry = bcfks;
                                    entry.RawData = data;
                                    store.AddEntry(entry);
                                    if (log != null) {
                                        log.d("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                                    }
                                    return;
                                } catch (Exception bcfksError) {
                                    if (log != null) {
                                        log.d("Parsing ASN.1 input data as BCFKS certificate failed: " + CertificateException.T(bcfksError) + "\r\n");
                                    }
                                }
                            }
                        }
                    }
                }

                // Try XML
                try {
                    // The XML attempt counts as a success as soon as ParseXmlKeys returns without
                    // throwing. The format code is set before the entries are added, and either
                    // list may be empty.
                    ParseXmlKeys(text, xmlCertificates, xmlKeys);
                    if (format != null) {
                        format[0] = fromBlob ? 17 : 16;
                    }
                    int index = 0;
                    while (index < xmlCertificates.Count) {
                        CertificateEntry entry = new CertificateEntry();
                        entry.Certificate = (CertificateData)xmlCertificates[index];
                        entry.RawData = ByteStringHelper.M(entry.Certificate.R(), "CERTIFICATE");
                        store.AddEntry(entry);
                        index++;
                    }
                    index = 0;
                    while (index < xmlKeys.Count) {
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = (KeyMaterial)xmlKeys[index];
                        entry.RawData = ByteStringHelper.Ae(mf(((KeyMaterial)xmlKeys[index])));
                        store.AddEntry(entry);
                        index++;
                    }
                    if (log != null) {
                        log.d("Successfully parsed ASCII input data as XML.\r\n");
                    }
                } catch (Exception xmlError) {
                    if (log != null) {
                        log.d("Parsing input data as XML failed: " + CertificateException.T(xmlError) + "\r\n");
                    }
                    // Try PPK
                    try {
                        KeyMaterial key = new KeyMaterial();
                        // The PPK attempt runs on the full text with the given password.
                        L(key, text, password);
                        if (format != null) {
                            format[0] = fromBlob ? 15 : 14;
                        }
                        CertificateEntry entry = new CertificateEntry();
                        entry.KeyMaterial = key;
                        entry.RawData = ByteStringHelper.Ae(mf(key));
                        store.AddEntry(entry);
                        if (log != null) {
                            log.d("Successfully parsed ASCII input data as PPK.\r\n");
                        }
                    } catch (Exception ppkError) {
                        if (log != null) {
                            log.d("Parsing input data as PPK failed: " + CertificateException.T(ppkError) + "\r\n");
                        }
                        // A failure whose message equals ErrorText stops the search with the PPK
                        // code and no entry. Any other failure moves on to the JWK attempt.
                        if (CertificateException.T(ppkError).Equals(ErrorText)) {
                            if (format != null) {
                                format[0] = fromBlob ? 15 : 14;
                            }
                            if (log != null) {
                                log.d("Parsing PPK failed: " + ErrorText + "\r\n");
                            }
                            return;
                        }
                        // Try JWK
                        try {
                            KeyMaterial key = new KeyMaterial();
                            // The JWK attempt reads the full text.
                            ew(key, text);
                            if (format != null) {
                                format[0] = fromBlob ? 19 : 18;
                            }
                            CertificateEntry entry = new CertificateEntry();
                            entry.KeyMaterial = key;
                            entry.RawData = ByteStringHelper.Ae(mf(key));
                            store.AddEntry(entry);
                            if (log != null) {
                                log.d("Successfully parsed ASCII input data as JWK.\r\n");
                            }
                        } catch (Exception jwkError) {
                            if (log != null) {
                                log.d("Parsing input data as JWK failed: " + CertificateException.T(jwkError) + "\r\n");
                            }
                            // Try OpenSSH public key
                            try {
                                // By default the whole text is one candidate line. It is split
                                // only when it starts with "ssh-" or "ecdsa-" and contains a line
                                // break, so text with two keys on separate lines gives two
                                // entries.
                                string[] lines = new string[] { text };
                                if ((text.StartsWith("ssh-", StringComparison.Ordinal)
                                        || text.StartsWith("ecdsa-", StringComparison.Ordinal))
                                        && (text.Contains("\n") || text.Contains("\r"))) {
                                    // CRLF and lone CR are turned into LF first, so a single "\n"
                                    // separator handles every line-ending style.
                                    text = text.Replace("\r\n", "\n").Replace("\r", "\n");
                                    lines = ByteStringHelper.O(text, "\n", true, false);
                                }
                                int lineIndex = 0;
                                while (lineIndex < lines.Length) {
                                    string line = lines[lineIndex];
                                    KeyMaterial key = new KeyMaterial();
                                    // An exception on any line jumps to the catch below. Entries
                                    // already added for earlier lines stay in the store, and the
                                    // headerless attempt still runs.
                                    ex(key, line);
                                    if (format != null) {
                                        // Here the in-memory case gets 10 and the file case gets
                                        // 13; both codes map to the same label in FormatName.
                                        format[0] = fromBlob ? 10 : 13;
                                    }
                                    CertificateEntry entry = new CertificateEntry();
                                    entry.KeyMaterial = key;
                                    entry.RawData = ByteStringHelper.Ae(mf(key));
                                    string[] parts = ByteStringHelper.O(line, " ", true, false);
                                    // Lines that yield fewer than two parts skip this extra call
                                    // but are still stored.
                                    if (parts.Length >= 2) {
                                        entry.KeyMaterial.R(ByteStringHelper.Ae(parts[1]));
                                    }
                                    store.AddEntry(entry);
                                    if (log != null) {
                                        log.d("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
                                    }
                                    lineIndex++;
                                }
                            } catch (Exception sshError) {
                                if (log != null) {
                                    log.d("Parsing input data as OpenSSH public key failed: " + CertificateException.T(sshError) + "\r\n");
                                }
                                // Try SSH public key without header
                                try {
                                    KeyMaterial key = new KeyMaterial();
                                    // Final attempt. It works on data, which may be the
                                    // Base64-decoded bytes, rather than on text.
                                    eT(key, data);
                                    if (format != null) {
                                        format[0] = fromBlob ? 10 : 13;
                                    }
                                    CertificateEntry entry = new CertificateEntry();
                                    entry.KeyMaterial = key;
                                    entry.RawData = ByteStringHelper.Ae(mf(key));
                                    store.AddEntry(entry);
                                    if (log != null) {
                                        log.d("Successfully parsed ASCII input data as SSH public key without header.\r\n");
                                    }
                                } catch (Exception rawKeyError) {
                                    if (log != null) {
                                        log.d("Parsing input data as SSH public key without header failed: " + CertificateException.T(rawKeyError) + "\r\n");
                                    }
                                    // When every attempt fails, the method still returns normally;
                                    // the only signs are the log and whatever store and format
                                    // hold.
                                    if (log != null) {
                                        log.d("All attempts to parse the input data failed.\n");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts text made only of Base64 alphabet characters, whitespace and at most two
        /// trailing '=' signs. Whitespace is skipped and not counted. The result is true only if
        /// the scan reaches the end and the counted characters are a positive multiple of 4. For
        /// example, "QUJD\nRA==" counts 8 and passes, while "QUJDRA=" counts 7 and fails.
        /// </summary>
        public static bool IsBase64(string text) {
            int position = 0;
            int length = text.Length;
            char current = ' ';
            position = SkipWhitespace(text, position);
            // Empty or whitespace-only text is rejected, because count would stay at zero.
            if (position >= length) {
                return false;
            }
            int count = 0;
            while (true) {
                while (position < length) {
                    current = text[position];
                    // '-' and '_' are not in the accepted set, so text using those characters ends
                    // in the false branch below.
                    if (!(current == '/' || current == '+' || (current >= '0' && current <= '9') || (current >= 'a' && current <= 'z') || (current >= 'A' && current <= 'Z'))) {
                        break;
                    }
                    position++;
                    count++;
                }
                if (position >= length) {
                    break;
                }
                if (current == ' ' || current == '\t' || current == '\r' || current == '\n') {
                    // current is re-read after each step, so this loop stops on the first
                    // non-whitespace character and the outer scan resumes from there.
                    while (position < length && (current == ' ' || current == '\t' || current == '\r' || current == '\n')) {
                        position++;
                        if (position < length) {
                            current = text[position];
                        }
                    }
                    if (position >= length) {
                        break;
                    }
                } else if (current == '=') {
                    // Padding ends the scan. One or two '=' are counted, and a third '=' leaves
                    // position short of the end, so the final test fails.
                    position++;
                    count++;
                    if (position < length && text[position] == '=') {
                        position++;
                        count++;
                    }
                    break;
                } else {
                    return false;
                }
            }
            position = SkipWhitespace(text, position);
            // Only whitespace may follow the last counted character. For example, "abcd" passes
            // with count 4, so short plain words also count as Base64 here.
            return position >= length && count > 0 && count % 4 == 0;
        }

        /// <summary>
        /// Maps the codes written by ParseInputData and related callers to labels, where each
        /// format occupies a pair of codes (for example, 6 and 7 are both PEM). Codes without a
        /// case, such as 20, fall to "Unknown".
        /// </summary>
        public static string FormatName(int format) {
            string result;
            int value = format;
            switch (value) {
                case 0:
                    result = "User";
                    break;
                case 1:
                    result = "Machine";
                    break;
                case 2:
                case 3:
                    result = "PFX";
                    break;
                case 4:
                case 5:
                    result = "JKS";
                    break;
                case 6:
                case 7:
                    result = "PEM";
                    break;
                case 8:
                case 9:
                    result = "Public Key";
                    break;
                case 11:
                case 12:
                    result = "P7B";
                    break;
                case 10:
                case 13:
                    result = "SSH Public Key";
                    break;
                case 14:
                case 15:
                    result = "PPK";
                    break;
                case 16:
                case 17:
                    result = "XML";
                    break;
                case 18:
                case 19:
                    result = "JWK";
                    break;
                case 21:
                case 22:
                    result = "BCFKS";
                    break;
                case 99:
                    result = "Auto";
                    break;
                default:
                    result = "Unknown";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Cuts text at each "-----BEGIN CERTIFICATE-----" marker. Each cut passes start and the
        /// marker index to k, and the remainder from the last start goes to CU. Text with no marker
        /// yields one part, and that includes empty text.
        /// </summary>
        public static string[] SplitCertificates(string text) {
            StringList parts = new StringList();
            int start = 0;
            int searchIndex = 0;
            while (true) {
                int found = text.IndexOf("-----BEGIN CERTIFICATE-----", searchIndex, StringComparison.Ordinal);
                // A marker at position 0 equals start, so no empty leading part is added; only the
                // search index moves on.
                if (found > start) {
                    parts.AddItem(ByteStringHelper.k(text, start, found));
                    start = found;
                } else {
                    if (found < 0) {
                        if (start >= 0) {
                            parts.AddItem(ByteStringHelper.CU(text, start));
                        }
                        break;
                    }
                }
                // Searching again from one past the current marker stops the same marker from
                // being found twice, which would loop forever.
                searchIndex = found + 1;
            }
            return parts.ToArray();
        }

        /// <summary>
        /// Sends GET when body is null and POST otherwise. headers holds names and values
        /// alternating in one list. Any exception is caught silently, so a failure and an empty
        /// reply both return an empty array.
        /// </summary>
        private static byte[] PostRequest(string url, ExtensionList headers, byte[] body) {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            MemoryStream output = new MemoryStream();
            try {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = body == null ? "GET" : "POST";
                request.AllowAutoRedirect = true;
                if (headers != null) {
                    int index = 0;
                    while (index < headers.O()) {
                        string headerName = (string)headers.I(index);
                        // Content-Type must go through the ContentType property, because
                        // HttpWebRequest refuses to have that header added through its Headers
                        // collection.
                        if (ByteStringHelper.CD(headerName, "Content-Type")) {
                            request.ContentType = (string)headers.I(index + 1);
                        } else {
                            request.Headers.Add((string)headers.I(index), (string)headers.I(index + 1));
                        }
                        // Each step consumes one name and its value, so the list is read in pairs.
                        index += 2;
                    }
                }
                if (body != null) {
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(body, 0, body.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
                // Only a 200 reply is copied. Error statuses make GetResponse throw, and that
                // exception is swallowed by the catch below.
                if (response.StatusCode == HttpStatusCode.OK) {
                    Stream responseStream = response.GetResponseStream();
                    byte[] buffer = new byte[4096];
                    // The body is copied in 4096-byte chunks until Read returns 0.
                    int read = responseStream.Read(buffer, 0, buffer.Length);
                    while (read > 0) {
                        output.Write(buffer, 0, read);
                        read = responseStream.Read(buffer, 0, buffer.Length);
                    }
                }
            } catch {
            } finally {
                // The response is closed on both the success and failure paths.
                if (response != null) {
                    response.Close();
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// Same as ComputeChecksumSeeded with a seed of 0.
        /// </summary>
        public static uint ComputeChecksum(Certificate certificate, ExtensionList chain, string host, string path, int timeout, string user, string password, string[] includes, string[] excludes) {
            uint result = ComputeChecksumSeeded(certificate, chain, host, path, timeout, user, password, includes, excludes, 0);
            return result;
        }

        public static uint ComputeChecksumSeeded(Certificate certificate, ExtensionList chain, string host, string path, int timeout, string user, string password, string[] includes, string[] excludes, int seed) {
            // The final true argument is fixed here, so this entry point always asks VerifyChain
            // for that mode and returns its uint unchanged.
            uint result = VerifyChain(certificate, chain, host, path, timeout, user, password, includes, excludes, seed, true);
            return result;
        }
    }
}
