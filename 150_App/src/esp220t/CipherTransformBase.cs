using System;
using System.Security.Cryptography;

namespace esp220t
{
internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
{
  public abstract byte[] TransformFinalBlock (byte[] inputBuffer, int inputOffset, int inputCount);

  public int TransformBlock (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int result;
    if (inputOffset + inputCount > inputBuffer.Length)
      throw new Exception ("Input offset and length combination goes beyond bounds of array.");

    if (outputOffset + inputCount > outputBuffer.Length)
      throw new Exception ("Output offset and length combination goes beyond bounds of array.");

    if (this.dwb)
      {
      this.Cb (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      result = inputCount;
      return result;
      }

    if (this.dvz != System.Security.Cryptography.CipherMode.CFB && this.dvz != System.Security.Cryptography.CipherMode.OFB && (this.dvz != (System.Security.Cryptography.CipherMode) 6 || this.dwa != PaddingMode.None))
      inputCount = inputCount / this.dvu * this.dvu;

    result = this.t (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    return result;
  }

  public int t (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int result;
    if (this.dvz == System.Security.Cryptography.CipherMode.ECB)
      {
      this.p (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.dvz == System.Security.Cryptography.CipherMode.CBC)
      {
      this.R (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.dvz == System.Security.Cryptography.CipherMode.OFB)
      {
      if (this.dvw == 8)
        this.Cg (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      else
        this.z (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.dvz == System.Security.Cryptography.CipherMode.CFB)
      {
      if (this.dvw == 8)
        this.Cy (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      else
        this.CC (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      }
    else if (this.dvz == CipherMode.CTS)
      {
      result = this.H (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return result;
      }
    else if (this.dvz == (CipherMode) 6)
      this.Ck (inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

    result = inputCount;
    return result;
  }

  protected int H (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
  {
    int processed = 0;
    while (this.dwc + inputCount - processed > 2 * this.dvu)
      processed += this.dvu;

    byte[] combined;
    int result;
    if (processed > 0)
      {
      combined = new byte[this.dwc + inputCount];
      Array.Copy (this.k, 0, combined, 0, this.dwc);
      Array.Copy (inputBuffer, inputOffset, combined, this.dwc, inputCount);
      this.R (combined, 0, processed, outputBuffer, outputOffset);
      this.dwc = combined.Length - processed;
      Array.Copy (combined, processed, this.k, 0, this.dwc);
      }
    else
      {
      Array.Copy (inputBuffer, inputOffset, this.k, this.dwc, inputCount);
      this.dwc += inputCount;
      }

    result = processed;
    return result;
  }

  protected void m (byte[] counter)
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

  public virtual bool E ()
  {
    var result = this.dvs;
    return result;
  }

  public virtual bool Q ()
  {
    var result = this.dvt;
    return result;
  }

  public virtual int U ()
  {
    var result = this.dvu;
    return result;
  }

  public virtual int N ()
  {
    var result = this.dvv;
    return result;
  }

  public virtual bool CanReuseTransform
  {
    get
      {
      var result = this.E ();
      return result;
      }
  }

  public virtual bool CanTransformMultipleBlocks
  {
    get
      {
      var result = this.Q ();
      return result;
      }
  }

  public virtual int InputBlockSize
  {
    get
      {
      var result = this.U ();
      return result;
      }
  }

  public virtual int OutputBlockSize
  {
    get
      {
      var result = this.N ();
      return result;
      }
  }

  protected virtual void V (bool disposing)
  {
    if (this.disposed)
      return;

    this.disposed = true;
    return;
  }

  ~CipherTransformBase ()
  {
    this.V (false);
  }

  public void Dispose ()
  {
    this.V (true);
    return;
  }

  protected CipherTransformBase (byte[] key, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, PaddingMode padding, int feedbackSize)
  {
    this.dvu = inputBlockSize;
    this.dvv = outputBlockSize;
    this.dvw = feedbackSize;
    this.dvz = mode;
    this.dwa = padding;
    this.dvy = (key != null) ? (byte[]) key.Clone () : null;
    this.dvx = new byte[this.dvu];
    this.k = new byte[this.dvu * 2];
    this.dwc = 0;
    this.dwd = 0;
    return;
  }

  protected abstract void p (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void R (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void z (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void Cg (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void CC (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void Cy (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract void Cb (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected abstract byte[] kp (byte[] inputBuffer, int inputOffset, int inputCount);

  protected abstract void Ck (byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

  protected bool dvs = false;

  protected bool dvt = false;

  protected int dvu = 0;

  protected int dvv = 0;

  protected int dvw = 0;

  protected byte[] dvx = null;

  protected byte[] dvy = null;

  protected System.Security.Cryptography.CipherMode dvz = System.Security.Cryptography.CipherMode.ECB;

  protected PaddingMode dwa = PaddingMode.None;

  protected bool dwb = false;

  protected byte[] k = null;

  protected int dwc = 0;

  protected int dwd = 0;

  private bool disposed = false;
}
}
