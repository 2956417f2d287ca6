/*
 * Builds a cipher on bsl: the constructor passes the key and this instance's two tables to Rbl.u,
 * and Vh passes dzs with those tables to an Rbl routine chosen by mode.
 */
using System.Security.Cryptography;

namespace rso200I
{
    internal sealed class RbW : bsl
    {
        internal RbW(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize) : base(iv, 16, 16, mode, padding, blockSize)
        {
            Rbl.u(key, this.subKeys, this.sBoxes);
            this.dzn = true;
            this.dzo = true;
        }

        protected override void Vh()
        {
            // CFB and OFB take Rbl.X; every other mode, such as ECB or CBC, falls through to
            // Rbl.e.
            if (this.dzu == CipherMode.CFB || this.dzu == CipherMode.OFB)
            {
                Rbl.X(this.dzs, this.subKeys, this.sBoxes);
                return;
            }
            Rbl.e(this.dzs, this.subKeys, this.sBoxes);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so both arrays exist when Rbl.u
        /// receives them.
        /// </summary>
        private uint[] subKeys = new uint[40];

        private uint[] sBoxes = new uint[1024];
    }
}
