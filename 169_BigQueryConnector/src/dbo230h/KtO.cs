/*
 * Binary type that builds a KmP array over the field node and maps each metadata version from 1 to
 * 4 to its own type id.
 */
namespace dbo230h
{
  /// <summary>
  /// Simple Binary Arrow DataType.
  /// </summary>
  internal class KtO : KtD
  {
    public KtO(Ktu node) : base(node)
    {
    }

    public override KRO Lj()
    {
      KRO rp = new KmP(L);
      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;

      // The ids rise with the version (0x12, 0x16, 0x17, 0x19), and any other version throws.
      switch (version)
      {
        case 1:
          rp = 0x12;
          break;
        case 2:
          rp = 0x16;
          break;
        case 3:
          rp = 0x17;
          break;
        case 4:
          rp = 0x19;
          break;

        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }
  }
}
