/*
 * Fixed-size list type with the same layout as KRS: one integer from slot 4 of the type table, and
 * type ids defined from version 2 onward.
 */
namespace dbo230h
{
  class KRh : KtD
  {
    public KRh(Ktu node) : base(node)
    {
    }

    public int k()
    {
      int i = this.E.W(4);
      // An absent field reads as 0.
      int v = i != 0 ? KCR.T(this.E.j, i + this.E.t) : 0;
      return v;
    }

    public override KRO Lj()
    {
      KRO rp = new Kmi(L);
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
          // Only version 1 lacks this type, while versions 2, 3 and 4 map to 29, 31 and 34.
          throw new PP("Arrow", "Unsupported type 'FIXEDSIZELIST' for metadata version " + version + ".");
        case 2:
          rp = 29;
          break;
        case 3:
          rp = 31;
          break;
        case 4:
          rp = 34;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
