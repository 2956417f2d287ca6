using System.Security.Cryptography;

namespace esp220t
{
internal abstract class SymmetricCipherBase : SymmetricAlgorithm
{
  public virtual int J ()
  {
    var result = this.KeySize;
    return result;
  }

  public virtual void Y (int size)
  {
    this.KeySize = size;
    return;
  }

  public virtual int B ()
  {
    var result = this.BlockSize;
    return result;
  }

  public virtual void w (int size)
  {
    this.BlockSize = size;
    return;
  }

  public virtual int G ()
  {
    var result = this.FeedbackSize;
    return result;
  }

  public virtual void H (int size)
  {
    this.FeedbackSize = size;
    return;
  }

  public virtual byte[] jD ()
  {
    var result = this.IV;
    return result;
  }

  public virtual void jI (byte[] iv)
  {
    this.IV = (byte[]) iv.Clone ();
    return;
  }

  public virtual byte[] U ()
  {
    var result = this.Key;
    return result;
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
      var result = base.Mode;
      return result;
      }
    set
      {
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
