/*
 * Builds a block transform on the base WxO: the constructor derives the subKeys and sBoxes arrays
 * from the key through Wss.T, and KJ later passes the shared buffer cub with both arrays to Wss.q
 * or Wss.l.
 */
namespace fi200n {
    using System.Security.Cryptography;
    
    internal sealed class TwofishTransform : WxO {
        
        private uint[] subKeys = new uint[40];
        
        private uint[] sBoxes = new uint[1024];
        
        internal TwofishTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize) : 
                base(iv, 16, 16, mode, padding, feedbackSize) {
            // Both arrays must be filled here, before any KJ call reads them.
            Wss.T(key, subKeys, sBoxes);
            ctw = true;
            ctx = true;
        }
        
        protected override void KJ() {
            // k is false only for CFB and OFB, so those two modes use Wss.q and every other mode,
            // such as CBC, uses Wss.l.
            bool k = (this.cuc != CipherMode.CFB && this.cuc != CipherMode.OFB);
            
            if (!k) {
                Wss.q(cub, subKeys, sBoxes);
            }
            else {
                Wss.l(cub, subKeys, sBoxes);
            }
        }
    }
}
