/*
 * Builds per-key state once in the constructor, then runs one of two ႰႭ routines on each input
 * block, chosen by the cipher mode.
 */
namespace Ciphers {
      using System.Security.Cryptography;

      internal sealed class BlockDecryptor : SymmetricTransformBase2 {
            byte[] data;

            internal BlockDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding):base(iv, 8, 8, mode, padding) {
                  StateWordsN = new uint[16];
                  data = new byte[16];
                  RoundIndex = 16;
                  // The value from ႰႭ.Ⴀ replaces the initial 16 and is passed to every block call.
                  RoundIndex = ႰႭ.Ⴀ(key, StateWordsN, data);
                  ReuseEnabled = true;
                  MultiBlockEnabled = true;
            }

            protected override void ProcessBlock() {
                  bool flag = Mode == CipherMode.CFB;

                  flag = flag || Mode == CipherMode.OFB;

                  // CFB and OFB use Ⴃ, the call the encryptor makes, because these modes apply the
                  // forward block function in both directions; other modes use Ⴗ.
                  if (flag) {
                        ႰႭ.Ⴃ(InputBuffer, StateWordsN, data, RoundIndex);
                  } else {
                        ႰႭ.Ⴗ(InputBuffer, StateWordsN, data, RoundIndex);
                  }
            }

            [System.Security.SecuritySafeCritical]
            static BlockDecryptor() {
                  ResourceProvider.RegisterResourceResolver();
            }
      }
}
