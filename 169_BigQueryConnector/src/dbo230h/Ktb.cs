/*
 * Date type that reads a unit code from slot 4 of the type table, defaulting to 1 when absent, and
 * passes it to the KmS array. The same unit selects the type id table: unit 0 gives 6 for every
 * known version, and unit 1 gives 6 for version 1 and 7 for versions 2 to 4. Any other unit, or
 * any version outside 1 to 4, throws.
 */
using System;
using System.Linq;

namespace dbo230h
{
  /// <summary>
  /// Arrow Date / Calendar time Type.
  /// 
  /// The metadata type obtained from here is required to accurately describe how
  /// the underlying data should be instantiated.
  /// </summary>
  internal class Ktb : KtD
  {

    public Ktb(Ktu node) : base( node)
    {
    }
    // DateUnit { DAY = 0, MILLISECOND = 1 }
    public virtual short LV()
    {
      int i = this.E.W(4);
      short rp = i != 0 ? (short)KCR.l(this.E.j, i + this.E.t) : (short)1; // Default is MILLISECOND
      return rp;
    }

    public override KRO Lj()
    {
      KRO rp = new KmS(L, LV());
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      // Example: a node with no unit field gives 1, so version 3 goes to H(3) and yields 7.
      switch(LV())
      {
        case 0:
          rp = I(version);
          break;
        case 1:
          rp = H(version);
          break;
        default:
          throw new System.ArgumentException("Illegal date unit  " + LV());
      }
      return rp;
    }

    protected internal int I(int version)
    {
      int rp;

      // All four versions give the same id, and the switch still rejects unknown versions.
      switch (version)
      {
        case 1:
          rp = 6;
          break;
        case 2:
          rp = 6;
          break;
        case 3:
          rp = 6;
          break;
        case 4:
          rp = 6;
          break;

        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }

    private int H(int version)
    {
      int rp;

      switch (version)
      {
        case 1:
          rp = 6;
          break;
        // From version 2, unit 1 has its own id, 7, instead of sharing 6 with unit 0.
        case 2:
          rp = 7;
          break;
        case 3:
          rp = 7;
          break;
        case 4:
          rp = 7;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
