/*
 * Holds per-record state fields for derived types and adds two static helpers that act only when
 * an XOR of their last two arguments equals a fixed constant, otherwise returning a fallback.
 */
using System;

namespace Codec
{
  internal abstract class AbstractRecord : LineEndings, ICloneable
  {
    internal ParseNode PrimaryBuffer;
    internal ParseNode SecondaryBuffer;
    internal bool IsClosed;
    internal string Label;
    internal bool IsDirty;
    internal int Position;
    internal ConfigWrapper Owner;
    internal bool IsReadOnly;
    internal bool IsLocked;

    public virtual object Clone()
    {
      // MemberwiseClone makes a shallow copy, so a clone shares the same ParseNode buffers and
      // Owner object as its source.
      return this.MemberwiseClone();
    }

    public override bool Equals(object b)
    {
      return base.Equals(b);
    }

    public override int GetHashCode() => base.GetHashCode();

    internal static string SubstringFrom<T0>(T0 text, int startIndex, int key, int selector) where T0 : class
    {
      // For example, selector 116 with key 1 gives 117, so the substring is returned; any other
      // pair yields null.
      if ((selector ^ key) - 117 == 0)
        return ((string) (object) text).Substring(startIndex);
      return null;
    }

    internal static int LargerOf(int first, int second, short key, char selector)
    {
      if ((key ^ selector) - 26 == 0)
        return System.Math.Max(first, second);
      return first;
    }

    protected AbstractRecord()
    {
    }
  }
}
