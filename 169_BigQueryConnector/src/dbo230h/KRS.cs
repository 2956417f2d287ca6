/*
 * Fixed-size binary type that reads one integer field from its type table and maps the metadata
 * version to a type id, rejecting versions 1 and 2.
 */
namespace dbo230h
{
  class KRS : KtD
  {
    public KRS(Ktu node) : base(node)
    {
    }

    public int X()
    {
      // Vtable slot 4 is the first field, and an absent field (offset 0) reads as 0.
      int i = this.E.W(4);
      int v = i != 0 ? KCR.T(this.E.j, i + this.E.t) : 0;
      return v;
    }


    public override KRO Lj()
    {
      KRO rp = new Kmx(L);
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
        case 2:
          // Versions 1 and 2 throw the unsupported-type error, which is separate from the
          // unknown-version error below.
          throw new PP("Arrow", "Unsupported type 'FIXEDSIZEBINARY' for metadata version " + version + ".");
        case 3:
          rp = 25;
          break;
        case 4:
          rp = 27;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
