/*
 * Runs a 16-byte feedback transform whose round-key table depends on the cipher mode. The
 * constructor and ProcessFeedbackBlock apply the same mode test, so the table kept at construction
 * is the one used for every block.
 */
using System;
using System.Security.Cryptography;

namespace App.Querying
{
    internal sealed class FeedbackTransform : CipherTransformBase
    {
        #region Data

        private UInt32[] roundKeys = new UInt32[64];
        private int rounds = 10;

        #endregion

        #region Constructor

        internal FeedbackTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
        {
            // For CFB and OFB the first table filled by CipherCore.g is kept, as in
            // EncryptTransform. Otherwise the second table is kept and the first is discarded.
            if ((Q == CipherMode.CFB) || (Q == CipherMode.OFB))
            {
                rounds = CipherCore.g(key, roundKeys, new UInt32[64]);
            }
            else
            {
                rounds = CipherCore.g(key, new UInt32[64], roundKeys);
            }
            byc = true;
            byd = true;
        }

        #endregion

        #region Protected methods

        protected override void ProcessFeedbackBlock()
        {
            // This mirrors the constructor's test, so each routine always receives the table kept
            // by that branch.
            if ((Q == CipherMode.CFB) || (Q == CipherMode.OFB))
            {
                CipherCore.m(byg, roundKeys, rounds);
            }
            else
            {
                CipherCore.n(byg, roundKeys, rounds);
            }
        }

        #endregion
    }
}
