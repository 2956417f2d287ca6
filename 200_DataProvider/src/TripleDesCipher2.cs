/*
 * Wraps a native 3DES provider so callers can encrypt or decrypt in blocks, with chaining mode,
 * key import and padding handled in managed code. Initialize must run first: it opens the
 * algorithm handle, sets the chaining mode and feedback size, and imports the key into a key
 * object in unmanaged memory. Encrypt and Decrypt then use that key handle and the stored IV, and
 * add or strip padding themselves on the final call. Dispose or the finalizer frees the key, its
 * memory and the algorithm handle, in that order.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

#nullable disable
namespace DataProvider
{
  internal sealed class TripleDesCipher2
  {
    /// <summary>
    /// Cipher block size in bytes; it differs from 8 only in CFB, where it becomes the feedback
    /// size.
    /// </summary>
    private int blockSize = 8;
    private IntPtr algorithmHandle = IntPtr.Zero;
    private IntPtr keyHandle = IntPtr.Zero;
    private IntPtr keyObject = IntPtr.Zero;
    private CipherMode cipherMode;
    private PaddingMode paddingMode;
    private byte[] iv;
    private int ivLength;

    ~TripleDesCipher2() => this.Dispose(false);

    public void Initialize(
      byte[] key,
      byte[] iv,
      bool encrypting,
      CipherMode cipherMode,
      PaddingMode paddingMode,
      int feedbackSizeBits)
    {
      this.paddingMode = paddingMode;
      this.cipherMode = cipherMode;
      // A 16-byte key is widened to 24 bytes by appending its first 8 bytes, so key bytes 0–15 are
      // followed by bytes 0–7 again.
      if (key.Length == 16)
      {
        byte[] array = new byte[24];
        Array.Copy(key, 0, array, 0, 16);
        Array.Copy(key, 0, array, 16, 8);
        key = array;
      }
      // ECB uses no IV. Every other mode copies the caller's IV into a fresh 8-byte buffer, which
      // each native encrypt and decrypt call then receives.
      if (cipherMode == CipherMode.ECB)
      {
        this.iv = null;
        this.ivLength = 0;
      }
      else
      {
        this.iv = new byte[8];
        this.ivLength = 8;
        SystemUtils.CopyBytes(iv, 0, this.iv, 0, iv.Length);
      }
      int num = BCryptHashNative.A(out this.algorithmHandle, "3DES", (string) null, 0);
      if (num != 0)
        throw new ArchiveException(1003, "Cannot open 3DES algorithm provider.");
      byte[] bytes;
      // Each mode maps to a different chaining-mode string, written as UTF-16 for the native
      // property call. Mode 6 shares ECB's value, and any other mode is rejected.
      if (cipherMode == CipherMode.CBC)
        bytes = System.Text.Encoding.Unicode.GetBytes(BCryptHashNative.fow);
      else if (cipherMode == CipherMode.ECB)
        bytes = System.Text.Encoding.Unicode.GetBytes(BCryptHashNative.J);
      else if (cipherMode == CipherMode.CFB)
      {
        bytes = System.Text.Encoding.Unicode.GetBytes(BCryptHashNative.fox);
      }
      else
      {
        if (cipherMode != (CipherMode) 6)
          throw new ArchiveException(1001, "Invalid cipher mode.");
        bytes = System.Text.Encoding.Unicode.GetBytes(BCryptHashNative.J);
      }
      BCryptHashNative.U(this.algorithmHandle, BCryptHashNative.foz, bytes);
      if (cipherMode == CipherMode.CFB)
      {
        // The feedback size is set in bytes, so 8 bits gives a block size of 1. If this one status
        // code comes back, only a block size of 8 fails and every other size carries on.
        this.blockSize = feedbackSizeBits / 8;
        byte[] bytes1 = BitConverter.GetBytes(this.blockSize);
        int errorcode = BCryptHashNative.U(this.algorithmHandle, BCryptHashNative.o, bytes1, 0);
        if (errorcode == -1073741637)
        {
          if (this.blockSize == 8)
            throw new ArchiveException(1001, "CFB 128 cipher mode is not supported.");
        }
        else if (errorcode != 0)
          throw new ArchiveException(1001, "Failed to set cipher mode. Error code: " + errorcode);
      }
      else
        this.blockSize = 8;
      // Frees any key from an earlier Initialize before importing the new one, so calling it again
      // does not leak the old key.
      this.ReleaseKey();
      byte[] numArray1 = BCryptHashNative.C(this.algorithmHandle, BCryptHashNative.fpc);
      int f = BitConverter.ToInt32(numArray1, 0);
      this.keyObject = Marshal.AllocHGlobal(f);
      // Builds the key blob: the header bytes, a 4-byte field holding 1, a 4-byte key length, then
      // the key. A 24-byte key gives a blob of header length plus 32 bytes.
      byte[] pbMemBlock = new byte[BCryptHashNative.fph.Length + 4 + 4 + key.Length];
      int length = 0;
      SystemUtils.CopyBytes(BCryptHashNative.fph, 0, pbMemBlock, length, BCryptHashNative.fph.Length);
      int num1 = length + BCryptHashNative.fph.Length;
      pbMemBlock[num1] = 1;
      int num2 = num1 + 4;
      byte[] bytes2 = BitConverter.GetBytes(key.Length);
      SystemUtils.CopyBytes(bytes2, 0, pbMemBlock, num2, 4);
      int sourceIndex = num2 + 4;
      SystemUtils.CopyBytes(key, 0, pbMemBlock, sourceIndex, key.Length);
      int num3 = (int) BCryptHashNative.P(this.algorithmHandle, IntPtr.Zero, BCryptHashNative.S, out this.keyHandle, this.keyObject, f, pbMemBlock, pbMemBlock.Length, 0U);
      if (num3 != 0)
        throw new ArchiveException(1004, "Cannot import key. Error code: " + num3);
    }

    public CipherMode GetCipherMode() => this.cipherMode;

    public PaddingMode GetPaddingMode() => this.paddingMode;

    public int GetBlockSize() => this.blockSize;

    public int Encrypt(byte[] inputBuffer, int inputOffset, int inputLength, byte[] outputBuffer, int outputOffset, bool useFinal)
    {
      int num1;
      // With no padding and a 1-byte block, any length is valid. Otherwise num1 is the leftover
      // past whole 8-byte blocks: 20 input bytes leave 4.
      if (this.paddingMode == PaddingMode.None && this.blockSize == 1)
        num1 = 0;
      else
        num1 = inputLength % 8;
      if (useFinal)
      {
        if (num1 > 0 && this.paddingMode == PaddingMode.None)
          throw new ArchiveException(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
        // With padding, the output must hold the input plus the padded tail: for 20 bytes that is
        // 20 + 8 − 4 = 24. An exact multiple still gets one whole block of padding.
        if (this.paddingMode != PaddingMode.None && outputBuffer.Length - outputOffset < inputLength + this.blockSize - num1)
          throw new ArchiveException(1005, "The output buffer is too small.");
      }
      else if (num1 > 0)
        throw new ArchiveException(1005, "Length must be a multiple of InputBlockSize.");
      int index1 = 0;
      int num2 = 0;
      int length1 = inputLength - num1;
      byte[] numArray1 = inputBuffer;
      byte[] numArray2 = outputBuffer;
      // Encrypts all whole blocks in one native call. When an offset is nonzero it works through
      // temporary arrays, and the result is copied to the caller's offset.
      while (length1 > index1)
      {
        length1 = inputLength - num1 - index1;
        if (inputOffset > 0)
        {
          numArray1 = new byte[length1];
          Array.Copy(inputBuffer, inputOffset, numArray1, 0, numArray1.Length);
        }
        if (outputOffset > 0)
          numArray2 = new byte[length1];
        int errorcode = BCryptHashNative.a(this.keyHandle, numArray1, length1, IntPtr.Zero, this.iv, this.ivLength, numArray2, numArray2.Length, out num2, 0U);
        if (errorcode != 0)
          throw new ArchiveException(1005, "Encrypt Error: " + errorcode);
        if (outputOffset > 0)
          Array.Copy(numArray2, 0, outputBuffer, outputOffset, num2);
        index1 += num2;
        inputOffset += num2;
        outputOffset += num2;
      }
      // The leftover bytes go into an 8-byte block, are padded, and are encrypted in place. That
      // block is appended after the bulk output.
      if (useFinal && this.paddingMode != PaddingMode.None)
      {
        byte[] numArray = new byte[8];
        Array.Copy(inputBuffer, inputOffset, numArray, 0, num1);
        CngSymmetricCipher.AddPadding(numArray, num1, 8 - num1, this.paddingMode);
        int errorcode = BCryptHashNative.a(this.keyHandle, numArray, numArray.Length, IntPtr.Zero, this.iv, this.ivLength, numArray, numArray.Length, out num2, 0U);
        if (errorcode != 0)
          throw new ArchiveException(1005, "Encrypt Error: " + errorcode);
        Array.Copy(numArray, 0, outputBuffer, outputOffset, num2);
        index1 += num2;
      }
      return index1;
    }

    public int Decrypt(byte[] inputBuffer, int inputOffset, int inputLength, byte[] outputBuffer, int outputOffset, bool useFinal)
    {
      // Empty input returns 0 at once, so the padding step never runs on an empty buffer.
      if (inputLength == 0)
        return 0;
      if (useFinal)
      {
        // On the final call the output must hold at least one block.
        if (outputBuffer.Length - outputOffset < this.blockSize)
          throw new ArchiveException(1005, "The output buffer is too small.");
      }
      if (inputLength % this.blockSize > 0)
        throw new ArchiveException(1005, "Length must be a multiple of InputBlockSize.");
      int index1 = 0;
      int f = 0;
      int inSizeInBytes = inputLength;
      byte[] numArray1 = inputBuffer;
      byte[] numArray2 = outputBuffer;
      while (inSizeInBytes > index1)
      {
        inSizeInBytes = inputLength - index1;
        if (inputOffset > 0)
        {
          numArray1 = new byte[inSizeInBytes];
          Array.Copy(inputBuffer, inputOffset, numArray1, 0, numArray1.Length);
        }
        if (outputOffset > 0)
          numArray2 = new byte[inSizeInBytes];
        int errorcode = BCryptHashNative.c(this.keyHandle, numArray1, inSizeInBytes, IntPtr.Zero, this.iv, this.ivLength, numArray2, numArray2.Length, out f, 0U);
        if (errorcode != 0)
          throw new ArchiveException(1005, "Decrypt Error: " + errorcode);
        // Output is written at outputOffset plus the bytes already decrypted, so successive passes
        // never overwrite each other.
        if (outputOffset > 0)
          Array.Copy(numArray2, 0, outputBuffer, outputOffset + index1, f);
        index1 += f;
        inputOffset += f;
      }
      // The padding is stripped from the decrypted bytes and the shorter result is copied back to
      // outputOffset. The return value becomes that unpadded length.
      if (useFinal && this.paddingMode != PaddingMode.None)
      {
        byte[] numArray = CngSymmetricCipher.RemovePadding(outputBuffer, outputOffset, index1, this.paddingMode);
        Array.Copy(numArray, 0, outputBuffer, outputOffset, numArray.Length);
        index1 = numArray.Length;
      }
      return index1;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposing flag does not change the work, so the finalizer frees the same resources. Both
    /// handles are zeroed after release, so repeated calls do nothing more.
    /// </summary>
    private void Dispose(bool disposing)
    {
      this.ReleaseKey();
      if (!(this.algorithmHandle != IntPtr.Zero))
        return;
      BCryptHashNative.q(this.algorithmHandle, 0U);
      this.algorithmHandle = IntPtr.Zero;
    }

    /// <summary>
    /// The key handle is destroyed before the memory backing its key object is freed.
    /// </summary>
    private void ReleaseKey()
    {
      if (this.keyHandle != IntPtr.Zero)
      {
        BCryptHashNative.A(this.keyHandle);
        this.keyHandle = IntPtr.Zero;
      }
      if (!(this.keyObject != IntPtr.Zero))
        return;
      Marshal.FreeHGlobal(this.keyObject);
      this.keyObject = IntPtr.Zero;
    }
  }
}
