/*
 * Encrypts and decrypts with Triple DES through native calls on the RED class, holding an
 * algorithm handle, a key handle and an unmanaged key object between calls. g must run first: it
 * stores the mode and padding, prepares the IV, opens the provider, sets the chaining mode and
 * imports the key. v and p then encrypt or decrypt whole 8-byte blocks, and the final call also
 * handles the partial tail through RPK. zj or the finalizer frees the native handles and memory.
 */
using System;

namespace fn240G 
{
  internal sealed class RPX 
  {
    /// <summary>
    /// Stays 8 except in CFB, where g sets it to feedbackSize / 8; p requires input lengths to be a
    /// multiple of it.
    /// </summary>
    private int blockSize = 8;
    /// <summary>
    /// A zero handle means nothing is held, so DestroyKey and Release skip anything already freed
    /// when they run more than once.
    /// </summary>
    private nint algorithmHandle = IntPtr.Zero;
    private nint keyHandle = IntPtr.Zero;
    private nint keyObject = IntPtr.Zero;
    private System.Security.Cryptography.CipherMode cipherMode;
    private System.Security.Cryptography.PaddingMode paddingMode;
    /// <summary>
    /// Null with ivLength 0 in ECB; otherwise an 8-byte copy of the caller's IV, passed to every
    /// encrypt and decrypt call.
    /// </summary>
    private byte[] ivBuffer;
    private int ivLength;

    ~RPX() 
    {
      this.Release(false);
    }

    /// <summary>
    /// Any error from the provider or the key import throws ORS, and the handles opened up to that
    /// point stay on the instance until Release runs.
    /// </summary>
    public void g(byte[] provided, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize) 
    {
      int i = 0;
      this.paddingMode = padding;
      this.cipherMode = mode;
      // A 16-byte key becomes 24 bytes by repeating its first 8 bytes, so bytes 0 to 15 are
      // followed by bytes 0 to 7 again.
      if (provided.Length == 16) 
      {
        byte[] byteArray = new byte[24];
        Array.Copy(provided, 0, byteArray, 0, 16);
        Array.Copy(provided, 0, byteArray, 16, 8);
        provided = byteArray;
      }
      if (mode == System.Security.Cryptography.CipherMode.ECB) 
      {
        this.ivBuffer = null;
        this.ivLength = 0;
      }
      else 
      {
        this.ivBuffer = new byte[8];
        this.ivLength = 8;
        // Copies iv.Length bytes into the 8-byte buffer, so the IV must be no longer than 8 bytes.
        ARJ.e(iv, 0, this.ivBuffer, 0, iv.Length);
      }
      i = RED.R(out this.algorithmHandle, "3DES", null, 0);
      if (i != 0) 
      {
        throw new ORS(1003, "Cannot open 3DES algorithm provider.");
      }
      byte[] str;
      if (mode == System.Security.Cryptography.CipherMode.CBC) 
      {
        str = System.Text.Encoding.Unicode.GetBytes(RED.c);
      }
      else 
      {
        if (mode == System.Security.Cryptography.CipherMode.ECB) 
        {
          str = System.Text.Encoding.Unicode.GetBytes(RED.ere);
        }
        else 
        {
          if (mode == System.Security.Cryptography.CipherMode.CFB) 
          {
            str = System.Text.Encoding.Unicode.GetBytes(RED.Q);
          }
          else 
          {
            if (mode == (System.Security.Cryptography.CipherMode)6)
            {
              str = System.Text.Encoding.Unicode.GetBytes(RED.ere);
            }
            else 
            {
              throw new ORS(1001, "Invalid cipher mode.");
            }
          }
        }
      }
      RED.J(this.algorithmHandle, RED.erh, str);
      if (mode == System.Security.Cryptography.CipherMode.CFB) 
      {
        // For example, a feedbackSize of 8 gives blockSize 1, and 64 gives 8.
        this.blockSize = feedbackSize / 8;
        byte[] value = BitConverter.GetBytes(this.blockSize);
        i = RED.D(this.algorithmHandle, RED.o, value, 0);
        // That one status is tolerated unless blockSize is 8; any other nonzero status throws.
        if (i == -1073741637) 
        {
          if (this.blockSize == 8) 
          {
            throw new ORS(1001, "CFB 128 cipher mode is not supported.");
          }
        }
        else 
        {
          if (i != 0) 
          {
            throw new ORS(1001, "Failed to set cipher mode. Error code: " + i);
          }
        }
      }
      else 
      {
        this.blockSize = 8;
      }
      // Frees any key from an earlier g call before a new key object is allocated.
      this.DestroyKey();
      byte[] vector = RED.p(this.algorithmHandle, RED.erj);
      // The first four bytes of the returned property hold the size the unmanaged key object
      // needs.
      int length = BitConverter.ToInt32(vector, 0);
      this.keyObject = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
      // The blob is laid out as the RED.ern header, a 4-byte field, the 4-byte key length, then
      // the key bytes; a 24-byte key gives RED.ern.Length + 32 bytes.
      byte[] buffer = new byte[RED.ern.Length + 4 + 4 + provided.Length];
      int dstOffset = 0;
      ARJ.e(RED.ern, 0, buffer, dstOffset, RED.ern.Length);
      dstOffset += RED.ern.Length;
      // Only the low byte of the zero-filled 4-byte field is set, so it reads as the little-endian
      // int 1.
      buffer[dstOffset] = 1;
      dstOffset += 4;
      byte[] bytes = BitConverter.GetBytes(provided.Length);
      ARJ.e(bytes, 0, buffer, dstOffset, 4);
      dstOffset += 4;
      ARJ.e(provided, 0, buffer, dstOffset, provided.Length);
      i = (int) RED.G(this.algorithmHandle, IntPtr.Zero, RED.ert, out this.keyHandle, this.keyObject, length, buffer, buffer.Length, 0U);
      if (i != 0) 
      {
        throw new ORS(1004, "Cannot import key. Error code: " + i);
      }
    }

