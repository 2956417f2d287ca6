/*
 * Holds the keys that protect one direction of packets at one encryption level and runs the
 * payload and header-protection ciphers with them. CreateFromSecret expands one secret into a
 * payload key, an IV and a header key, using labels that depend on the version, then builds the
 * matching AEAD suite. DeriveNextKeys repeats this from a secret advanced with the key-update
 * label. SealPayload and OpenPayload hand the packet number and header to the suite before
 * encrypting or decrypting. ComputeHeaderMask runs a separate header cipher over a ciphertext
 * sample.
 */
namespace QueryRewriting
{
    internal sealed class PacketProtection
    {
        public static PacketProtection CreateFromSecret(byte[] secret, KeyDeriver cs, long version)
        {
            PacketProtection skeys = new PacketProtection();
            // A null suite means the initial-key defaults: a 16-byte key, hash flag 3, a 12-byte
            // IV and cipher ID 0x1301, the ID that CreateAes128GcmSuite uses.
            int keyLength = cs == null ? 16 : cs.k();
            int hashFlag = cs == null ? 3 : cs.BY();
            int ivLength = cs == null ? 12 : cs.m();

            skeys.secret = secret;
            skeys.key = HkdfExpandLabel(hashFlag, secret, KeyLabel(version), keyLength);
            skeys.iv = HkdfExpandLabel(hashFlag, secret, IvLabel(version), ivLength);
            skeys.headerKey = HkdfExpandLabel(hashFlag, secret, HeaderProtectionLabel(version), keyLength);
            skeys.SetVersion(version);

            int cipherID = cs == null ? 0x1301 : cs.BZ();
            // Both AES-GCM IDs share this branch, and the key length picks the variant: 16 bytes
            // gives AES-128, any other length AES-256.
            if (cipherID == 0x1301 || cipherID == 0x1302)
            {
                skeys.m_cipherSuite = keyLength == 16 ? CreateAes128GcmSuite() : CreateAes256GcmSuite();
                skeys.m_cipherSuite.E(skeys.key, CryptoSettings.a);

                return skeys;
            }

            if (cipherID == 0x1303)
            {
                skeys.m_cipherSuite = CreateChaCha20Suite();
                skeys.m_cipherSuite.E(skeys.key, CryptoSettings.a);

                return skeys;
            }

            // Only reached with a non-null cs, because a null cs yields ID 0x1301 above.
            throw new PgpException(202, "Unsupported cipher: " + cs.BE());
        }

        public static PacketProtection DeriveNextKeys(PacketProtection skeys)
        {
            // The next secret keeps the old secret's length and the current suite, so a key update
            // never changes the cipher or the hash.
            byte[] secret = HkdfExpandLabel(skeys.m_cipherSuite.BY(), skeys.secret, KeyUpdateLabel(skeys.m_version), skeys.secret.Length);
            PacketProtection res = CreateFromSecret(secret, skeys.m_cipherSuite, skeys.m_version);
            // The header key is not advanced by a key update: the one just derived is replaced by
            // the previous keys' header key, passed through StringHelper2.l.
            res.headerKey = StringHelper2.l(skeys.headerKey);
            return res;
        }

        public void SetVersion(long version)
        {
            m_version = version;
        }

        public static byte[] HkdfExpandLabel(int hashFlag, byte[] input, string label, int length)
        {
            byte[] hkdfLabel = KeyDeriver.I(hashFlag, input, StringHelper2.al(label), CryptoSettings.a, length, TlsUtilities.EmptyLabel);
            return hkdfLabel;
        }

        public byte[] ComputeHeaderMask(byte[] sample)
        {
            // ChaCha20 re-initializes the header cipher on every call, because its counter and
            // nonce come from the sample: the counter from sample offset 0 with length 4, the
            // nonce from offset 4 with length 12. The cipher then runs over five bytes.
            if (m_cipherSuite.BZ() == 0x1303)
            {
                long counter = StringHelper2.k(sample, 0, 4, true);
                byte[] nonce = StringHelper2.W(sample, 4, 12);
                m_headerCipher.InitSymmetricCore("chacha20", headerKey, nonce, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, "ChaChaInitialCounter=" + counter);
                sample = new byte[5];
            }
            else if (m_headerCipher.IsUninitialized() == true)
            {
                m_headerCipher.InitSymmetric("aes", headerKey, CryptoSettings.a, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
            }

            byte[] res = m_headerCipher.EncryptAead(sample, 0, sample.Length, true);
            return res;
        }

        public byte[] OpenPayload(byte[] cipherText, byte[] header, byte[] packetNum, byte[] authTag)
        {
            // This setup call must come before V on each packet, since it carries that packet's
            // number, header and tag.
            m_cipherSuite.I(packetNum, header, authTag);
            byte[] res = m_cipherSuite.V(cipherText);
            return res;
        }

        public byte[] SealPayload(byte[] data, byte[] headerAndPayload, byte[] packetNum)
        {
            m_cipherSuite.I(packetNum, headerAndPayload, null);
            byte[] enc = m_cipherSuite.A(data);
            return enc;
        }

        public static KeyDeriver CreateAes128GcmSuite()
        {
            KeyDeriver cs0 = new KeyDeriver("TLS_AES_128_GCM_SHA256", 0x1301, 0, 3, "AES-GCM", 128, 1, 0, 0x0304);
            return cs0;
        }

        public static KeyDeriver CreateAes256GcmSuite()
        {
            KeyDeriver cs1 = new KeyDeriver("TLS_AES_256_GCM_SHA384", 0x1302, 0, 4, "AES-GCM", 256, 1, 0, 0x0304);
            return cs1;
        }

        public static KeyDeriver CreateChaCha20Suite()
        {
            KeyDeriver cs = new KeyDeriver("TLS_CHACHA20_POLY1305_SHA256 ", 0x1303, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 0x0304);
            return cs;
        }

        private static string KeyLabel(long version)
        {
            // A version equal to 1798521807 uses labels prefixed "quicv2", and every other version
            // uses "quic". The IV, header and key-update labels below follow the same rule.
            string text = version == 1798521807L ? "quicv2 key" : "quic key";
            return text;
        }

        private static string IvLabel(long version)
        {
            string text = version == 1798521807L ? "quicv2 iv" : "quic iv";
            return text;
        }

        private static string HeaderProtectionLabel(long version)
        {
            string text = version == 1798521807L ? "quicv2 hp" : "quic hp";
            return text;
        }

        private static string KeyUpdateLabel(long version)
        {
            string text = version == 1798521807L ? "quicv2 ku" : "quic ku";
            return text;
        }

        /// <summary>
        /// Private, so instances only come from CreateFromSecret.
        /// </summary>
        private PacketProtection()
        {
        }

        public byte[] secret = CryptoSettings.a;
        public byte[] key = CryptoSettings.a;
        public byte[] iv = CryptoSettings.a;
        public byte[] headerKey = CryptoSettings.a;
        private CryptoEngine m_headerCipher = new CryptoEngine();
        private KeyDeriver m_cipherSuite = null;
        /// <summary>
        /// Stays -1 until TlsSession.SetHighestPacketNumber records a value for these keys.
        /// </summary>
        public long highestPacketNumber = -1;

        private long m_version = 0;
    }
}
