/*
 * Provides static TLS helpers: fixed byte-string labels and markers whose text matches TLS
 * key-schedule and transcript strings, byte-array joining, alert-code names, record-type checks,
 * and two-way mappings between signature-scheme or named-group names and their numeric ids.
 * Host-name checks run through ParseValueList, which splits a comma-separated, quote- and
 * backslash-escaped string into trimmed entries; CommonNameMatches and SubjectAltNameMatches
 * lowercase each entry and pass the part after a known prefix to WildcardMatcher. The class keeps
 * no instance state, so its methods can be called in any order.
 */
using System;
using System.Globalization;


namespace ConnectionProperties {

    /// <summary>
    /// Has only static members and is never instantiated by the code here; sealed so nothing can
    /// derive from it.
    /// </summary>
    internal sealed class TlsUtilities {

        /// <summary>
        /// Avoids allocating when one side is empty by returning the other input array itself, not
        /// a copy, so a caller that writes into the result also writes into that input. When both
        /// are empty, a is returned because b is tested first. Example: a of 3 bytes and b of 2
        /// bytes give a new 5-byte array with b placed at offset 3.
        /// </summary>
        internal static byte[] JoinNonEmpty(byte[] a, byte[] b) {
            byte[] res;
            if (b.Length == 0) {
                res = a;
            }
            else if (a.Length == 0) {
                res = b;
            }
            else {
                byte[] c = new byte[a.Length + b.Length];
                IoUtil.CopyArray(a, 0, c, 0, a.Length);
                IoUtil.CopyArray(b, 0, c, a.Length, b.Length);
                res = c;
            }
            return res;
        }
        /// <summary>
        /// Always allocates a fresh array, even when all three inputs are empty. Each copy starts
        /// where the previous one ended: for lengths 2, 3 and 4 the result has 9 bytes, with b at
        /// offset 2 and c at offset 5.
        /// </summary>
        internal static byte[] Concatenate3(byte[] a, byte[] b, byte[] c) {
            byte[] concatenatedBytes = new byte[a.Length + b.Length + c.Length];
            IoUtil.CopyArray(a, 0, concatenatedBytes, 0, a.Length);
            IoUtil.CopyArray(b, 0, concatenatedBytes, a.Length, b.Length);
            IoUtil.CopyArray(c, 0, concatenatedBytes, a.Length + b.Length, c.Length);

            return concatenatedBytes;
        }

        /// <summary>
        /// Built with StringUtil.nx, while every other label below goes through StringUtil.nF, so
        /// the two kinds of value may not be interchangeable.
        /// </summary>
        public static byte[] WildcardLabel = StringUtil.nx("*");

        /// <summary>
        /// Labels whose text matches the pre-1.3 TLS strings for deriving the master secret,
        /// expanding key material and computing Finished data.
        /// </summary>
        public static byte[] MasterSecretLabel = StringUtil.nF("master secret");
        public static byte[] ExtendedMasterSecretLabel = StringUtil.nF("extended master secret");
        public static byte[] ClientFinishedLabel = StringUtil.nF("client finished");
        public static byte[] ServerFinishedLabel = StringUtil.nF("server finished");
        public static byte[] KeyExpansionLabel = StringUtil.nF("key expansion");
        public static byte[] ClientWriteKeyLabel = StringUtil.nF("client write key");
        public static byte[] ServerWriteKeyLabel = StringUtil.nF("server write key");
        public static byte[] IvBlockLabel = StringUtil.nF("IV block");
        /// <summary>
        /// Four-character sender tags, one for each side of the connection.
        /// </summary>
        public static byte[] ClientSenderTag = StringUtil.nF("CLNT");
        public static byte[] ServerSenderTag = StringUtil.nF("SRVR");

        public static uint ErrorCodeZero = 0;
        public static uint ErrorCodeBase = 0x800B0101;
        public static uint ErrorCodeAlternate = 0x800B0109;

