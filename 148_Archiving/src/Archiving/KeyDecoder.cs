/*
 * Converts RSA, DSA, elliptic-curve and Edwards keys between .NET parameter structs, ASN.1 DER and
 * PEM text, and reads PKCS#10 certificate requests into KeyMaterial with an optional readable
 * report. Every encoder builds its structure with BerEncoder, passes the DER to
 * ByteConverter.ToPem with a label chosen by whether private fields are present, and turns the PEM
 * bytes into a string with GetAsciiString. The PemDocument readers pick the key type by testing
 * info.PublicKey against RsaPublicKeyInfo, then AsnRawInteger, then AsnInteger, and the first
 * match wins. ParseCertificateRequest chains together file reading, PEM unwrapping, signature
 * checking through GetPublicKeyParameters and GetSignatureHashName, extension extraction and the
 * Format helpers. The methods are static and keep no state of their own, and the key-usage helpers
 * read KeyUsageNames and ScratchIndices as parallel arrays.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
namespace Archiving {
    internal sealed partial class KeyDecoder {
        /// <summary>
        /// Returns the encoding from EncodeRsaParameters as PEM text, labelled "RSA PRIVATE KEY" or
        /// "RSA PUBLIC KEY" depending on whether private fields are set.
        /// </summary>
        public static string RsaParametersToPem(RSAParameters parameters) {
            return ByteConverter.GetAsciiString(EncodeRsaParameters(parameters, true));
        }

        /// <summary>
        /// Builds a PKCS#1 RSAPrivateKey or RSAPublicKey SEQUENCE from whichever fields are filled.
        /// With asPem the DER is PEM-armored, otherwise the raw DER is returned.
        /// </summary>
        public static byte[] EncodeRsaParameters(RSAParameters parameters, bool asPem) {
            BerEncoder encoder = new BerEncoder();
            encoder.InitSequence();
            // && binds tighter than ||, so the key counts as private when D is set, or when both P
            // and Q are set. A struct holding only Modulus and Exponent is public.
            bool isPrivate = parameters.D != null && parameters.D.Length > 0 || parameters.P != null && parameters.P.Length > 0 && (parameters.Q != null && parameters.Q.Length > 0);
            if (isPrivate) {
                // Version 0 is written only for a private key, because RSAPublicKey has no version
                // field and starts directly with the modulus.
                encoder.AddInteger(0);
            }

            // Each field is appended only when it is non-null and non-empty, in the PKCS#1 order
            // n, e, d, p, q, dp, dq, qInv. A missing field is not left as a gap, so a private
            // struct with an absent field produces a shorter sequence whose later values sit at
            // earlier positions.
            if (parameters.Modulus != null && parameters.Modulus.Length > 0) {
                encoder.AddBigInteger(parameters.Modulus);
            }

            if (parameters.Exponent != null && parameters.Exponent.Length > 0) {
                encoder.AddBigInteger(parameters.Exponent);
            }

            if (parameters.D != null && parameters.D.Length > 0) {
                encoder.AddBigInteger(parameters.D);
            }

            if (parameters.P != null && parameters.P.Length > 0) {
                encoder.AddBigInteger(parameters.P);
            }

            if (parameters.Q != null && parameters.Q.Length > 0) {
                encoder.AddBigInteger(parameters.Q);
            }

            if (parameters.DP != null && parameters.DP.Length > 0) {
                encoder.AddBigInteger(parameters.DP);
            }

            if (parameters.DQ != null && parameters.DQ.Length > 0) {
                encoder.AddBigInteger(parameters.DQ);
            }

            if (parameters.InverseQ != null && parameters.InverseQ.Length > 0) {
                encoder.AddBigInteger(parameters.InverseQ);
            }

            if (asPem) {
                return ByteConverter.ToPem(encoder.GetEncoded(), "RSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY");
            }

            return encoder.GetEncoded();
        }

        /// <summary>
        /// DSA counterpart of RsaParametersToPem, labelled "DSA PRIVATE KEY" or "DSA PUBLIC KEY".
        /// </summary>
        public static string DsaParametersToPem(DSAParameters parameters) {
            return ByteConverter.GetAsciiString(EncodeDsaParameters(parameters, true));
        }

        /// <summary>
        /// Encodes DSA parameters as one flat INTEGER SEQUENCE: version 0, then p, q, g, y and x
        /// for a private key. The key counts as private only when X is non-empty, and without X the
        /// sequence is p, q, g, y with no version.
        /// </summary>
        public static byte[] EncodeDsaParameters(DSAParameters parameters, bool asPem) {
            BerEncoder encoder = new BerEncoder();
            encoder.InitSequence();
            bool isPrivate = parameters.X != null && parameters.X.Length > 0;
            if (isPrivate) {
                encoder.AddInteger(0);
            }

            // As with RSA, empty fields are skipped rather than encoded, so positions shift when
            // any of P, Q, G or Y is absent.
            if (parameters.P != null && parameters.P.Length > 0) {
                encoder.AddBigInteger(parameters.P);
            }

            if (parameters.Q != null && parameters.Q.Length > 0) {
                encoder.AddBigInteger(parameters.Q);
            }

            if (parameters.G != null && parameters.G.Length > 0) {
                encoder.AddBigInteger(parameters.G);
            }

            if (parameters.Y != null && parameters.Y.Length > 0) {
                encoder.AddBigInteger(parameters.Y);
            }

            if (parameters.X != null && parameters.X.Length > 0) {
                encoder.AddBigInteger(parameters.X);
            }

            if (asPem) {
                return ByteConverter.ToPem(encoder.GetEncoded(), "DSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY");
            }

            return encoder.GetEncoded();
        }

        /// <summary>
        /// Wraps the PKCS#1 encoding in a PKCS#8 PrivateKeyInfo for a private key, or in an X.509
        /// SubjectPublicKeyInfo for a public one. The result is returned as PEM labelled "PRIVATE
        /// KEY" or "PUBLIC KEY".
        /// </summary>
        public static string RsaToPkcs8Pem(RSAParameters parameters) {
            BerEncoder encoder = new BerEncoder();
            encoder.InitSequence();
            // Uses the same private test as EncodeRsaParameters, so the outer structure and the
            // inner key data agree on private or public.
            bool isPrivate = parameters.D != null && parameters.D.Length > 0 || parameters.P != null && parameters.P.Length > 0 && (parameters.Q != null && parameters.Q.Length > 0);
            // keyData is raw DER (asPem false) so it can be nested inside the outer structure.
            byte[] keyData = EncodeRsaParameters(parameters, false);
            if (isPrivate) {
                // PrivateKeyInfo begins with version 0. SubjectPublicKeyInfo has no version, so
                // the integer is skipped for public keys.
                encoder.AddInteger(0);
            }

            // AlgorithmIdentifier holding the rsaEncryption OID followed by an explicit NULL
            // parameter.
            BerEncoder algorithm = new BerEncoder();
            algorithm.InitSequence();
            algorithm.AddObjectIdentifier("1.2.840.113549.1.1.1");
            algorithm.AddNull();
            encoder.AddChild(algorithm);
            if (isPrivate) {
                // A private key is carried under tag 4, the universal OCTET STRING tag number, and
                // a public key under tag 3, the BIT STRING tag number.
                encoder.AddWrapped(keyData, 4);
            } else {
                encoder.AddBitString(keyData, 3);
            }

            return ByteConverter.GetAsciiString(ByteConverter.ToPem(encoder.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        /// <summary>
        /// Builds the PKCS#8 or SubjectPublicKeyInfo form of a DSA key. The AlgorithmIdentifier
        /// carries the id-dsa OID followed by a SEQUENCE of the domain values p, q and g. The key
        /// itself is a single INTEGER: x under tag 4 for a private key, y under a BIT STRING for a
        /// public one.
        /// </summary>
        public static string DsaToPkcs8Pem(DSAParameters parameters) {
            BerEncoder encoder = new BerEncoder();
            encoder.InitSequence();
            bool isPrivate = parameters.X != null && parameters.X.Length > 0;
            if (isPrivate) {
                encoder.AddInteger(0);
            }

            BerEncoder algorithm = new BerEncoder();
            algorithm.InitSequence();
            algorithm.AddObjectIdentifier("1.2.840.10040.4.1");
            BerEncoder domain = new BerEncoder();
            domain.InitSequence();
            // P, Q and G are added without the null or empty checks used in EncodeDsaParameters,
            // so all three need to be set.
            domain.AddBigInteger(parameters.P);
            domain.AddBigInteger(parameters.Q);
            domain.AddBigInteger(parameters.G);
            algorithm.AddChild(domain);
            encoder.AddChild(algorithm);
            if (isPrivate) {
                BerEncoder privateKey = new BerEncoder();
                // A separate encoder holds only x, and its encoded bytes become the content
                // wrapped under tag 4.
                privateKey.AddBigInteger(parameters.X);
                encoder.AddWrapped(privateKey.GetEncoded(), 4);
            } else {
                BerEncoder publicKey = new BerEncoder();
                publicKey.AddBigInteger(parameters.Y);
                encoder.AddBitString(publicKey.GetEncoded(), 3);
            }

            return ByteConverter.GetAsciiString(ByteConverter.ToPem(encoder.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        /// <summary>
        /// Encodes an ECDSA or ECDH key as PEM. Any other curve kind yields an empty string rather
        /// than an exception. The private form is PKCS#8 with an ECPrivateKey inside, and the
        /// public form is SubjectPublicKeyInfo with the uncompressed point.
        /// </summary>
        public static string EcKeyToPem(EccParameters key, bool publicOnly) {
            if (!key.IsEcdsa() && !key.IsEcdh()) {
                return "";
            }

            // publicOnly forces the public form even when PrivateKey holds data. With publicOnly
            // false, an empty PrivateKey still yields the public form.
            bool isPrivate = !publicOnly && (key.PrivateKey != null && key.PrivateKey.Length > 0);
            BerEncoder encoder = new BerEncoder();
            // Both coordinates are padded to this size so the point has a fixed length. For a
            // field size of 32 the point is 1 + 32 + 32 = 65 bytes.
            int fieldSize = key.GetFieldSize();
            ArrayComparer point;
            // BeginSequence/EndSequence and BeginTagged/EndTagged are used as nesting pairs and
            // are closed in reverse order of opening.
            encoder.BeginSequence();
            if (isPrivate) {
                encoder.AddInteger(0);
            }

            encoder.BeginSequence();
            // The AlgorithmIdentifier is id-ecPublicKey followed by the named-curve OID as its
            // parameter.
            encoder.AddObjectIdentifier("1.2.840.10045.2.1");
            encoder.AddObjectIdentifier(key.GetCurveOid());
            encoder.EndSequence();
            if (isPrivate) {
                // The ECPrivateKey SEQUENCE is opened inside tag 4, the OCTET STRING that
                // PrivateKeyInfo uses for the private key.
                encoder.BeginTagged(4);
                encoder.BeginSequence();
                // The ECPrivateKey version is 1, separate from the outer PrivateKeyInfo version 0.
                encoder.AddInteger(1);
                encoder.AddPrimitive(key.PrivateKey, 4);
                // The public point is included only when both X and Y are non-empty. Otherwise the
                // ECPrivateKey ends after the private scalar.
                if (key.X != null && key.X.Length > 0 && key.Y != null && key.Y.Length > 0) {
                    point = new ArrayComparer();
                    // 0x04 is the uncompressed-point prefix, followed by X and then Y.
                    point.AppendByte(4);
                    point.Append(EccParameters.PadTo(key.X, fieldSize));
                    point.Append(EccParameters.PadTo(key.Y, fieldSize));
                    // 161 is 0xA1, the constructed context tag [1] that explicitly wraps the
                    // optional publicKey BIT STRING.
                    encoder.BeginTagged(161);
                    encoder.AddBitString(point.ToArray(), 3);
                    encoder.EndTagged();
                }

                encoder.EndSequence();
                encoder.EndTagged();
            } else {
                // The public form uses X and Y without the presence check done on the private
                // path.
                point = new ArrayComparer();
                point.AppendByte(4);
                point.Append(EccParameters.PadTo(key.X, fieldSize));
                point.Append(EccParameters.PadTo(key.Y, fieldSize));
                encoder.AddBitString(point.ToArray(), 3);
            }

            encoder.EndSequence();
            return ByteConverter.GetAsciiString(ByteConverter.ToPem(encoder.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        /// <summary>
        /// Encodes an Ed25519 or Ed448 key as PEM, and other curves give an empty string. The
        /// private form is OneAsymmetricKey with the raw private key and an optional public key.
        /// The public form is SubjectPublicKeyInfo with the raw public key bytes.
        /// </summary>
        public static string EdKeyToPem(EccParameters key, bool publicOnly) {
            if (!key.IsEd25519() && !key.IsEd448()) {
                return "";
            }

            bool isPrivate = !publicOnly && (key.EdPrivateKey != null && key.EdPrivateKey.Length > 0);
            bool hasPublic = key.EdPublicKey != null && key.EdPublicKey.Length > 0;
            BerEncoder encoder = new BerEncoder();
            encoder.BeginSequence();
            if (isPrivate) {
                // Version 1 signals that the optional public key field follows. Version 0 means
                // only the private key is present.
                encoder.AddInteger(hasPublic ? 1 : 0);
            }

            // The Edwards AlgorithmIdentifier holds only the curve OID, with no parameters.
            encoder.BeginSequence();
            encoder.AddObjectIdentifier(key.GetCurveOid());
            encoder.EndSequence();
            if (isPrivate) {
                // The private key is an OCTET STRING placed inside the OCTET STRING opened by tag
                // 4, so the raw key bytes are wrapped twice.
                encoder.BeginTagged(4);
                encoder.AddPrimitive(key.EdPrivateKey, 4);
                encoder.EndTagged();
                if (hasPublic) {
                    // 129 is implicit context tag [1], the optional public key field. Its BIT
                    // STRING content starts with the unused-bits byte.
                    ArrayComparer publicBits = new ArrayComparer();
                    publicBits.AppendByte(0);
                    publicBits.Append(key.EdPublicKey);
                    encoder.AddPrimitive(publicBits.ToArray(), 129);
                }
            } else {
                // Public form: there is no version, and the BIT STRING carries the key bytes as
                // they are.
                encoder.AddBitString(key.EdPublicKey, 3);
            }

            encoder.EndSequence();
            return ByteConverter.GetAsciiString(ByteConverter.ToPem(encoder.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        /// <summary>
        /// Parses a comma-separated list of "type:value" entries, such as "dns:host,email:name",
        /// into GeneralName items. The type prefix of each entry picks the GeneralName choice
        /// number. The text after the first colon becomes the value unchanged.
        /// </summary>
        public static AltNameEncoder ParseSubjectAltNames(string value) {
            AltNameEncoder names = new AltNameEncoder();
            string[] entries = ByteConverter.Split(value, ",");
            for (int i = 0; i < entries.Length; i++) {
                string entry = entries[i];
                int colon = entry.IndexOf(':');
                // An entry with no colon, or with the colon first and so an empty type, rejects
                // the whole list.
                if (!(colon > 0 && colon < entry.Length)) {
                    throw new EdiException("Bad format in SubjectAltNames");
                }

                // The type is lowercased with the invariant culture and matched by prefix, so
                // "DNS" and "dnsName" both select tag 2.
                string type = ByteConverter.Substring(entry, 0, colon).ToLower(CultureInfo.InvariantCulture);
                string name = ByteConverter.SubstringFrom(entry, colon + 1);
                int tag = 0;
                GeneralName generalName = new GeneralName();
                generalName.Text = name;
                Asn1Object element = generalName;
                // The choice numbers follow GeneralName: 1 email, 2 dns, 6 uri, 7 ip and 8 rid.
                // Any other type, including dirname, raises "not supported".
                if (type.StartsWith("email", StringComparison.Ordinal)) {
                    tag = 1;
                } else if (type.StartsWith("uri", StringComparison.Ordinal)) {
                    tag = 6;
                } else if (type.StartsWith("dns", StringComparison.Ordinal)) {
                    tag = 2;
                } else if (type.StartsWith("rid", StringComparison.Ordinal)) {
                    tag = 8;
                } else if (type.StartsWith("ip", StringComparison.Ordinal)) {
                    tag = 7;
                } else {
                    throw new EdiException(type + " not supported.");
                }

                // OR-ing in 128 sets the context-specific class bit, so dns becomes 2 | 128 = 130.
                element.SetTag(tag | 128);
                names.AddItem(element);
            }

            return names;
        }

        /// <summary>
        /// Inverse of ParseSubjectAltNames for display: decodes the DER and joins "type:value"
        /// pairs with commas. Names whose Text is null are skipped, tag 0 gets no prefix, tag 4 is
        /// shown as dirname, and any other unlisted tag throws.
        /// </summary>
        public static string FormatSubjectAltNames(byte[] data) {
            AltNameEncoder names = new AltNameEncoder();
            names.Decode(data);
            string result = "";
            for (int i = 0; i < names.GetCount(); i++) {
                GeneralName name = (GeneralName)names.GetItem(i);
                if (name.Text == null) {
                    continue;
                }

                // The comma is added only when something is already printed, so separators appear
                // only between printed entries.
                if (result.Length > 0) {
                    result += ",";
                }

                switch (name.TagNumber) {
                case 0:
                    break;
                case 1:
                    result += "email:";
                    break;
                case 2:
                    result += "dns:";
                    break;
                case 4:
                    result += "dirname:";
                    break;
                case 6:
                    result += "uri:";
                    break;
                case 7:
                    result += "ip:";
                    break;
                case 8:
                    result += "rid:";
                    break;
                default:
                    throw new EdiException("SubjectAltName type is not supported.");
                }

                result += name.Text;
            }

            return result;
        }

        /// <summary>
        /// Returns the bit length of the modulus rounded up to whole bytes. For 2047 bits this
        /// gives (2047 + 7) / 8 * 8 = 2048, and 2049 bits gives 2056.
        /// </summary>
        public static int GetRoundedKeyBits(byte[] modulus) {
            int bits = new AsnInteger2(1, modulus).GetBitLength();
            return (bits + 7) / 8 * 8;
        }

        /// <summary>
        /// Reports the key size in bits according to the public key type. RSA uses the modulus, DSA
        /// uses the domain P, and EC or Edwards keys look up the curve's size by OID. Unrecognized
        /// types give 0.
        /// </summary>
        public static int GetPublicKeyBits(PemDocument info) {
            Asn1Object publicKey = info.PublicKey;
            if (publicKey is RsaPublicKeyInfo) {
                return GetRoundedKeyBits(((RsaPublicKeyInfo)publicKey).Modulus.Value);
            }

            if (publicKey is AsnRawInteger) {
                DsaParamsReader domain = new DsaParamsReader();
                // The DSA domain is decoded from the encoded algorithm parameters, and its P sets
                // the size.
                domain.Decode(info.Algorithm.Parameters.GetEncoded());
                return GetRoundedKeyBits(domain.P.Value);
            }

            if (publicKey is AsnInteger) {
                Asn1Object parameters = info.Algorithm.Parameters;
                string oid;
                // EC keys carry the curve OID as the algorithm parameter. When parameters are
                // absent, as for Edwards keys, the algorithm OID itself names the curve.
                if (parameters.IsPresent) {
                    oid = ((ObjectIdentifier)parameters).Id;
                } else {
                    parameters = info.Algorithm.AlgorithmOid;
                    oid = ((ObjectIdentifier)parameters).Id;
                }

                // GetCurveId turns the OID into a curve id, and GetKeyBits gives that curve's
                // size.
                return EccParameters.GetKeyBits(EccParameters.GetCurveId(oid));
            }

            return 0;
        }

        /// <summary>
        /// Maps the SubjectPublicKeyInfo algorithm OID to a short name: rsaEncryption, id-dsa,
        /// id-ecPublicKey, and the Ed25519 and Ed448 OIDs, which both give "EdDSA". Unknown OIDs
        /// give an empty string.
        /// </summary>
        public static string GetKeyAlgorithmName(PemDocument info) {
            string oid = info.Algorithm.AlgorithmOid.Id;
            if (oid.Equals("1.2.840.113549.1.1.1")) {
                return "RSA_RSA";
            }

            if (oid.Equals("1.2.840.10040.4.1")) {
                return "X957_DSA";
            }

            if (oid.Equals("1.2.840.10045.2.1")) {
                return "IdEcPublicKey";
            }

            if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
                return "EdDSA";
            }

            return "";
        }

        /// <summary>
        /// Returns a KeyFactory for the algorithm, from the "BCFIPS" provider when FipsSupport
        /// reports FIPS mode and from the default lookup otherwise. Any failure is rethrown as
        /// CryptographicException carrying only the original message.
        /// </summary>
        public static KeyFactory GetKeyFactory(string algorithm) {
            try {
                if (FipsSupport.IsEnabled()) {
                    return KeyFactory.GetInstance(algorithm, "BCFIPS");
                }

                return KeyFactory.GetInstance(algorithm);
            } catch (Exception ex) {
                throw new CryptographicException(ex.Message);
            }
        }

        /// <summary>
        /// Builds an AsymmetricKey from a parsed public key, using the same type dispatch as
        /// GetPublicKeyBits. Every failure inside a branch is reported as EdiException 280 with a
        /// generic message, and an unrecognized key type also raises 280.
        /// </summary>
        public static AsymmetricKey CreatePublicKey(PemDocument info) {
            AsymmetricKey key = null;
            Asn1Object publicKey = info.PublicKey;
            KeyFactory factory;
            string message;
            if (publicKey is RsaPublicKeyInfo) {
                try {
                    factory = GetKeyFactory("RSA");
                    AsnInteger2 modulus = new AsnInteger2(1, ((RsaPublicKeyInfo)publicKey).Modulus.Value);
                    AsnInteger2 exponent = new AsnInteger2(1, ((RsaPublicKeyInfo)publicKey).PublicExponent.Value);
                    key = factory.GeneratePublic(new RsaKeySpec(modulus, exponent));
                } catch (Exception) {
                    message = "Could not validate key data.";
                    throw new EdiException(280, message);
                }
            } else if (publicKey is AsnRawInteger) {
                try {
                    DsaParamsReader domain = new DsaParamsReader();
                    domain.Decode(info.Algorithm.Parameters.GetEncoded());
                    // y comes from the key body, while p, q and g come from decoding the algorithm
                    // parameters.
                    AsnInteger2 y = new AsnInteger2(1, publicKey.Value);
                    AsnInteger2 p = new AsnInteger2(1, domain.P.Value);
                    AsnInteger2 q = new AsnInteger2(1, domain.Q.Value);
                    AsnInteger2 g = new AsnInteger2(1, domain.G.Value);
                    KeySpec spec = new DsaKeySpec(y, p, q, g);
                    factory = GetKeyFactory("DSA");
                    key = factory.GeneratePublic(spec);
                } catch (Exception) {
                    message = "Could not validate key data.";
                    throw new EdiException(280, message);
                }
            } else if (publicKey is AsnInteger) {
                try {
                    string oid = "";
                    Asn1Object parameters = info.Algorithm.Parameters;
                    if (parameters.IsPresent) {
                        oid = ((ObjectIdentifier)parameters).Id;
                    } else {
                        parameters = info.Algorithm.AlgorithmOid;
                        oid = ((ObjectIdentifier)parameters).Id;
                    }

                    int curveId = EccParameters.GetCurveId(oid);
                    // The two Edwards OIDs take the raw key bytes as they are. Other curves go
                    // through the curve registry and the EC point path.
                    if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
                        EdCurveSpec curveSpec = new EdCurveSpec(curveId);
                        key = new EdPublicKeyParams(publicKey.Value, curveSpec);
                    } else {
                        Asn1Value curve = CurveRegistry.GetCurve(curveId);
                        // GetBitStringData takes the point bytes out of the key's BIT STRING
                        // content. SetCurveOid runs before SetPublicPoint, and the coordinates are
                        // then read back from ecc.X and ecc.Y.
                        byte[] point = CipherSizes.GetBitStringData(publicKey.Value);
                        EccParameters ecc = new EccParameters();
                        ecc.SetCurveOid(oid);
                        ecc.SetPublicPoint(point);
                        key = new EcKeySpec(new AsnInteger2(1, ecc.X), new AsnInteger2(1, ecc.Y), curve, oid);
                    }
                } catch (Exception) {
                    message = "Could not validate key data.";
                    throw new EdiException(280, message);
                }
            } else {
                throw new EdiException(280, "Unrecognized public key format.");
            }

            return key;
        }

        /// <summary>
        /// PEM-armors the full DER of info under the "PUBLIC KEY" label.
        /// </summary>
        public static string PublicKeyToPem(PemDocument info) {
            return ByteConverter.GetAsciiString(ByteConverter.ToPem(info.GetEncoded(), "PUBLIC KEY"));
        }

        /// <summary>
        /// Collects the extensions listed in the PKCS#9 extensionRequest attribute and ignores all
        /// other attributes. Only the first value of each such attribute is read.
        /// </summary>
        public static AttributeList ExtractExtensionRequests(AttributeSet attributes) {
            AttributeList extensions = new AttributeList();
            for (int i = 0; i < attributes.GetCount(); i++) {
                Attribute attribute = (Attribute)attributes.GetItem(i);
                string oid = attribute.Type.Id;
                if (!oid.Equals("1.2.840.113549.1.9.14")) {
                    continue;
                }

                Asn1Object value = attribute.Values.GetItem(0);
                BerEncoder reader = new BerEncoder(value.Value);
                // The loop has no bound: elements are read by index until GetElement throws, and
                // that first exception ends the list.
                for (int index = 0; ; index++) {
                    BerEncoder element;
                    try {
                        element = reader.GetElement(index);
                    } catch (Exception) {
                        break;
                    }

                    string extensionOid = element.GetObjectIdentifier(0);
                    BerEncoder criticalFlag = null;
                    BerEncoder extensionValue;
                    // A third element means the optional critical BOOLEAN sits before the value.
                    try {
                        extensionValue = element.GetElement(2);
                        criticalFlag = element.GetElement(1);
                    } catch (Exception) {
                        // Two-element form: index 1 holds the value and criticalFlag stays null.
                        extensionValue = element.GetElement(1);
                    }

                    ExtensionEntry entry = new ExtensionEntry();
                    entry.ExtnId.Id = extensionOid;
                    // ExtnValue receives extensionValue.Content, and the critical flag below
                    // likewise keeps only its Content bytes.
                    entry.ExtnValue.Value = extensionValue.Content;
                    // Criticality is taken from the request when the flag is present. Otherwise
                    // the entry is non-critical.
                    if (criticalFlag != null) {
                        entry.Critical.IsPresent = true;
                        entry.Critical.Value = criticalFlag.Content;
                    } else {
                        entry.Critical.IsPresent = false;
                    }
                    extensions.AddItem(entry);
                }
            }

            return extensions;
        }

        /// <summary>
        /// Dumps every attribute except extensionRequest, which ExtractExtensionRequests and
        /// FormatExtensions cover. Each attribute gets its OID on one line and the hex of its first
        /// value, indented four more spaces.
        /// </summary>
        public static string FormatExtensionRequests(string indent, AttributeSet attributes) {
            string result = "";
            for (int i = 0; i < attributes.GetCount(); i++) {
                Attribute attribute = (Attribute)attributes.GetItem(i);
                string oid = attribute.Type.Id;
                if (oid.Equals("1.2.840.113549.1.9.14")) {
                    continue;
                }

                result = result + indent + oid + ":\n";
                result += FormatHexDump(attribute.Values.GetItem(0).Value, indent + "    ", ":", false, 16, "\n");
            }

            return result;
        }

        /// <summary>
        /// Turns ExtensionEntry items into CertificateExtension objects. An entry counts as
        /// critical only when its flag has a value whose first byte is non-zero, so an absent flag
        /// means non-critical.
        /// </summary>
        public static ObjectList ConvertExtensions(AttributeList entries) {
            ObjectList extensions = new ObjectList();
            for (int i = 0; i < entries.GetCount(); i++) {
                ExtensionEntry entry = (ExtensionEntry)entries.GetItem(i);
                extensions.Add(new CertificateExtension(entry.ExtnId.Id, entry.ExtnValue.Value, entry.Critical.HasValue() && entry.Critical.Value[0] != 0));
            }

            return extensions;
        }

        /// <summary>
        /// Renders requested extensions with their X.509 labels, and unknown OIDs print the OID
        /// itself. An empty list gives an empty string with no header.
        /// </summary>
        public static string FormatExtensions(string indent, ObjectList extensions) {
            if (extensions.Count == 0) {
                return "";
            }

            string result = indent + "Requested Extension:\n";
            string nameIndent = indent + "    ";
            string valueIndent = indent + "        ";
            for (int i = 0; i < extensions.Count; i++) {
                CertificateExtension extension = (CertificateExtension)extensions[i];
                string oid = extension.GetOid();
                if (oid.Equals("2.5.29.14")) {
                    result = result + nameIndent + "X509v3 Subject Key Identifier:\n";
                } else if (oid.Equals("2.5.29.15")) {
                    result = result + nameIndent + "X509v3 Key Usage:\n";
                } else if (oid.Equals("2.5.29.17")) {
                    result = result + nameIndent + "X509 Subject Alternative Name:\n";
                    // Subject Alternative Name is the one extension shown as readable text, and
                    // continue skips the hex dump that every other extension receives.
                    // FormatSubjectAltNames throws on unsupported name types, which ends the whole
                    // rendering.
                    result = result + valueIndent + FormatSubjectAltNames(extension.GetValue()) + "\n";
                    continue;
                } else if (oid.Equals("2.5.29.19")) {
                    result = result + nameIndent + "X509v3 Basic Constraints:\n";
                } else if (oid.Equals("2.5.29.31")) {
                    result = result + nameIndent + "X509v3 CRL Distribution Points:\n";
                } else if (oid.Equals("2.5.29.32")) {
                    result = result + nameIndent + "X509v3 Certificate Policies:\n";
                } else if (oid.Equals("2.5.29.35")) {
                    result = result + nameIndent + "X509v3 Authority Key Identifier:\n";
                } else if (oid.Equals("2.5.29.37")) {
                    result = result + nameIndent + "X509v3 Extended Key Usage:\n";
                } else {
                    result = result + nameIndent + oid + ":\n";
                }

                result += FormatHexDump(extension.GetValue(), valueIndent, ":", false, 16, "\n");
            }

            return result;
        }

        /// <summary>
        /// Decodes a DER list of OIDs and joins the dotted OIDs with ", ". Null or empty input
        /// gives "".
        /// </summary>
        public static string FormatKeyPurposes(byte[] data) {
            if (data == null || data.Length == 0) {
                return "";
            }

            string result = "";
            ObjectIdentifierList purposes = new ObjectIdentifierList();
            purposes.Decode(data);
            for (int i = 0; i < purposes.GetCount(); i++) {
                result = result + (result.Length > 0 ? ", " : "") + ((ObjectIdentifier)purposes.GetItem(i)).Id;
            }

            return result;
        }

        /// <summary>
        /// Builds the DER list from a comma-separated string of dotted OIDs, trimming spaces around
        /// each. The OIDs are taken as given, with no name lookup.
        /// </summary>
        public static byte[] EncodeKeyPurposes(string purposes) {
            ObjectIdentifierList list = new ObjectIdentifierList();
            string[] parts = ByteConverter.Split(purposes, ",");
            for (int i = 0; i < parts.Length; i++) {
                string oid = parts[i].Trim();
                ObjectIdentifier identifier = new ObjectIdentifier();
                identifier.Id = oid;
                list.AddItem(identifier);
            }

            return list.GetEncoded();
        }

        /// <summary>
        /// Decodes key-usage bytes as an INTEGER and keeps only the low 8 bits, so a value of
        /// 0x01A0 becomes 0xA0. Null or empty input gives 0.
        /// </summary>
        public static int GetKeyUsageByte(byte[] data) {
            if (data == null || data.Length == 0) {
                return 0;
            }

            AsnInteger usage = new AsnInteger();
            usage.Decode(data);
            int value = ByteConverter.ToInt32(usage.Value, 0, usage.Value.Length);
            return value & 255;
        }

        /// <summary>
        /// Turns a comma-separated list of key-usage names into flags. Each trimmed part is
        /// compared case-insensitively with every KeyUsageNames entry, and the ScratchIndices value
        /// at the same index is ORed in. Unknown names are ignored, and duplicates do not change
        /// the result.
        /// </summary>
        public static int ParseKeyUsage(string usage) {
            int flags = 0;
            string[] parts = ByteConverter.Split(usage, ",");
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i].Trim();
                for (int j = 0; j < KeyUsageNames.Length; j++) {
                    if (ByteConverter.EqualsIgnoreCase(part, KeyUsageNames[j])) {
                        flags |= ScratchIndices[j];
                    }
                }
            }

            return flags;
        }

        /// <summary>
        /// Lists, in table order and joined by ", ", the KeyUsageNames whose full ScratchIndices
        /// mask is set. Zero gives "".
        /// </summary>
        public static string FormatKeyUsage(int usage) {
            if (usage == 0) {
                return "";
            }

            string result = "";
            for (int i = 0; i < ScratchIndices.Length; i++) {
                if ((usage & ScratchIndices[i]) == ScratchIndices[i]) {
                    if (result.Length > 0) {
                        result += ", ";
                    }

                    result += KeyUsageNames[i];
                }

                // Each table mask is cleared after its check, matched or not, so whatever is left
                // after the loop is bits that no table entry covers.
                usage &= ~ScratchIndices[i];
            }

            if (usage != 0) {
                if (result.Length > 0) {
                    result += ", ";
                }

                // Leftover bits are appended after "Other Purposes: " as the hex value from
                // ToHexPadded(usage, 4).
                result = result + "Other Purposes: " + ByteConverter.ToHexPadded(usage, 4);
            }

            return result;
        }

        /// <summary>
        /// Reads a whole file into memory. A path that IsFilePath rejects returns
        /// AuthenticatorBase.Empty instead of throwing, and the FileHelper is created before that
        /// check.
        /// </summary>
        public static byte[] ReadFileBytes(string path) {
            FileHelper file = new FileHelper(path);
            if (!CollectionUtil.IsFilePath(path)) {
                return AuthenticatorBase.Empty;
            }

            ArrayComparer buffer = new ArrayComparer();
            // Data is read in 64 KiB chunks, which are appended until Read returns 0 or less.
            byte[] chunk = new byte[65536];
            int read = 0;
            ContentReader reader = null;
            try {
                try {
                    reader = new ContentReader(file);
                    while ((read = reader.Read(chunk)) > 0) {
                        buffer.Append(chunk, 0, read);
                    }

                    reader.Close();
                } catch (Exception) {
                    // Any open or read failure becomes EdiException 305 naming the path.
                    throw new EdiException(305, "Could not read file (" + file.GetPath() + ").");
                }
            } finally {
                // The finally block closes the reader again on both success and failure and
                // swallows errors from that close, so Close may run twice.
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// Parses a PKCS#10 request given as a file path, as PEM text or as the request bytes held
        /// in a string. It checks the signature and returns KeyMaterial describing the requested
        /// key. When details has at least one slot, details[0] receives a readable report.
        /// </summary>
        public static KeyMaterial ParseCertificateRequest(string request, string[] details) {
            KeyMaterial material = null;
            byte[] der;
            CertificationRequest csr;
            ObjectList extensions;
            if (CollectionUtil.IsFilePath(request)) {
                try {
                    request = ByteConverter.GetString(ReadFileBytes(request));
                } catch (Exception ex) {
                    throw new EdiException(303, "Failed to open CSR file. (Error: " + EdiException.GetMessage(ex) + ")");
                }
            }

            // The PEM labels "NEW CERTIFICATE REQUEST" and "CERTIFICATE REQUEST" are tried in that
            // order. If neither block is found, the string itself is converted to bytes and
            // decoded as DER.
            der = ReadPemBlock(request, "NEW CERTIFICATE REQUEST");
            if (der == null) {
                der = ReadPemBlock(request, "CERTIFICATE REQUEST");
            }

            if (der == null) {
                der = ByteConverter.GetBytes(request);
            }

            csr = new CertificationRequest();
            try {
                // Decoding errors are rethrown as EdiException 0 with the inner message.
                csr.Decode(der);
            } catch (Exception ex) {
                throw new EdiException(0, "Failed to parse CSR ASN.1 data. (Error: " + EdiException.GetMessage(ex) + ")");
            }

            try {
                // Signature check: element 0 of the outer DER is the request info. The bytes of
                // requestInfo from its start up to the reader position after ReadElement(1) are
                // hashed as the signed data.
                BerEncoder reader = new BerEncoder(der);
                byte[] requestInfo = reader.GetElementBytes(0);
                reader = new BerEncoder(requestInfo);
                reader.ReadElement(1);
                byte[] signedData = ByteConverter.CopyRange(requestInfo, 0, reader.GetPosition());
                IntegerConverter verifier = new IntegerConverter();
                // Only RSA and DSA keys are verified, and GetPublicKeyParameters throws for any
                // other key type. That error, an unknown signature OID and a false verify result
                // all surface as EdiException 0 "Failed to verify CSR signature".
                object keyParameters = GetPublicKeyParameters(csr.Info.PublicKeyInfo);
                string hashName = GetSignatureHashName(csr.SignatureAlgorithm.AlgorithmOid.Id);
                byte[] hash = IntegerConverter.ComputeHash(hashName, signedData);
                if (keyParameters is RSAParameters) {
                    verifier.ImportRsa((RSAParameters)keyParameters);
                    if (!verifier.VerifyRsa(CipherSizes.GetBitStringData(csr.Signature.Value), hash, hashName)) {
                        throw new Exception("Verify Failed.");
                    }
                } else if (keyParameters is DSAParameters) {
                    verifier.ImportDsa((DSAParameters)keyParameters);
                    if (!verifier.VerifyDsa(CipherSizes.GetBitStringData(csr.Signature.Value), hash, hashName)) {
                        throw new Exception("Verify Failed.");
                    }
                }
            } catch (Exception ex) {
                throw new EdiException(0, "Failed to verify CSR signature. (Error: " + EdiException.GetMessage(ex) + ")");
            }

            // The KeyMaterial is built from the PEM of the request's SubjectPublicKeyInfo, and the
            // request flag and metadata are then set on its info.
            material = new KeyMaterial(ByteConverter.GetBytes(PublicKeyToPem(csr.Info.PublicKeyInfo)));
            material.GetInfo().SetRequest(true);
            material.GetInfo().SetVersion(string.Concat(csr.Info.Version.Number));
            material.GetInfo().SetSignatureAlgorithm(GetSignatureAlgorithmName(csr.SignatureAlgorithm.AlgorithmOid.Id));
            material.GetInfo().SetSubject(FormatDistinguishedName(csr.Info.Subject.Name));
            material.GetInfo().SetSubjectData(EncodeDistinguishedName(csr.Info.Subject.Name, true));
            // The extension requests are extracted once, stored on the info and reused for the
            // report.
            extensions = ConvertExtensions(ExtractExtensionRequests(csr.Info.Attributes));
            material.GetInfo().SetExtensions(extensions);
            if (details != null && details.Length > 0) {
                // The report is built with {0} to {5} placeholders and filled with string.Replace
                // rather than string.Format, so braces in the appended dumps need no escaping.
                string text = "Certificate Request:\n    Data:\n        Version: {0} (0x{1})\n        Subject: {2}\n        Subject Public Key Info:\n            Public Key Algorithm: {3}\n                Public-Key: ({4} bit)\n"
                    + FormatPublicKeyDetails(csr.Info.PublicKeyInfo, "                ", 16, "\n")
                    + "        Attributes:\n"
                    + FormatExtensions("        ", extensions)
                    + FormatExtensionRequests("        ", csr.Info.Attributes)
                    + "    Signature Algorithm: {5}\n"
                    + FormatHexDump(csr.Signature.Value, "         ", ":", false, 16, "\n");
                // {0} is the material's version string and {1} the hex of the version number. {3}
                // and {5} append the algorithm OIDs in parentheses, and {4} is GetKeyLength shown
                // as bits.
                details[0] = text.Replace("{0}", material.GetVersion()).Replace("{1}", ByteConverter.ToHexString(csr.Info.Version.Number)).Replace("{2}", material.GetSubject()).Replace("{3}", material.GetPublicKeyAlgorithm() + " (" + csr.Info.PublicKeyInfo.Algorithm.AlgorithmOid.Id + ")").Replace("{4}", string.Concat(material.GetKeyLength())).Replace("{5}", material.GetSignatureAlgorithm() + " (" + csr.SignatureAlgorithm.AlgorithmOid.Id + ")");
            }

            return material;
        }

        /// <summary>
        /// Formats bytes as hex pairs, each followed by separator, starting every line with indent
        /// and breaking after every bytesPerLine bytes. For {0x0A, 0xFF, 0x01} with bytesPerLine 2
        /// and separator ":", the output is indent "0a:ff:" lineEnd indent "01:" lineEnd.
        /// </summary>
        public static string FormatHexDump(byte[] data, string indent, string separator, bool upperCase, int bytesPerLine, string lineEnd) {
            StringBuilder builder = new StringBuilder();
            char[] digits = upperCase ? new char[] {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
            } : new char[] {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
            };
            for (int i = 0; i < data.Length; i++) {
                // bytesPerLine must be positive, because 0 makes the modulo throw
                // DivideByZeroException. Empty data produces just lineEnd, with no indent.
                if (i % bytesPerLine == 0) {
                    builder.Append(indent);
                }

                builder.Append(digits[(data[i] & 240) >> 4]);
                builder.Append(digits[data[i] & 15]);
                builder.Append(separator);
                // There is no break after the last byte, so the single lineEnd appended after the
                // loop ends the dump exactly once.
                if ((i + 1) % bytesPerLine == 0 && i + 1 < data.Length) {
                    builder.Append(lineEnd);
                }
            }

            builder.Append(lineEnd);
            return builder.ToString();
        }

        /// <summary>
        /// Writes the public key as labelled hex dumps: modulus and exponent for RSA, pub, P, Q and
        /// G for DSA, and a plain Data dump for anything else.
        /// </summary>
        public static string FormatPublicKeyDetails(PemDocument info, string indent, int bytesPerLine, string lineEnd) {
            StringBuilder builder = new StringBuilder();
            Asn1Object publicKey = info.PublicKey;
            if (publicKey is RsaPublicKeyInfo) {
                try {
                    builder.Append(indent + "Modulus:\n");
                    builder.Append(FormatHexDump(((RsaPublicKeyInfo)publicKey).Modulus.Value, indent + "    ", ":", false, bytesPerLine, lineEnd));
                    builder.Append(indent + "Exponent: ");
                    AsnInteger2 exponent = new AsnInteger2(1, ((RsaPublicKeyInfo)publicKey).PublicExponent.Value);
                    // The exponent is printed in decimal and then in hex inside "(0x...)".
                    builder.Append(exponent.GetIntValue() + " (0x");
                    builder.Append(ByteConverter.ToHexString(exponent.GetIntValue()));
                    builder.Append(")\n");
                } catch (Exception) {
                    // A failure appends "Error!!!" with no line end and keeps whatever was already
                    // written for that key.
                    builder.Append(indent + "Error!!!");
                }
            } else if (publicKey is AsnRawInteger) {
                try {
                    DsaParamsReader domain = new DsaParamsReader();
                    domain.Decode(info.Algorithm.Parameters.GetEncoded());
                    builder.Append(indent + "pub:\n");
                    builder.Append(FormatHexDump(publicKey.Value, indent + "    ", ":", false, bytesPerLine, lineEnd));
                    builder.Append(indent + "P:\n");
                    builder.Append(FormatHexDump(domain.P.Value, indent + "    ", ":", false, bytesPerLine, lineEnd));
                    builder.Append(indent + "Q:\n");
                    builder.Append(FormatHexDump(domain.Q.Value, indent + "    ", ":", false, bytesPerLine, lineEnd));
                    builder.Append(indent + "G:\n");
                    builder.Append(FormatHexDump(domain.G.Value, indent + "    ", ":", false, bytesPerLine, lineEnd));
                } catch (Exception) {
                    builder.Append(indent + "Error!!!");
                }
            } else {
                // The fallback dump uses a fixed 16 bytes per line and "\n", ignoring bytesPerLine
                // and lineEnd.
                builder.Append(indent + "Data:\n");
                builder.Append(FormatHexDump(publicKey.Value, indent + "    ", ":", false, 16, "\n"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts an RSA or DSA public key to the matching .NET parameter struct. The struct is
        /// returned as object, so callers test its type. Any other key type throws EdiException 0.
        /// </summary>
        public static object GetPublicKeyParameters(PemDocument info) {
            Asn1Object publicKey = info.PublicKey;
            object parameters;
            if (publicKey is RsaPublicKeyInfo) {
                try {
                    parameters = new RSAParameters() {
                        Modulus = ((RsaPublicKeyInfo)publicKey).Modulus.Value,
                        Exponent = ((RsaPublicKeyInfo)publicKey).PublicExponent.Value
                    };
                } catch (Exception) {
                    throw new EdiException(0, "Failed to parse RSA public key.");
                }
            } else if (publicKey is AsnRawInteger) {
                try {
                    // Y is the key body, while P, Q and G are decoded from the algorithm
                    // parameters.
                    DsaParamsReader domain = new DsaParamsReader();
                    domain.Decode(info.Algorithm.Parameters.GetEncoded());
                    parameters = new DSAParameters() {
                        Y = publicKey.Value,
                        P = domain.P.Value,
                        Q = domain.Q.Value,
                        G = domain.G.Value
                    };
                } catch (Exception) {
                    throw new EdiException(0, "Failed to parse DSA public key.");
                }
            } else {
                throw new EdiException(0, "Failed to parse public key.");
            }

            return parameters;
        }

        /// <summary>
        /// Maps a signature algorithm OID to the hash name used for hashing and verifying. The OIDs
        /// covered are DSA with SHA-1 or SHA-256, and RSA PKCS#1 with SHA-1, SHA-256, SHA-384 or
        /// SHA-512. Any other OID, including ECDSA ones, throws.
        /// </summary>
        public static string GetSignatureHashName(string oid) {
            if (oid.Equals("1.2.840.10040.4.3")) {
                return "SHA1";
            }

            if (oid.Equals("2.16.840.1.101.3.4.3.2")) {
                return "SHA256";
            }

            if (oid.Equals("1.2.840.113549.1.1.5")) {
                return "SHA1";
            }

            if (oid.Equals("1.2.840.113549.1.1.11")) {
                return "SHA256";
            }

            if (oid.Equals("1.2.840.113549.1.1.12")) {
                return "SHA384";
            }

            if (oid.Equals("1.2.840.113549.1.1.13")) {
                return "SHA512";
            }

            throw new EdiException(0, "Unknown signature Hash algorithm: " + oid + ".");
        }
    }
}
