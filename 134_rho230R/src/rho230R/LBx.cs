/*
 * Wraps an LGK expression as a condition that never reports Wn or aE, always evaluates to LUD.s(),
 * ignores aO and passes itself to the visitor. Wl builds a new wrapper around the same expression.
 */
namespace rho230R
{
  internal sealed class LBx : LBr {
    public LBx(LGK expression)
    {
      this.expression = expression;
    }
    public override void Uq(Lij visitor)
    {
      visitor.UR(this);
    }
    public override bool Wn()
    {
      bool returnValue = false;
      return returnValue;
    }
    public override LUD Wz() {
      LUD returnValue = LUD.s();
      return returnValue;
    }
    public override bool aE()
    {
      bool returnValue = false;
      return returnValue;
    }
    public override void aO()
    {
    }
    public LGK g() {
      LGK returnValue = expression;
      return returnValue;
    }
    public override object Wl()
    {
      object returnValue = new LBx(g());
      return returnValue;
    }
    private readonly LGK expression = null;
  }
}
