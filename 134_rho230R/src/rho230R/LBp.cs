/*
 * Stores a parameter's text, its LAQ<string> parameters, an LGK value and a quoted flag. All four
 * are fixed at construction and read back through M, Q, e and D, and Uq hands the node itself to
 * the visitor.
 */
namespace rho230R
{
  public class LBp : LiN, LiU {
    public LBp(string text, LAQ<string> parameters, LGK value, bool quoted)
    {
      this.text = text;
      this.parameters = parameters;
      this.value = value;
      this.quoted = quoted;
    }
    private LBp(LBp original)
    {
      // The copy clones parameters with Clone and value with Wl, so a null in either field of the
      // original throws here.
      text = original.M();
      quoted = original.D();
      parameters = (LAQ<string>)original.Q().Clone();
      this.value = (LGK)original.e().Wl();
    }
    public LGK e()
    {
      LGK returnValue = this.value;
      return returnValue;
    }
    public string M()
    {
      string returnValue = text;
      return returnValue;
    }
    public LAQ<string> Q()
    {
      LAQ<string> returnValue = parameters;
      return returnValue;
    }
    public void Uq(Lij visitor)
    {
      visitor.UR(this);
    }
    public object Wl()
    {
      object returnValue = new LBp(this);
      return returnValue;
    }
    public bool D()
    {
      bool returnValue = quoted;
      return returnValue;
    }
    private readonly string text = null;
    private readonly LAQ<string> parameters = null;
    private readonly LGK value = null;
    private readonly bool quoted = false;
  }
}
