using System;
using MelmeTro.core.j2cs;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
  internal abstract class SymmetricTransformBase2 : SymmetricTransformBase {
  internal int RoundCount;
  internal uint[] StateWordsL;
  internal uint[] StateWordsM;
  internal uint[] StateWordsN;
  internal int RoundIndex;
  internal Rc4Generator CipherCore;
  internal uint[] StateWords;

    protected abstract void ProcessBlock();

    protected SymmetricTransformBase2(byte[] iv, int blockSize, int feedbackSize, CipherMode mode, PaddingMode padding)
      : base(iv, blockSize, feedbackSize, mode, padding) {
    }

    protected override void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        GeneralHelpers.CopyArray(input, inputOffset, InputBuffer, 0, BlockBytes);
        inputOffset += BlockBytes;
        ProcessBlock();
        GeneralHelpers.CopyArray(InputBuffer, 0, output, outputOffset, BlockBytes);
        outputOffset += BlockBytes;
        count -= BlockBytes;
      }
    }

    /// <summary>
    /// Each block is processed before the IV is updated, so the XOR uses the previous ciphertext
    /// block, and the current ciphertext then becomes the next IV.
    /// </summary>
    protected override void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        GeneralHelpers.CopyArray(input, inputOffset, InputBuffer, 0, BlockBytes);
        ProcessBlock();
        for (int index = 0; index < BlockBytes; index++) {
          // The IV byte has to be read before it is overwritten in the next statement.
          InputBuffer[index] ^= IV[index];
          IV[index] = input[inputOffset++];
        }
        GeneralHelpers.CopyArray(InputBuffer, 0, output, outputOffset, BlockBytes);
        outputOffset += BlockBytes;
        count -= BlockBytes;
      }
    }

    protected override void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      GeneralHelpers.CopyArray(IV, 0, InputBuffer, 0, BlockBytes);
      while (count > 0) {
        ProcessBlock();
        int chunk = ReflectionHelper.MinOf(count, BlockBytes, 224, 147);
        for (int index = 0; index < chunk; index++) {
          output[outputOffset++] = (byte)(InputBuffer[index] ^ input[inputOffset++]);
          count--;
        }
      }
      GeneralHelpers.CopyArray(InputBuffer, 0, IV, 0, BlockBytes);
    }

    /// <summary>
    /// Advances one byte per block operation: only InputBuffer[0] is used as keystream, and the
    /// register shifts left by one byte each step.
    /// </summary>
    protected override void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      GeneralHelpers.CopyArray(IV, 0, InputBuffer, 0, BlockBytes);
      byte[] register = new byte[BlockBytes];
      while (count > 0) {
        GeneralHelpers.CopyArray(InputBuffer, 0, register, 0, BlockBytes);
        ProcessBlock();
        output[outputOffset++] = (byte)(InputBuffer[0] ^ input[inputOffset++]);
        count--;
        // Feeds the keystream byte back into the last position, so the register never depends on
        // the data.
        InputBuffer[BlockBytes - 1] = InputBuffer[0];
        GeneralHelpers.CopyArray(register, 1, InputBuffer, 0, BlockBytes - 1);
      }
      GeneralHelpers.CopyArray(InputBuffer, 0, IV, 0, BlockBytes);
    }

    protected override void ProcessCtr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      GeneralHelpers.CopyArray(IV, 0, InputBuffer, 0, BlockBytes);
      byte[] register = new byte[BlockBytes];
      while (count > 0) {
        GeneralHelpers.CopyArray(InputBuffer, 0, register, 0, BlockBytes);
        ProcessBlock();
        byte value = (byte)(InputBuffer[0] ^ input[inputOffset]);
        // Here the ciphertext byte, not the keystream byte, is fed back into the register.
        InputBuffer[BlockBytes - 1] = input[inputOffset++];
        output[outputOffset++] = value;
        count--;
        GeneralHelpers.CopyArray(register, 1, InputBuffer, 0, BlockBytes - 1);
      }
      GeneralHelpers.CopyArray(InputBuffer, 0, IV, 0, BlockBytes);
    }

    protected override void ProcessCts(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      GeneralHelpers.CopyArray(IV, 0, InputBuffer, 0, BlockBytes);
      while (count > 0) {
        ProcessBlock();
        int chunk = ReflectionHelper.MinOf(count, BlockBytes, 734, 685);
        for (int index = 0; index < chunk; index++) {
          byte value = (byte)(InputBuffer[index] ^ input[inputOffset]);
          // Plain CFB-style step: the ciphertext byte replaces the keystream byte, so the next
          // block operation chains from the ciphertext.
          InputBuffer[index] = input[inputOffset++];
          output[outputOffset++] = value;
          count--;
        }
      }
      GeneralHelpers.CopyArray(InputBuffer, 0, IV, 0, BlockBytes);
    }

    protected override void ProcessPcbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      // The buffer is resized to the whole input, so ProcessBlock here works on all count bytes in
      // one call instead of block by block.
      if (InputBuffer == null || InputBuffer.Length != count) {
        InputBuffer = new byte[count];
      }
      GeneralHelpers.CopyArray(input, inputOffset, InputBuffer, 0, count);
      ProcessBlock();
      GeneralHelpers.CopyArray(InputBuffer, 0, output, outputOffset, count);
    }

    /// <summary>
    /// Finishes a ciphertext-stealing run; PendingCount holds the held-back tail, which must be
    /// more than one block but no more than two.
    /// </summary>
    protected override byte[] FinalizeBlock(byte[] input, int inputOffset, int count) {
      byte[] transformed = new byte[count + PendingCount];
      int written = TransformPadded(input, inputOffset, count, transformed, 0);

      if (PendingCount <= BlockBytes) {
        throw new System.Exception(StringTable2.DecodeString(1617503378, typeof(JavaArrayList<>), 5));
      }

      // The IV is saved and restored around the first CBC call so the second call chains from the
      // state before the tail, not from the tail itself.
      byte[] savedIv = new byte[BlockBytes];
      GeneralHelpers.CopyArray(IV, 0, savedIv, 0, BlockBytes);
      // The partial final block, padded with zeros to a full block, acts as the chaining value for
      // the last full held-back block. Example with 16-byte blocks and PendingCount 20: bytes
      // 16..19 go to IV[0..3] and IV[4..15] become zero.
      GeneralHelpers.CopyArray(PendingBuffer, BlockBytes, IV, 0, PendingCount - BlockBytes);
      for (int index = PendingCount - BlockBytes; index < BlockBytes; index++) {
        IV[index] = 0;
      }

      byte[] lastBlock = new byte[BlockBytes];
      ProcessCbc(PendingBuffer, 0, BlockBytes, lastBlock, 0);
      GeneralHelpers.CopyArray(savedIv, 0, IV, 0, BlockBytes);

      byte[] stolenBlock = new byte[BlockBytes];
      GeneralHelpers.CopyArray(PendingBuffer, BlockBytes, stolenBlock, 0, PendingCount - BlockBytes);
      // Completes the short block with the trailing bytes of the decrypted last block. With
      // PendingCount 20, 12 bytes are copied from offset 4.
      GeneralHelpers.CopyArray(lastBlock, PendingCount - BlockBytes, stolenBlock, PendingCount - BlockBytes, 2 * BlockBytes - PendingCount);
      byte[] firstBlock = new byte[BlockBytes];
      ProcessCbc(stolenBlock, 0, BlockBytes, firstBlock, 0);

      byte[] result = new byte[written + PendingCount];
      GeneralHelpers.CopyArray(transformed, 0, result, 0, written);
      GeneralHelpers.CopyArray(firstBlock, 0, result, written, firstBlock.Length);
      // The output keeps only PendingCount - BlockBytes bytes of lastBlock, so the result is
      // exactly as long as the data that was held back.
      GeneralHelpers.CopyArray(lastBlock, 0, result, written + firstBlock.Length, PendingCount - BlockBytes);

      return result;
    }

    public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
      if (inputOffset + count > input.Length) {
        throw new System.Exception(EncodedRecord.DecodeString(null, 2130588041, 5, 4));
      }
      if (IsFinalized) {
        byte[] raw = new byte[count];
        ProcessPcbc(input, inputOffset, count, raw, 0);
        return raw;
      }
      if (Mode == CipherMode.CTS) {
        return FinalizeBlock(input, inputOffset, count);
      }
      bool streamMode = Mode == CipherMode.CFB || Mode == CipherMode.OFB;
      // Stream modes accept any length, and block modes need whole blocks.
      if (!streamMode && count % BlockBytes != 0) {
        throw new System.Exception(Program.DecryptString(620696635, typeof(ZalroRex.ServerOptionsForm.ServerSettings), 8, null));
      }
      byte[] output = new byte[count];
      TransformCore(input, inputOffset, count, output, 0);
      if (streamMode) {
        return output;
      }
      int padLength = 0;
      switch (Padding) {
        case PaddingMode.PKCS7:
        case PaddingMode.ANSIX923:
        case PaddingMode.ISO10126:
          // For these padding modes the last byte gives the pad length. Its value can be up to
          // 255, so the check below rejects a length longer than the output.
          padLength = output[output.Length - 1];
          if (padLength == 0 || padLength > BlockBytes) {
            throw new System.Security.Cryptography.CryptographicException(EncodedRecord.DecodeString(null, 2130587930, 4, inputOffset));
          }
          for (int index = output.Length - padLength; index < output.Length - 1; index++) {
            if ((Padding == PaddingMode.PKCS7 && output[index] != padLength) || (Padding == PaddingMode.ANSIX923 && output[index] != 0)) {
              throw new System.Security.Cryptography.CryptographicException(EncodedRecord.DecodeString(null, 2130587930, 4, inputOffset));
            }
          }
          break;
        case PaddingMode.Zeros:
          // Strips every trailing zero, so data that really ends in zero bytes is shortened as
          // well.
          while (padLength < output.Length && output[output.Length - (1 + padLength)] == 0) {
            padLength++;
          }
          break;
        default:
          return output;
      }
      if (padLength > output.Length) {
        throw new System.Security.Cryptography.CryptographicException(EncodedRecord.DecodeString(null, 2130587930, 4, inputOffset));
      }
      // A pad length of zero leaves the output unchanged.
      if (padLength <= 0) {
        return output;
      }
      byte[] unpadded = new byte[output.Length - padLength];
      GeneralHelpers.CopyArray(output, 0, unpadded, 0, unpadded.Length);
      return unpadded;
    }

    [System.Security.SecuritySafeCritical]
    internal static AsymmetricAlgorithm GetPrivateKey<T>(T certificate, int checkA, int checkB) where T: X509Certificate2 {
      object key = null;
      if ((checkA ^ checkB) - 17 == 0) {
        key = certificate.PrivateKey;
      }
      return (AsymmetricAlgorithm)key;
    }

    [System.Security.SecuritySafeCritical]
    internal static void SignCertificate(nint provider, int keySpec, CERT_INFO certInfo, CRYPT_ALGORITHM_IDENTIFIER algorithm,
      byte[] encoded, ref int encodedLength, int checkA, int checkB) {
      if ((checkB ^ checkA) - 49 == 0) {
        CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, certInfo, algorithm, encoded, ref encodedLength);
      }
    }
  }
}
