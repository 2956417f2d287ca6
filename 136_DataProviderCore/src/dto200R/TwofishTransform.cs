/*
 * Sets up a block transform over 16-byte blocks: the constructor fills both key tables once from
 * the key, and the override reuses those tables, choosing between two routines by cipher mode.
 */
using System.Security.Cryptography;

namespace dto200R
{
    internal sealed class TwofishTransform : UTO
    {
        private uint[] subKeys = new uint[40];
        private uint[] sBoxKeys = new uint[0x400];

        internal TwofishTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 0x10, 0x10, mode, padding, feedbackSize)
        {
            UkT.K(key, subKeys, sBoxKeys);
            base.cvj = true;
            base.cvk = true;
        }

        protected override void vR()
        {
            // CFB and OFB take the first branch; every other mode, including CBC and ECB, takes
            // the second.
            bool useInverse = (base.cvq != CipherMode.CFB) && (base.cvq != CipherMode.OFB);
            if (!useInverse)
            {
                UkT.t(base.cvo, subKeys, sBoxKeys);
            }
            else
            {
                UkT.y(base.cvo, subKeys, sBoxKeys);
            }
        }
    }
}
