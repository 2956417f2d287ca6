/*
 * Runs an 8-byte-block cipher: the constructor expands the key into sixteen 32-bit masks, sixteen
 * rotation bytes and a round count, which Np then hands to nzH with the edt buffer.
 */
using System.Security.Cryptography;
using fn230e;
namespace fn230e
{
    internal sealed class nzV : nfn
    {
        private uint[] maskKeys = new uint[16];
        private byte[] rotationKeys = new byte[16];
        private int rounds = 16;
        internal nzV(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
        {
            // The round count returned by nzH.H replaces the default of 16.
            this.rounds = nzH.H(key, maskKeys, rotationKeys);
            edo = true;
            edp = true;
        }
        protected override void Np()
        {
            // CFB and OFB take the nzH.C path; every other mode takes nzH.e.
            bool notStreamMode = edv != CipherMode.CFB && !(edv == CipherMode.OFB);
            if (!notStreamMode)
            {
                nzH.C(edt, maskKeys, rotationKeys, this.rounds);
            }
            else
            {
                nzH.e(edt, maskKeys, rotationKeys, this.rounds);
            }
        }
    }
}
