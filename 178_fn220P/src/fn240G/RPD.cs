using System;
using System.Security;
using System.Security.Cryptography;
namespace fn240G {
  internal sealed class RPD : ICryptoTransform {
    public int InputBlockSize { get { return 64; } }

    public int OutputBlockSize { get { return 64; } }
    ///<summary>
    ///Gets a value indicating whether multiple blocks can be transformed. This property is read-only.
    ///</summary>
    ///
    ///<returns>
    ///true if multiple blocks can be transformed; otherwise, false.
    ///</returns>
    ///

    public bool CanTransformMultipleBlocks {
      get { return true; }
    }
    ///<summary>
    ///Gets a value indicating whether the current transform can be reused.
    ///</summary>
    ///
    ///<returns>
    ///true if the current transform can be reused; otherwise, false.
    ///</returns>
    ///

    public bool CanReuseTransform {
      get { return true; }
    }

    private bool encrypting;
    private RPX engine = new RPX();

    /// <summary>
    /// Constructs a new DES transform
    /// </summary>
    /// <param name="key">key byte array</param>
    /// <param name="iv">IV byte array</param>
    /// <param name="isEncrypting">true for encrypting, false for decrypting</param>
    /// <param name="cm">cipher mode</param>
    /// <param name="pm">padding mode</param>
    /// <param name="fs">feedback size</param>
    public RPD(
      byte[] key, byte[] iv, bool isEncrypting, CipherMode cm,
      PaddingMode pm, int fs
    ) {
      encrypting = isEncrypting;

      engine.g(key, iv, isEncrypting, cm, pm, fs);
    }

    /// <summary>
    /// Non-final blocks are never padded. The engine expects a whole number of blocks here.
    /// </summary>
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
      int bytesRead;

      if (encrypting)
        bytesRead = engine.v(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
      else
        bytesRead = engine.p(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);

      return bytesRead;
    }

    /// <summary>
    /// With CFB and no padding, a final block that is not block-aligned is zero-filled to a whole
    /// block and the output is cut back to the input length. For example, 13 bytes with a 8-byte
    /// feedback block become 16 bytes, and 13 bytes are returned.
    /// </summary>
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
      int ret = 0;

      // Special case for CFB mode without padding
      if (engine.zr() == CipherMode.CFB && engine.zf() == PaddingMode.None) {
        int modBlock = engine.zC();

        // Input that is not block aligned is zero-padded to a whole block,
        //   and the result is truncated back to the input length
        if (inputCount % modBlock != 0) {
          byte[] pad = new byte[(inputCount / modBlock + 1) * modBlock];
          Array.Copy(inputBuffer, inputOffset, pad, 0, inputCount);

          byte[] ret1 = new byte[pad.Length];
          if (encrypting)
            ret = engine.v(pad, 0, pad.Length, ret1, 0, true);
          else
            ret = engine.p(pad, 0, pad.Length, ret1, 0, true);

          byte[] actualRet2 = new byte[inputCount];
          Array.Copy(ret1, 0, actualRet2, 0, inputCount);

          return actualRet2;
        }
      }

      byte[] actualRet = null;
      if (encrypting) {
        // The extra 8 bytes leave room for one 64-bit padding block appended on encryption.
        actualRet = new byte[inputCount + 8];
        ret = engine.v(inputBuffer, inputOffset, inputCount, actualRet, 0, true);
      }
      else {
        actualRet = new byte[inputCount];
        ret = engine.p(inputBuffer, inputOffset, inputCount, actualRet, 0, true);
      }

      // The engine reports how many bytes it actually wrote, which can be fewer than the buffer
      // after padding is removed on decrypt. Only that many bytes are returned.
      byte[] realRet = new byte[ret];
      Array.Copy(actualRet, 0, realRet, 0, ret);
      return realRet;
    }

    /// <summary>
    /// This frees the engine's native handles. The transform must not be used after this call.
    /// </summary>
    public void Dispose() {
      engine.zj();
      GC.SuppressFinalize(this);
    }
  }
}
