/*
 * Decrypts or encrypts byte arrays with one shared cipher object, setting key, IV and the two zero
 * settings anew before each run. Both public calls return null when the key is null.
 */
using System;

namespace ruo240C;

internal sealed class KqN
{
    private NFP cipher;

    public KqN()
    {
        cipher = new NFP();
    }

    public byte[] j(byte[] key, byte[] cipherText)
    {
        byte[] result = null;
        if (key != null)
        {
            // Needs at least 65 bytes: one leading byte, 32 skipped bytes and a 16-byte IV take
            // the first 49, which leaves at least 16 data bytes. For an 80-byte input the IV is
            // bytes 33 to 48 and the data is the last 31 bytes.
            if (cipherText.Length < 65)
            {
                throw new Exception("Invalid cipher text size.");
            }
            int offset = 0;
            offset++;
            offset += 32;
            byte[] iv = new byte[16];
            KtU.I(cipherText, offset, iv, 0, iv.Length);
            offset += iv.Length;
            int dataOffset = offset;
            int dataLength = cipherText.Length - offset;
            byte[] data = new byte[dataLength];
            KtU.I(cipherText, dataOffset, data, 0, dataLength);
            result = Decrypt(key, iv, data);
        }
        return result;
    }

    public byte[] j(byte[] key, byte[] iv, byte[] data)
    {
        byte[] result = null;
        if (key != null)
        {
            result = Encrypt(key, iv, data);
        }
        return result;
    }

    private byte[] Decrypt(byte[] key, byte[] iv, byte[] data)
    {
        cipher.E(key);
        cipher.H(iv);
        cipher.m(0);
        cipher.U(0);
        cipher.S(data);
        cipher.x();
        byte[] result = cipher.I();
        return result;
    }

    private byte[] Encrypt(byte[] key, byte[] iv, byte[] data)
    {
        cipher.E(key);
        cipher.H(iv);
        cipher.m(0);
        cipher.U(0);
        cipher.S(data);
        cipher.p();
        byte[] result = cipher.I();
        return result;
    }
}
