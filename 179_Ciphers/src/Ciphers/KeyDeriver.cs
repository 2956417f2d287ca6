/*
 * Derives byte keys from a hash-algorithm name, password text and salt. KeyDeriver pads the salt
 * and password into 64-byte multiples and hashes them behind a 64-byte diversifier block,
 * repeating the hash over several iterations. It then folds each digest back into the input before
 * the next block, in the style of the PKCS #12 derivation; its three public derivations differ
 * only in the diversifier byte. DerivedKeyStream instead hashes a seed followed by a big-endian
 * 32-bit counter and joins the digests until the requested length is filled. Both classes read
 * settings that their setters overwrite, so setters must run before deriving.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace Ciphers {
    internal sealed class KeyDeriver {
        /// <summary>
        /// Name handed to HashPipeline.CreateHash in Derive; the constructor sets a default and
        /// SetPassword replaces it.
        /// </summary>
        private string hashName;

        /// <summary>
        /// Holds the password text and salt that Derive and GetPasswordBytes read; SetSaltText and
        /// SetSalt write into it.
        /// </summary>
        private LengthHelper.Credentials credentials;

        public void SetPassword(string value) {
            hashName = value;
        }

        public void SetSaltText(string value) {
            credentials.Password = value;
        }

        public void SetSalt(byte[] value) {
            credentials.Salt = value;
        }

        /// <summary>
        /// Derives with a diversifier of 64 bytes all equal to 1; the other two public methods
        /// repeat this with 2 and 3, so the same settings give a different output for each.
        /// </summary>
        public byte[] DeriveKeyBlock(int iterations, int length) {
            byte[] diversifier = new byte[64];
            for (int index = 0; index < 64; index++) {
                diversifier[index] = (byte) 1;
            }
            return Derive(iterations, diversifier, length);
        }

        public byte[] DeriveKeyBlockFromSalt(int iterations, int length) {
            byte[] diversifier = new byte[64];
            for (int index = 0; index < 64; index++) {
                diversifier[index] = (byte) 2;
            }
            return Derive(iterations, diversifier, length);
        }

        public byte[] DeriveKeyBlockChained(int iterations, int length) {
            byte[] diversifier = new byte[64];
            for (int index = 0; index < 64; index++) {
                diversifier[index] = (byte) 3;
            }
            return Derive(iterations, diversifier, length);
        }

        /// <summary>
        /// Builds input as the expanded salt followed by the expanded password, then produces one
        /// digest per block and returns the first length bytes of their concatenation.
        /// </summary>
        private byte[] Derive(int iterations, byte[] diversifier, int length) {
            HashAlgorithm hash = HashPipeline.CreateHash<string>(hashName, 333, 306) as HashAlgorithm;
            int hashLength = ScaledInt.GetHashSize<HashAlgorithm>(hash, 120, 60) / 8;

            byte[] saltBlock;
            // A null or empty salt contributes nothing; otherwise an 8-byte salt gives 64 * 1 = 64
            // bytes, filled with the salt repeated eight times, and a 70-byte salt gives 128
            // bytes.
            if (credentials.Salt != null && credentials.Salt.Length != 0) {
                saltBlock = new byte[64 * (int) CoreHelpers.RoundUp(credentials.Salt.Length / 64d, 'ʓ', 'ʥ')];
                for (int index = 0; index < saltBlock.Length; index++) {
                    saltBlock[index] = credentials.Salt[index % credentials.Salt.Length];
                }
            } else {
                saltBlock = (byte[]) (object) SettingNode.EmptyBuffer;
            }

            byte[] passwordBytes = GetPasswordBytes();
            byte[] passwordBlock;
            // The password bytes are expanded the same way as the salt, so input stays a whole
            // number of 64-byte chunks, which the carry loop below depends on.
            if (passwordBytes != null && passwordBytes.Length != 0) {
                passwordBlock = new byte[64 * (int) CoreHelpers.RoundUp(passwordBytes.Length / 64d, 'ǈ', 'Ǿ')];
                for (int index = 0; index < passwordBlock.Length; index++) {
                    passwordBlock[index] = passwordBytes[index % passwordBytes.Length];
                }
            } else {
                passwordBlock = (byte[]) (object) SettingNode.EmptyBuffer;
            }

            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.AppendAll(saltBlock);
            buffer.AppendAll(passwordBlock);
            byte[] input = (byte[]) (object) buffer.ToArray();
            // For length 24 and a 20-byte digest, 24 / 20 = 1.2 rounds up to 2 blocks, giving 40
            // bytes before the final slice.
            int blockCount = (int) CoreHelpers.RoundUp((double) length / (double) hashLength, 'ˠ', '˖');

            byte[] result = (byte[]) (object) SettingNode.EmptyBuffer;
            for (int block = 0; block < blockCount; block++) {
                // Resetting the hash keeps state from the previous block or round from leaking
                // into this digest.
                Sha224Core.InitializeHash<HashAlgorithm>(hash, '˷', 657);
                // The diversifier is hashed ahead of the input; its output buffer is the
                // diversifier itself, which receives the same bytes back.
                ChecksumProcessor2.HashBlock<HashAlgorithm>(hash, diversifier, 0, diversifier.Length, diversifier, 0, 975, 'ξ');
                DecryptTransform.ComputeFinalBlock<HashAlgorithm>(hash, input, 0, input.Length, 345, 281);
                byte[] digest = (byte[]) (object) CryptoHelper2.GetHashValue(hash);
                // With iterations at 1 or less only the first digest is used; with 3 the digest is
                // re-hashed twice more.
                for (int round = 1; round < iterations; round++) {
                    Sha224Core.InitializeHash<HashAlgorithm>(hash, '̋', 877);
                    digest = (byte[]) (object) BlowfishEncryptor.ComputeHashBytes<HashAlgorithm>(hash, digest, 828, 879);
                }

                byte[] digestBlock = new byte[64];
                for (int index = 0; index < digestBlock.Length; index++) {
                    digestBlock[index] = digest[index % digest.Length];
                }

                // Each 64-byte chunk of input is treated as a big-endian number and gets
                // digestBlock plus 1 added, since carry starts at 1; the carry past the first byte
                // is dropped, so the sum wraps at 64 bytes. This changes input for the next block.
                for (int chunk = 0; chunk < input.Length / 64; chunk++) {
                    int carry = 1;
                    for (int position = 63; position >= 0; position--) {
                        carry += (input[chunk * 64 + position] & 255) + (digestBlock[position] & 255);
                        input[chunk * 64 + position] = (byte) carry;
                        carry >>= 8;
                    }
                }

                // Appends this block's digest after the previous ones, so result grows by
                // hashLength each block.
                byte[] previous = (byte[]) (object) ByteConverter.Duplicate(result);
                result = new byte[previous.Length + digest.Length];
                GeneralHelpers.CopyArray(previous, 0, result, 0, previous.Length);
                GeneralHelpers.CopyArray(digest, 0, result, previous.Length, digest.Length);
            }

            buffer = new ByteBuffer2();
            buffer.AppendAll(result);
            // Cuts the joined digests down to exactly length bytes.
            return (byte[]) (object) buffer.Slice(0, length);
        }

        private byte[] GetPasswordBytes() {
            // An empty password yields no bytes, so the password block in Derive is empty too.
            if (LengthHelper.GetLength<string>(credentials.Password, 955, 914) == 0) {
                return (byte[]) (object) SettingNode.EmptyBuffer;
            }
            // Sized at two bytes per character plus two extra bytes, which start zero and stay
            // after the encoded text.
            byte[] bytes = new byte[(LengthHelper.GetLength<string>(credentials.Password, 558, 519) + 1) * 2];
            EncodingResolver.ResolveEncoding(661, 665).GetBytes(credentials.Password, 0, LengthHelper.GetLength<string>(credentials.Password, 273, 312), bytes, 0);
            return bytes;
        }

        public KeyDeriver() {
            credentials = new LengthHelper.Credentials();
            // Defaults come from the string table; the salt starts as an empty array, so Derive
            // skips it until SetSalt supplies one.
            hashName = StringTable.DecodeString(1115148169, 1, (string) null);
            System.Collections.IEnumerable passwordText = StringTable.DecodeString(1115147802, 8, (string) null);
            credentials.Password = (object) passwordText as string;
            object salt = (object) new byte[0];
            credentials.Salt = salt as byte[];
        }

        [System.Security.SecuritySafeCritical]
        static KeyDeriver() {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static void EnterLock<T0>(T0 target, ref bool lockTaken, char e, short h) {
            Monitor.Enter((object) target, ref lockTaken);
        }

        [System.Security.SecuritySafeCritical]
        internal static void SeekStream<T0>(T0 stream, long position, short e, char h) where T0 : Stream {
            stream.Position = position;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetControlMargin<T0>(T0 control, Padding margin, char e, int h) where T0 : Control {
            control.Margin = margin;
        }
    }

    internal sealed class DerivedKeyStream : PayloadProcessor {
        public DerivedKeyStream() {
            Tag = StringTable2.DecodeString(1617502824, typeof (Sha256Hash), 2);
        }

        public void SetBasePassword(string value) {
            if (value == null) {
                throw new ArgumentNullException(CertificateSlot.ResolveString(9L, 5, 417225636));
            }
            Tag = value;
        }

        /// <summary>
        /// Returns length bytes formed from hash(seed || counter) for counter 0, 1, 2 and so on,
        /// with the hash chosen by Tag.
        /// </summary>
        public override byte[] Process(byte[] seed, int length) {
            if (seed == null) {
                throw new ArgumentNullException(StringDecoder.DecodeString(657493280, typeof (NameSet), 0));
            }
            // A length of 0 passes both checks and returns an empty array without hashing
            // anything.
            if (length < 0) {
                throw new Exception(SecureBlobLoader.DecodeString(0, 1889561637, ']'));
            }

            byte[] output = new byte[length];
            HashAlgorithm hash = (HashAlgorithm) (object) CryptoHelper2.CreateHashAlgorithm(Tag);
            byte[] counterBytes = new byte[4];
            int hashLength = CryptoHelper2.GetHashSize(hash) / 8;
            int counter = 0;
            // For length 50 and a 32-byte digest, counter 0 fills bytes 0 to 31 and counter 1
            // supplies the 18 bytes for 32 to 49.
            for (int offset = 0; offset < length; offset += hashLength) {
                counterBytes[0] = (byte) (counter >> 24);
                counterBytes[1] = (byte) (counter >> 16);
                counterBytes[2] = (byte) (counter >> 8);
                counterBytes[3] = (byte) counter;

                byte[] scratch = new byte[seed.Length];
                // The seed is fed as a non-final block; scratch only receives the copied input and
                // is not used.
                ChecksumProcessor2.HashBlock<HashAlgorithm>(hash, seed, 0, seed.Length, scratch, 0, 260, 'ŵ');
                DecryptTransform.ComputeFinalBlock<HashAlgorithm>(hash, counterBytes, 0, 4, 415, 479);
                byte[] digest = (byte[]) (object) CryptoHelper2.GetHashValue(hash);

                if (hashLength > length - offset) {
                    GeneralHelpers.CopyArray(digest, 0, output, offset, length - offset);
                } else {
                    GeneralHelpers.CopyArray(digest, 0, output, offset, hashLength);
                }

                // Resetting after each digest lets the next counter value start from a fresh hash
                // state.
                Sha224Core.InitializeHash<HashAlgorithm>(hash, 'ȥ', 579);
                counter++;
            }
            return output;
        }

        [System.Security.SecuritySafeCritical]
        static DerivedKeyStream() {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static DateTimeFormatInfo InvariantFormat(short b, char c) {
            return DateTimeFormatInfo.InvariantInfo;
        }

        /// <summary>
        /// Plain holder; its constructor assigns nothing, so salt, password and algorithm start
        /// null, iterations and hashSize zero and isFinal false.
        /// </summary>
        internal sealed class KeyParameters {
            internal byte[] salt;

            internal string password;

            internal int iterations;

            internal int hashSize;

            internal MelmeTro.core.j2cs.JavaVector algorithm;

            internal bool isFinal;

            internal KeyParameters() {
            }
        }
    }
}
