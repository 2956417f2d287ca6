/*
 * Adapts PrimitiveCipher to ICryptoTransform by sending each call to its encrypt or decrypt
 * routine according to the direction chosen at construction. Intermediate blocks are processed
 * with the final flag false. TransformFinalBlock sets it true and returns a result trimmed to the
 * byte count reported. For CFB without padding it pads an incomplete last block with zeros,
 * transforms it, and cuts the output back to the input length.
 */
using System;
using System.Security.Cryptography;

namespace Aggregates
{
    internal sealed class PrimitiveCipherTransform : ICryptoTransform, IDisposable
    {
        #region mdy159
        public Int32 InputBlockSize
        {
            get
            {
                // The size is fixed at 128 regardless of the helper's configured block size.
                int blockSizeVal = 128;
                return blockSizeVal;
            }
        }
        #endregion mdy159

        #region mdy160
        public Int32 OutputBlockSize
        {
            get
            {
                int blockSizeVal = 128;
                return blockSizeVal;
            }
        }
        #endregion mdy160

        #region mdy161
        public Boolean CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }
        #endregion mdy161

        #region mdy162
        public Boolean CanReuseTransform
        {
            get
            {
                return true;
            }
        }
        #endregion mdy162

        #region mdy167
        private bool m_encryptorMode;
        #endregion mdy167

        #region mdy168
        private PrimitiveCipher algorithmHelper = new PrimitiveCipher();
        #endregion mdy168

        #region mdy169
        public PrimitiveCipherTransform(byte[] rgbKey, byte[] rgbIV, bool encryptorMode,
                       CipherMode mode, PaddingMode padding, int feedbackSizeInBits)
        {
            this.m_encryptorMode = encryptorMode;
            // All cipher state lives in the helper, which is configured once here with the key,
            // IV, direction, mode, padding and feedback size.
            algorithmHelper.j(rgbKey, rgbIV, encryptorMode, mode, padding, feedbackSizeInBits);
        }
        #endregion mdy169

        #region mdy170
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount,
                byte[] outputBuffer, int outputOffset)
        {
            int cbData;
            // First do the actual encryption
            if (this.m_encryptorMode)
            {
                // The last argument false marks a non-final block. The helper's count of bytes
                // written is returned unchanged.
                cbData = algorithmHelper.a(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
            }
            else
            {
                cbData = algorithmHelper.G(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
            }

            return cbData;
        }
        #endregion mdy170

        #region mdy171
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            var cbData = 0;

            byte[] inputData;
            byte[] outputData;

            //The last two blocks form a special case.
            if (algorithmHelper.L() == CipherMode.CFB && algorithmHelper.P() == PaddingMode.None)
            {
                // If the last block is not full, it is padded to a full block.
                int FullBlockSize = algorithmHelper.x();
                // With a full block size of 16 and inputCount 20, the last 4 bytes are padded with
                // 12 zero bytes to a 32-byte buffer. After the transform, only the first 20 output
                // bytes are returned.
                if (inputCount % FullBlockSize != 0)
                {
                    var lastIncompleteBlockSize = inputCount % FullBlockSize;

                    // The number of bytes needed to fill the last block
                    var paddedLastCompleteBlockSize = FullBlockSize - lastIncompleteBlockSize;

                    // Allocate a buffer to use for padding
                    inputData = new byte[inputCount
                                            + paddedLastCompleteBlockSize];

                    // Copy our data to this buffer
                    Array.Copy(inputBuffer, inputOffset, inputData, 0, inputCount);

                    outputData = new byte[inputData.Length];

                    //Perform encryption/decryption
                    if (m_encryptorMode)
                    {
                        cbData = algorithmHelper.a(inputData, 0, inputData.Length, outputData, 0, true);
                    }
                    else
                    {
                        cbData = algorithmHelper.G(inputData, 0, inputData.Length, outputData, 0, true);
                    }

                    // Reconstruct the exact original length to return

                    var reconstructedPlainText = new byte[inputCount];
                    Array.Copy(outputData, 0, reconstructedPlainText, 0, inputCount);

                    // we're done
                    return reconstructedPlainText;
                }
            }

            //Padded cipher text...
            if (m_encryptorMode)
            {
                // Encryption gets 16 bytes of extra room for output that can grow by up to one
                // block. Decryption output is no larger than its input.
                inputData = new byte[inputCount + 16];
                cbData = algorithmHelper.a(inputBuffer, inputOffset, inputCount, inputData, 0, true);
            }
            else
            {
                inputData = new byte[inputCount];
                cbData = algorithmHelper.G(inputBuffer, inputOffset, inputCount, inputData, 0, true);
            }

            // cbData from the helper decides the returned length, so any unused room in the
            // working buffer is dropped.
            outputData = new byte[cbData];
            Array.Copy(inputData, 0, outputData, 0, cbData);
            return outputData;
        }
        #endregion mdy171

        #region mdy172
        public void SetBlockSize(int blockSize)
        {
            algorithmHelper.c(blockSize);
        }
        #endregion mdy172

        #region mdy173
        public void SetCounter(long counter)
        {
            algorithmHelper.G(counter);
        }
        #endregion mdy173

        #region mdy172
        public void Dispose()
        {
            // Helper resources are released through y. The transform cannot be used after this
            // call.
            algorithmHelper.y();
            GC.SuppressFinalize(this);
        }
        #endregion mdy172
    }
}
