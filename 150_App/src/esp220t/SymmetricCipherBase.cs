/*
 * Wraps the inherited key size, block size, feedback size, IV and key of SymmetricAlgorithm in
 * short-named virtual getters and setters. The IV and key setters store a clone, so later changes
 * to the caller's array do not reach the algorithm.
 */
using System.Security.Cryptography;

namespace esp220t
{
internal abstract class SymmetricCipherBase : SymmetricAlgorithm
{
  public virtual int J ()
  {
    return this.KeySize;
  }

  public virtual void Y (int size)
  {
    this.KeySize = size;
    return;
  }

  public virtual int B ()
  {
    return this.BlockSize;
  }

  public virtual void w (int size)
  {
    this.BlockSize = size;
    return;
  }

  public virtual int G ()
  {
    return this.FeedbackSize;
  }

  public virtual void H (int size)
  {
    this.FeedbackSize = size;
    return;
  }

  public virtual byte[] jD ()
  {
    return this.IV;
  }

  public virtual void jI (byte[] iv)
  {
    this.IV = (byte[]) iv.Clone ();
    return;
  }

  public virtual byte[] U ()
  {
    return this.Key;
  }

  public virtual void jW (byte[] key)
  {
    this.Key = (byte[]) key.Clone ();
    return;
  }

  public override System.Security.Cryptography.CipherMode Mode
  {
    get
      {
      return base.Mode;
      }
    set
      {
      // The base setter runs only for values outside CBC through CFB, CTS, 6 and 7; ModeValue is
      // written for every value, so the getter returns it even when the base setter's own handling
      // was skipped.
      if (value != CipherMode.CTS && value != (CipherMode) 6 && !(value >= CipherMode.CBC && value <= CipherMode.CFB) && value != (CipherMode) 7)
        base.Mode = value;

      this.ModeValue = value;
      }
  }

  protected SymmetricCipherBase ()
  {
    return;
  }
}
}
