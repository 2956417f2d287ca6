/*
 * Implements ICryptoTransform as an abstract block-cipher transform whose per-mode block routines
 * and final-block handling come from subclasses. TransformBlock checks buffer bounds, may trim the
 * input to whole blocks, then ProcessBlocks picks a routine from chainMode and feedbackBits. In
 * CTS mode the bytes are buffered in pendingInput so that between one and two blocks stay held
 * back after each call, and only the bytes actually encrypted are reported. The constructor sets
 * sizes, mode, padding and feedback size and allocates the chain and pending buffers that the
 * block routines rely on.
 */
using System;
using System.Security.Cryptography;

namespace esp220t
{
internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
{
  /// <summary>
  /// Subclasses produce the last output here; in CTS mode up to two blocks may still sit in
  /// pendingInput when it is called.
  /// </summary>
  public abstract byte[] TransformFinalBlock (byte[] inputBuffer, int inputOffset, int inputCount);

  public int TransformBlock (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int result;
    // Both checks use the untrimmed inputCount, so the output buffer must have room for the full
    // count even when trimming later drops a partial block.
    if (inputOffset + inputCount > inputBuffer.Length)
      throw new Exception ("Input offset and length combination goes beyond bounds of array.");

    if (outputOffset + inputCount > outputBuffer.Length)
      throw new Exception ("Output offset and length combination goes beyond bounds of array.");

    // Direct mode skips trimming and mode dispatch and reports the whole input as written.
    if (this.directMode)
      {
      this.DirectBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      result = inputCount;
      return result;
      }

    // Modes other than CFB, OFB and mode value 6 with PaddingMode.None drop a trailing partial
    // block, so with blockBytes 16 and inputCount 40 only 32 bytes go on; CTS is trimmed here too
    // before its own buffering.
    if (this.chainMode != System.Security.Cryptography.CipherMode.CFB && this.chainMode != System.Security.Cryptography.CipherMode.OFB && (this.chainMode != (System.Security.Cryptography.CipherMode) 6 || this.paddingMode != PaddingMode.None))
      inputCount = inputCount / this.blockBytes * this.blockBytes;

    result = this.ProcessBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    return result;
  }

  public int ProcessBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int result;
    if (this.chainMode == System.Security.Cryptography.CipherMode.ECB)
      {
      this.EcbBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.chainMode == System.Security.Cryptography.CipherMode.CBC)
      {
      this.CbcBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.chainMode == System.Security.Cryptography.CipherMode.OFB)
      {
      // A feedbackBits of 8 picks the byte-wise routine; any other value uses the full-block one,
      // and CFB below chooses the same way.
      if (this.feedbackBits == 8)
        this.Ofb8Blocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      else
        this.OfbBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.chainMode == System.Security.Cryptography.CipherMode.CFB)
      {
      if (this.feedbackBits == 8)
        this.Cfb8Blocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      else
        this.CfbBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.chainMode == CipherMode.CTS)
      {
      // CTS returns only the bytes actually written, which can be fewer than inputCount, even
      // zero, because the tail stays buffered.
      result = this.BufferAndTransform (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return result;
      }
    else if (this.chainMode == (CipherMode) 6)
      this.StreamPartialBlocks (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

    // Every path other than CTS reports the whole inputCount as written.
    result = inputCount;
    return result;
  }

  protected int BufferAndTransform (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int processed = 0;
    // Counts whole blocks to encrypt while more than two blocks would remain: with blockBytes 16,
    // pendingLength 10 and inputCount 40, 50 bytes give processed 16, then 32, leaving 18 pending.
    while (this.pendingLength + inputCount - processed > 2 * this.blockBytes)
      processed += this.blockBytes;

    byte[] combined;
    int result;
    if (processed > 0)
      {
      combined = new byte[this.pendingLength + inputCount];
      Array.Copy (this.pendingInput, 0, combined, 0, this.pendingLength);
      Array.Copy (inputBuffer, inputOffset, combined, this.pendingLength, inputCount);
      // The pending bytes are joined in front of the new input; only the first processed bytes are
      // CBC-encrypted, and the remainder, more than one and at most two blocks, becomes the new
      // pending tail and fits pendingInput.
      this.CbcBlocks (combined, 0, processed, outputBuffer, outputOffset);
      this.pendingLength = combined.Length - processed;
      Array.Copy (combined, processed, this.pendingInput, 0, this.pendingLength);
      }
    else
      {
      // With two blocks or less in total, nothing is written and the input is only appended to the
      // pending bytes.
      Array.Copy (inputBuffer, inputOffset, this.pendingInput, this.pendingLength, inputCount);
      this.pendingLength += inputCount;
      }

    result = processed;
    return result;
  }

  /// <summary>
  /// Adds one to a big-endian counter, carrying left through bytes that wrap to zero: {0x00,0xFF}
  /// becomes {0x01,0x00}, and an all-0xFF array wraps to all zeros.
  /// </summary>
  protected void IncrementCounter (byte[] counter)
  {
    var index = counter.Length - 1;
    while (index >= 0)
      {
      counter[index] = (byte) (counter[index] + 1 & 255);
      if (counter[index] == 0)
        {
        index--;
        }
      else
        {
        break;
        }
      }
  }

  public virtual bool IsReusable ()
  {
    return this.reusable;
  }

  public virtual bool AllowsMultipleBlocks ()
  {
    return this.multiBlock;
  }

  public virtual int GetInputBlockSize ()
  {
    return this.blockBytes;
  }

  public virtual int GetOutputBlockSize ()
  {
    return this.outputBlockBytes;
  }

  /// <summary>
  /// The ICryptoTransform properties go through these virtual methods, so a subclass can override
  /// either the method or the property.
  /// </summary>
  public virtual bool CanReuseTransform
  {
    get
      {
      return this.IsReusable ();
      }
  }

  public virtual bool CanTransformMultipleBlocks
  {
    get
      {
      return this.AllowsMultipleBlocks ();
      }
  }

  public virtual int InputBlockSize
  {
    get
      {
      return this.GetInputBlockSize ();
      }
  }

  public virtual int OutputBlockSize
  {
    get
      {
      return this.GetOutputBlockSize ();
      }
  }

  /// <summary>
  /// The flag makes any call after the first, from Dispose or the finalizer, do nothing.
  /// </summary>
  protected virtual void DisposeResources (bool disposing)
  {
    if (this.disposed)
      return;

    this.disposed = true;
    return;
  }

  ~CipherTransformBase ()
  {
    this.DisposeResources (false);
  }

  public void Dispose ()
  {
    this.DisposeResources (true);
    return;
  }

  protected CipherTransformBase (byte[] key, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, PaddingMode padding, int feedbackSize)
  {
    this.blockBytes = inputBlockSize;
    this.outputBlockBytes = outputBlockSize;
    this.feedbackBits = feedbackSize;
    this.chainMode = mode;
    this.paddingMode = padding;
    // The array passed as key is cloned into initialIv, so later changes to the caller's array are
    // not seen; a null argument leaves it null.
    this.initialIv = (key != null) ? (byte[]) key.Clone () : null;
    this.chainBuffer = new byte[this.blockBytes];
    // Two blocks are allocated because BufferAndTransform keeps up to two blocks pending between
    // calls.
    this.pendingInput = new byte[this.blockBytes * 2];
    this.pendingLength = 0;
    this.partialLength = 0;
    return;
  }

  protected abstract void EcbBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void CbcBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void OfbBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void Ofb8Blocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void CfbBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void Cfb8Blocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void DirectBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract byte[] CtsFinalBlock (byte[] inputBuffer, int inputOffset, int inputCount);

  protected abstract void StreamPartialBlocks (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  /// <summary>
  /// reusable and multiBlock start false and are not set in this class, so the reported
  /// capabilities stay false unless a subclass changes them.
  /// </summary>
  protected bool reusable = false;

  protected bool multiBlock = false;

  protected int blockBytes = 0;

  protected int outputBlockBytes = 0;

  protected int feedbackBits = 0;

  protected byte[] chainBuffer = null;

  protected byte[] initialIv = null;

  protected System.Security.Cryptography.CipherMode chainMode = System.Security.Cryptography.CipherMode.ECB;

  protected PaddingMode paddingMode = PaddingMode.None;

  protected bool directMode = false;

  protected byte[] pendingInput = null;

  /// <summary>
  /// Number of valid bytes at the start of pendingInput, carried from one CTS call to the next.
  /// </summary>
  protected int pendingLength = 0;

  protected int partialLength = 0;

  private bool disposed = false;
}
}
