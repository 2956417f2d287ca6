/*
 * Derives QUIC packet-protection keys from a traffic secret and applies them. Create expands the
 * secret into a payload key, an IV and a header-protection key, chooses an AES-GCM or
 * ChaCha20-Poly1305 suite by id, and builds a header encryptor from the header key. HeaderMask and
 * TransformPayload then use that encryptor and suite. NextKeyPhase derives the secret for the next
 * phase but keeps the existing header protection. Instances come only from Create or NextKeyPhase,
 * because the constructor is private.
 */
using System.Security.Cryptography;
namespace reo230i
{
    sealed class QuicPacketProtection
    {
        public byte[] Secret = KtI.Y;
        public byte[] Key = KtI.Y;
        public byte[] Iv = KtI.Y;
        public byte[] HeaderKey = KtI.Y;
        public long PacketNumber = -1;
        private ICryptoTransform headerCipher = null;
        private GtI cipherSuite = null;

        private QuicPacketProtection()
        {
        }

        public byte[] HeaderMask(byte[] sample)
        {
            // 4867 is the id that CreateChaCha20Poly1305Suite gives its suite, and that path is
            // refused while KtI.ekm is set.
            if (KtI.ekm && cipherSuite.my() == 4867)
                throw new GQD("ChaCha is not supported in FIPS compliance mode.");
            if (cipherSuite.my() == 4867)
            {
                long counter = jIs.o(sample, 0, 4, true);
                byte[] nonce = jIs.k(sample, 4, 12);
                ((Kan)(object)headerCipher).I(HeaderKey, nonce, counter);
                sample = new byte[5];
            }
            // For the AES suites, the sample itself is encrypted in ECB mode and the output
            // becomes the mask.
            byte[] mask = headerCipher.TransformFinalBlock(sample, 0, sample.Length);
            return mask;
        }

        public byte[] TransformPayload(byte[] payload, byte[] iv, byte[] key, byte[] additionalData)
        {
            // This overload passes additional data: r sets the key, IV and that data, then the
            // suite's d transform runs.
            cipherSuite.r(key, iv, additionalData);
            byte[] result = cipherSuite.d(payload);
            return result;
        }

        public byte[] TransformPayload(byte[] payload, byte[] iv, byte[] key)
        {
            // Same setup without additional data, running the suite's B transform instead.
            cipherSuite.r(key, iv, null);
            byte[] result = cipherSuite.B(payload);
            return result;
        }

        public static QuicPacketProtection Create(byte[] secret, GtI suite)
        {
            QuicPacketProtection protection = new QuicPacketProtection();
            // A null suite falls back to a 16-byte key, hash id 3, a 12-byte IV and id 4865, which
            // is the id CreateAes128GcmSuite uses.
            int keyLength = suite == null ? 16 : suite.H();
            int hashAlgorithm = suite == null ? 3 : suite.mF();
            int ivLength = suite == null ? 12 : suite.t();
            protection.Secret = secret;
            // All three values are expanded from the same secret and differ only by label and
            // length.
            protection.Key = ExpandLabel(hashAlgorithm, secret, "quic key", keyLength);
            protection.Iv = ExpandLabel(hashAlgorithm, secret, "quic iv", ivLength);
            protection.HeaderKey = ExpandLabel(hashAlgorithm, secret, "quic hp", keyLength);
            int suiteId = suite == null ? 4865 : suite.my();
            if (suiteId == 4865 || suiteId == 4866)
            {
                SymmetricAlgorithm aes = KaW.t("AES");
                aes.Mode = CipherMode.ECB;
                aes.KeySize = keyLength * 8;
                aes.Key = protection.HeaderKey;
                protection.headerCipher = aes.CreateEncryptor();
                // A 16-byte key selects the 128-bit AES suite, and any other length selects the
                // 256-bit one.
                protection.cipherSuite = keyLength == 16 ? CreateAes128GcmSuite() : CreateAes256GcmSuite();
                protection.cipherSuite.F(protection.Key, KtI.Y);
                return protection;
            }
            if (suiteId == 4867)
            {
                SymmetricAlgorithm chacha = KaW.t("chacha20");
                chacha.KeySize = keyLength * 8;
                chacha.Key = protection.HeaderKey;
                protection.headerCipher = chacha.CreateEncryptor();
                protection.cipherSuite = CreateChaCha20Poly1305Suite();
                protection.cipherSuite.F(protection.Key, KtI.Y);
                return protection;
            }
            // Any other id throws. A null suite always yields id 4865, so suite is non-null when
            // this line runs.
            throw new GQD(202, "Unsupported cipher: " + suite.ms());
        }

        public static QuicPacketProtection NextKeyPhase(QuicPacketProtection current)
        {
            // The new secret has the same length as the old one and is expanded under the "quic
            // ku" label.
            byte[] nextSecret = ExpandLabel(current.cipherSuite.mF(), current.Secret, "quic ku", current.Secret.Length);
            QuicPacketProtection next = Create(nextSecret, current.cipherSuite);
            // Create derived a fresh header key from the new secret, but it is replaced here with
            // one made from the current HeaderKey, and the current encryptor is reused. Header
            // protection therefore stays the same across key phases.
            next.HeaderKey = jIs.t(current.HeaderKey);
            next.headerCipher = current.headerCipher;
            return next;
        }

        public static byte[] ExpandLabel(int hashAlgorithm, byte[] secret, string label, int length)
        {
            byte[] result = GtI.y(hashAlgorithm, secret, jIs.Lu(label), KtI.Y, length, GtQ.IM);
            return result;
        }

        public static GtI CreateAes128GcmSuite()
        {
            GtI suite = new GtI("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
            suite.A(true);
            GtI result = suite;
            return result;
        }

        public static GtI CreateAes256GcmSuite()
        {
            GtI suite = new GtI("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
            suite.A(true);
            GtI result = suite;
            return result;
        }

        public static GtI CreateChaCha20Poly1305Suite()
        {
            GtI suite = new GtI("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
            suite.A(false);
            GtI result = suite;
            return result;
        }
    }
}
