/*
 * Fits a 16-byte block cipher into CipherTransformBase: the constructor gives the key and this
 * instance's two arrays to BlockCipherCore.y, and ProcessBlocks passes the buffer base.czs with
 * those arrays to one of two routines chosen by the mode.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
   internal sealed class KeyedCipherTransform : CipherTransformBase {
      private uint[] subKeys = new uint[40];

      private uint[] sBoxes = new uint[1024];

      internal KeyedCipherTransform(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) : base(iv, 16, 16, cipherMode, paddingMode, feedbackSize) {
         BlockCipherCore.y(key, this.subKeys, this.sBoxes);
         base.czn = true;
         base.czo = true;
      }

      protected override void ProcessBlocks() {
         // CFB and OFB go to E, and every other mode, such as CBC or ECB, goes to J.
         bool flag = base.czt != CipherMode.CFB && base.czt != CipherMode.OFB;
         if (!flag) {
            BlockCipherCore.E(base.czs, this.subKeys, this.sBoxes);
         }
         else {
            BlockCipherCore.J(base.czs, this.subKeys, this.sBoxes);
         }
      }
   }
}
