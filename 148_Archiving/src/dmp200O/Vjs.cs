/*
 * Transforms 16-byte blocks: the constructor fills subKeys and sBoxKeys from the key through
 * VjM.y, and nd then applies VjM.N to crp in CFB or OFB mode, and VjM.Q in any other mode.
 */
using System.Security.Cryptography;

namespace dmp200O
{
    internal sealed class Vjs : Vet
    {
        uint[] subKeys = new uint[40];
        uint[] sBoxKeys = new uint[1024];

        internal Vjs(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize)
           : base(iv, 16, 16, cipherMode, paddingMode, feedbackSize)
        {
            // This must fill both tables before any call to nd, because they start out zeroed.
            VjM.y(key, subKeys, sBoxKeys);
            crl = true;
            P = true;
        }
        protected override void nd()
        {
            bool e = crq != CipherMode.CFB && crq != CipherMode.OFB;
            if (!e) VjM.N(crp, subKeys, sBoxKeys);
            else
                VjM.Q(crp, subKeys, sBoxKeys);
        }
    }
}
