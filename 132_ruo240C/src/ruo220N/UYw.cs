/*
 * Unpacks a framed byte blob and runs its body through one Xig instance; v runs plain bytes
 * through the same instance with a caller-supplied IV. Both public methods return null at once
 * when password is null. The private helpers make the same call sequence on the shared Xig and
 * differ only in the final call (i versus B), then return what f() yields. Because that instance
 * is reconfigured with key, IV and input on every call, no setting carries over between calls.
 */
namespace ruo220N {
using System;
using System.Data.SqlClient;

using System.Security.Cryptography;

internal sealed class UYw {
    Xig aesCipher;
    public UYw() {
      aesCipher = new Xig();
    }

    public byte[] G(byte[] password, byte[] cipherTextBytes) {
        byte[] rv = null;
        if (password != null) {
            // The layout is 1 version byte, 32 skipped bytes and a 16-byte IV, so 49 header bytes;
            // the 65-byte minimum leaves at least 16 body bytes. A null cipherTextBytes throws
            // NullReferenceException here.
            if (cipherTextBytes.Length < 65) {
                throw new Exception("Invalid cipher text size.");
            }

            int indexOfCursorAtCipherTextBytes = 0;
            byte version = cipherTextBytes[indexOfCursorAtCipherTextBytes];
            indexOfCursorAtCipherTextBytes++;

            indexOfCursorAtCipherTextBytes += 32;

            byte[] AES_IV = new byte[16];
            Buffer.BlockCopy(cipherTextBytes, indexOfCursorAtCipherTextBytes, AES_IV, 0, AES_IV.Length);
            indexOfCursorAtCipherTextBytes += AES_IV.Length;

            // Build encrypted message block
            int cipherMessageOffset = indexOfCursorAtCipherTextBytes;
            // For a 97-byte input the body starts at offset 49 and spans 48 bytes.
            int cipherMessageSize   = cipherTextBytes.Length - indexOfCursorAtCipherTextBytes;

            byte[] cipherBytes = new byte[cipherMessageSize];
            Buffer.BlockCopy(cipherTextBytes, cipherMessageOffset, cipherBytes, 0, cipherBytes.Length);

            rv = aesDecryptCBC(password, AES_IV, cipherBytes);
        }

        return rv;
    }

    /// <summary>
    /// Returns only the bytes from the shared Xig, without the 49-byte prefix that G skips, so this
    /// output is not in the layout G reads.
    /// </summary>
    public byte[] v(byte[] password, byte[] iv, byte[] clearTextBytes) {
        byte[] rv = null;
        if (password != null) {
            rv = aesEncryptCBC(password, iv, clearTextBytes);
        }
        return rv;
    }

    private byte[] aesDecryptCBC(byte[] key, byte[] iv, byte[] cipherText) {
        this.aesCipher.P(key);
        this.aesCipher.C(iv);
        this.aesCipher.K(0);
        this.aesCipher.f(0);
        this.aesCipher.U(cipherText);
        this.aesCipher.i();

        byte[] clearb = this.aesCipher.f();
        return clearb;
    }

    private byte[] aesEncryptCBC(byte[] key, byte[] iv, byte[] clearText) {
        this.aesCipher.P(key);
        this.aesCipher.C(iv);
        this.aesCipher.K(0);
        this.aesCipher.f(0);
        this.aesCipher.U(clearText);
        this.aesCipher.B();

        byte[] b = this.aesCipher.f();
        return b;
    }
}
}
