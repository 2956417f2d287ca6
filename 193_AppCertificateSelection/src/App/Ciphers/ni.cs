/*
 * FeedbackModeCipher supplies the per-mode block loops and final-block handling on top of
 * CipherBase, and BlowfishCipher is an 8-byte-block cipher on BlockCipherBase. Each loop moves
 * data through hp, calls the subclass's TransformBlock, and combines hp with the input bytes,
 * using ht across blocks. TransformFinalBlock checks bounds, then routes to EncryptEcbBlock when
 * ic is set, or to DecryptCts for CTS. Otherwise it calls W and strips padding for modes other
 * than CFB and OFB.
 */
using System;
using System.Security.Cryptography;

namespace App.Ciphers
{
    abstract class FeedbackModeCipher : CipherBase
    {
        protected FeedbackModeCipher(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
            : base(iv, inputBlockSize, outputBlockSize, mode, padding)
        {
        }

        protected override void EncryptCbcBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            // Each pass consumes exactly gp bytes and lowers count by gp, so count is expected to
            // be a multiple of gp. TransformFinalBlock checks this for modes other than CFB and
            // OFB.
            while (count > 0)
            {
                ArrayCopier.W(input, inputOffset, hp, 0, gp);
                inputOffset += gp;
                TransformBlock();
                ArrayCopier.W(hp, 0, output, outputOffset, gp);
                outputOffset += gp;
                count -= gp;
            }
        }

        protected override void DecryptCbcBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            while (count > 0)
            {
                ArrayCopier.W(input, inputOffset, hp, 0, gp);
                TransformBlock();
                // The previous block in ht is XORed into hp. ht then takes this block's bytes
                // straight from input, because TransformBlock has already replaced hp. inputOffset
                // advances only in this loop, one byte at a time, so it ends at the next block.
                int num = 0;
                while (num < gp)
                {
                    hp[num] ^= ht[num];
                    ht[num] = input[inputOffset++];
                    num++;
                }
                ArrayCopier.W(hp, 0, output, outputOffset, gp);
                outputOffset += gp;
                count -= gp;
            }
        }

