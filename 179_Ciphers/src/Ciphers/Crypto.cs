/*
 * Implements block-cipher modes on top of one in-place block routine. Each mode method loads
 * InputBuffer, calls TransformBlock2 to change it in place, then copies it out or XORs it with the
 * input. Most modes then save the final register back into IV, so a later call continues the same
 * chain. TransformFinalBlock picks the path for the last call: a single-buffer pass once
 * finalized, a stealing path for CTS, or padding of the tail followed by TransformCore.
 * KeyedCipherTransform supplies the block routine by expanding its key once into RoundKeys.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Ciphers
{
    internal abstract class BlockCipherTransform : SymmetricTransformBase
    {
        internal CipherState RoundState;
        internal byte[] Chaining;
        internal byte[] Scratch;
        internal uint[] EncryptKeys;
        internal uint[] DecryptKeys;
        internal uint[] RoundKeys;
        internal Rc4Generator Tables;
        internal uint[] ScratchWords;
        internal uint[] TempWords;

        /// <summary>
        /// Works on the BlockBytes bytes in InputBuffer in place; every mode below reads its result
        /// back from InputBuffer.
        /// </summary>
        protected abstract void TransformBlock2();

        protected BlockCipherTransform(byte[] iv, int blockSize, int keySize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, blockSize, keySize, mode, padding)
        {
        }

        protected override void ProcessEcb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            // Each pass consumes exactly BlockBytes bytes, so inputCount is expected to be a whole
            // number of blocks; 32 bytes with 16-byte blocks runs the loop twice.
            while (inputCount > 0)
            {
                Array.Copy(input, inputOffset, InputBuffer, 0, BlockBytes);
                inputOffset += BlockBytes;
                TransformBlock2();
                Array.Copy(InputBuffer, 0, output, outputOffset, BlockBytes);
                outputOffset += BlockBytes;
                inputCount -= BlockBytes;
            }
        }

        protected override void ProcessCbc(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            // Each input block is XORed into the previous output before the transform, so
            // InputBuffer always holds the last output block, which is saved into IV at the end.
            Array.Copy(IV, 0, InputBuffer, 0, BlockBytes);
            while (inputCount > 0)
            {
                for (int j = 0; j < BlockBytes; j++)
                {
                    InputBuffer[j] ^= input[inputOffset++];
                }
                TransformBlock2();
                Array.Copy(InputBuffer, 0, output, outputOffset, BlockBytes);
                outputOffset += BlockBytes;
                inputCount -= BlockBytes;
            }
            Array.Copy(InputBuffer, 0, IV, 0, BlockBytes);
        }

        protected override void ProcessCfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            Array.Copy(IV, 0, InputBuffer, 0, BlockBytes);
            while (inputCount > 0)
            {
                // The register is transformed first and then used as keystream, and the result is
                // transformed again on the next pass; a short tail uses only take bytes, e.g. 20
                // bytes with 16-byte blocks gives a 16-byte pass then a 4-byte pass.
                TransformBlock2();
                int take = Math.Min(inputCount, BlockBytes);
                for (int j = 0; j < take; j++)
                {
                    output[outputOffset++] = (byte)(InputBuffer[j] ^ input[inputOffset++]);
                    inputCount--;
                }
            }
            Array.Copy(InputBuffer, 0, IV, 0, BlockBytes);
        }

        protected override void ProcessOfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            Array.Copy(IV, 0, InputBuffer, 0, BlockBytes);
            byte[] shift = new byte[BlockBytes];
            while (inputCount > 0)
            {
                // One output byte per transform: the register is saved and transformed, and its
                // first byte is the keystream. The register then becomes the saved bytes shifted
                // left by one, with that keystream byte placed at the end.
                Array.Copy(InputBuffer, 0, shift, 0, BlockBytes);
                TransformBlock2();
                output[outputOffset++] = (byte)(InputBuffer[0] ^ input[inputOffset++]);
                inputCount--;
                InputBuffer[BlockBytes - 1] = InputBuffer[0];
                Array.Copy(shift, 1, InputBuffer, 0, BlockBytes - 1);
            }
            Array.Copy(InputBuffer, 0, IV, 0, BlockBytes);
        }

        protected override void ProcessCtr(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            Array.Copy(IV, 0, InputBuffer, 0, BlockBytes);
            byte[] shift = new byte[BlockBytes];
            while (inputCount > 0)
            {
                Array.Copy(InputBuffer, 0, shift, 0, BlockBytes);
                TransformBlock2();
                // Same one-byte shift as the OFB loop, but the byte fed back into the last
                // position is the output byte (input XOR keystream), not the keystream byte.
                byte value = (byte)(InputBuffer[0] ^ input[inputOffset++]);
                InputBuffer[BlockBytes - 1] = value;
                output[outputOffset++] = value;
                inputCount--;
                Array.Copy(shift, 1, InputBuffer, 0, BlockBytes - 1);
            }
            Array.Copy(InputBuffer, 0, IV, 0, BlockBytes);
        }

        protected override void ProcessCts(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            Array.Copy(IV, 0, InputBuffer, 0, BlockBytes);
            while (inputCount > 0)
            {
                // The output bytes overwrite the register and so feed the next transform; on a
                // short tail only the first take bytes of the register change.
                TransformBlock2();
                int take = Math.Min(inputCount, BlockBytes);
                for (int j = 0; j < take; j++)
                {
                    byte value = (byte)(InputBuffer[j] ^ input[inputOffset++]);
                    InputBuffer[j] = value;
                    output[outputOffset++] = value;
                    inputCount--;
                }
            }
            Array.Copy(InputBuffer, 0, IV, 0, BlockBytes);
        }

        protected override void ProcessPcbc(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            // InputBuffer is reallocated to exactly inputCount bytes when its length differs, so
            // TransformBlock2 sees the whole input in one call rather than block by block.
            if (InputBuffer == null || InputBuffer.Length != inputCount) InputBuffer = new byte[inputCount];
            Array.Copy(input, inputOffset, InputBuffer, 0, inputCount);
            TransformBlock2();
            Array.Copy(InputBuffer, 0, output, outputOffset, inputCount);
        }

        protected override byte[] FinalizeBlock(byte[] input, int inputOffset, int inputCount)
        {
            byte[] head = new byte[inputCount + PendingCount];
            int written = this.TransformPadded(input, inputOffset, inputCount, head, 0);
            // More than one whole block must be pending; with 16-byte blocks, 16 pending bytes
            // throws and 20 continues.
            if (PendingCount <= BlockBytes) throw new Exception(StringTable2.DecodeString(1617503405, typeof(PathWriter), 3));
            byte[] first = new byte[BlockBytes];
            // Because ProcessCbc stores its last block into IV, the second ProcessCbc call below
            // chains from this first one.
            ProcessCbc(PendingBuffer, 0, BlockBytes, first, 0);
            // Zero-fills PendingBuffer past PendingCount, so the partial second block is padded
            // with zeros before it is processed.
            for (int j = PendingCount; j < PendingBuffer.Length; j++)
            {
                PendingBuffer[j] = 0;
            }
            byte[] last = new byte[BlockBytes];
            ProcessCbc(PendingBuffer, BlockBytes, BlockBytes, last, 0);
            // Output order is head, then the full last block, then the first block cut to the tail
            // length: with 20 pending bytes and 16-byte blocks that is 16 bytes of last, then 4 of
            // first, for written + 20 in total.
            byte[] result = new byte[written + PendingCount];
            Array.Copy(head, 0, result, 0, written);
            Array.Copy(last, 0, result, written, last.Length);
            Array.Copy(first, 0, result, written + last.Length, PendingCount - BlockBytes);
            return result;
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // Rejects an offset and count that reach past the end of inputBuffer.
            if (inputOffset + inputCount > inputBuffer.Length) throw new Exception(EncodedRecord.DecodeString(null, 2130588046, 2, 13));

            // Once finalized, input takes the single-buffer path with no mode or padding handling.
            if (IsFinalized)
            {
                byte[] raw = new byte[inputCount];
                ProcessPcbc(inputBuffer, inputOffset, inputCount, raw, 0);
                return raw;
            }

            if (Mode == System.Security.Cryptography.CipherMode.CTS) return FinalizeBlock(inputBuffer, inputOffset, inputCount);

            // CFB and OFB skip all padding; every other mode must reach a whole number of blocks.
            int rem = inputCount % BlockBytes;
            if (Mode != System.Security.Cryptography.CipherMode.CFB && Mode != System.Security.Cryptography.CipherMode.OFB)
            {
                // With no padding, a partial tail is rejected.
                if (rem > 0 && Padding == PaddingMode.None) throw new Exception(StringTable2.DecodeString(1617503262, typeof(ObjectBase), 6));

                if (Padding != PaddingMode.None)
                {
                    // When rem is 0 this yields a whole extra block of padding, except with Zeros
                    // padding, which adds nothing to whole blocks.
                    int pad = (Padding == PaddingMode.Zeros && rem == 0) ? 0 : BlockBytes - rem;
                    if (pad > 0)
                    {
                        byte[] padded = new byte[inputCount + pad];
                        Array.Copy(inputBuffer, inputOffset, padded, 0, inputCount);

                        byte last;
                        switch (Padding)
                        {
                            case PaddingMode.PKCS7:
                            case PaddingMode.ANSIX923:
                            case PaddingMode.ISO10126:
                                last = (byte)pad;
                                break;
                            case PaddingMode.Zeros:
                                last = 0;
                                break;
                            default:
                                throw new Exception(StringTable2.DecodeString(1617503262, typeof(ObjectBase), 6));
                        }

                        // Worked layout for 16-byte blocks and 13 input bytes (pad 3): PKCS7
                        // writes 03 03 03, ANSIX923 writes 00 00 03, ISO10126 writes two random
                        // bytes then 03, and Zeros writes 00 00 00. The random bytes are drawn
                        // once per call and indexed by position modulo BlockBytes.
                        byte[] random = CryptoHelper2.GenerateRandomBytes(BlockBytes);
                        for (int j = inputCount; j < inputCount + pad; j++)
                        {
                            byte value = last;
                            if (j < inputCount + pad - 1)
                            {
                                if (Padding == PaddingMode.ANSIX923) value = 0;
                                else if (Padding == PaddingMode.ISO10126) value = random[j % BlockBytes];
                            }
                            padded[j] = value;
                        }

                        // Later steps read the padded copy from offset zero.
                        inputBuffer = padded;
                        inputOffset = 0;
                        inputCount += pad;
                    }
                }
            }

            // The result is sized to the count after padding, which TransformCore then fills.
            byte[] result = new byte[inputCount];
            TransformCore(inputBuffer, inputOffset, inputCount, result, 0);
            return result;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetWindowState<TForm>(TForm form, FormWindowState state, int key1, int key2) where TForm : Form
        {
            // Sets the window state only when key1 XOR key2 equals 13; any other pair leaves the
            // form unchanged.
            if (((key1 ^ key2) - 13) == 0) form.WindowState = state;
        }
    }

    internal sealed class KeyedCipherTransform : BlockCipherTransform
    {
        /// <summary>
        /// Replaced in the constructor by the round count that ExpandKey returns.
        /// </summary>
        private int rounds = 10;

        internal KeyedCipherTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode p) : base(iv, 16, 16, mode, p)
        {
            // RoundKeys holds 64 words of expanded key; the second 64-word array passed to
            // ExpandKey is not kept after the call.
            RoundKeys = new uint[64];
            rounds = AesCipher3.ExpandKey(key, RoundKeys, new uint[64]);
            ReuseEnabled = true;
            MultiBlockEnabled = true;
        }

        protected override void TransformBlock2()
        {
            // Every mode uses this encrypt routine; no separate decrypt routine is called.
            AesCipher3.EncryptBlock(InputBuffer, RoundKeys, rounds);
        }

        [System.Security.SecuritySafeCritical]
        static KeyedCipherTransform()
        {
            // Runs once, before the type is first used.
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static double ComputePower(double x, double y, char key1, char key2)
        {
            // Returns x raised to y only when key1 XOR key2 equals 60; otherwise it returns x
            // unchanged, so x = 2 and y = 3 give either 8 or 2.
            if (((key1 ^ key2) - 60) == 0) return System.Math.Pow(x, y);
            return x;
        }
    }
}
