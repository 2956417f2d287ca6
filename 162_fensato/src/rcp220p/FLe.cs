/*
 * Passes the key and both tables to FLK.XR at construction, and RR then reuses those tables on
 * cvk.
 */
namespace rcp220p {
    using System.Security.Cryptography;

    internal sealed class FLe : FeP {
        private uint[] subKeys = new uint[40];
        private uint[] sBoxes = new uint[1024];

        internal FLe(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize):base(iv, 16, 16, mode, padding, feedbackSize) {
            FLK.XR(key, this.subKeys, this.sBoxes); 
            cvh = true; I = true; 
        }

        protected override void RR() {
            // CFB and OFB call FLK.XC, and every other mode calls FLK.XF.
            bool isBlockMode = (cvm != CipherMode.CFB) && (cvm != CipherMode.OFB);
            if(!isBlockMode) { FLK.XC(cvk, subKeys, sBoxes); }
            else { FLK.XF(cvk, subKeys, sBoxes); }
        }
    }
}
