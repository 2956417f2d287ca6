/*
 * Holds QUIC packet protection keys for one direction: W is the secret, A the key, i the IV, p the
 * header protection key and g a packet number that Neh sets. The static S derives a key set from a
 * secret and suite, D derives the next generation, and the instance S overloads make header
 * protection masks and run the suite.
 */
using System.Security.Cryptography;

namespace owo230N
{
    sealed class New
    {
        public byte[] W = wgO.dsi;
        public byte[] A = wgO.dsi;
        public byte[] i = wgO.dsi;
        public byte[] p = wgO.dsi;
        public long g = -1;

        ICryptoTransform headerProtection = null;
        NgI cipherSuite = null;

        private New()
        {

        }
        
        /// <summary>
        /// Makes a header protection mask from a ciphertext sample. For suite 0x1303 it follows
        /// QUIC's ChaCha20 rule, taking the counter and nonce from the sample and transforming five
        /// zero bytes. Otherwise the AES-ECB transform encrypts the sample itself.
        /// </summary>
        public byte[] S(byte[] sample)
        {
            if (wgO.M && cipherSuite.SF() == 0x1303) throw new NTK("ChaCha is not supported in FIPS compliance mode.");
            if (cipherSuite.SF() == 0x1303)
            {
                long counter = JTr.l(sample, 0, 4, true);
                byte[] nonce = JTr.K(sample, 4, 12);

                ((wJb)headerProtection).O(p, nonce, counter);
                sample = new byte[] { 0, 0, 0, 0, 0 };
            }
            return headerProtection.TransformFinalBlock(sample, 0, sample.Length);
        }

        public byte[] S(byte[] data, byte[] associatedData, byte[] nonce, byte[] tag)
        {
            cipherSuite.N(nonce, associatedData, tag);
            return cipherSuite.J(data);
        }

        public byte[] S(byte[] data, byte[] associatedData, byte[] nonce)
        {
            cipherSuite.N(nonce, associatedData, null);
            return cipherSuite.c(data);
        }

        /// <summary>
        /// A null suite uses a 16-byte key, hash id 3, a 12-byte IV and id 0x1301, matching the
        /// suite from S(). The key, IV and header protection key come from the "quic key", "quic
        /// iv" and "quic hp" labels.
        /// </summary>
        public static New S(byte[] secret, NgI suite)
        {
            New keys = new New();
            
            int keyLength = (suite == null) ? 16 : suite.m();
            int hash = (suite == null) ? 3 : suite.Sq();
            int ivLength = (suite == null) ? 12 : suite.W();

            keys.W = secret;
            keys.A = D(hash, secret, "quic key", keyLength);
            keys.i = D(hash, secret, "quic iv", ivLength);
            keys.p = D(hash, secret, "quic hp", keyLength);

            int id = (suite == null) ? 0x1301 : suite.SF();
            if (id == 0x1301 || id == 0x1302)
            {
                SymmetricAlgorithm aes = wJm.H("AES");

                aes.Mode = CipherMode.ECB;
                aes.KeySize = keyLength * 8;
                aes.Key = keys.p;
                keys.headerProtection = aes.CreateEncryptor();
                // A 16-byte key picks the AES-128 suite, and any other length the AES-256 one.
                keys.cipherSuite = (keyLength == 16) ? S() : D();
                keys.cipherSuite.m(keys.A, wgO.dsi);
                return keys;
            }
            
            if (id == 0x1303)
            {
                SymmetricAlgorithm chacha = wJm.H("chacha20");

                chacha.KeySize = keyLength * 8;
                chacha.Key = keys.p;
                keys.headerProtection = chacha.CreateEncryptor();
                keys.cipherSuite = H();
                keys.cipherSuite.m(keys.A, wgO.dsi);
                return keys;
            }
            
            // suite cannot be null here, because a null suite takes the 0x1301 branch.
            throw new NTK(202, "Unsupported cipher: " + suite.SS());
        }

        /// <summary>
        /// Key update: the new secret uses the "quic ku" label, the old secret's length and the
        /// same suite. The header protection transform is carried over, and p is set from current.p
        /// through JTr.W.
        /// </summary>
        public static New D(New current)
        {
            byte[] secret = D(current.cipherSuite.Sq(), current.W, "quic ku", current.W.Length);
            New next = S(secret, current.cipherSuite);
            next.p = JTr.W(current.p);
            next.headerProtection = current.headerProtection;
            return next;
        }

        /// <summary>
        /// Every label derivation in this class goes through NgI.E with the given hash id, label
        /// bytes and output length.
        /// </summary>
        public static byte[] D(int hash, byte[] secret, string label, int length)
        {
            return NgI.E(hash, secret, JTr.KQ(label), wgO.dsi, length, NgT.yp);
        }

        public static NgI S()
        {
            NgI suite = new NgI("TLS_AES_128_GCM_SHA256", 0x1301, 0, 3, "AES-GCM",
                128, 1, 0, 0x0304);
            suite.u(true);
            return suite;
        }

        public static NgI D()
        {
            NgI suite = new NgI("TLS_AES_256_GCM_SHA384", 0x1302, 0, 4, "AES-GCM",
                256, 1, 0, 0x0304);
            suite.u(true);
            return suite;
        }

        public static NgI H()
        {
            NgI suite = new NgI("TLS_CHACHA20_POLY1305_SHA256 ", 0x1303, 0, 3,
                "CHACHA20-POLY1305", 256, 1, 0, 0x0304);
            suite.u(false);
            return suite;
        }
    }
}
