/*
 * Configures a cipher limited to a 128-bit key and a 64-bit block, defaulting to CBC without
 * padding, and builds the encrypt and decrypt transforms from the stored round count and option
 * value.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers;

internal class CipherAlgorithm : CipherBase
{
    private TeaCore.Cell cell;

    public CipherAlgorithm()
    {
        position = 0;
        cell.Value = 0;
        Array array = Array.CreateInstance(typeof(KeySizes), 1);
        ((KeySizes[])array)[0] = new KeySizes(128, 128, 0);
        LegalKeySizesValue = (KeySizes[])array;
        array = Array.CreateInstance(typeof(KeySizes), 1);
        ((KeySizes[])array)[0] = new KeySizes(64, 64, 0);
        LegalBlockSizesValue = array as KeySizes[];
        // This 64 replaces the earlier zero and reaches each transform as its round count, while
        // cell.Value's zero reaches it as the option.
        position = 64;
        BlockSizeValue = 64;
        FeedbackSizeValue = 64;
        KeySizeValue = 128;
        ModeValue = CipherMode.CBC;
        PaddingValue = PaddingMode.None;
    }

    public override void GenerateKey()
    {
        // A 128-bit key size gives 16 random key bytes.
        SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
        // A 64-bit feedback size gives an 8-byte IV, one block.
        SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        IDisposable result = new DecryptTransform(rgbKey, rgbIV, ModeValue, PaddingValue, position, cell.Value);
        return (ICryptoTransform)result;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        IDisposable result = new EncryptTransform(rgbKey, rgbIV, ModeValue, PaddingValue, position, cell.Value);
        return (ICryptoTransform)result;
    }
}
