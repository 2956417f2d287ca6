/*
 * Builds a key and a 32-byte iv for one connection when encryption is requested; Default holds an
 * unencrypted instance whose key and iv are null.
 */
using System;
using System.Security.Cryptography;

namespace Archiving {
  internal class EncryptionKeyHolder : CachedStatement {
    public readonly bool isEncrypted;

    public readonly byte[] key;

    public readonly byte[] iv;

    /// <summary>
    /// Built once when the type is initialized; if construction throws, Default is null instead of
    /// the type failing to load.
    /// </summary>
    public static EncryptionKeyHolder Default = CreateDefault();

    private static EncryptionKeyHolder CreateDefault() {
      try {
        return new EncryptionKeyHolder(null, false);
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// compress alone decides isEncrypted; when it is false, userKey is ignored.
    /// </summary>
    public EncryptionKeyHolder(string userKey, bool compress) {
      isEncrypted = compress;
      if (!isEncrypted) {
        this.key = null;
        iv = null;
        return;
      }

      this.key = ConnectionFactory3.eA(32);
      byte[] bytes = null;
      // A blank userKey leaves bytes null and takes the fallback branch; a decoding failure is
      // rethrown as ArgumentException naming userKey.
      if (!StringUtil.IsBlank(userKey)) {
        try {
          bytes = StringUtil.Su(userKey);
        } catch (Exception e) {
          throw new ArgumentException("The encryption key could not be decoded.", nameof(userKey), e);
        }
      }

      if (bytes == null) {
        byte[] array = new byte[7] { 0, 0, 0, 0, 0, 0, 0 };
        byte[] array2 = null;
        try {
          array2 = CryptoHelper.DecryptWithPassword(StringUtil.BR(array), "ENCRYPTED_KEY_PLACEHOLDER");
        } catch (Exception) {
        }

        // If the fallback call throws, the exception is swallowed and iv is set to null.
        iv = array2;
      } else if (bytes.Length == 32) {
        iv = bytes;
      } else if (bytes.Length > 32) {
        iv = new byte[32];
        Clock.n(bytes, 0, iv, 0, Math.Min(bytes.Length, 32));
      } else {
        throw ErrorFactory3.I(ErrorCode.DS11, "The encryption key length is invalid. The provided key must be {0} bits, but the actual length is {1} bits.", 256, bytes.Length * 8);
      }
    }

    public void Flush() {
    }
  }
}
