/*
 * Turns text and DER encodings into key material: it creates fresh key pairs by algorithm name,
 * reads algorithm OIDs from public and private key encodings, builds certificate chains, and
 * parses explicit EC parameters, XML key values, PEM blocks and PuTTY key files. Key kinds carry
 * the same integer codes everywhere: 1 RSA, 2 DSA, 3 ECDSA, 4 Edwards curves, and 0 from
 * GetKeyTypeFromOid for anything unknown. For PEM input, ParsePemBlocks is a line-by-line state
 * machine built on ReadLine, IsBase64Line and ParseHeaders, and it calls ExtractPemBlock to
 * rebuild a block given on a single line. The two OID readers return an empty string instead of
 * throwing, and that result maps to key type 0.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryEngine {
    internal sealed partial class KeyParser {
        /// <summary>
        /// Selects the branch from the algorithm name and records the kind in result.x, using the
        /// same codes that GetKeyTypeFromOid returns for the matching OIDs. Only the field for that
        /// kind (i, M, S or H) is filled. Names that match no branch, or that have a known prefix
        /// but no known curve, throw CryptographicException.
        /// </summary>
        public static KeyContainer CreateKeyForAlgorithm(string algorithmName, int keySize) {
            KeyContainer result = new KeyContainer();
            AsymmetricAlgorithm algorithm;
            if (AsciiBytes.ey(algorithmName, "RSA")) {
                algorithm = AsymmetricKeys.r("RSA");
                AsymmetricKeys.H(algorithm, keySize);
                RSAParameters rsaParameters = (RSAParameters)AsymmetricKeys.O(algorithm, true);
                result.x = 1;
                result.i = rsaParameters;
            } else if (AsciiBytes.ey(algorithmName, "DSA")) {
                algorithm = AsymmetricKeys.r("DSA");
                AsymmetricKeys.H(algorithm, keySize);
                DSAParameters dsaParameters = (DSAParameters)AsymmetricKeys.O(algorithm, true);
                result.x = 2;
                result.M = dsaParameters;
            } else if (algorithmName.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal)) {
                int curve;
                if (AsciiBytes.ey(algorithmName, "ECDSA_P256")) {
                    curve = 0;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_P384")) {
                    curve = 1;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_P521")) {
                    curve = 2;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_secp256k1")) {
                    curve = 10;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_secp224k1")) {
                    curve = 9;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_secp192k1")) {
                    curve = 8;
                } else if (AsciiBytes.ey(algorithmName, "ECDSA_secp160k1")) {
                    curve = 7;
                } else {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                // The curve code chosen above is passed to p on the algorithm object before its
                // parameters are read with O.
                algorithm = AsymmetricKeys.r("ECDSA");
                ((IEcCurveSelector)algorithm).p(curve);
                EcDomainWriter ecParameters = (EcDomainWriter)AsymmetricKeys.O(algorithm, true);
                result.x = 3;
                result.S = ecParameters;
            } else if (algorithmName.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal)) {
                int curve;
                if (AsciiBytes.ey(algorithmName, "Ed25519")) {
                    curve = 3;
                } else if (AsciiBytes.ey(algorithmName, "Ed448")) {
                    curve = 4;
                } else {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                algorithm = AsymmetricKeys.r("ECDSA");
                ((IEcCurveSelector)algorithm).p(curve);
                EcDomainWriter edParameters = (EcDomainWriter)AsymmetricKeys.O(algorithm, true);
                result.x = 4;
                result.H = edParameters;
            } else {
                throw new CryptographicException("Unsupported public key algorithm.");
            }
            return result;
        }
        /// <summary>
        /// Walks the start of a SubjectPublicKeyInfo: an outer SEQUENCE (tag 48) whose first
        /// element is the AlgorithmIdentifier SEQUENCE, whose first element must be an OBJECT
        /// IDENTIFIER (tag 6). Any shape mismatch, and any exception while reading, produces "".
        /// </summary>
        public static string ReadSubjectPublicKeyOid(byte[] data) {
            try {
                AsnReader reader = new AsnReader(data);
                reader.QF();
                if (reader.Qm() > 0 && reader.oD(0).ber == 48) {
                    reader.oD(0).QF();
                    if (reader.oD(0).Qm() > 0 && reader.oD(0).oD(0).ber == 6) {
                        return reader.oD(0).oD(0).Qu();
                    }
                }
            } catch (Exception) {
                // ignore
            }
            return "";
        }
        /// <summary>
        /// A PKCS#8 PrivateKeyInfo starts with a version INTEGER (tag 2) followed by the
        /// AlgorithmIdentifier SEQUENCE (tag 48), so both tags must match before the OID (tag 6) is
        /// read from element 1. Mismatches and exceptions give "".
        /// </summary>
        public static string ReadPkcs8AlgorithmOid(byte[] data) {
            try {
                AsnReader reader = new AsnReader(data);
                reader.QF();
                if (reader.Qm() >= 2 && reader.oD(0).ber == 2 && reader.oD(1).ber == 48) {
                    reader.oD(1).QF();
                    if (reader.oD(1).Qm() > 0 && reader.oD(1).oD(0).ber == 6) {
                        return reader.oD(1).oD(0).Qu();
                    }
                }
            } catch (Exception) {
                // ignore
            }
            return "";
        }
        /// <summary>
        /// Maps the standard OIDs for rsaEncryption, id-dsa, id-ecPublicKey, Ed25519 and Ed448 to
        /// codes 1 to 4, and Ed25519 and Ed448 share code 4. Any other string, including the ""
        /// from the readers above, yields 0. Comparison is exact, and a null oid throws.
        /// </summary>
        public static int GetKeyTypeFromOid(string oid) {
            int keyType = 0;
            if (oid.Equals("1.2.840.113549.1.1.1")) {
                keyType = 1;
            } else if (oid.Equals("1.2.840.10040.4.1")) {
                keyType = 2;
            } else if (oid.Equals("1.2.840.10045.2.1")) {
                keyType = 3;
            } else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
                keyType = 4;
            } else {
                keyType = 0;
            }
            return keyType;
        }
        /// <summary>
        /// The chain always starts with the given certificate, and each later entry is a candidate
        /// whose St-normalised DP value equals the current certificate's St-normalised DN value and
        /// for which d accepts the two Dm values. That match then becomes the current certificate,
        /// so the chain grows one link per pass of the outer loop.
        /// </summary>
        public static void BuildCertificateChain(ByteStream certificate, string caCertificates, LinkCollection chain) {
            chain.Add(certificate);
            if (AsciiBytes.uT(caCertificates)) {
                return;
            }
            string[] entries = yh(caCertificates);
            LinkCollection candidates = new LinkCollection();
            for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++) {
                // Each entry from yh becomes a ByteStream candidate. A candidate appears in the
                // chain only if some pass matches it.
                ByteStream entry = new ByteStream(7, entries[entryIndex], "", "*");
                candidates.Add(entry);
            }
            ByteStream current = certificate;
            while (true) {
                string issuer = St(current.DN());
                int index;
                // The scan stops at the first match, so when several candidates qualify, list
                // order decides which one becomes the next link.
                for (index = 0; index < candidates.u(); index++) {
                    ByteStream candidate = (ByteStream)candidates.M(index);
                    try {
                        if (St(candidate.DP()).Equals(issuer) && d(current.Dm(), candidate.Dm())) {
                            current = candidate;
                            chain.Add(candidate);
                            break;
                        }
                    } catch (CryptographicException) {
                        // The break leaves index below the candidate count. The code after the
                        // loop then calls v on that index and starts another pass, just as it does
                        // for a match, except that nothing is added to the chain.
                        break;
                    }
                }
                // The outer loop ends only when a full scan finds no match. Calling v on the
                // matched index between passes is what lets later passes look at the remaining
                // candidates.
                if (index < candidates.u()) { candidates.v(index); } else break;
            }
        }
        /// <summary>
        /// Two nulls count as equal and exactly one null as unequal. Otherwise both arrays are read
        /// as positive big integers (sign 1), and those values are compared rather than the raw
        /// arrays.
        /// </summary>
        public static bool BytesEqual(byte[] first, byte[] second) {
            bool equal;
            if (first == null && second == null) {
                equal = true;
            } else if (first == null || second == null) {
                equal = false;
            } else {
                BigIntegerValue firstValue = new BigIntegerValue(1, first);
                BigIntegerValue secondValue = new BigIntegerValue(1, second);
                equal = firstValue.Equals(secondValue);
            }
            return equal;
        }
        /// <summary>
        /// The reads follow the field order of explicit elliptic-curve domain parameters: a leading
        /// integer, the field (type skipped by QC, then the prime), the curve coefficients a and b
        /// with an optional seed, the base point, the order and an optional cofactor. Malformed
        /// input is not caught here, so reader exceptions reach the caller.
        /// </summary>
        public static EcCurveParameters ParseEcKey(byte[] data) {
            EcCurveParameters result = null;
            AsnReader reader = new AsnReader(data);
            reader.Z();
            AsnReader fieldReader = new AsnReader(reader.QL());
            fieldReader.QC();
            BigIntegerValue prime = new BigIntegerValue(1, fieldReader.QL());
            EcFieldIdentifier field = new EcFieldIdentifier(prime);
            AsnReader curveReader = new AsnReader(reader.QL());
            BigIntegerValue a = new BigIntegerValue(1, curveReader.QL());
            BigIntegerValue b = new BigIntegerValue(1, curveReader.QL());
            byte[] seed = null;
            // The seed is read only when p on the curve reader is false, so a curve without a seed
            // gives a null seed.
            if (!curveReader.p()) {
                seed = curveReader.QA();
            }
            EcFieldParameters curve = new EcFieldParameters(field, a, b, seed);
            byte[] point = reader.QL();
            // The base point must be in uncompressed form, with a 0x04 lead byte followed by X and
            // Y of equal length. For a 65-byte P-256 point, (65 - 1) / 2 = 32, so X is bytes 1 to
            // 32 and Y is bytes 33 to 64.
            int coordinateLength = (point.Length - 1) / 2;
            byte[] x = new byte[coordinateLength];
            byte[] y = new byte[coordinateLength];
            if (point[0] == 4) {
                SystemUtil.CopyArray(point, 1, x, 0, coordinateLength);
                SystemUtil.CopyArray(point, 1 + coordinateLength, y, 0, coordinateLength);
            } else {
                throw new CodecException("Unsupported ECPoint format.");
            }
            EcPoint generator = new EcPoint(new BigIntegerValue(1, x), new BigIntegerValue(1, y));
            BigIntegerValue order = new BigIntegerValue(1, reader.QL());
            // The cofactor defaults to 1 when p on the outer reader shows that no further element
            // follows the order.
            int cofactor = 1;
            if (!reader.p()) {
                cofactor = reader.Z();
            }
            result = new EcCurveParameters(curve, generator, order, cofactor);
            return result;
        }
        /// <summary>
        /// Accepts XML only if it contains one of the three element names somewhere, then walks the
        /// parsed tree with pending as a stack. Found certificates and keys are appended to the
        /// caller's collections, and the method throws CodecException 271 when nothing usable is
        /// found.
        /// </summary>
        public static void ParseXmlKey(string xml, LinkCollection certificates, LinkCollection keys) {
            if ((xml.IndexOf("DSAKeyValue", StringComparison.Ordinal) >= 0) || (xml.IndexOf("RSAKeyValue", StringComparison.Ordinal) >= 0) || (xml.IndexOf("X509Data", StringComparison.Ordinal) >= 0)) {
                HtmlParser parser = new HtmlParser(null, new object());
                parser.Tp(true);
                parser.yz(xml);
                LinkCollection pending = new LinkCollection();
                if (parser.cdy != null) { pending.Add(parser.cdy); }
                while (pending.u() > 0) {
                    // Taking the last element makes this a depth-first walk. Children are pushed
                    // in document order, so siblings are visited last to first, and the output
                    // collections fill in that reversed order.
                    XmlNodeElement node = (XmlNodeElement)pending.M(pending.u() - 1);
                    pending.v(pending.u() - 1);
                    // A recognised X509Data, RSAKeyValue or DSAKeyValue node is consumed whole,
                    // and its children are never pushed. So a key value nested inside another
                    // recognised node is not found.
                    if (node.f("X509Data")) {
                        XmlNodeElement certificateNode = node.X("X509Certificate");
                        if (certificateNode != null) {
                            certificates.Add(new CertificateEntry(AsciiBytes.n(certificateNode.M())));
                        }
                    } else if (node.f("RSAKeyValue")) {
                        // Each recognised child element fills the RSAParameters member of the same
                        // name with AsciiBytes.n of its text. Unknown children are ignored, and
                        // missing ones leave their member unset, so a public-only key with just
                        // Modulus and Exponent still gets added.
                        KeyContainer key = new KeyContainer();
                        key.x = 1;
                        for (int index = 0; index < node.v(); index++) {
                            XmlNodeElement child = node.B(index);
                            if (child.f("Modulus")) {
                                key.i.Modulus = AsciiBytes.n(child.M());
                            } else if (child.f("Exponent")) {
                                key.i.Exponent = AsciiBytes.n(child.M());
                            } else if (child.f("D")) {
                                key.i.D = AsciiBytes.n(child.M());
                            } else if (child.f("P")) {
                                key.i.P = AsciiBytes.n(child.M());
                            } else if (child.f("Q")) {
                                key.i.Q = AsciiBytes.n(child.M());
                            } else if (child.f("DP")) {
                                key.i.DP = AsciiBytes.n(child.M());
                            } else if (child.f("DQ")) {
                                key.i.DQ = AsciiBytes.n(child.M());
                            } else if (child.f("InverseQ")) {
                                key.i.InverseQ = AsciiBytes.n(child.M());
                            }
                        }
                        keys.Add(key);
                    } else if (node.f("DSAKeyValue")) {
                        // Same as the RSA case, using DSAParameters members P, Q, G, Y and X and
                        // type code 2.
                        KeyContainer key = new KeyContainer();
                        key.x = 2;
                        for (int index = 0; index < node.v(); index++) {
                            XmlNodeElement child = node.B(index);
                            if (child.f("P")) {
                                key.M.P = AsciiBytes.n(child.M());
                            } else if (child.f("Q")) {
                                key.M.Q = AsciiBytes.n(child.M());
                            } else if (child.f("G")) {
                                key.M.G = AsciiBytes.n(child.M());
                            } else if (child.f("Y")) {
                                key.M.Y = AsciiBytes.n(child.M());
                            } else if (child.f("X")) {
                                key.M.X = AsciiBytes.n(child.M());
                            }
                        }
                        keys.Add(key);
                    } else {
                        for (int index = 0; index < node.v(); index++) {
                            pending.Add(node.B(index));
                        }
                    }
                }
                // Finding the marker text is not enough: if the walk produced no certificate and
                // no key, for example because the markers appeared only inside text content, the
                // same error is raised as for unknown XML.
                if ((certificates.u() <= 0) && (keys.u() <= 0)) {
                    throw new CodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
                }
            } else {
                throw new CodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
            }
        }
        /// <summary>
        /// Returns the first entry whose subject matches name exactly, directly or after St
        /// normalisation, as checked by h. Failing that, it returns the first entry whose subject
        /// contains name ignoring case, or -1. Null entries are skipped.
        /// </summary>
        public static int FindCertificateIndex(LinkCollection certificates, string name) {
            if (certificates.u() == 0) {
                return -1;
            }
            int partialMatch = -1;
            for (int index = 0; index < certificates.u(); index++) {
                if (certificates.M(index) == null) {
                    continue;
                }
                CertificateChoice choice = (CertificateChoice)certificates.M(index);
                string subject = u(choice.x.k.F.O);
                // A null, empty or "*" name selects the first non-null entry. This check sits
                // inside the loop, so leading null entries are passed over before it returns.
                if (name == null || name.Length == 0 || name.Equals("*")) {
                    return index;
                }
                if (h(subject, name) || h(St(subject), St(name))) {
                    return index;
                }
                // A substring match is only remembered, because a later exact match still wins.
                // With subject "CN=Test Server" and name "test", this entry becomes the fallback
                // unless some later subject matches exactly.
                if ((partialMatch < 0) && (subject.ToLower(CultureInfo.InvariantCulture).Contains(name.ToLower(CultureInfo.InvariantCulture)) || St(subject).ToLower(CultureInfo.InvariantCulture).Contains(St(name.ToLower(CultureInfo.InvariantCulture))))) {
                    partialMatch = index;
                }
            }
            return partialMatch;
        }
        /// <summary>
        /// Copies the text from start up to the next CR or LF into line[0] and returns the index
        /// just past the line break. CRLF counts as a single break. For "ab\r\ncd" with start 0,
        /// end stops at 2, line[0] is "ab" and 4 is returned. At the end of the text, the returned
        /// index equals text.Length.
        /// </summary>
        private static int ReadLine(string text, int start, string[] line) {
            line[0] = "";
            int end = start;
            while (end < text.Length && text[end] != '\r' && text[end] != '\n') {
                end++;
            }
            line[0] = AsciiBytes.rN(text, start, end);
            int next;
            if (end + 1 < text.Length && text[end] == '\r' && text[end + 1] == '\n') {
                next = end + 2;
            } else if (end < text.Length) {
                next = end + 1;
            } else {
                next = end;
            }
            return next;
        }
        /// <summary>
        /// Accepts only the base64 alphabet, with "=" allowed only as the final character or as a
        /// final "==". So "QQ==" passes and "Q=Q" fails. An empty line returns true, which the PEM
        /// parser depends on when it meets blank lines.
        /// </summary>
        private static bool IsBase64Line(string line) {
            for (int index = 0; index < line.Length; index++) {
                char current = line[index];
                bool invalid;
                if (current == '/' || current == '+' || (current >= '0' && current <= '9') || (current >= 'a' && current <= 'z')) {
                    invalid = false;
                } else {
                    invalid = current < 'A' || current > 'Z';
                }
                if (invalid) {
                    if (current == '=' && index + 1 == line.Length) {
                        return true;
                    }
                    if (current == '=' && index + 2 == line.Length && line[index + 1] == '=') {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }
        private static int SkipWhitespace(string text, int position) {
            while (position < text.Length && (text[position] == ' ' || text[position] == '\t' || text[position] == '\r' || text[position] == '\n')) {
                position++;
            }
            return position;
        }
        /// <summary>
        /// Expects CRLF-separated "Name: value" lines, the form that ParsePemBlocks builds. A
        /// backslash directly before CRLF joins the next line onto the value, and the backslash is
        /// dropped. Returns null rather than an empty table when no header was found.
        /// </summary>
        private static Hashtable ParseHeaders(string text) {
            Hashtable headers = new Hashtable();
            if (text != null && text.Length > 0) {
                int position = 0;
                // The loop continues only while a colon lies at or after position, so trailing
                // text without a colon is ignored.
                while (position < text.Length && text.IndexOf(':', position) > 0) {
                    string name = "";
                    string value = "";
                    while (text[position] != ':') {
                        name = name + text[position];
                        position++;
                    }
                    position++;
                    while (position < text.Length && text[position] == ' ') {
                        position++;
                    }
                    while (position < text.Length && text[position] != '\r') {
                        if (text[position] == '\\' && position + 2 < text.Length && text[position + 1] == '\r' && text[position + 2] == '\n') {
                            position += 3;
                        } else {
                            value = value + text[position];
                            position++;
                        }
                    }
                    // Skips the two characters of the CRLF that ended the value, which assumes
                    // CRLF and not a lone LF.
                    position += 2;
                    name.Trim();
                    value.Trim();
                    StreamUtil.a(headers, name, value);
                }
            }
            return headers.Count > 0 ? headers : null;
        }
        /// <summary>
        /// Rebuilds a PEM block that arrived on one line into header, body and footer lines joined
        /// by CRLF. It returns "" if the text does not start with dashes, if a dash run cannot be
        /// found, or if the footer label differs from the header label.
        /// </summary>
        public static string ExtractPemBlock(string text) {
            StringAccumulator result = new StringAccumulator();
            text = text.Trim();
            if (!text.StartsWith("----", StringComparison.Ordinal)) {
                return "";
            }
            // For the five-dash form "-----BEGIN X-----", the search from index 4 finds the first
            // four closing dashes, so headerEnd lands one short. The check below then moves it
            // past the fifth dash.
            int headerEnd = text.IndexOf("----", 4, StringComparison.Ordinal);
            if (headerEnd < 0) {
                return "";
            }
            headerEnd += 4;
            // The label is the header with dashes and tabs turned to spaces, "BEGIN" removed and
            // the result trimmed. The footer is reduced the same way with "END", so the two can be
            // compared directly.
            string label = AsciiBytes.rN(text, 0, headerEnd).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", "").Trim();
            if (headerEnd < text.Length && text[headerEnd] == '-') {
                headerEnd++;
            }
            result.ly(AsciiBytes.rN(text, 0, headerEnd)).ly("\r\n");
            int footerStart = text.IndexOf("----", headerEnd, StringComparison.Ordinal);
            if (footerStart < 0) {
                return "";
            }
            result.ly(AsciiBytes.rN(text, headerEnd, footerStart)).ly("\r\n");
            string footer = AsciiBytes.eq(text, footerStart);
            if (!footer.EndsWith("----", StringComparison.Ordinal)) {
                return "";
            }
            if (!label.Equals(footer.Replace('-', ' ').Replace('\t', ' ').Replace("END", "").Trim())) {
                return "";
            }
            result.ly(footer);
            return result.h();
        }
        /// <summary>
        /// Runs a state machine over the lines: 0 finds a dash-delimited line, 1 checks it as BEGIN
        /// and takes the label, 2 looks ahead to choose headers or body, 3 collects header lines, 4
        /// collects base64 lines, 5 checks the END line, and 100 reformats single-line input. Each
        /// finished block appends one entry to labels, headers and blocks at the same index.
        /// </summary>
        public static bool ParsePemBlocks(string text, LinkCollection labels, LinkCollection headers, LinkCollection blocks) {
            int position = 0;
            int length = text.Length;
            int state = 0;
            string label = "";
            Hashtable blockHeaders = null;
            byte[] data = null;
            string[] line = new string[] { "" };
            string dashes = "";
            string error = null;
            DebugWriter buffer = null;
            // An error stops the loop, but blocks completed before it stay in the collections. The
            // return value reports only whether at least one block was completed.
            while (error == null && position < length) {
                if (state == 100) {
                    text = ExtractPemBlock(text);
                    position = 0;
                    length = text.Length;
                    state = 0;
                } else if (state == 0) {
                    label = "";
                    dashes = "";
                    position = SkipWhitespace(text, position);
                    position = ReadLine(text, position, line);
                    line[0] = line[0].Trim();
                    // Lines that are not dash-delimited leave the state at 0, so text before or
                    // between blocks is skipped.
                    if (line[0].StartsWith("----", StringComparison.Ordinal) && line[0].EndsWith("----", StringComparison.Ordinal)) {
                        // If reading the BEGIN line used up the whole text, the block was given on
                        // one line. State 100 passes it through ExtractPemBlock and restarts the
                        // scan. An empty result sets length to 0 and ends the loop.
                        if (position == text.Length) {
                            position = 0;
                            state = 100;
                        } else {
                            state = 1;
                        }
                    }
                }
                // This is a separate if, not an else-if, so a BEGIN line found in state 0 is
                // checked in the same iteration.
                if (state == 1) {
                    string begin = line[0];
                    int index = 0;
                    while (index < begin.Length && begin[index] == '-') {
                        dashes = dashes + begin[index];
                        index++;
                    }
                    // The opening run must be four or five dashes, and the line must end with the
                    // same run. That run is kept in dashes so the END line can be matched in state
                    // 5.
                    if ((dashes.Length == 4 || dashes.Length == 5) && begin.EndsWith(dashes, StringComparison.Ordinal)) {
                        begin = AsciiBytes.rN(begin, dashes.Length, begin.Length - dashes.Length).Trim();
                        if (begin.StartsWith("BEGIN ", StringComparison.Ordinal)) {
                            label = AsciiBytes.eq(begin, "BEGIN ".Length).Trim();
                            state = 2;
                        } else {
                            error = "Invalid begin: " + begin;
                        }
                    } else {
                        error = "Invalid begin: " + begin;
                    }
                } else if (state == 2) {
                    // position is not advanced here, so the line looked at now is read again as
                    // the first line of state 3 or state 4.
                    ReadLine(text, position, line);
                    line[0] = line[0].Trim();
                    buffer = new DebugWriter();
                    blockHeaders = null;
                    if (IsBase64Line(line[0])) {
                        state = 4;
                    } else if (line[0].Contains(":")) {
                        state = 3;
                    } else {
                        error = "Invalid PEM line: " + line[0];
                    }
                } else if (state == 3) {
                    position = ReadLine(text, position, line);
                    line[0] = line[0].Trim();
                    if (line[0].Length > 0) {
                        // A base64-looking line ends the headers only when buffer.aF("\\") is
                        // false. Headers are then parsed, the line is kept in the buffer via t,
                        // and the state moves to body collection.
                        if (!buffer.aF("\\") && IsBase64Line(line[0])) {
                            blockHeaders = ParseHeaders(buffer.C());
                            buffer.t(line[0]);
                            state = 4;
                        } else {
                            if (buffer.B() > 0) {
                                buffer.a("\r\n");
                            }
                            buffer.a(line[0]);
                        }
                    } else {
                        // A blank line ends the headers. The buffer is then reset through p before
                        // the body is collected.
                        blockHeaders = ParseHeaders(buffer.C());
                        buffer.p();
                        state = 4;
                    }
                } else if (state == 4) {
                    position = ReadLine(text, position, line);
                    line[0] = line[0].Trim();
                    // Blank lines pass IsBase64Line and add nothing. The first other line,
                    // normally the END line, ends the body, and AsciiBytes.n turns the collected
                    // text into the block data.
                    if (IsBase64Line(line[0])) {
                        buffer.a(line[0]);
                    } else {
                        data = AsciiBytes.n(buffer.ToString());
                        state = 5;
                    }
                }
                // Also a separate if, so the line that ended the body is checked as END in the
                // same iteration. It must use the same dash run and name the same label as the
                // BEGIN line, or parsing stops with an error.
                if (state == 5) {
                    string end = line[0];
                    if (end.StartsWith(dashes, StringComparison.Ordinal) && end.EndsWith(dashes, StringComparison.Ordinal)) {
                        end = AsciiBytes.rN(end, dashes.Length, end.Length - dashes.Length).Trim();
                        if (end.Equals("END " + label)) {
                            labels.Add(label);
                            headers.Add(blockHeaders);
                            blocks.Add(data);
                            state = 0;
                        }
                    }
                    if (state == 5) {
                        error = "Invalid end: " + end;
                    }
                }
            }
            return labels.u() > 0;
        }
        /// <summary>
        /// Both marker strings must be present before any parsing happens. The first parsed block
        /// whose label equals the requested one is returned. A parse that completes no block, or
        /// one without that label, gives null.
        /// </summary>
        public static byte[] GetPemBlockData(string text, string label) {
            if (text.Contains("BEGIN " + label) && text.Contains("END " + label)) {
                LinkCollection labels = new LinkCollection();
                LinkCollection headers = new LinkCollection();
                LinkCollection blocks = new LinkCollection();
                if (!ParsePemBlocks(text, labels, headers, blocks)) {
                    return null;
                }
                for (int index = 0; index < labels.u(); index++) {
                    if (label.Equals(labels.M(index))) {
                        return (byte[])blocks.M(index);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gathers every "Name: value" line into fields through StreamUtil.a. Public-Lines and
        /// Private-Lines give counts of following lines, which are trimmed, joined and stored under
        /// "Public" and "Private". The return value only checks that the fields make up a supported
        /// PuTTY key file.
        /// </summary>
        public static bool ParsePuttyKeyFile(string text, Hashtable fields, Hashtable blocks) {
            int position = 0;
            int length = text.Length;
            string[] line = new string[] { "" };
            while (position < length) {
                position = ReadLine(text, position, line);
                line[0] = line[0].Trim();
                if (line[0].Contains(":")) {
                    int colon = line[0].IndexOf(":", StringComparison.Ordinal);
                    string name = line[0].Substring(0, colon).Trim();
                    string value = line[0].Substring(colon + 1).Trim();
                    StreamUtil.a(fields, name, value);
                    if (name.Equals("Public-Lines")) {
                        // int.Parse throws on a non-numeric count. A count larger than the number
                        // of lines left makes ReadLine return empty strings at the end of the
                        // text.
                        int count = int.Parse(value);
                        string content = "";
                        for (int index = 0; index < count; index++) {
                            position = ReadLine(text, position, line);
                            line[0] = line[0].Trim();
                            content += line[0];
                        }
                        StreamUtil.a(blocks, "Public", content);
                    }
                    if (name.Equals("Private-Lines")) {
                        int count = int.Parse(value);
                        string content = "";
                        for (int index = 0; index < count; index++) {
                            position = ReadLine(text, position, line);
                            line[0] = line[0].Trim();
                            content += line[0];
                        }
                        StreamUtil.a(blocks, "Private", content);
                    }
                }
            }
            // Format 3 needs the common fields, a supported key type and either "none" or
            // "aes256-cbc". For "aes256-cbc", the Argon2 key-derivation fields must also be
            // present. Any other encryption value falls through to false.
            if (fields.ContainsKey("PuTTY-User-Key-File-3")) {
                if (!(fields.ContainsKey("Encryption") && fields.ContainsKey("Comment") && fields.ContainsKey("Public-Lines") && fields.ContainsKey("Private-Lines") && fields.ContainsKey("Private-MAC"))) {
                    return false;
                }
                string keyType = (string)StreamUtil.u(fields, "PuTTY-User-Key-File-3");
                if (!(keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals("ssh-ed448") || keyType.Equals("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521"))) {
                    return false;
                }
                string encryption = (string)StreamUtil.u(fields, "Encryption");
                if (encryption.Equals("aes256-cbc")) {
                    return fields.ContainsKey("Key-Derivation") && fields.ContainsKey("Argon2-Memory") && fields.ContainsKey("Argon2-Passes") && fields.ContainsKey("Argon2-Parallelism") && fields.ContainsKey("Argon2-Salt");
                }
                if (encryption.Equals("none")) {
                    return true;
                }
            } else if (fields.ContainsKey("PuTTY-User-Key-File-1") || fields.ContainsKey("PuTTY-User-Key-File-2")) {
                if (!(fields.ContainsKey("Encryption") && fields.ContainsKey("Comment") && fields.ContainsKey("Public-Lines") && fields.ContainsKey("Private-Lines") && fields.ContainsKey("Private-MAC"))) {
                    return false;
                }
                string keyType = fields.ContainsKey("PuTTY-User-Key-File-1") ? (string)StreamUtil.u(fields, "PuTTY-User-Key-File-1") : (string)StreamUtil.u(fields, "PuTTY-User-Key-File-2");
                if (!(keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals("ssh-ed448") || keyType.Equals("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521"))) {
                    return false;
                }
                string encryption = (string)StreamUtil.u(fields, "Encryption");
                if (encryption.Equals("aes256-cbc") || encryption.Equals("none")) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Forwards to L with null for the last three arguments.
        /// </summary>
        public static void ImportKey(KeySource source, byte[] keyData, string password) {
            L(source, keyData, password, (DebugWriter)null, (bool[])null, (int[])null);
        }
    }
}
