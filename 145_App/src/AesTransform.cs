/*
 * Wraps the AesEngine block function for the shared cipher-mode transform. The constructor expands
 * the key into round keys and records the round count that ExpandKey returns. Each block call then
 * runs the engine over _block.
 */
using System.Security.Cryptography;

internal sealed class AesTransform : EncryptingTransformBase
{
    private uint[] _roundKeys = new uint[64];
    private int _rounds = 10;

    internal AesTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
        : base(iv, 16, 16, mode, padding, feedbackSize)
    {
        _rounds = AesEngine.ExpandKey(key, 0, key.Length, _roundKeys, new uint[64]);
        _canReuseTransform = true;
        _canTransformMultipleBlocks = true;
    }

    protected override void EncryptBlock()
    {
        AesEngine.EncryptBlock(_block, _roundKeys, _rounds);
    }
}
