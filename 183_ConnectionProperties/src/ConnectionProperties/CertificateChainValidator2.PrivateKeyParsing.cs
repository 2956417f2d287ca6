using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
namespace ConnectionProperties
{
    internal sealed partial class CertificateChainValidator2
    {
        /// <summary>
        /// Decodes DER key data into the slot matching key.KeyType (1 RSA, 2 DSA, 3 EC, 4 Edwards).
        /// When isPkcs8 is true, data is a PKCS#8 PrivateKeyInfo whose child 2 wraps the
        /// algorithm-specific key; otherwise it is the bare algorithm structure. Every failure,
        /// including unknown types, surfaces as PgpException 280 with the inner message appended.
        /// </summary>
        private static void ParsePkcs8Key(KeyDecodeResult key, byte[] data, bool isPkcs8)
        {
            // Errors are collected here and rethrown after the catch, so callers see only the
            // wrapped PgpException and never the original exception type.
            string error = "";
            try
            {
                Asn1Stream reader = new Asn1Stream(data);
                reader.DecodeSequence();
                if (key.KeyType == 1)
                {
                    if (isPkcs8)
                    {
                        // The algorithm OID is read from the outer PrivateKeyInfo, so a PKCS#8
                        // blob of another algorithm is rejected before any fields are read.
                        if (!"1.2.840.113549.1.1.1".Equals(GetAlgorithmOid(data)))
                        {
                            throw new Exception("Invalid PKCS8 RSA key data");
                        }
                        // Child 2 of PrivateKeyInfo is the OCTET STRING holding the RSAPrivateKey
                        // sequence. Child 0 of that sequence is the version, which is why the
                        // fields start at index 1.
                        reader = new Asn1Stream(reader.GetChild(2).ReadBytes());
                        reader.DecodeSequence();
                        key.Rsa.Modulus = reader.GetChild(1).ReadBytes();
                        key.Rsa.Exponent = reader.GetChild(2).ReadBytes();
                        key.Rsa.D = reader.GetChild(3).ReadBytes();
                        key.Rsa.P = reader.GetChild(4).ReadBytes();
                        key.Rsa.Q = reader.GetChild(5).ReadBytes();
                        key.Rsa.DP = reader.GetChild(6).ReadBytes();
                        key.Rsa.DQ = reader.GetChild(7).ReadBytes();
                        key.Rsa.InverseQ = reader.GetChild(8).ReadBytes();
                    }
                    else
                    {
                        // A bare RSAPrivateKey has the same layout as the unwrapped PKCS#8
                        // content: version, then modulus, exponent, D, P, Q, DP, DQ, InverseQ.
                        key.Rsa.Modulus = reader.GetChild(1).ReadBytes();
                        key.Rsa.Exponent = reader.GetChild(2).ReadBytes();
                        key.Rsa.D = reader.GetChild(3).ReadBytes();
                        key.Rsa.P = reader.GetChild(4).ReadBytes();
                        key.Rsa.Q = reader.GetChild(5).ReadBytes();
                        key.Rsa.DP = reader.GetChild(6).ReadBytes();
                        key.Rsa.DQ = reader.GetChild(7).ReadBytes();
                        key.Rsa.InverseQ = reader.GetChild(8).ReadBytes();
                    }
                }
                else if (key.KeyType == 2)
                {
                    if (isPkcs8)
                    {
                        if (!"1.2.840.10040.4.1".Equals(GetAlgorithmOid(data)))
                        {
                            throw new Exception("Invalid PKCS8 DSA key data");
                        }
                        // In PKCS#8 DSA the domain parameters P, Q and G sit in the
                        // AlgorithmIdentifier parameters (child 1, then child 1), not in the
                        // private key octets.
                        key.Dsa.P = reader.GetChild(1).GetChild(1).GetChild(0).ReadBytes();
                        key.Dsa.Q = reader.GetChild(1).GetChild(1).GetChild(1).ReadBytes();
                        key.Dsa.G = reader.GetChild(1).GetChild(1).GetChild(2).ReadBytes();
                        // The private key octets hold only X as an INTEGER. Y is not present in
                        // this form and is left unset.
                        reader = new Asn1Stream(reader.GetChild(2).ReadBytes());
                        reader.DecodeSequence();
                        key.Dsa.X = reader.ReadBytes();
                    }
                    else
                    {
                        // A bare DSA private key sequence is version, P, Q, G, Y, X, so index 0 is
                        // skipped.
                        key.Dsa.P = reader.GetChild(1).ReadBytes();
                        key.Dsa.Q = reader.GetChild(2).ReadBytes();
                        key.Dsa.G = reader.GetChild(3).ReadBytes();
                        key.Dsa.Y = reader.GetChild(4).ReadBytes();
                        key.Dsa.X = reader.GetChild(5).ReadBytes();
                    }
                }
                else if (key.KeyType == 3)
                {
                    EcCurveOid curve;
                    if (isPkcs8)
                    {
                        if (!"1.2.840.10045.2.1".Equals(GetAlgorithmOid(data)))
                        {
                            throw new Exception("Invalid PKCS8 ECC key data");
                        }
                        // Tag 48 is a constructed SEQUENCE, meaning explicit curve parameters. Any
                        // other tag is treated as a named-curve OID.
                        if (reader.GetChild(1).GetChild(1).GetTag() == 48)
                        {
                            curve = ParseEcPrivateKey(reader.GetChild(1).GetChild(1).ReadBytes());
                            key.Ec.CurveId = CurveIds.FromCurve(curve);
                        }
                        else
                        {
                            key.Ec.SetCurveOid(reader.GetChild(1).GetChild(1).ReadOid());
                        }
                        // From here on the reader is the inner ECPrivateKey sequence, so the
                        // shared code below works for both the PKCS#8 and the bare form.
                        reader = reader.GetChild(2).GetInner();
                        reader.DecodeSequence();
                    }
                    // Child 0 is the version and child 1 is the private scalar octets.
                    key.Ec.PrivateKey = reader.GetChild(1).ReadBytes();
                    Asn1Stream parameters = null;
                    Asn1Stream publicKey = null;
                    // With 4 children, both optional context-tagged fields [0] parameters and [1]
                    // publicKey are present. With 3 children, only one of them is, and the tag
                    // number decides which.
                    if (reader.GetChildCount() == 4)
                    {
                        parameters = reader.GetChild(2).GetChild(0);
                        publicKey = reader.GetChild(3).GetChild(0);
                    }
                    else if (reader.GetChildCount() == 3)
                    {
                        // Bit 32 marks a constructed encoding and the low nibble is the context
                        // tag number: 0 means parameters and 1 means the public key.
                        if ((reader.GetChild(2).GetTag() & 32) == 32 && (reader.GetChild(2).GetTag() & 15) == 0)
                        {
                            parameters = reader.GetChild(2).GetChild(0);
                        }
                        if ((reader.GetChild(2).GetTag() & 32) == 32 && (reader.GetChild(2).GetTag() & 15) == 1)
                        {
                            publicKey = reader.GetChild(2).GetChild(0);
                        }
                    }
                    // When the outer PKCS#8 also named a curve, these inner parameters override
                    // it.
                    if (parameters != null)
                    {
                        // Bit 16 is set for the SEQUENCE tag, meaning explicit curve parameters
                        // rather than an OID.
                        if ((parameters.GetTag() & 16) == 16)
                        {
                            curve = ParseEcPrivateKey(parameters.ReadBytes());
                            key.Ec.CurveId = CurveIds.FromCurve(curve);
                        }
                        else
                        {
                            key.Ec.SetCurveOid(parameters.ReadOid());
                        }
                    }
                    if (publicKey != null)
                    {
                        // The public point comes from a BIT STRING, so ReadBitString strips the
                        // unused-bits byte.
                        key.Ec.LoadPrivateKey(publicKey.ReadBitString());
                    }
                }
                else if (key.KeyType == 4)
                {
                    // Edwards keys use the PKCS#8 layout only: the algorithm OID is the curve, and
                    // child 2 wraps an OCTET STRING containing the raw private key.
                    key.Ed.SetCurveOid(reader.GetChild(1).GetChild(0).ReadOid());
                    Asn1Stream inner = new Asn1Stream(reader.GetChild(2).ReadBytes());
                    inner.DecodeChildren();
                    key.Ed.EncodedPrivateKey = inner.ReadBytes();
                    // Optional trailing fields start at index 3. A primitive context tag with bits
                    // 128 and 1 set ([1]) carries the public key. If several match, the last one
                    // wins.
                    for (int index = 3; index < reader.GetChildCount(); index++)
                    {
                        if ((reader.GetChild(index).GetTag() & 32) != 32 && (reader.GetChild(index).GetTag() & 129) == 129)
                        {
                            key.Ed.EncodedPublicKey = reader.GetChild(index).ReadBytes();
                        }
                    }
                    // Runs after both keys are read, even when no public key field was present.
                    key.Ed.DerivePublicKey();
                }
                else
                {
                    throw new PgpException(280, "Unknown key type.");
                }
            }
            catch (Exception ex)
            {
                error = PgpException.GetMessage(ex);
            }
            if (!StringUtil.IsNullOrEmpty(error))
            {
                throw new PgpException(280, "Error decoding key: " + error);
            }
        }
        /// <summary>
        /// The choice of parser depends only on whether the text contains "PRIVATE KEY"; anything
        /// else is parsed as a public key.
        /// </summary>
        public static void LoadPrivateKey(KeyDecodeResult key, string pem)
        {
            PemKeyBlock block;
            if (pem.Contains("PRIVATE KEY"))
            {
                block = ParsePrivatePem(pem);
            }
            else
            {
                block = ParsePublicPem(pem);
            }
            ApplyPemKey(key, block);
        }
        public static void LoadKeyFromPem(KeyDecodeResult key, string pem)
        {
            // These are the traditional algorithm-specific PEM labels. Generic labels such as
            // "BEGIN PRIVATE KEY" go to ParsePemKey.
            if (pem.Contains("BEGIN RSA PRIVATE KEY") || pem.Contains("BEGIN RSA PUBLIC KEY") || pem.Contains("BEGIN DSA PRIVATE KEY") || pem.Contains("BEGIN EC PRIVATE KEY"))
            {
                LoadPrivateKey(key, pem);
            }
            else
            {
                ParsePemKey(key, pem);
            }
        }
        /// <summary>
        /// Builds a fresh key. Names are matched case-insensitively, and keySize is passed on only
        /// for RSA and DSA; EC and Edwards sizes follow from the named curve. An unmatched name
        /// throws CryptographicException.
        /// </summary>
        public static KeyDecodeResult CreateKeyForAlgorithm(string algorithm, int keySize)
        {
            KeyDecodeResult result = new KeyDecodeResult();
            if (StringUtil.EqualsIgnoreCase(algorithm, "RSA"))
            {
                RSAParameters rsa = CipherEngine.GenerateRsaKey(keySize);
                result.KeyType = 1;
                result.Rsa = rsa;
            }
            else if (StringUtil.EqualsIgnoreCase(algorithm, "DSA"))
            {
                DSAParameters dsa = CipherEngine.GenerateDsaKey(keySize);
                result.KeyType = 2;
                result.Dsa = dsa;
            }
            else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal))
            {
                // These numbers are curve identifiers that CipherEngine.GenerateEcKey understands.
                // Keep them in step with that mapping when adding a curve.
                int curve;
                if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P256"))
                {
                    curve = 0;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P384"))
                {
                    curve = 1;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_P521"))
                {
                    curve = 2;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp256k1"))
                {
                    curve = 10;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp224k1"))
                {
                    curve = 9;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp192k1"))
                {
                    curve = 8;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_secp160k1"))
                {
                    curve = 7;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP160R1"))
                {
                    curve = 11;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP192R1"))
                {
                    curve = 12;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP224R1"))
                {
                    curve = 13;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP256R1"))
                {
                    curve = 14;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP320R1"))
                {
                    curve = 15;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP384R1"))
                {
                    curve = 16;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP512R1"))
                {
                    curve = 17;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP160T1"))
                {
                    curve = 18;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP192T1"))
                {
                    curve = 19;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP224T1"))
                {
                    curve = 20;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP256T1"))
                {
                    curve = 21;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP320T1"))
                {
                    curve = 22;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP384T1"))
                {
                    curve = 23;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "ECDSA_BRAINPOOLP512T1"))
                {
                    curve = 24;
                }
                else
                {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                EcKey ecKey = CipherEngine.GenerateEcKey(curve);
                result.KeyType = 3;
                result.Ec = ecKey;
            }
            else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal))
            {
                int curve;
                if (StringUtil.EqualsIgnoreCase(algorithm, "Ed25519"))
                {
                    curve = 3;
                }
                else if (StringUtil.EqualsIgnoreCase(algorithm, "Ed448"))
                {
                    curve = 4;
                }
                else
                {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                EcKey edKey = CipherEngine.GenerateEcKey(curve);
                result.KeyType = 4;
                result.Ed = edKey;
            }
            else
            {
                throw new CryptographicException("Unsupported public key algorithm.");
            }
            return result;
        }
        /// <summary>
        /// Returns the first OID inside the first SEQUENCE of data, or "" if the layout does not
        /// match or cannot be decoded. Parse errors are swallowed on purpose so that callers can
        /// use this as a probe.
        /// </summary>
        public static string GetFirstOid(byte[] data)
        {
            try
            {
                Asn1Stream reader = new Asn1Stream(data);
                reader.DecodeChildren();
                if (reader.GetChildCount() > 0 && reader.GetChild(0).Type == 48)
                {
                    reader.GetChild(0).DecodeChildren();
                    if (reader.GetChild(0).GetChildCount() > 0 && reader.GetChild(0).GetChild(0).Type == 6)
                    {
                        return reader.GetChild(0).GetChild(0).ReadOid();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
        /// <summary>
        /// Matches the PKCS#8 shape: INTEGER version (tag 2), then an AlgorithmIdentifier SEQUENCE
        /// (tag 48) starting with an OID (tag 6). Returns "" for anything else, including malformed
        /// data.
        /// </summary>
        public static string GetAlgorithmOid(byte[] data)
        {
            try
            {
                Asn1Stream reader = new Asn1Stream(data);
                reader.DecodeChildren();
                if (reader.GetChildCount() >= 2 && reader.GetChild(0).Type == 2 && reader.GetChild(1).Type == 48)
                {
                    reader.GetChild(1).DecodeChildren();
                    if (reader.GetChild(1).GetChildCount() > 0 && reader.GetChild(1).GetChild(0).Type == 6)
                    {
                        return reader.GetChild(1).GetChild(0).ReadOid();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
        /// <summary>
        /// Maps an algorithm OID to the KeyType codes used in ParsePkcs8Key. Both Edwards OIDs map
        /// to 4, and unknown OIDs give 0.
        /// </summary>
        public static int GetKeyTypeFromOid(string oid)
        {
            int keyType = 0;
            if (oid.Equals("1.2.840.113549.1.1.1"))
            {
                keyType = 1;
            }
            else if (oid.Equals("1.2.840.10040.4.1"))
            {
                keyType = 2;
            }
            else if (oid.Equals("1.2.840.10045.2.1"))
            {
                keyType = 3;
            }
            else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
            {
                keyType = 4;
            }
            else
            {
                keyType = 0;
            }
            return keyType;
        }
        /// <summary>
        /// Emits the signers' certificates in reverse list order, one base64 DER line each, every
        /// line ending in CRLF.
        /// </summary>
        public static string FormatCertificateChain(byte[] data)
        {
            StringBuilder builder = new StringBuilder();
            PemDocument document = new PemDocument();
            document.Load(data);
            ObjectList signers = document.Signers;
            for (int index = signers.Count - 1; index >= 0; index--)
            {
                CmsSigner signer = (CmsSigner)signers[index];
                Certificate certificate = new Certificate(signer.GetCertificateData());
                builder.Append(StringUtil.ToBase64(certificate.GetEncoded()) + "\r\n");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Appends certificate and then walks issuers found in pemChain. A candidate qualifies when
        /// its normalized subject equals the current issuer and MatchesIssuerKey accepts the key
        /// pair. Each used candidate is removed, so a cycle cannot loop forever, and the walk stops
        /// when no issuer is found.
        /// </summary>
        public static void BuildCertChain(Certificate certificate, string pemChain, ObjectList chain)
        {
            chain.Add(certificate);
            if (StringUtil.IsNullOrEmpty(pemChain))
            {
                return;
            }
            string[] encoded = ExtractCertificates(pemChain);
            ObjectList candidates = new ObjectList();
            for (int index = 0; index < encoded.Length; index++)
            {
                // Constructor arguments as used elsewhere for PEM-encoded certificate text.
                Certificate candidate = new Certificate(7, encoded[index], "", "*");
                candidates.Add(candidate);
            }
            Certificate current = certificate;
            while (true)
            {
                string issuer = NormalizeDn(current.GetIssuerName());
                int index;
                for (index = 0; index < candidates.Count; index++)
                {
                    Certificate candidate = (Certificate)candidates[index];
                    try
                    {
                        if (NormalizeDn(candidate.GetSubjectName()).Equals(issuer) && MatchesIssuerKey(current.GetKeyData(), candidate.GetKeyData()))
                        {
                            current = candidate;
                            chain.Add(candidate);
                            break;
                        }
                    }
                    catch (CryptographicException)
                    {
                        // A key that cannot be compared ends the search for this link. Since index
                        // is then below Count, the code after the loop still removes that
                        // candidate and goes on looping from the same current certificate.
                        break;
                    }
                }
                if (index >= candidates.Count)
                {
                    break;
                }
                candidates.RemoveAt(index);
            }
        }
        /// <summary>
        /// Compares as unsigned big integers, so leading zero bytes are ignored: {0, 1} equals {1}.
        /// Two nulls count as equal.
        /// </summary>
        public static bool BytesEqual(byte[] first, byte[] second)
        {
            bool result;
            if (first == null && second == null)
            {
                result = true;
            }
            else if (first == null || second == null)
            {
                result = false;
            }
            else
            {
                BigNumber firstNumber = new BigNumber(1, first);
                BigNumber secondNumber = new BigNumber(1, second);
                result = firstNumber.Equals(secondNumber);
            }
            return result;
        }
        /// <summary>
        /// Parses explicit ECParameters: version, fieldID (type OID skipped, then prime), curve (a,
        /// b, optional seed), base point, order and optional cofactor (1 when absent).
        /// </summary>
        public static EcCurveOid ParseEcPrivateKey(byte[] data)
        {
            Asn1Stream reader = new Asn1Stream(data);
            reader.ReadInt();
            Asn1Stream field = new Asn1Stream(reader.ReadBytes());
            field.Skip();
            BigNumber prime = new BigNumber(1, field.ReadBytes());
            EcCurveParams fieldParams = new EcCurveParams(prime);
            Asn1Stream curve = new Asn1Stream(reader.ReadBytes());
            BigNumber a = new BigNumber(1, curve.ReadBytes());
            BigNumber b = new BigNumber(1, curve.ReadBytes());
            byte[] seed = null;
            if (!curve.IsEnd())
            {
                seed = curve.ReadBitString();
            }
            EcKeyParams curveParams = new EcKeyParams(fieldParams, a, b, seed);
            byte[] point = reader.ReadBytes();
            // Only an uncompressed point is accepted: 0x04 followed by equal-length X and Y. For a
            // 65-byte P-256 point, half = 32.
            int half = (point.Length - 1) / 2;
            byte[] x = new byte[half];
            byte[] y = new byte[half];
            if (point[0] == 4)
            {
                IoUtil.CopyArray(point, 1, x, 0, half);
                IoUtil.CopyArray(point, 1 + half, y, 0, half);
            }
            else
            {
                throw new PgpException("Unsupported ECPoint format.");
            }
            EcPoint generator = new EcPoint(new BigNumber(1, x), new BigNumber(1, y));
            BigNumber order = new BigNumber(1, reader.ReadBytes());
            int cofactor = 1;
            if (!reader.IsEnd())
            {
                cofactor = reader.ReadInt();
            }
            return new EcCurveOid(curveParams, generator, order, cofactor);
        }
        /// <summary>
        /// Walks the XML depth-first using an explicit stack. Elements inside X509Data, RSAKeyValue
        /// or DSAKeyValue are not descended into further. It throws 271 when none of the three
        /// markers appears in the text, or when nothing was extracted.
        /// </summary>
        public static void ParseXmlKey(string xml, ObjectList certificates, ObjectList keys)
        {
            if (xml.IndexOf("DSAKeyValue", StringComparison.Ordinal) < 0 && xml.IndexOf("RSAKeyValue", StringComparison.Ordinal) < 0 && xml.IndexOf("X509Data", StringComparison.Ordinal) < 0)
            {
                throw new PgpException(271, "Cannot open certificate store: XML encoding method is unknown.");
            }
            // Lenient parsing accepts loosely formed XML from key exports.
            SoapDocument document = new SoapDocument(null, new object());
            document.SetLenient(true);
            document.Load(xml);
            ObjectList pending = new ObjectList();
            if (document.Root != null)
            {
                pending.Add(document.Root);
            }
            while (pending.Count > 0)
            {
                XmlElement element = (XmlElement)pending[pending.Count - 1];
                pending.RemoveAt(pending.Count - 1);
                if (element.IsNamed("X509Data"))
                {
                    XmlElement certificateElement = element.FindChild("X509Certificate");
                    if (certificateElement != null)
                    {
                        // Only the first X509Certificate child of each X509Data is taken.
                        certificates.Add(new CertificateData(StringUtil.FromBase64(certificateElement.GetText())));
                    }
                }
                else if (element.IsNamed("RSAKeyValue"))
                {
                    KeyDecodeResult key = new KeyDecodeResult();
                    key.KeyType = 1;
                    // Unknown child names are ignored.
                    for (int index = 0; index < element.GetChildCount(); index++)
                    {
                        XmlElement child = element.GetChild(index);
                        if (child.IsNamed("Modulus"))
                        {
                            key.Rsa.Modulus = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("Exponent"))
                        {
                            key.Rsa.Exponent = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("D"))
                        {
                            key.Rsa.D = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("P"))
                        {
                            key.Rsa.P = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("Q"))
                        {
                            key.Rsa.Q = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("DP"))
                        {
                            key.Rsa.DP = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("DQ"))
                        {
                            key.Rsa.DQ = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("InverseQ"))
                        {
                            key.Rsa.InverseQ = StringUtil.FromBase64(child.GetText());
                        }
                    }
                    keys.Add(key);
                }
                else if (element.IsNamed("DSAKeyValue"))
                {
                    KeyDecodeResult key = new KeyDecodeResult();
                    key.KeyType = 2;
                    for (int index = 0; index < element.GetChildCount(); index++)
                    {
                        XmlElement child = element.GetChild(index);
                        if (child.IsNamed("P"))
                        {
                            key.Dsa.P = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("Q"))
                        {
                            key.Dsa.Q = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("G"))
                        {
                            key.Dsa.G = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("Y"))
                        {
                            key.Dsa.Y = StringUtil.FromBase64(child.GetText());
                        }
                        else if (child.IsNamed("X"))
                        {
                            key.Dsa.X = StringUtil.FromBase64(child.GetText());
                        }
                    }
                    keys.Add(key);
                }
                else
                {
                    for (int index = 0; index < element.GetChildCount(); index++)
                    {
                        pending.Add(element.GetChild(index));
                    }
                }
            }
            if (certificates.Count == 0 && keys.Count == 0)
            {
                throw new PgpException(271, "Cannot open certificate store: XML encoding method is unknown.");
            }
        }
        /// <summary>
        /// Returns the first entry whose subject matches exactly, either raw or normalized.
        /// Otherwise it returns the first case-insensitive substring match, or -1. A null, empty or
        /// "*" subject selects the first non-null entry.
        /// </summary>
        public static int FindCertIndex(ObjectList entries, string subject)
        {
            if (entries.Count == 0)
            {
                return -1;
            }
            int partialMatch = -1;
            for (int index = 0; index < entries.Count; index++)
            {
                if (entries[index] == null)
                {
                    continue;
                }
                CertNode entry = (CertNode)entries[index];
                string name = FormatDistinguishedName(entry.Certificate.Tbs.Subject.Name);
                if (subject == null || subject.Length == 0 || subject.Equals("*"))
                {
                    return index;
                }
                if (DnEquals(name, subject) || DnEquals(NormalizeDn(name), NormalizeDn(subject)))
                {
                    return index;
                }
                if (partialMatch < 0 && (name.ToLower(CultureInfo.InvariantCulture).Contains(subject.ToLower(CultureInfo.InvariantCulture)) || NormalizeDn(name).ToLower(CultureInfo.InvariantCulture).Contains(NormalizeDn(subject.ToLower(CultureInfo.InvariantCulture)))))
                {
                    partialMatch = index;
                }
            }
            return partialMatch;
        }
        /// <summary>
        /// Writes the text from start up to the next CR or LF into line[0] and returns the index
        /// just after the terminator, treating CRLF as a single terminator. At the end of the text
        /// it returns text.Length.
        /// </summary>
        private static int ReadPemLine(string text, int start, string[] line)
        {
            line[0] = "";
            int end = start;
            while (end < text.Length && text[end] != '\r' && text[end] != '\n')
            {
                end++;
            }
            line[0] = StringUtil.Slice(text, start, end);
            if (end + 1 < text.Length && text[end] == '\r' && text[end + 1] == '\n')
            {
                return end + 2;
            }
            if (end < text.Length)
            {
                return end + 1;
            }
            return end;
        }
        /// <summary>
        /// Accepts base64 alphabet characters with "=" or "==" only at the very end. An empty
        /// string counts as base64.
        /// </summary>
        private static bool IsBase64(string text)
        {
            for (int index = 0; index < text.Length; index++)
            {
                char c = text[index];
                bool invalid = !(c == '/' || c == '+' || (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
                if (invalid)
                {
                    if (c == '=' && index + 1 == text.Length)
                    {
                        return true;
                    }
                    if (c == '=' && index + 2 == text.Length && text[index + 1] == '=')
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }
        private static int SkipWhitespace(string text, int position)
        {
            while (position < text.Length && (text[position] == ' ' || text[position] == '\t' || text[position] == '\r' || text[position] == '\n'))
            {
                position++;
            }
            return position;
        }
        /// <summary>
        /// Parses RFC 1421-style "Name: value" lines separated by CRLF. A backslash before CRLF
        /// continues the value onto the next line. Returns null when no headers are found. Each
        /// line is assumed to contain a colon, because the inner name loop has no bounds check.
        /// </summary>
        private static Hashtable ParsePemHeaders(string text)
        {
            Hashtable headers = new Hashtable();
            if (text != null && text.Length > 0)
            {
                int position = 0;
                while (position < text.Length && text.IndexOf(':', position) > 0)
                {
                    string name = "";
                    string value = "";
                    while (text[position] != ':')
                    {
                        name += text[position];
                        position++;
                    }
                    position++;
                    while (position < text.Length && text[position] == ' ')
                    {
                        position++;
                    }
                    while (position < text.Length && text[position] != '\r')
                    {
                        if (text[position] == '\\' && position + 2 < text.Length && text[position + 1] == '\r' && text[position + 2] == '\n')
                        {
                            position += 3;
                        }
                        else
                        {
                            value += text[position];
                            position++;
                        }
                    }
                    // Skips the CRLF that ended the value.
                    position += 2;
                    name = name.Trim();
                    value = value.Trim();
                    SystemUtil.SyncSet(headers, name, value);
                }
            }
            return headers.Count > 0 ? headers : null;
        }
        /// <summary>
        /// Rebuilds PEM that was given on a single line by putting the BEGIN line, the body and the
        /// END line on separate lines. Returns "" unless the BEGIN and END labels agree.
        /// </summary>
        public static string ExtractPemBody(string text)
        {
            TextBuilder builder = new TextBuilder();
            text = text.Trim();
            if (!text.StartsWith("----", StringComparison.Ordinal))
            {
                return "";
            }
            int beginEnd = text.IndexOf("----", 4, StringComparison.Ordinal);
            if (beginEnd < 0)
            {
                return "";
            }
            beginEnd += 4;
            string label = StringUtil.Slice(text, 0, beginEnd).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", "").Trim();
            // Handles five-dash delimiters, where the search for "----" stops one dash short.
            if (beginEnd < text.Length && text[beginEnd] == '-')
            {
                beginEnd++;
            }
            builder.Append(StringUtil.Slice(text, 0, beginEnd)).Append("\r\n");
            int endStart = text.IndexOf("----", beginEnd, StringComparison.Ordinal);
            if (endStart < 0)
            {
                return "";
            }
            builder.Append(StringUtil.Slice(text, beginEnd, endStart)).Append("\r\n");
            string endLine = StringUtil.SliceFrom(text, endStart);
            if (!endLine.EndsWith("----", StringComparison.Ordinal))
            {
                return "";
            }
            if (!label.Equals(endLine.Replace('-', ' ').Replace('\t', ' ').Replace("END", "").Trim()))
            {
                return "";
            }
            builder.Append(endLine);
            return builder.GetText();
        }
        /// <summary>
        /// A state machine over the PEM text: 0 finds a delimiter line, 1 checks BEGIN, 2 detects
        /// headers, 3 collects headers, 4 collects base64, 5 matches END, and 100 re-splits
        /// one-line PEM. On the first error it stops and keeps any blocks already found. Returns
        /// true when at least one block was read.
        /// </summary>
        public static bool ReadPemBlocks(string text, ObjectList labels, ObjectList headerList, ObjectList dataList)
        {
            int position = 0;
            int length = text.Length;
            int state = 0;
            string label = "";
            Hashtable headers = null;
            byte[] data = null;
            string[] line = new string[] { "" };
            string dashes = "";
            string error = null;
            ByteBuffer2 buffer = null;
            while (position < length)
            {
                switch (state)
                {
                    case 0:
                        {
                            label = "";
                            dashes = "";
                            position = SkipWhitespace(text, position);
                            position = ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            if (line[0].StartsWith("----", StringComparison.Ordinal) && line[0].EndsWith("----", StringComparison.Ordinal))
                            {
                                // A delimiter line that runs to the end of the text means the
                                // whole PEM is on one line, so it is reformatted and the scan
                                // starts again.
                                if (position == text.Length)
                                {
                                    position = 0;
                                    state = 100;
                                }
                                else
                                {
                                    state = 1;
                                }
                            }
                            break;
                        }
                    case 1:
                        {
                            string begin = line[0];
                            int index = 0;
                            while (index < begin.Length && begin[index] == '-')
                            {
                                dashes += begin[index];
                                index++;
                            }
                            // The closing run of dashes must match the opening run, four or five
                            // of them.
                            if ((dashes.Length == 4 || dashes.Length == 5) && begin.EndsWith(dashes, StringComparison.Ordinal))
                            {
                                begin = StringUtil.Slice(begin, dashes.Length, begin.Length - dashes.Length).Trim();
                                if (begin.StartsWith("BEGIN ", StringComparison.Ordinal))
                                {
                                    label = StringUtil.SliceFrom(begin, "BEGIN ".Length).Trim();
                                    state = 2;
                                    break;
                                }
                            }
                            error = "Invalid begin: " + begin;
                            break;
                        }
                    case 2:
                        {
                            // The position is not advanced here, so state 3 or 4 reads this same
                            // line again.
                            ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            buffer = new ByteBuffer2();
                            headers = null;
                            if (IsBase64(line[0]))
                            {
                                state = 4;
                            }
                            else if (line[0].Contains(":"))
                            {
                                state = 3;
                            }
                            else
                            {
                                error = "Invalid PEM line: " + line[0];
                            }
                            break;
                        }
                    case 3:
                        {
                            position = ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            if (line[0].Length > 0)
                            {
                                // A trailing backslash in the buffer means a header continues, so
                                // this line stays header text even if it looks like base64.
                                if (!buffer.EndsWith("\\") && IsBase64(line[0]))
                                {
                                    headers = ParsePemHeaders(buffer.ToText());
                                    buffer.SetText(line[0]);
                                    state = 4;
                                }
                                else
                                {
                                    if (buffer.Length() > 0)
                                    {
                                        buffer.Append("\r\n");
                                    }
                                    buffer.Append(line[0]);
                                }
                            }
                            else
                            {
                                headers = ParsePemHeaders(buffer.ToText());
                                buffer.Clear();
                                state = 4;
                            }
                            break;
                        }
                    case 4:
                        {
                            position = ReadPemLine(text, position, line);
                            line[0] = line[0].Trim();
                            // The first non-base64 line ends the body and must be the END line
                            // checked below.
                            if (IsBase64(line[0]))
                            {
                                buffer.Append(line[0]);
                            }
                            else
                            {
                                data = StringUtil.FromBase64(buffer.ToString());
                                state = 5;
                            }
                            break;
                        }
                    case 5:
                        {
                            break;
                        }
                    case 100:
                        {
                            text = ExtractPemBody(text);
                            position = 0;
                            length = text.Length;
                            state = 0;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                if (state == 5)
                {
                    // The END line must use the same dash count and label as BEGIN.
                    string end = line[0];
                    bool matched = false;
                    if (end.StartsWith(dashes, StringComparison.Ordinal) && end.EndsWith(dashes, StringComparison.Ordinal))
                    {
                        end = StringUtil.Slice(end, dashes.Length, end.Length - dashes.Length).Trim();
                        if (end.Equals("END " + label))
                        {
                            labels.Add(label);
                            headerList.Add(headers);
                            dataList.Add(data);
                            state = 0;
                            matched = true;
                        }
                    }
                    if (!matched)
                    {
                        error = "Invalid end: " + end;
                    }
                }
                if (error != null)
                {
                    break;
                }
            }
            return labels.Count > 0;
        }
        /// <summary>
        /// Returns the decoded body of the first block whose label equals label exactly, or null.
        /// The Contains checks are a quick pre-filter done before full parsing.
        /// </summary>
        public static byte[] GetPemData(string text, string label)
        {
            if (text.Contains("BEGIN " + label) && text.Contains("END " + label))
            {
                ObjectList labels = new ObjectList();
                ObjectList headerList = new ObjectList();
                ObjectList dataList = new ObjectList();
                if (!ReadPemBlocks(text, labels, headerList, dataList))
                {
                    return null;
                }
                for (int index = 0; index < labels.Count; index++)
                {
                    if (label.Equals(labels[index]))
                    {
                        return (byte[])dataList[index];
                    }
                }
            }
            return null;
        }
    }
}
