/*
 * Decimal type that reads three integers from its own cached type table: slot 4, slot 6, and slot
 * 8 (the bit width). The width reaches the KRZ array only when the node's H() is 4; otherwise 128
 * is passed.
 */
namespace dbo230h
{
  internal class KtR : KtD
  {
    /// <summary>Backing Flatbuffer for the type. </summary>
    private KtW typeTable;

    public KtR(Ktu node) : base(node)
    {
      this.typeTable = node.Q();
    }

    public override KRO Lj()
    {
      KRO rp;
      // H() returns the node's first constructor argument. For nodes from KtP.E that argument is
      // KtP's stored length, which KtK.A sets from the message's metadata version.
      if (L.H() == 4)
      {
        rp = new KRZ(L, X(), c(), v());
      }
      else
      {
        rp = new KRZ(L, X(), c(), 128);
      }

      return rp;
    }

    protected internal override int eV(int version)
    {
      int rp;
      switch (version)
      {
        case 1:
          rp = 19;
          break;
        case 2:
          rp = 23;
          break;
        case 3:
          rp = 24;
          break;
        case 4:
          rp = 26;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + version + ".");
      }
      return rp;
    }

    /// <summary>
    /// Reads slot 4 of the type table, giving 0 when it is absent.
    /// </summary>
    public int X()
    {
      int offset = this.typeTable.W(4);
      int precision = offset != 0 ? KCR.T(this.typeTable.j, offset + this.typeTable.t) : 0;
      return precision;
    }

    public int c()
    {
      int offset = this.typeTable.W(6);
      int domain = offset != 0 ? KCR.T(this.typeTable.j, offset + this.typeTable.t) : 0;
      return domain;
    }

    public int v()
    {
      int offset = this.typeTable.W(8);
      // Unlike slots 4 and 6, an absent width defaults to 128 rather than 0.
      int bitWidth = offset != 0 ? KCR.T(this.typeTable.j, offset + this.typeTable.t) : 128;
      return bitWidth;
    }
  }
}
