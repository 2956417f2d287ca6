/*
 * Hashing, HMAC, RSA, DSA, EdDSA, symmetric ciphers, UMAC, random bytes and key derivation all run
 * through one object that holds an integer algorithm id and a provider stored as Object. Each Init
 * or Setup method turns the algorithm name into an id through the lookup tables at the end, checks
 * it against the FIPS and CryptoSettings switches, picks a provider class and hands it the name or
 * key. Later calls cast the provider back to the interface they need, so they must follow the
 * matching Init call on the same instance. The static one-shot helpers build a fresh instance per
 * call, while three shared static instances supply random bytes and are set up lazily under a
 * lock. A shared 64-byte cache remembers, per hash or HMAC id, whether the native provider
 * supports it, so each probe runs once.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Globalization;
using System.Threading;

namespace QueryRewriting
{
    /// <summary>
    /// The CryptoEngine class implements the low level cryptographic
    /// functions
    /// </summary>
    sealed internal class CryptoEngine
    {
        /// <summary>
        /// Shared generator FillRandom uses when CryptoSettings.evy is not 2 and FIPS is not
        /// enforced. It starts with id -1 and a null provider, and the first FillRandom call on
        /// this path runs InitDrbg("rng") on it.
        /// </summary>
        private static readonly CryptoEngine defaultRandom = new CryptoEngine();
        /// <summary>
        /// Shared generator FillRandom uses when FIPS is enforced and CryptoSettings.evy is not 2.
        /// Like the other two shared instances it stays uninitialized until the first call on its
        /// path.
        /// </summary>
        private static readonly CryptoEngine fipsRandom = new CryptoEngine();
        /// <summary>
        /// Shared generator FillRandom uses when CryptoSettings.evy is 2; it is set up with
        /// InitDrbg("hash_drbg"), which throws under FIPS, so this path only works with FIPS off.
        /// </summary>
        private static readonly CryptoEngine drbgRandom = new CryptoEngine();
        /// <summary>
        /// Stays -1 until an Init method runs, then picks the reset action in FlushProvider and the
        /// size lookups in MacSize. The ranges in use are 0 to 16 for symmetric ciphers, 17 for
        /// RSA, 18 for DSA, 22 for EdDSA, 23 to 46 for hashes, 47 to 54 for HMAC, 55 for UMAC and
        /// 56 for random generators.
        /// </summary>
        private int algorithmId;
        /// <summary>
        /// Holds whichever provider the last Init call chose. The As helpers below cast it to the
        /// view a caller needs, so a call that does not match the Init used throws
        /// InvalidCastException.
        /// </summary>
        private Object provider;
        /// <summary>
        /// One slot per hash or HMAC id, which reach 54 at most. A slot is 0 before the first
        /// probe, 1 when the native provider reported support and 2 when it did not.
        /// IsHashSupported also locks on this array while reading or writing it.
        /// </summary>
        private static readonly byte[] supportCache = new byte[64];
        /// <summary>
        /// The hash path reads the provider through this view: SetupHash calls SetKey, HashChunk
        /// calls ProcessBlock, GetHash calls GetOutput and Clone calls CloneStream. So every hash
        /// provider chosen in SetupHash has to implement ICipherStream.
        /// </summary>
        private ICipherStream AsCipherStream()
        {
            ICipherStream stream = (ICipherStream)provider;
            return stream;
        }
        /// <summary>
        /// The HMAC path reads the provider through this view: InitHmac calls Initialize, HmacChunk
        /// calls HashBlock and GetMac calls GetHash. FlushProvider calls FinishHash through it for
        /// ids 47 to 54.
        /// </summary>
        private IHashEngine AsHashEngine()
        {
            IHashEngine engine = (IHashEngine)provider;
            return engine;
        }
        /// <summary>
        /// RSA view for id 17, used for key setup, encryption, decryption, signing, verification
        /// and the key-size lookups.
        /// </summary>
        private IRsaKeyHolder AsRsaKeyHolder()
        {
            IRsaKeyHolder holder = (IRsaKeyHolder)provider;
            return holder;
        }
        /// <summary>
        /// DSA view for id 18, used by InitDsa, the sign and verify calls, GetDsaKeySize and
        /// ExportDsaParameters.
        /// </summary>
        private IDsaKeyHolder AsDsaKeyHolder()
        {
            IDsaKeyHolder holder = (IDsaKeyHolder)provider;
            return holder;
        }
        /// <summary>
        /// The EdDSA and key-agreement calls for id 22 use this view: SetRsaKey, GetRsaKey,
        /// SelectKey, SignBlock, CheckSignature, WrapKey and UnwrapKey all go through it.
        /// </summary>
        private IRsaEngine AsRsaEngine()
        {
            IRsaEngine engine = (IRsaEngine)provider;
            return engine;
        }
        /// <summary>
        /// Symmetric view used after InitSymmetricCore by Configure, Encrypt, Decrypt, Transform,
        /// Pad and Unpad.
        /// </summary>
        private ICipherEngine AsCipherEngine()
        {
            ICipherEngine engine = (ICipherEngine)provider;
            return engine;
        }
        /// <summary>
        /// UMAC view, valid only after InitUmac has stored a UmacProvider.
        /// </summary>
        private UmacProvider AsUmac()
        {
            UmacProvider umac = (UmacProvider)provider;
            return umac;
        }
        /// <summary>
        /// Random view used by FillNonZero. InitDrbg stores either RandomNumberGenerator.Create()
        /// or a HashDrbgProvider here, so the DRBG provider must cast to RandomNumberGenerator.
        /// </summary>
        private RandomNumberGenerator AsRandom()
        {
            RandomNumberGenerator random = (RandomNumberGenerator)provider;
            return random;
        }

        /*
         * CryptoEngine constructor.
         */
        public CryptoEngine()
        {
            // -1 is the marker IsUninitialized tests; no id table below returns -1 for a name it
            // accepts.
            algorithmId = -1;
            provider = null;
        }

        /*
         * Check status.
         */
        public bool IsUninitialized()
        {
            // Either field alone is enough to count as unset. InitDrbg sets algorithmId to 56
            // before it builds the provider, and a failed HashDrbgProvider constructor leaves
            // provider null, so such an instance still reports itself as uninitialized.
            bool result = algorithmId == -1 || provider == null;
            return result;
        }

        public bool IsNotAuthenticatedMode()
        {
            bool result;
            // outside is false only for ids 15 and 16, which SymmetricIdOf gives to "aes-gcm" and
            // "chacha20-poly1305". So the method returns true for exactly those two ids and false
            // for every other id, including -1.
            bool outside = algorithmId < 15 || algorithmId > 16;
            if (!outside)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /*
         * Get the native code algorithm id.
         */
        public int GetAlgorithmId()
        {
            // Returns whatever the last Init call stored, or -1 on a fresh instance.
            int id = algorithmId;
            return id;
        }

        /*
         * Dispose.
         */
        public void FlushProvider()
        {
            // The reset is chosen by id range: 17 clears the RSA key, 18 clears the DSA key, 22
            // resets the EdDSA engine, 23 to 46 finish the hash stream and 47 to 54 finish the
            // HMAC. Symmetric, UMAC, random and unset ids do nothing. Only CryptographicException
            // is swallowed, so a failing provider reset is silent while a wrong cast still
            // propagates.
            try
            {
                // Each check in this cascade is the negation of a match, so !check means the id
                // matched. For example, id 25 ("sha256") fails the 17, 18 and 22 tests and then
                // lands in the 23 to 46 branch.
                bool check = !(algorithmId == 17);
                if (!check)
                {
                    this.AsRsaKeyHolder().ClearRsaKey();
                }
                else
                {
                    check = !(algorithmId == 18);
                    if (!check)
                    {
                        this.AsDsaKeyHolder().ClearKey();
                    }
                    else
                    {
                        check = !(algorithmId == 22);
                        if (!check)
                        {
                            this.AsRsaEngine().ResetRsa();
                        }
                        else
                        {
                            // 23 to 46 is exactly the range HashIdOf assigns, so every hash
                            // instance reaches FinishCipher here.
                            check = algorithmId < 23 || algorithmId > 46;
                            if (!check)
                            {
                                AsCipherStream().FinishCipher();
                            }
                            else
                            {
                                // 47 to 54 is the range HmacIdOf assigns.
                                check = algorithmId < 47 || algorithmId > 54;
                                if (!check)
                                {
                                    this.AsHashEngine().FinishHash();
                                }
                            }
                        }
                    }
                }
            }
            catch (CryptographicException)
            {
                // Ignore
            }
        }
        /// <summary>
        /// Every FIPS decision in this class reads CryptoSettings.evv through here on each call. A
        /// change to the setting affects later checks and provider choices, but not a provider an
        /// instance already holds.
        /// </summary>
        public static bool IsFipsEnforced()
        {
            bool result = CryptoSettings.evv;
            return result;
        }
        /// <summary>
        /// Platform mode is CryptoSettings.p equal to 1. Every provider selector tests it after the
        /// FIPS test, so FIPS wins when both apply.
        /// </summary>
        public static bool IsPlatformMode()
        {
            bool result = CryptoSettings.p == 1;
            return result;
        }
        /// <summary>
        /// CNG mode is CryptoSettings.p equal to 2. When p is neither 1 nor 2, every selector falls
        /// to its last, default branch.
        /// </summary>
        public static bool IsCngMode()
        {
            bool result = CryptoSettings.p == 2;
            return result;
        }
        /*
         * Reset the shared random generator.
         */
        public static void ResetSharedState()
        {
            // Only defaultRandom is cleared. fipsRandom and drbgRandom keep their providers, and
            // the next FillRandom call on the default path finds the instance unset and runs
            // InitDrbg("rng") again.
            defaultRandom.algorithmId = -1;
            defaultRandom.provider = null;
        }
        // Algorithm: "sha1", "md5", "sha-256", "sha-224", "sha-512", "sha-384",
        // data Bytes to hash.
        public static byte[] ComputeHash(String algorithm, byte[] data)
        {
            // A fresh instance per call means concurrent callers share no hashing state. Any
            // exception from setup or hashing, including an unsupported name, comes out wrapped in
            // PgpException.
            CryptoEngine engine = new CryptoEngine();
            try
            {
                engine.InitHash(algorithm);
                // The whole buffer goes in as one final chunk (last is true) before the digest is
                // read.
                engine.HashData(data, true);
                return engine.GetHash();
            }
            catch (Exception ex)
            {
                PgpException error = new PgpException(ex);
                throw error;
            }
        }
        public byte[] GetHash()
        {
            // The digest is read through the stream view, not the HMAC view that GetMac uses.
            byte[] hash = AsCipherStream().GetOutput();
            return hash;
        }

        // algorithm: "md5", "sha1",...
        public void InitHash(String algorithm)
        {
            // Passes avoidNative as false, so the native provider may be chosen when it reports
            // support.
            this.InitHashWithFlag(algorithm, false);
        }

        // algorithm: "md5", "sha1",...
        public void InitHashWithFlag(String algorithm, bool avoidNative)
        {
            // preferManaged is always false here, so the CryptoSettings.N() shortcut in SetupHash
            // is never taken through this path.
            SetupHash(algorithm, avoidNative, false);
        }
        
        // algorithm: "sha1", "md5", "sha-256", "sha-224", "sha-512", "sha-384"
        public void SetupHash(String algorithm, bool avoidNative, bool preferManaged)
        {
            // Lowercasing with the invariant culture makes "SHA-256" and "sha-256" equal under any
            // thread culture. CheckHashAlgorithm throws before any field changes, so a rejected
            // name leaves the instance as it was.
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            // This rejects unknown names and, under FIPS, any hash other than sha1, sha256, sha384
            // or sha512.
            CheckHashAlgorithm(name);
            // The id is stored before a provider is chosen. If the platform branch below throws,
            // algorithmId has already changed while provider still holds its previous value.
            algorithmId = HashIdOf(name);
            // The provider is chosen in this order: FIPS gives the managed provider;
            // CryptoSettings.N() together with preferManaged also gives it; platform mode needs
            // native support; CNG mode always uses HashWrapper; otherwise the native provider is
            // used when supported and not avoided, with HashWrapper as the fallback.
            bool check = !IsFipsEnforced();
            if (!check)
            {
                provider = new ManagedHashProvider();
            }
            else
            {
                // check is false only when CryptoSettings.N() is true and preferManaged is set;
                // any other combination goes on to the mode tests.
                check = !CryptoSettings.N() || !preferManaged;
                if (!check)
                {
                    provider = new ManagedHashProvider();
                }
                else
                {
                    check = !IsPlatformMode();
                    if (!check)
                    {
                        // Platform mode has no fallback. An unsupported name, or avoidNative set
                        // to true even for a supported one, throws, and the exception text quotes
                        // the caller's original spelling.
                        check = IsHashSupported(name) && !avoidNative;
                        if (!check)
                        {
                            throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
                        }
                        provider = new NativeHashProvider();
                    }
                    else
                    {
                        check = !IsCngMode();
                        if (!check)
                        {
                            provider = new HashWrapper();
                        }
                        else
                        {
                            // check is true when the native probe reports no support or
                            // avoidNative is set, and that sends the call to HashWrapper. For
                            // example, with the native probe answering no for "blake2b", the
                            // instance ends up with HashWrapper.
                            check = !IsHashSupported(name) ? true : avoidNative;
                            if (!check)
                            {
                                provider = new NativeHashProvider();
                            }
                            else
                            {
                                provider = new HashWrapper();
                            }
                        }
                    }
                }
            }
            // SetKey receives the lowercased algorithm name, not key bytes; plain hashes take no
            // key.
            AsCipherStream().SetKey(name);
        }
        // data is the buffer to hash.
        public byte[] ComputeHashOf(byte[] data)
        {
            // FlushProvider runs first, which for hash ids calls FinishCipher on the provider
            // before the new buffer is fed, so the digest is taken over this buffer as a single
            // final chunk.
            this.FlushProvider();
            HashData(data, true);
            byte[] hash = this.GetHash();
            return hash;
        }
        // data is the buffer to update with.
        public void HashData(byte[] data, bool last)
        {
            // data.Length is read here, so a null array throws NullReferenceException before the
            // provider is reached.
            HashChunk(data, 0, data.Length, last);
        }
        // data is the buffer to update with.
        public void HashChunk(byte[] data, int offset, int count, bool last)
        {
            // offset and count go through unchecked; any range check is left to the provider.
            AsCipherStream().ProcessBlock(data, offset, count, last);
        }
        
        /// <summary>
        /// The copy starts blank and takes this instance's id plus a provider from CloneStream.
        /// Both instances keep their own CryptoEngine fields afterwards.
        /// </summary>
        public CryptoEngine Clone()
        {
            CryptoEngine copy = new CryptoEngine();
            copy.algorithmId = algorithmId;
            // CloneStream is reached through the stream view, so on an RSA, DSA or symmetric
            // instance this cast throws InvalidCastException and no copy is returned.
            copy.provider = AsCipherStream().CloneStream();
            CryptoEngine result = copy;
            return result;
        }

        /// <summary>
        /// The name reaching here is already lowercased by SetupHash, so the -1 test covers only
        /// spellings HashIdOf does not list.
        /// </summary>
        private void CheckHashAlgorithm(String name)
        {
            int id = HashIdOf(name);
            bool check = !(id == -1);
            if (!check)
            {
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            check = !IsFipsEnforced();
            if (!check)
            {
                // Under FIPS only ids 23 (sha1), 25 (sha256), 30 (sha384) and 27 (sha512) pass.
                // For example "md5" maps to 24 and throws here, while "SHA-384" maps to 30 and
                // passes.
                bool allowed = id == 23 || id == 25 || id == 30 || id == 27;
                check = allowed;
                if (!check)
                {
                    throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
                }
            }
        }
        // algorithm: "sha256", "sha-256", etc.
        public static int HashOutputSize(String algorithm)
        {
            // An unknown name gives HashIdOf -1, which the size table maps to -1, so this returns
            // -1 rather than throwing. A null name throws in HashIdOf's lowercasing.
            int size = HashSizeOfId(HashIdOf(algorithm));
            return size;
        }

        /// <summary>
        /// Sizes are in bytes, the bit length divided by 8. For example id 30 (sha384) gives 384 /
        /// 8 = 48, and id 26 (sha224) gives 28.
        /// </summary>
        public static int HashSizeOfId(int id)
        {
            int size;
            switch (id)
            {
                case 23:
                    // "sha1" -> 160 bit value
                    size = 20;
                    break;
                case 24:
                    // "md5" -> 128 bit value
                    size = 16;
                    break;
                case 25:
                    // "sha256" -> 256 bit value
                    size = 32;
                    break;
                case 26:
                    // "sha224" -> 224 bit value
                    size = 28;
                    break;
                case 27:
                    // "sha512" -> 512 bit value
                    size = 64;
                    break;
                case 28:
                    // "sha512/224" -> 224 bit value
                    size = 28;
                    break;
                case 29:
                    // "sha512/256" -> 256 bit value
                    size = 32;
                    break;
                case 30:
                    // "sha384" -> 384 bit value
                    size = 48;
                    break;
                case 35:
                    // "sha3_224" -> 224 bit value
                    size = 28;
                    break;
                case 36:
                    // "sha3_256" -> 256 bit value
                    size = 32;
                    break;
                case 37:
                    // "sha3_384" -> 384 bit value
                    size = 48;
                    break;
                case 38:
                    // "sha3_512" -> 512 bit value
                    size = 64;
                    break;
                case 41:
                    // "keccak224" -> 224 bit value
                    size = 28;
                    break;
                case 42:
                    // "keccak256" -> 256 bit value
                    size = 32;
                    break;
                case 43:
                    // "keccak384" -> 384 bit value
                    size = 48;
                    break;
                case 44:
                    // "keccak512" -> 512 bit value
                    size = 64;
                    break;
                // The two shake ids get fixed sizes from this table, 32 bytes for shake128 and 64
                // for shake256.
                case 39:
                    // "shake128" -> 256 bit value
                    size = 32;
                    break;
                case 40:
                    // "shake256" -> 512 bit value
                    size = 64;
                    break;
                case 32:
                    // "md4" -> 128 bit value
                    size = 16;
                    break;
                case 33:
                    // "md2" -> 128 bit value
                    size = 16;
                    break;
                // 36 bytes is 16 plus 20, the md5 and sha1 sizes from cases 24 and 23 taken
                // together.
                case 34:
                    // "md5sha1" -> 288 bit value
                    size = 36;
                    break;
                case 45:
                    // "blake2b" -> 512 bit value
                    size = 64;
                    break;
                case 46:
                    // "blake2s" -> 256 bit value
                    size = 32;
                    break;
                case 31:
                    // "ripemd160" -> 160 bit value
                    size = 20;
                    break;
                default:
                    // HMAC ids 47 to 54, symmetric ids and -1 all land here, so this table does
                    // not give sizes for MACs; MacSizeOfId does.
                    size = -1;
                    break;
            }
            return size;
        }

        // data : the buffer to convert
        public static byte[] ComputeHmac(String algorithm, byte[] key, byte[] data)
        {
            // Same one-shot shape as ComputeHash. A fresh instance is keyed, fed the whole buffer
            // as the final chunk and read, and any failure is wrapped in PgpException.
            CryptoEngine engine = new CryptoEngine();
            try
            {
                engine.InitHmac(algorithm, key);
                engine.HmacData(data, true);
                return engine.GetMac();
            }
            catch (Exception ex)
            {
                PgpException error = new PgpException(ex);
                throw error;
            }
        }

        public byte[] GetMac()
        {
            // Reads the finished MAC through the HMAC view, so it belongs after InitHmac and
            // HmacData.
            byte[] mac = this.AsHashEngine().GetHash();
            return mac;
        }

        /// <summary>
        /// The provider is chosen in this order: FIPS uses the managed HMAC; platform mode uses the
        /// native HMAC and throws when it is unsupported; CNG uses HmacWrapper; otherwise native
        /// when supported and HmacWrapper when not. Unlike SetupHash there is no avoidNative or
        /// CryptoSettings.N() branch.
        /// </summary>
        public void InitHmac(String algorithm, byte[] key)
        {
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            CheckHmacAlgorithm(name);
            // As in SetupHash, the id is stored before the provider, so a later throw leaves the
            // new id with an older provider.
            algorithmId = HmacIdOf(name);
            bool check = !IsFipsEnforced();
            if (!check)
            {
                provider = new ManagedHmacProvider();
            }
            else
            {
                // In platform mode the native provider is stored before the support check, so an
                // unsupported name throws with provider already replaced.
                check = !IsPlatformMode();
                if (!check)
                {
                    provider = new NativeHmacProvider();
                    // An HMAC name such as "hmacsha256" gives HashIdOf -1, so IsHashSupported
                    // falls through to its HMAC branch and probes NativeHmacProvider.
                    check = IsHashSupported(name);
                    if (!check)
                    {
                        throw new CryptographicException("Could not create HMAC algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
                    }
                }
                else
                {
                    check = !IsCngMode();
                    if (!check)
                    {
                        provider = new HmacWrapper();
                    }
                    else
                    {
                        // check is true for unsupported names, which go to HmacWrapper; supported
                        // names get the native provider.
                        check = !IsHashSupported(name);
                        if (!check)
                        {
                            provider = new NativeHmacProvider();
                        }
                        else
                        {
                            provider = new HmacWrapper();
                        }
                    }
                }
            }
            // Initialize receives the caller's original spelling, not the lowercased name,
            // together with the key bytes.
            this.AsHashEngine().Initialize(algorithm, key);
        }

        // data is the buffer to update with.
        public void HmacData(byte[] data, bool last)
        {
            // A null data array throws NullReferenceException here, before the provider is
            // reached.
            this.HmacChunk(data, 0, data.Length, last);
        }
        // data is the buffer to update with.
        public void HmacChunk(byte[] data, int offset, int count, bool last)
        {
            // offset and count go to the provider without checks.
            this.AsHashEngine().HashBlock(data, offset, count, last);
        }


        // Get the digest size of a HMAC algorithm.
        // Return -1 if an invalid HMAC algorithm id is specified.
        public int MacSize()
        {
            // Uses this instance's current id, so on an instance set up for anything but HMAC it
            // returns -1.
            int size = MacSizeOfId(algorithmId);
            return size;
        }

        /// <summary>
        /// Both failure cases throw the same message, so a FIPS rejection looks like an unknown
        /// name to the caller.
        /// </summary>
        private void CheckHmacAlgorithm(String name)
        {
            int id = HmacIdOf(name);
            bool check = !(id == -1);
            if (!check)
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            check = !IsFipsEnforced();
            if (!check)
            {
                // Under FIPS only ids 47 (hmacsha1), 49 (hmacsha256), 52 (hmacsha384) and 51
                // (hmacsha512) pass; hmacmd5, hmacsha224, hmacripemd160 and hmacblake2s are
                // rejected.
                bool allowed = id == 47 || id == 49 || id == 52 || id == 51;
                check = allowed;
                if (!check)
                {
                    throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
                }
            }
        }

        // Algorithm: "hmacsha256", "hmacsha512", "hmacmd5", etc.
        public static int MacSizeOf(String algorithm)
        {
            // HmacIdOf strips hyphens and lowercases first, so "HMAC-SHA256" and "hmacsha256" both
            // give 32, and an unknown name gives -1.
            int size = MacSizeOfId(HmacIdOf(algorithm));
            return size;
        }

        /// <summary>
        /// Sizes are in bytes and match the plain digests: 47 gives 20 like sha1, 52 gives 48 like
        /// sha384.
        /// </summary>
        public static int MacSizeOfId(int id)
        {
            int size;
            switch (id)
            {
                case 47:
                    // hmacsha1
                    size = 20;
                    break;
                case 48:
                    // hmacmd5
                    size = 16;
                    break;
                case 49:
                    // hmacsha256
                    size = 32;
                    break;
                case 50:
                    // hmacsha224
                    size = 28;
                    break;
                case 51:
                    // hmacsha512
                    size = 64;
                    break;
                case 52:
                    // hmacsha384
                    size = 48;
                    break;
                case 53:
                    // hmacripemd160
                    size = 20;
                    break;
                case 54:
                    // hmacblake2s
                    size = 32;
                    break;
                default:
                    size = -1;
                    break;
            }
            return size;
        }

        /* Set a certificate.
         */
        /* @param[in] ctx Cert context */
        public void InitRsaFromHandle(IntPtr context)
        {
            // Same as InitRsaHandle with an empty options string.
            this.InitRsaHandle(context, "");
        }

        /* Set a certificate.
         */
        /* @param[in] ctx Cert context */
        public void InitRsaHandle(IntPtr context, String options)
        {
            // This path always uses the managed RSA provider, whatever the FIPS or platform
            // settings, and marks the instance as RSA (17) before the handle is passed on.
            provider = new ManagedRsaProvider();
            algorithmId = 17;
            ((ManagedRsaProvider)provider).q(context, options);
        }

        /* Set the private key parameters. 
         */
        public void InitRsaParameters(RSAParameters parameters)
        {
            // The id is set first, so even if SetRsaParameters throws the instance counts as RSA
            // for FlushProvider.
            algorithmId = 17;
            if (IsFipsEnforced() || IsPlatformMode())
            {
                // The managed provider is chosen only when CryptoSettings.N() is true and the key
                // has P and Q but lacks at least one of DP, DQ and InverseQ. A public key with no
                // P therefore always goes to the native provider in FIPS or platform mode.
                if (CryptoSettings.N() && parameters.P != null && parameters.Q != null && (parameters.DP == null || parameters.DQ == null || parameters.InverseQ == null))
                {
                    provider = new ManagedRsaProvider();
                }
                else
                {
                    provider = new NativeRsaProvider();
                }
            }
            else
            {
                provider = new CngRsaProvider();
            }
            // Every branch stores a provider first, so this call always has a target; the
            // parameters go in unchanged.
            this.AsRsaKeyHolder().SetRsaParameters(parameters);
        }

        /* Encrypt the bytes with the PKCS #1 v1.5 padding scheme.
         */
        public byte[] RsaEncrypt(byte[] data)
        {
            // Passing oaep false with nulls selects the non-OAEP path, which under FIPS needs
            // CryptoSettings.B through IsFipsOrRc2Allowed.
            byte[] result = this.RsaEncryptOaep(data, false, null, null, null);
            return result;
        }

        /* Encrypt the bytes. The total encrypted bytes can not be greater than key length.
         * @param[in] src     The source bytes to encrypt.
         * @param[in] oaep    Use OAEP.
         * @param[in] param   The parameter bytes if OAEP is used with a MGF algorithm of MGF1_WITH_SHA1.
         * @param[in] hashAlg The hash algorithm used when OAEP is used. only "sha1" is supported in FIPS mode. 
         * @param[in] mgf1ParameterHashAlg The hash algorithm to be used by the MGF1. Only "sha1" is supported in FIPS mode
         */
        public byte[] RsaEncryptOaep(byte[] data, bool oaep, byte[] parameters, String hashAlgorithm, String mgfHashAlgorithm)
        {
            // Outside FIPS all checks are skipped and the key holder gets the arguments as given.
            // Under FIPS, OAEP passes straight through only with an empty parameter array and SHA1
            // for both hashes; any other mix needs UseManagedRsa, or it throws.
            byte[] result;
            bool check = !IsFipsEnforced();
            if (!check)
            {
                check = !oaep;
                if (!check)
                {
                    ValidateHashAlgorithmName(hashAlgorithm);
                    ValidateHashAlgorithmName(mgfHashAlgorithm);
                    // parameters, hashAlgorithm and mgfHashAlgorithm are dereferenced here, so
                    // under FIPS with OAEP a null in any of them throws NullReferenceException.
                    // For example, SHA256 with an empty label makes check false and moves on to
                    // UseManagedRsa.
                    check = parameters.Length <= 0 && hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") && mgfHashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
                    if (!check)
                    {
                        // UseManagedRsa can swap this instance's provider for a managed copy of
                        // the key, and that swap stays for later calls.
                        check = UseManagedRsa();
                        if (!check)
                        {
                            // When the managed switch is not available, a non-empty parameter
                            // array gets the parameters message; otherwise the cause was the hash
                            // names and the hash message is thrown.
                            check = parameters.Length <= 0;
                            if (!check)
                            {
                                throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
                            }
                            else
                            {
                                throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                            }
                        }
                    }
                }
                else
                {
                    // Under FIPS the non-OAEP scheme is allowed only when CryptoSettings.B is
                    // true.
                    check = IsFipsOrRc2Allowed();
                    if (!check)
                    {
                        throw new CryptographicException("RSA error: Could not encrypt with RSA: PKCS #1 v1.5 padding scheme is disallowed in FIPS compliance mode.");
                    }
                }
            }
            // The caller's arguments reach the provider unchanged; no name is lowercased or
            // uppercased on the way.
            result = this.AsRsaKeyHolder().EncryptOaep(data, oaep, parameters, hashAlgorithm, mgfHashAlgorithm);
            return result;
        }

        /* Decrypt the bytes.
         */
        public byte[] RsaDecrypt(byte[] data)
        {
            // Non-OAEP decryption takes no padding-scheme check, unlike RsaEncrypt under FIPS.
            byte[] result = RsaDecryptOaep(data, false, null, null, null);
            return result;
        }
        /// <summary>
        /// Same OAEP gate as RsaEncryptOaep, with the same messages. Under FIPS the ciphertext is
        /// then padded or trimmed to the modulus byte length before decryption.
        /// </summary>
        public byte[] RsaDecryptOaep(byte[] data, bool oaep, byte[] parameters, String hashAlgorithm, String mgfHashAlgorithm)
        {
            byte[] result;
            bool check = !IsFipsEnforced();
            if (!check)
            {
                check = !oaep;
                if (!check)
                {
                    ValidateHashAlgorithmName(hashAlgorithm);
                    ValidateHashAlgorithmName(mgfHashAlgorithm);
                    check = parameters.Length <= 0 && hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") && mgfHashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
                    if (!check)
                    {
                        check = UseManagedRsa();
                        if (!check)
                        {
                            check = parameters.Length <= 0;
                            if (!check)
                            {
                                throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
                            }
                            else
                            {
                                throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                            }
                        }
                    }
                }
                // GetKeySize / 8 is the modulus length rounded up to whole 8-byte blocks. For a
                // 2048-bit key that is 256, so a 255-byte ciphertext gets one zero byte in front
                // and a 257-byte one loses its first byte.
                check = data.Length == GetKeySize() / 8;
                if (!check)
                {
                    data = PadOrTrimBytes(GetKeySize() / 8, data);
                }
            }
            result = this.AsRsaKeyHolder().DecryptOaep(data, oaep, parameters, hashAlgorithm, mgfHashAlgorithm);
            return result;
        }

        /* Raw encryption primitive
         */
        public byte[] RsaEncryptPrimitive(byte[] data)
        {
            // The raw operation is refused under FIPS and in platform mode, so it runs only in CNG
            // or default mode.
            bool check = !IsFipsEnforced();
            if (!check)
            {
                throw new CryptographicException("RSA Primitive Encrypt is not supported in FIPS mode");
            }
            check = !IsPlatformMode();
            if (!check)
            {
                throw new CryptographicException("RSA Primitive Encrypt is not supported in the platform implementation");
            }
            // GetRsaParameters is called again for each field read; the code keeps no local copy
            // of the parameters.
            check = this.AsRsaKeyHolder().GetRsaParameters().Modulus != null && this.AsRsaKeyHolder().GetRsaParameters().Exponent != null;
            if (!check)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            // Modulus, Exponent and the input are each built with a first constructor argument of
            // 1, and the result is read back as bytes through the BigNumber calls that follow.
            BigNumber modulus = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().Modulus);
            BigNumber exponent = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().Exponent);
            BigNumber input = new BigNumber(1, data);
            byte[] result = input.H(exponent, modulus).l();
            return result;
        }
        /* Raw decryption primitive
         */
        public byte[] RsaDecryptPrimitive(byte[] data)
        {
            // Like the raw encrypt, this is refused under FIPS and in platform mode.
            bool check = !IsFipsEnforced();
            if (!check)
            {
                throw new CryptographicException("RSA Primitive Decrypt is not supported in FIPS mode");
            }
            check = !IsPlatformMode();
            if (!check)
            {
                throw new CryptographicException("RSA Primitive Decrypt is not supported in the platform implementation");
            }
            // The key is accepted when D and Modulus are both present, or when P, Q and InverseQ
            // are all present. The && binds tighter than ||, so the two groups are tested
            // separately.
            check = this.AsRsaKeyHolder().GetRsaParameters().D != null && this.AsRsaKeyHolder().GetRsaParameters().Modulus != null || (this.AsRsaKeyHolder().GetRsaParameters().P != null && this.AsRsaKeyHolder().GetRsaParameters().Q != null && this.AsRsaKeyHolder().GetRsaParameters().InverseQ != null);
            if (!check)
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            BigNumber input = new BigNumber(1, data);
            byte[] result;
            // check is false only when all five of DP, DQ, P, Q and InverseQ are set, and only
            // then is the first branch taken. A key with P, Q and InverseQ but no DP passes the
            // test above yet still needs D and Modulus below, or it throws at the end.
            check = this.AsRsaKeyHolder().GetRsaParameters().DP == null || this.AsRsaKeyHolder().GetRsaParameters().DQ == null || this.AsRsaKeyHolder().GetRsaParameters().P == null || this.AsRsaKeyHolder().GetRsaParameters().Q == null || this.AsRsaKeyHolder().GetRsaParameters().InverseQ == null;
            if (!check)
            {
                // The five values are combined in the fixed order that follows: one part from DP
                // with P, one from DQ with Q, their difference with InverseQ and P, then a product
                // with Q added back onto the Q part.
                BigNumber dp = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().DP);
                BigNumber dq = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().DQ);
                BigNumber primeP = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().P);
                BigNumber primeQ = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().Q);
                BigNumber inverseQ = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().InverseQ);
                BigNumber partP = input.H(dp, primeP);
                BigNumber partQ = input.H(dq, primeQ);
                BigNumber difference = partP.k(partQ);
                BigNumber factor = difference.l(inverseQ).p(primeP);
                BigNumber product = primeQ.l(factor);
                BigNumber sum = partQ.Y(product);
                result = sum.l();
            }
            else
            {
                // This fallback needs D and Modulus; a key with neither usable set throws the same
                // private-key message as the earlier test.
                check = this.AsRsaKeyHolder().GetRsaParameters().D == null || this.AsRsaKeyHolder().GetRsaParameters().Modulus == null;
                if (!check)
                {
                    BigNumber exponent = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().D);
                    BigNumber modulus = new BigNumber(1, this.AsRsaKeyHolder().GetRsaParameters().Modulus);
                    result = input.H(exponent, modulus).l();
                }
                else
                {
                    throw new CryptographicException("RSA parameters not set (private key data missing).");
                }
            }
            return result;
        }
        /* Sign the bytes of a specific hash algorithm.
         */
        /* @param[in] src        The source bytes to sign which is a hash of a message.
         * @param[in] hashAlg    Hash algorithm.
         * @param[in] bPss        Use PSS (default mode).
         * @param[in] param       The PSS param.
         */
        public byte[] SignHashRsa(byte[] hash, String hashAlgorithm)
        {
            // Fixed choices here: no PSS, the PSS hash equal to the signing hash, salt length -1
            // and DigestInfo wrapping on.
            byte[] signature = SignWithOptions(hash, hashAlgorithm, false, hashAlgorithm, -1);
            return signature;
        }
        /// <summary>
        /// Always wraps DigestInfo; SignCore is the only way to sign without wrapping.
        /// </summary>
        public byte[] SignWithOptions(byte[] hash, String hashAlgorithm, bool pss, String pssHashAlgorithm, int saltLength)
        {
            byte[] signature = SignCore(hash, hashAlgorithm, pss, pssHashAlgorithm, saltLength, true);
            return signature;
        }
        /// <summary>
        /// Under FIPS the checks run in this order: modulus size, the SHA1 rule, the hash name,
        /// then the provider. Only unwrapped-free SHA1 without PSS passes straight through; every
        /// other mix needs UseManagedRsa, or it throws a PSS, wrapping or hash message, in that
        /// order.
        /// </summary>
        public byte[] SignCore(byte[] hash, String hashAlgorithm, bool pss, String pssHashAlgorithm, int saltLength, bool wrapDigestInfo)
        {
            byte[] signature;
            bool check = !IsFipsEnforced();
            if (!check)
            {
                // The size comes from GetKeySize, so a 1024-bit modulus fails here with 1024 in
                // the message, and a 2048-bit one passes even with a leading zero byte.
                check = GetKeySize() >= 2048;
                if (!check)
                {
                    throw new CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + GetKeySize() + " bits.");
                }
                // With FIPS on and CryptoSettings.evw false, SHA1 throws here, so the SHA1 fast
                // path below is reached only when evw allows SHA1.
                check = IsSha1Allowed() || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
                if (!check)
                {
                    throw new CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
                }
                ValidateHashAlgorithmName(hashAlgorithm);
                // Both pss and wrapDigestInfo take part, so SHA1 with PSS, or SHA1 without
                // wrapping, also goes to the managed switch.
                check = !pss && wrapDigestInfo != false && hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
                if (!check)
                {
                    check = UseManagedRsa();
                    if (!check)
                    {
                        check = !pss;
                        if (!check)
                        {
                            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
                        }
                        // This point is reached only with pss false. So an unwrapped request gets
                        // the wrapping message, and a wrapped one gets the hash message because
                        // its hash was not SHA1.
                        check = wrapDigestInfo;
                        if (!check)
                        {
                            throw new CryptographicException("RSA error: FIPS crypto implementation requires wrapping DigestInfo.");
                        }
                        else
                        {
                            throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                        }
                    }
                }
            }
            // All six arguments reach the provider as given, including a salt length of -1 from
            // SignHashRsa.
            signature = this.AsRsaKeyHolder().SignRsa(hash, hashAlgorithm, pss, pssHashAlgorithm, saltLength, wrapDigestInfo);
            return signature;
        }

        /* Verify the data's signed with a specific hash algorithm. The hash is calculated by the caller.
         * @param[in] src     The source bytes to verifty which is a hash of a message.
         * @param[in] signature     The signature to verify.
         * @param[in] hashAlg    Hash algorithm.
         * @param[in] bPss    Use PSS
         * @param[in] param   PSS param
         * @return True if verifies ok; false otherwise.
         */
        public bool VerifyRsa(byte[] hash, byte[] signature, String hashAlgorithm)
        {
            // Mirrors SignHashRsa: no PSS, the same hash for PSS, salt -1 and the DigestInfo check
            // on.
            bool verified = this.VerifyCore(hash, signature, hashAlgorithm, false, hashAlgorithm, -1, true);
            return verified;
        }

        /// <summary>
        /// Under FIPS verification has the hash-name and provider rules of signing but no
        /// modulus-size or SHA1 restriction.
        /// </summary>
        public bool VerifyCore(byte[] hash, byte[] signature, String hashAlgorithm, bool pss, String pssHashAlgorithm, int saltLength, bool checkDigestInfo)
        {
            bool verified;
            bool check = !IsFipsEnforced();
            if (!check)
            {
                ValidateHashAlgorithmName(hashAlgorithm);
                // The fast path again needs no PSS, checkDigestInfo on and SHA1; anything else
                // needs the managed provider, or it throws.
                check = !pss && checkDigestInfo != false && hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
                if (!check)
                {
                    check = UseManagedRsa();
                    if (!check)
                    {
                        check = !pss;
                        if (!check)
                        {
                            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
                        }
                        check = checkDigestInfo;
                        if (!check)
                        {
                            throw new CryptographicException("RSA error: FIPS crypto implementation requires checking DigestInfo.");
                        }
                        else
                        {
                            throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                        }
                    }
                }
                // Under FIPS, the signature (not the hash) is padded or trimmed to the modulus
                // byte length before verification.
                check = signature.Length == GetKeySize() / 8;
                if (!check)
                {
                    signature = PadOrTrimBytes(GetKeySize() / 8, signature);
                }
            }
            verified = this.AsRsaKeyHolder().VerifyRsa(hash, signature, hashAlgorithm, pss, pssHashAlgorithm, saltLength, checkDigestInfo);
            return verified;
        }

        /* Return the key size in bits of the modulus, without the leading zeros.
         */
        public static int KeySizeOf(RSAParameters parameters)
        {
            // A null Modulus throws NullReferenceException here. When every byte is zero, the loop
            // never breaks and length stays the full array length.
            int length = parameters.Modulus.Length;

            // length ends as the byte count from the first non-zero byte. It is then rounded up to
            // a whole number of 8-byte blocks and multiplied by 8 to give bits. For example, 257
            // bytes with one leading zero gives 256 bytes and 32 * 64 = 2048 bits, while 129
            // non-zero bytes give 17 * 64 = 1088 bits.
            int index;
            for (index = 0; index < length; index++)
            {
                bool zero = parameters.Modulus[index] == 0;
                if (!zero)
                {
                    /* Leading zeros are removed  */
                    length = length - index;
                    break;
                }
            }
            /* align the length to byte multiple. */
            int bits = ((length + 7) / 8) * 8 * 8;
            // The result is a multiple of 64 bits, not an exact bit count, and that is what the
            // FIPS size and ciphertext-length checks compare against.
            return bits;
        }

        /* Return the key length in bits.
         */
        /* @return key length.*/
        public int GetKeySize()
        {
            // Works only on an RSA instance, since it reads the parameters through the RSA view.
            int bits = KeySizeOf(this.AsRsaKeyHolder().GetRsaParameters());
            return bits;
        }
        /* Switch to the managed implementation when it is available.
         * @return True if the managed implementation is used; false otherwise.
         */
        private bool UseManagedRsa()
        {
            // If the instance already holds the managed provider, this returns true with no
            // change. Otherwise, when CryptoSettings.N() is true, it copies the current parameters
            // into a new managed provider and keeps it in place of the old one. Only when neither
            // holds does it return false.
            bool result;
            bool check = !(provider is ManagedRsaProvider);
            if (!check)
            {
                result = true;
            }
            else
            {
                // check is true when CryptoSettings.N() is false, which leaves the provider
                // untouched and returns false.
                check = !CryptoSettings.N();
                if (!check)
                {
                    ManagedRsaProvider managed = new ManagedRsaProvider();
                    // The parameters are read from the provider being replaced, so the managed
                    // copy holds the same key fields the old provider returns.
                    managed.SetRsaParameters(this.AsRsaKeyHolder().GetRsaParameters());

                    provider = managed;
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /* Generate the RSA keys.
         * @param[in] size The key size in bits.
         * @return KeyPairs.
         */
        public static RSAParameters GenerateRsaParameters(int size)
        {
            // FIPS or platform mode uses the native provider and any other mode uses CNG. The size
            // goes through unchecked.
            if (IsFipsEnforced() || IsPlatformMode())
            {
                NativeRsaProvider nativeProvider = new NativeRsaProvider();
                return nativeProvider.GetRsaParametersFor(size);
            }
            else
            {
                CngRsaProvider cngProvider = new CngRsaProvider();
                RSAParameters parameters = cngProvider.GetRsaParametersFor(size);
                return parameters;
            }
        }
        /* Verify the dig algorithm.
         */
        public static void ValidateHashAlgorithmName(String name)
        {
            // A null or empty name returns without error, so the OAEP and signing checks let a
            // missing hash name through to the provider.
            bool check = name != null && name.Length != 0;
            if (!check)
            {
                return;
            }
            name = name.ToUpper(CultureInfo.InvariantCulture);
            // Case is ignored, but the spelling must match exactly. "sha256" passes while
            // "SHA-256" throws with the uppercased name in the message.
            check = !name.Equals("SHA1") && !name.Equals("SHA256") && !name.Equals("SHA384") && !name.Equals("SHA512") && !name.Equals("RAW");
            if (!check)
            {
                return;
            }
            throw new CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + name);
        }
        /* Set the private DSA key parameters.
         */
        public void InitDsa(DSAParameters parameters)
        {
            // FIPS and platform mode use the managed DSA provider, and other modes use
            // DsaAlgorithm. As with RSA, the id is set before the provider accepts the parameters.
            algorithmId = 18;
            if (IsFipsEnforced() || IsPlatformMode())
            {
                provider = new ManagedDsaProvider();
            }
            else
            {
                provider = new DsaAlgorithm();
            }
            this.AsDsaKeyHolder().SetParameters(parameters);
        }

        /* Sign bytes using DSA hash algorithm using the saved key.
         */
        /* @param[in] src        The source bytes to sign.
         * @param[in] hashAlg    Hash algorithm.
         * @return Signature. 
         */
        public byte[] SignDsa(byte[] data, String hashAlgorithm)
        {
            // Passes option 0 through to the provider's SignData.
            byte[] signature = this.SignDsaCore(data, hashAlgorithm, 0);
            return signature;
        }

        public byte[] SignDsaCore(byte[] data, String hashAlgorithm, int option)
        {
            byte[] signature;
            // Under FIPS the size must be exactly 2048 or 3072 after GetDsaKeySize's rounding.
            // Outside FIPS no size is checked, and GetDsaKeySize is not even called.
            bool check = !IsFipsEnforced() || GetDsaKeySize() == 2048 || GetDsaKeySize() == 3072;
            if (!check)
            {
                throw new CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + GetDsaKeySize() + " bits.");
            }
            // IsSha1Allowed is always true without FIPS, so this check only ever throws under
            // FIPS, when CryptoSettings.evw forbids SHA1.
            check = IsSha1Allowed() || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");
            if (!check)
            {
                throw new CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
            }
            signature = this.AsDsaKeyHolder().SignData(data, hashAlgorithm, option);
            return signature;
        }

        /* Verify the data's signed with DSA hash algorithm using the saved public key.
         * @param[in] src     The source bytes to verify its signature which is a hash of the original data.
         * @param[in] signature     The signature to verify.
         * @param[in] hashAlg    Hash algorithm.
         * @return True if verifies ok; false otherwise.
         */
        public bool VerifyDsa(byte[] data, byte[] signature, String hashAlgorithm)
        {
            bool verified;
            // Verification also accepts 1024-bit keys under FIPS, and it has no SHA1 restriction.
            bool check = !IsFipsEnforced() || GetDsaKeySize() == 1024 || GetDsaKeySize() == 2048 || GetDsaKeySize() == 3072;
            if (!check)
            {
                throw new CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + GetDsaKeySize() + " bits.");
            }
            verified = this.AsDsaKeyHolder().VerifyData(data, signature, hashAlgorithm);
            return verified;
        }

        /* Return the modulus bit length of the key.
         */
        /* @return The bit length */
        public int GetDsaKeySize()
        {
            // The bit size comes from the byte length of P plus one byte, rounded down to a
            // multiple of 64. 256 bytes give 2056 / 64 = 32, so 2048. Every length from 255 to 262
            // bytes also gives 2048, and 128 bytes give 1024.
            int bits = (((this.AsDsaKeyHolder().GetParameters().P.Length * 8) + 8) / 64) * 64;
            return bits;
        }

        /* Get the DSA private key parameters.
         * @return DSAParameters.
         */
        public DSAParameters ExportDsaParameters()
        {
            // Returns the parameters as the provider reports them.
            DSAParameters parameters = this.AsDsaKeyHolder().GetParameters();
            return parameters;
        }
        /* Generate the DSA parameters.
         * @param[in] size The key size. 
         * @return DSAParameters.
         */
        public static DSAParameters GenerateDsaParameters(int size)
        {
            // Same provider choice as InitDsa: managed under FIPS or platform mode, DsaAlgorithm
            // otherwise. The size is not checked here.
            if (IsFipsEnforced() || IsPlatformMode())
            {
                ManagedDsaProvider managed = new ManagedDsaProvider();
                DSAParameters parameters = managed.GetParametersFor(size);
                return parameters;
            }
            else
            {
                DsaAlgorithm algorithm = new DsaAlgorithm();
                DSAParameters generated = algorithm.GetParametersFor(size);
                return generated;
            }
        }

        /* Set an x509 certificate.
         */
        /* @param[in] ctx Cert context */
        public void InitEdDsaFromHandle(IntPtr context)
        {
            // Same as InitEdDsaHandle with an empty options string.
            InitEdDsaHandle(context, "");
        }

        /* Set an x509 certificate.
         */
        /* @param[in] ctx Cert context */
        public void InitEdDsaHandle(IntPtr context, String options)
        {
            // Always uses the managed EdDSA provider and sets id 22, whatever the mode.
            provider = new ManagedEdDsaProvider();
            algorithmId = 22;
            ((ManagedEdDsaProvider)provider).b(context, options);
        }

        /* Set the private EdDSA key parameters.
         */
        public void InitEdDsa(EcKey key)
        {
            // FIPS and platform mode use the managed EdDSA provider, and other modes use
            // RsaAlgorithm. In either case the key goes in through the view InitEdDsa shares with
            // the key-agreement calls.
            algorithmId = 22;
            if (IsFipsEnforced() || IsPlatformMode())
            {
                // Only FIPS rejects a key for which key.yR() is true; platform mode without FIPS
                // accepts the same key.
                if (IsFipsEnforced() && key.yR())
                {
                    throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
                }
                provider = new ManagedEdDsaProvider();
            }
            else
            {
                provider = new RsaAlgorithm();
            }
            // The provider was assigned on every branch that does not throw, so the key always has
            // a target.
            this.AsRsaEngine().SetRsaKey(key);
        }

        /* Set the private native EdDSA key parameters.
         */
        public void InitEdDsaCng(EcKey key)
        {
            // Keys whose fzs value is 3 or 4 are refused before any field changes, so the instance
            // keeps its previous state. Every other key gets the managed provider.
            bool check = key.fzs != 3 && !(key.fzs == 4);
            if (!check)
            {
                throw new CryptographicException("EdDSA is unsupported in CNG.");
            }
            algorithmId = 22;
            provider = new ManagedEdDsaProvider();
            this.AsRsaEngine().SetRsaKey(key);
        }

        /* Get the EdDSA private key parameters.
         * @return ECParameter.
         */
        public EcKey GetEdKey()
        {
            EcKey key = this.AsRsaEngine().GetRsaKey();
            return key;
        }

        /* Sign bytes using the saved key.
         */
        /* @param[in] bytes The source bytes to sign.
         * @return Signature. 
         */
        public byte[] EdSign(byte[] data)
        {
            // Signs with a pre-hash selector of 0.
            byte[] signature = EdSignWithContext(data, 0);
            return signature;
        }

        /* Sign bytes using the saved key and an optional pre-hash algorithm
         */
        /* @param[in] bytes The source bytes to sign.
         * @param[in] hashAlg optional hash algorithm.
         * @return Signature. 
         */
        public byte[] EdSignWithContext(byte[] data, int preHash)
        {
            // The key selection must come before EncryptBlock, which then produces the signature
            // bytes under that selection.
            this.AsRsaEngine().SelectKey(preHash);
            byte[] signature = this.AsRsaEngine().EncryptBlock(data);
            return signature;
        }

        /* Verify the data's signed with EdDSA  using the saved public key.
         * @param[in] bytes The source bytes to verify its signature which is a hash of the original data.
         * @param[in] signature The signature to verify.
         * @return True if verifies ok; false otherwise.
         */
        public bool EdVerify(byte[] data, byte[] signature)
        {
            // Verification uses no pre-hash selector and no context.
            bool verified = this.AsRsaEngine().VerifyBlock(data, signature);
            return verified;
        }

        /* Sign bytes using EdDSA using the saved key.
         */
        /* @param[in] bytes The source bytes to sign.
         * @return Signature. 
         */
        public byte[] EdSignPrehash(byte[] data)
        {
            // Passes preHashed false and an empty context array to SignBlock.
            byte[] signature = EdSignCore(data, false, new byte[] {  });
            return signature;
        }

        /// <summary>
        /// The data, flag and context go to the provider unchanged.
        /// </summary>
        public byte[] EdSignCore(byte[] data, bool preHashed, byte[] context)
        {
            byte[] signature = this.AsRsaEngine().SignBlock(data, preHashed, context);
            return signature;
        }

        /* Verify the data's signed with EdDSA  using the saved public key.
         * @param[in] bytes The source bytes to verify its signature which is a hash of the original data.
         * @param[in] signature The signature to verify.
         * @return True if verifies ok; false otherwise.
         */
        public bool EdVerifyWithContext(byte[] data, byte[] signature)
        {
            // Passes preHashed false and an empty context array, matching EdSignPrehash.
            bool verified = this.EdVerifyCore(data, signature, false, new byte[] {  });
            return verified;
        }

        /// <summary>
        /// The result comes from the provider's CheckSignature with the arguments unchanged.
        /// </summary>
        public bool EdVerifyCore(byte[] data, byte[] signature, bool preHashed, byte[] context)
        {
            bool verified = this.AsRsaEngine().CheckSignature(data, signature, preHashed, context);
            return verified;
        }

        /* Compute the shared secret of a private key and a peer's public key.
         * @param[in] privateKey The own private key.
         * @param[in] peerKey The peer's public key.
         * @return Shared secret bytes.
         */
        public static byte[] DeriveSharedSecret(EcKey privateKey, EcKey peerKey)
        {
            // A fresh instance is set up with the private key, so the FIPS and platform rules of
            // InitEdDsa apply. Only CryptographicException is wrapped in PgpException; any other
            // exception type reaches the caller unchanged.
            try
            {
                CryptoEngine engine = new CryptoEngine();
                engine.InitEdDsa(privateKey);
                // Format 99 with three empty arrays is the only combination this helper passes to
                // KeyAgreementRaw.
                byte[] secret = engine.KeyAgreementRaw(peerKey, 99, new byte[] {  }, new byte[] {  }, new byte[] {  });
                return secret;
            }
            catch (CryptographicException ex)
            {
                PgpException error = new PgpException((Exception)(ex));
                throw error;
            }
        }

        /* Compute the shared secret, with a peer's public key and one of the parties’ own private keys.
         */
        /* @param[in] peerPublicKeyValue The peer's Public key
         * @param[in] keyExchangeFormat The ECDH key exchange format
         * @param[in] userPublicKeyValue The user's public key if try 2pass 
         * @param[in] derivationValue The derivation value if try 2pass 
         * @param[in] sharedValue The shared secret if try 2pass
         * @return key or hashed key.
         */
        public byte[] KeyAgreementRaw(EcKey peerKey, int format, byte[] userPublicKey, byte[] derivation, byte[] shared)
        {
            // The provider receives all five arguments unchanged; this method adds no checks of
            // its own.
            byte[] secret = this.AsRsaEngine().WrapKey(peerKey, format, userPublicKey, derivation, shared);
            return secret;
        }
        public byte[] DeriveWithHash(EcKey peerKey, String hashAlgorithm, byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5)
        {
            byte[] secret;
            // A null or empty hash name becomes "SHA256" before the provider sees it; any other
            // value goes through as given.
            bool check = hashAlgorithm != null && hashAlgorithm.Length != 0;
            if (!check)
            {
                hashAlgorithm = "SHA256";
            }
            secret = this.AsRsaEngine().UnwrapKey(peerKey, hashAlgorithm, part1, part2, part3, part4, part5);
            return secret;
        }

        /* Compute the raw key agreement
         */
        /* @param[in] pkey The public key
         * @return The x and y co-ordinates of the secret element
         */
        public byte[][] EcdhRawAgreement(EcKey publicKey)
        {
            // The raw agreement runs only when neither FIPS nor platform mode is active.
            bool check = !IsFipsEnforced() && !IsPlatformMode();
            if (!check)
            {
                throw new CryptographicException("ECDH error: The raw agreement is not supported in platform implementations.");
            }
            // A stored key for which yR() is true is refused here. GetEdKey is called again below,
            // so the key is read from the provider twice.
            check = !GetEdKey().yR();
            if (!check)
            {
                throw new CryptographicException("ECDH error: The raw agreement is not supported for EdDSA.");
            }
            // The stored key's U() value and the peer key go to EcPointEncoder.I with false as its
            // third argument, and its result is returned as is.
            byte[][] point = EcPointEncoder.I(GetEdKey().U(), publicKey, false);
            return point;
        }

        /* Generate a EdDSA key pair.
         * @param[in] curvId The curvre identifier.
         * @return EdDSAParameters
         */
        public static EcKey CreateEdCurve(int curveId)
        {
            // Under FIPS, curve ids 3 and 4 are refused. FIPS and platform mode then build the key
            // with the managed provider, and other modes with RsaAlgorithm.
            if (IsFipsEnforced() || IsPlatformMode())
            {
                // Platform mode without FIPS still accepts curve ids 3 and 4.
                if (IsFipsEnforced() && (curveId == 3 || curveId == 4))
                {
                    throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
                }
                ManagedEdDsaProvider managed = new ManagedEdDsaProvider();
                EcKey key = managed.GetKeyFor(curveId);
                return key;
            }
            else
            {
                RsaAlgorithm algorithm = new RsaAlgorithm();
                EcKey generated = algorithm.GetKeyFor(curveId);
                return generated;
            }
        }
        /**
         * Initialize a symmetric algorithm, e.g. "aes" or "aes-gcm".
         * @param mode The cipher mode.
         * @param[in]  key     The encrypting key bytes.
         * @param[in]  iv      The initialization vector.
         * @param[in]  encrypt true for encrypting; false for decrypting.
         * @param[in]  paddingMode  The padding mode.
         */
        public void InitSymmetric(String algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding)
        {
            // Uses an empty options string, so no option-driven branches below can apply.
            this.InitSymmetricCore(algorithm, key, iv, encrypt, mode, padding, "");
        }
        public void InitSymmetricCore(String algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, String options)
        {
            // The name is lowercased before the checks. key.Length and iv.Length are read here, so
            // a null key or IV throws NullReferenceException before any field changes.
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            // Lengths are passed in bytes. For example a 12-byte IV is what
            // IsPlatformCipherSupported tests for aes-gcm.
            this.CheckSymmetricAlgorithm(name, key.Length, iv.Length, mode, padding, options);
            algorithmId = SymmetricIdOf(name);
            // The provider is chosen in this order: FIPS uses the managed AES-GCM provider;
            // platform mode needs support and picks between the two symmetric providers; CNG uses
            // the native AES-GCM provider; otherwise the skip-tag option or lack of support gives
            // the native AES-GCM provider, and support picks between the two symmetric providers.
            bool check = !IsFipsEnforced();
            if (!check)
            {
                provider = new ManagedAesGcmProvider();
            }
            else
            {
                check = !IsPlatformMode();
                if (!check)
                {
                    // Options are matched by case-sensitive substring search, so the exact text
                    // anywhere in the options string counts. Platform mode refuses it outright.
                    check = !options.Contains("AESGCMSkipVerifyAuthTag=true");
                    if (!check)
                    {
                        throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in platform implementations.");
                    }
                    check = IsCipherSupported(name, key.Length, iv.Length, mode, padding, options);
                    if (!check)
                    {
                        throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
                    }
                    // SymmetricSupportChecker.D decides which of the two providers serves a
                    // supported algorithm and mode; the choice is made again on each Init.
                    check = SymmetricSupportChecker.D(name, mode);
                    if (!check)
                    {
                        provider = new ManagedSymmetricProvider();
                    }
                    else
                    {
                        provider = new SymmetricSupportChecker();
                    }
                }
                else
                {
                    check = !IsCngMode();
                    if (!check)
                    {
                        provider = new NativeAesGcmProvider();
                    }
                    else
                    {
                        // In default mode the skip-tag option sends the call straight to the
                        // native AES-GCM provider, without the support test.
                        check = !options.Contains("AESGCMSkipVerifyAuthTag=true");
                        if (!check)
                        {
                            provider = new NativeAesGcmProvider();
                        }
                        else
                        {
                            // check is true for unsupported combinations, and in default mode
                            // those fall back to the native AES-GCM provider instead of throwing
                            // as platform mode does.
                            check = !IsCipherSupported(name, key.Length, iv.Length, mode, padding, options);
                            if (!check)
                            {
                                check = SymmetricSupportChecker.D(name, mode);
                                if (!check)
                                {
                                    provider = new ManagedSymmetricProvider();
                                }
                                else
                                {
                                    provider = new SymmetricSupportChecker();
                                }
                            }
                            else
                            {
                                provider = new NativeAesGcmProvider();
                            }
                        }
                    }
                }
            }
            // Configure receives the lowercased name but the key, IV, mode, padding and options as
            // given.
            AsCipherEngine().Configure(name, key, iv, encrypt, mode, padding, options);
        }

        /* Encrypt bytes.
         */
        public byte[] EncryptAead(byte[] data, int offset, int count, bool last)
        {
            // offset, count and last go through unchanged; last marks the final call of a stream.
            byte[] result = AsCipherEngine().Encrypt(data, offset, count, last);
            return result;
        }

        /* Decrypt the bytes.
         */
        public byte[] DecryptAead(byte[] data, int offset, int count, bool last)
        {
            // Same forwarding as EncryptAead, using the provider's Decrypt.
            byte[] result = AsCipherEngine().Decrypt(data, offset, count, last);
            return result;
        }

        /// <summary>
        /// Passes false as the extra flag to Transform.
        /// </summary>
        public void SetNonce(byte[] nonce, int tagLength, byte[] associatedData)
        {
            SetNonceChecked(nonce, tagLength, associatedData, false);
        }
        public void SetNonceChecked(byte[] nonce, int tagLength, byte[] associatedData, bool flag)
        {
            // Only the managed AES-GCM provider with id 15 (aes-gcm) is held to a 12-byte (96-bit)
            // nonce. That provider is the FIPS choice, so under FIPS a 16-byte aes-gcm nonce
            // throws, while other providers accept any length here.
            bool check = !((object)AsCipherEngine() is ManagedAesGcmProvider) || algorithmId != 15 || nonce.Length == 12;
            if (!check)
            {
                throw new CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
            }
            AsCipherEngine().Transform(nonce, tagLength, associatedData, flag);
        }

        /// <summary>
        /// Forwards to the provider's Pad with the range and final flag unchanged.
        /// </summary>
        public byte[] EncryptBlockData(byte[] data, int offset, int count, bool last)
        {
            byte[] result = AsCipherEngine().Pad(data, offset, count, last);
            return result;
        }

        /// <summary>
        /// Forwards to the provider's Unpad with the range and final flag unchanged.
        /// </summary>
        public byte[] DecryptBlockData(byte[] data, int offset, int count, bool last)
        {
            byte[] result = AsCipherEngine().Unpad(data, offset, count, last);
            return result;
        }

        /// <summary>
        /// The checks run in this order: an unknown name throws, DES needs CryptoSettings.evx in
        /// every mode, and under FIPS the skip-tag option, non-AES algorithms, CTS and OFB are all
        /// refused.
        /// </summary>
        private void CheckSymmetricAlgorithm(String name, int keySize, int ivSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, String options)
        {
            bool skipTag = options.Contains("AESGCMSkipVerifyAuthTag=true");
            int id = SymmetricIdOf(name);
            bool check = !(id == -1);
            if (!check)
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
            // DES is id 1, and IsDesAllowed does not depend on FIPS, so with evx false DES is
            // refused even outside FIPS.
            check = id != 1 || IsDesAllowed();
            if (!check)
            {
                throw new CryptographicException("DES is deprecated.");
            }
            check = !IsFipsEnforced();
            if (!check)
            {
                check = !skipTag;
                if (!check)
                {
                    throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in FIPS compliance mode.");
                }
                // && binds tighter than ||, so 3DES (id 2) passes only when IsFipsOrLegacyAllowed
                // is true, while ids 0 (aes, aes-ccm, aes-ocb) and 15 (aes-gcm) always pass.
                bool allowed = id == 0 || id == 15 || id == 2 && IsFipsOrLegacyAllowed();
                check = allowed;
                if (!check)
                {
                    throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
                }
                check = !(mode == System.Security.Cryptography.CipherMode.CTS);
                if (!check)
                {
                    throw new CryptographicException("CipherMode CTS is not supported in FIPS compliance mode.");
                }
                // OFB with the exact text "FeedbackSize=8" in the options gets its own message
                // here. Any other OFB setting reaches the next test and is refused too, so under
                // FIPS every OFB request fails.
                check = mode != System.Security.Cryptography.CipherMode.OFB || !options.Contains("FeedbackSize=8");
                if (!check)
                {
                    throw new CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
                }
                check = !(mode == System.Security.Cryptography.CipherMode.OFB);
                if (!check)
                {
                    throw new CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
                }
            }
        }

        /// <summary>
        /// FIPS and platform mode delegate to ModularMathProvider.D. Otherwise the first element is
        /// a random value of bits / 8 bytes and the second is derived from the generator, that
        /// value and the modulus.
        /// </summary>
        public static BigNumber[] ModularExp(BigNumber generator, BigNumber modulus, int bits)
        {
            BigNumber[] result;
            bool check = !IsFipsEnforced() && !IsPlatformMode();
            if (!check)
            {
                BigNumber[] pair = ModularMathProvider.D(generator, modulus, bits);
                return pair;
            }
            BigNumber[] values = new BigNumber[2];
            // bits / 8 truncates, so 1024 gives 128 random bytes and 1023 gives 127. The bytes
            // come from FillRandom, so none of them is zero.
            values[0] = new BigNumber(1, RandomBytes(bits / 8));
            // The random value is used as the second operand here, which ties the second element
            // to the first.
            values[1] = generator.H(values[0], modulus);
            result = values;
            return result;
        }

        /// <summary>
        /// FIPS and platform mode pass all four values to ModularMathProvider.D and build the
        /// result from its bytes. Otherwise factor is not used and the result comes from value.H
        /// with exponent and modulus.
        /// </summary>
        public static BigNumber ModularMul(BigNumber value, BigNumber exponent, BigNumber modulus, BigNumber factor)
        {
            BigNumber result;
            bool check = !IsFipsEnforced() && !IsPlatformMode();
            if (!check)
            {
                result = new BigNumber(1, ModularMathProvider.D(value, exponent, modulus, factor));
            }
            else
            {
                result = value.H(exponent, modulus);
            }
            return result;
        }
        /**
         * Generate a key pair for the given prime size in bits (512, 768 or 1024).
         */
        public static byte[][] GetDhParameterSet(int primeSize)
        {
            // Only 512, 768 and 1024 pass; every other size throws before DiffieHellmanProvider is
            // called.
            switch (primeSize)
            {
                case 512:
                case 768:
                case 1024:
                    break;
                default:
                    throw new CryptographicException("Invalid parameter set");
            }
            // The arrays come from DiffieHellmanProvider.H as is.
            byte[][] keys = DiffieHellmanProvider.H(primeSize);
            return keys;
        }

        /// <summary>
        /// No size or mode check happens on this path.
        /// </summary>
        public static byte[][] GetDhKeyPair(byte[] parameters)
        {
            byte[][] keys = DiffieHellmanProvider.S(parameters);
            return keys;
        }

        /// <summary>
        /// No size or mode check happens on this path either.
        /// </summary>
        public static byte[] ComputeDhSecret(byte[] privateValue, byte[] peerValue)
        {
            byte[] secret = DiffieHellmanProvider.k(privateValue, peerValue);
            return secret;
        }
        /// <summary>
        /// A null buffer or a count of 0 returns at once and writes nothing. All bytes written come
        /// from GetNonZeroBytes, so random output from this class never contains a zero byte.
        /// </summary>
        public void FillNonZero(byte[] buffer, int offset, int count)
        {
            byte[] part;
            bool check = buffer != null && count != 0;
            if (!check)
            {
                return;
            }
            // When the range covers the whole buffer, the generator fills it in place, with no
            // temporary array.
            check = offset != 0 || count != buffer.Length;
            if (!check)
            {
                this.AsRandom().GetNonZeroBytes(buffer);
                return;
            }
            // count is clamped to the space after offset. For example a 10-byte buffer with offset
            // 4 and count 10 fills bytes 4 to 9 through a 6-byte temporary array.
            count = Math.Min(count, buffer.Length - offset);
            part = new byte[count];
            this.AsRandom().GetNonZeroBytes(part);
            Array.Copy(part, 0, buffer, offset, count);
        }
        public void InitDrbg(String algorithm)
        {
            // The id is set before the name is checked, so even a refused "hash_drbg" under FIPS
            // leaves id 56 on the instance.
            algorithmId = 56;

            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            // The match is case-insensitive because the name was lowercased. Any name other than
            // "hash_drbg", such as "rng", gets RandomNumberGenerator.Create().
            bool check = !name.Equals("hash_drbg");
            if (!check)
            {
                check = !IsFipsEnforced();
                if (!check)
                {
                    throw new PgpException("Hash_DRBG is not supported in FIPS mode.");
                }
                // A CryptographicException from the constructor is swallowed, so provider keeps
                // its old value, null on the shared instances, and IsUninitialized stays true.
                try
                {
                    provider = new HashDrbgProvider();
                }
                catch (CryptographicException)
                {
                    // Just ignore
                }
            }
            else
            {
                // This branch runs for every name other than "hash_drbg", so a misspelled DRBG
                // name silently gets the platform generator.
                provider = RandomNumberGenerator.Create();
            }
        }
        /// <summary>
        /// A count of 0 returns an empty array, because FillNonZero returns at once on zero.
        /// </summary>
        public static byte[] RandomBytes(int count)
        {
            byte[] buffer = new byte[count];
            FillRandom(buffer, 0, count);
            byte[] result = buffer;
            return result;
        }

        /// <summary>
        /// Picks one shared instance: drbgRandom when CryptoSettings.evy is 2 (after refusing
        /// FIPS), fipsRandom under FIPS, defaultRandom otherwise. Each path checks for setup
        /// without a lock, then locks the instance, checks again and runs InitDrbg, so concurrent
        /// first calls set it up once. The fill itself runs outside the lock.
        /// </summary>
        public static void FillRandom(byte[] buffer, int offset, int count)
        {
            bool drbgTaken;
            bool fipsTaken;
            bool defaultTaken;
            // evy equal to 2 takes priority over the FIPS test, and with FIPS on it throws instead
            // of falling back to fipsRandom.
            bool check = !(CryptoSettings.evy == 2);
            CryptoEngine locked = null;
            if (!check)
            {
                check = !IsFipsEnforced();
                if (!check)
                {
                    throw new PgpException("Hash_DRBG is not supported in FIPS mode.");
                }
                // The unlocked check lets calls skip the lock once the instance is set up.
                check = !drbgRandom.IsUninitialized();
                if (!check)
                {
                    drbgTaken = false;
                    try
                    {
                        // locked records the object actually entered, and the ref flag is true
                        // only if the lock was taken, so the finally block exits only a lock this
                        // call holds.
                        Monitor.Enter(locked = drbgRandom, ref drbgTaken);
                        // The second check under the lock stops a thread that waited from running
                        // InitDrbg again after another thread finished it.
                        check = !drbgRandom.IsUninitialized();
                        if (!check)
                        {
                            drbgRandom.InitDrbg("hash_drbg");
                        }
                    }
                    finally
                    {
                        check = !drbgTaken;
                        if (!check)
                        {
                            Monitor.Exit(locked);
                        }
                    }
                }
                // The generator is used without the lock held, so concurrent FillRandom calls
                // share one provider object at the same time.
                drbgRandom.FillNonZero(buffer, offset, count);
            }
            else
            {
                check = !IsFipsEnforced();
                if (!check)
                {
                    // Same lazy setup as the DRBG path, here with the "rng" name, which gives
                    // RandomNumberGenerator.Create().
                    check = !fipsRandom.IsUninitialized();
                    if (!check)
                    {
                        fipsTaken = false;
                        try
                        {
                            Monitor.Enter(locked = fipsRandom, ref fipsTaken);
                            check = !fipsRandom.IsUninitialized();
                            if (!check)
                            {
                                fipsRandom.InitDrbg("rng");
                            }
                        }
                        finally
                        {
                            check = !fipsTaken;
                            if (!check)
                            {
                                Monitor.Exit(locked);
                            }
                        }
                    }
                    fipsRandom.FillNonZero(buffer, offset, count);
                }
                else
                {
                    // The default path takes this branch, and so does any call after
                    // ResetSharedState has cleared defaultRandom.
                    check = !defaultRandom.IsUninitialized();
                    if (!check)
                    {
                        defaultTaken = false;
                        try
                        {
                            Monitor.Enter(locked = defaultRandom, ref defaultTaken);
                            check = !defaultRandom.IsUninitialized();
                            if (!check)
                            {
                                defaultRandom.InitDrbg("rng");
                            }
                        }
                        finally
                        {
                            check = !defaultTaken;
                            if (!check)
                            {
                                Monitor.Exit(locked);
                            }
                        }
                    }
                    defaultRandom.FillNonZero(buffer, offset, count);
                }
            }
        }

        /// <summary>
        /// Four random bytes are read big-endian into an int and the sign bit is masked off, so the
        /// result lies from 1 to 2147483647. Zero is impossible because the bytes are never zero.
        /// </summary>
        public static int RandomInt()
        {
            byte[] bytes = RandomBytes(4);
            int value = 0, index;
            for (index = 0; index < 4; index++)
            {
                // Shifting left 8 before each add places the first byte highest. Bytes 01 02 03 04
                // give 0x01020304, which is 16909060.
                value = value << 8;
                value = value + ((bytes[index]) & 0xff);
            }
            // The mask clears bit 31. Bytes FF FF FF FF first make -1 and end as 2147483647.
            int result = (value & 0x7fffffff);
            return result;
        }

        /// <summary>
        /// A power-of-two bound is scaled by multiplying and shifting; any other bound uses the
        /// remainder with rejection. A bound of 0 or 1 passes the power-of-two test and returns 0.
        /// </summary>
        public static int RandomBelow(int bound)
        {
            int value = RandomInt();
            int mask = bound - 1, candidate, result;
            // bound & (bound - 1) is 0 exactly for powers of two, and also for 0. For example 16 &
            // 15 is 0, while 10 & 9 is 8.
            bool check = !((bound & mask) == 0);
            if (!check)
            {
                // The product is formed in long to avoid overflow, then shifted right 31 to keep
                // the top bits. With bound 16 and value 1073741824, 16 * 1073741824 >> 31 gives 8.
                value = (int)(((long)((long)bound * (long)(value))) >> 31);
            }
            else
            {
                // The rejection loop draws a new candidate until the remainder comes from a
                // complete run of bound values, so every remainder is equally likely.
                candidate = value;
                while (true)
                {
                    value = candidate % bound;
                    // candidate - value is the start of the candidate's block of bound values, and
                    // adding mask overflows to a negative int only when that block runs past
                    // int.MaxValue. With bound 10, candidate 2147483647 gives value 7, and
                    // 2147483640 + 9 wraps negative, so the loop draws again.
                    check = (candidate - value) + mask < 0;
                    if (!check)
                    {
                        break;
                    }
                    candidate = RandomInt();
                }
            }
            result = value;
            return result;
        }

        /* algorithm : "PBKDF2WithHmacSHA1", "PBKDF2WithHmacSHA256", "PBKDF2WithHmacSHA224", "PBKDF2WithHmacSHA512", "PBKDF2WithHmacSHA384"
         * password: The password.
         * salt:  A salt value. 
         * c: The number of repetitions of the algorithm.
         * dkLen: The length of the derived key.
         * @return Derived key for Password-Based Key-Derivation Function #2 in Public-Key Cryptography Standards (PKCS).
         */
        public static byte[] Pbkdf2Derive(String algorithm, byte[] password, byte[] salt, int iterations, int keyLength)
        {
            // The name is uppercased before either path sees it, so the managed derivation gets
            // names like "PBKDF2WITHHMACSHA256".
            algorithm = algorithm.ToUpper(CultureInfo.InvariantCulture);
            Pbkdf2KeyDerivation derivation;

            bool check = !IsFipsEnforced() && !IsPlatformMode();
            if (!check)
            {
                // The 16-byte salt minimum applies only with FIPS on. Platform mode without FIPS
                // skips it and goes straight to the CryptoSettings.N() test.
                check = !IsFipsEnforced() || !(salt.Length < 16);
                if (!check)
                {
                    throw new CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length + " bytes.");
                }
                // In FIPS or platform mode a result comes only from Pbkdf2Provider.b, and only
                // when CryptoSettings.N() is true; otherwise the call throws, and there is no
                // managed fallback.
                check = !CryptoSettings.N();
                if (!check)
                {
                    byte[] key = Pbkdf2Provider.b(iterations, algorithm, password, salt, keyLength);
                    return key;
                }
                else
                {
                    throw new CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
                }
            }
            else
            {
                derivation = new Pbkdf2KeyDerivation();
            }
            derivation.SetHashName(algorithm);
            // The size is given in bits, so a keyLength of 32 bytes is set as 256.
            derivation.SetKeySize(keyLength * 8);
            derivation.SetPassword(password);
            derivation.SetIterationCount(iterations);
            derivation.SetSalt(salt);
            byte[] derived = derivation.DeriveKey();
            return derived;
        }

        /* Argon2 password hash function.
         * @return Derived key.
         */
        public static byte[] Argon2Derive(int type, byte[] password, byte[] salt, int passes, int memoryCost, int parallelism, int tagLength)
        {
            // Uses empty secret and associated-data arrays.
            byte[] derived = Argon2DeriveFull(type, password, salt, passes, memoryCost, parallelism, tagLength, new byte[] {  }, new byte[] {  });
            return derived;
        }

        /* Argon2 password hash function with extended parameters.
         * @param[in] key        The key for generate a hash function
         * @param[in] associatedData The additional associated data.
         * @return Derived key.
         */
        public static byte[] Argon2DeriveFull(int type, byte[] password, byte[] salt, int passes, int memoryCost, int parallelism, int tagLength, byte[] secret, byte[] associatedData)
        {
            MemoryHardHash hasher;
            // Argon2 is refused under FIPS and in platform mode, so only CNG or default mode
            // reaches the hasher.
            bool check = !IsFipsEnforced();
            if (!check)
            {
                throw new CryptographicException("Argon2 is not supported in FIPS mode.");
            }
            check = !IsPlatformMode();
            if (!check)
            {
                throw new CryptographicException("Argon2 is not supported in this implementation.");
            }
            // All parameters are set on a new MemoryHardHash before DeriveKey runs over the whole
            // password array; a null password throws on password.Length.
            hasher = new MemoryHardHash();
            hasher.SetVariant(type);
            hasher.SetPasses(passes);
            hasher.SetMemoryCost(memoryCost);
            hasher.SetParallelism(parallelism);
            hasher.SetTagLength(tagLength);
            hasher.SetPassword(salt);
            hasher.SetSecret(secret);
            hasher.SetAssociatedData(associatedData);
            byte[] derived = hasher.DeriveKey(password, 0, password.Length);
            return derived;
        }
        /// <summary>
        /// The names are tested in the order "Argon2d", "Argon2i", "Argon2id" through
        /// StringHelper2.GM, and the first match sets the type to 0, 1 or 2. A name matching none
        /// of them throws.
        /// </summary>
        public static int ArgonTypeOf(String name)
        {
            int type;
            bool mismatch = !StringHelper2.GM(name, "Argon2d");
            if (!mismatch)
            {
                type = 0;
            }
            else
            {
                mismatch = !StringHelper2.GM(name, "Argon2i");
                if (!mismatch)
                {
                    type = 1;
                }
                else
                {
                    mismatch = !StringHelper2.GM(name, "Argon2id");
                    if (!mismatch)
                    {
                        type = 2;
                    }
                    else
                    {
                        throw new CryptographicException("Unsupported Argon2 type.");
                    }
                }
            }
            return type;
        }
        public byte[] GetAesKeyBlock()
        {
            // Returns the result of the provider's parameterless Y call; it works only after
            // InitUmac.
            byte[] block = this.AsUmac().Y();
            return block;
        }

        /// <summary>
        /// UMAC is refused under FIPS and in platform mode, and the message names whichever of the
        /// two applies.
        /// </summary>
        public void InitUmac(byte[] key, int tagSize)
        {
            bool check = IsNotFipsOrPlatformUmac();
            if (!check)
            {
                String reason = (IsFipsEnforced() ? "FIPS mode." : "this implementation.");
                throw new CryptographicException("UMAC is not supported in " + reason);
            }
            // An instance already set up for UMAC keeps its existing UmacProvider and is keyed
            // again; any other instance gets a new one.
            check = algorithmId == 55;
            if (!check)
            {
                provider = new UmacProvider();
            }
            algorithmId = 55;
            // The key and tag size go to the provider only after id 55 is set.
            this.AsUmac().Y(key, tagSize);
        }
        public void UmacData(byte[] data, int offset, int count)
        {
            // The range goes to the provider's A call unchanged.
            this.AsUmac().A(data, offset, count);
        }
        public void UmacChunk(byte[] data)
        {
            // The whole array goes to the provider's p call.
            this.AsUmac().p(data);
        }
        /// <summary>
        /// Hash names are looked up first, then HMAC names, and any other name throws PgpException.
        /// Each id is probed against the native provider once and the answer is cached under a lock
        /// on supportCache. Hash ids (23 to 46) and HMAC ids (47 to 54) do not overlap, so they can
        /// share the one array.
        /// </summary>
        public static bool IsHashSupported(String name)
        {
            int id = HashIdOf(name);
            bool hashTaken;
            bool hmacTaken;
            bool supported;
            bool check;
            byte[] locked = null;
            // For example the first call with "sha256" finds id 25 with slot 0, probes, and stores
            // 1 or 2; later calls read the slot without probing again.
            if (id != -1)
            {
                hashTaken = false;
                try
                {
                    // The lock covers both the read and the write, so two first calls for the same
                    // id cannot both probe.
                    Monitor.Enter(locked = supportCache, ref hashTaken);
                    check = !(supportCache[id] == 0);
                    if (!check)
                    {
                        // Cached answers are kept for the life of the process; ResetSharedState
                        // does not touch this array.
                        supportCache[id] = NativeHashProvider.U(name) ? (Byte)1 : (Byte)2;
                    }
                    supported = supportCache[id] == 1;
                }
                finally
                {
                    check = !hashTaken;
                    if (!check)
                    {
                        Monitor.Exit(locked);
                    }
                }
                return supported;
            }
            // Reached only when the name is not a hash. HmacIdOf also removes hyphens, so
            // "hmac-sha256" is found here.
            id = HmacIdOf(name);
            if (!(id != -1))
            {
                // A name that is neither a hash nor an HMAC throws PgpException rather than
                // returning false.
                throw new PgpException(name + " is not supported.");
            }
            hmacTaken = false;
            try
            {
                Monitor.Enter(locked = supportCache, ref hmacTaken);
                check = !(supportCache[id] == 0);
                if (!check)
                {
                    supportCache[id] = NativeHmacProvider.S(name) ? (Byte)1 : (Byte)2;
                }
                supported = supportCache[id] == 1;
            }
            finally
            {
                check = !hmacTaken;
                if (!check)
                {
                    Monitor.Exit(locked);
                }
            }
            return supported;
        }
        /// <summary>
        /// An unknown name throws PgpException. When SymmetricSupportChecker.D accepts the
        /// algorithm and mode, this returns true without consulting the platform tests.
        /// </summary>
        public static bool IsCipherSupported(String algorithm, int keySize, int ivSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, String options)
        {
            int id = SymmetricIdOf(algorithm);
            bool supported;
            bool check = !(id == -1);
            if (!check)
            {
                throw new PgpException(algorithm + " is not supported.");
            }
            // check is false when SymmetricSupportChecker.D returns true, and that returns true at
            // once.
            check = !SymmetricSupportChecker.D(algorithm, mode);
            if (!check)
            {
                return true;
            }
            // The IV size in bytes and the options decide the remaining cases.
            supported = IsPlatformCipherSupported(algorithm, ivSize, mode, options);
            return supported;
        }

        /* Indicates whether the specified symmetric algorithm is supported.
         * @param size IV size in bytes.
         * @param mode cipher mode (in integer).
   * @param algo Symmetric algorithm.
         * @return True if the specified symmetric algorithm is supported; false otherwise.
         */
        private static bool IsPlatformCipherSupported(String name, int ivSize, System.Security.Cryptography.CipherMode mode, String options)
        {
            // aes-ccm and aes-ocb are always refused. Every other case needs CryptoSettings.N() to
            // be true, and then only aes-gcm with a 12-byte IV or plain aes in certain modes can
            // return true.
            int id;
            bool supported;
            // These two names map to id 0 like "aes", so they are turned away here before the aes
            // mode tests below.
            bool check = !name.Equals("aes-ccm") && !name.Equals("aes-ocb");
            if (!check)
            {
                return false;
            }
            id = SymmetricIdOf(name);
            // With CryptoSettings.N() false, every remaining name falls through to false.
            check = !CryptoSettings.N();
            if (!check)
            {
                // id 15 with a 12-byte IV, which is 96 bits, returns true. aes-gcm with any other
                // IV size goes on to the aes test, fails it and ends at false.
                check = id != 15 || !(ivSize == 12);
                if (!check)
                {
                    return true;
                }
                check = !(id == 0);
                if (!check)
                {
                    // ECB, CBC and the enum value 6 are accepted for aes. The value 6 is compared
                    // by casting the integer, since it has no named member in the test.
                    check = mode != System.Security.Cryptography.CipherMode.ECB && mode != System.Security.Cryptography.CipherMode.CBC && !(mode == (System.Security.Cryptography.CipherMode)6);
                    if (!check)
                    {
                        return true;
                    }
                    // Only CFB gets further; other modes such as OFB or CTS end at false.
                    check = !(mode == System.Security.Cryptography.CipherMode.CFB);
                    if (!check)
                    {
                        check = !options.Contains("FeedbackSize=8");
                        if (!check)
                        {
                            return true;
                        }
                        // CFB without "FeedbackSize=8" in the options depends on AesCcmPolicy.p.
                        supported = AesCcmPolicy.p;
                        return supported;
                    }
                }
            }
            return false;
        }

        /* Check for whether FIPS compliance is off.
         * @return True if FIPS compliance is off; false otherwise.
         */
        public static bool IsFipsDisabled()
        {
            // IsFipsDisabled, IsNotFips, IsNotFipsRsa and IsNotFipsMac all return the same value,
            // the negation of CryptoSettings.evv.
            bool result = !IsFipsEnforced();
            return result;
        }

        public static bool IsFipsAndPlatformDisabled()
        {
            // IsFipsAndPlatformDisabled, IsRandomFipsDisabled, IsNotFipsOrPlatformAes and
            // IsNotFipsOrPlatformUmac all return true only when FIPS is off and CryptoSettings.p
            // is not 1.
            bool result = !IsFipsEnforced() && !IsPlatformMode();
            return result;
        }

        /// <summary>
        /// Same value as IsFipsAndPlatformDisabled.
        /// </summary>
        public static bool IsRandomFipsDisabled()
        {
            bool result = !IsFipsEnforced() && !IsPlatformMode();
            return result;
        }

        /// <summary>
        /// Same value as IsFipsDisabled.
        /// </summary>
        public static bool IsNotFips()
        {
            bool result = !IsFipsEnforced();
            return result;
        }

        /// <summary>
        /// Same value as IsFipsDisabled.
        /// </summary>
        public static bool IsNotFipsRsa()
        {
            bool result = !IsFipsEnforced();
            return result;
        }

        /// <summary>
        /// Same value as IsFipsAndPlatformDisabled.
        /// </summary>
        public static bool IsNotFipsOrPlatformAes()
        {
            bool result = !IsFipsEnforced() && !IsPlatformMode();
            return result;
        }
        public static bool IsDesAllowed()
        {
            // Reads CryptoSettings.evx directly with no FIPS test, which is why
            // CheckSymmetricAlgorithm's DES rule applies in every mode.
            bool result = CryptoSettings.evx;
            return result;
        }

        public static bool IsFipsOrLegacyAllowed()
        {
            // True whenever FIPS is off; under FIPS it follows CryptoSettings.F.
            bool result = !IsFipsEnforced() || CryptoSettings.F;
            return result;
        }

        /// <summary>
        /// Same value as IsFipsDisabled.
        /// </summary>
        public static bool IsNotFipsMac()
        {
            bool result = !IsFipsEnforced();
            return result;
        }

        /// <summary>
        /// InitUmac uses this to refuse UMAC under FIPS or in platform mode.
        /// </summary>
        public static bool IsNotFipsOrPlatformUmac()
        {
            bool result = !IsFipsEnforced() && !IsPlatformMode();
            return result;
        }

        public static bool IsFipsOrRc2Allowed()
        {
            // True whenever FIPS is off; under FIPS it follows CryptoSettings.B, which
            // RsaEncryptOaep reads for the non-OAEP scheme.
            bool result = !IsFipsEnforced() || CryptoSettings.B;
            return result;
        }

        public static bool IsSha1Allowed()
        {
            // True whenever FIPS is off; under FIPS it follows CryptoSettings.evw, the SHA1 rule
            // for RSA and DSA signing.
            bool result = !IsFipsEnforced() || CryptoSettings.evw;
            return result;
        }

        /// <summary>
        /// Lowercases again, so static callers such as HashOutputSize and IsHashSupported can pass
        /// any case. The ids do not follow the order of the tests; for example md4 is 32 and
        /// ripemd160 is 31.
        /// </summary>
        private static int HashIdOf(String name)
        {
            name = name.ToLower(CultureInfo.InvariantCulture);
            int id;
            // Each test is a mismatch flag, so !mismatch means a hit. The SHA-1 and SHA-2 names
            // accept both the plain and the hyphenated form; for example "SHA-512/256" becomes
            // "sha-512/256" and gives 29.
            bool mismatch = !name.Equals("sha1") && !name.Equals("sha-1");
            if (!mismatch)
            {
                id = 23;
            }
            else
            {
                mismatch = !name.Equals("md5");
                if (!mismatch)
                {
                    id = 24;
                }
                else
                {
                    mismatch = !name.Equals("sha256") && !name.Equals("sha-256");
                    if (!mismatch)
                    {
                        id = 25;
                    }
                    else
                    {
                        mismatch = !name.Equals("sha224") && !name.Equals("sha-224");
                        if (!mismatch)
                        {
                            id = 26;
                        }
                        else
                        {
                            mismatch = !name.Equals("sha512") && !name.Equals("sha-512");
                            if (!mismatch)
                            {
                                id = 27;
                            }
                            else
                            {
                                mismatch = !name.Equals("sha512/224") && !name.Equals("sha-512/224");
                                if (!mismatch)
                                {
                                    id = 28;
                                }
                                else
                                {
                                    mismatch = !name.Equals("sha512/256") && !name.Equals("sha-512/256");
                                    if (!mismatch)
                                    {
                                        id = 29;
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("sha384") && !name.Equals("sha-384");
                                        if (!mismatch)
                                        {
                                            id = 30;
                                        }
                                        else
                                        {
                                            mismatch = !name.Equals("sha3_224") && !name.Equals("sha3-224");
                                            if (!mismatch)
                                            {
                                                id = 35;
                                            }
                                            else
                                            {
                                                mismatch = !name.Equals("sha3_256") && !name.Equals("sha3-256");
                                                if (!mismatch)
                                                {
                                                    id = 36;
                                                }
                                                else
                                                {
                                                    mismatch = !name.Equals("sha3_384") && !name.Equals("sha3-384");
                                                    if (!mismatch)
                                                    {
                                                        id = 37;
                                                    }
                                                    else
                                                    {
                                                        mismatch = !name.Equals("sha3_512") && !name.Equals("sha3-512");
                                                        if (!mismatch)
                                                        {
                                                            id = 38;
                                                        }
                                                        else
                                                        {
                                                            mismatch = !name.Equals("keccak224");
                                                            if (!mismatch)
                                                            {
                                                                id = 41;
                                                            }
                                                            else
                                                            {
                                                                mismatch = !name.Equals("keccak256");
                                                                if (!mismatch)
                                                                {
                                                                    id = 42;
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !name.Equals("keccak384");
                                                                    if (!mismatch)
                                                                    {
                                                                        id = 43;
                                                                    }
                                                                    else
                                                                    {
                                                                        mismatch = !name.Equals("keccak512");
                                                                        if (!mismatch)
                                                                        {
                                                                            id = 44;
                                                                        }
                                                                        else
                                                                        {
                                                                            mismatch = !name.Equals("shake128");
                                                                            if (!mismatch)
                                                                            {
                                                                                id = 39;
                                                                            }
                                                                            else
                                                                            {
                                                                                mismatch = !name.Equals("shake256");
                                                                                if (!mismatch)
                                                                                {
                                                                                    id = 40;
                                                                                }
                                                                                else
                                                                                {
                                                                                    mismatch = !name.Equals("md4");
                                                                                    if (!mismatch)
                                                                                    {
                                                                                        id = 32;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        mismatch = !name.Equals("md2");
                                                                                        if (!mismatch)
                                                                                        {
                                                                                            id = 33;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            mismatch = !name.Equals("md5sha1");
                                                                                            if (!mismatch)
                                                                                            {
                                                                                                id = 34;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                mismatch = !name.Equals("blake2b");
                                                                                                if (!mismatch)
                                                                                                {
                                                                                                    id = 45;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    mismatch = !name.Equals("blake2s");
                                                                                                    if (!mismatch)
                                                                                                    {
                                                                                                        id = 46;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // ripemd160 accepts three spellings, while keccak,
                                                                                                        // shake, md2, md4, md5sha1 and the blake names
                                                                                                        // accept only one each.
                                                                                                        mismatch = !name.Equals("ripemd160") && !name.Equals("ripemd-160") && !name.Equals("md160");
                                                                                                        if (!mismatch)
                                                                                                        {
                                                                                                            id = 31;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Every caller treats -1 as unknown. Validation
                                                                                                            // throws on it, and the size tables map it to -1.
                                                                                                            id = -1;
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// All hyphens are removed after lowercasing, so "HMAC-SHA-256" becomes "hmacsha256" and
        /// gives 49. Names with underscores or slashes are not normalised.
        /// </summary>
        private static int HmacIdOf(String algorithm)
        {
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            // Replace removes every hyphen, not only the first one.
            name = name.Replace("-", "");
            int id;
            bool mismatch = !name.Equals("hmacsha1");
            if (!mismatch)
            {
                id = 47;
            }
            else
            {
                mismatch = !name.Equals("hmacmd5");
                if (!mismatch)
                {
                    id = 48;
                }
                else
                {
                    mismatch = !name.Equals("hmacsha256");
                    if (!mismatch)
                    {
                        id = 49;
                    }
                    else
                    {
                        mismatch = !name.Equals("hmacsha224");
                        if (!mismatch)
                        {
                            id = 50;
                        }
                        else
                        {
                            // hmacsha384 is 52 and hmacsha512 is 51, so these ids do not rise with
                            // digest size; the FIPS list and the size table use the same numbers.
                            mismatch = !name.Equals("hmacsha384");
                            if (!mismatch)
                            {
                                id = 52;
                            }
                            else
                            {
                                mismatch = !name.Equals("hmacsha512");
                                if (!mismatch)
                                {
                                    id = 51;
                                }
                                else
                                {
                                    mismatch = !name.Equals("hmacripemd160");
                                    if (!mismatch)
                                    {
                                        id = 53;
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("hmacblake2s");
                                        if (!mismatch)
                                        {
                                            id = 54;
                                        }
                                        else
                                        {
                                            id = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// "aes", "aes-ccm" and "aes-ocb" all share id 0, so only name checks such as
        /// IsPlatformCipherSupported tell them apart, while "aes-gcm" has its own id 15. A null
        /// algorithm throws on ToLower.
        /// </summary>
        private static int SymmetricIdOf(String algorithm)
        {
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            int id;
            // Sharing id 0 means the FIPS allow-list in CheckSymmetricAlgorithm also admits
            // aes-ccm and aes-ocb.
            bool mismatch = !name.Equals("aes") && !name.Equals("aes-ccm") && !name.Equals("aes-ocb");
            if (!mismatch)
            {
                id = 0;
            }
            else
            {
                mismatch = !name.Equals("3des") && !name.Equals("tripledes");
                if (!mismatch)
                {
                    id = 2;
                }
                else
                {
                    mismatch = !name.Equals("des");
                    if (!mismatch)
                    {
                        id = 1;
                    }
                    else
                    {
                        mismatch = !name.Equals("rc2");
                        if (!mismatch)
                        {
                            id = 8;
                        }
                        else
                        {
                            mismatch = !name.Equals("cast5") && !name.Equals("cast128");
                            if (!mismatch)
                            {
                                id = 3;
                            }
                            else
                            {
                                mismatch = !name.Equals("blowfish");
                                if (!mismatch)
                                {
                                    id = 4;
                                }
                                else
                                {
                                    mismatch = !name.Equals("twofish");
                                    if (!mismatch)
                                    {
                                        id = 5;
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("idea");
                                        if (!mismatch)
                                        {
                                            id = 6;
                                        }
                                        else
                                        {
                                            mismatch = !name.Equals("rc4") && !name.Equals("arcfour");
                                            if (!mismatch)
                                            {
                                                id = 7;
                                            }
                                            else
                                            {
                                                mismatch = !name.Equals("tea");
                                                if (!mismatch)
                                                {
                                                    id = 9;
                                                }
                                                else
                                                {
                                                    mismatch = !name.Equals("xtea") && !name.Equals("blocktea");
                                                    if (!mismatch)
                                                    {
                                                        id = 10;
                                                    }
                                                    else
                                                    {
                                                        mismatch = !name.Equals("xxtea") && !name.Equals("correctedblocktea");
                                                        if (!mismatch)
                                                        {
                                                            id = 11;
                                                        }
                                                        else
                                                        {
                                                            mismatch = !name.Equals("rijndael");
                                                            if (!mismatch)
                                                            {
                                                                id = 12;
                                                            }
                                                            else
                                                            {
                                                                mismatch = !name.Equals("chacha20");
                                                                if (!mismatch)
                                                                {
                                                                    id = 13;
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !name.Equals("salsa20");
                                                                    if (!mismatch)
                                                                    {
                                                                        id = 14;
                                                                    }
                                                                    else
                                                                    {
                                                                        // aes-gcm (15) and chacha20-poly1305 (16) are the
                                                                        // two ids IsNotAuthenticatedMode returns true for.
                                                                        mismatch = !name.Equals("aes-gcm");
                                                                        if (!mismatch)
                                                                        {
                                                                            id = 15;
                                                                        }
                                                                        else
                                                                        {
                                                                            mismatch = !name.Equals("chacha20-poly1305");
                                                                            if (!mismatch)
                                                                            {
                                                                                id = 16;
                                                                            }
                                                                            else
                                                                            {
                                                                                id = -1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Reverses SymmetricIdOf, giving the first alias of each id. Id 0 comes back as "aes", so
        /// aes-ccm and aes-ocb cannot be recovered from their id.
        /// </summary>
        private static String SymmetricNameOf(int id)
        {
            String name;
            bool mismatch = !(id == 0);
            if (!mismatch)
            {
                name = "aes";
            }
            else
            {
                mismatch = !(id == 2);
                if (!mismatch)
                {
                    name = "3des";
                }
                else
                {
                    mismatch = !(id == 1);
                    if (!mismatch)
                    {
                        name = "des";
                    }
                    else
                    {
                        mismatch = !(id == 8);
                        if (!mismatch)
                        {
                            name = "rc2";
                        }
                        else
                        {
                            mismatch = !(id == 3);
                            if (!mismatch)
                            {
                                name = "cast5";
                            }
                            else
                            {
                                mismatch = !(id == 4);
                                if (!mismatch)
                                {
                                    name = "blowfish";
                                }
                                else
                                {
                                    mismatch = !(id == 5);
                                    if (!mismatch)
                                    {
                                        name = "twofish";
                                    }
                                    else
                                    {
                                        mismatch = !(id == 6);
                                        if (!mismatch)
                                        {
                                            name = "idea";
                                        }
                                        else
                                        {
                                            mismatch = !(id == 7);
                                            if (!mismatch)
                                            {
                                                name = "rc4";
                                            }
                                            else
                                            {
                                                mismatch = !(id == 9);
                                                if (!mismatch)
                                                {
                                                    name = "tea";
                                                }
                                                else
                                                {
                                                    mismatch = !(id == 10);
                                                    if (!mismatch)
                                                    {
                                                        name = "xtea";
                                                    }
                                                    else
                                                    {
                                                        mismatch = !(id == 11);
                                                        if (!mismatch)
                                                        {
                                                            name = "xxtea";
                                                        }
                                                        else
                                                        {
                                                            mismatch = !(id == 12);
                                                            if (!mismatch)
                                                            {
                                                                name = "rijndael";
                                                            }
                                                            else
                                                            {
                                                                mismatch = !(id == 13);
                                                                if (!mismatch)
                                                                {
                                                                    name = "chacha20";
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !(id == 14);
                                                                    if (!mismatch)
                                                                    {
                                                                        name = "salsa20";
                                                                    }
                                                                    else
                                                                    {
                                                                        mismatch = !(id == 15);
                                                                        if (!mismatch)
                                                                        {
                                                                            name = "aes-gcm";
                                                                        }
                                                                        else
                                                                        {
                                                                            mismatch = !(id == 16);
                                                                            if (!mismatch)
                                                                            {
                                                                                name = "chacha20-poly1305";
                                                                            }
                                                                            else
                                                                            {
                                                                                // An unknown id gives the empty string, which
                                                                                // BlockSizeOf then maps to -1.
                                                                                name = "";
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return name;
        }

        /* Get the key size of a symmetric algorithm. */
        /* @param algo The symmetric algorithm. */
        /* @return The key size of the specified symmetric algorithm. */
        /* The key size depends on the algorithm and does not depend on the cipher mode. */
        /* The return value will be the maximum key size of the specified symmetric algorithm. */
        /* The minimum key size is not returned. */
        /*  */
        /* If an invalid symmetric algorithm is specified, then -1 */
        /* will be returned. */
        /* */
        public static int SymmetricKeySizeOf(String algorithm)
        {
            // Sizes are in bits and use the same aliases as SymmetricIdOf; unknown names give -1.
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            int size;
            bool mismatch = !name.Equals("aes") && !name.Equals("aes-ccm") && !name.Equals("aes-ocb");
            if (!mismatch)
            {
                size = 256;
            }
            else
            {
                mismatch = !name.Equals("3des") && !name.Equals("tripledes");
                if (!mismatch)
                {
                    // 3DES reports 128 here, while IsValidSymmetricKeyBitsOf accepts 128 or 192
                    // for id 2; callers that need the full range should use the latter.
                    size = 128;
                }
                else
                {
                    mismatch = !name.Equals("des");
                    if (!mismatch)
                    {
                        size = 64;
                    }
                    else
                    {
                        mismatch = !name.Equals("rc2");
                        if (!mismatch)
                        {
                            size = 64;
                        }
                        else
                        {
                            mismatch = !name.Equals("cast5") && !name.Equals("cast128");
                            if (!mismatch)
                            {
                                size = 128;
                            }
                            else
                            {
                                mismatch = !name.Equals("blowfish");
                                if (!mismatch)
                                {
                                    size = 128;
                                }
                                else
                                {
                                    mismatch = !name.Equals("twofish");
                                    if (!mismatch)
                                    {
                                        size = 256;
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("idea");
                                        if (!mismatch)
                                        {
                                            size = 128;
                                        }
                                        else
                                        {
                                            mismatch = !name.Equals("rc4") && !name.Equals("arcfour");
                                            if (!mismatch)
                                            {
                                                size = 128;
                                            }
                                            else
                                            {
                                                mismatch = !name.Equals("tea");
                                                if (!mismatch)
                                                {
                                                    size = 128;
                                                }
                                                else
                                                {
                                                    mismatch = !name.Equals("xtea") && !name.Equals("blocktea");
                                                    if (!mismatch)
                                                    {
                                                        size = 128;
                                                    }
                                                    else
                                                    {
                                                        mismatch = !name.Equals("xxtea") && !name.Equals("correctedblocktea");
                                                        if (!mismatch)
                                                        {
                                                            size = 128;
                                                        }
                                                        else
                                                        {
                                                            mismatch = !name.Equals("rijndael");
                                                            if (!mismatch)
                                                            {
                                                                size = 256;
                                                            }
                                                            else
                                                            {
                                                                mismatch = !name.Equals("chacha20");
                                                                if (!mismatch)
                                                                {
                                                                    size = 256;
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !name.Equals("salsa20");
                                                                    if (!mismatch)
                                                                    {
                                                                        size = 256;
                                                                    }
                                                                    else
                                                                    {
                                                                        mismatch = !name.Equals("aes-gcm");
                                                                        if (!mismatch)
                                                                        {
                                                                            size = 256;
                                                                        }
                                                                        else
                                                                        {
                                                                            mismatch = !name.Equals("chacha20-poly1305");
                                                                            if (!mismatch)
                                                                            {
                                                                                size = 256;
                                                                            }
                                                                            else
                                                                            {
                                                                                size = -1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Goes through the name table, so an unknown id reaches BlockSizeOf as "" and returns -1.
        /// </summary>
        public static int BlockSizeOfId(int id)
        {
            int size = BlockSizeOf(SymmetricNameOf(id));
            return size;
        }

        /* Return the block size (in bits) of a symmetric algorithm. */
        /* @param algo The symmetric algorithm. */
        /* @return The block size of the specified symmetric algorithm. */
        /*  */
        /* If an invalid symmetric algorithm is specified, then -1 */
        /* will be returned. */
        /* */

        public static int BlockSizeOf(String algorithm)
        {
            // Sizes are in bits; the three AES names, aes-gcm, twofish and rijndael report 128,
            // and most of the older ciphers report 64.
            String name = algorithm.ToLower(CultureInfo.InvariantCulture);
            int size;
            bool mismatch = !name.Equals("aes") && !name.Equals("aes-ccm") && !name.Equals("aes-ocb");
            if (!mismatch)
            {
                size = 128;
            }
            else
            {
                mismatch = !name.Equals("3des") && !name.Equals("tripledes");
                if (!mismatch)
                {
                    size = 64;
                }
                else
                {
                    mismatch = !name.Equals("des");
                    if (!mismatch)
                    {
                        size = 64;
                    }
                    else
                    {
                        mismatch = !name.Equals("rc2");
                        if (!mismatch)
                        {
                            size = 64;
                        }
                        else
                        {
                            mismatch = !name.Equals("cast5") && !name.Equals("cast128");
                            if (!mismatch)
                            {
                                size = 64;
                            }
                            else
                            {
                                mismatch = !name.Equals("blowfish");
                                if (!mismatch)
                                {
                                    size = 64;
                                }
                                else
                                {
                                    mismatch = !name.Equals("twofish");
                                    if (!mismatch)
                                    {
                                        size = 128;
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("idea");
                                        if (!mismatch)
                                        {
                                            size = 64;
                                        }
                                        else
                                        {
                                            mismatch = !name.Equals("rc4") && !name.Equals("arcfour");
                                            if (!mismatch)
                                            {
                                                size = 64;
                                            }
                                            else
                                            {
                                                mismatch = !name.Equals("tea");
                                                if (!mismatch)
                                                {
                                                    size = 64;
                                                }
                                                else
                                                {
                                                    mismatch = !name.Equals("xtea") && !name.Equals("blocktea");
                                                    if (!mismatch)
                                                    {
                                                        size = 64;
                                                    }
                                                    else
                                                    {
                                                        mismatch = !name.Equals("xxtea") && !name.Equals("correctedblocktea");
                                                        if (!mismatch)
                                                        {
                                                            size = 64;
                                                        }
                                                        else
                                                        {
                                                            mismatch = !name.Equals("rijndael");
                                                            if (!mismatch)
                                                            {
                                                                size = 128;
                                                            }
                                                            else
                                                            {
                                                                mismatch = !name.Equals("chacha20");
                                                                if (!mismatch)
                                                                {
                                                                    // The two stream ciphers, chacha20 and salsa20,
                                                                    // report 512, while rc4 reports 64 and
                                                                    // chacha20-poly1305 reports 128.
                                                                    size = 512;
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !name.Equals("salsa20");
                                                                    if (!mismatch)
                                                                    {
                                                                        size = 512;
                                                                    }
                                                                    else
                                                                    {
                                                                        mismatch = !name.Equals("aes-gcm");
                                                                        if (!mismatch)
                                                                        {
                                                                            size = 128;
                                                                        }
                                                                        else
                                                                        {
                                                                            mismatch = !name.Equals("chacha20-poly1305");
                                                                            if (!mismatch)
                                                                            {
                                                                                size = 128;
                                                                            }
                                                                            else
                                                                            {
                                                                                size = -1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return size;
        }

        /* Indicates whether the specified IV size for the symmetric algorithm is supported.
         * @param size IV size in bits.
         * @param algo Symmetric algorithm.
         * @return True if the specified symmetric algorithm is supported; false otherwise.
         */
        public static bool IsValidAesKeySize(String algorithm, int size)
        {
            // The name goes through SymmetricIdOf, so any cipher name is accepted, not only AES;
            // an unknown name gives id -1, where only a size of 0 passes.
            bool valid = IsValidSymmetricSize(SymmetricIdOf(algorithm), size);
            return valid;
        }

        public static bool IsValidSymmetricSize(int id, int size)
        {
            // Each id sets a minimum, a maximum and a step, where step 0 means any size in range
            // passes. Unlisted ids, -1 included, keep 0 for all three, so only size 0 passes for
            // them.
            int min = 0;
            int max = 0;
            int step = 0;
            if (id == 0 || id == 15)
            {
                min = 128;
                max = 128;
                step = 0;
            }
            else
            {
                if (id == 1)
                {
                    min = 64;
                    max = 64;
                    step = 0;
                }
                else
                {
                    if (id == 6)
                    {
                        min = 64;
                        max = 64;
                        step = 0;
                    }
                    else
                    {
                        if (id == 8)
                        {
                            min = 64;
                            max = 64;
                            step = 0;
                        }
                        else
                        {
                            if (id == 7)
                            {
                                // These rc4 limits are set but never used, because the final test
                                // accepts id 7 whatever the size.
                                min = 8;
                                max = 2048;
                                step = 8;
                            }
                            else
                            {
                                if (id == 2)
                                {
                                    min = 64;
                                    max = 64;
                                    step = 0;
                                }
                                else
                                {
                                    if (id == 4)
                                    {
                                        min = 64;
                                        max = 64;
                                        step = 0;
                                    }
                                    else
                                    {
                                        if (id == 5)
                                        {
                                            min = 128;
                                            max = 128;
                                            step = 0;
                                        }
                                        else
                                        {
                                            if (id == 3)
                                            {
                                                min = 64;
                                                max = 64;
                                                step = 0;
                                            }
                                            else
                                            {
                                                if (id == 9)
                                                {
                                                    min = 64;
                                                    max = 64;
                                                    step = 0;
                                                }
                                                else
                                                {
                                                    if (id == 10)
                                                    {
                                                        min = 64;
                                                        max = 64;
                                                        step = 0;
                                                    }
                                                    else
                                                    {
                                                        if (id == 11)
                                                        {
                                                            // xxtea (id 11) accepts 64 bits and above in
                                                            // multiples of 32, such as 96 or 128, with no upper
                                                            // bound below int.MaxValue.
                                                            min = 64;
                                                            max = Int32.MaxValue;
                                                            step = 32;
                                                        }
                                                        else
                                                        {
                                                            if (id == 12)
                                                            {
                                                                // rijndael (id 12) accepts 128, 192 or 256. All the
                                                                // aes ids and aes-gcm accept only 128.
                                                                min = 128;
                                                                max = 256;
                                                                step = 64;
                                                            }
                                                            else
                                                            {
                                                                if (id == 13)
                                                                {
                                                                    min = 512;
                                                                    max = 512;
                                                                    step = 0;
                                                                }
                                                                else
                                                                {
                                                                    if (id == 16)
                                                                    {
                                                                        min = 512;
                                                                        max = 512;
                                                                        step = 0;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (id == 14)
                                                                        {
                                                                            min = 512;
                                                                            max = 512;
                                                                            step = 0;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bool valid;
            // rc4, chacha20, chacha20-poly1305 and salsa20 are accepted for any size, the limits
            // set above for them included.
            if (id == 7 || id == 13 || id == 16 || id == 14)
            {
                valid = true;
            }
            else
            {
                // For example aes (id 0) with 128 gives true and with 96 gives false; xxtea with
                // 100 fails because 100 % 32 is 4.
                valid = size >= min && size <= max && (step == 0 || size % step == 0);
            }
            bool check = valid;
            if (!check)
            {
                return false;
            }
            return true;
        }

        /* Indicates whether the specified key size for the symmetric algorithm is supported.
         * @param size Key size in bits.
         * @param algo Symmetric algorithm.
         * @return True if the specified symmetric algorithm is supported; false otherwise.
         */
        public static bool IsValidSymmetricKeyBits(String algorithm, int bits)
        {
            bool valid = IsValidSymmetricKeyBitsOf(SymmetricIdOf(algorithm), bits);
            return valid;
        }

        /// <summary>
        /// The key-bit limits are set per id like the block check, but every id is range-checked
        /// here; unlisted ids accept only 0 bits.
        /// </summary>
        public static bool IsValidSymmetricKeyBitsOf(int id, int bits)
        {
            int min = 0;
            int max = 0;
            int step = 0;
            if (id == 0 || id == 12)
            {
                min = 128;
                max = 256;
                step = 64;
            }
            else
            {
                if (id == 15)
                {
                    // aes-gcm (15) allows 128 to 256 in steps of 8, so 136 passes, while aes (0)
                    // and rijndael (12) allow only 128, 192 and 256.
                    min = 128;
                    max = 256;
                    step = 8;
                }
                else
                {
                    if (id == 1)
                    {
                        min = 64;
                        max = 64;
                        step = 0;
                    }
                    else
                    {
                        if (id == 6)
                        {
                            min = 128;
                            max = 128;
                            step = 0;
                        }
                        else
                        {
                            if (id == 8)
                            {
                                // For rc2, rc4, cast5 and blowfish, CryptoSettings.C lowers the
                                // minimum from 112 bits to 8, 8, 40 and 32 respectively.
                                min = CryptoSettings.C ? 8 : 112;
                                max = 128;
                                step = 8;
                            }
                            else
                            {
                                if (id == 7)
                                {
                                    min = CryptoSettings.C ? 8 : 112;
                                    max = 2048;
                                    step = 8;
                                }
                                else
                                {
                                    if (id == 2)
                                    {
                                        min = 128;
                                        max = 192;
                                        step = 64;
                                    }
                                    else
                                    {
                                        if (id == 4)
                                        {
                                            // Blowfish uses step 1, so any bit count from the
                                            // minimum to 448 passes, for example 200.
                                            min = CryptoSettings.C ? 32 : 112;
                                            max = 448;
                                            step = 1;
                                        }
                                        else
                                        {
                                            if (id == 5)
                                            {
                                                min = 128;
                                                max = 256;
                                                step = 8;
                                            }
                                            else
                                            {
                                                if (id == 3)
                                                {
                                                    min = CryptoSettings.C ? 40 : 112;
                                                    max = 128;
                                                    step = 8;
                                                }
                                                else
                                                {
                                                    // tea, xtea and xxtea all take exactly 128 bits;
                                                    // chacha20 and chacha20-poly1305 take exactly 256.
                                                    if (id == 9 || id == 10 || id == 11)
                                                    {
                                                        min = 128;
                                                        max = 128;
                                                        step = 0;
                                                    }
                                                    else
                                                    {
                                                        if (id == 13 || id == 16)
                                                        {
                                                            min = 256;
                                                            max = 256;
                                                            step = 0;
                                                        }
                                                        else
                                                        {
                                                            // salsa20 (14) accepts 128 or 256, since the step of
                                                            // 128 excludes 192.
                                                            if (id == 14)
                                                            {
                                                                min = 128;
                                                                max = 256;
                                                                step = 128;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Step 0 skips the multiple test. 3DES with 192 passes because 192 % 64 is 0, and with
            // 160 it fails.
            bool check = bits >= min && bits <= max && (step == 0 || bits % step == 0);
            if (!check)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty array or one already of the right length comes back as the same object, not a
        /// copy. Shorter input is zero-padded at the front and longer input keeps its last bytes,
        /// as RsaDecryptOaep and VerifyCore use under FIPS.
        /// </summary>
        public static byte[] PadOrTrimBytes(int length, byte[] data)
        {
            byte[] adjusted;
            // An empty array is returned as is even when length is larger, so an empty ciphertext
            // or signature reaches the provider empty. A null array throws here.
            bool check = !(data.Length == 0);
            if (!check)
            {
                adjusted = data;
            }
            else
            {
                check = !(data.Length == length);
                if (!check)
                {
                    adjusted = data;
                }
                else
                {
                    // check is true when data is longer, which goes to trimming; shorter data is
                    // padded.
                    check = data.Length >= length;
                    if (!check)
                    {
                        byte[] padded = new byte[length];
                        // With length 4, {1, 2} becomes {0, 0, 1, 2}.
                        Array.Copy(data, 0, padded, length - data.Length, data.Length);
                        adjusted = padded;
                    }
                    else
                    {
                        byte[] trimmed = new byte[length];
                        // With length 4, {9, 1, 2, 3, 4} becomes {1, 2, 3, 4}; the leading bytes
                        // are dropped whether or not they are zero.
                        Array.Copy(data, data.Length - length, trimmed, 0, length);
                        adjusted = trimmed;
                    }
                }
            }

            byte[] result = adjusted;
            return result;
        }
    }
}
