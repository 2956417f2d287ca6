/*
 * Type built by KtD.Y for type byte 18. It creates a KmW array over the field node and maps
 * versions 3 and 4 to type id 17.
 */
namespace dbo230h
{
  class KRq : KtD
  {
    public KRq(Ktu node) : base(node)
    {
    }

    public override KRO Lj()
    {
      KRO rp = new KmW(L);
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
        case 2:
          // Versions 1 and 2 throw the unsupported-type error, and any other unknown version
          // throws its own error.
          throw new PP("Arrow", "Unsupported type 'DURATION' for metadata version " + version + ".");
        case 3:
          rp = 17;
          break;
        case 4:
          rp = 17;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
