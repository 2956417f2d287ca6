/*
 * Derives a round-key schedule and round count from the key via pVG.B, then mh runs the buffer cxs
 * through them with a pVG routine; the cipher mode decides which schedule and which routine apply.
 */
using System.Security.Cryptography;

namespace dpp200R {
    internal sealed class pVL : pNO {
        private uint[] roundKeys = new uint[120];
        private int blockSize = pVG.A;
        private int rounds = 10;

        internal pVL(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits, int feedbackBits) : base(iv, blockBits, blockBits, mode, padding, feedbackBits) {
            blockSize = blockBits;
            var blockMode = cxu != CipherMode.CFB && cxu != CipherMode.OFB;
            if (!blockMode) {
                // CFB and OFB keep the schedule from B's third argument, which mh later passes to
                // pVG.o, as pVS does.
                rounds = pVG.B(key, blockBits, roundKeys, new uint[120]);
            } else {
                rounds = pVG.B(key, blockBits, new uint[120], roundKeys);
            }
            cxo = true;
            p = true;
        }

        protected override void mh() {
            var blockMode = cxu != CipherMode.CFB && cxu != CipherMode.OFB;
            if (!blockMode) {
                pVG.o(cxs, roundKeys, rounds, blockSize);
            } else {
                pVG.T(cxs, roundKeys, rounds, blockSize);
            }
        }
    }
}
