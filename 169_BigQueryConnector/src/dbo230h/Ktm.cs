/*
 * Floating-point types. Ktm reads a precision code from slot 4 of the node's type table and uses
 * it both for the KRm array and to pick one of two version tables. KtZ and KRK are subclasses
 * without a node that hard-code precision 2 and 1. Precision 1 maps versions 1 to 4 to 14, 18, 19,
 * 19, and precision 2 maps them to 15, 19, 20, 20. Any other precision throws ArgumentException,
 * and unknown versions throw PP.
 */
using System;

namespace dbo230h
{
  internal class Ktm : KtD
  {
    /// <summary>Cache the type data. </summary>
    protected internal KtW g;

    public Ktm(Ktu node) : base(node)
    {
      // KtZ and KRK pass null and leave g null. They override Lp, so g is never read for them.
      if (node != null)
      {
        g = node.Q();
      }
    }

    public override KRO Lj()
    {
      KRO rp = new KRm(L, Lp());
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      switch (Lp())
      {
        case 1:
          rp = this.E(version);
          break;
        case 2:
          rp = B(version);
          break;
        default:
          throw new System.ArgumentException("Illegal floating point precision  " + Lp());
      }
      return rp;
    }

    public virtual short Lp()
    {
      int i = g.W(4);
      // An absent precision field gives 0, which eV rejects as illegal.
      short v = i != 0 ? (short)KCR.l(g.j, i + g.t) : (short)0;
      return v;
    }

    protected internal int E(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
          rp = 14;
          break;
        case 2:
          rp = 18;
          break;
        case 3:
          rp = 19;
          break;
        case 4:
          rp = 19;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }

    protected internal int B(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
          rp = 15;
          break;
        case 2:
          rp = 19;
          break;
        case 3:
          rp = 20;
          break;
        case 4:
          rp = 20;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }

  /// <summary>
  /// Floating point type with a fixed double precision.
  /// </summary>
  internal class KtZ : Ktm
  {
    /// <summary>
    /// With no node, L and E stay null, so KtD.X adds no children.
    /// </summary>
    public KtZ() : base(null)
    {
    }

    public override KRO Lj()
    {
      KRO rp = new KRm(null, Lp());
      return rp;
    }

    protected internal override int eV(int schemaVersion)
    {
      // Goes straight to the precision-2 table; for example, version 2 gives 19.
      int rp = B(schemaVersion);

      return rp;
    }

    /// Overridden Child Getter with Hardcoded precision
    public override short Lp()
    {
      short rp = 2;
      return rp;
    }
  }
}
