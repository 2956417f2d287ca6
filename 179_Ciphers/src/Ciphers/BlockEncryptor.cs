/*
 * Keeps the per-key words, byte buffer and length value in one state block, and passes all three
 * to ႰႭ.Ⴃ for every block in every mode.
 */
namespace Ciphers {
      using System.Security.Cryptography;

      internal sealed class BlockEncryptor : BlockCipherTransform {
            private DataPipe.StateBlock state;

            internal BlockEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding):base(iv, 8, 8, mode, padding) {
                  state = new DataPipe.StateBlock();
                        object words = new uint[16];
                  state.Words = (uint[])words;
                        object data = new byte[16];
                  state.Data = (byte[])data;
                        state.Length = 16;
                  // The initial length of 16 is replaced by ႰႭ.Ⴀ's result, which the block step
                  // then uses.
                  state.Length = ႰႭ.Ⴀ(key, state.Words, state.Data);
                  ReuseEnabled = true;
                  MultiBlockEnabled = true;
            }

            protected override void TransformBlock2() {
                  ႰႭ.Ⴃ(InputBuffer, state.Words, state.Data, state.Length);
            }

            [System.Security.SecuritySafeCritical]
            static BlockEncryptor() {
                  ResourceProvider.RegisterResourceResolver();
            }
      }
}
