/*
 * Holds the QUIC packet protection material for one direction, all derived from one traffic
 * secret: the AEAD key and IV, the header protection key, a header protection encryptor, and an
 * AEAD CipherSuite for the negotiated cipher. Instances are built only through CreateFromSecret,
 * which expands the secret with the "quic key", "quic iv" and "quic hp" labels and picks AES or
 * ChaCha20 machinery from the cipher id. UpdateKeys derives the next generation with "quic ku"
 * while carrying over header protection. Encrypt and Decrypt load the nonce and associated data
 * into the suite before processing.
 */
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    /// Maintains key materials for QUIC packet encryption / decryption
    /// </summary>
    internal sealed class PacketKeys
    {
        /// <summary>
        /// Input secret
        /// </summary>
        public byte[] InitialSecret = ByteConstants.DefaultKey;

        /// <summary>
        /// Key
        /// </summary>
        public byte[] Key = ByteConstants.DefaultKey;

        /// <summary>
        /// IV
        /// </summary>
        public byte[] Iv = ByteConstants.DefaultKey;

        /// <summary>
        /// HP key
        /// </summary>
        public byte[] HeaderProtectionKey = ByteConstants.DefaultKey;

        /// <summary>
        /// The last packet number recorded through TlsHandshake.SetKeyPacketNumber; -1 means none
        /// has been recorded yet.
        /// </summary>
        public long lastPacketNumber = -1L;

        /// <summary>
        /// An encryptor keyed with HeaderProtectionKey, either AES in ECB mode or ChaCha20, set up
        /// in CreateFromSecret.
        /// </summary>
        private ICryptoTransform headerProtection = null;

        private CipherSuite cipherSuite = null;

        private PacketKeys()
        {
        }

        /// <summary>
        /// Computes HP sample with the data sample.
        /// </summary>
        /// <param name="sample">data sample</param>
        /// <returns>encrypted data</returns>
        public byte[] ComputeHeaderMask(byte[] sample)
        {
            // In FIPS compliance mode only ChaCha is refused; AES header protection is allowed.
            bool fipsMode = ByteConstants.AllowLegacyHash && this.cipherSuite.rb() == 4867;
            if (fipsMode)
            {
                throw new ArchiveException("ChaCha is not supported in FIPS compliance mode.");
            }

            // The ChaCha branch re-keys the header protection transform from the sample on every
            // call. It then encrypts five zero bytes instead of the sample.
            bool isChaCha = this.cipherSuite.rb() == 4867;
            if (isChaCha)
            {
                long counter = StringHelper.I(sample, 0, 4, true);
                byte[] nonce = StringHelper.yV(sample, 4, 12);
                ((ChaChaTransform)this.headerProtection).q(this.HeaderProtectionKey, nonce, counter);

                // The mask is the encryption of five zero bytes.
                sample = new byte[5];
            }

            // On the AES path the sample itself is encrypted with the ECB encryptor, and the
            // output is the mask.
            byte[] result = this.headerProtection.TransformFinalBlock(sample, 0, sample.Length);
            return result;
        }

        /// <summary>
        /// Performs encryption / decryption of QUIC packets.
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="associatedData">associated data</param>
        /// <param name="nonce">Nonce</param>
        /// <param name="tag">tag</param>
        /// <returns>encrypted data</returns>
        public byte[] Encrypt(byte[] data, byte[] associatedData, byte[] nonce, byte[] tag)
        {
            // The same suite instance serves every packet, so the nonce and associated data for
            // each packet are set just before processing.
            this.cipherSuite.j(nonce, associatedData, tag);
            byte[] result = this.cipherSuite.n(data);
            return result;
        }

        public byte[] Decrypt(byte[] data, byte[] associatedData, byte[] nonce)
        {
            // Decryption passes no tag to the suite.
            this.cipherSuite.j(nonce, associatedData, null);
            byte[] result = this.cipherSuite.B(data);
            return result;
        }

        public static PacketKeys CreateFromSecret(byte[] secret, CipherSuite suite)
        {
            PacketKeys keys = new PacketKeys();
            // A null suite means the Initial-level defaults: a 16-byte key, hash id 3, a 12-byte
            // IV and cipher 4865. These are the same values CreateAes128Suite uses.
            int keySize = (suite == null) ? 16 : suite.Y();
            int hash = (suite == null) ? 3 : suite.ri();
            int ivSize = (suite == null) ? 12 : suite.T();
            keys.InitialSecret = secret;
            keys.Key = PacketKeys.ExpandLabel(hash, secret, "quic key", keySize);
            keys.Iv = PacketKeys.ExpandLabel(hash, secret, "quic iv", ivSize);
            keys.HeaderProtectionKey = PacketKeys.ExpandLabel(hash, secret, "quic hp", keySize);
            int cipherId = (suite == null) ? 4865 : suite.rb();
            // 4865 and 4866 are the two AES-GCM suites built below, and 4867 is the
            // ChaCha20-Poly1305 suite. Any other id throws error 202.
            bool notAes = cipherId != 4865 && cipherId != 4866;
            PacketKeys result;
            if (notAes)
            {
                bool isChaCha = cipherId == 4867;
                if (isChaCha)
                {
                    SymmetricAlgorithm symmetricAlgorithm = ArrayUtil.r("chacha20");
                    symmetricAlgorithm.KeySize = keySize * 8;
                    symmetricAlgorithm.Key = keys.HeaderProtectionKey;
                    keys.headerProtection = symmetricAlgorithm.CreateEncryptor();
                    keys.cipherSuite = PacketKeys.CreateChaChaSuite();
                    keys.cipherSuite.U(keys.Key, ByteConstants.DefaultKey);
                    result = keys;
                    return result;
                }

                throw new ArchiveException(202, "Unsupported cipher: " + suite.re());
            }
            else
            {
                SymmetricAlgorithm symmetricAlgorithm2 = ArrayUtil.r("AES");
                // Header protection encrypts a single block, so ECB with no chaining is used.
                symmetricAlgorithm2.Mode = CipherMode.ECB;
                symmetricAlgorithm2.KeySize = keySize * 8;
                symmetricAlgorithm2.Key = keys.HeaderProtectionKey;
                keys.headerProtection = symmetricAlgorithm2.CreateEncryptor();
                // A 16-byte key selects the AES-128-GCM suite; any other AES key size selects
                // AES-256-GCM.
                keys.cipherSuite = ((keySize == 16) ? PacketKeys.CreateAes128Suite() : PacketKeys.CreateAes256Suite());
                keys.cipherSuite.U(keys.Key, ByteConstants.DefaultKey);
                result = keys;
            }

            return result;
        }

        /// <summary>
        /// Derives the next secret from InitialSecret with the "quic ku" label at the same length
        /// and rebuilds the keys from it using the same suite. The previous header protection
        /// encryptor is carried over instead of the newly built one.
        /// </summary>
        public static PacketKeys UpdateKeys(PacketKeys keys)
        {
            byte[] secret = PacketKeys.ExpandLabel(keys.cipherSuite.ri(), keys.InitialSecret, "quic ku", keys.InitialSecret.Length);
            PacketKeys updated = PacketKeys.CreateFromSecret(secret, keys.cipherSuite);
            updated.HeaderProtectionKey = StringHelper.q(keys.HeaderProtectionKey);
            updated.headerProtection = keys.headerProtection;
            return updated;
        }

        /// <summary>
        /// Used with the QUIC labels such as "quic key" and "quic hp"; the label string is turned
        /// into bytes before the call.
        /// </summary>
        public static byte[] ExpandLabel(int hash, byte[] secret, string label, int length)
        {
            byte[] result = CipherSuite.p(hash, secret, StringHelper.wr(label), ByteConstants.DefaultKey, length, QuicErrorNames.Lg);
            return result;
        }

        public static CipherSuite CreateAes128Suite()
        {
            // Pairs id 4865 with hash id 3 and a 128-bit key, while the AES-256 suite below uses
            // 4866, hash id 4 and 256 bits.
            CipherSuite suite = new CipherSuite("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
            suite.x(true);
            return suite;
        }

        public static CipherSuite CreateAes256Suite()
        {
            CipherSuite suite = new CipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
            suite.x(true);
            return suite;
        }

        public static CipherSuite CreateChaChaSuite()
        {
            CipherSuite suite = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
            suite.x(false);
            return suite;
        }
    }
}