        /// <summary>
        /// Labels whose text matches the TLS 1.3 key-schedule strings for binder, traffic, exporter
        /// and resumption secrets.
        /// </summary>
        public static byte[] ExternalPskBinderLabel = StringUtil.nF("external psk binder key");
        public static byte[] ResumptionPskBinderLabel = StringUtil.nF("resumption psk binder key");
        public static byte[] ClientEarlyTrafficLabel = StringUtil.nF("client early traffic secret");
        public static byte[] EarlyExporterMasterLabel = StringUtil.nF("early exporter master secret");
        public static byte[] ExporterMasterLabel = StringUtil.nF("exporter master secret");
        public static byte[] ResumptionMasterLabel = StringUtil.nF("resumption master secret");
        public static byte[] FinishedLabel = StringUtil.nF("finished");
        /// <summary>
        /// Context strings naming the signer side for CertificateVerify data, kept separate from
        /// the key-schedule labels above.
        /// </summary>
        public static byte[] ServerCertificateVerifyContext = StringUtil.nF("TLS 1.3, server CertificateVerify");
        public static byte[] ClientCertificateVerifyContext = StringUtil.nF("TLS 1.3, client CertificateVerify");
        public static byte[] ClientHandshakeTrafficLabel = StringUtil.nF("c hs traffic");
        public static byte[] ServerHandshakeTrafficLabel = StringUtil.nF("s hs traffic");
        public static byte[] ClientApplicationTrafficLabel = StringUtil.nF("c ap traffic");
        public static byte[] ServerApplicationTrafficLabel = StringUtil.nF("s ap traffic");
        public static byte[] DerivedLabel = StringUtil.nF("derived");
        public static byte[] ResumptionBaseLabel = StringUtil.nF("resumption");
        public static byte[] ShortResumptionBinderLabel = StringUtil.nF("res binder");
        public static byte[] ShortResumptionMasterLabel = StringUtil.nF("res master");
        /// <summary>
        /// Built from an empty string, so its length depends on what StringUtil.nF produces for
        /// that input.
        /// </summary>
        public static byte[] EmptyContext = StringUtil.nF("");
        /// <summary>
        /// These two eight-byte markers share their first seven bytes and differ only in the last
        /// one (1 here, 0 below), so any comparison must cover all eight bytes to tell them apart.
        /// </summary>
        public static byte[] DowngradeTls13Marker = {68, 79, 87, 78, 71, 82, 68, 0x01 };
        public static byte[] DowngradeTls12Marker = {68, 79, 87, 78, 71, 82, 68, 0x00 };
        /// <summary>
        /// Shared zero-length array, so callers need not allocate a new one each time they need an
        /// empty value.
        /// </summary>
        public static byte[] NoBytes = { };
        /// <summary>
        /// Maps an alert code to a display name and never throws: codes that aren't listed get the
        /// default name. The flag b changes only code 1.
        /// </summary>
        internal static string GetAlertName(int a, bool b) {
            string res;
            // Code 1 has no entry in the switch below, so with b false it falls through to the
            // default name.
            if (a == 1 && b) {
                res = "ENDOFEARLYDATA";
            }
            else {
                switch (a) {
                    case 0:
                        res = "CLOSE_NOTIFY";
                        break;

                    case 10:
                        res = "UNEXPECTED_MESSAGE";
                        break;

                    case 20:
                        res = "BAD_RECORD_MAC";
                        break;

                    case 21:
                        res = "DECRYPTION_FAILED";
                        break;

                    case 22:
                        res = "RECORD_OVERFLOW";
                        break;

                    case 30:
                        res = "DECOMPRESSION_FAILURE";
                        break;

                    case 40:
                        res = "HANDSHAKE_FAILURE";
                        break;

                    case 41:
                        res = "NO_CERTIFICATE_RESERVED";
                        break;

                    case 42:
                        res = "BAD_CERTIFICATE";
                        break;

                    case 43:
                        res = "UNSUPPORTED_CERTIFICATE";
                        break;

                    case 44:
                        res = "CERTIFICATE_REVOKED";
                        break;

                    case 45:
                        res = "CERTIFICATE_EXPIRED";
                        break;

                    case 46:
                        res = "CERTIFICATE_UNKNOWN";
                        break;

                    case 47:
                        res = "ILLEGAL_PARAMETER";
                        break;

                    case 48:
                        res = "UNKNOWN_CA";
                        break;

                    case 49:
                        res = "ACCESS_DENIED";
                        break;

                    case 50:
                        res = "DECODE_ERROR";
                        break;

                    case 51:
                        res = "DECRYPT_ERROR";
                        break;

                    case 60:
                        res = "EXPORT_RESTRICTION_RESERVED";
                        break;

                    case 70:
                        res = "PROTOCOL_VERSION";
                        break;

                    case 71:
                        res = "INSUFFICIENT_SECURITY";
                        break;

                    case 80:
                        res = "INTERNAL_ERROR";
                        break;

                    case 90:
                        res = "USER_CANCELED";
                        break;

                    case 100:
                        res = "NO_RENEGOTIATION";
                        break;

                    case 109:
                        res = "MISSING_EXTENSION";
                        break;

                    case 110:
                        res = "UNSUPPORTED_EXTENSION";
                        break;

                    case 111:
                        res = "CERTIFICATE_UNOBTAINABLE_RESERVED";
                        break;

                    case 112:
                        res = "UNRECOGNIZED NAME";
                        break;

                    case 113:
                        res = "BAD_CERTIFICATE_STATUS_RESPONSE";
                        break;

                    case 114:
                        res = "BAD_CERTIFICATE_HASH_VALUE_RESERVED";
                        break;

                    case 115:
                        res = "UNKNOWN_PSK_IDENTITY";
                        break;

                    case 116:
                        res = "CERTIFICATE_REQUIRED";
                        break;

                    case 120:
                        res = "NO_APPLICATION_PROTOCOL";
                        break;

                    // Unlisted codes return a fixed fallback name rather than the number, so two
                    // different unknown codes give the same text.
                    default:
                        res = "UNKOWN_ALERT";
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// Accepts only the four record-type bytes 20 through 23 inclusive; for example 19 and 24
        /// both return false.
        /// </summary>
        internal static bool IsValidRecordType(byte a) {
            bool res;
            if (a < 20 || a > 23) {
                res = false;
            }
            else {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Reads the string as base-16, so "41" gives 65. Convert.ToInt32 throws a FormatException
        /// on non-hex text, and that exception propagates from ParseValueList.
        /// </summary>
        internal static int ParseHexByte(string a) {
            int res = Convert.ToInt32(a, 16);
            return res;
        }

        /// <summary>
        /// Lists the characters that a backslash may escape literally in ParseValueList; any other
        /// character after a backslash starts a two-digit hex escape.
        /// </summary>
        internal static bool IsListDelimiter(char a) {
            bool res;
            switch (a) {
                case '=':
                case '+':
                case '<':
                case '>':
                case '#':
                case ':':
                case ';':
                case ',':
                case '\\':
                case '\"':
                    res = true;
                    break;
                default:
                    res = false;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Splits on commas that appear outside quotes and trims each entry. Example: "CN=a\2Cb,
        /// O=\"x,y\"" gives two entries, "CN=a,b" and "O=x,y". Quote characters are dropped, and an
        /// escape still unfinished at the end of the input is dropped.
        /// </summary>
        internal static ObjectList ParseValueList(string a) {
            string b = "";
            ObjectList list = new ObjectList();
            // flag marks a pending backslash escape and flag2 marks being inside double quotes;
            // the escape flag applies in both states.
            bool flag = false;
            bool flag2 = false;
            // Holds the first hex digit of an escape until the second digit arrives.
            string text = "";
            for (int i = 0; i < a.Length; i++) {
                char c = a[i];
                // Inside quotes, commas don't split, a backslash makes the next character literal,
                // and a quote ends the quoted run.
                if (flag2) {
                    if (flag) {
                        b += c;
                        flag = false;
                    }
                    else if (c == '\\') {
                        flag = true;
                    }
                    else if (c == '"') {
                        flag2 = false;
                    }
                    else {
                        b += c;
                    }
                }
                else if (flag) {
                    if (IsListDelimiter(c)) {
                        b += c;
                        flag = false;
                    }
                    else if (text.Length == 0) {
                        text = "" + c;
                    }
                    else {
                        text += c;
                        b += (char)ParseHexByte(text);
                        flag = false;
                    }
                }
                else if (c == ',') {
                    list.Add(b.Trim());
                    b = "";
                }
                else if (c == '\\') {
                    flag = true;
                    text = "";
                }
                else if (c == '"') {
                    flag2 = true;
                }
                else {
                    b += c;
                }
            }

            // Flushes the last entry, which has no trailing comma. A trailing comma adds nothing
            // here, but trailing spaces still add an empty entry after trimming.
            if (b.Length > 0) {
                list.Add(b.Trim());
            }

            return list;
        }

        /// <summary>
        /// Only the first entry starting with "cn=" (after lowercasing) is tested, and its match
        /// result is returned at once, so later cn= entries are ignored. host itself isn't
        /// lowercased here. The entry text and the prefix length 3 go to StringUtil.DB, and
        /// WildcardMatcher.MatchesWithCase compares that result with host.
        /// </summary>
        internal static bool CommonNameMatches(string subject, string host) {
            ObjectList o = ParseValueList(subject);
            for (int i = 0; i < o.Count; i = i + 1) {
                string text = ((string)o[i]).ToLower(CultureInfo.InvariantCulture);
                bool res;
                if (text.StartsWith("cn=", StringComparison.Ordinal)) {
                    res = WildcardMatcher.MatchesWithCase(host, StringUtil.DB(text, 3), true);
                    return res;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike CommonNameMatches, this keeps scanning after a failed entry and returns true on
        /// the first dns: or ip: entry that matches, or false if none do.
        /// </summary>
        internal static bool SubjectAltNameMatches(string altNames, string host) {
            // If StringUtil.qR holds for either argument, the method returns false before parsing
            // anything.
            if (StringUtil.qR(altNames) || StringUtil.qR(host)) {
                return false;
            }

            ObjectList o = ParseValueList(altNames);

            for (int i = 0; i < o.Count; i = i + 1) {
                string text = ((string)o[i]).ToLower(CultureInfo.InvariantCulture);
                bool res;
                // For dns: entries, 4 is the length of the "dns:" prefix and is passed with the
                // entry to StringUtil.DB.
                if (text.StartsWith("dns:", StringComparison.Ordinal) && WildcardMatcher.MatchesWithCase(host, StringUtil.DB(text, 4), true)) {
                    res = true;
                    return res;
                }

                // ip: entries go through the same wildcard matcher as dns: names, with 3 as the
                // length of the "ip:" prefix.
                if (text.StartsWith("ip:", StringComparison.Ordinal) && WildcardMatcher.MatchesWithCase(host, StringUtil.DB(text, 3), true)) {
                    res = true;
                    return res;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns one of eleven scheme names into its numeric id; GetSignatureSchemeName reverses
        /// every mapping here. For example 1025 is 0x0401 and 2052 is 0x0804. Names are compared
        /// with StringUtil.DP.
        /// </summary>
        internal static int GetSignatureSchemeId(string a) {
            int res;
            if (StringUtil.DP(a, "rsa_pkcs1_sha256")) {
                res = 1025;
            }
            else if (StringUtil.DP(a, "rsa_pkcs1_sha384")) {
                res = 1281;
            }
            else if (StringUtil.DP(a, "rsa_pkcs1_sha512")) {
                res = 1537;
            }
            else if (StringUtil.DP(a, "ecdsa_secp256r1_sha256")) {
                res = 1027;
            }
            else if (StringUtil.DP(a, "ecdsa_secp384r1_sha384")) {
                res = 1283;
            }
            else if (StringUtil.DP(a, "ecdsa_secp521r1_sha512")) {
                res = 1539;
            }
            else if (StringUtil.DP(a, "rsa_pss_sha256")) {
                res = 2052;
            }
            else if (StringUtil.DP(a, "rsa_pss_sha384")) {
                res = 2053;
            }
            else if (StringUtil.DP(a, "rsa_pss_sha512")) {
                res = 2054;
            }
            else if (StringUtil.DP(a, "ed25519")) {
                res = 2055;
            }
            else {
                // ed448 is the last name tried; any other input throws a PgpException carrying the
                // input, so callers get no default id.
                if (!StringUtil.DP(a, "ed448")) {
                    throw new PgpException("Not supported signature scheme:" + a);
                }

                res = 2056;
            }
            return res;
        }

        /// <summary>
        /// Inverse of GetSignatureSchemeId for the same eleven ids. Unlike that method it never
        /// throws: any other id comes back as its decimal text, for example 9999 gives "9999".
        /// </summary>
        internal static string GetSignatureSchemeName(int a) {
            string res;
            if (a == 1025) {
                res = "rsa_pkcs1_sha256";
            }
            else if (a == 1281) {
                res = "rsa_pkcs1_sha384";
            }
            else if (a == 1537) {
                res = "rsa_pkcs1_sha512";
            }
            else if (a == 1027) {
                res = "ecdsa_secp256r1_sha256";
            }
            else if (a == 1283) {
                res = "ecdsa_secp384r1_sha384";
            }
            else if (a == 1539) {
                res = "ecdsa_secp521r1_sha512";
            }
            else if (a == 2052) {
                res = "rsa_pss_sha256";
            }
            else if (a == 2053) {
                res = "rsa_pss_sha384";
            }
            else if (a == 2054) {
                res = "rsa_pss_sha512";
            }
            else if (a == 2055) {
                res = "ed25519";
            }
            else if (a == 2056) {
                res = "ed448";
            }
            else {
                res = a.ToString();
            }
            return res;
        }

        /// <summary>
        /// Accepts ids beyond those GetSignatureSchemeName knows (513, 515 and 2057 through 2059),
        /// and several ids share one hash name; for example 1025, 1027, 2052 and 2057 all give
        /// SHA256.
        /// </summary>
        internal static string GetHashAlgorithmName(int a) {
            string name;
            switch (a) {
                case 513:
                case 515:
                    name = "SHA1";
                    break;
                case 1025:
                case 1027:
                    name = "SHA256";
                    break;
                case 1281:
                    name = "SHA384";
                    break;
                case 1537:
                    name = "SHA512";
                    break;
                case 1283:
                    name = "SHA384";
                    break;
                case 1539:
                    name = "SHA512";
                    break;
                case 2052:
                case 2057:
                    name = "SHA256";
                    break;
                case 2053:
                case 2058:
                    name = "SHA384";
                    break;
                case 2054:
                case 2059:
                    name = "SHA512";
                    break;
                // These two ids get an empty name instead of an exception, so callers must handle
                // an empty hash name for them.
                case 2055:
                case 2056:
                    name = "";
                    break;
                // Unlike the name lookups, an unknown id here throws PgpException.
                default:
                    throw new PgpException("Unknown signature scheme:" + a);
            }
            string result = name;
            return result;
        }

        /// <summary>
        /// Ten group names map to ids: five finite-field groups at 256 through 260 and five
        /// elliptic-curve groups at 23, 24, 25, 29 and 30. An unknown name throws PgpException.
        /// GetNamedGroupName reverses each mapping.
        /// </summary>
        internal static int GetNamedGroupId(string a) {
            int res;
            if (StringUtil.DP(a, "ffdhe_2048")) {
                res = 256;
            }
            else if (StringUtil.DP(a, "ffdhe_3072")) {
                res = 257;
            }
            else if (StringUtil.DP(a, "ffdhe_4096")) {
                res = 258;
            }
            else if (StringUtil.DP(a, "ffdhe_6144")) {
                res = 259;
            }
            else if (StringUtil.DP(a, "ffdhe_8192")) {
                res = 260;
            }
            else if (StringUtil.DP(a, "ecdhe_secp256r1")) {
                res = 23;
            }
            else if (StringUtil.DP(a, "ecdhe_secp384r1")) {
                res = 24;
            }
            else if (StringUtil.DP(a, "ecdhe_secp521r1")) {
                res = 25;
            }
            else if (StringUtil.DP(a, "ecdhe_x25519")) {
                res = 29;
            }
            else {
                if (!StringUtil.DP(a, "ecdhe_x448")) {
                    throw new PgpException("Not supported group:" + a);
                }

                res = 30;
            }
            return res;
        }

        /// <summary>
        /// Never throws: an unknown id returns a message string that embeds the id, so the result
        /// isn't always a name that GetNamedGroupId would accept.
        /// </summary>
        internal static string GetNamedGroupName(int a) {
            string res;
            if (a == 256) {
                res = "ffdhe_2048";
            }
            else if (a == 257) {
                res = "ffdhe_3072";
            }
            else if (a == 258) {
                res = "ffdhe_4096";
            }
            else if (a == 259) {
                res = "ffdhe_6144";
            }
            else if (a == 260) {
                res = "ffdhe_8192";
            }
            else if (a == 23) {
                res = "ecdhe_secp256r1";
            }
            else if (a == 24) {
                res = "ecdhe_secp384r1";
            }
            else if (a == 25) {
                res = "ecdhe_secp521r1";
            }
            else if (a == 29) {
                res = "ecdhe_x25519";
            }
            else if (a == 30) {
                res = "ecdhe_x448";
            }
            else {
                res = "Unknown group name for id: " + a;
            }
            return res;
        }

        /// <summary>
        /// Returns the bit size that appears in each group name, for example 257 gives 3072 and 24
        /// gives 384. Only the five finite-field ids and 23, 24 and 25 are listed.
        /// </summary>
        internal static int GetNamedGroupKeySize(int a) {
            int res;
            if (a == 256) {
                res = 2048;
            }
            else if (a == 257) {
                res = 3072;
            }
            else if (a == 258) {
                res = 4096;
            }
            else if (a == 259) {
                res = 6144;
            }
            else if (a == 260) {
                res = 8192;
            }
            else if (a == 23) {
                res = 256;
            }
            else if (a == 24) {
                res = 384;
            }
            else {
                if (a != 25) {
                    throw new PgpException("Not supported gid:" + a);
                }

                res = 521;
            }
            return res;
        }
    }
}
