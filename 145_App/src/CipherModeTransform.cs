/*
 * Implements the block-cipher modes on top of an abstract ProcessBlock that transforms the shared
 * _block buffer in place. Each Transform method copies input into _block, calls ProcessBlock, and
 * combines the result with _iv or the input to fill output. The chaining modes carry their state
 * in _iv from one call to the next, so calls on one instance must follow stream order.
 * TransformFinalBlock is the finishing entry point: it dispatches to raw, CTS or DecryptBlocks,
 * then strips padding.
 */
using System;
using System.Security.Cryptography;

internal abstract class CipherModeTransform : SymmetricTransformBase
{
    /// <summary>
    /// Must transform the _blockSize bytes of _block in place. Every mode below reads its result
    /// back from _block.
    /// </summary>
    protected abstract void ProcessBlock();

    protected CipherModeTransform(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
        : base(iv, inputBlockSize, outputBlockSize, mode, padding, feedbackSize)
    {
    }

    protected override void TransformEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        // Expects count to be a whole number of blocks, since each pass consumes exactly
        // _blockSize bytes.
        while (count > 0)
        {
            Array.Copy(input, inputOffset, _block, 0, _blockSize);
            inputOffset += _blockSize;
            ProcessBlock();
            Array.Copy(_block, 0, output, outputOffset, _blockSize);
            outputOffset += _blockSize;
            count -= _blockSize;
        }
    }

