/*
 * Configures a cipher with a 256-bit key and a 128-bit block, and creates encryptor and decryptor
 * transforms that each wrap their own WdM engine. T and Y store the serial number and the
 * tag-suppression flag on the cipher, and wr or hQ copies them into each transform when it is
 * created, so they must be set first. The encryptor passes no tag and takes its tag size from G().
 * The decryptor passes the expected tag with a fixed size of 16, and tn can hand it a tag later.
 * Both transforms forward block steps, the final block and tag retrieval to their engine.
 */
namespace ruo200u
{
    using System;
    using System.Security.Cryptography;

    internal sealed class AeadCipher : Wng
    {
        /// <summary>
        /// Both this field and suppressAuthTag are passed by value into each new transform, so
        /// changing them later does not affect transforms already created.
        /// </summary>
        private long serialNumber = 0L;
        private bool suppressAuthTag = false;

        public AeadCipher()
        {
            // Keys may only be 256 bits and blocks only 128 bits; each range has equal minimum and
            // maximum, so its step never applies.
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes(0x80, 0x80, 0) };
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes(0x100, 0x100, 0) };
            base.drn = new KeySizes[] { new KeySizes(0x80, 0x80, 0x40) };
            this.KeySizeValue = 0x100;
            this.BlockSizeValue = 0x80;
            this.FeedbackSizeValue = 0x80;
            this.suppressAuthTag = false;
            try
            {
                this.q(0x80);
            }
            catch (CryptographicException)
            {
            }
        }
        /// <summary>
        /// Only size 128 passes this check; every other value, including zero, is rejected.
        /// </summary>
        protected override bool tA(int size)
        {
            bool flag = size == 0x80;
            return flag;
        }

        public override void GenerateKey()
        {
            // KeySizeValue is 256 bits, so 256 / 8 = 32 bytes are requested from WSv.Em and stored
            // through ty.
            this.ty(WSv.Em(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The IV is 12 bytes, not the 16-byte block size.
            this.tP(WSv.Em(12));
        }

        public void T(long lSrialNumber)
        {
            this.serialNumber = lSrialNumber;
        }

        public void Y(bool suppressAuthTagGeneration)
        {
            this.suppressAuthTag = suppressAuthTagGeneration;
        }

        public override WnQ wr(byte[] key, byte[] iv, byte[] additionalData)
        {
            return new Encryptor(key, iv, additionalData, this.G(), this.serialNumber, this.suppressAuthTag);
        }
        public override WnQ hQ(byte[] key, byte[] iv, byte[] additionalData, byte[] tag)
        {
            return new Decryptor(key, iv, additionalData, tag, this.serialNumber, this.suppressAuthTag);
        }

        internal sealed class Encryptor : Wnd, WnQ
        {
            private WdM engine = new WdM();

            internal Encryptor(byte[] key, byte[] iv, byte[] additionalData, int tagSize, long serialNumber, bool suppressAuthTag) : base(iv, 0x10, 0x10, CipherMode.CBC, PaddingMode.None, 0x10)
            {
                base.dqx = true;
                base.dqy = true;
                base.drf = true;
                try
                {
                    // The null tag and the true flag set the engine up for encryption; the tag
                    // size comes from the owning cipher's G().
                    this.engine.H(key, iv, additionalData, null, tagSize, serialNumber, true);
                    this.engine.T(suppressAuthTag);
                }
                catch (Exception)
                {
                }
            }
            public override void wJ(byte[] data, byte[] output, int length)
            {
                // Encryption passes null for the extra buffer that the decryptor's hg supplies.
                this.engine.K(data, output, null, length);
            }
            protected override void JQ()
            {
                // The field is reassigned to whatever engine.W returns.
                this.drc = this.engine.W(this.drc);
            }

            public override byte[] TransformFinalBlock(byte[] data, int offset, int size)
            {
                byte[] result = this.engine.M(data, offset, size);
                return result;
            }

            public byte[] Jz()
            {
                byte[] tag = this.engine.F();
                return tag;
            }
            public void tn(byte[] tag)
            {
                // An encryptor only yields a tag through Jz; setting one always throws YKM.
                throw new YKM("Encrypt cannot set tag.");
            }
        }

        internal sealed class Decryptor : WnM, WnQ
        {
            private WdM engine = new WdM();

            internal Decryptor(byte[] key, byte[] iv, byte[] additionalData, byte[] tag, long serialNumber, bool suppressAuthTag) : base(iv, 0x10, 0x10, CipherMode.CBC, PaddingMode.None, 0x10)
            {
                base.dqx = true;
                base.dqy = true;
                base.drf = true;
                try
                {
                    // The tag size is fixed at 16 here, while the encryptor takes its size from
                    // G().
                    this.engine.H(key, iv, additionalData, tag, 16, serialNumber, false);
                    this.engine.T(suppressAuthTag);
                }
                catch (Exception)
                {
                }
            }

            public override void hg(byte[] data, byte[] output, byte[] buffer, int length)
            {
                this.engine.K(data, output, buffer, length);
            }

            protected override void JE()
            {
                this.drc = this.engine.Y(this.drc);
            }
            public override byte[] TransformFinalBlock(byte[] data, int offset, int size)
            {
                byte[] result = this.engine.M(data, offset, size);
                return result;
            }

            public byte[] Jz()
            {
                byte[] tag = this.engine.F();
                return tag;
            }

            public void tn(byte[] tag)
            {
                // Passes a tag to the engine after construction, alongside the tag argument the
                // constructor already received.
                this.engine.v(tag);
            }
        }
    }
}
