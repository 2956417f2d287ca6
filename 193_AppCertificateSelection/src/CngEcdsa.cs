/*
 * Provides ECDSA signing and verification, ECDH key derivation and a streaming hybrid encryption
 * (ephemeral ECDH, key expansion, block cipher and HMAC) over the P-256, P-384 and P-521 curves.
 * Each operation runs either through Windows CNG in ncrypt.dll or through managed field
 * arithmetic, and useCng chooses between them. The key lives in publicX, publicY and privateKey.
 * ImportParameters or ParseKeyBlob fill these fields, or ExportParameters does so on first use,
 * and every CNG call rebuilds a key blob from them, imports it, uses the handle and frees it
 * before returning. Encryption needs PrepareSigningKey (called by EncryptData or the first
 * TransformEncrypt) before TransformEncrypt and FinishEncryption. Decryption needs PrepareCipher
 * before TransformDecrypt and FinishDecryption, and both streams carry state between calls in
 * cipherTransform, hmac, ephemeralKey and pendingData.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace App.CertificateSelection
{
    /// <summary>
    /// Holds one EC key pair plus configuration and per-stream cipher state; streaming calls change
    /// instance fields, so an instance serves one stream at a time.
    /// </summary>
    internal sealed class CngEcdsa : EcDsaBase
    {
        /// <summary>
        /// Curve indices are the values kept in curveIndex and EcKeyParameters.s; -1 marks no curve
        /// and is what CurveToIndex and CurveOidToIndex return when nothing matches.
        /// </summary>
        public const int NoCurveIndex = -1;
        public const int CurveP256Index = 0;
        public const int CurveP384Index = 1;
        public const int CurveP521Index = 2;

        /// <summary>
        /// Dotted object identifiers: the first names the EC public-key algorithm, the other three
        /// the named curves, which are the only ones IsSupportedCurve, CurveOidToIndex and
        /// IndexToOid compare against.
        /// </summary>
        public const string EcPublicKeyOid = "1.2.840.10045.2.1";
        public const string P256Oid = "1.2.840.10045.3.1.7";
        public const string P384Oid = "1.3.132.0.34";
        public const string P521Oid = "1.3.132.0.35";

        /// <summary>
        /// Hash indices read by DeriveKeyMaterial, GetHashName and CreateHashAlgorithm; 0 to 6 are
        /// plain digests and 7 to 11 are HMAC variants, which DeriveKeyMaterial detects by range.
        /// </summary>
        public const int HashSha1Index = 0;
        public const int HashSha256Index = 1;
        public const int HashSha384Index = 2;
        public const int HashSha512Index = 3;
        public const int HashMd2Index = 4;
        public const int HashMd4Index = 5;

        public const int HashMd5Index = 6;
        public const int HmacSha1Index = 7;
        public const int HmacSha256Index = 8;

        public const int HmacSha384Index = 9;
        public const int HmacSha512Index = 10;
        public const int HmacMd5Index = 11;

        /// <summary>
        /// NoHashIndex selects the TLS PRF path in both derivation paths; UnknownHashIndex reaches
        /// the default branches, giving an empty CNG hash name and SHA1 on the managed side.
        /// </summary>
        public const int NoHashIndex = 12;
        public const int UnknownHashIndex = 13;

        /// <summary>
        /// Values accepted by SetCipherAlgorithm; InitializeCipher builds 3DES for 0 and 128-bit
        /// AES for 1.
        /// </summary>
        public const int Cipher3Des = 0;
        public const int CipherAes = 1;

        public const int AesKeyIndexOne = 1;

        public const int AesKeyIndexTwo = 1;

        /// <summary>
        /// HMAC selectors mapped in InitializeCipher: 0 to 4 choose HMAC-SHA1, -SHA224, -SHA256,
        /// -SHA384 and -SHA512, anything else HMAC-RIPEMD160.
        /// </summary>
        public const int HmacSha1Algorithm = 0;
        public const int HmacSha224Algorithm = 1;
        public const int HmacSha256Algorithm = 2;
        public const int HmacSha384Algorithm = 3;
        public const int HmacSha512Algorithm = 4;

        /// <summary>
        /// KDF hash selectors; InitializeCipher compares hashAlgorithm with the curve index
        /// constants, which share the values 0 to 2, and with HashAlgSha384, so 0 to 3 pick SHA1,
        /// SHA224, SHA256 and SHA384 and any other value SHA512.
        /// </summary>
        public const int HashAlgSha1 = 0;
        public const int HashAlgSha224 = 1;
        public const int HashAlgSha256 = 2;
        public const int HashAlgSha384 = 3;
        public const int HashAlgSha512 = 4;
        public const int HashAlgRipemd160 = 5;
        public const int CipherAlgTripleDes = 0;

        public const int CipherAlgAes = 1;

        public const int ModeZero = 0;
        public const int ModeOne = 1;

        /// <summary>
        /// Field type tags compared with the curve's MX member to choose the prime-field or
        /// binary-field point routines; any other tag throws "Unsupported field".
        /// </summary>
        private const int FieldTypePrime = 24577;
        private const int FieldTypeBinary = 24578;

        /// <summary>
        /// Selects the curve for generated keys, CNG algorithm names and key blobs;
        /// ImportParameters overwrites it with the imported key's curve.
        /// </summary>
        private int curveIndex;

        /// <summary>
        /// True routes signing, verification, key generation and ECDH derivation through
        /// ncrypt.dll; false routes them through the managed arithmetic in this class.
        /// </summary>
        private bool useCng;

        /// <summary>
        /// kdfSecret is the info input to KdfExpand and macKey is extra data fed into the HMAC by
        /// ComputeMac; either may be null.
        /// </summary>
        private byte[] kdfSecret;
        private byte[] macKey;
        private byte[] iv;
        /// <summary>
        /// Stream state: cipherTransform and hmac exist from InitializeCipher until
        /// FinishEncryption clears them; ephemeralKey holds the encoded ephemeral point, outgoing
        /// when encrypting and partly collected when decrypting; pendingData holds bytes carried to
        /// the next call.
        /// </summary>
        private ICryptoTransform cipherTransform;
        private KeyedHash hmac;
        private byte[] ephemeralKey;
        private byte[] pendingData;

        /// <summary>
        /// Byte length of the sender's encoded point, set by PrepareCipher and used by
        /// TransformDecrypt to know when collection is complete.
        /// </summary>
        private int ephemeralKeyLength;

        /// <summary>
        /// CNG entry points; each returns a status where 0 means success, and callers send any
        /// other value to CheckStatus.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptCreatePersistedKey(IntPtr provider, out IntPtr key, string algorithm, string keyName, int legacyKeySpec, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSetProperty(IntPtr handle, string property, byte[] value, int size, uint flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptFinalizeKey(IntPtr key, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameters, byte[] output, int outputSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSignHash(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptVerifySignature(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameters, out IntPtr key, byte[] data, int dataSize, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSecretAgreement(IntPtr privateKey, IntPtr publicKey, out IntPtr secret, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptDeriveKey(IntPtr secret, string kdf, ref CngBufferDescriptor parameters, byte[] derived, int derivedSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptFreeObject(IntPtr handle);

        /// <summary>
        /// Maps a curve index to the shared CurveParameters instances; any index other than 0 to 2
        /// returns null.
        /// </summary>
        public static CurveParameters GetCurve(int index)
        {
            CurveParameters result;

            if (index == CurveP256Index) { result = CurveParameters.op; }
            else if (index == CurveP384Index) { result = CurveParameters.oq; }
            else if (index == CurveP521Index) { result = CurveParameters.os; }
            else { result = null; }

            return result;
        }

        /// <summary>
        /// Identifies a curve by comparing six parameter arrays against each known curve in turn;
        /// all six must match, and no match returns NoCurveIndex.
        /// </summary>
        public static int CurveToIndex(CurveParameters curveParams)
        {
            int index;

            if (BytesEqual(curveParams.V, CurveParameters.op.V) && BytesEqual(curveParams.ou, CurveParameters.op.ou) && BytesEqual(curveParams.ov, CurveParameters.op.ov) && BytesEqual(curveParams.l, CurveParameters.op.l) && BytesEqual(curveParams.oz, CurveParameters.op.oz) && BytesEqual(curveParams.E, CurveParameters.op.E)) {
                index = CurveP256Index;
            }
            else if (BytesEqual(curveParams.V, CurveParameters.oq.V) && BytesEqual(curveParams.ou, CurveParameters.oq.ou) && BytesEqual(curveParams.ov, CurveParameters.oq.ov) && BytesEqual(curveParams.l, CurveParameters.oq.l) && BytesEqual(curveParams.oz, CurveParameters.oq.oz) && BytesEqual(curveParams.E, CurveParameters.oq.E)) {
                index = CurveP384Index;
            }
            else if (BytesEqual(curveParams.V, CurveParameters.os.V) && BytesEqual(curveParams.ou, CurveParameters.os.ou) && BytesEqual(curveParams.ov, CurveParameters.os.ov) && BytesEqual(curveParams.l, CurveParameters.os.l) && BytesEqual(curveParams.oz, CurveParameters.os.oz) && BytesEqual(curveParams.E, CurveParameters.os.E)) {
                index = CurveP521Index;
            }
            else { index = NoCurveIndex; }

            return index;
        }

        /// <summary>
        /// Equal references, both null included, count as equal and one null as unequal; otherwise
        /// both arrays go through CryptoFactory.Z before ByteBuffer.h compares them.
        /// </summary>
        private static bool BytesEqual(byte[] first, byte[] second)
        {
            bool equal;

            if (first == second) { equal = true; }
            else if (first == null || second == null) { equal = false; }
            else { equal = ByteBuffer.h(CryptoFactory.Z(first), CryptoFactory.Z(second)); }

            return equal;
        }

        /// <summary>
        /// Only the three curve identifiers pass; EcPublicKeyOid itself returns false.
        /// </summary>
        public static bool IsSupportedCurve(string oid) {
            return CryptoHelper.Xs(oid, P256Oid) || CryptoHelper.Xs(oid, P384Oid) || CryptoHelper.Xs(oid, P521Oid);
        }

        public static int CurveOidToIndex(string oid)
        {
            int index;

            if (CryptoHelper.Xs(oid, P256Oid)) { index = CurveP256Index; }
            else if (CryptoHelper.Xs(oid, P384Oid)) { index = CurveP384Index; }
            else if (CryptoHelper.Xs(oid, P521Oid)) { index = CurveP521Index; }
            else { index = NoCurveIndex; }

            return index;
        }

        public static string IndexToOid(int index)
        {
            string oid;

            // An unknown index gives an empty string rather than null, so callers can concatenate
            // without a null check.
            if (index == CurveP256Index) { oid = P256Oid; }
            else if (index == CurveP384Index)  { oid = P384Oid; }
            else if (index == CurveP521Index) { oid = P521Oid; }
            else { oid = ""; }

            return oid;
        }

        /// <summary>
        /// Coordinate byte length per curve: 521 bits round up to 66 whole bytes; an unknown index
        /// returns -1, not 0.
        /// </summary>
        public static int GetCurveByteSize(int index)
        {
            int size;

            if (index == CurveP256Index) { size = 32; }
            else if (index == CurveP384Index) { size = 48; }
            else if (index == CurveP521Index) { size = 66; }
            else { size = NoCurveIndex; }

            return size;
        }

        /// <summary>
        /// Encodes a point as 0x04 followed by x and y, so two 32-byte coordinates give 65 bytes; x
        /// and y must already be full length since nothing is padded here, and a compressed request
        /// throws.
        /// </summary>
        public static byte[] BuildUncompressedPoint(bool compressed, byte[] x, byte[] y)
        {
            byte[] point = new byte[x.Length + y.Length + 1];

            if (compressed) { throw new CertificateException("Unsupported compressed point."); }

            point[0] = 0x04;
            Utilities.CopyArray(x, 0, point, 1, x.Length);
            Utilities.CopyArray(y, 0, point, 1 + x.Length, y.Length);

            return point;
        }

        /// <summary>
        /// Decodes a 0x04-prefixed point into x and y arrays that the caller has already sized; one
        /// leading 0x00 before the prefix is skipped and any other prefix throws.
        /// </summary>
        public static void SplitUncompressedPoint(byte[] point, ref byte[] x, ref byte[] y)
        {
            int start = 0;

            if (point[0] == 0x00) { ++start; }

            if (point[start] == 0x04)
            {
                // Each half is (point.Length - 1) / 2 bytes, so a 65-byte point yields 32 bytes
                // for each coordinate.
                int half = (point.Length - 1) / 2;
                Utilities.CopyArray(point, start + 1, x, 0, half);
                Utilities.CopyArray(point, start + 1 + half, y, 0, half);
            }
            else { throw new CertificateException("Unsupported compressed point."); }
        }

        /// <summary>
        /// Key material as byte arrays filled by ParseKeyBlob, ImportParameters or key generation;
        /// privateKey stays null for public-only keys, and curve is created on demand by
        /// EnsureCurve for managed operations.
        /// </summary>
        private byte[] privateKey = null; 
        private byte[] publicX = null; 
        private byte[] publicY = null; 
        private CurveParameters curve = null; 
        /// <summary>
        /// Set by SetDerFormat: true makes ManagedSign reduce the hash by the order and emit r
        /// followed by s; false shifts the hash and emits DER.
        /// </summary>
        private bool rawSignature = true; 
        /// <summary>
        /// Set by SetSkipValidation; only when true does ValidateKey run the full IsValidPoint
        /// check on the stored key.
        /// </summary>
        private bool validateKey = false; 
        /// <summary>
        /// Selectors read by InitializeCipher for the KDF hash, the HMAC and the cipher;
        /// kdfIterations only decides whether KdfExpand's counter starts at 0 or at 1.
        /// </summary>
        private int hashAlgorithm = 0; 
        private int hmacAlgorithm = 0; 
        private int cipherAlgorithm = 0; 
        private PaddingMode paddingMode = PaddingMode.PKCS7;
        private int kdfIterations = 0; 
        /// <summary>
        /// useCofactor, set by SetLengthPrefixed, is passed to ExtractAffineX during stream setup;
        /// macAppended, set by SetMacAppended and SetCompactMac, both prefixes the shared secret
        /// with the ephemeral point and appends a bit length to the MAC input.
        /// </summary>
        private bool useCofactor = false;
        private bool macAppended = false; 
        /// <summary>
        /// 0 takes the cipher key first from the KDF output; any other value takes the MAC key
        /// first.
        /// </summary>
        private int keyOrder = 0; 

        /// <summary>
        /// New instances target P-256 and the CNG path until configured otherwise.
        /// </summary>
        public CngEcdsa() : base()
        {
            curveIndex = CurveP256Index;
            useCng = true;
        }

        public void SetUseCng(bool value) { useCng = value; }
        /// <summary>
        /// Plain setters; a change takes effect the next time the field is read, so settings read
        /// in InitializeCipher do not alter a stream already set up.
        /// </summary>
        public void SetDerFormat(bool value) { rawSignature = value; }
        public void SetSkipValidation(bool value) { validateKey = value; }
        public void SetKdfIterations(int value) { kdfIterations = value; }
        public void SetLengthPrefixed(bool value) { useCofactor = value; }
        public void SetMacAppended(bool value) { macAppended = value; }

        /// <summary>
        /// Accepts 0 to 4, bounded by CurveP256Index (0) and HmacSha512Algorithm (4); the value
        /// picks the KDF hash in InitializeCipher.
        /// </summary>
        public void SetHashAlgorithm(int value)
        {
            if (value < CngEcdsa.CurveP256Index || value > CngEcdsa.HmacSha512Algorithm) { throw new CryptographicException("Invalid hash algorithm"); }

            hashAlgorithm = value;
        }

        /// <summary>
        /// Accepts 0 to 5; 5 reaches InitializeCipher's final branch, HMAC-RIPEMD160.
        /// </summary>
        public void SetHmacAlgorithm(int value)
        {
            if (value < CngEcdsa.CurveP256Index || value > CngEcdsa.HashAlgRipemd160) { throw new CryptographicException("Invalid HMAC algorithm"); }

            hmacAlgorithm = value;
        }

        /// <summary>
        /// Accepts 0 or 1, bounded by Cipher3Des and AesKeyIndexOne.
        /// </summary>
        public void SetCipherAlgorithm(int value)
        {
            if (value < CngEcdsa.Cipher3Des || value > CngEcdsa.AesKeyIndexOne) { throw new CryptographicException("Invalid encryption algorithm"); }

            cipherAlgorithm = value;
        }

        /// <summary>
        /// A non-empty IV is used as given; otherwise InitializeCipher builds a zero-filled IV of
        /// the cipher's block size.
        /// </summary>
        public void SetIv(byte[] value) { iv = value; }
        public void SetKdfSecret(byte[] value) { kdfSecret = value; }
        public void SetMacKey(byte[] value) { macKey = value; }

        public void SetCompactMac(bool value) { macAppended = value; }

        /// <summary>
        /// Out-of-range indices are ignored without an error, leaving the previous curve in place.
        /// </summary>
        public void SetCurveIndex(int value)
        {
            if (value < CngEcdsa.CurveP256Index || value > CngEcdsa.CurveP521Index) { return; }

            curveIndex = value;
        }

        public int GetCurveIndex() { return curveIndex; }

        /// <summary>
        /// Generates a key the first time no public key is loaded: GenerateCngKey fills the fields
        /// through ParseKeyBlob, while managed generation also records the curve parameters. The
        /// result shares the stored arrays instead of copying them, and the private value is
        /// included only on request.
        /// </summary>
        public override EcKeyParameters ExportParameters(bool includePrivate)
        {
            EcKeyParameters generated, result;

            if (null == publicX)
            {
                if (useCng) { GenerateCngKey(); }
                else
                {
                    generated = new EcKeyParameters();
                    generated.s = curveIndex;
                    GenerateManagedKey(generated);
                    publicX = generated.w;
                    publicY = generated.x;
                    privateKey = generated.o;
                    curve = generated.gk;
                }
            }

            result = new EcKeyParameters();
            result.s = curveIndex;
            result.w = publicX;
            result.x = publicY;
            if (includePrivate) { result.o = privateKey; }

            return result;
        }

        /// <summary>
        /// Rejects missing coordinates and coordinates whose BigIntegerValue reports zero through
        /// SV, then copies x, y and the optional private value into new arrays so later changes by
        /// the caller do not reach this key.
        /// </summary>
        public override void ImportParameters(EcKeyParameters parameters)
        {
            if (null == parameters.w || 0 == new BigIntegerValue(CurveP384Index, parameters.w).SV() || null == parameters.x || 0 == new BigIntegerValue(CurveP384Index, parameters.x).SV()) { throw new CryptographicException("Specified ECC parameters are invalid."); }

            publicX = new byte[parameters.w.Length];
            Utilities.CopyArray(parameters.w, 0, publicX, 0, publicX.Length);

            publicY = new byte[parameters.x.Length];
            Utilities.CopyArray(parameters.x, 0, publicY, 0, publicY.Length);

            // A missing private value leaves any earlier privateKey in place, so a public-only
            // import over a full key keeps the old private part.
            if (null != parameters.o)
            {
                privateKey = new byte[parameters.o.Length];
                Utilities.CopyArray(parameters.o, 0, privateKey, 0, privateKey.Length);
            }

            // Curve index and curve parameters are taken from the argument as given, without
            // checking them against the coordinates.
            curveIndex = parameters.s;
            curve = parameters.gk;
        }

        /// <summary>
        /// Accepts a hash name or a HashAlgorithm instance, hashes the data with it and signs the
        /// digest through SignPrehash.
        /// </summary>
        public byte[] HashWithAlgorithm(byte[] data, object algorithm)
        {
            HashAlgorithm hasher = ResolveHashAlgorithm(algorithm);
            byte[] signature = SignPrehash(hasher.ComputeHash(data));

            return signature;
        }

        /// <summary>
        /// Same flow as HashWithAlgorithm with the hash fixed to Sha1Hasher; VerifyDataSha1 mirrors
        /// it for checking.
        /// </summary>
        public byte[] SignDataSha1(byte[] data)
        {
            HashAlgorithm hasher = new Sha1Hasher();
            byte[] signature = SignPrehash(hasher.ComputeHash(data));

            return signature;
        }

        public bool VerifyDataSha1(byte[] data, byte[] signature)
        {
            HashAlgorithm hasher = new Sha1Hasher();
            bool valid = VerifyPrehash(hasher.ComputeHash(data), signature);

            return valid;
        }

        /// <summary>
        /// Signs an already computed digest; both public coordinates are required along with the
        /// private key because the CNG path imports a full key blob built from all three.
        /// </summary>
        public byte[] SignPrehash(byte[] hash)
        {
            byte[] signature;

            if (null == hash) { throw new System.ArgumentNullException("rgbHash"); }

            if (null == publicX || null == publicY) { throw new CryptographicException("ECC parameters not set."); }
            if (null == privateKey) { throw new CryptographicException("Cannot sign without a private key."); }

            if (useCng) { signature = CngSignHash(hash); }
            else { signature = ManagedSign(hash); }

            return signature;
        }

        /// <summary>
        /// Needs only the public key; a signature that does not verify returns false rather than
        /// throwing.
        /// </summary>
        public bool VerifyPrehash(byte[] hash, byte[] signature)
        {
            bool valid;

            if (null == hash) { throw new System.ArgumentNullException("rgbHash"); }
            if (null == signature) { throw new System.ArgumentNullException("rgbSignature"); }

            if (null == publicX || null == publicY) { throw new CryptographicException("ECC parameters not set."); }

            if (useCng) { valid = CngVerify(hash, signature); }
            else { valid = ManagedVerify(hash, signature); }

            return valid;
        }

        /// <summary>
        /// Chooses a CNG KDF from hashIndex: 7 to 11 use HMAC, NoHashIndex uses TLS_PRF, and every
        /// other value uses the plain HASH KDF with GetHashName's name. The managed path makes the
        /// same split inside ManagedDeriveKey.
        /// </summary>
        public byte[] DeriveKeyMaterial(EcKeyParameters otherKey, int hashIndex, byte[] prepend, byte[] append, byte[] hmacKey)
        {
            string purpose;
            byte[] result;

            if (useCng)
            {
                purpose = PurposeHash;
                if (hashIndex >= CngEcdsa.HmacSha1Index && hashIndex <= CngEcdsa.HmacMd5Index) { purpose = PurposeHmac; }
                else if (hashIndex == NoHashIndex) { purpose = PurposeTlsPrf; }

                result = CngDeriveKey(otherKey, purpose, hashIndex, prepend, append, hmacKey);
            }
            else { result = ManagedDeriveKey(otherKey, hashIndex, prepend, append, hmacKey); }

            return result;
        }

        /// <summary>
        /// Concatenation KDF over the ECDH secret; both paths require algorithmId, partyUInfo and
        /// partyVInfo, while the two supplementary parts are optional.
        /// </summary>
        public byte[] DeriveKeyWithLabel(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
        {
            byte[] result;

            if (useCng) { result = CngConcatKdf(otherKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo); }
            else { result = ManagedConcatKdf(otherKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo); }

            return result;
        }

        /// <summary>
        /// HASH and HMAC indices map to the same digest name, so HmacSha256Index also yields
        /// SHA256; NoHashIndex and unknown values give an empty string.
        /// </summary>
        private static string GetHashName(int hashIndex)
        {
            string name;

            switch (hashIndex)
            {
                case HashSha1Index:
                case HmacSha1Index:
                    name = "SHA1";
                    break;

                case HashSha256Index:
                case HmacSha256Index:
                    name = "SHA256";
                    break;

                case HashSha384Index:
                case HmacSha384Index:
                    name = "SHA384";
                    break;

                case HashSha512Index:
                case HmacSha512Index:
                    name = "SHA512";
                    break;

                case HashMd2Index:
                    name = "MD2";
                    break;

                case HashMd4Index:
                    name = "MD4";
                    break;

                case HashMd5Index:
                case HmacMd5Index:
                    name = "MD5";
                    break;

                case NoHashIndex:
                    name = "";
                    break;

                default: name = ""; break;
            }

            return name;
        }

        /// <summary>
        /// Preconditions shared by all ECDH paths: own public and private key, a peer public key,
        /// and equal curve indices; the first failing check throws.
        /// </summary>
        private void ValidateAgreement(EcKeyParameters otherKey)
        {
            if (null == publicX || null == publicY) { throw new CryptographicException("ECC parameters not set."); }
            if (null == privateKey) { throw new CryptographicException("Cannot compute agreement without a private key."); }

            if (null == otherKey || null == otherKey.w || null == otherKey.x) { throw new CryptographicException("ECDH public key not set."); }
            if (curveIndex != otherKey.s) { throw new CryptographicException("This operation must be performed with the same curve."); }
        }

        /// <summary>
        /// Builds a CNG parameter list for the chosen KDF and calls NCryptDeriveKey twice, first
        /// without output to learn the size, then into an array of that size.
        /// </summary>
        private byte[] CngDeriveKey(EcKeyParameters otherKey, string purpose, int hashIndex, byte[] prepend, byte[] append, byte[] hmacKey)
        {
            ValidateAgreement(otherKey);

            // TLS_PRF needs both inputs non-empty, and append must be exactly 64 bytes.
            if (purpose == PurposeTlsPrf && (prepend == null || append == null || append.Length == 0 || prepend.Length == 0)) { throw new CryptographicException("TLSSeed and TLSLabel must be set."); }
            if (purpose == PurposeTlsPrf && append.Length != 64) { throw new CryptographicException("TLSSeed must be 64 bytes long."); }
            if (purpose == PurposeTlsPrf && (prepend == null || prepend.Length <= 0)) { throw new CryptographicException("TLSLabel must be specified."); }

            // For TLS_PRF this name is not sent, since that KDF takes no hash-name slot.
            string algorithmName = GetHashName(hashIndex);
            byte[] derived = null;
            uint status = 0;
            IntPtr secret = IntPtr.Zero;
            IntPtr prependPtr = IntPtr.Zero;
            IntPtr appendPtr = IntPtr.Zero;
            IntPtr hmacKeyPtr = IntPtr.Zero;
            IntPtr algorithmPtr = IntPtr.Zero;
            GCHandle pinned = default(GCHandle);

            try
            {
                // The secret handle from CreateSecretAgreement is always freed in the finally
                // block, whichever step fails.
                secret = CreateSecretAgreement(otherKey);
                CngBuffer[] buffers = null;

                // Slot counts: HASH carries name, prepend and append; HMAC adds the key; TLS_PRF
                // carries only prepend and append.
                if (purpose == PurposeHash) { buffers = new CngBuffer[3]; }
                else if (purpose == PurposeHmac) { buffers = new CngBuffer[4]; }
                else { buffers = new CngBuffer[2]; }

                int index = 0;

                if (purpose != PurposeTlsPrf)
                {
                    // The name is marshalled as UTF-16 with a terminator, hence (Length + 1) * 2
                    // bytes; SHA256 gives 14.
                    algorithmPtr = Marshal.StringToCoTaskMemUni(algorithmName);
                    buffers[index].type = KdfHashAlgorithmType;
                    buffers[index].length = (algorithmName.Length + 1) * 2;
                    buffers[index].buffer = algorithmPtr;
                    index++;
                }

                if (purpose == PurposeHmac)
                {
                    buffers[index].type = KdfHmacKeyType;
                    // An absent or empty HMAC key still occupies its slot, with length 0 and a
                    // zero pointer.
                    buffers[index].length = hmacKey == null ? 0 : hmacKey.Length;
                    if (hmacKey != null && hmacKey.Length > 0)
                    {
                        hmacKeyPtr = Marshal.AllocHGlobal(hmacKey.Length);
                        Marshal.Copy(hmacKey, 0, hmacKeyPtr, hmacKey.Length);
                    }
                    buffers[index].buffer = hmacKeyPtr;
                    index++;
                }

                // For TLS_PRF prepend goes in the slot typed KdfTlsSeedType, otherwise in
                // KdfSecretType; the bytes are copied to unmanaged memory so the native side reads
                // a fixed address.
                buffers[index].type = purpose == PurposeTlsPrf ? KdfTlsSeedType : KdfSecretType;
                buffers[index].length = prepend == null ? 0 : prepend.Length;
                if (prepend != null && prepend.Length > 0)
                {
                    prependPtr = Marshal.AllocHGlobal(prepend.Length);
                    Marshal.Copy(prepend, 0, prependPtr, prepend.Length);
                }
                buffers[index].buffer = prependPtr;
                index++;

                // append likewise goes in the slot typed KdfTlsLabelType for TLS_PRF and
                // KdfSecondarySecretType otherwise; an empty array is described with length 0 and
                // no memory.
                buffers[index].type = purpose == PurposeTlsPrf ? KdfTlsLabelType : KdfSecondarySecretType;
                buffers[index].length = append == null ? 0 : append.Length;
                if (append != null && append.Length > 0)
                {
                    appendPtr = Marshal.AllocHGlobal(append.Length);
                    Marshal.Copy(append, 0, appendPtr, append.Length);
                }
                buffers[index].buffer = appendPtr;
                index++;

                // The struct array is pinned so the address stored in the descriptor stays valid
                // through both native calls; the pin is released in finally.
                pinned = GCHandle.Alloc(buffers, GCHandleType.Pinned);

                CngBufferDescriptor descriptor = new CngBufferDescriptor();
                // HASH, HMAC and TLS_PRF fill every slot they allocate, so the array length is the
                // entry count.
                descriptor.count = buffers.Length;
                descriptor.buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
                descriptor.flags = 0;

                int size = 0;
                // Size probe: with no output buffer the call only reports the needed length in
                // size.
                status = NCryptDeriveKey(secret, purpose, ref descriptor, null, 0, out size, 0);
                if (status != 0) { CheckStatus(status); }

                derived = new byte[size];
                status = NCryptDeriveKey(secret, purpose, ref descriptor, derived, derived.Length, out size, 0);
                if (status != 0) { CheckStatus(status); }
            }
            finally
            {
                // Releases each unmanaged block allocated above; pointers still zero were never
                // allocated and are skipped.
                if (appendPtr != IntPtr.Zero) { Marshal.FreeHGlobal(appendPtr); }
                if (prependPtr != IntPtr.Zero) { Marshal.FreeHGlobal(prependPtr); }
                if (hmacKeyPtr != IntPtr.Zero) { Marshal.FreeHGlobal(hmacKeyPtr); }
                if (algorithmPtr != IntPtr.Zero) { Marshal.FreeCoTaskMem(algorithmPtr); }
                if (pinned.IsAllocated) { pinned.Free(); }
                FreeObject(ref secret);
            }

            byte[] result = derived;
            return result;
        }

        /// <summary>
        /// Same two-call pattern as CngDeriveKey, using the SP800_56A_CONCAT KDF with the party and
        /// algorithm inputs as separate typed buffers.
        /// </summary>
        private byte[] CngConcatKdf(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
        {
            ValidateAgreement(otherKey);

            if (algorithmId == null || algorithmId.Length <= 0) { throw new CryptographicException("AlgorithmID must be specified."); }
            if (partyUInfo == null || partyUInfo.Length <= 0) { throw new CryptographicException("PartyUInfo must be specified."); }
            if (partyVInfo == null || partyVInfo.Length <= 0) { throw new CryptographicException("PartyVInfo  must be specified."); }

            IntPtr secret = IntPtr.Zero;
            IntPtr algorithmIdPtr = IntPtr.Zero;
            IntPtr partyUInfoPtr = IntPtr.Zero;
            IntPtr partyVInfoPtr = IntPtr.Zero;
            IntPtr suppPubInfoPtr = IntPtr.Zero;
            IntPtr suppPrivInfoPtr = IntPtr.Zero;
            byte[] derived = null;
            uint status = 0;

            // Five slots are allocated, but only the first count entries are described to CNG, so
            // omitted supplementary parts leave no empty entries.
            CngBuffer[] buffers = new CngBuffer[5];
            GCHandle pinned = default(GCHandle);
            int count = 0;

            try
            {
                secret = CreateSecretAgreement(otherKey);

                algorithmIdPtr = Marshal.AllocHGlobal(algorithmId.Length);
                Marshal.Copy(algorithmId, 0, algorithmIdPtr, algorithmId.Length);

                buffers[count].type = KdfAlgorithmIdType;
                buffers[count].length = algorithmId.Length;
                buffers[count].buffer = algorithmIdPtr;
                count++;

                partyUInfoPtr = Marshal.AllocHGlobal(partyUInfo.Length);
                Marshal.Copy(partyUInfo, 0, partyUInfoPtr, partyUInfo.Length);

                buffers[count].type = KdfPartyUInfoType;
                buffers[count].length = partyUInfo.Length;
                buffers[count].buffer = partyUInfoPtr;
                count++;

                partyVInfoPtr = Marshal.AllocHGlobal(partyVInfo.Length);
                Marshal.Copy(partyVInfo, 0, partyVInfoPtr, partyVInfo.Length);

                buffers[count].type = KdfPartyVInfoType;
                buffers[count].length = partyVInfo.Length;
                buffers[count].buffer = partyVInfoPtr;
                count++;

                // Null or empty supplementary parts are left out entirely rather than passed with
                // length 0.
                if (suppPubInfo != null && suppPubInfo.Length > 0)
                {
                    suppPubInfoPtr = Marshal.AllocHGlobal(suppPubInfo.Length);
                    Marshal.Copy(suppPubInfo, 0, suppPubInfoPtr, suppPubInfo.Length);
                    
                    buffers[count].type = KdfSuppPubInfoType;
                    buffers[count].length = suppPubInfo.Length;
                    buffers[count].buffer = suppPubInfoPtr;
                    count++;
                }

                if (suppPrivInfo != null && suppPrivInfo.Length > 0)
                {
                    suppPrivInfoPtr = Marshal.AllocHGlobal(suppPrivInfo.Length);
                    Marshal.Copy(suppPrivInfo, 0, suppPrivInfoPtr, suppPrivInfo.Length);

                    buffers[count].type = KdfSuppPrivInfoType;
                    buffers[count].length = suppPrivInfo.Length;
                    buffers[count].buffer = suppPrivInfoPtr;
                    count++;
                }

                pinned = GCHandle.Alloc(buffers, GCHandleType.Pinned);

                CngBufferDescriptor descriptor = new CngBufferDescriptor();
                descriptor.count = count;
                descriptor.buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
                descriptor.flags = 0;

                int size = 0;
                // Size probe first, then the real derivation, as in CngDeriveKey.
                status = NCryptDeriveKey(secret, PurposeConcat, ref descriptor, null, 0, out size, 0);
                if (status != 0) { CheckStatus(status); }

                derived = new byte[size];
                status = NCryptDeriveKey(secret, PurposeConcat, ref descriptor, derived, derived.Length, out size, 0);
                if (status != 0) { CheckStatus(status); }
            }
            finally
            {
                if (algorithmIdPtr != IntPtr.Zero) { Marshal.FreeHGlobal(algorithmIdPtr); }
                if (partyUInfoPtr != IntPtr.Zero) { Marshal.FreeHGlobal(partyUInfoPtr); }
                if (partyVInfoPtr != IntPtr.Zero) { Marshal.FreeHGlobal(partyVInfoPtr); }
                if (suppPubInfoPtr != IntPtr.Zero) { Marshal.FreeHGlobal(suppPubInfoPtr); }
                if (suppPrivInfoPtr != IntPtr.Zero) { Marshal.FreeHGlobal(suppPrivInfoPtr); }
                if (pinned.IsAllocated) { pinned.Free(); }
                FreeObject(ref secret);
            }

            byte[] result = derived;
            return result;
        }

        /// <summary>
        /// Imports own key as a private key-exchange blob and the peer as a public one through one
        /// provider handle, which OpenStorageProvider opens on the first import and reuses for the
        /// second.
        /// </summary>
        private IntPtr CreateSecretAgreement(EcKeyParameters otherKey)
        {
            IntPtr secret = IntPtr.Zero;
            IntPtr privateHandle = IntPtr.Zero;
            IntPtr publicHandle = IntPtr.Zero;
            IntPtr provider = IntPtr.Zero;

            try
            {
                ImportCngKey(publicX, publicY, privateKey, true, true, ref privateHandle, ref provider);
                ImportCngKey(otherKey.w, otherKey.x, null, false, true, ref publicHandle, ref provider);

                // The returned secret handle belongs to the caller, which must free it; the
                // provider and both key handles are freed here.
                uint status = NCryptSecretAgreement(privateHandle, publicHandle, out secret, 0);
                if (status != 0) { CheckStatus(status); }
            }
            finally
            {
                FreeObject(ref provider);
                FreeObject(ref publicHandle);
                FreeObject(ref privateHandle);
            }

            return secret;
        }

        /// <summary>
        /// Reads a CNG ECC key blob: an 8-byte header, then X, Y and, for private blobs, D, each of
        /// equal size.
        /// </summary>
        public void ParseKeyBlob(byte[] blob)
        {
            // The fourth header byte is the digit written by BuildKeyBlob, whose even values mark
            // private blobs; a 104-byte private P-256 blob gives (104 - 8) / 3 = 32 bytes per
            // part.
            bool isPrivate = (blob[3] % 2) == 0;
            int parts = isPrivate ? 3 : 2;
            int size = ((blob.Length - 8) / parts);

            // Parts shorter than the 32-byte P-256 coordinate are rejected.
            if (size < CngEcdsa.GetCurveByteSize(CngEcdsa.CurveP256Index)) { throw new CertificateException("Invalid CNGKey"); }

            publicX = new byte[size];
            publicY = new byte[size];

            int position = 8;
            Utilities.CopyArray(blob, position, publicX, 0, publicX.Length);
            position += size;
            Utilities.CopyArray(blob, position, publicY, 0, publicY.Length);

            if (isPrivate)
            {
                privateKey = new byte[size];
                position += size;
                Utilities.CopyArray(blob, position, privateKey, 0, privateKey.Length);
            }
        }

        /// <summary>
        /// Returns the shared empty array when no key is loaded, never null.
        /// </summary>
        public byte[] ExportKeyBlob(bool includePrivate, bool keyExchange)
        {
            byte[] blob;

            if (publicX != null && publicX.Length > 0) { blob = BuildKeyBlob(publicX, publicY, privateKey, includePrivate, keyExchange); }
            else { blob = EmptyBytes; }

            return blob;
        }

        /// <summary>
        /// Drops the key arrays; curve and curveIndex are kept, so the next ExportParameters
        /// generates a new key on the same curve.
        /// </summary>
        public void ClearKeyMaterial()
        {
            publicX = null;
            publicY = null;
            privateKey = null;
        }

        /// <summary>
        /// Builds the CNG ECC key blob: the text EC, K for key exchange or S for signing, a digit
        /// encoding curve and private or public, the coordinate size in four bytes, then X, Y and
        /// optionally D, each brought to that size by ToFixedLength.
        /// </summary>
        private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] d, bool includePrivate, bool keyExchange)
        {
            CngKeyNameBuilder builder = new CngKeyNameBuilder();
            builder.mY("EC");
            builder.mY(keyExchange ? 'K' : 'S');

            int size = GetCurveByteSize(curveIndex);
            byte[] blob;

            // Digits pair up per curve, odd for public and even for private, which is what
            // ParseKeyBlob tests; a public P-256 signing blob starts with ECS1 and totals 8 + 64 =
            // 72 bytes.
            if (curveIndex == CngEcdsa.CurveP256Index) { builder.mY(includePrivate ? "2" : "1"); }
            else if (curveIndex == CngEcdsa.CurveP384Index) { builder.mY(includePrivate ? "4" : "3"); }
            else if (curveIndex == CngEcdsa.CurveP521Index) { builder.mY(includePrivate ? "6" : "5"); }
            else { throw new CertificateException(702, "Not supported curve."); }

            builder.mY(CryptoHelper.XL(size, 4));
            builder.mY(ToFixedLength(x, size));
            builder.mY(ToFixedLength(y, size));
            if (includePrivate) { builder.mY(ToFixedLength(d, size)); }
            blob = builder.t();

            return blob;
        }

        /// <summary>
        /// Brings a value to length: null or exact values return unchanged; shorter ones get
        /// CurveP256Index (zero) units from the do loop ahead of the value until buffer.v() plus
        /// value.Length reaches length; longer ones go through CryptoFactory.Z repeatedly while
        /// they start with a zero byte and exceed length, and come back unchanged once the first
        /// byte is nonzero.
        /// </summary>
        public static byte[] ToFixedLength(byte[] value, int length)
        {
            byte[] result;

            if (value != null && value.Length != length)
            {
                if (value.Length < length)
                {
                    ByteBuffer buffer = new ByteBuffer();

                    do { buffer.rK(CurveP256Index); } while (buffer.v() + value.Length < length);

                    buffer.C(value);
                    result = buffer.P();
                }
                else
                {
                    while (value.Length > 0 && value[0] == CngEcdsa.CurveP256Index && value.Length > length) { value = CryptoFactory.Z(value); }

                    result = value;
                }
            }
            else { result = value; }

            return result;
        }

        /// <summary>
        /// CNG algorithm identifiers for the current curve; an unknown curve gives an empty name.
        /// </summary>
        private string GetCngAlgorithmName()
        {
            string name;

            if (curveIndex == CngEcdsa.CurveP256Index) { name = EcdsaP256Name; }
            else if (curveIndex == CngEcdsa.CurveP384Index) { name = EcdsaP384Name; }
            else if (curveIndex == CngEcdsa.CurveP521Index) { name = EcdsaP521Name; }
            else { name = ""; }

            return name;
        }

        /// <summary>
        /// Opens the software key storage provider only while the handle is zero, so a handle
        /// passed by ref can serve several imports.
        /// </summary>
        private void OpenStorageProvider(ref IntPtr provider)
        {
            uint status = 0;

            if (provider.Equals(System.IntPtr.Zero))
            {
                status = NCryptOpenStorageProvider(out provider, StorageProviderName, 0);

                if (status != 0) { CheckStatus(status); }
            }
        }

        /// <summary>
        /// Status 0 returns; three known codes map to readable messages and any other is reported
        /// as hexadecimal text, always as CertificateException.
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (status == CngEcdsa.Cipher3Des) { return; }

            if (status == 2148073510) { throw new CertificateException("Inner Error: The supplied handle is invalid."); }
            if (status == 2148073512 || status == 2148073513) { throw new CertificateException("Inner Error: The buffer supplied to a function was too small."); }
            if (status == 2148073511) { throw new CertificateException("Inner Error: The parameter is incorrect."); }

            throw new CertificateException("Inner Error: 0x" + Convert.ToString((int)status, 16));
        }

        /// <summary>
        /// Imports the full private key, probes the signature size, then signs into an array of
        /// that size; CurveP256Index is 0 and serves as the success status here.
        /// </summary>
        private byte[] CngSignHash(byte[] hash)
        {
            byte[] signature = null;
            IntPtr provider = IntPtr.Zero;
            IntPtr key = IntPtr.Zero;

            ImportCngKey(publicX, publicY, privateKey, true, false, ref key, ref provider);

            uint status = 0;
            int size = 0;

            try
            {
                status = NCryptSignHash(key, System.IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
                if (status != CurveP256Index) { CheckStatus(status); }

                signature = new byte[size];
                status = NCryptSignHash(key, System.IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
                if (status != CurveP256Index) { CheckStatus(status); }
            }
            finally
            {
                // Both handles are freed even when a signing call throws.
                FreeObject(ref provider);
                FreeObject(ref key);
            }

            byte[] result = signature;
            return result;
        }

        /// <summary>
        /// Imports the public key, or the full key when privateKey is set, and verifies; any
        /// nonzero status, including errors other than a bad signature, yields false.
        /// </summary>
        private bool CngVerify(byte[] hash, byte[] signature)
        {
            IntPtr provider = IntPtr.Zero;
            IntPtr key = IntPtr.Zero;

            try
            {
                ImportCngKey(publicX, publicY, privateKey, false, false, ref key, ref provider);

                uint status = NCryptVerifySignature(key, System.IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);

                return status == CurveP256Index ? true : false;
            }
            finally
            {
                FreeObject(ref provider);
                FreeObject(ref key);
            }
        }

        /// <summary>
        /// Creates an unnamed CNG key for the current curve, allows export, finalizes it, exports
        /// it as ECCPRIVATEBLOB and copies its parts into the fields through ParseKeyBlob.
        /// </summary>
        private void GenerateCngKey()
        {
            uint status = 0;
            IntPtr provider = IntPtr.Zero;
            IntPtr key = IntPtr.Zero;

            try
            {
                OpenStorageProvider(ref provider);

                status = NCryptCreatePersistedKey(provider, out key, GetCngAlgorithmName(), null, 0, 0);
                if (status != CurveP256Index) { CheckStatus(status); }

                byte[] policy = BitConverter.GetBytes(ExportPolicy);

                // The Export Policy property is set before NCryptFinalizeKey because CNG fixes
                // such properties once a key is finalized; without it the export below fails.
                status = NCryptSetProperty(key, "Export Policy", policy, policy.Length, 0x80000000);
                if (status != CurveP256Index) { CheckStatus(status); }

                status = NCryptFinalizeKey(key, 0);
                if (status != CurveP256Index) { CheckStatus(status); return; }

                int size = 0;

                // Size probe, then the real export into an array of that size.
                status = NCryptExportKey(key, System.IntPtr.Zero, "ECCPRIVATEBLOB", System.IntPtr.Zero, null, 0, out size, 0);
                if (status != CurveP256Index) { CheckStatus(status); }

                byte[] blob = new byte[size];

                status = NCryptExportKey(key, System.IntPtr.Zero, "ECCPRIVATEBLOB", System.IntPtr.Zero, blob, blob.Length, out size, 0);
                if (status != CurveP256Index) { CheckStatus(status); }

                // Only the exported bytes are kept; the CNG handle is freed below, so later
                // operations re-import from the fields.
                ParseKeyBlob(blob);
            }
            finally
            {
                FreeObject(ref provider);
                FreeObject(ref key);
            }
        }

        /// <summary>
        /// Any handle already in key is freed before the import writes a new one; the blob type
        /// follows includePrivate, which must match the blob BuildKeyBlob produced.
        /// </summary>
        private void ImportCngKey(byte[] x, byte[] y, byte[] d, bool includePrivate, bool keyExchange, ref IntPtr key, ref IntPtr provider)
        {
            byte[] blob = BuildKeyBlob(x, y, d, includePrivate, keyExchange);
            OpenStorageProvider(ref provider);
            FreeObject(ref key);
            uint status = NCryptImportKey(provider, System.IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", System.IntPtr.Zero, out key, blob, blob.Length, 0);
            if (status != 0) { CheckStatus(status); }
        }

        /// <summary>
        /// Zeroes the handle after freeing so repeated calls do nothing.
        /// </summary>
        private void FreeObject(ref IntPtr handle)
        {
            if (handle != System.IntPtr.Zero)
            {
                NCryptFreeObject(handle);
                handle = System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// FromXmlString ignores its input and ToXmlString returns an empty string.
        /// </summary>
        public override void FromXmlString(string xml) { }

        public override string ToXmlString(bool includePrivateParameters) { string result = ""; return result; }

        public override string SignatureAlgorithm { get { string name = "ECDsa"; return name; } }
        public override string KeyExchangeAlgorithm { get { string name = null; return name; } }
        /// <summary>
        /// Finalizer and Dispose release nothing; every native handle is freed inside the method
        /// that opened it.
        /// </summary>
        ~CngEcdsa() { }

        protected override void Dispose(bool disposing) { }

        /// <summary>
        /// A string is resolved by name through CryptoFactory.C, an instance is used directly, and
        /// any other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm ResolveHashAlgorithm(object algorithm)
        {
            HashAlgorithm resolved, result;

            if (null == algorithm) { throw new System.ArgumentNullException("halg"); }

            if (algorithm is string) { resolved = CryptoFactory.C((string)algorithm); }
            else if (algorithm is HashAlgorithm) { resolved = (HashAlgorithm)algorithm; }
            else { throw new System.ArgumentException("EC requires a hash."); }

            result = resolved;

            return result;
        }

        /// <summary>
        /// Creates curve parameters on demand and calls curve.r(curveIndex) when curve.s() differs
        /// from curveIndex, so managed operations follow the current curve index.
        /// </summary>
        private void EnsureCurve()
        {
            if (null == curve) { curve = new CurveParameters(); }

            if (curve.s() != curveIndex) { curve.r(curveIndex); }
        }

        /// <summary>
        /// Curve parameters must exist and pass curve.e(); the point check runs only when
        /// validateKey is set.
        /// </summary>
        private void ValidateKey()
        {
            if (null == curve || !curve.e()) { throw new CryptographicException("Invalid curve parameters"); }

            if (validateKey)
            {
                if (!CngEcdsa.IsValidPoint(curve, privateKey, publicX, publicY)) { throw new CryptographicException("The key is invalid"); }
            }
        }

        /// <summary>
        /// Managed key generation: loads the curve for parameters.s when needed, draws random
        /// values against the order into privateValue until FieldElement.v no longer holds, passes
        /// it with the base point to PointArithmetic.h or .a by field type, and stores the private
        /// value and resulting coordinates as bytes.
        /// </summary>
        private static void GenerateManagedKey(EcKeyParameters parameters)
        {
            if (null == parameters.gk) { parameters.gk = new CurveParameters(); }

            CurveParameters curveParams = parameters.gk;
            if (curveParams.s() != parameters.s) { curveParams.r(parameters.s); }

            FieldElement baseX = new FieldElement();
            FieldElement baseY = new FieldElement();
            FieldElement coefA = new FieldElement();
            FieldElement coefB = new FieldElement();
            FieldElement order = new FieldElement();
            FieldElement prime = new FieldElement();

            FieldElement privateValue = new FieldElement();
            FieldElement pointX = new FieldElement();
            FieldElement pointY = new FieldElement();
            FieldElement random = new FieldElement();

            // Prime and order are loaded directly; base point and coefficients go through
            // CurveParameters.s with the prime.
            FieldElement.f(curveParams.V, 0, curveParams.V.Length, prime);
            FieldElement.f(curveParams.E, 0, curveParams.E.Length, order);

            CurveParameters.s(curveParams.l, prime, ref baseX);
            CurveParameters.s(curveParams.oz, prime, ref baseY);
            CurveParameters.s(curveParams.ou, prime, ref coefA);
            CurveParameters.s(curveParams.ov, prime, ref coefB);

            do
            {
                FieldElement.i(random, order.H);
                FieldElement.w(random, order, ref privateValue);
            } while (FieldElement.v(privateValue));

            // Binary fields take coefB in addition to coefA; unknown field types throw.
            if (curveParams.MX == FieldTypePrime) { PointArithmetic.h(baseX, baseY, prime, coefA, privateValue, curveParams.ML, ref pointX, ref pointY); }
            else if (curveParams.MX == FieldTypeBinary) { PointArithmetic.a(baseX, baseY, coefA, coefB, prime, privateValue, curveParams.ML, ref pointX, ref pointY); }
            else { throw new CryptographicException("Unsupported field"); }

            parameters.o = PointArithmetic.i(privateValue);
            parameters.w = PointArithmetic.i(pointX);
            parameters.x = PointArithmetic.i(pointY);
        }

        /// <summary>
        /// Managed ECDSA signing: decodes curve and private key, prepares the hash, picks a nonce
        /// whose point x gives r, computes s, and encodes r and s raw or as DER.
        /// </summary>
        private byte[] ManagedSign(byte[] hash)
        {
            EnsureCurve();

            byte[] orderData = curve.E;
            byte[] primeData = curve.V;
            byte[] privateData = privateKey;
            byte[] aData = curve.ou;
            byte[] bData = curve.ov;
            byte[] gxData = curve.l;
            byte[] gyData = curve.oz;
            int fieldSize = curve.ML;
            int fieldType = curve.MX;

            // Every curve parameter and the private key must be present and non-empty before any
            // arithmetic.
            if (orderData == null || orderData.Length == 0 || primeData == null || primeData.Length == 0 || privateData == null || privateData.Length == 0 || aData == null || aData.Length == 0 || bData == null || bData.Length == 0 || gxData == null ||
                gxData.Length == 0 || gyData == null || gyData.Length == 0)
            { throw new CryptographicException("Bad key material."); }

            ValidateKey();

            FieldElement hashValue = new FieldElement();
            FieldElement baseX = new FieldElement();
            FieldElement baseY = new FieldElement();
            FieldElement coefA = new FieldElement();
            FieldElement coefB = new FieldElement();
            FieldElement order = new FieldElement();
            FieldElement prime = new FieldElement();
            FieldElement privateValue = new FieldElement();
            FieldElement r = new FieldElement();
            FieldElement s = new FieldElement();
            FieldElement pointX = new FieldElement();
            FieldElement pointY = new FieldElement();
            FieldElement nonce = new FieldElement();
            FieldElement nonceInverse = new FieldElement();
            FieldElement temp = new FieldElement();

            FieldElement.f(primeData, 0, primeData.Length, prime);
            FieldElement.f(orderData, 0, orderData.Length, order);
            CurveParameters.s(gxData, prime, ref baseX);
            CurveParameters.s(gyData, prime, ref baseY);
            CurveParameters.s(aData, prime, ref coefA);
            CurveParameters.s(bData, prime, ref coefB);

            // FieldElement.t(order) rounded up to whole bytes; it sizes the nonce draw below.
            int orderBytes = (FieldElement.t(order) + 7) >> 3;
            FieldElement.f(hash, 0, hash.Length, hashValue);
            FieldElement.f(privateData, 0, privateData.Length, privateValue);

            // Hash preparation follows the output format: raw mode reduces the hash against the
            // order when FieldElement.x(order, hashValue) holds.
            if (rawSignature)
            {
                if (FieldElement.x(order, hashValue)) { FieldElement.w(hashValue, order, ref temp); FieldElement.f(ref hashValue, temp); }
            }
            else
            {
                // DER mode shifts by the surplus of hash bits over FieldElement.t(order); a
                // 64-byte hash contributes 512 bits to this difference, and a non-positive surplus
                // leaves the hash alone.
                int shift = (hash.Length << 3) - FieldElement.t(order);

                if (shift > 0) { FieldElement.l(hashValue, shift); }
            }

            // Nonce loop: draws ((orderBytes + 3) >> 2) + 2 units, 10 for a 32-byte order, and
            // reduces them against the order, substituting via FieldElement.p when the reduced
            // value fails the FieldElement.v test.
            do
            {
                FieldElement.i(nonce, ((orderBytes + 3) >> 2) + 2);
                FieldElement.w(nonce, order, ref temp);

                if (FieldElement.v(temp)) { FieldElement.p(temp, 1, nonce); }
                else { FieldElement.f(ref nonce, temp); }

                if (fieldType == FieldTypePrime) { PointArithmetic.h(baseX, baseY, prime, coefA, nonce, fieldSize, ref pointX, ref pointY); }
                else if (fieldType == FieldTypeBinary) { PointArithmetic.a(baseX, baseY, coefA, coefB, prime, nonce, fieldSize, ref pointX, ref pointY); }
                else { throw new CryptographicException("Unsupported field"); }

                // r is the point's x reduced by the order; the draw repeats while FieldElement.v
                // holds for r, as ECDSA needs a usable r.
                FieldElement.w(pointX, order, ref r);
            } while (FieldElement.v(r));

            // These steps evaluate s = k⁻¹(e + d·r) mod n with k the nonce, reusing pointX and
            // pointY as scratch once r is known.
            FieldElement.t(nonce, order, ref temp, ref nonceInverse);
            FieldElement.D(privateValue, r, ref pointY);
            FieldElement.U(pointY, hashValue, pointX);
            FieldElement.D(pointX, nonceInverse, ref pointY);
            FieldElement.w(pointY, order, ref s);

            byte[] rBytes = PointArithmetic.i(r);
            byte[] sBytes = PointArithmetic.i(s);
            byte[] signature;

            // Raw form concatenates r and s with no padding added here, so their lengths follow
            // the byte form of each value.
            if (rawSignature)
            {
                signature = new byte[rBytes.Length + sBytes.Length];
                Utilities.CopyArray(rBytes, 0, signature, 0, rBytes.Length);
                Utilities.CopyArray(sBytes, 0, signature, rBytes.Length, sBytes.Length);
            }
            else
            {
                // DER form is SEQUENCE { INTEGER r, INTEGER s } with one-byte lengths and six
                // header bytes: 32-byte r and s give 70 bytes with an inner length of 68.
                signature = new byte[rBytes.Length + sBytes.Length + 6];

                int position = 0;
                signature[position++] = 0x30;
                signature[position++] = (byte)((rBytes.Length + sBytes.Length + 4) & 0xFF);
                signature[position++] = 0x02;
                signature[position++] = (byte)(rBytes.Length & 0xFF);
                Utilities.CopyArray(rBytes, 0, signature, position, rBytes.Length);
                position += rBytes.Length;
                signature[position++] = 0x02;
                signature[position++] = (byte)(sBytes.Length & 0xFF);
                Utilities.CopyArray(sBytes, 0, signature, position, sBytes.Length);
            }

            byte[] result = signature;

            return result;
        }

        /// <summary>
        /// Managed ECDSA verification: splits the signature, loads curve and public key, rejects
        /// values out of range, forms u1 and u2 from the inverse of s, combines the two scaled
        /// points, and accepts when the result's x reduced by the order equals r.
        /// </summary>
        private bool ManagedVerify(byte[] hash, byte[] signature)
        {
            EnsureCurve();
            ValidateKey();

            byte[] rData, sData;
            // CryptoFactory.xJ decides whether the signature is read as DER; that choice also
            // picks the hash preparation below, independent of rawSignature.
            bool isDer = CryptoFactory.xJ(signature);

            if (isDer)
            {
                // DER layout: byte 1 is the sequence length and byte 3 the r length, since byte 2
                // is r's tag.
                int sequenceLength = signature[1];
                int position = 3;
                rData = new byte[signature[position++]];
                Utilities.CopyArray(signature, position, rData, 0, rData.Length);
                // Skips past r and the tag byte of s to reach s's length.
                position += rData.Length + 1;

                int sLength = signature[position++];
                if (sLength <= 0) { return false; }

                sData = new byte[sLength];
                Utilities.CopyArray(signature, position, sData, 0, sData.Length);

                // r and s lengths plus four tag and length bytes must equal the sequence length,
                // or the signature is rejected.
                if (sequenceLength != (sData.Length + rData.Length + 4)) { return false; }
            }
            else
            {
                // Raw layout splits in half; an odd length gives s the extra byte, so 65 bytes
                // give 32 for r and 33 for s.
                rData = new byte[signature.Length / 2];
                Utilities.CopyArray(signature, 0, rData, 0, rData.Length);

                int sLength = signature.Length - rData.Length;
                if (sLength <= 0) { return false; }

                sData = new byte[sLength];
                Utilities.CopyArray(signature, rData.Length, sData, 0, sLength);
            }

            byte[] orderData = curve.E;
            byte[] primeData = curve.V;
            byte[] aData = curve.ou;
            byte[] bData = curve.ov;
            byte[] gxData = curve.l;
            byte[] gyData = curve.oz;
            byte[] pubXData = publicX;
            byte[] pubYData = publicY;
            int fieldSize = curve.ML;
            int fieldType = curve.MX;

            if ((orderData == null || orderData.Length == 0) || (primeData == null || primeData.Length == 0) || (aData == null || aData.Length == 0) || (bData == null || bData.Length == 0) || (gxData == null || gxData.Length == 0) || (gyData == null || gyData.Length == 0) || (pubXData == null || pubXData.Length == 0) || (pubYData == null || pubYData.Length == 0))
            { throw new CryptographicException("Bad key material."); }

            FieldElement hashValue = new FieldElement();
            FieldElement baseX = new FieldElement();
            FieldElement baseY = new FieldElement();
            FieldElement coefA = new FieldElement();
            FieldElement coefB = new FieldElement();
            FieldElement order = new FieldElement();
            FieldElement prime = new FieldElement();
            FieldElement pubX = new FieldElement();
            FieldElement pubY = new FieldElement();
            FieldElement r = new FieldElement();
            FieldElement s = new FieldElement();
            FieldElement sInverse = new FieldElement();
            FieldElement firstX = new FieldElement();
            FieldElement firstY = new FieldElement();
            FieldElement secondX = new FieldElement();
            FieldElement secondY = new FieldElement();
            FieldElement u1 = new FieldElement();
            FieldElement u2 = new FieldElement();
            FieldElement temp = new FieldElement();

            FieldElement.f(primeData, 0, primeData.Length, prime);
            FieldElement.f(orderData, 0, orderData.Length, order);
            CurveParameters.s(gxData, prime, ref baseX);
            CurveParameters.s(gyData, prime, ref baseY);
            CurveParameters.s(aData, prime, ref coefA);
            CurveParameters.s(bData, prime, ref coefB);

            // Field element size in bytes, from FieldElement.t(prime) rounded up.
            int elementBytes = (FieldElement.t(prime) + 7) >> 3;

            // Public coordinates longer than the field element size fail verification without
            // further work.
            if (pubXData.Length > elementBytes || pubYData.Length > elementBytes) { return false; }

            CurveParameters.s(pubXData, prime, ref pubX);
            CurveParameters.s(pubYData, prime, ref pubY);

            FieldElement.f(hash, 0, hash.Length, hashValue);
            FieldElement.f(rData, 0, rData.Length, r);
            FieldElement.f(sData, 0, sData.Length, s);

            // Mirrors the preparation in ManagedSign, keyed to the detected format: raw signatures
            // reduce, DER signatures shift.
            if (!isDer)
            {
                if (FieldElement.x(order, hashValue)) { FieldElement.w(hashValue, order, ref temp); FieldElement.f(ref hashValue, temp); }
            }
            else
            {
                int shift = (hash.Length << 3) - FieldElement.t(order);

                if (shift > 0) { FieldElement.l(hashValue, shift); }
            }

            // r and s are rejected when FieldElement.x(value, order) or FieldElement.v holds for
            // either.
            if (FieldElement.x(r, order) || FieldElement.x(s, order) || FieldElement.v(r) || FieldElement.v(s)) { return false; }

            // u1 = e·s⁻¹ mod n and u2 = r·s⁻¹ mod n, as ECDSA verification prescribes.
            FieldElement.t(s, order, ref temp, ref sInverse);
            FieldElement.D(sInverse, hashValue, ref temp);
            FieldElement.w(temp, order, ref u1);
            FieldElement.D(sInverse, r, ref temp);
            FieldElement.w(temp, order, ref u2);

            // The two scaled points are combined into baseX and baseY, overwriting the base point,
            // which is no longer needed.
            if (fieldType == FieldTypePrime)
            {
                PointArithmetic.h(baseX, baseY, prime, coefA, u1, fieldSize, ref firstX, ref firstY);
                PointArithmetic.h(pubX, pubY, prime, coefA, u2, fieldSize, ref secondX, ref secondY);
                PointArithmetic.b(firstX, firstY, secondX, secondY, prime, coefA, fieldSize, ref baseX, ref baseY);
            }
            else if (fieldType == FieldTypeBinary)
            {
                PointArithmetic.a(baseX, baseY, coefA, coefB, prime, u1, fieldSize, ref firstX, ref firstY);
                PointArithmetic.a(pubX, pubY, coefA, coefB, prime, u2, fieldSize, ref secondX, ref secondY);
                PointArithmetic.m(firstX, firstY, secondX, secondY, coefA, prime, fieldSize, ref baseX, ref baseY);
            }
            else { throw new CryptographicException("Unsupported field"); }

            // A combined result with baseX.H equal to 0 is rejected before the final comparison.
            if (0 == baseX.H) { return false; }

            FieldElement.w(baseX, order, ref temp);

            return FieldElement.r(temp, r);
        }

        /// <summary>
        /// Managed ECDH derivation: checks curve, key and peer, then takes the shared x without the
        /// cofactor.
        /// </summary>
        private byte[] ManagedDeriveKey(EcKeyParameters otherKey, int hashIndex, byte[] prepend, byte[] append, byte[] hmacKey)
        {
            EnsureCurve();
            ValidateKey();

            ValidateAgreement(otherKey);

            byte[] secret = ExtractAffineX(privateKey, otherKey, false);
            byte[] derived;

            // TLS path uses prepend as label and append as seed and always returns 48 bytes.
            if (hashIndex == NoHashIndex) { derived = TlsPrf(secret, prepend, append, 48); }
            else
            {
                HashAlgorithm hasher = CreateHashAlgorithm(hashIndex);

                // HMAC indices key the hasher with hmacKey; the other indices ignore it.
                if (hashIndex >= HmacSha1Index && hashIndex <= HmacMd5Index) { ((KeyedHashAlgorithm)hasher).Key = hmacKey; }

                // Hashes prepend, secret and append in that order; prepend and append must be
                // non-null here because their lengths are read.
                hasher.TransformBlock(prepend, 0, prepend.Length, prepend, 0);
                hasher.TransformBlock(secret, 0, secret.Length, secret, 0);
                hasher.TransformFinalBlock(append, 0, append.Length);
                derived = CryptoFactory.e(hasher);
            }

            byte[] result = derived;

            return result;
        }

        /// <summary>
        /// Managed concatenation KDF with the same required inputs as the CNG path.
        /// </summary>
        private byte[] ManagedConcatKdf(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
        {
            EnsureCurve();
            ValidateKey();

            ValidateAgreement(otherKey);

            if (algorithmId == null || algorithmId.Length <= 0) { throw new CryptographicException("AlgorithmID must be specified."); }
            if (partyUInfo == null || partyUInfo.Length <= 0) { throw new CryptographicException("PartyUInfo must be specified."); }
            if (partyVInfo == null || partyVInfo.Length <= 0) { throw new CryptographicException("PartyVInfo  must be specified."); }

            byte[] secret = ExtractAffineX(privateKey, otherKey, false);

            // otherInfo is algorithmId, partyUInfo, partyVInfo and any supplementary parts joined
            // in that order; the sum sizes the array exactly.
            int position = algorithmId.Length + partyUInfo.Length + partyVInfo.Length + (suppPubInfo != null ? suppPubInfo.Length : 0) + (suppPrivInfo != null ? suppPrivInfo.Length : 0);
            byte[] otherInfo = new byte[position];

            position = 0;
            Utilities.CopyArray(algorithmId, 0, otherInfo, position, algorithmId.Length);
            position += algorithmId.Length;
            Utilities.CopyArray(partyUInfo, 0, otherInfo, position, partyUInfo.Length);
            position += partyUInfo.Length;
            Utilities.CopyArray(partyVInfo, 0, otherInfo, position, partyVInfo.Length);
            position += partyVInfo.Length;
            
            if (suppPubInfo != null) {
                Utilities.CopyArray(suppPubInfo, 0, otherInfo, position, suppPubInfo.Length);
                position += suppPubInfo.Length;
            }

            if (suppPrivInfo != null) { Utilities.CopyArray(suppPrivInfo, 0, otherInfo, position, suppPrivInfo.Length); }

            // The hash is fixed to SHA256 and the output to 32 bytes.
            byte[] result = ConcatKdf(secret, CryptoFactory.C("SHA256"), 32, otherInfo);
            return result;
        }

        /// <summary>
        /// Each round hashes a four-byte counter, the secret and otherInfo, with the counter
        /// starting at 1.
        /// </summary>
        private static byte[] ConcatKdf(byte[] secret, HashAlgorithm hasher, int length, byte[] otherInfo)
        {
            // blocks is length divided by the hash size, raised to one when smaller; the SHA256
            // call for 32 bytes runs one round.
            int hashSize = CryptoFactory.h(hasher) / 8;
            int blocks = length / hashSize;

            if (blocks < 1) { blocks = 1; }

            byte[] output = new byte[length];

            if (otherInfo == null) { otherInfo = EmptyBytes; }

            for (int counter = 1; counter <= blocks; counter++)
            {
                byte[] counterBytes = CryptoHelper.a(counter, 4);

                hasher.Initialize();
                hasher.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
                hasher.TransformBlock(secret, 0, secret.Length, secret, 0);
                hasher.TransformFinalBlock(otherInfo, 0, otherInfo.Length);

                byte[] digest = CryptoFactory.e(hasher);

                // Round n fills bytes (n - 1) * hashSize onward with a full digest.
                Utilities.CopyArray(digest, 0, output, (counter - 1) * hashSize, hashSize);
            }

            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Joins label then seed, or uses the seed alone when label is empty, and passes it with
        /// the secret and the requested length to HmacCompute.w.
        /// </summary>
        private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
        {
            byte[] data = seed;

            if (label != null && label.Length > 0)
            {
                data = new byte[seed.Length + label.Length];

                Utilities.CopyArray(label, 0, data, 0, label.Length);
                Utilities.CopyArray(seed, 0, data, label.Length, seed.Length);
            }

            byte[] result = HmacCompute.w(secret, data, length);
            return result;
        }

        /// <summary>
        /// Computes the shared point from privateData and the peer key and returns its x at exactly
        /// the curve's byte length.
        /// </summary>
        public static byte[] ExtractAffineX(byte[] privateData, EcKeyParameters publicKey, bool applyCofactor)
        {
            // Missing curve parameters are created for publicKey.s and stored back into the
            // caller's object.
            if (null == publicKey.gk)
            {
                publicKey.gk = new CurveParameters();
                publicKey.gk.r(publicKey.s);
            }

            CurveParameters curveParams = publicKey.gk;
            byte[] xData = publicKey.w;
            byte[] yData = publicKey.x;
            byte[] scalarData = privateData;
            byte[] orderData = curveParams.E;
            byte[] primeData = curveParams.V;
            byte[] aData = curveParams.ou;
            byte[] bData = curveParams.ov;
            int fieldSize = curveParams.ML;
            int fieldType = curveParams.MX;

            FieldElement pubX = new FieldElement();
            FieldElement pubY = new FieldElement();
            FieldElement coefA = new FieldElement();
            FieldElement coefB = new FieldElement();
            FieldElement order = new FieldElement();
            FieldElement prime = new FieldElement();
            FieldElement scalar = new FieldElement();
            FieldElement resultX = new FieldElement();
            FieldElement resultY = new FieldElement();

            FieldElement.f(xData, 0, xData.Length, pubX);
            FieldElement.f(yData, 0, yData.Length, pubY);
            FieldElement.f(orderData, 0, orderData.Length, order);
            FieldElement.f(scalarData, 0, scalarData.Length, scalar);
            FieldElement.f(primeData, 0, primeData.Length, prime);
            FieldElement.f(aData, 0, aData.Length, coefA);
            FieldElement.f(bData, 0, bData.Length, coefB);

            // With applyCofactor and an hT above 1, the loop runs hT - 1 times, each time
            // combining scalar with baseScalar, the saved original.
            if (applyCofactor && curveParams.hT > 1)
            {
                FieldElement baseScalar = new FieldElement();
                FieldElement.f(ref baseScalar, scalar);
            
                for (int i = 2; i <= curveParams.hT; i++) { FieldElement.U(scalar, baseScalar, scalar); }
            }

            // The peer point, not the base point, is the input here, so the result is the shared
            // point.
            if (fieldType == FieldTypePrime) { PointArithmetic.h(pubX, pubY, prime, coefA, scalar, fieldSize, ref resultX, ref resultY); }
            else if (fieldType == FieldTypeBinary) { PointArithmetic.a(pubX, pubY, coefA, coefB, prime, scalar, fieldSize, ref resultX, ref resultY); }
            else { throw new CryptographicException("Unsupported field"); }

            // byteLength is curveParams.D() rounded up to bytes.
            byte[] xBytes = PointArithmetic.i(resultX);
            int byteLength = curveParams.D();
            byteLength = (byteLength + 7) >> 3;

            // Longer output keeps its last byteLength bytes; shorter output is left-padded with
            // zeros, so 31 bytes become 32 with one leading zero.
            if (xBytes.Length > byteLength)
            {
                byte[] trimmed = new byte[byteLength];
            
                Utilities.CopyArray(xBytes, xBytes.Length - byteLength, trimmed, 0, byteLength);

                return trimmed;
            }

            byte[] padded = new byte[byteLength];
            Utilities.CopyArray(xBytes, 0, padded, byteLength - xBytes.Length, xBytes.Length);

            return padded;
        }

        /// <summary>
        /// Plain and HMAC indices map to the matching algorithm; HMAC instances come back unkeyed,
        /// so the caller must set the key.
        /// </summary>
        private static HashAlgorithm CreateHashAlgorithm(int hashIndex)
        {
            HashAlgorithm hasher;

            switch (hashIndex)
            {
                case HashSha1Index:
                    hasher = CryptoFactory.C("SHA1");
                    break;

                case HmacSha1Index:
                    hasher = CryptoFactory.d("HMACSHA1");
                    break;

                case HashSha256Index:
                    hasher = CryptoFactory.C("SHA256");
                    break;

                case HmacSha256Index:
                    hasher = CryptoFactory.d("HMACSHA256");
                    break;

                case HashSha384Index:
                    hasher = CryptoFactory.C("SHA384");
                    break;

                case HmacSha384Index:
                    hasher = CryptoFactory.d("HMACSHA384");
                    break;

                case HashSha512Index:
                    hasher = CryptoFactory.C("SHA512");
                    break;

                case HmacSha512Index:
                    hasher = CryptoFactory.d("HMACSHA512");
                    break;

                case HashMd2Index:
                    hasher = CryptoFactory.C("MD2");
                    break;

                case HashMd4Index:
                    hasher = CryptoFactory.C("MD4");
                    break;

                case HashMd5Index:
                    hasher = CryptoFactory.C("MD5");
                    break;

                case HmacMd5Index:
                    hasher = CryptoFactory.d("HMACMD5");
                    break;

                // Unknown indices, NoHashIndex and UnknownHashIndex included, fall back to SHA1.
                default: hasher = CryptoFactory.C("SHA1"); break;
            }

            return hasher;
        }

        /// <summary>
        /// Encryption setup: generates a managed ephemeral key on the current curve, keeps its
        /// encoded public point in ephemeralKey for the output, and derives the stream keys from
        /// the ephemeral private value and this object's public key. Only the public key is
        /// required.
        /// </summary>
        public void PrepareSigningKey()
        {
            if (null == publicX || null == publicY) { throw new CryptographicException("ECC key not set."); }

            EcKeyParameters ephemeral = new EcKeyParameters();
            ephemeral.s = curveIndex;
            GenerateManagedKey(ephemeral);

            CurveParameters ephemeralCurve = ephemeral.gk;
            // The receiving TransformDecrypt accepts only a 0x04-prefixed point of
            // ephemeralKeyLength bytes, so this encoding must keep that form.
            ephemeralKey = CurveParameters.s(ephemeral.w, ephemeral.x, ephemeralCurve, false, false);

            EcKeyParameters recipient = new EcKeyParameters();
            recipient.w = publicX;
            recipient.x = publicY;
            recipient.s = curveIndex;
            this.InitializeCipher(ephemeral.o, recipient, ephemeralKey, true);
        }

        /// <summary>
        /// One-shot encryption: output is the ephemeral point, the padded ciphertext and the MAC
        /// tag.
        /// </summary>
        public byte[] EncryptData(byte[] data)
        {
            int length = data.Length;
            int remaining = length;
            int offset = 0;
            int position = 0;

            PrepareSigningKey();

            int macSize = CryptoFactory.h(hmac) / 8;
            int blockSize = CryptoFactory.A(cipherTransform);
            int keyLength = ephemeralKey.Length;
            // Room for point, tag and a padded ciphertext that always grows by up to one block: a
            // 65-byte point, 20-byte tag, 8-byte blocks and 20 data bytes give 65 + 20 + 20 + 8 -
            // 4 = 109.
            int total = keyLength + macSize + length + blockSize - (length % blockSize);
            byte[] output = new byte[total];
            byte[] chunk;

            // Data goes in chunks of at most 65536 bytes; TransformEncrypt writes the point with
            // the first chunk and keeps any partial block for the next.
            while (remaining > 0)
            {
                int chunkSize = System.Math.Min(65536, remaining);
                chunk = TransformEncrypt(data, offset, chunkSize);
                Utilities.CopyArray(chunk, 0, output, position, chunk.Length);
                position += chunk.Length;
                offset += chunkSize;
                remaining -= chunkSize;
            }

            // The final padded block and tag fill the rest of the output.
            chunk = FinishEncryption();
            Utilities.CopyArray(chunk, 0, output, position, chunk.Length);

            return output;
        }

        /// <summary>
        /// One-shot decryption: PrepareCipher resets point collection, one TransformDecrypt handles
        /// the point and bulk blocks, and FinishDecryption checks the tag and removes padding.
        /// </summary>
        public byte[] DecryptData(byte[] data)
        {
            PrepareCipher();
            int length = data.Length;
            byte[] plain = TransformDecrypt(data, 0, length);
            byte[] tail = FinishDecryption();

            // An empty tail returns the bulk output directly; otherwise both parts are joined.
            if (tail == null || tail.Length == 0) { return plain; }

            byte[] combined = new byte[plain.Length + tail.Length];

            Utilities.CopyArray(plain, 0, combined, 0, plain.Length);
            Utilities.CopyArray(tail, 0, combined, plain.Length, tail.Length);

            return combined;
        }

        /// <summary>
        /// Streaming encryption step: encrypts whole blocks only and feeds the ciphertext to the
        /// MAC as it is written.
        /// </summary>
        public byte[] TransformEncrypt(byte[] data, int offset, int count)
        {
            if (count == 0) { return EmptyBytes; }

            bool hasKey = false;

            // With no active cipher and MAC a new stream starts here, with a new ephemeral key.
            if (null == cipherTransform && null == hmac) { PrepareSigningKey(); }
            if (null != ephemeralKey) { hasKey = true; }

            int blockSize = CryptoFactory.A(cipherTransform);
            int pendingLength = null == pendingData ? 0 : pendingData.Length;
            int outputLength;
            
            // Output size: with the point, its length plus whole blocks of count; otherwise whole
            // blocks of pending plus count. With 8-byte blocks, 5 pending and 20 new bytes, 24
            // bytes are produced and 1 stays pending.
            if (hasKey) { outputLength = ephemeralKey.Length + (count / blockSize) * blockSize; }
            else { outputLength = ((count + pendingLength) / blockSize) * blockSize; }

            byte[] output = new byte[outputLength];
            int position = 0;

            if (hasKey)
            {
                Utilities.CopyArray(ephemeralKey, 0, output, position, ephemeralKey.Length);
                position += ephemeralKey.Length;
                // Cleared so the point is written only once per stream.
                ephemeralKey = null;
            }

            int inputOffset;
            int remaining;
            byte[] input;

            // Bytes left from the previous call go in front of the new data.
            if (pendingLength > 0)
            {
                remaining = pendingLength + count;
                inputOffset = 0;
                input = new byte[remaining];
                Utilities.CopyArray(pendingData, 0, input, 0, pendingLength);
                Utilities.CopyArray(data, offset, input, pendingLength, count);
                pendingData = null;
            }
            else
            {
                input = data;
                inputOffset = offset;
                remaining = count;
            }
            
            while (remaining / blockSize > 0)
            {
                int transformed;

                // Cipher failures are rethrown as CryptographicException with the same message.
                try { transformed = cipherTransform.TransformBlock(input, inputOffset, (remaining / blockSize) * blockSize, output, position); }
                catch (System.Exception ex) { throw new CryptographicException(ex.Message); }

                // The MAC covers ciphertext, in the order it is emitted.
                hmac.TransformBlock(output, position, transformed, output, position);
                position += transformed;
                inputOffset += transformed;
                remaining -= transformed;
            }

            // A partial block is kept for the next call or for FinishEncryption.
            if (remaining > 0)
            {
                pendingData = new byte[remaining];
                Utilities.CopyArray(input, inputOffset, pendingData, 0, remaining);
            }

            return output;
        }

        /// <summary>
        /// Encrypts the pending bytes with final padding, feeds them to the MAC, finishes it and
        /// appends the tag.
        /// </summary>
        public byte[] FinishEncryption()
        {
            int blockSize = CryptoFactory.A(cipherTransform);
            int pendingLength = pendingData == null ? 0 : pendingData.Length;
            // Room for at most one final block plus the tag.
            int size = blockSize + CryptoFactory.h(hmac) / 8;
            byte[] output = new byte[size];
            int position = 0;

            // A null pending buffer becomes the empty array so the final transform always has an
            // input.
            if (pendingData == null) { pendingData = EmptyBytes; }

            byte[] final;

            try { final = cipherTransform.TransformFinalBlock(pendingData, 0, pendingLength); }
            catch (System.Exception ex) { throw new CryptographicException(ex.Message); }

            Utilities.CopyArray(final, 0, output, position, final.Length);
            position += final.Length;

            hmac.TransformBlock(final, 0, final.Length, final, 0);

            // ComputeMac adds macKey and, when macAppended, its bit length before finishing the
            // MAC.
            byte[] mac = ComputeMac(hmac, macKey, macAppended);
            Utilities.CopyArray(mac, 0, output, position, mac.Length);

            // Clearing the cipher and MAC makes the next TransformEncrypt begin a new stream.
            cipherTransform = null;
            hmac = null;
            pendingData = null;

            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Decryption setup: needs the full key pair and sets the expected point length to two
        /// coordinates plus one prefix byte.
        /// </summary>
        public void PrepareCipher()
        {
            if (null == publicX || null == publicY || null == privateKey) { throw new CryptographicException("ECC key not set."); }

            // Cleared so TransformDecrypt starts by collecting the sender's point.
            ephemeralKey = null;
            EnsureCurve();

            // If CurveParameters.d yields 256, the prime branch gives ((256 + 7) >> 3 << 1) + 1 =
            // 65; the binary branch subtracts one before rounding.
            if (curve.MX == FieldTypePrime) { ephemeralKeyLength = ((CurveParameters.d(curve.V) + 7) >> 3 << 1) + 1; }
            else { ephemeralKeyLength = ((CurveParameters.d(curve.V) + 7 - 1) >> 3 << 1) + 1; }
        }

        /// <summary>
        /// Streaming decryption step: first gathers the sender's point, possibly across calls, then
        /// decrypts only blocks that cannot belong to the final block or the tag, keeping those in
        /// pendingData.
        /// </summary>
        public byte[] TransformDecrypt(byte[] data, int offset, int count)
        {
            if (count == 0) { return EmptyBytes; }

            byte[] input;
            int inputOffset;
            int remaining;

            // Point collection: takes at most the bytes still missing and advances offset past
            // them, so the rest of this call's data is read after the point.
            if (ephemeralKey == null || ephemeralKey.Length < ephemeralKeyLength)
            {
                int received = ephemeralKey == null ? 0 : ephemeralKey.Length;
                int taken = System.Math.Min(count, ephemeralKeyLength - received);
                byte[] collected = new byte[taken + received];

                if (received > 0) { Utilities.CopyArray(ephemeralKey, 0, collected, 0, received); }

                Utilities.CopyArray(data, offset, collected, received, taken);
                offset += taken;
                
                ephemeralKey = collected;

                if (ephemeralKeyLength == ephemeralKey.Length)
                {
                    // The completed point must carry the 0x04 prefix before it is split.
                    if (ephemeralKey[0] != 0x04) { throw new CryptographicException("Public key not found"); }

                    // A 65-byte point gives (65 - 1) >> 1 = 32 bytes per coordinate.
                    int coordinateLength = (ephemeralKeyLength - 1) >> 1;
                    byte[] senderX = new byte[coordinateLength];
                    byte[] senderY = new byte[coordinateLength];

                    Utilities.CopyArray(ephemeralKey, 1, senderX, 0, coordinateLength);
                    Utilities.CopyArray(ephemeralKey, 1 + coordinateLength, senderY, 0, coordinateLength);

                    // Checked with a null private value, so only the coordinate and curve tests
                    // apply.
                    if (!CngEcdsa.IsValidPoint(curve, null, senderX, senderY)) { throw new CryptographicException("The key is invalid"); }

                    EcKeyParameters sender = new EcKeyParameters();
                    sender.w = senderX;
                    sender.x = senderY;
                    sender.s = curveIndex;
                    // Own private key with the sender's point derives the same keys the sender
                    // did; ephemeralKey is passed so macAppended input matches.
                    this.InitializeCipher(privateKey, sender, ephemeralKey, false);
                }

                // Data after the point becomes the working input; a call consumed entirely by the
                // point returns nothing.
                int rest = count - taken;

                if (rest > 0)
                {
                    pendingData = new byte[rest];
                    Utilities.CopyArray(data, offset, pendingData, 0, rest);

                    input = pendingData;
                    inputOffset = 0; remaining = rest;
                }
                else { return EmptyBytes; }
            }
            else
            {
                // After collection, bytes held from the previous call go in front of the new data.
                int pendingLength = pendingData == null ? 0 : pendingData.Length;

                if (pendingLength > 0)
                {
                    remaining = pendingLength + count;
                    inputOffset = 0;
                    input = new byte[remaining];

                    Utilities.CopyArray(pendingData, 0, input, 0, pendingLength);
                    Utilities.CopyArray(data, offset, input, pendingLength, count);
                }
                else { input = data; inputOffset = offset; remaining = count; }
            }

            // Fewer bytes than one tag produce no output yet.
            int macSize = CryptoFactory.h(hmac) / 8;
            if (remaining < macSize) { return EmptyBytes; }

            // The tag and one more block are held back: with 16-byte blocks, a 20-byte tag and 100
            // bytes, 80 remain, blocks is 4, 64 bytes are decrypted and 36 stay pending.
            remaining -= macSize;
            int blockSize = CryptoFactory.A(cipherTransform);
            int blocks = (remaining / blockSize) - 1;
            byte[] output = new byte[blocks * blockSize];
            int position = 0;

            // The ciphertext about to be decrypted goes into the MAC first, matching the
            // encrypting side.
            hmac.TransformBlock(input, inputOffset, output.Length, input, inputOffset);

            while (blocks > 0)
            {
                int transformed;

                int requested = blocks * blockSize;

                try { transformed = cipherTransform.TransformBlock(input, inputOffset, requested, output, position); }
                catch (System.Exception ex) { throw new CryptographicException(ex.Message); }

                position += transformed;
                inputOffset += requested;
                remaining -= requested;
                blocks = (remaining / blockSize) - 1;
            }

            // The decryptor may return fewer bytes than it was given, so the output is trimmed to
            // what it produced.
            if (position < output.Length) { Array.Resize(ref output, position); }

            // Everything not decrypted, held-back block and tag bytes included, becomes
            // pendingData for the next call or FinishDecryption.
            remaining += macSize;
            pendingData = new byte[remaining];
            Utilities.CopyArray(input, inputOffset, pendingData, 0, remaining);

            return output;
        }

        /// <summary>
        /// Completes decryption: MACs the remaining ciphertext, compares the tag with the trailing
        /// bytes, and decrypts and unpads the last part only on a match.
        /// </summary>
        public byte[] FinishDecryption()
        {
            // Both must exist, meaning TransformDecrypt has completed the point and set up the
            // MAC.
            if (pendingData == null || hmac == null) { throw new CryptographicException("Invalid cipher."); }

            int macSize = CryptoFactory.h(hmac) / 8;

            if (pendingData == null || pendingData.Length < macSize) { throw new CryptographicException("Invalid cipher."); }

            // Ciphertext length before the trailing tag.
            int dataLength = pendingData.Length - macSize;
            byte[] plain;

            hmac.TransformBlock(pendingData, 0, dataLength, pendingData, 0);

            byte[] mac = ComputeMac(hmac, macKey, macAppended);

            // A computed tag longer than the received tag space is rejected.
            if (mac.Length > macSize) { throw new CryptographicException("Invalid MAC value"); }

            int difference = 0;

            // Differences are accumulated over every byte before deciding, so the loop never stops
            // at the first mismatch.
            for (int i = 0; i < mac.Length; i++) { difference |= mac[i] ^ pendingData[dataLength + i]; }

            if (difference != 0) { throw new CryptographicException("Invalid MAC value"); }

            // Padding errors surface as CryptographicException with the cipher's message.
            try { plain = cipherTransform.TransformFinalBlock(pendingData, 0, dataLength); }
            catch (System.Exception ex) { throw new CryptographicException(ex.Message); }

            // Only pendingData is cleared; a new decryption must call PrepareCipher again.
            pendingData = null;

            byte[] result = plain;
            return result;
        }

        /// <summary>
        /// Derives per-stream keys: chooses KDF hash, cipher and HMAC from the selectors, takes the
        /// shared x, optionally prefixes it with the ephemeral point, expands it to cipher key plus
        /// MAC key, and creates the encryptor or decryptor.
        /// </summary>
        private void InitializeCipher(byte[] privateData, EcKeyParameters otherKey, byte[] ephemeralData, bool encrypt)
        {
            HashAlgorithm kdfHash;

            if (hashAlgorithm == CngEcdsa.CurveP256Index) { kdfHash = CryptoFactory.C("SHA1"); }
            else if (hashAlgorithm == CurveP384Index) { kdfHash = CryptoFactory.C("SHA224"); }
            else if (hashAlgorithm == CurveP521Index) { kdfHash = CryptoFactory.C("SHA256"); }
            else if (hashAlgorithm == HashAlgSha384) { kdfHash = CryptoFactory.C("SHA384"); }
            else { kdfHash = CryptoFactory.C("SHA512"); }

            SymmetricAlgorithm cipher;

            // 3DES is configured through CryptoFactory with CBC and 192 bits; AES with CBC and 128
            // bits for CipherAes, 256 otherwise.
            if (cipherAlgorithm == CngEcdsa.Cipher3Des)
            {
                cipher = SymmetricAlgorithm.Create("3DES");
                CryptoFactory.F(cipher, CipherMode.CBC);
                CryptoFactory.j(cipher, 192);
            }
            else
            {
                cipher = SymmetricAlgorithm.Create("AES");
                CryptoFactory.F(cipher, CipherMode.CBC);

                if (cipherAlgorithm == CngEcdsa.CipherAes) { CryptoFactory.j(cipher, 128); }
                else { CryptoFactory.j(cipher, 256); }
            }

            if (hmacAlgorithm == CngEcdsa.CurveP256Index) { hmac = (KeyedHash)CryptoFactory.d("HMACSHA1"); }
            else if (hmacAlgorithm == CurveP384Index) { hmac = (KeyedHash)CryptoFactory.d("HMACSHA224"); }
            else if (hmacAlgorithm == CurveP521Index) { hmac = (KeyedHash)CryptoFactory.d("HMACSHA256"); }
            else if (hmacAlgorithm == HmacSha384Algorithm) { hmac = (KeyedHash)CryptoFactory.d("HMACSHA384"); }
            else if (hmacAlgorithm == CngEcdsa.HmacSha512Algorithm) { hmac = (KeyedHash)CryptoFactory.d("HMACSHA512"); }
            else { hmac = (KeyedHash)CryptoFactory.d("HMACRIPEMD160"); }

            hmac.Initialize();

            int macSize = CryptoFactory.h(hmac) / 8;
            int keySize = CryptoFactory.L(cipher) / 8;

            // useCofactor decides whether ExtractAffineX applies the curve's cofactor.
            byte[] shared = ExtractAffineX(privateData, otherKey, useCofactor);

            // Both sides hold the same encoded point in ephemeralData, so prefixing it keeps their
            // KDF inputs equal.
            if (macAppended)
            {
                byte[] combined = new byte[ephemeralData.Length + shared.Length];
                Utilities.CopyArray(ephemeralData, 0, combined, 0, ephemeralData.Length);
                Utilities.CopyArray(shared, 0, combined, ephemeralData.Length, shared.Length);
                shared = combined;
            }

            // The expansion covers both keys: AES-128 with HMAC-SHA256 needs 16 + 32 = 48 bytes.
            byte[] keyMaterial = KdfExpand(shared, kdfSecret, kdfHash, keySize + macSize, kdfIterations);

            byte[] cipherKey = new byte[keySize];
            byte[] hmacKeyData = new byte[macSize];

            // With keyOrder 0 the first keySize bytes key the cipher and the next macSize bytes
            // the MAC; otherwise the order is swapped.
            if (keyOrder == CurveP256Index)
            {
                Utilities.CopyArray(keyMaterial, 0, cipherKey, 0, keySize);
                Utilities.CopyArray(keyMaterial, keySize, hmacKeyData, 0, macSize);
            }
            else
            {
                Utilities.CopyArray(keyMaterial, 0, hmacKeyData, 0, macSize);
                Utilities.CopyArray(keyMaterial, macSize, cipherKey, 0, keySize);
            }

            // A caller-supplied IV wins; otherwise a zero-filled IV of the block size is used on
            // both sides.
            byte[] ivData;
            if (iv != null && iv.Length > 0) { ivData = iv; }
            else { ivData = new byte[CryptoFactory.J(cipher) / 8]; }

            // paddingMode, PKCS7 unless changed, is applied through CryptoFactory.E before the
            // transforms are created.
            CryptoFactory.E(cipher, paddingMode);

            if (encrypt) { cipherTransform = cipher.CreateEncryptor(cipherKey, ivData); }
            else { cipherTransform = cipher.CreateDecryptor(cipherKey, ivData); }

            // The MAC key goes to hmac.y only after the cipher transform exists.
            hmac.y(hmacKeyData);
        }

        /// <summary>
        /// Finishes the MAC and returns its value, read through CryptoFactory.e.
        /// </summary>
        private static byte[] ComputeMac(KeyedHash mac, byte[] info, bool appendLength)
        {
            // info is fed only when present.
            if (info != null) { mac.TransformBlock(info, 0, info.Length, info, 0); }

            if (appendLength)
            {
                byte[] lengthBytes;

                if (info != null)
                {
                    // 8L keeps the multiplication in long; 16 bytes of info give 128, written as
                    // eight bytes by CryptoHelper.Xa.
                    long bitLength = info.Length * 8L;
                    lengthBytes = CryptoHelper.Xa(bitLength, 8);
                }
                else { lengthBytes = new byte[8]; }

                mac.TransformBlock(lengthBytes, 0, lengthBytes.Length, lengthBytes, 0);
            }

            // An empty final block closes the MAC after all pieces were fed.
            mac.TransformFinalBlock(EmptyBytes, 0, 0);

            byte[] result = CryptoFactory.e(mac);
            return result;
        }

        /// <summary>
        /// Key expansion: each round hashes secret, a four-byte counter and info, copying full
        /// digests and cutting the last one short.
        /// </summary>
        private static byte[] KdfExpand(byte[] secret, byte[] info, HashAlgorithm hasher, int length, int counterMode)
        {
            int hashSize = CryptoFactory.h(hasher) / 8;
            // lastCounter is length divided by hash size, rounded up: 36 bytes with SHA1 give 2.
            int lastCounter = ((length - 1) / hashSize) + 1;
            int counter;

            // counterMode 0 shifts the counters down to start at 0 and end one earlier, keeping
            // the same number of rounds.
            if (counterMode == 0) { counter = 0; lastCounter--; }
            else { counter = 1; }

            if (info == null) { info = EmptyBytes; }

            byte[] output = new byte[length];
            int position = 0;

            while (counter <= lastCounter)
            {
                byte[] counterBytes = CryptoHelper.a(counter, 4);

                hasher.Initialize();
                hasher.TransformBlock(secret, 0, secret.Length, secret, 0);
                hasher.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
                hasher.TransformFinalBlock(info, 0, info.Length);

                byte[] digest = CryptoFactory.e(hasher);

                // The last round copies only the bytes still missing, 16 of 20 in the 36-byte
                // example.
                if (counter == lastCounter) { Utilities.CopyArray(digest, 0, output, position, length - position); }
                else { Utilities.CopyArray(digest, 0, output, position, hashSize); }

                position += hashSize;
                counter++;
            }

            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Checks a point, a private value, or both against the curve.
        /// </summary>
        public static bool IsValidPoint(CurveParameters curveParams, byte[] d, byte[] x, byte[] y)
        {
            int xLength = x == null ? 0 : x.Length;
            int yLength = y == null ? 0 : y.Length;
            int dLength = d == null ? 0 : d.Length;

            // With no private value, both coordinates are required; otherwise the result is false.
            if (dLength == 0 && (xLength == 0 || yLength == 0)) { return false; }

            FieldElement coefA = new FieldElement();
            FieldElement coefB = new FieldElement();
            FieldElement prime = new FieldElement();
            FieldElement baseX = new FieldElement();
            FieldElement baseY = new FieldElement();
            FieldElement checkX = new FieldElement();
            FieldElement checkY = new FieldElement();
            FieldElement order = new FieldElement();
            FieldElement privateValue = new FieldElement();
            FieldElement pointX = new FieldElement();
            FieldElement pointY = new FieldElement();

            FieldElement.f(curveParams.V, 0, curveParams.V.Length, prime);
            FieldElement.f(curveParams.E, 0, curveParams.E.Length, order);
            CurveParameters.s(curveParams.ou, prime, ref coefA);
            CurveParameters.s(curveParams.ov, prime, ref coefB);
            CurveParameters.s(curveParams.l, prime, ref baseX);
            CurveParameters.s(curveParams.oz, prime, ref baseY);

            // Coordinates and private value are loaded only when present.
            if (xLength > 0) { CurveParameters.s(x, prime, ref pointX); }
            if (yLength > 0) { CurveParameters.s(y, prime, ref pointY); }
            if (dLength > 0) { FieldElement.f(d, 0, d.Length, privateValue); }

            bool valid = false;

            // Each coordinate compared with prime through PointArithmetic.W or .S must give -1,
            // and the pair must then pass PointArithmetic.B or .J with the curve coefficients.
            if (xLength > 0 && yLength > 0)
            {
                if (curveParams.MX == FieldTypePrime) { valid = PointArithmetic.W(pointX, prime, prime) == -1 && PointArithmetic.W(pointY, prime, prime) == -1; }
                else { valid = PointArithmetic.S(pointX, prime, prime) == -1 && PointArithmetic.S(pointY, prime, prime) == -1; }
                if (!valid) { return false; }

                if (curveParams.MX == FieldTypePrime) { valid = PointArithmetic.B(pointX, pointY, coefA, coefB, prime, curveParams.ML); }
                else { valid = PointArithmetic.J(pointX, pointY, coefA, coefB, prime, curveParams.ML); }
                if (!valid) { return false; }
            }

            if (dLength > 0)
            {
                // The private value must satisfy FieldElement.x(order, privateValue).
                valid = FieldElement.x(order, privateValue);
                if (!valid) { return false; }

                // When coordinates are also given, they must equal the base point processed with
                // the private value, both comparisons returning 0.
                if (xLength > 0 && yLength > 0)
                {
                    if (curveParams.MX == FieldTypePrime)
                    {
                        PointArithmetic.h(baseX, baseY, prime, coefA, privateValue, curveParams.ML, ref checkX, ref checkY);
                        valid = PointArithmetic.W(pointX, checkX, prime) == 0 && PointArithmetic.W(pointY, checkY, prime) == 0;
                    }
                    else
                    {
                        PointArithmetic.a(baseX, baseY, coefA, coefB, prime, privateValue, curveParams.ML, ref checkX, ref checkY);
                        valid = PointArithmetic.S(pointX, checkX, prime) == 0 && PointArithmetic.S(pointY, checkY, prime) == 0;
                    }
                }
            }

            // With only a private value, the result is the order check alone.
            return valid;
        }

        /// <summary>
        /// CNG KDF identifiers passed to NCryptDeriveKey.
        /// </summary>
        public static string PurposeHash = "HASH";
        public static string PurposeHmac = "HMAC";
        public static string PurposeTlsPrf = "TLS_PRF";
        public static string PurposeConcat = "SP800_56A_CONCAT";

        /// <summary>
        /// Buffer type codes written into CngBuffer.type for the KDF parameter list.
        /// </summary>
        public static int KdfHashAlgorithmType = 0;
        public static int KdfSecretType = 1;
        public static int KdfSecondarySecretType = 2;
        public static int KdfHmacKeyType = 3;
        public static int KdfTlsSeedType = 4;
        public static int KdfTlsLabelType = 5;
        public static int KdfAlgorithmIdType = 8;
        public static int KdfPartyUInfoType = 9;
        public static int KdfPartyVInfoType = 10;
        public static int KdfSuppPubInfoType = 11;
        public static int KdfSuppPrivInfoType = 12;

        private static string EcdsaP256Name = "ECDSA_P256";
        private static string EcdsaP384Name = "ECDSA_P384";
        private static string EcdsaP521Name = "ECDSA_P521";

        /// <summary>
        /// Provider opened by OpenStorageProvider; ExportPolicy is written into the key's Export
        /// Policy property by GenerateCngKey.
        /// </summary>
        private static string StorageProviderName = "Microsoft Software Key Storage Provider";
        private static int ExportPolicy = 2;
        /// <summary>
        /// Shared zero-length array returned for empty results and used as an empty input.
        /// </summary>
        private static byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// Marshalled to NCryptDeriveKey in field order, so the fields must stay in this order; the
        /// descriptor points at the pinned buffer array and count tells how many entries to read.
        /// </summary>
        internal struct CngBuffer { public int length; public int type; public IntPtr buffer; }
        internal struct CngBufferDescriptor { public int flags; public int count; public IntPtr buffers; }
    }
}
