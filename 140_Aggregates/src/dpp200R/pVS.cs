/*
 * Follows pVL's pattern without the mode branch: the constructor always keeps pVG.B's
 * third-argument schedule and round count, and mp always applies pVG.o to cxs.
 */
using System.Security.Cryptography;

namespace dpp200R {
    internal sealed class pVS : paz {
        private uint[] roundKeys = new uint[120];
        private int blockSize = pVG.A;
        private int rounds = 10;

        internal pVS(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits, int feedbackBits) : base(iv, blockBits, blockBits, mode, padding, feedbackBits) {
            blockSize = blockBits;
            rounds = pVG.B(key, blockBits, roundKeys, new uint[120]);
            cxo = true;
            p = true;
        }

        protected override void mp() {
            pVG.o(cxs, roundKeys, rounds, blockSize);
        }
    }
}
