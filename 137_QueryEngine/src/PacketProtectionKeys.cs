/*
 * Holds the packet protection derived from one traffic secret: the packet key and IV, a header
 * protection key with its transform, and the AEAD suite that seals and opens packets. FromSecret
 * derives all of these through label expansion and picks AES or ChaCha20 from the suite code.
 * NextGeneration produces the keys of the next key phase. SealPacket and OpenPacket re-initialize
 * the single shared suite for each packet, so each call replaces the nonce and associated data set
 * by the previous one.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace QueryEngine
{
    internal sealed class PacketProtectionKeys
    {
        public byte[] trafficSecret = SessionBase.EmptyBytes;         // Raw Secret
        public byte[] packetKey = SessionBase.EmptyBytes;             // Encryption Key
        public byte[] packetIv = SessionBase.EmptyBytes;              // Encryption Iv
        public byte[] headerProtectionKey = SessionBase.EmptyBytes;   // Header Protection Key
        /// <summary>
        /// Starts at -1 until the session sets it for its level and direction.
        /// </summary>
        public long   packetNumber         = -1;

        private System.Security.Cryptography.ICryptoTransform headerProtection = null;
        private CertificateSource                                 cipherSuite = null;

        private PacketProtectionKeys() { }

        // TrafficKey Method
        public byte[] TransformChaCha(byte[] sample)
        {
            // Builds the header protection mask. Under the ChaCha suite (code 4867), the sample's
            // first 4 bytes become the counter and the next 12 the nonce, and the mask comes from
            // encrypting 5 zero bytes. Under AES, the sample itself goes through the ECB
            // encryptor. In FIPS mode the ChaCha suite is rejected before any work is done.
            if (SessionBase.UseFipsCompliantApi && cipherSuite.GetCode() == 4867) throw new CertificateException("ChaCha is not supported in FIPS compliance mode.");
            if (cipherSuite.GetCode() == 4867)
            {
                long   counter = ByteStringHelper.ReadInteger(sample, 0, 4, true);
                byte[] nonce = ByteStringHelper.SubArray(sample, 4, 12);
                ((ChaChaTransform)headerProtection).Reset(headerProtectionKey, nonce, counter);
                sample = new byte[5];
            }
            byte[] mask = headerProtection.TransformFinalBlock(sample, 0, sample.Length);
            return mask;
        }

        public   byte[] SealPacket(byte[] data, byte[] associatedData, byte[] nonce, byte[] tag) { cipherSuite.Initialize(nonce, associatedData, tag); byte[] result = cipherSuite.Seal(data); return result; }
        public   byte[] OpenPacket(byte[] data, byte[] associatedData, byte[] nonce) { cipherSuite.Initialize(nonce, associatedData, null); byte[] result = cipherSuite.Open(data); return result; }
        
        /// <summary>
        /// A null suite falls back to 16-byte keys, a 12-byte IV, hash kind 3 and code 4865, which
        /// is the AES-128 case used for initial keys. The packet key, IV and header protection key
        /// come from expanding secret with the labels quic key, quic iv and quic hp. For AES, the
        /// header transform is an ECB encryptor keyed with the header protection key, and a 16-byte
        /// key selects the 128-bit suite, otherwise the 256-bit suite. Any other code throws.
        /// </summary>
        public static   PacketProtectionKeys FromSecret(byte[] secret, CertificateSource suite)           { PacketProtectionKeys keys = new PacketProtectionKeys(); int keyLength = suite == null ? 16 : suite.GetKeyLength(), hashKind = suite == null ? 3 : suite.GetHashKind(), ivLength = suite == null ? 12 : suite.GetIvLength(); keys.trafficSecret = secret; keys.packetKey = ExpandLabel(hashKind,            secret, "quic key", keyLength); keys.packetIv = ExpandLabel(hashKind, secret, "quic iv", ivLength); keys.headerProtectionKey = ExpandLabel(hashKind,  secret, "quic hp", keyLength); int code = suite == null ? 4865 : suite.GetCode(); if (code == 4865 || code == 4866) { SymmetricAlgorithm aes = CryptoHelper.CreateSymmetricAlgorithm("AES"); aes.Mode = CipherMode.ECB; aes.KeySize = keyLength * 8; aes.Key = keys.headerProtectionKey; keys.headerProtection = aes.CreateEncryptor(); keys.cipherSuite = keyLength == 16 ? CreateAes128Suite() : CreateAes256Suite(); keys.cipherSuite.Initialize(keys.packetKey, SessionBase.EmptyBytes); return keys;       } else if (code == 4867) { SymmetricAlgorithm chacha = CryptoHelper.CreateSymmetricAlgorithm("chacha20"); chacha.KeySize = keyLength * 8; chacha.Key = keys.headerProtectionKey; keys.headerProtection = chacha.CreateEncryptor(); keys.cipherSuite = CreateChaChaSuite(); keys.cipherSuite.Initialize(keys.packetKey, SessionBase.EmptyBytes); return keys;       } throw new CertificateException(202, "Unsupported cipher: " + suite.GetName());  }
        /// <summary>
        /// Expands the current secret with quic ku into a new secret of the same length and derives
        /// fresh packet keys under the same suite. The header protection key and transform are
        /// carried over from current, replacing the ones just derived.
        /// </summary>
        public static   PacketProtectionKeys NextGeneration(PacketProtectionKeys current)                   { byte[] secret = ExpandLabel(current.cipherSuite.GetHashKind(), current.trafficSecret, "quic ku", current.trafficSecret.Length); PacketProtectionKeys next = FromSecret(secret, current.cipherSuite); next.headerProtectionKey = ByteStringHelper.Clone(current.headerProtectionKey); next.headerProtection = current.headerProtection; return next; }

        /// <summary>
        /// Always expands with an empty context.
        /// </summary>
        public   static   byte[] ExpandLabel(int hashKind, byte[] secret, string label, int length)                         { byte[] expanded = CertificateSource.HkdfExpandLabel(hashKind, secret, ByteStringHelper.GetBytes(label), SessionBase.EmptyBytes, length, HashKinds.Default); return expanded; }
        public   static   CertificateSource CreateAes128Suite()                      { CertificateSource suite = new CertificateSource("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772); suite.SetNativeMode(true); return suite; }
        public   static   CertificateSource CreateAes256Suite()                      { CertificateSource suite = new CertificateSource("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772); suite.SetNativeMode(true); return suite; }
        public   static   CertificateSource CreateChaChaSuite()                      { CertificateSource suite = new CertificateSource("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772); suite.SetNativeMode(false); return suite; }
    }
}
