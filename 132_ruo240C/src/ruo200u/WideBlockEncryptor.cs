/*
 * Encrypts for WideBlockCipher: a Wdl engine is keyed once with key, IV and serial number, and JQ
 * passes the drc buffer to engine.v; 0x40 is 64 bytes.
 */
namespace ruo200u
{
    using System.Security.Cryptography;

    internal sealed class WideBlockEncryptor : Wnd
    {
        private Wdl engine = new Wdl();

        internal WideBlockEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long serialNumber) : base(iv, 0x40, 0x40, mode, padding, 0x40)
        {
            this.engine.T(key, iv, serialNumber);
            base.drf = true;
            base.dqx = true;
            base.dqy = true;
        }
        protected override void JQ()
        {
            this.engine.v(this.drc);
        }
    }
}