        protected override void EncryptOfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            ArrayCopier.W(ht, 0, hp, 0, gp);
            while (count > 0)
            {
                TransformBlock();
                // num comes from MathUtil.s with count and gp, and that many input bytes are
                // consumed per TransformBlock call. hp is not changed between calls, so each
                // transform runs on the previous result rather than on the data.
                int num = MathUtil.s(count, gp, 509, 'Ɣ');
                for (int i = 0; i < num; i++)
                {
                    output[outputOffset++] = (byte)(hp[i] ^ input[inputOffset++]);
                    count--;
                }
            }
            ArrayCopier.W(hp, 0, ht, 0, gp);
        }

        protected override void EncryptCfbBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            ArrayCopier.W(ht, 0, hp, 0, gp);
            // One output byte is produced per TransformBlock call, so a 16-byte input costs 16
            // block transforms. array holds hp from before each transform.
            byte[] array = new byte[gp];
            while (count > 0)
            {
                ArrayCopier.W(hp, 0, array, 0, gp);
                TransformBlock();
                output[outputOffset++] = (byte)(hp[0] ^ input[inputOffset++]);
                count--;
                // hp[0] moves to hp[gp - 1], and the saved bytes from array index 1 onward go to
                // the front of hp, shifting in one byte of feedback per input byte.
                hp[gp - 1] = hp[0];
                ArrayCopier.W(array, 1, hp, 0, gp - 1);
            }
            ArrayCopier.W(hp, 0, ht, 0, gp);
        }

        protected override void DecryptCfbBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            ArrayCopier.W(ht, 0, hp, 0, gp);
            byte[] array = new byte[gp];
            while (count > 0)
            {
                ArrayCopier.W(hp, 0, array, 0, gp);
                TransformBlock();
                byte b = (byte)(hp[0] ^ input[inputOffset]);
                // Unlike encryption, the input byte rather than hp[0] goes to hp[gp - 1], and it
                // is read before inputOffset advances.
                hp[gp - 1] = input[inputOffset++];
                output[outputOffset++] = b;
                count--;
                ArrayCopier.W(array, 1, hp, 0, gp - 1);
            }
            ArrayCopier.W(hp, 0, ht, 0, gp);
        }

        protected override void DecryptOfbBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            ArrayCopier.W(ht, 0, hp, 0, gp);
            while (count > 0)
            {
                TransformBlock();
                int num = MathUtil.s(count, gp, 972, 'Υ');
                for (int i = 0; i < num; i++)
                {
                    byte b = (byte)(hp[i] ^ input[inputOffset]);
                    // Each input byte replaces hp[i] after being XORed with it, so the next
                    // TransformBlock call works on input bytes rather than on its own earlier
                    // output.
                    hp[i] = input[inputOffset++];
                    output[outputOffset++] = b;
                    count--;
                }
            }
            ArrayCopier.W(hp, 0, ht, 0, gp);
        }

        protected override void EncryptEcbBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            // hp is reallocated whenever its length differs from count, so one TransformBlock call
            // covers the whole span; count 40 gives a 40-byte hp.
            if (hp == null || hp.Length != count)
            {
                hp = new byte[count];
            }
            ArrayCopier.W(input, inputOffset, hp, 0, count);
            TransformBlock();
            ArrayCopier.W(hp, 0, output, outputOffset, count);
        }

        protected override byte[] DecryptCts(byte[] input, int inputOffset, int count)
        {
            byte[] array = new byte[count + ie];
            int num = i(input, inputOffset, count, array, 0);
            // ie is tested only after i has been called, and it must exceed gp; with gp 16, ie has
            // to be at least 17.
            if (ie <= gp)
            {
                throw new Exception("CTS require the cipher text to be longer than one block.");
            }
            byte[] array2 = new byte[gp];
            ArrayCopier.W(ht, 0, array2, 0, gp);
            ArrayCopier.W(id, gp, ht, 0, ie - gp);
            // With gp 16 and ie 20, ht indices 4 through 15 are zeroed.
            for (int i = ie - gp; i < gp; i++)
            {
                ht[i] = 0;
            }
            byte[] array3 = new byte[gp];
            DecryptCbcBlocks(id, 0, gp, array3, 0);
            ArrayCopier.W(array2, 0, ht, 0, gp);
            byte[] array4 = new byte[gp];
            ArrayCopier.W(id, gp, array4, 0, ie - gp);
            ArrayCopier.W(array3, ie - gp, array4, ie - gp, 2 * gp - ie);
            byte[] array5 = new byte[gp];
            DecryptCbcBlocks(array4, 0, gp, array5, 0);
            // The result is num bytes from array, then the gp bytes of array5, then the first ie -
            // gp bytes of array3, so num + ie bytes in all.
            byte[] array6 = new byte[num + ie];
            ArrayCopier.W(array, 0, array6, 0, num);
            ArrayCopier.W(array5, 0, array6, num, array5.Length);
            ArrayCopier.W(array3, 0, array6, num + array5.Length, ie - gp);
            return array6;
        }

        public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
        {
            if (inputOffset + count > input.Length)
            {
                throw new Exception("Offset and length combination goes beyond bounds of array.");
            }
            byte[] array;
            // When ic is set, the whole span goes through EncryptEcbBlock in one call, with no
            // length or padding check.
            if (ic)
            {
                array = new byte[count];
                EncryptEcbBlock(input, inputOffset, count, array, 0);
                return array;
            }
            if (ia == CipherMode.CTS)
            {
                return DecryptCts(input, inputOffset, count);
            }
            if (ia != CipherMode.CFB && ia != CipherMode.OFB)
            {
                // CFB and OFB work byte by byte, so only the other modes need whole blocks: with
                // gp 16, count 32 passes and 33 throws.
                if ((count % gp) != 0)
                {
                    throw new Exception("Length must be a multiple of InputBlockSize.");
                }
            }
            byte[] array2 = new byte[count];
            W(input, inputOffset, count, array2, 0);
            if (ia != CipherMode.CFB && ia != CipherMode.OFB)
            {
                int i = 0;
                switch (ib)
                {
                    case PaddingMode.PKCS7:
                    case PaddingMode.ANSIX923:
                    case PaddingMode.ISO10126:
                        // These three paddings store the pad length in the last byte.
                        i = array2[array2.Length - 1];
                        // Example with gp 16 and PKCS7: a last byte of 4 requires the three bytes
                        // before it to equal 4, and 4 bytes are trimmed. ANSIX923 requires zeros
                        // there instead, while ISO10126 checks only the last byte, which must be
                        // between 1 and gp.
                        if (i == 0 || i > gp)
                        {
                            throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                        }
                        for (int index = array2.Length - i; index < array2.Length - 1; index++)
                        {
                            if ((ib == PaddingMode.PKCS7 && array2[index] != i) || (ib == PaddingMode.ANSIX923 && array2[index] != 0))
                            {
                                throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                            }
                        }
                        break;
                    case PaddingMode.Zeros:
                        // Trailing zero bytes are counted back from the end, and all of them are
                        // trimmed, including any that belonged to the data.
                        while (array2.Length > i && array2[array2.Length - (1 + i)] == 0)
                        {
                            i++;
                        }
                        break;
                    default:
                        break;
                }
                if (i > array2.Length)
                {
                    throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                }
                // When i is 0, as for padding modes not listed above, array2 is returned
                // untouched.
                if (i > 0)
                {
                    byte[] array3 = new byte[array2.Length - i];
                    ArrayCopier.W(array2, 0, array3, 0, array3.Length);
                    array2 = array3;
                }
            }
            return array2;
        }
    }

    sealed partial class BlowfishCipher : BlockCipherBase
    {
        static BlowfishCipher()
        {
            StaticInitializer.F();
        }

        /// <summary>
        /// The 18-entry l and the 256-entry q, M.h, M.Y and T are allocated here and passed with
        /// the key to BlowfishEngine.S. ProcessBlock passes them to BlowfishEngine.A in the same
        /// order, so the two argument lists must stay aligned.
        /// </summary>
        internal BlowfishCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
            : base(iv, 8, 8, mode, padding)
        {
            M = new BlowfishState();
            l = new uint[9 * 2];
            q = new uint[256];
            M.h = new uint[256];
            M.Y = new uint[256];
            T = new uint[256];
            BlowfishEngine.S(key, l, q, M.h, M.Y, T);
            gj = true;
            go = true;
        }

        protected override void ProcessBlock()
        {
            BlowfishEngine.A(hp, l, q, M.h, M.Y, T);
        }
    }
}
