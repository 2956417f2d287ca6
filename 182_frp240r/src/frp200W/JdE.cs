/*
 * Wraps a 16-byte-block cipher around the JWd base, expanding the key once into round-key and
 * table arrays that each later block operation on cnx reads.
 */
using System.Security.Cryptography;

namespace frp200W
{
    internal sealed class JdE: JWd
    {
        private uint[] roundKeys = new uint[40];
        private uint[] sBoxes = new uint[1024];
        internal JdE(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) : base(iv, 16, 16, cipherMode, paddingMode, feedbackSize)
        {
            Jdf.e(key, this.roundKeys, this.sBoxes);
            this.cns = true;
            this.cnt = true;
        }
        protected override void Al()
        {
            // CFB and OFB use Jdf.b; every other mode, ECB and CBC included, uses Jdf.K.
            bool isBlockMode = this.cnz != CipherMode.CFB && this.cnz != CipherMode.OFB;
            if (isBlockMode)
            {
                Jdf.K(this.cnx, this.roundKeys, this.sBoxes);
                return;
            }
            Jdf.b(this.cnx, this.roundKeys, this.sBoxes);
        }
    }
}
