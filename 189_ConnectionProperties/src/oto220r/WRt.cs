/*
 * Abstract base adding shallow cloning through MemberwiseClone to WRW's constants; Equals and
 * GetHashCode keep Object's reference semantics.
 */
using System;
using System.Security.Cryptography;

namespace oto220r
{
  internal abstract class WRt : WRW, ICloneable
  {


    #region ICloneable Members

    public virtual Object Clone()
    {
      return MemberwiseClone();
    }

    #endregion

    public override bool Equals(Object other)
    {
      return base.Equals(other);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

  }
}
