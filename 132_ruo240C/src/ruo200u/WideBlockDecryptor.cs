/*
 * Decrypts for WideBlockCipher: a Wdl engine is keyed once with key, IV and serial number, and JE
 * passes the drc buffer to engine.T; 0x40 is 64 bytes.
 */
namespace ruo200u
{
    using System.Security.Cryptography;

    internal sealed class WideBlockDecryptor : WnM
    {
        private Wdl engine = new Wdl();

        internal WideBlockDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long serialNumber) : base(iv, 0x40, 0x40, mode, padding, 0x40)
        {
            this.engine.T(key, iv, serialNumber);
            base.drf = true;
            base.dqx = true;
            base.dqy = true;
        }
        protected override void JE()
        {
            this.engine.T(this.drc);
        }
    }
}
