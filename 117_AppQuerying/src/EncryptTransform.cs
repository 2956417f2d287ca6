/*
 * Runs a 16-byte block transform. The constructor fills a 64-entry round-key table from the key
 * and stores the returned round count. Each block then goes to CipherCore.m with that table and
 * count.
 */
using System;
using System.Security.Cryptography;

namespace App.Querying
{
    internal sealed class EncryptTransform : BlockTransformBase
    {
        #region Data

        private UInt32[] roundKeys = new UInt32[64];
        private int rounds = 10;

        #endregion

        #region Constructor

        internal EncryptTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
        {
            // Only the first table is kept; the second 64-entry array is thrown away. The returned
            // count replaces the default of 10.
            rounds = CipherCore.g(key, roundKeys, new UInt32[64]);
            byc = true;
            byd = true;
        }

        #endregion

        #region Protected methods

        protected override void ProcessBlock()
        {
            CipherCore.m(byg, roundKeys, rounds);
        }
		
        #endregion
    }
}
