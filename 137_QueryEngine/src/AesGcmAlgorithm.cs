/*
 * Describes an AES cipher and creates transform objects that encrypt while producing an
 * authentication tag, or decrypt while checking one. Each GcmEncryptor or GcmDecryptor owns a
 * private GcmContext, which GcmEngine.SetupContext fills from the key, nonce, additional
 * authenticated data and tag length in bits. ProcessBlocks passes whole 16-byte blocks to
 * GcmEngine.ProcessFullBlocks. TransformFinalBlock hands the rest to GcmEngine.FinalizeData, which
 * also yields the tag. Additional authenticated data enters only at construction or Initialize,
 * and the final call must come after every full block.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine
{
    // AES-based authenticated encryption algorithm creating tag-producing
    // encryptors and tag-checking decryptors.
    internal class AesGcmAlgorithm : GcmCipher
    {
        public AesGcmAlgorithm()
            : base()
        {
            // Block size is fixed at 128 bits, and keys may be 128, 192 or 256 bits: the range 128
            // to 256 in steps of 64.
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            i = new KeySizes[] { new KeySizes(8, 128, 8) };

            // With the default 256-bit key, GenerateKey draws 32 bytes; block and feedback sizes
            // default to 128 bits.
            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            Q(96);
        }

        public override IGcmTransform CreateEncryptor(byte[] key, byte[] iv, byte[] aad)
        {
            // C() is passed as the last setup argument, which SetupContext divides by 8 to get the
            // tag length in bytes, while FeedbackSizeValue goes to the base transform.
            IGcmTransform result = new GcmEncryptor(key, iv, aad, C(), FeedbackSizeValue);

            return result;
        }

        public override IGcmTransform CreateDecryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag)
        {
            // Wired the same way as the encryptor, except that the expected tag is stored in the
            // context before setup so that TransformFinalBlock can compare against it.
            IGcmTransform result = new GcmDecryptor(key, iv, aad, tag, C(), FeedbackSizeValue);

            return result;
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default of 256 gives a 32-byte key.
            Ea(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // Produces an 11-byte nonce. GcmEngine needs 1 to 15 bytes, because ComputeNonceBlock
            // sets a bit in the byte just before the nonce inside a 16-byte block.
            Z(CryptoHelper.GenerateRandomBytes(11));
        }
        /// <summary>
        /// Holds the mutable state of one transform. SetupContext reallocates or fully overwrites
        /// every running field, so Initialize can reuse a context.
        /// </summary>
        internal sealed class GcmContext
        {
            public bool Encrypting = false;           // Whether we are doing encryption or decryption.
            public byte[] Tag = null;          // tag

            /// <summary>
            /// SetupContext replaces this with the tag length in bits divided by 8; for example, 96
            /// bits gives 12.
            /// </summary>
            public int TagSize = 12;       // tag length in bytes
            public uint[] ForwardKeys = null;          // AES key schedule
            public uint[] InverseKeys = null;          // AES inverse key schedule, a copy of the forward one when encrypting
            public int RoundCount = 0;       // round parameter for AES operation

            /// <summary>
            /// Holds the encryption of a zero block under ForwardKeys. It is doubled into
            /// CounterBlock and used as the offset step for a short final block.
            /// </summary>
            public byte[] HashKey = null;
            /// <summary>
            /// Holds the double of HashKey, which is XORed into the tag input in FinalizeData.
            /// </summary>
            public byte[] CounterBlock = new byte[16];
            /// <summary>
            /// Holds a growing table of 16-byte entries, each the double of the one before. A block
            /// whose index has n trailing zero bits uses entry n.
            /// </summary>
            public ByteBuffer Ghasher = null;
            /// <summary>
            /// Holds 24 bytes: the encrypted nonce block plus 8 bytes of neighbour XORs, so
            /// ShiftInitialCounter can read 16 bytes at any bit offset up to 63.
            /// </summary>
            public byte[] TempBlock = new byte[24];
            public byte[] ShiftedBlock = new byte[16];
            /// <summary>
            /// Holds the running data offset. It starts as ShiftedBlock and is XORed with a table
            /// entry before each block.
            /// </summary>
            public byte[] Keystream = new byte[16];
            /// <summary>
            /// Holds the checksum of plaintext blocks, which FinalizeData turns into the tag.
            /// </summary>
            public byte[] TagAccumulator = null;
            /// <summary>
            /// Holds the sum of the enciphered additional data blocks, which is XORed into the tag
            /// at the end.
            /// </summary>
            public byte[] EncryptedCounter = null;

            // The following are used for accumulating and processing the additional authentication data.
            public byte[] GhashInput = null;
            /// <summary>
            /// Holds up to 16 pending additional data bytes; BufferedCount gives how many are
            /// valid.
            /// </summary>
            public byte[] GhashBuffer = null;
            /// <summary>
            /// Serves as scratch for ProcessFullBlocks and for building the first table entry in
            /// SetupContext.
            /// </summary>
            public byte[] BlockBuffer = new byte[16];
            public int BufferedCount = 0;    // how many bytes of additional authentication data contained in the data buffer.

            /// <summary>
            /// Both indexes are incremented before use, so the first block has index 1 and
            /// CountTrailingZeros never sees 0.
            /// </summary>
            public long AadBlockIndex = 0;              // count of additional authentication data blocks
            public long DataBlockIndex = 0;               // count of data blocks
        }


        /// <summary>
        /// Encrypting transform; its tag becomes available through GetTag only after
        /// TransformFinalBlock.
        /// </summary>
        internal sealed class GcmEncryptor : BlockTransformBase, IGcmTransform, ICryptoTransform, IDisposable
        {
            private readonly byte[] key;

            private readonly GcmContext context = new GcmContext();

            internal GcmEncryptor(byte[] a, byte[] d, byte[] e, int f, int g)
                : base(d, 16, 16, CipherMode.CBC, PaddingMode.None, g)
            {
                ane = true;
                anf = true;
                ann = true;

                // The key is kept so that Initialize can rebuild the context for a new nonce
                // without being given the key again.
                key = a;

                GcmEngine.SetupContext(context, true, a, d, e, f);

            }

            public override void Initialize(byte[] a, byte[] d, int e)
            {
                // Restarts under the stored key with nonce a, additional data d and tag length e
                // in bits, replacing every running buffer and counter.
                GcmEngine.SetupContext(context, true, key, a, d, e);

            }

            override protected void ResetBuffer()
            {

            }

            //  To perform Encryption or Decryption with caller-provided buffers.
            protected override void ProcessBlocks(byte[] a, int d, int e, byte[] f, int g)
            {
                // Only whole 16-byte blocks of e are processed, so any tail must be held back for
                // TransformFinalBlock.
                GcmEngine.ProcessFullBlocks(context, a, d, e, f, g);
            }

            // Transforms the final data and computes the authentication tag.
            public override byte[] TransformFinalBlock(byte[] a, int d, int e)
            {
                // Works on a copy, leaving the caller's input untouched; FinalizeData encrypts b
                // in place and writes the tag into the freshly sized Tag.
                byte[] b = new byte[e];

                context.Tag = new byte[context.TagSize];

                Array.Copy(a, d, b, 0, e);
                GcmEngine.FinalizeData(context, b, context.Tag);

                byte[] result = b;
                return result;
            }

            // Returns authenticated tag.
            public byte[] GetTag()
            {
                // Returns null until TransformFinalBlock has run, because the encryptor never sets
                // Tag before then.
                byte[] result = context.Tag;
                return result;
            }

            /// <summary>
            /// Leaves the context unchanged; the encryptor's tag comes only from
            /// TransformFinalBlock.
            /// </summary>
            public void SetTag(byte[] a)
            {

            }
        }

        // To perform decryption with authentication check.
        internal sealed class GcmDecryptor : DecryptTransformBase, IGcmTransform, ICryptoTransform, System.IDisposable
        {
            private readonly byte[] key;

            private readonly GcmContext context = new GcmContext();

            internal GcmDecryptor(byte[] a, byte[] d, byte[] e, byte[] f, int g, int k)
                : base(d, 16, 16, CipherMode.CBC, PaddingMode.None, k)
            {
                ane = true;
                anf = true;
                ann = true;

                key = a;

                // The tag is stored before setup, and SetupContext never writes Tag, so the
                // expected tag survives setup.
                context.Tag = f;

                GcmEngine.SetupContext(context, false, a, d, e, g);

            }

            public override void Initialize(byte[] a, byte[] d, byte[] e, int f)
            {
                // Rebuilds under the stored key with nonce a, additional data d and tag length f
                // in bits; the expected tag already in the context is kept.
                GcmEngine.SetupContext(context, false, key, a, d, f);

            }

            override protected void ResetBuffer()
            {

            }

            //  To perform Encryption or Decryption with caller-provided buffers.
            protected override void ProcessBlocks(byte[] a, int d, int e, byte[] f, int g)
            {
                GcmEngine.ProcessFullBlocks(context, a, d, e, f, g);
            }

            // Decrypts the final data and verifies the authentication tag.
            public override byte[] TransformFinalBlock(byte[] a, int d, int e)
            {
                // Tag must be non-null here. An empty tag is refused unless the configured tag
                // length is zero.
                if (context.Tag.Length <= 0 && context.TagSize != 0)
                {
                    throw new CertificateException("Tag must be specified.");
                }

                string a2 = "Failed to decrypt: invalid cipher/tag.";
                // A tag of the wrong length, for example 16 bytes against a TagSize of 12, fails
                // with the same code and message as a mismatch.
                if (context.TagSize != context.Tag.Length)
                {
                    throw new CertificateException(2001, a2);
                }

                byte[] array = new byte[e];
                byte[] array2 = new byte[context.TagSize];

                Array.Copy(a, d, array, 0, e);
                // Decrypts the copy in place and recomputes the tag into array2 from the recovered
                // plaintext.
                GcmEngine.FinalizeData(context, array, array2);

                byte[] result;
                int diff = 0;
                // ORs together every byte difference, so the loop runs all TagSize iterations
                // wherever the first difference lies; diff ends nonzero when any byte differs.
                for (int i = 0; i < context.TagSize; i++)
                {
                    diff |= array2[i] ^ context.Tag[i];
                }
                if (diff != 0)
                {
                    // On a mismatch the decrypted bytes are discarded and never returned.
                    throw new CertificateException(2001, a2);
                }
                result = array;
                return result;
            }

            // To get authentication tag byte array.
            public byte[] GetTag()
            {
                byte[] result = context.Tag;
                return result;
            }

            /// <summary>
            /// Replaces the expected tag that TransformFinalBlock checks, so it must be called
            /// before that call.
            /// </summary>
            public void SetTag(byte[] a)
            {
                // Used for AEAD decryption.
                context.Tag = a;
            }
        }
    }
}
