/*
 * Static helpers for the TLS code: byte-array joining, two-way lookups between protocol ids and
 * names for alerts, signature schemes, hash algorithms and named groups, and fixed byte labels
 * that TlsContext passes to its PRF, Finished and CertificateVerify code. The string-to-id lookups
 * test candidates in a fixed order and throw PgpException when none match. The id-to-name lookups
 * mostly return a fallback string instead. The labels are static fields built when the class is
 * first used.
 */
namespace QueryRewriting
{
    internal sealed class TlsUtilities
    {
        /// <summary>
        /// When one input is empty the other array itself is returned, not a copy, so the caller
        /// may get back its own argument. Otherwise a new array of first.Length + second.Length is
        /// built, with second placed at offset first.Length. For example, 13 label bytes and a
        /// 64-byte seed give 77 bytes.
        /// </summary>
        internal static byte[] ConcatBytes(byte[] first, byte[] second)
        {
            if (second.Length == 0)
            {
                return first;
            }
            if (first.Length == 0)
            {
                return second;
            }
            byte[] result = new byte[first.Length + second.Length];
            ArrayUtil.U(first, 0, result, 0, first.Length);
            ArrayUtil.U(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Always allocates a new array even when parts are empty, unlike ConcatBytes. The offsets
        /// place second after first and third after both.
        /// </summary>
        internal static byte[] ConcatThreeBytes(byte[] first, byte[] second, byte[] third)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            ArrayUtil.U(first, 0, result, 0, first.Length);
            ArrayUtil.U(second, 0, result, first.Length, second.Length);
            ArrayUtil.U(third, 0, result, first.Length + second.Length, third.Length);
            return result;
        }

        /// <summary>
        /// Maps an alert code to its name. Any code not listed returns the fixed fallback string
        /// rather than throwing, so the result is always non-null.
        /// </summary>
        internal static string GetAlertName(int alert)
        {
            switch (alert)
            {
                case 0:
                    return "CLOSE_NOTIFY";
                case 10:
                    return "UNEXPECTED_MESSAGE";
                case 20:
                    return "BAD_RECORD_MAC";
                case 21:
                    return "DECRYPTION_FAILED";
                case 22:
                    return "RECORD_OVERFLOW";
                case 30:
                    return "DECOMPRESSION_FAILURE";
                case 40:
                    return "HANDSHAKE_FAILURE";
                case 41:
                    return "NO_CERTIFICATE_RESERVED";
                case 42:
                    return "BAD_CERTIFICATE";
                case 43:
                    return "UNSUPPORTED_CERTIFICATE";
                case 44:
                    return "CERTIFICATE_REVOKED";
                case 45:
                    return "CERTIFICATE_EXPIRED";
                case 46:
                    return "CERTIFICATE_UNKNOWN";
                case 47:
                    return "ILLEGAL_PARAMETER";
                case 48:
                    return "UNKNOWN_CA";
                case 49:
                    return "ACCESS_DENIED";
                case 50:
                    return "DECODE_ERROR";
                case 51:
                    return "DECRYPT_ERROR";
                case 60:
                    return "EXPORT_RESTRICTION_RESERVED";
                case 70:
                    return "PROTOCOL_VERSION";
                case 71:
                    return "INSUFFICIENT_SECURITY";
                case 80:
                    return "INTERNAL_ERROR";
                case 90:
                    return "USER_CANCELED";
                case 100:
                    return "NO_RENEGOTIATION";
                case 109:
                    return "MISSING_EXTENSION";
                case 110:
                    return "UNSUPPORTED_EXTENSION";
                case 111:
                    return "CERTIFICATE_UNOBTAINABLE_RESERVED";
                case 112:
                    return "UNRECOGNIZED NAME";
                case 113:
                    return "BAD_CERTIFICATE_STATUS_RESPONSE";
                case 114:
                    return "BAD_CERTIFICATE_HASH_VALUE_RESERVED";
                case 115:
                    return "UNKNOWN_PSK_IDENTITY";
                case 116:
                    return "CERTIFICATE_REQUIRED";
                case 120:
                    return "NO_APPLICATION_PROTOCOL";
                default:
                    return "UNKOWN_ALERT";
            }
        }

        /// <summary>
        /// Accepts only the four values 20 through 23 inclusive; 19 and 24 are both rejected.
        /// </summary>
        internal static bool IsRecordContentType(byte contentType)
        {
            return contentType >= 20 && contentType <= 23;
        }

        /// <summary>
        /// Each name is tested with StringHelper2.GM in the order shown and the first match wins.
        /// No match throws PgpException carrying the given name. The eleven ids returned are the
        /// same ones GetSignatureSchemeName maps back to these names.
        /// </summary>
        internal static int GetSignatureSchemeId(string scheme)
        {
            if (StringHelper2.GM(scheme, "rsa_pkcs1_sha256"))
            {
                return 1025;
            }
            else if (StringHelper2.GM(scheme, "rsa_pkcs1_sha384"))
            {
                return 1281;
            }
            else if (StringHelper2.GM(scheme, "rsa_pkcs1_sha512"))
            {
                return 1537;
            }
            else if (StringHelper2.GM(scheme, "ecdsa_secp256r1_sha256"))
            {
                return 1027;
            }
            else if (StringHelper2.GM(scheme, "ecdsa_secp384r1_sha384"))
            {
                return 1283;
            }
            else if (StringHelper2.GM(scheme, "ecdsa_secp521r1_sha512"))
            {
                return 1539;
            }
            else if (StringHelper2.GM(scheme, "rsa_pss_sha256"))
            {
                return 2052;
            }
            else if (StringHelper2.GM(scheme, "rsa_pss_sha384"))
            {
                return 2053;
            }
            else if (StringHelper2.GM(scheme, "rsa_pss_sha512"))
            {
                return 2054;
            }
            else if (StringHelper2.GM(scheme, "ed25519"))
            {
                return 2055;
            }
            else if (StringHelper2.GM(scheme, "ed448"))
            {
                return 2056;
            }
            throw new PgpException("Not supported signature scheme:" + scheme);
        }

        /// <summary>
        /// Ids without a case come back as their decimal text, so 2057 gives "2057" rather than an
        /// exception.
        /// </summary>
        internal static string GetSignatureSchemeName(int scheme)
        {
            switch (scheme)
            {
                case 1025:
                    return "rsa_pkcs1_sha256";
                case 1281:
                    return "rsa_pkcs1_sha384";
                case 1537:
                    return "rsa_pkcs1_sha512";
                case 1027:
                    return "ecdsa_secp256r1_sha256";
                case 1283:
                    return "ecdsa_secp384r1_sha384";
                case 1539:
                    return "ecdsa_secp521r1_sha512";
                case 2052:
                    return "rsa_pss_sha256";
                case 2053:
                    return "rsa_pss_sha384";
                case 2054:
                    return "rsa_pss_sha512";
                case 2055:
                    return "ed25519";
                case 2056:
                    return "ed448";
                default:
                    return scheme.ToString();
            }
        }

        /// <summary>
        /// Groups scheme ids by hash. Besides the eleven named schemes it accepts 513, 515 and 2057
        /// to 2059, whose names from GetSignatureSchemeName are only their numbers. 2055 and 2056,
        /// the ed25519 and ed448 ids, give an empty name instead of an exception. Any other id
        /// throws PgpException.
        /// </summary>
        internal static string GetHashAlgorithmName(int scheme)
        {
            switch (scheme)
            {
                case 513:
                case 515:
                    return "SHA1";
                case 1025:
                case 1027:
                case 2052:
                case 2057:
                    return "SHA256";
                case 1281:
                case 1283:
                case 2053:
                case 2058:
                    return "SHA384";
                case 1537:
                case 1539:
                case 2054:
                case 2059:
                    return "SHA512";
                case 2055:
                case 2056:
                    return "";
                default:
                    throw new PgpException("Unknown signature scheme:" + scheme);
            }
        }

        /// <summary>
        /// Same ordered StringHelper2.GM chain as GetSignatureSchemeId, over sixteen group names.
        /// The finite-field groups take 256 to 260, the elliptic ones 23 to 30, the ML-KEM ones 512
        /// to 514 and the hybrids 4587 to 4589. No match throws PgpException.
        /// </summary>
        internal static int GetNamedGroupId(string group)
        {
            if (StringHelper2.GM(group, "ffdhe_2048"))
            {
                return 256;
            }
            else if (StringHelper2.GM(group, "ffdhe_3072"))
            {
                return 257;
            }
            else if (StringHelper2.GM(group, "ffdhe_4096"))
            {
                return 258;
            }
            else if (StringHelper2.GM(group, "ffdhe_6144"))
            {
                return 259;
            }
            else if (StringHelper2.GM(group, "ffdhe_8192"))
            {
                return 260;
            }
            else if (StringHelper2.GM(group, "ecdhe_secp256r1"))
            {
                return 23;
            }
            else if (StringHelper2.GM(group, "ecdhe_secp384r1"))
            {
                return 24;
            }
            else if (StringHelper2.GM(group, "ecdhe_secp521r1"))
            {
                return 25;
            }
            else if (StringHelper2.GM(group, "ecdhe_x25519"))
            {
                return 29;
            }
            else if (StringHelper2.GM(group, "ecdhe_x448"))
            {
                return 30;
            }
            else if (StringHelper2.GM(group, "mlkem_512"))
            {
                return 512;
            }
            else if (StringHelper2.GM(group, "mlkem_768"))
            {
                return 513;
            }
            else if (StringHelper2.GM(group, "mlkem_1024"))
            {
                return 514;
            }
            else if (StringHelper2.GM(group, "x25519_mlkem_768"))
            {
                return 4588;
            }
            else if (StringHelper2.GM(group, "secp256r1_mlkem_768"))
            {
                return 4587;
            }
            else if (StringHelper2.GM(group, "secp384r1_mlkem_1024"))
            {
                return 4589;
            }
            throw new PgpException("Not supported group:" + group);
        }

        /// <summary>
        /// Inverse of GetNamedGroupId for its sixteen ids. Unknown ids return a descriptive message
        /// string instead of throwing, so callers cannot tell failure from success by the return
        /// type.
        /// </summary>
        internal static string GetNamedGroupName(int groupId)
        {
            switch (groupId)
            {
                case 256:
                    return "ffdhe_2048";
                case 257:
                    return "ffdhe_3072";
                case 258:
                    return "ffdhe_4096";
                case 259:
                    return "ffdhe_6144";
                case 260:
                    return "ffdhe_8192";
                case 23:
                    return "ecdhe_secp256r1";
                case 24:
                    return "ecdhe_secp384r1";
                case 25:
                    return "ecdhe_secp521r1";
                case 29:
                    return "ecdhe_x25519";
                case 30:
                    return "ecdhe_x448";
                case 512:
                    return "mlkem_512";
                case 513:
                    return "mlkem_768";
                case 514:
                    return "mlkem_1024";
                case 4588:
                    return "x25519_mlkem_768";
                case 4587:
                    return "secp256r1_mlkem_768";
                case 4589:
                    return "secp384r1_mlkem_1024";
                default:
                    return "Unknown group name for id: " + groupId;
            }
        }

        /// <summary>
        /// Covers only the five ffdhe groups and the three secp curves; x25519, x448, the ML-KEM
        /// ids and the hybrids all throw PgpException. The secp521r1 id 25 gives 521, not 512.
        /// </summary>
        internal static int GetNamedGroupKeySize(int groupId)
        {
            switch (groupId)
            {
                case 256:
                    return 2048;
                case 257:
                    return 3072;
                case 258:
                    return 4096;
                case 259:
                    return 6144;
                case 260:
                    return 8192;
                case 23:
                    return 256;
                case 24:
                    return 384;
                case 25:
                    return 521;
                default:
                    throw new PgpException("Not supported gid:" + groupId);
            }
        }

        public TlsUtilities()
        {
        }

        /// <summary>
        /// Built with StringHelper2.aG, while every other label below uses StringHelper2.al.
        /// </summary>
        public static byte[] AnyLabel = StringHelper2.aG("*");


        /// <summary>
        /// The labels from here through IvBlockLabel are the TLS 1.0 to 1.2 PRF labels that
        /// ComputeTlsPrf places before its seed.
        /// </summary>
        public static byte[] MasterSecretLabel = StringHelper2.al("master secret");

        public static byte[] ExtendedMasterSecretLabel = StringHelper2.al("extended master secret");

        public static byte[] ClientFinishedLabel = StringHelper2.al("client finished");

        public static byte[] ServerFinishedLabel = StringHelper2.al("server finished");

        public static byte[] KeyExpansionLabel = StringHelper2.al("key expansion");

        public static byte[] ClientWriteKeyLabel = StringHelper2.al("client write key");

        public static byte[] ServerWriteKeyLabel = StringHelper2.al("server write key");

        public static byte[] IvBlockLabel = StringHelper2.al("IV block");

        /// <summary>
        /// ClientTag and ServerTag are the SSL 3.0 Finished tags that SelectFinishedLabel returns
        /// when IsSsl3Version is true.
        /// </summary>
        public static byte[] ClientTag = StringHelper2.al("CLNT");

        public static byte[] ServerTag = StringHelper2.al("SRVR");

        public static uint NullVersion = 0U;

        public static uint ErrorCodeBase = 2148204801U;

        public static uint ErrorCodeBaseAlt = 2148204809U;

        /// <summary>
        /// The labels from here on, apart from the CertificateVerify context strings, are TLS 1.3
        /// key-schedule labels for the binder, early, handshake, application, exporter and
        /// resumption secrets.
        /// </summary>
        public static byte[] ExternalPskBinderKeyLabel = StringHelper2.al("external psk binder key");

        public static byte[] ResumptionPskBinderKeyLabel = StringHelper2.al("resumption psk binder key");

        public static byte[] ClientEarlyTrafficLabel = StringHelper2.al("client early traffic secret");

        public static byte[] EarlyExporterMasterLabel = StringHelper2.al("early exporter master secret");

        public static byte[] ExporterMasterLabel = StringHelper2.al("exporter master secret");

        public static byte[] ResumptionMasterLabel = StringHelper2.al("resumption master secret");

        public static byte[] FinishedLabel = StringHelper2.al("finished");

        /// <summary>
        /// Context strings placed after the 64-byte 0x20 prefix in ComputeCertificateVerify; which
        /// one is used depends on IsServer and the local flag.
        /// </summary>
        public static byte[] ServerCertificateVerifyLabel = StringHelper2.al("TLS 1.3, server CertificateVerify");

        public static byte[] ClientCertificateVerifyLabel = StringHelper2.al("TLS 1.3, client CertificateVerify");

        public static byte[] ClientHandshakeTrafficLabel = StringHelper2.al("c hs traffic");

        public static byte[] ServerHandshakeTrafficLabel = StringHelper2.al("s hs traffic");

        public static byte[] ClientApplicationTrafficLabel = StringHelper2.al("c ap traffic");

        public static byte[] ServerApplicationTrafficLabel = StringHelper2.al("s ap traffic");

        public static byte[] ClientEarlyTrafficSecretLabel = StringHelper2.al("c e traffic");

        public static byte[] DerivedLabel = StringHelper2.al("derived");

        public static byte[] ResumptionLabel = StringHelper2.al("resumption");

        public static byte[] ResumptionBinderLabel = StringHelper2.al("res binder");

        public static byte[] ResumptionMasterSecretLabel = StringHelper2.al("res master");

        public static byte[] EmptyLabel = StringHelper2.al("");

        public static byte[] DowngradeTls13Marker = new byte[]
		{
			68,
			79,
			87,
			78,
			71,
			82,
			68,
			1
		};

        public static byte[] DowngradeTls12Marker = new byte[]
		{
			68,
			79,
			87,
			78,
			71,
			82,
			68,
			0
		};

        /// <summary>
        /// A zero-length array; passing it to ConcatBytes returns the other argument unchanged.
        /// </summary>
        public static byte[] EmptyBytes = new byte[0];
    }
}
