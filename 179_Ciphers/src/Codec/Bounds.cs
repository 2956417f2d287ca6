/*
 * Holds a start and end BitReader pair and compares pairs by value. Both are set only in the
 * constructors, and the public constructor rejects nulls, so only the shared Empty instance has
 * null members. Empty equals only itself and hashes to 0.
 */
using System;

namespace Codec {

  internal sealed class Bounds {

    public static readonly Bounds Empty = new Bounds ();

    BlockDecryptor.ChainState start;

    BitReader end;

    /// <summary>
    /// Used only to build Empty; both members stay null.
    /// </summary>
    Bounds () {

      start = new BlockDecryptor.ChainState ();
      start.Value = null;
      end = null;
    }

    public Bounds (BitReader start, BitReader end) {

      this.start = new BlockDecryptor.ChainState ();
      this.start.Value = null;
      this.end = null;
      if (start == null || end == null) {
        throw new System.NullReferenceException (NodeWriter.DecryptString (typeof (ConfigSettings), 8, 2032565117, 'm'));
      }

      this.start.Value = start;
      this.end = end;
    }

    public BitReader GetStart () {

      return start.Value;
    }

    public BitReader GetEnd () {

      return end;
    }

    public override bool Equals (object obj) {

      if (null == obj) {
        return false;
      }

      if (this == obj) {
        return true;
      }

      // Runs before the member comparison because Empty's members are null. So Empty compared with
      // any object other than itself returns false here.
      if (this == Empty) {
        return false;
      }

      if (obj.GetType () != GetType ()) {
        return false;
      }

      return start.Value.Equals (((Bounds) obj).start.Value) && end.Equals (((Bounds) obj).end);
    }

    public override int GetHashCode () {

      int hash;
      if (this == Empty) {
        hash = 0;
      } else {
        hash = start.Value.GetHashCode () << 5 + end.GetHashCode ();
      }

      return hash;
    }

  }

}
