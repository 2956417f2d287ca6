/*
 * Encrypts 8-byte blocks through the base transform, running the block function over InputBuffer
 * with the key loaded into four words.
 */
using System.Security.Cryptography;

namespace Ciphers;

internal sealed class EncryptTransform : BlockCipherTransform
{
    private uint[] keySchedule;

    private StreamDecoder.FrameState state;

    internal EncryptTransform(byte[] keyBytes, byte[] iv, CipherMode mode, PaddingMode padding, int roundCount, int option)
        : base(iv, 8, 8, mode, padding)
    {
        state = new StreamDecoder.FrameState();
        keySchedule = new uint[4];
        state.frameIndex = 32;
        state.frameLength = 0;
        TeaCore.LoadKey(keyBytes, keySchedule);
        // frameIndex carries the round count and frameLength the option value, and both replace
        // the defaults set just above.
        state.frameIndex = roundCount;
        state.frameLength = option;
        ReuseEnabled = true;
        MultiBlockEnabled = true;
    }

    protected override void TransformBlock2()
    {
        TeaCore.EncryptBlocks(InputBuffer, keySchedule, state.frameIndex, state.frameLength);
    }
}
