/*
 * Loads certificates and keys from a byte buffer into an SAr store by trying one input format
 * after another, and checks a certificate against its chain, trusted roots, server name and
 * allowed signature algorithms. q is the loading entry point: it may swap a short input for file
 * contents, then tries PEM blocks, then base64 or raw ASN.1 containers, then several text formats,
 * adding SAn entries and reporting the detected format through storeType, which Hp turns into a
 * name. Verification goes through p or e, which run Sqn against roots split out by HR and can walk
 * CRLs through CheckRevocation and DownloadCrl.
 */
using System.Collections;
using System.IO;
using System;
using System.Net;

namespace dxo220r
{
    internal sealed partial class SAB
    {
        /// <summary>
        /// Each attempt that succeeds adds SAn entries to store and returns at once, so only the
        /// first format that parses is used. isFile and storeType are optional one-element out
        /// arrays, and either may be null. Most formats come as a pair of storeType codes: the
        /// lower one when the bytes were read from a file and the higher one when they were passed
        /// directly. For example, PEM gives 6 from a file and 7 from a blob.
        /// </summary>
        public static void q(SAr store, byte[] data, string password, OhX log, bool[] isFile, int[] storeType)
        {
            store.Bm();
            // isBlob stays true unless the input is replaced by file contents below. It picks
            // which code of each storeType pair is written.
            bool isBlob = true;
            if (isFile != null)
            {
                // The out values are reset first, so a caller sees false and 0 when every parse
                // attempt fails.
                isFile[0] = false;
            }
            if (storeType != null)
            {
                storeType[0] = 0;
            }
            // Only inputs shorter than 1024 bytes are considered as a possible file name. Longer
            // inputs are always parsed as content.
            if (data.Length < 1024)
            {
                string fileName = OTP.sI(data);
                // When OCS reports the name through J(), data is replaced by what VR returns. All
                // later parsing, including building text, then works on those bytes.
                if (new OCS(fileName).J())
                {
                    if (log != null)
                    {
                        log.h("Input data is in file format.\r\n");
                    }
                    data = VR(fileName);
                    if (isFile != null)
                    {
                        isFile[0] = true;
                    }
                    isBlob = false;
                }
            }
            // text is the string form of the possibly replaced data. It feeds the PEM, XML, PPK,
            // JWK and OpenSSH attempts, while the ASN.1 and headerless SSH attempts use the bytes
            // in data.
            string text = OTP.sl(data);
            // certificates and keys are filled only by the XML attempt. tags, headers and bodies
            // are parallel lists filled by a, where index i of each describes the same PEM block.
            SJE certificates = new SJE();
            SJE keys = new SJE();
            SJE tags = new SJE();
            SJE headers = new SJE();
            SJE bodies = new SJE();
            // When a accepts the text as PEM, every block is handled here. The method returns
            // after the loop even if no block produced an entry, so other formats are never tried
            // for PEM input.
            if (a(text, tags, headers, bodies))
            {
                if (log != null)
                {
                    log.h("Parsed PEM input data successfully.\r\n");
                }
                // These two remember the last certificate block and the last PKCS#8 or RSA, DSA or
                // EC private key, for the pairing step after the loop. SSH and OpenSSH private
                // keys do not set privateKey.
                SAY certificate = null;
                SAE privateKey = null;
                for (int i = 0; i < tags.h(); i++)
                {
                    // A fresh SAE is made for every block, so each key entry in the store has its
                    // own key object.
                    SAE key = new SAE();
                    string tag = (string) tags.p(i);
                    Hashtable headerFields = (Hashtable) headers.p(i);
                    byte[] body = (byte[]) bodies.p(i);
                    if (log != null)
                    {
                        log.h("current tag: " + tag + "\r\n");
                    }
                    // Tags are compared case-sensitively with Equals, so a tag in another case
                    // ends in the unknown-tag message.
                    if (tag.Equals("PKCS7"))
                    {
                        SAC pkcs7 = new SAC();
                        pkcs7.L(body);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 12 : 11);
                        }
                        SAn entry = new SAn();
                        entry.A = pkcs7;
                        // The PKCS7 entry keeps the whole input data, not just this block's body,
                        // as its p value.
                        entry.p = data;
                        store.YA(entry);
                    }
                    else if (tag.Equals("CERTIFICATE"))
                    {
                        SAY cert = new SAY(body);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn certEntry = new SAn();
                        certEntry.K = cert;
                        // A certificate entry's p comes from OTP.W applied to the block body with
                        // the CERTIFICATE label. Key entries instead take p from OTP.sg(VL(key)).
                        certEntry.p = OTP.W(body, "CERTIFICATE");
                        store.YA(certEntry);
                        certificate = cert;
                    }
                    else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY"))
                    {
                        X(key, body, password);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn entry = new SAn();
                        entry.L = key;
                        entry.p = OTP.sg(VL(key));
                        store.YA(entry);
                    }
                    else if (tag.Equals("SSH2 PUBLIC KEY"))
                    {
                        yA(key, body);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn entry = new SAn();
                        entry.L = key;
                        entry.p = OTP.sg(VL(key));
                        store.YA(entry);
                    }
                    else if (tag.Equals("OPENSSH PRIVATE KEY"))
                    {
                        W(key, body, password);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn entry = new SAn();
                        entry.L = key;
                        entry.p = OTP.sg(VL(key));
                        store.YA(entry);
                    }
                    else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY"))
                    {
                        // Both PKCS#8 labels share one call, and the fourth argument is true only
                        // for the ENCRYPTED PRIVATE KEY label.
                        g(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn entry = new SAn();
                        entry.L = key;
                        entry.p = OTP.sg(VL(key));
                        store.YA(entry);
                        privateKey = key;
                    }
                    else if (tag.Equals("PUBLIC KEY"))
                    {
                        // The body is passed through OTP.W under the same label and then OTP.sl,
                        // so yQ receives text rather than raw bytes.
                        yQ(key, OTP.sl(OTP.W(body, "PUBLIC KEY")));
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 7 : 6);
                        }
                        SAn entry = new SAn();
                        entry.L = key;
                        entry.p = OTP.sg(VL(key));
                        store.YA(entry);
                    }
                    else
                    {
                        string cipher = null;
                        byte[] iv = null;
                        // When present, the DEK-Info header is split on commas. The first field is
                        // the cipher name, and the second, after OTP.sv and OTP.E(8, ...), is the
                        // IV handed to p. Without the header both stay null.
                        if (headerFields != null && OTG.Cm(headerFields, "DEK-Info") != null)
                        {
                            string[] dekInfo = OTP.Q((string) OTG.Cm(headerFields, "DEK-Info"), ",", true);
                            cipher = dekInfo[0];
                            iv = OTP.E(8, OTP.sv(dekInfo[1]));
                        }
                        if (tag.Equals("RSA PRIVATE KEY"))
                        {
                            // p gets the body, password, cipher and IV, and its result replaces
                            // body before Q reads it. The integer given to Q is 1, 2 or 3 for the
                            // RSA, DSA and EC labels.
                            body = p(body, password, cipher, iv, false);
                            Q(key, 1, body);
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                            privateKey = key;
                        }
                        else if (tag.Equals("DSA PRIVATE KEY"))
                        {
                            body = p(body, password, cipher, iv, false);
                            Q(key, 2, body);
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                            privateKey = key;
                        }
                        else if (tag.Equals("EC PRIVATE KEY"))
                        {
                            body = p(body, password, cipher, iv, false);
                            Q(key, 3, body);
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                            privateKey = key;
                        }
                        else if (tag.Equals("RSA PUBLIC KEY"))
                        {
                            yQ(key, OTP.sl(OTP.W(body, "RSA PUBLIC KEY")));
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                        }
                        else if (tag.Equals("DSA PUBLIC KEY"))
                        {
                            yQ(key, OTP.sl(OTP.W(body, "DSA PUBLIC KEY")));
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                        }
                        else if (tag.Equals("EC PUBLIC KEY"))
                        {
                            yQ(key, OTP.sl(OTP.W(body, "EC PUBLIC KEY")));
                            if (storeType != null)
                            {
                                storeType[0] = (isBlob ? 7 : 6);
                            }
                            SAn entry = new SAn();
                            entry.L = key;
                            entry.p = OTP.sg(VL(key));
                            store.YA(entry);
                        }
                        else if (tag.Equals("SECURITY KEY"))
                        {
                            SAk securityKey = new SAk();
                            // The security key is read from the whole input text rather than this
                            // block's body. Its storeType is 22 whether or not the input came from
                            // a file.
                            securityKey.W(text, password);
                            if (storeType != null)
                            {
                                storeType[0] = 22;
                            }
                            SAn entry = new SAn();
                            entry.v = securityKey;
                            entry.p = data;
                            store.YA(entry);
                        }
                        else if (log != null)
                        {
                            log.h("Unknown PEM tag (" + tag + ") was ignored.\r\n");
                        }
                    }
                }
                // The pairing step runs only when there are exactly two blocks holding one
                // certificate and one private key. X builds bytes from the certificate's V.e, the
                // password and the key, and J loads them into the same store, so the store holds
                // the separate entries plus what J adds. With three or more blocks nothing is
                // combined.
                if (tags.h() == 2 && certificate != null && privateKey != null)
                {
                    byte[] combined = X(certificate.V.e, password, privateKey, null);
                    J(store, combined, password);
                    if (storeType != null)
                    {
                        storeType[0] = (isBlob ? 7 : 6);
                    }
                }
                return;
            }
            else if (HX(text))
            {
                data = OTP.g(text);
            }
            // SJq.c gates only the four ASN.1 container attempts. The XML and later attempts run
            // whether it returns true or false.
            if (SJq.c(data, true))
            {
                try
                {
                    SAi pfx = new SAi();
                    pfx.d(data, password);
                    if (storeType != null)
                    {
                        storeType[0] = (isBlob ? 3 : 2);
                    }
                    SAn entry = new SAn();
                    entry.e = pfx;
                    entry.p = data;
                    store.YA(entry);
                    if (log != null)
                    {
                        log.h("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.h("Parsing ASN.1 input data as PFX certificate failed: " + OOT.d(ex) + "\r\n");
                    }
                    // An OOT with code 500 from the PFX parser ends the whole load: storeType gets
                    // a PFX code, no entry is added, and every later format is skipped. Any other
                    // failure falls through to the X509 attempt on the same bytes.
                    if (ex is OOT && ((OOT) ex).X() == 500)
                    {
                        if (storeType != null)
                        {
                            storeType[0] = (isBlob ? 3 : 2);
                        }
                        return;
                    }
                }
                try
                {
                    SAY cert = new SAY(data);
                    if (storeType != null)
                    {
                        storeType[0] = (isBlob ? 7 : 6);
                    }
                    SAn entry = new SAn();
                    entry.K = cert;
                    entry.p = OTP.W(data, "CERTIFICATE");
                    store.YA(entry);
                    if (log != null)
                    {
                        log.h("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.h("Parsing ASN.1 input data as X509 certificate failed: " + OOT.d(ex) + "\r\n");
                    }
                }
                try
                {
                    SAC pkcs7 = new SAC();
                    pkcs7.L(data);
                    if (storeType != null)
                    {
                        storeType[0] = (isBlob ? 12 : 11);
                    }
                    SAn entry = new SAn();
                    entry.A = pkcs7;
                    entry.p = data;
                    store.YA(entry);
                    if (log != null)
                    {
                        log.h("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.h("Parsing ASN.1 input data as P7B certificate failed: " + OOT.d(ex) + "\r\n");
                    }
                }
                try
                {
                    // BCFKS is tried last among the ASN.1 formats and is the only one besides PFX
                    // that receives the password.
                    SAT bcfks = new SAT();
                    bcfks.h(data, password);
                    if (storeType != null)
                    {
                        storeType[0] = (isBlob ? 21 : 20);
                    }
                    SAn entry = new SAn();
                    entry.Q = bcfks;
                    entry.p = data;
                    store.YA(entry);
                    if (log != null)
                    {
                        log.h("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                    }
                    return;
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.h("Parsing ASN.1 input data as BCFKS certificate failed: " + OOT.d(ex) + "\r\n");
                    }
                }
            }
            try
            {
                // y fills certificates and keys from the text. storeType is written as soon as y
                // returns, before the loops add the entries.
                y(text, certificates, keys);
                if (storeType != null)
                {
                    storeType[0] = isBlob ? 17 : 16;
                }
                for (int i = 0; i < certificates.h(); i++)
                {
                    SAn entry = new SAn();
                    entry.K = (SAY) certificates.p(i);
                    // Here p comes from the certificate's own F() bytes through OTP.W, not from a
                    // PEM body.
                    entry.p = OTP.W(entry.K.F(), "CERTIFICATE");
                    store.YA(entry);
                }
                for (int i = 0; i < keys.h(); i++)
                {
                    SAn entry = new SAn();
                    entry.L = (SAE) keys.p(i);
                    entry.p = OTP.sg(VL(entry.L));
                    store.YA(entry);
                }
                if (log != null)
                {
                    log.h("Successfully parsed ASCII input data as XML.\r\n");
                }
                return;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.h("Parsing input data as XML failed: " + OOT.d(ex) + "\r\n");
                }
            }
            try
            {
                SAE key = new SAE();
                s(key, text, password);
                if (storeType != null)
                {
                    storeType[0] = isBlob ? 15 : 14;
                }
                SAn entry = new SAn();
                entry.L = key;
                entry.p = OTP.sg(VL(key));
                store.YA(entry);
                if (log != null)
                {
                    log.h("Successfully parsed ASCII input data as PPK.\r\n");
                }
                return;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.h("Parsing input data as PPK failed: " + OOT.d(ex) + "\r\n");
                }
                // A PPK failure whose message equals SAB.l stops all further attempts, with
                // storeType set to a PPK code and no entry added. Any other message lets the JWK
                // attempt run.
                if (OOT.d(ex).Equals(SAB.l))
                {
                    if (storeType != null)
                    {
                        storeType[0] = isBlob ? 15 : 14;
                    }
                    return;
                }
            }
            try
            {
                SAE key = new SAE();
                yV(key, text);
                if (storeType != null)
                {
                    storeType[0] = isBlob ? 19 : 18;
                }
                SAn entry = new SAn();
                entry.L = key;
                entry.p = OTP.sg(VL(key));
                store.YA(entry);
                if (log != null)
                {
                    log.h("Successfully parsed ASCII input data as JWK.\r\n");
                }
                return;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.h("Parsing input data as JWK failed: " + OOT.d(ex) + "\r\n");
                }
            }
            try
            {
                SAE key = new SAE();
                yH(key, text);
                if (storeType != null)
                {
                    storeType[0] = isBlob ? 10 : 13;
                }
                SAn entry = new SAn();
                entry.L = key;
                entry.p = OTP.sg(VL(key));
                store.YA(entry);
                if (log != null)
                {
                    log.h("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
                }
                return;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.h("Parsing input data as OpenSSH public key failed: " + OOT.d(ex) + "\r\n");
                }
            }
            try
            {
                SAE key = new SAE();
                // yA is the routine used for SSH2 PUBLIC KEY bodies, here applied to all of data.
                // data holds the decoded bytes when HX accepted the text.
                yA(key, data);
                if (storeType != null)
                {
                    storeType[0] = isBlob ? 10 : 13;
                }
                SAn entry = new SAn();
                entry.L = key;
                entry.p = OTP.sg(VL(key));
                store.YA(entry);
                if (log != null)
                {
                    log.h("Successfully parsed ASCII input data as SSH public key without header.\r\n");
                }
                return;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.h("Parsing input data as SSH public key without header failed: " + OOT.d(ex) + "\r\n");
                }
            }
            // Reaching this point throws nothing. The caller sees storeType still 0 and no entries
            // added by this call.
            if (log != null)
            {
                log.h("All attempts to parse the input data failed.\n");
            }
        }

        /// <summary>
        /// Returns true only when the text is a run of base64 characters, ignoring what yZ skips at
        /// both ends, and the count including up to two '=' is a positive multiple of 4. Inner
        /// whitespace is allowed only in runs that contain a line break. So "QUJD\r\nREVG" counts 8
        /// and passes, "QUJD REVG" fails on the lone space, and "QUI" fails because 3 is not a
        /// multiple of 4. URL-safe '-' and '_' are rejected.
        /// </summary>
        public static bool HX(string text)
        {
            int pos = 0;
            int length = text.Length;
            char ch = ' ';
            pos = yZ(text, pos);
            // Empty text, or text wholly skipped by yZ, is rejected before counting.
            if (pos >= length)
            {
                return false;
            }
            int count = 0;
            while (true)
            {
                while (pos < length)
                {
                    ch = text[pos];
                    bool isBase64 = ch == '/' || ch == '+'
                        || (ch >= '0' && ch <= '9')
                        || (ch >= 'a' && ch <= 'z')
                        || (ch >= 'A' && ch <= 'Z');
                    if (!isBase64)
                    {
                        break;
                    }
                    pos++;
                    count++;
                }
                // Reaching the end inside a base64 run leaves the loop with the count so far.
                if (pos >= length)
                {
                    break;
                }
                if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
                {
                    bool lineBreak = false;
                    while (pos < length && (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n'))
                    {
                        lineBreak = (lineBreak || ch == '\r' || ch == '\n');
                        pos++;
                        if (pos < length)
                        {
                            ch = text[pos];
                        }
                    }
                    // Whitespace that runs to the end of the text is accepted as trailing.
                    if (pos >= length)
                    {
                        break;
                    }
                    if (!lineBreak)
                    {
                        return false;
                    }
                }
                else
                {
                    // Any character other than base64, whitespace or '=' rejects the text. The
                    // first '=' ends the body, so only one more '=' is counted after it. For
                    // example, "QU==" counts 4 and passes, while "QU=A" stops at count 3 and
                    // fails.
                    if (ch != '=')
                    {
                        return false;
                    }
                    pos++;
                    count++;
                    if (pos < length && text[pos] == '=')
                    {
                        pos++;
                        count++;
                    }
                    break;
                }
            }
            pos = yZ(text, pos);
            return pos >= length && count > 0 && count % 4 == 0;
        }

        /// <summary>
        /// Maps a storeType code to a format name. Each file/blob pair that q writes maps to the
        /// same name, so the name cannot tell them apart. Any code without a case, including 22
        /// from the SECURITY KEY branch, yields "Unknown".
        /// </summary>
        public static string Hp(int storeType)
        {
            switch (storeType)
            {
                case 0:
                    return "User";
                case 1:
                    return "Machine";
                case 2:
                    return "PFX";
                case 3:
                    return "PFX";
                case 4:
                    return "JKS";
                case 5:
                    return "JKS";
                case 6:
                    return "PEM";
                case 7:
                    return "PEM";
                case 8:
                    return "Public Key";
                case 9:
                    return "Public Key";
                case 11:
                    return "P7B";
                case 12:
                    return "P7B";
                case 10:
                    return "SSH Public Key";
                case 13:
                    return "SSH Public Key";
                case 14:
                    return "PPK";
                case 15:
                    return "PPK";
                case 16:
                    return "XML";
                case 17:
                    return "XML";
                case 18:
                    return "JWK";
                case 19:
                    return "JWK";
                case 20:
                    return "BCFKS";
                case 21:
                    return "BCFKS";
                case 99:
                    return "Auto";
            }
            return "Unknown";
        }

        /// <summary>
        /// Cuts text at each "-----BEGIN CERTIFICATE-----" marker. Each time a marker is found
        /// after start, OTP.yy(text, start, index) records the piece before it and start moves to
        /// the marker; OTP.oh records the rest at the end. Text with no marker, even empty text,
        /// comes back as one piece.
        /// </summary>
        public static string[] HR(string text)
        {
            OTq parts = new OTq();
            int start = 0;
            int index = 0;
            while (true)
            {
                index = text.IndexOf("-----BEGIN CERTIFICATE-----", index, StringComparison.Ordinal);
                // A marker found exactly at start, such as one at position 0, adds nothing.
                // index++ then moves the search past it so the same marker is not found again.
                if (index > start)
                {
                    parts.X(OTP.yy(text, start, index));
                    start = index;
                }
                else if (index < 0)
                {
                    // start only ever holds 0 or a found index, so the final piece is always
                    // added.
                    if (start >= 0)
                    {
                        parts.X(OTP.oh(text, start));
                    }
                    break;
                }
                index++;
            }
            return parts.i();
        }

        /// <summary>
        /// Fetches the URL with GET, following redirects, and reads the body in 4096-byte chunks
        /// until Read returns 0. A non-200 status gives an empty array. Every exception is caught,
        /// so a failed request yields empty bytes and a failure mid-read yields what was read so
        /// far. The response is closed in finally whenever one was obtained.
        /// </summary>
        private static byte[] DownloadCrl(string url)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            try
            {
                request = (HttpWebRequest) WebRequest.Create(url);
                request.Method = "GET";
                request.AllowAutoRedirect = true;
                response = (HttpWebResponse) request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    System.IO.Stream stream = response.GetResponseStream();
                    byte[] chunk = new byte[4096];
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
                if (response != null)
                {
                    response.Close();
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Runs the same checks as e with revocation checking turned off.
        /// </summary>
        public static uint p(SAO certificate, SJE chain, string trustedCertificates, string purpose, int flags, string serverName, string signatureAlgorithms, string[] errors, string[] status)
        {
            uint result = e(certificate, chain, trustedCertificates, purpose, flags, serverName, signatureAlgorithms, errors, status, false);
            return result;
        }

        /// <summary>
        /// Returns a status code and writes a message to status[0], and to errors[0] for unexpected
        /// exceptions; both arrays need at least one element. Checks run in order: validity period,
        /// chain validation, optional CRL checks, server name, then signature algorithm. A failed
        /// validity check skips chain and server-name checks. The signature check always runs and
        /// can replace any earlier result with 280.
        /// </summary>
        public static uint e(SAO certificate, SJE chain, string trustedCertificates, string purpose, int flags, string serverName, string signatureAlgorithms, string[] errors, string[] status, bool checkRevocation)
        {
            uint result = SEz.dxd;
            status[0] = "OK";
            // Flags bit value 1 skips the validity check. The same flags are also passed to the
            // Sqn validator.
            if ((flags & 1) == 0)
            {
                int validity = certificate.PE();
                if (validity != 0)
                {
                    status[0] = "A required certificate is not within its validity period.";
                    result = SEz.dxe;
                }
            }
            // Chain entries are strings joined with CRLF. With one entry or none, the leaf
            // certificate itself is validated instead of a chain object.
            string chainText = "";
            for (int i = 0; i < chain.h(); i++)
            {
                if (chainText.Length > 0)
                {
                    chainText += "\r\n";
                }
                chainText += (string) chain.p(i);
            }
            try
            {
                Sqn validator = new Sqn();
                SAO chainCert = certificate;
                if (chain.h() > 1 && chainText.Length > 0)
                {
                    // The combined chain takes the leaf's PF() as its last constructor argument,
                    // while trusted roots below use "*".
                    chainCert = new SAO(9, chainText, "", certificate.PF());
                }
                if (result == SEz.dxd)
                {
                    // Without trusted certificates text, validator.X is never called and d runs
                    // with no roots added through X.
                    if (!OTP.sR(trustedCertificates))
                    {
                        string[] trusted = SAB.HR(trustedCertificates);
                        SJE trustedList = new SJE();
                        for (int i = 0; i < trusted.Length; i++)
                        {
                            SAO trustedCert = new SAO(7, trusted[i], "", "*");
                            trustedList.Add(trustedCert);
                        }
                        validator.X(trustedList);
                    }
                    // Any nonzero value from d maps to dxf, and the specific value is not kept.
                    if (validator.d(chainCert, purpose, flags) != 0)
                    {
                        result = SEz.dxf;
                        status[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                    }
                    // Revocation runs even after d reported an untrusted root. It walks the leaf,
                    // then chain entries from position 1, then each trusted root. The first OOT
                    // thrown has its code and message overwrite the result.
                    if (checkRevocation)
                    {
                        try
                        {
                            SAB.CheckRevocation(certificate, 0, chainCert, chain, trustedCertificates);
                            for (int i = 1; i < chain.h(); i++)
                            {
                                SAO chainEntry = new SAO(9, (string) chain.p(i), "", "*");
                                SAB.CheckRevocation(chainEntry, i, chainCert, chain, trustedCertificates);
                            }
                            if (!OTP.sR(trustedCertificates))
                            {
                                string[] trusted = SAB.HR(trustedCertificates);
                                for (int i = 0; i < trusted.Length; i++)
                                {
                                    SAO chainEntry = new SAO(9, trusted[i], "", "*");
                                    SAB.CheckRevocation(chainEntry, i, chainCert, chain, trustedCertificates);
                                }
                            }
                        }
                        catch (OOT revocationError)
                        {
                            result = (uint) revocationError.X();
                            status[0] = revocationError.N();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors[0] = "Error verifying certificate chain: " + OOT.d(ex);
                result = 275;
            }
            // The name check runs only when everything so far passed and a name was given. It
            // passes if SEz.Ht matches the name against PF() or SEz.He matches it against Pb().
            if (result == SEz.dxd && !OTP.sR(serverName) && (!SEz.Ht(certificate.PF(), serverName) && !SEz.He(certificate.Pb(), serverName)))
            {
                result = 275;
                status[0] = "Server name does not match server certificate";
            }
            // Whenever a list is given, each recognised name from iy() is turned into a hash and
            // key-type pair and checked by Od against the list. For example, "RSA_SHA256RSA" is
            // checked as sha256 with rsa. An unlisted name or an unsupported pair returns 280 at
            // once, overriding any earlier result.
            if (!OTP.sR(signatureAlgorithms) && certificate != null && certificate.iy() != null)
            {
                string algorithm = certificate.iy().Trim();
                bool supported = true;
                if (OTP.oo(algorithm, "sha1RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha1", "rsa");
                }
                else if (OTP.oo(algorithm, "DATA_STRUCTURE"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha1", "dsa");
                }
                else if (OTP.oo(algorithm, "dsa-with-sha256"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha256", "dsa");
                }
                else if (OTP.oo(algorithm, "RSA_MD5"))
                {
                    supported = SAB.Od(signatureAlgorithms, "md5", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_MD5RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "md5", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_SHA1RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha1", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_SHA256RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha256", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_SHA384RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha384", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_SHA512RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha512", "rsa");
                }
                else if (OTP.oo(algorithm, "RSA_SHA224RSA"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha224", "rsa");
                }
                else if (OTP.oo(algorithm, "ECDSA_SHA1"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha1", "ecdsa");
                }
                else if (OTP.oo(algorithm, "ECDSA_SHA224"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha224", "ecdsa");
                }
                else if (OTP.oo(algorithm, "ECDSA_SHA256"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha256", "ecdsa");
                }
                else if (OTP.oo(algorithm, "ECDSA_SHA384"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha384", "ecdsa");
                }
                else if (OTP.oo(algorithm, "ECDSA_SHA512"))
                {
                    supported = SAB.Od(signatureAlgorithms, "sha512", "ecdsa");
                }
                else
                {
                    status[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
                    return 280;
                }
                if (!supported)
                {
                    status[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + signatureAlgorithms;
                    return 280;
                }
            }
            return result;
        }

        /// <summary>
        /// Throws OOT with code 280 when a CRL's signature fails against the issuer found for it,
        /// or when the CRL lists this certificate's serial. It returns normally when the
        /// certificate has no http or https CRL URL or none of its CRLs lists the serial.
        /// </summary>
        private static void CheckRevocation(SAO certificate, int index, SAO chainCert, SJE chain, string trustedCertificates)
        {
            SJE crlUrls = certificate.PL();
            for (int i = 0; i < crlUrls.h(); i++)
            {
                string url = ((string) crlUrls.p(i)).Trim();
                if (!url.StartsWith("http://", StringComparison.Ordinal) && !url.StartsWith("https://", StringComparison.Ordinal))
                {
                    continue;
                }
                SAu crl = new SAu();
                // The downloaded bytes, possibly empty, go straight to crl.i. An exception from it
                // that is not an OOT reaches e's outer catch and gives 275.
                crl.i(SAB.DownloadCrl(url));
                SAO issuer = null;
                // The issuer is searched among the chain certificates from position index onward,
                // comparing crl.M with AF of each candidate's PF(). The trusted roots are searched
                // only when the chain gave no match.
                if (chain.h() > 1)
                {
                    SAO[] chainCerts = chainCert.E();
                    int k = index;
                    while (k < chainCerts.Length)
                    {
                        SAO candidate = chainCerts[k];
                        string subject = SAB.AF(candidate.PF());
                        if (crl.M.Equals(subject))
                        {
                            issuer = candidate;
                            break;
                        }
                        k++;
                    }
                }
                if (issuer == null && !OTP.sR(trustedCertificates))
                {
                    string[] trusted = SAB.HR(trustedCertificates);
                    int k = 0;
                    while (k < trusted.Length)
                    {
                        SAO candidate = new SAO(7, trusted[k], "", "*");
                        string subject = SAB.AF(candidate.PF());
                        if (crl.M.Equals(subject))
                        {
                            issuer = candidate;
                            break;
                        }
                        k++;
                    }
                }
                // SAB.E checks crl.f, crl.x and crl.v against the found issuer. A false result
                // throws before any serial is compared.
                if (issuer != null && !SAB.E(crl.f, crl.x, crl.v, issuer))
                {
                    throw new OOT(280, "Server CRL cert signature mismatched.");
                }
                // A CRL with no revoked entries ends the check for this URL, and the next URL is
                // still processed.
                if (crl.h.h() == 0)
                {
                    continue;
                }
                // The serial from ib() is turned into bytes by OTP.sB and compared by yn with each
                // revoked serial. crl.D at the same position supplies the date for the message, so
                // crl.h and crl.D are parallel lists.
                byte[] serial = OTP.sB(certificate.ib());
                for (int revoked = 0; revoked < crl.h.h(); revoked++)
                {
                    if (SAB.yn((byte[]) crl.h.p(revoked), serial))
                    {
                        throw new OOT(280, "The certificate was revoked. The revocation date is: " + crl.D.p(revoked));
                    }
                }
            }
        }
    }
}
