/*
 * Wraps an RSA key held as an NCrypt key handle in the Microsoft key storage provider and uses it
 * to encrypt, decrypt, sign and verify. A key enters in one of three ways: as RSAParameters
 * serialized by ImportKey into a BCrypt RSA key blob, as a certificate private key through
 * ImportPrivateKeyHandle, or as a new key made by CreateKeyHandle when ExportKeyBlob finds no
 * handle. The handle field is the shared state: the four crypto operations throw while it is zero,
 * and each import or create frees the previous handle first. ExtractParameters reads exported
 * blobs back into the cached rsaParameters, and ThrowCryptographicException turns any non-zero
 * native status into an ArchiveException.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DataProvider {
    internal sealed class CngRsaKey : AsymmetricAlgorithm, IRsaKeyPair {
        /// <summary>
        /// Owned NCrypt key handle; zero means no key is loaded. It is released by ClearKey, by
        /// Dispose and before any new key replaces it.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Cached copy of the last imported or extracted key parameters. ExportCurrentParameters
        /// returns it without calling into NCrypt.
        /// </summary>
        private RSAParameters rsaParameters = new RSAParameters();
        private static string algorithm = "RSA";

        public void ImportParameters(System.Security.Cryptography.RSAParameters parameters) {
            ImportKey(parameters);
        }

        /// <summary>
        /// Makes no native call, so it returns whatever the last import or extraction left behind,
        /// which may be all nulls after ClearKey.
        /// </summary>
        public RSAParameters ExportCurrentParameters() {
            RSAParameters parameters = rsaParameters;
            return parameters;
        }

        /// <summary>
        /// Always asks for private parts, so the handle must allow full private export. If no key
        /// exists yet, a new one of keySize bits is generated first.
        /// </summary>
        public RSAParameters ExportParameters(int keySize) {
            RSAParameters parameters = ExportKeyBlob(keySize, true);
            return parameters;
        }

        /// <summary>
        /// After this the object can still be reused: a later ExportKeyBlob generates a fresh key
        /// because the handle is zero again.
        /// </summary>
        public void ClearKey() {
            if (handle != IntPtr.Zero) {
                NCryptNative.NCryptFreeObject(ref handle);
                handle = IntPtr.Zero;
            }
            rsaParameters.D = null;
            rsaParameters.DP = null;
            rsaParameters.DQ = null;
            rsaParameters.Exponent = null;
            rsaParameters.InverseQ = null;
            rsaParameters.Modulus = null;
            rsaParameters.P = null;
            rsaParameters.Q = null;
        }

        /// <summary>
        /// The blob header is six 4-byte fields: magic, key bit length, exponent length, modulus
        /// length and the two prime lengths. The fields are followed by exponent, modulus and, for
        /// private blobs, P and Q, then DP, DQ, InverseQ and D for a full private blob. For a
        /// 2048-bit key with a 3-byte exponent, the public blob is 24 + 3 + 256 = 283 bytes.
        /// </summary>
        public void ImportKey(RSAParameters parameters) {
            uint status = 0;

            rsaParameters = parameters;

            // Normalizes the stored copy before any length is read, so the blob and keyBits are
            // built from the normalized arrays.
            ArrayUtil.NormalizeRsaParameters(ref rsaParameters);

            IntPtr provider = IntPtr.Zero;

            string blobName;

            int keyBits;
            // The old key is freed before the provider is opened, so a failed import leaves the
            // object with no key rather than the previous one.
            if (handle != IntPtr.Zero) {
                NCryptNative.NCryptFreeObject(ref handle);
                handle = IntPtr.Zero;
            }
            status = NCryptNative.NCryptOpenStorageProvider(out provider, NCryptNative.MS_KEY_STORAGE_PROVIDER, 0);
            if (status != 0) {
                ThrowCryptographicException(status);
            }

            byte[] blob;
            // The blob type is chosen by which parts are present and non-empty. With P and Q plus
            // all of DP, DQ, InverseQ and D it is full private. With only P and Q it is private,
            // and anything else is public, so D alone without primes still yields a public blob.
            if (((rsaParameters.P != null) && (rsaParameters.P.Length > 0)) && ((rsaParameters.Q != null) && (rsaParameters.Q.Length > 0))) {
                if ((((rsaParameters.DP != null) && (rsaParameters.DP.Length > 0)) && ((rsaParameters.DQ != null) && (rsaParameters.DQ.Length > 0))) && ((rsaParameters.InverseQ != null) && (rsaParameters.InverseQ.Length > 0)) && ((rsaParameters.D != null) && (rsaParameters.D.Length > 0))) {
                    blob = BCryptHashNative.BCRYPT_RSAFULLPRIVATE_MAGIC;
                    blobName = BCryptHashNative.BCRYPT_RSAFULLPRIVATE_BLOB;
                }
                else {
                    blob = BCryptHashNative.BCRYPT_RSAPRIVATE_MAGIC;
                    blobName = BCryptHashNative.BCRYPT_RSAPRIVATE_BLOB;
                }
            }
            else {
                blob = BCryptHashNative.BCRYPT_RSAPUBLIC_MAGIC;
                blobName = BCryptHashNative.BCRYPT_RSAPUBLIC_BLOB;
            }

            // Bit length comes from the modulus byte count, e.g. 256 bytes gives 2048. Modulus and
            // Exponent must be non-null here and below.
            keyBits = rsaParameters.Modulus.Length * 8;

            ByteBuffer variableByte = new ByteBuffer();

            variableByte.Append(blob);
            variableByte.Append(StringHelper.ToBytes(keyBits, 4));
            variableByte.Append(StringHelper.ToBytes(rsaParameters.Exponent.Length, 4));
            variableByte.Append(StringHelper.ToBytes(rsaParameters.Modulus.Length, 4));

            // Public blobs still carry the two prime length fields, written as zeros, so the
            // header size stays fixed.
            if (blob == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_MAGIC || blob == BCryptHashNative.BCRYPT_RSAPRIVATE_MAGIC) {
                variableByte.Append(StringHelper.ToBytes(rsaParameters.P.Length, 4));
                variableByte.Append(StringHelper.ToBytes(rsaParameters.Q.Length, 4));
            } else {
                variableByte.Append(new byte[4]);
                variableByte.Append(new byte[4]);
            }

            variableByte.Append(rsaParameters.Exponent);
            variableByte.Append(rsaParameters.Modulus);
            if (blob == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_MAGIC || blob == BCryptHashNative.BCRYPT_RSAPRIVATE_MAGIC) {
                variableByte.Append(rsaParameters.P);
                variableByte.Append(rsaParameters.Q);

                if (blob == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_MAGIC) {
                    variableByte.Append(rsaParameters.DP);
                    variableByte.Append(rsaParameters.DQ);
                    variableByte.Append(rsaParameters.InverseQ);
                    variableByte.Append(rsaParameters.D);
                }
            }

            try {
                // On success the new key lands directly in the handle field.
                status = NCryptNative.NCryptImportKey(provider, IntPtr.Zero, blobName, IntPtr.Zero, out handle, variableByte.ToArray(), variableByte.Length(), 0);
                if (status != 0) {
                    ThrowCryptographicException(status);
                }
            } finally {
                // The provider is needed only to import; the key handle stays valid after it is
                // freed, and the finally releases it even when the import throws.
                NCryptNative.NCryptFreeObject(ref provider);
            }
        }

        /// <summary>
        /// Takes a certificate context handle and loads its private key, converting a legacy key
        /// into an NCrypt handle if needed. The key parameters are then read back into
        /// rsaParameters.
        /// </summary>
        public void ImportPrivateKeyHandle(IntPtr key, string password) {
            uint status = 0;
            IntPtr provider = System.IntPtr.Zero;
            IntPtr keyHandle = System.IntPtr.Zero;
            int keySpec = 0;
            bool mustFreeKey = false;
            if (handle != IntPtr.Zero) {
                NCryptNative.NCryptFreeObject(ref handle);
                handle = IntPtr.Zero;
            }

            // Failure here is reported as a non-exportable key rather than through the native
            // status.
            if (!BCryptKeyNative.AcquireCertificatePrivateKey(key, 65536, IntPtr.Zero, ref keyHandle, ref keySpec, ref mustFreeKey)) {
                throw new ArchiveException("Inner Error: Cannot acquire this non-exportable private key");
            }
            // A key spec of -1 is kept as is; 1 or 2 are translated through NCryptTranslateHandle;
            // any other value throws.
            if (keySpec == -1) {
                handle = keyHandle;
            } else if (keySpec == 2 || keySpec == 1) {
                status = NCryptNative.NCryptTranslateHandle(ref provider, ref handle, keyHandle, System.IntPtr.Zero, keySpec, 0U);
                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                // The CAPI context is released after translation when the caller owns it, because
                // the translated NCrypt handle does not depend on it.
                if (mustFreeKey) {
                    BCryptKeyNative.ReleaseContext(keyHandle, 0U);
                }
            } else {
                throw new ArchiveException("Inner Error: Unsupported private key handle");
            }
            // The password is passed as UTF-16 with an explicit terminating null character. An
            // empty password skips this step, and a null password throws on Length.
            if (password.Length > 0) {
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(password + "\0");
                status = NCryptNative.NCryptSetProperty(handle, NCryptNative.NCRYPT_UI_PROTECT_KEY_PROPERTY_STR, bytes, bytes.Length, 0U);
                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            }

            // Full private export is tried first and, if it raises an ArchiveException, only the
            // public parts are read. Any other exception type passes straight through.
            try {
                ExtractParameters(true, ref rsaParameters);
            } catch (ArchiveException) {
                try {
                    ExtractParameters(false, ref rsaParameters);
                } catch (ArchiveException ex2) {
                    throw ex2;
                }
            }
        }

        /// <summary>
        /// Lazily generates a key of keySize bits when none is loaded. The result is also stored in
        /// rsaParameters, so ExportCurrentParameters returns the same values afterwards.
        /// </summary>
        public RSAParameters ExportKeyBlob(int keySize, bool includePrivate) {
            if (handle == System.IntPtr.Zero) {
                CreateKeyHandle(keySize);
            }

            ExtractParameters(includePrivate, ref rsaParameters);
            RSAParameters result = rsaParameters;
            return result;
        }

        /// <summary>
        /// Uses the usual two-call pattern: the first export passes a null buffer to learn the
        /// size, and the second fills an array of exactly that size. It then walks the blob header
        /// and copies each part out by its recorded length.
        /// </summary>
        private void ExtractParameters(bool isPrivate, ref RSAParameters parameters) {
            uint status = 0;
            int blobSize = 0;
            string szBlobType = isPrivate ? "RSAFULLPRIVATEBLOB" : "RSAPUBLICBLOB";
            status = NCryptNative.NCryptExportKey(handle, System.IntPtr.Zero, szBlobType, System.IntPtr.Zero, null, 0, out blobSize, 0);

            if (status != 0U) {
                ThrowCryptographicException(status);
            }
            byte[] array = new byte[blobSize];
            status = NCryptNative.NCryptExportKey(handle, System.IntPtr.Zero, szBlobType, System.IntPtr.Zero, array, array.Length, out blobSize, 0);

            if (status != 0U) {
                ThrowCryptographicException(status);
            }
            // Resets the output first, so parts absent from the blob come back as null.
            parameters = default(RSAParameters);
            string text = "";
            int offset = 0;
            // If no magic matches, text stays empty and the blob is parsed with the public layout.
            if (ByteBuffer.RangeEquals(array, 0, BCryptHashNative.BCRYPT_RSAFULLPRIVATE_MAGIC, offset, 4)) {
                text = BCryptHashNative.BCRYPT_RSAFULLPRIVATE_BLOB;
            }
            else if (ByteBuffer.RangeEquals(array, 0, BCryptHashNative.BCRYPT_RSAPRIVATE_MAGIC, offset, 4)) {
                text = BCryptHashNative.BCRYPT_RSAPRIVATE_BLOB;
            }
            else if (ByteBuffer.RangeEquals(array, 0, BCryptHashNative.BCRYPT_RSAPUBLIC_MAGIC, offset, 4)) {
                text = BCryptHashNative.BCRYPT_RSAPUBLIC_BLOB;
            }
            offset += 4;
            int bitLength = (int)StringHelper.ToUInt32(array, offset, 4);
            offset += 4;
            int exponentLength = (int)StringHelper.ToUInt32(array, offset, 4);
            offset += 4;
            // The modulus length is reused below as the length of D.
            int capacity = (int)StringHelper.ToUInt32(array, offset, 4);
            offset += 4;
            int primeLength = 0;
            int secondPrimeLength = 0;
            if (text == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_BLOB || text == BCryptHashNative.BCRYPT_RSAPRIVATE_BLOB) {
                primeLength = (int)StringHelper.ToUInt32(array, offset, 4);
                offset += 4;
                secondPrimeLength = (int)StringHelper.ToUInt32(array, offset, 4);
                offset += 4;
            }
            else {
                // Skips the two prime length fields, which a public blob carries but leaves
                // unused.
                offset += 8;
            }

            // For a 2048-bit full private blob with a 3-byte exponent, the reads are: exponent 3
            // bytes at offset 24, modulus 256, P 128, Q 128, DP 128, DQ 128, InverseQ 128 and D
            // 256.
            parameters.Exponent = new byte[exponentLength];
            Array.Copy(array, offset, parameters.Exponent, 0, exponentLength);
            offset += exponentLength;
            parameters.Modulus = new byte[capacity];
            Array.Copy(array, offset, parameters.Modulus, 0, capacity);
            offset += capacity;
            if (text == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_BLOB || text == BCryptHashNative.BCRYPT_RSAPRIVATE_BLOB) {
                parameters.P = new byte[primeLength];
                Array.Copy(array, offset, parameters.P, 0, primeLength);
                offset += primeLength;
                parameters.Q = new byte[secondPrimeLength];
                Array.Copy(array, offset, parameters.Q, 0, secondPrimeLength);
                offset += secondPrimeLength;
                if (text == BCryptHashNative.BCRYPT_RSAFULLPRIVATE_BLOB) {
                    parameters.DP = new byte[primeLength];
                    Array.Copy(array, offset, parameters.DP, 0, primeLength);
                    offset += primeLength;
                    parameters.DQ = new byte[secondPrimeLength];
                    Array.Copy(array, offset, parameters.DQ, 0, secondPrimeLength);
                    offset += secondPrimeLength;
                    parameters.InverseQ = new byte[primeLength];
                    Array.Copy(array, offset, parameters.InverseQ, 0, primeLength);
                    offset += primeLength;
                    parameters.D = new byte[capacity];
                    Array.Copy(array, offset, parameters.D, 0, capacity);
                }
            }
        }

        /// <summary>
        /// Generates a new exportable key in the Microsoft key storage provider. The provider is
        /// always freed on exit; the key handle is kept in the field.
        /// </summary>
        public void CreateKeyHandle(int keySize) {

            uint status = 0U;
            IntPtr provider = System.IntPtr.Zero;

            if (handle != IntPtr.Zero) {
                NCryptNative.NCryptFreeObject(ref handle);
            }

            try {
                status = NCryptNative.NCryptOpenStorageProvider(out provider, NCryptNative.MS_KEY_STORAGE_PROVIDER, 0);

                if (status != 0) {
                    ThrowCryptographicException(status);
                }

                // A null key name makes the key unnamed rather than stored under a name.
                status = NCryptNative.NCryptCreatePersistedKey(provider, out handle, algorithm, null, 0, 0);
                if (status != 0) {
                    ThrowCryptographicException(status);
                }
                // Export policy and length must be set before NCryptFinalizeKey, because
                // properties of a finalized key cannot change. The export policy is what later
                // lets ExtractParameters read private parts.
                byte[] bytes = BitConverter.GetBytes(NCryptNative.NCRYPT_ALLOW_EXPORT_FLAG | 0x2);

                status = NCryptNative.NCryptSetProperty(handle, "Export Policy", bytes, bytes.Length, 2147483648u);
                if (status != 0) {
                    ThrowCryptographicException(status);
                }

                // With keySize zero or negative, no length is set and the provider's default size
                // is used.
                if (keySize > 0) {
                    byte[] bytes2 = BitConverter.GetBytes(keySize);
                    status = NCryptNative.NCryptSetProperty(handle, "Length", bytes2, bytes2.Length, 0u);
                    if (status != 0L) {
                        ThrowCryptographicException(status);
                    }
                }

                status = NCryptNative.NCryptFinalizeKey(handle, 0);

                if (status == 0) {
                    return;
                }
                else {
                    ThrowCryptographicException(status);
                }
            }
            finally {
                NCryptNative.NCryptFreeObject(ref provider);
            }
        }

        /// <summary>
        /// Decrypts with OAEP using the given hash and label, or with PKCS#1 padding. Both branches
        /// call twice: first to get the output size, then to decrypt into a buffer of that size.
        /// When OAEP is used, label must be non-null because its Length is read.
        /// </summary>
        public byte[] DecryptData(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string reserved) {
            byte[] result = null;
            int pcbResult = 0;
            uint status = 0U;

            BCryptHashNative.OaepPaddingInfo oaepPaddingInfo;

            if (handle == System.IntPtr.Zero)
            {
                throw new ArchiveException("Specified RSA keys are invalid.");
            }
            if (useOaep) {
                oaepPaddingInfo = default(BCryptHashNative.OaepPaddingInfo);
                oaepPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);
                oaepPaddingInfo.pbLabel = label;
                oaepPaddingInfo.cbLabel = label.Length;

                status = NCryptNative.NCryptDecrypt(handle, data, data.Length, ref oaepPaddingInfo, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_OAEP_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptDecrypt(handle, data, data.Length, ref oaepPaddingInfo, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_OAEP_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            }
            else {
                status = NCryptNative.NCryptDecrypt(handle, data, data.Length, System.IntPtr.Zero, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptDecrypt(handle, data, data.Length, System.IntPtr.Zero, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            }
            // The first call reports a maximum size, and the second reports the real plaintext
            // length, which can be smaller. The array is trimmed to match.
            if (pcbResult < result.Length) {
                Array.Resize(ref result, pcbResult);
            }
            return result;
        }

        /// <summary>
        /// Same two-call pattern and padding choice as DecryptData. Ciphertext length equals the
        /// key size, so the output is not trimmed.
        /// </summary>
        public byte[] EncryptData(byte[] data, bool fOAEP, byte[] label, string hashAlgorithm, string reserved) {
            byte[] result = null;
            int pcbResult = 0;
            uint status = 0U;

            if (handle == System.IntPtr.Zero)
            {
                throw new ArchiveException("Specified RSA keys are invalid.");
            }
            if (fOAEP) {
                BCryptHashNative.OaepPaddingInfo oaepPaddingInfo = default(BCryptHashNative.OaepPaddingInfo);

                oaepPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);
                oaepPaddingInfo.pbLabel = label;
                oaepPaddingInfo.cbLabel = label.Length;

                status = NCryptNative.NCryptEncrypt(handle, data, data.Length, ref oaepPaddingInfo, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_OAEP_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptEncrypt(handle, data, data.Length, ref oaepPaddingInfo, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_OAEP_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            }
            else {
                status = NCryptNative.NCryptEncrypt(handle, data, data.Length, System.IntPtr.Zero, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptEncrypt(handle, data, data.Length, System.IntPtr.Zero, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            }
            return result;
        }

        /// <summary>
        /// Signs an already computed hash with PSS or PKCS#1 padding, using the two-call
        /// size-then-sign pattern. For PSS, cch is the salt length.
        /// </summary>
        public byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, string reserved, int cch) {
            byte[] result = null;
            uint status = 0U;
            int pcbResult = 0;

            if (handle == System.IntPtr.Zero)
            {
                throw new ArchiveException("Specified RSA keys are invalid.");
            }
            if (usePss) {
                BCryptHashNative.PssPaddingInfo pssPaddingInfo = default(BCryptHashNative.PssPaddingInfo);

                // A salt length of -1 means the salt is as long as the hash, e.g. 32 bytes for a
                // SHA-256 hash.
                if (cch == -1) {cch = hash.Length;}
                pssPaddingInfo.cbSalt = cch;
                pssPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);

                status = NCryptNative.NCryptSignHash(handle, ref pssPaddingInfo, hash, hash.Length, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_PSS_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptSignHash(handle, ref pssPaddingInfo, hash, hash.Length, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_PSS_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
            } else {
                BCryptHashNative.HashPaddingInfo hashPaddingInfo = default(BCryptHashNative.HashPaddingInfo);

                hashPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);
                status = NCryptNative.NCryptSignHash(handle, ref hashPaddingInfo, hash, hash.Length, null, 0, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if (status != 0U) {
                    ThrowCryptographicException(status);
                }
                result = new byte[pcbResult];

                status = NCryptNative.NCryptSignHash(handle, ref hashPaddingInfo, hash, hash.Length, result, result.Length, out pcbResult, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);

                if(status != 0U) {
                    ThrowCryptographicException(status);
                }
            }
            return result;
        }

        /// <summary>
        /// Does not throw on a bad signature: any non-zero status, including a malformed input,
        /// yields false. A saltSize of -1 works as in SignHash.
        /// </summary>
        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string reserved, int saltSize, bool PkcsPadding) {

            uint result;

            if (handle == System.IntPtr.Zero)
            {
                throw new ArchiveException("Specified ECC keys are invalid.");
            }
            result = 0U;

            if(usePss) {
                BCryptHashNative.PssPaddingInfo pssPaddingInfo = default(BCryptHashNative.PssPaddingInfo);

                if (saltSize == -1) {
                    saltSize = hash.Length;
                }

                pssPaddingInfo.cbSalt = saltSize;
                pssPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);
                result = NCryptNative.NCryptVerifySignature(handle, ref pssPaddingInfo, hash, hash.Length, signature, signature.Length, NCryptNative.NCRYPT_PAD_PSS_FLAG);
            } else {
                BCryptHashNative.HashPaddingInfo hashPaddingInfo = default(BCryptHashNative.HashPaddingInfo);

                hashPaddingInfo.pszAlgId = NormalizeHashName(hashAlgorithm);
                result = NCryptNative.NCryptVerifySignature(handle, ref hashPaddingInfo, hash, hash.Length, signature, signature.Length, NCryptNative.NCRYPT_PAD_PKCS1_FLAG);
            }

            return result == 0U;
        }

        /// <summary>
        /// Maps a hash name to the identifier passed in the padding info, case-insensitively, e.g.
        /// "sha256" gives "SHA256". Null or empty gives "SHA1".
        /// </summary>
        public string NormalizeHashName(string algorithmName) {
            string result;

            if(StringHelper.IsNullOrEmpty(algorithmName)) {result = "SHA1";}
            else {
                algorithmName = algorithmName.ToUpper();

                if(algorithmName.Equals("SHA1")) {result = "SHA1";} else {
                    if(algorithmName.Equals("SHA256")) {result = "SHA256";} else {
                        if(algorithmName.Equals("SHA384")) {result = "SHA384";} else {
                            if(algorithmName.Equals("SHA512")) {result = "SHA512";} else {
                                // Both "RAW" and any unrecognized name produce an empty
                                // identifier.
                                if(algorithmName.Equals("RAW")) {result = "";} else {
                                    if(algorithmName.Equals("MD2")) {result = "MD2";} else {
                                        if(algorithmName.Equals("MD4")) {result = "MD4";} else {
                                            if(algorithmName.Equals("MD5")) {result = "MD5";} else {result = "";}
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Status zero returns quietly, so callers may pass any status. Four specific codes map to
        /// fixed messages, and every other non-zero code throws with its value in lowercase hex,
        /// e.g. 4096 becomes "Inner Error: 0x1000".
        /// </summary>
        private void ThrowCryptographicException(uint ec) {
            if (ec == 0U) {
                return;
            }

            if (ec == 2148073510U) {
                throw new ArchiveException("Inner Error: The supplied handle is invalid.");
            }

            if (ec == 2148073512U) {
                throw new ArchiveException("Inner Error: The buffer supplied to a function was too small.");
            }

            if (ec == 2148073513U) {
                throw new ArchiveException("Inner Error: The requested operation is not supported.");
            }

            if (ec == 2148073511U) {
                throw new ArchiveException("Inner Error: The parameter is incorrect.");
            }
            throw new ArchiveException("Inner Error: 0x" + Convert.ToString((long)ec, 16));
        }

        /// <summary>
        /// Only the native handle is released here; rsaParameters keeps its arrays.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (handle != IntPtr.Zero) {
                NCryptNative.NCryptFreeObject(ref handle);
                handle = IntPtr.Zero;
            }
        }

        public override string SignatureAlgorithm {
            get {
                string result = "RSA";
                return result;
            }
        }

        public override string KeyExchangeAlgorithm {
            get {
                string result = null;
                return result;
            }
        }

        public override void FromXmlString(string xmlString) {
        }

        public override string ToXmlString(bool includePrivateParameters) {
            string xml = "";
            return xml;
        }

    }
}
