/*
 * Type built by KtD.Y for type byte 6. It creates a Kmq array over the field node and maps each
 * metadata version to a type id.
 */
namespace dbo230h
{
  internal class Ktj : KtD
  {
    public Ktj(Ktu node) : base(node)
    {
    }

    public override KRO Lj()
    {
      KRO rp = new Kmq(L);
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;

      switch (version)
      {
        case 1:
          rp = 0x10;
          break;
        case 2:
          rp = 20;
          break;
        case 3:
        // Versions 3 and 4 share id 21, and anything beyond 4 throws.
        case 4:
          rp = 21;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