    protected override void TransformCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        while (count > 0)
        {
            Array.Copy(input, inputOffset, _block, 0, _blockSize);
            // The processed block is XORed with the previous input block, kept in _iv. The current
            // input block is then saved as the next chaining value. The input byte is read into
            // _iv before output is written, so _iv always holds input bytes.
            ProcessBlock();
            for (int index = 0; index < _blockSize; index++)
            {
                _block[index] ^= _iv[index];
                _iv[index] = input[inputOffset++];
            }
            Array.Copy(_block, 0, output, outputOffset, _blockSize);
            outputOffset += _blockSize;
            count -= _blockSize;
        }
    }

    protected override void TransformOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        // Keystream starts from _iv, and each ProcessBlock turns the previous keystream block into
        // the next one. With count 20 and block size 16, two blocks are generated, and only 4
        // bytes of the second one are used.
        Array.Copy(_iv, 0, _block, 0, _blockSize);
        while (count > 0)
        {
            ProcessBlock();
            int length = Math.Min(count, _blockSize);
            for (int index = 0; index < length; index++)
            {
                output[outputOffset++] = (byte)(_block[index] ^ input[inputOffset++]);
                count--;
            }
        }
        // The last keystream block becomes the next call's starting point. Unused bytes of it are
        // not carried over.
        Array.Copy(_block, 0, _iv, 0, _blockSize);
    }

    protected override void TransformOfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        Array.Copy(_iv, 0, _block, 0, _blockSize);
        // Holds the shift register as it was before the block function, so it can be shifted left
        // by one byte afterwards.
        byte[] register = new byte[_blockSize];
        while (count > 0)
        {
            Array.Copy(_block, 0, register, 0, _blockSize);
            ProcessBlock();
            output[outputOffset++] = (byte)(_block[0] ^ input[inputOffset++]);
            count--;
            // Appends the keystream byte as the new last register byte. The copy below then fills
            // bytes 0 to n-2 with the old register shifted left by one.
            _block[_blockSize - 1] = _block[0];
            Array.Copy(register, 1, _block, 0, _blockSize - 1);
        }
        Array.Copy(_block, 0, _iv, 0, _blockSize);
    }

    protected override void TransformCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        Array.Copy(_iv, 0, _block, 0, _blockSize);
        byte[] register = new byte[_blockSize];
        while (count > 0)
        {
            Array.Copy(_block, 0, register, 0, _blockSize);
            ProcessBlock();
            // Input byte is XORed with the first keystream byte. The input byte itself, not the
            // result, is fed back into the register, which is the decrypting direction of CFB-8.
            byte plain = (byte)(_block[0] ^ input[inputOffset]);
            _block[_blockSize - 1] = input[inputOffset++];
            output[outputOffset++] = plain;
            count--;
            Array.Copy(register, 1, _block, 0, _blockSize - 1);
        }
        Array.Copy(_block, 0, _iv, 0, _blockSize);
    }

    protected override void TransformCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        Array.Copy(_iv, 0, _block, 0, _blockSize);
        while (count > 0)
        {
            ProcessBlock();
            int length = Math.Min(count, _blockSize);
            for (int index = 0; index < length; index++)
            {
                byte plain = (byte)(_block[index] ^ input[inputOffset]);
                // Input bytes replace keystream bytes in _block, so the next ProcessBlock works on
                // the previous input block, as in CFB decryption.
                _block[index] = input[inputOffset++];
                output[outputOffset++] = plain;
                count--;
            }
        }
        Array.Copy(_block, 0, _iv, 0, _blockSize);
    }

    protected override void TransformRaw(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        // Replaces the shared _block with a buffer of exactly count bytes, so the block function
        // sees the whole input at once. _block keeps that size afterwards.
        if (_block == null || _block.Length != count)
        {
            _block = new byte[count];
        }
        Array.Copy(input, inputOffset, _block, 0, count);
        ProcessBlock();
        Array.Copy(_block, 0, output, outputOffset, count);
    }

    protected override byte[] TransformCtsFinal(byte[] input, int inputOffset, int count)
    {
        // Buffer sized for the ordinary blocks plus the held-back tail of _lastBlockLength bytes.
        byte[] output = new byte[count + _lastBlockLength];
        int written = this.TransformBlocks(input, inputOffset, count, output, 0);
        // Ciphertext stealing needs a full block plus a partial tail. With block size 16,
        // _lastBlockLength must be at least 17.
        if (_lastBlockLength <= _blockSize)
        {
            throw new Exception("CTS require the cipher text to be longer than one block.");
        }

        // With block size 16 and _lastBlockLength 20, tailLength is 4.
        int tailLength = _lastBlockLength - _blockSize;

        byte[] savedIv = new byte[_blockSize];
        Array.Copy(_iv, 0, savedIv, 0, _blockSize);
        // The chaining value becomes the 4 tail bytes padded with 12 zeros. Decrypting the first
        // full held block under it yields the last plaintext in bytes 0 to 3, and the stolen bytes
        // in 4 to 15.
        Array.Copy(_lastBlock, _blockSize, _iv, 0, tailLength);
        for (int index = tailLength; index < _blockSize; index++)
        {
            _iv[index] = 0;
        }

        byte[] lastPlain = new byte[_blockSize];
        this.TransformCbc(_lastBlock, 0, _blockSize, lastPlain, 0);
        // Restores the real chaining value, which TransformCbc overwrote, so the rebuilt block
        // decrypts against the preceding ciphertext.
        Array.Copy(savedIv, 0, _iv, 0, _blockSize);

        byte[] rebuilt = new byte[_blockSize];
        Array.Copy(_lastBlock, _blockSize, rebuilt, 0, tailLength);
        // Rebuilt block is the 4 tail bytes followed by the 12 stolen bytes (2*16-20), which
        // restores the full penultimate ciphertext block.
        Array.Copy(lastPlain, tailLength, rebuilt, tailLength, 2 * _blockSize - _lastBlockLength);

        byte[] previousPlain = new byte[_blockSize];
        this.TransformCbc(rebuilt, 0, _blockSize, previousPlain, 0);

        // Result is the ordinary output, one full block from previousPlain, then tailLength bytes
        // of lastPlain. In the example that is written + 16 + 4 bytes.
        byte[] result = new byte[written + _lastBlockLength];
        Array.Copy(output, 0, result, 0, written);
        Array.Copy(previousPlain, 0, result, written, previousPlain.Length);
        Array.Copy(lastPlain, 0, result, written + previousPlain.Length, tailLength);
        return result;
    }

    protected override void TransformCtr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        while (count > 0)
        {
            // _iv is the counter. It is copied and processed fresh for every block, and it
            // advances after each block, including a partial final one. With count 20 it advances
            // twice.
            Array.Copy(_iv, 0, _block, 0, _blockSize);
            ProcessBlock();
            int length = _blockSize;
            if (count < _blockSize)
            {
                length = count;
            }
            for (int index = 0; index < length; index++)
            {
                output[outputOffset++] = (byte)(_block[index] ^ input[inputOffset++]);
            }
            count -= length;
            IncrementCounter(_iv);
        }
    }

    /// <summary>
    /// Empty hook in this class. Overriding classes may use it.
    /// </summary>
    public virtual void Configure(byte[] first, byte[] second, byte[] third, int count)
    {
    }

    public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        if (inputOffset + inputCount > inputBuffer.Length)
        {
            throw new Exception("Offset and length combination goes beyond bounds of array.");
        }

        if (_useRawTransform)
        {
            byte[] raw = new byte[inputCount];
            TransformRaw(inputBuffer, inputOffset, inputCount, raw, 0);
            return raw;
        }

        if (_mode == CipherMode.CTS)
        {
            return TransformCtsFinal(inputBuffer, inputOffset, inputCount);
        }

        // OFB, and CFB without padding, accept any length. Every other mode needs whole blocks.
        bool isStreamMode = _mode == CipherMode.OFB || (_mode == CipherMode.CFB && _padding == PaddingMode.None);
        if (!isStreamMode && inputCount % _blockSize != 0)
        {
            throw new Exception("Length must be a multiple of InputBlockSize.");
        }

        byte[] output = new byte[inputCount];
        this.DecryptBlocks(inputBuffer, inputOffset, inputCount, output, 0);

        // Padding is never stripped in OFB. In every other mode, padding is removed according to
        // _padding.
        if (_mode != CipherMode.OFB)
        {
            int paddingLength = 0;
            switch (_padding)
            {
                case PaddingMode.PKCS7:
                case PaddingMode.ANSIX923:
                case PaddingMode.ISO10126:
                    // Last byte gives the pad length, which must be 1 to _blockSize. For PKCS7, a
                    // last byte of 3 requires the two bytes before it to be 3 as well, and
                    // ANSIX923 requires them to be 0. ISO10126 pad bytes are not checked.
                    paddingLength = output[output.Length - 1];
                    if (paddingLength == 0 || paddingLength > _blockSize)
                    {
                        throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                    }
                    for (int index = output.Length - paddingLength; index < output.Length - 1; index++)
                    {
                        if ((_padding == PaddingMode.PKCS7 && output[index] != paddingLength) || (_padding == PaddingMode.ANSIX923 && output[index] != 0))
                        {
                            throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                        }
                    }
                    break;
                case PaddingMode.Zeros:
                    // Counts every trailing zero byte. A plaintext ending 41 00 00 gives a pad
                    // length of 2.
                    while (output.Length > paddingLength && output[output.Length - (1 + paddingLength)] == 0)
                    {
                        paddingLength++;
                    }
                    break;
            }

            // Ensures the trimmed length below cannot go negative.
            if (paddingLength < 0 || paddingLength > output.Length)
            {
                throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
            }

            if (paddingLength > 0)
            {
                byte[] trimmed = new byte[output.Length - paddingLength];
                Array.Copy(output, 0, trimmed, 0, trimmed.Length);
                output = trimmed;
            }
        }
        return output;
    }
}