    public System.Security.Cryptography.CipherMode zr() 
    {
      return this.cipherMode;
    }

    public System.Security.Cryptography.PaddingMode zf()
    {
      return this.paddingMode;
    }

    public int zC() 
    {
      return this.blockSize;
    }

    /// <summary>
    /// Returns how many bytes were written to output, including the final padded block.
    /// </summary>
    public int v(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool isFinal)
    {
      int modeLength = 0;
      int managedCount;
      // With no padding and a 1-byte block, every length is accepted; otherwise the bytes past the
      // last full 8-byte block are held back as the tail.
      if (this.paddingMode == System.Security.Cryptography.PaddingMode.None && this.blockSize == 1) 
      {
        managedCount = 0;
      }
      else 
      {
        managedCount = inputCount % 8;
      }
      if (isFinal) 
      {
        if (managedCount > 0 && this.paddingMode == System.Security.Cryptography.PaddingMode.None) 
        {
          throw new ORS(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
        }
        // Room is needed for the full blocks plus one padded block; for example, with inputCount
        // 20 and blockSize 8, the tail is 4 and 20 + 8 - 4 = 24 bytes must fit.
        if (this.paddingMode != System.Security.Cryptography.PaddingMode.None && output.Length - outputOffset < inputCount + this.blockSize - managedCount) 
        {
          throw new ORS(1005, "The output buffer is too small.");
        }
      }
      else if (managedCount > 0) 
      {
        throw new ORS(1005, "Length must be a multiple of InputBlockSize.");
      }
      int totalEncryptedBytes = 0;
      int bytesToUnmanaged = 0;
      int num6 = inputCount - managedCount;
      byte[] numArray = input;
      byte[] buffer = output;
      // Each pass sends all remaining full-block bytes and then advances both offsets by the count
      // reported back.
      while (num6 > totalEncryptedBytes) 
      {
        num6 = inputCount - managedCount - totalEncryptedBytes;
        // A nonzero offset means the input is first copied into a fresh array that starts at the
        // offset.
        if (inputOffset > 0) 
        {
          numArray = new byte[num6];
          Array.Copy(input, inputOffset, numArray, 0, numArray.Length);
        }
        // With a nonzero output offset, results go to a temporary array that is then copied into
        // output at the offset.
        if (outputOffset > 0) 
        {
          buffer = new byte[num6];
        }
        modeLength = RED.P(this.keyHandle, numArray, num6, IntPtr.Zero, this.ivBuffer, this.ivLength, buffer, buffer.Length, out bytesToUnmanaged, 0);
        if (modeLength != 0) 
        {
          throw new ORS(1005, "Encrypt Error: " + modeLength);
        }
        if (outputOffset > 0) 
        {
          Array.Copy(buffer, 0, output, outputOffset, bytesToUnmanaged);
        }
        totalEncryptedBytes = checked (totalEncryptedBytes + bytesToUnmanaged);
        inputOffset += bytesToUnmanaged;
        outputOffset += bytesToUnmanaged;
      }
      if (isFinal && this.paddingMode != System.Security.Cryptography.PaddingMode.None) 
      {
        // The tail bytes go into an 8-byte block, RPK.U is called with the tail length and the
        // free space (for example 4 and 4), and the block is encrypted in place.
        byte[] numArray2 = new byte[8];
        Array.Copy(input, inputOffset, numArray2, 0, managedCount);
        RPK.U(numArray2, managedCount, 8 - managedCount, this.paddingMode);
        modeLength = RED.P(this.keyHandle, numArray2, numArray2.Length, IntPtr.Zero, this.ivBuffer, this.ivLength, numArray2, numArray2.Length, out bytesToUnmanaged, 0);
        if (modeLength != 0) 
        {
          throw new ORS(1005, "Encrypt Error: " + modeLength);
        }
        Array.Copy(numArray2, 0, output, outputOffset, bytesToUnmanaged);
        totalEncryptedBytes = checked (totalEncryptedBytes + bytesToUnmanaged);
      }
      int managedOutputByteLength = totalEncryptedBytes;
      return managedOutputByteLength;
    }

    /// <summary>
    /// Returns the number of plaintext bytes, which after a final padded call is the length of the
    /// array RPK.l returns.
    /// </summary>
    public int p(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool isFinal)
    {
      if (inputCount == 0) 
      {
        return 0;
      }
      int modeLength = 0;
      // A final call needs room for at least one block, even when the input is longer.
      if (isFinal && output.Length - outputOffset < this.blockSize) 
      {
        throw new ORS(1005, "The output buffer is too small.");
      }
      // Ciphertext must be whole blocks; for example, 20 bytes with blockSize 8 throws.
      if (inputCount % this.blockSize > 0) 
      {
        throw new ORS(1005, "Length must be a multiple of InputBlockSize.");
      }
      int bytes = 0;
      int bytesToManaged = 0;
      int count = inputCount;
      byte[] numArray1 = input;
      byte[] numArray2 = output;
      while (count > bytes) 
      {
        count = inputCount - bytes;
        if (inputOffset > 0) 
        {
          numArray1 = new byte[count];
          Array.Copy(input, inputOffset, numArray1, 0, numArray1.Length);
        }
        if (outputOffset > 0) 
        {
          numArray2 = new byte[count];
        }
        modeLength = RED.n(this.keyHandle, numArray1, count, IntPtr.Zero, this.ivBuffer, this.ivLength, numArray2, numArray2.Length, out bytesToManaged, 0);
        if (modeLength != 0) 
        {
          throw new ORS(1005, "Decrypt Error: " + modeLength);
        }
        if (outputOffset > 0) 
        {
          Array.Copy(numArray2, 0, output, outputOffset + bytes, bytesToManaged);
        }
        bytes = checked (bytes + bytesToManaged);
        inputOffset += bytesToManaged;
      }
      // RPK.l gets the decrypted region, and its result replaces the start of that region and sets
      // the returned count.
      if (isFinal && this.paddingMode != System.Security.Cryptography.PaddingMode.None) 
      {
        byte[] array = RPK.l(output, outputOffset, bytes, this.paddingMode);
        Array.Copy(array, 0, output, outputOffset, array.Length);
        bytes = array.Length;
      }
      int managedCount = bytes;
      return managedCount;
    }

    /// <summary>
    /// Frees the native resources now and suppresses the finalizer, since nothing remains for it to
    /// free.
    /// </summary>
    public void zj() 
    {
      this.Release(true);
      GC.SuppressFinalize(this);
    }

    private void Release(bool disposing) 
    {
      this.DestroyKey();
      if (this.algorithmHandle != IntPtr.Zero) 
      {
        RED.w(this.algorithmHandle, 0);
        this.algorithmHandle = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Runs from g as well as from Release, so a second g on the same instance replaces the key
    /// without leaking the old key object.
    /// </summary>
    private void DestroyKey() 
    {
      if (this.keyHandle != IntPtr.Zero) 
      {
        RED.x(this.keyHandle);
        this.keyHandle = IntPtr.Zero;
      }
      if (this.keyObject != IntPtr.Zero) 
      {
        System.Runtime.InteropServices.Marshal.FreeHGlobal(this.keyObject);
        this.keyObject = IntPtr.Zero;
      }
    }
  }
}
