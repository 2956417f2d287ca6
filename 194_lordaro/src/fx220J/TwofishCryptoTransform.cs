/*
 * Holds a transform over 16-byte blocks whose key is expanded once, in the constructor, into a
 * 40-word and a 1024-word table; ll passes both tables with w to one of two Ogq routines picked by
 * cipher mode.
 */
using System.Security.Cryptography;

namespace fx220J {
    internal sealed class TwofishCryptoTransform : ObW {
        private uint[] roundKeys = new uint[40];
        private uint[] sBoxKeys = new uint[1024];

        internal TwofishCryptoTransform(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize)
            : base(iv, 16, 16, cipherMode, paddingMode, feedbackSize) {
            Ogq.y(key, roundKeys, this.sBoxKeys);
            dds = true;
            ddt = true;
        }

        protected override void ll() {
            // CFB and OFB take the Ogq.U path; every other mode, such as CBC or ECB, takes Ogq.I.
            bool isBlockMode = ddy != CipherMode.CFB && !(ddy == CipherMode.OFB);
            if (!isBlockMode) {
                Ogq.U(w, roundKeys, this.sBoxKeys);
            } else {
                Ogq.I(w, roundKeys, this.sBoxKeys);
            }
        }
    }
}
