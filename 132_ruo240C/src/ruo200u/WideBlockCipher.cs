/*
 * Sets up a cipher with a 256-bit key and a 512-bit (64-byte) block with no padding. It creates
 * WideBlockEncryptor and WideBlockDecryptor transforms that receive the current mode, padding and
 * serial number. The serial number set through q is read only when a transform is created, so it
 * must be set before CreateEncryptor or CreateDecryptor.
 */
namespace ruo200u
{
    using System.Security.Cryptography;

    internal sealed class WideBlockCipher : Wnn
    {
        private long serialNumber = 0L;

        public WideBlockCipher()
        {
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes(0x100, 0x100, 0) };
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes(0x200, 0x200, 0) };
            this.BlockSizeValue = 0x200;
            this.FeedbackSizeValue = 0x200;
            this.KeySizeValue = 0x100;
            this.PaddingValue = PaddingMode.None;
        }

        public void q(long lSrialNumber)
        {
            this.serialNumber = lSrialNumber;
        }
        public override byte[] IV
        {
            get
            {
                return this.Jg();
            }
            set
            {
                this.tP(value);
            }
        }
        public override void tP(byte[] rgbIV)
        {
            // Clones the array, so later changes to the caller's array do not reach the stored IV;
            // a null value throws NullReferenceException.
            this.IVValue = (byte[]) rgbIV.Clone();
        }
        public override byte[] Jg()
        {
            return this.IVValue;
        }
        public override void GenerateKey()
        {
            this.ty(WSv.Em(this.KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // BlockSizeValue is 512 bits, so 512 / 8 = 64 bytes, one full block.
            this.tP(WSv.Em(this.BlockSizeValue / 8));
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform result = new WideBlockDecryptor(key, iv, this.ModeValue, this.PaddingValue, this.serialNumber);
            return result;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform result = new WideBlockEncryptor(key, iv, this.ModeValue, this.PaddingValue, this.serialNumber);
            return result;
        }
    }
}
