namespace fi240Q
{
    using System.Security.Cryptography;

    /// <summary>
    /// QUIC Protection Secrets
    /// </summary>
    internal sealed class IIY
    {
        public byte[] W = CtB.W;

        public byte[] D = CtB.W;

        public byte[] I = CtB.W;

        public byte[] j = CtB.W;

        /// <summary>
        /// Packet number recorded by IIN.B; -1 until it is set.
        /// </summary>
        public long K = -1L;

        private ICryptoTransform mHeaderCipher = null;

        private IKZ mFactory = null;

        private IIY()
        {
        }

        /// <summary>
        /// QUIC packet header protection
        /// </summary>
        public byte[] B(byte[] sample)
        {
            // A ChaCha header mask throws when CtB.J is set.
            bool flag = CtB.J && this.mFactory.eP() == 4867;
            if (flag)
            {
                throw new IUF("ChaCha is not supported in FIPS compliance mode.");
            }

            flag = this.mFactory.eP() == 4867;
            if (flag)
            {
                // For ChaCha, sample bytes 0–3 give the counter and bytes 4–15 the nonce, and
                // encrypting 5 zero bytes yields the mask. AES encrypts the sample itself.
                CPG cPG = (CPG)this.mHeaderCipher;
                long pos = KWe.I(sample, 0, 4, true);
                byte[] nonce = KWe.B(sample, 4, 12);
                cPG.D(this.j, nonce, pos);
                sample = new byte[5];
            }

            byte[] bytes = this.mHeaderCipher.TransformFinalBlock(sample, 0, sample.Length);
            return bytes;
        }

        /// <summary>
        /// Encrypt packet data
        /// </summary>
        public byte[] B(byte[] data, byte[] nonce, byte[] ad, byte[] aad)
        {
            this.mFactory.A(ad, nonce, aad);
            byte[] bytes = this.mFactory.r(data);
            return bytes;
        }

        /// <summary>
        /// Decrypt packet data
        /// </summary>
        public byte[] lq(byte[] data, byte[] nonce, byte[] ad)
        {
            this.mFactory.A(ad, nonce, null);
            byte[] bytes = this.mFactory.I(data);
            return bytes;
        }

        /// <summary>
        /// Create secrets using client or server key.
        /// </summary>
        public static IIY B(byte[] secretKey, IKZ factory)
        {
            IIY iIY = new IIY();
            // A null factory gives the initial-secret defaults: 16-byte key and header key,
            // 12-byte IV, suite type 3 and suite 4865.
            int num = (factory == null) ? 16 : factory.h();
            int num2 = (factory == null) ? 3 : factory.es();
            int num3 = (factory == null) ? 12 : factory.Q();
            iIY.W = secretKey;
            iIY.D = IIY.F(num2, secretKey, "quic key", num);
            iIY.I = IIY.F(num2, secretKey, "quic iv", num3);
            iIY.j = IIY.F(num2, secretKey, "quic hp", num);
            int num4 = (factory == null) ? 4865 : factory.eP();
            bool flag = num4 != 4865 && !(num4 == 4866);
            IIY result;
            if (!flag)
            {
                SymmetricAlgorithm symmetricAlgorithm = CPV.e("AES");
                symmetricAlgorithm.Mode = CipherMode.ECB;
                symmetricAlgorithm.KeySize = num * 8;
                symmetricAlgorithm.Key = iIY.j;
                iIY.mHeaderCipher = symmetricAlgorithm.CreateEncryptor();
                // A 16-byte key picks the AES-128-GCM factory; any other length picks AES-256-GCM.
                iIY.mFactory = ((num == 16) ? IIY.B() : IIY.F());
                iIY.mFactory.x(iIY.D, CtB.W);
                result = iIY;
            }
            else
            {
                flag = !(num4 == 4867);
                if (!flag)
                {
                    SymmetricAlgorithm symmetricAlgorithm = CPV.e("chacha20");
                    symmetricAlgorithm.KeySize = num * 8;
                    symmetricAlgorithm.Key = iIY.j;
                    iIY.mHeaderCipher = symmetricAlgorithm.CreateEncryptor();
                    iIY.mFactory = IIY.h();
                    iIY.mFactory.x(iIY.D, CtB.W);
                    result = iIY;
                }
                else
                {
                    // Only a non-null factory with another suite number reaches this branch.
                    throw new IUF(202, "Unsupported cipher: " + factory.eK());
                }
            }

            return result;
        }

        /// <summary>
        /// Create secrets to update secret
        /// </summary>
        public static IIY F(IIY oldSecrets)
        {
            // The new secret uses "quic ku" at the old secret's length. The header key is copied
            // and the header cipher shared, so header protection stays the same across updates.
            byte[] secretKey = IIY.F(oldSecrets.mFactory.es(), oldSecrets.W, "quic ku", oldSecrets.W.Length);
            IIY iIY = IIY.B(secretKey, oldSecrets.mFactory);
            iIY.j = KWe.C(oldSecrets.j);
            iIY.mHeaderCipher = oldSecrets.mHeaderCipher;
            IIY result = iIY;
            return result;
        }

        public static byte[] F(int cipherSuiteType, byte[] secret, string label, int length)
        {
            byte[] result = IKZ.T(cipherSuiteType, secret, KWe.Fj(label), CtB.W, length, ItB.OF);
            return result;
        }

        /// <summary>
        /// Create a factory for AES-128-GCM
        /// </summary>
        public static IKZ B()
        {
            IKZ iKZ = new IKZ("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
            iKZ.h(true);
            IKZ result = iKZ;
            return result;
        }

        /// <summary>
        /// Create a factory for AES-256-GCM
        /// </summary>
        public static IKZ F()
        {
            IKZ iKZ = new IKZ("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
            iKZ.h(true);
            IKZ result = iKZ;
            return result;
        }

        /// <summary>
        /// Create a factory for CHACHA20-POLY1305
        /// </summary>
        public static IKZ h()
        {
            IKZ iKZ = new IKZ("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
            iKZ.h(false);
            IKZ result = iKZ;
            return result;
        }
    }
}
