/*
 * Wraps a native AES provider, reached through handles, as an authenticated cipher whose encryptor
 * and decryptor objects share the owning RPF's key handle, IV and settings. RPF opens the
 * algorithm provider on construction and re-imports its key each time the key changes.
 * GcmTransform then feeds data to the provider, carrying partial blocks between calls while
 * chaining is on and clearing chaining for the final call. RPw selects a chaining mode on the
 * handle and uses a 12-byte IV. RPy and RPL form a separate non-authenticated cipher built on RPc.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace fn240G {
internal abstract class RPF : RMO
{
  internal static int NoFlags = 0;
  internal static int ChainCallsFlag = 1;
  internal static int InProgressFlag = 2;
  public static string ProviderName = "Microsoft Primitive Provider";

  protected IntPtr algorithmHandle = IntPtr.Zero;

  private IntPtr keyHandle = IntPtr.Zero;
  private IntPtr keyObject = IntPtr.Zero;
  private String chainingMode = RED.erf;
  private bool singleShot = false;

  public RPF()
  {
    // Blocks are fixed at 128 bits, and keys may be 128, 192 or 256 bits (step 64).
    LegalBlockSizesValue = new KeySizes[1] { new KeySizes(128, 128, 0) };
    LegalKeySizesValue = new KeySizes[1] { new KeySizes(128, 256, 64) };
    M = new KeySizes[1] { new KeySizes(96, 128, 8) };
    BlockSizeValue = 128;
    KeySizeValue = 128;
    FeedbackSizeValue = 128;
    // Any CryptographicException from this call is swallowed so construction still reaches the
    // provider open below.
    try {
      g(128);
    }
    catch (CryptographicException) {
    }

    // A nonzero status from opening the "AES" provider is treated as failure, so a half-built
    // object never carries a zero algorithm handle into key import.
    int num = RED.R(out algorithmHandle, "AES", ProviderName, 0);
    if (num != 0) {
      throw new ORS(1003, "Cannot open AES algorithm provider.");
    }
  }

  public bool w()
  {
    return singleShot;
  }

  public void N(bool value)
  {
    singleShot = value;
  }

  public bool b()
  {
    // Chained processing is on for every chaining mode except RED.erd; TransformBlock and
    // GcmTransform.Initialize both depend on this result.
    return (chainingMode != RED.erd);
  }

  /// <summary>
  /// Only non-null arguments overwrite the current key, IV or associated data, so a null keeps the
  /// earlier value. The encryptor reads this object's state when it is built, so settings must be
  /// in place before this call.
  /// </summary>
  public override RMb fO(byte[] rgbKey,
      byte[] rgbIV,
      byte[] rgbAuthData)
  {
    if (rgbKey != null) {
      OC(rgbKey);
    }
    if (rgbIV != null) {
      Of(rgbIV);
    }
    if(rgbAuthData != null) {
      N(rgbAuthData);
    }

    AuthenticatedEncryptor e = new AuthenticatedEncryptor(this);
    return e;
  }


  /// <summary>
  /// Works like fO, and also stores the expected tag when one is given.
  /// </summary>
  public override RMb BB(byte[] rgbKey,
      byte[] rgbIV,
      byte[] rgbAuthData,
      byte[] tag)
  {
    if (rgbKey != null) {
      OC(rgbKey);
    }
    if (rgbIV != null) {
      Of(rgbIV);
    }
    if (rgbAuthData != null) {
      N(rgbAuthData);
    }
    if (tag != null) {
      R(tag);
    }

    AuthenticatedDecryptor v = new AuthenticatedDecryptor(this);
    return v;
  }

  public override void GenerateKey()
  {
    // The requested length is KeySizeValue / 8, for example 16 bytes for a 128-bit key. The OC
    // override then imports the new key.
    OC(Rgb.ll(KeySizeValue / 8));
  }

  public override void OC(byte[] value)
  {
    base.OC(value);

    // Re-importing keeps keyHandle in step with Key; without it, transforms would keep using the
    // previous key's handle.
    K();
  }

  /// <summary>
  /// Releases the key handle before freeing the key-object memory that backs it, and zeroes both
  /// fields so repeated calls do nothing.
  /// </summary>
  private void A()
  {
    if (keyHandle != IntPtr.Zero) {
      RED.x(keyHandle);
      keyHandle = IntPtr.Zero;
    }

    if (this.keyObject != IntPtr.Zero) {
      Marshal.FreeHGlobal(this.keyObject);
      this.keyObject = IntPtr.Zero;
    }
  }

  ~RPF()
  {
    Dispose(false);
  }

  protected override void Dispose(bool disposing)
  {
    // The key is released before the algorithm handle is closed, because it was created from that
    // handle.
    A();

    if (algorithmHandle != IntPtr.Zero) {
      RED.w(algorithmHandle, 0);
      algorithmHandle = IntPtr.Zero;
    }
  }

  /// <summary>
  /// Builds a key blob and imports it as a new native key. The first four bytes of the RED.erj
  /// property give the key-object size, and that much unmanaged memory is allocated after any
  /// previous key is freed.
  /// </summary>
  private void K()
  {
    byte[] output = RED.p(algorithmHandle, RED.erj);
    int num = BitConverter.ToInt32(output, 0);
    A();
    this.keyObject = Marshal.AllocHGlobal(num);

    int num2 = 4;
    int num3 = 4;
    // Blob layout is the RED.ern header, then a 4-byte field whose first byte is 1, then the key
    // length as 4 bytes, then the key. For a 16-byte key that is ern.Length + 4 + 4 + 16 bytes.
    byte[] array = new byte[RED.ern.Length + num2 + num3 + Key.Length];
    int num4 = 0;
    ARJ.e(RED.ern, 0, array, num4, RED.ern.Length);
    num4 += RED.ern.Length;
    array[num4] = 1;
    num4 += num2;

    byte[] bytes = BitConverter.GetBytes(Key.Length);
    ARJ.e(bytes, 0, array, num4, num3);
    num4 += num3;
    ARJ.e(Key, 0, array, num4, Key.Length);

    // A nonzero status aborts with ORS 1004 and reports the status value.
    uint num5 = RED.G(algorithmHandle, IntPtr.Zero, RED.ert, out keyHandle, keyObject, num, array, array.Length, 0u);
    if (num5 != 0) {
      throw new ORS(1004, string.Format("Cannot import key, status code:{0}", num5));
    }
  }

  /// <summary>
  /// Holds the per-operation state: authInfo is passed by ref to each native call, macContext is a
  /// buffer sized from the provider, and remainder carries bytes left over from the last call.
  /// </summary>
  private sealed class GcmTransform : RMb, ICryptoTransform, IDisposable
  {
    RPF owner = null;
    RED.hK authInfo;
    Boolean encrypting = false;
    Boolean finalized = false;
    byte[] remainder = null;
    byte[] macContext;
    Boolean singleShot = false;

    public void SetSingleShot(Boolean value)
    {
      singleShot = value;
      // The constructor runs Initialize before this setter is called, so the chain flag may
      // already be set; it is cleared here when single-shot mode is turned on.
      if (value) {
        authInfo.esc &= ~RPF.ChainCallsFlag;
      }
    }

    public GcmTransform(RPF a, bool c)
    {
      owner = a;
      encrypting = c;

      if (c) {
        Initialize(a.IV, a.V(), gDS.X,
            a.g());
      }
      else {
        Initialize(a.IV, a.V(),
            a.U(), a.g());
      }
    }

    private void Initialize(byte[] A_0,
        byte[] A_1,
        byte[] A_2,
        int A_3)
    {
      // Bytes 4 to 7 of the RED.j property give the size of the macContext buffer, which is also
      // passed to the RED.hK constructor.
      try {
        byte[] output = RED.p(owner.algorithmHandle, RED.j);
        int num = 0;
        byte[] input = new byte[4]{
                    output[4],
                    output[5],
                    output[6],
                    output[7]};
        num = BitConverter.ToInt32(input, 0);

        macContext = new byte[num];

        // A missing tag is replaced by zero bytes of length A_3 / 8, for example 16 bytes when A_3
        // is 128.
        if ((A_2 == null) || (A_2.Length == 0)) {
          A_2 = new byte[A_3 / 8];
        }

        // Any earlier authInfo is disposed before it is replaced, so Reset does not leak its
        // buffers.
        authInfo.Dispose();
        authInfo = new RED.hK(A_0, A_1, A_2, num);

        if (owner.b()) {
          if(!singleShot) {
            authInfo.esc |= RPF.ChainCallsFlag;
          }
        }
      }
      catch {
        Dispose();
        throw;
      }
    }

    public byte[] ka()
    {
      // Returns a managed copy of the unmanaged buffer held by authInfo, so callers never keep the
      // pointer.
      byte[] array = new byte[authInfo.w];
      Marshal.Copy(authInfo.e, array, 0, authInfo.w);
      return array;
    }

    public void OT(byte[] value)
    {
      authInfo.s(value);
    }

    #region ICryptoTransform Members

    public bool CanReuseTransform
    {
      get
      {
        return false;
      }
    }

    public bool CanTransformMultipleBlocks
    {
      get
      {
        return true;
      }
    }

    public int InputBlockSize
    {
      get
      {
        return owner.BlockSize;
      }
    }

    public int OutputBlockSize
    {
      get
      {
        return owner.BlockSize;
      }
    }

    public int TransformBlock(byte[] inputBuffer,
        int inputOffset,
        int inputCount,
        byte[] outputBuffer,
        int outputOffset)
    {
      // When chaining is off nothing is processed or written, and 0 is returned; all input is then
      // left for TransformFinalBlock.
      if (owner.b()) {
        byte[] array = Process(inputBuffer, inputOffset, inputCount);
        Array.Copy(array, 0, outputBuffer, outputOffset, array.Length);
        return array.Length; ;
      }

      return 0;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer,
        int inputOffset,
        int inputCount)
    {
      // A second final call returns gDS.X without touching the provider again.
      if(finalized) {
        return gDS.X;
      }

      finalized = true;

      if (!encrypting) {
        // For RED.erf-mode decryption the stored tag length must equal g() / 8 bytes; otherwise
        // decryption fails with ORS 2001 before any data is processed.
        if (owner.chainingMode == RED.erf) {
          String text = "Failed to decrypt: invalid cipher/tag.";

          if ((owner.g() / 8) != ka().Length) {
            throw new ORS(2001, text);
          }          
        }
      }

      // Clearing the chain flag makes Process handle every remaining byte, including buffered
      // remainder, and lets this native call be the last.
      authInfo.esc &= ~RPF.ChainCallsFlag;

      byte[] result = Process(inputBuffer, inputOffset, inputCount);

      return result;
    }
    #endregion
    #region Private Method

    private byte[] Process(byte[] inputBuffer,
        int inputOffset,
        int inputCount)
    {
      // Bytes held back by the previous call are put in front of the new input. For example, 5
      // held bytes plus 20 new bytes give a 25-byte buffer starting at offset 0.
      if(!singleShot) {
        if ((remainder != null) && (remainder.Length > 0)) {
          byte[] array = new byte[remainder.Length + inputCount];
          Array.Copy(remainder, 0, array, 0, remainder.Length);
          Array.Copy(inputBuffer, inputOffset, array, remainder.Length, inputCount);

          remainder = null;

          inputBuffer = array;
          inputOffset = 0;
          inputCount = inputBuffer.Length;
        }
      }

      byte[] array2 = null;
      try {
        array2 = inputBuffer;


        // While chaining, only whole blocks go to the provider. With 16-byte blocks, 25 bytes
        // leave 25 % 16 = 9; 16 bytes are processed and the trailing 9 starting at inputOffset +
        // inputCount are passed to ARH.U, and the result is stored as remainder.
        if ((authInfo.esc & RPF.ChainCallsFlag) == RPF.ChainCallsFlag) {
          int value = inputCount % (owner.BlockSize / 8);
          if (value > 0) {
            inputCount -= value;

            remainder = ARH.U(array2, (inputOffset + inputCount), value);
          }
        }

        // The provider is given an array of exactly inputCount bytes, so any offset or trimmed
        // tail is first copied into a new array.
        if ((inputOffset > 0) || (inputCount != inputBuffer.Length)) {
          array2 = new byte[inputCount];
          Array.Copy(inputBuffer, inputOffset, array2, 0, array2.Length);
        }

        if (singleShot && inputCount == 0) {
          return gDS.X;
        }

        // Both directions pass keyHandle, macContext and authInfo by ref, so the state from
        // chained calls carries over from one call to the next.
        if (encrypting) {
          return RED.q(owner.keyHandle, array2, macContext, ref authInfo);
        }
        else {
          return RED.p(owner.keyHandle, array2, macContext, ref authInfo);
        }
      }
      finally {
        // Working copies made here are zeroed after use so extra copies of data do not stay in
        // memory.
        if (array2 != inputBuffer) {
          Array.Clear(array2, 0, array2.Length);
        }
      }
    }

    #endregion

    #region Destory

    ~GcmTransform()
    {
      Release(false);
    }
    #endregion

    #region Dispose

    public void Dispose()
    {
      Release(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only authInfo holds resources; the owner's handles belong to RPF.
    /// </summary>
    private void Release(bool disposing)
    {
      authInfo.Dispose();
    }
    #endregion

    #region Reset
    /// <summary>
    /// Restarts the transform for a new message: a non-null A_0 re-keys the owner, and the tag is
    /// gDS.X for encryption or the owner's stored tag for decryption.
    /// </summary>
    public void Reset(byte[] A_0,
        byte[] A_1,
        byte[] A_2,
        int A_3)
    {
      finalized = false;
      if (A_0 != null) {
        owner.OC(A_0);
      }
      Initialize(A_1, A_2, encrypting ? gDS.X : owner.U(), A_3);
      owner.g(A_3);
    }
    #endregion
  }

  internal sealed class AuthenticatedEncryptor : RMi, RMb, ICryptoTransform, IDisposable
  {
    RPF.GcmTransform e = null;

    #region Constructor
    /// <summary>
    /// The base is built with block sizes in bytes (16 for a 128-bit block), CBC mode and no
    /// padding; the actual encryption is done by the GcmTransform field.
    /// </summary>
    public AuthenticatedEncryptor(RPF wMb) : base(wMb.IV,
        ( wMb.BlockSize / 8 ),
        ( wMb.BlockSize / 8 ),
        CipherMode.CBC,
        PaddingMode.None,
        wMb.FeedbackSize)
    {
      e = new RPF.GcmTransform(wMb, true);

      elm = true;
      // Applied after construction, which overrides the chain flag set in GcmTransform's
      // constructor.
      e.SetSingleShot(wMb.w());
    }
    #endregion

    public override void fE(byte[] key,
        byte[] iv,
        int bits)
    {
      e.Reset(key, iv, gDS.X, bits);
    }

    protected override void kP()
    {
      // Transforms eli in place, using it as both input and output.
      e.TransformBlock(eli,
          0,
          eli.Length,
          eli,
          0);
    }

    public override byte[] TransformFinalBlock(byte[] inputBuffer,
        int inputOffset,
        int inputCount)
    {
      byte[] result = e.TransformFinalBlock(inputBuffer,
          inputOffset,
          inputCount);
      return result;
    }

    public byte[] ka()
    {
      byte[] result = e.ka();
      return result;
    }

    public void OT(byte[] value)
    {
    }
  }

  internal sealed class AuthenticatedDecryptor : RMg, RMb, ICryptoTransform, IDisposable
  {
    RPF.GcmTransform S = null;

    #region Constructor
    /// <summary>
    /// Mirrors the encryptor, but the GcmTransform is built for decryption, so it takes the owner's
    /// stored tag.
    /// </summary>
    public AuthenticatedDecryptor(RPF pTb) : base(pTb.IV,
        (pTb.BlockSize / 8),
        (pTb.BlockSize / 8),
        CipherMode.CBC,
        PaddingMode.None,
        pTb.FeedbackSize)
    {
      S = new RPF.GcmTransform(pTb, false);

      elm = true;
      S.SetSingleShot(pTb.w());
    }
    #endregion

    #region Override Method

    public override void Bh(byte[] key,
        byte[] iv,
        byte[] authData,
        int bits)
    {
      S.Reset(key, iv, authData, bits);
    }

    protected override void kG()
    {
      S.TransformBlock(eli, 0, eli.Length, eli, 0);
    }

    public override byte[] TransformFinalBlock(byte[] inputBuffer,
        int inputOffset,
        int inputCount)
    {
      byte[] result = S.TransformFinalBlock(inputBuffer,
          inputOffset,
          inputCount);
      return result;
    }

    public void OT(byte[] value)
    {
      S.OT(value);
    }

    #endregion
  }
}

internal sealed class RPw : RPF
{
  public RPw()
  {
    // Sets the RED.erh property on the algorithm handle to the UTF-16 bytes of RED.erf, the same
    // value that chainingMode starts with.
    byte[] bytes = Encoding.Unicode.GetBytes(RED.erf);

    RED.J(algorithmHandle, RED.erh, bytes);
  }

  public override void GenerateIV()
  {
    // Uses a 12-byte IV instead of one block of 16 bytes.
    Of(Rgb.ll(12));
  }
}

/// <summary>
/// Configures a non-authenticated cipher with 128-bit blocks, 128-, 192- or 256-bit keys (256 by
/// default), CBC mode and no padding, and hands each transform to a new RPL.
/// </summary>
internal sealed class RPy : RiX
{
  public RPy()
  {
    LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
    LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };

    BlockSizeValue = 128;
    FeedbackSizeValue = 128;
    KeySizeValue = 256;

    ModeValue = CipherMode.CBC;
    PaddingValue = PaddingMode.None;
  }

  public override ICryptoTransform CreateDecryptor(byte[] rgbKey,
      byte[] rgbIV)
  {
    return new RPL(rgbKey,
        rgbIV,
        false,
        ModeValue,
        PaddingValue,
        FeedbackSize);
  }

  public override ICryptoTransform CreateEncryptor(byte[] rgbKey,
      byte[] rgbIV)
  {
    return new RPL(rgbKey,
        rgbIV,
        true,
        ModeValue,
        PaddingValue,
        FeedbackSize);
  }

  public override void GenerateIV()
  {
    // With BlockSizeValue of 128 the IV is 16 bytes.
    Of(Rgb.ll(BlockSizeValue / 8));
  }

  public override void GenerateKey()
  {
    OC(Rgb.ll(KeySizeValue / 8));
  }
}
/// <summary>
/// Adapts an RPc instance to ICryptoTransform; the direction is fixed when the object is built and
/// chooses which RPc method each call uses.
/// </summary>
internal sealed class RPL : ICryptoTransform, IDisposable
{
  public int InputBlockSize {
    get
    {
      return 128;
    }
  }
  public int OutputBlockSize {
    get
    {
      return 128;
    }
  }
  public bool CanTransformMultipleBlocks {
    get
    {
      return true;
    }
  }
  public bool CanReuseTransform {
    get
    {
      return true;
    }
  }

  #region Private Member Variables

  RPc cipher = new RPc();
  Boolean encrypting;

  #endregion

  public RPL(byte[] Key,
      byte[] IV,
      Boolean encrypt,
      CipherMode Mode,
      PaddingMode Padding,
      int featureSize)
  {
    encrypting = encrypt;
    // Key, IV, direction, mode, padding and feedback size are all passed to the cipher once, here.
    cipher.R(Key,
        IV,
        encrypt,
        Mode,
        Padding,
        featureSize);
  }

  /// <summary>
  /// Transforms the specified region of the specified byte into the target output buffer.
  /// </summary>
  /// <param name="inputBuffer">Input byte</param>
  /// <param name="inputOffset">Offset</param>
  /// <param name="inputCount">InputCount</param>
  /// <param name="outputBuffer">Output byte</param>
  /// <param name="outputOffset">OutputOffset</param>
  /// <returns>Number of bytes written to the output buffer</returns>
  public int TransformBlock(byte[] inputBuffer,
      int inputOffset,
      int inputCount,
      byte[] outputBuffer,
      int outputOffset)
  {
    int count;

    if (encrypting) {
      count = cipher.F(inputBuffer,
          inputOffset,
          inputCount,
          outputBuffer,
          outputOffset,
          false);
    }
    else {
      count = cipher.O(inputBuffer,
          inputOffset,
          inputCount,
          outputBuffer,
          outputOffset,
          false);
    }

    return count;
  }

  /// <summary>
  /// Transforms the specified region of the specified byte into the target output buffer. Resets at end of buffer
  /// </summary>
  /// <param name="inputBuffer">Input byte</param>
  /// <param name="inputOffset">Offset</param>
  /// <param name="inputCount">InputCount</param>
  /// <returns>The transformed bytes</returns>
  public byte[] TransformFinalBlock(byte[] inputBuffer,
      int inputOffset,
      int inputCount)
  {
    Int32 count = 0;
    byte[] outbyte;

    // CFB with no padding can end on a partial block. The input is zero-filled up to a whole block
    // and then cut back, so with block 16 and inputCount 20 a 32-byte buffer is transformed and
    // the first 20 bytes are returned.
    if (cipher.e() == CipherMode.CFB && cipher.Y() == PaddingMode.None) {
      int block = cipher.F();
      if (inputCount % block != 0) {
        byte[] temp = new byte[(inputCount / block + 1) * block];
        Array.Copy(inputBuffer, inputOffset, temp, 0, inputCount);
        outbyte = new byte[temp.Length];

        if (encrypting) {
          count = cipher.F(temp,
              0,
              temp.Length,
              outbyte,
              0,
              true);
        }
        else {
          count = cipher.O(temp,
              0,
              temp.Length,
              outbyte,
              0,
              true);
        }

        byte[] outbyte2 = new byte[inputCount];
        Array.Copy(outbyte, 0, outbyte2, 0, inputCount);

        return outbyte2;
      }
    }

    if (encrypting) {
      // The encryption buffer has 16 spare bytes for output longer than the input; the result is
      // then trimmed to the count the cipher reports.
      outbyte = new byte[inputCount + 16];
      count = cipher.F(inputBuffer,
          inputOffset,
          inputCount,
          outbyte,
          0,
          true);
    }
    else {
      outbyte = new byte[inputCount];
      count = cipher.O(inputBuffer,
          inputOffset,
          inputCount,
          outbyte,
          0,
          true);
    }

    byte[] outpure = new byte[count];
    Array.Copy(outbyte, 0, outpure, 0, count);

    return outpure;
  }

  public void c(int bits)
  {
    cipher.F(bits);
  }

  public void A(long ticks)
  {
    cipher.q(ticks);
  }

  #region IDisposable functions

  public void Dispose()
  {
    // Cleans up the cipher through RPc.s() and suppresses finalization for this object.
    cipher.s();
    GC.SuppressFinalize(this);
  }
  #endregion
}
}
