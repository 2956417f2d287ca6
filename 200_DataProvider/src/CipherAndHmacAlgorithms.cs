/*
 * Provides an ElGamal-named public-key class whose ciphertexts are pairs of byte arrays built
 * around a padded message block. It also provides two factories that turn an algorithm name, key,
 * IV, mode, padding and an options string into a SymmetricAlgorithm and its encryptor or
 * decryptor. A counter-and-hash random byte generator keeps its state in two byte arrays that are
 * re-derived on instantiation and reseed. An HMAC base class streams input through an inner and an
 * outer hash, with thin subclasses for several hash names. IDEA-named classes pass a fixed key and
 * block size and a subkey schedule to shared cipher base classes.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security;
namespace DataProvider {
    /// <summary>
    /// Abstract contract for the ElGamal-named algorithm: decryption takes a two-element array of
    /// byte arrays and returns plain bytes, encryption does the reverse, and key material moves
    /// through ElGamalKeyParameters.
    /// </summary>
    internal abstract class ElGamalBase : System.Security.Cryptography.AsymmetricAlgorithm {
        public abstract byte[] DecryptData(byte[][] data);

        public abstract byte[][] EncryptData(byte[] data);

        public abstract ElGamalKeyParameters ExportParameters(bool includePrivate);

        public abstract void ImportParameters(ElGamalKeyParameters parameters);

        public override void FromXmlString(string xml) {
        }

        public override string ToXmlString(bool includePrivate) {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// Key material lives in four BigNumber2 fields that stay null until ImportParameters, or
    /// ExportParameters via GenerateKeyPair, fills them. Encryption and decryption test generator
    /// for null to tell whether parameters are set.
    /// </summary>
    internal sealed class ElGamalAlgorithm : ElGamalBase {
        public ElGamalAlgorithm() : this(false) {
        }

        private BigNumber2 modulus = null;
        private BigNumber2 generator = null;
        private BigNumber2 publicValue = null;
        private BigNumber2 privateValue = null;
        /// <summary>
        /// When true, ImportParameters checks the imported size against LegalKeySizesValue.
        /// </summary>
        private bool checkKeySize = false;

        public ElGamalAlgorithm(bool checkKeySize) {
            this.checkKeySize = checkKeySize;
            KeySizes[] sizes = new KeySizes[1];
            // Legal sizes run from 512 to 4096 bits in steps of 64, and the default size is 1024.
            sizes[0] = new KeySizes(512, 4096, 64);
            LegalKeySizesValue = sizes;
            KeySizeValue = 1024;
        }

        public override byte[] DecryptData(byte[][] data) {
            byte[] result = DecryptCore(data);
            return result;
        }

        public override byte[][] EncryptData(byte[] data) {
            byte[][] result = EncryptCore(data);
            return result;
        }

        /// <summary>
        /// Export on an instance with no parameters generates a new pair first, so calling it has a
        /// side effect. X is included only when includePrivate is true.
        /// </summary>
        public override ElGamalKeyParameters ExportParameters(bool includePrivate) {
            if (generator == null) {
                GenerateKeyPair();
            }

            ElGamalKeyParameters parameters = new ElGamalKeyParameters();
            parameters.P = ArrayUtil.bW(modulus);
            parameters.G = ArrayUtil.bW(generator);
            parameters.Y = ArrayUtil.bW(publicValue);
            if (includePrivate) {
                parameters.X = ArrayUtil.bW(privateValue);
            }

            return parameters;
        }

        /// <summary>
        /// P, G and Y must be present and P must give a nonzero d() value, otherwise
        /// CryptographicException is thrown before any field changes. X is optional, so a
        /// public-only key can encrypt but DecryptCore will refuse it.
        /// </summary>
        public override void ImportParameters(ElGamalKeyParameters parameters) {
            BigNumber2 p = null;
            // The assignment inside the condition keeps the parsed modulus in p for use below; the
            // && chain stops before later checks once one fails.
            bool valid = parameters.P != null && (p = new BigNumber2(1, parameters.P)).d() != 0 && parameters.G != null && parameters.Y != null;
            if (!valid) {
                throw new CryptographicException("Specified ElGamal parameters are invalid.");
            }

            if (checkKeySize && !ArrayUtil.RY(LegalKeySizesValue, p.o())) {
                ArrayUtil.qD(LegalKeySizesValue);
            }

            // KeySizeValue follows the imported modulus, and EncryptCore later uses it for the
            // ephemeral value size.
            KeySizeValue = p.o();
            modulus = p;
            generator = new BigNumber2(1, parameters.G);
            if (parameters.Y != null) {
                publicValue = new BigNumber2(1, parameters.Y);
            }

            if (parameters.X != null) {
                privateValue = new BigNumber2(1, parameters.X);
            }
        }

        public override string KeyExchangeAlgorithm {
            get {
                string name = null;
                return name;
            }
        }

        public override string SignatureAlgorithm {
            get {
                string name = "http://www.w3.org/2000/09/xmldsig#elgamal";
                return name;
            }
        }

        ~ElGamalAlgorithm() {
            Dispose(false);
        }

        protected override void Dispose(bool disposing) {
        }

        /// <summary>
        /// Reverses EncryptCore: the two ciphertext parts, the modulus and the private value give
        /// back a block, and the padding laid out by EncryptCore is then checked and stripped.
        /// </summary>
        private byte[] DecryptCore(byte[][] data) {
            if (data == null) {
                throw new ArgumentNullException("rgb");
            }

            // Exactly two parts are required, matching the two arrays EncryptCore returns.
            if (data.Length != 2) {
                throw new CryptographicException("Invlid ElGamal data.");
            }

            if (generator == null) {
                throw new CryptographicException("ElGamal parameters not set.");
            }

            if (privateValue == null) {
                throw new CryptographicException("Cannot decrypt without a private key.");
            }

            // Rounds o() up to whole bytes; for example 1024 gives 128 and 1020 also gives 128.
            int modulusLength = (modulus.o() + 7) / 8;
            BigNumber2 first = new BigNumber2(1, data[0]);
            BigNumber2 second = new BigNumber2(1, data[1]);
            BigNumber2 message = first.p(modulus.W(BigNumber2.fop).W(privateValue), modulus);
            message = message.q(second).lv(modulus);
            byte[] block = message.s();
            if (block.Length > modulusLength) {
                throw new CryptographicException("Invalid cipher text length.");
            }

            if (block[0] > 2) {
                string text = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
                throw new CryptographicException(text);
            }

            // The first zero byte at or after index 1 is taken as the separator between padding
            // and message.
            int index = 1;
            while (index < block.Length && block[index] != 0) {
                index++;
            }

            // A separator before index 9 is rejected, so at least eight nonzero bytes sit between
            // index 1 and the separator.
            if (index < 9) {
                throw new CryptographicException("Inadequate amount of padding in encrypted message.");
            }

            // Reaching the end without a zero means there is no separator and no message to
            // return.
            if (index == block.Length) {
                throw new CryptographicException("No delimiter between padding and encrypted data found.");
            }

            // Everything after the separator is the message; a 128-byte block with its separator
            // at index 107 yields 128 - 107 - 1 = 20 bytes.
            byte[] result = new byte[block.Length - index - 1];
            Array.Copy(block, index + 1, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Builds a block of modulusLength bytes laid out as 0, 2, nonzero padding, one zero
        /// separator, then the data. The block and an ephemeral value are then combined with the
        /// public key into two byte arrays.
        /// </summary>
        public byte[][] EncryptCore(byte[] data) {
            if (data == null) {
                throw new ArgumentNullException("rgb");
            }

            if (generator == null) {
                throw new CryptographicException("ElGamal parameters not set.");
            }

            int modulusLength = (modulus.o() + 7) / 8;
            // The limit keeps room for the two leading bytes, the separator and at least eight
            // padding bytes: with modulusLength 128, data can be up to 117 bytes, which leaves 128
            // - 117 - 3 = 8 padding bytes.
            if (data.Length > modulusLength - 11) {
                throw new CryptographicException("Message too long.");
            }

            // block[0] stays zero from the array's initial value.
            byte[] block = new byte[modulusLength];
            block[1] = 2;
            // ArrayUtil.l is given the span from index 2 of length modulusLength - data.Length -
            // 3, the same range the loop below walks.
            ArrayUtil.l(block, 2, modulusLength - data.Length - 3);
            // Zero bytes in the padding are turned into 1 so that DecryptCore's scan for the first
            // zero cannot stop inside the padding. For 128 bytes and 20 data bytes this covers
            // indices 2 to 106, and index 107 stays zero as the separator.
            for (int index = 2; index < modulusLength - data.Length - 1; index++) {
                if (block[index] == 0) {
                    block[index] = 1;
                }
            }

            // Data is right-aligned so that it ends at the last byte of the block.
            Array.Copy(data, 0, block, modulusLength - data.Length, data.Length);
            BigNumber2 message = new BigNumber2(1, block);
            BigNumber2 ephemeral = new BigNumber2(1, ArrayUtil.bp(KeySizeValue - 1));
            if (ephemeral.lP(modulus.W(BigNumber2.fop)) > 0) {
                ephemeral = new BigNumber2(1, ArrayUtil.bp(KeySizeValue - 1));
            }

            // result[0] depends only on the generator and the ephemeral value, while result[1]
            // combines the message block with a value derived from the public key and the same
            // ephemeral value; DecryptCore expects them in this order.
            byte[][] result = new byte[2][];
            result[0] = generator.p(ephemeral, modulus).s();
            BigNumber2 shared = publicValue.p(ephemeral, modulus);
            result[1] = message.q(shared).lv(modulus).s();
            return result;
        }

        /// <summary>
        /// Fills all four key fields: modulus and order come from the size-and-random constructors,
        /// the generator is redrawn until neither test value has d() equal to 1, and the private
        /// value is redrawn until lP against modulus.W(fop) is below zero. The public value is then
        /// derived from generator, private value and modulus.
        /// </summary>
        private void GenerateKeyPair() {
            Random random = new SecureRandom();
            int exponentBits = KeySizeValue - 1;
            bool retry;
            BigNumber2 order = new BigNumber2(exponentBits, 100, random);
            modulus = new BigNumber2(KeySizeValue, 100, random);
            do {
                generator = new BigNumber2(KeySizeValue / 2, random);
                BigNumber2 first = generator.p(new BigNumber2(2, random), modulus);
                BigNumber2 second = generator.p(order, modulus);
                retry = first.d() == 1 || second.d() == 1;
            }

            while (retry);
            do {
                privateValue = new BigNumber2(KeySizeValue, random);
                retry = privateValue.lP(modulus.W(BigNumber2.fop)) >= 0;
            }

            while (retry);
            publicValue = generator.p(privateValue, modulus);
        }

        /// <summary>
        /// Adapts RandomNumberGenerator to the System.Random API that the BigNumber2 constructors
        /// take.
        /// </summary>
        private sealed class SecureRandom : Random {
            private readonly RandomNumberGenerator source = RandomNumberGenerator.Create();

            protected override double Sample() {
                byte[] bytes = new byte[8];
                source.GetBytes(bytes);
                // The top 53 of 64 random bits are divided by 2^53, giving a double in [0, 1) with
                // full mantissa precision; for example, all ones gives (2^53 - 1) / 2^53.
                return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
            }

            /// <summary>
            /// Since Sample is below 1, the result is in [0, int.MaxValue).
            /// </summary>
            public override int Next() {
                return (int)(Sample() * int.MaxValue);
            }

            /// <summary>
            /// The range is computed in long so that a span such as int.MinValue to int.MaxValue
            /// does not overflow; for min 5 and max 10 the result is 5 plus floor(Sample * 5), so 5
            /// to 9.
            /// </summary>
            public override int Next(int minValue, int maxValue) {
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }

            /// <summary>
            /// Bytes come straight from the underlying generator instead of going through Sample.
            /// </summary>
            public override void NextBytes(byte[] buffer) {
                source.GetBytes(buffer);
            }
        }
    }
    /// <summary>
    /// Big-endian-style byte holders for the modulus P, generator G, public value Y and optional
    /// private value X, as read by ImportParameters and written by ExportParameters.
    /// </summary>
    internal sealed class ElGamalKeyParameters {
        public byte[] P = null;
        public byte[] G = null;
        public byte[] Y = null;
        public byte[] X = null;

        public ElGamalKeyParameters() {
        }
    }
    /// <summary>
    /// Builds an AES SymmetricAlgorithm from the platform provider if that type loaded, otherwise
    /// from Rijndael configured to 128-bit blocks. It then applies options, key, IV, mode and
    /// padding, and stores the matching transform.
    /// </summary>
    internal class AesProviderFactory : SymmetricTransformBase {
        public override void Initialize(string algorithmName, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options) {
            string name = algorithmName.ToLower();
            // The name is compared in lower case, so "AES" and "Aes" are accepted; any other name,
            // or having neither type available, throws.
            if (!name.Equals("aes") || AesProviderType == null && RijndaelType == null) {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithmName + "\" not supported.");
            }

            if (AesProviderType != null) {
                Algorithm = (SymmetricAlgorithm)Activator.CreateInstance(AesProviderType);
            } else {
                // Rijndael's block and feedback sizes are set to 128 bits so that it behaves with
                // AES block sizes.
                SymmetricAlgorithm rijndael = (SymmetricAlgorithm)Activator.CreateInstance(RijndaelType);
                rijndael.BlockSize = 128;
                rijndael.FeedbackSize = 128;
                Algorithm = rijndael;
            }

            // Each entry produced from options with the "," separator counts only if the "=" pass
            // yields exactly two parts; other entries are skipped silently.
            if (options.Length > 0) {
                string[] pairs = StringHelper.OF(options, ",");
                for (int index = 0; index < pairs.Length; index++) {
                    string[] pair = StringHelper.OF(pairs[index], "=");
                    if (pair.Length == 2) {
                        TextBuilder optionName = new TextBuilder();
                        TextBuilder optionValue = new TextBuilder();
                        optionName.C(pair[0]);
                        optionValue.C(pair[1]);
                        if (optionName.NK("BlockSize")) {
                            Algorithm.BlockSize = optionValue.K();
                        } else if (optionName.NK("FeedbackSize")) {
                            Algorithm.FeedbackSize = optionValue.K();
                        }
                    }
                }
            }

            // Options run before the IV is assigned because SymmetricAlgorithm checks IV length
            // against the current block size, so a BlockSize option must already be in effect.
            Algorithm.Key = key;
            // An empty IV leaves the algorithm's own IV in place.
            if (iv.Length > 0) {
                Algorithm.IV = iv;
            }

            // A zero mode or padding value, which matches no named member of either enum, leaves
            // the algorithm's default.
            if ((int)mode > 0) {
                Algorithm.Mode = mode;
            }

            if ((int)padding > 0) {
                Algorithm.Padding = padding;
            }

            IsEncrypting = decrypt;
            if (decrypt) {
                Transformer = Algorithm.CreateDecryptor();
            } else {
                Transformer = Algorithm.CreateEncryptor();
            }
        }

        /// <summary>
        /// Type.GetType returns null when the assembly-qualified type cannot be loaded, which is
        /// what the null checks in Initialize rely on.
        /// </summary>
        protected static readonly Type AesProviderType = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        private static readonly Type RijndaelType = Type.GetType("System.Security.Cryptography.RijndaelManaged, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
    }
    /// <summary>
    /// Chooses between managed ciphers and platform providers for "aes", "3des"/"tripledes" and
    /// "aes-gcm". It parses extra XTS options and passes them to an XtsCipherTransform when one is
    /// created.
    /// </summary>
    internal sealed class AesTransformFactory : AesProviderFactory {
        /// <summary>
        /// Both values lie beyond the named CipherMode members, and for AES either one selects
        /// AesCipher whenever ByteConstants.W() is true.
        /// </summary>
        private const CipherMode ManagedOnlyModeA = (CipherMode)6;
        private const CipherMode ManagedOnlyModeB = (CipherMode)7;

        public override void Initialize(string algorithmName, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options) {
            Algorithm = null;
            string name = algorithmName.ToLower();
            // A plain substring test, so the flag depends on the text appearing anywhere in
            // options.
            bool byteFeedback = options.Contains("FeedbackSize=8");
            bool useManaged;
            if (name.Equals("aes")) {
                // With W() true, AES goes to the managed AesCipher when the provider type is
                // missing, for CFB without byte feedback, for byte-feedback CFB with no padding,
                // for the two extra modes, or for zero padding. For example, CFB with
                // "FeedbackSize=8" and PKCS7 padding still uses the provider.
                useManaged = ByteConstants.W() && (AesProviderFactory.AesProviderType == null || mode == CipherMode.CFB && !byteFeedback || mode == CipherMode.CFB && byteFeedback && padding == PaddingMode.None || mode == ManagedOnlyModeA || mode == ManagedOnlyModeB || padding == PaddingMode.Zeros);
                if (useManaged) {
                    Algorithm = new AesCipher();
                } else {
                    Algorithm = (SymmetricAlgorithm)Activator.CreateInstance(AesProviderFactory.AesProviderType);
                }
            } else if (name.Equals("3des") || name.Equals("tripledes")) {
                // Triple DES follows the same CFB and zero-padding rules as AES but has no
                // missing-provider case, since TripleDESCryptoServiceProvider is referenced
                // directly.
                useManaged = ByteConstants.W() && (mode == CipherMode.CFB && !byteFeedback || mode == CipherMode.CFB && byteFeedback && padding == PaddingMode.None || padding == PaddingMode.Zeros);
                if (useManaged) {
                    Algorithm = new TripleDesCipher();
                } else {
                    Algorithm = new TripleDESCryptoServiceProvider();
                }
            } else if (name.Equals("aes-gcm") && ByteConstants.W()) {
                Algorithm = new AesGcmCipher();
            }

            if (Algorithm == null) {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithmName + "\" not supported.");
            }

            // Zero means "not given": both XTS values are applied to the transform only when they
            // end up positive.
            long initialTweak = 0L;
            int dataUnitLength = 0;
            if (options.Length > 0) {
                string[] pairs = StringHelper.OF(options, ",");
                for (int index = 0; index < pairs.Length; index++) {
                    string[] pair = StringHelper.OF(pairs[index], "=");
                    if (pair.Length == 2) {
                        TextBuilder optionName = new TextBuilder();
                        TextBuilder optionValue = new TextBuilder();
                        optionName.C(pair[0]);
                        optionValue.C(pair[1]);
                        if (optionName.NK("AESXTSInitialTweak")) {
                            initialTweak = optionValue.v();
                        } else if (optionName.NK("AESXTSDataUnitLength")) {
                            dataUnitLength = optionValue.K();
                        } else if (optionName.NK("BlockSize")) {
                            Algorithm.BlockSize = optionValue.K();
                        } else if (optionName.NK("FeedbackSize")) {
                            Algorithm.FeedbackSize = optionValue.K();
                        }
                    }
                }
            }

            // Algorithms derived from ISymmetricKeySetup receive key and IV through SetKey and Sy
            // instead of the Key and IV properties.
            if (Algorithm is ISymmetricKeySetup) {
                ((ISymmetricKeySetup)Algorithm).SetKey(key);
                if (iv.Length > 0) {
                    ((ISymmetricKeySetup)Algorithm).Sy(iv);
                }
            } else {
                Algorithm.Key = key;
                if (iv.Length > 0) {
                    Algorithm.IV = iv;
                }
            }

            if ((int)mode > 0) {
                Algorithm.Mode = mode;
            }

            if ((int)padding > 0) {
                Algorithm.Padding = padding;
            }

            IsEncrypting = decrypt;
            if (decrypt) {
                Transformer = Algorithm.CreateDecryptor();
            } else {
                Transformer = Algorithm.CreateEncryptor();
            }

            // The XTS settings can only be applied after the transform exists; for other
            // transforms they are parsed and ignored.
            if (Transformer is XtsCipherTransform) {
                if (initialTweak > 0L) {
                    ((XtsCipherTransform)Transformer).p(initialTweak);
                }

                if (dataUnitLength > 0) {
                    ((XtsCipherTransform)Transformer).q(dataUnitLength);
                }
            }
        }
    }
    /// <summary>
    /// Mutable holder of key, IV, tag, seed, counters and buffers. A new instance starts with null
    /// arrays, zero counters, Finished true and Index -1.
    /// </summary>
    internal sealed class CipherState {
        public byte[] Key = null;
        public byte[] Iv = null;
        public byte[] Tag = null;
        public byte[] Seed = null;
        public uint Flags = 0u;
        public int Round = 0;
        public bool Finished = true;
        public ulong LengthLow = 0ul;
        public ulong LengthHigh = 0ul;
        public ulong[] WordsA = null;
        public ulong[] WordsB = null;
        public byte[] Buffer = null;
        public uint[] StateWords = null;
        public int Offset = 0;
        public int Index = -1;

        public CipherState() {
        }
    }
    /// <summary>
    /// Random byte generator whose state is a seed-length value and a constant, both derived by
    /// HashDerive. It is lazily instantiated from CryptoRandom entropy and advanced after every
    /// request.
    /// </summary>
    internal sealed class HmacDrbgGenerator : RandomNumberGenerator {
        private static byte[] ZeroByte;
        private static byte[] OneByte;
        private HashAlgorithm hash;
        private int seedLength;
        private int entropyLength;
        private byte[] nonce;
        private byte[] personalization;
        private bool predictionResistance;
        private byte[] value;
        private byte[] constant;
        private long reseedCounter;
        private CryptoRandom entropySource = null;

        /// <summary>
        /// The hash comes from ArrayUtil.o("sha256"), the seed length is 440 bits (55 bytes), and
        /// each entropy draw is 32 bytes. Nonce and personalization stay null, so HashDerive skips
        /// them.
        /// </summary>
        public HmacDrbgGenerator() {
            hash = ArrayUtil.o("sha256");
            seedLength = 440;
            entropyLength = 32;
            nonce = null;
            personalization = null;
            predictionResistance = false;
            reseedCounter = 0L;
        }

        /// <summary>
        /// Zero bytes in the output are replaced by freshly generated nonzero bytes.
        /// </summary>
        public override void GetNonZeroBytes(byte[] data) {
            // Fills the whole buffer once, then redraws single bytes for every zero until it
            // becomes nonzero.
            GetBytes(data);
            byte[] single = new byte[1];
            for (int index = 0; index < data.Length; index++) {
                while (data[index] == 0) {
                    GetBytes(single);
                    data[index] = single[0];
                }
            }
        }

        public override void GetBytes(byte[] data) {
            Generate(data, null);
        }

        /// <summary>
        /// An empty buffer returns at once without instantiating. Otherwise the first call builds
        /// the state, and any failure, including the size check, surfaces as ArchiveException
        /// carrying only the original message.
        /// </summary>
        public void Generate(byte[] data, byte[] additionalInput) {
            if (data.Length != 0) {
                try {
                    if (entropySource == null) {
                        Instantiate();
                    }

                    GenerateCore(data, additionalInput);
                } catch (Exception ex) {
                    throw new ArchiveException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Setting entropySource first marks the generator as instantiated for later Generate
        /// calls.
        /// </summary>
        private void Instantiate() {
            entropySource = new CryptoRandom();
            byte[] entropy = GetEntropy();
            UpdateState(entropy, nonce, personalization, null);
        }

        /// <summary>
        /// Reseed derives a new state from the byte 1, the current value, fresh entropy and the
        /// optional additional input, which also resets reseedCounter to 1.
        /// </summary>
        private void Reseed(byte[] additionalInput) {
            byte[] entropy = GetEntropy();
            UpdateState(OneByte, value, entropy, additionalInput);
        }

        /// <summary>
        /// Output is produced from the current value before the value is updated, so the same bytes
        /// are never produced twice from one state. A single request may be up to 524288 bits,
        /// which is 65536 bytes.
        /// </summary>
        private void GenerateCore(byte[] data, byte[] additionalInput) {
            int bits = data.Length * 8;
            if (bits > 524288) {
                throw new CryptographicException("Invalid data length");
            }

            // Reseeding happens once the counter passes 2^48 or on every call when
            // predictionResistance is set, which the constructor leaves false.
            if (reseedCounter > 281474976710656L || predictionResistance) {
                Reseed(additionalInput);
            }

            byte[] prefix = new byte[1];
            // Additional input is mixed in by hashing the byte 2, value and the input, then adding
            // the hash result into value before output is generated.
            if (additionalInput != null) {
                prefix[0] = 2;
                hash.Initialize();
                hash.TransformBlock(prefix, 0, 1, null, 0);
                hash.TransformBlock(value, 0, value.Length, null, 0);
                hash.TransformFinalBlock(additionalInput, 0, additionalInput.Length);
                ArrayUtil.A(hash);
                AddInPlace(value, ArrayUtil.A(hash));
            }

            HashGen(data);
            // After output, value advances by the hash of the byte 3 and value, plus constant,
            // plus the low 32 bits of reseedCounter written big-endian, all as big-endian
            // additions.
            prefix[0] = 3;
            hash.Initialize();
            hash.TransformBlock(prefix, 0, 1, null, 0);
            hash.TransformFinalBlock(value, 0, value.Length);
            byte[] counter = new byte[4];
            counter[0] = (byte)(reseedCounter >> 24);
            counter[1] = (byte)(reseedCounter >> 16);
            counter[2] = (byte)(reseedCounter >> 8);
            counter[3] = (byte)reseedCounter;
            AddInPlace(value, ArrayUtil.A(hash));
            AddInPlace(value, constant);
            AddInPlace(value, counter);
            reseedCounter++;
        }

        /// <summary>
        /// Derives value from the four inputs, then constant from a zero byte and the new value;
        /// this order is needed because constant depends on value.
        /// </summary>
        private void UpdateState(byte[] first, byte[] second, byte[] third, byte[] fourth) {
            value = HashDerive(first, second, third, fourth);
            constant = HashDerive(ZeroByte, value, null, null);
            reseedCounter = 1L;
        }

        private byte[] GetEntropy() {
            byte[] entropy = new byte[entropyLength];
            entropySource.NextBytes(entropy);
            return entropy;
        }

        /// <summary>
        /// Hashes a copy of value, adding 1 to the copy after each block, so value itself is not
        /// changed here. For a 32-byte hash length and 40 requested bytes, blocks is 2: the passes
        /// copy 32 bytes, then 8, then 0.
        /// </summary>
        private void HashGen(byte[] data) {
            int length = data.Length;
            int hashLength = ArrayUtil.n(hash) / 8;
            int blocks = (length + hashLength - 1) / hashLength;
            byte[] counterValue = new byte[value.Length];
            Array.Copy(value, 0, counterValue, 0, value.Length);
            hash.Initialize();
            int offset = 0;
            for (int block = 0; block <= blocks; block++) {
                // The last partial block takes only the bytes still needed, so data is never
                // overrun.
                int count = hashLength + offset > length ? length - offset : hashLength;
                Array.Copy(hash.ComputeHash(counterValue), 0, data, offset, count);
                offset += count;
                AddInPlace(counterValue, OneByte);
            }
        }

        /// <summary>
        /// Produces seedLength / 8 = 55 bytes by hashing, for each block, a one-byte counter
        /// starting at 1, the 4-byte big-endian seedLength in bits, and each non-null input in
        /// order. With a 32-byte hash this takes two blocks of 32 and 23 bytes.
        /// </summary>
        private byte[] HashDerive(byte[] first, byte[] second, byte[] third, byte[] fourth) {
            byte counter = 1;
            int hashLength = ArrayUtil.n(hash) / 8;
            int blocks = (seedLength / 8 + hashLength - 1) / hashLength;
            int offset = 0;
            byte[] header = new byte[5];
            byte[] result = new byte[seedLength / 8];
            for (int block = 1; block <= blocks; block++) {
                header[0] = counter;
                header[1] = (byte)(seedLength >> 24);
                header[2] = (byte)(seedLength >> 16);
                header[3] = (byte)(seedLength >> 8);
                header[4] = (byte)seedLength;
                hash.Initialize();
                hash.TransformBlock(header, 0, 5, null, 0);
                if (first != null) {
                    hash.TransformBlock(first, 0, first.Length, null, 0);
                }

                if (second != null) {
                    hash.TransformBlock(second, 0, second.Length, null, 0);
                }

                if (third != null) {
                    hash.TransformBlock(third, 0, third.Length, null, 0);
                }

                if (fourth != null) {
                    hash.TransformBlock(fourth, 0, fourth.Length, null, 0);
                }

                int count = hashLength + offset > result.Length ? result.Length - offset : hashLength;
                // A zero-length range is passed only to finish the hash before its result is read.
                hash.TransformFinalBlock(ByteConstants.DefaultKey, 0, 0);
                Array.Copy(ArrayUtil.A(hash), 0, result, offset, count);
                offset += count;
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Adds addend into target as big-endian unsigned numbers with the addend aligned to the
        /// right end, and drops any carry out of the top byte. For example, {0x00, 0xFF} + {0x01}
        /// gives {0x01, 0x00}. The addend must not be longer than the target.
        /// </summary>
        private void AddInPlace(byte[] target, byte[] addend) {
            int carry = 0;
            int sum;
            for (int index = 1; index <= addend.Length; index++) {
                sum = (target[target.Length - index] & 255) + (addend[addend.Length - index] & 255) + carry;
                carry = sum > 255 ? 1 : 0;
                target[target.Length - index] = (byte)sum;
            }

            // Carries from the addend's span continue into the remaining higher-order bytes of
            // target.
            for (int index = addend.Length + 1; index <= target.Length; index++) {
                sum = (target[target.Length - index] & 255) + carry;
                carry = sum > 255 ? 1 : 0;
                target[target.Length - index] = (byte)sum;
            }
        }

        /// <summary>
        /// Single-byte prefixes 0 and 1 shared by all instances for state derivation and counter
        /// increments.
        /// </summary>
        static HmacDrbgGenerator() {
            ZeroByte = new byte[1];
            OneByte = new byte[1];
            OneByte[0] = 1;
        }
    }
    /// <summary>
    /// HMAC over a named hash: the key is padded to the hash's block size and XORed with 0x36 and
    /// 0x5C. Input is buffered in block-size chunks into the inner hash, and HashFinal feeds the
    /// inner result to the outer hash.
    /// </summary>
    internal abstract class HmacBase : KeyedHashAlgorithm {
        private string hashName;
        private byte[] innerPad;
        private byte[] outerPad;
        private bool hashing = false;
        private HashAlgorithm innerHash = null;
        private HashAlgorithm outerHash = null;
        private byte[] buffer = null;
        private int bufferCount = 0;
        private int blockSize = 64;

        /// <summary>
        /// The order matters: SetBlockSize allocates the pads, and InitializeHashes creates
        /// innerHash, which SetKeyBytes uses to shorten long keys.
        /// </summary>
        protected HmacBase(string algorithmName, byte[] key) {
            SetBlockSize(algorithmName);
            InitializeHashes(algorithmName);
            SetKeyBytes(key);
        }

        /// <summary>
        /// Names are matched through StringHelper.sj; SHA-384 and SHA-512 use 128-byte blocks and
        /// the others 64. Any other name throws before any hash is created.
        /// </summary>
        public void SetBlockSize(string name) {
            if (StringHelper.sj(name, "SHA1")) {
                blockSize = 64;
            } else if (StringHelper.sj(name, "SHA224")) {
                blockSize = 64;
            } else if (StringHelper.sj(name, "SHA256")) {
                blockSize = 64;
            } else if (StringHelper.sj(name, "SHA384")) {
                blockSize = 128;
            } else if (StringHelper.sj(name, "SHA512")) {
                blockSize = 128;
            } else if (StringHelper.sj(name, "MD5")) {
                blockSize = 64;
            } else if (StringHelper.sj(name, "RIPEMD160")) {
                blockSize = 64;
            } else {
                throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
            }

            innerPad = new byte[blockSize];
            outerPad = new byte[blockSize];
        }

        /// <summary>
        /// HashSizeValue and HashValue follow the outer hash, so HashFinal copies exactly
        /// HashSizeValue / 8 bytes.
        /// </summary>
        public void InitializeHashes(string name) {
            hashName = name;
            innerHash = CreateHashAlgorithm(hashName);
            outerHash = CreateHashAlgorithm(hashName);
            hashing = false;
            HashSizeValue = ArrayUtil.n(outerHash);
            HashValue = new byte[HashSizeValue / 8];
        }

        protected virtual HashAlgorithm CreateHashAlgorithm(string name) {
            HashAlgorithm algorithm = ArrayUtil.o(name);
            return algorithm;
        }

        public override byte[] Key {
            get {
                byte[] key = base.Key;
                return key;
            }

            set {
                SetKeyBytes(value);
            }
        }

        /// <summary>
        /// Rejected once hashing has started, so a key change mid-message cannot mix two keys;
        /// Initialize clears that flag.
        /// </summary>
        public void SetKeyBytes(byte[] key) {
            if (hashing) {
                throw new CryptographicException("Cannot set key once hashing has begun.");
            }

            // A null key becomes an empty key, so both pads hold only the 0x36 and 0x5C pattern.
            if (key == null) {
                KeyValue = new byte[0];
            } else if (key.Length > blockSize) {
                KeyValue = innerHash.ComputeHash(key);
            } else {
                KeyValue = (byte[])key.Clone();
            }

            // The pads are zeroed first so that bytes left from a previous longer key do not
            // remain.
            for (int index = 0; index < blockSize; index++) {
                innerPad[index] = 0;
                outerPad[index] = 0;
            }

            Array.Copy(KeyValue, 0, innerPad, 0, KeyValue.Length);
            Array.Copy(KeyValue, 0, outerPad, 0, KeyValue.Length);
            for (int index = 0; index < blockSize; index++) {
                innerPad[index] ^= 54;
                outerPad[index] ^= 92;
            }
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets the streaming state so that a new message, or a new key, can follow.
        /// </summary>
        public override void Initialize() {
            hashing = false;
            bufferCount = 0;
            innerHash.Initialize();
            outerHash.Initialize();
        }

        /// <summary>
        /// The first call starts the inner hash with the inner pad and allocates the block buffer.
        /// Input is then copied into the buffer, and each full block is passed to the inner hash.
        /// </summary>
        protected override void HashCore(byte[] array, int start, int size) {
            if (!hashing) {
                innerHash.Initialize();
                innerHash.TransformBlock(innerPad, 0, blockSize, innerPad, 0);
                buffer = new byte[blockSize];
                hashing = true;
            }

            int done = 0;
            // Example with a 64-byte block: 10 buffered bytes plus 100 new ones fill and flush one
            // block of 54, then leave 46 bytes buffered.
            while (done < size) {
                int count = Math.Min(buffer.Length - bufferCount, size - done);
                Array.Copy(array, start + done, buffer, bufferCount, count);
                bufferCount += count;
                done += count;
                if (bufferCount == buffer.Length) {
                    innerHash.TransformBlock(buffer, 0, buffer.Length, buffer, 0);
                    bufferCount = 0;
                }
            }
        }

        /// <summary>
        /// Finishes the inner hash with the buffered remainder, then hashes the outer pad followed
        /// by the inner digest. The returned array is HashValue itself, not a copy.
        /// </summary>
        protected override byte[] HashFinal() {
            innerHash.TransformFinalBlock(buffer, 0, bufferCount);
            bufferCount = 0;
            byte[] innerResult = ArrayUtil.A(innerHash);
            // The outer hash is reinitialized on every call so that each result depends only on
            // the current inner digest.
            outerHash.Initialize();
            outerHash.TransformBlock(outerPad, 0, blockSize, outerPad, 0);
            outerHash.TransformFinalBlock(innerResult, 0, innerResult.Length);
            Array.Copy(ArrayUtil.A(outerHash), 0, HashValue, 0, HashSizeValue / 8);
            byte[] result = HashValue;
            return result;
        }
    }
    /// <summary>
    /// Each subclass fixes the hash name passed to HmacBase; the parameterless constructor passes a
    /// null key, which SetKeyBytes turns into an empty key.
    /// </summary>
    internal sealed class HmacMd5 : HmacBase {
        public HmacMd5() : this(null) {
        }

        public HmacMd5(byte[] key) : base("MD5", key) {
        }
    }
    internal sealed class HmacRipemd160 : HmacBase {
        public HmacRipemd160() : this(null) {
        }

        public HmacRipemd160(byte[] key) : base("RIPEMD160", key) {
        }
    }
    internal sealed class HmacSha1 : HmacBase {
        public HmacSha1() : this(null) {
        }

        public HmacSha1(byte[] key) : base("SHA1", key) {
        }
    }
    internal sealed class HmacSha224 : HmacBase {
        public HmacSha224() : this(null) {
        }

        public HmacSha224(byte[] key) : base("SHA224", key) {
        }
    }
    internal sealed class HmacSha256 : HmacBase {
        public HmacSha256() : this(null) {
        }

        public HmacSha256(byte[] key) : base("SHA256", key) {
        }
    }
    internal sealed class HmacSha384 : HmacBase {
        public HmacSha384() : this(null) {
        }

        public HmacSha384(byte[] key) : base("SHA384", key) {
        }
    }
    internal sealed class HmacSha512 : HmacBase {
        public HmacSha512() : this(null) {
        }

        public HmacSha512(byte[] key) : base("SHA512", key) {
        }
    }
    /// <summary>
    /// Accepts only 128-bit keys and 64-bit blocks, and defaults to CBC with no padding and 64-bit
    /// feedback. Transforms copy the mode, padding and feedback values current when they are
    /// created.
    /// </summary>
    internal class IdeaAlgorithm : ISymmetricKeySetup {
        public IdeaAlgorithm() {
            KeySizes[] sizes = new KeySizes[1];
            sizes[0] = new KeySizes(128, 128, 0);
            LegalKeySizesValue = sizes;
            sizes = new KeySizes[1];
            sizes[0] = new KeySizes(64, 64, 0);
            LegalBlockSizesValue = sizes;
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
            ICryptoTransform transform = new IdeaDecryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
            return transform;
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
            ICryptoTransform transform = new IdeaEncryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
            return transform;
        }

        /// <summary>
        /// The key is 128 / 8 = 16 bytes from ArrayUtil.bp and goes through SetKey; the IV is 64 /
        /// 8 = 8 bytes through Sy.
        /// </summary>
        public override void GenerateKey() {
            this.SetKey(ArrayUtil.bp(KeySizeValue / 8));
        }

        public override void GenerateIV() {
            this.Sy(ArrayUtil.bp(BlockSizeValue / 8));
        }

        public override void SetKey(byte[] key) {
            base.SetKey(key);
        }
    }
    /// <summary>
    /// Holds 52 16-bit subkeys filled from the key by IdeaCipher.r at construction; GenerateSubkeys
    /// passes them with fiw to IdeaCipher.g.
    /// </summary>
    internal sealed class IdeaEncryptor : EncryptingCipherBase {
        private ushort[] subkeys = new ushort[52];

        /// <summary>
        /// Both 8s passed to the base are the 64-bit block size in bytes.
        /// </summary>
        internal IdeaEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
            IdeaCipher.r(key, subkeys);
            fir = true;
            fis = true;
        }

        protected override void GenerateSubkeys() {
            IdeaCipher.g(fiw, subkeys);
        }
    }
    /// <summary>
    /// Uses the same base arguments as the encryptor but picks its subkey schedule by mode.
    /// </summary>
    internal sealed class IdeaDecryptor : DecryptingCipherBase {
        private ushort[] subkeys = new ushort[52];

        internal IdeaDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
            // CFB and OFB run the block cipher in the same direction when decrypting, so they
            // reuse the encryptor's r schedule; the other modes use IdeaCipher.C.
            if (fiy == CipherMode.CFB || fiy == CipherMode.OFB) {
                IdeaCipher.r(key, subkeys);
            } else {
                IdeaCipher.C(key, subkeys);
            }

            fir = true;
            fis = true;
        }

        protected override void GenerateSubkeys() {
            IdeaCipher.g(fiw, subkeys);
        }
    }
}
