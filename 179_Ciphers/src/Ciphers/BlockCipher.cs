/*
 * Configures a cipher with a fixed 64-bit block and 40 to 128-bit keys, defaulting to CBC mode
 * without padding. It hands key, IV, mode and padding to separate encryptor and decryptor
 * transforms, and sizes random keys and IVs from the current key and feedback sizes.
 */
namespace Ciphers {
      using System.Security.Cryptography;

      internal class BlockCipher : CipherBase {
            [System.Security.SecuritySafeCritical]
            static BlockCipher() {
                  ResourceProvider.RegisterResourceResolver();
            }

            public BlockCipher() {
                  BlockCipher cipher = this;
                        object sizes = new KeySizes[1];
                        ((KeySizes[])sizes)[0] = new KeySizes(40, 128, 8);
                        // Legal keys run from 40 to 128 bits in 8-bit steps.
                        cipher.LegalKeySizesValue = (KeySizes[])sizes;
                  BlockCipher cipher2 = this;
                        object sizes2 = new KeySizes[1];
                        ((KeySizes[])sizes2)[0] = new KeySizes(64, 64, 0);
                        // A zero skip with equal minimum and maximum allows only a 64-bit block.
                        cipher2.LegalBlockSizesValue = (KeySizes[])sizes2;
                  BlockSizeValue = 64;
                  FeedbackSizeValue = 64;
                  KeySizeValue = 128;
                  // Mode and padding are read when a transform is created, so changing them later
                  // only affects transforms created afterwards.
                  ModeValue = CipherMode.CBC;
                  PaddingValue = PaddingMode.None;
            }

            public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
                  return new BlockDecryptor(key, iv, ModeValue, PaddingValue);
            }

            public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
                  return new BlockEncryptor(key, iv, ModeValue, PaddingValue);
            }

            public override void GenerateKey() {
                  // With the default 128-bit key size, this requests 16 random bytes.
                  SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
            }

            public override void GenerateIV() {
                  // The IV length follows the 64-bit feedback size, which gives 8 bytes, the same
                  // as one block.
                  SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
            }

            public override void SetKey(byte[] value) {
                  base.SetKey(value);
            }
      }
}
