/*
 * Represents a COMMIT statement. The parser constructor calls o with COMMIT and throws when the
 * next token's u() is false. Uq does nothing, and Wl copies base state through Uz.
 */
namespace rho230R
{
  public class LBV : LOA
  {
    public LBV(OV commandConnection) : base(commandConnection)
    {
    }

    public override void Uq(Lij visitor)
    {
    }

    public LBV(LGN parser, OV commandConnection) : base(commandConnection)
    {
      parser.o("COMMIT");
      LGU token = parser.T();
      if (!token.u())
      {
        throw LEV.H("QueryException", "Unexpected token encountered: [{0}].", token.y);
      }
    }

    public override object Wl()
    {
      LBV returnValue = new LBV(null);
      returnValue.Uz(this);
      return returnValue;
    }

    protected override void Uz(LOA source)
    {
      base.Uz(source);
    }
  }
}
