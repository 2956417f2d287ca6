/*
 * Decrypts 8-byte blocks through the base transform: the key is loaded into four words, and each
 * block goes through the block function with the caller's round count and option value.
 */
using System.Security.Cryptography;

namespace Ciphers;

internal sealed class DecryptTransform : SymmetricTransformBase2
{
    private uint[] keySchedule;

    private int rounds;

    private TeaCore.Cell cell;

    internal DecryptTransform(byte[] keyBytes, byte[] iv, CipherMode mode, PaddingMode padding, int roundCount, int option)
        : base(iv, 8, 8, mode, padding)
    {
        keySchedule = new uint[4];
        rounds = 32;
        cell.Value = 0;
        TeaCore.LoadKey(keyBytes, keySchedule);
        rounds = roundCount;
        cell.Value = option;
        ReuseEnabled = true;
        MultiBlockEnabled = true;
    }

    protected override void ProcessBlock()
    {
        // CFB and OFB build their keystream with the forward function in both directions, so
        // decryption encrypts here.
        if (Mode == CipherMode.CFB || Mode == CipherMode.OFB)
        {
            TeaCore.EncryptBlocks(InputBuffer, keySchedule, rounds, cell.Value);
        }
        else
        {
            TeaCore.DecryptBlocks(InputBuffer, keySchedule, rounds, cell.Value);
        }
    }
}
