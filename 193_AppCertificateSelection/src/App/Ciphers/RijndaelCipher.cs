/*
 * RijndaelCipher works on 16-byte blocks through KeySchedule routines, and the feedback-mode loops
 * in FeedbackModeCipher call its TransformBlock on hp.
 */
using System.Security.Cryptography;

namespace App.Ciphers
{
    sealed partial class RijndaelCipher : FeedbackModeCipher
    {
        static RijndaelCipher()
        {
            StaticInitializer.F();
        }

        internal RijndaelCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
            : base(iv, 16, 16, mode, padding)
        {
            uint[] roundKeys = new uint[2 * 16 * 2];
            T.X = roundKeys;
            // CFB and OFB use the block routine in one direction for both encryption and
            // decryption. So T.X takes the second argument slot here and the third otherwise.
            // TransformBlock picks b or l by the same test, so both tests must change together.
            if (ia == System.Security.Cryptography.CipherMode.CFB || ia == System.Security.Cryptography.CipherMode.OFB)
            {
                u = KeySchedule.m(key, T.X, new uint[2 * 16 * 2]);
            }
            else
            {
                u = KeySchedule.m(key, new uint[2 * 16 * 2], T.X);
            }
            gj = true;
            go = true;
        }

        protected override void TransformBlock()
        {
            if (ia == System.Security.Cryptography.CipherMode.CFB || ia == System.Security.Cryptography.CipherMode.OFB)
            {
                KeySchedule.b(hp, T.X, u);
            }
            else
            {
                KeySchedule.l(hp, T.X, u);
            }
        }
    }
}
